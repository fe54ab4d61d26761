/*
 * Moves graphics.map_preset rows through mapPresetList. Export logs its start, puts the rows from
 * Select under one root element and saves that root under EntityName. Import logs, clears the
 * table, then loads that root and inserts each child. The three view fields are declared Double,
 * so fractional positions and zoom keep that type.
 */
using NpgsqlTypes;
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Graphics
{
	/// <summary>
	/// Exports and re-imports the saved views of site plans: position and zoom.
	/// </summary>
	public static class MapPreset
	{
		private const string EntityName = "mapPresetList";
		private const string HumanReadableName = "Предустановки планов";

		/// <summary>
		/// left_coordinate and top_coordinate carry second names, LEFT_ and TOP_. This is the same
		/// pattern as MAPSETID in Maps, where ExportTests reads the source column mapsetid back as
		/// the attribute mapset_id.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"map_preset",
			"map_preset",
			"graphics.map_preset",
			new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("map_preset_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("map_id", "MAP_ID", NpgsqlDbType.Integer),
					new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("left_coordinate", "LEFT_", NpgsqlDbType.Double),
					new ConversionEntity.Field("top_coordinate", "TOP_", NpgsqlDbType.Double),
					new ConversionEntity.Field("zoom", NpgsqlDbType.Double),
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
