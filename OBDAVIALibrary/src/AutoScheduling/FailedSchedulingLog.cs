/*
 * Appends failure lines to a daily log file through one shared instance; each WriteLogEntry call
 * opens the file for appending, writes one line and closes it. Errors such as a missing logs
 * folder are published to ExceptionManager and not thrown to the caller.
 */
using System;
using System.IO;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Library.AutoScheduling
{
    public class FailedSchedulingLog
    {
        private FailedSchedulingLog()
        {
        }
        private string LogFileName
        {
            get
            {
                // The date comes from DateTime.Today, so entries written after local midnight go
                // to a new file.
                return String.Format("{0}\\{1}_{2}.log",AutoSchedulingAppSettings.Instance.AutomationLogsFolder,AutoSchedulingAppSettings.Instance.AutomationFailedLogPrefix, DateTime.Today.ToString("ddMMMyyyy")); 
            }
        }
        public static readonly FailedSchedulingLog Instance = new FailedSchedulingLog();

        public void WriteLogEntry(string entry)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(LogFileName, true))
                {
                    sw.WriteLine(entry);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }
    }
}
