/*
 * Migrates data into a PostgreSQL database and checks that database's schema version. Import sets
 * the result folder and opens one connection. It turns triggers off, then passes one shared
 * ImportContext through a fixed sequence of per-table converters. Audit-history and replication
 * converters run only when flags read from the target database enable them. The run ends by
 * re-enabling triggers and refreshing sequences, indexes and statistics. CheckDatabaseVersion
 * reads the most recent version from common.db_history and compares it with
 * RequiredDatabaseVersion, ignoring the fourth version component.
 */
using System;
using VersionConverter.Converters;
using VersionConverter.Converters.ActiveDirectory;
using VersionConverter.Converters.Attendance;
using VersionConverter.Converters.Audit;
using VersionConverter.Converters.Common;
using VersionConverter.Converters.Devices;
using VersionConverter.Converters.Graphics;
using VersionConverter.Converters.OrgAndStaff;
using VersionConverter.Converters.Opers;
using VersionConverter.Converters.Protocol;
using VersionConverter.Converters.Replication.Branch;
using VersionConverter.Converters.Replication.Center;
using VersionConverter.Converters.Reports;
using VersionConverter.Converters.Scripts;
using VersionConverter.Tools;

namespace VersionConverter
{
    /// <summary>
    /// Holds no state of its own: every call opens its own connection through
    /// PostgresConnectionPart, and progress and errors go to Logger.
    /// </summary>
    static public class Importer
    {
        /// <summary>
        /// Количество операций импорта, выполняемых при включенных аудите и репликации (для реализации сквозного индикатора прогресса выполнения). 
        /// 
        /// Эту константу необходимо менять, если необходимо добавить конвертацию еще какого-либо объекта.
        /// </summary>
        const int OperationsCount = 184;

        /// <summary>
        /// Команда получения версии для SQL-скрипта (исполняется PostgreSQL)
        /// </summary>
        const string SelectDatabaseVersionSql = @"select k.update_version
  from (select t.update_version as update_version,
               row_number() over(order by t.update_date desc) as revision
          from common.db_history as t) as k
 where k.revision = 1";

        /// <summary>
        /// Требуемая версия СКУД-а
        /// </summary>
        public const string RequiredDatabaseVersion = "2.1.13";

        /// <summary>
        /// Reports success or failure only through Logger, because the method returns void and
        /// swallows exceptions, so callers cannot tell from the call whether the import completed.
        /// </summary>
        public static void Import(string resultFolder)
        {
            // This call sits outside the try block, so an exception here reaches the caller
            // instead of being logged as a failed operation.
            DataKeeper.SetFolder(resultFolder);

            try
            {
                // The step total is passed here, before the audit and replication flags further
                // down are read.
                Logger.LogMainOperationStarted("Импорт", OperationsCount);
                // The connection is disposed when this block exits, including when a converter
                // throws, before the catch below runs.
                using (var connection = PostgresConnectionPart.GetConnection())
                {
                    // This is paired with EnableTriggers at the end of the block, which runs only
                    // if no step in between throws.
                    PostgresDb.DisableTriggers(connection);
                    // Every converter below gets this same context, so they all write through the
                    // one connection it wraps.
                    var context = new ImportContext(connection);
                    // Consts is imported first, and the Consts.Check calls further down read their
                    // flags over the same connection afterwards.
                    Consts.Import(context);
                    GlobalParams.Import(context);
                    ServiceSequenceValues.Import(context);
                    AcclChange.Import(context);
                    AcclName.Import(context);
                    AcclRelations.Import(context);
                    AdditionalFields.Import(context);
                    // The namespace prefix is needed because an unqualified Attendance would also
                    // match the VersionConverter.Converters.Attendance namespace imported above.
                    Converters.OrgAndStaff.Attendance.Import(context);
                    BioPerson.Import(context);
                    Card.Import(context);
                    CardIdentifierType.Import(context);
                    CarPass.Import(context);
                    CarPassItem.Import(context);
                    Cars.Import(context);
                    ControlAreas.Import(context);
                    DesktopReaders.Import(context);
                    DictAttr.Import(context);
                    DictVal.Import(context);
                    Holidays.Import(context);
                    MatValues.Import(context);
                    MatValuesPass.Import(context);
                    MifareHistory.Import(context);
                    PAccessLevels.Import(context);
                    Pass.Import(context);
                    PassApprovingRecords.Import(context);
                    PassPoints.Import(context);
                    PassSetDefinitions.Import(context);
                    PassSets.Import(context);
                    Person.Import(context);
                    PersonLocations.Import(context);
                    ProfileDevices.Import(context);
                    ProfileDeviceTypes.Import(context);
                    ProfilePasses.Import(context);
                    Profiles.Import(context);
                    ProfileTypes.Import(context);
                    TimeBlocks.Import(context);
                    TimezoneDevices.Import(context);
                    TimeZones.Import(context);
                    UtFormItems.Import(context);
                    UtDepRoles.Import(context);
                    UtFormItemsRoles.Import(context);
                    UtReportRoles.Import(context);
                    UtRoles.Import(context);
                    UtUserRoles.Import(context);
                    CalculationMethods.Import(context);
                    LoggedUserActions.Import(context);
                    ReportPeriods.Import(context);
                    ReportPeriodsOrgDep.Import(context);
                    // Qualified for the same reason: Reports also names the
                    // VersionConverter.Converters.Reports namespace.
                    Converters.Attendance.Reports.Import(context);
                    UserProt.Import(context);
                    VersionConverter.Converters.Attendance.UtAttendance.Import(context);
                    UtCard.Import(context);
                    UtDoctype.Import(context);
                    UtDocuments.Import(context);
                    UtIntervalTypes.Import(context);
                    UtLineItems.Import(context);
                    UtLines.Import(context);
                    UtLinesDep.Import(context);
                    UtRegimeInts.Import(context);
                    UtRegimes.Import(context);
                    UtShtat.Import(context);
                    UtShtatDoorzone.Import(context);
                    UtShtatTransferManual.Import(context);
                    UtSyncErrors.Import(context);
                    UtWorkdays.Import(context);
                    UtWorkdaysAdd.Import(context);
                    UtWorkdayTypes.Import(context);
                    DevicePermissions.Import(context);
                    Operators.Import(context);
                    PrivilegeGroups.Import(context);
                    OperatorsPrivileges.Import(context);
                    OperSettings.Import(context);
                    RolePrivileges.Import(context);
                    Roles.Import(context);
                    Converters.Devices.ActionTypes.Import(context);
                    AlarmReasons.Import(context);
                    DeviceGroupContents.Import(context);
                    DeviceGroupTypes.Import(context);
                    DeviceMenu.Import(context);
                    DevicePersistentStates.Import(context);
                    // Devices is both the namespace and the type name here, so the full path picks
                    // the type.
                    VersionConverter.Converters.Devices.Devices.Import(context);
                    DriverInstances.Import(context);
                    DriverTypes.Import(context);
                    Hosts.Import(context);
                    HwOpsGroupContents.Import(context);
                    MessageProfiles.Import(context);
                    MessageTypes.Import(context);
                    OpsGroups.Import(context);
                    RedefinedMessageTypes.Import(context);
                    SwOpsGroupContents.Import(context);
                    MapContent.Import(context);
                    MapDevices.Import(context);
                    MapPoly.Import(context);
                    MapPreset.Import(context);
                    Maps.Import(context);
                    Mapsets.Import(context);
                    DeviceMessageTriggers.Import(context);
                    MonthTimetables.Import(context);
                    OnceTimetables.Import(context);
                    RestrictedRoles.Import(context);
                    ScriptActions.Import(context);
                    Timetables.Import(context);
                    TimetableTriggers.Import(context);
                    Triggers.Import(context);
                    WeekTimetables.Import(context);
                    Converters.Reports.MailAccepts.Import(context);
                    MailAggMlistsAccepts.Import(context);
                    MailLists.Import(context);
                    Converters.Reports.Rpt.Import(context);
                    RptCaptions.Import(context);
                    RptColumns.Import(context);
                    RptComputers2.Import(context);
                    RptDateUnits.Import(context);
                    RptDep2.Import(context);
                    RptEvents2.Import(context);
                    RptForms.Import(context);
                    RptGroups.Import(context);
                    RptObjects2.Import(context);
                    Converters.Reports.RptPeriods.Import(context);
                    RptPersonal2.Import(context);
                    RptSort.Import(context);
                    RptTasks.Import(context);
                    RptTasksAccepts.Import(context);
                    RptTemplates.Import(context);
                    RptUsers2.Import(context);
                    RptCommon.Import(context);
                    AuditFilter.Import(context);
                    FilterFields.Import(context);
                    FilterFragments.Import(context);
                    FilterFragmentTypes.Import(context);
                    FilterOperationTypes.Import(context);
                    // The history converters run only when this check, made against the target
                    // database, returns true. Otherwise the whole block is skipped, including the
                    // call that turns audit triggers on.
                    if (Consts.CheckAuditEnabled(context.Connection))
                    {
                        AcclnameHistory.Import(context);
                        AlarmReasonHistory.Import(context);
                        CardHistory.Import(context);
                        CarPassHistory.Import(context);
                        CarsHistory.Import(context);
                        DictvalsHistory.Import(context);
                        DriverDevicesHistory.Import(context);
                        DriverHostsHistory.Import(context);
                        DriverInstancesHistory.Import(context);
                        OperatorsHistory.Import(context);
                        PassHistory.Import(context);
                        PersonHistory.Import(context);

                        // Calls the audit.turn_triggers_on database function once all history
                        // tables have been filled. It is separate from the DisableTriggers and
                        // EnableTriggers pair around the whole import.
                        using (var command = new Npgsql.NpgsqlCommand("select audit.turn_triggers_on()", context.Connection))
                            command.ExecuteNonQuery();
                    }
                    AttachedCameras.Import(context);
                    AttachedImages.Import(context);
                    AttachedCoordinates.Import(context);
                    DeviceInfo.Import(context);
                    HostInfo.Import(context);
                    MessageConfirmations.Import(context);
                    VersionConverter.Converters.Protocol.Messages.Import(context);
                    Converters.Protocol.Sessions.Import(context);
                    Users.Import(context);
                    VersionConverter.Converters.ActiveDirectory.OrganizationalUnits.Import(context);
                    // Runs before the replication checks below, on the same connection and
                    // unconditionally, so it happens whether or not replication turns out to be
                    // enabled.
                    Consts.ConvertReplicationConsts(context.Connection);
                    // Branch-side replication data is imported only when this flag is on.
                    if (Consts.CheckReplicationEnabled(context.Connection))
                    {
                        // Fully qualified because the Branch and Center namespaces both define
                        // Branches, GlobalAccessLevels and PassTargets.
                        VersionConverter.Converters.Replication.Branch.Branches.Import(context);
                        VersionConverter.Converters.Replication.Branch.GlobalAccessLevels.Import(context);
                        PassGlobalAccessLevels.Import(context);
                        OrgNodeGlobalAccessLevels.Import(context);
                        VersionConverter.Converters.Replication.Branch.PassTargets.Import(context);
                        OrgNodeTargets.Import(context);
                        BranchChanges.Import(context);
                        CenterChanges.Import(context);
                        BranchParameters.Import(context);
                        DefaultConflictResolveRules.Import(context);
                        BranchHistory.Import(context);
                        // Nested inside the replication check, so center data is imported only
                        // when replication and the center flag are both enabled.
                        if (Consts.CheckReplicationCenterEnabled(context.Connection))
                        {
                            VersionConverter.Converters.Replication.Center.Branches.Import(context);
                            VersionConverter.Converters.Replication.Center.GlobalAccessLevels.Import(context);
                            VersionConverter.Converters.Replication.Center.DictionaryValues.Import(context);
                            VersionConverter.Converters.Replication.Center.OrganizationNodes.Import(context);
                            VersionConverter.Converters.Replication.Center.Persons.Import(context);
                            VersionConverter.Converters.Replication.Center.PersonPhoto.Import(context);
                            VersionConverter.Converters.Replication.Center.PersonBio.Import(context);
                            VersionConverter.Converters.Replication.Center.PersonBioEntries.Import(context);
                            VersionConverter.Converters.Replication.Center.Cards.Import(context);
                            VersionConverter.Converters.Replication.Center.Passes.Import(context);
                            VersionConverter.Converters.Replication.Center.Changes.Import(context);
                            VersionConverter.Converters.Replication.Center.ChangeTargets.Import(context);
                            VersionConverter.Converters.Replication.Center.AddedReplicationInfos.Import(context);
                            VersionConverter.Converters.Replication.Center.PassTargets.Import(context);
                            VersionConverter.Converters.Replication.Center.CenterHistory.Import(context);
                        }
                    }
                    // These four finishing steps run in order on the same connection, after every
                    // converter has written its data. They are reached only on the success path.
                    PostgresDb.EnableTriggers(connection);
                    PostgresDb.UpdateSequences(connection);
                    PostgresDb.RebuildIndexes(connection);
                    PostgresDb.ComputeStatistics(connection);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown. The early return skips
                // LogMainOperationEnded, so the log records either a failure or a completion,
                // never both.
                Logger.LogMainOperationFailed(e);
                return;
            }
            // Reached only when every step inside the try succeeded.
            Logger.LogMainOperationEnded();
        }

        /// <summary>
        /// Сравнивает релизы (без учета build 4-ого числа)
        /// </summary>
        /// <param name="v1">Первая версия</param>
        /// <param name="v2">Вторая версия</param>
        /// <returns>true - версии совпадают</returns>
        private static bool CompareReleaseVersions(string v1, string v2)
        {
            // Version.Parse throws on text that is not a version. Here such an exception reaches
            // CheckDatabaseVersion's catch, which returns false. A two-part value such as "2.1"
            // parses with Build equal to -1, so it never matches a three-part requirement.
            var dbVersion = Version.Parse(v1);
            var requiredVersion = Version.Parse(v2);

            return dbVersion.Major == requiredVersion.Major
                && dbVersion.Minor == requiredVersion.Minor
                && dbVersion.Build == requiredVersion.Build;
        }

        /// <summary>
        /// Проверить версию БД на основе версии в таблице common.db_history
        /// </summary>
        /// <param name="currentVersion">Возвращаемое значение - текущая версия. 
        /// Если требуемая версия отсутствует в таблице db_history, или что-то пошло не так - будет возвращено "неизвестна" </param>
        /// <returns>Текущая версия БД == требуемой</returns>
        public static bool CheckDatabaseVersion(out string currentVersion)
        {
            // An out parameter must be assigned before any return path. This default remains when
            // the table is empty or the query fails before the version is read.
            currentVersion = "неизвестна";

            // Opening the connection happens outside the try block, so a connection failure
            // propagates to the caller instead of returning false.
            using (var connection = PostgresConnectionPart.GetConnection())
            {
                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandType = System.Data.CommandType.Text;
                        command.CommandText = SelectDatabaseVersionSql;
                        // The query numbers db_history rows by update_date, newest first, and
                        // keeps only revision 1. That leaves at most one row: the latest recorded
                        // update.
                        using (var reader = command.ExecuteReader())
                        {
                            // An empty db_history yields no row. The method then returns false and
                            // currentVersion keeps its default text.
                            if (!reader.Read())
                                return false;

                            // currentVersion is assigned only after GetString succeeds, so a null
                            // or non-text value jumps to the catch with the default still in
                            // place.
                            var dbVersion = reader.GetString(0);
                            currentVersion = dbVersion;
                            // If the stored text cannot be parsed, the exception is caught below.
                            // currentVersion then already holds the raw database text, but the
                            // method returns false.
                            return CompareReleaseVersions(dbVersion, RequiredDatabaseVersion);
                        }
                    }
                }
                catch (Exception)
                {
                    // При любой ошибке запроса к таблице db_history, возвращать false
                    return false;
                }
            }
        }
    }
}
