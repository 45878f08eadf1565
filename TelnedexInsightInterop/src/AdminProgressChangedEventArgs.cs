/*
 * Admin-command progress report that adds a text message to the base percentage and user state;
 * InsightJob forwards worker admin progress through it.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class AdminProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public string Message { get; private set; }

        public AdminProgressChangedEventArgs(int percentComplete, string message, Object state)
            : base(percentComplete, state)
        {
            Message = message;
        }
    }
}
