/*
 * Runs one native command at a time on a BackgroundWorker and delivers its progress and completion
 * back on the thread that started it. DoInsightCommandAsync moves the shared OperationStateManager
 * to InProgress, builds a new BackgroundWorker and an AsyncOperation bound to the caller's
 * synchronization context, then starts DoWork. DoWork subscribes to the progress event of the
 * chosen DLL, runs the command through that DLL's invoker singleton and unsubscribes again.
 * Progress handlers either forward progress through the AsyncOperation or, once cancellation is
 * pending, send interrupt commands into the native code. Completion resets the state to NotStarted
 * before the public event is raised, so only then can the next command start.
 */
namespace Telnedex.Insight.Interop
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;
    using System.Threading;
    using System.ComponentModel;
    using Telnedex.Insight.GlobalResources;
    internal class InsightWorker
    {
        /// <summary>
        /// Raised on the starting thread through asyncOp. Spdq progress also arrives through this
        /// event, because DoWork attaches the same Insight handler to SpdqProgress.
        /// </summary>
        internal event EventHandler<DoInsightCommandProgressEventArgs> DoInsightCommandProgress;
        internal event EventHandler<DoInsightCommandCompletedEventArgs> DoInsightCommandCompleted;
        /// <summary>
        /// Raised on the starting thread for progress reported by the Admin DLL, carrying only
        /// percentage, message and the caller's user state.
        /// </summary>
        internal event EventHandler<DoAdminCommandProgressEventArgs> DoAdminCommandProgress;
        internal event EventHandler<DoAdminCommandCompletedEventArgs> DoAdminCommandCompleted;

        /// <summary>
        /// Replaced by a new instance on every DoInsightCommandAsync call. The progress handlers
        /// read its CancellationPending flag, and CancelAsync calls CancelAsync on it.
        /// </summary>
        private BackgroundWorker bgInsightCommandWorker;

        /// <summary>
        /// Created once in the constructor and reused. Passed to asyncOp.Post or
        /// PostOperationCompleted, they run on the context captured when the command started.
        /// </summary>
        private SendOrPostCallback doInsightCommandProgressDelegate;
        private SendOrPostCallback doInsightCommandCompletedDelegate;
        private SendOrPostCallback doAdminCommandProgressDelegate;
        private SendOrPostCallback doAdminCommandCompletedDelegate;

        /// <summary>
        /// Created per command from the calling thread's context. Its UserSuppliedState is the
        /// userState given to DoInsightCommandAsync and is copied into every progress and
        /// completion argument.
        /// </summary>
        private AsyncOperation asyncOp;

        /// <summary>
        /// Non-null only while CancelAsync is waiting. DoWork's finally block sets it so the wait
        /// can end before its timeout.
        /// </summary>
        private AutoResetEvent arEventCancel;

        /// <summary>
        /// Lifecycle of the current command: NotStarted, then InProgress, then Completed or
        /// Canceled, then NotStarted again. Every change made from this class is wrapped in
        /// lock(this).
        /// </summary>
        private OperationStateManager operState;

        /// <summary>
        /// Requests cancellation and blocks the caller for up to one second while DoWork winds
        /// down. It acts only when the state is InProgress and otherwise just traces. Any exception
        /// is traced and swallowed, so callers never see a failure from this method.
        /// </summary>
        internal void CancelAsync()
        {
            int threadID = Thread.CurrentThread.ManagedThreadId;
            Trace.WriteLine(string.Format("=> InsightWorker.CancelAsync, thread is {0}", threadID));
            try
            {
                Trace.WriteLine("* CancelAsync trying to lock");
                lock (this)
                {
                    Trace.WriteLine("* CancelAsync got lock, initiating cancellation");
                    if (this.operState.State == InsightOperationState.InProgress)
                    {
                        // The state moves to Canceled first. DoWork's finally then sees
                        // InCanceledState and signals, and RunWorkerCompleted skips Complete,
                        // which would throw outside InProgress.
                        this.operState.Cancel();

                        // The event is created before the worker is told to cancel so DoWork can
                        // find it. If DoWork has already passed its finally block, nothing signals
                        // and the wait below runs its full timeout.
                        this.arEventCancel = new AutoResetEvent(false);

                        // This only sets CancellationPending and does not stop the native call.
                        // The progress handlers see the flag on their next callback and send the
                        // interrupt commands.
                        this.bgInsightCommandWorker.CancelAsync();
                        // Waits at most 1000 ms. The return value is ignored, so a timeout and a
                        // signal are treated the same.
                        this.arEventCancel.WaitOne(1000);
                        // Cleared so that a later DoWork finds no event from an earlier
                        // cancellation.
                        this.arEventCancel = null;
                    }
                    else
                    {
                        Trace.WriteLine("* CancelAsync detected while nothing was in progress");
                    }
                    Trace.WriteLine("* CancelAsync done, releasing lock");
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("*** Crash in InsightWorker.CancelAsync.  {0}", ex.ToString()));
            }
            Trace.WriteLine("<= InsightWorker.CancelAsync");
        }

        /// <summary>
        /// Starts the command on a new background worker and returns at once.
        /// OperationStateManager.Start throws if the previous command has not yet been reset to
        /// NotStarted, which happens only after its completion callback has run on the starting
        /// thread.
        /// </summary>
        public void DoInsightCommandAsync(String command, Object userState, WhichUnmanagedDLL unmanagedDLL)
        {
            Trace.WriteLine(string.Format("=> InsightWorker.DoInsightCommandAsync for [{0}] state = {1}", command, this.operState.ToString()));

            lock (this)
            {
                // The state changes before any worker exists, so if Start throws, nothing has been
                // launched.
                this.operState.Start();
            }

            this.bgInsightCommandWorker = new BackgroundWorker();
            this.bgInsightCommandWorker.WorkerSupportsCancellation = true;
            this.bgInsightCommandWorker.DoWork += new DoWorkEventHandler(this.bgInsightCommandWorker_DoWork);
            this.bgInsightCommandWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgInsightCommandWorker_RunWorkerCompleted);

            // Create an AsyncOperation for tracking the duration of the DoWork asynchronous operation. It is bound to the current thread.
            this.asyncOp = AsyncOperationManager.CreateOperation(userState);

            Trace.WriteLine("* DoInsightCommandAsync launching BackgroundWorker");
            // InsightWork carries the command and the target DLL. DoWork reads it from e.Argument
            // and hands it back as e.Result with CmdResult filled in.
            this.bgInsightCommandWorker.RunWorkerAsync(new InsightWork(command, unmanagedDLL));

            Trace.WriteLine(string.Format("<= InsightWorker.DoInsightCommandAsync for [{0}]", command));
        }

        /// <summary>
        /// The four callbacks are bound once so every Post can reuse them, and the state starts at
        /// NotStarted.
        /// </summary>
        public InsightWorker()
        {
            this.doInsightCommandProgressDelegate = this.OnDoInsightCommandProgress;
            this.doInsightCommandCompletedDelegate = this.OnDoInsightCommandCompleted;
            this.doAdminCommandProgressDelegate = this.OnDoAdminCommandProgress;
            this.doAdminCommandCompletedDelegate = this.OnDoAdminCommandCompleted;

            this.operState = new OperationStateManager();
        }

        /// <summary>
        /// Runs on a thread-pool thread. If the state is no longer InProgress, for example because
        /// CancelAsync ran before the worker started, nothing is called and e.Result stays null.
        /// RunWorkerCompleted then reports an empty result.
        /// </summary>
        private void bgInsightCommandWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string command = ((InsightWork)e.Argument).Command;

            Trace.WriteLine(string.Format("=> InsightWorker.bgInsightCommandWorker_DoWork for [{0}]", command));
            if (this.operState.State == InsightOperationState.InProgress)
            {
                InsightWork workItem = null;
                StringBuilder cmdResult = null;
                try
                {
                    workItem = (InsightWork)e.Argument;

                    // The capacity is passed to native code as the buffer length.
                    cmdResult = new StringBuilder(APISizes.CmdResultLen);

                    //
                    // We need to turn on notification for whichever progress is appropriate for the DLL we'll invoke
                    //
                    if (workItem.UnmanagedDLL == WhichUnmanagedDLL.Shared)
                    {
                        // The handler is attached only for the duration of the call. Shared and
                        // Spdq progress both go to InsightProgress_InsightProgressChanged, and
                        // Admin progress goes to its own handler.
                        InsightProgress.InsightProgressChanged +=
                                    new EventHandler<InsightProgressChangedEventArgs>(this.InsightProgress_InsightProgressChanged);
                    }
                    else if (workItem.UnmanagedDLL == WhichUnmanagedDLL.Admin)
                    {
                        AdminProgress.AdminProgressChanged +=
                                    new EventHandler<AdminProgressChangedEventArgs>(this.AdminProgress_AdminProgressChanged);
                    }
                    else
                    {
                        // Any value other than Shared or Admin selects the Spdq DLL.
                        SpdqProgress.SpdqProgressChanged +=
                                    new EventHandler<InsightProgressChangedEventArgs>(this.InsightProgress_InsightProgressChanged);
                    }

                    //
                    // Tell the API layer to invoke the requested Shared, Spdq, or Admin command (depending on what the unmanagedDLL says)
                    // See if we're actually in an STA or MTA thread somehow...
                    int id = Thread.CurrentThread.ManagedThreadId;
                    Trace.WriteLine(string.Format("* InsightWorker.bgInsightCommandWorker_DoWork, pre-Invoke, cmd={0}, TID={1}", workItem.Command, id.ToString(CultureInfo.InvariantCulture)));

                    if (workItem.UnmanagedDLL == WhichUnmanagedDLL.Shared)
                    {
                        // The invoker checks error variables only for doInsightCmd and throws on a
                        // reported error. Such an exception passes through the finally block and
                        // reaches RunWorkerCompleted as e.Error.
                        InsightInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(InsightInterop.doInsightCmd), workItem.Command, cmdResult, cmdResult.Capacity);
                    }
                    else if (workItem.UnmanagedDLL == WhichUnmanagedDLL.Admin)
                    {
                        AdminInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(AdminInterop.doAdminCmd), workItem.Command, cmdResult, cmdResult.Capacity);
                    }
                    else
                    {
                        SpdqInvoker.Instance.Invoke(new APIDelegates.CommandResultDelegate(SpdqInterop.doSpdqCmd), workItem.Command, cmdResult, cmdResult.Capacity);
                    }

                    // See if we're actually in an STA or MTA thread somehow...
                    id = Thread.CurrentThread.ManagedThreadId;
                    Trace.WriteLine(string.Format("* InsightWorker.bgInsightCommandWorker_DoWork, post-Invoke, cmd={0}, TID={1}, detaching prog CB", workItem.Command, id.ToString(CultureInfo.InvariantCulture)));
                }
                finally
                {
                    // 
                    // We're done with the worker bee-ing, so turn the progress report off
                    //
                    if (workItem.UnmanagedDLL == WhichUnmanagedDLL.Shared)
                    {
                        // Removal works with a new delegate instance because delegate equality
                        // compares target and method.
                        InsightProgress.InsightProgressChanged -=
                                    new EventHandler<InsightProgressChangedEventArgs>(this.InsightProgress_InsightProgressChanged);
                    }
                    else if (workItem.UnmanagedDLL == WhichUnmanagedDLL.Admin)
                    {
                        AdminProgress.AdminProgressChanged -=
                                    new EventHandler<AdminProgressChangedEventArgs>(this.AdminProgress_AdminProgressChanged);
                        // Clears the Admin interrupt flag that a cancellation may have set, so the
                        // next Admin command is not interrupted at once.
                        AdminProgress.ClearInterrupt();
                    }
                    else
                    {
                        SpdqProgress.SpdqProgressChanged -=
                                    new EventHandler<InsightProgressChangedEventArgs>(this.InsightProgress_InsightProgressChanged);
                    }




                    // Whatever native code wrote into the buffer is recorded, including an empty
                    // string, and the work item becomes e.Result.
                    workItem.CmdResult = cmdResult.ToString();
                    e.Result = workItem;

                    // Both checks are needed because the event exists only while CancelAsync is
                    // waiting inside a cancellation.
                    if (this.operState.InCanceledState && this.arEventCancel != null)
                    {
                        this.arEventCancel.Set();
                    }
                }
            }
            Trace.WriteLine(string.Format("<= InsightWorker.bgInsightCommandWorker_DoWork for [{0}]", command));
        }

        /// <summary>
        /// Raised by BackgroundWorker on the context that started it. Turns the outcome into a
        /// completion posted through asyncOp and records the state change.
        /// </summary>
        private void bgInsightCommandWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Trace.WriteLine(string.Format("=> InsightWorker.bgInsightCommandWorker_RunWorkerCompleted"));


            string result = "";
            // e.Error is tested first because reading e.Result when an error is set throws. On
            // error, or when DoWork skipped the call, the result stays empty.
            if (e.Error == null && e.Result != null)
            {
                InsightWork workItem = (InsightWork)e.Result;
                Trace.WriteLine(string.Format("- In InsightWorker.bgInsightCommandWorker_RunWorkerCompleted, cmd=[{0}], result=[{1}]", workItem.Command, workItem.CmdResult));
                result = workItem.CmdResult;
            }

            Trace.WriteLine("* _RunWorkerCompleted waiting on lock");
            lock (this)
            {
                Trace.WriteLine("* _RunWorkerCompleted got lock, continuing w/operState check");
                // After a cancellation the state stays Canceled. Complete accepts only InProgress,
                // and Reset later accepts either Completed or Canceled.
                if (!this.operState.InCanceledState)
                {
                    this.operState.Complete();
                }
            }


            Trace.WriteLine("* bgInsightCommandWorker_RunWorkerCompleted -> asyncOp.PostOperationCompleted");
            // PostOperationCompleted ends asyncOp, so any later Post on it throws. The cancelled
            // flag reflects the state at this moment.
            this.asyncOp.PostOperationCompleted(this.doInsightCommandCompletedDelegate,
                                            new DoInsightCommandCompletedEventArgs(result, e.Error, this.operState.InCanceledState, this.asyncOp.UserSuppliedState));

            Trace.WriteLine(string.Format("<= InsightWorker.bgInsightCommandWorker_RunWorkerCompleted for {0}", this.asyncOp.UserSuppliedState));
        }

        /// <summary>
        /// Called for each Shared or Spdq progress report, on whatever thread the native code
        /// reports from. While cancellation is pending, it sends interrupt commands straight to the
        /// Shared and Spdq DLLs, bypassing the invoker's error checks, and sets the flag that
        /// Spdq's interrupt callback returns. No progress is forwarded then. Otherwise the report
        /// is queued to the starting thread without waiting.
        /// </summary>
        private void InsightProgress_InsightProgressChanged(object sender, InsightProgressChangedEventArgs e)
        {
            if (this.bgInsightCommandWorker.CancellationPending)
            {
                Trace.WriteLine("* InsightWorker.InsightProgress_InsightProgressChanged detected cancellation request, doing interrupts");

                try
                {
                    // A null buffer and length 0 are passed because no reply is read.
                    InsightInterop.doInsightCmd(APICommands.InterruptShow, null, 0);
                    SpdqInterop.doSpdqCmd(APICommands.InterruptSpdq, null, 0);
                    SpdqProgress.SetInterrupt();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("*** Exception in InsightWorker.InsightProgress_InsightProgressChanged. {0}", ex.ToString()));
                }
            }
            else
            {
                this.asyncOp.Post(this.doInsightCommandProgressDelegate,
                                    new DoInsightCommandProgressEventArgs(e.ProgressPercentage,
                                                                          e.Message,
                                                                          e.Operation,
                                                                          this.asyncOp.UserSuppliedState));
            }
        }


        /// <summary>
        /// Same pattern for Admin: interrupts the Shared and Admin DLLs and sets the Admin flag,
        /// which DoWork clears in its finally block.
        /// </summary>
        private void AdminProgress_AdminProgressChanged(object sender, AdminProgressChangedEventArgs e)
        {
            if (this.bgInsightCommandWorker.CancellationPending)
            {
                Trace.WriteLine("* InsightWorker.AdminProgress_AdminProgressChanged detected cancellation request, doing interrupts");

                try
                {
                    InsightInterop.doInsightCmd(APICommands.InterruptShow, null, 0);
                    AdminInterop.doAdminCmd(APICommands.InterruptAdmin, null, 0);
                    AdminProgress.SetInterrupt();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("*** Exception in InsightWorker.AdminProgress_AdminProgressChanged. {0}", ex.ToString()));
                }
            }
            else
            {
                this.asyncOp.Post(this.doAdminCommandProgressDelegate,
                                    new DoAdminCommandProgressEventArgs(e.ProgressPercentage, e.Message, this.asyncOp.UserSuppliedState));
            }
        }

        /// <summary>
        /// Runs on the starting thread and unpacks the object argument given to Post.
        /// </summary>
        private void OnDoInsightCommandProgress(object args)
        {
            DoInsightCommandProgressEventArgs e = (DoInsightCommandProgressEventArgs)args;
            if (this.DoInsightCommandProgress != null)
            {
                this.DoInsightCommandProgress(this, e);
            }

        }

        /// <summary>
        /// Resets the state before raising the event, so a handler can start the next command from
        /// inside DoInsightCommandCompleted. Reset needs Completed or Canceled, which
        /// RunWorkerCompleted has already set.
        /// </summary>
        private void OnDoInsightCommandCompleted(object args)
        {
            Trace.WriteLine(string.Format("=> InsightWorker.OnDoInsightCommandCompleted"));


            DoInsightCommandCompletedEventArgs e = (DoInsightCommandCompletedEventArgs)args;

            lock (this)
            {
                this.operState.Reset();
            }

            if (this.DoInsightCommandCompleted != null)
            {
                this.DoInsightCommandCompleted(this, e);
            }
            Trace.WriteLine(string.Format("<= InsightWorker.OnDoInsightCommandCompleted"));
        }


        private void OnDoAdminCommandProgress(object args)
        {
            DoAdminCommandProgressEventArgs e = (DoAdminCommandProgressEventArgs)args;
            if (this.DoAdminCommandProgress != null)
            {
                this.DoAdminCommandProgress(this, e);
            }
        }

        /// <summary>
        /// Admin counterpart of OnDoInsightCommandCompleted, with the same reset-before-raise
        /// order.
        /// </summary>
        private void OnDoAdminCommandCompleted(object args)
        {
            Trace.WriteLine(string.Format("=> InsightWorker.OnDoInsightCommandCompleted"));


            DoAdminCommandCompletedEventArgs e = (DoAdminCommandCompletedEventArgs)args;

            lock (this)
            {
                this.operState.Reset();
            }

            if (this.DoAdminCommandCompleted != null)
            {
                this.DoAdminCommandCompleted(this, e);
            }

            Trace.WriteLine(string.Format("<= InsightWorker.OnDoAdminCommandCompleted"));
        }


    }
}
