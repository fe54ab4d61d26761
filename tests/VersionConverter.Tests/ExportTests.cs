/*
 * Runs the export end to end against a source database seeded through Source, then reads the XML
 * files written to the folder that Run.Export returns. Each test calls Source.Reset, sets flags
 * with SetConst and adds rows with Execute using :p0-style parameters. It then runs the converter
 * and checks the exit code and the files or rows. Rows and Row find elements by file, element name
 * and key attribute, and NextValue advances Oracle sequences directly. The fixtures at the top
 * list the files that depend on LOG_HISTORY and Replication.IsIn, and the file and sequence pairs
 * that export a sequence element.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Oracle.ManagedDataAccess.Client;
using Xunit;

namespace VersionConverter.Tests
{
    /// <summary>
    /// Source is used through static calls, so every test calls Reset first to keep another test's
    /// rows and flags out.
    /// </summary>
    public class ExportTests
    {
        // EntityName of every converter under Converters/Audit.
        private static readonly string[] HistoryFiles =
        {
            "acclnameHistoryList", "alarmReasonHistoryList", "auditFilterList", "cardHistoryList", "carPassHistoryList",
            "carsHistoryList", "dictvalsHistoryList", "driverDevicesHistoryList", "driverHostsHistoryList",
            "driverInstancesHistoryList", "filterFieldsList", "filterFragmentList", "filterFragmentTypeList",
            "filterOperationTypeList", "operatorsHistoryList", "passHistoryList", "personHistoryList"
        };

        // EntityName of every converter under Converters/Replication (branch, then center).
        private static readonly string[] ReplicationFiles =
        {
            "branchChangesList_branch", "branchesList_branch", "centerChangesList_branch", "defConflictResolveRulesList_branch",
            "globalAccessLevelsList_branch", "historyList_branch", "orgNodeGlobalAccessLevelsList_branch",
            "orgNodeTargetsList_branch", "parametersList_branch", "passGlobalAccessLevelsList_branch", "passTargetsList_branch",
            "addedReplicationInfosList_center", "branchesList_center", "cardList_center", "centerChangesList_center",
            "changeTargetsList_center", "dictValList_center", "globalAccessLevelsList_center", "historyList_center",
            "orgNodesList_center", "passList_center", "passTargetsList_center", "personBioList_center",
            "personBioEntryList_center", "personPhotoList_center", "personList_center"
        };

        // File of each converter that exports a sequence element, with the Oracle sequence it reads.
        private static readonly (string File, string Sequence)[] Sequences =
        {
            ("personList", "gperson"), ("cardList", "gcard"), ("passList", "sq_pass"), ("acclNameList", "gacclname"),
            ("carsList", "sq_cars"), ("carPassList", "gen_cpass_id"), ("dictValList", "gdictvals"),
            ("alarmReasonList", "sq_alarm_reason"), ("driverInstanceList", "sq_devices"), ("hostList", "sq_net"),
            ("deviceList", "sq_subdevid"), ("operatorList", "sq_opers"), ("utIntervalTypeList", "sq_ut_interval_types")
        };

        [Fact]
        public void ExportWritesTheRowsOfEveryConverterGroup()
        {
            Source.Reset();
            // LOG_HISTORY and Replication.IsIn set to 1 turn on the history and replication files
            // checked at the end. The tests below show each set of files missing when its flag is
            // 0.
            Source.SetConst("LOG_HISTORY", "1");
            Source.SetConst("Replication.IsIn", "1");
            Source.SetConst("Replication.IsCenterEnabled", "1");
            // These sixteen bytes serve as both the card uid and the center branch uid. .NET's
            // Guid(byte[]) reverses the first three groups, so the expected text is
            // 04030201-0605-0807-090a-0b0c0d0e0f10.
            var cardUid = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
            var visit = new DateTime(2020, 5, 17, 8, 30, 0);
            // The photo bytes 1, 2, 3 must come out as the Base64 text "AQID".
            Source.Execute("insert into person (personid, name, photo) values (:p0, :p1, :p2)", 7, "Иванов", new byte[] { 1, 2, 3 });
            Source.Execute("insert into card (cardid, personid, card_uid, version) values (:p0, :p1, :p2, :p3)", 21, 7, cardUid, 1);
            Source.Execute("insert into pass (passid, cardid, personid, version, version_properties) values (:p0, :p1, :p2, :p3, :p4)", 31, 21, 7, 1, 1);
            Source.Execute("insert into subdevid (sdn, deviceno, subdevicename) values (:p0, :p1, :p2)", 50, 5, "Турникет");
            // Message 61 comes from device sdn 50, whose deviceno is 5. Message 62 names source
            // device 99, which has no subdevid row.
            Source.Execute("insert into bmsg (gid, id, sourcedevid, msgtext) values (:p0, :p1, :p2, :p3)", 1, 61, 50, "Проход");
            Source.Execute("insert into bmsg (gid, id, sourcedevid, msgtext) values (:p0, :p1, :p2, :p3)", 1, 62, 99, "Без устройства");
            Source.Execute("insert into mapsets (mapsetid, name) values (:p0, :p1)", 3, "Корпус");
            Source.Execute("insert into maps (map_id, mapsetid, name) values (:p0, :p1, :p2)", 4, 3, "Этаж 1");
            Source.Execute("insert into rptgroups (group_id, group_name) values (:p0, :p1)", 2, "Учёт");
            Source.Execute("insert into rptperiods (period_id, period_name) values (:p0, :p1)", 6, "Неделя");
            Source.Execute("insert into rpt (rpt_id, group_id, period_id, rpt_name) values (:p0, :p1, :p2, :p3)", 300, 2, 6, "Опоздания");
            Source.Execute("insert into attendance (id, personid, cardid, adatetime) values (:p0, :p1, :p2, :p3)", 11, 7, 21, visit);
            Source.Execute("insert into person_history (personid, name) values (:p0, :p1)", 8, "Петров");
            Source.Execute("insert into rpb_branches (branch_id, name, version) values (:p0, :p1, :p2)", 1, "Филиал", 4);
            Source.Execute("insert into rpc_branches (branch_uid, name, version) values (:p0, :p1, :p2)", cardUid, "Центр", 5);

            // The default Run.Export must give message and attendance rows, unlike protocol: false
            // in the test below.
            var (result, folder) = Run.Export();

            Assert.Equal(0, result.Code);
            var person = Row(folder, "personList", "person", "personid", 7);
            Assert.Equal("Иванов", person.Attribute("name").Value);
            Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2, 3 }), person.Attribute("photo").Value);
            Assert.Equal(new Guid(cardUid).ToString(), Row(folder, "cardList", "card", "cardid", 21).Attribute("card_uid").Value);
            Assert.Equal("21", Row(folder, "passList", "pass", "passid", 31).Attribute("cardid").Value);
            // Device 50's deviceno 5 is written as its driver_instance_id.
            Assert.Equal("5", Row(folder, "deviceList", "devices", "device_id", 50).Attribute("driver_instance_id").Value);
            // Only message 61 is written, with driver_instance_id 5 taken through its device.
            // Message 62, whose device 99 is absent, has no row.
            var message = Assert.Single(Rows(folder, "messageList"));
            Assert.Equal(new[] { "61", "5", "Проход" }, new[] { "id", "driver_instance_id", "message_text" }.Select(a => message.Attribute(a).Value));
            Assert.Equal("3", Row(folder, "mapList", "maps", "map_id", 4).Attribute("mapset_id").Value);
            Assert.Equal("Корпус", Row(folder, "mapsetList", "mapsets", "mapset_id", 3).Attribute("name").Value);
            var report = Row(folder, "rptList", "rpt", "rpt_id", 300);
            Assert.Equal(new[] { "2", "6" }, new[] { report.Attribute("group_id").Value, report.Attribute("period_id").Value });
            // rptList ends with a sequence element holding 301, one past the only rpt_id, 300.
            Assert.Equal("301", Rows(folder, "rptList").Single(e => e.Name == "sequence").Value);
            Assert.Equal("Учёт", Row(folder, "rptGroupList", "rptgroups", "group_id", 2).Attribute("group_name").Value);
            Assert.Equal("Неделя", Row(folder, "rptPeriodList", "rptperiods", "period_id", 6).Attribute("period_name").Value);
            var attendance = Row(folder, "attendanceList", "attendance", "id", 11);
            // The invariant culture formats the visit as 05/17/2020 08:30:00.
            Assert.Equal(visit.ToString(CultureInfo.InvariantCulture), attendance.Attribute("adatetime").Value);
            Assert.Equal("7", attendance.Attribute("personid").Value);
            Assert.Equal("Петров", Row(folder, "personHistoryList", "person_history", "personid", 8).Attribute("name").Value);
            Assert.Equal("Филиал", Row(folder, "branchesList_branch", "branch", "branch_id", 1).Attribute("name").Value);
            // Row compares value.ToString(), so the Guid key matches branch_uid in its lowercase
            // hyphenated form.
            Assert.Equal("Центр", Row(folder, "branchesList_center", "branch", "branch_uid", new Guid(cardUid)).Attribute("name").Value);
            // Once both flags are 1, every history and replication file must exist, whether or not
            // it has rows.
            Assert.All(HistoryFiles.Concat(ReplicationFiles), file => Assert.True(File.Exists(Path.Combine(folder, file + ".xml")), file));
        }

        /// <summary>
        /// Checks that each listed file's sequence element holds one more than the last value taken
        /// from its Oracle sequence.
        /// </summary>
        [Fact]
        public void SequenceElementsCarryTheNextValue()
        {
            Source.Reset();
            // Each sequence is moved on by a different count, so no two of them hold the same value.
            var last = Sequences.Select((s, i) => NextValue(s.Sequence, i + 1)).ToArray();

            var (result, folder) = Run.Export();

            Assert.Equal(0, result.Code);
            // Expected values are last + 1, in the order of Sequences. For example, if gperson's
            // single nextval gave 1 and gcard's second gave 2, personList must read 2 and cardList
            // 3.
            Assert.Equal(last.Select(value => (value + 1).ToString()), Sequences.Select(s => Rows(folder, s.File).Single(e => e.Name == "sequence").Value));
        }

        [Fact]
        public void WithoutLogHistoryNoHistoryFileIsWritten()
        {
            Source.Reset();
            Source.SetConst("LOG_HISTORY", "0");
            Source.Execute("insert into person_history (personid, name) values (:p0, :p1)", 8, "Петров");

            var (result, folder) = Run.Export();

            Assert.Equal(0, result.Code);
            // personList.xml shows the export ran, so the missing history files come from the flag
            // and not from an early stop.
            Assert.True(File.Exists(Path.Combine(folder, "personList.xml")));
            Assert.All(HistoryFiles, file => Assert.False(File.Exists(Path.Combine(folder, file + ".xml")), file));
        }

        [Fact]
        public void WithoutProtocolTheMessagesFileHasNoRows()
        {
            Source.Reset();
            Source.Execute("insert into subdevid (sdn, deviceno) values (:p0, :p1)", 50, 5);
            Source.Execute("insert into bmsg (gid, id, sourcedevid) values (:p0, :p1, :p2)", 1, 61, 50);
            Source.Execute("insert into attendance (id, personid) values (:p0, :p1)", 11, 7);

            var (result, folder) = Run.Export(protocol: false);

            Assert.Equal(0, result.Code);
            // Rows loads both files, so both must exist. With protocol off they simply hold no
            // child elements, even though bmsg and attendance have rows.
            Assert.Empty(Rows(folder, "messageList"));
            Assert.Empty(Rows(folder, "attendanceList"));
        }

        [Fact]
        public void WithoutReplicationNoReplicationFileIsWritten()
        {
            Source.Reset();
            // IsCenterEnabled stays 1, so IsIn set to 0 must by itself suppress both the branch
            // files and the center files.
            Source.SetConst("Replication.IsIn", "0");
            Source.SetConst("Replication.IsCenterEnabled", "1");
            Source.Execute("insert into rpb_branches (branch_id, name, version) values (:p0, :p1, :p2)", 1, "Филиал", 4);

            var (result, folder) = Run.Export();

            Assert.Equal(0, result.Code);
            Assert.True(File.Exists(Path.Combine(folder, "personList.xml")));
            Assert.All(ReplicationFiles, file => Assert.False(File.Exists(Path.Combine(folder, file + ".xml")), file));
        }

        [Fact]
        public void OtherDatabaseVersionStopsTheExport()
        {
            Source.Reset();
            // Any version other than the required 2.1.9 stops the run before files are written;
            // Program prints this message and exits with 1.
            Source.Execute("update db_history set version = :p0", "2.2.0");

            var (result, folder) = Run.Export();

            Assert.Equal(1, result.Code);
            Assert.Contains("Версия базы данных 2.2.0 не поддерживается, требуется 2.1.9.", result.Error);
            Assert.False(File.Exists(Path.Combine(folder, "personList.xml")));
        }

        [Fact]
        public void ExportWithWrongPasswordFails()
        {
            Source.Reset();

            // The arguments follow Program's export usage: server, port, service, user, password,
            // folder, with no --protocol. The password is made wrong by a prefix.
            var result = Run.Start("export", "127.0.0.1", Run.OraclePort, "SRC", Run.OracleUser, "wrong" + Run.OraclePassword, Run.NewFolder());

            Assert.Equal(1, result.Code);
            Assert.Contains("Access denied", result.Error);
        }

        /// <summary>
        /// Loading throws if the file is missing, so Rows also asserts that the file exists. It
        /// returns every child of the root, sequence elements included.
        /// </summary>
        private static XElement[] Rows(string folder, string file) =>
            XDocument.Load(Path.Combine(folder, file + ".xml")).Root.Elements().ToArray();

        /// <summary>
        /// Exactly one element must have the given name and key attribute. ?.Value lets elements
        /// without that attribute, such as sequence, fail to match instead of throwing.
        /// </summary>
        private static XElement Row(string folder, string file, string element, string key, object value) =>
            Assert.Single(Rows(folder, file), e => e.Name == element && e.Attribute(key)?.Value == value.ToString());

        /// <summary>
        /// Takes nextval of the sequence the given number of times and returns the last value.
        /// </summary>
        private static long NextValue(string sequence, int times)
        {
            // Opens its own connection with the same host, port and credentials that Run uses for
            // the source.
            using (var connection = new OracleConnection($"Data Source=127.0.0.1:{Run.OraclePort}/SRC; User Id={Run.OracleUser}; Password=\"{Run.OraclePassword}\""))
            using (var command = new OracleCommand("select " + sequence + ".nextval from dual", connection))
            {
                connection.Open();
                var value = 0L;
                // Each call moves the sequence on by one. With times 0 the loop never runs and 0
                // is returned.
                for (var i = 0; i < times; i++)
                    value = Convert.ToInt64(command.ExecuteScalar());
                return value;
            }
        }
    }
}
