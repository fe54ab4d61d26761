/*
 * Round-trips staff.ut_form_items_roles rows through the utFormItemsRolesList entity. Export wraps
 * Select's output in a root XElement and saves it. Import clears through ConversionEntity.Clear,
 * then loads the entity and inserts its child elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class UtFormItemsRoles
    {
        #region Экспорт

        /// <summary>
        /// Both fields are Bigint, while UtRoles declares ut_role_id as Integer.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_form_items_roles",
            "ut_form_items_roles",
            "staff.ut_form_items_roles",
            new List<Field>()
            {
                new Field("ut_role_id",      NpgsqlDbType.Bigint),
                new Field("ut_form_item_id", NpgsqlDbType.Bigint)
            }
        );

        const string EntityName = "utFormItemsRolesList";
        const string HumanReadableName = "Соответствие элементов интерфейса и ролей";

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

            // xEntity is the saved root, and its children are the rows Export added from Select.
            XElement xEntity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, xEntity.Elements());
        }

        #endregion
    }
}
