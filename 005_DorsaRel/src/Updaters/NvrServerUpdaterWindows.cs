/*
 * Runs the Windows-specific part of the NVR server update. It checks the OS version, then installs
 * or updates runtimes and bundled packages found in UpdaterPath. It records the client update
 * package in the registry and can restart Windows or schedule itself to run again after a reboot.
 * The protected overrides are the entry points, and they share ProcessService, UpdaterPath,
 * Destinationfolder and Args from the base class. Most steps catch and log their own exceptions,
 * so one failed package does not stop the ones after it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using CommonTools.RegistryKey;
using DorsaRel.Utils;
using Microsoft.Win32;
using UpdaterCommon;
using UpdaterCommon.Updaters;
using static UpdaterCommon.ApplicationInstallers;
using Application = System.Windows.Forms.Application;
using Logger = UpdaterCommon.Logger;
using File = System.IO.File;
using System.Security.AccessControl;

namespace DorsaRel.Updaters
{
    public class NvrServerUpdaterWindows : NvrServerUpdater
    {
        /// <summary>
        /// The same key path is written in both HKLM and HKCU by the two registry update methods.
        /// </summary>
        private static readonly string ClientUpdateRegistryKeyPath = RegistryKeyUtil.GetComplexBrandKey(
            @"ClientUpdate",
            RegistryKeyLocation.Default,
            RegistryKeyLocationMode.Software
        );

        /// <summary>
        /// One hour, used as the timeout for installers and for PowerShell scripts run by
        /// RunPowershellScript.
        /// </summary>
        private static readonly int InstallationTimeoutMs = (int)TimeSpan.FromHours(1).TotalMilliseconds;

        private const string ClientAutoUpdatePackagePathRegParameter = "Path";
        /// <summary>
        /// Also used as the value name read from the PostgreSQL installation key in
        /// TryInstallPostgres.
        /// </summary>
        private const string ClientAutoUpdatePackageVersionRegParameter = "Version";
        /// <summary>
        /// Subfolder of Destinationfolder that must exist before any client update value is
        /// written.
        /// </summary>
        private const string ClientUpdateSubFolderName = "LornelioClientUpdate";

        /// <summary>
        /// While this is false, PlatformSpecificRebootOsIfRequired returns without doing anything.
        /// </summary>
        private bool _rebootWindowsAfterNetFrameworkInstall;

        public NvrServerUpdaterWindows(string[] args, IProcessService processServiceWindows) : base(args, processServiceWindows)
        {
        }

        /// <summary>
        /// Returns false on Windows older than 7 SP1 and logs the full version string; no update
        /// step should follow then.
        /// </summary>
        protected override bool IsOsSupported()
        {
            if (!IsOsVersionWindows7Sp1OrAbove())
            {
                Logger.WriteToLog("The current version of the OS is not supported. " + Environment.OSVersion.VersionString);
                return false;
            }

            Logger.WriteToLog("Run the NVR update");
            return true;
        }

        /// <summary>
        /// Runtimes come first, then the player, the control centre, PostgreSQL and, only when
        /// cross-server messaging is enabled, Erlang and then RabbitMQ, which runs on Erlang. The
        /// monitoring agent is reinstalled last. The PostgreSQL registry read and the RabbitMQ
        /// configuration are not wrapped in a try, so an exception from either one ends this
        /// method.
        /// </summary>
        protected override void PlatformSpecificUpdate()
        {
            TryUpdateAspNetCoreRuntime();
            TryUpdateWindowsDesktopRuntime();

            TryUpdateLornelioPlayer();

            // The control centre installer is skipped while Lornelio is running.
            if (!AppInfo.IsLornelioRunning)
                TryInstallGuardantControlCenter();

            TryInstallPostgres();

            if (RabbitMqHelper.IsCrossServerMessagingEnabled)
            {
                TryInstallErlang();
                TryInstallRabbitMq();
            }

            RunMonitoringAgent();
        }

        protected override void RegisterClientUpdatePackages()
        {
            // The path is written first. A missing client update folder throws there, so no
            // version is written either.
            UpdateClientUpdatePackPathInRegistry();
            UpdateClientUpdatePackVersionInRegistry();
        }

        protected override void PlatformSpecificRebootOsIfRequired()
        {
            if (!_rebootWindowsAfterNetFrameworkInstall)
                return;

            // Through cmd, -r restarts, -f closes running programs without asking and -t 5 waits
            // five seconds. The started process is not awaited.
            var startInfo = new ProcessStartInfo
            {
                FileName = "cmd",
                Arguments = "/C shutdown -f -r -t 5",
                WindowStyle = ProcessWindowStyle.Hidden
            };

            Logger.WriteToLog("Reboot..." + Environment.NewLine);
            Process.Start(startInfo);
        }

        #region Update Net Framework

        private void TryUpdateAspNetCoreRuntime()
        {
            try
            {
                // Uses the folder of the running executable, not UpdaterPath.
                var updatePackageFolder = Path.GetDirectoryName(Application.ExecutablePath);
                
                Logger.WriteToLog($"Run the aspnetcoreruntime installer");
                var restartRequired = NetFrameworkInstaller.InstallAspNetCoreRuntime(
                    ProcessService,
                    updatePackageFolder,
                    true);
                
                // The restart flag is only logged here. Any exception is logged by message only,
                // and the update goes on.
                Logger.WriteToLog("The aspnetcoreruntime installer successfully worked. " +
                    $"Windows restart required: {restartRequired}");
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Error trying to update net" + Environment.NewLine + ex.Message);
            }
        }

        private void TryUpdateWindowsDesktopRuntime()
        {
            try
            {
                var updatePackageFolder = Path.GetDirectoryName(Application.ExecutablePath);
                
                Logger.WriteToLog($"Run the windowsDesktopRuntime installer");
                // Works the same way as the ASP.NET Core runtime step, with the same handling of
                // folder, errors and restart flag.
                var restartRequired = NetFrameworkInstaller.InstallNet6WindowsDesktopRuntime(
                    ProcessService,
                    updatePackageFolder);
                
                Logger.WriteToLog("The windowsDesktopRuntime installer successfully worked. " +
                    $"Windows restart required {restartRequired}");
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Error trying to update net" + Environment.NewLine + ex.Message);
            }
        }
        #endregion

        private void TryInstallGuardantControlCenter()
        {
            try
            {
                // Unlike InstallApplication, the match here ignores case, because both strings are
                // upper-cased with the invariant culture. It is tested against the full path, and
                // when no file matches the method returns without logging anything.
                var gccFile = Directory.GetFiles(UpdaterPath)
                    .FirstOrDefault(
                        file =>
                            file.ToUpperInvariant().Contains(GuardantControlCenter.PatternName.ToUpperInvariant()));

                if (gccFile == null)
                    return;

                Logger.WriteToLog("Run Guardant Control Center installer: " + gccFile);
                // The package is installed silently through msiexec /i, and the call waits for it
                // to exit.
                ProcessService.LaunchManagedProgram("msiexec", $"/i \"{gccFile}\" /quiet", true);

                Logger.WriteToLog("Guardant Control Center successfully installed.");
            }
            catch (Exception e)
            {
                Logger.WriteToLog($"Failed to install GCC {e} (5FE8EA4F-EA4C-446F-93ED-351AC933FCA0)");
            }
        }
        
        private void TryInstallPostgres()
        {
            // The PostgreSQL 16 x64 installation counts as missing when its key has no Version
            // value, and the installer then runs. This read is outside the try, so an exception
            // here skips the upgrade script.
            var postgresKey = RegistryKeyUtil.GetSoftwareKey("PostgreSQL\\Installations\\postgresql-x64-16", RegistryKeyLocation.Default);
            if ((string)WinRegistryHelper.ReadRegKeyValue(RegistryHive.LocalMachine, postgresKey, ClientAutoUpdatePackageVersionRegParameter, RegistryView.Default) == null)
                InstallApplication(Postgres);

            try
            {
                // The upgrade script runs whether or not the installer just ran. Only its launch
                // errors land in the catch, because a non-zero exit code is just logged.
                RunPowershellScript(PostgresUpgrader);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to migrate PostgreSQL");
            }
        }

        private void TryInstallErlang()
        {
            InstallApplication(Erlang);
        }

        private void TryInstallRabbitMq()
        {
            InstallApplication(Rabbitmq);
            // Configuration runs even when the installer was not found or failed, because
            // InstallApplication reports no result.
            RabbitMqHelper.ConfigureRabbitMq(ProcessService);
        }

        private void InstallApplication(PackageInstaller package)
        {
            try
            {
                // Case-sensitive substring match on the full path, taking the first file found.
                // With no match the method returns silently.
                var file = Directory.GetFiles(UpdaterPath)
                    .FirstOrDefault(fileName => fileName.Contains(package.PatternName));

                if (string.IsNullOrEmpty(file))
                    return;

                Logger.WriteToLog("Run " + package.Name + " installer: " + file + " with parameters " +
                                  package.InstallArguments);
                // Waits up to one hour. Only exit code 0 counts as success, and any other code,
                // including -1 for a launch error in ProcessServiceWindows, is logged as a
                // failure.
                var result = ProcessService.LaunchProgram(file, package.InstallArguments, true, InstallationTimeoutMs);

                if (result == 0)
                    Logger.WriteToLog(package.Name + " successfully installed.");
                else
                    Logger.WriteToLog(
                        $"{package.Name} installation failed, exit code {result}.");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to install " + package.Name);
            }
        }

        /// <summary>
        /// Saves Args one per line beside the entry assembly and adds a RunOnce value that restarts
        /// this program with -externalargs pointing to that file. It then forces an immediate
        /// reboot. Each step logs and rethrows, so a later step never runs after an earlier one
        /// fails. It returns 0 once the shutdown process has been started.
        /// </summary>
        protected override int RebootMachineAndReRunApp()
        {
            var thisApp = Assembly.GetEntryAssembly().Location;
            var directory = Path.GetDirectoryName(thisApp);
            var argsFile = Path.Combine(directory, "externalArgsFile");

            try
            {
                File.WriteAllLines(argsFile, Args);
            }
            catch (Exception)
            {
                Logger.WriteToLog("Error during the creation of a CMD external argument file.");
                throw;
            }

            try
            {
                // RunOnce values in HKCU run once at the next logon of this user, and Windows then
                // deletes them. OpenSubKey returns null when the key does not exist.
                var regPath = RegistryKeyUtil.GetSoftwareKey("Microsoft\\Windows\\CurrentVersion\\RunOnce", RegistryKeyLocation.Default);
                using RegistryKey key = Registry.CurrentUser.OpenSubKey(regPath, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);

                if (key == null)
                {
                    throw new Exception("Failed to create the key in the registry." +
                                        "The reason is unknown.");
                }

                // The value becomes, for example, "C:\App\DorsaRel.exe" -externalargs
                // "C:\App\externalArgsFile". The quotes keep paths with spaces as one argument.
                key.SetValue("DorsaRel", $"\"{thisApp}\" -externalargs \"{argsFile}\"", RegistryValueKind.String);
            }
            catch (Exception)
            {
                Logger.WriteToLog($"Error while working with the Windows registry.");
                throw;
            }

            try
            {
                // -r restarts, -t 0 means no delay and -f closes programs without asking.
                Process.Start("shutdown.exe", "-r -t 0 -f");
            }
            catch (Exception)
            {
                Logger.WriteToLog("Failed to run the reboot process.");
                throw;
            }

            return 0;
        }

        private void TryUpdateLornelioPlayer()
        {
            try
            {
                // Runs the player installer silently and waits up to 60 seconds. Its exit code is
                // ignored, and only exceptions are logged.
                var installerPath = Path.Combine(UpdaterPath, "LornelioPlayer Installer.exe");
                ProcessService.LaunchProgram(installerPath, "/verysilent /skiplang /withoutdeps ", true, 60000);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog($"Error while updating Lornelio Player" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// The version comes from the ProductVersion of Lornelio.exe in Destinationfolder and is
        /// written under the same value name in both hives.
        /// </summary>
        private void UpdateClientUpdatePackVersionInRegistry()
        {
            // No Lornelio.exe means no version is written, while the path written before it stays
            // in place.
            var lornelioFile = Path.Combine(Destinationfolder, "Lornelio.exe");
            if (!File.Exists(lornelioFile))
                return;

            var version = FileVersionInfo.GetVersionInfo(lornelioFile).ProductVersion;
            WinRegistryHelper.WriteHklm64RegKeyValue(ClientUpdateRegistryKeyPath, ClientAutoUpdatePackageVersionRegParameter, version);
            WinRegistryHelper.WriteHkcu64RegKeyValue(ClientUpdateRegistryKeyPath, ClientAutoUpdatePackageVersionRegParameter, version);
        }

        /// <summary>
        /// For a Destinationfolder of D:\Srv, the value D:\Srv\LornelioClientUpdate is written to
        /// both HKLM and HKCU.
        /// </summary>
        private void UpdateClientUpdatePackPathInRegistry()
        {
            var fullPath = Path.Combine(Destinationfolder, ClientUpdateSubFolderName);

            if (!Directory.Exists(fullPath))
                throw new DirectoryNotFoundException("No client update folder found");

            WinRegistryHelper.WriteHklm64RegKeyValue(ClientUpdateRegistryKeyPath, ClientAutoUpdatePackagePathRegParameter, fullPath);
            WinRegistryHelper.WriteHkcu64RegKeyValue(ClientUpdateRegistryKeyPath, ClientAutoUpdatePackagePathRegParameter, fullPath);
        }

        /// <summary>
        /// Version compares component by component against 6.1.7601.0, which is Windows 7 SP1. For
        /// example, 6.1.7600.0 fails and 10.0.19045.0 passes.
        /// </summary>
        private static bool IsOsVersionWindows7Sp1OrAbove()
        {
            var osVersion = Environment.OSVersion.Version;
            var minVersion = new Version("6.1.7601.0");

            if (osVersion < minVersion)
            {
                Logger.WriteToLog($"{osVersion} < 6.1.7601.0");
                return false;
            }

            if (osVersion >= minVersion)
            {
                Logger.WriteToLog($"{osVersion} >= 6.1.7601.0");
                return true;
            }

            Logger.WriteToLog("Version of Windows Windows " + Environment.OSVersion.VersionString);
            return false;
        }

        /// <summary>
        /// The uninstall is awaited and its result ignored, so an agent that was not installed yet
        /// still gets installed. The install is started without waiting.
        /// </summary>
        private void RunMonitoringAgent()
        {
            try
            {
                var pname = Path.Combine(Destinationfolder, "LornelioMonitoringAgent.exe");
                ProcessService.LaunchManagedProgram(pname, "-suninstall", true);
                ProcessService.LaunchManagedProgram(pname, "-sinstall", false);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, $"An error occurred while starting Monitoring Agent");
            }
        }

        /// <summary>
        /// A missing script is logged and skipped without an exception. The script runs in Windows
        /// PowerShell from System32 with execution policy checks bypassed, stdout and stderr
        /// captured and a one-hour timeout. Its exit code and any non-blank output are logged but
        /// never thrown.
        /// </summary>
        private void RunPowershellScript(PackageInstaller script)
        {
            var file = Directory.GetFiles(UpdaterPath)
                .FirstOrDefault(fileName => fileName.Contains(script.PatternName));

            if (string.IsNullOrEmpty(file))
            {
                Logger.WriteToLog($"Script {script.Name} ({script.PatternName}) not found");
                return;
            }
            
            var powershell = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32\\WindowsPowerShell\\v1.0\\powershell.exe");
            
            Logger.WriteToLog($"Run powershell script {file} with arguments {script.InstallArguments}");
            var result = ProcessService.LaunchProgram(powershell, "-ExecutionPolicy Bypass -File \"" + file + "\" " + script.InstallArguments, InstallationTimeoutMs);

            Logger.WriteToLog($"Exit code: {result.ExitCode}");

            if (!string.IsNullOrWhiteSpace(result.Output))
            {
                Logger.WriteToLog("Output:" + Environment.NewLine + result.Output);
            }
            if (!string.IsNullOrWhiteSpace(result.ErrorOutput))
            {
                Logger.WriteToLog("Error:" + Environment.NewLine + result.ErrorOutput);
            }
        }
    }
}
