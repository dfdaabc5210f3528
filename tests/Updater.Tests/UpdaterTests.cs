/*
 * These tests run the updater through Package.Run with argument arrays and check its exit codes,
 * the files it leaves, the command lines in package.Log and the registry values it writes.
 * NvrLayout builds source, destination and backup folders under package.Dir and returns the
 * matching arguments. AssertNvrUpdated then checks that layout's "dest" folder, so it must follow
 * a run built from NvrLayout on the same package. ClientArgs prepares a client folder for the
 * legacy server and client branches. The client-update subkey is read from the machine and user
 * hives, not from package.Dir.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using UpdaterCommon;
using Xunit;

namespace Updater.Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// AssertNvrUpdated opens this subkey under both LocalMachine and CurrentUser and expects
        /// the Path and Version values there.
        /// </summary>
        private const string ClientUpdateKey = @"Software\Brirarel\BrirarelClientUpdate";

        /// <summary>The NVR arguments for a source folder beside the stand-in installers.</summary>
        private static string[] NvrLayout(Package package)
        {
            // The failure test adds a "blocked" folder under this "Server" folder, so it relies on
            // this name.
            var source = Directory.CreateDirectory(Path.Combine(package.Dir, "Server")).FullName;
            Directory.CreateDirectory(Path.Combine(source, "LornelioClientUpdate"));
            // Both executables are copies of the package's ndp48 installer file, so files with
            // these names exist in the source folder.
            File.Copy(Path.Combine(package.Dir, "ndp48-x86-x64-allos-enu.exe"), Path.Combine(source, "Lornelio.exe"));
            File.Copy(Path.Combine(package.Dir, "ndp48-x86-x64-allos-enu.exe"), Path.Combine(source, "LornelioMonitoringAgent.exe"));
            // old.txt has three contents: "new" in source, "broken" in destination and "old" in
            // backup. The success checks expect "new" and the failure test expects "old", which
            // shows whether the copy or the backup won.
            File.WriteAllText(Path.Combine(source, "old.txt"), "new");
            var destination = Directory.CreateDirectory(Path.Combine(package.Dir, "dest")).FullName;
            File.WriteAllText(Path.Combine(destination, "old.txt"), "broken");
            var backup = Directory.CreateDirectory(Path.Combine(package.Dir, "backup")).FullName;
            File.WriteAllText(Path.Combine(backup, "old.txt"), "old");
            File.Copy(Path.Combine(source, "Lornelio.exe"), Path.Combine(backup, "Lornelio.exe"));
            // The failure test indexes this array: args[3] is the source, args[5] the destination
            // and args[9] the program path. Reordering these arguments breaks that test.
            return new[] { "key", "-nvrmode", "-sourcefolder", source, "-destinationfolder", destination,
                "-backupfolder", backup, "-pname", Path.Combine(destination, "Lornelio.exe"), "-pargs", "-started" };
        }

        private static void AssertNvrUpdated(Package package, int exitCode)
        {
            var destination = Path.Combine(package.Dir, "dest");
            Assert.Equal(0, exitCode);
            Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "old.txt")));
            // Each installer must appear in the log with these exact switches.
            Assert.Contains("LornelioPlayer Installer.exe /verysilent /skiplang /withoutdeps", package.Log);
            Assert.Contains("postgresql-16.4-1-windows-x64.exe --mode unattended --superaccount postgres --superpassword masterkey --unattendedmodeui", package.Log);
            Assert.Contains("msiexec /i " + Path.Combine(package.Dir, "grdcontrol.msi"), package.Log);
            foreach (var hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
            using (var key = hive.OpenSubKey(ClientUpdateKey))
            {
                // Path must be the ClientUpdate folder inside the destination, not inside the
                // source.
                Assert.Equal(Path.Combine(destination, "LornelioClientUpdate"), key.GetValue("Path"));
                Assert.Equal("2.5.0.0", key.GetValue("Version"));
            }
            package.AssertLogged("LornelioMonitoringAgent.exe -sinstall");
            package.AssertLogged("Lornelio.exe -started");
        }

        [Fact]
        public void NvrUpdateCopiesSourceRunsInstallersRegistersClientUpdateAndStartsProgram()
        {
            using (var package = new Package())
                AssertNvrUpdated(package, package.Run(NvrLayout(package)));
        }

        [Fact]
        public void NvrUpdateRestoresBackupWhenCopyFailsAndNeedsAllArguments()
        {
            using (var package = new Package())
            {
                var args = NvrLayout(package);
                // The source gets a "blocked" folder while the destination gets a file of that
                // name. Copying the folder over the file then fails.
                Directory.CreateDirectory(Path.Combine(package.Dir, "Server", "blocked"));
                File.WriteAllText(Path.Combine(package.Dir, "dest", "blocked"), "a file where the copy needs a folder");

                // Exit code 3 is expected. old.txt holds "old", so the backup was restored, and
                // the program was still started.
                Assert.Equal(3, package.Run(args));
                Assert.Equal("old", File.ReadAllText(Path.Combine(package.Dir, "dest", "old.txt")));
                package.AssertLogged("Lornelio.exe -started");

                // This run drops -backupfolder and -pargs and expects exit code 1.
                Assert.Equal(1, package.Run("key", "-nvrmode", "-sourcefolder", args[3], "-destinationfolder", args[5], "-pname", args[9]));
            }
        }

        [Fact]
        public void MutexLeftByAnEndedUpdaterIsTakenOver()
        {
            Mutex left = null;
            // The thread takes ownership of the mutex and ends without releasing it, so the mutex
            // is left abandoned.
            var ended = new Thread(() => left = new Mutex(true, @"Global\McUpdater1983-ended"));
            ended.Start();
            ended.Join();

            // Exits the process (and the test run) where it takes the mutex for another instance's.
            MutexHelper.CheckMutex("-ended");
            // ReleaseMutex succeeds only if the test thread now owns the mutex from GetMutex.
            MutexHelper.GetMutex().ReleaseMutex();
            // This keeps the first Mutex object reachable until here. Otherwise the handle could
            // be finalized and closed before CheckMutex runs.
            GC.KeepAlive(left);
        }

        [Fact]
        public void ExternalArgsFileResumesTheUpdateItNames()
        {
            using (var package = new Package())
            {
                var file = Path.Combine(package.Dir, "externalArgsFile");
                // The file holds one argument per line, and the run is expected to give the same
                // result as passing the arguments directly.
                File.WriteAllLines(file, NvrLayout(package));
                AssertNvrUpdated(package, package.Run("-externalargs", file));
            }
        }

        [Fact]
        public void LegacyServerUpdateRunsServerInstallerAndFailsWithIt()
        {
            using (var package = new Package())
            {
                var args = ClientArgs(package, "-serverupdate");
                Assert.Equal(0, package.Run(args));
                Assert.Contains("LornelioServer server installer.exe /verysilent /skiplang", package.Log);

                package.Fail = "server installer";
                Assert.Equal(1, package.Run(args));
            }
        }

        [Fact]
        public void ClientUpdateBacksUpInstallsAndRelaunchesClient()
        {
            using (var package = new Package())
            {
                var args = ClientArgs(package, "-clientupdate", "-version", "1.10", "-port", "8080", "-connectionprotocol", "0", "-pass", "secret", "-usertype", "1");
                var client = Path.Combine(package.Dir, "client");
                Assert.Equal(0, package.Run(args));
                Assert.Contains("Lornelio client installer.exe /verysilent /skiplang /DIR=" + client, package.Log);
                Assert.True(File.Exists(Path.Combine(package.Dir, "LornelioClientUpdaterBackup", "LornelioClient.exe")));
                package.AssertLogged("LornelioClient.exe -server 127.0.0.1 -port 8080 -connectionprotocol 0 -user admin -ph secret -usertype 1 -noautoupdate");

                package.Fail = "client installer";
                // This file is written into the backup folder before the failing run. Finding
                // "saved" in the client folder afterwards shows the restore happened.
                File.WriteAllText(Path.Combine(package.Dir, "LornelioClientUpdaterBackup", "settings.ini"), "saved");
                Assert.Equal(1, package.Run(args));
                Assert.Equal("saved", File.ReadAllText(Path.Combine(client, "settings.ini")));
                // The failing run's installer command line ends with /LANG=en after the /DIR
                // switch.
                Assert.Contains("/DIR=" + client + " /LANG=en", package.Log);
                package.AssertLogged("-noautoupdate -unsuccessfullUpdate");
            }
        }

        /// <summary>
        /// Branch arguments come first, then the shared ones. For example, ClientArgs(package,
        /// "-serverupdate") gives 1 + 8 = 9 elements. Copying with overwrite set to true means a
        /// repeated call in the same package does not throw.
        /// </summary>
        private static string[] ClientArgs(Package package, params string[] branch)
        {
            var client = Directory.CreateDirectory(Path.Combine(package.Dir, "client")).FullName;
            File.Copy(Path.Combine(package.Dir, "ndp48-x86-x64-allos-enu.exe"), Path.Combine(client, "LornelioClient.exe"), true);
            var common = new[] { "-pname", "LornelioClient.exe", "-server", "127.0.0.1", "-user", "admin", "-clientpath", client };
            var args = new string[branch.Length + common.Length];
            branch.CopyTo(args, 0);
            common.CopyTo(args, branch.Length);
            return args;
        }
    }
}
