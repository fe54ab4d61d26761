/*
 * Exports the car register from Oracle to XML with a hand-written reader instead of
 * ConversionEntity.Select, then imports it into staff.cars with the entity's Insert. The manual
 * reader leaves NULL columns out of each element and turns car_photo bytes into Base64 text. After
 * the row elements, Export appends the next value of the Oracle sq_cars sequence. Import writes
 * that value into two PostgreSQL sequences and then rewrites every regno so that Cyrillic letters
 * shaped like Latin ones become Latin.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class Cars
    {
        /// <summary>
        /// Export does not use this entity, so its field list and the hand-written SELECT below
        /// must be kept in step by hand; a column added to one is not picked up by the other.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("cars", "cars", "staff.cars",
                                 new List<ConversionEntity.Field>
                                 {
                                    new ConversionEntity.Field("oper_host", NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("car_description", NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("car_year", NpgsqlDbType.Numeric),
                                    new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ),
                                    new ConversionEntity.Field("car_model", NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("regno", NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("cars_id", NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("rec_version", NpgsqlDbType.Numeric),
                                    new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
                                    new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
                                    new ConversionEntity.Field("operno", NpgsqlDbType.Numeric),
                                    new ConversionEntity.Field("car_type_str", NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("car_owner_str", NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("car_volume", NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("car_weight", NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("car_color_str", NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("car_photo", NpgsqlDbType.Bytea),
                                    new ConversionEntity.Field("car_status", NpgsqlDbType.Integer)
                                 });

        private const string EntityName                  = "carsList";
        private const string HumanReadableName           = "Автотранспорт";
        private const string SeqValueElementName         = "sequence";
        /// <summary>
        /// Export names each row element with this constant and Import keeps only children with it,
        /// so both sides stay tied through it.
        /// </summary>
        private const string ConversionEntityName        = "cars";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Автотранспорт", Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            var connection = context.Connection;

            // Columns are read back by position, so the order of this list fixes the indices used
            // below: 0 is cars_id, 4 is car_photo and 18 is car_status. Reordering the list
            // without changing the indices would store values under the wrong attribute names.
            using (var cmd = new OracleCommand(@"select cars_id,
       regno,
       car_model,
       car_description,
       car_photo,
       car_year,
       car_color_str,
       car_weight,
       car_volume,
       car_owner_str,
       car_type_str,
       ver_startdate,
       rec_version,
       operno,
       operation_mode,
       oper_ip_address,
       oper_host,
       create_date,
       car_status
  from cars", connection))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read())
                {
                    var conversionEntityElement = new XElement(ConversionEntityName);
                    root.Add(conversionEntityElement);
                    // cars_id and regno, like car_status at the end, are written without a NULL
                    // check, unlike every other column.
                    conversionEntityElement.Add(new XAttribute("cars_id", reader.GetValue(0)));
                    conversionEntityElement.Add(new XAttribute("regno", reader.GetValue(1)));
                    // A NULL column adds no attribute at all, so in the file an absent attribute
                    // is how NULL is represented.
                    if (!reader.IsDBNull(2))
                        conversionEntityElement.Add(new XAttribute("car_model", reader.GetValue(2)));
                    if (!reader.IsDBNull(3))
                        conversionEntityElement.Add(new XAttribute("car_description", reader.GetValue(3)));
                    // The photo is read as OracleBinary and its raw bytes are stored as Base64
                    // text, because an XML attribute value can only hold characters.
                    if (!reader.IsDBNull(4))
                        conversionEntityElement.Add(new XAttribute("car_photo", Convert.ToBase64String(reader.GetOracleBinary(4).Value)));
                    if (!reader.IsDBNull(5))
                        conversionEntityElement.Add(new XAttribute("car_year", reader.GetValue(5)));
                    if (!reader.IsDBNull(6))
                        conversionEntityElement.Add(new XAttribute("car_color_str", reader.GetValue(6)));
                    if (!reader.IsDBNull(7))
                        conversionEntityElement.Add(new XAttribute("car_weight", reader.GetValue(7)));
                    if (!reader.IsDBNull(8))
                        conversionEntityElement.Add(new XAttribute("car_volume", reader.GetValue(8)));
                    if (!reader.IsDBNull(9))
                        conversionEntityElement.Add(new XAttribute("car_owner_str", reader.GetValue(9)));
                    if (!reader.IsDBNull(10))
                        conversionEntityElement.Add(new XAttribute("car_type_str", reader.GetValue(10)));
                    // The two timestamp columns, ver_startdate here and create_date below, go
                    // through GetNullableValue instead of GetValue.
                    if (!reader.IsDBNull(11))
                        conversionEntityElement.Add(new XAttribute("ver_startdate", reader.GetNullableValue(11)));
                    if (!reader.IsDBNull(12))
                        conversionEntityElement.Add(new XAttribute("rec_version", reader.GetValue(12)));
                    if (!reader.IsDBNull(13))
                        conversionEntityElement.Add(new XAttribute("operno", reader.GetValue(13)));
                    if (!reader.IsDBNull(14))
                        conversionEntityElement.Add(new XAttribute("operation_mode", reader.GetValue(14)));
                    if (!reader.IsDBNull(15))
                        conversionEntityElement.Add(new XAttribute("oper_ip_address", reader.GetValue(15)));
                    if (!reader.IsDBNull(16))
                        conversionEntityElement.Add(new XAttribute("oper_host", reader.GetValue(16)));
                    if (!reader.IsDBNull(17))
                        conversionEntityElement.Add(new XAttribute("create_date", reader.GetNullableValue(17)));
                    conversionEntityElement.Add(new XAttribute("car_status", reader.GetValue(18)));
                }
            
            // The sequence element is added after all row elements; Import finds it by name, so
            // its position does not matter.
            var seqElement = new XElement(SeqValueElementName);
            root.Add(seqElement);

            // Each export advances sq_cars by one through nextval.
            using (var cmd = new OracleCommand("SELECT sq_cars.nextval FROM dual", connection))
            {
                var value = cmd.ExecuteScalar();
                seqElement.Value = value.ToString();
            }

            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Автотранспорт", Logger.OperationProgressType.Undefined);
            var connection = context.Connection;
            ConversionEntity.Clear(connection);
            // ToList is used because the list is scanned twice, once for rows and once for the
            // sequence element.
            var mainElements = context.LoadEntity(EntityName).Elements().ToList();
            //  Загружаем данные с.
            ConversionEntity.Insert(connection, mainElements.Where(x => x.Name == ConversionEntityName));
            //  Загружаем значение последовательности.
            var seqElement = mainElements.FirstOrDefault(x => x.Name == SeqValueElementName);
            // This check runs after Insert, so a file without the sequence element leaves
            // staff.cars filled and still throws WrongFormatError.
            if (seqElement == null)
                throw new AriesException(ErrorCode.WrongFormatError);
            var seqValue = seqElement.Value;
            // The same exported value is given to both staff.sq_cars and staff.cars_cars_id_seq,
            // so the two PostgreSQL sequences get the same starting point.
            PostgresDb.SetSequenceValue(connection, "staff.sq_cars", seqValue);
            PostgresDb.SetSequenceValue(connection, "staff.cars_cars_id_seq", seqValue);

            // This runs over every row after the insert. The inner upper lets lowercase Cyrillic
            // letters match the uppercase source list, and translate then swaps each of the twelve
            // Cyrillic letters for the Latin letter at the same position. For example, 'а123вс'
            // becomes 'А123ВС' and then 'A123BC'; digits and other characters pass through only
            // upper-cased.
            using (var cmd = new NpgsqlCommand("UPDATE staff.cars SET regno = upper(translate(upper(regno), 'АВЕКМНОРСТУХ', 'ABEKMHOPCTYX'));", context.Connection))
                cmd.ExecuteNonQuery();
        }
    }
}
