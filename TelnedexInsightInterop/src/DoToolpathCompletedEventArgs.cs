/*
 * Public completion result of an asynchronous toolpath run; the result string is only returned
 * when the operation neither failed nor was cancelled, otherwise reading CmdResult throws.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class DoToolpathCompletedEventArgs : AsyncCompletedEventArgs
    {
        private string cmdResult = "";
        public string CmdResult
        {
            get { RaiseExceptionIfNecessary(); return cmdResult; }
        }

        public DoToolpathCompletedEventArgs(string result, Exception e, bool canceled, object state)
            : base(e, canceled, state)
        {
            cmdResult = result;
        }
    }
}
