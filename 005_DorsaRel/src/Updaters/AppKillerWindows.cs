/*
 * Stops a fixed Windows service and force-kills processes whose names match a template, and it can
 * schedule this executable to run again after a forced reboot. KillAll sends the stop through the
 * injected process service. It then kills matching processes once per second until none remain or
 * SecondsForKillingProcesses passes have run, and reports whether any survived. RebootMachine
 * writes a RunOnce registry entry before it triggers the restart.
 */
using System;
using System.Linq;
using System.Threading;
using CommonTools;
using CommonTools.RegistryKey;
using DorsaRel.CentralServerUpdate;
using DorsaRel.Utils;
using UpdaterCommon;

namespace DorsaRel.Updaters
{
    internal class AppKillerWindows : IAppKiller
    {
        private readonly IProcessService _processService;

        /// <summary>
        /// Caps the kill loop at one pass per second, so the default allows roughly three minutes.
        /// </summary>
        public int SecondsForKillingProcesses { get; set; } = 180;

        public AppKillerWindows(IProcessService processService)
        {
            _processService = processService;
        }
        
        public bool KillAll()
        {
            var serviceName = "LornelioServer";
            Logger.WriteToLog("Foot service " + serviceName);
            _processService.LaunchManagedProgram("sc", "stop " + serviceName, true);
            return  KillAllProcessesByNameTemplate("Lornelio","Installer");
        }

        public void RebootMachine(string cmdArgs)
        {
            Logger.WriteToLog("Restart the car.");

            var assemblyPathWithName = SysPaths.ExecutablePathWithName + " " + cmdArgs;
            // Written under RunOnce in the 32-bit HKLM view, so Windows starts the executable with
            // cmdArgs once after the reboot and then removes the entry.
            WinRegistryHelper.WriteHklm32RegKeyValue(RegistryKeyUtil.GetSoftwareKey("Microsoft\\Windows\\CurrentVersion\\RunOnce"), "DorsaRel", assemblyPathWithName);
            Logger.WriteToLog("RunOnceData = '" + assemblyPathWithName + "'");

            _processService.LaunchProgram("shutdown", "-r -t 0 -f", true, 60000);
            Thread.Sleep(5000);
        }
        
        private bool KillAllProcessesByNameTemplate(string processNameTemplate, string noKillProcessNameTemplate)
        {
            var currentCounter = 0;
            var maxCounter = SecondsForKillingProcesses;
            var foundProcesses = _processService.GetProcessesByNameTemplate(processNameTemplate, noKillProcessNameTemplate);
            // Each pass kills every process still alive, ignoring failures such as a process that
            // exits meanwhile, then waits a second and queries again. The counter breaks out after
            // SecondsForKillingProcesses + 1 passes, which is 181 with the default.
            while (foundProcesses != null && foundProcesses.Length > 0)
            {
                if (foundProcesses.Length > 0)
                {
                    foreach (var p in foundProcesses)
                    {
                        Logger.WriteToLog($"A working application has been detected ({p.ProcessName} Id - {p.Id}). Waiting for 1 second.");
                        try
                        {

                            if (!p.HasExited)
                                p.Kill();
                        }catch(Exception ex){ }
                    }
                    Thread.Sleep(1000);
                }
                foundProcesses = _processService.GetProcessesByNameTemplate(processNameTemplate, noKillProcessNameTemplate);
                currentCounter++;
                if (currentCounter > maxCounter)
                    break;
            }

            // A fresh query decides the result, so a process that survived the last pass yields
            // false.
            return !_processService.GetProcessesByNameTemplate(processNameTemplate, noKillProcessNameTemplate).Any();
        }
    }
}
