// Stands in for the Oracle client's OracleConnection: opens a MySqlConnector connection to MariaDB
// and switches the session to Oracle mode.
using System;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : IDisposable
    {
        /// <summary>
        /// Takes the Oracle form "Data Source=host:port/service; User Id=...; Password=..."; the
        /// service is the MariaDB database.
        /// </summary>
        public OracleConnection(string connectionString)
        {
            var oracle = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var dataSource = Regex.Match((string)oracle["Data Source"], @"^(.+):(\d+)/(.+)$");
            if (!dataSource.Success)
            {
                throw new ArgumentException("Data Source must be host:port/service", nameof(connectionString));
            }

            var mySql = new MySqlConnectionStringBuilder
            {
                Server = dataSource.Groups[1].Value,
                Port = uint.Parse(dataSource.Groups[2].Value),
                Database = dataSource.Groups[3].Value,
                UserID = (string)oracle["User Id"],
                Password = (string)oracle["Password"],
                // RAW columns stay byte[], so GUIDs are built from the same bytes as with Oracle.
                GuidFormat = MySqlGuidFormat.None,
            };
            Connection = new MySqlConnection(mySql.ConnectionString);
        }

        internal MySqlConnection Connection { get; }

        public void Open()
        {
            Connection.Open();
            using var command = new MySqlCommand("SET SESSION sql_mode='ORACLE'", Connection);
            command.ExecuteNonQuery();
        }

        public void Close() => Connection.Close();

        public void Dispose() => Connection.Dispose();

        public OracleCommand CreateCommand() => new OracleCommand(null, this);
    }
}
