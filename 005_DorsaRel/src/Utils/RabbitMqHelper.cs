/*
 * Prepares a local RabbitMQ installation on Windows and reads a cross-server messaging switch.
 * ConfigureRabbitMq first makes the Erlang cookie identical in the system profile and the current
 * user's home folders. It then derives the RabbitMQ home folder from registry values, publishes
 * that folder and its sbin folder through machine and process environment variables, and finally
 * enables the management plugin. Every failure inside it is logged and swallowed, so callers never
 * see an exception.
 */
using System;
using System.IO;
using CommonTools;
using CommonTools.RegistryKey;
using DorsaRel.Updaters;
using Microsoft.Win32;
using UpdaterCommon;

namespace DorsaRel.Utils
{
    internal static class RabbitMqHelper
    {
        private const string IsCrossServerMessagingEnabledEnvVarName = "ENABLE_CROSS_SERVER_MESSAGING";

        public static bool IsCrossServerMessagingEnabled
        {
            get
            {
                try
                {
                    // Only the exact string 1 enables the feature; unset, true or 0 all give
                    // false.
                    return Environment.GetEnvironmentVariable(IsCrossServerMessagingEnabledEnvVarName) == "1";
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "failed to get cross server messaging setting");
                }

                return false;
            }
        }

        public static void ConfigureRabbitMq(IProcessService processService)
        {
            try
            {
                UpdateErlangCookieFiles();
                // Read through ReadRegHklmValue, so the version comes back lowercased before it
                // becomes part of the folder name.
                var version = WinRegistryHelper.ReadRegHklmValue(RegistryKeyUtil.GetWindowsUninstallKey(RegistryKeyLocation.Default, RegistryWowVersion.Wow) + "\\RabbitMQ",
                    "DisplayVersion");

                string wow6432SoftwareKey = RegistryKeyUtil.GetSoftwareKey("Wow6432Node");
                var installDir =
                    (string) WinRegistryHelper.ReadRegKeyValue(RegistryHive.LocalMachine,
                        wow6432SoftwareKey + @"\VMware, Inc.\RabbitMQ Server", "Install_Dir");

                var erlangHome = Environment.GetEnvironmentVariable("ERLANG_HOME", EnvironmentVariableTarget.Machine);
                // Copied into this process's environment because machine-level changes do not
                // reach the running process, and the batch script launched below inherits this
                // process's environment.
                Environment.SetEnvironmentVariable("ERLANG_HOME", erlangHome, EnvironmentVariableTarget.Process);

                // An Install_Dir of C:\RMQ and a version of 1.2.3 give
                // C:\RMQ\rabbitmq_server-1.2.3.
                var rabbitMqHome = installDir + "\\rabbitmq_server-" + version;
                Environment.SetEnvironmentVariable("RABBITMQ_HOME", rabbitMqHome, EnvironmentVariableTarget.Machine);

                // Added unexpanded, so the machine PATH follows later changes to RABBITMQ_HOME. The
                // machine PATH is read and written unexpanded, as an expandable string, so that
                // Windows expands its references.
                var toAdd = @"%RABBITMQ_HOME%\sbin";
                using var environmentKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment", true);
                var path = (string) environmentKey.GetValue("Path", string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);
                
                // A case-sensitive substring check. When the entry is already present, neither the
                // machine PATH nor the process PATH is touched.
                if (!path.Contains(toAdd))
                {
                    environmentKey.SetValue("Path", path + ";" + toAdd, RegistryValueKind.ExpandString);
                    // The process PATH is rebuilt from the machine PATH, expanded, replacing
                    // whatever this process had before.
                    Environment.SetEnvironmentVariable("PATH", Environment.ExpandEnvironmentVariables(path) + ";" + rabbitMqHome + "\\sbin", EnvironmentVariableTarget.Process);
                }

                // Runs rabbitmq-plugins.bat from the new sbin folder with a timeout of one hour,
                // 3,600,000 ms.
                processService.LaunchProgram(Path.Combine(rabbitMqHome, "sbin", "rabbitmq-plugins.bat"),
                    "enable rabbitmq_management", true, (int) TimeSpan.FromHours(1).TotalMilliseconds);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "failed to configure RabbitMQ (0070FC3F-F8E3-4911-89EE-FD82AF435186)");
            }
        }

        private static void UpdateErlangCookieFiles()
        {
            var erlangDefaultCookiePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                 Path.Combine("system32", "config","systemprofile", ".erlang.cookie"));
            
            // the cookie must be same for all rabbit nodes
            var cookieContents = $"{Guid.NewGuid():N}";
            // The system-profile cookie is the source. An existing cookie is copied to the other
            // locations; otherwise a new GUID of 32 hex digits without dashes is written there
            // first.
            if (File.Exists(erlangDefaultCookiePath))
            {
                cookieContents = File.ReadAllText(erlangDefaultCookiePath);
            }
            else
            {
                RewriteFileContents(erlangDefaultCookiePath, cookieContents);
            }

            RewriteFileContents(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".erlang.cookie"), cookieContents);
            // Written both to the user profile and to HOMEDRIVE plus HOMEPATH, which can point to
            // different folders.
            RewriteFileContents(Path.Combine(Environment.ExpandEnvironmentVariables("%HOMEDRIVE%%HOMEPATH%"), ".erlang.cookie"), cookieContents);
        }

        private static void RewriteFileContents(string path, string contents)
        {
            if (File.Exists(path))
            {
                // Attributes are reset first because File.Delete fails on read-only files and
                // WriteAllText fails on hidden ones.
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
            
            File.WriteAllText(path, contents);
        }
    }
}
