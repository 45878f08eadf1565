/*
 * Public completion result of an asynchronous save to CMB; reading CmdResult calls
 * RaiseExceptionIfNecessary, so errors and cancellation surface as exceptions.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class SaveJobToCMBCompletedEventArgs : AsyncCompletedEventArgs
    {
        private string cmdResult = "";
        public string CmdResult
        {
            get { RaiseExceptionIfNecessary(); return cmdResult; }
        }

        public SaveJobToCMBCompletedEventArgs(string result, Exception e, bool canceled, object state)
            : base(e, canceled, state)
        {
            cmdResult = result;
        }
    }
}
