/*
 * Moves the replication branch's pass targets, which are pairs of integer pass and branch ids,
 * between the database and a saved XML entity. It uses the same export path and the same
 * clear-then-insert import path as its sibling converters.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Branch
{
    public static class PassTargets
    {
        private const string EntityName = "passTargetsList_branch";
        private const string HumanReadableName = "Цели репликации пропусков (филиал репликации)";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(@"Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            // Whatever Select returns becomes the content of the root, so the saved entity is a
            // single element named by EntityName.
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(@"Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clear precedes Insert, so the rows this import adds are not removed by it.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("passTarget", "RPB_PASS_TARGETS", "replication_branch.pass_targets", new List<ConversionEntity.Field>
        {
            new ConversionEntity.Field("pass_id", NpgsqlDbType.Integer),
            new ConversionEntity.Field("target_branch_id", NpgsqlDbType.Integer),
        });
    }
}
