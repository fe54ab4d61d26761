using System.Linq;
using Npgsql;
using NpgsqlTypes;
using System.Collections.Generic;
using Oracle.ManagedDataAccess.Client;
using System.Xml.Linq;
using System.Data;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    /// <summary>
    /// Converts pass approval history into the webpers schema, unlike the other converters, which
    /// use staff.
    /// </summary>
    public static class PassApprovingRecords
    {
        /// <summary>
        /// Имя сущности 
        /// </summary>
        const string EntityName = "passApprovingRecordList";

        /// <summary>
        ///  Отображаемое имя сущности
        /// </summary>
        const string HumanReadableName = "История утверждения пропусков";

        /// <summary>
        /// Конвеертируемый объект
        /// </summary>
        static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            sourceTable: "pass_approving_records",
            targetTable: "PASS_APPROVING_STATUS",
            conversionTable: "webpers.pass_approving_records",
            fields: new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field(targetField:"recordtime", typeTransfered:NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field(targetField:"operator_id", sourceField: "OPERNO", typeTransfered:NpgsqlDbType.Integer, conversionField:"operator_id"),
                new ConversionEntity.Field(targetField:"pass_approving_record_id", sourceField: "ID", typeTransfered:NpgsqlDbType.Integer, conversionField:"pass_approving_record_id"),
                new ConversionEntity.Field(targetField:"status", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"passid", typeTransfered:NpgsqlDbType.Integer),
                new ConversionEntity.Field(targetField:"comments", typeTransfered:NpgsqlDbType.Varchar),
            }
        );
        /// <summary>
        /// Выгрузка  истории утверждения пропусков
        /// </summary>
        /// <param name="context"></param>
        public static void Export(IEntityExportContext context)
        {
            // The progress type is Undefined for this history table.
            context.LogStartOperation(string.Concat("Экспорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            var entityExport = new XElement(EntityName);
            // Every approval record is exported, with ID mapped to pass_approving_record_id and
            // OPERNO to operator_id.
            entityExport.Add(ConversionEntity.Select(context.Connection, ""));
            // The saved entity name is the key the matching Import uses.
            context.SaveEntity(EntityName, entityExport);

        }
        /// <summary>
        /// Загрузка  истории утверждения пропусков
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            // This is the import half for approval history.
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // The existing approval history is deleted before the new rows are inserted.
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
            // recordtime is inserted as TimestampTZ, and the other fields keep the names shown in
            // the field list.
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
