/*
 * Public completion result of an asynchronous support generation; CmdResult calls
 * RaiseExceptionIfNecessary before returning, so the stored error or cancellation surfaces as an
 * exception on read.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    public class DoSupportsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private string cmdResult = "";
        public string CmdResult
        {
            get { RaiseExceptionIfNecessary(); return cmdResult; }
        }

        public DoSupportsCompletedEventArgs(string result, Exception e, bool canceled, object state)
            : base(e, canceled, state)
        {
            cmdResult = result;
        }
    }
}
