/*
 * Bundles a driver name with an Oracle connection and forwards event messages and progress
 * percentages to the static Logger. It holds no other state.
 */
using Oracle.ManagedDataAccess.Client;

namespace VersionConverter
{
    public class ExportContext
    {
        public ExportContext(string driverName, OracleConnection connection)
        {
            DriverName = driverName;
            Connection = connection;
        }

        public string DriverName { get; }
        public OracleConnection Connection { get; }

        public void LogEvent(string message)
        {
            Logger.LogEvent(message);
        }

        public void ReportProgress(int percent)
        {
            Logger.LogOperationProgress(percent);
        }
    }
}
