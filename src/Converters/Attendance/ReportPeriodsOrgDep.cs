/*
 * Carries the link table between report periods and organizations, which has two integer columns,
 * rp_report_period_id and orgdepid. Export saves the Oracle rows under reportPeriodsOrgDepList.
 * Import clears the PostgreSQL table, then loads and inserts the saved children.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;

// спецификация файла списка доступных организаций
namespace VersionConverter.Converters.Attendance
{
    public static class ReportPeriodsOrgDep
    {
        private const string EntityName = "reportPeriodsOrgDepList";
        private const string HumanReadableName = "Список доступных организаций";
        /// <summary>
        /// Used for both of the entity's first two arguments, so the two names cannot drift apart.
        /// </summary>
        private const string ConversionEntityName = "rp_report_periods_orgdep";

        private static readonly Tools.ConversionEntity ConversionEntity = new Tools.ConversionEntity(ConversionEntityName, ConversionEntityName, "atd.rp_report_periods_orgdep",
            new List<Tools.ConversionEntity.Field>() {
                new Tools.ConversionEntity.Field("rp_report_period_id", NpgsqlDbType.Integer),
                new Tools.ConversionEntity.Field("orgdepid", NpgsqlDbType.Integer)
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

            // Clear is called before the file is read, so it still happens if LoadEntity throws.
            ConversionEntity.Clear(context.Connection);

            var element = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, element.Elements());
        }
    }
}
