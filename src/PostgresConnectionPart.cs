/*
 * Holds PostgreSQL connection parameters in static properties and opens connections from them.
 * SetConnectionParams is the only way the parameters change, and it first proves them by opening
 * and closing a test connection, so the stored values have worked at least once. GetConnection and
 * GetConnectionAsync then build a fresh connection string on each call and return an open
 * connection that the caller must dispose.
 */
using System;
using System.Threading.Tasks;
using Npgsql;

namespace VersionConverter
{
    public static class PostgresConnectionPart
    {
        public static string ServerName { get; private set; }
        public static ushort Port { get; private set; }
        public static string UserName { get; private set; }
        public static string Password { get; private set; }
        public static string DatabaseName { get; private set; }

        /// <summary>
        /// Connection timeout is 15 seconds and command timeout is 180 seconds; Npgsql measures
        /// both in seconds.
        /// </summary>
        public static NpgsqlConnection GetConnection() 
        {
            var builder = new NpgsqlConnectionStringBuilder
            {
                Host = ServerName, 
                Port = Port, 
                Database = DatabaseName, 
                Username = UserName,
                Password = Password,
                Timeout = 15,
                CommandTimeout = 180
            };

            var connection = new NpgsqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Unlike GetConnection, this sets no timeouts, so the Npgsql defaults apply.
        /// </summary>
        public static async Task<NpgsqlConnection> GetConnectionAsync()
        {
            var connectionString = new NpgsqlConnectionStringBuilder
            {
                Host = ServerName,
                Port = Port,
                Username = UserName,
                Password = Password,
                Database = DatabaseName
            }.ConnectionString;
            var connection = new NpgsqlConnection(connectionString);

            await connection.OpenAsync();
            return connection;
        }

        private static void SetServerConnectionParams(string serverName, ushort port, string userName, string password, string databaseName)
        {
            ServerName = serverName;
            Port = port;
            UserName = userName;
            Password = password;
            DatabaseName = databaseName;
        }

        /// <summary>
        /// Stores the parameters only when the test connection succeeds. Server errors are rethrown
        /// as a plain Exception that keeps the server error as its inner exception. Exceptions of
        /// other types pass through unchanged and leave the stored parameters as they were.
        /// </summary>
        public static void SetConnectionParams(string serverName, ushort port, string userName, string password, string databaseName)
        {
            try
            {
                CheckConnectionParams(serverName, port, userName, password, databaseName);
                SetServerConnectionParams(serverName, port, userName, password, databaseName);
            }
            catch (PostgresException ex)
            {
                string message;
                switch (ex.SqlState)
                {
                    // SQLSTATE 3D000 is invalid_catalog_name and 28P01 is invalid_password. Any
                    // other code falls to the default message, which appends the code.
                    case "3D000":
                        message = "Неверное имя базы данных.";
                        break;
                    case "28P01":
                        message = "Неверный логин или пароль.";
                        break;
                    default:
                        message = ex.MessageText + ". Код ошибки:" + ex.SqlState;
                        break;
                }

                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// Opens and then closes inside a using block. Any failure to open throws out of here
        /// before the caller stores the parameters.
        /// </summary>
        private static void CheckConnectionParams(string serverName, ushort port, string userName, string password, string databaseName)
        {
            var connectionString = new NpgsqlConnectionStringBuilder
            {
                Host = serverName,
                Port = port,
                Username = userName,
                Password = password,
                Database = databaseName
            }.ConnectionString;

            using (var connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                connection.Close();
            }
        }
    }
}
