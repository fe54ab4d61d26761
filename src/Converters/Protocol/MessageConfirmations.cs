/*
 * Transfers event confirmations from BMSGCONFIRM into protocol.message_confirmations. When
 * exportProtocol is set, Export does not call ConversionEntity.Select. It runs its own query,
 * drops rows missing any of five key columns, and writes each remaining row as a
 * message_confirmations element. With the flag off, Export writes only an empty root. Import
 * clears the target and streams the file through ConversionEntity.Insert, so the attribute names
 * written here must match the first names in the field list.
 */
using System.Collections.Generic;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Protocol
{
	/// <summary>
	///     Подтверждения событий конвертер.
	/// </summary>
	public static class MessageConfirmations
	{
		/// <summary>
		///     Имя ветви в xml.
		/// </summary>
		private const string EntityName = "messageConfirmationList";

		/// <summary>
		///     Наименование сущности.
		/// </summary>
		private const string HumanReadableName = "Подтверждения событий";

		/// <summary>
		///     Конверсионная сущность.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"message_confirmations", "BMSGCONFIRM", "protocol.message_confirmations", new List<ConversionEntity.Field>()
			{
				new ConversionEntity.Field("message_confirmation_id", "CONFIRMID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("user_id", "USERID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("confirm_time", "CONFIRMTIME", NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("message_id", "MSGID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("session_id", "SESSIONID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("server_session_id", "SERVERSESSIONID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("comment_text", "COMMENT_TEXT", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("alarm_reason_id", NpgsqlDbType.Numeric)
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

					// The where clause rejects rows whose confirmid, userid, msgid, sessionid or
					// serversessionid is null. That is why those five columns are read later with
					// plain GetValue.
					using (var command = new OracleCommand(
						"select b.confirmid,\r\n       b.userid,\r\n       b.confirmtime,\r\n       b.msgid,\r\n       b.sessionid,\r\n       b.serversessionid,\r\n       b.comment_text,\r\n       b.alarm_reason_id\r\n  from BMSGCONFIRM b\r\n where b.confirmid is not null\r\n   and b.userid is not null\r\n   and b.msgid is not null\r\n   and b.sessionid is not null\r\n   and b.serversessionid is not null",
						context.Connection))
					{
						using (var reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								// The element name matches the first argument of ConversionEntity.
								// Indexes 0 to 7 follow the select list order, so reordering the
								// query means renumbering these lines.
								writer.WriteStartElement("message_confirmations");
								writer.WriteAttributeString("message_confirmation_id", reader.GetValue(0).ToString());
								writer.WriteAttributeString("user_id", reader.GetValue(1).ToString());
								// confirm_time, comment_text and alarm_reason_id are not filtered
								// by the query and may be null, so they go through
								// DbHelper.GetNullableValue.
								writer.WriteAttributeString("confirm_time", DbHelper.GetNullableValue(reader, 2).ToString());
								writer.WriteAttributeString("message_id", reader.GetValue(3).ToString());
								writer.WriteAttributeString("session_id", reader.GetValue(4).ToString());
								writer.WriteAttributeString("server_session_id", reader.GetValue(5).ToString());
								writer.WriteAttributeString("comment_text", DbHelper.GetNullableValue(reader, 6).ToString());
								writer.WriteAttributeString("alarm_reason_id", DbHelper.GetNullableValue(reader, 7).ToString());
								writer.WriteEndElement();
							}
						}
					}

					writer.WriteEndElement();
					writer.WriteEndDocument();
				}
			}
			else
			{
				// The empty-root file keeps the entry present for Import when protocol export is
				// off.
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

			// Clear runs before the reader is opened, so it has already run if opening the file
			// fails.
			ConversionEntity.Clear(context.Connection);

			using (var reader = context.GetXmlReader(EntityName))
			{
				ConversionEntity.Insert(context.Connection, reader);
			}
		}
	}
}
