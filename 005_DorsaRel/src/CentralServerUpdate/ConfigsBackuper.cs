/*
 * Copies the application config folder into a backup folder and back again, logging each step and
 * returning the file list that results.
 */
using System.IO;
using System.Linq;

using UpdaterCommon;

using DorsaRel.Utils;

namespace DorsaRel.CentralServerUpdate
{
	internal class ConfigsBackuper
	{
		private static string ConfigsPath => SysPaths.AppConfigsPath;

		public string BackupConfigs(string outputDirPath)
		{
			if (!Directory.Exists(ConfigsPath))
			{
				Logger.LogError($"Path to configs {ConfigsPath} is not found. Package configs was not made.");

				return string.Empty;
			}

			Logger.WriteToLog($"Copy configs from {ConfigsPath} to {outputDirPath}.");

			FileSystem.CopyFiles(ConfigsPath, outputDirPath);

			var copiedFilesDirInfo = new DirectoryInfo(outputDirPath);
			var copiedFileList = copiedFilesDirInfo.EnumerateFiles().Select(info => info.FullName);

			// Lists every top-level file now in the output folder, not only the ones just copied.
			// Each path is preceded by a newline, so the text starts with a line break and an
			// empty folder gives an empty string.
			return copiedFileList.Aggregate(string.Empty, (s, s1) => s + System.Environment.NewLine + s1);
		}

		public string RestoreConfigsFromBackup(string backupConfigsFolder)
		{
			Logger.WriteToLog($"Restoring configs from {backupConfigsFolder} to {ConfigsPath}.");
			FileSystem.CopyFiles(backupConfigsFolder, ConfigsPath);

			var restoreFilesDirInfo = new DirectoryInfo(ConfigsPath);
			var restoreFileList = restoreFilesDirInfo.EnumerateFiles().Select(info => info.FullName);

			return restoreFileList.Aggregate(string.Empty, (s, s1) => s + System.Environment.NewLine + s1);
		}
	}
}
