/*
 * Implements IProcessService on System.Diagnostics.Process. It finds running processes by
 * directory or by name pattern and launches programs either through the shell, getting only an
 * exit code, or with captured output. Returned process arrays pass ownership of their Process
 * objects to the caller, while those filtered out are disposed here. LaunchManagedProgram counts
 * only exit code 0 as success, and the int LaunchProgram turns launch errors into -1, while the
 * ProgramResult overload lets them propagate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UpdaterCommon;

namespace DorsaRel.Updaters
{
    public class ProcessServiceWindows : IProcessService
    {
        /// <summary>
        /// The comparison is exact apart from case, so a searchPath of C:\App\ never matches the
        /// directory C:\App. Processes whose main module can't be read, for example because access
        /// is denied or the process has exited, are logged, disposed and skipped.
        /// </summary>
        public Process[] GetProcessesByPath(string searchPath)
        {
            var lst = new List<Process>();
            try
            {
                var processes = Process.GetProcesses();
                if (processes.Length > 0)
                {
                    foreach (var pr in processes)
                    {
                        try
                        {
                            var processPath = Path.GetDirectoryName(pr.MainModule.FileName);
                            if (processPath != null && string.Equals(processPath, searchPath, StringComparison.InvariantCultureIgnoreCase))
                                lst.Add(pr);
                            else
                                pr.Dispose();
                        }
                        catch (Exception e)
                        {
                            Logger.WriteToLog("Error processing the process: " + e.Message);
                            pr.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog("Error processing the process: " + e.Message);
            }

            return lst.ToArray();
        }

        public bool LaunchManagedProgram(string pname, String pargs, bool waitExit)
        {
            // The default timeout is 60000 ms, one minute.
            return LaunchManagedProgram(pname, pargs, waitExit, 60000);
        }

        public bool LaunchManagedProgram(string pname, String pargs, bool waitExit, int timeOut)
        {
            return (this.LaunchProgram(pname, pargs, waitExit, timeOut) == 0);
        }

        /// <summary>
        /// Output is read through events so that a child writing more than a pipe buffer holds does
        /// not block. On timeout the process is killed and its exit code is returned anyway.
        /// </summary>
        public ProgramResult LaunchProgram(string path, string arguments, int timeoutMs)
        {
            using (var process = new Process())
            {
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = path,
                    Arguments = arguments,
                    RedirectStandardInput = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                var outputBuilder = new StringBuilder();
                var errorOutputBuilder = new StringBuilder();

                // The final event of each stream carries null Data, which AppendLine adds as an
                // empty line.
                process.OutputDataReceived += (sender, args) => { outputBuilder.AppendLine(args.Data); };
                process.ErrorDataReceived += (sender, args) => { errorOutputBuilder.AppendLine(args.Data); };

                process.Start();

                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                if (!process.WaitForExit(timeoutMs))
                {
                    process.Kill();
                }

                // Waits for the killed process to exit and for the output read to its end, so
                // ExitCode can be read and no last lines are missing.
                process.WaitForExit();

                return new ProgramResult(process.ExitCode, outputBuilder.ToString(), errorOutputBuilder.ToString());
            }
        }

        /// <summary>
        /// UseShellExecute is true, so nothing is redirected. When not waiting, it returns the exit
        /// code if the process has already ended and 0 otherwise. After a timeout it kills the
        /// process and waits up to another minute. Any exception, such as a missing file or an
        /// unreadable ExitCode, is logged and gives -1.
        /// </summary>
        public int LaunchProgram(string pname, String pargs, bool waitExit, int timeOut)
        {
            try
            {
                using (var process = new Process())
                {
                    process.StartInfo.FileName = pname;
                    process.StartInfo.Arguments = pargs;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = true;
                    process.Start();

                    if (!waitExit)
                        return process.HasExited ? process.ExitCode : 0;

                    if (!process.WaitForExit(timeOut))
                    {
                        process.Kill();
                        process.WaitForExit(60000);
                    }

                    return process.ExitCode;
                }
            }

            catch (Exception e)
            {
                Logger.WriteToLog("Error starting the program (" + pname + " " + pargs + "): " + e.Message);
                return (-1);
            }
        }

        public Process[] GetProcessesByNameTemplate(string nameTemplate, string excludeProcessNameTemplate)
        {
            // Every process with this program's name is excluded, not only this instance. An empty
            // exclusion pattern matches every name, so the result is then empty.
            var processes = Process.GetProcesses();
            string currentProcessName;
            using (var currentProcess = Process.GetCurrentProcess())
                currentProcessName = currentProcess.ProcessName;

            // Substring match is case-sensitive. The current process, names containing the
            // exclusion pattern and processes that ended before their name could be read are left
            // out and released.
            return processes
                .Where(process =>
                {
                    try
                    {
                        var matches = process.ProcessName.Contains(nameTemplate) &&
                            process.ProcessName != currentProcessName && !process.ProcessName.Contains(excludeProcessNameTemplate);
                        if (!matches)
                            process.Dispose();
                        return matches;
                    }
                    catch (InvalidOperationException)
                    {
                        process.Dispose();
                        return false;
                    }
                })
                .ToArray();
        }
    }
}
