/*
 * Gives export converters one object that carries the open Oracle connection. It forwards logging,
 * progress and file output to the static Logger, DataKeeper and Exporter. The three flag
 * properties read settings from the BCONSTS table on each access.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Oracle.ManagedDataAccess.Client;

namespace VersionConverter
{
    public class EntityExportContext : IEntityExportContext
    {
        public EntityExportContext(OracleConnection connection)
        {
            Connection = connection;
        }

        public OracleConnection Connection { get; }

        public void LogEvent(string message)
        {
            Logger.LogEvent(message);
        }

        public void LogException(System.Exception e)
        {
            Logger.LogException(e);
        }

        public void LogStartOperation(string name, Logger.OperationProgressType operationProgressType)
        {
            Logger.LogStartOperation(name, operationProgressType);
        }

        public void ReportProgress(int percent)
        {
            Logger.LogOperationProgress(percent);
        }

        public void SaveEntity(string type, XElement info)
        {
            DataKeeper.SaveEntity(type, info);
        }
        
        public XmlWriter GetXmlWriter(string type)
        {
            return DataKeeper.GetXmlWriter(type);
        }

        /// <summary>
        /// Reads the static field on every access, so a list set later through
        /// Exporter.SetExportServerNameList is seen here.
        /// </summary>
        public List<string> ExportServerNameList => Exporter.ExportServerNameList;

        /// <summary>
        /// Each read runs a new query. Only the exact value "0" disables audit. When no row
        /// matches, ExecuteScalar returns null, which differs from "0", so audit counts as enabled.
        /// </summary>
        public bool IsAuditEnabled
        {
            get
            {
                using (var cmd = new OracleCommand("select CONST_VALUE from BCONSTS " +
                    "where CONST_NAME = 'LOG_HISTORY'", Connection))
                {
                    return (string)cmd.ExecuteScalar() != "0";
                }
            }
        }

        /// <summary>
        /// The as-cast turns a missing row or a non-string value into null. Only the exact string
        /// "1" yields true.
        /// </summary>
        public bool IsReplicationEnabled
        {
            get
            {
                using (var cmd = new OracleCommand("select CONST_VALUE from BCONSTS " +
                    "where CONST_NAME = 'Replication.IsIn'", Connection))
                {
                    var value = cmd.ExecuteScalar() as string;
                    return string.Equals(value, "1");
                }
            }
        }

        /// <summary>
        /// Same rule as IsReplicationEnabled, applied to the Replication.IsCenterEnabled setting.
        /// </summary>
        public bool IsReplicationCenterEnabled
        {
            get
            {
                using (var cmd = new OracleCommand("select CONST_VALUE from BCONSTS " +
                                            "where CONST_NAME = 'Replication.IsCenterEnabled'", Connection))
                {
                    var value = cmd.ExecuteScalar() as string;
                    return string.Equals(value, "1");
                }
            }
        }
    }
}
