using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;

namespace OBDAVIA.Utilities.Logging
{
    /// <summary>
    /// How much a log line matters, most important first. A line is written when its level is
    /// not above the "LogLevel" app setting (INFO when not set). Some levels carry a second
    /// spelling used by other callers.
    /// </summary>
    public enum LogLevel
    {
        Always = 0,
        ErrorsOnly = 1,
        ERROR = 2,
        EXCEPTION = 3,
        WARN = 4,
        INFO = 5,
        DATABASE = 6,
        DEBUG = 7,
        VERBOSE = 8,
        Verbose = VERBOSE,
        Trace = 9,
    }

    /// <summary>
    /// The OBDAVIA parts' log: one line per call, with time, thread and level, appended to the
    /// file named by the "LogFile" app setting (OBDAVIA.log in the temp folder when not set)
    /// and passed to System.Diagnostics.Trace. A log that can't be written never fails the caller.
    /// </summary>
    public static class Log
    {
        private static readonly object writeLock = new object();
        private static LogLevel? maxLevel;
        private static string logFile;

        public static LogLevel MaxLevel
        {
            get
            {
                if (maxLevel == null)
                {
                    LogLevel level;
                    string setting = ConfigurationManager.AppSettings["LogLevel"];
                    maxLevel = !string.IsNullOrEmpty(setting) && Enum.TryParse(setting, true, out level) ? level : LogLevel.INFO;
                }
                return maxLevel.Value;
            }
            set { maxLevel = value; }
        }

        public static string LogFile
        {
            get
            {
                if (logFile == null)
                {
                    string setting = ConfigurationManager.AppSettings["LogFile"];
                    logFile = string.IsNullOrEmpty(setting) ? Path.Combine(Path.GetTempPath(), "OBDAVIA.log") : setting;
                }
                return logFile;
            }
            set { logFile = value; }
        }

        public static void Write(string message)
        {
            Write(LogLevel.INFO, message);
        }

        public static void Write(LogLevel level, string format, params object[] args)
        {
            Write(level, args == null || args.Length == 0 ? format : string.Format(format, args));
        }

        public static void Write(LogLevel level, string message)
        {
            if (level > MaxLevel)
                return;
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}",
                DateTime.Now, System.Threading.Thread.CurrentThread.ManagedThreadId, level, message);
            System.Diagnostics.Trace.WriteLine(line);
            try
            {
                lock (writeLock)
                {
                    File.AppendAllText(LogFile, line + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // the log is best effort: a full disk or a locked file must not stop the program
            }
        }
    }
}
