/*
 * Bridges the Spdq DLL's native callbacks to a managed event. The static constructor wraps two
 * methods in delegates and registers them with the DLL. It keeps them in static fields, because a
 * delegate passed to native code must stay referenced or it can be collected while the DLL still
 * calls it. The progress callback decodes the message with UICulture and raises
 * SpdqProgressChanged. The interrupt callback returns the flag controlled by SetInterrupt and
 * ClearInterrupt.
 */
namespace Telnedex.Insight.Interop
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Threading;

    internal static class SpdqProgress
    {
        public static CultureInfo UICulture { get; set; }

        public static event EventHandler<InsightProgressChangedEventArgs> SpdqProgressChanged;

        static SpdqProgress()
        {
            SpdqProgress.progDelegate = new SpdqInterop.SpdqInteropProgressHandler(SpdqProgress.SpdqProgressCallback);
            SpdqInterop.SetSpdqProgressCallback(SpdqProgress.progDelegate);

            SpdqProgress.interruptDelegate = new SpdqInterop.SpdqInteropInterruptHandler(SpdqProgress.SpdqInterruptCallback);
            SpdqInterop.SetSpdqInterruptedCallback(SpdqProgress.interruptDelegate);

            // Captures the UI culture of whichever thread first touches the class. It can be
            // replaced later through the setter.
            SpdqProgress.UICulture = Thread.CurrentThread.CurrentUICulture;
        }

        public static void SetInterrupt()
        {
            SpdqProgress.interrupt = true;
        }

        public static void ClearInterrupt()
        {
            SpdqProgress.interrupt = false;
        }

        /// <summary>
        /// Forces the class constructor to run, thus forcing the necessary callbacks to be created
        /// and handed to the Spodoq DLL.  Useful for Insight objects that don't actually use Spdq.
        /// </summary>
        internal static void ForceInit()
        {}

        /// <summary>
        /// Invoked by native code and raises the event synchronously on that same thread. The
        /// sender is null and the operation is always CMB.
        /// </summary>
        private static void SpdqProgressCallback(Int32 percentage, String message)
        {
            Trace.WriteLine(string.Format("=> SpdqProgress.SpdqProgressCallback, pct={0}, msg={1}", percentage, message));

            var messageData = new ProgressString(message, SpdqProgress.UICulture);
            SpdqProgress.OnSpdqProgressChanged(
                new InsightProgressChangedEventArgs(percentage, messageData.DecodedString, JobOperations.CMB, null));
        }

        /// <summary>
        /// Polled by the DLL. It keeps returning true after SetInterrupt until ClearInterrupt runs.
        /// </summary>
        private static Boolean SpdqInterruptCallback()
        {
            if (SpdqProgress.interrupt)
            {
                Trace.WriteLine("** In SpdqInterruptCallback, telling Spdq to stop what it's doing **");
            }
            return SpdqProgress.interrupt;
        }

        private static void OnSpdqProgressChanged(InsightProgressChangedEventArgs e)
        {
            if (SpdqProgress.SpdqProgressChanged != null)
            {
                SpdqProgress.SpdqProgressChanged(null, e);
            }
        }

        private static SpdqInterop.SpdqInteropProgressHandler progDelegate = null;
        private static SpdqInterop.SpdqInteropInterruptHandler interruptDelegate = null;
        private static Boolean interrupt = false;
    }

}
