/*
 * Copies replication_center.person_photos to and from the export under the personPhotoList_center
 * key. Export saves what ConversionEntity.Select returns as one element, and Import clears the
 * table and then passes the saved reader to ConversionEntity.Insert.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class PersonPhoto
    {
        private const string EntityName = "personPhotoList_center";
        private const string HumanReadableName = "Фотографии персон (центр репликации)";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var element = new XElement(EntityName);
            element.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, element);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Emptying the table first means that after import only the photos from the file
            // remain.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// The photo is carried as Bytea. last_change_time is a TimestampTZ and gets the same
        /// DbHelper.GetNullableLocalDateTimeOffsetFromUtc argument as in the other replication
        /// center tables, next to an integer version and a Uuid change source.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "personPhoto",
            "RPC_PERSON_PHOTOS",
            "replication_center.person_photos",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("person_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("photo", NpgsqlDbType.Bytea),
                new ConversionEntity.Field("version", NpgsqlDbType.Integer),
                new ConversionEntity.Field("last_change_source", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("last_change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            });
    }
}
