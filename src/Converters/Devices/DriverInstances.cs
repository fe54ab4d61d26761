/*
 * Converts driver instance rows from the DEVICES source table into driver.instances and carries
 * the source sq_devices sequence along with them. Export appends a sequence element holding the
 * next source value to the mapped rows. Import clears the table and inserts the elements named
 * "instances". It then requires the sequence element and applies its value to the target id
 * sequence.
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
    public static class DriverInstances
    {
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(ConversionEntityName, "DEVICES", "driver.instances", new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("driver_instance_id", "DEVICEPORTNO"),
                new ConversionEntity.Field("driver_type_id", "DRIVERNO"),
                new ConversionEntity.Field("driver_host_id", "SOCKETPORT"),
                new ConversionEntity.Field("name", "DEVICENAME", NpgsqlDbType.Varchar)
            });

        private const string EntityName = "driverInstanceList";
        private const string HumanReadableName = "Драйверы";
        private const string SeqValueElementName = "sequence";
        private const string ConversionEntityName = "instances";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation($"Экспорт: {HumanReadableName}");

            var entityCollectionRoot = new XElement(EntityName);
            var conn = context.Connection;
            
            entityCollectionRoot.Add(ConversionEntity.Select(conn));
            
            var seqElement = new XElement(SeqValueElementName);
            entityCollectionRoot.Add(seqElement);
            // Taking nextval uses up one value of the source sequence. The saved number is where
            // new target ids resume after import.
            using(var command = new OracleCommand("SELECT sq_devices.nextval FROM dual", conn))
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
            // The sequence element sits beside the rows under the root, so only elements with the
            // row name go to the insert.
            ConversionEntity.Insert(conn, mainElements.Where(x => x.Name == ConversionEntityName));
            
            var seqElement = mainElements.FirstOrDefault(x => x.Name == SeqValueElementName);
            // A missing sequence element is reported as a format error, but only after the rows
            // have already been inserted.
            if (seqElement == null)
                throw new AriesException(ErrorCode.WrongFormatError);
            PostgresDb.SetSequenceValue(conn, "driver.instances_driver_instance_id_seq", seqElement.Value);
        }
    }
}
