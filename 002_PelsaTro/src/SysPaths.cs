/*
 * Central place for the updater's file system locations: its own folder, the ProgramData config
 * folder, the Start Menu shortcut folders, and the installed product's folder taken from the
 * registry. ExecutablePath and CommonApplicationConfigPath compute their value on first read and
 * cache it in a static field, so testing mode must be set before that read to take effect. Reading
 * CommonApplicationConfigPath, directly or through the paths built on it, also creates that
 * folder. InstallationPath is not cached and queries the registry on every read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CommonTools.RegistryKey;
using DorsaRel.Utils;
using UpdaterCommon;
using static System.Environment;

namespace DorsaRel
{
    internal static class SysPaths
    {
        public const string ProgramDataConfigFolderName = @"Config";
        public const string Brand = @"Brirarel";

        /// <summary>
        /// Cache for ExecutablePath; empty or whitespace means it has not been computed yet.
        /// </summary>
        private static string _executablePath;

        public const string NetStandardAssemblyName = @"netstandard.dll";

        /// <summary>
        /// Testing mode switches ExecutablePath to a TEST subfolder and makes InstallationPath
        /// return TestingInstallationPath.
        /// </summary>
        public static bool IsTestingMode { get; set; }
        public static string TestingInstallationPath { get; set; }

        public static string ExecutablePathWithName => Path.Combine(ExecutablePath, AppName);
        public static string AppName => @"PelsaTro.exe";

        /// <summary>
        /// Unlike ExecutablePath, this ignores both the cache and IsTestingMode and always points
        /// at TEST next to the assembly.
        /// </summary>
        public static string TestingPath => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"TEST");

        public static string ExecutablePath
        {
            get
            {
                // Once a value is cached, later changes to IsTestingMode no longer affect it.
                if (!string.IsNullOrWhiteSpace(_executablePath))
                    return _executablePath;

                _executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (IsTestingMode)
                    _executablePath = Path.Combine(_executablePath, @"TEST");

                return _executablePath;
            }
        }

        public static string NetStandardAssemblyPathWithName => Path.Combine(ExecutablePath, NetStandardAssemblyName);

        #region Configs

        /// <summary>
        /// Bare file names without folders, held in a static list shared by every reader.
        /// </summary>
        public static readonly List<string> ConfigFiles = new List<string>
        {
            "Current.CmnConf",
            "Server.SrvConf.Backup",
            "ServerId",
            "Server.SrvConf",
            "ServerState.SrvConf",
            "ArchiveSystem.state",
            "ArchiveSystem.ver",
            "ArchiveSystem.xml",
        };

        public static string AppConfigsPath => Path.Combine(CommonApplicationDataPath, @"BrirarelServerConfigs");

        #endregion

        #region Updater data

        /// <summary>
        /// Stored in storage ProgramData
        /// </summary>
        private static string _commonApplicationConfigPath = string.Empty;

        public static string RevertVersionInstallerPath => Path.Combine(CommonApplicationConfigPath, @"ServerRevert");
        /// <summary>
        /// Only the CSU branch of Program writes the numeric exit code here.
        /// </summary>
        public static string UpdaterExitCodeFilePath => Path.Combine(CommonApplicationConfigPath, @"UpdaterExitCode");

        #endregion

        #region Shortcuts

        public static string SystemShortcutsPath => Path.Combine(CommonApplicationDataPath,
            @"Microsoft\Windows\Start Menu\Programs");

        /// <summary>
        /// Matches folders whose names start with Brirarel, one level deep;
        /// Directory.GetDirectories throws if the Start Menu folder does not exist.
        /// </summary>
        public static string[] ShortcutsPath => Directory.GetDirectories(SystemShortcutsPath, $@"{Brand}*",
            SearchOption.TopDirectoryOnly);

        #endregion

        /// <summary>
        /// Path to the all users folder
        /// </summary>
        public static string CommonApplicationDataPath => GetFolderPath(SpecialFolder.CommonApplicationData);

        /// <summary>
        /// Common application-specific path for configuration files.
        /// </summary>
        public static string CommonApplicationConfigPath
        {
            get
            {
                // An empty string marks "not yet computed", so the path is built and the folder is
                // created only on the first read.
                if (_commonApplicationConfigPath != string.Empty)
                    return _commonApplicationConfigPath;

                // ProgramData - Special folder
                var rootPath = CommonApplicationDataPath;

                // ProgramData/[Brirarel]Config
                var newFolderPath = $"{Brand}{ProgramDataConfigFolderName}";
                // For example, with ProgramData at C:\ProgramData this gives
                // C:\ProgramData\BrirarelConfig.
                _commonApplicationConfigPath = Path.Combine(rootPath, newFolderPath);

                // ProgramData/[Brirarel]Config
                if (!Directory.Exists(_commonApplicationConfigPath))
                {
                    // CreateDirectory also creates missing parent folders, and any failure
                    // propagates to whoever read the property.
                    Directory.CreateDirectory(_commonApplicationConfigPath);
                }

                return _commonApplicationConfigPath;
            }
        }

        public static string InstallationPath
        {
            get
            {
                // In testing mode the registry is skipped, and the result is null if
                // TestingInstallationPath was never set.
                if (IsTestingMode)
                    return TestingInstallationPath;

                // Product keys are tried in a fixed order and the first non-empty InstallLocation
                // wins. Server_is1 and Standalone_is1 use ReadRegHklmValue; the others use
                // ReadRegHklm64Value. Each name goes through GetWindowsUninstallKey, so Server_is1
                // becomes Software\Microsoft\Windows\CurrentVersion\Uninstall\BrirarelServer_is1.
                var exePath =
                    WinRegistryHelper.ReadRegHklmValue(RegistryKeyUtil
                        .GetWindowsUninstallKey("Server_is1", RegistryKeyLocation.Default, RegistryWowVersion.Default),
                        "InstallLocation");

                if (String.IsNullOrEmpty(exePath))
                    exePath =
                        WinRegistryHelper.ReadRegHklm64Value(RegistryKeyUtil
                            .GetWindowsUninstallKey("Server(x64)_is1", RegistryKeyLocation.Default,
                                RegistryWowVersion.Default),
                            "InstallLocation");

                if (String.IsNullOrEmpty(exePath))
                    exePath =
                        WinRegistryHelper.ReadRegHklmValue(RegistryKeyUtil
                            .GetWindowsUninstallKey("Standalone_is1", RegistryKeyLocation.Default,
                                RegistryWowVersion.Default),
                            "InstallLocation");

                if (String.IsNullOrEmpty(exePath))
                    exePath =
                        WinRegistryHelper.ReadRegHklm64Value(RegistryKeyUtil
                            .GetWindowsUninstallKey("Standalone(x64)_is1", RegistryKeyLocation.Default,
                                RegistryWowVersion.Default),
                            "InstallLocation");

                if (String.IsNullOrEmpty(exePath))
                    exePath =
                        WinRegistryHelper.ReadRegHklm64Value(RegistryKeyUtil
                            .GetWindowsUninstallKey("Standalone_Ultra_is1", RegistryKeyLocation.Default,
                                RegistryWowVersion.Default),
                            "InstallLocation");

                if (String.IsNullOrEmpty(exePath))
                    exePath =
                        WinRegistryHelper.ReadRegHklm64Value(RegistryKeyUtil
                            .GetWindowsUninstallKey("Standalone(x64)_Ultra_is1", RegistryKeyLocation.Default,
                                RegistryWowVersion.Default),
                            "InstallLocation");

                if (String.IsNullOrEmpty(exePath))
                    exePath =
                        WinRegistryHelper.ReadRegHklm64Value(RegistryKeyUtil
                            .GetWindowsUninstallKey("Server_Ultra_is1", RegistryKeyLocation.Default,
                                RegistryWowVersion.Default),
                            "InstallLocation");

                if (String.IsNullOrEmpty(exePath))
                    exePath =
                        WinRegistryHelper.ReadRegHklm64Value(RegistryKeyUtil
                            .GetWindowsUninstallKey("Server(x64)_Ultra_is1", RegistryKeyLocation.Default,
                                RegistryWowVersion.Default),
                            "InstallLocation");


                // When nothing is found, the failure is only logged, and the null or empty value
                // is still returned to the caller.
                if (String.IsNullOrEmpty(exePath))
                    UpdaterCommon.Logger.WriteToLog("ERROR: No installation location is found.");

                return exePath;
            }
        }
    }
}
