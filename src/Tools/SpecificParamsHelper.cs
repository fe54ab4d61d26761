/*
 * Turns binary column data into Base64 text for export, and turns such text back into a decoded
 * string on import.
 */
using System;
using Oracle.ManagedDataAccess.Client;

namespace VersionConverter.Tools
{
	public static class SpecificParamsHelper
	{
		public static object SpecificParamsBlobReader(OracleDataReader reader, int index)
		{
			return !reader.IsDBNull(index) ? Convert.ToBase64String(reader.GetOracleBinary(index).Value) : string.Empty;
		}
		public static object SpecificParamsConverter(string value)
		{
			// Non-Base64 text makes FromBase64String throw FormatException.
			return value != null ? System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value)) : DBNull.Value;
		}
	}
}
