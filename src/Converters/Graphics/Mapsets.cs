/*
 * Sends graphics.mapsets, the id and name of each map set, through mapsetList. Export saves the
 * rows from Select under that root. Import clears the table, reloads the root and inserts its
 * children.
 */
using NpgsqlTypes;
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Graphics
{
	/// <summary>
	/// Exports and re-imports the map sets that group plans; operator roles refer to them by mapset_id.
	/// </summary>
	public static class Mapsets
	{
		private const string EntityName = "mapsetList";
		private const string HumanReadableName = "Наборы планов";

		/// <summary>
		/// Only the id has a second name, MAPSETID, as in Maps. ExportTests stores mapsetid 3
		/// "Корпус" and reads it back as mapset_id 3 with that name.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"mapsets",
			"mapsets",
			"graphics.mapsets",
			new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("mapset_id", "MAPSETID", NpgsqlDbType.Integer),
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
