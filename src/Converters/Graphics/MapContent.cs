/*
 * Moves plan images, including their binary content, between the database and a saved XML entity.
 * Export selects the rows into one element saved under EntityName. Import clears the target and
 * inserts the child elements loaded under that name.
 */
using NpgsqlTypes;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Graphics
{
	public static class MapContent
	{
		private const string EntityName = "mapContentList";
		private const string HumanReadableName = "Изображения планов";

		/// <summary>
		/// Fields given only one name, such as format, name no separate source column. content
		/// differs: it reads BLOB_CONTENT and is typed Bytea, so it holds binary data rather than
		/// text.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"map_content",
			"map_content",
			"graphics.map_content",
			new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("map_content_id", NpgsqlDbType.Integer),
					new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("format", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("filename", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("content", "BLOB_CONTENT", NpgsqlDbType.Bytea),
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
			ConversionEntity.Clear(context.Connection);
			var element = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, element.Elements());
		}
	}
}
