/*
 * Runs the server installer matched by ServerInstallerNameRe with no arguments, through the base
 * class StartInstaller. A failure is logged with the full exception and rethrown, and "Update
 * completed." is logged by the finally block in both cases.
 */
using System;
using UpdaterCommon;
using UpdaterCommon.Updaters;

namespace DorsaRel.Updaters
{
    public class ServerUpdater : CommonUpdater
    {
        public ServerUpdater(string[] args, IProcessService processService) : base(args, processService)
        { }

        private void StartServerInstaller()
        {
            StartInstaller(ServerInstallerNameRe, "");
        }
        public override void Update()
        {
            UpdateServer();
        }

        private void UpdateServer()
        {

            WriteToLog("Starting the installer.");
            try
            {
                StartServerInstaller();
                WriteToLog("The installer successfully worked.");
                return;
            }
            catch (Exception e)
            {
                WriteToLog("The installer did not work. See the log in the log below.");
                WriteToLog(e.ToString());
                throw;
            }
            finally
            {
                WriteToLog("Update completed.");
            }
        }
    }
}
