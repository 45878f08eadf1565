/*
 * Runs Insight job commands (slice, supports, toolpath, load, save, send, upgrade) either
 * synchronously through InteropHelper or asynchronously through an InsightWorker. Each method that
 * queues work calls operState.Start, passes a command text, a CommandType and a target DLL to the
 * worker, and returns. The worker's completion events come back to two handlers that complete and
 * reset operState, turn some result strings into InteropBadResultException, and raise the matching
 * public completed event; worker progress is copied into public progress args. Most synchronous
 * commands compare the returned string with an expected value and throw on mismatch.
 */
using System;
using System.Net;
using Telnedex.Insight.GlobalResources;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Provides an interop implementation of job-related functionality using Insight API.
    /// </summary>
    internal class InsightJob : IInsightJob
    {
        // The insightWorker performs the Insight API calls on a background thread.

        private enum CommandType
        {
            /// <summary>
            /// Tags each queued command; the completion handlers read it back from UserState and
            /// switch on it to pick which completed event to raise.
            /// </summary>
            DoSlice, DoSupports, DoToolpath, LoadJob, SaveJobToCMB, SendCMB, SendUPG
        }

        /// <summary>
        /// Reports progress and completion through four events subscribed in the constructor.
        /// </summary>
        private InsightWorker insightWorker;
        /// <summary>
        /// Tracks the running or cancelled state of the async operation; started by each queuing
        /// method and completed and reset by the completion handlers.
        /// </summary>
        private OperationStateManager operState;

        #region Events

        public event EventHandler<DoSliceCompletedEventArgs> DoSliceCompleted;
        public event EventHandler<DoSupportsCompletedEventArgs> DoSupportsCompleted;
        public event EventHandler<DoToolpathCompletedEventArgs> DoToolpathCompleted;
        public event EventHandler<SaveJobToCMBCompletedEventArgs> SaveJobToCMBCompleted;
        public event EventHandler<SendCMBCompletedEventArgs> SendCMBCompleted;
        public event EventHandler<SendUPGCompletedEventArgs> SendUPGCompleted;
        public event EventHandler<LoadJobCompletedEventArgs> LoadJobCompleted;
        public event EventHandler<InsightProgressChangedEventArgs> InsightProgressChanged;
        public event EventHandler<AdminProgressChangedEventArgs> AdminProgressChanged;

        #endregion

        #region IInsightJob Members

        public bool IsBusy()
        {
            return operState.IsBusy;
        }

        public void CancelAsync()
        {
            // operState is marked cancelled before the worker is asked to stop, so a completion
            // that arrives afterwards skips Complete.
            operState.Cancel();

            insightWorker.CancelAsync();
        }

        public void CleanupScratchFiles()
        {
            string cmd = "cleanupScratchFiles";
            string result = InteropHelper.DoInsightCommand(cmd);
            // Success here is an empty result; any other text throws InteropBadResultException
            // carrying the command and the result.
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        public void CloseJob()
        {
            // Closing the job is the one cleanup command here whose success text is "true" rather
            // than empty.
            string cmd = "fileCloseJob false";
            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, "true");
        }

        public void DefaultJob()
        {
            string cmd = "fileDefaultJob";
            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        public void DeleteSlices()
        {
            string cmd = "showCmd DL";
            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        public void DeleteSupports()
        {
            string cmd = "removeSupports";
            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        public void DeleteToolpath()
        {
            string cmd = "deleteToolpath";
            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        public void DoSlice()
        {
            string cmd = "doSlice";
            string result = InteropHelper.DoInsightCommand(cmd);
            // Anything other than "true" throws, whereas DoSupports and DoToolpath accept any
            // result.
            InteropBadResultException.CheckResult(cmd, result, "true");
        }

        public void DoSliceAsync()
        {
            // Start runs before the command is queued, so the state change always precedes the
            // completion callback.
            operState.Start();

            string cmd = "doSlice";
            // CommandType.DoSlice comes back as the user state and selects the DoSliceCompleted
            // branch, where "false" becomes an error.
            insightWorker.DoInsightCommandAsync(cmd, CommandType.DoSlice, WhichUnmanagedDLL.Insight);
        }

        public void DoSupports()
        {
            // NOTE: Can result in false, but not necessarily an error.
            InteropHelper.DoInsightCommand("doSupports");
        }

        public void DoSupportsAsync()
        {
            operState.Start();

            string cmd = "doSupports";
            // The completion raises DoSupportsCompleted with the raw result; a "false" result is
            // not converted into an error.
            insightWorker.DoInsightCommandAsync(cmd, CommandType.DoSupports, WhichUnmanagedDLL.Insight);
        }

        public void DoToolpath()
        {
            // NOTE: Can result in false, but not necessarily an error.
            InteropHelper.DoInsightCommand("doToolpath");
        }

        public void DoToolpathAsync()
        {
            operState.Start();

            string cmd = "doToolpath";
            // The completion raises DoToolpathCompleted with the raw result, with the same
            // pass-through rule as supports.
            insightWorker.DoInsightCommandAsync(cmd, CommandType.DoToolpath,
                WhichUnmanagedDLL.Insight);
        }

        public void LoadJob(string pathToSTL)
        {
            // insightWorker with worker thread isn't used for the Add Parts
            // to a Job operation, because Insight doesn't provide progress
            // events for the operation. If it did, it should be easy to hook
            // things up (replace these two calls with:
            //
            //   LoadJobAsync(fullFilename)
            //
            // and add to Completed event to get results...
            //
            // NOTE: Can result in false, but not necessarily an error, example
            // is when you load a mesh with no roots or surfaces.
            InteropHelper.DoInsightCommand(
                    string.Format("fileOpenJob {{{0}}}", pathToSTL.Replace("\\", "/")));
        }

        public void LoadJobAsync(string pathToSTL)
        {
            operState.Start();

            // Same command text as LoadJob; the completion raises LoadJobCompleted with the raw
            // result, so "false" reaches listeners as a normal result.
            string cmd = string.Format("fileOpenJob {{{0}}}", pathToSTL.Replace("\\", "/"));
            insightWorker.DoInsightCommandAsync(cmd, CommandType.LoadJob, WhichUnmanagedDLL.Insight);
        }

        public void SaveJobToCMB(string pathToCMB)
        {
            // The path is brace-wrapped with backslashes turned into forward slashes; success is
            // an empty result.
            string cmd = string.Format("saveToolpathFile {{{0}}}", pathToCMB.Replace("\\", "/"));
            string result = InteropHelper.DoInsightCommand(cmd);
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        public void SaveJobToCMBAsync(string pathToCMB)
        {
            operState.Start();

            string cmd = string.Format("saveToolpathFile {{{0}}}", pathToCMB.Replace("\\", "/"));
            insightWorker.DoInsightCommandAsync(cmd, CommandType.SaveJobToCMB, WhichUnmanagedDLL.Insight);
        }

        public void SendCMB(IPAddress ip, string cmbFilename, string packName)
        {
            // NOTE: Can result in false, but not necessarily an error, example
            // is when trying to send to a printer that has a duplicate pack name.
            string firstErrorHierarchy = 
                InteropHelper.DoSpdqCommand("establishConnection");
            // For file C:\x\a.cmb and pack P this yields sendFileCMB, the IP address text, then
            // {C:/x/a.cmb} {name} {P}, where name is Insight's userName value.
            string cmd = string.Format("sendFileCMB {0} {{{1}}} {{{2}}} {{{3}}}",
                ip, cmbFilename.Replace("\\", "/"),
                InteropHelper.GetInsightString("userName"), packName);
            string result = InteropHelper.DoSpdqCommand(cmd);
            // The synchronous send treats any non-empty result as a failure.
            InteropBadResultException.CheckResult(cmd, result, "");
        }

        public void SendCMBAsync(IPAddress ip, string cmbFilename, string packName)
            // NOTE: This will currently only fail for early errors.  Once it returns
            // the async completion will always return true so can't be used.
        {
            // establishConnection runs before Start, so if it throws, operState is untouched and
            // nothing is queued.
            InteropHelper.DoSpdqCommand("establishConnection");
            operState.Start();

            string cmd = string.Format("sendFileCMB {0} {{{1}}} {{{2}}} {{{3}}}",
                ip, cmbFilename.Replace("\\", "/"),
                InteropHelper.GetInsightString("userName"), packName);
            // Sent to the Spdq DLL; the completion comes back tagged SendCMB and is checked for an
            // error prefix.
            insightWorker.DoInsightCommandAsync(cmd, CommandType.SendCMB, WhichUnmanagedDLL.Spdq);
        }

        public void SendUPGAsync(IPAddress ip, string modelerName, string upgFilename)
        {
            // All four setup commands run before Start, so a failure in any of them throws without
            // starting an operation.
            InteropHelper.DoAdminCommand("resetInterrupt");
            InteropHelper.DoAdminCommand(string.Format("setVar currentModeler {{{0}}}", modelerName));
            InteropHelper.DoAdminCommand("establishConnection");
            InteropHelper.DoAdminCommand("getAdminModelerState"); // Make sure we have the latest admin info, else we get mismatch error for admin pwd
            operState.Start();

            string cmd = string.Format("sendFile {0} {{{1}}} {{{2}}} software",
                ip, upgFilename.Replace("\\", "/"),
                InteropHelper.GetInsightString("userName"));
            // Sent to the Admin DLL; both completion handlers map SendUPG to SendUPGCompleted.
            insightWorker.DoInsightCommandAsync(cmd, CommandType.SendUPG, WhichUnmanagedDLL.Admin);
        }

        public void GetConfigFilesAsync(string modelerName, string savePath)
        {
            InteropHelper.DoAdminCommand(string.Format("setVar currentModeler {{{0}}}", modelerName));
            InteropHelper.DoAdminCommand("establishConnection");
            InteropHelper.DoAdminCommand("getAdminModelerState"); // Make sure we have the latest admin info, else we get mismatch error for admin pwd
            operState.Start();

            string cmd = string.Format("getConfigFiles {{{0}}} {{{1}}}", modelerName, savePath);
            // Reuses CommandType.SendUPG, so fetching config files reports completion through
            // SendUPGCompleted.
            insightWorker.DoInsightCommandAsync(cmd, CommandType.SendUPG, WhichUnmanagedDLL.Admin);
        }

        public string GetAdminPassword(string modelerName)
        {
            InteropHelper.DoAdminCommand(string.Format("setVar currentModeler {{{0}}}", modelerName));
            InteropHelper.DoAdminCommand("establishConnection");
            // Selects and connects to the modeler first, then returns the raw result of the
            // password command without checking it.
            return InteropHelper.DoAdminCommand(string.Format("getAdminPassword", modelerName));
        }

        public string GetUpdatePassword()
        {
            // Reads the value through GetAdminString instead of issuing a command.
            return InteropHelper.GetAdminString("serverPassword");
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Handlers are attached once here, and the worker and state manager live as long as this
        /// object.
        /// </summary>
        public InsightJob()
        {
            operState = new OperationStateManager();
            insightWorker = new InsightWorker();

            insightWorker.DoInsightCommandCompleted += new EventHandler<DoInsightCommandCompletedEventArgs>(insightWorker_DoInsightCommandCompleted);
            insightWorker.DoInsightCommandProgress += new EventHandler<DoInsightCommandProgressEventArgs>(insightWorker_DoInsightCommandProgress);
            insightWorker.DoAdminCommandCompleted += new EventHandler<DoAdminCommandCompletedEventArgs>(insightWorker_DoAdminCommandCompleted);
            insightWorker.DoAdminCommandProgress += new EventHandler<DoAdminCommandProgressEventArgs>(insightWorker_DoAdminCommandProgress);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Flow: complete the operation unless it was cancelled, derive the result text, reset
        /// operState, then raise the public event for the command type.
        /// </summary>
        void insightWorker_DoInsightCommandCompleted(object sender, DoInsightCommandCompletedEventArgs e)
        {
            // Casting UserState to CommandType relies on the worker handing back the CommandType
            // given to DoInsightCommandAsync.
            string opName = ((CommandType)e.UserState).ToString();
            System.Diagnostics.Trace.WriteLine(string.Format("ZK: => InsightJob.insightWorker_DoInsightCommandCompleted for [{0}]", opName));
            // A cancelled operation skips Complete but still reaches Reset below.
            if (!operState.InCanceledState)
            {
                operState.Complete();
            }
            
            CommandType command = (CommandType)e.UserState;
            // On error the result is forced to an empty string, so e.CmdResult is not read in that
            // case.
            string result = (e.Error == null ? e.CmdResult : "");
            System.Diagnostics.Trace.WriteLine(string.Format("ZK: insightWorker_DoInsightCommandCompleted, CmdResult={0}, Canceled={1}", result, e.Cancelled));
            if(e.Error != null)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("*** ZK: insightWorker_DoInsightCommandCompleted e.Error=[{0}]", e.Error.ToString()));
            }
            operState.Reset();

            // exc starts as the worker's error; some branches replace it with
            // InteropBadResultException when no error came back but the text signals failure.
            Exception exc = e.Error;
            switch (command)
            {
                case CommandType.DoSlice:
                    {
                        // Only the slice branch treats the literal "false" as a failure, matching
                        // the synchronous DoSlice rule for that value.
                        if (e.Error == null && result == "false")
                        {
                            exc = InteropBadResultException.Create("doSlice", result);
                        }

                        OnDoSliceCompleted(new DoSliceCompletedEventArgs(
                            result, exc, e.Cancelled, null));
                    }
                    break;
                // A "false" result passes through here as a normal result, consistent with the
                // synchronous DoSupports.
                case CommandType.DoSupports:
                    {
                        OnDoSupportsCompleted(new DoSupportsCompletedEventArgs(
                            result, exc, e.Cancelled, null));
                    }
                    break;
                case CommandType.DoToolpath:
                    {
                        OnDoToolpathCompleted(new DoToolpathCompletedEventArgs(
                            result, exc, e.Cancelled, null));
                    }
                    break;
                case CommandType.LoadJob:
                    {
                        OnLoadJobCompleted(new LoadJobCompletedEventArgs(
                            result, exc, e.Cancelled, null));
                    }
                    break;
                case CommandType.SaveJobToCMB:
                    {
                        OnSaveJobToCMBCompleted(new SaveJobToCMBCompletedEventArgs(
                            result, exc, e.Cancelled, null));
                    }
                    break;
                // A result whose first five characters spell error in any case becomes an
                // exception, so "ERROR 5" fails while "err" is too short and passes as success;
                // the length check keeps Substring in range.
                case CommandType.SendCMB:
                    {
                        // NOTE: This can either be a valid error returned from doing the
                        // operation, or one created here in C# for any error that doesn't result
                        // in setting Insight's cmd result string.
                        if (e.Error == null && result != null &&
                            result.Length >= 5 && result.ToLower().Substring(0, 5) == "error")
                        {
                            exc = InteropBadResultException.Create(
                                "sendFileCMB {0} {{{1}}} {{{2}}} {{{3}}}", result);
                        }

                        OnSendCMBCompleted(new SendCMBCompletedEventArgs(
                            result, exc, e.Cancelled, null));
                    }
                    break;
                // Uses the same error-prefix rule as SendCMB, for an upgrade or config fetch that
                // completes through the Insight event.
                case CommandType.SendUPG:
                    {
                        // NOTE: This can either be a valid error returned from doing the
                        // operation, or one created here in C# for any error that doesn't result
                        // in setting Insight's cmd result string.
                        if (e.Error == null && result != null &&
                            result.Length >= 5 && result.ToLower().Substring(0, 5) == "error")
                        {
                            exc = InteropBadResultException.Create(
                                "sendFile {0} {{{1}}} {{{2}}} software", result);
                        }

                        OnSendUPGCompleted(new SendUPGCompletedEventArgs(
                            result, exc, e.Cancelled, null));
                        System.Diagnostics.Trace.WriteLine(string.Format(
                            "### InsightJob - After send upg completed event"));
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirrors the Insight handler but only handles SendUPG; any other command type has its
        /// state completed and reset, and no public event is raised.
        /// </summary>
        void insightWorker_DoAdminCommandCompleted(object sender, DoAdminCommandCompletedEventArgs e)
        {
            string opName = ((CommandType)e.UserState).ToString();
            System.Diagnostics.Trace.WriteLine(string.Format("ZK: => InsightJob.insightWorker_DoAdminCommandCompleted for [{0}]", opName));
            if (!operState.InCanceledState)
            {
                operState.Complete();
            }

            CommandType command = (CommandType)e.UserState;
            string result = (e.Error == null ? e.CmdResult : "");
            System.Diagnostics.Trace.WriteLine(string.Format("ZK: insightWorker_DoAdminCommandCompleted, CmdResult={0}, Canceled={1}", result, e.Cancelled));
            if(e.Error != null)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("*** ZK: insightWorker_DoAdminCommandCompleted e.Error=[{0}]", e.Error.ToString()));
            }
            operState.Reset();

            Exception exc = e.Error;
            switch (command)
            {
                case CommandType.SendUPG:
                    {
                        // NOTE: This is an async complete, which means an unexpected result is an error
                        // because the complete has already been signaled.  This is because a modeler connection
                        // can't be established with an update (and no complete is signalled) therefore we'd
                        // never know it's complete if there was no error...
                        if (e.Error == null && result != null &&
                            result.Length >= 5 && result.ToLower().Substring(0, 5) == "error")
                        {
                            exc = InteropBadResultException.Create("sendFile {0} {{{1}}} {{{2}}} software", result);
                        }
                        OnSendUPGCompleted(new SendUPGCompletedEventArgs(result, exc, e.Cancelled, null));
                        System.Diagnostics.Trace.WriteLine(string.Format("### InsightJob - After send upg completed event"));
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies worker progress into public args and keeps the job operation, so listeners can
        /// tell which step is reporting.
        /// </summary>
        void insightWorker_DoInsightCommandProgress(object sender, DoInsightCommandProgressEventArgs e)
        {
            OnInsightProgressChanged(new InsightProgressChangedEventArgs(e.ProgressPercentage,
                e.Message, e.Operation, e.UserState));
        }

        /// <summary>
        /// Admin progress carries no operation, so only the percentage, message and state are
        /// forwarded.
        /// </summary>
        void insightWorker_DoAdminCommandProgress(object sender, DoAdminCommandProgressEventArgs e)
        {
            OnAdminProgressChanged(new AdminProgressChangedEventArgs(e.ProgressPercentage,
                e.Message, e.UserState));
        }

        /// <summary>
        /// Raises only when there are subscribers; with none, the completion, including any error,
        /// is dropped.
        /// </summary>
        protected void OnDoSliceCompleted(DoSliceCompletedEventArgs e)
        {
            if (DoSliceCompleted != null)
            {
                DoSliceCompleted(this, e);
            }
        }

        protected void OnDoSupportsCompleted(DoSupportsCompletedEventArgs e)
        {
            if (DoSupportsCompleted != null)
            {
                DoSupportsCompleted(this, e);
            }
        }

        protected void OnDoToolpathCompleted(DoToolpathCompletedEventArgs e)
        {
            if (DoToolpathCompleted != null)
            {
                DoToolpathCompleted(this, e);
            }
        }

        protected void OnLoadJobCompleted(LoadJobCompletedEventArgs e)
        {
            if (LoadJobCompleted != null)
            {
                LoadJobCompleted(this, e);
            }
        }

        protected void OnSaveJobToCMBCompleted(SaveJobToCMBCompletedEventArgs e)
        {
            if (SaveJobToCMBCompleted != null)
            {
                SaveJobToCMBCompleted(this, e);
            }
        }

        protected void OnSendCMBCompleted(SendCMBCompletedEventArgs e)
        {
            if (SendCMBCompleted != null)
            {
                SendCMBCompleted(this, e);
            }
        }

        /// <summary>
        /// Raised for both upgrade sends and config file fetches, from either completion handler.
        /// </summary>
        protected void OnSendUPGCompleted(SendUPGCompletedEventArgs e)
        {
            if (SendUPGCompleted != null)
            {
                SendUPGCompleted(this, e);
            }
        }

        protected void OnInsightProgressChanged(InsightProgressChangedEventArgs e)
        {
            if (InsightProgressChanged != null)
            {
                InsightProgressChanged(this, e);
            }
        }

        /// <summary>
        /// Admin progress goes to this separate event, never to InsightProgressChanged.
        /// </summary>
        protected void OnAdminProgressChanged(AdminProgressChangedEventArgs e)
        {
            if (AdminProgressChanged != null)
            {
                AdminProgressChanged(this, e);
            }
        }

        #endregion
    }
}
