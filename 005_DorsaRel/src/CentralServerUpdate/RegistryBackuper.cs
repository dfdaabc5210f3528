/*
 * Saves and restores a fixed set of registry branches as .reg files through WinRegistryHelper, in
 * both the 64-bit and 32-bit views. BackupRegistry writes a numbered pair of files per branch and
 * then logs the value names of those branches. RestoreRegistryFromBackup imports every .reg file
 * in a folder and picks the view from each file name. A failed export or import for one branch or
 * file is logged and the loop moves on, so neither method throws for such a failure.
 */
using System;
using System.IO;

using UpdaterCommon;

using DorsaRel.Exceptions;
using DorsaRel.Utils;

namespace DorsaRel.CentralServerUpdate
{
	internal class RegistryBackuper
	{
		/// <summary>
		/// Holds five branches: the GetSimpleBrandKey result for HKCU and for HKLM, the HKLM Run
		/// and Uninstall keys, and the services key for Server. Each array index becomes the number
		/// in the backup file names, so reordering changes which file holds which branch.
		/// </summary>
		private static readonly string[] RegistryKeys = new[]
		                                                {
			                                                CommonTools.RegistryKey.RegistryKeyUtil.GetSimpleBrandKey(
				                                                string.Empty,
				                                                CommonTools.RegistryKey.RegistryKeyLocation.Hkcu),
			                                                CommonTools.RegistryKey.RegistryKeyUtil.GetSimpleBrandKey(
				                                                string.Empty,
				                                                CommonTools.RegistryKey.RegistryKeyLocation.Hklm),
			                                                CommonTools.RegistryKey.RegistryKeyUtil.GetWindowsRunKey(
				                                                CommonTools.RegistryKey.RegistryKeyLocation.Hklm,
				                                                CommonTools.RegistryKey.RegistryWowVersion.Default),
			                                                CommonTools.RegistryKey.RegistryKeyUtil.GetWindowsUninstallKey(
				                                                CommonTools.RegistryKey.RegistryKeyLocation.Hklm,
				                                                CommonTools.RegistryKey.RegistryWowVersion.Default),
			                                                CommonTools.RegistryKey.RegistryKeyUtil.GetControlSetServicesKey(
				                                                "Server",
				                                                CommonTools.RegistryKey.RegistryKeyLocation.Hklm),
		                                                };

		private readonly WinRegistryHelper _registryHelper;

		public RegistryBackuper(IProcessService processService)
		{
			_registryHelper = new WinRegistryHelper(processService);
		}

		public void BackupRegistry(string outputDirectoryPath)
		{
			for (int i = 0; i < RegistryKeys.Length; i++)
			{
				// For index 2 this gives RegistryBackup2_x64.reg and RegistryBackup2_x32.reg. The
				// x64 in the name is what the restore step later reads to choose Import64.
				string fileName = Path.Combine(outputDirectoryPath, $"RegistryBackup{i}_x64.reg");
				string fileName32 = Path.Combine(outputDirectoryPath, $"RegistryBackup{i}_x32.reg");

				Logger.WriteToLog($"Backing up registry branch {RegistryKeys[i]} in {fileName}.");

				try
				{
					if (!_registryHelper.Export64(RegistryKeys[i], fileName))
					{
						// A false result becomes an exception only so that the catch below logs it
						// like any other failure. The x32 export for the same branch still runs.
						throw new RegistryBackuperException("The utility returned the error code! = 0. Perhaps arch is not x64.");
					}
				}
				catch (Exception exc)
				{
					Logger.LogError(exc, "An error occurred while creating a registry branch backup " + RegistryKeys[i] + " for '" + fileName + "'");
				}

				Logger.WriteToLog($"Backing up registry branch {RegistryKeys[i]} in {fileName32}.");

				try
				{
					if (!_registryHelper.Export32(RegistryKeys[i], fileName32))
					{
						throw new RegistryBackuperException("The utility returned the error code! = 0. Perhaps arch is not x32 (x86).");
					}
				}
				catch (Exception exc)
				{
					Logger.LogError(exc, "An error occurred while creating a registry branch backup " + RegistryKeys[i] + " for '" + fileName32 + "'");
				}
			}

			// Runs once after all exports, whether or not they succeeded.
			LogRegistry();
		}

		public void RestoreRegistryFromBackup(string backupDirectoryPath)
		{
			var regFiles = Directory.GetFiles(backupDirectoryPath, "*.reg");

			foreach (var regFile in regFiles)
			{
				// Any file whose name contains x64 goes to Import64. Every other .reg file goes to
				// Import32, including files not written by BackupRegistry.
				bool is64 = Path.GetFileName(regFile).Contains("x64");
				Logger.WriteToLog($"Restoring the registry branch backup from the file {regFile}.");
				if (is64)
				{
					try
					{
						if (!_registryHelper.Import64(regFile))
						{
							throw new RegistryBackuperException("The utility returned the error code! = 0. Perhaps arch is not x64.");
						}
					}
					catch (Exception exc)
					{
						Logger.LogError(exc, "An error occurred while recovering from the backup of the registry branch from the file '" + regFile + "'.");
					}
				}
				else
				{
					try
					{
						if (!_registryHelper.Import32(regFile))
						{
							throw new RegistryBackuperException("The utility returned the error code! = 0. Perhaps arch is not x32 (x86).");
						}
					}
					catch (Exception exc)
					{
						Logger.LogError(exc, "An error occurred while recovering from the backup of the registry branch from the file '" + regFile + "'.");
					}
				}
			}
		}

		/// <summary>
		/// Reads the branches live through RegistryLogger and writes their value names to the log.
		/// It mirrors RegistryKeys but calls the overloads that take no location or view argument.
		/// </summary>
		private void LogRegistry()
		{
			Logger.WriteToLog("Logging backed up branch of registry.");

			var registryLogger = new RegistryLogger();

			registryLogger.LogRegistryHkcuBranch(CommonTools.RegistryKey.RegistryKeyUtil.GetSimpleBrandKey(string.Empty));

			registryLogger.LogRegistryHklmBranch(CommonTools.RegistryKey.RegistryKeyUtil.GetSimpleBrandKey(string.Empty));

			registryLogger.LogRegistryHklmBranch(CommonTools.RegistryKey.RegistryKeyUtil.GetWindowsRunKey());

			registryLogger.LogRegistryHklmBranch(CommonTools.RegistryKey.RegistryKeyUtil.GetWindowsUninstallKey());

			registryLogger.LogRegistryHklmBranch(CommonTools.RegistryKey.RegistryKeyUtil.GetControlSetServicesKey("Server"));
		}
	}
}
