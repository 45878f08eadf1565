using System;
using System.Runtime.InteropServices;
using System.Text;

// Native handle types of the Windows headers (struct HWND__ { int unused; } ...), used as
// pointers by the OpenGL window.
public struct HWND__ { public int unused; }
public struct HDC__ { public int unused; }
public struct HGLRC__ { public int unused; }

/// <summary>
/// Tower height given to makeSacrificeCMB (native enum: 0, 1, 2).
/// </summary>
public enum cmbTowerHeight
{
    cmbTowerHghtNone, cmbTowerFull, cmbTowerLastSwap
}

/// <summary>
/// The module's global functions: the entry points of the engines (insight.dll, spdqdll.dll,
/// admindll.dll), the callbacks they are given, and the Win32 / OpenGL calls the screens make.
/// All engine entry points are cdecl. Strings are UTF-16 (char16_t*, not the 4-byte wchar_t of
/// Linux); a StringBuilder reply is a char16_t buffer the engine fills, NUL terminated, with room
/// for the given length in characters (a null reply with length 0 means "no answer wanted").
/// A C# bool return or argument is a 4-byte int (BOOL) on the C side.
/// </summary>
public static class Module1
{
    private const string Insight = "insight.dll";
    private const string Spdq = "spdqdll.dll";
    private const string Admin = "admindll.dll";

    // ---- engine command channels ----

    // void doInsightCmd(const char16_t* cmd, char16_t* reply, int length)
    [DllImport(Insight, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void doInsightCmd(string wcCmd, StringBuilder wcResult, int length);

    // void doSpdqCmd(const char16_t* cmd, char16_t* reply, int length)
    [DllImport(Spdq, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void doSpdqCmd(string wcCmd, StringBuilder wcResult, int length);

    // void doAdminCmd(const char16_t* cmd, char16_t* reply, int length)
    [DllImport(Admin, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void doAdminCmd(string wcCmd, StringBuilder wcResult, int length);

    // void getInsightString(const char16_t* name, char16_t* value, int length): value of an engine variable
    [DllImport(Insight, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void getInsightString(string wcInputName, StringBuilder wcOutputString, int length);

    // int insightExit(void)
    [DllImport(Insight, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern int insightExit();

    // int spdqExit(void)
    [DllImport(Spdq, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern int spdqExit();

    // void adminExit(void)
    [DllImport(Admin, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void adminExit();

    // ---- callbacks ----

    /// <summary>
    /// C form: void (*)(int percent, const char16_t* message); the message is handed on as the
    /// engine's own buffer, as Form1.updateProgress(Int32, char*) takes it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void ProgressCallback(int percent, char* message);

    /// <summary>
    /// C form: int (*)(void) (Form1.interrupted); non-zero asks the engine to stop the work in
    /// hand.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool InterruptedCallback();

    /// <summary>
    /// C form: void (*)(float x, float y, float z): the open STL's size in inches, as
    /// Form1.updateRaldezaStlSize takes it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void StlSizeCallback(float x, float y, float z);

    /// <summary>
    /// C form: void (*)(int type, const char16_t* message): a message insight has for the user
    /// (type 0 info, 1 warning, 2 error, as StatusMsgType); the message is the engine's own
    /// buffer (Marshal.PtrToStringUni reads it), handed on to Form1.message.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MessageCallback(int type, IntPtr message);

    // Handles that keep the registered delegates alive while the engines hold them.
    public static GCHandle messageCallbackHandle;
    public static GCHandle progressCallbackHandle;
    public static GCHandle interruptedCallbackHandle;
    public static GCHandle stlSizeCallbackHandle;

    // void SetInsightProgressCallback(void (*fptr)(int, const char16_t*)); NULL clears it
    [DllImport(Insight, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void SetInsightProgressCallback(ProgressCallback fptr);

    [DllImport(Admin, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void SetAdminProgressCallback(ProgressCallback fptr);

    [DllImport(Spdq, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void SetSpdqProgressCallback(ProgressCallback fptr);

    // void SetAdminInterruptedCallback(int (*fptr)(void))
    [DllImport(Admin, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void SetAdminInterruptedCallback(InterruptedCallback fptr);

    // int SetSpdqInterruptedCallback(int (*fptr)(void))
    [DllImport(Spdq, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern int SetSpdqInterruptedCallback(InterruptedCallback fptr);

    // void SetInsightMessageCallback(void (*fptr)(int, const char16_t*)); NULL clears it
    [DllImport(Insight, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void SetInsightMessageCallback(MessageCallback fptr);

    // void SetStlSizeCallback(void (*fptr)(float, float, float)): called by insight when the open STL's size changes
    [DllImport(Insight, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void SetStlSizeCallback(StlSizeCallback fptr);

    // ---- modeler classes (insight.dll): int isModelerXClassChar(const char16_t* modelerType) ----

    [DllImport(Insight, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern bool isModelerDClassChar(string modelerType);

    [DllImport(Insight, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern bool isModelerPClassChar(string modelerType);

    [DllImport(Insight, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern bool isModelerHClassChar(string modelerType);

    [DllImport(Insight, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern bool isModelerSClassChar(string modelerType);

    [DllImport(Insight, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern bool isModelerTClassChar(string modelerType);

    [DllImport(Insight, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern bool isModelerQMClassChar(string modelerType);

    [DllImport(Insight, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern bool isModelerUPrintClassChar(string modelerType);

    [DllImport(Insight, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern bool isModelerHorizontalClassChar(string modelerType);

    // P class but not H class
    [DllImport(Insight, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern bool isModelerPNotHClassChar(string modelerType);

    [DllImport(Insight, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern bool modelerUsesPurgeTowerTabChar(string modelerType);

    // int cmbVersionSupportsLockingChar(int cmbMajorVersion, int cmbMinorVersion)
    [DllImport(Insight, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern bool cmbVersionSupportsLockingChar(int majorVersion, int minorVersion);

    // ---- CMB files ----

    // Size (inches) of the last CMB looked at in the CMB info dialog.
    public static double cmbSizeX;
    public static double cmbSizeY;

    // void makeSacrificeCMB(const char16_t* cmbPath, int numLayers, int timeCalcMethod,
    //     double sliceHeight, double zFirstLayer, double zSecondLayer, double zShrink,
    //     double firstLayerBeadArea, char16_t* sacPartPath, int sacPartPathLength,
    //     int towerType /* CmbTowerType */, int towerHeight /* cmbTowerHeight */,
    //     int shiftEveryChangeLevel, int supportOnEveryLayer)
    // Writes the sacrificial (or purge) tower CMB for the pack whose first part is cmbPath and
    // puts the written file's path in sacPartPath.
    [DllImport(Insight, EntryPoint = "makeSacrificeCMB", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    private static extern void makeSacrificeCMBNative(string cmbPath, int numLayers, int timeCalcMethod,
        double sliceHeight, double zFirstLayer, double zSecondLayer, double zShrink, double firstLayerBeadArea,
        StringBuilder sacParts, int sacPartsLength, int towerType, int towerHeight,
        bool shiftEveryChangeLevel, bool supportOnEveryLayer);

    public static void makeSacrificeCMB(string cmbPath, int numLayers, int timeCalcMethod,
        double sliceHeight, double zFirstLayer, double zSecondLayer, double zShrink, double firstLayerBeadArea,
        StringBuilder sacParts, Enum towerType, cmbTowerHeight towerHeight,
        bool shiftEveryChangeLevel, bool supportOnEveryLayer)
    {
        makeSacrificeCMBNative(cmbPath, numLayers, timeCalcMethod, sliceHeight, zFirstLayer, zSecondLayer,
            zShrink, firstLayerBeadArea, sacParts, sacParts.Capacity, Convert.ToInt32(towerType),
            (int)towerHeight, shiftEveryChangeLevel, supportOnEveryLayer);
    }

    // ---- printer files (spdqdll.dll); each returns 0 on success, -1 when the printer can't be reached ----

    // int ClientGetStatusFile(const char16_t* name, const char16_t* ip, int timeoutMS, const char16_t* outFile)
    [DllImport(Spdq, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern int ClientGetStatusFile(string wcModelerName, string wcModelerIP, int timeoutMS, string wcStatusFile);

    // int ClientGetJobLogFile(const char16_t* name, const char16_t* ip, int timeoutMS, const char16_t* outFile)
    [DllImport(Spdq, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern int ClientGetJobLogFile(string wcModelerName, string wcModelerIP, int timeoutMS, string wcJobLogFile);

    // int ClientGetJobReportFile(const char16_t* name, const char16_t* ip, int timeoutMS,
    //     const char16_t* reportNameOnPrinter, const char16_t* outFile)
    [DllImport(Spdq, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern int ClientGetJobReportFile(string wcModelerName, string wcModelerIP, int timeoutMS, string wcUniqueReportName, string wcReportFile);

    // int ClientGetCameraImageFile(const char16_t* name, const char16_t* ip, int timeoutMS, const char16_t* outFile)
    [DllImport(Spdq, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern int ClientGetCameraImageFile(string wcModelerName, string wcModelerIP, int timeoutMS, string wcCameraImageFile);

    // void StopUPnP(void): asks the printer-discovery thread to end
    [DllImport(Spdq, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void StopUPnP();

    // void DeleteUPnPCriticalSection(void)
    [DllImport(Spdq, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
    public static extern void DeleteUPnPCriticalSection();

    // ---- Win32 / OpenGL ----

    [DllImport("user32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
    public static extern unsafe HDC__* GetDC(HWND__* hWnd);

    // BOOL wglMakeCurrent(HDC, HGLRC)
    [DllImport("opengl32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
    public static extern unsafe int wglMakeCurrent(HDC__* hdc, HGLRC__* hglrc);

    // BOOL wglDeleteContext(HGLRC)
    [DllImport("opengl32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
    public static extern unsafe int wglDeleteContext(HGLRC__* hglrc);

    // const GLubyte* glGetString(GLenum name); 7938 = GL_VERSION
    [DllImport("opengl32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
    public static extern unsafe byte* glGetString(uint name);

    [DllImport("kernel32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
    public static extern void Sleep(uint dwMilliseconds);

    // DWORD WaitForSingleObject(HANDLE, DWORD)
    [DllImport("kernel32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
    public static extern unsafe uint WaitForSingleObject(void* hHandle, uint dwMilliseconds);

    // BOOL TerminateThread(HANDLE, DWORD exitCode)
    [DllImport("kernel32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
    public static extern unsafe int TerminateThread(void* hThread, uint dwExitCode);

    // BOOL CloseHandle(HANDLE)
    [DllImport("kernel32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
    public static extern unsafe int CloseHandle(void* hObject);

    [DllImport("user32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
    public static extern IntPtr GetForegroundWindow();

    // HWND SetActiveWindow(HWND)
    [DllImport("user32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
    public static extern IntPtr SetActiveWindow(IntPtr hWnd);

    // void SwitchToThisWindow(HWND, BOOL fUnknown)
    [DllImport("user32.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
    public static extern void SwitchToThisWindow(IntPtr hWnd, bool fUnknown);
}
