/*
 * Declares the native entry points that the program calls in three unmanaged libraries. One group
 * checks a modeler type string and returns a flag. Two functions fetch a report file or a camera
 * image file from a modeler given by name and address, and three pass a text command and get a
 * text reply back in a caller-supplied buffer. Every entry point uses the Cdecl convention, and
 * every string crosses as UTF-16.
 */
using System.Runtime.InteropServices;
using System.Text;

internal class NativeMethods
{
    /// <summary>
    /// The bool return uses default marshalling, which reads a 4-byte Win32 BOOL, so any nonzero
    /// native result arrives as true.
    /// </summary>
    [DllImport("insight.dll", CharSet = CharSet.Unicode, EntryPoint = "isModelerUPrintClassChar", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool isModelerUPrintClassChar(string modelerType);

    [DllImport("insight.dll", CharSet = CharSet.Unicode, EntryPoint = "isModelerPClassChar", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool isModelerPClassChar(string wcModelerType);

    [DllImport("insight.dll", CharSet = CharSet.Unicode, EntryPoint = "isModelerQMClassChar", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool isModelerQMClassChar(string wcModelerType);

    [DllImport("insight.dll", CharSet = CharSet.Unicode, EntryPoint = "isModelerHClassChar", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool isModelerHClassChar(string wcModelerType);

    [DllImport("insight.dll", CharSet = CharSet.Unicode, EntryPoint = "isModelerVT2ClassChar", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool isModelerVT2ClassChar(string wcModelerType);

    [DllImport("insight.dll", CharSet = CharSet.Unicode, EntryPoint = "isModelerDClassChar", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool isModelerDClassChar(string modelerType);

    [DllImport("insight.dll", CharSet = CharSet.Unicode, EntryPoint = "isModelerSClassChar", CallingConvention = CallingConvention.Cdecl)]
    public static extern bool isModelerSClassChar(string wcModelerType);

    /// <summary>
    /// The int result is a native status value for the caller to check. Plain string parameters are
    /// marshalled in only, so native changes to them are never seen here.
    /// </summary>
    [DllImport("spdqdll.dll", CharSet = CharSet.Unicode, EntryPoint = "ClientGetJobReportFile", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ClientGetJobReportFile(string wcModelerName, string wcModelerIP, int timeoutMS, string wcUniqueReportName, string wcCameraImageFile);

    [DllImport("spdqdll.dll", CharSet = CharSet.Unicode, EntryPoint = "ClientGetCameraImageFile", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ClientGetCameraImageFile(string wcModelerName, string wcModelerIP, int timeoutMS, string wcCameraImageFile);

    /// <summary>
    /// The reply comes back through wcResult, a StringBuilder marshalled as a writable UTF-16
    /// buffer. Give it a capacity no smaller than the length passed with it.
    /// </summary>
    [DllImport("spdqdll.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "doSpdqCmd")]
    public static extern void doSpdqCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

    /// <summary>
    /// This has the same command-and-reply shape as doSpdqCmd but targets admindll.dll. No CharSet
    /// is set, so the explicit LPWStr attributes are what make both strings UTF-16.
    /// </summary>
    [DllImport("admindll.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "doAdminCmd")]
    public static extern void doAdminCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

    /// <summary>
    /// This sends to insight.dll, the library behind the class checks above, and follows the same
    /// buffer rule.
    /// </summary>
    [DllImport("insight.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "doInsightCmd")]
    public static extern void doInsightCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);
}
