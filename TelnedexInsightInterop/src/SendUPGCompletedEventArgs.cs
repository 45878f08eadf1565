/*
 * Public completion result for upgrade sends and config fetches; CmdResult calls
 * RaiseExceptionIfNecessary before returning the stored result string.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class SendUPGCompletedEventArgs : AsyncCompletedEventArgs
    {
        private string cmdResult = "";
        public string CmdResult
        {
            get { RaiseExceptionIfNecessary(); return cmdResult; }
        }

        public SendUPGCompletedEventArgs(string result, Exception e, bool canceled, object state)
            : base(e, canceled, state)
        {
            cmdResult = result;
        }
    }
}
