/*
 * Copies reports.rptsort through rptSortList. Export saves the rows returned by Select under that
 * root. Import clears the table and inserts each child of the loaded root. Unlike the other report
 * tables here, the first field is text, sort_name, rather than an integer id.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    /// <summary>
    /// Copies the sort orders that rpt.sort_name refers to through XML.
    /// </summary>
    public static class RptSort
    {
        private const string EntityName = "rptSortList";
        private const string HumanReadableName = "Сортировки отчётов";

        /// <summary>
        /// Each row pairs a sort_name with a fieldname and an integer orderno; no field is a
        /// numeric id of the row.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "rptsort",
                "rptsort",
                "reports.rptsort",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("sort_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("fieldname", NpgsqlTypes.NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("orderno", NpgsqlTypes.NpgsqlDbType.Integer),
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
