/*
 * Copies graphics.map_poly between the source database and a file named by EntityName. Export logs
 * a start line, puts every row that Select returns under a mapPolyList root and saves that root.
 * Import logs, clears the target table, loads the same root and inserts its children. Both methods
 * use the one EntityName constant, so Import looks for the same file that Export writes.
 */
using NpgsqlTypes;
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Graphics
{
	/// <summary>
	/// Exports and re-imports the polygons drawn on site plans, with their points as text.
	/// </summary>
	public static class MapPoly
	{
		private const string EntityName = "mapPolyList";
		private const string HumanReadableName = "Области на планах";

		/// <summary>
		/// map_id is the only field given a second name, MAP_ID, as in MapPreset; every other field
		/// passes a single name.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"map_poly",
			"map_poly",
			"graphics.map_poly",
			new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("map_poly_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("map_id", "MAP_ID", NpgsqlDbType.Integer),
					new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("coordinates", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("color", NpgsqlDbType.Integer),
				});

		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation($"Экспорт: {HumanReadableName}", Logger.OperationProgressType.Undefined);
			var element = new XElement(EntityName);
			element.Add(ConversionEntity.Select(context.Connection));
			context.SaveEntity(EntityName, element);
		}

		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation($"Импорт: {HumanReadableName}", Logger.OperationProgressType.Undefined);
			ConversionEntity.Clear(context.Connection);
			var element = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, element.Elements());
		}
	}
}
