/*
 * Reads and writes Windows registry values, and exports or imports registry branches. The static
 * readers open a hive in a chosen view, read one value and close everything again, returning null
 * or 0 when the key or value is missing. The static writers open or create the key in an explicit
 * 32-bit or 64-bit view. The instance methods use the injected IProcessService to run reg.exe with
 * /reg:32 or /reg:64, moving branches to and from .reg files.
 */
using System;
using System.IO;
using Microsoft.Win32;
using UpdaterCommon;

namespace DorsaRel.Utils
{
    internal class WinRegistryHelper
    {
        private readonly IProcessService _processService;
        /// <summary>
        /// Resolves to reg.exe in the system directory, for example C:\Windows\System32\reg.exe.
        /// </summary>
        private static string RegExePath => Path.Combine(Environment.SystemDirectory, "reg.exe");

        public WinRegistryHelper(IProcessService processService)
        {
            _processService = processService;
        }

        private static object ReadRegValue(RegistryKey baseKey, string subKeyPath, string valueVariableName)
        {
            using (var subKey = baseKey.OpenSubKey(subKeyPath, false))
            {
                // A missing key gives null here, and GetValue gives null for a missing value, so
                // callers cannot tell the two apart.
                if (subKey == null) return null;
                return subKey.GetValue(valueVariableName);
            }
        }

        public static string ReadRegHklmValue(string subKey, string valueVariableName)
        {
            // Non-string values such as DWORDs give null through the as cast. Strings are
            // lowercased, so C:\Program Files\App comes back as c:\program files\app.
            return (ReadRegKeyValue(RegistryHive.LocalMachine, subKey, valueVariableName) as string)?.ToLower();
        }

        public static string ReadHkcuValue(string subKey, string valueVariableName)
        {
            return (ReadRegKeyValue(RegistryHive.CurrentUser, subKey, valueVariableName) as string)?.ToLower();
        }

        public static int ReadRegHklmDwordValue(string subKey, string valueVariableName)
        {
            // Any value is turned into text and parsed, so a DWORD 1 gives 1 and the string 12
            // gives 12. Missing, empty or non-numeric values give 0, the same as a stored 0.
            var s = ReadRegKeyValue(RegistryHive.LocalMachine, subKey, valueVariableName)?.ToString();
            
            if (!int.TryParse(s, out var value))
            {
                return 0;
            }
            
            return value;
        }

        public static int ReadHkcuDwordValue(string subKey, string valueVariableName)
        {
            var s = ReadRegKeyValue(RegistryHive.CurrentUser, subKey, valueVariableName)?.ToString();
            if (!int.TryParse(s, out var value))
            {
                return 0;
            }
            
            return value;
        }

        public static object ReadRegKeyValue(RegistryHive registryPartKey, string subKey, string valueVariableName,
            RegistryView registryView = RegistryView.Default)
        {
            // RegistryView.Default follows the process bitness, so a 32-bit process on 64-bit
            // Windows reads the redirected 32-bit view.
            using (var baseKey = RegistryKey.OpenBaseKey(registryPartKey, registryView))
                return ReadRegValue(baseKey, subKey, valueVariableName);
        }

        private static RegistryKey OpenOrCreateSubKey(RegistryHive registryPartKey, string subKeyName,
            RegistryView registryView = RegistryView.Default)
        {
            // The returned key is writable and owned by the caller, which must dispose it.
            using (var baseKey = RegistryKey.OpenBaseKey(registryPartKey, registryView))
            {
                // Sometimes OpenSubKey returns null (maybe it says about an error of reading registry? or bit long lock?) 
                // so we meet to the silly
                return baseKey.OpenSubKey(subKeyName, true) ?? baseKey.CreateSubKey(subKeyName);
            }
        }

        public static void WriteHklm32RegKeyValue(string subKey, string valueVariableName, string value)
        {
            using (var subKeys = OpenOrCreateSubKey(RegistryHive.LocalMachine, subKey, RegistryView.Registry32))
            {
                // SetValue with a string stores a REG_SZ value and replaces any earlier value of
                // that name.
                subKeys.SetValue(valueVariableName, value);
            }
        }

        public static void WriteHkcu32RegKeyValue(string subKey, string valueVariableName, string value)
        {
            using (var subKeys = OpenOrCreateSubKey(RegistryHive.CurrentUser, subKey, RegistryView.Registry32))
            {
                subKeys.SetValue(valueVariableName, value);
            }
        }

        public static void WriteHkcu64RegKeyValue(string subKey, string valueVariableName, string value)
        {
            using (var subKeys = OpenOrCreateSubKey(RegistryHive.CurrentUser, subKey, RegistryView.Registry64))
            {
                subKeys.SetValue(valueVariableName, value);
            }
        }

        public static void WriteHklm64RegKeyValue(string subKey, string valueVariableName, string value)
        {
            using (var subKeys = OpenOrCreateSubKey(RegistryHive.LocalMachine, subKey, RegistryView.Registry64))
            {
                subKeys.SetValue(valueVariableName, value);
            }
        }

        public static string ReadRegHklm64Value(string subKey, string valueVariableName)
        {
            return (ReadRegKeyValue(RegistryHive.LocalMachine, subKey, valueVariableName, RegistryView.Registry64) as string)?.ToLower();
        }

        private static string Quote(string value)
        {
            // Strips quotes at both ends, removes any left inside, then wraps the result once:
            // "C:\a b" stays "C:\a b", and a"b becomes "ab".
            return "\"" + (value ?? string.Empty).Trim('"').Replace("\"", string.Empty) + "\"";
        }

        public bool Export32(string regName, string exportFilePath)
        {
            try
            {
                // The /reg:32 switch makes reg.exe use the 32-bit registry view. The result is
                // whatever LaunchManagedProgram reports, and launch errors are rethrown wrapped
                // with context.
                return _processService.LaunchManagedProgram(RegExePath, "export " + Quote(regName) + " " + Quote(exportFilePath) + " /reg:32", true);
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to run Regex X32 to export the registry branch.", ex);
            }
        }

        public bool Export64(string regName, string exportFilePath)
        {
            try
            {
                // Same as Export32, but against the 64-bit view.
                return _processService.LaunchManagedProgram(RegExePath, "export " + Quote(regName) + " " + Quote(exportFilePath) + " /reg:64", true);
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to run Regex X64 to export the registry branch.", ex);
            }
        }

        public bool Import32(string importFilePath)
        {
            try
            {
                // Imports the .reg file into the 32-bit view. A failed launch is rethrown wrapped,
                // while a false result is returned as it is.
                return _processService.LaunchManagedProgram(RegExePath, "import " + Quote(importFilePath) + " /reg:32", true);
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to launch Regex X32 to import the registry branch.", ex);
            }
        }

        public bool Import64(string importFilePath)
        {
            try
            {
                return _processService.LaunchManagedProgram(RegExePath, "import " + Quote(importFilePath) + " /reg:64", true);
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to run Regex x64 to import the registry branch.", ex);
            }
        }
    }
}
