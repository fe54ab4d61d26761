/*
 * Moves the rows binding images to protocol messages and sessions from the source database to the
 * target one through an XML file named by EntityName. Export streams rows into an open root
 * element, or writes only that empty root when protocol export is off, which leaves Import a file
 * to read either way. Import clears the target table before inserting, so rerunning it replaces
 * the data rather than adding duplicates.
 */
using System.Collections.Generic;
using NpgsqlTypes;
using VersionConverter.Tools;
using Field = VersionConverter.Tools.ConversionEntity.Field;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Protocol
{
	public static class AttachedImages
	{
		#region Поля

		private const string EntityName = "attachedImageList";
		private const string HumanReadableName = "Привязка изображений к протоколу";

		private static readonly ConversionEntity ConversionEntity =
			new ConversionEntity(
				"attached_images",
				"attached_images",
				"protocol.attached_images",
				new List<Field>
					{
						new Field("message_id", "MSGID", NpgsqlDbType.Integer),
						new Field("session_id", "SESSIONID", NpgsqlDbType.Integer),
						new Field("server_session_id", "SERVERSESSIONID", NpgsqlDbType.Integer),
						new Field("image", NpgsqlDbType.Bytea)
					});

		#endregion

		public static void Export(IEntityExportContext context, bool exportProtocol)
		{
			if (exportProtocol)
			{
				context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
				var xw = context.GetXmlWriter(EntityName);
				xw.WriteStartDocument();
				xw.WriteStartElement(EntityName);

				// Rows go through the writer into the root element, which must already be started
				// here and is closed only after Select returns.
				ConversionEntity.Select(context.Connection, xw, string.Empty);

				xw.WriteEndElement();
				xw.WriteEndDocument();
				xw.Close();
			}
			else
			{
				var xw = context.GetXmlWriter(EntityName);
				xw.WriteStartDocument();
				xw.WriteStartElement(EntityName);
				xw.WriteEndElement();
				xw.WriteEndDocument();
				xw.Close();
			}
		}

		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
			ConversionEntity.Clear(context.Connection);
			using var xr = context.GetXmlReader(EntityName);
			ConversionEntity.Insert(context.Connection, xr);
		}
	}
}
