/*
 * Exports the records described by ConversionEntity into a triggerList XML root, and imports them
 * back from it. Export saves the Select result under that name. Import loads the same name and
 * passes the root's child elements to Insert, after calling Clear. The two fields with a second
 * name map to SCNO and TRIGGER_TYPE.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Scripts
{
    public static class Triggers
    {
        private const string EntityName = "triggerList";
        private const string HumanReadableName = "Триггеры сценариев";

        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "triggers",
            "SCRIPT_TRIGGER",
            "script.triggers",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("trigger_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("script_device_id", "SCNO", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("type", "TRIGGER_TYPE", NpgsqlTypes.NpgsqlDbType.Integer),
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
            // Clear is called before the saved entity is loaded, so it has already run if
            // LoadEntity or Insert throws.
            ConversionEntity.Clear(context.Connection);

            var root = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, root.Elements());
        }
    }
}
