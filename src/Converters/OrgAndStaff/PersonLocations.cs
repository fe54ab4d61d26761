/*
 * Copies the last known location of each person from the Oracle LASTPLACE table into
 * staff.person_locations through an intermediate XML entry. Export runs its own query and writes
 * one person_locations element per row. Its attribute names repeat the first names in the
 * ConversionEntity field list. Import clears the target and hands the loaded elements to
 * ConversionEntity.Insert. Both methods address the entry by EntityName, so Export must have
 * written it before Import can load it.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
	/// <summary>
	/// Информация о местонахождении персонала.
	/// </summary>
	public static class PersonLocations
	{
		/// <summary>
		/// Имя ветви в xml.
		/// </summary>
		private const string EntityName = "personLocationList";

		/// <summary>
		/// Наименование сущности.
		/// </summary>
		private const string HumanReadableName = "Информация о местонахождении персонала";

		/// <summary>
		/// Имя сущности в приемнике.
		/// </summary>
		private const string ConversionEntityName = "person_locations";

		/// <summary>
		/// Конверсионная сущность.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(ConversionEntityName, "LASTPLACE", "staff.person_locations",
			new List<ConversionEntity.Field>()
				{
					new ConversionEntity.Field("pass_id", "PASSID", NpgsqlDbType.Numeric),
					new ConversionEntity.Field("pass_point_device_id", "LASTDEVICE", NpgsqlDbType.Numeric),
					new ConversionEntity.Field("pass_time", "PASSTIME", NpgsqlDbType.TimestampTZ),
					new ConversionEntity.Field("message_type_id", "MSGID", NpgsqlDbType.Numeric),
					new ConversionEntity.Field("control_area_id", "CTRLAREAID", NpgsqlDbType.Numeric),
				});
		
		#region Функции сущности
		
		/// <summary>
		/// Экспорт.
		/// </summary>
		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

			// Создать файл.
			using (var writer = context.GetXmlWriter(EntityName))
			{
				// The root is opened before the reader loop and closed after it. An empty
				// LASTPLACE table therefore still yields a well-formed file with an empty root.
				writer.WriteStartDocument();
				writer.WriteStartElement(EntityName);

				// Получить подключение.
				var connection = context.Connection;

				// Выполнить запрос.
				using (var command = 
					new OracleCommand("select lp.passid,\r\n       d.sdn as lastdevice,\r\n       lp.passtime,\r\n       lp.msgid,\r\n       lp.ctrlareaid\r\n  from lastplace lp\r\n  left join subdevid d\r\n    on d.sdn = lp.lastdevice",
							connection))
				{
					// The select list order (passid, lastdevice, passtime, msgid, ctrlareaid) must
					// match the fieldIndex sequence below. The left join keeps every LASTPLACE
					// row: when no subdevid row has that sdn, lastdevice comes back null instead
					// of the row being dropped.
					using (var reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							// Экспорт полей.
							var fieldIndex = 0;

							// Начало сущности.
							writer.WriteStartElement(ConversionEntityName);

							// fieldIndex++ walks columns 0 to 4 in turn, so moving one of these
							// lines shifts every later attribute onto the wrong column. All five
							// go through DbHelper.GetNullableValue, including the nulls from the
							// left join.
							writer.WriteAttributeString("pass_id", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
							writer.WriteAttributeString("pass_point_device_id", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
							writer.WriteAttributeString("pass_time", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
							writer.WriteAttributeString("message_type_id", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
							writer.WriteAttributeString("control_area_id", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());

							// Конец сущности.
							writer.WriteEndElement();
						}
					}
				}

				// The root and the document are closed inside the using block so the writer
				// finishes before it is disposed. The connection belongs to the context and is not
				// disposed here.
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}
		
		/// <summary>
		/// Импорт.
		/// </summary>
		public static void Import(IEntityImportContext context)
		{
			// Clear runs before LoadEntity, so it has already run if loading then fails.
			// xml.Elements() passes the root's children, which are the person_locations elements
			// written by Export.
			context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

			// Очистить целевую сущность.
			ConversionEntity.Clear(context.Connection);

			// Загрузить xml в память.
			var xml = context.LoadEntity(EntityName);

			// Вставить записи.
			ConversionEntity.Insert(context.Connection, xml.Elements());
		}

		#endregion
	}
}
