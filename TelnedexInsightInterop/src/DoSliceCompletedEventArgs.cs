/*
 * Public completion result of an asynchronous slice; reading CmdResult first calls
 * RaiseExceptionIfNecessary, so it throws on a cancelled or failed operation instead of returning
 * the string.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class DoSliceCompletedEventArgs : AsyncCompletedEventArgs
    {
        private string cmdResult = "";
        public string CmdResult
        {
            get { RaiseExceptionIfNecessary(); return cmdResult; }
        }

        public DoSliceCompletedEventArgs(string result, Exception e, bool canceled, object state)
            : base(e, canceled, state)
        {
            cmdResult = result;
        }
    }
}
