/*
 * Transfers the list of changes received from the replication center and waiting to be applied on
 * the branch, from the source database to the target as XML. Export collects the rows into one
 * EntityName element saved through the context. Import clears the target table before inserting
 * the rows read back from that file, so the target mirrors the export instead of accumulating
 * rows.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using Field = VersionConverter.Tools.ConversionEntity.Field;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Replication.Branch
{
	public static class CenterChanges
	{
		#region Поля

		private const string EntityName = "centerChangesList_branch";
		private const string HumanReadableName = "Cписок полученных с центра репликации изменений для локального применения (филиал репликации)";

		/// <summary>
		/// center_change_id is a Bigint, unlike the Integer id of the branch change list, and each
		/// of the three time columns carries the DbHelper conversion delegate.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity =
			new ConversionEntity(
				"center_change",
				"RPB_CENTER_CHANGES",
				"replication_branch.center_changes",
				new List<Field>
					{
						new Field("center_change_id", NpgsqlDbType.Bigint),
						new Field("state", NpgsqlDbType.Integer),
						new Field("change_target", NpgsqlDbType.Integer),
						new Field("change_type", NpgsqlDbType.Integer),
						new Field("source_branch_uid", NpgsqlDbType.Uuid),
						new Field("source_branch_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
						new Field("center_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
						new Field("state_change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
						new Field("entity_uid", NpgsqlDbType.Uuid),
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
			var xr = context.GetXmlReader(EntityName);
			ConversionEntity.Insert(context.Connection, xr);
		}
	}
}
