/*
 * Copies the replication_center.added_replication_infos table to and from the export under the
 * addedReplicationInfosList_center key. Export wraps what ConversionEntity.Select returns in one
 * element, and Import clears the table and then passes the reader for that key straight to
 * ConversionEntity.Insert.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class AddedReplicationInfos
    {
        private const string EntityName = "addedReplicationInfosList_center";
        private const string HumanReadableName = "Сущности, добавленные в репликацию (центр репликации)";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var element = new XElement(EntityName);
            element.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, element);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clearing first makes import a full replacement: rows in the table that are not in
            // the file are gone afterwards.
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// Four columns, two integers and two Uuid values. Export and Import both go through this
        /// one mapping, so a column change here affects both directions.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "added_repl_info",
            "RPC_ADDED_REPLICATION_INFOS",
            "replication_center.added_replication_infos",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("entity_type", NpgsqlDbType.Integer),
                new ConversionEntity.Field("branch_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("branch_entity_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("entity_uid", NpgsqlDbType.Uuid),
            });
    }
}
