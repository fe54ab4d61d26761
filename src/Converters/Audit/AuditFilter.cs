/*
 * Moves the audit filter rows in two independent passes that share only the static entity
 * description and the EntityName key. Export selects the rows through ConversionEntity, wraps them
 * under one root element and saves that root. Import clears the target, loads the saved root and
 * inserts its child elements.
 */
using System.Linq;
using NpgsqlTypes;
using System.Xml.Linq;
using VersionConverter.Tools;
using System.Collections.Generic;

namespace VersionConverter.Converters.Audit
{
	public static class AuditFilter
	{
		/// <summary>
		/// Used both as the saved root's name and as the storage key, so Export and Import must
		/// agree on it, and renaming it stops earlier exports from loading.
		/// </summary>
		private const string EntityName = "auditFilterList";
		private const string HumanReadableName = "Фильтры справочников";
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity
			(
				"filter", 
				"B_AUDIT_FILTER", 
                "audit.filter",
				new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("filter_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("itype", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("adv_filter", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("adv_filter_caption", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("opername", NpgsqlDbType.Varchar)
				}
			);

		/// <summary>
		/// Экспорт "Фильтры справочников"
		/// </summary>
		/// <param name="context">Контекст экспорта сущности.</param>
		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: Фильтры справочников");
			XElement result = new XElement(EntityName);
			result.Add(ConversionEntity.Select(context.Connection, string.Empty));
			context.SaveEntity(EntityName, result);
		}

		/// <summary>
		/// Импорт "Фильтры справочников"
		/// </summary>
		/// <param name="context">Контекст импорта сущности.</param>
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: Фильтры справочников");
			// Clear runs before loading and inserting, so whatever it removes never includes rows
			// from this import.
			ConversionEntity.Clear(context.Connection);
			XElement sourceValue = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, sourceValue.Elements());
		}
	}
}
