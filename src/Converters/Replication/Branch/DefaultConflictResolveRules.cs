/*
 * Copies the default conflict-resolution rules, each row holding a change target, conflict
 * direction, conflict type and resolve rule, from the source database to the target as XML. Unlike
 * the sibling converters the class is not static, yet both methods are static and it has no
 * instance state. Export saves the rows as one EntityName element; Import clears the target table,
 * then inserts the rows read back.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using Field = VersionConverter.Tools.ConversionEntity.Field;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Replication.Branch
{
	public class DefaultConflictResolveRules
	{
		#region Поля

		private const string EntityName = "defConflictResolveRulesList_branch";
		private const string HumanReadableName = "Способы разрешения конфликтов по умолчанию (филиал репликации)";

		private static readonly ConversionEntity ConversionEntity =
			new ConversionEntity(
				"rule",
				"RPB_DEF_CONFLICT_RESOLVE_RULES",
				"replication_branch.default_conflict_resolve_rules",
				new List<Field>
					{
						new Field("change_target", NpgsqlDbType.Integer),
						new Field("conflict_direction", NpgsqlDbType.Integer),
						new Field("conflict_type", NpgsqlDbType.Integer),
						new Field("resolve_rule", NpgsqlDbType.Integer)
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
			// Clearing first makes the import a full replacement of the rule set.
			ConversionEntity.Clear(context.Connection);
			var xr = context.GetXmlReader(EntityName);
			ConversionEntity.Insert(context.Connection, xr);
		}
	}
}
