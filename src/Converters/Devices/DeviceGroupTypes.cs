/*
 * Copies the device group type rows between a database connection and a saved XML entity. Export
 * selects them through the shared ConversionEntity and saves them under EntityName. Import clears
 * the target through that same entity, loads the element saved under that name and inserts its
 * child elements.
 */
using NpgsqlTypes;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Devices
{
	public static class DeviceGroupTypes
	{
		private const string EntityName = "deviceGroupTypeList";
		private const string HumanReadableName = "Типы групп устройств";

		/// <summary>
		/// Each Field pairs a target column with a source column and an Npgsql type; for example,
		/// GROUPTYPENAME feeds name as Varchar. Export and Import both read this one definition, so
		/// any change here affects both directions.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"device_group_types",
			"SUBDEVGROUP_TYPE",
			"driver.device_group_types",
			new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("device_group_type_id", "GROUPTYPEID", NpgsqlDbType.Integer),
					new ConversionEntity.Field("driver_type_id", "DRIVERNO", NpgsqlDbType.Integer),
					new ConversionEntity.Field("code", "GROUPTYPECODE", NpgsqlDbType.Integer),
					new ConversionEntity.Field("name", "GROUPTYPENAME", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("plural_name", "GROUPTYPENAMEPLURAL", NpgsqlDbType.Varchar),
				});

		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation($"Экспорт: {HumanReadableName}", Logger.OperationProgressType.Undefined);
			var element = new XElement(EntityName);
			element.Add(ConversionEntity.Select(context.Connection));
			// Saving under EntityName ties the two directions together: Import must load the same
			// name to find these rows.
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
