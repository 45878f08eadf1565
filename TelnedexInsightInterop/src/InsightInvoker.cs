/*
 * Binds the shared unmanaged-invoker machinery to Insight.dll as one eagerly created instance,
 * supplying the Insight command and string-read entry points the base class works with; the
 * private constructor leaves Instance as the only way in.
 */
using System;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Class to do on-demand loading and invoking of Insight.dll.
    /// </summary>
    internal class InsightInvoker : UnmInvoker
    {
        private static readonly InsightInvoker instance = new InsightInvoker();

        private InsightInvoker () { }

        public static InsightInvoker Instance { get { return instance; } }

        protected override String SourceDLL { get { return "Insight.dll"; } }

        protected override APIDelegates.CommandResultDelegate GetStringDelegate
        {
            get { return new APIDelegates.CommandResultDelegate (InsightInterop.getInsightString); }
        }

        protected override APIDelegates.CommandResultDelegate DoCmdDelegate
        {
            get { return new APIDelegates.CommandResultDelegate (InsightInterop.doInsightCmd); }
        }
    }
}
