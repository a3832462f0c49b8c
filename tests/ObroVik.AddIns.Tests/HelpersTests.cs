/*
 * Checks the shared helpers in `obdelixUtils`, `obdelixAddinUtils`, `obdelixHtmlHelp`,
 * `StringEnum`, `StrUtils` and `AssemblyUtils` against fixed inputs. Several facts change
 * process-wide state: PATH, the add-in culture name, the thread culture or a registry key. Each
 * puts that state back in a `finally` block. The help and link fact runs shell scripts found
 * through PATH. Each script writes the arguments it received, joined by '|', to a file the test
 * polls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using ObroVik.AddIns.Common;
using Xunit;
using ComboBox = ObroVik.AddIns.ObdelixControls.ComboBox;

namespace ObroVik.AddIns.Tests
{
    public class HelpersTests
    {
        enum Sheet
        {
            /// <summary>
            /// Only `First` carries a `StringValue` attribute, so `Second` shows what happens when
            /// none is given.
            /// </summary>
            [StringValue("Sheet one")] First,
            Second
        }

        [Fact]
        public void ComboBoxHistoryKeepsNewValuesFirstAndAtMostEleven()
        {
            var combo = new ComboBox() { Items = Enumerable.Range(1, 11).Select(i => (object)("v" + i)).ToList() };
            // Adding a value not in the list returns true and puts it first. Adding one already
            // there returns false.
            Assert.True(obdelixUtils.AddValueToComboboxItems(combo, "new"));
            Assert.False(obdelixUtils.AddValueToComboboxItems(combo, "v3"));
            string[] items = obdelixUtils.ComboboxItemsToArray(combo);
            Assert.Equal(11, items.Length);
            Assert.Equal("new", items[0]);
            // Eleven items plus "new" would be twelve; the list stays at 11 and "v11" drops off
            // the end.
            Assert.Equal("v10", items.Last());
            // `SubArray` takes a start index and a count: from index 1, two items.
            Assert.Equal(new[] { "b", "c" }, new[] { "a", "b", "c", "d" }.SubArray(1, 2));
        }

        [Fact]
        public void StringHelpersFollowTheirRules()
        {
            Assert.True(obdelixUtils.IsHttpAddress("https://example.org/help"));
            Assert.True(obdelixUtils.IsHttpAddress("http://example.org"));
            Assert.False(obdelixUtils.IsHttpAddress("ftp://example.org"));
            Assert.False(obdelixUtils.IsHttpAddress("not an address"));
            Assert.False(obdelixUtils.IsHttpAddress(null));

            Assert.Equal("https://x.org/help?a=1&r3=16.0", obdelixHtmlHelp.TryAddParams("https://x.org/help?a=1&r3={0}", "16.0"));
            // An empty value removes the whole `&r3={0}` parameter instead of leaving it blank.
            Assert.Equal("https://x.org/help?a=1", obdelixHtmlHelp.TryAddParams("https://x.org/help?a=1&r3={0}", ""));
            // A template whose braces hold names instead of `{0}` comes back unchanged.
            Assert.Equal("https://x.org/{a}/{b}", obdelixHtmlHelp.TryAddParams("https://x.org/{a}/{b}", "16.0"));

            Assert.Equal("Sheet one", StringEnum.GetStringValue(Sheet.First));
            Assert.Null(StringEnum.GetStringValue(Sheet.Second));

            // Null and the empty string count as equal. Without a comparison argument the match is
            // case sensitive, and null never equals a non-empty string.
            Assert.True(StrUtils.Equals(null, ""));
            Assert.True(StrUtils.Equals("Book", "book", StringComparison.OrdinalIgnoreCase));
            Assert.False(StrUtils.Equals("Book", "book"));
            Assert.False(StrUtils.Equals(null, "book"));
        }

        // The help viewer is a program on PATH: here a stand-in that writes down the arguments it got. Mono starts a
        // link as a program on PATH before it would hand it to a browser: a stand-in at the link's own path does the same.
        [Fact]
        public void HelpAndLinksReachTheirViewerWhole()
        {
            string bin = Path.Combine(Path.GetTempPath(), "viewers-" + Guid.NewGuid().ToString("N"));
            string got = Path.Combine(bin, "got");
            // The `https:` and host folders under `bin` give a script at the link's own path
            // relative to that folder.
            Directory.CreateDirectory(Path.Combine(bin, "https:", "x.org"));
            string path = Environment.GetEnvironmentVariable("PATH");
            try
            {
                foreach (string viewer in new[] { "hh", Path.Combine("https:", "x.org", "my%20help") })
                {
                    // The script writes to a temporary file and then renames it, so `wait` never
                    // reads a half-written result.
                    File.WriteAllText(Path.Combine(bin, viewer), "#!/bin/sh\nprintf '%s|' \"$@\" > " + got + ".tmp && mv " + got + ".tmp " + got + "\n");
                    System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, viewer)).WaitForExit();
                }
                // Prepending `bin` makes these scripts win over any real program of the same name.
                Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                Func<string> wait = () =>
                {
                    // Polls up to 50 times at 100 ms, about five seconds in all, for the result
                    // file.
                    for (int i = 0; i < 50 && !File.Exists(got); i++)
                        Thread.Sleep(100);
                    string text = File.ReadAllText(got);
                    // Deleting the file means the next `wait` only sees output from the next call.
                    File.Delete(got);
                    return text;
                };

                obdelixHtmlHelp.ShowHelp("/opt/My Addin/help.chm", "start.htm");
                // The help file path with a space and the topic arrive as a single argument joined
                // by `::`, shown by the one trailing '|'.
                Assert.Equal("/opt/My Addin/help.chm::start.htm|", wait());
                obdelixUtils.OpenLink("https://x.org/my%20help");
                // A lone '|' means the script at the link path ran with no arguments.
                Assert.Equal("|", wait());
                obdelixUtils.OpenLink("https://x.org/my help");
                // The link with a plain space also ends in the script at the `%20` path.
                Assert.Equal("|", wait());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(bin, true);
            }
        }

        [Fact]
        public void CultureFollowsTheAddinsCultureName()
        {
            Assert.True(obdelixAddinUtils.IsEnglishCulture);
            Assert.Equal("en-US", obdelixAddinUtils.AddinCulture.Name);
            obdelixAddinUtils.CultureName = "de-DE";
            try
            {
                Assert.False(obdelixAddinUtils.IsEnglishCulture);
                Assert.Equal("de-DE", obdelixAddinUtils.AddinCulture.Name);
            }
            finally
            {
                // Restores the default name so later tests still see the English culture.
                obdelixAddinUtils.CultureName = obdelixAddinUtils.DefaultCultureName;
            }
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The separators follow the thread's current culture: for "de-DE" the decimal is a
                // comma and the group a dot.
                Assert.Equal(",", obdelixUtils.CultureNumberDecimalSeparator);
                Assert.Equal(".", obdelixUtils.CultureNumberGroupSeparator);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void VersionsAndDirectoriesComeFromTheAssembly()
        {
            var library = typeof(obdelixUtils).Assembly;
            Assert.Equal(library.GetName().Version, obdelixUtils.GetVersion(library));
#pragma warning disable 618
            Assert.Equal(library.GetName().Version.ToString(), obdelixUtils.GetAppVersion());
#pragma warning restore 618
            string directory = Path.GetDirectoryName(library.Location);
            Assert.Equal(directory, obdelixUtils.GetAppDirectory());
            Assert.Equal(directory, obdelixUtils.GetAssemblyDirectory(library));
            // All three directory helpers give the folder of the library's own assembly file.
            Assert.Equal(directory, AssemblyUtils.GetAddinDirectory());
            Assert.Equal(new IntPtr(42), new Win32WindowAdapter(new IntPtr(42)).Handle);
            Assert.Equal(IntPtr.Size == 8, obdelixUtils.Is64BitProcess);
        }

        [Fact]
        public void CopyAllFilesOverwritesOnlyWhenAsked()
        {
            string root = Path.Combine(Path.GetTempPath(), "copy-" + Guid.NewGuid().ToString("N"));
            var source = Directory.CreateDirectory(Path.Combine(root, "source"));
            var target = new DirectoryInfo(Path.Combine(root, "target"));
            try
            {
                File.WriteAllText(Path.Combine(source.FullName, "a.txt"), "new a");
                File.WriteAllText(Path.Combine(source.CreateSubdirectory("sub").FullName, "b.txt"), "new b");
                Directory.CreateDirectory(target.FullName);
                File.WriteAllText(Path.Combine(target.FullName, "a.txt"), "old a");

                // Without the overwrite flag an existing target file keeps its content, while
                // files missing from the target, even in new subfolders, are copied.
                obdelixUtils.CopyAllFilesAndDirectories(source, target);
                Assert.Equal("old a", File.ReadAllText(Path.Combine(target.FullName, "a.txt")));
                Assert.Equal("new b", File.ReadAllText(Path.Combine(target.FullName, "sub", "b.txt")));

                obdelixUtils.CopyAllFilesAndDirectories(source, target, true);
                Assert.Equal("new a", File.ReadAllText(Path.Combine(target.FullName, "a.txt")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Gives `SwitchShortCutsStatus` the two properties it reads and writes: the registry path
        /// and the shortcut flag.
        /// </summary>
        public class AddinModule
        {
            public string RegistryKey { get; set; }
            public bool HandleShortcuts { get; set; }
        }

        [Fact]
        public void ControlsAndFormsAreFoundEnabledAndShortcutsSwitched()
        {
            var form = new Form() { Text = "Addin form" };
            var panel = new System.Windows.Forms.Panel();
            var button = new ObdelixControls.Button();
            panel.Controls.Add(button);
            form.Controls.Add(panel);
            form.Show();
            try
            {
                // `GetMainParent` climbs from the button through the panel to the form.
                Assert.Same(form, obdelixUtils.GetMainParent(button));
                // Disabling the panel disables the button inside it as well, and enabling brings
                // it back.
                obdelixUtils.EnableControl(panel, false);
                Assert.False(button.Enabled);
                obdelixUtils.EnableControl(panel, true);
                Assert.True(button.Enabled);
                obdelixAddinUtils.EnableControl(panel, false);
                // `FindOpenAddinForm` returns the open form matching the predicate, or null when
                // none matches.
                Assert.Same(form, obdelixAddinUtils.FindOpenAddinForm(f => f.Text == "Addin form"));
                Assert.Null(obdelixAddinUtils.FindOpenAddinForm(f => f.Text == "Other"));
            }
            finally
            {
                form.Close();
            }

            // A unique key under the current user keeps this test apart from any real settings and
            // from other runs.
            string key = @"Software\ObroVikTest" + Guid.NewGuid().ToString("N");
            var module = new AddinModule() { RegistryKey = key };
            // With no `Controls` subkey yet, shortcuts are switched on.
            obdelixAddinUtils.SwitchShortCutsStatus(module);
            Assert.True(module.HandleShortcuts);
            using (RegistryKey controls = Registry.CurrentUser.CreateSubKey(key + @"\Controls"))
                controls.SetValue("EnableShortCuts", false);
            try
            {
                obdelixAddinUtils.SwitchShortCutsStatus(module);
                Assert.False(module.HandleShortcuts);
                using (RegistryKey controls = Registry.CurrentUser.CreateSubKey(key + @"\Controls"))
                    controls.SetValue("EnableShortCuts", 1, RegistryValueKind.DWord);
                obdelixAddinUtils.SwitchShortCutsStatus(module);
                Assert.True(module.HandleShortcuts);
            }
            finally
            {
                // The whole test key is removed even if an assertion fails.
                Registry.CurrentUser.DeleteSubKeyTree(key);
            }
        }
    }
}
