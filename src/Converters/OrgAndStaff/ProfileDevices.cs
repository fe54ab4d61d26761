/*
 * Copies staff.profile_devices rows to the profileDeviceList entity on export and restores them on
 * import. Export saves Select's output under a root XElement. Import calls Clear, loads the entity
 * by the same name and passes its children to Insert.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class ProfileDevices
    {
        #region Экспорт

        /// <summary>
        /// Fields use the four-argument form with PD_ second names, while the entity's second
        /// argument stays lower-case profile_devices, unlike PROFILE_DEVTYPES in
        /// ProfileDeviceTypes.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "profile_devices",
            "profile_devices",
            "staff.profile_devices",
            new List<Field>()
            {
                new Field("params",           "PD_PARAMS",  NpgsqlDbType.Text,   "params"),
                new Field("device_id",        "PD_SDN",     NpgsqlDbType.Integer,"device_id"),
                new Field("staff_profile_id", "PD_PROFID",  NpgsqlDbType.Integer,"staff_profile_id"),
                new Field("link_type",        "PD_TYPEID",  NpgsqlDbType.Integer,"link_type")
            }
        );

        const string EntityName = "profileDeviceList";
        const string HumanReadableName = "Профили устройств";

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
            // Clear precedes LoadEntity, so if loading fails, nothing is re-inserted after Clear.
            ConversionEntity.Clear(context.Connection);

            XElement xEntity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, xEntity.Elements());
        }

        #endregion
    }
}
