/*
 * Copies replication_center.person_bio_entries to and from the export under the
 * personBioEntryList_center key. Export saves what ConversionEntity.Select returns as one element,
 * and Import clears the table and then streams the saved reader through ConversionEntity.Insert.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class PersonBioEntries
    {
        private const string EntityName = "personBioEntryList_center";
        private const string HumanReadableName = "Биометрические данные персон (центр репликации)";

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
            // Clearing before the insert makes import replace every existing entry rather than
            // merge with it.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// Keyed by person_uid and index_id, with a Boolean duress flag and the template stored as
        /// Bytea. comment is the only field here given a second name, comments.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "bioEntry",
            "RPC_PERSON_BIO_ENTRIES",
            "replication_center.person_bio_entries",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("person_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("index_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("is_duress", NpgsqlDbType.Boolean),
                new ConversionEntity.Field("comment", "comments", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("template", NpgsqlDbType.Bytea),
            });
    }
}
