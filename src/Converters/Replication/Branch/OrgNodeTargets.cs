/*
 * Copies which replication branches each organization node targets, as pairs of node id and target
 * branch id, from the source database to the target as XML. Export saves the pairs under one
 * EntityName element through the context; Import clears the target table, then inserts the pairs
 * read back.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using Field = VersionConverter.Tools.ConversionEntity.Field;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Replication.Branch
{
	public static class OrgNodeTargets
	{
		#region Поля

		private const string EntityName = "orgNodeTargetsList_branch";
		private const string HumanReadableName = "Цели репликации узлов организационной структуры (филиал репликации)";

		private static readonly ConversionEntity ConversionEntity =
			new ConversionEntity(
				"orgNodeTarget",
				"RPB_ORGANIZATION_NODE_TARGETS",
				"replication_branch.organization_node_targets",
				new List<Field>
					{
						new Field("organization_node_id", NpgsqlDbType.Integer),
						new Field("target_branch_id", NpgsqlDbType.Integer)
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
			ConversionEntity.Clear(context.Connection);
			// The reader is opened only after the clear, so a file that cannot be opened leaves
			// the table empty.
			var xr = context.GetXmlReader(EntityName);
			ConversionEntity.Insert(context.Connection, xr);
		}
	}
}
