/*
 * Runs SyteRen.exe in a child mono process and inspects the registry it leaves, which Mono keeps
 * as files: each key is a lower-cased folder and its values sit in values.xml inside it. HOME
 * points every run at a fresh temporary folder, so per-user keys land under
 * home/.mono/registry/CurrentUser and are read back as text. The per-machine test uses the shared
 * /etc/mono/registry/LocalMachine folder and removes what it wrote. The tests cover registering,
 * checking and unregistering the loader, the LoadBehavior change, the activation error path, and
 * input that must write nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace ObroVik.AddIns.Tests
{
    // SyteRen runs as a user runs it: mono SyteRen.exe <Operation> <AddinCommandName> [arguments].
    // Per-user runs get a HOME of their own, so Mono keeps their HKCU apart from the machine's.
    public class SyteRenTests : IDisposable
    {
        /// <summary>
        /// The ProgID and class ID the registration is expected to write; the assertions match them
        /// as text inside values.xml files.
        /// </summary>
        const string ProtID = "ObdelixProColThread.ProColPersonalThread22";
        const string ClsID = "{B4D2E01C-6BB9-4BE8-0022-BB93B5A90B2E}";
        /// <summary>
        /// A new folder per test instance; Dispose deletes it along with everything the runs wrote.
        /// </summary>
        readonly string home = Path.Combine(Path.GetTempPath(), "syteren-" + Guid.NewGuid().ToString("N"));

        public SyteRenTests()
        {
            // Windows always has Software\Classes\CLSID; Mono's registry starts empty.
            Directory.CreateDirectory(UserKey("Software", "Classes", "CLSID"));
        }

        public void Dispose()
        {
            Directory.Delete(home, true);
        }

        string UserKey(params string[] path)
        {
            // Mono stores key folders in lower case, so the names are lowered: UserKey("Software",
            // "Classes") gives home/.mono/registry/CurrentUser/software/classes.
            return Path.Combine(new[] { home, ".mono", "registry", "CurrentUser" }.Concat(path.Select(p => p.ToLowerInvariant())).ToArray());
        }

        string UserValue(params string[] path)
        {
            string file = Path.Combine(UserKey(path), "values.xml");
            // Gives null when the key has no values file, for instance when nothing was written to
            // it.
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        string Run(params string[] args)
        {
            // Each argument is wrapped in double quotes so a path with spaces stays one argument.
            // The working directory is the test output folder so that the relative SyteRen.exe
            // resolves there.
            var start = new ProcessStartInfo("mono", "SyteRen.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            };
            start.EnvironmentVariables["HOME"] = home;
            // Sends Trace output to standard output, where the activation tests look for its
            // messages.
            start.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Out";
            using (Process process = Process.Start(start))
            {
                // Output is read to the end before waiting, since a child that fills the
                // redirected pipe blocks until someone reads it.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void RegisterCheckUnregisterPerUser()
        {
            Run("RegisterIxnenexLoaderPERUSER", "UltimateSuite", "/opt/addin/");
            Assert.Contains(ClsID, UserValue("Software", "Classes", ProtID, "Clsid"));
            Assert.Contains(">/opt/addin/IxnenexLoader.exe<", UserValue("Software", "Classes", "CLSID", ClsID, "LocalServer32"));
            Assert.Contains(">" + ProtID + "<", UserValue("Software", "Classes", "CLSID", ClsID, "ProgID"));
            Assert.Contains("{CB7F792F-442A-4296-0022-0807B6A077BF}", UserValue("Software", "Classes", "CLSID", ClsID, "TypeLib"));
            Assert.Contains(">1.0<", UserValue("Software", "Classes", "CLSID", ClsID, "Version"));

            string check = Run("CheckIxnenexLoaderPERUSER", "UltimateSuite", "/opt/addin/");
            Assert.DoesNotContain("Exception", check);

            Run("UnRegisterIxnenexLoaderPERUSER", "UltimateSuite", "/opt/addin/");
            Assert.False(Directory.Exists(UserKey("Software", "Classes", ProtID)));
            Assert.False(Directory.Exists(UserKey("Software", "Classes", "CLSID", ClsID)));
        }

        [Fact]
        public void RegisterCheckUnregisterPerMachine()
        {
            string machine = "/etc/mono/registry/LocalMachine";
            string classes = Path.Combine(machine, "software", "classes");
            string clsid = Path.Combine(classes, "clsid");
            // Records whether the test made the clsid folder. If so, finally deletes the whole
            // classes folder; otherwise it deletes only this class ID's key and leaves entries
            // that were there before.
            bool createdClsid = !Directory.Exists(clsid);
            Directory.CreateDirectory(clsid);
            try
            {
                Run("RegisterIxnenexLoaderPERMACHINE", "UltimateSuite", "/opt/addin/");
                string server = Path.Combine(clsid, ClsID.ToLowerInvariant());
                Assert.Contains(">/opt/addin/IxnenexLoader.exe<", File.ReadAllText(Path.Combine(server, "localserver32", "values.xml")));
                Assert.Contains(">" + ProtID + "<", File.ReadAllText(Path.Combine(server, "progid", "values.xml")));
                Assert.Contains(ClsID, File.ReadAllText(Path.Combine(classes, ProtID.ToLowerInvariant(), "clsid", "values.xml")));

                Assert.DoesNotContain("Exception", Run("CheckIxnenexLoaderPERMACHINE", "UltimateSuite", "/opt/addin/"));

                Run("UnRegisterIxnenexLoaderPERMACHINE", "UltimateSuite", "/opt/addin/");
                Assert.False(Directory.Exists(server));
                Assert.False(Directory.Exists(Path.Combine(classes, ProtID.ToLowerInvariant())));
            }
            finally
            {
                string written = createdClsid ? classes : Path.Combine(clsid, ClsID.ToLowerInvariant());
                if (Directory.Exists(written))
                    Directory.Delete(written, true);
            }
        }

        [Fact]
        public void SetLoadBehavior3TurnsZeroIntoThreeAndLeavesOthers()
        {
            foreach (var addin in new[] { "Off:0", "Manual:2" })
            {
                // Each entry is a key name and a starting LoadBehavior, split at the colon and
                // written straight into a values.xml in Mono's format.
                Directory.CreateDirectory(UserKey("Software", "Test", addin.Split(':')[0]));
                File.WriteAllText(Path.Combine(UserKey("Software", "Test", addin.Split(':')[0]), "values.xml"),
                    "<values><value name=\"LoadBehavior\" type=\"int\">" + addin.Split(':')[1] + "</value></values>");
            }
            // Only a LoadBehavior of 0 must become 3; the key that starts at 2 keeps it.
            Run("SetLoadBehavior3", "UltimateSuite", @"Software\Test\Off", "x64");
            Run("SetLoadBehavior3", "UltimateSuite", @"Software\Test\Manual", "x86");
            Assert.Contains("type=\"int\">3<", UserValue("Software", "Test", "Off"));
            Assert.Contains("type=\"int\">2<", UserValue("Software", "Test", "Manual"));
        }

        [Fact]
        public void ActivateEndsInItsErrorPathWithNothingActivated()
        {
            string output = Run("Activate", "UltimateSuite", "Name", "KEY-1234");
            Assert.Contains("Activate start", output);
            Assert.Contains("Activate error", output);
            Assert.DoesNotContain("activated.", output);
            Assert.DoesNotContain("Deactivate error", output);
            Assert.Contains("Deactivate error", Run("Deactivate", "UltimateSuite"));
            // Classes must still hold only the CLSID folder the constructor made, so neither run
            // registered anything.
            Assert.Equal(new[] { UserKey("Software", "Classes", "CLSID") }, Directory.GetDirectories(UserKey("Software", "Classes")));
        }

        [Fact]
        public void UnknownOperationOrAddinWritesNothing()
        {
            // An unknown operation, an unknown add-in name and the CopyMSI operation must all
            // leave the per-user registry as the constructor built it.
            Run("Bogus", "UltimateSuite", "/opt/addin/");
            Run("RegisterIxnenexLoaderPERUSER", "Bogus", "/opt/addin/");
            Run("CopyMSI", "UltimateSuite", "/opt/addin/");
            Assert.Equal(new[] { UserKey("Software", "Classes", "CLSID") }, Directory.GetDirectories(UserKey("Software", "Classes")));
            Assert.Empty(Directory.GetDirectories(UserKey("Software", "Classes", "CLSID")));
        }
    }
}
