/*
 * Copies replication_center.person_bio to and from the export under the personBioList_center key.
 * Export saves what ConversionEntity.Select returns as one element, and Import empties the table
 * before handing the saved reader to ConversionEntity.Insert.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class PersonBio
    {
        private const string EntityName = "personBioList_center";
        private const string HumanReadableName = "Информация о биометрии персон (центр репликации)";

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
            // The table is emptied before inserting, so after import it holds only the rows from
            // the file.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// last_change_time is the only field typed TimestampTZ and the only one given a third
        /// argument, DbHelper.GetNullableLocalDateTimeOffsetFromUtc. The other three fields are a
        /// Uuid person key, an integer version and a Uuid change source.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "personBio",
            "RPC_PERSON_BIO",
            "replication_center.person_bio",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("person_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("version", NpgsqlDbType.Integer),
                new ConversionEntity.Field("last_change_source", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("last_change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            });
    }
}
