/*
 * Runs maintenance statements against a PostgreSQL database through an NpgsqlConnection supplied
 * by the caller, which every method uses without opening or closing it. UpdateSequences walks a
 * fixed list of sequence, table and key column triples. For each one it runs an anonymous DO block
 * that moves the sequence past the largest stored key, then sets the attendance sequence from two
 * tables through SetSequenceValue. DisableTriggers and EnableTriggers switch the session
 * replication role, so they only affect later commands on the same connection and are meant to
 * bracket them. RebuildIndexes and ComputeStatistics reindex and analyze the whole current
 * database with no client-side command timeout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;

namespace VersionConverter.Tools
{
    /// <summary>
    /// Holds no per-call state: every method receives the connection, and the SQL templates and the
    /// sequence list below are only read.
    /// </summary>
    public static class PostgresDb
    {
        /// <summary>
        /// Процедура обновления значения последовательности до максимального значения в таблице
        /// </summary>
        private const string UpdateSequenceProcedureText =
            "DO $$DECLARE\r\n" +
            "        VSEQUENCE_NAME          VARCHAR(64);\r\n" +
            "        VTABLE_NAME             VARCHAR(64);\r\n" +
            "        VCOLUMN_NAME            VARCHAR(64);\r\n" +
            "        VLAST_NUMBER            bigint;\r\n" +
            "      BEGIN\r\n" +
            "        BEGIN\r\n" +
            "          EXECUTE 'SELECT MAX({2}) + 1 FROM {1}' INTO VLAST_NUMBER;\r\n" +
            "\r\n" +
            "          IF VLAST_NUMBER IS NULL then\r\n" +
            "            return;\r\n" +
            "          END IF; \r\n" +
            "      \r\n" +
            "          EXECUTE 'SELECT  setval(''{0}'', '||VLAST_NUMBER||', false)';\r\n" +
            "        END;\r\n" +
            "      END;$$\r\n";

        /// <summary>
        /// Sets the named sequence directly to a given value; {0} is the sequence name and {1} the
        /// value, both inserted as text by string.Format. The false argument leaves the sequence
        /// marked as not called, so the next nextval returns exactly {1} rather than {1} + 1.
        /// </summary>
        private const string UpdateSequenceByNextValue = "select setval('{0}', {1}, false)";

        /// <summary>
        /// Обновить значения последовательностей
        /// </summary>
        public static void UpdateSequences(NpgsqlConnection conn)
        {
            // Reports the start of the step through Logger before any sequence is touched.
            Logger.LogStartOperation("Обновление значений последовательностей", Logger.OperationProgressType.Undefined);

            // One command object is reused for every sequence, and only its CommandText changes
            // between executions. It keeps the connection's default command timeout, unlike the
            // reindex and analyze steps.
            using (var createCommand = conn.CreateCommand())
            {
                createCommand.CommandType = CommandType.Text;
                // Each tuple supplies Item1 as the sequence, Item2 as the table and Item3 as the
                // key column, matching placeholders {0}, {1} and {2} of the DO block. Entries run
                // in list order. An exception from any of them stops the loop and leaves later
                // sequences and the attendance sequence unchanged.
                foreach (var tuple in SequenceTableColumnList)
                {
                    // The DO block computes MAX(column) + 1 with dynamic SQL; when the table has
                    // rows, it calls setval with false so the next nextval yields that number. An
                    // empty table makes MAX null, and the block returns without touching the
                    // sequence. Doubled quotes inside the EXECUTE string become single quotes
                    // around the sequence name. Example: a largest ZONENO of 41 in
                    // staff.TIME_ZONES gives setval('staff.GTMZONES', 42, false), and the next
                    // zone gets 42.
                    createCommand.CommandText = string.Format(UpdateSequenceProcedureText, tuple.Item1, tuple.Item2, tuple.Item3);
                    // ExecuteNonQuery is enough here because the DO block returns no rows.
                    createCommand.ExecuteNonQuery();
                }
            }

            // The attendance sequence is not in the list: its value comes from the union of two
            // tables and is handled separately after the loop.
            UpdateAttendanceSequence(conn);
        }

        /// <summary>
        /// Обновить значение последовательности учетов
        /// </summary>
        private static void UpdateAttendanceSequence(NpgsqlConnection conn)
        {
            // Stays unassigned on the early return, so SetSequenceValue below is reached only when
            // at least one row exists in either table.
            int lastNumber;
            // The union merges ids from atd.attendance and atd.ut_attendance, so the sequence ends
            // up past the largest id in either table; removing duplicates does not change the
            // maximum.
            using (var cmd = new NpgsqlCommand(
                    "select max(ids.id) " +
                    "from " +
                        "(select id " +
                        "from atd.attendance " +
                        "union " +
                        "select id " +
                        "from atd.ut_attendance) ids",
                    conn))
            {
                var result = cmd.ExecuteScalar();

                // MAX over no rows yields SQL NULL, which ExecuteScalar returns as DBNull.Value;
                // in that case both tables are empty and the sequence is left as it is.
                if (result == null || result == DBNull.Value)
                    return;

                // The unboxing cast needs the scalar to be a boxed int, so the id columns are
                // expected to be 32-bit integers. For example, ids up to 1500 in atd.attendance
                // and up to 1720 in atd.ut_attendance give 1721.
                lastNumber = (int)result + 1;
            }

            // Because the template passes is_called as false, the next id drawn from
            // atd.sq_ut_attendance is exactly lastNumber.
            SetSequenceValue(conn, "atd.sq_ut_attendance", lastNumber.ToString());
        }

        /// <summary>
        /// Public entry point for setting any sequence. Both strings are placed into the SQL
        /// unchanged, so sequenceValue must already be a valid numeric literal and sequenceName a
        /// valid sequence reference.
        /// </summary>
        public static void SetSequenceValue(NpgsqlConnection conn, string sequenceName, string sequenceValue)
        {
            using (var createCommand = conn.CreateCommand())
            {
                // Zero disables the client-side command timeout, so the call waits as long as the
                // server takes.
                createCommand.CommandTimeout = 0;
                createCommand.CommandType = CommandType.Text;
                createCommand.CommandText = string.Format(UpdateSequenceByNextValue, sequenceName, sequenceValue);
                createCommand.ExecuteNonQuery();
            }
        }

        //список таблиц + первичный ключ (для получения максимального значения первичного ключа)
        //у первичных ключей таблиц справочников зарезервированы диапазоны значений: более ХХ9999
        private static readonly List<Tuple<string, string, string>> SequenceTableColumnList =
            new List<Tuple<string, string, string>>
            {
                new Tuple<string, string, string>("staff.GTMZONES", "staff.TIME_ZONES", "ZONENO"),
                new Tuple<string, string, string>("staff.SQ_PASS_SET", "staff.PASS_SET", "SETID"),
                new Tuple<string, string, string>("staff.SQ_PASS_SET_DEF", "staff.PASS_SET_DEF", "DEFID"),
                new Tuple<string, string, string>("staff.SQ_PERSONFNAME", "staff.PERSONFNAME", "ID"),

                new Tuple<string, string, string>("audit.filter_filter_id_seq", "audit.filter", "filter_id"),
                new Tuple<string, string, string>("audit.filter_fields_filter_field_id_seq", "audit.filter_fields", "filter_field_id"),
                new Tuple<string, string, string>("audit.filter_fragment_types_filter_fragment_type_id_seq", "audit.filter_fragment_types", "filter_fragment_type_id"),
                new Tuple<string, string, string>("audit.filter_fragments_filter_fragment_id_seq", "audit.filter_fragments", "filter_fragment_id"),
                new Tuple<string, string, string>("audit.filter_operation_types_filter_operation_type_id_seq", "audit.filter_operation_types", "filter_operation_type_id"),

                new Tuple<string, string, string>("common.bconsts_id_seq", "common.bconsts", "id"),
                new Tuple<string, string, string>("common.db_history_db_history_id_seq", "common.db_history", "db_history_id"),

                new Tuple<string, string, string>("driver.action_types_action_type_id_seq", "driver.action_types", "action_type_id"),
                new Tuple<string, string, string>("driver.device_group_types_device_group_type_id_seq", "driver.device_group_types", "device_group_type_id"),
                new Tuple<string, string, string>("driver.device_menu_device_menu_id_seq", "driver.device_menu", "device_menu_id"),
                new Tuple<string, string, string>("driver.message_profiles_message_profile_id_seq", "driver.message_profiles", "message_profile_id"),
                new Tuple<string, string, string>("driver.message_types_message_type_id_seq", "driver.message_types", "message_type_id"),
                new Tuple<string, string, string>("driver.ops_groups_ops_group_id_seq", "driver.ops_groups", "ops_group_id"),
                new Tuple<string, string, string>("driver.redefined_message_types_redefined_message_type_id_seq", "driver.redefined_message_types", "redefined_message_type_id"),

                new Tuple<string, string, string>("graphics.map_content_map_content_id_seq", "graphics.map_content", "map_content_id"),
                new Tuple<string, string, string>("graphics.map_devices_map_device_id_seq", "graphics.map_devices", "map_device_id"),
                new Tuple<string, string, string>("graphics.map_poly_map_poly_id_seq", "graphics.map_poly", "map_poly_id"),
                new Tuple<string, string, string>("graphics.map_preset_map_preset_id_seq", "graphics.map_preset", "map_preset_id"),
                new Tuple<string, string, string>("graphics.maps_map_id_seq", "graphics.maps", "map_id"),
                new Tuple<string, string, string>("graphics.mapsets_mapset_id_seq", "graphics.mapsets", "mapset_id"),

                new Tuple<string, string, string>("operator.roles_operator_role_id_seq", "operator.roles", "operator_role_id"),

                new Tuple<string, string, string>("protocol.attached_cameras_attached_camera_id_seq", "protocol.attached_cameras", "attached_camera_id"),
                new Tuple<string, string, string>("protocol.host_info_host_info_id_seq", "protocol.host_info", "host_info_id"),
                new Tuple<string, string, string>("protocol.message_confirmations_message_confirmation_id_seq", "protocol.message_confirmations", "message_confirmation_id"),
                new Tuple<string, string, string>("protocol.messages_gid_seq", "protocol.messages", "gid"),

                new Tuple<string, string, string>("script.actions_action_id_seq", "script.actions", "action_id"),
                new Tuple<string, string, string>("script.timetables_timetable_id_seq", "script.timetables", "timetable_id"),
                new Tuple<string, string, string>("script.triggers_trigger_id_seq", "script.triggers", "trigger_id"),

                new Tuple<string, string, string>("staff.control_areas_control_area_id_seq", "staff.control_areas", "control_area_id"),
                new Tuple<string, string, string>("staff.profile_types_staff_profile_type_id_seq", "staff.profile_types", "staff_profile_type_id"),
                new Tuple<string, string, string>("staff.profiles_staff_profile_id_seq", "staff.profiles", "staff_profile_id"),

                new Tuple<string, string, string>("atd.s_ut_shtat_transfer_manual", "atd.ut_shtat_transfer_manual", "ut_shtat_transfer_manual_id"),
                new Tuple<string, string, string>("atd.s_ut_sync_errors", "atd.ut_sync_errors", "ut_sync_errors_id"),
                new Tuple<string, string, string>("atd.sq_person_list", "atd.person_list", "person_list_id"),
                new Tuple<string, string, string>("atd.sq_rp_report_periods", "atd.rp_report_periods", "rp_report_period_id"),
                new Tuple<string, string, string>("atd.sq_rp_reports", "atd.rp_reports", "rp_report_id"),
                new Tuple<string, string, string>("atd.sq_user_actions", "atd.user_actions", "id"),
                new Tuple<string, string, string>("atd.sq_user_prot", "atd.user_prot", "gid"),
                new Tuple<string, string, string>("atd.sq_ut_doctype", "atd.ut_doctype", "ut_doctypeid"),
                new Tuple<string, string, string>("atd.sq_ut_documents", "atd.ut_documents", "ut_documentid"),
                new Tuple<string, string, string>("atd.sq_ut_line_items", "atd.ut_line_items", "ut_line_item_id"),
                new Tuple<string, string, string>("atd.sq_ut_lines", "atd.ut_lines", "ut_line_id"),
                new Tuple<string, string, string>("atd.sq_ut_lines_dep", "atd.ut_lines_dep", "ut_lines_dep_id"),
                new Tuple<string, string, string>("atd.sq_ut_regime_ints", "atd.ut_regime_ints", "ut_regime_int_id"),
                new Tuple<string, string, string>("atd.sq_ut_regimes", "atd.ut_regimes", "ut_regime_id"),
                new Tuple<string, string, string>("atd.sq_ut_shtat", "atd.ut_shtat", "ut_shtat_id"),
                new Tuple<string, string, string>("atd.sq_ut_workdays", "atd.ut_workdays", "ut_workday_id"),
                new Tuple<string, string, string>("atd.sq_ut_workdays_add", "atd.ut_workdays_add", "ut_wd_add_id"),

                new Tuple<string, string, string>("reports.grptcaptions", "reports.rptcaptions", "caption_id"),
                new Tuple<string, string, string>("reports.grptcommon", "reports.rptcommon", "orgid"),
                new Tuple<string, string, string>("reports.grptdateunits", "reports.rptdateunits", "unit_id"),
                new Tuple<string, string, string>("reports.grptgroups", "reports.rptgroups", "group_id"),
                new Tuple<string, string, string>("reports.grptperiods", "reports.rptperiods", "period_id"),
                new Tuple<string, string, string>("reports.sq_mail_accepts", "reports.mail_accepts", "ma_id"),
                new Tuple<string, string, string>("reports.sq_mail_mlists", "reports.mail_mlists", "ml_id"),

                new Tuple<string, string, string>("staff.gdesktop_readers", "staff.desktop_readers", "id"),
                new Tuple<string, string, string>("staff.sq_acclchange", "staff.acclchange", "acclcid"),
                new Tuple<string, string, string>("staff.sq_bio_person", "staff.bio_person", "bio_person_id"),
                new Tuple<string, string, string>("staff.sq_cpitem", "staff.car_pass_item", "cpi_id"),
                new Tuple<string, string, string>("staff.sq_mifarehistory", "staff.mifarehistory", "mifareid"),
                new Tuple<string, string, string>("staff.sq_ut_app_forms", "staff.ut_app_forms", "ut_app_form_id"),
                new Tuple<string, string, string>("staff.sq_ut_applications", "staff.ut_applications", "ut_application_id"),
                new Tuple<string, string, string>("staff.sq_ut_form_items", "staff.ut_form_items", "ut_form_item_id"),
                new Tuple<string, string, string>("staff.sq_ut_roles", "staff.ut_roles", "ut_role_id"),
                new Tuple<string, string, string>("protocol.sq_server_session", "protocol.sessions", "server_session_id"),
                new Tuple<string, string, string>("staff.sq_vpass_c", "staff.mat_value", "vpc_id"),
                new Tuple<string, string, string>("staff.sq_vpass", "staff.mat_values_pass", "vp_id"),

                new Tuple<string, string, string>("replication_branch.branch_changes_branch_change_id_seq", "replication_branch.branch_changes", "branch_change_id"),
                new Tuple<string, string, string>("replication_branch.branches_branch_id_seq", "replication_branch.branches", "branch_id"),
                new Tuple<string, string, string>("replication_branch.global_access_levels_global_access_level_id_seq", "replication_branch.global_access_levels", "global_access_level_id"),
                new Tuple<string, string, string>("replication_branch.history_id_seq", "replication_branch.history", "id"),

                new Tuple<string, string, string>("replication_center.history_id_seq", "replication_center.history", "id"),
                new Tuple<string, string, string>("replication_center.changes_center_change_id_seq", "replication_center.changes", "center_change_id"),
            };

        /// <summary>
        /// {0} receives conn.Database; PostgreSQL reindexes only the current database with this
        /// form, so the name must match the database the connection is open on.
        /// </summary>
        private const string ReindexDatabaseSql = "reindex database {0}";

        /// <summary>
        /// The replica role stops ordinary triggers from firing for the rest of the session,
        /// including the internal ones that enforce foreign keys.
        /// </summary>
        private const string SetReplicaReplicationRole = "SET session_replication_role = replica;";

        /// <summary>
        /// Returns the session to the server's default role, so triggers fire again on later
        /// statements.
        /// </summary>
        private const string SetDefaultReplicationRole = "SET session_replication_role = DEFAULT;";

        /// <summary>
        /// Affects only the session behind conn; data written on another connection still fires
        /// triggers. Call EnableTriggers on the same connection when the bulk work is done,
        /// otherwise the setting stays in effect for that session.
        /// </summary>
        public static void DisableTriggers(NpgsqlConnection conn)
        {
            Logger.LogStartOperation("Отключение триггеров", Logger.OperationProgressType.Undefined);

            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = SetReplicaReplicationRole;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Counterpart of DisableTriggers. It must run on the same connection, since the role being
        /// reset belongs to that session.
        /// </summary>
        public static void EnableTriggers(NpgsqlConnection conn)
        {
            Logger.LogStartOperation("Включение триггеров", Logger.OperationProgressType.Undefined);

            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = SetDefaultReplicationRole;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Rebuilds every index of the database the connection is attached to. With the timeout set
        /// to zero below, a long rebuild is not cut off by the client.
        /// </summary>
        public static void RebuildIndexes(NpgsqlConnection conn)
        {
            Logger.LogStartOperation("Переиндексирование данных", Logger.OperationProgressType.Undefined);

            using (var command = conn.CreateCommand())
            {
                command.CommandTimeout = 0;
                command.CommandType = CommandType.Text;
                // For example, a connection opened on a database named accessdb produces the
                // statement reindex database accessdb.
                command.CommandText = string.Format(ReindexDatabaseSql, conn.Database);
                command.ExecuteNonQuery();
            }
        }

        private const string AnalyzeDatabaseSql = "analyze";
        /// <summary>
        /// Plain ANALYZE with no target collects planner statistics for every table in the current
        /// database that the role may analyze. Like RebuildIndexes, it runs with no client timeout.
        /// </summary>
        public static void ComputeStatistics(NpgsqlConnection conn)
        {
            Logger.LogStartOperation("Сбор статистики", Logger.OperationProgressType.Undefined);

            using (var command = conn.CreateCommand())
            {
                command.CommandTimeout = 0;
                command.CommandType = CommandType.Text;
                command.CommandText = AnalyzeDatabaseSql;
                command.ExecuteNonQuery();
            }
        }

    }
}
