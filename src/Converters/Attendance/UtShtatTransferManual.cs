/*
 * Copies manual position-transfer rows out to an XML entity and back. Export selects through the
 * static ConversionEntity and saves the rows under EntityName. Import clears the table, loads that
 * entity and inserts its children. Unlike the other converters here, HumanReadableName is public,
 * so code outside this class can read it.
 */
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Client = Oracle.ManagedDataAccess.Client;
    using Npgsql;
    using System.Xml.Linq;

    public static class UtShtatTransferManual
    {
        private const string EntityName = "utShtatTransferManualList";
        /// <summary>
        /// Public const, so code in other classes can reference it at compile time.
        /// </summary>
        public const string HumanReadableName = "Ручной перевод сотрудников с должности на должность";

        /// <summary>
        /// Eight fields, holding old and new department and post ids side by side. sync_date is the
        /// only TimestampTZ, and every other field is Integer.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_shtat_transfer_manual",
            "ut_shtat_transfer_manual",
            "atd.ut_shtat_transfer_manual",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("ut_shtat_transfer_manual_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("personid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("depid_old", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("postid_old", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("depid_new", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("postid_new", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("sessionid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("sync_date", NpgsqlTypes.NpgsqlDbType.TimestampTZ)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Ручной перевод сотрудников с должности на должность", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Ручной перевод сотрудников с должности на должность", Logger.OperationProgressType.Undefined);

            // Clear is called before the load, so it never acts on the rows this import inserts.
            ConversionEntity.Clear(context.Connection);

            // The name must match the one Export passed to SaveEntity.
            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
