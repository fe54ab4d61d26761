/*
 * Moves the replication center's history entries between the database and a saved XML entity.
 * Export follows a log, select, wrap and save path, and Import follows a log, clear, read and
 * insert path, as in its sibling converters.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class CenterHistory
    {
        /// <summary>
        /// Export saves under this key and Import reads under it, so both sides must keep the same
        /// value.
        /// </summary>
        private const string EntityName = "historyList_center";
        private const string HumanReadableName = "История репликации (центр репликации)";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(@"Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(@"Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clear precedes Insert, so the entries this import adds are not removed by it.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// The comment field alone is given two names, comment and comments, while every other
        /// field takes one. change_time is the only TimestampTZ field and also takes
        /// DbHelper.GetNullableLocalDateTimeOffsetFromUtc.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("entry", "RPC_HISTORY", "replication_center.history", new List<ConversionEntity.Field>
        {
            new ConversionEntity.Field("id", NpgsqlDbType.Bigint),
            new ConversionEntity.Field("change_type", NpgsqlDbType.Integer),
            new ConversionEntity.Field("entity_type", NpgsqlDbType.Integer),
            new ConversionEntity.Field("entity_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("entity_description", NpgsqlDbType.Text),
            new ConversionEntity.Field("change_source_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("change_source_name", NpgsqlDbType.Varchar),
            new ConversionEntity.Field("change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("comment", "comments", NpgsqlDbType.Text),
        });
    }
}
