/*
 * Base class for client updaters. The constructor reads command-line switches into fields and
 * rejects the run unless the process name, server, user and client folder are given and the client
 * program exists in that folder. It then stores the updater's own folder and the process service
 * in static fields, which every instance shares and each new instance replaces. Subclasses
 * implement Update and call StartInstaller, which looks in that folder for exactly one installer
 * matching a wildcard, runs it silently and throws if it fails.
 */
using System;
using System.IO;
using System.Reflection;

// ReSharper disable InconsistentNaming

namespace UpdaterCommon.Updaters
{
	public abstract class CommonUpdater
	{
		/// <summary>
		/// These are Directory.GetFiles wildcards, where '*' matches any run of characters: 'x
		/// client y installer.exe' fits the first pattern, but 'clientinstaller.exe' does not,
		/// because the space after 'client' is required.
		/// </summary>
		protected const string ClientInstallerNameRe = @"*client *installer*.exe";
		protected const string ServerInstallerNameRe = @"*server *installer*.exe";
		private const string PlayerInstallerNameRe   = @"*player installer*.exe";
		protected string    ClientProcessName;
		protected string    ServerIp;
		protected int       Port;
		protected int       SslPort;
		protected int       NetworkProtocol;
		protected string    Username;
		protected string    PassHash;
		protected string    UserType { get; private set; }
		protected static string            AppPath;
		protected static IProcessService   ProcessService;
		protected static string            ClientPath;

		protected CommonUpdater(string[] args, IProcessService updater)
		{
			ParseCommandLineArgs(args);
			AppPath        = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			ProcessService = updater;
		}

		protected static string GetInstallerFilePath(string installerNameRe)
		{
			string[] openFiles = Directory.GetFiles(AppPath, installerNameRe);
			if (openFiles == null || openFiles.Length == 0)
			{
				throw new FileNotFoundException("No Nay File Installer");
			}

			if (openFiles.Length > 1)
			{
				throw new Exception("Too much exe files is incomprehensible to run");
			}

			// GetFiles returns paths already rooted in AppPath, and Path.Combine returns a rooted
			// second argument unchanged, so the result is that full path.
			return Path.Combine(AppPath, openFiles[0]);
		}
		protected static void WriteToLog(string str)
		{
			Logger.WriteToLog(str);
		}
		private void ParseCommandLineArgs(string[] args)
		{

			// Starts at index 1, so the first argument is never read as a switch. Each switch
			// takes the next token as its value; a switch in last place is ignored, and so are
			// unknown tokens.
			for (int i = 1; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "-pname":
					{
						i++;
						if (i < args.Length)
						{
							ClientProcessName = args[i];
							WriteToLog("-pname=" + ClientProcessName);
						}
						break;
					}
					case "-server":
					{
						i++;
						if (i < args.Length)
						{
							ServerIp = args[i];
							WriteToLog("-server=" + ServerIp);
						}
						break;
					}
					case "-port":
						i++;
						if (i < args.Length)
						{
							// A non-numeric value becomes 8080, while leaving out -port altogether
							// keeps the port at 0.
							if (!int.TryParse(args[i], out Port))
							{
								Port = 8080;
							}
						}
						break;
					case "-connectionprotocol":
						i++;
						if (i < args.Length)
						{
							// Reads Port as already parsed, so -port must come before
							// -connectionprotocol for SslPort to receive it. Protocol 1 copies the
							// port into SslPort, and an unparsable value leaves the protocol at 0.
							int.TryParse(args[i], out NetworkProtocol);
							if (NetworkProtocol == 1)
							{
								SslPort = Port;
								WriteToLog("-sslport=" + SslPort);
							}
							else
							{
								WriteToLog("-port=" + Port);
							}
							WriteToLog("-connectionprotocol=" + NetworkProtocol);
						}
						break;
					case "-user":
					{
						i++;
						if (i < args.Length)
						{
							Username = args[i];
							WriteToLog("-user=" + Username);
						}
						break;
					}
					case "-pass":
					{
						i++;
						if (i < args.Length)
						{
							PassHash = args[i];
							WriteToLog("-pass=***");
						}
						break;
					}
					case "-usertype":
					{
						i++;
						if (i < args.Length)
						{
							UserType = args[i];
							WriteToLog("-usertype=" + UserType);
						}
						break;
					}
					case "-clientpath":
						i++;
						if (i < args.Length)
						{
							ClientPath = args[i];
							WriteToLog("-clientpath=" + ClientPath);
						}
						break;
				}
			}

			// The password and user type are optional; only these checks stop construction, and
			// they run in this order.
			if (string.IsNullOrEmpty(ClientProcessName))
			{
				throw new Exception("Not specified Parameter -Pname");
			}

			if (string.IsNullOrEmpty(ServerIp))
			{
				throw new Exception("Not assigned parameters -server");
			}
			if (string.IsNullOrEmpty(Username))
			{
				throw new Exception("Not assigned parameters -User");
			}
			if (string.IsNullOrEmpty(ClientPath))
			{
				throw new Exception("The -ClientPath parameter is not specified.");
			}
			if (!Directory.Exists(ClientPath))
			{
				throw new Exception("ClientPath folder does not exist: " + ClientPath);
			}

			if (!File.Exists(Path.Combine(ClientPath, ClientProcessName)))
			{
				throw new Exception("There is no program: " + ClientProcessName);
			}
		}
		protected void StartPlayerInstaller()
		{
			StartInstaller(PlayerInstallerNameRe, "/withoutdeps ");
		}
		protected static void StartInstaller(string installerNameRe, string args = "")
		{
			string installerPath = GetInstallerFilePath(installerNameRe);
			string parameters = "/verysilent /skiplang";

			if (WineEnvironment.IsWineUsed)
			{
				// обходим проблему отсутствия доступа у wine к элементам рабочего стола при создании ярлыков
				parameters += " /NOSHORTCUT";
			}

			WriteToLog("Run the installer.");
			// The bool overload waits for exit with the interface's default timeout of 60000, and
			// any exit code other than 0 throws. Under Wine the player installer gets '/verysilent
			// /skiplang /NOSHORTCUT /withoutdeps '.
			if (ProcessService.LaunchProgram(installerPath, parameters + " " + args, true) == 0)
			{
				WriteToLog("The installer successfully worked.");
			}
			else
			{
				throw new Exception("Mistake.The installer did not work. " + installerPath);
			}
		}
		public abstract void Update();
	}
}
