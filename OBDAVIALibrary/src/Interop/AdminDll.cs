using System.Text;
using System.Runtime.InteropServices;

namespace OBDAVIA.Library.Interop
{
    /// <summary>
    /// Declarations for the native admindll.dll library (printer administration), as SpdqDll.
    /// </summary>
    public class AdminDll
    {
        /// <summary>Runs an administration command; the reply, if any, goes to result.</summary>
        [DllImport("admindll.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void doAdminCmd([In] string cmd, [In, Out] StringBuilder result, int length);
    }
}
