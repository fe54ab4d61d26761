/*
 * Calls Program.Main through Run.Start to check the exit codes and messages for bad arguments and
 * bad PostgreSQL credentials. It also calls Logger directly to check that its two report files are
 * overwritten rather than appended to.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace VersionConverter.Tests
{
    public class ProgramTests
    {
        [Theory]
        [InlineData()]
        [InlineData("import", "127.0.0.1", "port", "db", "user", "password", "/tmp/vc")]
        [InlineData("export", "127.0.0.1", "1521", "SRC", "user", "password", "/tmp/vc", "--history")]
        public void WrongArgumentsPrintUsageAndExit2(params string[] args)
        {
            var result = Run.Start(args);

            Assert.Equal(2, result.Code);
            Assert.Contains("Использование", result.Error);
        }

        [Fact]
        public void ImportIntoMissingDatabaseFails()
        {
            // Run.NewFolder returns an existing empty folder, so the folder argument itself is
            // valid.
            var result = Run.Start("import", "127.0.0.1", Run.PgPort, "nosuchdb", "postgres", Run.PgPassword, Run.NewFolder());

            Assert.Equal(1, result.Code);
            Assert.Contains("Неверное имя базы данных.", result.Error);
        }

        [Fact]
        public void ImportWithWrongPasswordFails()
        {
            var result = Run.Start("import", "127.0.0.1", Run.PgPort, "postgres", "postgres", "wrong" + Run.PgPassword, Run.NewFolder());

            Assert.Equal(1, result.Code);
            Assert.Contains("Неверный логин или пароль.", result.Error);
        }

        [Fact]
        public void PinCodesAndCardDuplicatesReplaceTheirFiles()
        {
            var folder = Run.NewFolder();
            Assert.True(Logger.SetLogFileFolder(folder));

            Logger.SavePinCodeChanges(new List<string> { "old" });
            // The second call replaces the one-line file left by the first, so only its two lines
            // remain.
            Logger.SavePinCodeChanges(new List<string> { "pin 1", "pin 2" });
            Logger.SaveCardDuplicates(new List<string> { "card 1" });

            Assert.Equal(new[] { "pin 1", "pin 2" }, File.ReadAllLines(Path.Combine(folder, "Изменённые PIN-коды.txt")));
            Assert.Equal(new[] { "card 1" }, File.ReadAllLines(Path.Combine(folder, "Дубликаты карт.txt")));
        }
    }
}
