/*
 * Holds one Insight or Spdq command during asynchronous work: the command text, which unmanaged
 * library runs it, and the result string filled in afterwards.
 */
using System;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Class to track state during asynchronous operations. 
    /// </summary>
    internal class InsightWork
    {
        public InsightWork(string command, WhichUnmanagedDLL unmanagedDLL)
        {
            Command = command;
            UnmanagedDLL = unmanagedDLL;
        }

        public String Command { get; set; }
        public String CmdResult { get; set; }
        public WhichUnmanagedDLL UnmanagedDLL { get; set; }  
    }
}
