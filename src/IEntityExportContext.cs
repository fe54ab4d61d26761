/*
 * Describes what an exporter gets from its caller: an Oracle connection to read from, logging and
 * progress reporting, and a place to save each entity's XML by type name.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Oracle.ManagedDataAccess.Client;

namespace VersionConverter
{
    public interface IEntityExportContext
    {
        OracleConnection Connection { get; }
        List<string> ExportServerNameList { get; }

        void LogEvent(string message);
        void LogException(System.Exception e);
        void LogStartOperation(string name, Logger.OperationProgressType operationProgressType = Logger.OperationProgressType.Undefined);
        void ReportProgress(int percent);
        void SaveEntity(string type, XElement info);
        XmlWriter GetXmlWriter(string type);
    }
}
