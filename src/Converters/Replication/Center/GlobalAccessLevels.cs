/*
 * Moves the replication center's global access levels between the database and a saved XML entity.
 * Export selects rows into one root element and saves it, and Import clears the stored rows, then
 * inserts those read from the entity saved under the same name.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class GlobalAccessLevels
    {
        /// <summary>
        /// SaveEntity and GetXmlReader both use this key, so an import finds only data exported
        /// under the same value.
        /// </summary>
        private const string EntityName = "globalAccessLevelsList_center";
        private const string HumanReadableName = "Глобальные уровни доступа (центр репликации)";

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
            ConversionEntity.Clear(context.Connection);
            var xmlReader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, xmlReader);
        }

        /// <summary>
        /// There are six fields. last_change_time is the only TimestampTZ field and alone also
        /// takes DbHelper.GetNullableLocalDateTimeOffsetFromUtc.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("level", "RPC_GLOBAL_ACCESS_LEVELS", "replication_center.global_access_levels", new List<ConversionEntity.Field>
        {
            new ConversionEntity.Field("global_access_level_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
            new ConversionEntity.Field("version", NpgsqlDbType.Integer),
            new ConversionEntity.Field("is_deleted", NpgsqlDbType.Boolean),
            new ConversionEntity.Field("last_change_source", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("last_change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
        });
    }
}
