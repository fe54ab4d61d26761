/*
 * Copies the operator privilege list from the source into PostgreSQL table operator.privileges
 * through an XML entity named operatorsPrivilegesList. Export selects all rows and saves them as
 * children of that element. Import clears the target table, inserts every child, and then adds the
 * fixed privilege 115 unless the loaded data already contains it.
 */
using System.Linq;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Opers
{
    ///<summary>Привилегии операторов</summary>
    public class OperatorsPrivileges
    {
        /// <summary>
        /// Человекочитаемое имя сущности
        /// </summary>
        private const string HumanReadableName = "Привилегии операторов";

        /// <summary>
        /// Имя сущности, которая будет подхвачена механизмом импорта и экспорта
        /// </summary>
        private const string EntityName = "operatorsPrivilegesList";

        /// <summary>
        /// Таблица
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "operators_privileges",
            "opprivs",
            "operator.privileges",
            new System.Collections.Generic.List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("privilege_id", "opcode", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("privilege_group_id", "opgroupid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("name", "opname", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("priority", "oppriority", NpgsqlTypes.NpgsqlDbType.Integer),
            });

        ///<summary>Экспорт справочника</summary>
        ///<param name="context">Контекст экспорта</param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var resultSet = new XElement(EntityName);
            // The rows become direct children of the root, and this entity has no sequence
            // element, so Import can pass every child to Insert unfiltered.
            resultSet.Add(ConversionEntity.Select(context.Connection, string.Empty));
            context.SaveEntity(EntityName, resultSet);
        }

        ///<summary>Импорт справочника</summary>
        ///<param name="context">Контекст импорта</param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clear runs before Insert, and the optional extra row is added after both.
            ConversionEntity.Clear(context.Connection);
            var resultSet = context.LoadEntity(EntityName);
            // Every child is inserted without a name filter; resultSet is enumerated again below
            // for the id check.
            ConversionEntity.Insert(context.Connection, resultSet.Elements());

            // Privilege 115 is added after the loaded rows, unless the exported data already holds
            // id 115.
            if (resultSet.Elements().Any(x => (string)x.Attribute("privilege_id") == "115"))
                return;
            // The check above compares attribute text, so only a privilege_id of exactly "115"
            // skips this insert; otherwise the row is added with group 2 and priority 90.
            const string sql = @"INSERT INTO operator.privileges (privilege_id, privilege_group_id, name, priority) VALUES 
(115, 2, 'Право на заполнение COVID-сертификатов', 90);";

            // Runs on the same connection as Clear and Insert, after the loaded rows have been
            // inserted.
            using (var command = new Npgsql.NpgsqlCommand(sql, context.Connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
