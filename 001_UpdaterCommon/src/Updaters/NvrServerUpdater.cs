/*
 * Replaces a server program's files in place and restarts it. The constructor reads the source,
 * destination and backup folders and the program to relaunch from switches. UpdateNvrServer stops
 * matching services and can wait for processes running from the destination. It refuses to go on
 * if backup or destination files are locked or the OS is unsupported, then copies the new files
 * over the destination, runs the subclass hooks and relaunches the program. If the copy fails, it
 * copies the backup back before relaunching, and the result is 0 or an exit-code value.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace UpdaterCommon.Updaters
{
	public abstract class NvrServerUpdater
	{
		string              _sourcefolder;
		protected string    Destinationfolder;
		string              _backupfolder;
		protected string    ProgramName;
		protected string    ProgramArgs;
		string              _pwait;
		protected string    UpdaterPath { get; private set; }
		protected IProcessService ProcessService;
		protected string[]       Args       { get; private set; }

		protected NvrServerUpdater(string[] args, IProcessService processService)
		{
			Args    = args;
			ParseArgs(args);
			ProcessService = processService;
		}

		/// <summary>
		/// Unlike the client updater, this scan starts at index 0. Null args skips the scan and
		/// then fails the required-field check below; -pargs and -pwait are optional.
		/// </summary>
		void ParseArgs(string[] args)
		{
			if (args != null)
			{
				for (int i = 0; i < args.Length; i++)
				{
					switch (args[i])
					{
						case "-sourcefolder":
						{
							i++;
							if (i < args.Length)
							{
								_sourcefolder = args[i];
								Logger.WriteToLog("-sourcefolder=" + _sourcefolder);
							}
							break;
						}

						case "-backupfolder":
						{
							i++;
							if (i < args.Length)
							{
								_backupfolder = args[i];
								Logger.WriteToLog("-backupfolder=" + _backupfolder);
							}
							break;
						}

						case "-destinationfolder":
						{
							i++;
							if (i < args.Length)
							{
								Destinationfolder = args[i];
								Logger.WriteToLog("-destinationfolder=" + Destinationfolder);
							}
							break;
						}

						case "-pname":
						{
							i++;
							if (i < args.Length)
							{
								ProgramName = args[i];
								Logger.WriteToLog("-pname=" + ProgramName);
							}
							break;
						}

						case "-pargs":
						{
							i++;
							if (i < args.Length)
							{
								ProgramArgs = args[i];
								Logger.WriteToLog("-pargs=" + ProgramArgs);
							}
							break;
						}

						case "-pwait":
						{
							i++;
							if (i < args.Length)
							{
								_pwait = args[i];
								Logger.WriteToLog("-pwait=" + _pwait);
							}
							break;
						}
					}
				}
			}

			if (string.IsNullOrEmpty(_sourcefolder) || string.IsNullOrEmpty(Destinationfolder) || string.IsNullOrEmpty(_backupfolder) || string.IsNullOrEmpty(ProgramName))
			{
				throw new ArgumentException("Not enough parameters passed to the update program.The update will not be produced.Complete the program.");
			}

			UpdaterPath = Path.GetDirectoryName(_sourcefolder);
		}

		protected abstract bool IsOsSupported();
		protected abstract void PlatformSpecificUpdate();
		protected abstract void RegisterClientUpdatePackages();
		protected abstract int  RebootMachineAndReRunApp();
		protected abstract void PlatformSpecificRebootOsIfRequired();

		/// <summary>
		/// Returns 0 on success or a LornelioUpdateExitCodes value, and never throws. Every failure
		/// path tries to start the program again.
		/// </summary>
		public int UpdateNvrServer()
		{
			// Остнавливаем службу на случай если сервер будет работать как служба а приложение с окном отключено
			StopServices("Lornelio");
			bool retryError;
			try
			{
				retryError = false;
				// Only the presence of -pwait matters here; its value is never read.
				if (!String.IsNullOrEmpty(_pwait))
				{
					var  retryCount = 0;
					var arrProcess = ProcessService.GetProcessesByPath(Destinationfolder);
					while (arrProcess != null && arrProcess.Length != 0)
					{
						if (arrProcess.Length != 0)
						{
							foreach (Process process in arrProcess)
							{
								Logger.WriteToLog($"A working application has been detected ({process.ProcessName} Id - {process.Id}).We will expect 1 second.");
								// For the first 61 passes, processes are only logged and their
								// handles released; from the 62nd pass on, live ones are killed.
								// Dispose alone does not end a process.
								var terminateProcess = retryCount > 60;
								try
								{
									if (!process.HasExited)
									{
										if (terminateProcess) process.Kill();
										process.Dispose();
									}
								}
								catch (Exception) { }
							}
							Thread.Sleep(1000);
						}
						arrProcess = ProcessService.GetProcessesByPath(Destinationfolder);
						retryCount++;
						// The counter reaches 181 after 181 passes of about one second each, so
						// the wait lasts roughly three minutes before giving up.
						if (retryCount > 180)
						{
							retryError = true;
							break;
						}
					}
				}
				if (retryError)
				{
					Logger.WriteToLog($"Mistake.Exceeds exceeding the completion of the running application ({ProgramName}).Probably the process is required, a reboot is required.");
					try
					{
						// The reboot hook's result becomes the return value; if the hook throws,
						// the error is logged and the update goes on as if the wait had succeeded.
						return RebootMachineAndReRunApp();
					}
					catch (Exception ex)
					{
						Logger.WriteToLog(ex, "Error during attempt to restart the car.");
					}
				}
				Thread.Sleep(1000);

				bool hasLockedFiles = false;

				Logger.WriteToLog("We start checking the files of the new version of the program to block.");
				Logger.WriteToLog("We start checking files of the backup version of the program to block.");
				// Both folders are checked even when the first is locked, so the log shows the
				// state of each.
				if (!FileUtils.IsFolderContainsLockedFiles(_backupfolder))
				{
					Logger.WriteToLog("The backup program files are not blocked.");
				}
				else
				{
					Logger.WriteToLog("The backup version of the program are blocked.Complete the update.");
					hasLockedFiles = true;
				}
				Logger.WriteToLog("We start checking the files of the current version of the program to block.");
				if (!FileUtils.IsFolderContainsLockedFiles(Destinationfolder))
				{
					Logger.WriteToLog("The current version of the program is not blocked.");
				}
				else
				{
					Logger.WriteToLog("The current version of the program is blocked.Complete the update.");
					hasLockedFiles = true;
				}

				if (hasLockedFiles)
				{
					Logger.WriteToLog("Mistake.Locked blocked files.Run the program without updating.");
					// The launch result is not checked; FilesBlocked is returned either way.
					ProcessService.LaunchManagedProgram(ProgramName, ProgramArgs, false);
					return (int)LornelioUpdateExitCodes.FilesBlocked;
				}

				if (!IsOsSupported())
				{
					Logger.WriteToLog("Mistake.The current version of the OS is not supported.Run the program without updating.");
					ProcessService.LaunchManagedProgram(ProgramName, ProgramArgs, false);
					return (int)LornelioUpdateExitCodes.OsVersionNotSupported;
				}

				Logger.WriteToLog($"We start copying files of the new version.");

				if (FileUtils.CopyFolder(_sourcefolder, Destinationfolder))
				{
					Logger.WriteToLog($"Copying the files of the new version has been successfully completed.");
					Thread.Sleep(1000);

					// Exceptions from this hook and from PlatformSpecificRebootOsIfRequired are
					// not caught here. They reach the outer handler, which returns UnknownProblem
					// without relaunching the program.
					PlatformSpecificUpdate();

					try
					{
						Logger.WriteToLog($"Setting for Client Update Register variables...");
						// A failure here is only logged, and the update continues.
						RegisterClientUpdatePackages();
						Logger.WriteToLog($"Setting for Client Update Register variables - finished");
					}
					catch (Exception ex)
					{
						Logger.WriteToLog("Error checkout for customer update" + Environment.NewLine + ex.Message);
					}

					Logger.WriteToLog("Persupping OS if required" + Environment.NewLine);
					PlatformSpecificRebootOsIfRequired();

					Logger.WriteToLog($"Run the program: {ProgramName} {ProgramArgs}");
					if (ProcessService.LaunchManagedProgram(ProgramName, ProgramArgs, false))
					{
						Logger.WriteToLog($"Successfully launched the program: {ProgramName} {ProgramArgs}");
						return 0;
					}

					Logger.WriteToLog($"Unsuccessful launch of the program: {ProgramName} {ProgramArgs}");
					return (int) LornelioUpdateExitCodes.LaunchProgrammError;
				}
				
				Logger.WriteToLog($"An error occurred when copying the files of the new version.Now an attempt to restore old files.");
				// Copying the backup over the destination restores the files the failed copy
				// replaced, but files present only in the new version stay, since CopyFolder
				// deletes nothing.
				Logger.WriteToLog(FileUtils.CopyFolder(_backupfolder, Destinationfolder) 
                    ? "Successful attempt to restore old files."
                    : "Unsuccessful attempt to restore old files.");
				Thread.Sleep(1000);

				Logger.WriteToLog($"We are trying to start the server (version before the update).");
				Logger.WriteToLog(ProcessService.LaunchManagedProgram(ProgramName, ProgramArgs, false)
					? $"Successfully launched the program: {ProgramName} {ProgramArgs}"
					: $"Unsuccessful launch of the program: {ProgramName} {ProgramArgs}");
				// CopyError is returned whether or not the restore and the relaunch worked.
				return (int) LornelioUpdateExitCodes.CopyError;
			}
			catch (Exception ex)
			{
				Logger.WriteToLog("An error occurred during the update: " + ex.Message);
				return (int) LornelioUpdateExitCodes.UnknownProblem;
			}
		}
		
		/// <summary>
		/// Matches any process whose name contains the given text and uses that process name as the
		/// service name to stop; processes that are not services throw and are skipped.
		/// </summary>
		public static void StopServices(string name)
		{
			TimeSpan timeout = TimeSpan.FromSeconds(30.0);
			var watch = new Stopwatch();
			watch.Start();
			// The list is taken once and never refreshed or emptied, so when anything matches, the
			// loop repeats until the 30-second timeout.
			var processes = Process.GetProcesses().Where(process => process.ProcessName.Contains(name)).ToList();
			while (processes.Count > 0)
			{
				foreach (var process in processes)
				{
					try
					{
						if (!process.HasExited)
						{
							new ServiceController(process.ProcessName).Stop();
							Thread.Sleep(TimeSpan.FromSeconds(1.0));
						}
					}
					catch(Exception) { }
				}
				if( watch.Elapsed > timeout )
				{
					break;
				}
			}
		}
	}
}
