/*
 * Copies the rows that tie coordinates (position, altitude, accuracy, speed and course) to
 * protocol messages and sessions from the source database to the target one through an XML file
 * named by EntityName. Export streams the rows into a document whose root is EntityName, or writes
 * just that empty root when protocol export is switched off. Import empties the target table and
 * refills it from the same file, so both methods must agree on EntityName and on the field list.
 */
using System.Collections.Generic;
using NpgsqlTypes;
using VersionConverter.Tools;
using Field = VersionConverter.Tools.ConversionEntity.Field;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Protocol
{
	public static class AttachedCoordinates
	{
		#region Поля

		private const string EntityName = "attachedCoordinatesList";
		private const string HumanReadableName = "Привязка координат к событиям протокола";

		/// <summary>
		/// Pairs the XML element name, the source table and the schema-qualified target table with
		/// the typed column list; Export and Import both go through this one object, so a column
		/// added here affects both directions.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity =
			new ConversionEntity(
				"attached_coordinates",
				"attached_coordinates",
				"protocol.attached_coordinates",
				new List<Field>
					{
						new Field("message_id", "msgid", NpgsqlDbType.Integer),
						new Field("session_id", "sessionid", NpgsqlDbType.Integer),
						new Field("server_session_id", "serversessionid", NpgsqlDbType.Integer),
						new Field("latitude", NpgsqlDbType.Double),
						new Field("longitude", NpgsqlDbType.Double),
						new Field("altitude", NpgsqlDbType.Double),
						new Field("horizontal_accuracy", "horizontalaccuracy", NpgsqlDbType.Double),
						new Field("vertical_accuracy", "verticalaccuracy", NpgsqlDbType.Double),
						new Field("speed", NpgsqlDbType.Double),
						new Field("course", NpgsqlDbType.Double)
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
