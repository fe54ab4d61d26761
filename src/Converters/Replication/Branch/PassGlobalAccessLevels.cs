/*
 * Moves the replication branch's links between passes and global access levels between the
 * database and a saved XML entity. Export wraps the rows that the shared ConversionEntity
 * description selects in one root element and saves it. Import clears the stored rows, then
 * inserts the rows read back from that entity.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Branch
{
    public static class PassGlobalAccessLevels
    {
        /// <summary>
        /// Export saves under this key and Import reads under it, so renaming it means data saved
        /// under the old key is no longer found.
        /// </summary>
        private const string EntityName = "passGlobalAccessLevelsList_branch";
        private const string HumanReadableName = "Уровни доступа пропусков (филиал репликации)";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(@"Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(@"Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clearing comes first, so the rows this Import inserts are never removed by the same
            // call.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("passLevel", "RPB_PASS_GLOBAL_ACCESS_LEVELS", "replication_branch.pass_global_access_levels", new List<ConversionEntity.Field>
        {
            new ConversionEntity.Field("pass_id", NpgsqlDbType.Integer),
            new ConversionEntity.Field("global_access_level_id", NpgsqlDbType.Integer),
            new ConversionEntity.Field("set_by_user", NpgsqlDbType.Boolean),
        });
    }
}
