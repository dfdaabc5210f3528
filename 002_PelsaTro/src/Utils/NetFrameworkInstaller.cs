/*
 * Installs the .NET runtimes the product needs from installer files in a given folder, and checks
 * whether .NET Framework 4.8 is already present. Each install method requires exactly one
 * installer matching its name or pattern, runs it through IProcessService with a one-hour limit,
 * and treats exit codes 0, 1641 and 3010 as success, throwing on any other code. The boolean each
 * method returns says whether a restart is still needed. Only the .NET Framework path then polls
 * for lingering ndp48 processes before returning.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CommonTools.RegistryKey;
using UpdaterCommon;

namespace DorsaRel.Utils
{
    public static class NetFrameworkInstaller
    {
        /// <summary>
        /// 60 × 60 × 1000 = 3,600,000 ms, one hour. The same limit applies to the installer launch
        /// and to the later process wait, so the 4.8 install can take up to about two hours.
        /// </summary>
        private const int MaxNetFrameworkWaitingInstallationMs = 60 * 60 * 1000;

        /// <summary>
        /// Минимальный необходимый номер выпуска 4.8  Windows 10 May 2019 Update
        /// The version of .NET Framework 4.8 that ships with the Windows 10 May 2019 Update (also known as Windows 10 4.8A), 
        /// version 1903, has a release number 528040 and a version number 4.8.03761.
        /// 
        /// minimal release key
        /// .NET Framework 4.8	528040	528049 
        /// In-place update to a previous version of the .NET Framework
        /// 
        /// https://docs.microsoft.com/en-us/dotnet/framework/migration-guide/versions-and-dependencies#version-and-equivalent-net-framework-version-table
        /// </summary>
        private const uint MinimalRequiredReleaseNumberOfNetFramework = 528040;

        /// <summary>
        /// Если вдруг в системе стоит несколько экземпляров net. Если отклянені процесса не будет дождемся.
        /// </summary>
        private const string NetFrameworkProcessNameToWait = "ndp48";

        /// <summary>
        /// Matched as an exact file name, so Directory.GetFiles returns at most one entry for it.
        /// </summary>
        private const string NetFrameworkInstallerName = "ndp48-x86-x64-allos-enu.exe";
        /// <summary>
        /// These two are wildcard patterns, so a folder holding two matching versions fails the
        /// Length check and throws.
        /// </summary>
        private const string AspNetCoreRuntimeInstallerName = "dotnet-hosting-*";
        private const string Net6WindowsDesktopRuntimeInstallerName = "windowsdesktop-runtime-*";

        /// <summary>
        /// Exit codes accepted as success; the two restart codes also make the install methods
        /// return true.
        /// </summary>
        private const int NetInstallationCompletedSuccessfully = 0;
        private const int NetInstallationCompletedRestartRequired = 1641;
        private const int NetInstallationCompletedRestartRequiredV2 = 3010;

        //  https://docs.microsoft.com/ru-ru/dotnet/framework/install/dotnet-4-8
        public static bool InstallDotNetFramework(IProcessService processService, string appPath, bool useQuietInstallationWithoutUserInterface)
        {
            // Quiet mode shows no UI and passive mode shows progress only; both suppress the
            // installer's own restart, leaving that decision to the caller through the return
            // value.
            var installKeys = useQuietInstallationWithoutUserInterface ? @" /q /norestart" : @" /passive /norestart";
             var installFiles = Directory.GetFiles(appPath, NetFrameworkInstallerName);
                    
            // A missing installer is logged and then thrown as an exception.
            if (installFiles.Length != 1)
            {
                Logger.WriteToLog("File not found ndp48-x86-x64-allos-enu.exe");
                throw new Exception("File not found ndp48-x86-x64-allos-enu.exe");
            }

            var installerPath = installFiles[0];
            Logger.WriteToLog("Run the installer..NetFramework. ");
            var exitCode = processService.LaunchProgram(installerPath, installKeys, true, MaxNetFrameworkWaitingInstallationMs);

            //  https://docs.microsoft.com/en-us/windows/win32/msi/error-codes?redirectedfrom=MSDN
            //             
            //  ERROR_SUCCESS_REBOOT_REQUIRED                           3010    A restart is required to complete the install. This does not include installs where the ForceReboot action is run.
            var isInstallationSuccess = (exitCode == NetInstallationCompletedSuccessfully)
                                        || (exitCode == NetInstallationCompletedRestartRequired)
                                        || (exitCode == NetInstallationCompletedRestartRequiredV2);

            if (!isInstallationSuccess)
            {
                throw new Exception(".NET Framework installer did not work.EXIT Code =. " + exitCode + ". " + installerPath);
            }

            Logger.WriteToLog(".NetFramework installer successfully worked.");

            // Waits up to another hour until no process name contains ndp48, even though the
            // launched installer has already returned.
            WaitUntilProcessEnded(NetFrameworkProcessNameToWait,
                MaxNetFrameworkWaitingInstallationMs);

            Logger.WriteToLog(".NET Framework installer - waited for exit.");

            // Exit code 0 returns false; 1641 or 3010 return true.
            return exitCode == NetInstallationCompletedRestartRequired ||
                   exitCode == NetInstallationCompletedRestartRequiredV2;
        }

        /// <summary>
        /// Проверка надо ли инсталлировать Net Framework.
        /// </summary>
        /// <returns></returns>
        public static bool IsRequiredInstallNet48()
        {
            // A missing or unparsable Release value counts as not installed, so this returns true
            // and an install is attempted.
            return !IsNet48Installed();
        }

        public static bool InstallAspNetCoreRuntime(IProcessService processService, string executablePath, bool useQuietInstallationWithoutUserInterface)
        {
            var installKeys = useQuietInstallationWithoutUserInterface ? @" /q /norestart" : @" /passive /norestart";
            var installFiles = Directory.GetFiles(executablePath, AspNetCoreRuntimeInstallerName);
                    
            if (installFiles.Length != 1)
            {
                Logger.WriteToLog("File not found dotnet-hosting-*");
                throw new Exception("File not found dotnet-hosting-*");
            }

            var installerPath = installFiles[0];
            Logger.WriteToLog("Run the installer.Aspnetcoreruntime. ");
            // Unlike the .NET Framework path, no process wait follows this installer.
            var exitCode = processService.LaunchProgram(installerPath, installKeys, true, MaxNetFrameworkWaitingInstallationMs);

            //  https://docs.microsoft.com/en-us/windows/win32/msi/error-codes?redirectedfrom=MSDN
            //             
            //  ERROR_SUCCESS_REBOOT_REQUIRED                           3010    A restart is required to complete the install. This does not include installs where the ForceReboot action is run.
            var isInstallationSuccess = (exitCode == NetInstallationCompletedSuccessfully)
                                        || (exitCode == NetInstallationCompletedRestartRequired)
                                        || (exitCode == NetInstallationCompletedRestartRequiredV2);

            if (!isInstallationSuccess)
            {
                throw new Exception("AspnetcoreRuntime Installer did not work.EXIT Code =. " + exitCode + ". " + installerPath);
            }

            Logger.WriteToLog("ASPnetcoreRuntime installer successfully worked.");

            return exitCode == NetInstallationCompletedRestartRequired ||
                   exitCode == NetInstallationCompletedRestartRequiredV2;
        }

        /// <summary>
        ///  Install Net6 Desktop runtime
        /// </summary>
        /// <param name="processService"></param>
        /// <param name="executablePath"></param>
        /// <returns></returns>
        public static bool InstallNet6WindowsDesktopRuntime(IProcessService processService, string executablePath)
        {
            // This installer always runs quietly; there is no passive option.
            var installKeys =   @" /install /quiet /norestart";
            var installFiles = Directory.GetFiles(executablePath, Net6WindowsDesktopRuntimeInstallerName);
                    
            if (installFiles.Length != 1)
            {
                Logger.WriteToLog("File not found windowsdesktop-runtime-*");
                throw new Exception("File not found windowsdesktop-runtime-*");
            }

            var installerPath = installFiles[0];
            Logger.WriteToLog("Run Net6 Desktop runtime installer. "+ installerPath + " ");
            var exitCode = processService.LaunchProgram(installerPath, installKeys, true, MaxNetFrameworkWaitingInstallationMs);

            //  https://docs.microsoft.com/en-us/windows/win32/msi/error-codes?redirectedfrom=MSDN
            //             
            //  ERROR_SUCCESS_REBOOT_REQUIRED                           3010    A restart is required to complete the install. This does not include installs where the ForceReboot action is run.
            var isInstallationSuccess = (exitCode == NetInstallationCompletedSuccessfully)
                                        || (exitCode == NetInstallationCompletedRestartRequired)
                                        || (exitCode == NetInstallationCompletedRestartRequiredV2);

            if (!isInstallationSuccess)
            {
                throw new Exception("Net6 Desktop runtime Installer did not work.EXIT Code =. " + exitCode + ". " + installerPath);
            }

            Logger.WriteToLog("Net6 Desktop runtime installer successfully worked.");

            return exitCode == NetInstallationCompletedRestartRequired ||
                   exitCode == NetInstallationCompletedRestartRequiredV2;
        }

        private static bool IsNet48Installed()
        {
             uint version;
            
            try
            {
                // With the default location, the key is Software\Microsoft\NET Framework
                // Setup\NDP\v4\Full\ and the value read is Release. An exception from the read or
                // from the parse lands in the catch.
                version = UInt32.Parse(WinRegistryHelper.ReadRegHklmValue(RegistryKeyUtil.GetSoftwareKey(@"Microsoft\NET Framework Setup\NDP\v4\Full\"), "Release"));
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Error in defining the installed NET version " + ex);
                return false;
            }

            // Release 528040 or higher passes; for example, 528049 is accepted and 528039 is not.
            return version >= MinimalRequiredReleaseNumberOfNetFramework;
        }

        /// <summary>
        /// Возвращается, если дождались завершения нужного процесса или не найдено подходящих процессов
        /// </summary>
        /// <param name="partOfProcessName"></param>
        /// <param name="maxMilliseconds"></param>
        private static void WaitUntilProcessEnded(string partOfProcessName, double maxMilliseconds)
        {
             // The deadline uses the local clock, so changing the clock during the wait shifts it.
             var endWaitDateTime = DateTime.Now + TimeSpan.FromMilliseconds(maxMilliseconds);

              while (DateTime.Now < endWaitDateTime)
            {
                bool netInstallProcessRunning;
                try
                {
                    // If process enumeration fails, the error is logged and the wait ends early,
                    // the same as when no process is found.
                    netInstallProcessRunning =
                        Process.GetProcesses().Any(process => process.HasSuitableName(partOfProcessName));
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog("Error searching for processes " + ex);
                    break;
                }

                if (!netInstallProcessRunning)
                {
                    return;
                }
                else
                {
                    // Polls every 10 seconds; if the deadline passes while a process is still
                    // running, the method returns silently without an error.
                    Thread.Sleep(10 * 1000);
                }
            }
        }

        private static bool HasSuitableName(this Process process, string partOfProcessName)
        {
            // Case-insensitive substring match, so a process named NDP48-x86-x64-allos-enu matches
            // ndp48.
            return process.ProcessName.ToUpper().Contains(partOfProcessName.ToUpper());
        }
    }
}
