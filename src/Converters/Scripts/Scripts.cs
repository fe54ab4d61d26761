/*
 * Moves scheduling, trigger and action tables into PostgreSQL's script schema using the same XML
 * export/import round trip. WeekTimetables and DeviceMessageTriggers export with
 * ConversionEntity.Select, then import by clearing the target and inserting the loaded elements.
 * MonthTimetables exports the same way but rewrites each element's kind and day_number before
 * inserting it. ScriptActions imports the same way but builds its export elements from its own
 * join query instead of Select.
 */
namespace VersionConverter.Converters.Scripts
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Oracle.ManagedDataAccess.Client;
    using VersionConverter.Tools;

    /// <summary>
    /// Конвертер еженедельных расписаний.
    /// </summary>
    public static class WeekTimetables
    {
        /// <summary>
        /// Two columns copied under the same names; days_flags stays the integer it was in the
        /// source.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "week_timetables",
            "WEEK_TIMETABLE",
            "script.week_timetables",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("timetable_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("days_flags", NpgsqlTypes.NpgsqlDbType.Integer)
            });

        /// <summary>
        /// Root element name and storage key shared by Export and Import.
        /// </summary>
        private const string EntityName = "weekTimetableList";
        private const string HumanReadableName = "Еженедельные расписания";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            XElement result = new XElement(EntityName);

            result.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, result);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // The table is cleared before the loaded elements are inserted.
            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }

    /// <summary>
    /// Конвертер ежемесячных расписаний.
    /// </summary>
    public static class MonthTimetables
    {
        /// <summary>
        /// When a Field has two names, the first is the target column and the second is the source
        /// column. kind is filled from DAY_OF_WEEK, and Import then rewrites it.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "month_timetables",
            "MONTH_TIMETABLE",
            "script.month_timetables",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("timetable_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("month_flags", "MONTHS_FLAGS", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("day_number", "DAY_OF_MONTH", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("week_number", "WEEK", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("kind", "DAY_OF_WEEK", NpgsqlTypes.NpgsqlDbType.Integer)
            });

        private const string EntityName = "monthTimetableList";
        private const string HumanReadableName = "Ежемесячные расписания";

        /// <summary>
        /// Exports the raw mapped values; the kind/day_number rewrite happens only on import.
        /// </summary>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            XElement result = new XElement(EntityName);

            result.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, result);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            // Each element is rewritten and inserted on its own, not passed to Insert as one
            // batch.
            foreach (XElement xElement in entity.Elements())
            {
                // Here kind still holds the exported DAY_OF_WEEK value.
                string dayOfWeek = xElement.GetString("kind");
                // An empty kind means the row has no weekday. kind becomes 0 and day_number keeps
                // its DAY_OF_MONTH value.
                if (dayOfWeek.Equals(string.Empty))
                {
                    xElement.SetAttributeValue("kind", 0);
                }
                else
                {
                    // A weekday is present: kind="3" turns into kind=1 and day_number=3, which
                    // replaces the exported DAY_OF_MONTH. week_number and month_flags are left
                    // unchanged.
                    xElement.SetAttributeValue("kind", 1);
                    xElement.SetAttributeValue("day_number", dayOfWeek);
                }

                // Inserted after the rewrite, so the stored row carries the new kind and
                // day_number.
                ConversionEntity.Insert(context.Connection, xElement);
            }
        }
    }

    /// <summary>
    /// Конвертер событий-триггеров.
    /// </summary>
    public static class DeviceMessageTriggers
    {
        /// <summary>
        /// SDN becomes device_id and MSGTYPE_ID becomes driver_message_type_id; trigger_id and
        /// parameters keep their names.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "device_message_triggers",
            "DEVICE_MESSAGE_TRIGGER",
            "script.device_message_triggers",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("trigger_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("device_id", "SDN", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("driver_message_type_id", "MSGTYPE_ID", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("parameters", NpgsqlTypes.NpgsqlDbType.Varchar)
            });

        private const string EntityName = "deviceMessageTriggerList";
        private const string HumanReadableName = "События-триггеры";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            XElement result = new XElement(EntityName);

            // One child element per trigger row, named with the target field names.
            result.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, result);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // Existing triggers are cleared before the loaded ones are inserted.
            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }

    /// <summary>
    ///     Конвертер для таблицы действий сценариев.
    /// </summary>
    public static class ScriptActions
    {
        /// <summary>
        /// Import still uses this field list for Clear and Insert, but Export does not call Select.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "actions",
            "SCCONT",
            "script.actions",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("action_id", "SCCONTID", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("script_device_id", "SCNO", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("target_device_id", "SUBDEVICENO", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("action_type_id", "ACTIONNO", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("execution_order", "EXECNO", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("params", "PARAMVALUE", NpgsqlTypes.NpgsqlDbType.Varchar)
            });
        
        private const string EntityName = "scriptActionList";
        private const string HumanReadableName = "Действия сценариев";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            XElement result = new XElement(EntityName);

            // The inner join exports only sccont rows whose subdeviceno matches a subdevid.sdn. An
            // action with no match is left out. An sdn that appears in several subdevid rows
            // exports the action once per match.
            const string query = "select SCCONTID, SCNO, SUBDEVICENO, ACTIONNO, EXECNO, PARAMVALUE\r\n  from sccont sc, subdevid s\r\n where s.sdn = sc.subdeviceno";
            using (var cmd = new OracleCommand(query, context.Connection))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The element name "actions" and the attribute names match the
                    // ConversionEntity's first name and field names, so Insert reads these
                    // elements the way it reads Select output. Ordinals 0–5 follow the select
                    // list.
                    result.Add(new XElement("actions",
                        new XAttribute("action_id", reader.GetNullableValue(0)),
                        new XAttribute("script_device_id", reader.GetNullableValue(1)),
                        new XAttribute("target_device_id", reader.GetNullableValue(2)),
                        new XAttribute("action_type_id", reader.GetNullableValue(3)),
                        new XAttribute("execution_order", reader.GetNullableValue(4)),
                        new XAttribute("params", reader.GetNullableValue(5))));
                }
            }

            // Saved under scriptActionList, which Import loads back.
            context.SaveEntity(EntityName, result);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            // Every hand-built actions element is inserted as one row.
            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
