/*
 * Copies device version history from the Oracle tables SUBDEVID_HISTORY and SUBDEVID into a saved
 * XML entity and later writes it into a PostgreSQL table. Export reads the Oracle column names but
 * writes new attribute names such as device_id and driver_instance_id. The ConversionEntity
 * records both names for each renamed column. Import loads the entity saved under
 * driverDevicesHistoryList and inserts its children, so it relies on Export having produced that
 * entity.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Audit
{
    public static class DriverDevicesHistory
    {
        private const string EntityName = "driverDevicesHistoryList";
        private const string HumanReadableName = "История устройств";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: История устройств", Logger.OperationProgressType.Undefined);
            var resultElement = new XElement(EntityName);
            // The archived and current rows share one column order. Current rows from SUBDEVID get
            // a null ver_enddate and a DECODE opertype: 1 when rec_version is 0, 2 otherwise.
            // Sorting by SDN and then rec_version groups each device's versions in ascending
            // order, e.g. versions 0 and 1 from history followed by current version 2.
            string sqlText = @"select *
  from (SELECT SDN,
               DEVICENO,
               SUBDEVICETYPE,
               SUBDEVICENAME,
               PARENTID,
               ISACTIVE,
               DRIVER_MASK,
               ver_startdate,
               ver_enddate,
               rec_version,
               operno,
               opertype,
               operation_mode,
               oper_ip_address,
               create_date
          FROM SUBDEVID_HISTORY
        union all
        SELECT SDN,
               DEVICENO,
               SUBDEVICETYPE,
               SUBDEVICENAME,
               PARENTID,
               ISACTIVE,
               DRIVER_MASK,
               ver_startdate,
               null,
               rec_version,
               operno,
               decode(rec_version, 0, 1, 2),
               operation_mode,
               oper_ip_address,
               create_date
          FROM SUBDEVID)
 order by SDN, rec_version";

            using (var command = new OracleCommand(sqlText, context.Connection))
            {
                using (var dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Here the Oracle columns are renamed. Index 0 (SDN) becomes device_id, 1
                        // (DEVICENO) becomes driver_instance_id, and so on up to 6 (DRIVER_MASK),
                        // which becomes remote_driver_type_id. The audit columns from index 7 keep
                        // their names. The new names are the first arguments of the matching
                        // Fields below, so a rename here needs the same change there.
                        resultElement.Add(new XElement("driver_devices_history",
                            new XAttribute("device_id", dr.GetNullableValue(0)),
                            new XAttribute("driver_instance_id", dr.GetNullableValue(1)),
                            new XAttribute("device_type_id", dr.GetNullableValue(2)),
                            new XAttribute("name", dr.GetNullableValue(3)),
                            new XAttribute("parent_device_id", dr.GetNullableValue(4)),
                            new XAttribute("active", dr.GetNullableValue(5)),
                            new XAttribute("remote_driver_type_id", dr.GetNullableValue(6)),
                            new XAttribute("ver_startdate", dr.GetNullableValue(7)),
                            new XAttribute("ver_enddate", dr.GetNullableValue(8)),
                            new XAttribute("rec_version", dr.GetNullableValue(9)),
                            new XAttribute("operno", dr.GetNullableValue(10)),
                            new XAttribute("opertype", dr.GetNullableValue(11)),
                            new XAttribute("operation_mode", dr.GetNullableValue(12)),
                            new XAttribute("oper_ip_address", dr.GetNullableValue(13)),
                            new XAttribute("create_date", dr.GetNullableValue(14))
                            ));
                    }
                }
            }
            context.SaveEntity(EntityName, resultElement);
        }

        /// <summary>
        /// For the seven renamed columns, each Field takes the new name, then the Oracle column
        /// name, then the Npgsql type. The remaining fields give only one name because it is the
        /// same on both sides. ISACTIVE is declared as Boolean for the target.
        /// </summary>
        private readonly static ConversionEntity ConversionEntity =
            new ConversionEntity("driver_devices_history", "SUBDEVID_HISTORY", "audit.driver_devices_history", new List<ConversionEntity.Field>
            {                
                new ConversionEntity.Field("device_id", "SDN", NpgsqlDbType.Integer),
                new ConversionEntity.Field("driver_instance_id", "DEVICENO", NpgsqlDbType.Integer),
                new ConversionEntity.Field("device_type_id", "SUBDEVICETYPE", NpgsqlDbType.Integer),
                new ConversionEntity.Field("name", "SUBDEVICENAME", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("parent_device_id", "PARENTID", NpgsqlDbType.Integer),
                new ConversionEntity.Field("active", "ISACTIVE", NpgsqlDbType.Boolean),
                new ConversionEntity.Field("remote_driver_type_id", "DRIVER_MASK", NpgsqlDbType.Integer),
                new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("ver_enddate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
                new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
                new ConversionEntity.Field("opertype", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ)
            });

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: История устройств", Logger.OperationProgressType.Undefined);
            // Clear is called before LoadEntity and Insert, so whatever it does to
            // audit.driver_devices_history happens before this run's rows are written.
            ConversionEntity.Clear(context.Connection);

            var element = context.LoadEntity(EntityName);
            // The children passed here are the driver_devices_history elements that carry the
            // renamed attributes, in SDN and rec_version order.
            ConversionEntity.Insert(context.Connection, element.Elements());
        }
    }
}
