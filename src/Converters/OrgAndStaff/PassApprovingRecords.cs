/*
 * Moves pass approval history from the source table PASS_APPROVING_STATUS into
 * webpers.pass_approving_records by way of the XML document. Export reads the rows described by
 * the six-field list and saves them under the passApprovingRecordList root. Import clears the
 * target table, loads that root and inserts each child. The target ends up holding only the
 * exported records.
 */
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
    /// Two fields are renamed on the way: the source columns OPERNO and ID are read for operator_id
    /// and pass_approving_record_id. The other four keep their names. status is carried as varchar,
    /// not as a number, and recordtime as a timestamp with time zone.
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
            "pass_approving_records",
            "PASS_APPROVING_STATUS",
            "webpers.pass_approving_records",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("recordtime", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("operator_id", "OPERNO", NpgsqlDbType.Integer, "operator_id"),
                new ConversionEntity.Field("pass_approving_record_id", "ID", NpgsqlDbType.Integer, "pass_approving_record_id"),
                new ConversionEntity.Field("status", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("passid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("comments", NpgsqlDbType.Varchar),
            }
        );
        /// <summary>
        /// Выгрузка  истории утверждения пропусков
        /// </summary>
        /// <param name="context"></param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Concat("Экспорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            var entityExport = new XElement(EntityName);
            entityExport.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, entityExport);

        }
        /// <summary>
        /// Загрузка  истории утверждения пропусков
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // The table is emptied first, so a repeated import replaces the history instead of
            // appending a second copy.
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
