/*
 * Wraps text-command calls into the Insight, Spdq and Admin libraries behind typed helpers. Each
 * read sends a command or variable name through that library's singleton invoker, together with a
 * StringBuilder as output buffer and its capacity, and returns the buffer text; typed getters then
 * parse that text with invariant culture. Setters build setVar or setGlobal commands and pass no
 * buffer, so any reply is dropped. The shutdown helpers and RereadDefFiles add fixed command
 * sequences and result checks on top.
 */
using System;
using System.Globalization;
using Telnedex.Insight.Interop;
using System.Text;

namespace Telnedex.Insight.Interop
{
    internal static class InteropHelper
    {
        internal static String DoInsightCommand (String command)
        {
            // The capacity is passed alongside the buffer as its size: 200 here, 1024 in
            // DoLongInsightCommand and 512 for the variable readers.
            StringBuilder sb = new StringBuilder (200);
            InsightInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (InsightInterop.doInsightCmd),
                command, sb, sb.Capacity);

            return sb.ToString();
        }

        internal static Boolean DoInsightCommandBool (String command)
        {
            // Case-insensitive match on "true"; any other reply, including an empty one, gives
            // false.
            return DoInsightCommand (command).ToLower() == "true" ? true : false;
        }

        internal static float DoInsightCommandFloat (String command)
        {
            // Invariant culture makes a reply such as "0.013" parse the same under any UI locale;
            // an empty or non-numeric reply throws FormatException.
            return float.Parse (DoInsightCommand (command).ToLower(), CultureInfo.InvariantCulture);
        }

        internal static String DoLongInsightCommand (String command)
        {
            StringBuilder sb = new StringBuilder (1024);
            InsightInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (InsightInterop.doInsightCmd),
                command, sb, sb.Capacity);

            return sb.ToString();
        }

        internal static String DoSpdqCommand (String command)
        {
            StringBuilder sb = new StringBuilder (200);
            SpdqInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (SpdqInterop.doSpdqCmd),
                command, sb, sb.Capacity);

            return sb.ToString();
        }

        internal static String DoAdminCommand (String command)
        {
            StringBuilder sb = new StringBuilder (200);
            AdminInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (AdminInterop.doAdminCmd),
                command, sb, sb.Capacity);

            return sb.ToString();
        }

        internal static float GetInsightFloat (String varName)
        {
            // A blank or non-numeric value throws FormatException; GetInsightInt below also
            // rejects decimals such as "2.5".
            return float.Parse (GetInsightString (varName), CultureInfo.InvariantCulture);
        }

        internal static int GetInsightInt (String varName)
        {
            return int.Parse (GetInsightString (varName), CultureInfo.InvariantCulture);
        }

        internal static Boolean GetInsightBool (String varName)
        {
            return GetInsightString (varName).ToLower() == "true" ? true : false;
        }

        internal static String GetInsightString (String varName)
        {
            StringBuilder sb = new StringBuilder (512);
            InsightInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (InsightInterop.getInsightString),
                varName, sb, sb.Capacity);

            return sb.ToString();
        }

        internal static String GetSpdqString (String varName)
        {
            StringBuilder sb = new StringBuilder (512);
            SpdqInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (SpdqInterop.getSpdqString),
                varName, sb, sb.Capacity);

            return sb.ToString();
        }

        internal static String GetAdminString (String varName)
        {
            StringBuilder sb = new StringBuilder (512);
            AdminInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (AdminInterop.getAdminString),
                varName, sb, sb.Capacity);

            return sb.ToString();
        }

         internal static void InsightShutdown()
         {
            // Use static interop handles to perform Insight "cleanup" before shutting 
            // down DLL usage; errors during this cleanup are ignored
            try
            {
                // Both commands share one try block, so an exception from closing the job skips
                // the scratch-file cleanup; no output buffer is passed because the reply is not
                // used.
                InsightInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (InsightInterop.doInsightCmd),
                    "fileCloseJob true", null, 0);
                InsightInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (InsightInterop.doInsightCmd),
                    "cleanupScratchFiles", null, 0);
            }
            catch
            {
            }
        }        

        internal static void PutInsightFloat (String varName, float value)
        {
            // Invariant formatting keeps the decimal point fixed, so ("sliceHeight", 0.01f) is
            // sent as "setVar sliceHeight 0.01" under any locale.
            String fullCmd = String.Format ("setVar {0} {1}", varName, value.ToString (CultureInfo.InvariantCulture));

            InsightInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (InsightInterop.doInsightCmd),
                fullCmd, null, 0);
        }

        internal static void PutInsightString (String varName, String value)
        {
            // The doubled braces emit literal braces around the value, so ("stlUnits", "mm")
            // becomes "setVar stlUnits {mm}" and an empty value becomes "setVar name {}".
            String fullCmd = String.Format ("setVar {0} {{{1}}}", varName, value);

            InsightInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (InsightInterop.doInsightCmd),
                fullCmd, null, 0);
        }

        // Needed in some cases where the normal put string doesn't stick due to setting a global
        // using setVar outside of input.dat context
         internal static void PutInsightStringGlobal (String varName, String value)
        {
            // Double quotes wrap the value here instead of braces, giving for example setGlobal
            // checkStlSize "true".
            String fullCmd = String.Format ("setGlobal {0} \"{1}\"", varName, value);

            InsightInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (InsightInterop.doInsightCmd),
                fullCmd, null, 0);
        }

        internal static void PutSpdqString (String varName, String value)
        {
            String fullCmd = String.Format ("setVar {0} {{{1}}}", varName, value);

            SpdqInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (SpdqInterop.doSpdqCmd),
                fullCmd, null, 0);
        }

        internal static void RereadDefFiles()
        {
            // confirmModelerSetup dontCheck calls setupTools() on the main printer type, 
            // which rereads the def files, including things like max layer thickness

            // CR 9007 - this can fail if the new def file is invalid, due to a bad example height, say
            String ret = DoInsightCommand ("confirmModelerSetup dontCheck");

            // The reply must be exactly "ok", compared case-sensitively; anything else, empty
            // included, becomes an InteropBadResultException that carries the command and the
            // reply.
            if (ret != "ok")
            {
                throw InteropBadResultException.Create ("confirmModelerSetup dontCheck", ret);
            }
        }

        internal static void SpdqShutdown()
        {
            // Use static interop handles to perform Spdq "cleanup" before shutting 
            // down DLL usage; errors during this cleanup are ignored
            try
            {
                // As in InsightShutdown, a failure in the first cleanup command skips the second,
                // and every exception is swallowed.
                SpdqInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (SpdqInterop.doSpdqCmd),
                    "cleanupTempDir", null, 0);
                SpdqInvoker.Instance.Invoke (new APIDelegates.CommandResultDelegate (SpdqInterop.doSpdqCmd),
                    "cleanupTempFiles", null, 0);
            }
            catch
            {
            }
        }
    }
}
