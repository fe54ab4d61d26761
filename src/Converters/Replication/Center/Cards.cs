/*
 * Moves the replication center's access card records between the database and a saved XML entity.
 * Export selects rows through the ConversionEntity description, wraps them in one root element and
 * saves it under EntityName. Import logs, clears, opens a reader on the entity saved under that
 * name and inserts its rows.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class Cards
    {
        /// <summary>
        /// SaveEntity and GetXmlReader both use this key, which ties an export to the import that
        /// later reads it back.
        /// </summary>
        private const string EntityName = "cardList_center";
        private const string HumanReadableName = "Карты доступа (центр репликации)";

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
            // Clear runs before GetXmlReader, so if opening the reader fails, Clear has already
            // been called.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// This static readonly field is initialized before Export or Import first reads it, even
        /// though it is declared below them. Its list holds 18 fields. The three TimestampTZ ones,
        /// create_date, return_date and last_change_time, also take
        /// DbHelper.GetNullableLocalDateTimeOffsetFromUtc, and code is the only Bigint field.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("card", "RPC_CARDS", "replication_center.cards", new List<ConversionEntity.Field>
        {
            new ConversionEntity.Field("card_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("owner_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("code", NpgsqlDbType.Bigint),
            new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("return_date", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("domain", NpgsqlDbType.Integer),
            new ConversionEntity.Field("abbreviation", NpgsqlDbType.Varchar),
            new ConversionEntity.Field("status", NpgsqlDbType.Integer),
            new ConversionEntity.Field("serial_number", NpgsqlDbType.Varchar),
            new ConversionEntity.Field("identifier_type_id", NpgsqlDbType.Integer),
            new ConversionEntity.Field("was_issued", NpgsqlDbType.Boolean),
            new ConversionEntity.Field("use_programmed_code", NpgsqlDbType.Boolean),
            new ConversionEntity.Field("mifare_status", NpgsqlDbType.Integer),
            new ConversionEntity.Field("mifare_serial_number", NpgsqlDbType.Varchar),
            new ConversionEntity.Field("version", NpgsqlDbType.Integer),
            new ConversionEntity.Field("is_deleted", NpgsqlDbType.Boolean),
            new ConversionEntity.Field("last_change_source", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("last_change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
        });
    }
}
