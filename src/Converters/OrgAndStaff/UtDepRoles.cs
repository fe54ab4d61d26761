/*
 * Transfers staff.ut_dep_roles rows between a PostgreSQL connection and the utDepRoleList entity.
 * Export saves a root XElement filled by Select. Import calls Clear, loads the entity under the
 * same name and inserts its children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class UtDepRoles
    {
        #region Экспорт

        /// <summary>
        /// ut_role_id is declared Integer here and in UtReportRoles and UtRoles, but Bigint in
        /// UtFormItemsRoles.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_dep_roles",
            "ut_dep_roles",
            "staff.ut_dep_roles",
            new List<Field>()
            {
                new Field("depid",        NpgsqlDbType.Integer),
                new Field("ut_role_id",   NpgsqlDbType.Integer)
            }
        );

        const string EntityName = "utDepRoleList";
        /// <summary>
        /// This is the same text as in UtRoles, so the two log lines look identical.
        /// </summary>
        const string HumanReadableName = "Роли УРВ ПРО";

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
            ConversionEntity.Clear(context.Connection);

            XElement xEntity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, xEntity.Elements());
        }

        #endregion
    }
}
