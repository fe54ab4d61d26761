/*
 * Copies employment contract rows out to an XML entity and back. Export reads through the shared
 * ConversionEntity and saves one element under EntityName. Import clears the table, loads that
 * element and inserts its children. The contract rows hold ut_line_id, cardid and personid columns
 * that share their names with columns carried by other converters in this folder.
 */
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Client = Oracle.ManagedDataAccess.Client;
    using Npgsql;
    using System.Xml.Linq;

    public static class UtShtat
    {
        private const string EntityName = "utShtatList";
        private const string HumanReadableName = "Трудовые договоры";

        /// <summary>
        /// Thirteen fields. dbegin, dend and fact_date are TimestampTZ, and fact_nday is Smallint.
        /// param_ctrlarea_list is the only Varchar.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_shtat",
            "ut_shtat",
            "atd.ut_shtat",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("ut_shtat_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("dbegin", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("dend", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("ut_line_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("voffset", "OFFSET", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("fact_date", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("fact_nday", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("post_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("depid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("cardid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("personid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("mr_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("param_ctrlarea_list", NpgsqlTypes.NpgsqlDbType.Varchar)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Трудовые договоры", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            // The selected rows go under a new element, so the saved entity holds only this
            // export's rows.
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Трудовые договоры", Logger.OperationProgressType.Undefined);

            // Clear precedes the load and insert; placed after Insert, it would also act on the
            // rows just loaded.
            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
