/*
 * Transfers the branch's replication history log from the source database to the target as XML.
 * Export builds the whole list as an XElement under the EntityName root and saves it through the
 * context. Import deletes the target rows and then inserts those read back from the same entity
 * file, so Clear must come first or old entries would remain beside the imported ones.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using Field = VersionConverter.Tools.ConversionEntity.Field;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Replication.Branch
{
	public static class BranchHistory
	{
		#region Поля

		private const string EntityName = "historyList_branch";
		private const string HumanReadableName = "История репликации (филиал репликации)";

		/// <summary>
		/// The comment column is declared with two names, comment and comments; it is the only
		/// field in this list given a second name.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity =
			new ConversionEntity(
				"entry",
				"RPB_HISTORY",
				"replication_branch.history",
				new List<Field>
					{
						new Field("id", NpgsqlDbType.Integer),
						new Field("change_type", NpgsqlDbType.Integer),
						new Field("entity_type", NpgsqlDbType.Integer),
						new Field("direction", NpgsqlDbType.Integer),
						new Field("entity_uid", NpgsqlDbType.Uuid),
						new Field("entity_description", NpgsqlDbType.Text),
						new Field("change_source_uid", NpgsqlDbType.Uuid),
						new Field("change_source_name", NpgsqlDbType.Varchar),
						new Field("change_time", NpgsqlDbType.TimestampTZ, DbHelper.GetNullableLocalDateTimeOffsetFromUtc),
						new Field("comment", "comments", NpgsqlDbType.Text)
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
