/*
 * Runs a server update in the three phases that CasWorker.Run calls. PrepareWork finds installers
 * next to this executable and, if the newest numbered revert folder holds a copy of this updater,
 * runs it with -serverbackup. DoWork stops running apps, deletes the port file, installs
 * prerequisites, runs the server installer and waits for the port file to return. AfterWork either
 * saves a copy of this updater and its XML metadata into a new numbered revert folder and prunes
 * old ones, or, on failure, runs the newest folder's copy with -serverrevert. Paths, language and
 * folder number found earlier feed later phases.
 */
using DorsaRel.Utils;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using UpdaterCommon;

namespace DorsaRel.CentralServerUpdate
{
    /// <summary>
    /// Holds state across the three phases on one instance; fields are filled as the phases run and
    /// are not cleared afterwards.
    /// </summary>
    internal class CasUpdater : CasWorker
    {
        /// <summary>
        /// Full path of the server installer found by SearchInstallers; null when no file name
        /// matched, which makes PrepareWork fail with ExitCode.Error.
        /// </summary>
        private string _serverInstallerFilePath;
        /// <summary>
        /// These optional paths are null when no file name matched, and each install step then
        /// returns without doing anything.
        /// </summary>
        private string _clientUpdaterFilePath;
        private string _aspNetRuntimeFilePath;
        private string _netDesktopRuntimeFilePath;
        /// <summary>
        /// This field and the next stay null when AppInfo's running flag is set, because
        /// SearchInstallers only looks them up otherwise.
        /// </summary>
        private string _guardantControlCenterFilePath;
        private string _guardantDriversFilePath;
        private string _postgresInstallerFilePath;
        /// <summary>
        /// Path to a PowerShell script rather than an installer; InstallPostgresqlIfNeed runs it
        /// through RunPowershellScript.
        /// </summary>
        private string _postgresMigratorFilePath;

        /// <summary>
        /// Used only when RabbitMqHelper.IsCrossServerMessagingEnabled is true in DoWork.
        /// </summary>
        private string _erlangInstallerFilePath;
        private string _rabbitmqInstallerFilePath;

        /// <summary>
        /// Set by MakeNewBackupFolder after a successful update; AfterWork's failure branch deletes
        /// this folder if it is set and exists.
        /// </summary>
        private string _newBackupFolderPath;
        /// <summary>
        /// Full path of the highest-numbered revert folder found in PrepareWork; AfterWork uses it
        /// both to number the next folder and to find the revert updater.
        /// </summary>
        private string _lastFolderInReverts;

        /// <summary>
        /// Empty means no language was passed; SetLanguage may then fill it from the installed
        /// server before the argument string is built.
        /// </summary>
        private string _language;
        /// <summary>
        /// Number of the backup folder to create; stays 1 when no earlier revert folder exists,
        /// which gives a name starting with 0001.
        /// </summary>
        private int _folderNumber = 1;

        /// <summary>
        /// Full paths of every file directly in the executable's folder, captured once by
        /// SearchInstallers and searched by GetInstallerFilePathOrDefault.
        /// </summary>
        private string[] _installerFiles;

        /// <summary>
        /// When true, several failure paths change: backup errors are ignored, a failed app stop
        /// returns RebootError instead of rebooting, the server is not autostarted and the port
        /// file is not awaited.
        /// </summary>
        private readonly bool _isRunFromCommonInstaller;
        private readonly string _installationPath;
        /// <summary>
        /// 3,600,000 ms, used as the limit for prerequisite installers and the PowerShell script.
        /// </summary>
        private readonly int _hourInstallationTimeoutMs = (int)TimeSpan.FromHours(1).TotalMilliseconds;
        /// <summary>
        /// Its reappearance after installation is taken as a sign the server started; built from
        /// SysPaths.InstallationPath, not from the constructor's installationPath argument.
        /// </summary>
        internal static string PortFilePath => SysPaths.InstallationPath + @"\port";

        /// <summary>
        /// Null arguments are rejected, while empty strings mean defaults: no /DIR switch and a
        /// language looked up later.
        /// </summary>
        public CasUpdater(
            IProcessService processService,
            IAppKiller appKiller,
            string installationPath = "",
            string language = "",
            bool isRunFromCommonInstaller = false) : base(processService, appKiller)
        {
            if (installationPath == null) throw new ArgumentNullException(nameof(installationPath));
            if (language == null) throw new ArgumentNullException(nameof(language));

            _installationPath = installationPath;
            _language = language;
            _isRunFromCommonInstaller = isRunFromCommonInstaller;

            Logger.WriteToLog($"The server update process has been launched." +
                                   $"Parameters: InstallationPath = \"{installationPath}\";" +
                                   $"language=\"{language}\"; " +
                                   $"isRunFromCommonInstaller=\"{isRunFromCommonInstaller}\" ");
        }

        /// <summary>
        /// Returns Error only when no server installer exists; a missing revert folder or backup
        /// updater is not an error, so a first install goes on with NoError.
        /// </summary>
        protected override int PrepareWork()
        {
            Logger.WriteToLog("Start searching for the installer.");
            SearchInstallers();

            if (string.IsNullOrEmpty(_serverInstallerFilePath))
            {
                Logger.LogError("Installer was not found");
                return (int)ExitCode.Error;
            }

            Logger.WriteToLog("Path to server install " + _serverInstallerFilePath);

            // Static lookup in CasWorker; null when the revert directory is missing or holds no
            // four-part folder names.
            var lastFolder = FindLastFolderInRevertsInternal();
            if (string.IsNullOrWhiteSpace(lastFolder))
            {
                Logger.WriteToLog("The last folder was not found.The backup update was not found.");
                return (int)ExitCode.NoError;
            }

            Logger.WriteToLog("The last folder is found. " + lastFolder);
            // Saved before the backup run so AfterWork can reuse it for numbering and reverting.
            _lastFolderInReverts = lastFolder;

            // The backup updater is the copy of this executable that MakeNewBackupFolder saved on
            // an earlier successful run.
            var updaterForBackupPath = Path.Combine(lastFolder, SysPaths.AppName);
            if (!File.Exists(updaterForBackupPath))
            {
                Logger.WriteToLog("The backup update was not found in the last folder.");
                return (int)ExitCode.NoError;
            }

            Logger.WriteToLog("Backup update found.Launch ...");

            // Any result other than NoError here makes Run stop before DoWork.
            return LaunchBackupUpdate(updaterForBackupPath, lastFolder);
        }

        /// <summary>
        /// Matches by substring against full paths, so a pattern can also match text in the
        /// directory part; when several files match, the first in Directory.GetFiles order wins.
        /// </summary>
        private void SearchInstallers()
        {
            // Must be filled before any GetInstallerFilePathOrDefault call, which reads this
            // array.
            _installerFiles = Directory.GetFiles(SysPaths.ExecutablePath, "*.*", SearchOption.TopDirectoryOnly);

            _clientUpdaterFilePath = GetInstallerFilePathOrDefault(ApplicationInstallers.ClientUpdate);
            _aspNetRuntimeFilePath = GetInstallerFilePathOrDefault(ApplicationInstallers.AspNetRuntime);
            _netDesktopRuntimeFilePath = GetInstallerFilePathOrDefault(ApplicationInstallers.NetDesktopRuntime);
            _postgresInstallerFilePath = GetInstallerFilePathOrDefault(ApplicationInstallers.Postgres);
            _postgresMigratorFilePath = GetInstallerFilePathOrDefault(ApplicationInstallers.PostgresUpgrader);
            _erlangInstallerFilePath = GetInstallerFilePathOrDefault(ApplicationInstallers.Erlang);
            _rabbitmqInstallerFilePath = GetInstallerFilePathOrDefault(ApplicationInstallers.Rabbitmq);

            // Guardant not needed at update process, let's skip install Guardant.
            if (!AppInfo.IsLornelioRunning)
            {
                _guardantDriversFilePath = GetInstallerFilePathOrDefault(ApplicationInstallers.GuardantDrivers);
                _guardantControlCenterFilePath = GetInstallerFilePathOrDefault(ApplicationInstallers.GuardantControlCenter);
            }

            // Either name pattern selects the server installer; without a match, PrepareWork
            // aborts.
            _serverInstallerFilePath =
                _installerFiles.FirstOrDefault(x => x.Contains("LornelioStandalone") || x.Contains("LornelioServer"));
        }

        /// <summary>
        /// Runs the previous updater with -serverbackup and a limit of DefaultTimeout / 20, which
        /// is 180,000 ms with the default hour. FileNotFoundError leads to deleting that folder but
        /// still counts as success; other failure codes and exceptions are returned unless
        /// _isRunFromCommonInstaller is true.
        /// </summary>
        private int LaunchBackupUpdate(string updaterForBackupPath, string lastFolder)
        {
            try
            {
                int backupResultCode = ProcessService.LaunchProgram(updaterForBackupPath, "-serverbackup",
                    true, DefaultTimeout / 20);

                // A FileNotFoundError result is read as a folder whose applications were never
                // installed.
                if (backupResultCode == (int)ExitCode.FileNotFoundError)
                {
                    Logger.WriteToLog("An old backup folder was found, the applications of which were not installed.Try to remove.");
                    try
                    {
                        // Deletion errors are only logged, and the method still reaches the
                        // NoError return.
                        Directory.Delete(lastFolder, true);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "An error when trying to remove the version of the backup of an unidentified application.");
                    }
                }
                else if (backupResultCode != (int)ExitCode.NoError)
                {
                    Logger.LogError("The backup update did not work out ...");

                    // Outside the common installer, the child's own exit code is passed straight
                    // back to Run.
                    if (!_isRunFromCommonInstaller)
                    {
                        return backupResultCode;
                    }

                    Logger.WriteToLog("Since the installer was launched from the common installer, ignore the error of creating a backup.");
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "An error during the launch of an update for a backup.");
                if (!_isRunFromCommonInstaller)
                {
                    // An exception maps to CentralUpdaterBackupError rather than to a child exit
                    // code.
                    return (int)ExitCode.CentralUpdaterBackupError;
                }
                Logger.WriteToLog("Since the installer was launched from the common installer, ignore the error of creating a backup.");
            }
            Logger.WriteToLog("The backup update worked out.");
            return (int)ExitCode.NoError;
        }

        /// <summary>
        /// Order matters: apps are stopped before anything is installed, the port file is deleted
        /// before the server installer runs so the later wait sees a fresh file, and SetLanguage
        /// runs before the argument string is composed. Failed client-update and prerequisite
        /// installer runs are only logged; only stopping apps, installing the server and waiting
        /// for the port file return an error code here.
        /// </summary>
        protected override int DoWork()
        {
            int exitCode;
            if (!TryKillAllApps(out exitCode))
            {
                return exitCode;
            }
            RemovePortFileIfNeed();

            Logger.WriteToLog("Setting up parameters for launching the installer.");
            SetLanguage();

            // Shared by the client updater and, with extra switches, the server installer.
            var argsLine = ComposeCommandLineArgumentsString();

            RunClientUpdateIfNeed(argsLine);

            InstallNetDesktopRuntimeIfNeed();
            InstallAspNetIfNeed();
            // Uses the same AppInfo flag that decided in SearchInstallers whether these installer
            // paths were looked up.
            if (!AppInfo.IsLornelioRunning)
            {
                InstallGuardantIfNeeded();
            }

            InstallPostgresqlIfNeed();

            // Erlang is installed before RabbitMQ, and both only when cross-server messaging is
            // enabled.
            if (RabbitMqHelper.IsCrossServerMessagingEnabled)
            {
                InstallErlangIfNeed();
                InstallRabbitmqIfNeed();
            }

            if (!TryInstallServer(argsLine, out exitCode))
            {
                return exitCode;
            }

            if (!TryWaitForPortFileIfNeed(out exitCode))
            {
                return exitCode;
            }

            return (int)ExitCode.NoError;
        }

        /// <summary>
        /// Treats NoError, ServerReboot, WithoutReboot and InterruptionError from the installer as
        /// success; any other code becomes CentralUpdaterError, which sends AfterWork into the
        /// revert branch.
        /// </summary>
        private bool TryInstallServer(string baseArgsLine, out int exitCode)
        {
            exitCode = (int)ExitCode.NoError;

            var argsLine = ComposeServerInstallerCommandLineArguments(baseArgsLine);
            Logger.WriteToLog("Run the installer. Options: " + argsLine + ".");
            // Directory.GetFiles returns paths that include the searched folder, so when that
            // folder path is absolute, Path.Combine returns the found path as it is.
            var pathToInstaller = Path.Combine(SysPaths.ExecutablePath, _serverInstallerFilePath);

            // Waits up to DefaultTimeout, one hour by default.
            var exitCodeResult = ProcessService.LaunchProgram(pathToInstaller, argsLine, true, DefaultTimeout);
            switch (exitCodeResult)
            {
                case (int)ExitCode.NoError:
                case (int)ExitCode.ServerReboot:
                case (int)ExitCode.WithoutReboot:
                case (int)ExitCode.InterruptionError:
                    Logger.WriteToLog("The installer has successfully worked.");
                    return true;
            }

            Logger.LogError("Mistake. The installer did not work. " + pathToInstaller);
            exitCode = (int)ExitCode.CentralUpdaterError;
            return false;
        }

        /// <summary>
        /// Skipped under the common installer, which passes /AUTORUNSERVER false, so no server
        /// start is expected. Otherwise polls every 500 ms until the port file exists or
        /// DefaultTimeout elapses; with the default 3,600,000 ms that is about 7,200 checks.
        /// </summary>
        private bool TryWaitForPortFileIfNeed(out int exitCode)
        {
            exitCode = (int)ExitCode.NoError;

            if (_isRunFromCommonInstaller)
            {
                Logger.WriteToLog("Launched from a Common installer - we do not expect the appearance of a file port.");
                return true;
            }

            Logger.WriteToLog("Waiting for the appearance of the file port " + PortFilePath + ". Timeout is 1 hour.");

            var currentTime = DateTime.Now;
            var isFileExists = false;
            while (!isFileExists && (DateTime.Now - currentTime).TotalMilliseconds < DefaultTimeout)
            {
                try
                {
                    // Exceptions during a poll are swallowed, so one failed check does not end the
                    // wait.
                    System.Threading.Thread.Sleep(500);
                    isFileExists = File.Exists(PortFilePath);
                }
                catch (Exception) { }
            }

            if (isFileExists)
            {
                return true;
            }

            Logger.LogError("They did not wait for the file port.");
            // ServerStartUpError makes AfterWork take the revert branch.
            exitCode = (int)ExitCode.ServerStartUpError;
            return false;

        }

        /// <summary>
        /// Example: base "/verysilent /skiplang" outside the common installer gives "/verysilent
        /// /skiplang /AUTORUNSERVER true /SkipLatinCheck=yes".
        /// </summary>
        private string ComposeServerInstallerCommandLineArguments(string clientUpdateArgsLine)
        {
            var autorunServer = " /AUTORUNSERVER";
            autorunServer += _isRunFromCommonInstaller ? " false" : " true";
            return clientUpdateArgsLine + autorunServer + " /SkipLatinCheck=yes";
        }

        private void InstallAspNetIfNeed()
        {
            InstallApplication(ApplicationInstallers.AspNetRuntime, _aspNetRuntimeFilePath);
        }

        private void InstallNetDesktopRuntimeIfNeed()
        {
            InstallApplication(ApplicationInstallers.NetDesktopRuntime, _netDesktopRuntimeFilePath);
        }

        /// <summary>
        /// Installs the PostgreSQL package only when the Version value under the postgresql-x64-16
        /// installation key is missing, then runs the upgrader script whether or not an install
        /// happened; script exceptions are logged and do not stop the update.
        /// </summary>
        private void InstallPostgresqlIfNeed()
        {
            const string regKeyPath = @"PostgreSQL\Installations\postgresql-x64-16";
            var regKeyFullPath = CommonTools.RegistryKey.RegistryKeyUtil.GetSoftwareKey(regKeyPath, CommonTools.RegistryKey.RegistryKeyLocation.Default);
            if ((string)WinRegistryHelper.ReadRegKeyValue(Microsoft.Win32.RegistryHive.LocalMachine, regKeyFullPath, "Version", Microsoft.Win32.RegistryView.Default) == null)
            {
                InstallApplication(ApplicationInstallers.Postgres, _postgresInstallerFilePath);
            }

            try
            {
                RunPowershellScript(ApplicationInstallers.PostgresUpgrader, _postgresMigratorFilePath);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to upgrade PostgreSQL");
            }
        }

        private void InstallErlangIfNeed()
        {
            InstallApplication(ApplicationInstallers.Erlang, _erlangInstallerFilePath);
        }

        /// <summary>
        /// Configuration runs after the install attempt even when the RabbitMQ installer path was
        /// not found or its install failed.
        /// </summary>
        private void InstallRabbitmqIfNeed()
        {
            InstallApplication(ApplicationInstallers.Rabbitmq, _rabbitmqInstallerFilePath);
            RabbitMqHelper.ConfigureRabbitMq(ProcessService);
        }

        /// <summary>
        /// Drivers are installed before the control center; each is skipped when its path is unset.
        /// </summary>
        private void InstallGuardantIfNeeded()
        {
            InstallApplication(ApplicationInstallers.GuardantDrivers, _guardantDriversFilePath);
            InstallApplication(ApplicationInstallers.GuardantControlCenter, _guardantControlCenterFilePath);
        }

        /// <summary>
        /// Runs only when a client updater file was found, with the same base arguments as the
        /// server installer; the same four exit codes count as success, and a failure is logged
        /// without stopping the update.
        /// </summary>
        private void RunClientUpdateIfNeed(string argsLine)
        {
            if (string.IsNullOrWhiteSpace(_clientUpdaterFilePath)) { return; }

            Logger.WriteToLog("Run ClientUpdate installer: " + _clientUpdaterFilePath + " with arguments " + argsLine);
            var path = Path.Combine(SysPaths.ExecutablePath, _clientUpdaterFilePath);
            var result = ProcessService.LaunchProgram(path, argsLine, true, DefaultTimeout);

            switch (result)
            {
                case (int)ExitCode.NoError:
                case (int)ExitCode.ServerReboot:
                case (int)ExitCode.WithoutReboot:
                case (int)ExitCode.InterruptionError:
                    Logger.WriteToLog("ClientUpdate successfully installed.");
                    return;
            }

            Logger.LogError($"ClientUpdate installation failed, exit code {result}");
        }

        /// <summary>
        /// Launches Windows PowerShell from the Windows folder with -ExecutionPolicy Bypass -File,
        /// the quoted script path and the package's install arguments. This overload returns a
        /// result with ExitCode, Output and ErrorOutput, which are only logged, so a failing script
        /// never fails the update.
        /// </summary>
        private void RunPowershellScript(PackageInstaller installer, string scriptPath)
        {
            if (string.IsNullOrEmpty(scriptPath))
            {
                return;
            }

            var windowsShell = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                @"System32\WindowsPowerShell\v1.0\powershell.exe");
            Logger.WriteToLog($"Run powershell script {scriptPath} with arguments {installer.InstallArguments}");
            var result = ProcessService.LaunchProgram(
                windowsShell,
                $"-ExecutionPolicy Bypass -File \"{scriptPath}\" {installer.InstallArguments}", _hourInstallationTimeoutMs);

            Logger.WriteToLog($"Exit code: {result.ExitCode}");
            if (!String.IsNullOrWhiteSpace(result.Output))
            {
                Logger.WriteToLog($@"Output:{Environment.NewLine}{result.Output}");
            }
            if (!String.IsNullOrWhiteSpace(result.ErrorOutput))
            {
                Logger.WriteToLog($@"Error:{Environment.NewLine}{result.ErrorOutput}");
            }
        }

        /// <summary>
        /// Does nothing for a null or empty path. A path whose extension is exactly ".msi"
        /// (case-sensitive) runs through msiexec /i with the quoted path before the arguments;
        /// other files run directly. Any result other than NoError is logged, never thrown or
        /// returned.
        /// </summary>
        private void InstallApplication(PackageInstaller installer, string installerFilePath)
        {
            if (string.IsNullOrEmpty(installerFilePath))
            {
                return;
            }

            Logger.WriteToLog("Run " + installer.Name + " installer: " + installerFilePath + " with arguments " + installer.InstallArguments);

            var fileName = installerFilePath;
            var arguments = installer.InstallArguments;
            if (Path.GetExtension(installerFilePath) == ".msi")
            {
                fileName = "msiexec";
                arguments = "/i \"" + installerFilePath + "\" " + installer.InstallArguments;
            }

            var result = ProcessService.LaunchProgram(fileName, arguments, true, _hourInstallationTimeoutMs);

            if (result == (int)ExitCode.NoError)
            {
                Logger.WriteToLog(installer.Name + " successfully installed.");
                return;
            }

            Logger.WriteToLog($"{installer.Name} installation failed, exit code {result}.");
        }

        /// <summary>
        /// Example: a non-blank installation path and language en give /verysilent
        /// /DIR="&lt;path&gt;" /LANG=en; with both blank the result is /verysilent /skiplang.
        /// </summary>
        private string ComposeCommandLineArgumentsString()
        {
            var dir = string.IsNullOrWhiteSpace(_installationPath)
                          ? string.Empty
                          : $"/DIR=\"{_installationPath}\"";

            var result = "/verysilent";

            if (!String.IsNullOrWhiteSpace(dir))
            {
                result += $" {dir}";
            }

            if (!string.IsNullOrWhiteSpace(_language))
            {
                result += $" /LANG={_language}";
            }
            else
            {
                result += $" /skiplang";
            }

            return result;
        }

        /// <summary>
        /// Fills _language only when none was passed in; if the lookup throws, _language stays
        /// empty and the arguments get /skiplang.
        /// </summary>
        private void SetLanguage()
        {
            if (!string.IsNullOrWhiteSpace(_language)) return;

            Logger.WriteToLog("The parameter identifying language was not set.");
            try
            {
                Logger.WriteToLog("Trying to determine the language of the installed application.");
                _language = LanguageProvider.GetServerLanguage();
            }
            catch (Exception e)
            {
                Logger.LogError(e, "An error when trying to determine the language of the installed application.");
            }
        }

        /// <summary>
        /// When KillAll fails under the common installer, returns RebootError, which Run returns
        /// without calling AfterWork; otherwise asks AppKiller to reboot with this process's
        /// command line and then still returns true.
        /// </summary>
        private bool TryKillAllApps(out int exitCode)
        {
            exitCode = (int)ExitCode.NoError;

            Logger.WriteToLog("Trying to stop everything related to Lornelio");
            if (!AppKiller.KillAll())
            {
                if (_isRunFromCommonInstaller)
                {
                    exitCode = (int)ExitCode.RebootError;
                    return false;
                }
                AppKiller.RebootMachine(Environment.CommandLine);
            }

            return true;
        }

        /// <summary>
        /// On a non-NoError code, deletes the new backup folder if one was recorded and exists,
        /// then runs the newest revert folder's updater with -serverrevert, adding /COMMON under
        /// the common installer, with the DefaultTimeout / 20 limit. Each failure in that branch is
        /// logged and returns without throwing. On success, saves this updater as the next revert
        /// folder and prunes older ones.
        /// </summary>
        protected override void AfterWork(int workExitCode)
        {
            Logger.WriteToLog($"The update returned the error code = {workExitCode}");

            if (workExitCode != (int)ExitCode.NoError)
            {
                Logger.WriteToLog("We went into the branch of a reversing.");

                if (string.IsNullOrWhiteSpace(_newBackupFolderPath))
                {
                    Logger.WriteToLog("The address of the new backup folder is empty.You need to delete anything.");
                }
                else if (!Directory.Exists(_newBackupFolderPath))
                {
                    Logger.LogError("The folders of the new backup do not exist.You need to delete anything.");
                }
                else
                {
                    try
                    {
                        Directory.Delete(_newBackupFolderPath, true);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "Error when removing the new backup folder " + _newBackupFolderPath);
                    }
                }

                if (string.IsNullOrWhiteSpace(_lastFolderInReverts))
                {
                    Logger.WriteToLog("The last folder was not found.The update for the reverse was not found.");
                    return;
                }

                var updaterForRevertPath = Path.Combine(_lastFolderInReverts, SysPaths.AppName);

                if (!File.Exists(updaterForRevertPath))
                {
                    Logger.LogError("The update for a reverse was not found in the last folder.");
                    return;
                }

                Logger.WriteToLog("Apdeter for a reverse found.Launch ...");

                try
                {
                    var args = "-serverrevert";
                    if (_isRunFromCommonInstaller)
                    {
                        args = $"{args} /COMMON";
                    }

                    if (ProcessService.LaunchProgram(updaterForRevertPath, args, true,
                            DefaultTimeout / 20) != (int)ExitCode.NoError)
                    {
                        Logger.LogError("The update for a reverse did not work out ...");
                        return;
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "An error during the launch of an update for a reverse.");
                    return;
                }
                Logger.WriteToLog("The update for the reverse worked.");
            }
            else
            {
                Logger.WriteToLog("We create a new folder and drive ourselves there.");
                MakeNewBackupFolder();

                Logger.WriteToLog("Try to remove the old folders if they persist.");
                // _folderNumber now holds the new folder's number, so pruning keeps it and the two
                // numbers below it.
                RemoveOldVersionedRevertFolders(_folderNumber);
            }
        }

        /// <summary>
        /// Copies this updater's executable, netstandard.dll, the assembly at
        /// AssemblyInfo.AssemblyPath and all top-level XML metadata into a new folder under
        /// SysPaths.RevertVersionInstallerPath; later PrepareWork and AfterWork runs launch that
        /// copy.
        /// </summary>
        private void MakeNewBackupFolder()
        {
            // We take the name of the last folder and its number with the reversal versions.
            // We form a new number as the last + 1.
            // If the last folder is absent - then this is the first version.

            if (!string.IsNullOrWhiteSpace(_lastFolderInReverts))
            {
                // Throws if the last folder's first part is not an integer; that exception leaves
                // AfterWork, and Run returns CentralUpdaterErrorFinishing.
                var oldNumber = GetNumberOfVersionedRevertFolder(_lastFolderInReverts);
                _folderNumber = oldNumber + 1;
            }
            else
            {
                Logger.WriteToLog("The new folder will be the first, since there is no last folder.");
            }

            try
            {
                // The version comes from the first XML metadata file next to this executable; if
                // reading it throws, the error is logged and _newBackupFolderPath keeps its
                // earlier value.
                _newBackupFolderPath = Path.Combine(SysPaths.RevertVersionInstallerPath,
                    GetVersionedRevertFolderNameByNumber(_folderNumber, TryGetVersionFromMetaFiles(SysPaths.ExecutablePath)));
            }
            catch (Exception e)
            {
                Logger.LogError(e, "There was an error when calculating a name for a new version of the rollback.");
            }

            try
            {
                Logger.WriteToLog("We create a folder " + _newBackupFolderPath + ".");
                Directory.CreateDirectory(_newBackupFolderPath);

                // File.Copy does not overwrite, so an existing target file throws and is logged by
                // the catch below.
                File.Copy(SysPaths.ExecutablePathWithName, Path.Combine(_newBackupFolderPath, SysPaths.AppName));
                File.Copy(SysPaths.NetStandardAssemblyPathWithName, Path.Combine(_newBackupFolderPath, "netstandard.dll"));
                File.Copy(AssemblyInfo.AssemblyPath, Path.Combine(_newBackupFolderPath, Path.GetFileName(AssemblyInfo.AssemblyPath)));

                Logger.WriteToLog($"Successfully created a folder with a number {_folderNumber} through {_newBackupFolderPath}, and drove themselves there.");

                CopyMetaFilesFromTo(SysPaths.ExecutablePath, _newBackupFolderPath);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "An error occurred while trying to create a new version for a reverse on the way '" + _newBackupFolderPath +
                                        $"'.Or copy CAS updater from {SysPaths.ExecutablePathWithName} in " + Path.Combine(_newBackupFolderPath ?? string.Empty, SysPaths.AppName));
            }
        }

        /// <summary>
        /// Reads the value of the root's first Version child in the first top-level XML file, in
        /// Directory.GetFiles order. No XML file throws directly; any other failure is wrapped in
        /// an exception naming the file.
        /// </summary>
        private string TryGetVersionFromMetaFiles(string searchPath)
        {
            var metaFilePaths = Directory.GetFiles(searchPath, "*.xml", SearchOption.TopDirectoryOnly);
            if (metaFilePaths.Length < 1)
            {
                throw new Exception("It was not possible to find a metadata file to determine the installed version.");
            }

            var firstFilePath = metaFilePaths.First();
            try
            {
                // The true argument lets StreamReader detect the encoding from a byte order mark.
                using (var reader = new StreamReader(firstFilePath, true))
                {
                    var meta = XDocument.Load(reader);
                    if (meta.Root == null)
                    {
                        throw new Exception("The wrong format of the XML metadata file.");
                    }

                    var versionElement = meta.Root.Elements("Version").FirstOrDefault();

                    if (versionElement == null)
                    {
                        throw new Exception("The wrong format of the XML metadata file. Required attribute not found.");
                    }

                    return versionElement.Value;
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error when extracting a version from a metadata file '" + firstFilePath + "'.", e);
            }
        }

        /// <summary>
        /// Deletes every subfolder whose name lacks four underscore-separated parts, and numbered
        /// folders more than two below currentNumber. Example: currentNumber 5 deletes 0002 (5 - 2
        /// = 3) and keeps 0003, 0004 and 0005. A folder whose first part does not parse is logged
        /// and kept, since the exception is caught per folder.
        /// </summary>
        private void RemoveOldVersionedRevertFolders(int currentNumber)
        {
            var listOfFolders = Directory.GetDirectories(SysPaths.RevertVersionInstallerPath);
            foreach (var folder in listOfFolders)
            {
                try
                {
                    if (IsVersionedRevertFolderInternal(folder))
                    {
                        var oldFolderNumber = GetNumberOfVersionedRevertFolder(folder);
                        if (currentNumber - oldFolderNumber > 2)
                        {
                            Directory.Delete(folder, true);
                            Logger.WriteToLog("Removing the folder '" + folder + "'");
                        }
                    }
                    else
                    {
                        Directory.Delete(folder, true);
                        Logger.WriteToLog("Removing the folder '" + folder + "'");
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "Error when processing a version of the removal folder '" + folder + "'.");
                }
            }
        }

        /// <summary>
        /// Copies each top-level XML file into toPath without overwriting; a copy failure throws to
        /// the caller, where MakeNewBackupFolder logs it. When there are no XML files, it only logs
        /// an error.
        /// </summary>
        private void CopyMetaFilesFromTo(string fromPath, string toPath)
        {
            var files = Directory.GetFiles(fromPath, "*.xml", SearchOption.TopDirectoryOnly);
            if (files.Length > 0)
            {
                Logger.WriteToLog($"Metadata on path {fromPath}. Copy them in {toPath}.");
            }
            else
            {
                Logger.LogError($"Metadata files were not found in path: {fromPath}.");
                return;
            }

            foreach (var file in files)
            {
                if (string.IsNullOrWhiteSpace(file))
                {
                    continue;
                }

                var destPath = Path.Combine(toPath, Path.GetFileName(file));
                Logger.WriteToLog($"Copy a metadata file {file} in {destPath}.");
                File.Copy(file, destPath);
            }

            Logger.WriteToLog("The metadata is successfully copied.");
        }

        /// <summary>
        /// Skipped when SysPaths.InstallationPath is blank. A delete failure is rethrown wrapped,
        /// so it escapes DoWork and Run returns CentralUpdaterErrorApply without calling AfterWork.
        /// </summary>
        private void RemovePortFileIfNeed()
        {
            if (string.IsNullOrWhiteSpace(SysPaths.InstallationPath)) { return; }

            if (!File.Exists(PortFilePath))
            {
                Logger.WriteToLog("Port File was not found to delete along the way " + PortFilePath + ".");
                return;
            }

            try
            {
                File.Delete(PortFilePath);
                Logger.WriteToLog("Port file " + PortFilePath + " Removed.");
            }
            catch (Exception e)
            {
                throw new Exception("An error when trying to delete the port file.", e);
            }
        }

        /// <summary>
        /// Returns the first captured file whose full path contains the package's PatternName, or
        /// null; both outcomes are logged.
        /// </summary>
        private string GetInstallerFilePathOrDefault(PackageInstaller packageInstaller)
        {
            var installerPath = _installerFiles.FirstOrDefault(x => x.Contains(packageInstaller.PatternName));

            if (!string.IsNullOrEmpty(installerPath))
            {
                Logger.WriteToLog($"{packageInstaller.Name} installer found: {installerPath}");
            }
            else
            {
                Logger.WriteToLog($"{packageInstaller.Name} installer was not found!");
            }

            return installerPath;
        }
    }
}
