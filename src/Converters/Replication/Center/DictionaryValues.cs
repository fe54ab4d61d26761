/*
 * Moves the replication center's dictionary values between the database and a saved XML entity.
 * Export wraps the rows selected through ConversionEntity in one root element and saves it, and
 * Import clears the stored rows, then inserts those read back.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class DictionaryValues
    {
        /// <summary>
        /// Export saves under this key and Import reads under it, so renaming it breaks reading
        /// entities saved earlier.
        /// </summary>
        private const string EntityName = "dictValList_center";
        private const string HumanReadableName = "Словарные значения (центр репликации)";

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
            // Clear runs before GetXmlReader and Insert, so it has already run if either of them
            // fails.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// There are seven fields. The final four, version, is_deleted, last_change_source and
        /// last_change_time, match the tails of the Branches and GlobalAccessLevels lists.
        /// last_change_time alone also takes DbHelper.GetNullableLocalDateTimeOffsetFromUtc.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("dictVal", "RPC_DICTIONARY_VALUES", "replication_center.dictionary_values", new List<ConversionEntity.Field>
        {
            new ConversionEntity.Field("dictionary_value_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("dictionary_id", NpgsqlDbType.Integer),
            new ConversionEntity.Field("value", NpgsqlDbType.Varchar),
            new ConversionEntity.Field("version", NpgsqlDbType.Integer),
            new ConversionEntity.Field("is_deleted", NpgsqlDbType.Boolean),
            new ConversionEntity.Field("last_change_source", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("last_change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
        });
    }
}
