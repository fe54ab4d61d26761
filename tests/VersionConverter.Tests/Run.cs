/*
 * Drives the converter inside the test process and gives tests direct access to both databases.
 * Run calls Program.Main with console output captured. Source reads and writes the Oracle database
 * SRC through Oracle.ManagedDataAccess. Target creates PostgreSQL databases with
 * scripts/postgres.sh and reads single values from them. The assembly attribute turns off parallel
 * test runs, because Start swaps the process-wide Console writers and every test shares the one
 * source database.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VersionConverter.Tests
{
    /// <summary>
    /// Runs the program's Main as the console does and keeps what it printed. The servers are the
    /// ones that README's test command starts; PGPORT, PGPASSWORD, ORACLE_PORT, ORACLE_USER and
    /// ORACLE_PASSWORD point at others.
    /// </summary>
    public static class Run
    {
        public static string PgPort => Environment.GetEnvironmentVariable("PGPORT") ?? "5432";
        public static string PgPassword => Environment.GetEnvironmentVariable("PGPASSWORD") ?? "postgres";
        public static string OraclePort => Environment.GetEnvironmentVariable("ORACLE_PORT") ?? "1521";
        public static string OracleUser => Environment.GetEnvironmentVariable("ORACLE_USER") ?? "converter";
        public static string OraclePassword => Environment.GetEnvironmentVariable("ORACLE_PASSWORD") ?? "converter";

        public static (int Code, string Out, string Error) Start(params string[] args)
        {
            var output = new StringWriter();
            var error = new StringWriter();
            // The previous writers are kept and restored in finally, so a Main that throws does
            // not leave the console redirected for later tests.
            var (oldOut, oldError) = (Console.Out, Console.Error);
            Console.SetOut(output);
            Console.SetError(error);
            try
            {
                // The tuple is built after Main returns, so both captured texts are complete.
                return (Program.Main(args), output.ToString(), error.ToString());
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetError(oldError);
            }
        }

        /// <summary>
        /// Exports the stand-in's database SRC into a new folder and returns the run and the folder.
        /// </summary>
        public static ((int Code, string Out, string Error) Result, string Folder) Export(bool protocol = true)
        {
            var folder = NewFolder();
            var args = new List<string> { "export", "127.0.0.1", OraclePort, "SRC", OracleUser, OraclePassword, folder };
            // --protocol is added by default, and Export(false) leaves it out.
            if (protocol) args.Add("--protocol");
            return (Start(args.ToArray()), folder);
        }

        public static (int Code, string Out, string Error) Import(string database, string folder) =>
            Start("import", "127.0.0.1", PgPort, database, "postgres", PgPassword, folder);

        public static string NewFolder()
        {
            // A GUID written without hyphens gives each call its own folder under the temporary
            // directory.
            var folder = Path.Combine(Path.GetTempPath(), "vc-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Root
        {
            get
            {
                var folder = AppContext.BaseDirectory;
                // Walks up from the test binaries' folder until one contains scripts/postgres.sh;
                // if no ancestor has it, GetDirectoryName eventually returns null and Path.Combine
                // throws.
                while (!File.Exists(Path.Combine(folder, "scripts", "postgres.sh")))
                    folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
                return folder;
            }
        }
    }

    /// <summary>
    /// The Oracle stand-in's database SRC, through the program's own client.
    /// </summary>
    public static class Source
    {
        private static OracleConnection Open()
        {
            var connection = new OracleConnection($"Data Source=127.0.0.1:{Run.OraclePort}/SRC; User Id={Run.OracleUser}; Password=\"{Run.OraclePassword}\"");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Empties every table but BCONSTS and DB_HISTORY, which get back the values schema.sql
        /// gives them.
        /// </summary>
        public static void Reset()
        {
            // Table names are read and that connection is closed before the deletes run on a new
            // connection through Execute.
            var tables = new List<string>();
            using (var connection = Open())
            using (var command = new OracleCommand("select table_name from information_schema.tables where table_schema = database() and table_type = 'BASE TABLE'", connection))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    tables.Add(reader.GetString(0));
            // BCONSTS and DB_HISTORY are left out so their rows survive; every other base table is
            // emptied.
            var deletes = tables.Where(t => !t.Equals("bconsts", StringComparison.OrdinalIgnoreCase) && !t.Equals("db_history", StringComparison.OrdinalIgnoreCase))
                .Select(t => "delete from " + t + ";");
            // All statements go as one semicolon-separated command text. Afterwards every constant
            // reads '0' and the source version is 2.1.9.
            Execute(string.Concat(deletes) + "update bconsts set const_value = '0'; update db_history set version = '2.1.9'");
        }

        /// <summary>
        /// Runs one statement; each value binds to :p0, :p1… in order.
        /// </summary>
        public static void Execute(string sql, params object[] values)
        {
            using (var connection = Open())
            using (var command = new OracleCommand(sql, connection))
            {
                for (var i = 0; i < values.Length; i++)
                    command.Parameters.Add("p" + i, OracleDbType.Varchar2, values[i], System.Data.ParameterDirection.Input);
                command.ExecuteNonQuery();
            }
        }

        public static void SetConst(string name, string value) =>
            Execute("update bconsts set const_value = :p0 where const_name = :p1", value, name);
    }

    /// <summary>
    /// Target databases on the local PostgreSQL, made from db/postgres.sql.
    /// </summary>
    public static class Target
    {
        public static string Create()
        {
            // Twelve hex characters of a GUID give a lowercase name that PostgreSQL accepts
            // without quoting and that differs on each call.
            var name = "vc_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // The script runs from the repository root that Run.Root finds; a non-zero exit fails
            // the test before any import is tried.
            var process = Process.Start(new ProcessStartInfo("bash", $"scripts/postgres.sh createdb {name}") { WorkingDirectory = Run.Root });
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return name;
        }

        public static object Scalar(string database, string sql)
        {
            using (var connection = new NpgsqlConnection($"Host=127.0.0.1;Port={Run.PgPort};Database={database};Username=postgres;Password={Run.PgPassword}"))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }
    }
}
