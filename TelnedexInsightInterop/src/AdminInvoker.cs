/*
 * Binds the shared unmanaged-invoker machinery to Admindll.dll as one eagerly created instance,
 * supplying the Admin command and string-read entry points the base class works with; the private
 * constructor leaves Instance as the only way in.
 */
using Telnedex.Insight.Interop;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Class to do on-demand loading and invoking of Admindll.
    /// </summary>
    internal class AdminInvoker : UnmInvoker
    {
        private static readonly AdminInvoker instance = new AdminInvoker ();

        private AdminInvoker () { }

        public static AdminInvoker Instance { get { return instance; } }

        protected override string SourceDLL { get { return "Admindll.dll"; } }

        protected override APIDelegates.CommandResultDelegate DoCmdDelegate
        {
            get { return new APIDelegates.CommandResultDelegate (AdminInterop.doAdminCmd); }
        }

        protected override APIDelegates.CommandResultDelegate GetStringDelegate
        {
            get { return new APIDelegates.CommandResultDelegate (AdminInterop.getAdminString); }
        }
    }
}
