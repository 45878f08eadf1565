/*
 * Sends print jobs to modelers, either on request for a single Job or from a repeating timer that
 * picks pending jobs from the database. JobDownloadMgr is a singleton whose one-shot 30-second
 * timer reloads settings, queries JobsGetForDownload, sends jobs row by row, and then re-arms
 * itself. Each send is a DownloadJobCommand run through the CSLA data portal. The command builds a
 * pack name, then on a worker thread reads the CMB header, makes a downgraded temporary copy when
 * the modeler's controller reports an older CMB version, and sends the file with SpdqDll. The data
 * portal call blocks until the completion handler has recorded the result through
 * JobDB.JobDownloaded and signalled.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using Csla;
using System.Configuration;
using OBDAVIA.Library.Data;
using System.ComponentModel;
using System.Security.Policy;
using Csla.Data;
using OBDAVIA.Utilities.Logging;
using ModelServerTypes;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using OBDAVIA.Library.Interop;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Library
{
    public class JobDownloadMgr
    {
        public static readonly JobDownloadMgr Instance = new JobDownloadMgr();

        private System.Timers.Timer downloadTimer = new System.Timers.Timer();

        private JobDownloadMgr()
        {
            // 30 000 ms with AutoReset off, so the timer fires once and downloadTimer_Elapsed
            // restarts it in its finally block. Runs therefore never overlap, and each starts 30
            // seconds after the previous one ends.
            downloadTimer.Interval = 30000;
            downloadTimer.AutoReset = false;
            downloadTimer.Elapsed += new ElapsedEventHandler(downloadTimer_Elapsed);
        }

        public void StartAutoDownloads()
        {
            // Polling starts only when the CSLA data portal runs in-process.
            if (ApplicationContext.DataPortalProxy == "Local")
                downloadTimer.Start();
        }

        public void StopAutoDownloads()
        {
            downloadTimer.Stop();
        }

        public void DownloadJob(Job job)
        {
            // job.JobFile must be set, because the command constructor reads its Filename.
            Modeler modeler = job.Modeler;
            DownloadJobCommand command = DataPortal.Execute<DownloadJobCommand>(new DownloadJobCommand(job, modeler));
            // The state is read from the command that DataPortal.Execute returns, which carries
            // DownloadResult back.
            job.DownloadState = command.DownloadResult;

            // Update the modeler after I start the job here so that the modelers 
            // status changes from Idle to Processing immediately
            ModelerMgr.Instance.GetLatestModelerStatus(modeler, true);
            ModelerMgr.Instance.UpdateModelerNow(modeler.Name);
            JobMgr.Instance.RefreshJobs();
        }

        private void downloadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Settings are reloaded on every tick, so turning AutoDownload off takes effect at
                // the next run.
                AdminCache.GetCurrentAdminSettings();
                ModelServerMgr.Instance.GetCurrentNotifySettings();
                if (!AdminCache.AdminSettings.AutoDownload)//Cancel auto download if the admin setting is not set
                    return;

                using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
                {
                    SqlCommand cmGetFilesToDownload = new SqlCommand("JobsGetForDownload", cn) { CommandType = CommandType.StoredProcedure };
                    // With working hours on, the procedure gets the next working time instead of
                    // the current time.
                    cmGetFilesToDownload.Parameters.AddWithValue("@fromDate", AdminCache.AdminSettings.ApplyWorkingHours? AdminCache.AdminSettings.WorkCalendar.NextWorkingTime(DateTime.Now) : DateTime.Now);
                    SqlDataAdapter da = new SqlDataAdapter(cmGetFilesToDownload);
                    DataTable dtFilesToDownload = new DataTable();
                    da.Fill(dtFilesToDownload);
                    string prevModelerName = "";
                    foreach (DataRow dr in dtFilesToDownload.Rows)
                    {
                        try
                        {
                            int jobID = (int)dr["JobID"];
                            string jobName = (string)dr["JobName"];

                            string userName = dr["UserName"] == DBNull.Value ? string.Empty : (string)dr["UserName"];
                            string jobOwner = dr["JobOwner"] == DBNull.Value ? string.Empty : (string)dr["JobOwner"];
                            string jobOwnerName = userName.Length > 0 ? userName : jobOwner;

                            int jobFileID = (int)dr["JobFileID"];

                            string jobFilename = (string)dr["JobFilename"];

                            string modelerName = (string)dr["ModelerName"];
                            // A row whose modeler equals the one on the previous row is skipped,
                            // so consecutive rows for one modeler send only the first. Example:
                            // rows for A, A, B, A send the first A, the B and the last A.
                            if (modelerName.Equals(prevModelerName))
                                continue;
                            prevModelerName = modelerName;
                            Modeler modeler = ModelerMgr.Instance.GetModeler(modelerName);

                            if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                            {
                                OBDAVIA.Utilities.Logging.Log.Write(OBDAVIA.Utilities.Logging.LogLevel.Trace, string.Format("* Auto download job [{0}] to modeler [{1}]", jobName, modelerName));
                            }
                            // Each row is sent synchronously and its returned state is not used
                            // here, because the command records the state itself. A failure on one
                            // row is published and the loop moves on to the next.
                            DataPortal.Execute<DownloadJobCommand>(new DownloadJobCommand(jobID, jobName, jobOwnerName, jobFileID, jobFilename, modeler));
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                // Re-arms the one-shot timer even after an exception or an early return.
                downloadTimer.Start();
            }
        }

    }

    [Serializable()]
    class DownloadJobCommand : CommandBase<DownloadJobCommand>
    {

        /// <summary>
        /// Upper limit for the whole pack name, suffix and job id included.
        /// </summary>
        const int maxJobnameLengthAllowedInSpdq = 63;

        int jobID;
        string jobName;
        string packName;
        string jobOwnerName;
        int jobFileID;
        string jobFileName;
        Modeler modeler;
        private Job.DownloadStates downloadState;
        /// <summary>
        /// Marked NonSerialized, so it is null after crossing a remote data portal.
        /// DataPortal_Execute creates it when it is missing.
        /// </summary>
        [NonSerialized]
        AutoResetEvent doneEvent;

        public DownloadJobCommand(Job job, Modeler modeler)
        {
            this.jobID = job.JobID;
            this.jobName = job.Name;
            this.packName = this.jobName;
            this.jobOwnerName = job.OwnerName;
            this.jobFileID = job.JobFileID;
            this.jobFileName = job.JobFile.Filename;
            this.modeler = modeler;
            this.doneEvent = null;
        }

        public DownloadJobCommand(int jobID, string jobName, string jobOwnerName, int jobFileID, string jobFilename, Modeler modeler)
        {
            this.jobID = jobID;
            this.jobName = jobName;
            this.packName = this.jobName;
            this.jobOwnerName = jobOwnerName;
            this.jobFileID = jobFileID;
            this.jobFileName = jobFilename;
            this.modeler = modeler;
            this.doneEvent = null;
        }

        public Job.DownloadStates DownloadResult
        {
            get { return downloadState; }
        }

        /// <summary>
        /// Trims the base name so that name, Job.Suffix and id together fit in 63 characters.
        /// Example: a 60-character name with job id 1234 needs 60+10+4 = 74, so 11 characters are
        /// cut, leaving 49 and exactly 63 in total. "Bracket" with id 42 needs 19 and is kept
        /// whole.
        /// </summary>
        string VerifyPackNameLength(string packName)
        {
            int requiredLength = packName.Length + Job.Suffix.Length + jobID.ToString().Length;
            //check if we are exceeding the max length requirement
            if (requiredLength > maxJobnameLengthAllowedInSpdq)
            {
                //trim the file name down to its max allowed size
                packName = packName.Remove(packName.Length - (requiredLength - maxJobnameLengthAllowedInSpdq));
            }

            return packName;
        }

        protected override void DataPortal_Execute()
        {
            // With no job name, the uploaded file name is used with up to two extensions removed,
            // e.g. "part.stl.cmb" gives "part".
            if (packName == null || packName.Length == 0)
            {
                packName = System.IO.Path.GetFileNameWithoutExtension(JobFile.GetUploadedFilename(jobFileID, jobFileName, false));
                packName = System.IO.Path.GetFileNameWithoutExtension(packName);
            }
            // The length check runs before the replacements below. Each replacement swaps one
            // character for one, so the trimmed length still holds.
            packName = VerifyPackNameLength(packName);

            packName = packName.Replace(' ', '_');
            packName = packName.Replace('~', '_');
            packName = packName.Replace('[', '_');
            packName = packName.Replace(']', '_');
            //Name the pack job so that we can identify it in the build queue after it is done building and we need to trigger
            //a SPDQ reconciliation
            packName = packName + Job.Suffix + jobID.ToString();
            //Ask the modeler/server to grab the file and then send it to itself
            OBDAVIA.Utilities.Logging.Log.Write(OBDAVIA.Utilities.Logging.LogLevel.Trace,
                string.Format("SendJobToPrinter: {0} {1} {2}", jobID, jobName, JobFile.GetUploadedFilename(jobFileID, jobFileName, false))); 
            if (doneEvent == null)
            {
                doneEvent = new AutoResetEvent(false);
            }
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = false;
            worker.WorkerReportsProgress = false;
            worker.DoWork += new DoWorkEventHandler(DoTransfer);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
            // Blocks until worker_RunWorkerCompleted sets the event, so DownloadResult is filled
            // in before Execute returns.
            doneEvent.WaitOne();
            OBDAVIA.Utilities.Logging.Log.Write(OBDAVIA.Utilities.Logging.LogLevel.Trace, "SendJobToPrinter Complete.");
        }
        private void DoTransfer(object sender, DoWorkEventArgs e)
        {

            int err = 0;
            string tempFileName = string.Empty;
            try
            {
                bool downgradeCMB = false;
                string fullPathToCMB = JobFile.GetUploadedFilename(jobFileID, jobFileName, false);

                //Read applicable headers from CMB file 
                CmbHeader cmbHeader = new CmbHeader(fullPathToCMB);
                // An unreadable header ends the transfer, and the header's error code becomes the
                // result.
                if (!cmbHeader.isOK)
                {
                    e.Result = cmbHeader.ErrCode;
                    return;
                }

                //Do Downgrade Check
                string fileName = fullPathToCMB;
                // 8.9 is the target used when the controller's version is missing or cannot be
                // parsed, and in those cases the file is always downgraded to it.
                int majorVersion = 8;
                int minorVersion = 9;
                // An empty or dotless controller version triggers one status refresh before the
                // decision.
                if (modeler.ControllerCMBVersion.Equals(string.Empty) || !modeler.ControllerCMBVersion.Contains("."))
                    ModelerMgr.Instance.GetLatestModelerStatus(modeler, false);

                if (modeler.ControllerCMBVersion.Equals(string.Empty) || !modeler.ControllerCMBVersion.Contains("."))
                {
                    downgradeCMB = true;
                }
                else
                {
                    try
                    {
                        majorVersion = int.Parse(modeler.ControllerCMBVersion.Split('.')[0]);
                        minorVersion = int.Parse(modeler.ControllerCMBVersion.Split('.')[1]);

                        // Downgrade only when the file is newer than the controller. Example: with
                        // controller 9.1, a 9.2 or 10.0 file is downgraded, while a 9.1 or 8.5
                        // file is sent as it is.
                        if (cmbHeader.MajorVersion > majorVersion
                            || ((cmbHeader.MajorVersion == majorVersion) && (cmbHeader.MinorVersion > minorVersion)))
                        {
                            downgradeCMB = true;
                        }
                    }
                    catch (Exception)
                    {
                        majorVersion = 8;
                        minorVersion = 9;
                        downgradeCMB = true;
                    }

                }
                // The temporary copy goes in the same folder under a GUID name with a .CMB
                // extension. If the downgrade returns non-zero, the original file is sent and err
                // is overwritten by the send result.
                if (downgradeCMB)
                {
                    //Create a new temp CMB and downgrade it
                    tempFileName = Path.ChangeExtension(Path.Combine(Path.GetDirectoryName(fullPathToCMB), Guid.NewGuid().ToString()), ".CMB");
                    err = SpdqDll.DowngradeCMB(fullPathToCMB, tempFileName, majorVersion, minorVersion);
                    if (err == 0)
                        fileName = tempFileName;
                }

                //Send Job to SPDQ
                err = SpdqDll.ClientSendCMBFile(modeler.Name, modeler.IPAddress, -1, 8000, fileName, packName, jobOwnerName, string.Format("{0}.{1}", majorVersion, minorVersion), null);
                // The temporary copy is deleted after the send. At this point err holds the send
                // result, and 0 counts as success.
                if (!tempFileName.Equals(string.Empty) && File.Exists(tempFileName))
                {
                    File.Delete(tempFileName);
                }
            }
            catch (Exception ex)
            {
                // -4 marks an exception during the transfer. Like any non-zero code, it becomes
                // FailedToDownload.
                err = -4;
                Utilities.ErrorHandling.ExceptionManager.Publish(ex);
            }

            e.Result = err;
        }
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // 0 maps to Downloaded and any other code to FailedToDownload. The state is
                // written with JobDB.JobDownloaded before the modeler is refreshed.
                downloadState = (int)e.Result == 0 ? Job.DownloadStates.Downloaded : Job.DownloadStates.FailedToDownload;
                JobDB.JobDownloaded(jobID, downloadState);
                OBDAVIA.Utilities.Logging.Log.Write(OBDAVIA.Utilities.Logging.LogLevel.Trace, "JobDownloaded" + ((int)e.Result == 0 ? " success" : string.Format("fail:[{0}]", (int)e.Result)));

                ModelerMgr.Instance.UpdateModelerNow(modeler.Name);
            }
            finally
            {
                // Set in finally so the waiting DataPortal_Execute is released even if recording
                // the result throws.
                doneEvent.Set();
            }
        }
    }
}
