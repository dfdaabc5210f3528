/*
 * Template base for the central update workers: Run calls PrepareWork, DoWork and AfterWork in
 * order and maps an exception in each to its own exit code. Static helpers find and compare
 * numbered revert folders, whose names have four underscore-separated parts with a zero-padded
 * number first; subclasses reach them through protected wrappers.
 */
using System;
using System.IO;
using System.Linq;
using UpdaterCommon;
using DorsaRel.Utils;

namespace DorsaRel.CentralServerUpdate
{
    internal abstract class CasWorker
    {
        /// <summary>
        /// 3,600,000 ms, one hour; settable, and subclasses derive shorter limits from it.
        /// </summary>
        internal int DefaultTimeout { get; set; } = 3600000;
        protected readonly IProcessService ProcessService;    
        protected readonly IAppKiller AppKiller;

        protected CasWorker(IProcessService processService, IAppKiller appKiller)
        {
            ProcessService = processService;
            AppKiller = appKiller;
        }

        protected abstract int PrepareWork();
        protected abstract int DoWork();
        protected abstract void AfterWork(int workExitCode);

        /// <summary>
        /// A non-NoError PrepareWork result or exception ends the run before DoWork. A DoWork
        /// exception returns CentralUpdaterErrorApply and a RebootError result returns at once,
        /// both skipping AfterWork; any other result goes to AfterWork. Unless AfterWork throws,
        /// which gives CentralUpdaterErrorFinishing, Run returns DoWork's code, so a reverted
        /// failure still reports that failure.
        /// </summary>
        public int Run()
        {
            try
            {
                var prepareResult = PrepareWork();

                if (prepareResult != (int)ExitCode.NoError)
                {
                    Logger.LogError($"Preparation for work CSU worker passed unsuccessful. Output code = {prepareResult}");
                    return prepareResult;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error during preparation for the work of the CSU worker.");
                return (int)ExitCode.CentralUpdaterInitializeError;
            }

            int workResult;
            try
            {
                workResult = DoWork();

                if (workResult != (int)ExitCode.NoError)
                {
                    Logger.LogError($"The work of CSU worker went unsuccessful. Output code = {workResult}.Run follow-up action.");
                    if (workResult == (int)ExitCode.RebootError)
                    {
                        Logger.WriteToLog("Return the code - need to reboot.");

                        return workResult;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error during the work of the CAC worker.");

                return (int)ExitCode.CentralUpdaterErrorApply;
            }

            Logger.WriteToLog($"Run the subsequent actions of the CSU worker with the input code {workResult}.");

            try
            {
                AfterWork(workResult);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error during action after work CSU worker.");

                return (int)ExitCode.CentralUpdaterErrorFinishing;
            }

            return workResult;
        }

        /// <summary>
        /// Returns the full path of the revert subfolder with the greatest number prefix, or null
        /// when the revert directory is missing or holds no four-part names; other folders are
        /// ignored.
        /// </summary>
        internal static string FindLastFolderInReverts()
        {
            var path = SysPaths.RevertVersionInstallerPath;
            if (!Directory.Exists(path))
            {
                return null;
            }

            var listOfFolders = Directory.GetDirectories(path);

            // Seeds the search with the first numbered folder, so the loop only has to compare.
            var lastFolder = listOfFolders.FirstOrDefault(IsVersionedRevertFolder);
            if (string.IsNullOrWhiteSpace(lastFolder))
            {
                return null;
            }

            foreach (var folderInList in listOfFolders)
            {
                if (!IsVersionedRevertFolder(folderInList))
                {
                    continue;
                }

                // True means folderInList has the higher number, so the loop keeps the
                // highest-numbered folder.
                if (IsVersionedFolderNewer(folderInList, lastFolder))
                {
                    lastFolder = folderInList;
                }
            }

            // Directory.GetDirectories returns paths that already include path, so when path is
            // absolute, Path.Combine returns lastFolder unchanged.
            return Path.Combine(path, lastFolder);
        }

        /// <summary>
        /// Checks only the part count: a name such as 0003_v_d_t with four parts passes, while
        /// three or five parts fail; the number itself is not checked.
        /// </summary>
        internal static bool IsVersionedRevertFolder(string folderPath)
        {
            var onlyFolderName = Path.GetFileName(folderPath);
            if (string.IsNullOrWhiteSpace(onlyFolderName))
            {
                return false;
            }

            var substrings = onlyFolderName.Split('_');
            return substrings.Length == 4;
        }

        /// <summary>
        /// Compares the text before the first underscore ordinally, ignoring case. With four-digit
        /// zero-padded prefixes this matches numeric order: 0010 against 0009 first differs at the
        /// third character, where 1 is greater than 0, so it returns true. Prefixes of different
        /// lengths compare as text, not as numbers.
        /// </summary>
        internal static bool IsVersionedFolderNewer(string path1, string path2)
        {
            var onlyFolderName1 = Path.GetFileName(path1);
            var onlyFolderName2 = Path.GetFileName(path2);

            if (string.IsNullOrWhiteSpace(onlyFolderName1) || string.IsNullOrWhiteSpace(onlyFolderName2))
            {
                return false;
            }

            var firstPathBasis = onlyFolderName1.Split('_').First();
            var secondPathBasis = onlyFolderName2.Split('_').First();

            return String.Compare(firstPathBasis, secondPathBasis, StringComparison.OrdinalIgnoreCase) > 0;
        }

        protected string FindLastFolderInRevertsInternal()
        {
            return FindLastFolderInReverts();
        }

        /// <summary>
        /// Parses the text before the first underscore as an int, so 0007_… gives 7; a non-numeric
        /// prefix throws.
        /// </summary>
        protected int GetNumberOfVersionedRevertFolder(string folderPath)
        {
            var onlyFolderName = Path.GetFileName(folderPath);
            if (string.IsNullOrWhiteSpace(onlyFolderName))
            {
                throw new Exception("Invalid name of the Version Folder Rollback.");
            }

            var substrings = onlyFolderName.Split('_');

            if (substrings.Length < 1)
            {
                throw new Exception("Invalid name of the Version Folder Rollback.");
            }

            int result;
            if (!int.TryParse(substrings.First(), out result))
            {
                throw new Exception("Invalid name of the Version Folder Rollback.");
            }

            return result;
        }

        protected bool IsVersionedRevertFolderInternal(string folderPath)
        {
            return IsVersionedRevertFolder(folderPath);
        }

        /// <summary>
        /// Builds number_version_date_time, padding the number to four digits (7 becomes 0007) and
        /// leaving the date and time parts unpadded. A version containing an underscore would
        /// produce more than four parts, so IsVersionedRevertFolder would reject the folder and
        /// pruning would delete it.
        /// </summary>
        protected string GetVersionedRevertFolderNameByNumber(int number, string version)
        {
            var now = DateTime.Now;
            var folderNumber = number.ToString("0000");
            var todayStr = $"{now.Year}-{now.Month}-{now.Day}";
            var timeStr = $"{now.Hour}-{now.Minute}-{now.Second}";
            return string.Join("_", folderNumber, version, todayStr, timeStr);
        }

        protected bool IsVersionedFolderNewerInternal(string path1, string path2)
        {
            return IsVersionedFolderNewer(path1, path2);
        }

        /// <summary>
        /// BackupFolderName is not readonly; the four folders below take its value at type
        /// initialization and do not follow later changes.
        /// </summary>
        protected static string BackupFolderName = Path.Combine(SysPaths.ExecutablePath, "Backup");
        protected static readonly string BackupBinariesFolderName = Path.Combine(BackupFolderName, "Binaries");
        protected static readonly string BackupRegistryFolderName = Path.Combine(BackupFolderName, "Registry");
        protected static readonly string BackupShortcutsFolderName = Path.Combine(BackupFolderName, "Shortcuts");
        protected static readonly string BackupConfigsFolderName = Path.Combine(BackupFolderName, "Configs");
    }
}
