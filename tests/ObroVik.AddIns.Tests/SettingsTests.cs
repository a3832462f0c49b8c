/*
 * Checks the registry-backed settings helpers against a key of its own under HKCU\Software, so
 * runs never see each other's values. RegistryHelper must round-trip the value kinds it accepts
 * and return the caller's default otherwise. DisplayModeParameters must keep per-day counters that
 * read as zero once the stored day is not today. OldSettingsUtils must move registry values and
 * files only where the target lacks them. Set and Value write and read the registry directly,
 * apart from the code under test, to see exactly what it left behind.
 */
using System;
using System.IO;
using Microsoft.Win32;
using ObroVik.AddIns.Common;
using Xunit;

namespace ObroVik.AddIns.Tests
{
    // Each test keeps its values under a key of its own in HKCU\Software and removes it.
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each Fact gets its own suffix and its own
        /// key, which Dispose removes.
        /// </summary>
        readonly string name = "ObroVikTest" + Guid.NewGuid().ToString("N");
        string Path { get { return @"Software\" + name; } }

        // A fresh handle: Mono's registry keeps what one handle read apart from what another wrote.
        object Value(string key, string valueName)
        {
            using (RegistryKey opened = Registry.CurrentUser.OpenSubKey(Path + @"\" + key))
                return opened.GetValue(valueName);
        }

        void Set(string key, string valueName, object value)
        {
            // CreateSubKey opens the key when it exists and otherwise creates it along with any
            // missing parents, so repeated Set calls on one key add values to it.
            using (RegistryKey created = Registry.CurrentUser.CreateSubKey(Path + @"\" + key))
                created.SetValue(valueName, value);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Path, false);
        }

        [Fact]
        public void RegistryHelperKeepsIntsBoolsStringsArraysAndDates()
        {
            var date = new DateTime(2026, 12, 11, 8, 30, 0, DateTimeKind.Local);
            RegistryHelper.SetRegistryValue(Path, "count", 7);
            RegistryHelper.SetRegistryValue(Path, "enabled", true);
            RegistryHelper.SetRegistryValue(Path, "name", "Book1");
            RegistryHelper.SetRegistryValue(Path, "recent", new[] { "a", "b" });
            RegistryHelper.SetRegistryValue(Path, "date", RegistryHelper.DateToString(date));
            // A double is not among the kinds the helper keeps, so the later read falls back to
            // the default "none". A null path must be ignored without throwing.
            RegistryHelper.SetRegistryValue(Path, "ignored", 1.5);
            RegistryHelper.SetRegistryValue(null, "count", 1);

            Assert.Equal(7, RegistryHelper.GetRegistryValue(Path, "count", 0));
            // A bool written as true reads back as the int 1, not as a bool.
            Assert.Equal(1, RegistryHelper.GetRegistryValue(Path, "enabled", 0));
            Assert.Equal("Book1", RegistryHelper.GetRegistryValue(Path, "name", null));
            Assert.Equal(new[] { "a", "b" }, RegistryHelper.GetRegistryValue(Path, "recent", null));
            Assert.Equal(date, RegistryHelper.StringToDate((string)RegistryHelper.GetRegistryValue(Path, "date", null)));
            Assert.Equal("none", RegistryHelper.GetRegistryValue(Path, "ignored", "none"));
            // A key that does not exist and an empty path both give the default instead of
            // failing.
            Assert.Equal("none", RegistryHelper.GetRegistryValue(Path + @"\missing", "count", "none"));
            Assert.Equal("none", RegistryHelper.GetRegistryValue("", "count", "none"));
        }

        [Fact]
        public void DisplayModeCountersCountTodayAndStartAgainOnAnotherDay()
        {
            var parameters = new DisplayModeParameters(Path);
            // The first read on an empty key yields the current time and stores it, so the second
            // read returns the same value.
            DateTime installed = parameters.InstallDate;
            Assert.True((DateTime.Now - installed).TotalMinutes < 1);
            Assert.Equal(installed, parameters.InstallDate);
            Assert.Equal(DateTime.MinValue, parameters.LastShownDate);
            Assert.Equal(0, parameters.CountOnStartToday);
            Assert.False(parameters.StartAlways);
            parameters.StartAlways = true;
            Assert.True(parameters.StartAlways);

            // Setting the shown-on-button count stamps LastShownDate with today and clears the
            // not-shown count: 4 is written, then 2 goes to the other counter, and the not-shown
            // counter reads 0.
            parameters.CountNotShownOnButtonToday = 4;
            parameters.CountOnButtonToday = 2;
            Assert.Equal(DateTime.Today, parameters.LastShownDate);
            Assert.Equal(2, parameters.CountOnButtonToday);
            Assert.Equal(0, parameters.CountNotShownOnButtonToday);
            parameters.CountOnStartToday = 3;
            Assert.Equal(3, parameters.CountOnStartToday);

            // Counters count only for the day held in LastShownDate. Pushed back one day, the
            // start count of 3 reads 0, and a new write restamps today while the button count
            // reads 0.
            parameters.LastShownDate = DateTime.Today.AddDays(-1);
            Assert.Equal(0, parameters.CountOnStartToday);
            parameters.CountNotShownOnButtonToday = 1;
            Assert.Equal(DateTime.Today, parameters.LastShownDate);
            Assert.Equal(0, parameters.CountOnButtonToday);
            Assert.Equal(1, parameters.CountNotShownOnButtonToday);

            parameters.LastWebPageShownDate = new DateTime(2026, 1, 2);
            Assert.Equal(new DateTime(2026, 1, 2), parameters.LastWebPageShownDate);
        }

        [Fact]
        public void OldSettingsMoveOnlyWhereTheTargetHasNone()
        {
            Set("Old", "Key", "OLD-KEY");
            Set("Old", "RegistrationName", "Old Name");
            Set("Old", "Other", "stays");
            Set("New", "RegistrationName", "New Name");
            // MoveOldRegistrationInfo takes paths under Software, while MoveOldRegistryOptions
            // below takes full HKCU paths. Only Key moves here: New already has a
            // RegistrationName, and Other is not a value this call moves.
            OldSettingsUtils.MoveOldRegistrationInfo(name + @"\Old", name + @"\New");
            Assert.Equal("OLD-KEY", Value("New", "Key"));
            Assert.Null(Value("Old", "Key"));
            Assert.Equal("New Name", Value("New", "RegistrationName"));
            Assert.Equal("Old Name", Value("Old", "RegistrationName"));
            Assert.Equal("stays", Value("Old", "Other"));

            // MoveOldRegistryOptions moves every value the target lacks and deletes it from the
            // source. Other stays in OldOptions because New has its own, so the later move into
            // Created, which does not exist yet, still finds it.
            Set("OldOptions", "Width", 300);
            Set("OldOptions", "Other", "old");
            Set("New", "Other", "new");
            OldSettingsUtils.MoveOldRegistryOptions(Path + @"\OldOptions", Path + @"\New");
            Assert.Equal(300, Value("New", "Width"));
            Assert.Null(Value("OldOptions", "Width"));
            Assert.Equal("new", Value("New", "Other"));
            OldSettingsUtils.MoveOldRegistryOptions(Path + @"\OldOptions", Path + @"\Created");
            Assert.Equal("old", Value("Created", "Other"));

            // Both folders sit under one temporary folder named like the key, so the single
            // recursive delete in finally removes them.
            string productDir = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), name, "product")).FullName;
            string currentDir = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), name, "current")).FullName;
            try
            {
                File.WriteAllText(System.IO.Path.Combine(productDir, "a.log"), "old a");
                File.WriteAllText(System.IO.Path.Combine(productDir, "b.log"), "old b");
                File.WriteAllText(System.IO.Path.Combine(currentDir, "b.log"), "new b");
                // a.log moves since current has none; b.log is left in both folders because
                // current already holds one.
                OldSettingsUtils.MoveFilesFromObroVikFolder(productDir, currentDir, "a.log");
                OldSettingsUtils.MoveFilesFromObroVikFolder(productDir, currentDir, "b.log");
                Assert.Equal("old a", File.ReadAllText(System.IO.Path.Combine(currentDir, "a.log")));
                Assert.False(File.Exists(System.IO.Path.Combine(productDir, "a.log")));
                Assert.Equal("new b", File.ReadAllText(System.IO.Path.Combine(currentDir, "b.log")));
                Assert.True(File.Exists(System.IO.Path.Combine(productDir, "b.log")));
            }
            finally
            {
                Directory.Delete(System.IO.Path.Combine(System.IO.Path.GetTempPath(), name), true);
            }
        }
    }
}
