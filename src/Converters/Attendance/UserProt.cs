/*
 * Copies the user action protocol rows out to an XML entity and back. Export selects through the
 * static ConversionEntity and saves the result under EntityName. Import clears the table, loads
 * the entity stored under that name and inserts its child elements. Both directions depend on the
 * eight-field list below staying in step with the data already saved.
 */
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Client = Oracle.ManagedDataAccess.Client;
    using Npgsql;
    using System.Xml.Linq;

    public static class UserProt
    {
        private const string EntityName = "userProtList";
        private const string HumanReadableName = "Протокол действий пользователя";

        /// <summary>
        /// adatetime is the only time-typed field and uses TimestampTZ. param1, param2, param3 and
        /// machine_ip are all Varchar, and the ids are Integer.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "user_prot",
            "user_prot",
            "atd.user_prot",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("gid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("adatetime", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("user_action_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("param1", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("param2", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("param3", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("machine_ip", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("operno", NpgsqlTypes.NpgsqlDbType.Integer)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Протокол действий пользователя", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Протокол действий пользователя", Logger.OperationProgressType.Undefined);

            // Clear is called first so it acts only on rows present before this import.
            ConversionEntity.Clear(context.Connection);

            // LoadEntity uses the same EntityName that Export gave SaveEntity, so renaming the
            // constant loses the match with data saved under the old name.
            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
