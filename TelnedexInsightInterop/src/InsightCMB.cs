/*
 * Wraps two Insight calls for CMB files. AddCmb sends one text command through InteropHelper with
 * the id and path. GetCmbInfo calls the native getCmbInfo through InsightInvoker with a 41-slot
 * argument array, reads the scalar outputs back out of that array by index, copies the native
 * contour tables into managed arrays, converts the string buffers, and frees the native memory at
 * the end.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;
using Telnedex.Insight.GlobalResources;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Provides an interop implementation of CMB file related functionality using Insight API.
    /// </summary>
    internal class InsightCMB : IInsightCMB
    {
        /// <summary>
        /// For id 7 and path C:\jobs\a.cmb this sends AddCmb {7} {C:/jobs/a.cmb}; the doubled
        /// braces in the format emit literal braces, and the id is formatted with the invariant
        /// culture so the text does not depend on locale.
        /// </summary>
        public void AddCmb(string CMBPath, UInt32 id)
        {
            InteropHelper.DoSpdqCommand(string.Format("AddCmb {{{0}}} {{{1}}}",
                id.ToString(CultureInfo.InvariantCulture),
                CMBPath.Replace("\\", "/")));
        }

        public void GetCmbInfo(string CMBPath, out string packString, out string comment,
            out PrinterTypes machineType, out string partMaterial, out string partTip,
            out string supportMaterial, out string supportTip,
            out string buildVersion, out string buildMode, out string partBuildStyle,
            out string guid, out double sliceHeight, out int majorVersion, out int minorVersion,
            out int confidential, out int cmbLock, out int hasVarWidth, out string userName,
            out string ctrlrVersion, out string mdlrSerialNum, out double timeEstimate,
            out double partVolume, out double supportVolume, out int towerType,
            out double[,] boundingBox, out int numContour, out int[] contourCounts, out int numPts,
            out float[][,] contourPts, out int numLayers, out string color, out double xShrink,
            out double yShrink, out double zShrink, out double xShift, out double yShift, out double zShift,
            out string partTipLabel, out string supportTipLabel, out int errCode)
        {
            // Receives the native pointer to the pack string; it is read back from slot 1 and
            // released with FreeBSTR at the end.
            var packStringRef = IntPtr.Zero;
            // String outputs are caller-allocated buffers sized by APISizes, CommentLen for the
            // comment and CMBInfoLen for the rest; their text is read with ToString after the
            // native call.
            System.Text.StringBuilder comm = new System.Text.StringBuilder(APISizes.CommentLen);
            System.Text.StringBuilder mType = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder pMat = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder pTip = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder sMat = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder sTip = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder pTipLabel = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder sTipLabel = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder buildVers = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder bldMode = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder bldStyle = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder strGuid = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder strColor = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder strUser = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder strCtrl = new System.Text.StringBuilder(APISizes.CMBInfoLen);
            System.Text.StringBuilder strMdlr = new System.Text.StringBuilder(APISizes.CMBInfoLen);

            // Every scalar default set here is overwritten from the parameter array once the call
            // returns; the assignments satisfy the out-parameter rule before that point.
            sliceHeight = 0.0;
            majorVersion = 0;
            minorVersion = 0;
            timeEstimate = 0.0;
            partVolume = 0.0;
            supportVolume = 0.0;
            numContour = 0;
            numPts = 0;
            numLayers = 0;
            xShrink = 1.0;
            yShrink = 1.0;
            zShrink = 1.0;
            xShift = 0.0;
            yShift = 0.0;
            zShift = 0.0;
            errCode = 0;
            towerType = 0;
            confidential = 0;
            cmbLock = 0;
            hasVarWidth = 0;

            // These hold native arrays of contour counts and packed point coordinates; both are
            // freed with FreeCoTaskMem after copying.
            var contourListRef = IntPtr.Zero;
            var contourPointRef = IntPtr.Zero;

            // Allocated here as 2 by 3, passed in slot 24 and returned as boundingBox without
            // being read back from the array.
            boundingBox = new double[2, 3];

            // Slot order must match the delegate's parameter order; null slots are outputs read
            // back by index below, for example slot 12 becomes sliceHeight and slot 40 becomes
            // errCode.
            object[] parameters = new object[]
            {
                CMBPath, packStringRef, comm, mType, pMat, pTip, sMat, sTip, buildVers,
                bldMode, bldStyle, strGuid, null, null, null, null, null, null, null, null,
                null, null, null, null, boundingBox, null, null, null, null, null,
                strColor, null, null, null, null, null, null, pTipLabel, sTipLabel, null, null
            };
            
            InsightInvoker.Instance.Invoke(
                new APIDelegates.GetCmbInfoDelegate(InsightInterop.getCmbInfo), parameters);
            
            // Each unboxing cast must match the slot's type exactly; a slot left null throws
            // NullReferenceException and a different boxed type throws InvalidCastException.
            packStringRef = (IntPtr)parameters[1];
            sliceHeight = (double)parameters[12];
            majorVersion = (int)parameters[13];
            minorVersion = (int)parameters[14];
            confidential = (int)parameters[15];
            cmbLock = (int)parameters[16];
            timeEstimate = (double)parameters[20];
            partVolume = (double)parameters[21];
            supportVolume = (double)parameters[22];
            towerType = (int)parameters[23];
            numContour = (int)parameters[25];
            contourListRef = (IntPtr)parameters[26];
            numPts = (int)parameters[27];
            contourPointRef = (IntPtr)parameters[28];
            numLayers = (int)parameters[29];
            xShrink = (double)parameters[31];
            yShrink = (double)parameters[32];
            zShrink = (double)parameters[33];
            xShift = (double)parameters[34];
            yShift = (double)parameters[35];
            zShift = (double)parameters[36];
            hasVarWidth = (int)parameters[39];
            errCode = (int)parameters[40];

            // numContour sizes the per-contour point counts copied from contourListRef.
            contourCounts = new int[numContour];
            Marshal.Copy(contourListRef, contourCounts, 0, numContour);

            // Jagged result: one block of contourCounts[i] rows by 2 columns per contour, x in
            // column 0 and y in column 1.
            contourPts = new float[numContour][,];
            for (int i = 0; i < numContour; i++)
            {
                contourPts[i] = new float[contourCounts[i], 2];
            }

            // Points arrive as one flat float run of x,y pairs for all contours; with
            // contourCounts {3, 2} and numPts 5, ten floats are copied, contour 0 takes floats 0
            // to 5 and contour 1 takes floats 6 to 9.
            float[] pointData = new float[numPts * 2];
            Marshal.Copy(contourPointRef, pointData, 0, numPts * 2);
            // index advances two floats per point across contours in order, so the per-contour
            // counts must add up to numPts to stay inside pointData.
            int index = 0;
            for (int i = 0; i < numContour; i++)
            {
                for (int j = 0; j < contourCounts[i]; j++)
                {
                    contourPts[i][j, 0] = pointData[index];
                    contourPts[i][j, 1] = pointData[index + 1];
                    index += 2;
                }
            }

            // The pack string is copied into a managed string before its BSTR is freed below.
            packString = Marshal.PtrToStringBSTR(packStringRef);
            comment = comm.ToString();
            // The machine type text is mapped to a PrinterTypes value through EnumMapper rather
            // than returned raw.
            machineType = EnumMapper<PrinterTypes>.FromString(mType.ToString());

            partMaterial = pMat.ToString();
            partTip = pTip.ToString();
            supportMaterial = sMat.ToString();
            supportTip = sTip.ToString();
            buildVersion = buildVers.ToString();
            buildMode = bldMode.ToString();
            partBuildStyle = bldStyle.ToString();
            guid = strGuid.ToString();
            color = strColor.ToString();
            partTipLabel = pTipLabel.ToString();
            supportTipLabel = sTipLabel.ToString();
            userName = strUser.ToString();
            ctrlrVersion = strCtrl.ToString();
            mdlrSerialNum = strMdlr.ToString();

            // The native buffers are freed only after every value has been copied out of them.
            Marshal.FreeBSTR(packStringRef);
            Marshal.FreeCoTaskMem(contourListRef);
            Marshal.FreeCoTaskMem(contourPointRef);
        }
    }
}
