/*
 * Moves the replication center's queue of accepted changes between the database and a saved XML
 * entity. Export logs, selects rows into a root element and saves it. Import logs, clears, reads
 * the entity saved under the same name and inserts its rows.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class Changes
    {
        /// <summary>
        /// This one key is used both when saving and when reading, so changing it leaves earlier
        /// saved data unfound.
        /// </summary>
        private const string EntityName = "centerChangesList_center";
        private const string HumanReadableName = "Очередь изменений, принятых центром репликации (центр репликации)";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(@"Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            // The log text is this prefix followed by HumanReadableName, for example "Импорт:
            // Очередь изменений, принятых центром репликации (центр репликации)".
            context.LogStartOperation(@"Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// center_change_id is Bigint while branch_change_id is Integer. The two TimestampTZ
        /// fields, center_create_time and branch_create_time, each also take
        /// DbHelper.GetNullableLocalDateTimeOffsetFromUtc.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("change", "RPC_CHANGES", "replication_center.changes", new List<ConversionEntity.Field>
        {
            new ConversionEntity.Field("center_change_id", NpgsqlDbType.Bigint),
            new ConversionEntity.Field("branch_change_id", NpgsqlDbType.Integer),
            new ConversionEntity.Field("branch_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("center_create_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("branch_create_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("entity_type", NpgsqlDbType.Integer),
            new ConversionEntity.Field("change_type", NpgsqlDbType.Integer),
            new ConversionEntity.Field("entity_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("apply_result", NpgsqlDbType.Text),
        });
    }
}
