/*
 * Transfers operator settings, rows of operno, setting name and setting value, between databases.
 * Export saves the Select result under an operSettingsList root, and Import clears the target,
 * loads that root and inserts its child elements. The passes share only the EntityName key and the
 * static entity description.
 */
using System.Linq;
using NpgsqlTypes;
using System.Xml.Linq;
using VersionConverter.Tools;
using System.Collections.Generic;

namespace VersionConverter.Converters.Opers
{
	public static class OperSettings
	{
		private const string EntityName = "operSettingsList";
		private const string HumanReadableName = "Настройки операторов";
		/// <summary>
		/// Both name arguments are oper_settings here, and the three fields keep a single name
		/// each.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity
			(
				"oper_settings", 
				"oper_settings", 
                "operator.oper_settings",
				new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
					new ConversionEntity.Field("setting_name", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("setting_value", NpgsqlDbType.Varchar)
				}
			);

		/// <summary>
		/// Экспорт "Настройки операторов"
		/// </summary>
		/// <param name="context">Контекст экспорта сущности.</param>
		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: Настройки операторов");
			XElement result = new XElement(EntityName);
			result.Add(ConversionEntity.Select(context.Connection, string.Empty));
			context.SaveEntity(EntityName, result);
		}

		/// <summary>
		/// Импорт "Настройки операторов"
		/// </summary>
		/// <param name="context">Контекст импорта сущности.</param>
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: Настройки операторов");
			// Runs before LoadEntity, so a load that fails still follows a completed Clear.
			ConversionEntity.Clear(context.Connection);
			XElement sourceValue = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, sourceValue.Elements());
		}
	}
}
