/*
 * Carries the branch's queue of local changes awaiting transfer to the replication center from the
 * source database to the target one as XML. Export loads the rows through the shared
 * ConversionEntity into one XElement held in memory and hands it to SaveEntity. Import clears the
 * target table, then inserts the rows read back from the file named by EntityName. The two methods
 * meet only through that name, so both must keep using the same EntityName.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using Field = VersionConverter.Tools.ConversionEntity.Field;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Replication.Branch
{
	public static class BranchChanges
	{
		#region Поля

		private const string EntityName = "branchChangesList_branch";
		private const string HumanReadableName = "Список локальных изменений для передачи в центр репликации (филиал репликации)";

		/// <summary>
		/// The two timestamp columns carry a DbHelper conversion delegate; the other columns are
		/// given only their Npgsql type.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity =
			new ConversionEntity(
				"branch_change",
				"RPB_BRANCH_CHANGES",
				"replication_branch.branch_changes",
				new List<Field>
					{
						new Field("branch_change_id", NpgsqlDbType.Integer),
						new Field("state", NpgsqlDbType.Integer),
						new Field("change_target", NpgsqlDbType.Integer),
						new Field("change_type", NpgsqlDbType.Integer),
						new Field("branch_entity_id", NpgsqlDbType.Integer),
						new Field("entity_uid", NpgsqlDbType.Uuid),
						new Field("create_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
						new Field("state_change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
						new Field("apply_result", NpgsqlDbType.Text)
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
			using var xr = context.GetXmlReader(EntityName);
			ConversionEntity.Insert(context.Connection, xr);
		}
	}
}
