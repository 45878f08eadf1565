/*
 * Public Insight progress report carrying a message and the JobOperations step next to the base
 * percentage and user state, built by InsightJob from worker progress.
 */
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class InsightProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public string Message { get; private set; }
        public JobOperations Operation { get; private set; }

        public InsightProgressChangedEventArgs(int percentComplete, string message, JobOperations operation, object state)
            : base(percentComplete, state)
        {
            Message = message;
            Operation = operation;
        }
    }
}
