/*
 * Extension helpers that turn one Oracle reader column into a value for text output. Each helper
 * maps database NULL to an empty string.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Oracle.ManagedDataAccess.Client;

namespace VersionConverter.Tools
{
    public static class DbHelper
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static object GetNullableValue(this OracleDataReader reader, int i)
        {
            if (reader.IsDBNull(i))
            {
                return string.Empty;
            }

            // Dates and decimals are returned as invariant-culture text so the output does not
            // depend on the machine locale.
            if (reader.GetDataTypeName(i) == "Date")
            {
                return reader.GetDateTime(i).ToString(CultureInfo.InvariantCulture);
            }

            var value = reader.GetValue(i);
            return value is decimal number ? number.ToString(CultureInfo.InvariantCulture) : value;
        }

        public static object GetNullableGuid(this OracleDataReader reader, int i)
        {
            if (!reader.IsDBNull(i))
            {
                // Reads the column as raw bytes and builds a Guid from them. The Guid constructor
                // accepts only a 16-byte array.
                return new Guid((byte[]) reader[i]).ToString();
            }

            return string.Empty;
        }

        public static object GetNullableLocalDateTimeOffsetFromUtc(OracleDataReader reader, int i)
        {
            if (reader.IsDBNull(i))
            {
                return string.Empty;
            }

            // ToLocalTime treats a value of unspecified or UTC kind as UTC. The result is
            // therefore local time with the machine's current offset, written in invariant-culture
            // form.
            var date = reader.GetDateTime(i);
            var res = new DateTimeOffset(date.ToLocalTime());
            return res.ToString(CultureInfo.InvariantCulture);
        }
    }
}
