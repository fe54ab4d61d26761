// Stands in for the Oracle client's OracleDataReader: reads MySqlConnector rows the way the Oracle
// client returns them.
using System;
using MySqlConnector;
using Oracle.ManagedDataAccess.Types;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleDataReader : IDisposable
    {
        private readonly MySqlDataReader _reader;

        internal OracleDataReader(MySqlDataReader reader) => _reader = reader;

        /// <summary>
        /// RAW columns come back as byte[].
        /// </summary>
        public object this[int i] => GetValue(i);

        public bool Read() => _reader.Read();

        public bool IsDBNull(int i) => _reader.IsDBNull(i);

        public object GetValue(int i) => Normalize(_reader.GetValue(i));

        public string GetString(int i) => _reader.GetString(i);

        public DateTime GetDateTime(int i) => _reader.GetDateTime(i);

        public int GetInt32(int i) => _reader.GetInt32(i);

        public double GetDouble(int i) => _reader.GetDouble(i);

        /// <summary>
        /// Oracle's DATE holds a time as well; under sql_mode=ORACLE MariaDB stores it as DATETIME,
        /// which is reported under the Oracle name.
        /// </summary>
        public string GetDataTypeName(int i)
        {
            var name = _reader.GetDataTypeName(i);
            return name == "DATETIME" ? "Date" : name;
        }

        public OracleBinary GetOracleBinary(int i) => new OracleBinary(IsDBNull(i) ? null : (byte[])_reader.GetValue(i));

        public void Dispose() => _reader.Dispose();

        /// <summary>
        /// Oracle returns NUMBER values without trailing zeros of scale (1000 where MariaDB gives
        /// 1000.0000); dividing by 1 written with 28 decimals leaves the least scale that keeps the
        /// value.
        /// </summary>
        internal static object Normalize(object value) =>
            value is decimal number ? number / 1.0000000000000000000000000000m : value;
    }
}
