/*
 * Moves the replication center's target branches for each pass between the database and a saved
 * XML entity, using the same export path and clear-then-insert import path as its sibling
 * converters.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class PassTargets
    {
        /// <summary>
        /// Export saves under this key and Import reads under it, so both sides must keep the same
        /// value.
        /// </summary>
        private const string EntityName = "passTargetsList_center";
        private const string HumanReadableName = "Целевые филиалы для пропуска (центр репликации)";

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
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// The branch-side PassTargets uses Integer pass_id and target_branch_id, whereas this list
        /// keys both columns by Uuid.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("passTarget", "RPC_PASS_TARGETS", "replication_center.pass_targets", new List<ConversionEntity.Field>
        {
            new ConversionEntity.Field("pass_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("target_branch_uid", NpgsqlDbType.Uuid),
        });
    }
}
