/*
 * Mirror of the export context for importers: a PostgreSQL connection to write to, logging,
 * progress, and reading back an entity's XML by its type name.
 */
using System.Xml;
using System.Xml.Linq;
using Npgsql;

namespace VersionConverter
{
    public interface IEntityImportContext
    {
        NpgsqlConnection Connection { get; }

        void LogEvent(string message);
        void ReportProgress(int percent);
        XElement LoadEntity(string type);
        XmlReader GetXmlReader(string type);
        void LogStartOperation(string name, Logger.OperationProgressType operationProgressType = Logger.OperationProgressType.Undefined);
    }
}
