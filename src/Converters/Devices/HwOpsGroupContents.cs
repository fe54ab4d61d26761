/*
 * Transfers the device membership of hardware ops groups from OPSGROUP_HW_CONTENT to
 * driver.hw_ops_group_contents. Export saves every mapped row under the list element. Import
 * clears the target table and inserts each saved child element in its place.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Devices
{
    public static class HwOpsGroupContents
    {
        /// <summary>
        /// Each row links an ops group to a device and carries a can-disarm flag stored as a
        /// boolean column.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("hw_ops_group_contents", "OPSGROUP_HW_CONTENT", "driver.hw_ops_group_contents", new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("ops_group_id", "OPSG_HWC_HW_ID"),
                new ConversionEntity.Field("device_id", "OPSG_HWC_SDN"),
                new ConversionEntity.Field("can_disarm", "OPSG_HWC_CANDISARM", NpgsqlDbType.Boolean)
            });
        
        private const string EntityName = "hwOpsGroupContentList";
        private const string HumanReadableName = "Устройства аппаратных ОПС групп";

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
            // Every child of the root is inserted as a row, and no id sequence is restored for
            // this table.
            ConversionEntity.Insert(context.Connection, rootElement.Elements());
        }
    }
}
