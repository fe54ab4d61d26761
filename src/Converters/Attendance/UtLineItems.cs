/*
 * Copies shift schedule item rows out to an XML entity and back. Export selects through the static
 * ConversionEntity and saves under EntityName, and Import clears, loads and inserts. One field,
 * voffset, carries its own read function, so its value is converted while rows are read rather
 * than taken as-is.
 */
using System;
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Npgsql;
    using System.Xml.Linq;

    public static class UtLineItems
    {
        private const string EntityName = "utLineItemsList";
        private const string HumanReadableName = "Элементы графиков сменности";

        /// <summary>
        /// date_mark is plain Timestamp, not TimestampTZ. voffset is built with a second name,
        /// OFFSET, the Double type, a read function and a trailing null. The function takes a
        /// reader and column index and returns an empty string for a database NULL; otherwise it
        /// reads a double and casts it to decimal, so 2.5 becomes 2.5m. The object cast lets both
        /// branches of the conditional share one type.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_line_items",
            "ut_line_items",
            "atd.ut_line_items",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("ut_line_item_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("ut_line_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("nday", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("alt_ut_regime_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("ut_regime_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("date_mark", NpgsqlTypes.NpgsqlDbType.Timestamp),
                new ConversionEntity.Field("voffset", "OFFSET", NpgsqlTypes.NpgsqlDbType.Double,
                    (r, i) => r.IsDBNull(i) ? (object)string.Empty : (decimal)r.GetDouble(i),
                    null)            
             });            

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Элементы графиков сменности", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Элементы графиков сменности", Logger.OperationProgressType.Undefined);

            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            // Insert receives the child elements of the loaded entity, which Export built from
            // Select's rows.
            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
