/*
 * Turns command-line arguments into one worker. Create uppercases the arguments and checks the
 * switches in a fixed order: update, then revert, then config backup. It builds one process
 * service and one app killer, hands them to whichever worker is chosen, and returns null when no
 * switch matches.
 */
using System.Linq;

using DorsaRel.Updaters;

namespace DorsaRel.CentralServerUpdate
{
	internal class CasWorkersFactory
	{
		private const string CentralServerUpdateParameterName = "-safeserverupdate";
		private const string CentralServerRevertParameterName = "-serverrevert";
		private const string CentralServerConfigBackupParameterName = "-serverbackup";

		public static CasWorker Create(string[] externalArgs)
		{
			// Uppercasing here makes switch matching case-insensitive. The original array is still
			// used for the install path, so the path keeps its case.
			var args = externalArgs.Select(s => s.ToUpperInvariant()).ToArray();

			CasWorker worker = null;

			var processService = new ProcessServiceWindows();
			var appKillerService = new AppKillerWindows(processService);

			if (args.Contains(CentralServerUpdateParameterName.ToUpperInvariant()))
			{
				var installationPath = GetInstallationPathFromArgs(externalArgs);
				var language = GetLanguageFromArgs(args);
				var isCommon = GetIsCommonFromArgs(args);

				worker = new CasUpdater(processService, appKillerService, installationPath, language, isCommon);
			}
			else if (args.Contains(CentralServerRevertParameterName.ToUpperInvariant()))
			{
				var isCommon = GetIsCommonFromArgs(args);

				worker = new CasReverter(processService, appKillerService, isCommon);
			}
			else if(args.Contains(CentralServerConfigBackupParameterName.ToUpperInvariant()))
			{
				worker = new CasBackuper(processService, appKillerService);
			}

			return worker;
		}

		/// <summary>
		/// Takes the last argument that contains /LANG and returns the text after its first '=', so
		/// /LANG=RU gives RU while /LANG or /LANG= give an empty string. The pre-increment steps
		/// past '=' before the length check.
		/// </summary>
		private static string GetLanguageFromArgs(string[] args)
		{
			var langParamIndex = -1;

			for (var i = 0; i < args.Length; i++)
			{
				if (args[i].Contains("/LANG"))
				{
					langParamIndex = i;
				}
			}

			if (langParamIndex < 0)
			{
				return string.Empty;
			}

			var cmdLine = args[langParamIndex];
			var assignIndex = cmdLine.IndexOf('=');

			if (assignIndex < 0 || ++assignIndex >= cmdLine.Length)
			{
				return string.Empty;
			}

			return cmdLine.Substring(assignIndex);
		}

		private static bool GetIsCommonFromArgs(string[] args)
		{
			return args.Any(t => t.ToUpperInvariant() == "/COMMON");
		}

		/// <summary>
		/// Returns the argument after the last -DIR, so "-dir C:\App" gives C:\App. It returns an
		/// empty string when -DIR is absent or is the final argument.
		/// </summary>
		private static string GetInstallationPathFromArgs(string[] args)
		{
			var argIndex = -1;

			for (var i = 0; i < args.Length; i++)
			{
				if (args[i].ToUpperInvariant() == "-DIR")
				{
					argIndex = i;
				}
			}

			if (argIndex < 0)
			{
				return string.Empty;
			}

			argIndex++;

			if (argIndex >= args.Length)
			{
				return string.Empty;
			}

			return args[argIndex];
		}
	}
}
