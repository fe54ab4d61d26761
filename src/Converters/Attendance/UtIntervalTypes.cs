/*
 * Transfers the interval type table together with its id generator. Export writes the rows, then
 * adds a sequence element holding the next Oracle sequence value, all inside one
 * utIntervalTypeList element. Import splits the loaded children by name, inserts the rows and sets
 * the PostgreSQL sequence from the saved value, throwing if that element is absent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

// Таблица с типами интервалов
namespace VersionConverter.Converters.Attendance
{
    public static class UtIntervalTypes
    {
        private const string SeqValueElementName = "sequence";
        private const string EntityName = "utIntervalTypeList";
        private const string HumanReadableName = "Типы интервалов";
        private const string ConversionEntityName = "ut_interval_types";

        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(ConversionEntityName, ConversionEntityName, "atd.ut_interval_types",
            new List<ConversionEntity.Field>() {
                new ConversionEntity.Field("ut_int_type_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("ut_int_type_name", NpgsqlDbType.Varchar)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Format("Экспорт: {0}", HumanReadableName));

            var element = new XElement(EntityName);
            element.Add(ConversionEntity.Select(context.Connection));

            var seqelement = new XElement(SeqValueElementName);
            element.Add(seqelement);
            // Reading nextval advances the Oracle sequence, so each export moves it on by one. If
            // it returns 57, the file holds the string 57 for Import to pass to the PostgreSQL
            // sequence.
            using (var command = new OracleCommand("SELECT SQ_UT_INTERVAL_TYPES.nextval FROM dual", context.Connection))
            {
                var value = command.ExecuteScalar();
                seqelement.Value = value.ToString();
            }

            context.SaveEntity(EntityName, element);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Format("Импорт: {0}", HumanReadableName));

            ConversionEntity.Clear(context.Connection);

            // ToList is needed because the children are searched twice: once for rows and once for
            // the sequence.
            var loaded = context.LoadEntity(EntityName).Elements().ToList();

            // Данные из таблицы
            ConversionEntity.Insert(context.Connection, loaded.Where(x => x.Name == ConversionEntityName));

            // Значение генератора ID
            var seqelement = loaded.FirstOrDefault(x => x.Name == SeqValueElementName);
            // This check runs after Insert has already been called, so a file without a sequence
            // element has its rows passed on before the exception.
            if (seqelement == null)
            {
                throw new AriesException(ErrorCode.WrongFormatError);
            }
            PostgresDb.SetSequenceValue(context.Connection, "atd.sq_ut_interval_types", seqelement.Value);
        }
    }
}
