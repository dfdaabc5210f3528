/*
 * Writes the value names of one registry branch to the log, reading from HKCU or HKLM. The two
 * methods differ only in the hive they open.
 */
using System;

using UpdaterCommon;

using CommonTools.RegistryKey;

using Microsoft.Win32;

namespace DorsaRel.CentralServerUpdate
{
	internal class RegistryLogger
	{
		public void LogRegistryHkcuBranch(string registryBranch)
		{
			Logger.WriteToLog($"Registry branch {RegistryKeyLocation.Hkcu.ToNode()} {registryBranch}:");

			try
			{
				// OpenSubKey opens the key read-only and returns null when the key is absent,
				// which is logged as Null. A key that exists but has no values is logged as Empty.
				using (var regKey = Registry.CurrentUser.OpenSubKey(registryBranch))
				{
					if (regKey == null)
					{
						Logger.WriteToLog("Null");

						return;
					}

					string[] values = regKey.GetValueNames();

					if (values.Length == 0)
					{
						Logger.WriteToLog("Empty");

						return;
					}

					foreach (var value in values)
					{
						Logger.WriteToLog(value);
					}
				}
			}
			catch (Exception exc)
			{
				// Errors while reading, such as denied access, are logged rather than rethrown, so
				// the caller carries on.
				Logger.LogError(exc, "Error reading the registry branch.");
			}
		}

		public void LogRegistryHklmBranch(string registryBranch)
		{
			Logger.WriteToLog($"Registry branch {RegistryKeyLocation.Hklm.ToNode()} {registryBranch}:");

			try
			{
				using (var regKey = Registry.LocalMachine.OpenSubKey(registryBranch))
				{
					if (regKey == null)
					{
						Logger.WriteToLog("Null");

						return;
					}

					string[] values = regKey.GetValueNames();

					if (values.Length == 0)
					{
						Logger.WriteToLog("Empty");

						return;
					}

					foreach (var value in values)
					{
						Logger.WriteToLog(value);
					}
				}
			}
			catch (Exception exc)
			{
				Logger.LogError(exc, "Error reading the registry branch.");
			}
		}
	}
}
