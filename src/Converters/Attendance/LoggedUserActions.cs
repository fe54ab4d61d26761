/*
 * Copies the user action list out to an XML entity and back again. Export reads rows through the
 * static ConversionEntity, wraps them in an element named after EntityName and saves that element.
 * Import clears the table, loads the entity saved under the same name and inserts its child
 * elements. The two methods share only EntityName and the one ConversionEntity instance.
 */
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Client = Oracle.ManagedDataAccess.Client;
    using Npgsql;
    using System.Xml.Linq;

    public static class LoggedUserActions
    {
        private const string EntityName = "loggedUserActionList";
        private const string HumanReadableName = "Протоколируемые действия пользователей";

        /// <summary>
        /// Both methods go through this one instance, so its two-column list governs export and
        /// import alike.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "user_actions",
            "user_actions",
            "atd.user_actions",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("name", NpgsqlTypes.NpgsqlDbType.Varchar)
            });                                                                

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Протоколируемые действия пользователей", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Протоколируемые действия пользователей", Logger.OperationProgressType.Undefined);

            // Clear is called before any row goes in; moved after Insert, it would also act on the
            // rows just loaded.
            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
