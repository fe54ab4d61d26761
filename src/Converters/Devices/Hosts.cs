/*
 * Moves driver host rows from the NET source table into driver.hosts, together with the value of
 * the source sq_net sequence. Export writes the mapped rows and a sequence element holding the
 * next source value. Import clears the target and inserts the elements named "hosts". It fails
 * with a format error when the sequence element is absent, and otherwise sets
 * driver.hosts_driver_host_id_seq to the saved value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Devices
{
    public static class Hosts
    {
        /// <summary>
        /// The host id comes from SOCKETPORT. DriverInstances fills its driver_host_id from a
        /// column of the same name, and that is how instance rows refer to host rows.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(ConversionEntityName, "NET", "driver.hosts", new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("driver_host_id", "SOCKETPORT"),
                new ConversionEntity.Field("name", "COMPNAME", NpgsqlDbType.Varchar),
            });

        private const string EntityName = "hostList";
        private const string HumanReadableName = "Сервера оборудования";
        private const string SeqValueElementName = "sequence";
        private const string ConversionEntityName = "hosts";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation($"Экспорт: {HumanReadableName}");

            var entityCollectionRoot = new XElement(EntityName);
            var conn = context.Connection;
            
            entityCollectionRoot.Add(ConversionEntity.Select(conn));
            
            var seqElement = new XElement(SeqValueElementName);
            entityCollectionRoot.Add(seqElement);
            // Each export moves the source sequence forward by one.
            using(var command = new OracleCommand("SELECT sq_net.nextval FROM dual", conn))
            {
                var resultId = command.ExecuteScalar();
                seqElement.Value = resultId.ToString();
            }
            
            context.SaveEntity(EntityName, entityCollectionRoot);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation($"Импорт: {HumanReadableName}");

            var conn = context.Connection;

            ConversionEntity.Clear(conn);
            var rootElement = context.LoadEntity(EntityName);
            
            var mainElements = rootElement.Elements().ToList();
            // Filtering by the row name keeps the sequence element out of the insert.
            ConversionEntity.Insert(conn, mainElements.Where(x => x.Name == ConversionEntityName));
            
            var seqElement = mainElements.FirstOrDefault(x => x.Name == SeqValueElementName);
            if (seqElement == null)
                throw new AriesException(ErrorCode.WrongFormatError);
            PostgresDb.SetSequenceValue(conn, "driver.hosts_driver_host_id_seq", seqElement.Value);
        }
    }
}
