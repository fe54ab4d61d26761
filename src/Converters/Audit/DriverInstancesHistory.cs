/*
 * Exports device records from DEVICES_HISTORY and the current DEVICES table as one history list
 * whose attributes already use the target names, and imports that list through ConversionEntity.
 * The union gives each current DEVICES row a null end date and an opertype from rec_version, and
 * sorts all rows by DEVICEPORTNO then rec_version. Export renames columns by position as it writes
 * attributes, and the Field list records the same pairs. Both must keep DEVICEPORTNO to
 * driver_instance_id, SOCKETPORT to driver_host_id, DEVICENAME to name and DRIVERNO to
 * driver_type_id.
 */
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using System.Xml.Linq;
using VersionConverter.Tools;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Audit
{
	public static class DriverInstancesHistory
	{
		private const string EntityName = "driverInstancesHistoryList";
		/// <summary>
		/// Public, unlike the other constants, so code outside this class can read the label.
		/// </summary>
		public const string HumanReadableName = "История драйверов";

		/// <summary>
		/// The four device Fields carry a second name, the Oracle column each is read from, while
		/// the audit columns keep one name on both sides. DEVICES_HISTORY matches the history table
		/// the query reads.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity("driver_instances_history",
			"DEVICES_HISTORY",
			"audit.driver_instances_history",
			new System.Collections.Generic.List<ConversionEntity.Field>
			{
				new ConversionEntity.Field("driver_instance_id"                       , "DEVICEPORTNO"     , NpgsqlDbType.Integer),
				new ConversionEntity.Field("driver_host_id"                           , "SOCKETPORT"       , NpgsqlDbType.Integer),
				new ConversionEntity.Field("name"                                     , "DEVICENAME"       , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("driver_type_id"                           , "DRIVERNO"         , NpgsqlDbType.Integer),
				new ConversionEntity.Field("ver_startdate"                                                                   , NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("ver_enddate"                                                                     , NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("rec_version"                                                                     , NpgsqlDbType.Integer),
				new ConversionEntity.Field("operno"                                                                          , NpgsqlDbType.Integer),
				new ConversionEntity.Field("opertype"                                                                        , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("operation_mode"                                                                  , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("oper_ip_address"                                                                 , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("create_date"                                                                     , NpgsqlDbType.TimestampTZ),
			});

		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: " + HumanReadableName,
				Logger.OperationProgressType.Undefined);
			var element = new XElement(EntityName);
			// For a current row, decode maps rec_version 0 to opertype 1 and any other version to
			// 2; for example, rec_version 4 gives 2. Its ver_enddate is null. union all does not
			// drop a version found in both tables.
			using (var selectCommand = new OracleCommand(
					@"select *
  from (SELECT DEVICEPORTNO,
               SOCKETPORT,
               DEVICENAME,
               DRIVERNO,
               ver_startdate,
               ver_enddate,
               rec_version,
               operno,
               opertype,
               operation_mode,
               oper_ip_address,
               create_date
          FROM DEVICES_HISTORY
        union all
        SELECT DEVICEPORTNO,
               SOCKETPORT,
               DEVICENAME,
               DRIVERNO,
               ver_startdate,
               null,
               rec_version,
               operno,
               decode(rec_version, 0, 1, 2),
               operation_mode,
               oper_ip_address,
               create_date
          FROM DEVICES)
 order by DEVICEPORTNO, rec_version", context.Connection))
			{
				using (var reader = selectCommand.ExecuteReader())
				{
					while (reader.Read())
					{
						// idx restarts at 0 for each row and runs through the twelve select
						// columns, so the attribute order here must follow the select list. The
						// last read uses idx, already 11, without incrementing.
						int idx = 0;
						element.Add(new XElement("driver_instances_history",
							new XAttribute("driver_instance_id", reader.GetNullableValue(idx++)),
							new XAttribute("driver_host_id", reader.GetNullableValue(idx++)),
							new XAttribute("name", reader.GetNullableValue(idx++)),
							new XAttribute("driver_type_id", reader.GetNullableValue(idx++)),
							new XAttribute("ver_startdate", reader.GetNullableValue(idx++)),
							new XAttribute("ver_enddate", reader.GetNullableValue(idx++)),
							new XAttribute("rec_version", reader.GetNullableValue(idx++)),
							new XAttribute("operno", reader.GetNullableValue(idx++)),
							new XAttribute("opertype", reader.GetNullableValue(idx++)),
							new XAttribute("operation_mode", reader.GetNullableValue(idx++)),
							new XAttribute("oper_ip_address", reader.GetNullableValue(idx++)),
							new XAttribute("create_date", reader.GetNullableValue(idx))
								   )
							 );
					}
				}
			}
			// Saved after both using blocks have disposed the reader and command.
			context.SaveEntity(EntityName, element);
		}
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName,
				  Logger.OperationProgressType.Undefined);
			// Clear comes before LoadEntity, so it has already run even if the load or Insert then
			// fails.
			ConversionEntity.Clear(context.Connection);
			XElement element = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, element.Elements());
		}
	}
}
