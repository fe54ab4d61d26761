/*
 * Transfers material pass rows from mat_values_pass into staff.mat_values_pass through the XML
 * document. Export reads every row described by the sixteen-field list and saves them under the
 * matValuesPassList root. Import clears the target table, loads that root and inserts its
 * children. The target then holds exactly the exported rows. One field list drives both Select and
 * Insert, so a change there affects both directions.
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
    /// Six fields are timestamps with time zone: date_give, date_return, enddate, startdate,
    /// date_confirm and date_create. pass_num is the only varchar. The other nine, including the
    /// to_export and to_import flags, are integers.
    /// </summary>
    public static class MatValuesPass
    {
        /// <summary>
        /// Имя сущности 
        /// </summary>
        const string EntityName = "matValuesPassList";

        /// <summary>
        ///  Отображаемое имя сущности
        /// </summary>
        const string HumanReadableName = "Материальные пропуска";

        /// <summary>
        /// Конвеертируемый объект
        /// </summary>
        static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "mat_values_pass",
            "mat_values_pass",
            "staff.mat_values_pass",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("vp_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("date_give", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("org_dictvalid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("date_return", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("enddate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("startdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("status", NpgsqlDbType.Integer),
                new ConversionEntity.Field("to_export", NpgsqlDbType.Integer),
                new ConversionEntity.Field("to_import", NpgsqlDbType.Integer),
                new ConversionEntity.Field("add_person_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("mat_person_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("date_confirm", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("date_create", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("pass_num", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("passid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
            }
        );
        /// <summary>
        /// Выгрузка  материальных пропусков
        /// </summary>
        /// <param name="context"></param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Concat("Экспорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            var entityExport = new XElement(EntityName);
            // Every selected row is added as a child of the root saved under matValuesPassList.
            entityExport.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, entityExport);

        }
        /// <summary>
        /// Загрузка материальных пропусков
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // The table is emptied before the insert, so repeated imports do not stack copies of
            // the same passes.
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
