/*
 * Declares the P/Invoke entry points of insight.dll, all cdecl with UTF-16 strings and exact
 * export names. They cover start-up and shutdown, a text command with a caller-sized result
 * buffer, a named-string lookup, a CMB reader, and progress-callback registration, the only
 * callback imported here. As with any registered delegate, the caller must keep the handler
 * referenced while the engine may call it, because the marshaler does not.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Telnedex.Insight;

namespace Telnedex.Insight.Interop
{
    // Default interface wrapper for native unmanaged InsightDLL.
    internal static class InsightInterop
    {

        /// <summary>
        /// nResultLength gives the engine the size of wcResult, so allocate the StringBuilder with
        /// at least that capacity.
        /// </summary>
        [DllImport("insight.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal void doInsightCmd(string wcCmd, StringBuilder wcResult, Int32 nResultLength);

        /// <summary>
        /// Every StringBuilder must be preallocated by the caller. boundingBox is passed as a
        /// pinned blittable array, so values the engine writes appear in the caller's array.
        /// packStringPtr, contourCounts and contourPts come back as raw pointers whose data the
        /// caller must copy out with Marshal methods.
        /// </summary>
        [DllImport("insight.dll", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal void getCmbInfo(string wcCmbpath, ref System.IntPtr packStringPtr, StringBuilder wcComment, StringBuilder wcMachineType, StringBuilder wcPartMaterial, StringBuilder wcPartTip, StringBuilder wcSupportMaterial, StringBuilder wcSupportTip, StringBuilder wcBuildVersion, StringBuilder wcBuildMode, StringBuilder wcPartBuildStyle, StringBuilder wcGuid, out double sliceHeight, out Int32 majorVersion, out Int32 minorVersion, out Int32 confidential, out Int32 cmbLock, StringBuilder userName, StringBuilder ctrlrVersion, StringBuilder mdlrSerialNum, out double timeEstimate, out double partVolume, out double supportVolume, out Int32 towerType, double[,] boundingBox, out Int32 numContour, out IntPtr contourCounts, out Int32 numPts, out IntPtr contourPts, out Int32 numLayers, StringBuilder color, out double xShrink, out double yShrink, out double zShrink, out double xShift, out double yShift, out double zShift, StringBuilder partTipLabel, StringBuilder supportTipLabel, out Int32 hasVarWidth, out Int32 errCode);

        [DllImport("insight.dll", EntryPoint = "getInsightString", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal void getInsightString(string wcInputName, StringBuilder wcOutputString, Int32 length);

        [DllImport("insight.dll", EntryPoint = "insightExit", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal Int32 insightExit();

        /// <summary>
        /// argv is marshaled as an array of UTF-16 strings, with argc passed separately beside it.
        /// </summary>
        [DllImport("insight.dll", EntryPoint = "insightMain", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal Int32 insightMain(Int32 argc, string[] argv);

        // A delegate type for hooking up change notifications.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        // The engine sends UTF-16 text; LPWStr says so on every platform (LPTStr is UTF-8 under Mono).
        internal delegate void InteropProgressHandler(int percent, [MarshalAs(UnmanagedType.LPWStr)]string message);

        //Imports the dll call that sets up the callback function pointer
        [DllImport("insight.dll", EntryPoint = "SetInsightProgressCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal void SetInsightProgressCallback([MarshalAs(UnmanagedType.FunctionPtr)] InteropProgressHandler fptr);


    }
}
