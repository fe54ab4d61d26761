/*
 * Exports driver types joined with their version records and imports them into driver.types,
 * replacing its contents. The source is a join rather than a single table, so each exported row
 * combines driver columns with the current version column. Import clears the target and inserts
 * every saved child element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Devices
{
    public static class DriverTypes
    {
        /// <summary>
        /// The left outer join keeps drivers that have no matching row in driversversions, and for
        /// them CURRENTVERSION is null. A driver with several matching version rows is exported
        /// once per matching row.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("types", @"drivers d left outer join driversversions dv on d.DRIVERNO = DV.DRIVERID",
                "driver.types", new List<ConversionEntity.Field>
                {
                    new ConversionEntity.Field("driver_type_id", "DRIVERNO"),
                    new ConversionEntity.Field("name", "DRIVERNAME", NpgsqlDbType.Varchar),
                    new ConversionEntity.Field("single_instance", "MAXDRVCOUNT", NpgsqlDbType.Boolean),
                    new ConversionEntity.Field("use_com_port", "USEPORT", NpgsqlDbType.Boolean),
                    new ConversionEntity.Field("always_use_one_com_port", "ALWAYSONEPORTPERDRV", NpgsqlDbType.Boolean),
                    new ConversionEntity.Field("ops_group_device_type_filter_id", "DRV_OPSGROUPDEVTYPEFILTER_ID"),
                    new ConversionEntity.Field("can_modify_hw_ops_group", "DRV_CANMODIFYHWOPSGROUP", NpgsqlDbType.Boolean),
                    new ConversionEntity.Field("allow_few_hw_sw_ops_group", "DRV_OPSALLOWFEWHWINSW", NpgsqlDbType.Boolean),
                    new ConversionEntity.Field("version", "CURRENTVERSION", NpgsqlDbType.Varchar)
                });

        private const string EntityName = "driverTypeList";
        private const string HumanReadableName = "Типы драйверов";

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
            // All root children are treated as rows, and no id sequence is restored for this
            // table.
            ConversionEntity.Insert(context.Connection, rootElement.Elements());
        }
    }
}
