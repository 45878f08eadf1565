/*
 * Event-argument types for asynchronous Insight commands: the completion type adds the command's
 * result string to the standard error, cancellation and user-state fields, and the progress type
 * adds a message and the JobOperations stage to the percentage.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    internal class DoInsightCommandCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal String CmdResult { get; private set; } 

        internal DoInsightCommandCompletedEventArgs (String result, Exception e, Boolean canceled, Object state)
            : base (e, canceled, state)
        {
            CmdResult = result;
        }
    }

    internal class DoInsightCommandProgressEventArgs : ProgressChangedEventArgs
    {
        public String Message { get; private set; }

        public JobOperations Operation { get; private set; }

        public DoInsightCommandProgressEventArgs (Int32 progressPercentage, String progressMessage,
            JobOperations operation, Object state)
            : base (progressPercentage, state)
        {
            Message = progressMessage;
            Operation = operation;
        }
    }
}
