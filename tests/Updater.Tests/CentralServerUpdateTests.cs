using System;
using System.IO;
using System.Linq;
using DorsaRel;
using DorsaRel.CentralServerUpdate;
using Xunit;

namespace Updater.Tests
{
    public class CentralServerUpdateTests
    {
        [Fact]
        public void ServerBackupWithNothingInstalledReportsAppIsNotInstalled()
        {
            var started = DateTime.Now.AddSeconds(-1);
            using (var package = new Package())
            {
                Assert.Equal((int)CasExitCodes.AppIsNotInstalled, package.Run("-serverbackup"));
            }

            Assert.Equal("15", File.ReadAllText(SysPaths.UpdaterExitCodeFilePath));
            var log = Directory.GetFiles(Path.Combine(SysPaths.CommonApplicationDataPath, "Lornelio", "Logs_DorsaRel"),
                    "DorsaRel-serverbackup_Log.txt", SearchOption.AllDirectories)
                .Where(f => File.GetLastWriteTime(f) >= started).Select(File.ReadAllText);
            Assert.Contains(log, text => text.Contains("Program is not installed. Backup will not be created."));
        }

        [Fact]
        public void FactoryPicksWorkerFromFirstSwitchInAnyCase()
        {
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
            Assert.Null(CasWorker.FindLastFolderInReverts());

            foreach (var name in new[] { "0009_2.1_2026-1-1_1-1-1", "0010_2.2_2026-1-2_1-1-1", "0011_not_versioned", "0002_1.0_2025-1-1_1-1-1" })
                Directory.CreateDirectory(Path.Combine(root, name));

            Assert.Equal(Path.Combine(root, "0010_2.2_2026-1-2_1-1-1"), CasWorker.FindLastFolderInReverts());
            Directory.Delete(root, true);
        }
    }
}
