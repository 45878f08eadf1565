using System;
using System.Collections.Generic;
using ILOG.Views.Gantt;
using OBDAVIA.Library;

namespace OBDAVIA.UI.ILog
{
    /// <summary>
    /// Finds where a new job can go on a modeler's schedule.
    /// </summary>
    public class ScheduleMgr
    {
        /// <summary>
        /// The first time at or after startTime when the modeler has no job of the job list
        /// running and, with applyWorkingHours, the work calendar is in working time.
        /// </summary>
        public static DateTime GetNextAvailableStartTime(Modeler modeler, DateTime startTime, WorkCalendar workCalendar, bool applyWorkingHours)
        {
            return GetNextAvailableStartTime(JobMgr.Instance.Jobs, modeler, startTime, workCalendar, applyWorkingHours);
        }

        internal static DateTime GetNextAvailableStartTime(IEnumerable<Job> jobs, Modeler modeler, DateTime startTime, WorkCalendar workCalendar, bool applyWorkingHours)
        {
            List<Job> modelerJobs = new List<Job>();
            foreach (Job job in jobs)
            {
                if (!job.Deleted && job.ModelerName == modeler.Name && job.EndTime > job.StartTime)
                    modelerJobs.Add(job);
            }

            DateTime time = startTime;
            bool moved = true;
            while (moved)
            {
                moved = false;
                if (applyWorkingHours && workCalendar != null)
                    time = workCalendar.NextWorkingTime(time);
                foreach (Job job in modelerJobs)
                {
                    // A job that runs at this time pushes the start to its end.
                    if (job.StartTime <= time && time < job.EndTime)
                    {
                        time = job.EndTime;
                        moved = true;
                    }
                }
            }
            return time;
        }
    }
}
