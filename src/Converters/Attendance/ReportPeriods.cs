/*
 * Exports and imports the report period table, whose begin, end and creation columns are
 * timestamps with time zone. Export reads rows over the Oracle connection, wraps them in a
 * reportPeriodList element and saves it through the context. Import clears the target, loads the
 * element under the same name and inserts its children.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;

namespace VersionConverter.Converters.Attendance
{
    public static class ReportPeriods
    {
        private const string EntityName = "reportPeriodList";
        private const string HumanReadableName = "Учётные периоды";

        /// <summary>
        /// The first two constructor arguments are identical here. The field list ends with a
        /// trailing comma, which C# collection initializers accept.
        /// </summary>
        private static readonly Tools.ConversionEntity ConversionEntity = new Tools.ConversionEntity(
            "rp_report_periods",
            "rp_report_periods",
            "atd.rp_report_periods",
            new List<Tools.ConversionEntity.Field>() {
                new Tools.ConversionEntity.Field("rp_report_period_id", NpgsqlDbType.Integer),
                new Tools.ConversionEntity.Field("dbegin", NpgsqlDbType.TimestampTZ),
                new Tools.ConversionEntity.Field("dend", NpgsqlDbType.TimestampTZ),
                new Tools.ConversionEntity.Field("report_period_name", NpgsqlDbType.Varchar),
                new Tools.ConversionEntity.Field("report_status", NpgsqlDbType.Integer),
                new Tools.ConversionEntity.Field("date_created", NpgsqlDbType.TimestampTZ),
                new Tools.ConversionEntity.Field("operno", NpgsqlDbType.Integer),
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Format("Экспорт: {0}", HumanReadableName));

            var element = new XElement(EntityName);
            element.Add(ConversionEntity.Select(context.Connection));

            context.SaveEntity(EntityName, element);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Format("Импорт: {0}", HumanReadableName));

            ConversionEntity.Clear(context.Connection);

            // LoadEntity uses the same EntityName constant as SaveEntity in Export, so renaming it
            // breaks reading files saved under the old name.
            var element = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, element.Elements());
        }
    }
}
