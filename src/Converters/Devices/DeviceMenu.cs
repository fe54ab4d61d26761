/*
 * Converts device context-menu definitions between the database and a saved XML entity, in the
 * same way as the other converters. The source is a join of the definition table with the action
 * table, so each exported item carries its action code. Import empties the target through the same
 * ConversionEntity and then inserts the loaded elements.
 */
using NpgsqlTypes;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Devices
{
	public static class DeviceMenu
	{
		private const string EntityName = "deviceMenuList";
		private const string HumanReadableName = "Контекстные меню устройств";

		/// <summary>
		/// The source string joins DEVICEMENUDEFINITION (alias d) to SCACTION (alias sc) on
		/// ACTIONID = ACTIONNO. Every source column below must use one of these aliases. A plain
		/// join keeps only the definitions whose ACTIONID matches an SCACTION row. action_code
		/// takes sc.ACTIONCODE, not the raw d.ACTIONID.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"device_menu",
			"DEVICEMENUDEFINITION d join SCACTION sc ON D.ACTIONID = SC.ACTIONNO",
			"driver.device_menu",
			new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("device_menu_id", "d.DEFINITIONID", NpgsqlDbType.Integer),
					new ConversionEntity.Field("driver_type_id", "d.DRIVERID", NpgsqlDbType.Integer),
					new ConversionEntity.Field("device_type_id", "d.DEVTYPE", NpgsqlDbType.Integer),
					new ConversionEntity.Field("action_code", "sc.ACTIONCODE", NpgsqlDbType.Integer),
					new ConversionEntity.Field("menu_order", "d.ITEMORDER", NpgsqlDbType.Integer),
					new ConversionEntity.Field("has_line_before", "d.LINEBEFORE", NpgsqlDbType.Boolean),
					new ConversionEntity.Field("caption", "d.CAPTION", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("verify_type", "d.VERIFYTYPE", NpgsqlDbType.Integer),
					new ConversionEntity.Field("allowed_states", "d.ALLOWEDSTATES", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("default_action", "d.DEFAULTACTION", NpgsqlDbType.Boolean),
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
			// Clear is called before Insert, so the imported rows replace what Clear removes
			// instead of being added beside it.
			ConversionEntity.Clear(context.Connection);
			var element = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, element.Elements());
		}
	}
}
