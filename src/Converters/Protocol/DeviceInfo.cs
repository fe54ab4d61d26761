/*
 * Transfers device records from SOURCEDEV into protocol.device_info. Export streams rows from
 * ConversionEntity.Select when exportProtocol is set. Import clears the target and inserts from an
 * XmlReader. When the flag is false the file is still written with an empty root, so Import has an
 * entry under EntityName to open.
 */
using System.Collections.Generic;
using System.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Protocol
{
	/// <summary>
	///     Информация об устройствах в протоколе конвертер.
	/// </summary>
	public static class DeviceInfo
	{
		/// <summary>
		///     Имя ветви в xml.
		/// </summary>
		private const string EntityName = "deviceInfoList";

		/// <summary>
		///     Наименование сущности.
		/// </summary>
		private const string HumanReadableName = "Информация об устройствах в протоколе";

		/// <summary>
		/// Pairs each protocol.device_info column with a SOURCEDEV column, for example
		/// device_info_id with SOURCEDEVID and server with SERV_ID. The name field is declared with
		/// a single name. Select on export and Insert on import both use this one list, so a column
		/// added here reaches both sides.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity =
			new ConversionEntity("device_info", "SOURCEDEV", "protocol.device_info", new List<ConversionEntity.Field>()
				{
					new ConversionEntity.Field("device_info_id", "SOURCEDEVID", NpgsqlDbType.Numeric),
					new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("device_type_id", "SUBDEVICETYPE", NpgsqlDbType.Numeric),
					new ConversionEntity.Field("server", "SERV_ID", NpgsqlDbType.Varchar)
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
