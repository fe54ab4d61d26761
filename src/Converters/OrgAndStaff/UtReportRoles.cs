/*
 * Moves staff.ut_reports_roles rows between the database and the utReportRoleList entity. Export
 * collects Select's output in one XElement and saves it by EntityName. Import calls Clear first,
 * then loads and inserts the entity's children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class UtReportRoles
    {
        #region Экспорт

        /// <summary>
        /// ut_role_id and rp_report_id are both declared Integer.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_reports_roles",
            "ut_reports_roles",
            "staff.ut_reports_roles",
            new List<Field>()
            {
                new Field("ut_role_id",    NpgsqlDbType.Integer),
                new Field("rp_report_id",  NpgsqlDbType.Integer)
            }
        );

        const string EntityName = "utReportRoleList";
        const string HumanReadableName = "Соответствия отчётов и ролей";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var xEntity = new XElement(EntityName);
            xEntity.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, xEntity);
        }
        #endregion
        #region Импорт

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clear precedes loading, so if LoadEntity fails, the connection is left after Clear
            // with nothing re-inserted.
            ConversionEntity.Clear(context.Connection);

            XElement xEntity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, xEntity.Elements());
        }

        #endregion
    }
}
