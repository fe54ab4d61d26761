/*
 * Transfers the filter fragment rows with the same export-then-import pattern as the other audit
 * converters. Export saves the Select result under a filterFragmentList root, and Import clears
 * the target and inserts that root's child elements. Each row carries filter_id,
 * filter_fragment_type_id, filter_field_id and filter_operation_type_id, column names that the
 * filter, fragment type, field and operation type converters also declare.
 */
using System.Linq;
using NpgsqlTypes;
using System.Xml.Linq;
using VersionConverter.Tools;
using System.Collections.Generic;

namespace VersionConverter.Converters.Audit
{
	public static class FilterFragments
	{
		/// <summary>
		/// Root element name and storage key for both passes, so it must stay the same between an
		/// export and the import that reads it.
		/// </summary>
		private const string EntityName = "filterFragmentList";
		private const string HumanReadableName = "Фрагменты строки фильтра";
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity
			(
				"filter_fragments", 
				"B_AUDIT_FILTER_FRAGMENTS", 
                "audit.filter_fragments",
				new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("filter_fragment_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("filter_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("nn", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("filter_fragment_type_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("filter_field_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("filter_operation_type_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("filter_value", NpgsqlDbType.Varchar)
				}
			);

		/// <summary>
		/// Экспорт "Фрагменты строки фильтра"
		/// </summary>
		/// <param name="context">Контекст экспорта сущности.</param>
		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: Фрагменты строки фильтра");
			XElement result = new XElement(EntityName);
			result.Add(ConversionEntity.Select(context.Connection, string.Empty));
			context.SaveEntity(EntityName, result);
		}

		/// <summary>
		/// Импорт "Фрагменты строки фильтра"
		/// </summary>
		/// <param name="context">Контекст импорта сущности.</param>
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: Фрагменты строки фильтра");
			// Clear precedes LoadEntity, so a failed load still leaves the target already cleared.
			ConversionEntity.Clear(context.Connection);
			XElement sourceValue = context.LoadEntity(EntityName);
			// Only the root's direct children reach Insert, the level at which Export placed the
			// Select result.
			ConversionEntity.Insert(context.Connection, sourceValue.Elements());
		}
	}
}
