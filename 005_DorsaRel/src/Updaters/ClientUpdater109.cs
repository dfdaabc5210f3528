/*
 * Updates a client on the older install path. If the process appears to run without a window, it
 * relaunches itself and exits. Otherwise Update removes an old client on Windows XP, installs .NET
 * Framework 4.8 and the player when needed, and then hands the rest of the update to an
 * OldVersionSaveUpdater window. Failures in the .NET and player steps are logged and do not stop
 * the window from opening.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using DorsaRel.Localization;
using CommonTools;
using CommonTools.RegistryKey;
using DorsaRel.Utils;
using UpdaterCommon;
using UpdaterCommon.Updaters;

namespace DorsaRel.Updaters
{
    internal class ClientUpdater109 : CommonUpdater
    {
        private const string ClientAppIdx64 = "LornelioClient(x64)";
        private const string ClientAppIdx86 = "LornelioClient";

        public ClientUpdater109(string[] args, Mutex mutex, IProcessService processService) : base(args, processService)
        {
            // A normal return leaves this instance to run Update; otherwise RestartWithWindow ends
            // the process and the constructor never returns.
            if (!IsRunningWithoutWindow())
                return;

            RestartWithWindow(args, mutex);
        }

        private static bool IsRunningWithoutWindow()
        {
            return Process.GetCurrentProcess().StartInfo.CreateNoWindow;
        }

        private static void RestartWithWindow(string[] args, Mutex mutex)
        {
            string moduleName = Assembly.GetEntryAssembly().CodeBase;
            // Arguments that contain a space are wrapped in quotes so they survive re-parsing. For
            // example, -p and C:\My Dir become -p "C:\My Dir".
            string argsString = string.Join(" ", args.Select(s => s.Contains(' ') ? $"\"{s}\"" : s));

            // The calling thread must own the mutex, or ReleaseMutex throws. The mutex is freed
            // before the new process starts, and Environment.Exit then ends this one.
            mutex.ReleaseMutex();

            Process.Start(moduleName, argsString);
            Environment.Exit(0);
        }

        public override void Update()
        {
            // Version 5.1 is Windows XP. The x64 uninstall entry is tried only when the x86 one
            // cannot be found or started.
            if (Environment.OSVersion.Version.Major == 5
                && Environment.OSVersion.Version.Minor == 1)
            {
                if (!TryRemoveClient(ClientAppIdx86)) TryRemoveClient(ClientAppIdx64);
            }

            WriteToLog("Check the installation of NET Framework.");
            try
            {
                if (NetFrameworkInstaller.IsRequiredInstallNet48())
                {
                    var reboot = NetFrameworkInstaller.InstallDotNetFramework(ProcessService, AppPath, false);
                    WriteToLog($"Net Installation Check is successfully completed.Restart requires {reboot}");
                }
            }
            catch (Exception ex)
            {
                WriteToLog(ex.ToString());
                WriteToLog(
                    "We continue the update process anyway.The .NET installer can return an exit code! = 0 if .net has already been installed.");
            }

            try
            {
                StartPlayerInstaller();
            }
            catch (Exception e)
            {
                WriteToLog("Error updating player" + e);
            }

            // Only one WPF Application may exist per AppDomain, and Run blocks until the window
            // closes. So Update can run once per process, and it must run on an STA thread.
            var app = new Application();
            var updaterFilePath = GetInstallerFilePath(ClientInstallerNameRe);
            var window = new Window
            {
                Content = new OldVersionSaveUpdater(updaterFilePath),
                Title = Localization.Localization.ClientUpdateName,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize
            };
            app.Run(window);
        }
        private bool TryRemoveClient(string clientAppId)
        {
            WriteToLog("On WinXp trying to remove 1.9 Client");

            var regString = RegistryKeyUtil.GetWindowsUninstallKey(clientAppId + "_is1", RegistryKeyLocation.Default, RegistryWowVersion.Default);
            // HKLM is tried first, then HKCU. Both readers return the string lowercased, or null
            // when the key or value is absent.
            var uninstallString = WinRegistryHelper.ReadRegHklmValue(regString, "UninstallString");
            
            if (string.IsNullOrEmpty(uninstallString))
            {
                WriteToLog("Couldn't get uninstall path from " + RegistryKeyLocation.Hklm.ToNode(RegistryKeyLocationMode.Software) + regString);
                uninstallString = WinRegistryHelper.ReadHkcuValue(regString, "UninstallString");
            }

            if (string.IsNullOrEmpty(uninstallString))
            {
                WriteToLog("Couldn't get uninstall path from " + RegistryKeyLocation.Hkcu.ToNode(RegistryKeyLocationMode.Software) + regString);
                return false;
            }

            try
            {
                // Only launches the uninstaller without waiting, so true means it started, not
                // that the removal finished.
                Process.Start(uninstallString);
            }
            catch (Exception e)
            {
                WriteToLog("Couldn't start uninstall process "+ uninstallString+e);
                return false;  
            }
            return true;
        }

    }
}
