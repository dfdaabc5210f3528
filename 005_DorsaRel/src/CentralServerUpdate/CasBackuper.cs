/*
 * Creates a backup of an installed version before an update and leaves a batch file that rolls it
 * back. PrepareWork refuses when no installation path is set or the installed Common.dll is older
 * than 2.3, and it deletes any earlier backup folder. DoWork creates the backup folders, then
 * saves binaries, configs, registry and shortcuts in that order through separate backuper classes.
 * AfterWork writes RunRevert.bat only when the work returned Success. _installedPath is set in
 * PrepareWork and read by DoWork, and each step turns its failure into a CasExitCodes value
 * instead of letting the exception escape.
 */
using System;
using System.IO;
using UpdaterCommon;

namespace DorsaRel.CentralServerUpdate
{
    internal class CasBackuper : CasWorker
    {
        /// <summary>
        /// Copy of SysPaths.InstallationPath taken in PrepareWork; it is null until then, and
        /// DoWork uses it as the source folder for the binaries backup.
        /// </summary>
        private string _installedPath;

        public CasBackuper(IProcessService processService, IAppKiller appKiller) : base(processService, appKiller)
        {
            Logger.WriteToLog("Backup process is launched.");
        }

        protected override int PrepareWork()
        {
            if (string.IsNullOrWhiteSpace(SysPaths.InstallationPath))
            {
                Logger.WriteToLog("Program is not installed. Backup will not be created.");
                return (int) CasExitCodes.AppIsNotInstalled;
            }

            // Stored so DoWork backs up the same folder that was version-checked here.
            _installedPath = SysPaths.InstallationPath;

            if (!CheckBinariesVersion(_installedPath))
            {
                Logger.WriteToLog("The version of the installed binaries is less than 2.3. Backup will not be created.");
                return (int) CasExitCodes.CreatingErrorBackup;
            }

            // Any previous backup is removed whole, so the new backup never mixes files of two
            // versions; if removal fails, the method stops with BackupError rather than
            // CreatingErrorBackup.
            if (Directory.Exists(BackupFolderName))
            {
                try
                {
                    Directory.Delete(BackupFolderName, true);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Error trying to remove the old backup.");
                    return (int) CasExitCodes.BackupError;
                }
            }

            return (int) CasExitCodes.Success;
        }

        protected override int DoWork()
        {
            Logger.WriteToLog("Creating backup.");
            try
            {
                Logger.WriteToLog("Creating folders for backup");
                // CreateDirectory does nothing for a folder that already exists, so only failures
                // such as access errors reach the catch.
                Directory.CreateDirectory(BackupFolderName);
                Directory.CreateDirectory(BackupBinariesFolderName);
                Directory.CreateDirectory(BackupRegistryFolderName);
                Directory.CreateDirectory(BackupShortcutsFolderName);
                Directory.CreateDirectory(BackupConfigsFolderName);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to create folders for backup.");
                return (int) CasExitCodes.CreatingErrorBackup;
            }

            // Each part has its own try so the log names the part that failed; the first failure
            // returns CreatingErrorBackup at once, skips the later parts and leaves a partial
            // backup on disk.
            var binariesBackuper = new BinariesBackuper(_installedPath);
            try
            {
                Logger.WriteToLog("Binaries backup");
                var fileList = binariesBackuper.BackupBinaries(BackupBinariesFolderName);
                Logger.WriteToLog($"File list:{Environment.NewLine}{fileList}");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error creating a binaries backup.");
                return (int) CasExitCodes.CreatingErrorBackup;
            }

            var configsBackuper = new ConfigsBackuper();
            try
            {
                Logger.WriteToLog("Config backup");
                var fileList = configsBackuper.BackupConfigs(BackupConfigsFolderName);
                Logger.WriteToLog($"File list:{Environment.NewLine}{fileList}");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error creating a config backup");
                return (int) CasExitCodes.CreatingErrorBackup;
            }

            // Unlike the other parts, the registry backup returns no file list, so nothing is
            // logged after it.
            var registryBackuper = new RegistryBackuper(ProcessService);
            try
            {
                Logger.WriteToLog("Registry backup");
                registryBackuper.BackupRegistry(BackupRegistryFolderName);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error creating a registry backup.");
                return (int) CasExitCodes.CreatingErrorBackup;
            }

            var shortcutBackuper = new ShortcutsBackuper();
            try
            {
                Logger.WriteToLog("Shortcuts backup");
                var fileList = shortcutBackuper.BackupShortcuts(BackupShortcutsFolderName);
                Logger.WriteToLog($"File list:{Environment.NewLine}{fileList}");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error creating a shortcuts backup.");
                return (int) CasExitCodes.CreatingErrorBackup;
            }

            Logger.WriteToLog("Backup created on path - " + BackupFolderName);

            return (int) CasExitCodes.Success;
        }

        protected override void AfterWork(int workExitCode)
        {
            // A revert script is offered only for a complete backup; on any other exit code no
            // script is written and an earlier one is left in place.
            if (workExitCode != (int) CasExitCodes.Success)
                return;

            var revertScriptPath = Path.Combine(SysPaths.ExecutablePath, "RunRevert.bat");

            try
            {
                Logger.WriteToLog($"Trying to create revert shortcut on path {revertScriptPath}.");

                if (File.Exists(revertScriptPath))
                {
                    Logger.WriteToLog("Found old shortcut, trying to remove it.");
                    File.Delete(revertScriptPath);
                }

                using (var sw = File.CreateText(revertScriptPath))
                {
                    // %~dp0 switches to the folder of the batch file, and /d to its drive, so the
                    // relative AppName resolves next to it whatever the caller's working directory.
                    sw.WriteLine("cd /d %~dp0");
                    sw.WriteLine("call " + SysPaths.AppName + " -serverrevert");
                }

                // The existence check after writing only changes the log message; errors while
                // writing go to the catch, which logs them, and the exit code stays as it was
                // because this method returns nothing.
                if (File.Exists(revertScriptPath))
                    Logger.WriteToLog("The shortcut has been successfully created.");
                else
                    Logger.LogError("Shortcut is not created for an unknown reason.");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to create a shortcut for rollback.");
            }
        }

        private bool CheckBinariesVersion(string installedPath)
        {
            Logger.WriteToLog($"Now the version of the installed binaries on the way will be checked {installedPath}.");
            try
            {
                var dllPath = Path.Combine(installedPath, "Common.dll");
                if (!File.Exists(dllPath))
                    throw new Exception(
                        "Not found DLL Common on the installation path of the application.Could not determine the version.");

                var dllVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(dllPath);
                Logger.WriteToLog($"Version of the installed binary {dllVersion.FileVersion}");

                // Accepts major 2 with minor 3 or higher, or any major above 2: 2.2 gives false,
                // 2.3 and 2.10 give true, 3.0 gives true, 1.9 gives false. A missing DLL or
                // unreadable version info throws into the catch and also yields false.
                return (dllVersion.FileMajorPart == 2 && dllVersion.FileMinorPart >= 3) || dllVersion.FileMajorPart > 2;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "An error occurred when checking the version of installed binaries.");
                return false;
            }
        }
    }
}
