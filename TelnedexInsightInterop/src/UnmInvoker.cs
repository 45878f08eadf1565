/*
 * Wraps calls into the native DLLs. Invoke picks the P/Invoke to call from the delegate's method
 * name. For doInsightCmd it clears two native error variables first and reads them back
 * afterwards, turning a non-empty message into an UnmException or an ApplicationException.
 * Subclasses supply the DLL name and the read and write delegates for those variables. A non-SEH
 * failure surfaced by DynamicInvoke sets FatalError for good, after which every Invoke throws.
 */
namespace Telnedex.Insight.Interop
{
    using System;
    using System.Text;
    using System.Diagnostics;
    using System.Reflection;
    using Telnedex.Insight.GlobalResources;

    /// <summary>
    /// "Base" class for object that wraps the execution of an "unm"-like .dll that has a particular set of command strings.  This
    /// provides a common generalized wrapper that can be applied later to other unm-style .dll interfaces.
    /// 
    /// The .dll must be 32 bit C++ code, with a single string in, and a single string out API.
    /// </summary>
    internal abstract class UnmInvoker
    {
        /// <summary>
        /// Source name for the .dll this object is associated with
        /// </summary>
        protected abstract String SourceDLL { get; }

        protected abstract APIDelegates.CommandResultDelegate GetStringDelegate { get; }
        protected abstract APIDelegates.CommandResultDelegate DoCmdDelegate { get; }

        public Boolean FatalError
        {
            get;
            private set;
        }

        /// <summary>
        /// args[0] is converted to a string, so it must be non-null. For the main functions it is
        /// argc. Apart from getCmbInfo, the delegate itself is never called; its method name only
        /// picks a direct call, and an unmatched name calls nothing. The return value stays null.
        /// </summary>
        internal Object Invoke(Delegate del, params Object[] args)
        {
            String lastErrorMsg = "";
            String unmHiddenCmdErrMsg = "";
            String command = args[0].ToString();

            // Once a managed exception has been received, no further calls are valid or meaningful
            if (this.FatalError)
            {
                throw new ApplicationException(Resource.Invoker_FatalError);
            }

            object invokeResult = null;
            try
            {
                // Only doInsightCmd gets the error-variable handling; Admin and Spdq commands are
                // not checked here.
                bool callExpectsResult = (del.Method.Name == "doInsightCmd");
                if (callExpectsResult)
                {
                    // Cleared through the subclass's command delegate, not through Invoke, so a
                    // message left by an earlier command is not reported now.
                    this.PutString("lastErrorMsg", "");
                    this.PutString("unmHiddenCmdErrMsg", "");
                }

                switch (del.Method.Name)
                {
                    case "insightMain":
                        InsightInterop.insightMain((int)args[0], (String[])args[1]);
                        break;
                    case "spdqMain":
                        SpdqInterop.spdqMain((int)args[0], (String[])args[1]);
                        break;
                    case "adminMain":
                        AdminInterop.adminMain((int)args[0], (String[])args[1]);
                        break;

                    case "doInsightCmd":
                        InsightInterop.doInsightCmd((String)args[0], (StringBuilder)args[1], (Int32)args[2]);
                        break;

                    case "getInsightString":
                        InsightInterop.getInsightString((String)args[0], (StringBuilder)args[1], (Int32)args[2]);
                        break;

                    case "getAdminString":
                        AdminInterop.getAdminString((String)args[0], (StringBuilder)args[1], (Int32)args[2]);
                        break;

                    case "doSpdqCmd":
                        SpdqInterop.doSpdqCmd((String)args[0], (StringBuilder)args[1], (Int32)args[2]);
                        break;

                    case "doAdminCmd":
                        AdminInterop.doAdminCmd((String)args[0], (StringBuilder)args[1], (Int32)args[2]);
                        break;

                    case "getCmbInfo":
                        del.DynamicInvoke(args);
                        break;
                }




                if (callExpectsResult)
                {
                    lastErrorMsg = this.GetString("lastErrorMsg").Trim();
                    if (lastErrorMsg != "")
                    {
                        // Parse may return null for unrecognized text, and a plain
                        // ApplicationException is used then. The hidden message is examined only
                        // when lastErrorMsg is empty.
                        throw (Exception)UnmException.Parse(lastErrorMsg, this.SourceDLL) ?? new ApplicationException(lastErrorMsg);
                    }

                    unmHiddenCmdErrMsg = this.GetString("unmHiddenCmdErrMsg").Trim();
                    if (unmHiddenCmdErrMsg != "")
                    {
                        throw (Exception)UnmException.Parse(unmHiddenCmdErrMsg, this.SourceDLL) ?? new ApplicationException(unmHiddenCmdErrMsg);
                    }
                }
            }
            catch (TargetInvocationException tex)
            {
                // Only the DynamicInvoke path for getCmbInfo wraps exceptions in
                // TargetInvocationException. A direct P/Invoke failure falls through to the
                // general catch, which traces and rethrows it without setting FatalError.
                if (tex.InnerException.GetType() == typeof(System.Runtime.InteropServices.SEHException))
                {
                    String unmResultMsg = this.GetString("unmExceptionMsg");
                    throw (Exception)UnmException.Parse(unmResultMsg, this.SourceDLL) ?? new ApplicationException(unmResultMsg, tex.InnerException);
                }
                // Any other inner exception marks this invoker unusable for all later calls.
                this.FatalError = true;
                throw;
            }
            catch (Exception ex)
            {
                // This also traces the exceptions thrown above from the error variables before
                // rethrowing them unchanged.
                String msg = ex.Message;
                Trace.WriteLine(string.Format("*** Exception in Telnedex.Insight.Interop.UnmInvoker.Invoke.  Message={0}", ex.Message));
                Trace.WriteLine(string.Format("    LastErrorMsg={0}, UnmHiddenCmdErrMsg={1}", lastErrorMsg, unmHiddenCmdErrMsg));
                Trace.WriteLine(ex.StackTrace);
                throw;
            }

            return invokeResult;
        }

        /// <summary>
        /// Reads a native variable through the subclass's string delegate directly, bypassing
        /// Invoke.
        /// </summary>
        private String GetString(String varName)
        {
            // The capacity is passed as the buffer length.
            var result = new StringBuilder(APISizes.MessageLen);
            this.GetStringDelegate(varName, result, result.Capacity);
            return result.ToString();
        }

        private void PutString(String varName, String value)
        {
            // PutString("lastErrorMsg", "") sends `set lastErrorMsg ""`. The value is wrapped in
            // quotes, with a null buffer and length 0 because no reply is read.
            var doCmd = string.Format("set {0} \"{1}\"", varName, value);
            this.DoCmdDelegate(doCmd, null, 0);
        }

        protected UnmInvoker() { }

        private static int debugIndex = 1;
    }
}
