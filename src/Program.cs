/*
 * Parses the command line, opens the log file in the given folder and routes Logger's static
 * events to the console. It then sets the Oracle or PostgreSQL connection, checks the database
 * version and runs Exporter.Export or Importer.Import. The exit code starts at 1 and becomes 0
 * only when Logger raises OnMainOperationEnded, so a run that returns without that event still
 * reports failure. The finally block removes the handlers on every exit path once they are
 * attached.
 */
using System;

namespace VersionConverter
{
    /// <summary>
    /// Console start: checks the database version, then runs the export from Oracle or the import
    /// into PostgreSQL. Exit code 0 on success, 1 on failure, 2 on wrong arguments.
    /// </summary>
    public static class Program
    {
        private const string Usage = "Использование:\n" +
                                     "  VersionConverter export <сервер> <порт> <сервис> <пользователь> <пароль> <папка> [--protocol]\n" +
                                     "  VersionConverter import <сервер> <порт> <база данных> <пользователь> <пароль> <папка>";

        public static int Main(string[] args)
        {
            // && binds tighter than ||, so export takes 7 arguments, or 8 when the last is
            // --protocol. For example, "export h 1521 SRC u p dir --protocol" passes, while any
            // other 8th word fails.
            var isExport = args.Length > 0 && args[0] == "export" && (args.Length == 7 || args.Length == 8 && args[7] == "--protocol");
            var isImport = args.Length == 7 && args[0] == "import";
            ushort port = 0;
            // args[2] is read only after one of the checks passed, which guarantees 7 or 8
            // arguments. A port such as 70000 or -1 fails ushort.TryParse and gives exit 2.
            if (!(isExport || isImport) || !ushort.TryParse(args[2], out port))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var folder = args[6];
            if (!Logger.SetLogFileFolder(folder))
            {
                Console.Error.WriteLine("Не удалось открыть файл журнала в папке " + folder);
                return 1;
            }

            var exitCode = 1;
            Logger.LogEventHandler onMessage = message => Console.Out.Write(message);
            Logger.MainOperationFailed onFailed = message => Console.Error.WriteLine(message);
            Logger.MainOperationEndedHandler onEnded = () => exitCode = 0;
            Logger.OnNewMessage += onMessage;
            Logger.OnMainOperationFailed += onFailed;
            Logger.OnMainOperationEnded += onEnded;
            try
            {
                try
                {
                    // Both commands place their arguments alike: 1 server, 2 port, 3 service or
                    // database, 4 user, 5 password. The two setters, however, take them in
                    // different orders.
                    if (isExport)
                        OracleConnectionPart.SetConnectionParams(args[4], args[5], args[3], args[1], port);
                    else
                        PostgresConnectionPart.SetConnectionParams(args[1], port, args[4], args[5], args[3]);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                    return 1;
                }

                string currentVersion;
                if (isExport ? !Exporter.CheckDatabaseVersion(out currentVersion) : !Importer.CheckDatabaseVersion(out currentVersion))
                {
                    Console.Error.WriteLine("Версия базы данных " + currentVersion + " не поддерживается, требуется " +
                                            (isExport ? Exporter.RequiredDatabaseVersion : Importer.RequiredDatabaseVersion) + ".");
                    return 1;
                }

                if (isExport)
                    Exporter.Export(folder, args.Length == 8);
                else
                    Importer.Import(folder);
                return exitCode;
            }
            finally
            {
                Logger.OnNewMessage -= onMessage;
                Logger.OnMainOperationFailed -= onFailed;
                Logger.OnMainOperationEnded -= onEnded;
            }
        }
    }
}
