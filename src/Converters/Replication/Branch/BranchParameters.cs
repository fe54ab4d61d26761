/*
 * Copies the branch's replication parameters between databases via XML, each row holding a
 * parameter id plus string, int and long value columns. Export gathers the rows into one XElement
 * saved under EntityName; Import empties the target table and inserts the rows read back from that
 * file.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using Field = VersionConverter.Tools.ConversionEntity.Field;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Replication.Branch
{
	public static class BranchParameters
	{
		#region Поля

		private const string EntityName = "parametersList_branch";
		private const string HumanReadableName = "Параметры репликации (филиал репликации)";

		private static readonly ConversionEntity ConversionEntity =
			new ConversionEntity(
				"parameter",
				"RPB_PARAMETERS",
				"replication_branch.parameters",
				new List<Field>
					{
						new Field("parameter_id", NpgsqlDbType.Integer),
						new Field("value_string", NpgsqlDbType.Varchar),
						new Field("value_int", NpgsqlDbType.Integer),
						new Field("value_long", NpgsqlDbType.Bigint)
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
			// Clear runs before the reader is opened, so a file that cannot be opened still leaves
			// the table emptied.
			ConversionEntity.Clear(context.Connection);
			var xr = context.GetXmlReader(EntityName);
			ConversionEntity.Insert(context.Connection, xr);
		}
	}
}
