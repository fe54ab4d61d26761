/*
 * Moves the replication center's branch records between the database and a saved XML entity.
 * Export logs, selects rows through ConversionEntity into one root element and saves it. Import
 * logs, clears, and inserts the rows read from the entity saved under the same name.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Replication.Center
{
    public static class Branches
    {
        private const string EntityName = "branchesList_center";
        private const string HumanReadableName = "Филиалы репликации (центр репликации)";

        public static void Export(IEntityExportContext context)
        {
            // The logged text is this prefix followed by HumanReadableName, for example "Экспорт:
            // Филиалы репликации (центр репликации)".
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
        /// Each field pairs a column name with its Npgsql type. last_change_time is the only
        /// TimestampTZ field here, and it alone gets DbHelper.GetNullableLocalDateTimeOffsetFromUtc
        /// as a third argument.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("branch", "RPC_BRANCHES", "replication_center.branches", new List<ConversionEntity.Field>
        {
            new ConversionEntity.Field("branch_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("owner_uid", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
            new ConversionEntity.Field("version", NpgsqlDbType.Integer),
            new ConversionEntity.Field("is_deleted", NpgsqlDbType.Boolean),
            new ConversionEntity.Field("last_change_source", NpgsqlDbType.Uuid),
            new ConversionEntity.Field("last_change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
        });
    }
}
