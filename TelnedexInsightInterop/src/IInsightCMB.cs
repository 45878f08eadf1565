/*
 * Works with CMB files: AddCmb takes a path with a numeric id, and GetCmbInfo returns header text,
 * flags, estimates, bounding box and contour geometry, with an error code last.
 */
using Telnedex.Insight;

namespace Telnedex.Insight.Interop
{
    public interface IInsightCMB
    {
        void AddCmb(string CMBPath, uint id);
        /// <summary>
        /// Mirrors the native getCmbInfo import in managed shapes: machineType is an enum where the
        /// import fills a string buffer, contour data are arrays instead of raw pointers, and
        /// hasVarWidth sits beside cmbLock rather than near the end.
        /// </summary>
        void GetCmbInfo(string CMBPath,
            out string packString, out string comment,
            out PrinterTypes machineType,
            out string partMaterial, out string partTip,
            out string supportMaterial, out string supportTip,
            out string buildVersion, out string buildMode, out string partBuildStyle,
            out string guid, out double sliceHeight,
            out int majorVersion, out int minorVersion, out int confidential,
            out int cmbLock, out int hasVarWidth,
            out string userName,
            out string ctrlrVersion, out string mdlrSerialNum,
            out double timeEstimate, out double partVolume, out double supportVolume,
            out int towerType,
            out double[,] boundingBox,
            out int numContour, out int[] contourCounts,
            out int numPts, out float[][,] contourPts,
            out int numLayers, out string color,
            out double xShrink, out double yShrink, out double zShrink,
            out double xShift, out double yShift, out double zShift,
            out string partTipLabel, out string supportTipLabel,
            out int errCode);
    }
}
