/*
 * Exports and imports the records described by ConversionEntity. Both fields here carry two names,
 * such as script_device_id with SCNO. Export puts the Select result under a restrictedRoleList
 * root and saves it by that name. Import calls Clear, loads that name back and hands the root's
 * children to Insert.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Scripts
{
    public static class RestrictedRoles
    {
        private const string EntityName = "restrictedRoleList";
        private const string HumanReadableName = "Запрещённые профили операторов";

        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "restricted_roles",
            "SCRESTRICTPROFILES",
            "script.restricted_roles",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("script_device_id", "SCNO", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("operator_role_id", "PROFILEID", NpgsqlTypes.NpgsqlDbType.Integer),
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            var root = new XElement(EntityName);

            root.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clear comes first, before LoadEntity, so a loading or inserting failure happens
            // after Clear has been called.
            ConversionEntity.Clear(context.Connection);

            var root = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, root.Elements());
        }
    }
}
