/*
 * Moves the replication center's per-change, per-target-branch delivery status rows between the
 * database and a saved XML entity. Export saves the selected rows under one root element, and
 * Import clears the stored rows before inserting.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class ChangeTargets
    {
        private const string EntityName = "changeTargetsList_center";
        private const string HumanReadableName = "Информация о состоянии доставки изменений до филиалов (центр репликации)";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(@"Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            // The selected rows become the content of a single root element named by EntityName.
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(@"Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clearing comes first, so the rows inserted below are not removed by this call.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// center_change_id is declared Bigint, matching the field of the same name in Changes.
        /// apply_time is the only TimestampTZ field and also takes
        /// DbHelper.GetNullableLocalDateTimeOffsetFromUtc.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("card", "RPC_CHANGE_TARGETS", "replication_center.change_targets", new List<ConversionEntity.Field>
        {
            new ConversionEntity.Field("center_change_id", NpgsqlDbType.Bigint),
            new ConversionEntity.Field("target_branch_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("status", NpgsqlDbType.Integer),
            new ConversionEntity.Field("apply_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
            new ConversionEntity.Field("apply_result", NpgsqlDbType.Text),
        });
    }
}
