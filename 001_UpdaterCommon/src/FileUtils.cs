/*
 * Walks a folder tree either to copy it or to find files another process holds open, visiting the
 * files of each folder first and then recursing into its subfolders. CopyFolder carries on past
 * individual failures, logs each one and returns false if anything went wrong.
 * IsFolderContainsLockedFiles stops at the first hit and counts any error as a lock, so callers
 * get the cautious answer.
 */
using System;
using System.IO;
using System.Threading;

namespace UpdaterCommon
{
	public static class FileUtils
	{
		/// <summary>
		/// Overwrites files of the same name but never deletes files that exist only in the
		/// destination, so copying over an older tree leaves those extra files in place.
		/// </summary>
		public static bool CopyFolder(string sourceFolder, string destFolder)
		{
			try
			{
				var result = true;
				if (!Directory.Exists(destFolder))
				{
					Directory.CreateDirectory(destFolder);
				}
				try
				{
					string[] files = Directory.GetFiles(sourceFolder);
					foreach (string file in files)
					{
						string name = Path.GetFileName(file);
						string dest = Path.Combine(destFolder, name);
						try
						{
							File.Copy(file, dest, true);
						}
						catch (Exception e)
						{
							Logger.WriteToLog($"Error copying a file ({name} -> {dest}): {e.Message}");
							result = false;
						}
					}
				}
				catch (Exception e)
				{

					Logger.WriteToLog($"Error when copying a folder ({sourceFolder} -> {destFolder}): {e.Message}");
					result = false;
				}

				try
				{
					string[] folders = Directory.GetDirectories(sourceFolder);
					foreach (string folder in folders)
					{
						string name = Path.GetFileName(folder);
						string dest = Path.Combine(destFolder, name);


						// A failed subfolder marks the whole copy as failed, but the remaining
						// subfolders are still copied.
						if (!CopyFolder(folder, dest))
						{
							result = false;
							Logger.WriteToLog($"Error copying subfolders ({name} -> {dest})");
						}
					}
				}
				catch (Exception e)
				{

					Logger.WriteToLog($"Error copying subfolders ({sourceFolder} -> {destFolder}): {e.Message}");
					result = false;
				}

				return result;
			}
			catch (Exception ex)
			{
				Logger.WriteToLog($"Error when copying a folder ({sourceFolder} -> {destFolder}): {ex.Message}");
				return false;
			}
		}

		/// <summary>
		/// A file counts as locked when it cannot be opened for exclusive read-write access,
		/// whatever the cause, including missing permission. A failed open gets one retry after a 1
		/// ms pause, and only two failures in a row return true.
		/// </summary>
		static bool IsFileLocked(string fileName)
		{
			try
			{
				using (var stream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { stream.Close(); }
				return false;
			}
			catch (Exception)
			{
				Thread.Sleep(1);
				try
				{
					using (var stream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { stream.Close(); }
					return false;
				}
				catch (Exception) { }
			}
			return true;
		}

		public static bool IsFolderContainsLockedFiles(string sourceFolder)
		{
			try
			{
				try
				{
					// A folder that does not exist has nothing locked in it, so the check passes.
					if (!Directory.Exists(sourceFolder))
					{
						return false;
					}
					string[] files = Directory.GetFiles(sourceFolder);
					foreach (string file in files)
					{
						if (IsFileLocked(file))
						{
							Logger.WriteToLog($"The file is blocked: {file}");
							return true;
						}
					}
				}
				catch (Exception)
				{

					// Errors while listing or probing are reported as locked, so callers treat a
					// folder they could not inspect as unusable.
					Logger.WriteToLog($"Error checking folders to locked files ({sourceFolder})");
					return true;
				}

				try
				{
					string[] folders = Directory.GetDirectories(sourceFolder);
					foreach (string folder in folders)
					{
						if (IsFolderContainsLockedFiles(folder))
						{
							Logger.WriteToLog($"Error checking the subfolder to locked files ({folder})");
							return true;
						}
					}
				}
				catch (Exception)
				{

					Logger.WriteToLog($"Error checking subfolders to locked files ({sourceFolder})");
					return true;
				}
				return false;
			}
			catch (Exception)
			{
				Logger.WriteToLog($"Error checking folders to locked files ({sourceFolder})");
				return true;
			}
		}
	}
}
