using UpdaterCommon;

namespace DorsaRel.CentralServerUpdate
{
    /// <summary>
    /// Results of the centralized update workers, written to the UpdaterExitCode file. They follow
    /// LornelioUpdateExitCodes; the last three are the server installer's own success codes.
    /// </summary>
    internal enum ExitCode
    {
        NoError = (int)LornelioUpdateExitCodes.Success,
        Error = (int)LornelioUpdateExitCodes.InstallerNotFound,
        CentralUpdaterInitializeError = (int)LornelioUpdateExitCodes.UnknownPrepareWorkError,
        CentralUpdaterErrorApply = (int)LornelioUpdateExitCodes.UnknownWorkError,
        CentralUpdaterErrorFinishing = (int)LornelioUpdateExitCodes.UnknownAfterWorkError,
        CentralUpdaterBackupError = (int)LornelioUpdateExitCodes.BackupFailed,
        CentralUpdaterError = (int)LornelioUpdateExitCodes.InstallerFailed,
        ServerStartUpError = (int)LornelioUpdateExitCodes.PortFileNotExist,
        /// <summary>The saved updater found no installation to back up (CasExitCodes.AppIsNotInstalled).</summary>
        FileNotFoundError = (int)LornelioUpdateExitCodes.ApplicationNotInstalled,
        RebootError = (int)LornelioUpdateExitCodes.NeedToReboot,
        ServerReboot = 21,
        WithoutReboot = 22,
        InterruptionError = 23,
    }

    /// <summary>
    /// Results of the backup and revert workers.
    /// </summary>
    internal enum CasExitCodes
    {
        Success = (int)ExitCode.NoError,
        CreatingErrorBackup = (int)LornelioUpdateExitCodes.BackupUnknownError,
        AppIsNotInstalled = (int)ExitCode.FileNotFoundError,
        /// <summary>An old backup could not be removed.</summary>
        BackupError = (int)LornelioUpdateExitCodes.RemoveOldBackupError,
        /// <summary>A backup could not be restored.</summary>
        RestoreBackupError = (int)LornelioUpdateExitCodes.RestoreBackupError,
        ManualRebootNecessary = 18,
    }
}
