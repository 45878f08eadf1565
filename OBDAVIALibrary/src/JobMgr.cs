/*
 * Keeps application-wide in-memory caches of jobs through the single JobMgr.Instance object and
 * reloads them on two one-shot timers. The job list is loaded on first use, replaced on each job
 * refresh tick and announced to listeners through JobListUpdatedEvent; the current job master list
 * covers jobs from a configurable number of days back and its window moves forward when the date
 * changes. Each timer handler guards itself with an interlocked flag and rearms its timer when it
 * finishes, so a handler's body never runs twice at once. Saves pause the job refresh timer around
 * the database write, and RefreshJob swaps a single reloaded job into the master cache.
 */
using OBDAVIA.Library.Data;
using OBDAVIA.Library.Resources;
using OBDAVIA.Utilities;
using OBDAVIA.Utilities.ErrorHandling;
using OBDAVIA.Utilities.Logging;
using System;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Timers;

namespace OBDAVIA.Library
{
    /// <summary>
    /// The private constructor and static Instance make this one shared object per process.
    /// </summary>
    public class JobMgr
    {
        /// <summary>
        /// Raised by RefreshJobs, which the job refresh tick and both save methods call after
        /// replacing the job list.
        /// </summary>
        public event EventHandler JobListUpdatedEvent;

        public bool IgnoreIncomingStatus { get; set; }

        private JobList jobs;
        private JobListMaster jobsMasterCurrent;
        /// <summary>
        /// Taken by ResetJobMasterCurrent when it clears the master cache.
        /// </summary>
        private readonly object jobsMasterLock = new object();

        private System.Timers.Timer jobRefreshTimer = new System.Timers.Timer();
        private System.Timers.Timer jobMasterRefreshTimer = new System.Timers.Timer();
        /// <summary>
        /// Set by StopJobRefresh and cleared by StartJobRefresh, so a second stop returns at once
        /// instead of spinning on syncPoint, which the first stop still holds.
        /// </summary>
        private bool jobRefreshStopped = false;

        public static readonly JobMgr Instance = new JobMgr();

        /// <summary>
        /// 0 means free, 1 means a tick is running or a stop is holding it.
        /// </summary>
        static int syncPoint = 0;               // keep track of timer events that may overlap
        static int syncPointMaster = 0;         // keep track of timer events that may overlap; SEPARATE from job timer

        /// <summary>
        /// Default window for the master list, replaced by a positive DaysBackForJobData setting.
        /// </summary>
        TimeSpan daysBack = new TimeSpan(14, 0, 0, 0);      // 14 days
        DateTime startJobData;          // get jobs from this date forward, plus current and planned jobs
        DateTime startJobDataDate;      // date part of startJobData, for timer updates; only update if midnight has passed

        private JobMgr()
        {
            IgnoreIncomingStatus = false;

            // configure job refresh timer

            jobRefreshTimer.Interval = GetConfigDouble("JobRefreshTimer", 5000);

            // Intervals are in milliseconds, 5000 when the setting is absent, unparsable or not
            // positive. AutoReset false makes each timer one-shot: the handler re-enables it in
            // finally, so the next interval counts from the end of the previous reload rather than
            // its start.
            jobRefreshTimer.AutoReset = false;
            jobRefreshTimer.Elapsed += jobRefreshTimer_Elapsed;

            // configure job master refresh timer

            jobMasterRefreshTimer.Interval = GetConfigDouble("JobMasterRefreshTimer", 5000);

            jobMasterRefreshTimer.AutoReset = false;
            jobMasterRefreshTimer.Elapsed += jobMasterRefreshTimer_Elapsed;

            try
            {
                if (ConfigurationManager.AppSettings["DaysBackForJobData"] != null)
                {
                    // Int32.Parse throws on a non-integer value, and the catch below then keeps
                    // the default.
                    int days = Int32.Parse(ConfigurationManager.AppSettings["DaysBackForJobData"]);

                    if (days > 0)
                    {
                        this.daysBack = new TimeSpan(days, 0, 0, 0);
                    }
                    else
                    {
                        Log.Write(LogLevel.WARN, string.Format("* In JobMgr(), DaysBackForJobData value not positive: {0}, will use default {1} days.", days, this.daysBack));
                    }
                }
                else
                {
                    Log.Write(LogLevel.WARN, string.Format("* In JobMgr(), did not find DaysBackForJobData in config file, will use default {0} days.", this.daysBack));
                }
            }
            catch (Exception exp)
            {
                Log.Write(LogLevel.WARN, string.Format("Exception in JobMgr() trying to get DaysBackForJobData, will use default, {0} day; exception follows.", this.daysBack));
                Log.Write(exp.ToString());
            }
            finally // set these here so we can use them right away; will be reset by timer in a little bit
            {
                this.startJobData = DateTime.Now.Date.Subtract(this.daysBack);   // as far back as we want to go for Job Master data
                // Remembered so the master timer can detect the date changing and recompute
                // startJobData.
                this.startJobDataDate = DateTime.Today;
            }
        }

        /// <summary>
        /// Returns defaultvalue when the setting is missing, fails to parse, or is zero or
        /// negative: "0" and "abc" both yield the default, while "2500" yields 2500. Double.Parse
        /// follows the current culture's number format. The chosen value is logged in every case.
        /// </summary>
        private double GetConfigDouble(string configParameter, double defaultvalue)
        {
            double retVal = defaultvalue;

            try
            {
                if (ConfigurationManager.AppSettings[configParameter] != null)
                {
                    double parsedValue = Double.Parse(ConfigurationManager.AppSettings[configParameter]);

                    if (parsedValue > 0)
                    {
                        retVal = parsedValue;
                    }
                    else
                    {
                        Log.Write(LogLevel.WARN, string.Format("* In JobMgr(), GetConfigDouble parsedValue {0} not positive for {1}, will use default {2}",
                                                               parsedValue, configParameter, defaultvalue));
                    }
                }
                else
                {
                    Log.Write(LogLevel.WARN, string.Format("* In JobMgr(), GetConfigDouble did not find {0} in config file, will use default {1}.",
                                                           configParameter, defaultvalue));
                }
            }
            catch (Exception exp)
            {
                Log.Write(LogLevel.WARN, string.Format("Exception in JobMgr() GetConfigDouble parsing {0}, will use default {1}. Exception follows.", 
                                                        configParameter, defaultvalue));
                Log.Write(exp.ToString());
            }

            Log.Write(LogLevel.WARN, string.Format("* In JobMgr(), GetConfigDouble retVal {0} returned for {1}",
                                                   retVal, configParameter));

            return retVal;
        }


        public JobList Jobs
        {
            get
            {
                if ((jobs == null))
                {
                    // Loaded only on first access, with false and Utils.EarlySQLDate, whereas the
                    // timer reload passes true and startJobData, so once the timer has ticked the
                    // cache holds the date-limited list.
                    jobs = JobList.GetJobs(false, Utils.EarlySQLDate);
                }
                return jobs;
            }
        }

        /// <summary>
        /// The next JobsMasterCurrent read reloads the list with the current startJobData.
        /// </summary>
        public void ResetJobMasterCurrent()
        {
            lock (jobsMasterLock)
            {
                jobsMasterCurrent = null;
            }
        }

        public JobListMaster JobsMasterHistory // gets all previous jobs, ignore expiration; do not need to store this; do not need timers
        {
            get
            {
                return JobListMaster.GetJobs(false, Utils.EarlySQLDate);
            }
        }

        // get current and planned jobs
        public JobListMaster JobsMasterCurrent 
        {
            get
            {
                if ((jobsMasterCurrent == null))
                {
                    // Uses startJobData, so only jobs from the configured window onward are
                    // cached.
                    jobsMasterCurrent = JobListMaster.GetJobs(false, this.startJobData); 
                }
                return jobsMasterCurrent;
            }
        }

        /// <summary>
        /// Writing Interval on an enabled System.Timers.Timer restarts its countdown, which pushes
        /// the next reload back by a full interval.
        /// </summary>
        public void ResetJobRefresh()
        {
            jobRefreshTimer.Interval = jobRefreshTimer.Interval;	// resets the timer to do auto refresh
        }

        /// <summary>
        /// Does nothing when the database is not in use. Clearing syncPoint releases the hold
        /// StopJobRefresh kept; otherwise every later tick would return at once.
        /// </summary>
        public void StartJobRefresh()
        {
            if (!Database.UseDB) return;

            if (!jobRefreshTimer.Enabled)
            {
                Interlocked.Exchange(ref syncPoint, 0);
                jobRefreshStopped = false;
                jobRefreshTimer.Enabled = true;
            }
        }

        public void StopJobRefresh()
        {
            if (jobRefreshStopped)
                return;

            jobRefreshTimer.Enabled = false;
            // Spins until no tick is running, then leaves syncPoint at 1 so any tick that fires
            // later returns without reloading.
            while (Interlocked.CompareExchange(ref syncPoint, 1, 0) != 0)
            {
                // Do synchronization yields until access is granted.
                Thread.Sleep(0);
            }
            // A tick that was running when the stop began rearms the timer as it ends.
            jobRefreshTimer.Enabled = false;
            jobRefreshStopped = true;
        }

        /// <summary>
        /// Same start pattern as StartJobRefresh, for the master timer, which has no stop
        /// counterpart here.
        /// </summary>
        public void StartJobMasterRefresh()
        {
            if (!Database.UseDB) return;

            if (!jobMasterRefreshTimer.Enabled)
            {
                Interlocked.Exchange(ref syncPointMaster, 0);
                jobMasterRefreshTimer.Enabled = true;
            }
        }

        /// <summary>
        /// A positive JobID wins; otherwise the lookup goes by queue ID.
        /// </summary>
        public Job GetJob(ModelerHistory modelerHistory)
        {
            if (modelerHistory.JobID > 0)
                return GetJob(modelerHistory.JobID);

            return GetJob(modelerHistory.QueueID);
        }

        /// <summary>
        /// Linear search of the cached list, which Jobs loads on first use; returns the first match
        /// or null.
        /// </summary>
        public Job GetJob(string queueID)
        {
            foreach (Job job in Jobs)
            {
                if (job.QueueID == queueID)
                    return job;
            }
            return null;
        }

        /// <summary>
        /// Same search by numeric job ID; null when no cached job matches.
        /// </summary>
        public Job GetJob(int jobID)
        {
            foreach (Job job in Jobs)
            {
                if (job.JobID == jobID)
                    return job;
            }
            return null;
        }


        // after refresh for single job (via UpdateJobsMasterCommand), to make sure we're not at a stale timestamp
        // only do it for the JobsMasterCurrent for now; using a slightly more complicated process for History, to avoid overhead
        private Job GetJobFromMaster(int jobID)
        {
            foreach (Job job in JobsMasterCurrent)
            {
                if (job.JobID == jobID)
                    return job;
            }
            return null;
        }

        /// <summary>
        /// Adds to the jobs field directly, so Jobs must have been read first to load the list.
        /// </summary>
        public Job AddJob()
        {
            Job job = Job.NewJob();
            jobs.Add(job);
            return job;
        }

        public void SaveJobs()
        {
            // prePost is taken before the timer is stopped; if a tick swapped in a list with a
            // different dirty state in between, the check after stopping sees the change.
            bool prePost = jobs.IsDirty;
            bool throwException = false;

            JobMgr.Instance.StopJobRefresh();
            try
            {
                if (prePost != jobs.IsDirty)
                    throwException = true;

                // Save returns a new list object, which replaces the cache, and listeners are
                // notified before any update-conflict exception is thrown.
                jobs = jobs.Save();
                JobMgr.Instance.RefreshJobs();

                // The save has already happened here; this exception only reports that the list
                // changed during the call.
                if (throwException)
                    throw new System.Exception(Resources.Resources.SaveFailedDueToUpdate);
            }
            catch (Exception exp)
            {
                Utilities.ErrorHandling.ExceptionManager.Publish(exp);
                throw exp;
            }
            finally
            {
                // Runs whether or not the save succeeded, releasing the hold StopJobRefresh took.
                JobMgr.Instance.StartJobRefresh();
            }
        }

        /// <summary>
        /// Same sequence as SaveJobs, but passes jobID to the list's Save overload.
        /// </summary>
        public void SaveJobsForJob(int jobID)
        {
            bool prePost = jobs.IsDirty;
            bool throwException = false;

            JobMgr.Instance.StopJobRefresh();
            try
            {
                if (prePost != jobs.IsDirty)
                    throwException = true;

                jobs = jobs.Save(jobID);
                JobMgr.Instance.RefreshJobs();

                if (throwException)
                    throw new System.Exception(Resources.Resources.SaveFailedDueToUpdate);
            }
            catch (Exception exp)
            {
                Utilities.ErrorHandling.ExceptionManager.Publish(exp);
                throw exp;
            }
            finally
            {
                JobMgr.Instance.StartJobRefresh();
            }
        }

        /// <summary>
        /// Only notifies listeners; nothing is reloaded.
        /// </summary>
        public void RefreshJobs()
        {
            if (this.JobListUpdatedEvent != null)
            {
                JobListUpdatedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reloads one job from the database and writes it over the matching entry in
        /// jobsMasterCurrent, keeping its position. A null result changes nothing; if no cached job
        /// has that ID, IndexOf receives null, returns -1 and the case is logged. Exceptions are
        /// logged by message and not rethrown.
        /// </summary>
        public void RefreshJob(int jobID)
        {
            try
            {
                Job job = Job.GetJobFromID(jobID);

                if (job != null)
                {
                    int jobIndex = jobsMasterCurrent.IndexOf(JobMgr.Instance.GetJobFromMaster(jobID));

                    if (jobIndex >= 0)
                    {
                        jobsMasterCurrent[jobIndex] = job;	// remove and insert at the same position
                    }
                    else
                    {
                        Log.Write(string.Format("JobMgr ERROR in RefreshJob, jobID: {0} led to negative jobIndex: {1}", jobID, jobIndex));
                    }
                }
            }
            catch (Exception exp)
            {
                Log.Write(string.Format("JobMgr RefreshJob jobID = {0} EXCEPTION: {1}", jobID, exp.Message));
            }
        }

        /// <summary>
        /// Enters only if syncPoint is 0. When a stop holds the flag, the early return also leaves
        /// this one-shot timer off until StartJobRefresh re-enables it.
        /// </summary>
        void jobRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Detect the first time we are entered.
            if (Interlocked.CompareExchange(ref syncPoint, 1, 0) != 0)
            {
                return;
            }
            try
            {
                // Replaces the whole cached list with the date-limited reload, then notifies
                // listeners.
                jobs = JobList.GetJobs(true, startJobData);
                JobMgr.Instance.RefreshJobs();
            }
            catch (Exception exp)
            {
                ExceptionManager.Publish(exp);
            }
            finally
            {
                // The flag is released before the re-enable so the next tick finds it free; a
                // failed reload still rearms the timer.
                Interlocked.Exchange(ref syncPoint, 0);
                // start up the timer again
                jobRefreshTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Same guard as the job timer, on its own flag, so the two timers never block each other.
        /// </summary>
        void jobMasterRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Detect the first time we are entered.
            if (Interlocked.CompareExchange(ref syncPointMaster, 1, 0) != 0)
            {
                return;
            }
            try
            {
                // if the day has wrapped, refresh the default that limits the number of jobs; reassign jobsMasterCurrent to its default retrieval
                if (DateTime.Today > this.startJobDataDate)
                {
                    // With daysBack of 14, the window start moves forward one day each time the
                    // date changes.
                    this.startJobDataDate = DateTime.Today;

                    this.startJobData = DateTime.Now.Date.Subtract(this.daysBack);   // limit the number of jobs we cache and search through

                    // The cleared cache is refilled by the reload just below.
                    ResetJobMasterCurrent();
                }

                // Reloads on every tick whether or not the day changed; unlike the job timer, this
                // raises no event.
                jobsMasterCurrent = JobListMaster.GetJobs(true, this.startJobData); 
            }
            catch (Exception exp)
            {
                ExceptionManager.Publish(exp);
            }
            finally
            {
                Interlocked.Exchange(ref syncPointMaster, 0);
                // start up the timer again
                jobMasterRefreshTimer.Enabled = true;
            }
        }
    }
}
