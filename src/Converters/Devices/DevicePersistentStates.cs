/*
 * Moves persistent device states between the source table and driver.device_persistent_states.
 * Export writes every mapped row under the list element, and import clears the target table before
 * inserting each child element of the saved root.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Devices
{
    public static class DevicePersistentStates
    {
        /// <summary>
        /// The state column is read through the shared specific-params blob reader and converter
        /// and stored as text.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("device_persistent_states", "SUBDEVID", "driver.device_persistent_states", new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("device_id", "SDN"),
                new ConversionEntity.Field("state", "PERSISTENT_STATE", NpgsqlDbType.Text, 
                    SpecificParamsHelper.SpecificParamsBlobReader, SpecificParamsHelper.SpecificParamsConverter)
            });
        
        private const string EntityName = "devicePersistentStateList";
        private const string HumanReadableName = "Состояния устройств";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation($"Экспорт: {HumanReadableName}");

            var entityCollectionRoot = new XElement(EntityName);
            entityCollectionRoot.Add(ConversionEntity.Select(context.Connection));

            context.SaveEntity(EntityName, entityCollectionRoot);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation($"Импорт: {HumanReadableName}");

            ConversionEntity.Clear(context.Connection);
            var rootElement = context.LoadEntity(EntityName);
            // Every child of the root is passed to the insert, so the saved entity must hold only
            // row elements.
            ConversionEntity.Insert(context.Connection, rootElement.Elements());
        }
    }
}
