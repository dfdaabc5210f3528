/*
 * Updates an installed client in place, with a backup and a relaunch that always runs. Update
 * kills every process whose executable lies under ClientPath, copies the client folder to a backup
 * under AppPath, installs .NET Framework 4.8 when required and runs the client installer. If the
 * installer throws, the backup is copied back and the error propagates. A player installer runs
 * afterwards and may fail without stopping anything. Whatever happens, the finally block
 * relaunches the client and passes a flag when the update failed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CommonTools.RegistryKey;
using DorsaRel.Utils;
using UpdaterCommon;
using UpdaterCommon.Updaters;

namespace DorsaRel.Updaters
{
    public class ClientUpdater110 : CommonUpdater
    {
        /// <summary>
        /// The name is fixed, so every run copies into the same backup folder under AppPath.
        /// </summary>
        private const string BackupFolderName = "LornelioClientUpdaterBackup";

        public ClientUpdater110(string[] args, IProcessService processService) : base(args, processService)
        {
        }

        private void CreateBackup()
        {
            var backupPath = Path.Combine(AppPath, BackupFolderName);
            Directory.CreateDirectory(backupPath);
            FileUtils.CopyFolder(ClientPath, backupPath);
        }

        private void RestoreBackup()
        {
            var backupPath = Path.Combine(AppPath, BackupFolderName);
            // Copies the backup back over ClientPath. It must run while ClientPath still names the
            // client folder, that is, before StartClient changes it.
            FileUtils.CopyFolder(backupPath, ClientPath);
        }

        private void StartClientInstaller()
        {
            // With ClientPath C:\Client and language en, the arguments become /DIR="C:\Client"
            // /LANG="en", plus /INSTALLCLOUDVERSION when the registry cloud flag is set.
            var installerParams = " /DIR=\"" + ClientPath + "\" ";
            
            try
            {
                var clientLanguage = Utils.LanguageProvider.GetClientLanguage();
                if (!string.IsNullOrEmpty(clientLanguage))
                {
                    installerParams += " /LANG=\"" + clientLanguage + "\" ";
                }
            }
            catch (Exception e)
            {
                // A failed language lookup only drops the /LANG switch; the installer still runs.
                Logger.LogError(e, "Failed to get client language");
            }

            if (IsCloudVersionWasInstalled())
            {
                installerParams += " /INSTALLCLOUDVERSION";
            }
            
            StartInstaller(ClientInstallerNameRe, installerParams);
        }

        private void StartClient(bool unsuccessfulUpdate)
        {
            // Overwrites ClientPath with the executable's full path. StartClient must therefore
            // run once per instance and after every use of ClientPath as a folder, because a
            // second call would append the name again.
            ClientPath = Path.Combine(ClientPath, ClientProcessName);

            if (!File.Exists(ClientPath))
            {
                throw new FileNotFoundException("There is no executable client file: " + ClientPath);
            }

            // NetworkProtocol 1 selects the SSL port and any other value the plain one, so
            // protocol 0 with Port 5000 gives -port 5000.
            var portParam = NetworkProtocol == 1 ? $"-sslport {SslPort}" : $"-port {Port}";

            // Quotes in Username are escaped so the value stays one argument; a"b is passed as
            // a\"b, and a null Username gives an empty quoted argument.
            var clientParam =
                $"-server {ServerIp} {portParam} -connectionprotocol {NetworkProtocol} -user \"{Username?.Replace("\"", "\\\"")}\" -ph {PassHash} -usertype {UserType} -noautoupdate {(unsuccessfulUpdate ? "-unsuccessfullUpdate" : "")}";
            // Every occurrence of the password hash is masked in the logged copy. The empty check
            // is needed because string.Replace throws on an empty search string.
            var logParam = string.IsNullOrEmpty(PassHash) ? clientParam : clientParam.Replace(PassHash, "***");
            WriteToLog("We are trying to run the client with the parameters: " + logParam);
            if (!ProcessService.LaunchManagedProgram(ClientPath, clientParam, false))
                throw new Exception("Mistake.Failed to run the client.");
        }

        public override void Update()
        {
            // Set only in the outer catch, so the finally block can tell the client whether the
            // update failed.
            var unsuccessfulUpdate = false;
            try
            {
                WriteToLog("Start to killing the processes running from the client's folder or subfolders. Version of the update.");
                KillProcesses();
                WriteToLog("Killing processes task has been successfully completed.");
                Thread.Sleep(TimeSpan.FromSeconds(2));

                WriteToLog("Creating backup.");
                // Comes after KillProcesses, so every process started from the client folder has
                // been ended before its files are copied.
                CreateBackup();
                WriteToLog("Backup was successfully created.");

                WriteToLog("Check the installation of NET Framework. ");
                // Errors from the .NET check or its installer are logged and swallowed, so they
                // never trigger a backup restore.
                try
                {
                    if (Utils.NetFrameworkInstaller.IsRequiredInstallNet48())
                    {
                        var restart = Utils.NetFrameworkInstaller.InstallDotNetFramework(ProcessService, AppPath, false);
                        WriteToLog($"Net Installation Check is successfully completed.Restart required {restart}");
                    }
                }
                catch (Exception ex)
                {
                    WriteToLog(ex.ToString());
                    WriteToLog(
                        "Continue the update process anyway. The .NET installer can return an exit code! = 0 if .net has already been installed.");
                }

                WriteToLog("Start the installer.");
                try
                {
                    StartClientInstaller();
                    WriteToLog("The installer successfully worked.");
                }
                catch (Exception)
                {
                    WriteToLog("The installer did not work.See the log in the log below.");
                    WriteToLog("Restoring the backup.");
                    try
                    {
                        RestoreBackup();
                        WriteToLog("backup was successfully restored.");
                    }
                    catch (Exception exception)
                    {
                        WriteToLog("An error occurred while rebuilding a backup, the client may not start.Need reinstalling of the program." +
                                   Environment.NewLine + exception);
                    }

                    // Rethrows the installer's exception even when the restore succeeded. The
                    // outer catch then marks the update unsuccessful, and the player step is
                    // skipped.
                    throw;
                }

                try
                {
                    WriteToLog("Run player installer.");
                    StartPlayerInstaller();
                }
                catch (Exception exception)
                {
                    WriteToLog("Failed to install the player." + exception);
                }
            }
            catch (Exception e)
            {
                WriteToLog(e.ToString());
                unsuccessfulUpdate = true;
                // The exception still reaches the caller, but only after the finally block has
                // launched the client. If StartClient throws there, its exception replaces this
                // one.
                throw;
            }
            finally
            {
                WriteToLog("Start the client.");
                StartClient(unsuccessfulUpdate);
                WriteToLog("Successfully launched the client.");
            }
        }

        private void KillProcesses()
        {
            // Processes are matched by the directory of their executable, not by name, so any
            // program launched from inside the client folder is killed.
            var processes = GetProcessesForCustomFolder(ClientPath);
            if (processes.Length == 0)
            {
                WriteToLog("No process is launched from the client folder.");
                return;
            }

            foreach (var process in processes)
            {
                try
                {
                    var name = process.ProcessName;
                    WriteToLog("Killing process " + name);
                    process.Kill();
                    // Kill is asynchronous, so waiting up to 60 seconds lets the process actually
                    // exit before its files are copied.
                    process.WaitForExit(60000);
                    WriteToLog("Killed " + name);
                }
                catch (InvalidOperationException)
                {
                    // Process has been killed by another process, everything is ok
                }
                catch (Exception e)
                {
                    // Any other failure is logged and rethrown. This stops the loop and fails the
                    // whole update before any backup exists.
                    Logger.WriteToLog(e, "Kill process error");
                    throw;
                }
                finally
                {
                    process.Dispose();
                }
            }
        }

        private static Process[] GetProcessesForCustomFolder(string checkFolder)
        {
            var processes = new System.Collections.Generic.List<Process>(); 
            try
            {
                var availableProcesses = Process.GetProcesses();
                if (availableProcesses.Length > 0)
                {
                    foreach (var process in availableProcesses)
                    {
                        try
                        {
                            var processPath = Path.GetDirectoryName(process.MainModule.FileName);
                            // A case-insensitive substring test, so processes in subfolders also
                            // match: checkFolder C:\Client matches c:\client\tools.
                            if (processPath != null &&
                                processPath.ToLowerInvariant().IndexOf(checkFolder.ToLowerInvariant(), StringComparison.Ordinal) >= 0)
                            {
                                processes.Add(process);
                            }
                            else
                            {
                                process.Dispose();
                            }
                        }
                        catch (Exception e)
                        {
                            // Reading MainModule can fail, for instance with access denied on
                            // system processes. Such processes are logged, disposed and skipped.
                            Logger.WriteToLog(e, "Failed to get process information");
                            process.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // If listing processes fails, the processes collected so far are returned,
                // possibly none.
                Logger.WriteToLog("Error when receiving all the processes running in the folder.UH4E78E48IAw. " + e.Message);
            }

            return processes.ToArray();
        }
        
        private static bool IsCloudVersionWasInstalled()
        {
            try
            {
                var regPlatformSuffix = Environment.Is64BitProcess ? "_x64" : "_x86";
                var branchName = RegistryKeyUtil.GetSimpleBrandKey("Client" + regPlatformSuffix);
                var value = WinRegistryHelper.ReadHkcuDwordValue(branchName, "IsCloudVersion");
                // The branch follows the process bitness: Client_x64 for a 64-bit process,
                // Client_x86 otherwise. Any nonzero DWORD counts as cloud, and a missing value
                // reads as 0.
                return value != 0;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error reading iscloudversion from the registry.");
                return false;
            }
        }
    }
}
