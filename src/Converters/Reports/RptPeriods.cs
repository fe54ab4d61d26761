/*
 * Copies reports.rptperiods through rptPeriodList. Export logs, puts the rows from Select under
 * that root and saves it. Import logs, clears the table, loads the root and inserts each child.
 * Besides its id and name, a row holds unit_id and unit_count as integers.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    /// <summary>
    /// Copies the report periods that rpt.period_id refers to through XML; unit_id is a time unit of rptdateunits.
    /// </summary>
    public static class RptPeriods
    {
        private const string EntityName = "rptPeriodList";
        private const string HumanReadableName = "Периоды отчётов";

        /// <summary>
        /// ExportTests inserts period 6 "Неделя" with only period_id and period_name set. It still
        /// finds that row in rptPeriodList with the same period_name, so empty unit columns do not
        /// keep a row out of the export.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "rptperiods",
                "rptperiods",
                "reports.rptperiods",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("period_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("period_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("unit_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("unit_count", NpgsqlTypes.NpgsqlDbType.Integer),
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
