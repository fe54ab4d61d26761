/*
 * Moves the replication center's passes between the database and a saved XML entity. Export logs,
 * selects rows through the ConversionEntity description, wraps them in one root element and saves
 * it under EntityName. Import logs, clears the stored rows, opens a reader on the entity saved
 * under the same name and inserts its rows. Only ConversionEntity, a static readonly field, is
 * shared by the two methods.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class Passes
    {
        /// <summary>
        /// SaveEntity and GetXmlReader both use this key, so changing it means an import no longer
        /// finds passes exported earlier.
        /// </summary>
        private const string EntityName = "passList_center";
        private const string HumanReadableName = "Пропуска (центр репликации)";

        public static void Export(IEntityExportContext context)
        {
            // The log text is this prefix followed by HumanReadableName, for example "Экспорт:
            // Пропуска (центр репликации)".
            context.LogStartOperation(@"Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(@"Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clear runs before GetXmlReader and Insert, so it has already run if either of them
            // fails, and it never removes rows this call inserts.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// This field is initialized before Export or Import first reads it, despite being declared
        /// below them. The list holds 28 fields, and all nine TimestampTZ fields also take
        /// DbHelper.GetNullableLocalDateTimeOffsetFromUtc. Two change-tracking groups are present:
        /// version, last_change_source and last_change_time, and version_properties,
        /// last_change_properties_source and last_change_properties_time. comments is Varchar here,
        /// while CenterHistory declares its comment field as Text.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("pass", "RPC_PASSES", "replication_center.passes", new List<ConversionEntity.Field>
        {
            new ConversionEntity.Field("pass_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("owner_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("person_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("type", NpgsqlDbType.Integer),
            new ConversionEntity.Field("kind_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("card_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("status", NpgsqlDbType.Integer),
            new ConversionEntity.Field("global_access_level_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("alter_date", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("start_date", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("end_date", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("return_date", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("visit_goal_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("return_reason_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("block_reason_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("form_id_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("block_date", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("unblock_date", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("no_anti_passback", NpgsqlDbType.Boolean),
            new ConversionEntity.Field("comments", NpgsqlDbType.Varchar),
            new ConversionEntity.Field("version", NpgsqlDbType.Integer),
            new ConversionEntity.Field("is_deleted", NpgsqlDbType.Boolean),
            new ConversionEntity.Field("last_change_source", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("last_change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("version_properties", NpgsqlDbType.Integer),
            new ConversionEntity.Field("last_change_properties_source", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("last_change_properties_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
        });
    }
}
