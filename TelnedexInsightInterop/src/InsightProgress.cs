/*
 * Turns the progress callback of the native Insight library into the managed
 * InsightProgressChanged event. The static constructor registers the callback once, on first use
 * of any member, and ForceInit is an empty call that only forces this to happen. Each message is
 * decoded with UICulture for display, and its raw text is also matched by prefix to choose the
 * JobOperations stage the event carries.
 */
using System;
using System.Globalization;
using System.Threading;
using Telnedex.Insight.Interop;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Telnedex.Insight.Interop
{
    internal static class InsightProgress
    {
        /// <summary>
        /// Kept in a static field so the delegate passed to native code stays reachable for as long
        /// as the library can call it.
        /// </summary>
        static private InsightInterop.InteropProgressHandler progDelegate;

        static public event EventHandler<InsightProgressChangedEventArgs> InsightProgressChanged;

        static InsightProgress ()
        {
            progDelegate = InsightProgressCallback;
            InsightInterop.SetInsightProgressCallback (progDelegate);

            UICulture = Thread.CurrentThread.CurrentUICulture;
        }

        static public CultureInfo UICulture { get; set; }


        static internal void ForceInit()
        { }

        static private void InsightProgressCallback (int percentage, [MarshalAs(UnmanagedType.LPStr)] string message)
        {
            ProgressString progStr = new ProgressString (message, UICulture);
            OnInsightProgressChanged (
                new InsightProgressChangedEventArgs (percentage, progStr.DecodedString, OperationFromProgressString (message), null));
        }

        static private void OnInsightProgressChanged (InsightProgressChangedEventArgs e)
        {
            if (InsightProgressChanged != null)
            {
                InsightProgressChanged (null, e);
            }
        }

        /// <summary>
        /// Tests the raw, undecoded message against the prefixes in order and takes the first
        /// match; "Slicing at ..." yields Slice, and a message matching none, including an empty
        /// one, yields None.
        /// </summary>
        static private JobOperations OperationFromProgressString (String message)
        {
            JobOperations result = JobOperations.None;

            if (message.StartsWith ("Slicing at"))
                result = JobOperations.Slice;
            else if (message.StartsWith ("Supports at"))
                result = JobOperations.Support;
            else if (message.StartsWith ("Detecting support"))
                result = JobOperations.Section;
            else if (message.StartsWith ("Finding interior"))
                result = JobOperations.Interior;
            else if (message.StartsWith ("Create toolpath"))
                result = JobOperations.Toolpath;
            else if (message.StartsWith ("Writing toolpath"))
                result = JobOperations.Serialize;

            return result;
        }
    }
}
