/*
 * Transfers protocol events from BMSG into protocol.messages. When exportProtocol is set, Export
 * runs its own query instead of ConversionEntity.Select. That query computes one column: the
 * device number found for each event's source device, which is written as driver_instance_id.
 * Events with no device number are left out of the file. Import clears the target and streams the
 * file through ConversionEntity.Insert, which matches attributes to the field list by name.
 */
using System.Collections.Generic;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;
using NpgsqlTypes;

namespace VersionConverter.Converters.Protocol
{
	/// <summary>
	/// События протоколирования.
	/// </summary>
	public static class Messages
	{
		/// <summary>
		/// Имя ветви в xml.
		/// </summary>
		private const string EntityName = "messageList";

		/// <summary>
		/// Наименование сущности.
		/// </summary>
		private const string HumanReadableName = "События протоколирования";

		/// <summary>
		/// Конверсионная сущность.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity("messages", "BMSG", "protocol.messages", new List<ConversionEntity.Field>()
			{
				new ConversionEntity.Field("gid", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("id", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("session_id", "SESSIONID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("server_session_id", "SERVERSESSIONID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("driver_instance_id", "DRIVERID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("device_type_id", "DEVICETYPE", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("message_type_id", "MSGTYPE", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("message_code_id", "MSGCODE", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("card_id", "CARDID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("person_id", "PERSONID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("source_device_id", "SOURCEDEVID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("date_time", "DATETIME", NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("comments", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("videofile", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("camera_id", "CAMID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("server_id", "SERV_ID", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("priority", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("foreground_color", "FCOLOR", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("background_color", "BCOLOR", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("pass_type", "PASSTYPE", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("full_text", "FULLTEXT", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("pass_id", "PASSID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("pass_number", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("message_text", "MSGTEXT", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("person_present", "PERSONPRESENT", NpgsqlDbType.Numeric)
			});

		#region Функции сущности

		/// <summary>
		/// Экспорт.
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

					// Column 4 is a scalar subquery. It looks up the deviceno for b.sourcedevid in
					// the union of subdevid and those subdevid_history rows whose deviceno is not
					// null. rownum = 1 limits it to one value when the union holds several rows
					// for that sdn. Every other column comes straight from bmsg, in the order of
					// the attributes written below.
					using (var command =
						new OracleCommand(
							"select b.gid,\r\n       b.id,\r\n       b.sessionid,\r\n       b.serversessionid,\r\n       (select deviceno\r\n          from (select sdn, deviceno\r\n                  from subdevid\r\n                union\r\n                select sdn, deviceno\r\n                  from subdevid_history\r\n                 where deviceno is not null)\r\n         where sdn = b.sourcedevid and rownum = 1),\r\n       b.devicetype,\r\n       b.msgtype,\r\n       b.msgcode,\r\n       b.cardid,\r\n       b.personid,\r\n       b.sourcedevid,\r\n       b.datetime,\r\n       b.comments,\r\n       b.videofile,\r\n       b.camid,\r\n       b.serv_id,\r\n       b.priority,\r\n       b.fcolor,\r\n       b.bcolor,\r\n       b.passtype,\r\n       b.fulltext,\r\n       b.passid,\r\n       b.pass_number,\r\n       b.msgtext,\r\n       b.personpresent\r\n  from bmsg b",
							context.Connection))
					{
						using (var reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								// Column 4 is null when neither table yields a device number for
								// the source device, and such events are skipped entirely.
								// Example: sourcedevid 17 with a subdevid row (sdn 17, deviceno 3)
								// is written with source_device_id 17 and driver_instance_id 3. If
								// no row has sdn 17, the event never reaches the file.
								if (!reader.IsDBNull(4))
								{
									writer.WriteStartElement("messages");
									// Columns 0 to 10 are read with plain GetValue. A null there
									// comes back as DBNull.Value, whose ToString is an empty
									// string, so the attribute is written empty rather than
									// omitted.
									writer.WriteAttributeString("gid", reader.GetValue(0).ToString());
									writer.WriteAttributeString("id", reader.GetValue(1).ToString());
									writer.WriteAttributeString("session_id", reader.GetValue(2).ToString());
									writer.WriteAttributeString("server_session_id", reader.GetValue(3).ToString());
									// driver_instance_id takes the computed device number from
									// column 4, even though the field list pairs this field with
									// DRIVERID. The query does not select DRIVERID at all.
									writer.WriteAttributeString("driver_instance_id", reader.GetValue(4).ToString());
									writer.WriteAttributeString("device_type_id", reader.GetValue(5).ToString());
									writer.WriteAttributeString("message_type_id", reader.GetValue(6).ToString());
									writer.WriteAttributeString("message_code_id", reader.GetValue(7).ToString());
									writer.WriteAttributeString("card_id", reader.GetValue(8).ToString());
									writer.WriteAttributeString("person_id", reader.GetValue(9).ToString());
									writer.WriteAttributeString("source_device_id", reader.GetValue(10).ToString());
									// From column 11 onward, every value passes through
									// DbHelper.GetNullableValue before ToString.
									writer.WriteAttributeString("date_time", DbHelper.GetNullableValue(reader, 11).ToString());
									writer.WriteAttributeString("comments", DbHelper.GetNullableValue(reader, 12).ToString());
									writer.WriteAttributeString("videofile", DbHelper.GetNullableValue(reader, 13).ToString());
									writer.WriteAttributeString("camera_id", DbHelper.GetNullableValue(reader, 14).ToString());
									writer.WriteAttributeString("server_id", DbHelper.GetNullableValue(reader, 15).ToString());
									writer.WriteAttributeString("priority", DbHelper.GetNullableValue(reader, 16).ToString());
									writer.WriteAttributeString("foreground_color", DbHelper.GetNullableValue(reader, 17).ToString());
									writer.WriteAttributeString("background_color", DbHelper.GetNullableValue(reader, 18).ToString());
									writer.WriteAttributeString("pass_type", DbHelper.GetNullableValue(reader, 19).ToString());
									writer.WriteAttributeString("full_text", DbHelper.GetNullableValue(reader, 20).ToString());
									writer.WriteAttributeString("pass_id", DbHelper.GetNullableValue(reader, 21).ToString());
									writer.WriteAttributeString("pass_number", DbHelper.GetNullableValue(reader, 22).ToString());
									writer.WriteAttributeString("message_text", DbHelper.GetNullableValue(reader, 23).ToString());
									writer.WriteAttributeString("person_present", DbHelper.GetNullableValue(reader, 24).ToString());
									writer.WriteEndElement();
								}
							}
						}
					}

					writer.WriteEndElement();
					writer.WriteEndDocument();
				}
			}
			else
			{
				// With exportProtocol off, the file holds just the empty root. Import still runs
				// Clear and then reads a file with no event elements.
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
		/// Импорт.
		/// </summary>
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

			// Clear runs before the reader is opened. The using block disposes the reader once
			// Insert returns.
			ConversionEntity.Clear(context.Connection);

			using (var reader = context.GetXmlReader(EntityName))
			{
				ConversionEntity.Insert(context.Connection, reader);
			}
		}
		#endregion
	}
}
