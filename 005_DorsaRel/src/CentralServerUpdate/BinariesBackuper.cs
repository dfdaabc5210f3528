/*
 * Copies files between an installation directory, fixed at construction, and a backup directory
 * through FileSystem.CopyFiles, in either direction, logging each copy. Each method returns the
 * full paths of the files then found at the top level of the target directory, so the result can
 * be written to a log.
 */
using System;
using System.IO;
using UpdaterCommon;
using System.Linq;
using DorsaRel.Utils;

namespace DorsaRel.CentralServerUpdate
{
    class BinariesBackuper
    {
        private readonly string _installationPath;

        public BinariesBackuper(string installationPath)
        {
            _installationPath = installationPath;
        }

        public string BackupBinaries(string outputDirectoryPath)
        {
            Logger.WriteToLog("Copying binaries from " + _installationPath + " to " + outputDirectoryPath + ".");
            FileSystem.CopyFiles(_installationPath, outputDirectoryPath);
            var copiedFilesDirInfo = new DirectoryInfo(outputDirectoryPath);
            // The listing covers every file now in the target, including older ones. For a.dll and
            // b.dll the result is a newline, the a.dll path, a newline and the b.dll path. An
            // empty directory gives an empty string.
            return copiedFilesDirInfo.EnumerateFiles().Select(info => info.FullName).Aggregate(string.Empty, (s, s1) => s + Environment.NewLine + s1);
        }

        public string RestoreBackupBinaries(string backupBinariesDirectory)
        {
            Logger.WriteToLog("Restoring binaries from " + backupBinariesDirectory + " to " + _installationPath + ".");
            FileSystem.CopyFiles(backupBinariesDirectory, _installationPath);
            var restoredFilesDirInfo = new DirectoryInfo(_installationPath);
            return restoredFilesDirInfo.EnumerateFiles().Select(info => info.FullName).Aggregate(string.Empty, (s, s1) => s + Environment.NewLine + s1);
        }
    }
}
