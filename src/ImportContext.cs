/*
 * Import-side counterpart of the export context. It carries a PostgreSQL connection and reads
 * entity XML files back through DataKeeper, so DataKeeper.SetFolder must point at the exported
 * folder first.
 */
using System.Xml;
using System.Xml.Linq;
using Npgsql;

namespace VersionConverter
{
    public class ImportContext : IEntityImportContext
    {
        public ImportContext(NpgsqlConnection connection)
        {
            Connection = connection;
        }

        public NpgsqlConnection Connection { get; }

        public void LogEvent(string message)
        {
            Logger.LogEvent(message);
        }

        public void ReportProgress(int percent)
        {
            Logger.LogOperationProgress(percent);
        }

        /// <summary>
        /// Returns an empty element named after the type when its file is missing, so callers get
        /// no exception for absent entities.
        /// </summary>
        public XElement LoadEntity(string type)
        {
            return DataKeeper.LoadEntity(type);
        }

        public XmlReader GetXmlReader(string type)
        {
            return DataKeeper.GetXmlReader(type);
        }

        public void LogStartOperation(string name, Logger.OperationProgressType operationProgressType)
        {
            Logger.LogStartOperation(name, operationProgressType);
        }
    }
}
