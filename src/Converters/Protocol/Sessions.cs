/*
 * Transfers logging sessions from BSESSION into protocol.sessions, with every column mapping held
 * in ConversionEntity. When exportProtocol is set, Export streams rows from
 * ConversionEntity.Select into an XmlWriter. Otherwise it writes a file with an empty root. Import
 * clears the target and inserts from an XmlReader over the same EntityName, so Export has to have
 * written that entry first.
 */
using System.Collections.Generic;
using System.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Protocol
{
	/// <summary>
	///     Сессии протоколирования конвертер.
	/// </summary>
	public static class Sessions
	{
		/// <summary>
		///     Имя ветви в xml.
		/// </summary>
		private const string EntityName = "sessionList";

		/// <summary>
		///     Наименование сущности.
		/// </summary>
		private const string HumanReadableName = "Сессии протоколирования";

		/// <summary>
		///     Конверсионная сущность.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity("sessions", "BSESSION",
			"protocol.sessions", new List<ConversionEntity.Field>()
			{
				new ConversionEntity.Field("session_id", "SESSIONID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("server_session_id", "SERVERSESSIONID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("client_type", "CLIENTTYPE", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("user_id", "USERID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("host_info_id", "WSID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("start_time", "STARTTIME", NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("end_time", "ENDTIME", NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("close_fault", NpgsqlDbType.Numeric)
			});


		/// <summary>
		///     Экспорт.
		/// </summary>
		public static void Export(IEntityExportContext context, bool exportProtocol)
		{
			// Both branches open and close the root in the same order, so the reader in Import
			// gets a well-formed file whether or not rows were written.
			if (exportProtocol)
			{
				context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

				using (var writer = context.GetXmlWriter(EntityName))
				{
					writer.WriteStartDocument();
					writer.WriteStartElement(EntityName);

					// Select writes its row elements inside the root opened above. Closing the
					// root before this call would put the rows outside it.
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

			// Clear comes before opening the reader, so it has already run if the file cannot be
			// opened.
			ConversionEntity.Clear(context.Connection);

			using (var reader = context.GetXmlReader(EntityName))
			{
				ConversionEntity.Insert(context.Connection, reader);
			}
		}
	}
}
