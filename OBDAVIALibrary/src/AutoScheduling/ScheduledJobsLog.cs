/*
 * Appends scheduled-job lines to a weekly log file through one shared instance; each call opens
 * the file in append mode, writes a line and closes it, and errors are published instead of
 * thrown.
 */
using System;
using System.IO;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Library.AutoScheduling
{
    public class ScheduledJobsLog
    {
        private ScheduledJobsLog()
        {
        }
   
        private DateTime GetSunday
        {
            get
            {
                DateTime today = DateTime.Now;
                // Subtracts the day-of-week number, where Sunday is 0, so a Wednesday gives the
                // date three days earlier and a Sunday gives itself; all entries from Sunday
                // through Saturday share one file.
                return today.AddDays(0 - (int)DateTime.Now.DayOfWeek); // 0 for sunday
            }
        }

        private string LogFileName
        {
            get
            {
                return String.Format("{0}\\{1}_{2}.log",AutoSchedulingAppSettings.Instance.AutomationLogsFolder, AutoSchedulingAppSettings.Instance.AutomationLogFileprefix, this.GetSunday.ToString("ddMMMyyyy"));
                
            }
        }
        public static readonly ScheduledJobsLog Instance = new ScheduledJobsLog();

      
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
