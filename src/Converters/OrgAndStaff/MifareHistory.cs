/*
 * Copies the mifarehistory card records into staff.mifarehistory by way of the XML document.
 * Export reads every row described by the thirteen-field list and saves them under the
 * mifareHistoryList root. Import empties the target table, loads the same root and inserts each
 * child as a row. The shared field list is the contract between the two sides: a field renamed or
 * retyped there changes both the saved XML and the insert.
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
    /// The key, serial, sector, block, card type, card number and extparams fields are carried as
    /// varchar. maincard is the only smallint. startdate and enddate are timestamps with time zone,
    /// and mifareid and personid are integers.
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
            "mifarehistory",
            "mifarehistory",
            "staff.mifarehistory",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("mifareid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("personid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("startdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("enddate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("userkeya", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("userkeyb", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("serialno", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("maincard", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("extparams", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("sectorno", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("blockno", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("typecard", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("cardno", NpgsqlDbType.Varchar),
            }
        );
        /// <summary>
        /// Выгрузка  мастер-карт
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
        /// Загрузка мастер-карт
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // Clearing first turns the import into a replacement of the whole table rather than an
            // append.
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
