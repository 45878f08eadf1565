using System;
using System.Text;
using System.Runtime.InteropServices;

namespace OBDAVIA.Library.Interop
{
    /// <summary>
    /// Declarations for the native insight.dll library (the same engine entry points Module1
    /// declares): the .cmb header reader CmbHeader calls and the engine's command line. Unicode
    /// strings and the Cdecl calling convention, as SpdqDll.
    /// </summary>
    public class InsightDll
    {
        /// <summary>How the toolpath of a .cmb was sliced (the header's slicerType).</summary>
        public enum SlicerType
        {
            slicerConst = 0,
            CMB_IS_ADAPTIVE = 1,
        }

        /// <summary>The tower built beside the parts of a .cmb (the header's towerType).</summary>
        public enum CmbTowerType
        {
            cmbNoSacPartPresent = 0,
            cmbIsSacrificialPart = 1,
            cmbIsPurgePart = 2,
        }

        /// <summary>
        /// Reads the header of a .cmb file. The StringBuilders are buffers the call writes into
        /// (500 characters for the comment, 100 for the others); the pack string comes back as a
        /// BSTR and the contours as two blocks of memory, all three for the caller to free.
        /// errCode is 0 when the file was read.
        /// </summary>
        [DllImport("insight.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void getCmbInfo([In] string cmbFile, ref IntPtr packString, StringBuilder comment,
            StringBuilder machineType, StringBuilder partMaterial, StringBuilder partTip,
            StringBuilder supportMaterial, StringBuilder supportTip, StringBuilder buildVersion,
            StringBuilder buildMode, StringBuilder partBuildStyle, StringBuilder guid,
            ref double sliceHeight, ref SlicerType slicerType, ref int majorVersion, ref int minorVersion,
            ref bool confidential, ref bool cmbLock, ref bool hasVarWidth,
            StringBuilder userName, StringBuilder ctrlrVersion, StringBuilder mdlrSerialNum,
            ref double timeEstimate, ref double partVolume, ref double supportVolume,
            ref CmbTowerType towerType, double[,] boundingBox,
            ref int numContour, ref IntPtr contourCounts, ref int numPts, ref IntPtr contourPts,
            ref int numLayers, StringBuilder color,
            ref double xShrink, ref double yShrink, ref double zShrink,
            ref double xShift, ref double yShift, ref double zShift,
            StringBuilder partTipLabel, StringBuilder supportTipLabel, ref int errCode);

        /// <summary>Runs an engine command; the reply, if any, goes to result.</summary>
        [DllImport("insight.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void doInsightCmd([In] string cmd, [In, Out] StringBuilder result, int length);
    }
}
