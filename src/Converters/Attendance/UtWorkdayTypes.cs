/*
 * Copies working-time type rows out to an XML entity and back. Export selects through the static
 * ConversionEntity and saves under EntityName. Import clears the table, loads the entity saved
 * under that name and inserts its children. The field list is the widest among these converters
 * besides UtRegimes, and both directions depend on it matching the data already saved.
 */
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Client = Oracle.ManagedDataAccess.Client;
    using Npgsql;
    using System.Xml.Linq;

    public static class UtWorkdayTypes
    {
        private const string EntityName = "utWorkdayTypeList";
        private const string HumanReadableName = "Виды рабочего времени";

        /// <summary>
        /// Seventeen fields. wdt_code and ut_wdt_id are both Varchar, as are the seven *_def
        /// columns and the pay columns. wdt_type and color are Integer, and wdt_required and
        /// imust_exists_direction are Smallint. No column here is time-typed.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_workday_types",
            "ut_workday_types",
            "atd.ut_workday_types",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("wdt_code", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("ut_wdt_id", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("wdt_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("docum_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("wdt_abr", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("wdt_type", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("wdt_required", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("pay_code", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("pay_account", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("color", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("time_to_add_def", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("ev_time_def", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("holiday_time_def", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("night_time_def", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("sv1_time_def", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("sv2_time_def", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("imust_exists_direction", NpgsqlTypes.NpgsqlDbType.Smallint)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Виды рабочего времени", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            // The selected rows are wrapped under a fresh EntityName element, so the saved entity
            // holds this export's rows only.
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Виды рабочего времени", Logger.OperationProgressType.Undefined);

            // Clear comes first, so it acts only on rows that were present before this import.
            ConversionEntity.Clear(context.Connection);

            // Must use the same name as Export's SaveEntity call, or the saved list is not the one
            // loaded.
            XElement entity = context.LoadEntity(EntityName);

            // Insert receives the child elements, one per row that Export selected.
            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
