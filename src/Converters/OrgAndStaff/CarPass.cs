/*
 * Moves vehicle pass rows into staff.car_pass together with the id sequence's position. Export
 * saves the rows and one extra "sequence" element into the same root. That element holds a value
 * drawn from the Oracle sequence gen_cpass_id. Import clears the table, inserts only the children
 * named car_pass and then sets the PostgreSQL sequence staff.gen_cpass_id from the saved value.
 * Rows and the sequence element share one parent and are told apart only by element name.
 * ConversionEntityName repeats the entity's first constructor argument, and the import filter
 * depends on that string.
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
    public static class CarPass
    {
        /// <summary>
        /// Имя сущности 
        /// </summary>
        const string EntityName = "carPassList";

        /// <summary>
        ///  Отображаемое имя сущности
        /// </summary>
        const string HumanReadableName = "Транспортные пропуска";

        /// <summary>
        ///  Имя элемента с числовым значением последовательности
        /// </summary>
        const string SeqValueElementName = "sequence";

        /// <summary>
        ///  Имя конвертируемого объекта
        /// </summary>
        const string ConversionEntityName = "car_pass";

        /// <summary>
        /// Конвеертируемый объект
        /// </summary>
        static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "car_pass",
            "car_pass",
            "staff.car_pass",
            new List<ConversionEntity.Field>
            {
				new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("oper_host", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("operation_mode", NpgsqlDbType.Integer),
				new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
				new ConversionEntity.Field("status", NpgsqlDbType.Integer),
				new ConversionEntity.Field("enddate", NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("cars_id_3", NpgsqlDbType.Integer),
				new ConversionEntity.Field("cars_id_2", NpgsqlDbType.Integer),
				new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("date_give", NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("cp_id", NpgsqlDbType.Integer),
				new ConversionEntity.Field("passid", NpgsqlDbType.Integer),
				new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
				new ConversionEntity.Field("date_create", NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("order_num", NpgsqlDbType.Integer),
				new ConversionEntity.Field("cars_id_1", NpgsqlDbType.Integer),
				new ConversionEntity.Field("pass_num", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("date_return", NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("startdate", NpgsqlDbType.TimestampTZ),
            }
        );

        /// <summary>
        /// Выгрузка  транспортных пропусков
        /// </summary>
        /// <param name="context"></param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Concat("Экспорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);

            var entityExport = new XElement(EntityName);
            var conn = context.Connection;
            entityExport.Add(ConversionEntity.Select(conn, ""));
            var entitySequence = new XElement(SeqValueElementName);
            entityExport.Add(entitySequence);
            // nextval advances the Oracle sequence each time Export runs, so two exports save
            // different numbers. The number is stored as text: a result of 57 becomes "57".
            using(var cmd = new OracleCommand("SELECT gen_cpass_id.nextval FROM dual", conn)) {
                var result = cmd.ExecuteScalar();
                entitySequence.Value = result.ToString();
            }
            
            context.SaveEntity(EntityName, entityExport);
        }
        /// <summary>
        /// Загрузка транспортных пропусков
        /// </summary>
        /// <param name="context"></param>
		public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            var conn = context.Connection;
            ConversionEntity.Clear(conn);
            // ToList reads the children once, so the row filter and the sequence lookup below walk
            // the same list.
            var entityImport = context.LoadEntity(EntityName).Elements().ToList();
            // Filtering by name keeps the sequence element out of Insert, which should receive
            // only row elements.
            ConversionEntity.Insert(conn, entityImport.Where(x => x.Name == ConversionEntityName));
            // If the file held several sequence elements, only the first would be used.
            var seqXmlNode = entityImport.FirstOrDefault(x => x.Name == SeqValueElementName);
            // A missing sequence element is reported as a format error. By this point the table
            // has already been cleared and refilled.
            if (seqXmlNode == null)
            {
                throw new AriesException(ErrorCode.WrongFormatError);
            }
            // The saved text is passed as is, so ids generated in the target follow on from the
            // exporting database's sequence and not from the target sequence's earlier value.
            PostgresDb.SetSequenceValue(conn, "staff.gen_cpass_id", seqXmlNode.Value);
		}
    }
}
