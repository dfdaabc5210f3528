/*
 * Contract for finding processes, either by the folder they run from or by a name pattern, and for
 * launching programs with or without waiting for them to exit.
 */
using System.Diagnostics;

namespace UpdaterCommon
{
    public interface IProcessService
    {
        Process[] GetProcessesByPath(string searchPath);
        bool LaunchManagedProgram(string pname, string pargs, bool waitExit);
        ProgramResult LaunchProgram(string path, string arguments, int timeoutMs);
        int LaunchProgram(string pname, string pargs, bool waitExit, int timeOut = 60000);
        Process[] GetProcessesByNameTemplate(string nameTemplate, string excludeProcessNameTemplate);
    }
}
