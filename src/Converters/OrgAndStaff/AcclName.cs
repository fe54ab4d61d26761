/*
 * Moves access-level name records, and the position of their numbering sequence, from an Oracle
 * source to PostgreSQL through an XML file. Export writes the entity rows under one acclNameList
 * root, then adds a single sequence element holding the next value of the Oracle gacclname
 * sequence. Import clears staff.acclname and inserts only the children named acclname. It then
 * passes the stored number to PostgresDb.SetSequenceValue for staff.gacclname. The sequence
 * element is required: a file without it fails the import with WrongFormatError after the rows
 * have already been inserted.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Xml.Linq;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class AcclName
    {
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("acclname", "acclname", "staff.acclname",
                                 new List<ConversionEntity.Field>
                                 {
                                    new ConversionEntity.Field("iscomplex", NpgsqlTypes.NpgsqlDbType.Smallint),
                                    new ConversionEntity.Field("ver_startdate", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                                    new ConversionEntity.Field("rec_version", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("def_approving_schemeid", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("accesslevel", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("alno", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("accesslevelname", NpgsqlTypes.NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("isdefault", NpgsqlTypes.NpgsqlDbType.Smallint),
                                    new ConversionEntity.Field("issimplified", NpgsqlTypes.NpgsqlDbType.Smallint),
                                    new ConversionEntity.Field("oper_host", NpgsqlTypes.NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("up_accesslevelname", NpgsqlTypes.NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("create_date", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                                    new ConversionEntity.Field("operno", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("operation_mode", NpgsqlTypes.NpgsqlDbType.Smallint),
                                    new ConversionEntity.Field("oper_ip_address", NpgsqlTypes.NpgsqlDbType.Varchar)
                                 });

        private const string EntityName          = "acclNameList";
        private const string HumanReadableName   = "Названия уровней доступа";
        /// <summary>
        /// The element carrying the sequence value sits beside the row elements under the same
        /// root, so Import has to separate rows from the sequence by element name.
        /// </summary>
        private const string SeqValueElementName = "sequence";
        /// <summary>
        /// Import keeps only children with this name as rows. It must match the element name the
        /// entity's Select produces, otherwise every row would be filtered out without an error.
        /// </summary>
        private const string ConversionEntityName = "acclname";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Названия уровней доступа", Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            var connection = context.Connection;
            root.Add(ConversionEntity.Select(connection, ""));
            var seqElement = new XElement(SeqValueElementName);
            root.Add(seqElement);
            // Reading nextval advances the Oracle sequence by one on each export. The stored
            // number is therefore one that no existing row received from that sequence.
            using (var cmd = new OracleCommand("SELECT gacclname.nextval FROM dual", connection))
            {
                var value = cmd.ExecuteScalar();
                // ExecuteScalar's result is kept as text in the element, and Import passes that
                // text on unchanged.
                seqElement.Value = value.ToString();
            }
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Названия уровней доступа", Logger.OperationProgressType.Undefined);
            var connection = context.Connection;
            ConversionEntity.Clear(connection);
            // The children are materialised once with ToList because they are scanned twice, once
            // for rows and once for the sequence element.
            var mainElements = context.LoadEntity(EntityName).Elements().ToList();
            //  Загружаем данные с.
            ConversionEntity.Insert(connection, mainElements.Where(x => x.Name == ConversionEntityName));
            //  Загружаем значение последовательности.
            var seqElement = mainElements.FirstOrDefault(x => x.Name == SeqValueElementName);
            // This check comes after Insert, so a file missing the sequence leaves staff.acclname
            // filled yet still raises WrongFormatError.
            if (seqElement == null)
                throw new AriesException(ErrorCode.WrongFormatError);
            // The sequence is set only after the rows are in place.
            PostgresDb.SetSequenceValue(connection, "staff.gacclname", seqElement.Value);
        }
    }
}
