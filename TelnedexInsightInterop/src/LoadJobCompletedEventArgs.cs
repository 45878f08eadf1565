/*
 * Public completion result of an asynchronous job load; CmdResult throws through
 * RaiseExceptionIfNecessary when the load failed or was cancelled.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class LoadJobCompletedEventArgs : AsyncCompletedEventArgs
    {
        private string cmdResult = "";
        public string CmdResult
        {
            get { RaiseExceptionIfNecessary(); return cmdResult; }
        }

        public LoadJobCompletedEventArgs(string result, Exception e, bool canceled, object state)
            : base(e, canceled, state)
        {
            cmdResult = result;
        }
    }
}
