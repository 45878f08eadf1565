/*
 * Internal completion record for a worker admin command; unlike the public completion types,
 * reading its result string never checks the error or cancel flag first.
 */
using System;
using System.ComponentModel;

namespace Telnedex.Insight.Interop
{
    internal class DoAdminCommandCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal string CmdResult { get; private set; }

        internal DoAdminCommandCompletedEventArgs(string result, Exception e, bool canceled, object state)
            : base(e, canceled, state)
        {
            CmdResult = result;
        }
    }
}
