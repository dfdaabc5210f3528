/*
 * Copies shortcut folders into a backup folder and puts them back. Both directions return the full
 * paths of the files found afterwards as newline-prefixed text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using DorsaRel.Utils;

namespace DorsaRel.CentralServerUpdate
{
	internal class ShortcutsBackuper
	{
		public string BackupShortcuts(string outputDirectoryPath)
		{
			var resultBackupedFiles = new List<string>();

			foreach (var shortcutsPath in SysPaths.ShortcutsPath)
			{
				DirectoryInfo shortcutsDirectoryInfo = new DirectoryInfo(shortcutsPath);
				// Each source folder is placed under its own last folder name, so a source ending
				// in \App becomes <output>\App. The restore step reuses that subfolder name.
				string newDirectoryPath = Path.Combine(outputDirectoryPath, shortcutsDirectoryInfo.Name);

				FileSystem.ReplaceDirectory(shortcutsPath, newDirectoryPath, true);

				var copiedFilesDirectoryInfo = new DirectoryInfo(newDirectoryPath);
				// Only files directly inside the copied folder are listed, not files in its
				// subfolders.
				var copiedFileList = copiedFilesDirectoryInfo.EnumerateFiles().Select(info => info.FullName);

				resultBackupedFiles.AddRange(copiedFileList);
			}

			return resultBackupedFiles
				.Aggregate(string.Empty, (s, s1) => s + System.Environment.NewLine + s1);
		}

		public string RestoreBackupShortcuts(string backupShortcutsDirectory)
		{
			var resultBackupedFiles = new List<string>();
			DirectoryInfo shortcutsBackupDirInfo = new DirectoryInfo(backupShortcutsDirectory);

			foreach (var dir in shortcutsBackupDirInfo.GetDirectories())
			{
				// Every backed-up subfolder is restored under SysPaths.SystemShortcutsPath,
				// whichever source path it came from.
				string newDirectoryPath = Path.Combine(SysPaths.SystemShortcutsPath, dir.Name);

				FileSystem.ReplaceDirectory(dir.FullName, newDirectoryPath, true);

				var copiedFilesDirectoryInfo = new DirectoryInfo(newDirectoryPath);
				var copiedFileList = copiedFilesDirectoryInfo.EnumerateFiles().Select(info => info.FullName);

				resultBackupedFiles.AddRange(copiedFileList);
			}

			return resultBackupedFiles
				.Aggregate(string.Empty, (s, s1) => s + System.Environment.NewLine + s1);
		}
	}
}
