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
    /// Converts master card history, with keys, serial number and card number carried as strings.
    /// </summary>
    public static class MifareHistory
    {
        /// <summary>
        /// Имя сущности 
        /// </summary>
        const string EntityName = "mifareHistoryList";

        /// <summary>
        ///  Отображаемое имя сущности
        /// </summary>
        const string HumanReadableName = "Мастер-карты";

        /// <summary>
        /// Конвеертируемый объект
        /// </summary>
        static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            sourceTable: "mifarehistory",
            targetTable: "mifarehistory",
            conversionTable: "staff.mifarehistory",
            fields: new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field(targetField:"mifareid", typeTransfered:NpgsqlDbType.Integer),
                new ConversionEntity.Field(targetField:"personid", typeTransfered:NpgsqlDbType.Integer),
                new ConversionEntity.Field(targetField:"startdate", typeTransfered:NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field(targetField:"enddate", typeTransfered:NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field(targetField:"userkeya", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"userkeyb", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"serialno", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"maincard", typeTransfered:NpgsqlDbType.Smallint),
                new ConversionEntity.Field(targetField:"extparams", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"sectorno", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"blockno", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"typecard", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"cardno", typeTransfered:NpgsqlDbType.Varchar),
            }
        );
        /// <summary>
        /// Выгрузка  мастер-карт
        /// </summary>
        /// <param name="context"></param>
        public static void Export(IEntityExportContext context)
        {
            // The progress type is Undefined, the same as for the other entities.
            context.LogStartOperation(string.Concat("Экспорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            var entityExport = new XElement(EntityName);
            // Every card record is exported, including those whose enddate has passed.
            entityExport.Add(ConversionEntity.Select(context.Connection, ""));
            // The entity name used here is the one Import looks up.
            context.SaveEntity(EntityName, entityExport);

        }
        /// <summary>
        /// Загрузка мастер-карт
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            // This is the import half for master card history.
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // Existing card history is deleted before the new rows go in.
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
            // maincard is sent as Smallint, so its value must fit in 16 bits.
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
