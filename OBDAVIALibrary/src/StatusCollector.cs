/*
 * Turns a modeler's status file into stored status, status history and a re-timed job schedule.
 * CollectModelerStatus reads the file and passes the parsed status to UpdateStatusAndHistory. That
 * method writes the status, opens or extends a history record and, when automatic shifting is on,
 * calls ShiftSchedule, retrying it once. ShiftSchedule loads the modeler's jobs into a DataTable,
 * through a SqlDataAdapter or from JobMgr's in-memory list. It adds queue items that have no job,
 * closes jobs that left the queue, fixes the current job's times, then walks the rest in order,
 * pushing starts forward, collecting gaps and saving. Settings are read once in the private
 * constructor, and the history cache persists between calls.
 */
namespace OBDAVIA.Library
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Text;
    using Library.Data;
    using ModelServer.Data;
    using OBDAVIA.Utilities;
    using OBDAVIA.Utilities.ErrorHandling;
    using OBDAVIA.Utilities.Logging;


    /// <summary>
    /// The constructor is private, so Instance is the only object and every status file runs
    /// through the same settings, history cache and lock.
    /// </summary>
    public class StatusCollector
    {
        /// <summary>The shift invoke count.</summary>
        private static int _shiftInvokeCount = 0;

        /// <summary>Single instance of the StatusCollector.</summary>
        public static readonly StatusCollector Instance = new StatusCollector();

        /// <summary>
        /// Held only while ShiftSchedule copies in-memory row changes back into JobMgr's job list
        /// and refreshes it; the database path does not take it.
        /// </summary>
        private readonly object statusLock = new object();
        private bool _addBufferBetweenJobs = false;
        private int _bufferBetweenJobsInMinutes = 0;
        /// <summary>
        /// Smallest free stretch, in minutes, in front of a reservation or maintenance row that
        /// ShiftSchedule records as a gap for later jobs.
        /// </summary>
        private int _minGapSizeInMinutes = 10;
        /// <summary>
        /// When true, a maintenance row that the schedule cursor runs into stays where it is and
        /// pushes later jobs past its end; reservations are moved in either case.
        /// </summary>
        private bool _stickyMaintenanceSlots = true;
        /// <summary>
        /// Latest history record per modeler name. It lives only in memory, so the first status
        /// each modeler sends after construction always opens a new record.
        /// </summary>
        private Dictionary<string, ModelerHistory> modelerHistoryCache = new Dictionary<string, ModelerHistory>();

        private StatusCollector()
        {
            // int.TryParse writes 0 into the field when the setting is missing or not an integer,
            // so the initializer's 10 only survives a successful parse.
            int.TryParse(ConfigurationManager.AppSettings["MinGapSizeInMinutesToUse"], out _minGapSizeInMinutes);
            // The setting is inverted: "on" lets maintenance slots be shifted like reservations;
            // any other value, or none, keeps them fixed.
            _stickyMaintenanceSlots = (ConfigurationManager.AppSettings["ShiftMaintenanceSlots"] == "on") ? false : true;
            _addBufferBetweenJobs = (ConfigurationManager.AppSettings["AddBufferBetweenJobs"] == "on");
            if (_addBufferBetweenJobs)
            {
                int.TryParse(ConfigurationManager.AppSettings["BufferBetweenJobsInMinutes"], out _bufferBetweenJobsInMinutes);
                // The gap threshold must exceed the buffer. For example, a 15-minute buffer with a
                // 10-minute gap size raises the gap size to 20, so a recorded gap still has room
                // after the buffer.
                if (_minGapSizeInMinutes <= _bufferBetweenJobsInMinutes)
                {
                    _minGapSizeInMinutes = _bufferBetweenJobsInMinutes + 5;
                }
            }
        }

        /// <summary>
        /// Raised once per processed file, after the database and schedule are updated. It carries
        /// the modeler name, the parsed status (null when the file was missing or empty) and the
        /// history records touched.
        /// </summary>
        public event ModelerStatusEventHandeler ModelerStatusCollectedEvent;

        public void CollectModelerStatus(string modelerName, string fileName, string statusSource)
        {
            try
            {
                // While JobMgr asks for incoming status to be ignored, the file is not read.
                // ModelerMgr is asked to refresh the modeler instead, and the finally block still
                // deletes the file.
                if (JobMgr.Instance.IgnoreIncomingStatus)
                {
                    if (ConfigurationManager.AppSettings["DebugMS"] == "on" || ConfigurationManager.AppSettings["DebugJobs"] == "on")
                    {
                        Log.Write(string.Format("CollectModelerStatus skipping status for [{0}]", modelerName));
                    }

                    ModelerMgr.Instance.UpdateModelerNow(modelerName);
                    return;
                }
                
                if (ConfigurationManager.AppSettings["DebugMS"] == "on" || ConfigurationManager.AppSettings["DebugJobs"] == "on")
                {
                    Log.Write(LogLevel.INFO, string.Format("CollectModelerStatus modeler: {0} filename: {1} source: {2}", modelerName, fileName, statusSource));
                }

                SafeModelerStatus modelerStatus = null;
                // A missing or zero-length file leaves modelerStatus null. Later steps treat a
                // null status as "Disconnected" and store no job or queue ID for it.
                FileInfo fileInfo = new FileInfo(fileName);
                if (fileInfo.Exists && fileInfo.Length > 0)
                {
                    using (Stream statusFile = File.OpenRead(fileName))
                    {
                        modelerStatus = new SafeModelerStatus();
                        modelerStatus.ReadXml(statusFile, XmlReadMode.Auto); 
                    }
                }

                // History and schedule updates run before the event, so handlers see the stored
                // state already changed.
                ModelerHistoryList changedModelerHistories = UpdateStatusAndHistory(modelerName, modelerStatus, statusSource); 
                if (ModelerStatusCollectedEvent != null)
                {
                    ModelerStatusCollectedEvent(this, new ModelerStatusEventArgs(modelerName, modelerStatus, changedModelerHistories));
                }
            }
            catch (Exception wtf)
            {
                // Any failure is logged and published but not rethrown, so the caller keeps
                // delivering later files.
                Log.Write(LogLevel.INFO, string.Format("CollectModelerStatus failed: {0} {1} {2}", modelerName, fileName, statusSource));
                ExceptionManager.Publish(wtf);
            }
            finally
            {
                // Runs on every path, including the ignore branch and failures, so a status file
                // is processed at most once and is not kept after a parse error.
                if (File.Exists(fileName)) File.Delete(fileName);
            }
        }

        /// <summary>
        /// Returns true only when all three tests pass: the modeler type contains the text below,
        /// the job ID does not start with "0", and the status contains "part done". Type and status
        /// are compared in lower case. A null status returns false.
        /// </summary>
        private bool DiscardInconsistentMaxumStatus(SafeModelerStatus modelerStatus)
        {
            bool discardIt = false;
            if (modelerStatus == null) return discardIt;
            try
            {
                if (modelerStatus.CurrentModelerType.ToLower().Contains("quantum"))
                {
                    if (!modelerStatus.CurrentJobID.StartsWith("0"))
                    {
                        if (modelerStatus.Status.ToLower().Contains("part done"))
                        {
                            discardIt = true;
                        }
                    }
                }
            }
            catch (Exception wtf)
            {
                // An exception here, for example from a missing field, is logged, and the status
                // is kept because discardIt is still false.
                Log.Write(LogLevel.INFO, string.Format("DiscardInconsistentMaxumStatus generated exception: message: {0}; source: {1}", wtf.Message, wtf.Source));
            }
            
            return discardIt;
        }

        /// <summary>
        /// Common gate for whether a status may drive job IDs, material tracking and scheduling.
        /// currentStatus must not be null; callers pass "Disconnected" when the status itself is
        /// null.
        /// </summary>
        private bool UseModelerStatus(SafeModelerStatus modelerStatus, string currentStatus)
        {
            // Tests currentStatus rather than modelerStatus.Status, so the caller's substitute
            // "Disconnected" also rejects a null status.
            if (modelerStatus == null || currentStatus.ToLower().Contains("disconnected"))
            {
                return false;
            }

            if (DiscardInconsistentMaxumStatus(modelerStatus)) return false;

            return true;
        }

        /// <summary>
        /// Records which material containers a job used, from the status's cassette rows. It is
        /// called from UpdateJobPositions for the current job, and only when that job has a
        /// positive ID and a new history record was opened on this status call.
        /// </summary>
        private void UpdateJobMaterialContainerInfo(int jobID, SafeModelerStatus modelerStatus)
        {
            string currentStatus = modelerStatus == null ? "Disconnected" : modelerStatus.Status;
            if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
            {
                Log.Write(string.Format("UpdateJobMaterialContainerInfo for job [{0}], currentStatus: {1}",
                    UseModelerStatus(modelerStatus, currentStatus) ? modelerStatus.JobName : "", currentStatus));
            }
            // Nothing is recorded unless the status is usable and reports building.
            if (UseModelerStatus(modelerStatus, currentStatus) && currentStatus.ToLower().Contains("building"))
            {
                try
                {
                    bool trackCassetteContainers = false;
                    bool trackCartridgeContainers = false;
                    // The display type chooses one of three modes: track every cassette, track
                    // every cartridge, or (for any other type) track only cassettes whose status
                    // is "active".
                    string modelerDisplayType = ModelerUtils.GetModelerDisplayType(modelerStatus.GeneralStatus.modelerType);
                    if (modelerDisplayType.ToLower().Contains("dimension"))
                    {
                        trackCassetteContainers = true;
                    }
                    else if (modelerDisplayType.ToLower().Contains("fortus 200mc") || modelerDisplayType.ToLower().Contains("fortus 250mc"))
                    {
                        trackCassetteContainers = true;
                    }
                    else if (modelerDisplayType.ToLower().Contains("uprint") || modelerDisplayType.ToLower().Contains("designjet"))
                    {
                        trackCartridgeContainers = true;
                    }
                    MaterialMgr materialMgr = MaterialMgr.Instance;
                    // Only the first entry in Cassettes is read. If it is missing, the outer catch
                    // logs the failure and no material is recorded for this status.
                    foreach (ModelerStatus.CassetteRow cassette in modelerStatus.Cassettes[0].GetCassetteRows())
                    {
                        try
                        {
                            if (cassette.status.ToLowerInvariant().Equals("active") || trackCassetteContainers || trackCartridgeContainers)
                            {
                                // In cassette mode a job-use link is made for every container
                                // seen. In cartridge mode a link is made only when an existing
                                // container's remaining material has dropped.
                                bool addJobMatlUse = !trackCartridgeContainers;
                                // Unknown material names get a new type, so a new material never
                                // blocks tracking.
                                MaterialType materialType = materialMgr.GetMaterialType(cassette.name);
                                if (materialType == null)
                                {
                                    materialType = materialMgr.AddMaterialType(cassette.name);
                                }
                                // A container is identified by serial number, material type and
                                // manufacture date together, so the same serial with another date
                                // is a different container.
                                MaterialContainer materialContainer = materialMgr.GetMaterialContainer(cassette.serialNumber, materialType.MaterialTypeID, cassette.mfgDate);
                                if (materialContainer == null)
                                {
                                    // The new container is inserted in the database first to get
                                    // its ID. It is then added to MaterialMgr's cached list and
                                    // that list is saved, so later lookups find it.
                                    MaterialContainer mc = materialMgr.AddMaterialContainer();
                                    mc.SerialNumber = cassette.serialNumber;
                                    mc.ManufacturedDate = cassette.mfgDate;
                                    mc.ManufacturedLot = cassette.mfgLot;
                                    mc.MaterialTypeID = materialType.MaterialTypeID;
                                    mc.RemainingMaterial = cassette.remainingMatl;
                                    mc.MaterialContainerID = Library.Data.MaterialContainerDB.AddMaterialContainer(mc);
                                    materialMgr.GetMaterialContainers(false).Add(mc);
                                    materialMgr.GetMaterialContainers(false).Save();
                                    // A container first seen here keeps addJobMatlUse as set
                                    // above. In cartridge mode that is false, so a new cartridge
                                    // is only linked to a job once a later status shows it losing
                                    // material.
                                    materialContainer = mc;
                                }
                                else
                                {
                                    // The 0.00001 tolerance ignores rounding noise. For example,
                                    // 50.0 on record and 49.5 reported gives 0.5, which counts as
                                    // use by this job.
                                    if (trackCartridgeContainers && (materialContainer.RemainingMaterial - cassette.remainingMatl > 0.00001))
                                    {   // decrease in remaining material !!  Log it
                                        addJobMatlUse = true;
                                    }
                                }
                                JobMaterialUse jobMaterial = materialMgr.GetJobMaterialUse(jobID, materialContainer.MaterialContainerID);
                                // At most one job-use record per job and container. An existing
                                // one is left as is, and a failed insert is only logged.
                                if (jobMaterial == null && addJobMatlUse)
                                {
                                    try
                                    {
                                        jobMaterial = materialMgr.AddJobMaterialUse(jobID, materialContainer.MaterialContainerID);
                                        if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                                        {
                                            Log.Write(string.Format("UpdateJobMaterialContainerInfo JobMaterialUse jobID: {0}; MaterialContainerID: {1}",
                                                jobID, materialContainer.MaterialContainerID));
                                        }
                                    }
                                    catch (Exception addEx)
                                    {
                                        Log.Write(string.Format("EXCEPTION Trying to add JobMaterialusejobID: {0}; MaterialContainerID: {1}; Message: {2}",
                                            jobID, materialContainer.MaterialContainerID, addEx.Message));
                                    }
                                }
                                else if (jobMaterial != null)
                                {
                                    // The record returned should belong to the requested pair; a
                                    // mismatch is only logged and the record is not changed.
                                    if (jobMaterial.JobID != jobID || jobMaterial.MaterialContainerID != materialContainer.MaterialContainerID)
                                    {
                                        Log.Write(string.Format("ERROR MISMATCH - JobMaterialUse id: {0}, has jobID: {1} and MaterialContainerID: {2} but parameters were JobID {3} and MaterialContainerID {4}",
                                            jobMaterial.JobID, jobMaterial.JobID, jobMaterial.MaterialContainerID, jobID, materialContainer.MaterialContainerID)); 
                                    }
                                }
                            }
                        }
                        catch (Exception e1)
                        {
                            // Each cassette has its own try, so one bad row does not stop the
                            // remaining cassettes from being recorded.
                            Log.Write(string.Format("Exception message: {0}", e1.Message));
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Write(string.Format("Exception trying to get cassette rows; message: {0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Stores the status, keeps the history records in step and returns those records changed
        /// on this call. The list is also passed to the status event. When allowed, it reschedules
        /// the modeler's jobs.
        /// </summary>
        private ModelerHistoryList UpdateStatusAndHistory(string modelerName, SafeModelerStatus modelerStatus, string statusSource)
        {
            // The raw status, null included, is stored before any history or schedule work.
            ModelerDB.UpdateModelerStatus(modelerName, modelerStatus);

            // A new list on each call, so the event only carries this call's changes.
            ModelerHistoryList changedModelerHistories = ModelerHistoryList.GetModelerHistoryList();
            bool modelerCameOnline = false;
            if (ConfigurationManager.AppSettings["FullStatusLog"] == "on")
            {
                // "all" logs every modeler. Any other value is tested as a plain substring of the
                // setting against the modeler name.
                if (ConfigurationManager.AppSettings["FullStatusModelers"] == "all" ||
                    ConfigurationManager.AppSettings["FullStatusModelers"].Contains(modelerName))
                {
                    FullStatusLogDB.AddFullStatusLog(modelerName, modelerStatus, statusSource);
                }
            }

            string currentStatus = modelerStatus == null ? "Disconnected" : modelerStatus.Status;
            // An unusable status stores job 0 and an empty queue ID. The history update below then
            // leaves the record's IDs in memory unchanged, because it only overwrites them with a
            // positive ID or a non-empty queue ID.
            int currentJobID = UseModelerStatus(modelerStatus, currentStatus) ? modelerStatus.CurrentOBDAVIAJobID : 0;
            string currentQueueID = UseModelerStatus(modelerStatus, currentStatus) ? modelerStatus.CurrentQueueID : string.Empty;
            bool saveFullStatusHistory = ConfigurationManager.AppSettings["FullStatusHistory"] == "on";
            DateTime now = DateTime.Now;
            ModelerHistory history = null;
            // An existing record is always extended to now, even when the status changed. The old
            // record then closes at the same moment the new one starts.
            this.modelerHistoryCache.TryGetValue(modelerName, out history);
            if (history != null)
            {
                // update EndTime and possibly the JobID and/or QueueID
                history.Changed = history.EndTime = now;
                if (currentJobID > 0)
                {
                    history.JobID = currentJobID;
                }
                if (currentQueueID.Length > 0)
                {
                    history.QueueID = currentQueueID;
                }
                ModelerHistoryDB.UpdateModelerHistory(history.ModelerHistoryID, currentJobID, currentQueueID, currentStatus, null, now);
                changedModelerHistories.Add(history);
            }
            // A new record opens on the first status seen, on a status change, or when the day of
            // the month differs from the record's start. For example, "Building" at 23:50 followed
            // by "Building" at 00:10 the next day opens a new record.
            if ((history == null || history.Status != currentStatus) || (DateTime.Now.Day != history.StartTime.Day))
            {
                // Also set for a day change, not only for a real reconnect. The flag reaches
                // ShiftSchedule as updateJobMaterialInfo, so material use is recorded only on
                // these status calls.
                modelerCameOnline = true;
                // The full status document is stored with the record only when FullStatusHistory
                // is on; otherwise null is passed.
                int historyID = ModelerHistoryDB.AddModelerHistory(modelerName, currentJobID, currentQueueID, currentStatus, saveFullStatusHistory ? modelerStatus : null, now);
                history = ModelerHistory.GetModelerHistory();
                history.ModelerHistoryID = historyID;
                history.ModelerName = modelerName;
                history.JobID = currentJobID;
                history.QueueID = currentQueueID;
                history.Status = currentStatus;
                history.Changed = history.StartTime = history.EndTime = now;
                // Replaces the cached entry. The record closed above stays only in the database
                // and in this call's changed list.
                this.modelerHistoryCache[modelerName] = history;
                changedModelerHistories.Add(history);
            }

            if (ConfigurationManager.AppSettings["DebugMS"] == "on" || ConfigurationManager.AppSettings["DebugJobs"] == "on")
            {
                var sb = new StringBuilder(string.Format("ModelerStatus updated for [{0}] {1} ID:{2}", modelerName, currentStatus, modelerStatus != null ? modelerStatus.CurrentJobID : "none"));
                sb.AppendFormat(" ({0}) queue:[", UseModelerStatus(modelerStatus, currentStatus) ? modelerStatus.JobName : "");
                if (UseModelerStatus(modelerStatus, currentStatus))
                {
                    foreach (ModelerStatus.QueueItemRow item in modelerStatus.Queue)
                    {
                        sb.AppendFormat("{0}, ", item.jobName);
                    }
                }
                sb.Append("]");
                Log.Write(LogLevel.INFO, sb.ToString());
            }

            // Scheduling runs only for a usable status and when the admin setting allows automatic
            // shifting.
            if (UseModelerStatus(modelerStatus, currentStatus) && AdminCache.AdminSettings.AutoShiftSchedule)
            {
                // ShiftSchedule returns false only when saving through the adapter throws. The
                // second call reloads the jobs and repeats the whole pass; a second failure is
                // only logged.
                if (ShiftSchedule(modelerName, modelerStatus, modelerCameOnline) == false)
                {
                    if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                    {
                        Log.Write(LogLevel.INFO, @"** 1st call to ShiftSchedule failed, calling 2nd time");
                    }
                    if (ShiftSchedule(modelerName, modelerStatus, modelerCameOnline) == false)
                    {
                        if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                        {
                            Log.Write(LogLevel.INFO, @"** 2nd call to ShiftSchedule failed");
                        }
                    }
                }
            }

            return changedModelerHistories;
        }

        /// <summary>
        /// Threshold used when deciding whether free time before a reservation or maintenance row
        /// becomes a gap.
        /// </summary>
        private int MinGapSizeToUseInMinutes
        {
            get { return _minGapSizeInMinutes; }
        }

        /// <summary>
        /// Minutes added after each job; 0 unless AddBufferBetweenJobs is on.
        /// </summary>
        private int JobBufferMinutes
        {
            get { return _bufferBetweenJobsInMinutes; }
        }

        /// <summary>
        /// Re-times the modeler's unfinished jobs from one usable status and saves the result. The
        /// order matters. Jobs are loaded, new queue items inserted and removed ones closed, all
        /// before UpdateJobPositions sets the Current and QueueIndex columns and the current job's
        /// end. Those feed the sorted walk that moves each later row to the schedule cursor,
        /// earliestStartTime, and records gaps. It returns false only when the database save fails;
        /// other exceptions reach the caller.
        /// </summary>
        public bool ShiftSchedule(string modelerName, SafeModelerStatus modelerStatus, bool updateJobMaterialInfo)
        {
            // The counter is only a label for the thread debug lines below.
            int instanceID = ++_shiftInvokeCount;
            if (ConfigurationManager.AppSettings["DebugThreads"] == "on")
            {
                Log.Write(LogLevel.INFO, string.Format("-> ShiftSchedule #{0}", instanceID));
            }

            // A using statement accepts a null resource, so when the database is off there is no
            // connection and nothing is disposed.
            using (SqlConnection connection = Database.UseDB ? new SqlConnection(Database.ConnectionString) : null)
            {
                DataTable jobs = null;
                // A non-null adapter means the table is saved to the database; a null adapter
                // sends changes back into JobMgr's in-memory jobs instead.
                SqlDataAdapter adapter = GetJobsToSynch(modelerName, modelerStatus, connection, out jobs);
                bool anyCurrentJobs = true;
                bool anyPrimaryJobs = false;
                bool anyJobsModified = false;
                // Insertion runs first. Inserted rows are Mapped, not Downloaded, so
                // FindRemovedQueuedJobs never treats them as removed from the queue.
                bool jobsInserted = InsertUnscheduledJobs(modelerName, modelerStatus, jobs);
                bool jobsRemoved = FindRemovedQueuedJobs(modelerName, modelerStatus, jobs);

                DateTime earliestStartTime;
                DateTime now = DateTime.Now;
                // Now truncated to the minute. This stays the current job's start unless the walk
                // below finds the current job's row.
                DateTime currentJobStartTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                DateTime currentJobEndTime;

                // Must run before the view is built, because the sort uses the Current and
                // QueueIndex columns it fills. currentJobEndTime comes back as now plus the
                // modeler's remaining time.
                UpdateJobPositions(modelerName, modelerStatus, jobs, updateJobMaterialInfo, out currentJobEndTime);
                if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                {
                    Log.Write(LogLevel.INFO, string.Format("* ShiftSchedule modeler: {0}, after UpdateJobPositions, currentJobEndTime: {1}", modelerName, currentJobEndTime));
                }
                DateTime bufferedEndTime = currentJobEndTime;
                // The buffer is added only while the modeler is building, paused, disconnected or
                // in error; in other states the next job may start right at the computed end.
                if (_addBufferBetweenJobs)
                {
                    if (modelerStatus.Status.ToLower().Contains("building") || modelerStatus.Status.ToLower().Contains("pause") ||
                        modelerStatus.Status.ToLower().Contains("disconnected") || modelerStatus.Status.ToLower().Contains("error"))
                    {
                        bufferedEndTime = currentJobEndTime.AddMinutes(JobBufferMinutes);  // give 'em some slack
                    }
                }
                earliestStartTime = bufferedEndTime;
                // Moves the first free moment into working time, so no job is placed outside
                // working hours.
                if (AdminCache.AdminSettings.ApplyWorkingHours)
                {
                    earliestStartTime = AdminCache.AdminSettings.WorkCalendar.NextWorkingTime(bufferedEndTime);
                }
                if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                {
                    Log.Write(LogLevel.INFO, string.Format("* ShiftSchedule modeler: {0}, after first WorkingHoursCheck earliestStartTime: {1}", modelerName, earliestStartTime));
                }

                DataView view = jobs.DefaultView;
                view.RowFilter = "BuildState <> 2";  /* which means built */
                // The current job sorts first, because unset Current values sort below true.
                // Queued jobs follow in queue order, and rows not in the queue, which have
                // QueueIndex Int32.MaxValue, come last by start time.
                view.Sort = "Current DESC, QueueIndex ASC, StartTime ASC";

                GapsList gaps = new GapsList();
                foreach (object dataRowView in view)
                {
                    DataRow row = ((DataRowView)dataRowView).Row;
                    // Rows deleted by FindRemovedQueuedJobs are skipped, so their values are never
                    // read.
                    if (row.RowState == DataRowState.Deleted) continue;

                    DateTime startTime = Convert.ToDateTime(row["StartTime"]);
                    DateTime endTime = Convert.ToDateTime(row["EndTime"]);
                    int jobID = row["JobID"] == DBNull.Value ? 0 : Convert.ToInt32(row["JobID"]);
                    string queueID = row["QueueID"] == DBNull.Value ? string.Empty : (string)row["QueueID"];
                    string jobName = row["JobName"] == DBNull.Value ? string.Empty : (string)row["JobName"];
                    Job.BuildStates buildState = (Job.BuildStates)row["BuildState"];
                    string jobType = (string)row["JobType"];

                    // Current-job branch: it fixes this row's times and progress fields, and does
                    // not move earliestStartTime itself.
                    if (modelerStatus.IsCurrentJob(jobID, queueID))
                    {
                        currentJobStartTime = startTime;
                        if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                        {
                            Log.Write(LogLevel.INFO, string.Format("* In ShiftSchedule Modeler: {0}, CURRENT JOB jobName: {1}, buildState: {2}, modelerStatus.Status: {3}, jobID: {4}, queueID: {5}, currentJobStartTime: {6}",
                                                      modelerName, jobName, buildState, modelerStatus.Status.ToString(), jobID, queueID, currentJobStartTime));
                        }

                        // Part Done marks the row Built, with the modeler's job end moved onto
                        // local time. For example, ServerTime 10:00, local now 10:02 and
                        // JobEndTime 09:55 give an end of 09:57.
                        if (modelerStatus.Status == "Part Done")
                        {
                            if (buildState != Job.BuildStates.Built)
                            {
                                TimeSpan ts = DateTime.Now.Subtract(modelerStatus.ServerTime);
                                currentJobEndTime = modelerStatus.JobEndTime.Add(ts);
                                row["BuildState"] = (int)Job.BuildStates.Built;
                                row["EndTime"] = currentJobEndTime;
                                anyJobsModified = true;
                                // Keeps a finished job from ending before it starts by pulling its
                                // start back to the end.
                                if (startTime > currentJobEndTime)
                                {
                                    Log.Write(LogLevel.INFO, string.Format("WARNING: Completed Job StartTime: {0} > EndTime: {1} for job: {2} on {3}", startTime, currentJobEndTime, jobName, modelerName));
                                    row["StartTime"] = currentJobEndTime;
                                    startTime = currentJobEndTime;
                                    currentJobStartTime = startTime;
                                }
                                anyCurrentJobs = true;
                            }
                            else if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                            {
                                Log.Write(LogLevel.INFO,
                                          string.Format(
                                              "ShiftSchedule - recognize part is done, buildState is already built, job: {0} on modeler: {1}; jobStartTime: {2}, currentJobEndTime: {3}",
                                              jobName, modelerName, startTime, currentJobEndTime));
                            }
                        }
                        else
                        {
                            // For a job still running, the stored end is replaced by the end
                            // derived from the remaining time, unless the row starts later than
                            // that end.
                            if (startTime > currentJobEndTime)
                            {
                                Log.Write(LogLevel.INFO, string.Format("WARNING: Job StartTime: {0} > EndTime: {1} for job: {2} on {3}", startTime, currentJobEndTime, jobName, modelerName));
                            }
                            else
                            {
                                row["EndTime"] = currentJobEndTime;
                                anyJobsModified = true;
                            }
                            // Once the current job is seen, reservation and maintenance rows that
                            // the cursor runs into may be moved.
                            anyPrimaryJobs = true;
                        }

                        bool usePreviousJob = modelerStatus.UsePreviousJob();
                        row["PartMaterial"] = modelerStatus.ModelMaterial;
                        row["PartTip"] = modelerStatus.PartTip;
                        // When UsePreviousJob is true, consumption comes from the previous job's
                        // record rather than the current one.
                        row["PartVolume"] = usePreviousJob ? modelerStatus.PreviousJob.partConsumed : modelerStatus.CurrentJob.partConsumed;
                        row["SupportMaterial"] = modelerStatus.SupportMaterial;
                        row["SupportTip"] = modelerStatus.SupportTip;
                        row["SupportVolume"] = usePreviousJob ? modelerStatus.PreviousJob.supportConsumed : modelerStatus.CurrentJob.supportConsumed;
                        row["CurrentLayer"] = ModelerUtils.GetLayerFromStatusLayerString(modelerStatus);
                        row["BuildTimeInSeconds"] = ModelerUtils.GetSecondsFromTimeString(modelerStatus.GeneralStatus.elapsedBuildTime);
                    } // current job section
                    else
                    {
                        // Reservation and maintenance rows carry no build progress. anyCurrentJobs
                        // is cleared so the next regular job is not pulled earlier unless it
                        // starts before the cursor.
                        if (jobType == "Reservation" || jobType == "Maintenance")
                        {
                            row["CurrentLayer"] = 0;
                            row["PartVolume"] = 0.0;
                            row["SupportVolume"] = 0.0;
                            row["BuildTimeInSeconds"] = 0.0;

                            anyCurrentJobs = false;
                            // A slot that starts at or before the current job and ends after it
                            // moves the cursor to the slot's end, so later jobs wait for it.
                            if (startTime <= currentJobStartTime && endTime > currentJobEndTime)
                            {
                                // Over lapping with current job record, shift it out !!!
                                earliestStartTime = earliestStartTime > endTime ? earliestStartTime : endTime;
                            }
                            // A slot covering the cursor after the current job moves to the cursor
                            // and keeps its length. For example, cursor 15:00 and a reservation
                            // 14:30–16:00 become 15:00–16:30, and the cursor goes to 16:30 plus
                            // any buffer.
                            if (anyPrimaryJobs && startTime <= earliestStartTime && endTime > earliestStartTime)
                            {
                                if (_stickyMaintenanceSlots && jobType == "Maintenance")
                                {
                                    earliestStartTime = earliestStartTime > endTime ? earliestStartTime : endTime;
                                }
                                else
                                {
                                    row["StartTime"] = earliestStartTime;
                                    DateTime endTS = (earliestStartTime + (endTime - startTime));
                                    row["EndTime"] = endTS;
                                    earliestStartTime = endTS;
                                    anyJobsModified = true;
                                }
                                if (_addBufferBetweenJobs)
                                {
                                    earliestStartTime = earliestStartTime.AddMinutes(JobBufferMinutes);
                                }
                            }
                            else
                            {
                                // The free time before a slot becomes a gap only if it is at least
                                // the minimum size. For example, cursor 13:00, a slot at 13:30 and
                                // a 10-minute minimum record a 30-minute gap at 13:00. The cursor
                                // then jumps to the slot's end.
                                if (startTime >= earliestStartTime.AddMinutes(MinGapSizeToUseInMinutes))
                                {
                                    ScheduleGap gap = new ScheduleGap(earliestStartTime, startTime - earliestStartTime);
                                    gaps.Add(gap);
                                }
                                earliestStartTime = (earliestStartTime > endTime ? earliestStartTime : endTime);
                            }
                        }
                        else
                        {
                            // gapStart keeps the cursor position before any gap is used, so
                            // placing this job in an earlier gap does not pull the cursor back for
                            // the jobs after it.
                            DateTime gapStart = earliestStartTime;
                            // A regular job reaching past the cursor also lets later reservation
                            // and maintenance slots be moved.
                            if (endTime > earliestStartTime) anyPrimaryJobs = true;
                            if (gaps.Count > 0)
                            {
                                TimeSpan duration = endTime - startTime;
                                // First fit: the first gap long enough takes the job, and the gap
                                // shrinks from its front. For example, a 30-minute gap at 13:00
                                // and a 20-minute job leave a 10-minute gap at 13:20.
                                foreach (ScheduleGap gap in gaps)
                                {
                                    if (gap.Duration >= duration)
                                    {
                                        gapStart = earliestStartTime;
                                        earliestStartTime = gap.Start;
                                        if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                                        {
                                            Log.Write(LogLevel.INFO, string.Format("* ShiftSchedule modeler: {0}, found gap, new earliestStartTime: {1}", modelerName, earliestStartTime));
                                        }
                                        gap.Start = earliestStartTime.Add(duration);
                                        gap.Duration = gap.Duration.Subtract(duration);
                                        break;
                                    }
                                }
                            }
                            // A job moves when it starts too early and is not already building,
                            // or, unless it directly follows a reservation or maintenance row, when
                            // it starts later than the free time, which closes idle time. It keeps
                            // its duration either way.
                            if ((startTime < earliestStartTime && buildState != Job.BuildStates.Building) || (anyCurrentJobs && startTime > earliestStartTime))
                            {
                                row["StartTime"] = earliestStartTime;
                                DateTime endTS = (earliestStartTime + (endTime - startTime));
                                row["EndTime"] = endTS;
                                earliestStartTime = endTS;
                                if (_addBufferBetweenJobs)
                                {
                                    earliestStartTime = endTS.AddMinutes(JobBufferMinutes);
                                }
                                anyJobsModified = true;
                            }
                            else
                            {
                                earliestStartTime = endTime;
                                if (_addBufferBetweenJobs)
                                {
                                    earliestStartTime = endTime.AddMinutes(JobBufferMinutes);
                                }
                            }
                            anyCurrentJobs = true;
                            // Returns the cursor to where it stood before a gap was used. For
                            // example, a 20-minute job at 14:30 moved into a gap at 13:00 ends at
                            // 13:20, and the cursor goes back to 14:30.
                            earliestStartTime = (gapStart > earliestStartTime ? gapStart : earliestStartTime);
                        }
                        // Each advance of the cursor is moved into working time again, so every
                        // later start falls within working hours.
                        if (AdminCache.AdminSettings.ApplyWorkingHours)
                        {
                            earliestStartTime = AdminCache.AdminSettings.WorkCalendar.NextWorkingTime(earliestStartTime);
                        }
                        if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                        {
                            Log.Write(LogLevel.INFO, string.Format("* ShiftSchedule modeler: {0}, after second WorkingHoursCheck, earliestStartTime: {1}", modelerName, earliestStartTime));
                        }

                        // Non-current rows have their progress fields cleared, so only the current
                        // job shows layers, volumes and build time.
                        row["CurrentLayer"] = 0;
                        row["PartVolume"] = 0.0;
                        row["SupportVolume"] = 0.0;
                        row["BuildTimeInSeconds"] = 0.0;
                    }
                } // for job

                // Gaps are handed over on every call, even when empty, so GapMgr's list for this
                // modeler matches this pass.
                GapMgr.Instance.AssignGaps(modelerName, gaps);
                // Nothing is written when no row changed, no job was inserted and none was
                // removed.
                if (anyJobsModified || jobsInserted || jobsRemoved)
                {
                    if (adapter != null)
                    {
                        try
                        {
                            // Update sends each Added, Modified and Deleted row through the
                            // insert, update and delete procedures set up in GetJobsToSynch.
                            adapter.Update(jobs);
                        }
                        catch (Exception e)
                        {
                            ExceptionManager.Publish(e);
                            if (ConfigurationManager.AppSettings["DebugThreads"] == "on")
                            {
                                Log.Write(LogLevel.INFO, string.Format("<- ShiftSchedule #{0} (fail)", instanceID));
                            }
                            // Returning false makes UpdateStatusAndHistory run the whole pass once
                            // more.
                            return false;
                        }
                    }
                    else
                    {
                        lock (this.statusLock)
                        {
                            foreach (DataRow row in jobs.Rows)
                            {
                                // A row added by InsertNewJob becomes a new Job object appended to
                                // JobMgr's list.
                                if (row.RowState == DataRowState.Added)
                                {
                                    JobMgr.Instance.Jobs.Add(Job.GetJob(row));
                                }
                                else
                                {
                                    if (row.RowState == DataRowState.Deleted)
                                    {
                                        // A deleted row's current values cannot be read. Rejecting
                                        // the deletion restores them so the Job can be marked
                                        // Deleted, and the row is then deleted again.
                                        row.RejectChanges();
                                        ((Job)row["Job"]).Deleted = true;
                                        row.Delete();
                                    }
                                    else
                                    {
                                        if (row.RowState == DataRowState.Modified)
                                        {
                                            // The "Job" column holds the Job object the row was
                                            // built from, so edits are copied onto that same
                                            // object.
                                            Job job = (Job)row["Job"];
                                            job.QueueID = (string)row["QueueID"];
                                            job.StartTime = (DateTime)row["StartTime"];
                                            job.EndTime = (DateTime)row["EndTime"];
                                            job.BuildState = (Job.BuildStates)row["BuildState"];
                                            job.DownloadState = (Job.DownloadStates)row["DownloadState"];
                                            // Each numeric field is copied in its own try, so a
                                            // value that cannot be cast is logged without stopping
                                            // the other fields.
                                            try
                                            {
                                                job.CurrentLayer = (int)row["CurrentLayer"];
                                            }
                                            catch (Exception ex1)
                                            {
                                                Log.Write(LogLevel.INFO, string.Format("EXCEPTION trying to assign current layer for job {0} on modeler: {1}, message: [{2}], source: [{3}]", job.Name, modelerName, ex1.Message, ex1.Source));
                                            }
                                            try
                                            {
                                                job.PartConsumed = (float)row["PartVolume"];
                                            }
                                            catch (Exception ex2)
                                            {
                                                Log.Write(LogLevel.INFO, string.Format("EXCEPTION trying to assign PartVolume for job {0} on modeler: {1}, message: [{2}], source: [{3}]", job.Name, modelerName, ex2.Message, ex2.Source));
                                            }
                                            try
                                            {
                                                job.SupportConsumed = (float)row["SupportVolume"];
                                            }
                                            catch (Exception ex3)
                                            {
                                                Log.Write(LogLevel.INFO, string.Format("EXCEPTION trying to assign SupportVolume for job {0} on modeler: {1}, message: [{2}], source: [{3}]", job.Name, modelerName, ex3.Message, ex3.Source));
                                            }
                                            try
                                            {
                                                job.BuildTimeInSeconds = (float)row["BuildTimeInSeconds"];
                                            }
                                            catch (Exception ex4)
                                            {
                                                Log.Write(LogLevel.INFO, string.Format("EXCEPTION trying to assign BuildTimeInSeconds for job {0} on modeler: {1}, message: [{2}], source: [{3}]", job.Name, modelerName, ex4.Message, ex4.Source));
                                            }
                                        }
                                    }
                                }
                            }
                            // Runs inside the lock, after every row has been copied back.
                            JobMgr.Instance.RefreshJobs();
                        }
                    }
                }
            }
            if (ConfigurationManager.AppSettings["DebugThreads"] == "on")
            {
                Log.Write(LogLevel.INFO, string.Format("<- ShiftSchedule #{0} (success)", instanceID));
            }
            return true;
        }

        /// <summary>
        /// Loads the modeler's jobs for scheduling. With a database it returns a configured adapter
        /// and fills the table through it. Otherwise it copies JobMgr's jobs into a table with the
        /// same columns and returns null. On an exception it publishes the error and returns null,
        /// and jobsToSync may then be null or partly built.
        /// </summary>
        private SqlDataAdapter GetJobsToSynch(string modelerName, SafeModelerStatus modelerStatus, SqlConnection connection, out DataTable jobsToSync)
        {
            jobsToSync = null;
            try
            {
                int jobID = modelerStatus.CurrentOBDAVIAJobID;
                // When the status says to use the previous job, its queue ID is sent instead of
                // the current one; the job ID is always the current one.
                string queueID = modelerStatus.UsePreviousJob() ? modelerStatus.PreviousQueueID : modelerStatus.CurrentQueueID;

                if (Database.UseDB)
                {
                    if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                    {
                        Log.Write(LogLevel.INFO, string.Format("GetJobsToSync modelerName: {0}; jobID: {1}; queueID: {2}", modelerName, jobID, queueID));
                    }

                    SqlCommand selectCommand =
                        new SqlCommand("JobsGetForSync", connection)
                        {
                            CommandType = CommandType.StoredProcedure,
                            Parameters =
                            {
                                Database.MakeInParam("@jobID", SqlDbType.Int, 4, jobID),
                                Database.MakeInParam("@queueID", SqlDbType.NVarChar, 200, queueID),
                                Database.MakeInParam("@modelerName", SqlDbType.NVarChar, 200, modelerName)
                            }
                        };

                    SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);

                    adapter.UpdateCommand = new SqlCommand("JobSync", connection);
                    adapter.UpdateCommand.CommandType = CommandType.StoredProcedure;
                    // The row is found by its original JobID, so key changes made during the pass
                    // do not redirect the update.
                    adapter.UpdateCommand.Parameters.Add("@jobID", SqlDbType.Int, 4, "JobID").SourceVersion = DataRowVersion.Original;
                    adapter.UpdateCommand.Parameters.Add("@queueID", SqlDbType.NVarChar, 200, "QueueID").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@startTime", SqlDbType.DateTime, 8, "StartTime").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@endTime", SqlDbType.DateTime, 8, "EndTime").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@partMaterial", SqlDbType.NVarChar, 100, "PartMaterial").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@partTip", SqlDbType.NVarChar, 100, "PartTip").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@partVolume", SqlDbType.Float, 8, "PartVolume").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@supportMaterial", SqlDbType.NVarChar, 100, "SupportMaterial").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@supportTip", SqlDbType.NVarChar, 100, "SupportTip").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@supportVolume", SqlDbType.Float, 8, "SupportVolume").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@buildState", SqlDbType.Int, 4, "BuildState").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@downloadState", SqlDbType.Int, 4, "DownloadState").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@currentLayer", SqlDbType.Int, 4, "CurrentLayer").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@buildTimeInSeconds", SqlDbType.Float, 8, "BuildTimeInSeconds").SourceVersion = DataRowVersion.Current;
                    adapter.UpdateCommand.Parameters.Add("@lastModified", SqlDbType.Timestamp, 8, "JobLastModified").SourceVersion = DataRowVersion.Original; // optimistic concurrency

                    // Used for rows added by InsertNewJob; JobID is not sent, so the database
                    // supplies it.
                    adapter.InsertCommand = new SqlCommand("JobAddSync", connection);
                    adapter.InsertCommand.CommandType = CommandType.StoredProcedure;
                    adapter.InsertCommand.Parameters.Add("@queueID", SqlDbType.NVarChar, 200, "QueueID");
                    adapter.InsertCommand.Parameters.Add("@jobOwner", SqlDbType.NVarChar, 200, "JobOwner");
                    adapter.InsertCommand.Parameters.Add("@jobName", SqlDbType.NVarChar, 200, "JobName");
                    adapter.InsertCommand.Parameters.Add("@modelerName", SqlDbType.NVarChar, 200, "ModelerName");
                    adapter.InsertCommand.Parameters.Add("@jobType", SqlDbType.VarChar, 20, "JobType");
                    adapter.InsertCommand.Parameters.Add("@startTime", SqlDbType.DateTime, 8, "StartTime");
                    adapter.InsertCommand.Parameters.Add("@endTime", SqlDbType.DateTime, 8, "EndTime");
                    adapter.InsertCommand.Parameters.Add("@buildState", SqlDbType.Int, 4, "BuildState");
                    adapter.InsertCommand.Parameters.Add("@downloadState", SqlDbType.Int, 4, "DownloadState");

                    adapter.DeleteCommand = new SqlCommand("JobDelete", connection);
                    adapter.DeleteCommand.CommandType = CommandType.StoredProcedure;
                    adapter.DeleteCommand.Parameters.Add("@jobID", SqlDbType.Int, 4, "JobID").SourceVersion = DataRowVersion.Original; // optimistic concurrency

                    // Fill accepts its rows by default, so they start Unchanged, and only rows
                    // edited afterwards are sent by Update.
                    jobsToSync = new DataTable();
                    adapter.Fill(jobsToSync);
                    // Current and QueueIndex do not come from the database. They exist only for
                    // the view sort and are filled by UpdateJobPositions.
                    jobsToSync.Columns.Add("Current", Type.GetType("System.Boolean"));
                    jobsToSync.Columns.Add("QueueIndex", Type.GetType("System.Int32"));

                    return adapter;
                }

                // The in-memory window starts at the current job's start when that job is found,
                // otherwise at now.
                DateTime firstTime = DateTime.Now;
                Job job = jobID > 0 ? JobMgr.Instance.GetJob(jobID) : JobMgr.Instance.GetJob(queueID);
                if (job != null)
                {
                    firstTime = job.StartTime;
                }
                jobsToSync = new DataTable();

                // Same columns as the database result, plus Deleted and a Job column that links
                // each row to its source object for the write-back.
                jobsToSync.Columns.Add("JobID", Type.GetType("System.Int32"));
                jobsToSync.Columns.Add("QueueID", Type.GetType("System.String"));
                jobsToSync.Columns.Add("JobOwner", Type.GetType("System.String"));
                jobsToSync.Columns.Add("JobName", Type.GetType("System.String"));
                jobsToSync.Columns.Add("ModelerName", Type.GetType("System.String"));
                jobsToSync.Columns.Add("JobType", Type.GetType("System.String"));
                jobsToSync.Columns.Add("StartTime", Type.GetType("System.DateTime"));
                jobsToSync.Columns.Add("EndTime", Type.GetType("System.DateTime"));
                jobsToSync.Columns.Add("PartMaterial", Type.GetType("System.String"));
                jobsToSync.Columns.Add("PartTip", Type.GetType("System.String"));
                jobsToSync.Columns.Add("PartVolume", Type.GetType("System.Single"));
                jobsToSync.Columns.Add("SupportMaterial", Type.GetType("System.String"));
                jobsToSync.Columns.Add("SupportTip", Type.GetType("System.String"));
                jobsToSync.Columns.Add("SupportVolume", Type.GetType("System.Single"));
                jobsToSync.Columns.Add("DownloadState", Type.GetType("System.Int32"));
                jobsToSync.Columns.Add("BuildState", Type.GetType("System.Int32"));
                jobsToSync.Columns.Add("CurrentLayer", Type.GetType("System.Int32"));
                jobsToSync.Columns.Add("BuildTimeInSeconds", Type.GetType("System.Single"));
                jobsToSync.Columns.Add("Deleted", Type.GetType("System.Boolean"));
                jobsToSync.Columns.Add("Job", typeof(Job));
                jobsToSync.Columns.Add("Current", Type.GetType("System.Boolean"));
                jobsToSync.Columns.Add("QueueIndex", Type.GetType("System.Int32"));

                foreach (Job syncJob in JobMgr.Instance.Jobs)
                {
                    if (syncJob.ModelerName == modelerName)
                    {
                        // A job is taken if it ends at or after the window start. The second test
                        // uses the status's own current IDs, not syncJob's, so when it holds,
                        // every non-deleted job of this modeler is taken.
                        if (syncJob.EndTime >= firstTime || modelerStatus.IsCurrentJob(jobID, queueID))
                        {
                            if (syncJob.Deleted == false)
                            {
                                DataRow row = jobsToSync.NewRow();
                                row["JobID"] = syncJob.JobID;
                                row["QueueID"] = syncJob.QueueID;
                                row["JobOwner"] = syncJob.OwnerName;
                                row["JobName"] = syncJob.Name;
                                row["ModelerName"] = syncJob.ModelerName;
                                row["JobType"] = syncJob.Type;
                                row["StartTime"] = syncJob.StartTime;
                                row["EndTime"] = syncJob.EndTime;
                                row["DownloadState"] = syncJob.DownloadState;
                                row["BuildState"] = syncJob.BuildState;
                                row["Deleted"] = syncJob.Deleted;
                                row["Currentlayer"] = syncJob.CurrentLayer;
                                row["PartVolume"] = syncJob.PartConsumed;
                                row["SupportVolume"] = syncJob.SupportConsumed;
                                row["BuildTimeInSeconds"] = syncJob.BuildTimeInSeconds;
                                row["Job"] = syncJob;
                                jobsToSync.Rows.Add(row);
                                continue;
                            }
                        }
                    }

                    // Reached for every job not copied, because copied jobs continue past it.
                    if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                    {
                        Log.Write(LogLevel.INFO, string.Format("* GetJobsToSync SKIPPED adding modeler: {0}, syncJob modeler: {1}. syncJob Name: {2}, startTime: {3} syncJob startTime: {4}, syncJob endTime: {5}, modelerStatus remaining time: {6}",
                                                  modelerName, syncJob.Modeler.Name, syncJob.Name, firstTime.ToString(), syncJob.StartTime.ToString(), syncJob.EndTime.ToString(), modelerStatus.TimeRemaining.ToString()));
                    }
                }

                // Accepting here makes later edits show as Modified, Added or Deleted, which the
                // write-back in ShiftSchedule depends on.
                jobsToSync.AcceptChanges();
                // Null tells ShiftSchedule to save into memory rather than the database.
                return null;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            return null;
        }

        /// <summary>
        /// Adds a row for each queue item that has no job yet, placing it just after the row of the
        /// item before it in the queue. It returns whether any row was added.
        /// </summary>
        private bool InsertUnscheduledJobs(string modelerName, SafeModelerStatus modelerStatus, DataTable jobs)
        {
            bool jobsInserted = false;

            ModelerStatus.QueueItemRow previousQueueItem = null;
            int previousIndex = 0;
            foreach (ModelerStatus.QueueItemRow queueItemRow in modelerStatus.Queue)
            {
                if (IsNewUnscheduledJob(modelerStatus, queueItemRow, jobs))
                {
                    if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                    {
                        Log.Write(LogLevel.INFO, string.Format("* Inserting unsched job.  Modeler: {0}, Job: {1}", modelerName, queueItemRow.jobName));
                    }
                    // When the item has no usable estimated build time, nothing is inserted and
                    // the anchor for the next item stays on the last item placed or already
                    // present.
                    if (InsertNewJob(modelerName, queueItemRow, previousQueueItem, DateTime.MinValue, jobs) == false)
                    {
                        if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                        {
                            Log.Write(LogLevel.INFO, string.Format("* InsertNewJob returned FALSE for modelerName: {0}, queueItemRowQueueID: {1}, queueItemRowJobID: {2}, queueItemRowJobName: {3}",
                                                      modelerName, queueItemRow.Queue_Id, queueItemRow.jobid, queueItemRow.jobName));
                        }
                        continue;
                    }
                    jobsInserted = true;
                }

                // Existing and newly inserted items both become the anchor, so new jobs keep the
                // modeler's queue order.
                previousQueueItem = queueItemRow;
                previousIndex++;
            }
            return jobsInserted;
        }

        /// <summary>
        /// A queue item matches a row by OBDAVIA job ID when that ID is positive, otherwise by
        /// non-empty queue ID. A Built row that matches the job now building is passed over, so a
        /// rebuild of a finished job gets its own row. newRow is set when a match is found, and the
        /// result is its negation. An empty table makes every item new.
        /// </summary>
        private bool IsNewUnscheduledJob(SafeModelerStatus modelerStatus, ModelerStatus.QueueItemRow queueItemRow, DataTable jobs)
        {
            if (jobs.Rows.Count == 0)
            {
                if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                {
                    Log.Write(LogLevel.INFO, string.Format("* EXITING IsNewUnscheduledJob because jobs.Rows.Count appears to be zero: {0}",
                                                             jobs.Rows.Count));
                }
                return true;
            }

            int obdaviaJobID = SafeModelerStatus.GetOBDAVIAJobID(queueItemRow);
            string queueID = SafeModelerStatus.GetQueueID(queueItemRow);
            bool newRow = false;
            foreach (DataRow row in jobs.Rows)
            {
                int jobID = row["JobID"] == DBNull.Value ? 0 : Convert.ToInt32(row["JobID"]);
                string qID = row["QueueID"] == DBNull.Value ? string.Empty : (string)row["QueueID"];
                if (obdaviaJobID == jobID && obdaviaJobID > 0)
                {
                    newRow = true;
                }
                else
                {
                    if (queueID == qID && queueID.Length > 0)
                    {
                        newRow = true;
                    }
                }

                if (newRow)
                {
                    // A Built row that matches the job now building is skipped, so the search goes
                    // on and a match with any other row still counts.
                    if ((Job.BuildStates)row["BuildState"] == Job.BuildStates.Built && modelerStatus.IsCurrentBuildingJob(jobID, qID))
                    {
                        newRow = false;
                        continue;
                    }
                    break;
                }
            }
            return (newRow == false);
        }

        /// <summary>
        /// Builds an "Unscheduled Job" row from a queue item. It starts at this minute and lasts
        /// the item's estimated build time. It returns false and inserts nothing when the estimate
        /// is null or has no colon.
        /// </summary>
        private bool InsertNewJob(string modelerName, ModelerStatus.QueueItemRow queueItemRow,
                                  ModelerStatus.QueueItemRow previousQueueItem, DateTime systemStartTime, DataTable jobs)
        {
            string est = queueItemRow.estimatedBuildTime;
            if (est == null)
            {
                return false;
            }

            // Only the first two fields are used as hours and minutes. For example, "3:45" at
            // 14:37 gives 14:37–18:22.
            string[] array = est.Split(':');
            if (array.Length < 2)
            {
                return false;
            }

            DateTime now = DateTime.Now;
            DateTime startTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            DateTime endTime = startTime.AddHours(double.Parse(array[0]));
            endTime = endTime.AddMinutes(double.Parse(array[1]));

            DataRow row = jobs.NewRow();
            // No JobID yet; the database or JobMgr supplies one when the row is saved.
            row["JobID"] = DBNull.Value;
            row["QueueID"] = SafeModelerStatus.GetQueueID(queueItemRow);
            row["JobOwner"] = queueItemRow.owner;
            row["JobName"] = queueItemRow.jobName;
            row["ModelerName"] = modelerName;
            row["JobType"] = "Unscheduled Job";
            row["StartTime"] = startTime;
            row["EndTime"] = endTime;
            // Mapped and NotStarted keep FindRemovedQueuedJobs from closing the row in the same
            // pass.
            row["DownloadState"] = (int)Job.DownloadStates.Mapped;
            row["BuildState"] = (int)Job.BuildStates.NotStarted;

            int position = FindInsertJobPosition(previousQueueItem, jobs);
            // InsertAt puts the row at that index, so it follows the previous item's row in the
            // table.
            jobs.Rows.InsertAt(row, position);
            return true;
        }

        /// <summary>
        /// Returns the index just after the row for the given queue item: matched by OBDAVIA job ID
        /// first, then by queue ID. Returns 0 when there is no previous item or no row matches.
        /// </summary>
        private int FindInsertJobPosition(ModelerStatus.QueueItemRow insertAfterQueueItem, DataTable jobs)
        {
            if (insertAfterQueueItem == null)
            {
                return 0;
            }

            int insertAfterObdaviaJobID = SafeModelerStatus.GetOBDAVIAJobID(insertAfterQueueItem);
            string idExpression = string.Format("JobID = '{0}'", insertAfterObdaviaJobID);
            string insertAfterQueueID = SafeModelerStatus.GetQueueID(insertAfterQueueItem);
            // Single quotes are doubled so the queue ID forms a valid DataTable filter literal.
            string queueIdExpression = string.Format("QueueID = '{0}'", (insertAfterQueueID ?? string.Empty).Replace("'", "''"));

            DataRow[] find = null;
            // A positive job ID is looked up first and the queue ID is the fallback; items without
            // a job ID use the queue ID directly.
            if (insertAfterObdaviaJobID > 0)
            {
                find = jobs.Select(idExpression);
                if (find.Length == 0)
                {
                    if (insertAfterObdaviaJobID > 0)
                    {
                        find = jobs.Select(queueIdExpression);
                    }
                }
            }
            else
            {
                find = jobs.Select(queueIdExpression);
            }

            var dataRow = find.Length == 0 ? null : find[0];
            if (dataRow != null)
            {
                return jobs.Rows.IndexOf(dataRow) + 1;
            }
            return 0;
        }

        /// <summary>
        /// Closes jobs that were Downloaded to the modeler but are no longer its current job or in
        /// its queue. It returns whether any were found, so ShiftSchedule knows to save.
        /// </summary>
        private bool FindRemovedQueuedJobs(string modelerName, SafeModelerStatus modelerStatus, DataTable jobs)
        {
            bool removedJobs = false;
            foreach (DataRow row in jobs.Rows)
            {
                Job.BuildStates buildState = (Job.BuildStates)row["BuildState"];
                Job.DownloadStates downloadState = (Job.DownloadStates)row["DownloadState"];
                if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                {
                    Log.Write(LogLevel.INFO, string.Format("* FindRemovedQueueJobs, job states for modeler: {0}, buildState: {1}, downloadState: {2}",
                                              modelerName, buildState.ToString(), downloadState.ToString()));
                }
                // Only Downloaded rows that are not Built are tested. Inserted rows are Mapped,
                // and finished rows are left alone.
                if (downloadState == Job.DownloadStates.Downloaded && buildState != Job.BuildStates.Built)
                {
                    int jobID = row["JobID"] == DBNull.Value ? 0 : Convert.ToInt32(row["JobID"]);
                    string queueID = row["QueueID"] == DBNull.Value ? string.Empty : (string)row["QueueID"];
                    if (modelerStatus.IsCurrentJob(jobID, queueID) == false && modelerStatus.GetQueueItem(jobID, queueID) == null)
                    {
                        removedJobs = true;
                        string jobName = row["JobName"] == DBNull.Value ? string.Empty : (string)row["JobName"];
                        string jobType = (string)row["JobType"];
                        if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                        {
                            Log.Write(LogLevel.INFO, string.Format("* {0} Job {1} disappeared from queue on modeler: {2}.", jobType, jobName, modelerName));
                        }

                        // removed job is NOT the current job
                        if (buildState == Job.BuildStates.NotStarted)
                        {
                            // Job was removed from queue and still says is downloaded
                            if (jobType == "Unscheduled Job")
                            {
                                // Rows reaching here were loaded and accepted, so Delete only
                                // marks them Deleted. The Rows collection being enumerated keeps
                                // its size.
                                row.Delete();
                            }
                            else
                            {
                                // A scheduled job that left the queue before starting stays on the
                                // schedule, marked not downloaded.
                                row["DownloadState"] = (int)Job.DownloadStates.NotDownloaded;
                            }
                        }
                        else
                        {
                            // A job that had started and then disappeared is treated as finished
                            // now.
                            row["BuildState"] = (int)Job.BuildStates.Built;
                            row["EndTime"] = DateTime.Now;
                        }
                    }
                }
            }
            return removedJobs;
        }

        /// <summary>
        /// Works out when the current job will end and marks each unfinished row for the sort in
        /// ShiftSchedule. When the modeler has just started building the current job, it also
        /// stamps that row as Building with its real start and progress. The end time goes back to
        /// ShiftSchedule through the out parameter.
        /// </summary>
        private void UpdateJobPositions(string modelerName, SafeModelerStatus modelerStatus, DataTable jobsToSync,
                                      bool updateJobMaterialInfo, out DateTime currentJobEndTime)
        {
            DateTime now = DateTime.Now;
            DateTime systemStartTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            currentJobEndTime = systemStartTime;

            // The end is now plus the remaining time given as hours and minutes. For example,
            // 14:37 with "2:15" gives 16:52. While the status is "Pending Start", or with no
            // remaining time, the end is now.
            if (modelerStatus.Status != "Pending Start" && modelerStatus.TimeRemaining.Length > 0)
            {
                string[] split = modelerStatus.TimeRemaining.Split(':');
                int hour = int.Parse(split[0]);
                int minute = int.Parse(split[1]);
                TimeSpan ts = new TimeSpan(hour, minute, 0);
                currentJobEndTime = currentJobEndTime.Add(ts);
            }

            bool jobStarted = false;
            foreach (DataRow row in jobsToSync.Rows)
            {
                if (row.RowState == DataRowState.Deleted) continue;

                Job.BuildStates buildState = (Job.BuildStates)row["BuildState"];
                // Built rows get no QueueIndex or Current flag; the view in ShiftSchedule filters
                // them out anyway.
                if (buildState == Job.BuildStates.Built) continue;

                DateTime startTime = Convert.ToDateTime(row["StartTime"]);
                DateTime endTime = Convert.ToDateTime(row["EndTime"]);
                int jobID = row["JobID"] == DBNull.Value ? 0 : Convert.ToInt32(row["JobID"]);
                string queueID = row["QueueID"] == DBNull.Value ? string.Empty : (string)row["QueueID"];

                int queueIndex = modelerStatus.GetQueueItemIndex(jobID, queueID);
                // Rows not in the modeler's queue get Int32.MaxValue, so they sort after every
                // queued job.
                row["QueueIndex"] = (queueIndex >= 0 ? queueIndex : Int32.MaxValue);

                bool thisOneJustStarted = false;
                if (modelerStatus.IsCurrentJob(jobID, queueID))
                {
                    row["Current"] = true;
                    // "Just started" means the modeler reports Building while the row is not yet
                    // Building, so each start is stamped only once.
                    if ((modelerStatus.Status == "Building") && (buildState != Job.BuildStates.Building))
                    {
                        thisOneJustStarted = true;
                    }

                    if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                    {
                        Log.Write(LogLevel.INFO, string.Format("* UpdateJobPositions for modeler: {0}, jobid: {1} is current job, started = {2}", modelerName, jobID, thisOneJustStarted));
                    }
                    try
                    {
                        if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                        {
                            Log.Write(LogLevel.INFO, string.Format("UpdateJobPositions - jobID: {0}; updateJobMaterialInfo: {1}",
                                        jobID, updateJobMaterialInfo));
                        }
                        // Material use needs a real job ID and is only recorded when ShiftSchedule
                        // was asked to do it.
                        if (jobID > 0 && updateJobMaterialInfo)
                        {
                            UpdateJobMaterialContainerInfo(jobID, modelerStatus);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Write(LogLevel.INFO, string.Format("EXCEPTION in UpdateJobPositions trying to UpdateJobMaterialContainerInfo, jobID: {0}, message: {1}", jobID, e.Message));                        
                    }
                }
                if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                {
                    Log.Write(LogLevel.INFO, string.Format("Job: {0} on modeler: {1}, jobStartTime: {2}, jobEndTime: {3}, BuildState: {4}, jobStarted: {5}",
                                             modelerStatus.CurrentJob.jobName, modelerName, startTime.ToShortTimeString(), endTime.ToShortTimeString(), buildState, thisOneJustStarted));
                }
                if (thisOneJustStarted)
                {

                    // Only the first started row is stamped; any further one is only logged.
                    if (jobStarted)
                    {
                        string jobName = row["JobName"] == DBNull.Value ? string.Empty : (string)row["JobName"];
                        Log.Write(LogLevel.INFO, string.Format("WARNING: Found multiple started jobs: {0} {1}", jobName, modelerName));
                    }
                    else
                    {
                        jobStarted = true;
                        // The modeler's start time is moved by the gap between local minute time
                        // and the modeler's server time. For example, server 10:00, local 10:03
                        // and raw start 09:40 give 09:43.
                        TimeSpan ts = systemStartTime.Subtract(modelerStatus.ServerTime);
                        DateTime jobStartTime = modelerStatus.StartTimeRaw.Add(ts);
                        if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                        {
                            Log.Write(LogLevel.INFO, string.Format("Job: {0} started on modeler: {1}, StartTimeRaw: {2}, modeler-server time:{3}, currentJob start time: {4}, currentJobStartTime: {5}",
                                                        modelerStatus.CurrentJob.jobName, modelerName, modelerStatus.StartTimeRaw.ToString(), modelerStatus.ServerTime.ToString(),
                                                        modelerStatus.CurrentJob.startTime.ToString(), jobStartTime.ToString()));
                        }

                        row["BuildState"] = (int)Job.BuildStates.Building;
                        row["StartTime"] = jobStartTime;
                        // With a remaining time the row ends at the computed end. Without one, it
                        // keeps its planned length from the new start, and that end also becomes
                        // currentJobEndTime.
                        if (modelerStatus.TimeRemaining.Length > 0)
                        {
                            row["EndTime"] = currentJobEndTime;
                        }
                        else
                        {
                            currentJobEndTime = jobStartTime + (endTime - startTime);
                            row["EndTime"] = currentJobEndTime;
                        }
                        if (modelerStatus.Layer != null)
                        {
                            row["CurrentLayer"] = ModelerUtils.GetLayerFromStatusLayerString(modelerStatus);
                        }
                        else
                        {
                            row["CurrentLayer"] = "0";
                        }
                        if (modelerStatus.JobBuildTime != null)
                        {
                            row["BuildTimeInSeconds"] = ModelerUtils.GetSecondsFromTimeString(modelerStatus.JobBuildTime);
                        }
                        else
                        {
                            row["BuildTimeInSeconds"] = 0.0;
                        }
                        // Consumed material is copied from the status when the start is stamped;
                        // ShiftSchedule overwrites it with the current job's values in its walk.
                        row["PartVolume"] = modelerStatus.ModelMaterialConsumed;
                        row["SupportVolume"] = modelerStatus.SupportMaterialConsumed;
                        if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                        {
                            Log.Write(LogLevel.INFO, string.Format("Job: {0} on modeler: {1}, currentJobEndTime: {2}, timeRemaining: {3}",
                                                     modelerStatus.CurrentJob.jobName, modelerName, (currentJobEndTime), 
                                                     modelerStatus.TimeRemaining.ToString()));
                        }
                    }
                }
            } // for job
        }
    }
}
