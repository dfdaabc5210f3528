/*
 * Keeps a single updater running per argument suffix: CheckMutex waits up to 5 seconds for a named
 * global mutex and ends the process with exit code 0 if it cannot get it, while the static field
 * keeps the mutex alive for GetMutex.
 */
using System;
using System.Threading;

namespace UpdaterCommon
{
	public static class MutexHelper
	{
		static Mutex _mutex;

		public static Mutex GetMutex()
		{
			return _mutex;
		}

		public static void CheckMutex(string args)
		{
			bool firstApplicationInstance;
			try
			{
				_mutex = new Mutex(false, @"Global\McUpdater1983" + args, out firstApplicationInstance);
				firstApplicationInstance = _mutex.WaitOne(5000);
			}
			catch (AbandonedMutexException)
			{
				// The previous owner ended without releasing the mutex; the wait has acquired it.
				firstApplicationInstance = true;
			}
			catch (Exception ex)
			{
				firstApplicationInstance = false;
				Logger.WriteToLog(ex, "Failed to capture mutex");
			}

			if (!firstApplicationInstance)
			{
				Environment.Exit(0);
			}
		}
	}
}
