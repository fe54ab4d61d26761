/*
 * Copies privilege groups from the source into PostgreSQL table operator.privilege_groups through
 * an XML entity named privilegesGroupsList. Export selects id and name for every row and saves
 * them as children of that element. Import clears the target and inserts every child as loaded,
 * with no extra rows and no sequence handling.
 */
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Opers
{
    ///<summary>Группы привилегий</summary>
    public class PrivilegeGroups
    {
        /// <summary>
        /// Человекочитаемое имя сущности
        /// </summary>
        private const string HumanReadableName = "Группы привилегий";

        /// <summary>
        /// Имя сущности, которая будет подхвачена механизмом импорта и экспорта
        /// </summary>
        private const string EntityName = "privilegesGroupsList";

        /// <summary>
        /// Таблица
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "privileges_groups",
            "opgroups",
            "operator.privilege_groups",
            new System.Collections.Generic.List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("privilege_group_id", "opgroupid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("name", "opgroupname", NpgsqlTypes.NpgsqlDbType.Varchar),
            });

        ///<summary>Экспорт справочника</summary>
        ///<param name="context">Контекст экспорта</param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var resultSet = new XElement(EntityName);
            // Each selected row is added as a child, and the XML attributes carry the first name
            // given to each field, such as privilege_group_id.
            resultSet.Add(ConversionEntity.Select(context.Connection, string.Empty));
            context.SaveEntity(EntityName, resultSet);
        }

        ///<summary>Импорт справочника</summary>
        ///<param name="context">Контекст импорта</param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clear must run before Insert so the table ends up holding only the loaded rows.
            ConversionEntity.Clear(context.Connection);
            var resultSet = context.LoadEntity(EntityName);
            // All children are inserted as they were loaded, with no filtering or defaults added.
            ConversionEntity.Insert(context.Connection, resultSet.Elements());
        }
    }
}
