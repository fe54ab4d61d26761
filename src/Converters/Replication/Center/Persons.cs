/*
 * Transfers the replication_center.persons table, the widest record in this group, between the
 * database and the export under the personList_center key. Export collects what
 * ConversionEntity.Select returns into one element and saves it. Import clears the table and
 * streams the saved element back through ConversionEntity.Insert, so the table is replaced
 * wholesale. Both directions use the single field list at the bottom, so a column added or removed
 * there changes export and import together.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class Persons
    {
        /// <summary>
        /// SaveEntity and GetXmlReader both use this key, so Import looks for what Export stored
        /// under it.
        /// </summary>
        private const string EntityName = "personList_center";
        private const string HumanReadableName = "Персоны (центр репликации)";

        public static void Export(IEntityExportContext context)
        {
            // Names the operation with HumanReadableName, so the log entry matches the other
            // replication center converters.
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var element = new XElement(EntityName);
            // The empty second argument is passed exactly as in every other converter here.
            element.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, element);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // The table is emptied before any row is read from the file, so persons not present in
            // the file are removed by the import.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            // The whole reader goes to ConversionEntity.Insert at once, unlike the common settings
            // import, which walks elements itself to track ids.
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// Column types need care when changed. create_date and last_change_time are TimestampTZ
        /// and get the DbHelper.GetNullableLocalDateTimeOffsetFromUtc argument, while
        /// person_agreement_date is a plain Timestamp with no third argument. document_issue_date
        /// and birth_date are Date, sex is Smallint, and is_person_agreement_exists is Integer even
        /// though is_deleted is Boolean. The twenty additional_field columns are all Varchar. Each
        /// field uses a single name, with no second upper-case name as in the settings table.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "person",
            "RPC_PERSONS",
            "replication_center.persons",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("person_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("owner_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("category_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("first_name", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("second_name", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("table_no", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("document_type_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("document_series", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("document_number", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("document_issue_date", NpgsqlDbType.Date),
                new ConversionEntity.Field("document_issue_organ_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("birth_date", NpgsqlDbType.Date),
                new ConversionEntity.Field("birth_place", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("address", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("citizenship_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("priority", NpgsqlDbType.Integer),
                new ConversionEntity.Field("organization_node_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
                new ConversionEntity.Field("phone", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_phone", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("email", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("post_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("corp_code", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("sex", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("blocked_count", NpgsqlDbType.Integer),
                new ConversionEntity.Field("additional_field_1", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_2", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_3", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_4", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_5", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_6", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_7", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_8", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_9", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_10", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_11", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_12", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_13", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_14", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_15", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_16", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_17", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_18", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_19", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("additional_field_20", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("comments", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("version", NpgsqlDbType.Integer),
                new ConversionEntity.Field("is_deleted", NpgsqlDbType.Boolean),
                new ConversionEntity.Field("last_change_source", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("last_change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
                new ConversionEntity.Field("person_agreement_date", NpgsqlDbType.Timestamp),
                new ConversionEntity.Field("is_person_agreement_exists", NpgsqlDbType.Integer),
            });
    }
}
