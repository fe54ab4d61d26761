/*
 * Copies the vehicle version history out of Oracle into a saved XML entity and later writes that
 * entity into a PostgreSQL table. Export merges the archived rows of cars_history with the current
 * rows of cars and builds one cars_history element per row. Unlike the sibling exporters, it adds
 * an attribute only when its column is not null, and it stores the photo as Base64 text. Import
 * loads the list saved under carsHistoryList and passes its children to the ConversionEntity
 * below, so it depends on Export having run.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Audit
{
    public static class CarsHistory
    {
        private const string EntityName = "carsHistoryList";
        private const string HumanReadableName = "История автотранспорта";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: История автотранспорта", Logger.OperationProgressType.Undefined);
            var resultElement = new XElement(EntityName);
            // Both branches list the same 20 columns in the same order, and the reader indexes 0
            // to 19 depend on it. Rows from cars get a null ver_enddate and an opertype from
            // DECODE: 1 when rec_version is 0, 2 otherwise, so version 5 gets 2. Sorting by
            // cars_id and then rec_version puts each vehicle's archived versions before its
            // current one.
            string sqlText = @"select *
  from (SELECT cars_id,
               regno,
               car_model,
               car_color_str,
               car_year,
               car_owner_str,
               car_photo,
               car_type_str,
               car_weight,
               car_volume,
               car_description,
               ver_startdate,
               ver_enddate,
               rec_version,
               operno,
               opertype,
               operation_mode,
               oper_ip_address,
               create_date,
               car_status
          FROM cars_history
        union all
        SELECT cars_id,
               regno,
               car_model,
               car_color_str,
               car_year,
               car_owner_str,
               car_photo,
               car_type_str,
               car_weight,
               car_volume,
               car_description,
               ver_startdate,
               null,
               rec_version,
               operno,
               decode(rec_version, 0, 1, 2),
               operation_mode,
               oper_ip_address,
               create_date,
               car_status
          FROM cars)
 order by cars_id, rec_version";

            using (var command = new OracleCommand(sqlText, context.Connection))
            {
                using (var dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // The element is attached to the root before it is filled. Because the
                        // reference is shared, attributes added below still appear in the saved
                        // output.
                        var carsHistoryElement = new XElement("cars_history");
                        resultElement.Add(carsHistoryElement);
                        // cars_id is written without a null check, unlike the columns after it.
                        carsHistoryElement.Add(new XAttribute("cars_id", dr.GetValue(0)));
                        // Each nullable column is checked first and skipped when null, so a row
                        // can have fewer attributes than the query has columns.
                        if (!dr.IsDBNull(1))
                        {
                            carsHistoryElement.Add(new XAttribute("regno", dr.GetValue(1)));
                        }
                        if (!dr.IsDBNull(2))
                        {
                            carsHistoryElement.Add(new XAttribute("car_model", dr.GetValue(2)));
                        }
                        if (!dr.IsDBNull(3))
                        {
                            carsHistoryElement.Add(new XAttribute("car_color_str", dr.GetValue(3)));
                        }
                        if (!dr.IsDBNull(4))
                        {
                            carsHistoryElement.Add(new XAttribute("car_year", dr.GetValue(4)));
                        }
                        if (!dr.IsDBNull(5))
                        {
                            carsHistoryElement.Add(new XAttribute("car_owner_str", dr.GetValue(5)));
                        }

                        if (!dr.IsDBNull(6))
                        {
                            // The OracleBinary value is cast to byte[] and encoded as Base64
                            // because an attribute can only hold text. For example, the bytes 1,
                            // 2, 3 become "AQID". The Bytea field below is the column this value
                            // is meant for.
                            carsHistoryElement.Add(new XAttribute("car_photo", Convert.ToBase64String((byte[])dr.GetOracleBinary(6))));
                        }
                        if (!dr.IsDBNull(7))
                        {
                            carsHistoryElement.Add(new XAttribute("car_type_str", dr.GetValue(7)));
                        }
                        if (!dr.IsDBNull(8))
                        {
                            carsHistoryElement.Add(new XAttribute("car_weight", dr.GetValue(8)));
                        }
                        if (!dr.IsDBNull(9))
                        {
                            carsHistoryElement.Add(new XAttribute("car_volume", dr.GetValue(9)));
                        }
                        if (!dr.IsDBNull(10))
                        {
                            carsHistoryElement.Add(new XAttribute("car_description", dr.GetValue(10)));
                        }
                        if (!dr.IsDBNull(11))
                        {
                            carsHistoryElement.Add(new XAttribute("ver_startdate", dr.GetNullableValue(11)));
                        }
                        // Rows that come from the cars branch always have a null here, so current
                        // versions are saved without a ver_enddate attribute.
                        if (!dr.IsDBNull(12))
                        {
                            carsHistoryElement.Add(new XAttribute("ver_enddate", dr.GetNullableValue(12)));
                        }
                        if (!dr.IsDBNull(13))
                        {
                            carsHistoryElement.Add(new XAttribute("rec_version", dr.GetValue(13)));
                        }
                        if (!dr.IsDBNull(14))
                        {
                            carsHistoryElement.Add(new XAttribute("operno", dr.GetValue(14)));
                        }
                        if (!dr.IsDBNull(15))
                        {
                            carsHistoryElement.Add(new XAttribute("opertype", dr.GetValue(15)));
                        }
                        if (!dr.IsDBNull(16))
                        {
                            carsHistoryElement.Add(new XAttribute("operation_mode", dr.GetValue(16)));
                        }
                        if (!dr.IsDBNull(17))
                        {
                            carsHistoryElement.Add(new XAttribute("oper_ip_address", dr.GetValue(17)));
                        }
                        if (!dr.IsDBNull(18))
                        {
                            carsHistoryElement.Add(new XAttribute("create_date", dr.GetNullableValue(18)));
                        }
                        // car_status is the last column, index 19, and like cars_id it is written
                        // without a null check.
                        carsHistoryElement.Add(new XAttribute("car_status", dr.GetValue(19)));
                    }
                }
            }
            context.SaveEntity(EntityName, resultElement);
        }

        /// <summary>
        /// Describes the Import target, audit.cars_history. Each Field pairs a column name with its
        /// Npgsql type, and the names match the attributes Export writes. car_photo is declared as
        /// Bytea, while the XML carries it as Base64 text.
        /// </summary>
        private readonly static ConversionEntity ConversionEntity =
            new ConversionEntity("cars_history", "cars_history", "audit.cars_history", new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("cars_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("regno", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("car_model", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("car_color_str", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("car_year", NpgsqlDbType.Numeric),
                new ConversionEntity.Field("car_owner_str", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("car_photo", NpgsqlDbType.Bytea),
                new ConversionEntity.Field("car_type_str", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("car_weight", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("car_volume", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("car_description", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("ver_enddate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
                new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
                new ConversionEntity.Field("opertype", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("car_status", NpgsqlDbType.Integer)

            });

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: История автотранспорта", Logger.OperationProgressType.Undefined);
            // Clear is called before loading and inserting, so whatever it does to the target
            // takes effect before any saved row is written.
            ConversionEntity.Clear(context.Connection);

            var element = context.LoadEntity(EntityName);
            // Elements() yields the cars_history children of the saved root in export order.
            // Because Export skips null columns, some of these elements lack attributes that the
            // field list names.
            ConversionEntity.Insert(context.Connection, element.Elements());
        }
    }
}
