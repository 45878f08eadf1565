using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;

namespace PackMethods
{
	public partial class CmbInfo
	{
		/// <summary>
		/// Reads the header of a CMB file through the engine's getCmbInfo. A gzip-compressed file
		/// (.cmb.gz) is read from an expanded temporary copy. The bounding box (inches, supports
		/// included) also stands for the footprint; the contours are the outlines as built. On
		/// failure infoStatus says why and the other fields keep their defaults.
		/// </summary>
		public CmbInfo(string cmbPath, bool sacrifice, int id)
		{
			initMembers();
			fullPath = cmbPath;
			originalPath = cmbPath;
			sacrificePart = sacrifice;
			partID = id;
			if (!File.Exists(cmbPath))
			{
				infoStatus = CmbInfoStatus.FileNotFound;
				return;
			}
			lastWriteTime = File.GetLastWriteTime(cmbPath);

			string readPath = cmbPath;
			string expanded = null;
			IntPtr packStringPtr = IntPtr.Zero;
			IntPtr contourCounts = IntPtr.Zero;
			IntPtr contourPts = IntPtr.Zero;
			int errCode = -1;
			try
			{
				if (IsGzip(cmbPath))
				{
					expanded = Path.GetTempFileName();
					using (FileStream src = File.OpenRead(cmbPath))
					using (GZipStream gz = new GZipStream(src, CompressionMode.Decompress))
					using (FileStream dst = File.Create(expanded))
					{
						gz.CopyTo(dst);
					}
					readPath = expanded;
				}

				int slicer = 0, major = 0, minor = 0, confid = 0, locked = 0, varWidth = 0, tower = 0;
				int numContour = 0, numPts = 0;
				double[,] bbox = new double[2, 3];
				CmbInfoNative.getCmbInfo(readPath, ref packStringPtr, comment, machineType, partMaterial, partTip,
					supportMaterial, supportTip, buildVersion, buildMode, partBuildStyle, guid,
					ref sliceHeight, ref slicer, ref major, ref minor, ref confid, ref locked, ref varWidth,
					userName, ctrlrVersion, mdlrSerialNum, ref timeEstimate, ref partVolume, ref supportVolume,
					ref tower, bbox, ref numContour, ref contourCounts, ref numPts, ref contourPts, ref numLayers,
					color, ref xShrink, ref yShrink, ref zShrink, ref xShift, ref yShift, ref zShift,
					partTipLabel, supportTipLabel, ref errCode);

				packString.Append(Marshal.PtrToStringBSTR(packStringPtr));
				slicerType = (SlicerType)slicer;
				majorVersion = major;
				minorVersion = minor;
				confidential = confid != 0;
				cmbLock = locked != 0;
				hasVarWidth = varWidth != 0;
				towerType = (CmbTowerType)tower;
				if (towerType != CmbTowerType.cmbTowerNone)
				{
					sacrificePart = true;
				}
				boundingBox = bbox;
				footprintBbox = (double[,])bbox.Clone();
				// Constant slicing: the second layer's top is two slices up.
				zFirstLayer = sliceHeight;
				zSecondLayer = 2 * sliceHeight;

				if (numContour > 0 && numPts > 0)
				{
					int[] counts = new int[numContour];
					Marshal.Copy(contourCounts, counts, 0, numContour);
					float[] pts = new float[numPts * 2];
					Marshal.Copy(contourPts, pts, 0, numPts * 2);
					int at = 0;
					for (int i = 0; i < numContour; i++)
					{
						PointF[] contour = new PointF[counts[i]];
						for (int j = 0; j < contour.Length && at + 1 < pts.Length; j++, at += 2)
						{
							contour[j] = new PointF(pts[at], pts[at + 1]);
						}
						contourList.Add(contour);
					}
				}
			}
			catch (Exception)
			{
				errCode = -1;
			}
			finally
			{
				if (packStringPtr != IntPtr.Zero) Marshal.FreeBSTR(packStringPtr);
				if (contourCounts != IntPtr.Zero) Marshal.FreeCoTaskMem(contourCounts);
				if (contourPts != IntPtr.Zero) Marshal.FreeCoTaskMem(contourPts);
				if (expanded != null) File.Delete(expanded);
			}
			if (errCode != 0)
			{
				infoStatus = CmbInfoStatus.ReadFailed;
			}
		}

		private static bool IsGzip(string path)
		{
			using (FileStream fs = File.OpenRead(path))
			{
				return fs.ReadByte() == 0x1f && fs.ReadByte() == 0x8b;
			}
		}
	}

	/// <summary>
	/// The engine's (insight.dll) CMB header reader, in the argument order of its native export:
	/// bools as 4-byte ints, text into buffers of 100 characters (the comment 500), the pack string
	/// a BSTR and the contour arrays memory the caller frees.
	/// </summary>
	internal static class CmbInfoNative
	{
		[DllImport("insight.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
		internal static extern void getCmbInfo(string cmbPath, ref IntPtr packString, StringBuilder comment,
			StringBuilder machineType, StringBuilder partMaterial, StringBuilder partTip, StringBuilder supportMaterial,
			StringBuilder supportTip, StringBuilder buildVersion, StringBuilder buildMode, StringBuilder partBuildStyle,
			StringBuilder guid, ref double sliceHeight, ref int slicerType, ref int majorVersion, ref int minorVersion,
			ref int confidential, ref int cmbLock, ref int hasVarWidth, StringBuilder userName,
			StringBuilder ctrlrVersion, StringBuilder mdlrSerialNum, ref double timeEstimate, ref double partVolume,
			ref double supportVolume, ref int towerType, [In, Out] double[,] boundingBox, ref int numContour,
			ref IntPtr contourCounts, ref int numPts, ref IntPtr contourPts, ref int numLayers, StringBuilder color,
			ref double xShrink, ref double yShrink, ref double zShrink, ref double xShift, ref double yShift,
			ref double zShift, StringBuilder partTipLabel, StringBuilder supportTipLabel, ref int errCode);
	}
}
