/*
 * Copies four kinds of audit history out of an Oracle database into an XML tree, and later from
 * that tree into target tables whose field types are given as NpgsqlDbType values. Each static
 * class pairs an Export with an Import. Export reads a history table together with its live table,
 * builds one element per row and saves the list under a fixed key. Import loads whatever was saved
 * under that same key and passes the child elements to the class's ConversionEntity, which clears
 * the target and then inserts the rows. Three things are kept in step by hand in every class: the
 * column order of the Oracle query, the attribute order in Export, and the field list of the
 * ConversionEntity.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Audit {
    /// <summary>
    /// Handles pass history, keyed by passid. It combines the rows of pass_history with one extra
    /// row for each record in the live pass table.
    /// </summary>
    public static class PassHistory {
        /// <summary>
        /// Target description used by Import. The first string equals the element name Export gives
        /// each row, the second equals the Oracle history table, and the third is a
        /// schema-qualified target name. Its 27 field names match the 27 attributes Export writes,
        /// so a column added to the query also needs an attribute and a Field here.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
            "pass_history",
            "pass_history",
            "audit.pass_history",
                new List<ConversionEntity.Field>() {
                    new ConversionEntity.Field("passid", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("accesslevel", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("passkindid", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("cardid", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("personid", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("pincode", NpgsqlDbType.Varchar),
                    new ConversionEntity.Field("passtype", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("cardstatus", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("startdate", NpgsqlDbType.TimestampTZ),
                    new ConversionEntity.Field("enddate", NpgsqlDbType.TimestampTZ),
                    new ConversionEntity.Field("visitgoalid", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("print_count", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("export_count", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("confirmperson", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("blockedid", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("blockeddate", NpgsqlDbType.TimestampTZ),
                    new ConversionEntity.Field("unblockeddate", NpgsqlDbType.TimestampTZ),
                    new ConversionEntity.Field("returnreasonid", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("returndate", NpgsqlDbType.TimestampTZ),
                    new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
                    new ConversionEntity.Field("ver_enddate", NpgsqlDbType.TimestampTZ),
                    new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
                    new ConversionEntity.Field("opertype", NpgsqlDbType.Smallint),
                    new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
                    new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
                    new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ),
                });

        /// <summary>
        /// Used both as the key that SaveEntity stores under and LoadEntity reads from, and as the
        /// name of the root element. Export and Import must share this one constant, or Import will
        /// look under a different key than Export saved to.
        /// </summary>
        private const string EntityName = "passHistoryList";
        private const string HumanReadableName = "История пропусков";

        /// <summary>
        /// Reads every row of the union query into memory as XML and saves the whole list with one
        /// SaveEntity call. Nothing is saved until the last row has been read.
        /// </summary>
        public static void Export(IEntityExportContext context) {
            context.LogStartOperation("Экспорт: История пропусков", Logger.OperationProgressType.Undefined);

            // Collects all row elements. If both tables are empty it stays empty but is still
            // saved.
            var xml = new XElement(EntityName);

            // The first branch takes archived versions as they are. The second adds each live
            // record as one more version: ver_enddate is null, and opertype comes from decode,
            // where rec_version 0 gives 1 and any other value, null included, gives 2. Rows are
            // sorted by passid and then rec_version. For example, passid 7 with versions 0 and 1
            // in pass_history and version 2 in pass comes out as 7/0, 7/1, 7/2, with opertype 2 on
            // the last row. Column names of the result come from the first branch.
            using (var command = new OracleCommand(@"select *
  from (SELECT passid,
               accesslevel,
               passkindid,
               cardid,
               personid,
               pincode,
               passtype,
               cardstatus,
               startdate,
               enddate,
               visitgoalid,
               print_count,
               export_count,
               confirmperson,
               blockedid,
               blockeddate,
               unblockeddate,
               returnreasonid,
               returndate,
               ver_startdate,
               ver_enddate,
               rec_version,
               operno,
               opertype,
               operation_mode,
               oper_ip_address,
               create_date
          FROM pass_history
        union all
        SELECT passid,
               accesslevel,
               passkindid,
               cardid,
               personid,
               pincode,
               passtype,
               cardstatus,
               startdate,
               enddate,
               visitgoalid,
               print_count,
               export_count,
               confirmperson,
               blockedid,
               blockeddate,
               unblockeddate,
               returnreasonid,
               returndate,
               ver_startdate,
               null,
               rec_version,
               operno,
               decode(rec_version, 0, 1, 2),
               operation_mode,
               oper_ip_address,
               create_date
          FROM pass)
 order by passid, rec_version", context.Connection)) {
                // A forward-only reader that is read once. Each row becomes an element straight
                // away.
                using (var reader = command.ExecuteReader()) {
                    while (reader.Read()) {
                        // The index restarts at zero for each row and is advanced after each read,
                        // so the attributes must follow the select list exactly. The last call
                        // uses i without incrementing, which reaches index 26 for the 27th column.
                        var i = 0;
                        // Each attribute takes whatever DbHelper.GetNullableValue returns for its
                        // column, including the null ver_enddate of live rows. XAttribute throws
                        // ArgumentNullException on a null value, so the helper has to return a
                        // non-null value for database nulls.
                        xml.Add(
                            new XElement("pass_history",
                                         new XAttribute("passid", DbHelper.GetNullableValue(reader, i++)),//passid,
                                         new XAttribute("accesslevel", DbHelper.GetNullableValue(reader, i++)), //accesslevel,
                                         new XAttribute("passkindid", DbHelper.GetNullableValue(reader, i++)),//passkindid,
                                         new XAttribute("cardid", DbHelper.GetNullableValue(reader, i++)),//cardid,
                                         new XAttribute("personid", DbHelper.GetNullableValue(reader, i++)),//personid,
                                         new XAttribute("pincode", DbHelper.GetNullableValue(reader, i++)),//pincode,
                                         new XAttribute("passtype", DbHelper.GetNullableValue(reader, i++)),//passtype,
                                         new XAttribute("cardstatus", DbHelper.GetNullableValue(reader, i++)),//cardstatus,
                                         new XAttribute("startdate", DbHelper.GetNullableValue(reader, i++)), //startdate,
                                         new XAttribute("enddate", DbHelper.GetNullableValue(reader, i++)),//enddate,
                                         new XAttribute("visitgoalid", DbHelper.GetNullableValue(reader, i++)), //visitgoalid,
                                         new XAttribute("print_count", DbHelper.GetNullableValue(reader, i++)), //print_count,
                                         new XAttribute("export_count", DbHelper.GetNullableValue(reader, i++)), //export_count,
                                         new XAttribute("confirmperson", DbHelper.GetNullableValue(reader, i++)), //confirmperson,
                                         new XAttribute("blockedid", DbHelper.GetNullableValue(reader, i++)), //blockedid,
                                         new XAttribute("blockeddate", DbHelper.GetNullableValue(reader, i++)), //blockeddate,
                                         new XAttribute("unblockeddate", DbHelper.GetNullableValue(reader, i++)), //unblockeddate,
                                         new XAttribute("returnreasonid", DbHelper.GetNullableValue(reader, i++)), //returnreasonid,
                                         new XAttribute("returndate", DbHelper.GetNullableValue(reader, i++)), //returndate,
                                         new XAttribute("ver_startdate", DbHelper.GetNullableValue(reader, i++)), //ver_startdate,
                                         new XAttribute("ver_enddate", DbHelper.GetNullableValue(reader, i++)), //ver_enddate,
                                         new XAttribute("rec_version", DbHelper.GetNullableValue(reader, i++)), //rec_version,
                                         new XAttribute("operno", DbHelper.GetNullableValue(reader, i++)), //operno,
                                         new XAttribute("opertype", DbHelper.GetNullableValue(reader, i++)), //opertype,
                                         new XAttribute("operation_mode", DbHelper.GetNullableValue(reader, i++)), //operation_mode,
                                         new XAttribute("oper_ip_address", DbHelper.GetNullableValue(reader, i++)), //oper_ip_address,
                                         new XAttribute("create_date", DbHelper.GetNullableValue(reader, i))//create_date
                            )
                        );
                    }
                }
            }

            // Called only after the command and reader have been disposed, so the saved tree holds
            // every row read.
            context.SaveEntity(EntityName, xml);
        }

        /// <summary>
        /// Logs the start, clears the target, loads the element saved under EntityName and inserts
        /// its direct children. Each child is one pass_history element written by Export.
        /// </summary>
        public static void Import(IEntityImportContext context) {
            context.LogStartOperation("Импорт: История пропусков", Logger.OperationProgressType.Undefined);
            // Clear runs on the same connection before anything is loaded. It has therefore
            // already run if LoadEntity or Insert fails afterwards.
            ConversionEntity.Clear(context.Connection);
            var partOfTree = context.LoadEntity(EntityName);
            // Elements() yields only the direct children of the loaded root, which are the row
            // elements, in the order Export wrote them: by passid, then rec_version.
            ConversionEntity.Insert(context.Connection, partOfTree.Elements());
        }
    }

    /// <summary>
    /// Handles operator history from OPERS_HISTORY and the live OPERS table, keyed by OPERNO. The
    /// exported attribute names differ from the Oracle columns. In each three-argument Field, the
    /// second string is the column whose value Export writes into the attribute named by the first
    /// string.
    /// </summary>
    public static class OperatorsHistory {
        /// <summary>
        /// operator_id is paired with OPERNO, and operno is paired with OPERNO_HISTORY. PROFILENAME
        /// feeds operator_role_id as an Integer field. ISACTIVE and CANCONFIRMREQUESTS feed Boolean
        /// fields. The remaining eight fields keep the same name for attribute and column.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "operators_history",
                "OPERS_HISTORY",
                "audit.operators_history",
                    new List<ConversionEntity.Field>() {
                        new ConversionEntity.Field("operator_id", "OPERNO", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("operator_role_id", "PROFILENAME" , NpgsqlDbType.Integer),
                        new ConversionEntity.Field("name", "OPERNAME", NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("person_id", "PERSONID", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("is_active", "ISACTIVE", NpgsqlDbType.Boolean),
                        new ConversionEntity.Field("can_confirm_request", "CANCONFIRMREQUESTS", NpgsqlDbType.Boolean),

                        new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
                        new ConversionEntity.Field("ver_enddate", NpgsqlDbType.TimestampTZ),
                        new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("operno", "OPERNO_HISTORY", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("opertype", NpgsqlDbType.Smallint),
                        new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
                        new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ),
                    });

        /// <summary>
        /// Shared save and load key for operator history, and also the root element name. It must
        /// differ from the other classes' keys, or one export would be stored under another's key.
        /// </summary>
        private const string EntityName = "operatorsHistoryList";
        private const string HumanReadableName = "История операторов";

        /// <summary>
        /// Same flow as the pass history export: log, run the union query, add one element per row,
        /// save under EntityName.
        /// </summary>
        public static void Export(IEntityExportContext context) {
            context.LogStartOperation("Экспорт: История операторов", Logger.OperationProgressType.Undefined);

            var xml = new XElement(EntityName);

            // In the OPERS branch the tenth column is operno. Oracle treats that unquoted
            // identifier as OPERNO, so live rows carry the operator's own number in both
            // operator_id and operno, while archived rows carry OPERNO_HISTORY in operno. Live
            // rows again get a null ver_enddate, and opertype is 1 for rec_version 0 and 2
            // otherwise. Sorting is by OPERNO, then rec_version.
            using (var command = new OracleCommand(@"select *
  from (SELECT OPERNO,
               PROFILENAME,
               OPERNAME,
               PERSONID,
               ISACTIVE,
               CANCONFIRMREQUESTS,
               ver_startdate,
               ver_enddate,
               rec_version,
               OPERNO_HISTORY,
               opertype,
               operation_mode,
               oper_ip_address,
               create_date
          FROM OPERS_HISTORY
        union all
        SELECT OPERNO,
               PROFILENAME,
               OPERNAME,
               PERSONID,
               ISACTIVE,
               CANCONFIRMREQUESTS,
               ver_startdate,
               null,
               rec_version,
               operno,
               decode(rec_version, 0, 1, 2),
               operation_mode,
               oper_ip_address,
               create_date
          FROM OPERS)
 order by OPERNO, rec_version", context.Connection)) {
                using (var reader = command.ExecuteReader()) {
                    while (reader.Read()) {
                        // The index restarts per row. The fourteen attributes follow the fourteen
                        // select-list columns, and the last read is at index 13.
                        var i = 0;
                        xml.Add(
                            new XElement("operators_history",
                                         new XAttribute("operator_id", DbHelper.GetNullableValue(reader, i++)),//OPERNO,
                                         new XAttribute("operator_role_id", DbHelper.GetNullableValue(reader, i++)), //PROFILENAME,
                                         new XAttribute("name", DbHelper.GetNullableValue(reader, i++)),//OPERNAME,
                                         new XAttribute("person_id", DbHelper.GetNullableValue(reader, i++)),//PERSONID,
                                         new XAttribute("is_active", DbHelper.GetNullableValue(reader, i++)),//ISACTIVE,
                                         new XAttribute("can_confirm_request", DbHelper.GetNullableValue(reader, i++)) ,//CANCONFIRMREQUESTS,
                                         new XAttribute("ver_startdate", DbHelper.GetNullableValue(reader, i++)), //ver_startdate,
                                         new XAttribute("ver_enddate", DbHelper.GetNullableValue(reader, i++)),//ver_enddate,
                                         new XAttribute("rec_version", DbHelper.GetNullableValue(reader, i++)), //rec_version,
                                         new XAttribute("operno", DbHelper.GetNullableValue(reader, i++)), //OPERNO_HISTORY,
                                         new XAttribute("opertype", DbHelper.GetNullableValue(reader, i++)), //opertype,
                                         new XAttribute("operation_mode", DbHelper.GetNullableValue(reader, i++)), //operation_mode,
                                         new XAttribute("oper_ip_address", DbHelper.GetNullableValue(reader, i++)), //oper_ip_address,
                                         new XAttribute("create_date", DbHelper.GetNullableValue(reader, i))//create_date
                            )
                        );
                    }
                }
            }

            // Saved under the operator key, which Import below loads from.
            context.SaveEntity(EntityName, xml);
        }

        /// <summary>
        /// Same clear, load and insert sequence as pass history, using this class's own
        /// ConversionEntity and key.
        /// </summary>
        public static void Import(IEntityImportContext context) {
            context.LogStartOperation("Импорт: История операторов", Logger.OperationProgressType.Undefined);
            ConversionEntity.Clear(context.Connection);
            var partOfTree = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, partOfTree.Elements());
        }
    }

    /// <summary>
    /// Handles workstation history from NET_HISTORY and the live NET table. SOCKETPORT is the key
    /// and becomes driver_host_id, and COMPNAME becomes name.
    /// </summary>
    public static class DriverHostsHistory {
        /// <summary>
        /// Ten fields, matching the ten query columns and ten attributes of Export. Only the first
        /// two name a different Oracle column.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "driver_hosts_history",
                "NET_HISTORY",
                "audit.driver_hosts_history",
                    new List<ConversionEntity.Field>() {
                        new ConversionEntity.Field("driver_host_id", "SOCKETPORT", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("name", "COMPNAME", NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
                        new ConversionEntity.Field("ver_enddate", NpgsqlDbType.TimestampTZ),
                        new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("opertype", NpgsqlDbType.Smallint),
                        new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
                        new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ),
                    });

        private const string EntityName = "driverHostsHistoryList";
        private const string HumanReadableName = "История рабочих станций";

        public static void Export(IEntityExportContext context) {
            context.LogStartOperation("Экспорт: История рабочих станций", Logger.OperationProgressType.Undefined);

            var xml = new XElement(EntityName);

            // Sorted by socketport, then rec_version, so all versions of one port are adjacent.
            // For example, a live NET row with rec_version 0 comes out with opertype 1 and a null
            // ver_enddate, while one with rec_version 3 gets opertype 2.
            using (var command = new OracleCommand(@"select *
  from (SELECT socketport,
               compname,
               ver_startdate,
               ver_enddate,
               rec_version,
               operno,
               opertype,
               operation_mode,
               oper_ip_address,
               create_date
          FROM NET_HISTORY
        union all
        SELECT socketport,
               compname,
               ver_startdate,
               null,
               rec_version,
               operno,
               decode(rec_version, 0, 1, 2),
               operation_mode,
               oper_ip_address,
               create_date
          FROM NET)
 order by socketport, rec_version", context.Connection)) {
                using (var reader = command.ExecuteReader()) {
                    while (reader.Read()) {
                        // The index restarts per row, and the final attribute reads index 9 for
                        // the tenth column.
                        var i = 0;
                        xml.Add(
                            new XElement("driver_hosts_history",
                                         new XAttribute("driver_host_id", DbHelper.GetNullableValue(reader, i++)),//socketport,
                                         new XAttribute("name", DbHelper.GetNullableValue(reader, i++)), //compname,
                                         new XAttribute("ver_startdate", DbHelper.GetNullableValue(reader, i++)), //ver_startdate,
                                         new XAttribute("ver_enddate", DbHelper.GetNullableValue(reader, i++)),//ver_enddate,
                                         new XAttribute("rec_version", DbHelper.GetNullableValue(reader, i++)), //rec_version,
                                         new XAttribute("operno", DbHelper.GetNullableValue(reader, i++)), //operno,
                                         new XAttribute("opertype", DbHelper.GetNullableValue(reader, i++)), //opertype,
                                         new XAttribute("operation_mode", DbHelper.GetNullableValue(reader, i++)), //operation_mode,
                                         new XAttribute("oper_ip_address", DbHelper.GetNullableValue(reader, i++)), //oper_ip_address,
                                         new XAttribute("create_date", DbHelper.GetNullableValue(reader, i))//create_date
                            )
                        );
                    }
                }
            }

            // Saved under the workstation key, which Import reads back.
            context.SaveEntity(EntityName, xml);
        }

        /// <summary>
        /// Clears this class's target, then inserts the children of the tree saved under its key.
        /// </summary>
        public static void Import(IEntityImportContext context) {
            context.LogStartOperation("Импорт: История рабочих станций", Logger.OperationProgressType.Undefined);
            ConversionEntity.Clear(context.Connection);
            var partOfTree = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, partOfTree.Elements());
        }
    }

    /// <summary>
    /// Handles vehicle pass history from car_pass_history and the live car_pass table, keyed by
    /// cp_id. passid is carried as an ordinary integer field and does not affect the sort.
    /// </summary>
    public static class CarPassHistory {
        /// <summary>
        /// Twenty-one fields, one per query column, including three separate Integer fields
        /// cars_id_1 to cars_id_3. Every name is used for both the attribute and the column.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "car_pass_history",
                "car_pass_history",
                "audit.car_pass_history",
                    new List<ConversionEntity.Field>() {
                        new ConversionEntity.Field("cp_id", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("passid", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("date_create", NpgsqlDbType.TimestampTZ),
                        new ConversionEntity.Field("order_num", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("status", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("pass_num", NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("date_give", NpgsqlDbType.TimestampTZ),
                        new ConversionEntity.Field("date_return", NpgsqlDbType.TimestampTZ),
                        new ConversionEntity.Field("startdate", NpgsqlDbType.TimestampTZ),
                        new ConversionEntity.Field("enddate", NpgsqlDbType.TimestampTZ),
                        new ConversionEntity.Field("cars_id_1", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("cars_id_2", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("cars_id_3", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
                        new ConversionEntity.Field("ver_enddate", NpgsqlDbType.TimestampTZ),
                        new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
                        new ConversionEntity.Field("opertype", NpgsqlDbType.Smallint),
                        new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
                        new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ),
                    });

        private const string EntityName = "carPassHistoryList";
        private const string HumanReadableName = "История транспортных пропусков";

        public static void Export(IEntityExportContext context) {
            context.LogStartOperation("Экспорт: История транспортных пропусков", Logger.OperationProgressType.Undefined);

            var xml = new XElement(EntityName);

            // Same union as the other classes. Live car_pass rows get a null ver_enddate and an
            // opertype of 1 for rec_version 0, otherwise 2. The result is sorted by cp_id, then
            // rec_version.
            using (var command = new OracleCommand(@"select *
  from (SELECT cp_id,
               passid,
               date_create,
               order_num,
               status,
               pass_num,
               date_give,
               date_return,
               startdate,
               enddate,
               cars_id_1,
               cars_id_2,
               cars_id_3,
               ver_startdate,
               ver_enddate,
               rec_version,
               operno,
               opertype,
               operation_mode,
               oper_ip_address,
               create_date
          FROM car_pass_history
        union all
        SELECT cp_id,
               passid,
               date_create,
               order_num,
               status,
               pass_num,
               date_give,
               date_return,
               startdate,
               enddate,
               cars_id_1,
               cars_id_2,
               cars_id_3,
               ver_startdate,
               null,
               rec_version,
               operno,
               decode(rec_version, 0, 1, 2),
               operation_mode,
               oper_ip_address,
               create_date
          FROM car_pass)
 order by cp_id, rec_version", context.Connection)) {
                using (var reader = command.ExecuteReader()) {
                    while (reader.Read()) {
                        // This export uses fixed indexes 0 to 20 instead of a running counter.
                        // Inserting a column into the select list therefore means renumbering
                        // every later index by hand, not just adding one attribute in the right
                        // place.
                        xml.Add(
                            new XElement("car_pass_history",
                                         new XAttribute("cp_id", DbHelper.GetNullableValue(reader, 0)),//cp_id,
                                         new XAttribute("passid", DbHelper.GetNullableValue(reader, 1)),//passid,
                                         new XAttribute("date_create", DbHelper.GetNullableValue(reader, 2)), //date_create,
                                         new XAttribute("order_num", DbHelper.GetNullableValue(reader, 3)), //order_num,
                                         new XAttribute("status", DbHelper.GetNullableValue(reader, 4)), //status,
                                         new XAttribute("pass_num", DbHelper.GetNullableValue(reader, 5)), //pass_num,
                                         new XAttribute("date_give", DbHelper.GetNullableValue(reader, 6)), //date_give,
                                         new XAttribute("date_return", DbHelper.GetNullableValue(reader, 7)), //date_return,
                                         new XAttribute("startdate", DbHelper.GetNullableValue(reader, 8)), //startdate,
                                         new XAttribute("enddate", DbHelper.GetNullableValue(reader, 9)),//enddate,
                                         new XAttribute("cars_id_1", DbHelper.GetNullableValue(reader, 10)), //cars_id_1,
                                         new XAttribute("cars_id_2", DbHelper.GetNullableValue(reader, 11)),//cars_id_2,
                                         new XAttribute("cars_id_3", DbHelper.GetNullableValue(reader, 12)), //cars_id_3,
                                         new XAttribute("ver_startdate", DbHelper.GetNullableValue(reader, 13)),//ver_startdate,
                                         new XAttribute("ver_enddate", DbHelper.GetNullableValue(reader, 14)),//ver_enddate,
                                         new XAttribute("rec_version", DbHelper.GetNullableValue(reader, 15)), //rec_version,
                                         new XAttribute("operno", DbHelper.GetNullableValue(reader, 16)), //operno,
                                         new XAttribute("opertype", DbHelper.GetNullableValue(reader, 17)), //opertype,
                                         new XAttribute("operation_mode", DbHelper.GetNullableValue(reader, 18)), //operation_mode,
                                         new XAttribute("oper_ip_address", DbHelper.GetNullableValue(reader, 19)), //oper_ip_address,
                                         new XAttribute("create_date", DbHelper.GetNullableValue(reader, 20))//create_date
                            )
                        );
                    }
                }
            }

            // Saved under the vehicle pass key once all rows have been read.
            context.SaveEntity(EntityName, xml);
        }

        /// <summary>
        /// Clears the vehicle pass target, loads the tree saved under carPassHistoryList and
        /// inserts its row elements in cp_id and rec_version order.
        /// </summary>
        public static void Import(IEntityImportContext context) {
            context.LogStartOperation("Импорт: История транспортных пропусков", Logger.OperationProgressType.Undefined);
            ConversionEntity.Clear(context.Connection);
            var partOfTree = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, partOfTree.Elements());
        }
    }
}
