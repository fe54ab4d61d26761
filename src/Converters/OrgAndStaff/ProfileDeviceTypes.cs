/*
 * Exports staff.profile_device_types rows into the profileDeviceTypeList entity and imports them
 * back. Import clears through ConversionEntity.Clear before inserting the loaded child elements.
 * The entity is built with an upper-case second name and per-field second names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class ProfileDeviceTypes
    {
        #region Экспорт

        /// <summary>
        /// The four-argument Field form repeats the lower-case name first and last and puts an
        /// upper-case PDT_ name second. The constructor's second argument, PROFILE_DEVTYPES, is
        /// likewise upper-case.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "profile_device_types",
            "PROFILE_DEVTYPES",
            "staff.profile_device_types",
            new List<Field>()
            {
                new Field("staff_profile_id", "PDT_PROFID",  NpgsqlDbType.Integer, "staff_profile_id"),
                new Field("params",           "PDT_PARAMS",  NpgsqlDbType.Text,    "params"),
                new Field("link_type",        "PDT_TYPEID",  NpgsqlDbType.Integer, "link_type"),
                new Field("device_type_id",   "PDT_DEVTYPE", NpgsqlDbType.Integer, "device_type_id")
            }
        );

        const string EntityName = "profileDeviceTypeList";
        /// <summary>
        /// This is the same text as in ProfileDevices, so the log line alone does not show which of
        /// the two is running.
        /// </summary>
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
            ConversionEntity.Clear(context.Connection);

            XElement xEntity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, xEntity.Elements());
        }

        #endregion
    }
}
