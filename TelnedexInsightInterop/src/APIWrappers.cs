using System;
using System.Runtime.InteropServices;
using System.Text;
using CmbInfo = Telnedex.Insight.CmbInfo;
using CmbContourData = Telnedex.Insight.CmbContourData;
using CmbToolpathData = Telnedex.Insight.CmbToolpathData;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Provides prototypes and constant definitions for the Insight.exe application module.
    /// This file represents the primarily managed interface to the native (shared) dll.
    /// </summary>
    internal static class InsightInterop
    {
        /// <summary>
        /// No CharSet is given, so strings in these imports are marshalled as ANSI. The Admin
        /// imports ask for Unicode explicitly.
        /// </summary>
        private const string DllName = "Shared.dll";

        /// <summary>
        /// This is the main entry point for the Shared dll; it allows a client executable to define its own
        /// main function that is distinct from the main function for the dll.
        /// </summary>
        [DllImport(DllName)]
        [return: MarshalAs(UnmanagedType.I4)]
        internal static extern Int32 insightMain([In] [MarshalAs(UnmanagedType.I4)] int argc, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeConst = 2)] string[] argv);

        // This native function is used by the client exe to execute a subset of the Shared commands.
        // The kind of result, if any, is dependent on the command that was executed.
        // For example, command == "setSlicingConfiguration {0}" and result == "".
        // Commands that return information, like "getAvailableVendors" will return a string with vendor types on it
        // separated by a separator character. 
        [DllImport(DllName)]
        internal static extern void doInsightCmd(string command, StringBuilder result, int resultLength);

        // This native function is used by the client exe to retrieve the value of the specified Shared property.
        // Use getInsightString to get a string value.
        [DllImport(DllName)]
        internal static extern void getInsightString(string var, StringBuilder value, int valueLength);

        /// <summary>
        /// This native function is used to retrieve meta-data information from a specific Shared property.
        /// For example, the number of elements in a vector, or the extent of an array-like property.
        /// </summary>
        [DllImport(DllName)]
        internal static extern void getInfoOnInsightVar(string var,
                                                      StringBuilder value,
                                                      int valueLength);


        /// <summary>
        /// UnmInvoker reaches this only through DynamicInvoke, so the args array must match the
        /// delegate's parameters in order and type. Out values are written back into that array.
        /// boundingBox is marshalled as six doubles.
        /// </summary>
        [DllImport(DllName)]
        internal static extern void getCmbInfo(string cmbPath,
                                             out IntPtr packStringPtr,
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
                                             out double sliceHeight,
                                             out Int32 majorVersion,
                                             out Int32 minorVersion,
                                             out Int32 confidential,
                                             out Int32 cmbLock,
                                             StringBuilder userName,
                                             StringBuilder ctrlrVersion,
                                             StringBuilder mdlrSerialNum,
                                             out double timeEstimate,
                                             out double partVolume,
                                             out double supportVolume,
                                             out Int32 towerType,
                                             [Out] [MarshalAs(UnmanagedType.LPArray, SizeConst = 6)] double[,] boundingBox,
                                             out Int32 numContour,
                                             out CmbContourData contours,
                                             out Int32 numQueues2,
                                             out IntPtr queues2,
                                             out Int32 numLayers,
                                             out String color,
                                             out double xShrink,
                                             out double yShrink,
                                             out double zShrink,
                                             out double xShift,
                                             out double yShift,
                                             out double zShift,
                                             out String partTipLabel,
                                             out String supportTipLabel,
                                             out Int32 hasVarWidth,
                                             out Int32 errCode);
    }

    /// <summary>
    /// Commands and results in these imports are UTF-16, and resultLength counts characters.
    /// </summary>
    internal static class AdminInterop
    {
        private const string DllName = "Admin.dll";

        /// <summary>
        /// This is the main entry point for the Admin dll; it allows a client executable to define its own
        /// main function that is distinct from the main function for the dll.
        /// </summary>
        [DllImport(DllName)]
        [return: MarshalAs(UnmanagedType.I4)]
        internal static extern Int32 adminMain([In] [MarshalAs(UnmanagedType.I4)] int argc, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeConst = 2)] string[] argv);

        /// <summary>
        /// The progress handler also calls this directly, with a null buffer and a length of 0, to
        /// send interruptAdmin.
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Unicode)]
        internal static extern void doAdminCmd(string command, StringBuilder result, int resultLength);

        [DllImport(DllName, CharSet = CharSet.Unicode)]
        internal static extern void getAdminString(string var, StringBuilder value, int valueLength);
    }

    /// <summary>
    /// Holds the Spdq exports and the callback registration used by SpdqProgress.
    /// </summary>
    internal static class SpdqInterop
    {
        private const string DllName = "Spdqdll.dll";

        #region Delegate definitions

        /// <summary>
        /// The native side asks through this whether to stop, and SpdqProgress answers with its
        /// interrupt flag.
        /// </summary>
        internal delegate Boolean SpdqInteropInterruptHandler();
        /// <summary>
        /// Receives a percentage and an encoded message, which ProgressString decodes.
        /// </summary>
        internal delegate void SpdqInteropProgressHandler(Int32 percentage, String message);
        #endregion



        /// <summary>
        /// This is the main entry point for the Spdq dll; it allows a client executable to define its own
        /// main function that is distinct from the main function for the dll.
        /// </summary>
        [DllImport(DllName)]
        [return: MarshalAs(UnmanagedType.I4)]
        internal static extern Int32 spdqMain([In][MarshalAs(UnmanagedType.I4)] int argc, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeConst = 2)] string[] argv);


        /// <summary>
        /// The progress handler also calls this directly, with a null buffer and a length of 0, to
        /// send interruptSpdq.
        /// </summary>
        [DllImport(DllName)]
        internal static extern void doSpdqCmd(string command, StringBuilder result, int resultLength);

        [DllImport(DllName)]
        internal static extern void getSpdqString(string var, StringBuilder value, int valueLength);

        //
        // Spodoq interop functions
        [DllImport(DllName)]
        internal static extern void SetSpdqProgressCallback(SpdqInteropProgressHandler progressCB);
        /// <summary>
        /// The native side keeps only a function pointer, so managed code must keep the delegate
        /// referenced for as long as Spdq may call it.
        /// </summary>
        [DllImport(DllName)]
        internal static extern void SetSpdqInterruptedCallback(SpdqInteropInterruptHandler interruptCB);
    }
}
