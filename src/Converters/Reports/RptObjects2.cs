/*
 * Sends reports.rptobjects2 through the rptObjects2List file; each row ties a report (rpt_id) to
 * an object (objid) with an itype value. Export saves the rows from Select under that root. Import
 * clears the table, loads the root and inserts each child.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    /// <summary>
    /// Copies the objects selected in each report's objects criterion through XML.
    /// </summary>
    public static class RptObjects2
    {
        private const string EntityName = "rptObjects2List";
        private const string HumanReadableName = "Выбранные объекты в критерии объекты";

        /// <summary>
        /// No field here is an id of the row itself: rpt_id points at a report and objid at an
        /// object. itype is carried as a Smallint and this converter does not interpret it.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "rptobjects2",
                "rptobjects2",
                "reports.rptobjects2",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("rpt_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("objid", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("itype", NpgsqlTypes.NpgsqlDbType.Smallint),
                    });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            ConversionEntity.Clear(context.Connection);
            var xl = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, xl.Elements());
        }
    }
}
