/*
 * Declares P/Invoke entry points into the native spdqdll.dll. They send a CMB file to a modeler,
 * delete or reorder a queued job, downgrade a CMB file to a given major and minor version, and run
 * a text command that returns a text result. Every import uses the cdecl convention and marshals
 * strings as UTF-16.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace OBDAVIA.Library.Interop
{
    public class SpdqDll
    {
        [DllImport("spdqdll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void doSpdqCmd([In] string cmd, [In, Out] StringBuilder result, int length);

        [DllImport("spdqdll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ClientSendCMBFile([In] string wcModelerName, [In] string wcModelerIP,
                                                   [In] int portNum, [In] int timeoutMS, [In] string cmbFileName,
                                                   [In] string jobName, [In] string jobOwner,
                                                   [In] string compatibleCMBVersion, [In] SendCMBProgressHandler fptr);

        [DllImport("spdqdll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ClientQueueDeleteItem([In] string wcModelerIP, [In] string wcJobOwner, [In] int jobID,
                                                       [In] int modCount);

        [DllImport("spdqdll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ClientQueueReorderItem([In] string wcModelerIP, [In] string wcJobOwner, [In] int jobID,
                                                        [In] int newindex, [In] int modCount);

        [DllImport("spdqdll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DowngradeCMB([In] string wcCmbInFile, [In] string wcCmbOutFile, [In] int cmbMajorVersion,
                                              [In] int cmbMinorVersion);

        /// <summary>
        /// The delegate is marked cdecl so native code can call it back with a progress percentage.
        /// The marshaller keeps the delegate alive only for the duration of the ClientSendCMBFile
        /// call, so any later callback needs the caller to hold a reference to it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int SendCMBProgressHandler(float percent);
    }
}
