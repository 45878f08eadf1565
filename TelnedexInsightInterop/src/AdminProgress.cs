/*
 * Bridges the progress and interrupt callbacks of the native Admin library into managed code. The
 * static constructor registers both callbacks the first time any member is touched, and ForceInit
 * exists only to trigger that registration early. Each progress report is decoded with UICulture
 * and republished through the AdminProgressChanged event. The native side polls the interrupt
 * callback, which answers with the flag that SetInterrupt and ClearInterrupt toggle.
 */
using System;
using System.Globalization;
using System.Threading;
using Telnedex.Insight.Interop;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Telnedex.Insight.Interop
{
    internal static class AdminProgress
    {
        /// <summary>
        /// Held in a static field so the delegate handed to native code stays reachable for as long
        /// as the library may call it; interruptDelegate is kept for the same reason.
        /// </summary>
        static private AdminInterop.AdminInteropProgressHandler progDelegate;
        static private AdminInterop.AdminInteropInterruptedHandler interruptDelegate;
        static private bool interrupt;

        static public event EventHandler<AdminProgressChangedEventArgs> AdminProgressChanged;

        static AdminProgress ()
        {
            progDelegate = AdminProgressCallback;
            AdminInterop.SetAdminProgressCallback (progDelegate);

            interruptDelegate = AdminInterruptCallback;
            AdminInterop.SetAdminInterruptedCallback (interruptDelegate);

            UICulture = Thread.CurrentThread.CurrentUICulture;
        }

        static public CultureInfo UICulture { get; set; }

        static public void SetInterrupt ()
        {
            interrupt = true;
        }

        static public void ClearInterrupt ()
        {
            interrupt = false;
        }

        static internal void ForceInit() { }

        static private void AdminProgressCallback (int percentage, [MarshalAs(UnmanagedType.LPStr)] string message)
        {
            ProgressString progStr = new ProgressString (message, UICulture);
            OnAdminProgressChanged (new AdminProgressChangedEventArgs (percentage, progStr.DecodedString, null));
        }

        static private bool AdminInterruptCallback ()
        {
            if (interrupt)
            {
                Trace.WriteLine ("** In AdminInterruptCallback, telling Admin to stop what it's doing **");
            }

            return interrupt;
        }

        static private void OnAdminProgressChanged (AdminProgressChangedEventArgs e)
        {
            if (AdminProgressChanged != null)
            {
                AdminProgressChanged (null, e);
            }
        }
    }
}
