/*
 * Internal progress report for admin commands, pairing a message with percentage and user state;
 * InsightJob copies it into AdminProgressChangedEventArgs for its public event.
 */
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    class DoAdminCommandProgressEventArgs : ProgressChangedEventArgs
    {
        public string Message { get; private set; }

        public DoAdminCommandProgressEventArgs(int progressPercentage, string progressMessage, object state)
            : base (progressPercentage, state)
        {
            Message = progressMessage;
        }
    }
}
