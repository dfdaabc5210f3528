/*
 * Rolls an installation back to the state saved by the backup and restarts the application.
 * PrepareWork stops the running applications and empties the installation folder; if they cannot
 * be stopped, it returns ManualRebootNecessary or calls RebootMachine. DoWork restores registry,
 * shortcuts, binaries and configs in that order. AfterWork runs only after Success: it launches
 * the application with retries and deletes the newer versioned revert folders. Registry and
 * shortcut restore failures are only logged, while binary or config failures set
 * RestoreBackupError and let the remaining steps run. The installation path is read from SysPaths
 * at each use, so steps after the registry restore see the value it gives at that time.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using CommonTools.RegistryKey;
using DorsaRel.Utils;
using UpdaterCommon;

namespace DorsaRel.CentralServerUpdate
{
    internal class CasReverter : CasWorker
    {
        /// <summary>
        /// When true, a failed kill ends PrepareWork with ManualRebootNecessary instead of calling
        /// RebootMachine.
        /// </summary>
        private readonly bool _isRunFromCommonInstaller;

        public CasReverter(IProcessService processService, IAppKiller appKiller, bool isRunFromCommonInstaller)
            : base(processService, appKiller)
        {
            _isRunFromCommonInstaller = isRunFromCommonInstaller;
        }

        protected override int PrepareWork()
        {
            Logger.WriteToLog("Killing applications");
            if (!AppKiller.KillAll())
            {
                if (_isRunFromCommonInstaller)
                    return (int) CasExitCodes.ManualRebootNecessary;

                // The current command line is passed along; if RebootMachine returns, execution
                // goes on to clear the folder and reports Success.
                AppKiller.RebootMachine(Environment.CommandLine);
            }

            // Failures here are logged inside TryClearInstallationFolder and never change the exit
            // code.
            TryClearInstallationFolder();
            return (int) CasExitCodes.Success;
        }

        protected override int DoWork()
        {
            Logger.WriteToLog("Recovering backup");

            // Starts as Success and can only change to RestoreBackupError, so every restore step
            // runs whatever happened before it.
            var exitCode = (int) CasExitCodes.Success;

            var registryBackuper = new RegistryBackuper(ProcessService);
            try
            {
                Logger.WriteToLog("Trying to restore registry from the backup");
                // A failure here is only logged and does not affect the exit code.
                registryBackuper.RestoreRegistryFromBackup(BackupRegistryFolderName);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error recovering registry backup.");
            }

            LogRegistry();

            // The folder is cleared a second time, now using the installation path as SysPaths
            // reports it after the registry restore.
            TryClearInstallationFolder();

            var shortcutsBackuper = new ShortcutsBackuper();
            try
            {
                Logger.WriteToLog("Trying to restore shortcuts from backup");
                var shortcuts = shortcutsBackuper.RestoreBackupShortcuts(BackupShortcutsFolderName);
                Logger.WriteToLog($"Restored shortcuts:{Environment.NewLine}{shortcuts}");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error recovering shortcuts from backup.");
            }

            // Applications are killed again before binaries are copied back; the result is
            // ignored, so a failed kill shows up only if the binaries restore then throws.
            AppKiller.KillAll();

            // SysPaths.InstallationPath is read at this point, after the registry restore; unlike
            // in the backup, no blank check is made before it is passed to BinariesBackuper.
            var binariesBackuper = new BinariesBackuper(SysPaths.InstallationPath);
            try
            {
                Logger.WriteToLog("Trying to restore binaries from backup");
                var restoredFiles = binariesBackuper.RestoreBackupBinaries(BackupBinariesFolderName);
                Logger.WriteToLog($"Restored files:{Environment.NewLine}{restoredFiles}");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error while restoring binaries from backup.");
                exitCode = (int) CasExitCodes.RestoreBackupError;
            }

            var configsBackuper = new ConfigsBackuper();
            try
            {
                Logger.WriteToLog("Trying to restore configs from backup");
                var restoredConfigs = configsBackuper.RestoreConfigsFromBackup(BackupConfigsFolderName);
                Logger.WriteToLog($"Restored files:{Environment.NewLine}{restoredConfigs}");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error recovering configs from backup.");
                exitCode = (int) CasExitCodes.RestoreBackupError;
            }

            return exitCode;
        }

        protected override void AfterWork(int workExitCode)
        {
            // Each of the two steps below has its own try, so a launch failure does not stop the
            // folder cleanup.
            if (workExitCode != (int) CasExitCodes.Success)
                return;

            try
            {
                RunLornelio();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "An error occurred while trying to start the application.");
            }

            try
            {
                RemoveOlderFoldersIfNeed();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "An error occurred while trying to remove older folders after rollback.");
            }
        }

        /// <summary>
        /// Deletes versioned rollback folders numbered higher than the one this process runs from,
        /// those of the versions reverted from, so the current folder is never among them. Folders
        /// not in the versioned format are skipped.
        /// </summary>
        private void RemoveOlderFoldersIfNeed()
        {
            Logger.WriteToLog("Trying to remove old versions from revert folders.");

            var revertDir = SysPaths.RevertVersionInstallerPath;
            // Both checks throw, and AfterWork catches and logs the exception.
            if (string.IsNullOrWhiteSpace(revertDir) || !Directory.Exists(revertDir))
                throw new Exception("Not found a folder with .");

            var executivePath = SysPaths.ExecutablePath;
            if (!IsVersionedRevertFolderInternal(executivePath))
                throw new Exception("The current executive folder is not a valid rollback folder.");
            Logger.WriteToLog($"Current Version Folder {executivePath}.");

            // Candidates are collected first and deleted afterwards; a Delete that throws stops
            // the loop, so folders already deleted stay gone and the rest remain in place.
            var looseDirs = Directory.GetDirectories(revertDir);
            var oldDirs = new List<string>();
            foreach (var looseDir in looseDirs)
            {
                if (!IsVersionedRevertFolderInternal(looseDir))
                    continue;

                if (IsVersionedFolderNewerInternal(looseDir, executivePath))
                    oldDirs.Add(looseDir);
            }

            if (oldDirs.Count < 1)
            {
                Logger.WriteToLog("Old folders were not found.");
                return;
            }

            Logger.WriteToLog("The following old folders are found:");
            foreach (var oldDir in oldDirs)
            {
                Logger.WriteToLog(oldDir);
            }

            Logger.WriteToLog("Trying to remove them.");
            foreach (var oldDir in oldDirs)
            {
                Directory.Delete(oldDir, true);
            }

            Logger.WriteToLog("Removal has passed successfully.");
        }

        private void RunLornelio()
        {
            // Up to 5 attempts with a 10-second pause after each failure but the last, so at most
            // 40 seconds of waiting besides the launches; 60000 ms is passed to each LaunchProgram
            // call.
            const int maxAttempts = 5;
            const int sleepTimeInSec = 10;
            const int oneMinuteInMsec = 60000;

            for (var attempt = 0; attempt < maxAttempts; attempt++)
            {
                Logger.WriteToLog(
                    $"Trying to start the application. Attempt number {attempt + 1}.");
                // The path is read again on each attempt; a blank path throws outside the inner
                // try and ends all attempts at once.
                var installationPath = SysPaths.InstallationPath;
                if (string.IsNullOrWhiteSpace(installationPath))
                    throw new Exception("No installation folder in the registry is not found to start the application.");

                var serverExecutablePath = Path.Combine(installationPath, "LornelioStatusInfo.exe");
                var standaloneExecutablePath = Path.Combine(installationPath, "Lornelio.exe");

                try
                {
                    // Lornelio.exe marks a standalone install and is checked first. Otherwise, if
                    // LornelioStatusInfo.exe exists, the service is started and then the status
                    // app.
                    if (File.Exists(standaloneExecutablePath))
                    {
                        // Any non-zero result from LaunchProgram counts as a failed attempt.
                        if (ProcessService.LaunchProgram(standaloneExecutablePath, string.Empty, false, oneMinuteInMsec) != 0)
                            throw new Exception("Failed to launch Standalone.");
                    }
                    else if (File.Exists(serverExecutablePath))
                    {
                        // trying to start lornelio service if it's server
                        if (!ProcessService.LaunchManagedProgram("sc", " start LornelioServer", true))
                            throw new Exception("Failed to start the service.");
                        // trying to start server
                        if (ProcessService.LaunchProgram(serverExecutablePath, string.Empty, false, oneMinuteInMsec) != 0)
                            throw new Exception("Failed to start the server.");
                    }
                    else
                    {
                        throw new Exception("No application for running after revering is found.");
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Attempt to start the application - failure. Cause:");

                    // Example: failures on attempts 1 to 4 each sleep 10 s; a fifth failure logs
                    // that the limit was reached instead of sleeping.
                    if (attempt < maxAttempts - 1)
                    {
                        Logger.WriteToLog($"Waiting for {sleepTimeInSec} seconds.");
                        Thread.Sleep(sleepTimeInSec * 1000);
                    }
                    else
                        Logger.LogError("Number of attempts to start the application is exceeded.");

                    continue;
                }

                // success
                break;
            }
        }

        private void TryClearInstallationFolder()
        {
            // A blank path means there is nothing to clear; errors from ClearDirectory are logged
            // and swallowed, so callers never see them.
            if (string.IsNullOrWhiteSpace(SysPaths.InstallationPath))
            {
                Logger.WriteToLog("The installation folder is not found. There is nothing to clean.");
                return;
            }

            try
            {
                Logger.WriteToLog($"Pure folder {SysPaths.InstallationPath}.");
                FileSystem.ClearDirectory(SysPaths.InstallationPath);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error during the cleaning of the last installation folder.");
            }
        }

        private void LogRegistry()
        {
            Logger.WriteToLog("Logging the restored registry branches.");

            // Logs the brand key under both HKCU and HKLM, plus the HKLM Run, Uninstall and Server
            // service keys, so the restored registry state appears in the log.
            var registryLogger = new RegistryLogger();
            registryLogger.LogRegistryHkcuBranch(RegistryKeyUtil.GetSimpleBrandKey());
            registryLogger.LogRegistryHklmBranch(RegistryKeyUtil.GetSimpleBrandKey());
            registryLogger.LogRegistryHklmBranch(RegistryKeyUtil.GetWindowsRunKey());
            registryLogger.LogRegistryHklmBranch(RegistryKeyUtil.GetWindowsUninstallKey());
            registryLogger.LogRegistryHklmBranch(RegistryKeyUtil.GetControlSetServicesKey("Server"));
        }
    }
}
