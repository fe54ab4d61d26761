/*
 * Copies operator roles from the source into PostgreSQL table operator.roles through an XML entity
 * named roleList. The field list maps each XML attribute to a column and type. Some fields give a
 * second name, while others give only one, for columns that have no separate source name. Export
 * selects all rows and saves them. Import clears the target and inserts the elements one at a
 * time, so that it can change an element before writing it: role 7 always gets
 * bp_can_show_personal_data_in_search set to 1.
 */
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Opers
{
    ///<summary>Профили операторов</summary>
    public static class Roles
    {
        /// <summary>
        /// Имя сущности, которая будет подхвачена механизмом импорта и экспорта
        /// </summary>
        private const string EntityName = "roleList";

        /// <summary>
        /// Человекочитаемое имя сущности
        /// </summary>
        private const string HumanReadableName = "Роли операторов";

        /// <summary>
        /// Таблица
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "roles",
            "OPERPROFILE",
            "operator.roles",
            new System.Collections.Generic.List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("operator_role_id", "PROFILEID", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("name", "PROFILENAME", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("map_auto_switch", "AUTOSWITCH", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("map_switch_prior", "MAPSWITCHPRIOR", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("min_trouble_prior", "MINTROUBLEPRIOR", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("msg_view_flags", "MSGVIEWFLAGS", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("ext_msg_view_flags", "EXTMSGVIEWFLAGS", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("ext_msg_close_time", "EXTMSGCLOSETIME", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("tool_panels", "TOOLPANELS", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("lbox_mode", "LBOXMODE", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("mapset_id", "MAPSETID", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("bp_can_block", "BP_CANBLOCK", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("dv_perscat", "DVPERSCAT", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("dv_doctype", "DVDOCTYPE", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("dv_sitizenship", "DVSITIZENSHIP", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("dv_passkind", "DVPASSKIND", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("dv_org", "DVORG", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("dv_post", "DVPOST", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("dv_returnreason", "DVRETURNREASON", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("dv_docissueorgan", "DVDOCISSUEORGAN", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("dv_visitgoal", "DVVISITGOAL", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("dv_blockedreason", "DVBLOCKEDREASON", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("bp_const", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("bp_temp", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("bp_once", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("bp_const_addfields", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("bp_temp_addfields", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("bp_once_addfields", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("global_search", "GLOBALSEARCH", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("bp_filter_orgdep", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("bp_snapshot_type", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("dv_values", "DVVALUES", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("dv_passform", "DVPASSFORM", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("bp_usesimple", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("bp_usecomplex", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("bp_readeraction", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("bp_scoc_search", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("bp_accl_templ_cc", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("is_default", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("use_confirmed_comments", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("bp_can_show_personal_data_in_search", "bp_can_show_p_data_in_search", NpgsqlTypes.NpgsqlDbType.Boolean),
                });

        ///<summary>Экспорт справочника</summary>
        ///<param name="context">Контекст экспорта</param>
        public static void Export(IEntityExportContext context)
        {
            // Log entry for the start of the role export, using the same human-readable name as
            // the import log.
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var resultSet = new XElement(EntityName);
            // Each row becomes a child element whose attributes use the first field names, such as
            // operator_role_id, which Import later reads by that name.
            resultSet.Add(ConversionEntity.Select(context.Connection, string.Empty));
            // Saved under EntityName, which Import passes to LoadEntity, so the two names must
            // match.
            context.SaveEntity(EntityName, resultSet);
        }

        ///<summary>Импорт справочника</summary>
        ///<param name="context">Контекст импорта</param>
        public static void Import(IEntityImportContext context)
        {
            // Log entry for the start of the role import.
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clear runs before the first Insert, so the loop below fills the table as Clear
            // leaves it.
            ConversionEntity.Clear(context.Connection);
            // The loaded root's children are the role rows, and there is no sequence element to
            // skip.
            var resultSet = context.LoadEntity(EntityName);

            // Rows are inserted one element at a time instead of all together, so each element can
            // be edited before it reaches the table.
            foreach (var item in resultSet.Elements())
            {
                // Начиная с версии 8.5 есть особый профиль: информатор 2.0 - 7
                if (XelementHelper.GetInt(item, "operator_role_id") == 7)
                {
                    // SetAttributeValue adds the attribute if it is missing and replaces it if
                    // present; for example, a role 7 row exported with 0 is stored with 1, while
                    // rows for other roles keep their exported value.
                    item.SetAttributeValue("bp_can_show_personal_data_in_search", 1);
                }

                // The edited element is inserted right away, so row order in the table follows
                // element order in the file.
                ConversionEntity.Insert(context.Connection, item);
            }
        }
    }
}
