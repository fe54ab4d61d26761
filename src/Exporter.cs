/*
 * Exports the whole Oracle database into XML files, one per entity type, by calling a fixed
 * sequence of converter groups that share one EntityExportContext and its connection. Export first
 * sets the output folder, opens the connection and reads the audit and replication flags. It uses
 * them to size the progress total before any converter runs. It then runs the groups in order,
 * adding the audit, replication branch and replication center groups only when their flags are
 * set. Any exception stops the run and is reported as a main-operation failure.
 * CheckDatabaseVersion separately opens its own connection to test whether the database release
 * matches RequiredDatabaseVersion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter
{
    public static class Exporter
    {
        // Количество основных операций экспорта
        private const int BaseOperationsCount = 127;
        //  Количество операций экспоррта аудита
        private const int AuditOperationsCount = 17;
        //  Количество операций экспоррта протокола
        private const int ProtocolOperationsCount = 9;
        //  Количество операций экспорта для режима клиента репликации
        private const int ReplicationBranchOperationsCount = 11;
        //  Количество операций экспорта для режима сервера репликации
        private const int ReplicationCenterOperationsCount = 15;

        /// <summary>
        /// Name under which the main operation is started in the log.
        /// </summary>
        private const string DebugName = "Экспорт";
        /// <summary>
        /// Picks the newest BASTION row from db_history. Rows are numbered by updatedate descending
        /// with ties broken by id descending, and the product name is matched case-insensitively.
        /// Only row number 1 is returned, so the query yields zero or one version.
        /// </summary>
        private const string SelectDatabaseVersionSql = "select q.version\r\n    from (select h.version,\r\n                 row_number () over (order by updatedate desc, id desc)\r\n                   as num\r\n            from db_history h\r\n            where upper(productname) = upper('BASTION')) q\r\n   where q.num = 1"; 
        /// <summary>
        /// Shared by Export and CheckDatabaseVersion. Each assigns a newly opened connection here
        /// and disposes it before returning.
        /// </summary>
        private static OracleConnection _connection;
        /// <summary>
        /// Starts with an empty-string entry. SetExportServerNameList keeps that entry and appends
        /// the given names, so ["A","B"] gives ["", "A", "B"].
        /// </summary>
        public static List<string> ExportServerNameList = new List<string> { string.Empty };

        /// <summary>
        /// Builds a new list rather than clearing the old one, so a list reference taken earlier
        /// keeps its old contents. EntityExportContext reads the field each time and sees the new
        /// list. Calling this twice does not accumulate names from the first call.
        /// </summary>
        public static void SetExportServerNameList(IEnumerable<string> serverNameList)
        {
            ExportServerNameList = new List<string> { string.Empty };
            ExportServerNameList.AddRange(serverNameList);
        }

        /// <summary>
        /// resultFolder receives one XML file per exported entity type. exportProtocol is passed to
        /// the protocol converters and to OrgAndStaff.Attendance, and it adds
        /// ProtocolOperationsCount to the progress total.
        /// </summary>
        public static void Export(string resultFolder, bool exportProtocol)
        {
            // Set before any converter runs, because every file path DataKeeper builds uses this
            // folder.
            DataKeeper.SetFolder(resultFolder);

            try
            {
                // Opened inside the try, so a failure to connect is also logged as a failed main
                // operation.
                _connection = OracleConnectionPart.GetConnection();

                // Disposing here closes the connection both on normal completion and on an
                // exception, before the catch block logs the failure.
                using (_connection)
                {
                    // One context is shared by all converters, so they all use the same
                    // connection.
                    var context = new EntityExportContext(_connection);

                    // The total is fixed before any export starts. With audit on, protocol off and
                    // replication with center on, it is 127 + 17 + 11 + 15 = 170. With only audit
                    // and protocol, it is 127 + 17 + 9 = 153.
                    var operationsCount = BaseOperationsCount; // Основные операции, которые выполняются всегда
                    // Each flag property runs a fresh query, so these checks and the matching ones
                    // below query the database again.
                    if (context.IsAuditEnabled)
                    {
                        operationsCount += AuditOperationsCount;
                    }

                    // The protocol count depends only on the caller's flag, not on a database
                    // setting.
                    if (exportProtocol)
                    {
                        operationsCount += ProtocolOperationsCount; // дополнительно конвертировать протокол
                    }

                    // The center count is added only inside the replication branch. A database
                    // with the center setting on but replication off adds neither count.
                    if (context.IsReplicationEnabled)
                    {
                        operationsCount += ReplicationBranchOperationsCount;
                        if (context.IsReplicationCenterEnabled)
                        {
                            operationsCount += ReplicationCenterOperationsCount;
                        }
                    }

                    // Called once with the computed total, before the first converter runs.
                    Logger.LogMainOperationStarted(DebugName, operationsCount);

                    // The groups run one after another in this order. A converter that throws ends
                    // the whole export, and the groups after it do not run.
                    ExportOrgAndStaffInfo(context, exportProtocol);
                    ExportOperatorsInfo(context);
                    ExportAttendanceInfo(context);
                    ExportCommonInfo(context);
                    ExportDevicesInfo(context);
                    ExportMapInfo(context);
                    ExportScriptInfo(context);
                    ExportReportsInfo(context);

                    // Uses the same condition as the audit count above.
                    if (context.IsAuditEnabled)
                    {
                        ExportHistoryInfo(context);
                    }

                    // Runs whatever the flag is, passing it on to each protocol converter.
                    ExportProtocolInfo(context, exportProtocol);
                    ExportActiveDirectoryInfo(context);

                    // Branch data is exported before center data. Center export happens only
                    // inside an enabled replication setup, mirroring the nested count logic above.
                    if (context.IsReplicationEnabled)
                    {
                        ExportReplicationBranchInfo(context);

                        if (context.IsReplicationCenterEnabled)
                        {
                            ExportReplicationCenterInfo(context);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from connecting, reading flags or any converter lands here. The
                // failure is logged and the method returns early, so LogMainOperationEnded is not
                // called.
                Logger.LogMainOperationFailed(ex);
                return;
            }

            // Reached only after every selected group finished without an exception.
            Logger.LogMainOperationEnded();
        }

        /// <summary>
        /// Eleven converter calls, the same number as ReplicationBranchOperationsCount; each
        /// receives the shared context.
        /// </summary>
        private static void ExportReplicationBranchInfo(IEntityExportContext context)
        {
            VersionConverter.Converters.Replication.Branch.BranchChanges.Export(context);
            VersionConverter.Converters.Replication.Branch.Branches.Export(context);
            VersionConverter.Converters.Replication.Branch.CenterChanges.Export(context);
            VersionConverter.Converters.Replication.Branch.DefaultConflictResolveRules.Export(context);
            VersionConverter.Converters.Replication.Branch.GlobalAccessLevels.Export(context);
            VersionConverter.Converters.Replication.Branch.BranchHistory.Export(context);
            VersionConverter.Converters.Replication.Branch.OrgNodeGlobalAccessLevels.Export(context);
            VersionConverter.Converters.Replication.Branch.OrgNodeTargets.Export(context);
            VersionConverter.Converters.Replication.Branch.BranchParameters.Export(context);
            VersionConverter.Converters.Replication.Branch.PassGlobalAccessLevels.Export(context);
            VersionConverter.Converters.Replication.Branch.PassTargets.Export(context);
        }

        /// <summary>
        /// Fifteen converter calls, the same number as ReplicationCenterOperationsCount. They run
        /// only when both replication and the center setting are enabled.
        /// </summary>
        private static void ExportReplicationCenterInfo(IEntityExportContext context)
        {
            VersionConverter.Converters.Replication.Center.AddedReplicationInfos.Export(context);
            VersionConverter.Converters.Replication.Center.Branches.Export(context);
            VersionConverter.Converters.Replication.Center.Cards.Export(context);
            VersionConverter.Converters.Replication.Center.Changes.Export(context);
            VersionConverter.Converters.Replication.Center.ChangeTargets.Export(context);
            VersionConverter.Converters.Replication.Center.DictionaryValues.Export(context);
            VersionConverter.Converters.Replication.Center.GlobalAccessLevels.Export(context);
            VersionConverter.Converters.Replication.Center.CenterHistory.Export(context);
            VersionConverter.Converters.Replication.Center.OrganizationNodes.Export(context);
            VersionConverter.Converters.Replication.Center.Passes.Export(context);
            VersionConverter.Converters.Replication.Center.PassTargets.Export(context);
            VersionConverter.Converters.Replication.Center.PersonBio.Export(context);
            VersionConverter.Converters.Replication.Center.PersonBioEntries.Export(context);
            VersionConverter.Converters.Replication.Center.PersonPhoto.Export(context);
            VersionConverter.Converters.Replication.Center.Persons.Export(context);
        }

        /// <summary>
        /// Runs on every export, after the protocol group.
        /// </summary>
        private static void ExportActiveDirectoryInfo(IEntityExportContext context)
        {
            VersionConverter.Converters.ActiveDirectory.Users.Export(context);
            VersionConverter.Converters.ActiveDirectory.OrganizationalUnits.Export(context);
        }

        /// <summary>
        /// Sixteen device-related converters, run after the common settings and before the map
        /// group.
        /// </summary>
        private static void ExportDevicesInfo(IEntityExportContext context)
        {
            VersionConverter.Converters.Devices.ActionTypes.Export(context);
            VersionConverter.Converters.Devices.AlarmReasons.Export(context);
            VersionConverter.Converters.Devices.DeviceGroupContents.Export(context);
            VersionConverter.Converters.Devices.DeviceGroupTypes.Export(context);
            VersionConverter.Converters.Devices.DeviceMenu.Export(context);
            VersionConverter.Converters.Devices.DevicePersistentStates.Export(context);
            VersionConverter.Converters.Devices.Devices.Export(context);
            VersionConverter.Converters.Devices.DriverInstances.Export(context);
            VersionConverter.Converters.Devices.DriverTypes.Export(context);
            VersionConverter.Converters.Devices.Hosts.Export(context);
            VersionConverter.Converters.Devices.HwOpsGroupContents.Export(context);
            VersionConverter.Converters.Devices.MessageProfiles.Export(context);
            VersionConverter.Converters.Devices.MessageTypes.Export(context);
            VersionConverter.Converters.Devices.OpsGroups.Export(context);
            VersionConverter.Converters.Devices.RedefinedMessageTypes.Export(context);
            VersionConverter.Converters.Devices.SwOpsGroupContents.Export(context);
        }

        /// <summary>
        /// Exports constants, global parameters and service sequence values on every run.
        /// </summary>
        private static void ExportCommonInfo(IEntityExportContext context)
        {
            VersionConverter.Converters.Common.Consts.Export(context);
            VersionConverter.Converters.Common.GlobalParams.Export(context);
            VersionConverter.Converters.ServiceSequenceValues.Export(context);
        }

        /// <summary>
        /// Runs first. Of its forty-one converters, only Attendance also receives exportProtocol;
        /// the rest take just the context.
        /// </summary>
        private static void ExportOrgAndStaffInfo(IEntityExportContext context, bool exportProtocol)
        {
            VersionConverter.Converters.OrgAndStaff.AcclChange.Export(context);
            VersionConverter.Converters.OrgAndStaff.AcclName.Export(context);
            VersionConverter.Converters.OrgAndStaff.AcclRelations.Export(context);
            VersionConverter.Converters.OrgAndStaff.AdditionalFields.Export(context);
            VersionConverter.Converters.OrgAndStaff.Attendance.Export(context, exportProtocol);
            VersionConverter.Converters.OrgAndStaff.BioPerson.Export(context);
            VersionConverter.Converters.OrgAndStaff.Card.Export(context);
            VersionConverter.Converters.OrgAndStaff.CardIdentifierType.Export(context);
            VersionConverter.Converters.OrgAndStaff.CarPass.Export(context);
            VersionConverter.Converters.OrgAndStaff.CarPassItem.Export(context);
            VersionConverter.Converters.OrgAndStaff.Cars.Export(context);
            VersionConverter.Converters.OrgAndStaff.ControlAreas.Export(context);
            VersionConverter.Converters.OrgAndStaff.DesktopReaders.Export(context);
            VersionConverter.Converters.OrgAndStaff.DictAttr.Export(context);
            VersionConverter.Converters.OrgAndStaff.DictVal.Export(context);
            VersionConverter.Converters.OrgAndStaff.Holidays.Export(context);
            VersionConverter.Converters.OrgAndStaff.MatValues.Export(context);
            VersionConverter.Converters.OrgAndStaff.MatValuesPass.Export(context);
            VersionConverter.Converters.OrgAndStaff.MifareHistory.Export(context);
            VersionConverter.Converters.OrgAndStaff.PAccessLevels.Export(context);
            VersionConverter.Converters.OrgAndStaff.Pass.Export(context);
            VersionConverter.Converters.OrgAndStaff.PassApprovingRecords.Export(context);
            VersionConverter.Converters.OrgAndStaff.PassPoints.Export(context);
            VersionConverter.Converters.OrgAndStaff.PassSetDefinitions.Export(context);
            VersionConverter.Converters.OrgAndStaff.PassSets.Export(context);
            VersionConverter.Converters.OrgAndStaff.Person.Export(context);
            VersionConverter.Converters.OrgAndStaff.PersonLocations.Export(context);
            VersionConverter.Converters.OrgAndStaff.ProfileDevices.Export(context);
            VersionConverter.Converters.OrgAndStaff.ProfileDeviceTypes.Export(context);
            VersionConverter.Converters.OrgAndStaff.ProfilePasses.Export(context);
            VersionConverter.Converters.OrgAndStaff.Profiles.Export(context);
            VersionConverter.Converters.OrgAndStaff.ProfileTypes.Export(context);
            VersionConverter.Converters.OrgAndStaff.TimeBlocks.Export(context);
            VersionConverter.Converters.OrgAndStaff.TimezoneDevices.Export(context);
            VersionConverter.Converters.OrgAndStaff.TimeZones.Export(context);
            VersionConverter.Converters.OrgAndStaff.UtFormItems.Export(context);
            VersionConverter.Converters.OrgAndStaff.UtDepRoles.Export(context);
            VersionConverter.Converters.OrgAndStaff.UtFormItemsRoles.Export(context);
            VersionConverter.Converters.OrgAndStaff.UtReportRoles.Export(context);
            VersionConverter.Converters.OrgAndStaff.UtRoles.Export(context);
            VersionConverter.Converters.OrgAndStaff.UtUserRoles.Export(context);
        }

        /// <summary>
        /// Nine converters, run after the map group and before the reports group.
        /// </summary>
        private static void ExportScriptInfo(IEntityExportContext context)
        {
            VersionConverter.Converters.Scripts.DeviceMessageTriggers.Export(context);
            VersionConverter.Converters.Scripts.MonthTimetables.Export(context);
            VersionConverter.Converters.Scripts.OnceTimetables.Export(context);
            VersionConverter.Converters.Scripts.RestrictedRoles.Export(context);
            VersionConverter.Converters.Scripts.ScriptActions.Export(context);
            VersionConverter.Converters.Scripts.Timetables.Export(context);
            VersionConverter.Converters.Scripts.TimetableTriggers.Export(context);
            VersionConverter.Converters.Scripts.Triggers.Export(context);
            VersionConverter.Converters.Scripts.WeekTimetables.Export(context);
        }

        /// <summary>
        /// Seven converters, run second, right after organization and staff.
        /// </summary>
        private static void ExportOperatorsInfo(IEntityExportContext context)
        {
            VersionConverter.Converters.Opers.DevicePermissions.Export(context);
            VersionConverter.Converters.Opers.Operators.Export(context);
            VersionConverter.Converters.Opers.PrivilegeGroups.Export(context);
            VersionConverter.Converters.Opers.OperatorsPrivileges.Export(context);
            VersionConverter.Converters.Opers.OperSettings.Export(context);
            VersionConverter.Converters.Opers.RolePrivileges.Export(context);
            VersionConverter.Converters.Opers.Roles.Export(context);
        }

        /// <summary>
        /// Twenty-three converters, run third. This group is separate from OrgAndStaff.Attendance,
        /// which ran in the first group.
        /// </summary>
        private static void ExportAttendanceInfo(IEntityExportContext context)
        {
            VersionConverter.Converters.Attendance.CalculationMethods.Export(context);
            VersionConverter.Converters.Attendance.LoggedUserActions.Export(context);
            VersionConverter.Converters.Attendance.ReportPeriods.Export(context);
            VersionConverter.Converters.Attendance.ReportPeriodsOrgDep.Export(context);
            VersionConverter.Converters.Attendance.Reports.Export(context);
            VersionConverter.Converters.Attendance.UserProt.Export(context);
            VersionConverter.Converters.Attendance.UtAttendance.Export(context);
            VersionConverter.Converters.Attendance.UtCard.Export(context);
            VersionConverter.Converters.Attendance.UtDoctype.Export(context);
            VersionConverter.Converters.Attendance.UtDocuments.Export(context);
            VersionConverter.Converters.Attendance.UtIntervalTypes.Export(context);
            VersionConverter.Converters.Attendance.UtLineItems.Export(context);
            VersionConverter.Converters.Attendance.UtLines.Export(context);
            VersionConverter.Converters.Attendance.UtLinesDep.Export(context);
            VersionConverter.Converters.Attendance.UtRegimeInts.Export(context);
            VersionConverter.Converters.Attendance.UtRegimes.Export(context);
            VersionConverter.Converters.Attendance.UtShtat.Export(context);
            VersionConverter.Converters.Attendance.UtShtatDoorzone.Export(context);
            VersionConverter.Converters.Attendance.UtShtatTransferManual.Export(context);
            VersionConverter.Converters.Attendance.UtSyncErrors.Export(context);
            VersionConverter.Converters.Attendance.UtWorkdays.Export(context);
            VersionConverter.Converters.Attendance.UtWorkdaysAdd.Export(context);
            VersionConverter.Converters.Attendance.UtWorkdayTypes.Export(context);
        }

        /// <summary>
        /// Six map converters, run after the devices group.
        /// </summary>
        private static void ExportMapInfo(IEntityExportContext context)
        {
            VersionConverter.Converters.Graphics.MapContent.Export(context);
            VersionConverter.Converters.Graphics.MapDevices.Export(context);
            VersionConverter.Converters.Graphics.MapPoly.Export(context);
            VersionConverter.Converters.Graphics.MapPreset.Export(context);
            VersionConverter.Converters.Graphics.Maps.Export(context);
            VersionConverter.Converters.Graphics.Mapsets.Export(context);
        }

        /// <summary>
        /// Twenty-one report converters, run just before the optional audit group.
        /// </summary>
        private static void ExportReportsInfo(IEntityExportContext context)
        {
            VersionConverter.Converters.Reports.MailAccepts.Export(context);
            VersionConverter.Converters.Reports.MailAggMlistsAccepts.Export(context);
            VersionConverter.Converters.Reports.MailLists.Export(context);
            VersionConverter.Converters.Reports.Rpt.Export(context);
            VersionConverter.Converters.Reports.RptCaptions.Export(context);
            VersionConverter.Converters.Reports.RptColumns.Export(context);
            VersionConverter.Converters.Reports.RptComputers2.Export(context);
            VersionConverter.Converters.Reports.RptDateUnits.Export(context);
            VersionConverter.Converters.Reports.RptDep2.Export(context);
            VersionConverter.Converters.Reports.RptEvents2.Export(context);
            VersionConverter.Converters.Reports.RptForms.Export(context);
            VersionConverter.Converters.Reports.RptGroups.Export(context);
            VersionConverter.Converters.Reports.RptObjects2.Export(context);
            VersionConverter.Converters.Reports.RptPeriods.Export(context);
            VersionConverter.Converters.Reports.RptPersonal2.Export(context);
            VersionConverter.Converters.Reports.RptSort.Export(context);
            VersionConverter.Converters.Reports.RptTasks.Export(context);
            VersionConverter.Converters.Reports.RptTasksAccepts.Export(context);
            VersionConverter.Converters.Reports.RptTemplates.Export(context);
            VersionConverter.Converters.Reports.RptUsers2.Export(context);
            VersionConverter.Converters.Reports.RptCommon.Export(context);
        }

        /// <summary>
        /// Seventeen converters, the same number as AuditOperationsCount. They are called only when
        /// audit is enabled.
        /// </summary>
        private static void ExportHistoryInfo(IEntityExportContext context)
        {
            VersionConverter.Converters.Audit.AcclnameHistory.Export(context);
            VersionConverter.Converters.Audit.AlarmReasonHistory.Export(context);
            VersionConverter.Converters.Audit.AuditFilter.Export(context);
            VersionConverter.Converters.Audit.CardHistory.Export(context);
            VersionConverter.Converters.Audit.CarPassHistory.Export(context);
            VersionConverter.Converters.Audit.CarsHistory.Export(context);
            VersionConverter.Converters.Audit.DictvalsHistory.Export(context);
            VersionConverter.Converters.Audit.DriverDevicesHistory.Export(context);
            VersionConverter.Converters.Audit.DriverHostsHistory.Export(context);
            VersionConverter.Converters.Audit.DriverInstancesHistory.Export(context);
            VersionConverter.Converters.Audit.FilterFields.Export(context);
            VersionConverter.Converters.Audit.FilterFragments.Export(context);
            VersionConverter.Converters.Audit.FilterFragmentTypes.Export(context);
            VersionConverter.Converters.Audit.FilterOperationTypes.Export(context);
            VersionConverter.Converters.Audit.OperatorsHistory.Export(context);
            VersionConverter.Converters.Audit.PassHistory.Export(context);
            VersionConverter.Converters.Audit.PersonHistory.Export(context);
        }

        /// <summary>
        /// Each converter gets the exportProtocol flag. The group is called on every export,
        /// whatever the flag is.
        /// </summary>
        private static void ExportProtocolInfo(IEntityExportContext context, bool exportProtocol)
        {
            VersionConverter.Converters.Protocol.AttachedCameras.Export(context, exportProtocol);
            VersionConverter.Converters.Protocol.AttachedImages.Export(context, exportProtocol);
            VersionConverter.Converters.Protocol.AttachedCoordinates.Export(context, exportProtocol);
            VersionConverter.Converters.Protocol.DeviceInfo.Export(context, exportProtocol);
            VersionConverter.Converters.Protocol.HostInfo.Export(context, exportProtocol);
            VersionConverter.Converters.Protocol.MessageConfirmations.Export(context, exportProtocol);
            VersionConverter.Converters.Protocol.Messages.Export(context, exportProtocol);
            VersionConverter.Converters.Protocol.Sessions.Export(context, exportProtocol);
        }

        private static bool CompareReleaseVersions(string v1, string v2)
        {
            var version1 = Version.Parse(v1);
            var version2 = Version.Parse(v2);

            return (version1.Major == version2.Major) && (version1.Minor == version2.Minor) && (version1.Build == version2.Build);
        }

        /// <summary>
        /// Opens its own connection, reads the newest BASTION version and returns true only when
        /// CompareReleaseVersions matches it to RequiredDatabaseVersion. currentVersion carries the
        /// version text that was read, or a fixed placeholder when none was read.
        /// </summary>
        public static bool CheckDatabaseVersion(out string currentVersion)
        {
            // The placeholder stays when no row is found or the query fails before a value is
            // read.
            currentVersion = "неизвестна";
            // Opened before the try, so a connection failure is not caught here and reaches the
            // caller.
            _connection = OracleConnectionPart.GetConnection();
            
            try
            {
                using (var command = _connection.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText = SelectDatabaseVersionSql;

                    using (var reader = command.ExecuteReader())
                    {
                        // No history row for the product leaves the version unknown, and the check
                        // fails.
                        if (!reader.Read())
                        {
                            return false;
                        }

                        // Column 0 is the version text selected by the query, turned into a string
                        // with ToString.
                        var value = DbHelper.GetNullableValue(reader, 0).ToString();
                        // Assigned before the comparison, so the caller can show the version found
                        // even when it does not match.
                        currentVersion = value;

                        return CompareReleaseVersions(value, RequiredDatabaseVersion);
                    }
                }
            }
            catch (Exception)
            {
                // Query, read and parse errors, including a malformed version string, all report a
                // failed check rather than throw.
                return false;
            }
            finally
            {
                // Disposes the connection opened above on every path out of the try.
                _connection.Dispose();
            }
        }

        /// <summary>
        /// Only the first three parts of this value matter, since CompareReleaseVersions ignores
        /// Revision.
        /// </summary>
        public const string RequiredDatabaseVersion = "2.1.9";
    }
}
