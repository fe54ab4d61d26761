/*
 * Transfers the filter fragment type rows, two columns each, between databases. Export saves the
 * ConversionEntity selection under a filterFragmentTypeList root, and Import clears the target and
 * inserts the children of that root once loaded. The two methods are linked only through the
 * EntityName key, so either can run on its own.
 */
using System.Linq;
using NpgsqlTypes;
using System.Xml.Linq;
using VersionConverter.Tools;
using System.Collections.Generic;

namespace VersionConverter.Converters.Audit
{
	public static class FilterFragmentTypes
	{
		/// <summary>
		/// Shared key for SaveEntity and LoadEntity as well as the root element name.
		/// </summary>
		private const string EntityName = "filterFragmentTypeList";
		private const string HumanReadableName = "Типы фрагментов фильтров";
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity
			(
				"filter_fragment_types", 
				"B_AUDIT_FILTER_FRAGMENT_TYPES", 
                "audit.filter_fragment_types",
				new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("filter_fragment_type_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("filter_fragment_caption", NpgsqlDbType.Varchar)
				}
			);

		/// <summary>
		/// Экспорт "Типы фрагментов фильтров"
		/// </summary>
		/// <param name="context">Контекст экспорта сущности.</param>
		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: Типы фрагментов фильтров");
			XElement result = new XElement(EntityName);
			result.Add(ConversionEntity.Select(context.Connection, string.Empty));
			context.SaveEntity(EntityName, result);
		}

		/// <summary>
		/// Импорт "Типы фрагментов фильтров"
		/// </summary>
		/// <param name="context">Контекст импорта сущности.</param>
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: Типы фрагментов фильтров");
			// Called before LoadEntity, so Clear has already run even if loading the saved root
			// then fails.
			ConversionEntity.Clear(context.Connection);
			XElement sourceValue = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, sourceValue.Elements());
		}
	}
}
