/*
 * Exercises the import end to end: each test empties the Oracle database SRC, seeds rows or
 * constants there, exports them into a fresh temporary folder with Run.Export, imports that folder
 * into a newly created PostgreSQL database and reads the result back with Target.Scalar. Exported
 * and Imported wrap the two runs and fail the test unless the program exits with code 0 and writes
 * nothing to standard error. Some tests edit the exported XML between the two steps, so one export
 * can feed several imports. Tests that change CultureInfo.CurrentCulture put it back in a finally
 * block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Npgsql;
using Xunit;

namespace VersionConverter.Tests
{
    /// <summary>
    /// The import through the start: folders exported from the Oracle stand-in, loaded into fresh
    /// target databases.
    /// </summary>
    public class ImportTests
    {
        [Fact]
        public void ExportedRowsArriveWithTheirValues()
        {
            // Reset runs first so rows left by earlier tests cannot reach the export; each insert
            // binds its values in order to :p0, :p1 and so on.
            Source.Reset();
            var photo = new byte[] { 1, 2, 3, 0, 255 };
            var start = new DateTime(2021, 3, 4, 5, 6, 7);
            var holiday = new DateTime(2021, 5, 9);
            Source.Execute("insert into person (personid, name, photo) values (:p0, :p1, :p2)", 7, "Иванов", photo);
            Source.Execute("insert into pass (passid, personid, startdate, version, version_properties) values (:p0, :p1, :p2, :p3, :p4)", 11, 7, start, 1, 1);
            Source.Execute("insert into holidays (n_no, name, hdate, holidaytype) values (:p0, :p1, :p2, :p3)", 3, "День Победы", holiday, 1);
            Source.Execute("insert into subdevid (sdn, deviceno, subdevicename, isactive) values (:p0, :p1, :p2, :p3)", 21, 4, "Считыватель", 1);
            // The message's sourcedevid 21 refers to the subdevid row inserted just before it.
            Source.Execute("insert into bmsg (gid, id, sourcedevid, fcolor) values (:p0, :p1, :p2, :p3)", 31, 5, 21, 12.5m);
            // The card uid is random because only the card's owner_uid column is checked later.
            Source.Execute("insert into card (cardid, card_uid, version) values (:p0, :p1, :p2)", 41, Guid.NewGuid().ToByteArray(), 1);
            Source.Execute("insert into ut_form_items (ut_form_item_id, imageindex) values (:p0, :p1)", 51, 5);
            Source.Execute("insert into opprivs (opcode, opgroupid, opname) values (:p0, :p1, :p2)", 115, 2, "Сертификаты");

            // Exported runs the export and Imported creates a new target database and imports the
            // folder into it; both assert a clean exit.
            var database = Imported(Exported());

            Assert.Equal(photo, Target.Scalar(database, "select photo from staff.person"));
            // startdate is expected as the local time converted to UTC, while hdate below is
            // expected unchanged, so the two date columns pass through the import differently.
            Assert.Equal(start.ToUniversalTime(), Target.Scalar(database, "select startdate from staff.pass"));
            Assert.Equal("День Победы", Target.Scalar(database, "select name from staff.holidays"));
            Assert.Equal(holiday, Target.Scalar(database, "select hdate from staff.holidays"));
            // The subdevid row had no address in the source and reads 0 in the target;
            // driver_instance_id carries the source deviceno 4.
            Assert.Equal(0, Target.Scalar(database, "select address from driver.devices"));
            Assert.Equal(4, Target.Scalar(database, "select driver_instance_id from driver.devices"));
            Assert.Equal(12.5m, Target.Scalar(database, "select foreground_color from protocol.messages"));
            // priority was never set on the bmsg row and arrives as SQL NULL, which ExecuteScalar
            // returns as DBNull.Value rather than null.
            Assert.Equal(DBNull.Value, Target.Scalar(database, "select priority from protocol.messages"));
            Assert.Equal(DBNull.Value, Target.Scalar(database, "select owner_uid from replication_branch.info_cards where card_id = 41"));
            Assert.Equal(5, Target.Scalar(database, "select imageindex from staff.ut_form_items"));
            // string_agg joins every name with privilege_id 115 by semicolons, so the assertion
            // fails if the import made more than one such row, even with the same name.
            Assert.Equal("Сертификаты", Target.Scalar(database, "select string_agg(name, ';') from operator.privileges where privilege_id = 115"));
            // Every department column added to report 10 has its caption.
            Assert.Equal(0L, Target.Scalar(database, "select count(*) from reports.rptcolumns c where rpt_id = 10 and fieldname like 'ICOUNT_DEP%' and not exists (select 1 from reports.rptcaptions where upper(subobjectname) = c.fieldname)"));
        }

        [Fact]
        public void FractionsSurviveACommaDecimalCulture()
        {
            Source.Reset();
            Source.Execute("insert into subdevid (sdn, deviceno) values (:p0, :p1)", 21, 4);
            Source.Execute("insert into bmsg (gid, id, sourcedevid, fcolor) values (:p0, :p1, :p2, :p3)", 31, 5, 21, 12.5m);
            Source.Execute("insert into attached_coordinates (msgid, latitude) values (:p0, :p1)", 5, 55.75m);
            var culture = CultureInfo.CurrentCulture;
            // ru-RU writes decimals with a comma, so a conversion that formats or parses numbers
            // with the current culture would turn 12.5 into 12,5 here.
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                var database = Imported(Exported());

                Assert.Equal(12.5m, Target.Scalar(database, "select foreground_color from protocol.messages"));
                // latitude is compared with the double 55.75, so it must come back as a
                // floating-point value, unlike foreground_color, which is compared as a decimal.
                Assert.Equal(55.75, Target.Scalar(database, "select latitude from protocol.attached_coordinates"));
            }
            finally
            {
                // Restoring in finally keeps the comma culture from reaching later tests, even
                // when an assertion throws.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SequencesEndPastTheImportedKeys()
        {
            Source.Reset();
            // personid comes from the source sequence gperson, so the imported key is whatever
            // that sequence handed out; the desktop_readers row uses a fixed id of 500.
            Source.Execute("insert into person (personid, name) values (gperson.nextval, :p0)", "Петров");
            Source.Execute("insert into desktop_readers (id, libname) values (:p0, :p1)", 500, "reader.dll");

            var database = Imported(Exported());

            // nextval takes one value from the target sequence; the comparison is true only if the
            // import moved the sequence beyond the largest imported key.
            Assert.Equal(true, Target.Scalar(database, "select nextval('staff.gperson') > max(personid) from staff.person"));
            Assert.Equal(true, Target.Scalar(database, "select nextval('staff.gdesktop_readers') > max(id) from staff.desktop_readers"));
        }

        [Fact]
        public void AuditHistoryLoadsOnlyWhenTheImportedConstsTurnItOn()
        {
            Source.Reset();
            // Reset sets every constant to '0', so LOG_HISTORY is the only one switched on in this
            // export.
            Source.SetConst("LOG_HISTORY", "1");
            Source.Execute("insert into person (personid, name) values (:p0, :p1)", 7, "Иванов");
            var folder = Exported();

            var withAudit = Imported(folder);
            // Only constsList.xml changes between the two imports, so any difference in
            // audit.person_history comes from that constant.
            SetConstInFolder(folder, "LOG_HISTORY", "0");
            var withoutAudit = Imported(folder);

            // count(*) is a bigint, which ExecuteScalar returns as long, hence 0L.
            Assert.Equal(7, Target.Scalar(withAudit, "select personid from audit.person_history"));
            Assert.Equal(0L, Target.Scalar(withoutAudit, "select count(*) from audit.person_history"));
        }

        [Fact]
        public void ReplicationTablesLoadOnlyWhenTheImportedConstsTurnItOn()
        {
            Source.Reset();
            Source.SetConst("Replication.IsIn", "1");
            Source.Execute("insert into rpb_branches (branch_id, name, version, branch_uid) values (:p0, :p1, :p2, :p3)", 2, "Филиал", 1, Guid.NewGuid().ToByteArray());
            var folder = Exported();

            var withReplication = Imported(folder);
            SetConstInFolder(folder, "Replication.IsIn", "0");
            var withoutReplication = Imported(folder);

            Assert.Equal("Филиал", Target.Scalar(withReplication, "select name from replication_branch.branches"));
            // The branch info row exists after the import, with a NULL owner_uid.
            Assert.Equal(DBNull.Value, Target.Scalar(withReplication, "select owner_uid from replication_branch.info_branches"));
            Assert.Equal(0L, Target.Scalar(withoutReplication, "select count(*) from replication_branch.branches"));
        }

        [Fact]
        public void OtherTargetVersionIsRefused()
        {
            Source.Reset();
            Source.Execute("insert into holidays (n_no, name) values (:p0, :p1)", 3, "День Победы");
            var folder = Exported();
            var database = Target.Create();
            // The freshly created database is marked as version 2.1.12 before the import, so the
            // version check has to refuse it.
            ExecuteOnTarget(database, "update common.db_history set update_version = @p0", "2.1.12");

            // Run.Import is called directly instead of Imported because this run is expected to
            // exit with code 1.
            var result = Run.Import(database, folder);

            Assert.Equal(1, result.Code);
            Assert.Contains("Версия базы данных 2.1.12 не поддерживается, требуется 2.1.13.", result.Error);
            // The refusal comes before any data is written, so the exported holiday row is absent.
            Assert.Equal(0L, Target.Scalar(database, "select count(*) from staff.holidays"));
        }

        [Fact]
        public void LetterInIntegerAttributeFailsTheImportAndIsLogged()
        {
            Source.Reset();
            Source.Execute("insert into holidays (n_no, name) values (:p0, :p1)", 3, "День Победы");
            var folder = Exported();
            var file = Path.Combine(folder, "holidayList.xml");
            var document = XDocument.Load(file);
            // holidayList.xml holds one element for the single holiday, and its n_no attribute
            // gets a non-numeric value.
            document.Root.Elements().Single().SetAttributeValue("n_no", "x1");
            document.Save(file);

            var result = Run.Import(Target.Create(), folder);

            Assert.Equal(1, result.Code);
            Assert.Contains("при выполнении произошла ошибка", result.Error);
            // The first line of standard error, without a trailing carriage return, must also
            // appear in the log file written into the import folder.
            var failure = result.Error.Split('\n')[0].TrimEnd('\r');
            // ReadShared opens the log with FileShare.ReadWrite, so the read works even while
            // another handle still has the file open for writing.
            Assert.Contains(failure, ReadShared(Directory.GetFiles(folder, "*.log").Single()));
        }

        private static string Exported()
        {
            var (result, folder) = Run.Export();
            // The error text is the assertion message, so a failed export shows what the program
            // printed.
            Assert.True(result.Code == 0 && result.Error == "", result.Error);
            return folder;
        }

        private static string Imported(string folder)
        {
            // Every call creates a new database, so importing one folder twice gives two
            // independent databases.
            var database = Target.Create();
            var result = Run.Import(database, folder);
            Assert.True(result.Code == 0 && result.Error == "", result.Error);
            return database;
        }

        private static void SetConstInFolder(string folder, string name, string value)
        {
            var file = Path.Combine(folder, "constsList.xml");
            var document = XDocument.Load(file);
            // Single throws if constsList.xml lacks the constant or lists it twice; only the value
            // attribute is rewritten.
            document.Root.Elements().Single(e => (string)e.Attribute("name") == name).SetAttributeValue("value", value);
            document.Save(file);
        }

        private static void ExecuteOnTarget(string database, string sql, params object[] values)
        {
            // Uses the same connection settings as Target.Scalar; values bind to @p0, @p1 and so
            // on in Npgsql's named-parameter style.
            using (var connection = new NpgsqlConnection($"Host=127.0.0.1;Port={Run.PgPort};Database={database};Username=postgres;Password={Run.PgPassword}"))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    for (var i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("p" + i, values[i]);
                    command.ExecuteNonQuery();
                }
            }
        }

        private static string ReadShared(string file)
        {
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
