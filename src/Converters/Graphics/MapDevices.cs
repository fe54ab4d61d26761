/*
 * Converts the device icons placed on plans between the database and a saved XML entity. A single
 * ConversionEntity describes every column, and Export and Import share it. Export selects the rows
 * and saves them under EntityName. Import clears the target, loads the element and inserts its
 * children.
 */
using NpgsqlTypes;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using VersionConverter.Tools;
using System.Globalization;

namespace VersionConverter.Converters.Graphics
{
	public static class MapDevices
	{
		private const string EntityName = "mapDeviceList";
		private const string HumanReadableName = "Пиктограммы устройств";

		/// <summary>
		/// Most fields map straight across with their type. Some rename a source column, such as
		/// SUBDEVID to device_id and SHOWNORM to show_in_normal_state. zoom is the only field with
		/// a converter. It turns an empty string into DBNull. Any other text is parsed as a double
		/// with invariant culture and NumberStyles.Float, then narrowed to Real; for example, "1.5"
		/// becomes 1.5f. Because that style does not allow thousands separators, "1,5" throws
		/// FormatException instead of being read as a number.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"map_devices",
			"map_devices",
			"graphics.map_devices",
			new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("map_device_id", "MDEV_ID", NpgsqlDbType.Integer),
					new ConversionEntity.Field("map_id", "MAP_ID", NpgsqlDbType.Integer),
					new ConversionEntity.Field("device_id", "SUBDEVID", NpgsqlDbType.Integer),
					new ConversionEntity.Field("elementtype", NpgsqlDbType.Integer),
					new ConversionEntity.Field("priority", NpgsqlDbType.Integer),
					new ConversionEntity.Field("state", NpgsqlDbType.Integer),
					new ConversionEntity.Field("viewtype", NpgsqlDbType.Integer),
					new ConversionEntity.Field("rotation", NpgsqlDbType.Integer),
					new ConversionEntity.Field("show_in_normal_state", "SHOWNORM", NpgsqlDbType.Integer),
					new ConversionEntity.Field("left_coordinate", "LEFT_", NpgsqlDbType.Double),
					new ConversionEntity.Field("top_coordinate", "TOP_", NpgsqlDbType.Double),
					new ConversionEntity.Field("zoom", NpgsqlDbType.Real, s => s.Equals(string.Empty) ? System.DBNull.Value : (object)System.Convert.ToSingle(double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture))),
					new ConversionEntity.Field("p1", NpgsqlDbType.Integer),
					new ConversionEntity.Field("p2", NpgsqlDbType.Integer),
					new ConversionEntity.Field("p3", NpgsqlDbType.Integer),
					new ConversionEntity.Field("p4", NpgsqlDbType.Integer),
					new ConversionEntity.Field("p5", NpgsqlDbType.Integer),
					new ConversionEntity.Field("p6", NpgsqlDbType.Integer),
					new ConversionEntity.Field("p7", NpgsqlDbType.Integer),
					new ConversionEntity.Field("p8", NpgsqlDbType.Integer),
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
			// The target is cleared before the load, so a successful run leaves only the rows from
			// the loaded element.
			ConversionEntity.Clear(context.Connection);
			var element = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, element.Elements());
		}
	}
}
