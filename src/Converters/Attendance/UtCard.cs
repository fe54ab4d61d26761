/*
 * Copies the card synchronisation table out to an XML entity and back. Export selects rows via the
 * static ConversionEntity and saves them as one element under EntityName. Import clears the table,
 * loads that element by the same name and inserts its children. The five-field list below fixes
 * what is read and written in both directions.
 */
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Client = Oracle.ManagedDataAccess.Client;
    using Npgsql;
    using System.Xml.Linq;

    public static class UtCard
    {
        private const string EntityName = "utCardList";
        private const string HumanReadableName = "Таблица синхронизации пропусков и карт доступа УРВ ПРО";

        /// <summary>
        /// createdate and returndate are both TimestampTZ, cardid and personid are Integer, and
        /// fullcardcode is Varchar.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_card",
            "ut_card",
            "atd.ut_card",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("cardid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("createdate", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("returndate", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("personid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("fullcardcode", NpgsqlTypes.NpgsqlDbType.Varchar)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Таблица синхронизации пропусков и карт доступа УРВ ПРО", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            // The selected rows are added under a fresh element, so each export produces a
            // complete list rather than appending to a previous one.
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Таблица синхронизации пропусков и карт доступа УРВ ПРО", Logger.OperationProgressType.Undefined);

            ConversionEntity.Clear(context.Connection);

            // The name here must match the one Export used with SaveEntity, or the element saved
            // earlier is not the one loaded.
            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
