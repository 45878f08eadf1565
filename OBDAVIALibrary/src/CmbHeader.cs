/*
 * Reads the header of a CMB file through a single native InsightDll.getCmbInfo call in the
 * constructor and keeps the results as read-only values. Text outputs are passed as preallocated
 * StringBuilder buffers, numbers and flags by reference, and the bounding box as a 2 by 3 array.
 * The pack string comes back as a BSTR and the contour data as CoTaskMem blocks, which the
 * constructor copies or frees. Callers such as CmbUtils.GetCmbJobFile create one instance per
 * file, check isOK or ErrCode, then read the getters.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using OBDAVIA.Library.Interop;
using OBDAVIA.Utilities.ErrorHandling;
using OBDAVIA.Library;
using OBDAVIA.Utilities.Logging;
namespace OBDAVIA.Library
{
	/// <summary>
	/// The CmbHeader class encapsulates the OBDAVIA.Library.Interop.InsightDll.getCmbInfo method
	/// and manages the pointers to unmanaged memory that are returned for the 
	/// serialized string and the contour pointers.  This code frees up the serialized
	/// string memory and the contour memory using the OS APIs.
	/// </summary>
	public class CmbHeader
	{
		private double sliceHeight;
		private InsightDll.SlicerType slicerType;
		private int majorVersion;
		private int minorVersion;
		private bool confidential;
		private bool cmbLock;
		private bool hasVarWidth;
		private double timeEstimate;
		private double partVolume;
		private double supportVolume;
		private InsightDll.CmbTowerType towerType;
		private int numContour;
		private int numPts;
		private int numLayers;
		private double xShift;
		private double yShift;
		private double zShift;
		private int errCode;
		private string fileName = "";

		private string packString = String.Empty;
		/// <summary>
		/// Each capacity sets the size of the buffer handed to the native call for that text field.
		/// </summary>
		private StringBuilder comment = new StringBuilder(500); 
		private StringBuilder machineType = new StringBuilder(100) ;
		private StringBuilder partMaterial  = new StringBuilder(100) ;
		private StringBuilder partTip  = new StringBuilder(100) ;
		private StringBuilder partTipLabel   = new StringBuilder(100) ;
		private StringBuilder supportMaterial   = new StringBuilder(100) ;
		private StringBuilder supportTip   = new StringBuilder(100) ;
		private StringBuilder supportTipLabel   = new StringBuilder(100) ;
		private StringBuilder buildVersion   = new StringBuilder(100) ;
		private StringBuilder buildMode   = new StringBuilder(100) ;
		private StringBuilder partBuildStyle   = new StringBuilder(100) ;
		private StringBuilder guid   = new StringBuilder(100) ; 
		private StringBuilder userName   = new StringBuilder(100); 
		private StringBuilder ctrlrVersion   = new StringBuilder(100); 
		private StringBuilder mdlrSerialNum   = new StringBuilder(100); 
		/// <summary>
		/// Row 0 holds the minimum X, Y and Z and row 1 the maximum, which is how CmbUtils reads
		/// them.
		/// </summary>
		private double[,] boundingBox = new double [2,3];
		/// <summary>
		/// The native call fills both pointers and the constructor frees them at once. They are
		/// never exposed, so the stored addresses must not be used after construction.
		/// </summary>
		private IntPtr contourCounts = IntPtr.Zero;
		private IntPtr contourPts = IntPtr.Zero;
		private StringBuilder color = new StringBuilder(100);
		/// <summary>
		/// Shrink factors start at 1, not 0, before the native call overwrites them.
		/// </summary>
		private double xShrink = 1;
		private double yShrink = 1;
		private double zShrink = 1;
		
		
		// Private (empty) constructor for serialization and cloning
		// (information is returned by getCmbInfo below).
		private CmbHeader()
		{
		}

		/// <summary>
		/// Fills every field from one native call; on an exception the error is logged and
		/// errCode is left nonzero, so isOK reports false.
		/// </summary>
		public CmbHeader(string cmbFile)
		{
			IntPtr packStringPtr = IntPtr.Zero;
			fileName = cmbFile;
			try 
			{
				InsightDll.getCmbInfo(cmbFile, ref packStringPtr,  comment,   machineType,   partMaterial,   partTip,   supportMaterial,   supportTip,   buildVersion,   buildMode,   partBuildStyle,   guid,  ref  sliceHeight, ref  slicerType,  ref majorVersion,  ref minorVersion,  ref confidential, ref cmbLock, ref hasVarWidth,    userName,   ctrlrVersion,   mdlrSerialNum,  ref  timeEstimate, ref partVolume, ref supportVolume,  ref towerType,   boundingBox, ref numContour,  ref contourCounts,  ref numPts,  ref contourPts,  ref numLayers,   color, ref xShrink, ref yShrink, ref zShrink, ref xShift, ref yShift, ref zShift,  partTipLabel,  supportTipLabel,   ref errCode);
				// The BSTR is copied into a managed string before FreeBSTR releases it, because
				// the pointer is no longer valid after freeing. An exception at any of these steps
				// skips the remaining ones and goes straight to the catch.
				packString = Marshal.PtrToStringBSTR(packStringPtr);
				Marshal.FreeBSTR(packStringPtr);
				// Nothing in this class reads the contour blocks, so both are released with
				// FreeCoTaskMem right after the call.
				Marshal.FreeCoTaskMem(contourCounts);
				Marshal.FreeCoTaskMem(contourPts);
			}
			catch(Exception e)
			{
                Log.Write(String.Format("Exception opening cmb file: [{0}] excption: {1}", fileName, e.Message));
				// A native error code that is already nonzero is kept; only 0 is replaced with -1,
				// so a header whose read threw never reports isOK.
				if (errCode == 0)
					errCode = -1;
				
			}
		}

		public string FileName
		{
			get{ return fileName; }
		}
		public bool isOK
		{
			get { return errCode == 0; }
		}
		public int ErrCode
		{
			get { return errCode; }
		}
	
		public TimeSpan TimeSpanEstimate
		{
			// timeEstimate is taken as seconds; for example, 5400 gives 01:30:00.
			get { return TimeSpan.FromSeconds(timeEstimate);  } 
		}

		public string MachineType
		{
			get { return machineType.ToString(); }
		}

		public string PackString
		{
			get { return packString; }
		}
		public string Comment
		{
			get { return comment.ToString(); }
		}
		public string BuildMode
		{
			get { return buildMode.ToString(); }
		}
		public string PartBuildStyle
		{
			get { return partBuildStyle.ToString(); }
		}
		public string Guid
		{
			get { return guid.ToString(); }
		}
		public string PartMaterial
		{
			get { return partMaterial.ToString(); }
		}
		public string PartTip
		{
			get { return partTip.ToString(); }
		}
		public string PartTipLabel
		{
			get { return partTipLabel.ToString(); }
		}
		public string SupportMaterial
		{
			get { return supportMaterial.ToString(); }
		}
		public string SupportTip
		{
			get { return supportTip.ToString(); }
		}
		public string SupportTipLabel
		{
			get { return supportTipLabel.ToString(); }
		}
		public double SliceHeight
		{
			get { return sliceHeight; }
		}
		public double PartVolume
		{
			get { return partVolume; }
		}
		public double SupportVolume
		{
			get { return supportVolume; }
		}
		/// <summary>
		/// Returns the array itself, so a caller that writes into it changes this header's box.
		/// </summary>
		public double[,] BoundingBox 
		{
			get { return boundingBox; }
		}
		public int NumLayers
		{
			get { return numLayers; }
		}
		public int MajorVersion
		{
			get { return majorVersion; }
		}
		public int MinorVersion
		{
			get { return minorVersion; }
		}
		public bool Confidential
		{
			get { return confidential; }
		}
		public bool CmbLock
		{
			get { return cmbLock; }
		}
		public bool HasVarWidth
		{
			get { return hasVarWidth; }
		}
		public string UserName
		{
			get{ return userName.ToString(); }
		}
		public string MdlrSerialNum
		{
			get { return mdlrSerialNum.ToString(); }
		}
		public string CtrlrVersion
		{
			get { return ctrlrVersion.ToString(); }
		}
		public string Color
		{
			get { return color.ToString(); }
		}
		public double XShrink
		{
			get{ return xShrink;}
		}
		public double YShrink
		{
			get{ return yShrink;}
		}
		public double ZShrink
		{
			get{ return zShrink;}
		}
		public double XShift
		{
			get { return xShift; }
		}
		public double YShift
		{
			get { return yShift;}
		}
		public double ZShift
		{
			get { return zShift; }
		}
	}
}
