/*
 * Holds the command format strings sent to the native DLLs, the delegate signatures used to hand
 * native functions to the invokers, and the buffer sizes passed to native code. Callers fill the
 * command strings with String.Format. There a tripled brace yields a literal brace around the
 * substituted value, while a single {0} inserts the value bare.
 */
namespace Telnedex.Insight.Interop
{
    using System;
    using System.Text;

    /// <summary>
    /// Collection of commands and keywords (sub-commands) in Insight.dll that we use to make
    /// our code work.
    /// </summary>
    internal static class APICommands
    {
        /// <summary>
        /// String.Format(AddCmb, "a.cmb", "b") gives "AddCmb {a.cmb} {b}". The doubled braces are
        /// escapes, and the inner pair is the placeholder.
        /// </summary>
        internal const string AddCmb = "AddCmb {{{0}}} {{{1}}}";
        internal const string CleanupScratchFiles = "cleanupScratchFiles";
        internal const string ConfirmModelerSetup = "confirmModelerSetup dontCheck";
        internal const string CurrentModelerChanged = "currentModelerChanged currentModeler value";
        /// <summary>
        /// No placeholders, so this is sent exactly as written.
        /// </summary>
        internal const string DeleteSlices = "showCmd DL";
        internal const string DeleteToolpath = "deleteToolpath";
        internal const string DoSlice = "doSlice";
        internal const string DoSupports = "doSupports";
        internal const string DoToolpath = "doToolpath";
        internal const string EstablishConnection = "establishConnection";
        internal const string FileCloseJob = "fileCloseJob false";
        internal const string FileDefaultJob = "fileDefaultJob";
        internal const string FileOpenJob = "fileOpenJob {{{0}}}";
        internal const string GetAdminPassword = "getAdminPassword";
        internal const string GetAdminState = "getAdminModelerState";
        internal const string GetConfigFiles = "getConfigFiles {{{0}}} {{{1}}}";      // Enclose both parameters in curly braces
        /// <summary>
        /// The value is not braced: "part" gives "set part:envelope".
        /// </summary>
        internal const string GetEnvelope = "set {0}:envelope";  // partFile, supportFile
        internal const string GetGutterX = "set {0}:packGutterX";
        internal const string GetGutterY = "set {0}:packGutterY";
        internal const string GetPossibleValues = "getPossibleValuesList {0} length";
        internal const string GetStatus = "getStatus {0} {{{1}}}";                    // Enclose the password in curly braces
        /// <summary>
        /// These three interrupts are sent by InsightWorker's progress handlers, with a null
        /// buffer, when cancellation is pending.
        /// </summary>
        internal const string InterruptShow = "interruptShow";
        internal const string InterruptSpdq = "interruptSpdq";
        internal const string InterruptAdmin = "interruptAdmin";
        /// <summary>
        /// The first argument is inserted bare and the second in braces, e.g. "makeConnection X
        /// {Y}".
        /// </summary>
        internal const string MakeConnection = "makeConnection {0} {{{1}}}";          // Encloses the password in curly braces
        internal const string QueueReadyForUpgrade = "adminQueueReadyForUpgrade";
        internal const string RemoveSupports = "removeSupports";
        internal const string ResetInterrupt = "resetInterrupt";
        internal const string RotateSTL = "rotateSTL {0} {1}";
        internal const string SaveToolpathFile = "saveToolpathFile {{{0}}}";
        /// <summary>
        /// Only the first argument is bare; the other three are each wrapped in braces.
        /// </summary>
        internal const string SendCMBFile = "sendFileCMB {0} {{{1}}} {{{2}}} {{{3}}}";
        internal const string SendUPGFile = "sendFile {0} {{{1}}} {{{2}}} software";
        internal const string SetCurrentModeler = "setVar currentModeler {{{0}}}";
        internal const string SetPingTimeout = "setPingTimeout {0}";
        internal const string SetProgressResult = "set progressResult {0}";
        internal const string SlicesExist = "slicesExist";
        internal const string StlFitsInEnvelope = "StlFitsInEnvelope";
        internal const string SupportsExist = "supportsExist";
        internal const string ToolpathsExist = "toolpathsExist";
        internal const string UpdateSupportTypes = "updateSupportTypes";

        /// <summary>
        /// VarDataModes below produces the same text that ModeLister formats inline.
        /// </summary>
        internal const string VarDataDefault = "vardata {0} -default";   // var name
        internal const string VarDataModes = "vardata {0} -modes";       // var name
    }

    /// <summary>
    /// Collection of delegates for DLL functions exposed by the Shared.dll or by a derived DLL
    /// </summary>
    internal static class APIDelegates
    {
        /// <summary>
        /// Signature shared by doInsightCmd, getInsightString, doAdminCmd, getAdminString,
        /// doSpdqCmd and getSpdqString. UnmInvoker.Invoke chooses the call by the wrapped method's
        /// name, so these delegates must point at the native methods themselves.
        /// </summary>
        internal delegate void CommandResultDelegate(String command, StringBuilder result, Int32 resultLength);

        /// <summary>
        /// UnmInvoker calls this through DynamicInvoke. The ref and out results are written back
        /// into the args array in this parameter order, so callers read them from that array.
        /// </summary>
        internal delegate void GetCmbInfoDelegate(String cmbPath,
                                             ref IntPtr packStringPtr,
                                             StringBuilder comment,
                                             StringBuilder machineType,
                                             StringBuilder partMaterial,
                                             StringBuilder partTip,
                                             StringBuilder supportMaterial,
                                             StringBuilder supportTip,
                                             StringBuilder buildVersion,
                                             StringBuilder buildMode,
                                             StringBuilder wcPartBuildStyle,
                                             StringBuilder wcGuid,
                                             out Double sliceHeight,
                                             out Int32 majorVersion,
                                             out Int32 minorVersion,
                                             out Int32 confidential,
                                             out Int32 cmbLock,
                                             StringBuilder userName,
                                             StringBuilder ctrlrVersion,
                                             StringBuilder mdlrSerialNum,
                                             out Double timeEstimate,
                                             out Double partVolume,
                                             out Double supportVolume,
                                             out Int32 towerType,
                                             Double[,] boundingBox,
                                             out Int32 numContour,
                                             out IntPtr contourCounts,
                                             out Int32 numPts,
                                             out IntPtr contourPts,
                                             out Int32 numLayers,
                                             StringBuilder color,
                                             out Double xShrink,
                                             out Double yShrink,
                                             out Double zShrink,
                                             out Double xShift,
                                             out Double yShift,
                                             out Double zShift,
                                             StringBuilder partTipLabel,
                                             StringBuilder supportTipLabel,
                                             out Int32 hasVarWidth,
                                             out Int32 errCode);

        /// <summary>
        /// Delegate to wrap the main function in an arbitrary Telnedex.Insight-derived dll.  
        /// </summary>
        internal delegate Int32 MainDelegate(Int32 argc, string[] argv);
    }

    /// <summary>
    /// Standard string sizes used in memory allocation for APIs
    /// </summary>
    internal static class APISizes
    {
        internal const int CmdResultLen = 200; // Need to invoke with this as 200 to show hours-minutes estimate correctly

        internal const int CmdResultLongLen = 1024;

        internal const int CommentLen = 500;

        internal const int CMBInfoLen = 100;

        /// <summary>
        /// UnmInvoker.GetString uses this as both the capacity and the stated length when it reads
        /// the native error variables.
        /// </summary>
        internal const int MessageLen = 512;  // Leave this at 512
    }
}
