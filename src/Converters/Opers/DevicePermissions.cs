/*
 * Transfers device permission rows, each with a device id, role id and action code, between
 * databases. Export saves the Select result under a devicePermissionList root, and Import clears
 * the target before inserting that root's children. EntityName is the only link between the two
 * passes.
 */
using System.Linq;
using NpgsqlTypes;
using System.Xml.Linq;
using VersionConverter.Tools;
using System.Collections.Generic;

namespace VersionConverter.Converters.Opers
{
	public static class DevicePermissions
	{
		private const string EntityName = "devicePermissionList";
		private const string HumanReadableName = "Права доступа к устройствам";
		/// <summary>
		/// Unlike the audit converters, each field here carries a second name beside the first, in
		/// the uppercase style of the SUBDEVID_PERMISSIONS argument, so device_id goes with sdn and
		/// operator_role_id with PROFILEID.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity
			(
				"device_permissions", 
				"SUBDEVID_PERMISSIONS", 
                "operator.device_permissions",
				new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("device_id", "sdn", NpgsqlDbType.Integer),
					new ConversionEntity.Field("operator_role_id", "PROFILEID", NpgsqlDbType.Integer),
					new ConversionEntity.Field("action_code", "ACTIONCODE", NpgsqlDbType.Integer)
				}
			);

		/// <summary>
		/// Экспорт "Права доступа к устройствам"
		/// </summary>
		/// <param name="context">Контекст экспорта сущности.</param>
		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: Права доступа к устройствам");
			XElement result = new XElement(EntityName);
			result.Add(ConversionEntity.Select(context.Connection, string.Empty));
			context.SaveEntity(EntityName, result);
		}

		/// <summary>
		/// Импорт "Права доступа к устройствам"
		/// </summary>
		/// <param name="context">Контекст импорта сущности.</param>
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: Права доступа к устройствам");
			// Clear is called before LoadEntity, so it has already run if loading then fails.
			ConversionEntity.Clear(context.Connection);
			XElement sourceValue = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, sourceValue.Elements());
		}
	}
}
