/*
 * Tracks the lifecycle of one native operation as a small state machine. Start moves NotStarted to
 * InProgress. Cancel and Complete move InProgress to Canceled or Completed, and Reset returns
 * either of those to NotStarted. Each transition locks the manager and checks the current state
 * with MustBeInState, which throws InteropOperationStateException naming the operation, the
 * allowed states and the actual state. InsightWorker drives these transitions and also takes its
 * own lock around them.
 */
namespace Telnedex.Insight.Interop
{
    using System.Linq;
    using System.Text;

    internal class OperationStateManager
    {
        internal InsightOperationState State
        {
            get;
            private set;
        }

        internal bool InCanceledState { get { return this.State == InsightOperationState.Canceled; } }

        /// <summary>
        /// True in Completed and Canceled as well, until Reset runs.
        /// </summary>
        internal bool IsBusy { get { return this.State != InsightOperationState.NotStarted; } }

        internal OperationStateManager()
        {
            this.State = InsightOperationState.NotStarted;
        }

        internal void Start()
        {
            lock (this)
            {
                this.MustBeInState(new[] { InsightOperationState.NotStarted }, "Start");
                this.State = InsightOperationState.InProgress;
            }
        }

        internal void Cancel()
        {
            lock (this)
            {
                this.MustBeInState(new[] { InsightOperationState.InProgress }, "Cancel");
                this.State = InsightOperationState.Canceled;
            }
        }

        internal void Complete()
        {
            lock (this)
            {
                this.MustBeInState(new[] { InsightOperationState.InProgress }, "Complete");
                this.State = InsightOperationState.Completed;
            }
        }

        internal void Reset()
        {
            lock (this)
            {
                this.MustBeInState(new[] { InsightOperationState.Canceled, InsightOperationState.Completed }, "Reset");


                this.State = InsightOperationState.NotStarted;
            }
        }

        /// <summary>
        /// Reset called while InProgress throws with allowed "Canceled,Completed" and actual
        /// "InProgress". Building the message reads element 0, so every caller passes at least one
        /// state.
        /// </summary>
        private void MustBeInState(InsightOperationState[] expectedStateSet, string operation)
        {
            if (!expectedStateSet.Contains<InsightOperationState>(this.State))
            {
                var acceptableStateSb = new StringBuilder(expectedStateSet[0].ToString());

                for (int i = 1; i < expectedStateSet.Count<InsightOperationState>(); i++)
                {
                    acceptableStateSb.AppendFormat(",{0}", expectedStateSet[i]);
                }
                throw InteropOperationStateException.Create(operation, acceptableStateSb.ToString(), this.State.ToString());
            }
        }
    }
}
