/*
 * End-to-end and unit tests of the central-server updater. Most tests build update packages with
 * Package, run the updater under Mono with stub programs on PATH, and then check its exit code,
 * the exit-code file, the stub call log, the backup and rollback folders and the registry. The
 * rest call the worker factory, the rollback-folder lookup and the registry restore directly, the
 * last one through a recording IProcessService. All of them share machine-wide state (registry,
 * common data folders, the rollback root), so they rely on the assembly-wide setting that turns
 * off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DorsaRel;
using DorsaRel.CentralServerUpdate;
using UpdaterCommon;
using Xunit;

namespace Updater.Tests
{
    public class CentralServerUpdateTests
    {
        [Fact]
        public void ServerBackupWithNothingInstalledReportsAppIsNotInstalled()
        {
            // Starting one second back allows for coarse file timestamps, and only logs written
            // since then are read, so logs from earlier runs cannot satisfy the check.
            var started = DateTime.Now.AddSeconds(-1);
            using (var package = new Package())
            {
                Assert.Equal((int)CasExitCodes.AppIsNotInstalled, package.Run("-serverbackup"));
            }

            // Besides returning its exit code, the updater writes it as text to a shared file.
            Assert.Equal("15", File.ReadAllText(SysPaths.UpdaterExitCodeFilePath));
            var log = Directory.GetFiles(Path.Combine(SysPaths.CommonApplicationDataPath, "Lornelio", "Logs_DorsaRel"),
                    "DorsaRel-serverbackup_Log.txt", SearchOption.AllDirectories)
                .Where(f => File.GetLastWriteTime(f) >= started).Select(File.ReadAllText);
            Assert.Contains(log, text => text.Contains("Program is not installed. Backup will not be created."));
        }

        [Fact]
        public void FactoryPicksWorkerFromFirstSwitchInAnyCase()
        {
            // The assertions show a precedence, not argument order: safe update wins over revert
            // and revert wins over backup, switches match in any letter case, and plain
            // -serverupdate gives no worker.
            Assert.IsType<CasUpdater>(CasWorkersFactory.Create(new[] { "-serverbackup", "-SafeServerUpdate", "-serverrevert" }));
            Assert.IsType<CasReverter>(CasWorkersFactory.Create(new[] { "-serverbackup", "-SERVERREVERT" }));
            Assert.IsType<CasBackuper>(CasWorkersFactory.Create(new[] { "-ServerBackup" }));
            Assert.Null(CasWorkersFactory.Create(new[] { "-serverupdate", "-pname", "p" }));
        }

        [Fact]
        public void NewestRollbackFolderIsTheHighestNumberedVersionedOne()
        {
            var root = SysPaths.RevertVersionInstallerPath;
            if (Directory.Exists(root))
                Directory.Delete(root, true);
            // A missing rollback root gives null rather than an error.
            Assert.Null(CasWorker.FindLastFolderInReverts());

            // 0011 has the highest number but no version part, so it is passed over; of the rest,
            // 0010 beats 0009 and 0002, even though 0002 is created last.
            foreach (var name in new[] { "0009_2.1_2026-1-1_1-1-1", "0010_2.2_2026-1-2_1-1-1", "0011_not_versioned", "0002_1.0_2025-1-1_1-1-1" })
                Directory.CreateDirectory(Path.Combine(root, name));

            Assert.Equal(Path.Combine(root, "0010_2.2_2026-1-2_1-1-1"), CasWorker.FindLastFolderInReverts());
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Shared rollback root, read once; the update and revert tests below create and inspect
        /// folders there.
        /// </summary>
        private static readonly string Reverts = SysPaths.RevertVersionInstallerPath;

        [Fact]
        public void ServerBackupOfInstalledServerFillsBackupAndWritesRevertScript()
        {
            using (var package = new Package())
            {
                package.InstallServer();
                Assert.Equal(0, package.Run("-serverbackup"));

                var backup = Path.Combine(package.Dir, "Backup");
                Assert.True(File.Exists(Path.Combine(backup, "Binaries", "Common.dll")));
                Assert.True(File.Exists(Path.Combine(backup, "Configs", "Server.SrvConf")));
                Assert.True(File.Exists(Path.Combine(backup, "Shortcuts", "Brirarel Server", "Lornelio.lnk")));
                // Both registry exports must mention the install folder, which shows that they
                // captured the server's entries.
                Assert.Contains(package.Server, File.ReadAllText(Path.Combine(backup, "Registry", "RegistryBackup3_x64.reg")));
                Assert.Contains(package.Server, File.ReadAllText(Path.Combine(backup, "Registry", "RegistryBackup4_x64.reg")));
                // The revert script uses LF line ends, changes to its own folder and runs the
                // updater there with -serverrevert.
                Assert.Equal("cd /d %~dp0\ncall PelsaTro.exe -serverrevert\n", File.ReadAllText(Path.Combine(package.Dir, "RunRevert.bat")));
            }
        }

        /// <summary>
        /// Records the argument string of each managed launch and does nothing else, so the
        /// registry restore can be checked without running reg; the other launch methods return
        /// empty, null or zero.
        /// </summary>
        private sealed class RecordingProcessService : IProcessService
        {
            public readonly List<string> Calls = new List<string>();
            public Process[] GetProcessesByPath(string searchPath) => new Process[0];
            public bool LaunchManagedProgram(string pname, string pargs, bool waitExit) { Calls.Add(pargs); return true; }
            public ProgramResult LaunchProgram(string path, string arguments, int timeoutMs) => null;
            public int LaunchProgram(string pname, string pargs, bool waitExit, int timeOut = 60000) => 0;
            public Process[] GetProcessesByNameTemplate(string nameTemplate, string excludeProcessNameTemplate) => new Process[0];
        }

        [Fact]
        public void RegistryRestorePicksTheViewByTheFileNameNotItsFolder()
        {
            // The folder name starts with x64 while the file inside says x32, so a restore that
            // looked at the folder would pick the wrong view.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "x64-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(folder, "RegistryBackup0_x32.reg"), "");
            var service = new RecordingProcessService();
            new RegistryBackuper(service).RestoreRegistryFromBackup(folder);
            Directory.Delete(folder, true);
            Assert.EndsWith("/reg:32", service.Calls.Single());
        }

        [Fact]
        public void SafeServerUpdateBacksUpThroughSavedUpdaterInstallsAndKeepsNewestRollbackFolders()
        {
            using (var first = new Package())
            using (var second = new Package("2.6.0"))
            {
                // Seeds two versioned rollback folders and one that lacks the numbered pattern
                // before the updates run.
                foreach (var name in new[] { "0001_1.0_2020-1-1_1-1-1", "0003_1.1_2020-1-1_1-1-1", "junk" })
                    Directory.CreateDirectory(Path.Combine(Reverts, name));

                Assert.Equal(0, first.Run("-safeserverupdate", "-DIR", first.Server, "/LANG=de"));
                // The second update, from a 2.6.0 package, passes no language, yet the installer
                // call checked below carries /LANG=de from the first install.
                Assert.Equal(0, second.Run("-safeserverupdate", "-DIR", first.Server));

                Assert.Equal("0", File.ReadAllText(SysPaths.UpdaterExitCodeFilePath));
                Assert.Contains("sc stop LornelioServer", second.Log);
                Assert.Contains($"LornelioServer server installer.exe /verysilent /DIR={first.Server} /LANG=de /AUTORUNSERVER true /SkipLatinCheck=yes", second.Log);
                Assert.True(File.Exists(Path.Combine(first.Server, "port")));
                var folders = Directory.GetDirectories(Reverts).Select(Path.GetFileName).OrderBy(n => n).ToArray();
                // IndexOf('_', 5) finds the underscore after the version, so 0004_2.5.0_...
                // becomes 0004_2.5.0. The expected list shows junk and 0001 removed, 0003 kept,
                // and the new folders numbered on from the highest existing one.
                Assert.Equal(new[] { "0003_1.1", "0004_2.5.0", "0005_2.6.0" }, folders.Select(n => n.Substring(0, n.IndexOf('_', 5))));
                // The newest rollback folder holds the updater and the files it needs to run, so a
                // revert can start from there.
                foreach (var file in new[] { "PelsaTro.exe", "netstandard.dll", "UpdaterCommon.dll", "package.xml" })
                    Assert.True(File.Exists(Path.Combine(Reverts, folders[2], file)));
                // The 0004 folder backs up the 2.5.0 binaries that were installed before the 2.6.0
                // update.
                Assert.Equal("2.5.0", File.ReadAllText(Path.Combine(Reverts, folders[1], "Backup", "Binaries", "version.txt")));
            }
        }

        [Fact]
        public void ServerRevertRestoresTheBackedUpInstallationAndStartsIt()
        {
            using (var first = new Package())
            using (var second = new Package("2.6.0"))
            {
                first.Run("-safeserverupdate", "-DIR", first.Server);
                second.Run("-safeserverupdate", "-DIR", first.Server);
                // A file added after the backup must be gone after the revert, which shows that
                // the folder is replaced rather than merged.
                File.WriteAllText(Path.Combine(first.Server, "stray.txt"), "left by the update");

                // The revert runs the updater copy inside the 0001 rollback folder, not the
                // package's own copy.
                Assert.Equal(0, first.RunIn(Directory.GetDirectories(Reverts, "0001_*").Single(), "-serverrevert"));

                Assert.False(File.Exists(Path.Combine(first.Server, "stray.txt")));
                Assert.Equal("2.5.0", File.ReadAllText(Path.Combine(first.Server, "version.txt")));
                Assert.Equal("2.5.0", File.ReadAllText(Path.Combine(SysPaths.AppConfigsPath, "Server.SrvConf")));
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Brirarel"))
                    Assert.Equal("2.5.0", key.GetValue("Version"));
                Assert.Contains("reg import", first.Log);
                // The server start is not waited for, so the log is polled.
                first.AssertLogged("Lornelio.exe \n");

                // A folder with no backup to restore from reports the restore error, not the old-backup removal one.
                Assert.Equal(19, second.Run("-serverrevert"));
            }
        }

        [Fact]
        public void SafeServerUpdateRevertsAfterFailedInstallerAndFromCommonInstallerToleratesFailedBackup()
        {
            using (var first = new Package())
            using (var second = new Package("2.6.0"))
            {
                first.Run("-safeserverupdate", "-DIR", first.Server);
                // The server installer stub now fails; the updater reports the error, restarts the
                // old server and keeps no extra rollback folder for the failed attempt.
                second.Fail = "server installer";
                Assert.Equal((int)ExitCode.CentralUpdaterError, second.Run("-safeserverupdate", "-DIR", first.Server));
                Assert.Equal("11", File.ReadAllText(SysPaths.UpdaterExitCodeFilePath));
                second.AssertLogged("Lornelio.exe \n");
                Assert.Single(Directory.GetDirectories(Reverts));

                second.Fail = "";
                // Removing Common.dll makes the backup fail, which aborts a plain safe update;
                // with /COMMON the same state still updates, with autorun off and no port file
                // written.
                File.Delete(Path.Combine(first.Server, "Common.dll"));
                Assert.Equal((int)CasExitCodes.CreatingErrorBackup, second.Run("-safeserverupdate", "-DIR", first.Server));
                Assert.Equal(0, second.Run("-safeserverupdate", "-DIR", first.Server, "/COMMON"));
                Assert.Contains("/AUTORUNSERVER false", second.Log);
                Assert.False(File.Exists(Path.Combine(first.Server, "port")));
            }
        }
    }
}
