/*
 * Copies work day and shift rows out to an XML entity and back. Export selects via the static
 * ConversionEntity and saves under EntityName. Import clears the table, loads the entity saved
 * under the same name and inserts its children. The eighteen-field list below drives both
 * directions, so a column change there affects what is saved and what can be loaded back.
 */
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Client = Oracle.ManagedDataAccess.Client;
    using Npgsql;
    using System.Xml.Linq;

    public static class UtRegimes
    {
        private const string EntityName = "utRegimeList";
        private const string HumanReadableName = "Рабочие дни и смены";

        /// <summary>
        /// Only period_begin_time and period_end_time are time-typed, both TimestampTZ. The length,
        /// delay and regime start and end columns are declared Varchar. read_only is Smallint, and
        /// r and ut_regime_id are Integer.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_regimes",
            "ut_regimes",
            "atd.ut_regimes",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("ut_regime_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("regime_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("length_when_away", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("length_away", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("delay_start", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("delay_end", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("period_begin_time", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("period_end_time", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("abr", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("voffset", "OFFSET", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("r", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("default_wdt_code", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("descr", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("regime_length", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("regime_start", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("regime_end", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("read_only", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("smena", NpgsqlTypes.NpgsqlDbType.Varchar)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Рабочие дни и смены", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            // Rows from Select become children of the EntityName element built just above.
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Рабочие дни и смены", Logger.OperationProgressType.Undefined);

            // Clear is called ahead of Insert; reversed, it would also act on the rows just
            // loaded.
            ConversionEntity.Clear(context.Connection);

            // This must be the name Export used with SaveEntity, or the saved data is not found
            // under it.
            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
