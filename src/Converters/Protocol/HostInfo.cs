/*
 * Transfers workstation records from WS into protocol.host_info. When exportProtocol is set,
 * export streams rows from ConversionEntity.Select into an XmlWriter. Import clears the target and
 * inserts from an XmlReader over the same EntityName. With the flag off an empty root is still
 * written, so the import side finds the file and gets no rows from it.
 */
using System.Collections.Generic;
using System.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Protocol
{
	/// <summary>
	///     Информация о рабочих станциях в протоколе конвертер.
	/// </summary>
	public static class HostInfo
	{
		/// <summary>
		///     Имя ветви в xml.
		/// </summary>
		private const string EntityName = "hostInfoList";

		/// <summary>
		///     Наименование сущности.
		/// </summary>
		private const string HumanReadableName = "Информация о рабочих станциях в протоколе";

		/// <summary>
		/// Only two columns are mapped: host_info_id comes from WSID and hostname from WSNAME.
		/// Select on export and Insert on import both read this list.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity =
			new ConversionEntity("host_info", "WS", "protocol.host_info", new List<ConversionEntity.Field>()
				{
					new ConversionEntity.Field("host_info_id", "WSID", NpgsqlDbType.Numeric),
					new ConversionEntity.Field("hostname", "WSNAME", NpgsqlDbType.Varchar)
				});


		/// <summary>
		///     Экспорт.
		/// </summary>
		public static void Export(IEntityExportContext context, bool exportProtocol)
		{
			if (exportProtocol)
			{
				context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

				using (var writer = context.GetXmlWriter(EntityName))
				{
					writer.WriteStartDocument();
					writer.WriteStartElement(EntityName);

					ConversionEntity.Select(context.Connection, writer, "");
					
					writer.WriteEndElement();
					writer.WriteEndDocument();
				}
			}
			else
			{
				// This writes the start document, the root and the end in the same order as the
				// other branch, so the empty file has the shape Import reads.
				using (var writer = context.GetXmlWriter(EntityName))
				{
					writer.WriteStartDocument();
					writer.WriteStartElement(EntityName);
					writer.WriteEndElement();
					writer.WriteEndDocument();
				}
			}
		}
		
		/// <summary>
		///     Импорт.
		/// </summary>
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

			ConversionEntity.Clear(context.Connection);

			using (var reader = context.GetXmlReader(EntityName))
			{
				ConversionEntity.Insert(context.Connection, reader);
			}
		}
	}
}
