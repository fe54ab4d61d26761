/*
 * Moves the records described by ConversionEntity out to, and back in from, a saved XML entity.
 * Export wraps the Select result in a timetableTriggerList root saved under that name. Import
 * reads the same name, calls Clear first and feeds the root's child elements to Insert, so
 * EntityName links the two sides.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Scripts
{
    public static class TimetableTriggers
    {
        private const string EntityName = "timetableTriggerList";
        private const string HumanReadableName = "Триггеры по расписанию";

        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "timetable_triggers",
            "TIMETABLE_TRIGGER",
            "script.timetable_triggers",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("trigger_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("timetable_id", NpgsqlTypes.NpgsqlDbType.Integer),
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
            // Clear runs ahead of LoadEntity, so it has already happened even if the load or
            // Insert fails.
            ConversionEntity.Clear(context.Connection);

            var root = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, root.Elements());
        }
    }
}
