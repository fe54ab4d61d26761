/*
 * Copies the links between organization nodes and global access levels, one pair of ids per row,
 * from the source database to the target as XML. Export saves all pairs under one EntityName
 * element; Import clears the link table and inserts the pairs read back from the file.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using Field = VersionConverter.Tools.ConversionEntity.Field;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Replication.Branch
{
	public static class OrgNodeGlobalAccessLevels
	{
		#region Поля

		private const string EntityName = "orgNodeGlobalAccessLevelsList_branch";
		private const string HumanReadableName = "Глобальные уровни доступа, назначаемые для пропусков подразделения по умолчанию (филиал репликации)";

		private static readonly ConversionEntity ConversionEntity =
			new ConversionEntity(
				"orgNodeLevel",
				"RPB_ORG_NODE_GLOBAL_ACC_LEVELS",
				"replication_branch.organization_node_global_access_levels",
				new List<Field>
					{
						new Field("organization_node_id", NpgsqlDbType.Integer),
						new Field("global_access_level_id", NpgsqlDbType.Integer)
					});

		#endregion

		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
			var xe = new XElement(EntityName);
			xe.Add(ConversionEntity.Select(context.Connection, string.Empty));
			context.SaveEntity(EntityName, xe);
		}

		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
			// Links are deleted and re-inserted rather than merged, so a pair absent from the file
			// disappears from the target.
			ConversionEntity.Clear(context.Connection);
			var xr = context.GetXmlReader(EntityName);
			ConversionEntity.Insert(context.Connection, xr);
		}
	}
}
