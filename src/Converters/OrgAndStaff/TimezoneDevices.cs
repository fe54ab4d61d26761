/*
 * Copies staff.tmzones_devices rows between the database and the timezoneDeviceList entity. Export
 * saves Select's output inside a root XElement. Import clears through ConversionEntity.Clear,
 * loads the entity and inserts its child elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class TimezoneDevices
    {
        #region Экспорт

        /// <summary>
        /// blockno is declared Integer here, as it is in TimeBlocks and TimeZones.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "tmzones_devices",
            "tmzones_devices",
            "staff.tmzones_devices",
            new List<Field>()
            {
                new Field("deviceid", NpgsqlDbType.Integer),
                new Field("blockno",  NpgsqlDbType.Integer)
            }
        );

        const string EntityName = "timezoneDeviceList";
        const string HumanReadableName = "Соответствие временных зон и устройств";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var xEntity = new XElement(EntityName);
            xEntity.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, xEntity);
        }
        #endregion
        #region Импорт

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clear runs before the entity is read, so a failed load leaves nothing re-inserted
            // here.
            ConversionEntity.Clear(context.Connection);

            XElement xEntity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, xEntity.Elements());
        }

        #endregion
    }
}
