/*
 * Copies reports.rptgroups, the id and name of each report group, through rptGroupList. Export
 * saves the rows from Select under that root. Import clears the table, then loads the root and
 * inserts its children.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    /// <summary>
    /// Copies the report groups that rpt.group_id refers to through XML.
    /// </summary>
    public static class RptGroups
    {
        private const string EntityName = "rptGroupList";
        private const string HumanReadableName = "Группы отчётов";

        /// <summary>
        /// ExportTests inserts group 2 "Учёт", which rpt 300 points to by group_id. It then finds a
        /// rptgroups element with group_id 2 and that group_name in rptGroupList.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "rptgroups",
                "rptgroups",
                "reports.rptgroups",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("group_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("group_name", NpgsqlTypes.NpgsqlDbType.Varchar),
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
