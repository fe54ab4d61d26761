/*
 * Moves rows of ut_form_items into staff.ut_form_items, with all column knowledge held in the
 * static ConversionEntity. Export collects every row from ConversionEntity.Select into one
 * XElement in memory and saves it under EntityName. Import clears the target, loads that same
 * entry and passes its child elements to ConversionEntity.Insert. The two methods meet only
 * through the saved entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
	/// <summary>
	/// Настраиваемые элементы интерфейса форм УРВ ПРО.
	/// </summary>
	public static class UtFormItems
	{
		/// <summary>
		/// Имя ветви в xml.
		/// </summary>
		private const string EntityName = "utFormItemList";

		/// <summary>
		/// Наименование сущности.
		/// </summary>
		private const string HumanReadableName = "Настраиваемые элементы интерфейса форм УРВ ПРО";
		
		/// <summary>
		/// Конверсионная сущность.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity("ut_form_items", "ut_form_items", "staff.ut_form_items",
			new List<ConversionEntity.Field>()
				{
					new ConversionEntity.Field("ut_form_item_id", NpgsqlDbType.Numeric),
					new ConversionEntity.Field("ut_app_form_id", NpgsqlDbType.Numeric),
					new ConversionEntity.Field("nvc_item_name", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("nvc_comment", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("hide_or_disable", NpgsqlDbType.Boolean),
					new ConversionEntity.Field("parentid", NpgsqlDbType.Numeric),
					new ConversionEntity.Field("igroup_num", NpgsqlDbType.Numeric),
					new ConversionEntity.Field("imageindex", NpgsqlDbType.Integer),
					new ConversionEntity.Field("iorder_num", NpgsqlDbType.Numeric),
					new ConversionEntity.Field("field_is_off", NpgsqlDbType.Boolean),
				});
		
		#region Функции сущности

		/// <summary>
		/// Экспорт.
		/// </summary>
		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

			// The root is named EntityName so that LoadEntity in Import finds the same entry.
			// Every row returned by Select becomes a child of this root, and all of them stay in
			// memory until SaveEntity writes them out.
			var xml = new XElement(EntityName);
			xml.Add(ConversionEntity.Select(context.Connection, ""));
			context.SaveEntity(EntityName, xml);
		}
		
		/// <summary>
		/// Импорт.
		/// </summary>
		public static void Import(IEntityImportContext context)
		{
			// Import depends on the entry Export saved. Clear comes before LoadEntity, so it has
			// already run if loading fails.
			context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

			// Очистить целевую сущность.
			ConversionEntity.Clear(context.Connection);

			// Загрузить xml в память.
			var xml = context.LoadEntity(EntityName);
			
			// Вставить записи.
			ConversionEntity.Insert(context.Connection, xml.Elements());
		}

		#endregion
	}
}
