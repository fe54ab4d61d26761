/*
 * Moves the replication center's organization structure nodes between the database and a saved XML
 * entity. Each row carries its own Uuid and a parent_node_uid Uuid. Export saves the selected rows
 * under one root element, and Import clears the stored rows before inserting those read back.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class OrganizationNodes
    {
        /// <summary>
        /// This key is shared by saving and reading, so both must use the same value for an import
        /// to find its data.
        /// </summary>
        private const string EntityName = "orgNodesList_center";
        private const string HumanReadableName = "Организационная структура (центр репликации)";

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
            // Clear runs before Insert, so this call does not remove the nodes it inserts.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// There are nine fields. organization_node_uid, parent_node_uid and owner_uid are all
        /// Uuid. last_change_time is the only TimestampTZ field and alone also takes
        /// DbHelper.GetNullableLocalDateTimeOffsetFromUtc.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("orgNode", "RPC_ORGANIZATION_NODES", "replication_center.organization_nodes", new List<ConversionEntity.Field>
        {
            new ConversionEntity.Field("organization_node_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("parent_node_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("owner_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
            new ConversionEntity.Field("kind", NpgsqlDbType.Integer),
            new ConversionEntity.Field("version", NpgsqlDbType.Integer),
            new ConversionEntity.Field("is_deleted", NpgsqlDbType.Boolean),
            new ConversionEntity.Field("last_change_source", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("last_change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
        });
    }
}
