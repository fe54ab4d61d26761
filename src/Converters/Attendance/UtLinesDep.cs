/*
 * Copies the rows defined by the ConversionEntity field list through an XML entity keyed by
 * utLinesDepList. Export wraps whatever ConversionEntity.Select returns in a root element of that
 * name and saves it. Import loads the same key and calls Clear, then passes the root's child
 * elements to ConversionEntity.Insert. The two methods share only the static definitions below.
 */
using NpgsqlTypes;
using System.Xml.Linq;
using VersionConverter.Tools;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Attendance
{
	public static class UtLinesDep
	{
		private const string EntityName = "utLinesDepList";
		private const string HumanReadableName = "Графики сменности по умолчанию";

		private static readonly ConversionEntity ConversionEntity = new ConversionEntity("ut_lines_dep",
			"ut_lines_dep",
			"atd.ut_lines_dep",
			new System.Collections.Generic.List<ConversionEntity.Field>
			{
				new ConversionEntity.Field("ut_lines_dep_id" , NpgsqlDbType.Integer),
				new ConversionEntity.Field("depid"           , NpgsqlDbType.Integer),
				new ConversionEntity.Field("ut_line_id"      , NpgsqlDbType.Integer),
			});

		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: " + HumanReadableName,
				Logger.OperationProgressType.Undefined);
			var element = new XElement(EntityName);
			element.Add(ConversionEntity.Select(context.Connection, ""));
			context.SaveEntity(EntityName, element);
		}
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName,
				  Logger.OperationProgressType.Undefined);
			// Clear is called before the entity is loaded and before any row is inserted, so it
			// never acts on rows that this call writes.
			ConversionEntity.Clear(context.Connection);
			XElement element = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, element.Elements());
		}
	}
}
