/*
 * Writes timestamped diagnostic lines to one append-mode log file and passes each one to static
 * events for listeners. It also tracks the current step name and the main operation name, saves
 * two side reports, and stores an Oracle connection string. A log file must be opened through
 * SetLogFileFolder or ResetLogFileName before any Log method runs, because every write goes
 * through _logFile. The expected order is LogMainOperationStarted, then LogStartOperation for each
 * step (which also closes the previous step), with LogOperationProgress, LogEvent and LogException
 * in between, and finally LogMainOperationEnded or LogMainOperationFailed. Errors counted by
 * LogException appear in the final summary line. OracleConnectionPart checks the credentials once
 * by opening a connection, then hands out fresh open connections built from the stored string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Oracle.ManagedDataAccess.Client;

namespace VersionConverter
{
    public static class Logger
    {
#region Diagnostic logging

        /// <summary>
        /// Report file names, meaning changed PIN codes and card duplicates. The GetFull methods
        /// place these reports in the log file's folder.
        /// </summary>
        private const string PassPinLogFileName = "Изменённые PIN-коды.txt";
        private const string CardDuplicatesFileName = "Дубликаты карт.txt";

        /// <summary>
        /// Guards both replacing _logFile and every write-plus-flush on it, so lines from
        /// concurrent threads do not interleave and no write reaches a writer that is being closed.
        /// </summary>
        private static readonly object LockLogFile = new object();
        private static StreamWriter _logFile;
        /// <summary>
        /// Only LogException changes this, by atomic increment, and LogMainOperationEnded reports
        /// it in the summary.
        /// </summary>
        private static int _errorCount;
        /// <summary>
        /// Set by LogMainOperationStarted and used only in the closing summary line.
        /// </summary>
        private static string _mainOperationName;
        private static string _logFileName = string.Empty;
        /// <summary>
        /// Empty means no step has started yet; LogStartOperation and LogMainOperationEnded check
        /// this before writing a step-end line. Most messages are prefixed with this name.
        /// </summary>
        private static string _currentOperationName = string.Empty;

        public delegate void LogEventHandler(String message);

        /// <summary>
        /// Every event starts with an empty delegate, so raising it with no subscribers needs no
        /// null check.
        /// </summary>
        public static event LogEventHandler OnNewMessage = delegate { };

        public delegate void LogErrorHandler(Exception e);

        public static event LogErrorHandler OnNewError = delegate { };

        /// <summary>
        /// Only forwarded to OnOperationStarted subscribers; the logger itself does not branch on
        /// it.
        /// </summary>
        public enum OperationProgressType
        {
            Percentage,
            Undefined
        }

        public delegate void OperationStartedHandler(string name, OperationProgressType operationProgressType);

        public static event OperationStartedHandler OnOperationStarted = delegate { };

        public delegate void OperationProgressHandler(int percent);

        public static event OperationProgressHandler OnOperationProgress = delegate { };

        public delegate void MainOperationStartedHandler(string name, int operationsCount);

        public static event MainOperationStartedHandler OnMainOperationStarted = delegate { };

        public delegate void MainOperationEndedHandler();

        public static event MainOperationEndedHandler OnMainOperationEnded = delegate { };

        public delegate void MainOperationFailed(string message);

        public static event MainOperationFailed OnMainOperationFailed = delegate { };

        /// <summary>
        /// Set by SavePinCodeChanges once its output file is open.
        /// </summary>
        public static bool PincodesSaved { get; private set; }

        /// <summary>
        /// Creates the folder if needed and opens the executable's name plus .log inside it.
        /// Example: folder C:\Logs and an executable Conv.exe give C:\Logs\Conv.log. Returns false
        /// if the folder cannot be created or the file cannot be opened.
        /// </summary>
        public static bool SetLogFileFolder(string folder)
        {
            if (!Directory.Exists(folder))
            {
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            _logFileName = Path.Combine(folder, Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName) + ".log");
            return SetLogFileName(_logFileName);
        }

        /// <summary>
        /// Moves the log back beside the executable, so ...\Conv.exe becomes ...\Conv.log. Whether
        /// the file opened is not reported to the caller.
        /// </summary>
        public static void ResetLogFileName()
        {
            _logFileName = Path.ChangeExtension(Process.GetCurrentProcess().MainModule.FileName, ".log");
            SetLogFileName(_logFileName);
        }

        /// <summary>
        /// Closes any open writer first, so only one handle to a log exists, then opens the new
        /// file for appending, creating it if missing. Returns false when opening throws.
        /// </summary>
        private static bool SetLogFileName(string fileName)
        {
            lock (LockLogFile)
            {
                if (_logFile != null)
                {
                    _logFile.Flush();
                    _logFile.Close();
                }

                try
                {
                    _logFile = File.AppendText(fileName);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes "step: message" after a ru-RU timestamp in day.month.year hour:minutes:seconds
        /// form, with no leading zero on the hour. It flushes at once, then passes the text without
        /// the timestamp to OnNewMessage.
        /// </summary>
        public static void LogEvent(String message)
        {
            lock (LockLogFile)
            {
                var result = _currentOperationName + @": " + message + Environment.NewLine;
                _logFile.Write(DateTime.Now.ToString(@"dd.MM.yyyy H:mm:ss> ", new CultureInfo(@"ru-RU")) + result);
                _logFile.Flush();

                // Raised while the lock is still held, unlike the other methods, which raise their
                // events after releasing it.
                OnNewMessage(result);
            }
        }

        /// <summary>
        /// For an AggregateException, builds one block per inner exception (type name, message,
        /// stack trace); otherwise builds a single block. The text reads "an error occurred during
        /// execution". The error count rises by one per call, not per inner exception.
        /// </summary>
        public static void LogException(Exception e)
        {
            var result = string.Empty;

            if (e is AggregateException aggregateException)
            {
                foreach (var innerException in aggregateException.InnerExceptions)
                {
                    result += _currentOperationName + @": при выполнении произошла ошибка: " + innerException.GetType().Name + @": " + innerException.Message + Environment.NewLine + innerException.StackTrace + Environment.NewLine;
                }
            }
            else
            {
                result = _currentOperationName + @": при выполнении произошла ошибка: " + e.GetType().Name + @": " + e.Message + Environment.NewLine + e.StackTrace + Environment.NewLine;
            }

            lock (LockLogFile)
            {
                _logFile.Write(DateTime.Now.ToString(@"dd.MM.yyyy H:mm:ss> ", new CultureInfo(@"ru-RU")) + result);
                _logFile.Flush();
            }

            // Interlocked keeps the count correct when several threads report errors at once.
            System.Threading.Interlocked.Increment(ref _errorCount);

            // Listeners get the original exception first, then the formatted text.
            OnNewError(e);

            OnNewMessage(result);
        }

        /// <summary>
        /// Closes the previous step with an "operation end" line, but only if a step was active. It
        /// then resets progress to 0, writes a "start of operation" line for the new step, and
        /// makes that step current.
        /// </summary>
        public static void LogStartOperation(string name, OperationProgressType operationProgressType)
        {
            var result = string.Empty;
            if (!_currentOperationName.Equals(string.Empty))
            {
                result += _currentOperationName + @": завершение операции" + Environment.NewLine;
                lock (LockLogFile)
                {
                    _logFile.Write(DateTime.Now.ToString(@"dd.MM.yyyy H:mm:ss> ", new CultureInfo(@"ru-RU")) + result);
                    _logFile.Flush();
                }
            }

            // When no step was active, the text passed here is empty.
            OnNewMessage(result);

            OnOperationProgress(0);

            result = name + @": начало операции" + Environment.NewLine;
            lock (LockLogFile)
            {
                _logFile.Write(DateTime.Now.ToString(@"dd.MM.yyyy H:mm:ss> ", new CultureInfo(@"ru-RU")) + result);
                _logFile.Flush();
            }

            // From here on, messages are prefixed with the new step's name.
            _currentOperationName = name;

            OnNewMessage(result);
            OnOperationStarted(name, operationProgressType);
        }

        /// <summary>
        /// Example: step "Import" and percent 40 give "Import: Выполнено 40%" ("40% done"). The
        /// value is not range-checked.
        /// </summary>
        public static void LogOperationProgress(int percent)
        {
            var result = string.Format(@"{0}: Выполнено {1}%{2}", _currentOperationName, percent, Environment.NewLine);

            lock (LockLogFile)
            {
                _logFile.Write(DateTime.Now.ToString(@"dd.MM.yyyy H:mm:ss> ", new CultureInfo(@"ru-RU")) + result);
                _logFile.Flush();
            }

            OnNewMessage(result);
            OnOperationProgress(percent);
        }

        /// <summary>
        /// Records the name for the final summary and tells listeners how many steps to expect.
        /// Unlike the other methods, it does not raise OnNewMessage.
        /// </summary>
        public static void LogMainOperationStarted(string name, int operationsCount)
        {
            var result = name + @" начат" + Environment.NewLine;
            _mainOperationName = name;

            lock (LockLogFile)
            {
                _logFile.Write(DateTime.Now.ToString(@"dd.MM.yyyy H:mm:ss> ", new CultureInfo(@"ru-RU")) + result);
                _logFile.Flush();
            }

            OnMainOperationStarted(name, operationsCount);
        }

        /// <summary>
        /// Flattens the diagnostic fields of a PostgresException into labelled lines.
        /// GetStringOrDefault turns null or empty fields into "-", and the ?. operators make a
        /// missing Statement print "-". Input parameters are joined one per line, or shown as "-"
        /// when there are none.
        /// </summary>
        private static string PreparePostgresMessage(Npgsql.PostgresException e)
        {
            var result = _currentOperationName + ": при выполнении произошла ошибка при работе с БД: " +
                         $"{nameof(Npgsql.PostgresException)}: " + Environment.NewLine +
                         $"{nameof(e.SqlState)}: " + GetStringOrDefault(e.SqlState) + ", " + Environment.NewLine +
                         $"{nameof(e.MessageText)}: " + GetStringOrDefault(e.MessageText) + ", " + Environment.NewLine +
                         $"{nameof(e.Source)}: " + GetStringOrDefault(e.Source) + ", " + Environment.NewLine +
                         $"{nameof(e.Detail)}: " + GetStringOrDefault(e.Detail) + ", " + Environment.NewLine +
                         $"{nameof(e.Line)}: " + GetStringOrDefault(e.Line) + ", " + Environment.NewLine +
                         $"{nameof(e.SchemaName)}: " + GetStringOrDefault(e.SchemaName) + ", " + Environment.NewLine +
                         $"{nameof(e.TableName)}: " + GetStringOrDefault(e.TableName) + ", " + Environment.NewLine +
                         $"{nameof(e.ColumnName)}: " + GetStringOrDefault(e.ColumnName) + ", " + Environment.NewLine +
                         $"{nameof(e.DataTypeName)}: " + GetStringOrDefault(e.DataTypeName) + ", " + Environment.NewLine +
                         $"{nameof(e.ConstraintName)}: " + GetStringOrDefault(e.ConstraintName) + ", " + Environment.NewLine +
                         $"{nameof(e.InternalQuery)}: " + GetStringOrDefault(e.InternalQuery) + ", " + Environment.NewLine +
                         $"{nameof(e.InternalPosition)}: " + e.InternalPosition + ", " + Environment.NewLine +
                         $"{nameof(e.Position)}: " + e.Position + ", " + Environment.NewLine +
                         $"{nameof(e.IsTransient)}: " + e.IsTransient + ", " + Environment.NewLine +
                         $"{nameof(e.Routine)}: " + GetStringOrDefault(e.Routine) + ", " + Environment.NewLine +
                         $"{nameof(e.Severity)}: " + GetStringOrDefault(e.Severity) + ", " + Environment.NewLine +
                         $"{nameof(e.Where)}: " + GetStringOrDefault(e.Where) + ", " + Environment.NewLine +
                         $"{nameof(e.Statement)}.{nameof(e.Statement.SQL)}: " + GetStringOrDefault(e.Statement?.SQL) + ", " + Environment.NewLine +
                         $"{nameof(e.Statement)}.{nameof(e.Statement.Rows)}: " + GetStringOrDefault(e.Statement?.Rows.ToString()) + ", " + Environment.NewLine +
                         $"{nameof(e.Statement)}.{nameof(e.Statement.StatementType)}: " + GetStringOrDefault(e.Statement?.StatementType.ToString()) + ", " + Environment.NewLine +
                         $"{nameof(e.Statement)}.{nameof(e.Statement.InputParameters)}: " + Environment.NewLine +
                         GetStringOrDefault(e.Statement?.InputParameters != null && e.Statement.InputParameters.Any() ?
                                                string.Join(", " + Environment.NewLine, e.Statement.InputParameters.Select(x => "SourceColumn: " + GetStringOrDefault(x.SourceColumn) + ", NpgsqlDbType: " + x.NpgsqlDbType + ", ParameterName: " + GetStringOrDefault(x.ParameterName) + ", Value: " + GetStringOrDefault(x.Value.ToString()))) :
                                                string.Empty) + ", " + Environment.NewLine +
                         $"{nameof(e.Hint)}: " + GetStringOrDefault(e.Hint) + @" " + Environment.NewLine + e.StackTrace + Environment.NewLine;
            return result;
        }

        /// <summary>
        /// Formats like LogException, but expands a PostgresException, whether alone or inside an
        /// AggregateException, through PreparePostgresMessage. This method does not change the
        /// error count.
        /// </summary>
        public static void LogMainOperationFailed(Exception e)
        {
            var result = string.Empty;

            if (e is AggregateException aggregateException)
            {
                foreach (var innerException in aggregateException.InnerExceptions)
                {
                    if (innerException is Npgsql.PostgresException postgresException)
                    {
                        result += PreparePostgresMessage(postgresException);
                    }
                    else
                    {
                        result += _currentOperationName + @": при выполнении произошла ошибка: " + innerException.GetType().Name + @": " + innerException.Message + Environment.NewLine + innerException.StackTrace + Environment.NewLine;
                    }
                }
            }
            else
            {
                if (e is Npgsql.PostgresException postgresException)
                {
                    result += PreparePostgresMessage(postgresException);
                }
                else
                {
                    result = _currentOperationName + @": при выполнении произошла ошибка: " + e.GetType().Name + @": " + e.Message + Environment.NewLine + e.StackTrace + Environment.NewLine;
                }
            }

            // Skips the file write when the outer exception's HResult matches either code tested
            // by CheckIsNotEnoughMemorySpaceException. Inner exceptions of an AggregateException
            // are not checked, and listeners are notified either way.
            if (CheckIsNotEnoughMemorySpaceException(e) == false)
            {
                lock (LockLogFile)
                {
                    _logFile.Write(DateTime.Now.ToString(@"dd.MM.yyyy H:mm:ss> ", new CultureInfo(@"ru-RU")) + result);
                    _logFile.Flush();
                }
            }

            OnMainOperationFailed(result);
        }

        /// <summary>
        /// Example: null or "" gives "-", while "abc" stays "abc".
        /// </summary>
        private static string GetStringOrDefault(string value) => !string.IsNullOrEmpty(value) ? value : "-";

        private static bool CheckIsNotEnoughMemorySpaceException(Exception e) => e.HResult == -2147024857 || e.HResult == -2147024784;

        /// <summary>
        /// Writes the last step's end line, or only a timestamp when no step was active, then the
        /// summary. Example: with main name "Convert" and three logged errors it writes "Convert
        /// завершён. Количество ошибок: 3."; with none it writes "Convert завершён.".
        /// </summary>
        public static void LogMainOperationEnded()
        {
            var result = string.Empty;
            if (!_currentOperationName.Equals(string.Empty))
            {
                result += _currentOperationName + @": завершение операции" + Environment.NewLine;
            }

            lock (LockLogFile)
            {
                _logFile.Write(DateTime.Now.ToString(@"dd.MM.yyyy H:mm:ss> ", new CultureInfo(@"ru-RU")) + result);
                _logFile.Flush();
            }

            result = _errorCount > 0 ? $@"{_mainOperationName} завершён. Количество ошибок: {_errorCount}.{Environment.NewLine}" : _mainOperationName + @" завершён." + Environment.NewLine;

            lock (LockLogFile)
            {
                _logFile.Write(DateTime.Now.ToString(@"dd.MM.yyyy H:mm:ss> ", new CultureInfo(@"ru-RU")) + result);
                _logFile.Flush();
            }

            OnMainOperationEnded();
        }
#endregion

        /// <summary>
        /// Both report paths use the log file's folder. When Path.GetDirectoryName yields null,
        /// they fall back to the user's Personal folder.
        /// </summary>
        public static string GetFullPassPinLogFileName()
        {
            return Path.Combine(Path.GetDirectoryName(_logFileName) ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal), PassPinLogFileName);
        }

        public static string GetFullCardDuplicatesFileName()
        {
            return Path.Combine(Path.GetDirectoryName(_logFileName) ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal), CardDuplicatesFileName);
        }

        /// <summary>
        /// Truncates the report with WriteAllText, then appends one line per entry, so the file
        /// holds only this call's list. PincodesSaved becomes true as soon as the file is open,
        /// before any line is written.
        /// </summary>
        public static void SavePinCodeChanges(List<string> changedPinMessageList)
        {
            var fileName = GetFullPassPinLogFileName();
            File.WriteAllText(fileName, string.Empty);
            using var streamWriter = File.AppendText(fileName);
            PincodesSaved = true;
            foreach (var line in changedPinMessageList)
            {
                 streamWriter.WriteLine(line);
            }

            streamWriter.Flush();
            streamWriter.Close();
        }

        /// <summary>
        /// Uses the same overwrite pattern as SavePinCodeChanges for the card duplicates report,
        /// but sets no flag.
        /// </summary>
        public static void SaveCardDuplicates(List<string> cardInfoList)
        {
            var fileName = GetFullCardDuplicatesFileName();
            File.WriteAllText(fileName, string.Empty);
            using var streamWriter = File.AppendText(fileName);
            foreach (var line in cardInfoList)
            {
                streamWriter.WriteLine(line);
            }

            streamWriter.Flush();
            streamWriter.Close();
        }
    }

    /// <summary>
    /// Holds one checked Oracle connection string for the whole process.
    /// </summary>
    public static class OracleConnectionPart
    {
        public static string ConnectionString { get; private set; }

        /// <summary>
        /// Example: host db, port 1521, service ORCL and user u give "Data Source=db:1521/ORCL;
        /// User Id=u; Password=\"...\"". ConnectionString changes only after the test connection
        /// opens, so a failing call keeps the previous value.
        /// </summary>
        public static void SetConnectionParams(string userName, string password, string serviceName, string host, ushort port)
        {
            var connectionString = $"Data Source={host}:{port}/{serviceName}; User Id={userName}; Password=\"{password}\"";
            CheckConnectionString(connectionString);
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Opens and closes a throwaway connection, so bad credentials or an unreachable host throw
        /// here from OracleConnection.Open.
        /// </summary>
        private static void CheckConnectionString(string connectionString)
        {
            using (OracleConnection connection = new OracleConnection(connectionString))
            {
                connection.Open();
                connection.Close();
            }
        }

        /// <summary>
        /// Throws if SetConnectionParams has never succeeded. Otherwise returns a new, already open
        /// connection, which the caller must dispose.
        /// </summary>
        public static OracleConnection GetConnection()
        {
            if (ConnectionString == null)
            {
                throw new ArgumentException(@"ConnectionString is undefined");
            }

            var oracleConnection = new OracleConnection(ConnectionString);
            oracleConnection.Open();

            return oracleConnection;
        }
    }
}
