using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Opers
{
    ///<summary>Привелении профилей</summary>
    public static class RolePrivileges
    {
        /// <summary>
        /// Имя сущности, которая будет подхвачена механизмом импорта и экспорта
        /// </summary>
        private const string EntityName = "rolePrivilegeList";

        /// <summary>
        /// Человекочитаемое имя сущности
        /// </summary>
        private const string HumanReadableName = "Привилегии профилей операторов";

        /// <summary>
        /// Таблица
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "role_privileges",
            "PROFILE_PERMISSIONS",
            "operator.role_privileges",
            new System.Collections.Generic.List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("operator_role_id", "PROFILEID", NpgsqlTypes.NpgsqlDbType.Integer, "operator_role_id"),
                new ConversionEntity.Field("priority", "PRIVLEVEL", NpgsqlTypes.NpgsqlDbType.Integer, "priority"),
                // OriginalAttributeName отличается от локального,
                // т.к. на новых БД заполняются всеми единичками, а до импорта все поля добавляются
                // с дефолтным значением ноль и только потом данные заменяются данными из исходного файла.
                // Заливка селектов бросит ошибку "Дублирование первичного ключа..."
                new ConversionEntity.Field("has_web_login", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("has_local_login", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("has_atdpro_login", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("has_bpers_login", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("has_iks_login", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("has_replb2_login", NpgsqlTypes.NpgsqlDbType.Boolean)
            });

        ///<summary>Экспорт справочника</summary>
        ///<param name="context">Контекст экспорта</param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var resultSet = new XElement(EntityName);
            resultSet.Add(ConversionEntity.Select(context.Connection, string.Empty));
            context.SaveEntity(EntityName, resultSet);
        }

        ///<summary>Импорт справочника</summary>
        ///<param name="context">Контекст импорта</param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // The target table is emptied first, so privileges per role are replaced rather than
            // merged.
            ConversionEntity.Clear(context.Connection);
            var resultSet = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, resultSet.Elements());

            // В БД для ICS2 выставляем доступ на Глобальную навигацию
            const string sql = "update operator.role_privileges set has_inform_login=true where operator_role_id = 7";
            using (var command = new Npgsql.NpgsqlCommand(sql, context.Connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
