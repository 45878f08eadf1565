/*
 * Public completion result of an asynchronous CMB send; CmdResult throws the stored error,
 * including error-prefixed results, instead of returning the text.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class SendCMBCompletedEventArgs : AsyncCompletedEventArgs
    {
        private string cmdResult = "";
        public string CmdResult
        {
            get { RaiseExceptionIfNecessary(); return cmdResult; }
        }

        public SendCMBCompletedEventArgs(string result, Exception e, bool canceled, object state)
            : base(e, canceled, state)
        {
            cmdResult = result;
        }
    }
}
