/*
 * Carries graphics.maps through the mapList file. Export gathers the rows from Select under a
 * mapList root and saves it. Import clears the table before it loads that file and inserts every
 * child row. Each row holds a map's id, its map set, its image id and its name.
 */
using NpgsqlTypes;
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Graphics
{
	/// <summary>
	/// Exports and re-imports the site plans; each shows one image of map_content and belongs to a map set.
	/// </summary>
	public static class Maps
	{
		private const string EntityName = "mapList";
		private const string HumanReadableName = "Планы";

		/// <summary>
		/// ExportTests inserts maps(map_id 4, mapsetid 3) and then finds a maps element with map_id
		/// 4 and mapset_id "3", so MAPSETID names the source column behind mapset_id.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"maps",
			"maps",
			"graphics.maps",
			new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("map_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("mapset_id", "MAPSETID", NpgsqlDbType.Integer),
					new ConversionEntity.Field("map_content_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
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
