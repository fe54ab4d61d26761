/*
 * Carries the records described by ConversionEntity between a database and an XML entity named
 * timetableList. Export adds the Select result to that root and saves it. Import calls Clear,
 * reloads the root and gives its children to Insert. Several fields pair two names, and start_time
 * also has its own text converter.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Scripts
{
    public static class Timetables
    {
        private const string EntityName = "timetableList";
        private const string HumanReadableName = "Расписания";

        /// <summary>
        /// The start_time converter parses with DateTime.Parse under the current culture and keeps
        /// only TimeOfDay, so a value read as 08:30 on any date becomes the TimeSpan 08:30:00.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "timetables",
            "timetable",
            "script.timetables",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("timetable_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("type", "TIMETABLE_TYPE", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("start_time", "START_DATETIME", NpgsqlTypes.NpgsqlDbType.Time, s => DateTime.Parse(s).TimeOfDay),
                new ConversionEntity.Field("is_enabled", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("regard_holidays", "USE_HOLIDAYS", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("regard_halfdays", "USE_SHORTENED_DAYS", NpgsqlTypes.NpgsqlDbType.Boolean),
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
            // Clear is reached before LoadEntity, so it has run even when loading or Insert
            // throws.
            ConversionEntity.Clear(context.Connection);

            var root = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, root.Elements());
        }
    }
}
