/*
 * Copies synchronisation error descriptions out to an XML entity and back. Export reads rows via
 * the shared ConversionEntity and saves them as one element named by EntityName. Import clears the
 * table, loads that element and inserts its children. The seven-field list below is what both
 * directions read and write.
 */
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Client = Oracle.ManagedDataAccess.Client;
    using Npgsql;
    using System.Xml.Linq;

    public static class UtSyncErrors
    {
        private const string EntityName = "utSyncErrorList";
        private const string HumanReadableName = "Описания ошибок синхронизации";

        /// <summary>
        /// sync_date is TimestampTZ, and ut_sync_errors_id and sessionid are Integer. ip_address,
        /// what_sync, sync_procedure and nvc_error_comments are Varchar.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_sync_errors",
            "ut_sync_errors",
            "atd.ut_sync_errors",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("ut_sync_errors_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("sessionid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("ip_address", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("sync_date", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("what_sync", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("sync_procedure", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("nvc_error_comments", NpgsqlTypes.NpgsqlDbType.Varchar)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Описания ошибок синхронизации", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            // Select's rows become children of this element, and they are what Import later
            // inserts.
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Описания ошибок синхронизации", Logger.OperationProgressType.Undefined);

            // Clear must stay ahead of Insert, or it would also act on the rows just loaded.
            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
