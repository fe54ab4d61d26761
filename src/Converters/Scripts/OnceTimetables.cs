/*
 * Copies the records described by ConversionEntity between a database and a saved XML entity.
 * Export adds what Select returns under a onceTimetableList root and saves it under that name.
 * Import loads the same name back and passes the root's child elements to Insert, so both
 * directions must agree on EntityName.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Scripts
{
    public static class OnceTimetables
    {
        private const string EntityName = "onceTimetableList";
        private const string HumanReadableName = "Разовые расписания";

        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "once_timetables",
            "once_timetable",
            "script.once_timetables",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("timetable_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("execute_date", NpgsqlTypes.NpgsqlDbType.Date),
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            var root = new XElement(EntityName);

            root.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clear is called before the entity is loaded, so it has already run if LoadEntity or
            // Insert then throws.
            ConversionEntity.Clear(context.Connection);

            var root = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, root.Elements());
        }
    }
}
