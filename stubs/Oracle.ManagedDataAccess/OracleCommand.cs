// Stands in for the Oracle client's OracleCommand: rewrites the few Oracle spellings MariaDB's
// Oracle mode does not take and runs the statement through MySqlConnector.
using System;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleCommand : IDisposable
    {
        private static readonly Regex Literal = new Regex("('[^']*'|\"[^\"]*\")");
        private static readonly Regex BindMarker = new Regex(@"(?<![:\w]):(\w+)");
        private static readonly Regex ReservedName = new Regex(@"(?<![@:])\b(OFFSET|FULLTEXT|SQL)\b", RegexOptions.IgnoreCase);
        private static readonly Regex ToChar = new Regex(@"\bto_char\s*\(", RegexOptions.IgnoreCase);

        private readonly MySqlCommand _command = new MySqlCommand();

        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public CommandType CommandType
        {
            get => _command.CommandType;
            set => _command.CommandType = value;
        }

        public OracleConnection Connection { get; set; }

        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        public bool BindByName
        {
            set => throw new NotSupportedException(nameof(OracleCommand) + "." + nameof(BindByName));
        }

        public int ArrayBindCount
        {
            set => throw new NotSupportedException(nameof(OracleCommand) + "." + nameof(ArrayBindCount));
        }

        public OracleDataReader ExecuteReader() => new OracleDataReader(Prepare().ExecuteReader());

        public object ExecuteScalar() => OracleDataReader.Normalize(Prepare().ExecuteScalar());

        public int ExecuteNonQuery() => Prepare().ExecuteNonQuery();

        public void Dispose() => _command.Dispose();

        private MySqlCommand Prepare()
        {
            _command.Connection = Connection.Connection;
            _command.CommandText = Translate(CommandText);
            _command.Parameters.Clear();
            foreach (var parameter in Parameters)
            {
                _command.Parameters.AddWithValue("@" + parameter.ParameterName, parameter.Value ?? DBNull.Value);
            }

            return _command;
        }

        /// <summary>
        /// Outside quoted literals: ":name" becomes "@name", a one-argument to_char(x) becomes
        /// cast(x as char) (MariaDB's to_char takes no numbers), and the column names OFFSET,
        /// FULLTEXT and SQL, reserved in MariaDB only, are quoted.
        /// </summary>
        private static string Translate(string sql)
        {
            var parts = Literal.Split(sql);
            for (var i = 0; i < parts.Length; i += 2)
            {
                var part = ReservedName.Replace(parts[i], "\"$1\"");
                parts[i] = CastToChar(BindMarker.Replace(part, "@$1"));
            }

            return string.Concat(parts);
        }

        private static string CastToChar(string sql)
        {
            for (var match = ToChar.Match(sql); match.Success; match = ToChar.Match(sql, match.Index + 1))
            {
                var start = match.Index + match.Length;
                var end = SingleArgumentEnd(sql, start);
                if (end >= 0)
                {
                    sql = sql.Substring(0, match.Index) + "cast(" + sql.Substring(start, end - start) + " as char)" + sql.Substring(end + 1);
                }
            }

            return sql;
        }

        /// <summary>
        /// Returns the index of the bracket that closes the argument list starting at start, or -1
        /// when there is none or a comma at its depth shows a second (format) argument.
        /// </summary>
        private static int SingleArgumentEnd(string sql, int start)
        {
            var depth = 0;
            for (var i = start; i < sql.Length; i++)
            {
                switch (sql[i])
                {
                    case '(':
                        depth++;
                        break;
                    case ')' when depth == 0:
                        return i;
                    case ')':
                        depth--;
                        break;
                    case ',' when depth == 0:
                        return -1;
                }
            }

            return -1;
        }
    }
}
