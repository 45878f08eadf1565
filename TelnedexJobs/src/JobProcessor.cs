using Telnedex.Insight;
using Telnedex.Insight.Interop;
using Telnedex.Jobs.ProcessingHistory;
using Telnedex.Units;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Telnedex.Jobs {
    public static class JobProcessor {

        #region Static fields
        private static IInsightVars apiVars;
        private static IInsightJob apiJob;
        private static bool autoMinWall;
        private static bool deleteCMBs;
        private static bool deleteMergedSTLs;
        private static bool filesCleanedUp;
        private static List<JobInfo> jobList;
        private static List<JobProgressInfo> jobProgressList;       // Holds a list of each job to be printed, and
                                                                    // it's processing info to be returned to the UI
        private static JobProgressInfo jobProgress;                 // Holds the state and completion info of the
                                                                    // current job being processed
        private static OperationProgressInfo operationProgress;     // Holds the state and completion info of the
                                                                    // current operation being performed
        private static Dictionary<JobOperations, OperationInfo> operationInfoList;
            // Job Operation stuff
            //      Since our job is made up of several operations, we need enough info to let our UI calling
            //      program know which operation is currently running, and a sense of how far along the
            //      process we've progressed.
            //
            //      There are two different completion percentages-- one for the current operation, and one
            //      for the whole run.  When considering multiple jobs, the completion percentage is
            //      a function of:
            //          * the total number of jobs
            //          * what job we are currently processing (eg. a job number from 1-10)
            //          * the operations we intend to perform
            //          * the relative approximation of each operation, and
            //          * the completion percentage of the current operation.
            //
            //      The Dictionary uses the operations as keys, and an OperationInfo struct as a value.  This
            //      contains the info to report on as well as the parameters used for the running total computations.
            //      Each operation is assigned a percentage contribution (an approximation) to the whole job.
            //
            //      The operations are performed sequentially, so the orderedOperations list shows the order
            //      in which they are performed.  This allows us to calculate the cumulative running percentage:
            //      each operation's running total starting point is the sum of the contributions of the
            //      previous operations, and its ending point adds its own contribution to that start.
            // ------------------------------------------
            //
            //      Creation of an operation
            //          Create a key of type JobOperations and add to dictionary operationInfoList.
            //          Add the key to the orderedOperations list at the place where the operation is to be processed.
            // -------------------------------------------
            //
        private static List<JobOperations> orderedOperations;
        private static Printer Printer;
        private static PrintOptions PrintOptions;
        private static bool processingInProgress;
        #endregion Static fields

        #region Constructors
        static JobProcessor() {
            jobProgress = new JobProgressInfo();
            operationProgress = new OperationProgressInfo();
            operationInfoList = new Dictionary<JobOperations, OperationInfo>{
                { JobOperations.Merge, new OperationInfo (JobOperations.Merge, GlobalResources.Resources.JobOp_Merge, 0.00, 0.00, 0.00) },
                { JobOperations.Slice, new OperationInfo (JobOperations.Slice, GlobalResources.Resources.JobOp_Slicing, 1.7, 0.00, 0.00) },
                { JobOperations.Support, new OperationInfo (JobOperations.Support, GlobalResources.Resources.JobOp_Supports, 33.5, 0.00, 0.00) },
                { JobOperations.SupportBottom, new OperationInfo (JobOperations.SupportBottom, GlobalResources.Resources.JobOp_SupportBottom, 5.0, 0.00, 0.00) },
                { JobOperations.InteriorArea, new OperationInfo (JobOperations.InteriorArea, GlobalResources.Resources.JobOp_InteriorArea, 3.3, 0.00, 0.00) },
                { JobOperations.GenToolpath, new OperationInfo (JobOperations.GenToolpath, GlobalResources.Resources.JobOp_GenToolpath, 38.1, 0.00, 0.00) },
                { JobOperations.WriteCMB, new OperationInfo (JobOperations.WriteCMB, GlobalResources.Resources.JobOp_WriteCMB, 8.4, 0.00, 0.00) },
                { JobOperations.Send, new OperationInfo (JobOperations.Send, GlobalResources.Resources.JobOp_SendJob, 10.00, 0.00, 0.00) },
            };
            orderedOperations = new List<JobOperations> {
                JobOperations.Merge,
                JobOperations.Slice,
                JobOperations.Support,
                JobOperations.SupportBottom,
                JobOperations.InteriorArea,
                JobOperations.GenToolpath,
                JobOperations.WriteCMB,
                JobOperations.Send
            };

            processingInProgress = false;

            // This must run after both operationInfoList and orderedOperations exist. It reads
            // every operation in the ordered list from the dictionary, so an ordered operation
            // without a dictionary entry throws here.
            InitializeOperationRunningTotals();

            InitializeInsightAPIStuff();
            InitializeFileCleanupFlags();

            // Check if Auto Min Wall has been disabled via the App settings.
            autoMinWall = true;
            // Only "off" in any letter case disables Auto Min Wall. A missing, empty or other
            // value leaves it on.
            string autoMinWallSetting = ConfigurationManager.AppSettings["AutoMinWall"];
            if (!string.IsNullOrEmpty(autoMinWallSetting) && autoMinWallSetting.ToLower() == "off")
                autoMinWall = false;
        }
        #endregion Constructors

        #region Static properties
        public static CultureInfo UICulture {
            get { return InsightAPI.API.UICulture; }
            set { InsightAPI.API.UICulture = value; }
        }
        #endregion Static properties

        #region Published methods
        public static void CancelProcessing() {
            if (processingInProgress) {
                // Update log
                AutoResetEvent doneEvent = JobProcHistory.FinishProcHist(JobProcessingStates.Cancelled, jobProgressList, jobProgress.NumJobs, operationProgress, "");

                processingInProgress = false;

                // Cancel the InsightAPI's task
                if (apiJob.IsBusy())
                    apiJob.CancelAsync();

                // Delete all temporary and incomplete files as we exit.  
                FileCleanupAllTempFiles();
                OnProcessingAborted(doneEvent);
            }
        }

        public static void ProcessJobs(List<JobInfo> jobList, PrintOptions printOptions, Printer printer, 
                                       List<Telnedex.ProcessingHistory.ProcHistPart> phParts, 
                                       List<Telnedex.ProcessingHistory.ProcHistPack> phPacks, bool doDebug) 
        {
            // The job list must hold at least one job, because jobList[0] is started at the end of
            // this method.
            processingInProgress = true;
            filesCleanedUp = false;

            // Initialize ProcHist and write the first tables
            JobProcHistory.StartProcHist(printOptions, printer, phParts, phPacks, doDebug);

            // initialize the list of progress status for all jobs
            jobProgressList = new List<JobProgressInfo>(jobList.Count);
            foreach (JobInfo jobInfo in jobList) {
                JobProgressInfo newJobProgress = new JobProgressInfo();
                InitializeJobProgressInfo(jobInfo, newJobProgress);
                // Every entry records the total job count, which the percentage calculation
                // divides by.
                newJobProgress.NumJobs = jobList.Count;

                newJobProgress.Processed = false;
                newJobProgress.Sent = false;

                jobProgressList.Add(newJobProgress);
            }
            
            
            OnProcessingStarted(jobProgressList, printer);

            // Initialize objects
            JobProcessor.jobList = jobList;
            jobProgress.NumJobs = jobList.Count;

            Trace.WriteLine(printer.ToString());
            Trace.WriteLine(printOptions.ToString());

            PrintOptions = printOptions;
            Printer = printer;

            // Only the first job is started here. The rest are chained from the send completion
            // handler.
            StartProcessJob(jobList[0]);
        }
        #endregion Published methods

        #region Events
        // Event signatures
        public static event ProcessingStartedEventHandler ProcessingStarted;
        private static void OnProcessingStarted(List<JobProgressInfo> jobList, Printer printer) {
            if (ProcessingStarted != null)
                ProcessingStarted(null, new ProcessingStartedEventArgs(jobList, printer));
        }

        public static event ProcessingCompletedEventHandler ProcessingCompleted;
        private static void OnProcessingCompleted(AutoResetEvent doneEvent) {
            // Temporary files are handled before subscribers are told the run is complete.
            FileCleanupAllTempFiles();
            if (ProcessingCompleted != null)
                ProcessingCompleted(null, new ProcessingCompletedEventArgs(doneEvent));
        }

        public static event ProcessingAbortedEventHandler ProcessingAborted;
        private static void OnProcessingAborted(AutoResetEvent doneEvent) {
            if (ProcessingAborted != null)
                ProcessingAborted(null, new ProcessingAbortedEventArgs(doneEvent));
        }

        public static event ProcessingErrorEventHandler ProcessingError;
        private static void OnProcessingError(JobOperations operation, Exception error, bool recoverable, AutoResetEvent doneEvent) {
            FileCleanupAllTempFiles();
            if (ProcessingError != null)
                ProcessingError(null, new ProcessingErrorEventArgs(operation, error, recoverable, doneEvent));
        }

        public static event JobProcessingEventHandler JobProcessingStarted;
        private static void OnJobProcessingStarted() {
            if (JobProcessingStarted != null)
                JobProcessingStarted(null, new JobProcessingEventArgs(jobProgress));
        }

        public static event JobProcessingEventHandler JobProcessingCompleted;
        private static void OnJobProcessingCompleted() {
            if (JobProcessingCompleted != null)
                JobProcessingCompleted(null, new JobProcessingEventArgs(jobProgress));
        }

        public static event OperationProgressEventHandler OperationProgress;
        private static void OnOperationProgress() {
            if (OperationProgress != null)
                OperationProgress(null, new OperationProgressEventArgs(operationProgress));
        }
        #endregion Events

        #region Job processing chain
        private static void apiJob_DoSliceCompleted(object sender, DoSliceCompletedEventArgs e) {
            // An error that arrives together with cancellation is not reported as a processing
            // error. A cancelled run only closes the operation and does not start the next one.
            if (e.Error != null && !e.Cancelled) {
                HandleInsightError(JobOperations.Slice, e.Error);
                return;
            }

            SetOperationProgressEnd(JobOperations.Slice);
            OnOperationProgress();

            // Get the results of the API call.  Then, if it succeeded, kick off the next one on our list.
            // Otherwise, create an exception object and fire our ProcessingError event back to our caller.
            string lastMessage = apiVars.LastMessage;
            ProgressResultStates progressResult = apiVars.ProgressResult;
            switch (progressResult) {
                case ProgressResultStates.ok:
                // A Canceled result takes the same path as Successful. The next step starts only
                // if the event itself was not cancelled, so a cancelled run stops here without
                // raising an error.
                case ProgressResultStates.cancel:
                    if (!e.Cancelled) {
                        SetOperationProgressStart(JobOperations.Support);
                        OnOperationProgress();
                        // Interrupts are cleared before each asynchronous Insight call, the same
                        // way every step of the chain does it.
                        apiVars.ClearInterrupts();
                        apiJob.DoSupportsAsync();
                    }
                    break;
                // Any other result state ends the whole run. History is finished, the in-progress
                // flag is cleared, and the error is raised as recoverable.
                default:
                    // Some error not trapped as an exception by the insight API.  Submit it to
                    // the user as we would as an exception.
                    Exception fallThroughEx = new Exception(string.Format("{0}. [{1}, {2}]", GlobalResources.Resources.JobProc_ErrorDuringSlicing, progressResult, lastMessage));
                    AutoResetEvent fallThroughDoneEvent = JobProcHistory.FinishProcHist(JobProcessingStates.Error, jobProgressList, jobProgress.NumJobs, operationProgress, fallThroughEx.Message);
                    processingInProgress = false;
                    OnProcessingError(JobOperations.Slice, fallThroughEx, true, fallThroughDoneEvent);
                    break;
            }
        }
        private static void apiJob_DoSupportsCompleted(object sender, DoSupportsCompletedEventArgs e) {
            if (e.Error != null && !e.Cancelled) {
                HandleInsightError(JobOperations.Support, e.Error);
                return;
            }

            // This ends whatever operation progress last reported rather than Support. Insight may
            // already have moved on to SupportBottom through the progress callback.
            SetOperationProgressEnd(operationProgress.Operation);
            OnOperationProgress();

            string lastMessage = apiVars.LastMessage;
            ProgressResultStates progressResult = apiVars.ProgressResult;
            switch (progressResult) {
                case ProgressResultStates.ok:
                case ProgressResultStates.cancel:
                    if (!e.Cancelled) {
                        // No progress comes from the toolpath operation, so the UI progress bar shows
                        // 'no progress' until the 'DoToolpathCompleted' message is received.
                        SetOperationProgressStart(JobOperations.InteriorArea);
                        OnOperationProgress();
                        apiVars.ClearInterrupts();
                        apiJob.DoToolpathAsync();
                    }
                    break;
                default:
                    Exception fallThroughEx = new Exception(string.Format("{0}. [{1}, {2}]", GlobalResources.Resources.JobProc_ErrorDuringSupportGen, progressResult, lastMessage));
                    AutoResetEvent fallThroughDoneEvent = JobProcHistory.FinishProcHist(JobProcessingStates.Error, jobProgressList, jobProgress.NumJobs, operationProgress, fallThroughEx.Message);
                    processingInProgress = false;
                    OnProcessingError(JobOperations.Support, fallThroughEx, true, fallThroughDoneEvent);
                    break;
            }
        }
        private static void apiJob_DoToolpathCompleted(object sender, DoToolpathCompletedEventArgs e) {
            if (e.Error != null && !e.Cancelled) {
                HandleInsightError(JobOperations.GenToolpath, e.Error);
                return;
            }

            SetOperationProgressEnd(JobOperations.GenToolpath);
            OnOperationProgress();

            string lastMessage = apiVars.LastMessage;
            ProgressResultStates progressResult = apiVars.ProgressResult;
            switch (progressResult) {
                case ProgressResultStates.ok:
                case ProgressResultStates.cancel:
                    if (!e.Cancelled) {
                        SetOperationProgressStart(JobOperations.WriteCMB);
                        OnOperationProgress();
                        apiVars.ClearInterrupts();
                        // JobNumber is 1-based, so the current job's JobInfo is at index
                        // JobNumber-1.
                        apiJob.SaveJobToCMBAsync(jobList[jobProgress.JobNumber-1].CMBTempFilenameTarget);
                    }
                    break;
                default:
                    Exception fallThroughEx = new Exception(string.Format("{0}. [{1}, {2}]", GlobalResources.Resources.JobProc_ErrorDuringToolpathGen, progressResult, lastMessage));
                    AutoResetEvent fallThroughDoneEvent = JobProcHistory.FinishProcHist(JobProcessingStates.Error, jobProgressList, jobProgress.NumJobs, operationProgress, fallThroughEx.Message);
                    processingInProgress = false;
                    OnProcessingError(JobOperations.GenToolpath, fallThroughEx, true, fallThroughDoneEvent);
                    break;
            }
        }

        // Our progress callback
        private static void apiJob_InsightProgressChanged(object sender, InsightProgressChangedEventArgs e) {
            // Since our client receives a progress callback in the middle of an operation from one we just
            // sent, we don't know what operation we're actually progressing on.  Insight reports progress
            // by reporting back what operation it's doing, and we save it here for the client app to read.
            try {
                // Insight reports which operation it is working on. When that changes, the
                // previous operation is closed at its end total and the new one is started, so the
                // job percentage moves forward in steps. JobOperations.None leaves the current
                // operation unchanged.
                if (e.Operation != JobOperations.None && (operationProgress.Operation != e.Operation)) {
                    SetOperationProgressEnd(operationProgress.Operation);
                    operationProgress.Operation = e.Operation;
                    SetOperationProgressStart(e.Operation);
                }

                if (e.Message != null && e.Message != "")
                    SetOperationProgressOngoing(operationProgress.Operation, e.Message.TrimEnd('\r', '\n'), e.ProgressPercentage);
                else
                    SetOperationProgressOngoing(operationProgress.Operation, "", e.ProgressPercentage);
                OnOperationProgress();
            }
            catch (Exception ex) {
                Trace.WriteLine(string.Format("*** Exception in JobProcessor.apiJob_InsightProgressChanged.  {0}", ex.ToString()));
            }
        }

        private static void apiJob_SaveJobToCMBCompleted(object sender, SaveJobToCMBCompletedEventArgs e) {
            if (e.Error != null && !e.Cancelled) {
                HandleInsightError(JobOperations.WriteCMB, e.Error);
                return;
            }

            SetOperationProgressEnd(JobOperations.WriteCMB);
            OnOperationProgress();

            string lastMessage = apiVars.LastMessage;
            ProgressResultStates progressResult = apiVars.ProgressResult;
            switch (progressResult) {
                case ProgressResultStates.ok:
                case ProgressResultStates.cancel:
                    if (!e.Cancelled) {
                        // The estimates are read from Insight after the CMB is written and before
                        // the send begins. They are stored in both jobProgress and this job's
                        // entry in jobProgressList.
                        SetJobProgressEnd(apiVars.EstimatedTime, apiVars.EstimatedModelVolume, apiVars.EstimatedSupportVolume);
                        OnJobProcessingCompleted();
                        SetOperationProgressStart(JobOperations.Send);
                        OnOperationProgress();
                        apiJob.SendCMBAsync(Printer.IPAddress, jobList[jobProgress.JobNumber - 1].CMBTempFilenameActual, jobList[jobProgress.JobNumber - 1].JobName);
                    }
                    break;
                default:
                    Exception fallThroughEx = new Exception(string.Format("{0}. [{1}, {2}]", GlobalResources.Resources.JobProc_ErrorDuringSaveCMB, progressResult, lastMessage));
                    AutoResetEvent fallThroughDoneEvent = JobProcHistory.FinishProcHist(JobProcessingStates.Error, jobProgressList, jobProgress.NumJobs, operationProgress, fallThroughEx.Message);
                    processingInProgress = false;
                    OnProcessingError(JobOperations.WriteCMB, fallThroughEx, true, fallThroughDoneEvent);
                    break;
            }
        }

        // On send completion, we invoke another send command if we have another job to send.
        private static void apiJob_SendCMBCompleted(object sender, SendCMBCompletedEventArgs e) {
            // If we got an error from Insight, fire the ProcessingError event back to our caller
            if (e.Error != null && !e.Cancelled) {
                // Insight returns the error "InteropBadResultException: Unknown result state: 5: Connection Error: A connection attempt failed
                // because the connected party did not properly respond after a period of time, or established
                // connection failed because connected host has failed to respond [12:65072]." when it
                // can't connect to the printer to transfer the CMB.  This was confusing as looking at the
                // error message makes it look like an exception (in "doing something") happened, rather
                // than being unable to connect to the printer.  So, we catch
                // that particular exception, make a new one with a friendlier message, and pass that back
                // to the UI caller. 
                // NOTE: Do NOT change the text of the InteropBadResultException message, as it is checked in the queue
                if (e.Error.GetType() == typeof(InteropBadResultException)) {
                    Trace.WriteLine(string.Format("*** PW: JobProcessor.apiJob_SendCMBCompleted, SendCMB failure - {0}", e.Error.ToString()));
                    Exception errorEx = new Exception(GlobalResources.Resources.JobProc_CantConnect, e.Error);
                    AutoResetEvent errorDoneEvent = JobProcHistory.FinishProcHist(JobProcessingStates.Error, jobProgressList, jobProgress.NumJobs, operationProgress, errorEx.Message);
                    processingInProgress = false;
                    OnProcessingError(JobOperations.Send, errorEx, true, errorDoneEvent);
                }
                else
                    HandleInsightError(JobOperations.Send, e.Error);
                return;
            }

            // Terminate the current Send operation
            // In Insight's C++, when done sending, it has 100% available to report, but in the UI
            // when we've received the last call, we will otherwise stop short at 90% and end there.
            SetOperationProgressEnd(JobOperations.Send);
            OnOperationProgress();

            if (!e.Cancelled) {

                // Set job and progress lists
                jobProgressList[jobProgress.JobNumber - 1].Sent = true;

                // If there are more jobs to process, Close the current job, and start
                // processing the next job.
                if (jobProgress.JobNumber < jobProgress.NumJobs) {
                apiJob.CloseJob();
                // Because JobNumber is 1-based, jobList[JobNumber] is the next job in the list,
                // not the current one.
                StartProcessJob(jobList[jobProgress.JobNumber]);
            }
                else {
                    // That was the last job (so, "send" means "we've sent" and not "we've sent the next job"
                AutoResetEvent doneEvent = JobProcHistory.FinishProcHist(JobProcessingStates.Completed, jobProgressList, jobProgress.NumJobs, operationProgress, "");
                    processingInProgress = false;
                OnProcessingCompleted(doneEvent);
            }
        }
        }
        #endregion Job processing chain

        #region File cleanup
        private static void FileCleanupAllTempFiles() {
            // filesCleanedUp is cleared in InitializeFileCleanupFlags and at the start of each
            // ProcessJobs run. After one full cleanup, later calls in the same run skip the work.
            if (!filesCleanedUp) {
                // An exception in any step skips the rest and leaves filesCleanedUp false, so a
                // later call tries again.
                try {
                    foreach (JobInfo job in jobList) {
                        FileCleanupMergedSTL(job.STLTempFilename);
                        FileCleanupCMB(job.CMBTempFilenameActual);
                    }
                    if (jobList != null && jobList.Count > 0) {
                        // DirectoryInfo is built from a file path here, so Parent is the folder
                        // that holds the first job's temporary STL.
                        DirectoryInfo processJobFolder = new DirectoryInfo(jobList[0].STLTempFilename);
                        // IF the parent directory of the processJob folder (i.e. the groupsGroupTempFolder, 
                        // IF THERE WAS ONE) is now empty, delete it.
                        if (processJobFolder.Parent.Exists && processJobFolder.Parent.GetFileSystemInfos().Length == 0)
                            processJobFolder.Parent.Delete(true);
                }
                    filesCleanedUp = true;
                }
                catch (Exception ex) {
                    // Some part of Files Cleanup were unsuccessful.  Not much we can do.  Most likely a directory
                    // or file was read-only, couldn't be written, or someone had a file pegged.  Swallow the
                    // errorw, clean up what we can, and move on.
                    Trace.WriteLine(string.Format("*** Unhandled exception in FileCleanupAllTempFiles: {0}", ex.ToString()));
                }
            }
        }
        private static void FileCleanupCMB(string cmbFilename) {
            // If a CMB Filename was provided, and the file exists, then we have more clean up...
            if (File.Exists(cmbFilename))
            {
                // IF "delete CMBs" is set
                if (deleteCMBs)
                {
                    try
                    {
                        // The thread waits 250 ms before deleting the CMB file.
                        System.Threading.Thread.Sleep(250);
                        File.Delete(cmbFilename);
                    }
                    catch (Exception ex)
                    {
                        // Some part of Files Cleanup were unsuccessful.  Not much we can do.  Most likely a directory
                        // or file was read-only, couldn't be written, or someone had a file pegged.  Swallow the
                        // errorw, clean up what we can, and move on.
                        Trace.WriteLine(string.Format("*** (FileCleanupCMB) Exception while trying to delete CMB file [{0}]", cmbFilename));
                        Trace.WriteLine(ex.ToString());
                    }
                }
                else
                {
                    // "keep CMBs"
                    try 
                    {
                        // The temporary CMB is kept by renaming it to .cmb. Replace changes every
                        // ".cmbTMP" in the full path, not only the extension.
                        File.Move(cmbFilename, cmbFilename.Replace(".cmbTMP", ".cmb"));
                    }
                    catch (Exception ex)
                    {
                        // Could not rename.  Not important enough for the user to want to deal with, but we'll
                        // track it.
                        Trace.WriteLine(string.Format("*** (FileCleanupCMB) Exception while trying to rename CMB file [{0}]", cmbFilename));
                        Trace.WriteLine(ex.ToString());
                    }
                }
            }

            // If it exists the "... .cmb.thumb" file, delete that, too.
            string cmbThumbsFilename = cmbFilename + ".thumb";
            try
            {
                if (File.Exists(cmbThumbsFilename) )
                    File.Delete(cmbThumbsFilename);
            }
            catch (Exception ex)
            {
                // Some part of Files Cleanup were unsuccessful.  Not much we can do.  Most likely a directory
                // or file was read-only, couldn't be written, or someone had a file pegged.  Swallow the
                // errorw, clean up what we can, and move on.
                Trace.WriteLine(string.Format("*** (FileCleanupCMB) Exception while trying to delete CMB thumbs file [{0}]", cmbThumbsFilename));
                Trace.WriteLine(ex.ToString());
            }
        }
        private static void FileCleanupMergedSTL(string stlFilename) {
            // If the merged STL file exists, do something about it.
            if (File.Exists(stlFilename))
            {
                // Delete it if we're not keeping it for debugging
                if (deleteMergedSTLs)
                {
                    try 
                    {
                        File.Delete(stlFilename);
                    }
                    catch (Exception ex)
                    {
                        // Some part of Files Cleanup were unsuccessful.  Not much we can do.  Most likely a directory
                        // or file was read-only, couldn't be written, or someone had a file pegged.  Swallow the
                        // errorw, clean up what we can, and move on.
                        Trace.WriteLine(string.Format("*** (FileCleanupMergedSTL) Exception while trying to delete merged STL file [{0}]", stlFilename));
                        Trace.WriteLine(ex.ToString());
                    }
                }
                else
                {
                    // Otherwise, keep it and rename it .stlTMP to .stl
                    try 
                    {
                        // Replace changes every ".stlTMP" in the full path, not only the
                        // extension.
                        File.Move(stlFilename, stlFilename.Replace(".stlTMP", ".stl"));
                    }
                    catch (Exception ex)
                    {
                        // Some part of Files Cleanup were unsuccessful.  Not much we can do.  Most likely a directory
                        // or file was read-only, couldn't be written, or someone had a file pegged.  Swallow the
                        // errorw, clean up what we can, and move on.
                        Trace.WriteLine(string.Format("*** (FileCleanupMergedSTL) Exception while trying to rename/keep merged STL file [{0}]", stlFilename));
                        Trace.WriteLine(ex.ToString());
                    }
                }
            }
        }
        #endregion File cleanup

        #region Utility functions
        private static void HandleInsightError(JobOperations operation, Exception error) {
            bool recoverable = false;

            // For now, if the error is one of the more common, and if it seems the kind that might
            // affect processing of a particular job, we'll mark an error is being recoverable.  For everything
            // else, we'll mark the error as being unrecoverable and the client should not attempt processing
            // any further jobs.
            if (error.GetType() == typeof(UnmHiddenCmdException) || 
                error.GetType() == typeof(UnmErrorMsgException))
                recoverable = true;
            // History is finished before processingInProgress is cleared and before the error
            // event is raised. The doneEvent it returns is handed to the caller through the event
            // args.
            AutoResetEvent errorDoneEvent = JobProcHistory.FinishProcHist(JobProcessingStates.Error, jobProgressList, jobProgress.NumJobs, operationProgress, error.Message);
            processingInProgress = false;
                    OnProcessingError(operation, error, recoverable, errorDoneEvent);
        }

        private static void InitializeFileCleanupFlags() {
            deleteCMBs = true;
            bool tempBool;
            // A missing or unparseable setting leaves the default of true, which deletes the
            // files.
            if (Boolean.TryParse(ConfigurationManager.AppSettings["DeleteCMBs"], out tempBool))
                    deleteCMBs = tempBool;

            deleteMergedSTLs = true;
            // The same rule applies: anything but a valid boolean keeps merged STLs deleted.
            if (Boolean.TryParse(ConfigurationManager.AppSettings["DeleteMergedSTLs"], out tempBool))
                deleteMergedSTLs = tempBool;

            filesCleanedUp = false;
        }

        private static void InitializeInsightAPIStuff() {
            apiVars = InsightAPI.API.Vars;
            apiJob = InsightAPI.API.Job;

            // The handlers are attached once, in the static constructor, and serve every job of
            // every run.
            apiJob.DoSliceCompleted += new EventHandler<DoSliceCompletedEventArgs>(apiJob_DoSliceCompleted);
            apiJob.DoSupportsCompleted += new EventHandler<DoSupportsCompletedEventArgs>(apiJob_DoSupportsCompleted);
            apiJob.DoToolpathCompleted += new EventHandler<DoToolpathCompletedEventArgs>(apiJob_DoToolpathCompleted);
            apiJob.SaveJobToCMBCompleted += new EventHandler<SaveJobToCMBCompletedEventArgs>(apiJob_SaveJobToCMBCompleted);
            apiJob.SendCMBCompleted += new EventHandler<SendCMBCompletedEventArgs>(apiJob_SendCMBCompleted);

            apiJob.InsightProgressChanged += new EventHandler<InsightProgressChangedEventArgs>(apiJob_InsightProgressChanged);

			InitializeInsightUnits();
		}

		/**
		 * Define what units will be used to communicate with the Insight APIs.
		 * 
		 * Position and volume each get the Insight API's internal units, plus the
		 * metric and English display units.  The metric system is selected.
		 */
		public static void InitializeInsightUnits() {
			DisplayUnitTable<InsightUnitTypes> displayUnitTable = new DisplayUnitTable<InsightUnitTypes>();
			displayUnitTable.Add(InsightUnitTypes.Position, new DisplayUnitCollection {
				{ UnitSystems.Internal, InsightUnits.InternalUnits[InsightUnitTypes.Position] },
				{ UnitSystems.Metric, "mm" },
				{ UnitSystems.English, "in" }
			});
			displayUnitTable.Add(InsightUnitTypes.Volume, new DisplayUnitCollection {
				{ UnitSystems.Internal, InsightUnits.InternalUnits[InsightUnitTypes.Volume] },
				{ UnitSystems.Metric, "cm^3" },
				{ UnitSystems.English, "in^3" }
			});
			
			// The metric system is selected for all values exchanged with Insight.
			InsightUnits.InsightDisplayUnits = displayUnitTable;
			InsightUnits.InsightUnitSystem = UnitSystems.Metric;
		}

        // Assign initializing values to the JobProgressInfo object
        private static void InitializeJobProgressInfo(JobInfo job, JobProgressInfo jpi) {
            jpi.JobName = job.JobName;
            jpi.JobNameBase = job.JobNameBase;
            jpi.JobNumber = job.JobNumber;
            jpi.STLFilename = job.STLFilename;
            jpi.CMBFilename = job.CMBFilenameActual;
            jpi.EstimatedBuildTime = new TimeSpan(0);
            jpi.EstimatedModelMaterialVolume = 0.0;
            jpi.EstimatedSupportMaterialVolume = 0.0;
            jpi.Error = null;
            jpi.ErrorDuringOperation = JobOperations.None;
            jpi.ProcessingState = JobProcessingStates.NotYetProcessed;
        }

        // Initialize the Operation Info fields that maintain the beginning and ending of the completion
        // total for a given operation.
        private static void InitializeOperationRunningTotals() {
            // The running totals are built in orderedOperations order, so each start equals the
            // sum of the earlier contributions. With the constructor's values: Merge 0-0, Slice
            // 0-1.7, Support 1.7-35.2, SupportBottom 35.2-40.2, InteriorArea 40.2-43.5,
            // GenToolpath 43.5-81.6, WriteCMB 81.6-90.0, Send 90.0-100.0. The contributions add up
            // to 100, so a finished job reports 100.
            double cumPct = 0.00;
            for (int x = 0; x < orderedOperations.Count;  x++ ) {
                OperationInfo o = operationInfoList[orderedOperations[x]];
                o.OperationPctRunningTotalStart = cumPct;
                o.OperationPctRunningTotalEnd = o.OperationPctRunningTotalStart + o.OperationPctOfTotal;
                // OperationInfo is a struct, so the local o is a copy. It must be stored back, or
                // the dictionary keeps 0.00 for both totals.
                operationInfoList[orderedOperations[x]] = o;
                cumPct = cumPct + o.OperationPctOfTotal;
                }
            }

        private static void SetJobProgressEnd(TimeSpan estBuildTime, double estModelVol, double estSupportVol) {
            jobProgress.EstimatedBuildTime = estBuildTime;
            jobProgress.EstimatedModelMaterialVolume = estModelVol;
            jobProgress.EstimatedSupportMaterialVolume = estSupportVol;

            jobProgressList[jobProgress.JobNumber - 1].EstimatedBuildTime = estBuildTime;
            jobProgressList[jobProgress.JobNumber - 1].EstimatedModelMaterialVolume = estModelVol;
            jobProgressList[jobProgress.JobNumber - 1].EstimatedSupportMaterialVolume = estSupportVol;
            jobProgressList[jobProgress.JobNumber - 1].Processed = true;
        }

        // Maintains data used to report on the progress of an operation, and the progress of the
        // job being tracked as a whole (two different things); called at the beginning, at the
        // completion, and as the operation's progress changes.
        private static void SetOperationProgressStart(JobOperations operation) {
            // Only this method sets Operation. The End and Ongoing methods keep whatever operation
            // and label are current.
            operationProgress.Operation = operation;
            operationProgress.OperationLabel = operationInfoList[operation].OperationLabel;
            operationProgress.OperationPctCompl = 0.0;
            operationProgress.Message = string.Format(GlobalResources.Resources.JobProc_StartingOperation, operationProgress.OperationLabel);
            operationProgress.JobPctCompl = operationInfoList[operation].OperationPctRunningTotalStart;
            SetOperationProgressTotalPct();
        }
        private static void SetOperationProgressEnd(JobOperations operation) {
            // OperationPctCompl is forced to 100, so an operation that reported no final progress
            // still shows as done.
            operationProgress.OperationPctCompl = 100.0;
            operationProgress.Message = string.Format("{0}: {1}", GlobalResources.Resources.JobProc_Done, operationProgress.OperationLabel);
            operationProgress.JobPctCompl = operationInfoList[operation].OperationPctRunningTotalEnd;
            SetOperationProgressTotalPct();
        }
        private static void SetOperationProgressOngoing(JobOperations operation, string message, int pctComplete) {
            operationProgress.OperationPctCompl = pctComplete;
            operationProgress.Message = message;
            OperationInfo o = operationInfoList[operation];
            // This maps the operation's 0-100 percentage onto its slice of the job. For example,
            // Support runs from 1.7 to 35.2, so 50% gives 1.7 + 0.5*33.5 = 18.45 of the job.
            operationProgress.JobPctCompl = o.OperationPctRunningTotalStart + pctComplete / 100.0 * (o.OperationPctRunningTotalEnd - o.OperationPctRunningTotalStart);
            SetOperationProgressTotalPct();
        }
        private static void SetOperationProgressTotalPct() {
            // Each job gets an equal portion of the total; the completed jobs (job numbers start at 1)
            // fill their whole portions, and the current job fills its portion by its own completion percentage.
            double thisJobPctPortion = (100.0 / jobProgress.NumJobs);
            // Each job gets an equal share of the overall bar. For example, with 3 jobs, job 2 and
            // JobPctCompl at 50: (2-1)*33.33 + 0.5*33.33 = 50.0 overall. JobNumber is 1-based, so
            // job 1 starts at 0.
            double pctCompletionForOperation = ((jobProgress.JobNumber - 1) * thisJobPctPortion) + (operationProgress.JobPctCompl / 100.0) * thisJobPctPortion;
            operationProgress.TotalPctCompl = pctCompletionForOperation;
        }

        private static void StartProcessJob(JobInfo job) {
            // The shared jobProgress is reset from the new job, so JobNumber comes from the
            // JobInfo and drives the list indexes used later.
            InitializeJobProgressInfo(job, jobProgress);
            OnJobProcessingStarted();

            SetOperationProgressStart(JobOperations.Slice);
            OnOperationProgress();

            apiVars.CurrentPrinter = Printer.Name;
            apiVars.PrinterType = Printer.Gender.Type;

            // Since we disabled the IPC "exception thrower" we are now sort of on our own
            try
            {
                // An oversized STL exception is caught, and setup continues with the same job.
                apiJob.LoadJob(job.STLTempFilename);
            } 
            catch (UnmSTLOversizedException ex)
            {
                string unmSTLOversizedMsg = ex.Message;
            }

            string tempProcMessage = apiVars.LastMessage;

            apiVars.SliceHeight = PrintOptions.SliceHeight;
            apiVars.PartInteriorStyle = PrintOptions.PartInterior;
            apiVars.SupportType = PrintOptions.SupportType;
		Trace.WriteLine($"* PartOptions.  SliceHeight={PrintOptions.SliceHeight}, PartInteriorStyle={PrintOptions.PartInterior}, SupportType={PrintOptions.SupportType}");
            // STL units are fixed to millimetres at scale 1.0 for every job.
            apiVars.StlUnits = StlUnitStringTypes.mm;
            apiVars.DefaultStlUnits = StlUnitStringTypes.mm;
            apiVars.StlScale = 1.0f;
            apiVars.AutoMinWall = autoMinWall;

            // If we had a previous incomplete job to slice in Insight, Insight keeps track of this and won't
            // write back a new slice if it thinks it already has one. 
            // Delete Toolpath, Supports if they exist
            // Delete slices
            if (apiVars.ToolpathsExist)
                apiJob.DeleteToolpath();
            if (apiVars.SupportsExist)
                apiJob.DeleteSupports();
            if (apiVars.SlicesExist)
                apiJob.DeleteSlices();
            apiVars.ClearInterrupts();
            apiJob.DoSliceAsync();
        }
        #endregion Utility functions
    }
}
