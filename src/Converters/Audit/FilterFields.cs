/*
 * Carries the filter field rows from source to target in two passes joined only by the EntityName
 * key. Export adds the result of ConversionEntity.Select under a filterFieldsList root and saves
 * it. Import clears the target table, loads that root again and hands its child elements to
 * Insert.
 */
using System.Linq;
using NpgsqlTypes;
using System.Xml.Linq;
using VersionConverter.Tools;
using System.Collections.Generic;

namespace VersionConverter.Converters.Audit
{
	public static class FilterFields
	{
		/// <summary>
		/// Root element name and storage key at once, shared by SaveEntity in Export and LoadEntity
		/// in Import.
		/// </summary>
		private const string EntityName = "filterFieldsList";
		private const string HumanReadableName = "Справочник полей фильтра";
		/// <summary>
		/// Export and Import both call this one static instance, so the five-column list here
		/// serves both directions.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity
			(
				"filter_fields", 
				"B_AUDIT_FILTER_FIELDS", 
                "audit.filter_fields",
				new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("filter_field_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("itype", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("field_name", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("field_caption", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("code_type", NpgsqlDbType.Smallint)
				}
			);

		/// <summary>
		/// Экспорт "Справочник полей фильтра"
		/// </summary>
		/// <param name="context">Контекст экспорта сущности.</param>
		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: Справочник полей фильтра");
			XElement result = new XElement(EntityName);
			result.Add(ConversionEntity.Select(context.Connection, string.Empty));
			context.SaveEntity(EntityName, result);
		}

		/// <summary>
		/// Импорт "Справочник полей фильтра"
		/// </summary>
		/// <param name="context">Контекст импорта сущности.</param>
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: Справочник полей фильтра");
			ConversionEntity.Clear(context.Connection);
			XElement sourceValue = context.LoadEntity(EntityName);
			// Elements() yields only the direct children of the loaded root, the level at which
			// Export added the selected rows.
			ConversionEntity.Insert(context.Connection, sourceValue.Elements());
		}
	}
}
