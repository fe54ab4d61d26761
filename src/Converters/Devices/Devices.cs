/*
 * Converts device rows between the SUBDEVID source table and driver.devices, carrying the source
 * id sequence along with them. Export saves the mapped rows plus a sequence element holding the
 * next value of sq_subdevid. Import clears the target table and inserts only the row elements. It
 * then sets the target id sequence from the saved value, so new ids continue past the imported
 * ones.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Devices
{
    public static class Devices
    {
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(ConversionEntityName, "SUBDEVID", "driver.devices", new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("device_id", "SDN"),
                new ConversionEntity.Field("driver_instance_id", "DEVICENO"),
                new ConversionEntity.Field("device_type_id", "SUBDEVICETYPE"),
                new ConversionEntity.Field("name", "SUBDEVICENAME", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("visible", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("address", NpgsqlTypes.NpgsqlDbType.Integer, s => s.Equals(string.Empty) ? 0 : int.Parse(s)),
                new ConversionEntity.Field("parent_device_id", "PARENTID"),
                new ConversionEntity.Field("active", "ISACTIVE", NpgsqlTypes.NpgsqlDbType.Boolean),
                new ConversionEntity.Field("specific_params", "SPECIFICPARAMS_NEW", NpgsqlTypes.NpgsqlDbType.Text, 
                    SpecificParamsHelper.SpecificParamsBlobReader, SpecificParamsHelper.SpecificParamsConverter),
                new ConversionEntity.Field("remote_driver_type_id", "DRIVER_MASK"),
            });

        private const string EntityName = "deviceList";
        private const string HumanReadableName = "Устройства";
        private const string SeqValueElementName = "sequence";
        private const string ConversionEntityName = "devices";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation($"Экспорт: {HumanReadableName}");

            var entityCollectionRoot = new XElement(EntityName);
            var conn = context.Connection;
            
            entityCollectionRoot.Add(ConversionEntity.Select(conn));
            
            var seqElement = new XElement(SeqValueElementName);
            entityCollectionRoot.Add(seqElement);
            // Reading nextval advances the source sequence as a side effect. The saved value lies
            // past every id the sequence had handed out before.
            using(var command = new OracleCommand("SELECT sq_subdevid.nextval FROM dual", conn))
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
            // The root holds both row elements and the sequence element, so rows are filtered by
            // name before they are inserted.
            ConversionEntity.Insert(conn, mainElements.Where(x => x.Name == ConversionEntityName));
            
            var seqElement = mainElements.FirstOrDefault(x => x.Name == SeqValueElementName);
            // This check runs after the rows are inserted. A file without the sequence element
            // therefore fails only once its rows are already in the target table.
            if (seqElement == null)
                throw new AriesException(ErrorCode.WrongFormatError);
            PostgresDb.SetSequenceValue(conn, "driver.devices_device_id_seq", seqElement.Value);
        }
    }
}
