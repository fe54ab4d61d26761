/*
 * Transfers the operation type rows whose ids appear as filter_operation_type_id in
 * FilterFragments. Export wraps the Select result in a filterOperationTypeList root and saves it
 * under EntityName. Import clears the target, reloads that root and inserts its child elements,
 * with nothing but the EntityName key linking the two methods.
 */
using System.Linq;
using NpgsqlTypes;
using System.Xml.Linq;
using VersionConverter.Tools;
using System.Collections.Generic;

namespace VersionConverter.Converters.Audit
{
	public static class FilterOperationTypes
	{
		/// <summary>
		/// Root element name and storage key at once, so changing it leaves files saved by earlier
		/// exports unreadable by Import.
		/// </summary>
		private const string EntityName = "filterOperationTypeList";
		private const string HumanReadableName = "Типы операций сравнения фильтров";
		/// <summary>
		/// The five fl_ columns are all declared Smallint and the caption and hint Varchar, and
		/// Export and Import share this single static instance.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity
			(
				"filter_operation_types", 
				"B_AUDIT_FILTER_OPERATION_TYPES", 
                "audit.filter_operation_types",
				new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("filter_operation_type_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("fl_number", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("fl_date", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("fl_char", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("fl_blob", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("fl_value", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("operation_caption", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("operation_hint", NpgsqlDbType.Varchar)
				}
			);

		/// <summary>
		/// Экспорт "Типы операций сравнения фильтров"
		/// </summary>
		/// <param name="context">Контекст экспорта сущности.</param>
		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: Типы операций сравнения фильтров");
			XElement result = new XElement(EntityName);
			result.Add(ConversionEntity.Select(context.Connection, string.Empty));
			context.SaveEntity(EntityName, result);
		}

		/// <summary>
		/// Импорт "Типы операций сравнения фильтров"
		/// </summary>
		/// <param name="context">Контекст импорта сущности.</param>
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: Типы операций сравнения фильтров");
			// Clear runs ahead of LoadEntity, so it takes effect even when loading then fails.
			ConversionEntity.Clear(context.Connection);
			XElement sourceValue = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, sourceValue.Elements());
		}
	}
}
