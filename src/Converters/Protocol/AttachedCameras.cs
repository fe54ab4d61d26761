/*
 * Transfers camera bindings from attached_cameras into protocol.attached_cameras, streaming in
 * both directions instead of building a tree in memory. When exportProtocol is set, Export writes
 * rows from ConversionEntity.Select straight into an XmlWriter. Otherwise it still writes a file
 * holding only the empty root. Import clears the target and feeds an XmlReader over the same
 * EntityName to ConversionEntity.Insert. Because the file is written either way, Import has an
 * entry to open whatever the flag was.
 */
using System.Collections.Generic;
using VersionConverter.Tools;
using NpgsqlTypes;

namespace VersionConverter.Converters.Protocol
{
	/// <summary>
	/// Привязка камер к протоколу конвертер.
	/// </summary>
	public static class AttachedCameras
	{
		/// <summary>
		/// Имя ветви в xml.
		/// </summary>
		private const string EntityName = "attachedCameraList";

		/// <summary>
		/// Наименование сущности.
		/// </summary>
		private const string HumanReadableName = "Привязка камер к протоколу";

		/// <summary>
		/// Конверсионная сущность.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity("attached_cameras", "attached_cameras", 
			"protocol.attached_cameras", new List<ConversionEntity.Field>()
			{
				new ConversionEntity.Field("attached_camera_id", "ATTCAMID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("camid1", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("camid2", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("camid3", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("camid4", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("camid5", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("camid6", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("camid7", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("camid8", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("message_id", "MSGID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("session_id", "SESSIONID", NpgsqlDbType.Numeric),
				new ConversionEntity.Field("server_session_id", "SERVERSESSIONID", NpgsqlDbType.Numeric)
			});
		

		#region Функции сущности

		/// <summary>
		/// Экспорт.
		/// </summary>
		public static void Export(IEntityExportContext context, bool exportProtocol)
		{
			// With the flag off, nothing is read from the source and no operation is logged. The
			// else branch still creates the file.
			if (exportProtocol)
			{
				context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

				using (var writer = context.GetXmlWriter(EntityName))
				{
					writer.WriteStartDocument();
					writer.WriteStartElement(EntityName);

					// Select writes the row elements itself, so the root has to be open before
					// this call and is closed only after it returns.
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
		/// Импорт.
		/// </summary>
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

			ConversionEntity.Clear(context.Connection);

			using (var reader = context.GetXmlReader(EntityName))
			{
				// The using block disposes the reader as soon as Insert returns, so Insert has to
				// read everything it needs before returning.
				ConversionEntity.Insert(context.Connection, reader);
			}
		}

		#endregion
	}
}
