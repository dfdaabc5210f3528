/*
 * Entry point of the updater. It normalizes the arguments, calls MutexHelper.CheckMutex, starts
 * the log named by the first argument, and then chooses one update branch. The branches are tried
 * in a fixed order: NVR mode, a centralized server (CSU) worker from CasWorkersFactory, a legacy
 * server or client updater, and finally a rerun of Main with arguments read from a file. Any
 * exception, including arguments that match no branch, is logged and becomes exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorsaRel.CentralServerUpdate;
using DorsaRel.Updaters;
using UpdaterCommon;
using UpdaterCommon.Updaters;

namespace DorsaRel
{
    public static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            try
            {
                // Splitting runs before the emptiness check, so a lone quote character becomes two
                // empty strings and passes that check.
                args = SplitArgsByDoubleQuotes(args);

                if (args == null || args.Length == 0)
                    throw new ArgumentException("args");

                // -nvrmode is matched as a whole argument anywhere in the list, and in that mode
                // the check receives an empty string instead of args[0].
                MutexHelper.CheckMutex(args.Contains("-nvrmode") ? string.Empty : args[0]);

                Logger.Initialize(args[0]);

                Logger.WriteToLog("Running update");
                Logger.WriteToLog("All parameters: " + string.Join(" ", args));
                Logger.WriteToLog(@"First parameter: " + args[0]);

                var processService = new ProcessServiceWindows();

                if (args.Contains("-nvrmode"))
                {
                    Logger.WriteToLog("Switch to the NVR update branch");
                    return new NvrServerUpdaterWindows(args, processService).UpdateNvrServer();
                }

                // A null worker means the arguments are not a CSU request. Only this branch writes
                // its exit code to UpdaterExitCodeFilePath as well as returning it.
                var csuWorker = CasWorkersFactory.Create(args); // Processing the parameters of the starting upgrade on the CSU-server
                if (csuWorker != null)
                {
                    Logger.WriteToLog("Leaving in the branch of centralized server updates");

                    var result = csuWorker.Run();
                    if (result != 0)
                    {
                        Logger.WriteToLog($"Failed! CSU ended with an error.Error code - {result}");
                    }
                    else
                    {
                        Logger.WriteToLog("SUCCESS! CSU completed successfully");
                    }

                    File.WriteAllText(SysPaths.UpdaterExitCodeFilePath, result.ToString());

                    return result;
                }

                var updater = CreateUpdater(args); // Legacy Updators
                if (updater != null)
                {
                    // Legacy updaters report failure only by throwing, which the catch turns into
                    // 1; a normal return is always 0.
                    updater.Update();
                    return 0;
                }

                // -externalargs names a file of arguments, one a line (written before a reboot by
                // the NVR branch); the run carries on with them. Every other path throws and returns 1.
                for (int i = 0; i < args.Length; i++)
                {
                    // Start configuration 
                    if (args[i] == "-externalargs")
                    {
                        i++;
                        if (i >= args.Length)
                            break;

                        var newArgs = ReadExternalArgs(args[i]);
                        if (newArgs == null)
                            break;

                        // The rerun repeats the splitting, the mutex check and the logger setup
                        // using the file's first line. An empty file yields no arguments, so it
                        // returns 1.
                        return Main(newArgs);
                    }
                }

                throw new Exception("Unqualified code detected.");
            }
            catch (Exception e)
            {
                Logger.WriteToLog("Error: An unknown error occurred when updating: " + e.Message);

                // No exit code in standard
                // Return standard errors
                return 1;
            }
        }

        /// <summary>
        /// Each argument is split on double quotes and every piece is kept, including empty ones.
        /// For example, a"b gives a and b, while "x" gives an empty string, x, and an empty string.
        /// </summary>
        private static string[] SplitArgsByDoubleQuotes(string[] args)
        {
            var newArgs = new List<string>();
            foreach (var arg in args)
            {
                newArgs.AddRange(arg.Split(new[] { '"' }));
            }

            return newArgs.ToArray();
        }

        /// <summary>
        /// Returns null instead of throwing so that Main falls through to its exception path; each
        /// line of the file becomes one argument.
        /// </summary>
        private static string[] ReadExternalArgs(string fileWithExternalArgs)
        {
            Logger.WriteToLog(@"Transmitted external command line arguments in the file: '" + fileWithExternalArgs + @"'");

            try
            {
                return File.ReadAllLines(fileWithExternalArgs);
            }
            catch (Exception e)
            {
                Logger.WriteToLog("An error occurred when reading arguments from an external file." +
                    "Conventional arguments will be used." + e);

                return null;
            }
        }

        /// <summary>
        /// The mutex is fetched before the branch checks, but only ClientUpdater109 receives it. If
        /// both -serverupdate and -clientupdate are present, the server branch wins; -version
        /// selects ClientUpdater110.
        /// </summary>
        private static CommonUpdater CreateUpdater(string[] args)
        {
            var mutex = MutexHelper.GetMutex();

            if (args.Contains("-serverupdate"))
            {
                Logger.WriteToLog("Leaving the server update branch");
                return new ServerUpdater(args, new ProcessServiceWindows());
            }

            if (args.Contains("-clientupdate"))
            {
                Logger.WriteToLog("Leaving the customer update branch");

                if (args.Contains("-version"))
                    return new ClientUpdater110(args, new ProcessServiceWindows());

                return new ClientUpdater109(args, mutex, new ProcessServiceWindows());
            }

            return null;
        }
    }
}
