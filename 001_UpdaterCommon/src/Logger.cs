/*
 * Appends timestamped lines to one log file per process run under a common application-data
 * folder, and swallows every I/O error so logging never breaks the caller. Call Initialize first:
 * the file path is fixed on first use, so a write made before it freezes a file name without the
 * updater key.
 */
using System;
using System.IO;
using System.Text;

namespace UpdaterCommon
{
	public static class Logger
    {
		public const string AppLogsTimeFormat = "yyyy-MM-dd#HH_mm_ss";
        private const string AppName = "DorsaRel";
        private static string _updaterKey;
        private static string _logFilePath;
		private static string _logsPath = "";
        public static string LogFilePath
		{
			get
			{
				if (string.IsNullOrEmpty(_logFilePath))
				{
					// Names the run's folder from the current time in AppLogsTimeFormat, whose '#'
					// and '_' separators keep the name free of ':', which Windows paths do not
					// allow.
					string logDir = Path.Combine(LogsPath, "Logs_DorsaRel", DateTime.Now.ToString(AppLogsTimeFormat));
					if (!Directory.Exists(logDir))
					{
						Directory.CreateDirectory(logDir);
					}
					// If a write comes before Initialize, the null key concatenates as empty,
					// giving the file name without a key.
					_logFilePath = Path.Combine(logDir, AppName + _updaterKey + "_Log.txt");
				}
				return _logFilePath;
			}
		}
        public static string LogsPath
        {
            get
            {
                // The empty string marks the unresolved state, so the folder is resolved and
                // created only once.
                if (_logsPath == "")
                {
                    var commonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    _logsPath = Path.Combine(commonApplicationData, "Lornelio");
                    if (!Directory.Exists(_logsPath))
                    {
                        Directory.CreateDirectory(_logsPath);
                    }
                }
                return _logsPath;
            }
        }
        public static void Initialize(string updaterKey = "")
        {
            // The key is stored before LogFilePath is first read, so it becomes part of the file
            // name.
            _updaterKey = updaterKey;
            try
            {
                //Clear the old log file
                using (new StreamWriter(LogFilePath, false, Encoding.UTF8)) { }
            }
            catch (Exception)
            {
                //Ignore errors
            }
        }
        public static void LogError(Exception e, string str)
        {
            var message = "ERROR: " + str;
            WriteToLog(e, message);
        }
        public static void LogError(string str)
        {
            var message = "ERROR: " + str;
            WriteToLog(message);
        }
        public static void WriteToLog(Exception e, string str)
        {
            // A null exception adds only the newline, so the message is still logged.
            WriteToLog(str + Environment.NewLine + e?.ToString());
        }
        public static void WriteToLog(string str)
        {
            try
            {
                using (var stream = new StreamWriter(LogFilePath, true, Encoding.UTF8))
                {
                    // Opens and closes the file on every call, so each line is written out before
                    // the call returns; lines read as '[dd.MM.yyyy HH:mm:ss]  message' with two
                    // spaces.
                    stream.WriteLine("[{0}]  {1}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), str);
                }
            }
            catch (Exception)
            {
                //Ignore errors
            }
        }
	}
}
