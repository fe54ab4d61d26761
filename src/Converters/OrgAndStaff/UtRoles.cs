/*
 * Exports staff.ut_roles rows into the utRolesList entity and restores them on import. Export
 * builds a root XElement from Select and passes it to SaveEntity. Import clears through
 * ConversionEntity.Clear, loads the entity saved under the same name and inserts its child
 * elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class UtRoles
    {
        #region Экспорт

        /// <summary>
        /// ut_role_id is the same column name that UtDepRoles, UtReportRoles and UtFormItemsRoles
        /// carry. nvc_rolename and nvc_comment are Varchar, and the three limit_ fields are
        /// Smallint.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_roles",
            "ut_roles",
            "staff.ut_roles",
            new List<Field>()
            {
                new Field("nvc_rolename",        NpgsqlDbType.Varchar),
                new Field("nvc_comment",         NpgsqlDbType.Varchar),
                new Field("limit_access_dep",    NpgsqlDbType.Smallint),
                new Field("limit_access_rep",    NpgsqlDbType.Smallint),
                new Field("limit_ut_form_items", NpgsqlDbType.Smallint),
                new Field("ut_role_id",          NpgsqlDbType.Integer)
            }
        );

        const string EntityName = "utRolesList";
        /// <summary>
        /// This is the same text as in UtDepRoles, so the log lines for the two look alike.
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
