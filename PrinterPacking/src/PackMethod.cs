using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using commonnet;
using PackMethods;

namespace PrinterPacking
{
	/// <summary>
	/// The pack: the CMB files placed on the printer's tray, and the work done on them - checking
	/// that a part may join the pack, finding it room, moving, rotating, repacking and centring
	/// parts, finding overlaps, merging the pack into one CMB file and sending it to the printer.
	/// Positions are tray inches: x to the right, y up, the envelope from (0, 0) to
	/// (envelope width, envelope height), and a purge-tower tab, when the printer has one, above
	/// the envelope's top right corner. A part's boundingBox is where it stands on the tray; its
	/// footprintBbox and contourList are where its file put it.
	/// </summary>
	public class PackMethod
	{
		public delegate bool DisallowCmbPriorVersionHandler(string cmbSWVersion);

		/// <summary>
		/// Asked when a part's CMB version is older than the printer's; a true answer keeps the
		/// part out of the pack.
		/// </summary>
		public event DisallowCmbPriorVersionHandler DisallowCmbPriorVersionEvent;

		/// <summary>The parts in pack order; the packing control's list shows the same order.</summary>
		public List<CmbInfo> _cmbList = new List<CmbInfo>();

		/// <summary>The most parts one pack may hold.</summary>
		public const int MaxPartCount = 100;

		private const double Tolerance = 0.0001;
		private const string VariableWidthCmbVersion = "9.9";

		private double _envelopeHeight = 10.3;
		private double _envelopeWidth = 10.3;
		private double _gutterX = 0.25;
		private double _gutterY = 0.25;
		private double _tabHeight = 0.0;
		private double _tabWidth = 0.0;
		private double _tabGutter = 0.0;

		private ModelerInfo _modelerInfo = null;
		private RandDOptions _rndOptions = null;
		private SacPartParamDelegate _sacPartParams = null;

		private bool _shift = true;
		private bool _unrestrictedPack = true;
		private bool _allowAutoRotate = false;
		private bool _packAtCenter = true;
		private bool _cmbLockFlag = false;
		private bool _cmbVarWidthFlag = false;
		private bool _confidentialByPack = false;
		private bool _confidentialByCMB = false;
		private bool _postAddMergeNeeded = false;
		private string _packName = "";

		// What the last merge of the pack found; -1 while the pack has changed since.
		private double _mergedBuildTime = -1;
		private double _mergedPartVolume = -1;
		private double _mergedSupportVolume = -1;

		private struct Box
		{
			public double X0, Y0, X1, Y1;

			public Box(double x0, double y0, double x1, double y1)
			{
				X0 = x0; Y0 = y0; X1 = x1; Y1 = y1;
			}

			public double W { get { return X1 - X0; } }
			public double H { get { return Y1 - Y0; } }

			public Box Offset(double dx, double dy)
			{
				return new Box(X0 + dx, Y0 + dy, X1 + dx, Y1 + dy);
			}

			/// <summary>True when the two boxes, this one grown by gx / gy, share area.</summary>
			public bool Hits(Box b, double gx, double gy)
			{
				return X0 < b.X1 + gx - Tolerance && b.X0 < X1 + gx - Tolerance
					&& Y0 < b.Y1 + gy - Tolerance && b.Y0 < Y1 + gy - Tolerance;
			}
		}

		#region settings

		/// <summary>When set, parts already on the tray may be repacked to make room for a new one.</summary>
		public bool Shift
		{
			get { return _shift; }
			set { _shift = value; }
		}

		/// <summary>When set, a part that finds no free room still goes in, overlapping.</summary>
		public bool UnrestrictedPack
		{
			get { return _unrestrictedPack; }
			set { _unrestrictedPack = value; }
		}

		/// <summary>When set, packing may turn a part by 90 degrees to make it fit.</summary>
		public bool AllowAutoRotate
		{
			get { return _allowAutoRotate; }
			set { _allowAutoRotate = value; }
		}

		public bool CmbLockFlag
		{
			get { return _cmbLockFlag; }
			set { _cmbLockFlag = value; }
		}

		public bool CmbVarWidthFlag
		{
			get { return _cmbVarWidthFlag; }
			set { _cmbVarWidthFlag = value; }
		}

		/// <summary>The user's choice to mark the merged pack confidential.</summary>
		public bool ConfidentialFlagByPack
		{
			get { return _confidentialByPack; }
			set { _confidentialByPack = value; }
		}

		/// <summary>Whether a part of the pack is confidential (SetConfidentialFlagUsingCMB finds it).</summary>
		public bool ConfidentialFlagByCMB
		{
			get { return _confidentialByCMB; }
		}

		public RandDOptions RndOptions
		{
			get { return _rndOptions; }
			set { _rndOptions = value; }
		}

		public string PackName
		{
			get { return _packName; }
			set { _packName = value ?? ""; }
		}

		/// <summary>
		/// True when the one part of the pack could not stay where its file put it, so that the
		/// pack has to be repacked (and merged) for it.
		/// </summary>
		public bool PostAddMergeNeeded
		{
			get { return _postAddMergeNeeded; }
		}

		/// <summary>The pack's layer thickness (inches): the first part's; 0 for an empty pack.</summary>
		public double PackSliceHeight
		{
			get { return _cmbList.Count > 0 ? _cmbList[0].sliceHeight : 0.0; }
		}

		/// <summary>The first part's CMB comment; "" for an empty pack.</summary>
		public string CmbComment
		{
			get { return _cmbList.Count > 0 ? _cmbList[0].comment.ToString() : ""; }
		}

		/// <summary>Build time (s): the last merge's, or the parts' sum while the pack has changed since.</summary>
		public double CumulativeBuildTime
		{
			get { return _mergedBuildTime >= 0 ? _mergedBuildTime : _cmbList.Sum(c => c.timeEstimate); }
		}

		/// <summary>Model material (cubic inches) of the pack.</summary>
		public double CumulativePartVolume
		{
			get { return _mergedPartVolume >= 0 ? _mergedPartVolume : _cmbList.Sum(c => c.partVolume); }
		}

		/// <summary>Support material (cubic inches) of the pack.</summary>
		public double CumulativeSupportVolume
		{
			get { return _mergedSupportVolume >= 0 ? _mergedSupportVolume : _cmbList.Sum(c => c.supportVolume); }
		}

		public void ClearCumulativeEstimates()
		{
			_mergedBuildTime = -1;
			_mergedPartVolume = -1;
			_mergedSupportVolume = -1;
		}

		/// <summary>Forgets what the last merge found: the pack's parts or places changed.</summary>
		public void resetListPck()
		{
			ClearCumulativeEstimates();
		}

		public void packAtCenter(bool center)
		{
			_packAtCenter = center;
		}

		public void SetSacPartParamsCB(SacPartParamDelegate callback)
		{
			_sacPartParams = callback;
		}

		public void ImportSubjects(ArrayList subjects)
		{
			foreach (object val in subjects)
			{
				if (val is ModelerInfo)
				{
					_modelerInfo = (ModelerInfo)val;
				}
				else if (val is RandDOptions)
				{
					_rndOptions = (RandDOptions)val;
				}
			}
		}

		/// <summary>The tray in inches: envelope, the gaps kept between parts, and the tab.</summary>
		public void printerDimensions(double envelopeHt, double envelopeWd, double gutterX, double gutterY,
									  double tabHt, double tabWd, double tabG)
		{
			_envelopeHeight = envelopeHt;
			_envelopeWidth = envelopeWd;
			_gutterX = gutterX;
			_gutterY = gutterY;
			_tabHeight = tabHt;
			_tabWidth = tabWd;
			_tabGutter = tabG;
		}

		public void SetConfidentialFlagUsingCMB()
		{
			_confidentialByCMB = _cmbList.Any(c => c.confidential);
		}

		/// <summary>Whether a part is tagged variable width; CmbVarWidthFlag is brought up to date.</summary>
		public bool HasCmbFileTaggedAsVariableWidth()
		{
			_cmbVarWidthFlag = _cmbList.Any(c => c.hasVarWidth);
			return _cmbVarWidthFlag;
		}

		/// <summary>
		/// The highest CMB version a saved pack may have: the printer's, except that a pack with
		/// variable-width parts is not taken below the version that holds them ("" = no limit).
		/// </summary>
		public string VersionCheckedForVariableWidth()
		{
			string version = _modelerInfo != null ? _modelerInfo.ControllerCMBVersion : "";
			if (HasCmbFileTaggedAsVariableWidth() && CompareVersions(version, VariableWidthCmbVersion) < 0)
			{
				return "";
			}
			return version;
		}

		#endregion

		#region parts

		public int PartCount()
		{
			return _cmbList.Count;
		}

		public double[,] BBoxAt(int index)
		{
			return _cmbList[index].boundingBox;
		}

		/// <summary>Places the part: its boundingBox becomes box (the size is the part's).</summary>
		public void SetBBoxAt(int index, double[,] box)
		{
			CmbInfo cmb = _cmbList[index];
			cmb.boundingBox = box;
			UpdateShift(cmb);
		}

		public string FullPathAt(int index)
		{
			return _cmbList[index].fullPath;
		}

		public int ModelNumberAt(int index)
		{
			return (index >= 0 && index < _cmbList.Count) ? _cmbList[index].modelNumber : 0;
		}

		public bool overlapAt(int index)
		{
			return (index >= 0 && index < _cmbList.Count) && _cmbList[index].overlap;
		}

		/// <summary>The part's outlines as it stands turned, from its box's lower left corner.</summary>
		public List<PointF[]> rotatedContourListAt(int index)
		{
			return _cmbList[index].rotatedContourList;
		}

		public void updateNodeLocationAt(int index, PointF center)
		{
			_cmbList[index].nodeLocation = center;
		}

		/// <summary>The index of the part with that model number; -1 when there is none.</summary>
		public int GetPartIndexInCmbList(string modelNumber)
		{
			for (int i = 0; i < _cmbList.Count; i++)
			{
				if (_cmbList[i].modelNumber.ToString() == modelNumber)
				{
					return i;
				}
			}
			return -1;
		}

		public void RemovePart(string modelNumber)
		{
			int index = GetPartIndexInCmbList(modelNumber);
			if (index >= 0)
			{
				_cmbList.RemoveAt(index);
				HasCmbFileTaggedAsVariableWidth();
				resetListPck();
			}
		}

		public void ReorderCmbList(int fromIndex, int toIndex)
		{
			CmbInfo cmb = _cmbList[fromIndex];
			_cmbList.RemoveAt(fromIndex);
			_cmbList.Insert(toIndex, cmb);
		}

		public CmbInfo DeepCopyCmb(CmbInfo cmb)
		{
			return new CmbInfo(cmb);
		}

		/// <summary>Whether the file is one of the pack's parts (by its path or the path it came from).</summary>
		public bool isPartPacked(string cmbPath)
		{
			string full = Path.GetFullPath(cmbPath);
			return _cmbList.Any(c => SamePath(c.fullPath, full) || SamePath(c.originalPath, full));
		}

		private static bool SamePath(string a, string fullB)
		{
			try
			{
				return a != null && a != "null" && string.Equals(Path.GetFullPath(a), fullB, StringComparison.OrdinalIgnoreCase);
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		#endregion

		#region adding parts

		/// <summary>
		/// Reads the CMB file, checks it may join the pack (printer type, and the pack's layer
		/// thickness, materials, tips, build mode and style, shrink and slicing, locking, version)
		/// and finds it room on the tray. originalPath is where the user's file is (cmbPath may be
		/// a renamed copy); partID is the caller's identifier of the part.
		/// </summary>
		public PackCompatInfo AddModelToPack(string cmbPath, string originalPath, int partID)
		{
			PackCompatInfo info = new PackCompatInfo();
			if (_cmbList.Count >= MaxPartCount)
			{
				info.PackStatus = PackErrorCode.VARIABLE_HEIGHT_MAX;
				info.ModelerPrereq = MaxPartCount.ToString();
				return info;
			}

			CmbInfo cmb = new CmbInfo(cmbPath, false, partID);
			if (cmb.infoStatus == CmbInfoStatus.FileNotFound)
			{
				info.PackStatus = PackErrorCode.MISSING_CMB;
				return info;
			}
			if (cmb.infoStatus != CmbInfoStatus.Success)
			{
				info.PackStatus = PackErrorCode.NO_CMB_FILE_OPEN;
				return info;
			}
			cmb.originalPath = originalPath;

			info = CheckCompatible(cmb);
			if (info.PackStatus != PackErrorCode.NO_ERROR)
			{
				return info;
			}

			if (IsPriorVersion(cmb))
			{
				string version = String.Format("{0}.{1}", cmb.majorVersion, cmb.minorVersion);
				info.PriorVersionCMB = true;
				DisallowCmbPriorVersionHandler handler = DisallowCmbPriorVersionEvent;
				if (handler != null && handler(version))
				{
					info.PackStatus = PackErrorCode.OLDER_INCOMPATIBLE;
					info.CMBActual = version;
					return info;
				}
			}

			bool firstPart = _cmbList.Count == 0;
			SetRotation(cmb, 0.0);
			PackCompatInfo placed = PlacePart(cmb);
			if (placed.PackStatus != PackErrorCode.NO_ERROR)
			{
				return placed;
			}
			Insert(cmb);
			if (firstPart)
			{
				_postAddMergeNeeded = Moved(cmb);
			}
			placed.PriorVersionCMB = info.PriorVersionCMB;
			return placed;
		}

		/// <summary>
		/// Gives a part made from one already in the pack (a copy) its own model number and room
		/// on the tray.
		/// </summary>
		public PackCompatInfo addModelToGrid(CmbInfo cmb, bool copy)
		{
			PackCompatInfo info = new PackCompatInfo();
			if (_cmbList.Count >= MaxPartCount)
			{
				info.PackStatus = PackErrorCode.VARIABLE_HEIGHT_MAX;
				info.ModelerPrereq = MaxPartCount.ToString();
				return info;
			}
			if (!copy)
			{
				info = CheckCompatible(cmb);
				if (info.PackStatus != PackErrorCode.NO_ERROR)
				{
					return info;
				}
			}
			info = PlacePart(cmb);
			if (info.PackStatus == PackErrorCode.NO_ERROR)
			{
				Insert(cmb);
			}
			return info;
		}

		private void Insert(CmbInfo cmb)
		{
			cmb.modelNumber = _cmbList.Count == 0 ? 1 : _cmbList.Max(c => c.modelNumber) + 1;
			_cmbList.Add(cmb);
			_cmbVarWidthFlag |= cmb.hasVarWidth;
			Module1.doSpdqCmd(String.Format("AddCmb {{{0}}} {1}", cmb.fullPath, cmb.modelNumber), null, 0);
			resetListPck();
		}

		private PackCompatInfo CheckCompatible(CmbInfo cmb)
		{
			PackCompatInfo info = new PackCompatInfo();
			string printerType = _modelerInfo != null ? _modelerInfo.ModelerType : null;
			if (!String.IsNullOrEmpty(printerType)
				&& !String.Equals(printerType, cmb.machineType.ToString(), StringComparison.OrdinalIgnoreCase))
			{
				info.PackStatus = PackErrorCode.PRODUCT_TYPE_INCOMPATIBLE;
				info.ModelerPrereq = printerType;
				info.CMBActual = cmb.machineType.ToString();
				return info;
			}

			// A tower is made by the program from the pack's first part; only real parts are
			// held against the pack.
			CmbInfo first = _cmbList.FirstOrDefault(c => !c.sacrificePart);
			if (first == null || cmb.sacrificePart)
			{
				return info;
			}
			if (first.cmbLock)
			{
				info.PackStatus = PackErrorCode.ADD_CMB_TO_LOCKED_PACK;
			}
			else if (cmb.cmbLock)
			{
				info.PackStatus = PackErrorCode.ADD_LOCK_CMB_TO_PACK;
			}
			else if (first.slicerType == SlicerType.CMB_IS_ADAPTIVE || cmb.slicerType == SlicerType.CMB_IS_ADAPTIVE)
			{
				info.PackStatus = (first.slicerType == cmb.slicerType)
					? PackErrorCode.SLICER_STYLES_BOTH_ADAPTIVE : PackErrorCode.SLICER_STYLE_INCOMPATIBLE;
				Mismatch(info, info.PackStatus, first.slicerType.ToString(), cmb.slicerType.ToString());
			}
			else if (Math.Abs(first.sliceHeight - cmb.sliceHeight) > Tolerance)
			{
				Mismatch(info, PackErrorCode.LAYER_THICKNESS_INCOMPATIBLE,
					first.sliceHeight.ToString("R", CultureInfo.InvariantCulture),
					cmb.sliceHeight.ToString("R", CultureInfo.InvariantCulture));
			}
			else if (!SameText(first.partMaterial, cmb.partMaterial))
			{
				Mismatch(info, PackErrorCode.MATERIAL_INCOMPATIBLE, first.partMaterial.ToString(), cmb.partMaterial.ToString());
			}
			else if (!SameText(first.supportMaterial, cmb.supportMaterial))
			{
				Mismatch(info, PackErrorCode.SUPPORT_MATERIAL_INCOMPATIBLE, first.supportMaterial.ToString(), cmb.supportMaterial.ToString());
			}
			else if (!SameText(first.partTip, cmb.partTip))
			{
				Mismatch(info, PackErrorCode.PART_TIP_INCOMPATIBLE, first.partTip.ToString(), cmb.partTip.ToString());
			}
			else if (!SameText(first.supportTip, cmb.supportTip))
			{
				Mismatch(info, PackErrorCode.SUPPORT_TIP_INCOMPATIBLE, first.supportTip.ToString(), cmb.supportTip.ToString());
			}
			else if (!SameText(first.buildMode, cmb.buildMode))
			{
				Mismatch(info, PackErrorCode.BUILD_LMODE_INCOMPATIBLE, first.buildMode.ToString(), cmb.buildMode.ToString());
			}
			else if (IsDraft(first) != IsDraft(cmb))
			{
				Mismatch(info, PackErrorCode.BUILD_STYLE_INCOMPATIBLE, first.partBuildStyle.ToString(), cmb.partBuildStyle.ToString());
			}
			else if (Math.Abs(first.zShrink - cmb.zShrink) > Tolerance)
			{
				Mismatch(info, PackErrorCode.Z_SHRINK_INCOMPATIBLE,
					first.zShrink.ToString("R", CultureInfo.InvariantCulture),
					cmb.zShrink.ToString("R", CultureInfo.InvariantCulture));
			}
			return info;
		}

		private static void Mismatch(PackCompatInfo info, PackErrorCode code, string pack, string cmb)
		{
			info.PackStatus = code;
			info.CMBPrereq = pack;
			info.CMBActual = cmb;
		}

		private static bool SameText(StringBuilder a, StringBuilder b)
		{
			return String.Equals(a.ToString().Trim(), b.ToString().Trim(), StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsDraft(CmbInfo cmb)
		{
			return cmb.partBuildStyle.ToString().ToLowerInvariant().StartsWith("draft");
		}

		/// <summary>A part is of a prior version when it is older than the connected printer's CMB version.</summary>
		private bool IsPriorVersion(CmbInfo cmb)
		{
			if (_modelerInfo == null || _modelerInfo.ControllerCMBVersion.Length == 0)
			{
				return false;
			}
			return cmb.majorVersion < _modelerInfo.CMBMajorVersion
				|| (cmb.majorVersion == _modelerInfo.CMBMajorVersion && cmb.minorVersion < _modelerInfo.CMBMinorVersion);
		}

		#endregion

		#region placing parts

		private static Box BoxOf(double[,] b)
		{
			return new Box(b[0, 0], b[0, 1], b[1, 0], b[1, 1]);
		}

		private static void SetBox(CmbInfo cmb, Box b)
		{
			double[,] box = new double[2, 3];
			box[0, 0] = b.X0;
			box[0, 1] = b.Y0;
			box[1, 0] = b.X1;
			box[1, 1] = b.Y1;
			box[0, 2] = cmb.boundingBox[0, 2];
			box[1, 2] = cmb.boundingBox[1, 2];
			cmb.boundingBox = box;
			UpdateShift(cmb);
		}

		/// <summary>shiftContours: how far the part stands from where its file put it (turned about its centre).</summary>
		private static void UpdateShift(CmbInfo cmb)
		{
			Box now = BoxOf(cmb.boundingBox);
			Box was = BoxOf(cmb.footprintBbox);
			cmb.shiftContours = new PointF((float)((now.X0 + now.X1 - was.X0 - was.X1) / 2),
										   (float)((now.Y0 + now.Y1 - was.Y0 - was.Y1) / 2));
		}

		private static bool Moved(CmbInfo cmb)
		{
			return Math.Abs(cmb.shiftContours.X) > Tolerance || Math.Abs(cmb.shiftContours.Y) > Tolerance
				|| Math.Abs(cmb.rotateAngle) > Tolerance;
		}

		/// <summary>
		/// Turns the part to angle degrees (counter-clockwise) from the way its file has it, about
		/// its centre: the box takes the turned size and the outlines are turned with it.
		/// </summary>
		private static void SetRotation(CmbInfo cmb, double angle)
		{
			Box orig = BoxOf(cmb.footprintBbox);
			double cx = (orig.X0 + orig.X1) / 2, cy = (orig.Y0 + orig.Y1) / 2;
			double rad = angle * Math.PI / 180.0, cos = Math.Cos(rad), sin = Math.Sin(rad);
			double hw = (Math.Abs(orig.W * cos) + Math.Abs(orig.H * sin)) / 2;
			double hh = (Math.Abs(orig.W * sin) + Math.Abs(orig.H * cos)) / 2;

			List<PointF[]> contours = cmb.contourList;
			if (contours.Count == 0)
			{
				contours = new List<PointF[]>();
				contours.Add(new PointF[] {
					new PointF((float)orig.X0, (float)orig.Y0), new PointF((float)orig.X1, (float)orig.Y0),
					new PointF((float)orig.X1, (float)orig.Y1), new PointF((float)orig.X0, (float)orig.Y1) });
			}
			cmb.rotatedContourList = new List<PointF[]>();
			foreach (PointF[] contour in contours)
			{
				PointF[] turned = new PointF[contour.Length];
				for (int i = 0; i < contour.Length; i++)
				{
					double dx = contour[i].X - cx, dy = contour[i].Y - cy;
					turned[i] = new PointF((float)(dx * cos - dy * sin + hw), (float)(dx * sin + dy * cos + hh));
				}
				cmb.rotatedContourList.Add(turned);
			}

			Box now = BoxOf(cmb.boundingBox);
			double nx = (now.X0 + now.X1) / 2, ny = (now.Y0 + now.Y1) / 2;
			cmb.rotateAngle = angle;
			SetBox(cmb, new Box(nx - hw, ny - hh, nx + hw, ny + hh));
		}

		private Box Envelope
		{
			get { return new Box(0, 0, _envelopeWidth, _envelopeHeight); }
		}

		private Box Tab
		{
			get { return new Box(_envelopeWidth - _tabWidth, _envelopeHeight, _envelopeWidth, _envelopeHeight + _tabHeight); }
		}

		private static bool Inside(Box b, Box area)
		{
			return b.X0 >= area.X0 - Tolerance && b.Y0 >= area.Y0 - Tolerance
				&& b.X1 <= area.X1 + Tolerance && b.Y1 <= area.Y1 + Tolerance;
		}

		private bool IsTabTower(CmbInfo cmb)
		{
			return cmb.sacrificePart && cmb.towerType == CmbTowerType.cmbIsPurgePart && _tabHeight > 0 && _tabWidth > 0;
		}

		/// <summary>Where a purge tower goes in the tab: centred across it, the tab gutter above its lower edge.</summary>
		private bool TabPlace(CmbInfo cmb, out Box place)
		{
			Box b = BoxOf(cmb.boundingBox);
			Box tab = Tab;
			double x0 = tab.X0 + (tab.W - b.W) / 2, y0 = tab.Y0 + _tabGutter;
			place = new Box(x0, y0, x0 + b.W, y0 + b.H);
			return IsTabTower(cmb) && Inside(place, tab);
		}

		private bool IsFree(Box b, IEnumerable<Box> placed)
		{
			return Inside(b, Envelope) && !placed.Any(p => b.Hits(p, _gutterX, _gutterY));
		}

		/// <summary>The lowest, then leftmost, free place for a w x h part among the placed boxes.</summary>
		private bool FindFreeSpot(double w, double h, List<Box> placed, out Box spot)
		{
			List<double> xs = new List<double> { 0.0 };
			List<double> ys = new List<double> { 0.0 };
			foreach (Box p in placed)
			{
				xs.Add(p.X1 + _gutterX);
				ys.Add(p.Y1 + _gutterY);
			}
			xs.Sort();
			ys.Sort();
			foreach (double y in ys.Distinct())
			{
				foreach (double x in xs.Distinct())
				{
					Box b = new Box(x, y, x + w, y + h);
					if (IsFree(b, placed))
					{
						spot = b;
						return true;
					}
				}
			}
			spot = new Box();
			return false;
		}

		/// <summary>Finds the part a free place (turning it a quarter when packing may), and puts it there.</summary>
		private bool PlaceFree(CmbInfo cmb, List<Box> placed)
		{
			Box b = BoxOf(cmb.boundingBox);
			Box spot;
			if (FindFreeSpot(b.W, b.H, placed, out spot))
			{
				SetBox(cmb, spot);
				return true;
			}
			if (_allowAutoRotate && Math.Abs(b.W - b.H) > Tolerance)
			{
				double angle = cmb.rotateAngle;
				SetRotation(cmb, (angle + 90.0) % 360.0);
				b = BoxOf(cmb.boundingBox);
				if (FindFreeSpot(b.W, b.H, placed, out spot))
				{
					SetBox(cmb, spot);
					return true;
				}
				SetRotation(cmb, angle);
			}
			return false;
		}

		private List<Box> PlacedBoxes(CmbInfo except)
		{
			return _cmbList.Where(c => c != except && !IsTabTower(c)).Select(c => BoxOf(c.boundingBox)).ToList();
		}

		/// <summary>
		/// Gives a new part room: a purge tower goes in the tab; a part stays where its file puts
		/// it when that is free; else it takes the first free place; else, when Shift allows, the
		/// whole pack is repacked with it; else, when the pack is unrestricted, it goes in where its
		/// file puts it (moved inside the envelope if it can be), overlapping.
		/// </summary>
		private PackCompatInfo PlacePart(CmbInfo cmb)
		{
			PackCompatInfo info = new PackCompatInfo();
			Box tabPlace;
			if (TabPlace(cmb, out tabPlace))
			{
				SetBox(cmb, tabPlace);
				return info;
			}
			List<Box> placed = PlacedBoxes(null);
			if (IsFree(BoxOf(cmb.boundingBox), placed) || PlaceFree(cmb, placed))
			{
				return info;
			}
			if (_shift && _cmbList.Count > 0)
			{
				_cmbList.Add(cmb);
				bool packed = autoPackJob();
				_cmbList.Remove(cmb);
				if (packed)
				{
					return info;
				}
			}
			Box b = BoxOf(cmb.boundingBox);
			if (_unrestrictedPack)
			{
				Box env = Envelope;
				double dx = 0, dy = 0;
				if (b.W <= env.W)
				{
					dx = b.X0 < 0 ? -b.X0 : (b.X1 > env.X1 ? env.X1 - b.X1 : 0);
				}
				if (b.H <= env.H)
				{
					dy = b.Y0 < 0 ? -b.Y0 : (b.Y1 > env.Y1 ? env.Y1 - b.Y1 : 0);
				}
				SetBox(cmb, b.Offset(dx, dy));
				return info;
			}
			info.PackStatus = cmb.hasVarWidth ? PackErrorCode.OVERLAPS_PACKING_VARIABLE_WIDTH : PackErrorCode.OVERLAPS_PACKING_AREA;
			info.CMBMismatch = b.W > _envelopeWidth + Tolerance || b.H > _envelopeHeight + Tolerance;
			info.CmbXSize = b.W;
			info.CmbYSize = b.H;
			return info;
		}

		/// <summary>
		/// Repacks every part from the lower left corner, biggest first, with the gutters between
		/// them (a purge tower goes in the tab), then centres the pack when packAtCenter asked for
		/// it. Returns false, leaving the parts where they were, when they don't all fit.
		/// </summary>
		public bool autoPackJob()
		{
			List<double[,]> boxes = _cmbList.Select(c => c.boundingBox).ToList();
			List<double> angles = _cmbList.Select(c => c.rotateAngle).ToList();
			List<Box> placed = new List<Box>();
			bool allFit = true;
			foreach (CmbInfo cmb in _cmbList.OrderByDescending(c => BoxOf(c.boundingBox).W * BoxOf(c.boundingBox).H).ToList())
			{
				Box tabPlace;
				if (TabPlace(cmb, out tabPlace))
				{
					SetBox(cmb, tabPlace);
					continue;
				}
				if (!PlaceFree(cmb, placed))
				{
					allFit = false;
					break;
				}
				placed.Add(BoxOf(cmb.boundingBox));
			}
			if (!allFit)
			{
				for (int i = 0; i < _cmbList.Count; i++)
				{
					if (_cmbList[i].rotateAngle != angles[i])
					{
						SetRotation(_cmbList[i], angles[i]);
					}
					_cmbList[i].boundingBox = boxes[i];
					UpdateShift(_cmbList[i]);
				}
				return false;
			}
			if (_packAtCenter)
			{
				autoCenterJob();
			}
			resetListPck();
			return true;
		}

		/// <summary>Moves the parts together so that the pack stands in the middle of the envelope.</summary>
		public void autoCenterJob()
		{
			List<CmbInfo> parts = _cmbList.Where(c => !IsTabTower(c)).ToList();
			if (parts.Count == 0)
			{
				return;
			}
			double x0 = parts.Min(c => c.boundingBox[0, 0]), x1 = parts.Max(c => c.boundingBox[1, 0]);
			double y0 = parts.Min(c => c.boundingBox[0, 1]), y1 = parts.Max(c => c.boundingBox[1, 1]);
			double dx = (_envelopeWidth - (x1 - x0)) / 2 - x0;
			double dy = (_envelopeHeight - (y1 - y0)) / 2 - y0;
			foreach (CmbInfo cmb in parts)
			{
				SetBox(cmb, BoxOf(cmb.boundingBox).Offset(dx, dy));
			}
			resetListPck();
		}

		/// <summary>
		/// Turns the part by degrees (counter-clockwise; clockwise is negative) about its centre,
		/// moving it back inside the envelope if the turn took it out. False, with the part as it
		/// was, when the turned part can't fit the envelope.
		/// </summary>
		public bool doRotateModel(string modelNumber, double degrees)
		{
			int index = GetPartIndexInCmbList(modelNumber);
			if (index < 0)
			{
				return false;
			}
			CmbInfo cmb = _cmbList[index];
			double oldAngle = cmb.rotateAngle;
			double[,] oldBox = cmb.boundingBox;
			double angle = (oldAngle + degrees) % 360.0;
			if (angle < 0)
			{
				angle += 360.0;
			}
			SetRotation(cmb, angle);
			Box b = BoxOf(cmb.boundingBox);
			Box env = Envelope;
			if (b.W > env.W + Tolerance || b.H > env.H + Tolerance)
			{
				SetRotation(cmb, oldAngle);
				cmb.boundingBox = oldBox;
				UpdateShift(cmb);
				return false;
			}
			double dx = b.X0 < 0 ? -b.X0 : (b.X1 > env.X1 ? env.X1 - b.X1 : 0);
			double dy = b.Y0 < 0 ? -b.Y0 : (b.Y1 > env.Y1 ? env.Y1 - b.Y1 : 0);
			SetBox(cmb, b.Offset(dx, dy));
			resetListPck();
			return true;
		}

		/// <summary>
		/// Marks each part that overlaps another or stands outside the envelope (a purge tower may
		/// stand in the tab). Returns the index of the first such part, -1 when there is none.
		/// </summary>
		public int partsOverlap()
		{
			int first = -1;
			Box env = Envelope;
			for (int i = 0; i < _cmbList.Count; i++)
			{
				CmbInfo cmb = _cmbList[i];
				Box b = BoxOf(cmb.boundingBox);
				bool overlap = !(Inside(b, env) || (IsTabTower(cmb) && Inside(b, Tab)));
				for (int j = 0; j < _cmbList.Count && !overlap; j++)
				{
					overlap = j != i && b.Hits(BoxOf(_cmbList[j].boundingBox), 0, 0);
				}
				cmb.overlap = overlap;
				if (overlap && first < 0)
				{
					first = i;
				}
			}
			return first;
		}

		#endregion

		#region checks, saving and sending

		/// <summary>
		/// Whether a CMB file (a saved or merged pack) lies on the printer's tray: the side it
		/// leaves it by, or OUTSIDE_ENVELOPE when it is bigger than the tray; its size goes with it.
		/// </summary>
		public PackCompatInfo envelopeCheck(CmbInfo cmb)
		{
			PackCompatInfo info = new PackCompatInfo();
			if (cmb.infoStatus == CmbInfoStatus.FileNotFound)
			{
				info.PackStatus = PackErrorCode.MISSING_CMB;
				return info;
			}
			if (cmb.infoStatus != CmbInfoStatus.Success)
			{
				info.PackStatus = PackErrorCode.NO_CMB_FILE_OPEN;
				return info;
			}
			Box b = BoxOf(cmb.boundingBox);
			double top = _envelopeHeight + _tabHeight;
			info.CmbXSize = b.W;
			info.CmbYSize = b.H;
			if (b.W > _envelopeWidth + Tolerance || b.H > top + Tolerance)
			{
				info.PackStatus = PackErrorCode.OUTSIDE_ENVELOPE;
			}
			else if (b.X0 < -Tolerance)
			{
				info.PackStatus = PackErrorCode.LEFT_OF_ENVELOPE;
			}
			else if (b.X1 > _envelopeWidth + Tolerance)
			{
				info.PackStatus = PackErrorCode.RIGHT_OF_ENVELOPE;
			}
			else if (b.Y0 < -Tolerance)
			{
				info.PackStatus = PackErrorCode.BELOW_ENVELOPE;
			}
			else if (b.Y1 > top + Tolerance)
			{
				info.PackStatus = PackErrorCode.ABOVE_ENVELOPE;
			}
			info.CMBMismatch = info.PackStatus != PackErrorCode.NO_ERROR;
			return info;
		}

		/// <summary>
		/// Whether the printer has the pack's model material loaded. A printer that reports no
		/// material is not held against the pack.
		/// </summary>
		public PackCompatInfo isPackMaterialOK()
		{
			PackCompatInfo info = new PackCompatInfo();
			CmbInfo first = _cmbList.FirstOrDefault(c => !c.sacrificePart);
			string loaded = _modelerInfo != null ? _modelerInfo.ModelMaterialName : null;
			if (first == null || String.IsNullOrEmpty(loaded))
			{
				return info;
			}
			if (!String.Equals(loaded.Trim(), first.partMaterial.ToString().Trim(), StringComparison.OrdinalIgnoreCase))
			{
				info.PackStatus = PackErrorCode.PRODUCT_TYPE_MATERIAL_INCOMPATIBLE;
				info.ModelerPrereq = loaded;
				info.CMBActual = first.partMaterial.ToString();
			}
			return info;
		}

		/// <summary>
		/// Whether the pack must be merged into a new file before it is sent: it holds more than
		/// one part, or its part no longer stands (centred at firstLocation, tray inches) as its
		/// file has it, or the pack's locking or confidential choice differs from the file's.
		/// </summary>
		public bool isMergeNeeded(PointF firstLocation)
		{
			if (_cmbList.Count != 1)
			{
				return true;
			}
			CmbInfo cmb = _cmbList[0];
			Box was = BoxOf(cmb.footprintBbox);
			return Math.Abs(firstLocation.X - (was.X0 + was.X1) / 2) > 0.001
				|| Math.Abs(firstLocation.Y - (was.Y0 + was.Y1) / 2) > 0.001
				|| Math.Abs(cmb.rotateAngle) > Tolerance
				|| cmb.cmbLock != _cmbLockFlag
				|| (_confidentialByPack && !cmb.confidential);
		}

		/// <summary>
		/// The file the printer gets: the one part's own file, or (merge needed) a new file named
		/// after the pack in the engines' temporary directory, for savePackFile to write. The
		/// comment is the one the merged file will carry.
		/// </summary>
		public string findJobName(bool mergeNeeded, string comment)
		{
			if (!mergeNeeded)
			{
				return _cmbList.Count > 0 ? _cmbList[0].fullPath : "";
			}
			StringBuilder tempPath = new StringBuilder(512);
			string name = _packName.Length > 0 ? _packName : "pack";
			Module1.doSpdqCmd(String.Format("tempFilename [file join [set ::tempFileDir] {{{0}.cmb}}]", name),
				tempPath, tempPath.Capacity);
			return tempPath.ToString();
		}

		/// <summary>
		/// Merges the pack into one CMB file at packPath (gzip-compressed when the name ends in
		/// .gz): the parts as they stand on the tray, with the comment and the pack's locking and
		/// confidential choices; the tower is left out when asked or when the packing control no
		/// longer uses one. The parts' files must not have changed since they were packed. Parts
		/// newer than upperCMBVersion ("major.minor"; "" for no limit) are written as that version.
		/// mergeOrdersByMode puts parts of the same build mode together. The pack picture is not
		/// kept: the CMB header holds no image. estimateOnly keeps the estimates and deletes the file.
		/// </summary>
		public PackErrorCode savePackFile(string packPath, string comment, bool estimateOnly, bool excludeSacTower,
										  bool mergeOrdersByMode, Bitmap packImage, string upperCMBVersion)
		{
			bool useTower = true;
			if (_sacPartParams != null)
			{
				bool fullHeight = false;
				double towerHeight = 0;
				_sacPartParams(ref useTower, ref towerHeight, ref fullHeight);
			}
			List<CmbInfo> parts = _cmbList.Where(c => !(c.sacrificePart && (excludeSacTower || !useTower))).ToList();
			if (parts.Count == 0)
			{
				return PackErrorCode.NO_CMB_FILE_OPEN;
			}
			foreach (CmbInfo cmb in parts)
			{
				if (!File.Exists(cmb.fullPath))
				{
					return PackErrorCode.MISSING_CMB;
				}
				if (File.GetLastWriteTime(cmb.fullPath) != cmb.lastWriteTime)
				{
					return PackErrorCode.FILE_MOD_TIME_WRONG;
				}
			}
			if (mergeOrdersByMode)
			{
				parts = parts.OrderBy(c => c.buildMode.ToString(), StringComparer.OrdinalIgnoreCase).ToList();
			}

			CmbInfo top = parts.OrderByDescending(c => c.majorVersion).ThenByDescending(c => c.minorVersion).First();
			string version = String.Format("{0}.{1}", top.majorVersion, top.minorVersion);
			if (upperCMBVersion != null && upperCMBVersion.Split('.').Length == 2 && CompareVersions(version, upperCMBVersion) > 0)
			{
				version = upperCMBVersion;
			}
			if (parts.Any(c => c.hasVarWidth) && CompareVersions(version, VariableWidthCmbVersion) < 0)
			{
				return PackErrorCode.COMPATIBLE_VERSION_TOO_OLD;
			}

			string text = MergedHeader(parts, comment, version);
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				using (FileStream fs = File.Create(packPath))
				{
					if (packPath.EndsWith(".gz", StringComparison.OrdinalIgnoreCase))
					{
						using (GZipStream gz = new GZipStream(fs, CompressionMode.Compress))
						{
							gz.Write(bytes, 0, bytes.Length);
						}
					}
					else
					{
						fs.Write(bytes, 0, bytes.Length);
					}
				}
			}
			catch (Exception ex)
			{
				if (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
				{
					return PackErrorCode.NO_CMB_FILE_OPEN;
				}
				throw;
			}

			_mergedBuildTime = parts.Sum(c => c.timeEstimate);
			_mergedPartVolume = parts.Sum(c => c.partVolume);
			_mergedSupportVolume = parts.Sum(c => c.supportVolume);
			if (estimateOnly)
			{
				File.Delete(packPath);
			}
			return PackErrorCode.NO_ERROR;
		}

		/// <summary>The merged pack in the CMB header format the engine reads (one "key {value}" a line).</summary>
		private string MergedHeader(List<CmbInfo> parts, string comment, string version)
		{
			CmbInfo first = parts[0];
			bool locked = _cmbLockFlag;
			string[] v = version.Split('.');
			StringBuilder b = new StringBuilder();
			b.Append("# CMB pack merged by the packing control\n");
			b.AppendFormat("majorVersion {0}\nminorVersion {1}\n", v[0], v[1]);
			Key(b, "packString", parts.Count.ToString("D4"));
			Key(b, "comment", cmbUtil.CmbCheckCommentSize(comment));
			Key(b, "machineType", first.machineType);
			Key(b, "partMaterial", first.partMaterial);
			Key(b, "partTip", first.partTip);
			Key(b, "partTipLabel", first.partTipLabel);
			Key(b, "supportMaterial", first.supportMaterial);
			Key(b, "supportTip", first.supportTip);
			Key(b, "supportTipLabel", first.supportTipLabel);
			Key(b, "buildVersion", first.buildVersion);
			Key(b, "buildMode", first.buildMode);
			Key(b, "partBuildStyle", first.partBuildStyle);
			Key(b, "guid", Guid.NewGuid().ToString());
			Key(b, "color", first.color);
			Key(b, "userName", Environment.UserName);
			Key(b, "ctrlrVersion", locked && _modelerInfo != null ? _modelerInfo.CtrlrSWVersion : first.ctrlrVersion.ToString());
			Key(b, "mdlrSerialNum", locked && _modelerInfo != null ? _modelerInfo.ModelerSerialNumber : first.mdlrSerialNum.ToString());
			SetConfidentialFlagUsingCMB();
			b.AppendFormat(CultureInfo.InvariantCulture, "sliceHeight {0:R}\nslicerType {1}\nconfidential {2}\ncmbLock {3}\nhasVarWidth {4}\n",
				first.sliceHeight, (int)first.slicerType, (_confidentialByPack || _confidentialByCMB) ? 1 : 0,
				locked ? 1 : 0, parts.Any(c => c.hasVarWidth) ? 1 : 0);
			b.AppendFormat(CultureInfo.InvariantCulture, "timeEstimate {0:F1}\npartVolume {1:R}\nsupportVolume {2:R}\ntowerType 0\nnumLayers {3}\n",
				parts.Sum(c => c.timeEstimate), parts.Sum(c => c.partVolume), parts.Sum(c => c.supportVolume),
				parts.Max(c => c.numLayers));
			// The closing brace is appended on its own: "}}" right after a format spec reads as part of it.
			b.AppendFormat(CultureInfo.InvariantCulture, "boundingBox {{{0:R} {1:R} {2:R} {3:R} {4:R} {5:R}",
				parts.Min(c => c.boundingBox[0, 0]), parts.Min(c => c.boundingBox[0, 1]), parts.Min(c => c.boundingBox[0, 2]),
				parts.Max(c => c.boundingBox[1, 0]), parts.Max(c => c.boundingBox[1, 1]), parts.Max(c => c.boundingBox[1, 2])).Append("}\n");
			foreach (CmbInfo cmb in parts)
			{
				foreach (PointF[] contour in cmb.rotatedContourList)
				{
					b.Append("contour {");
					for (int i = 0; i < contour.Length; i++)
					{
						b.AppendFormat(CultureInfo.InvariantCulture, "{0}{1:R} {2:R}", i > 0 ? " " : "",
							contour[i].X + cmb.boundingBox[0, 0], contour[i].Y + cmb.boundingBox[0, 1]);
					}
					b.Append("}\n");
				}
			}
			b.AppendFormat(CultureInfo.InvariantCulture, "xShrink {0:R}\nyShrink {1:R}\nzShrink {2:R}\nxShift {3:R}\nyShift {4:R}\nzShift {5:R}\n",
				first.xShrink, first.yShrink, first.zShrink, first.xShift, first.yShift, first.zShift);
			return b.ToString();
		}

		private static void Key(StringBuilder b, string key, object value)
		{
			string text = value == null ? "" : value.ToString().Replace("\r", " ").Replace("\n", " ").Replace("{", "(").Replace("}", ")");
			b.Append(key).Append(" {").Append(text).Append("}\n");
		}

		/// <summary>
		/// Sends the job file to the printer at modelerIP (the engine's sendFileCMB), named after
		/// the pack and owned by the user. deleteTempJob removes the file afterwards when it is a
		/// merged file and not one of the pack's parts.
		/// </summary>
		public PackCompatInfo sendToModeler(bool deleteTempJob, string jobName, string modelerIP)
		{
			PackCompatInfo info = new PackCompatInfo();
			if (String.IsNullOrEmpty(jobName) || !File.Exists(jobName))
			{
				info.PackStatus = PackErrorCode.MISSING_CMB;
				return info;
			}
			string packName = _packName.Length > 0 ? _packName : Path.GetFileNameWithoutExtension(jobName);
			StringBuilder reply = new StringBuilder(512);
			Module1.doSpdqCmd(String.Format("sendFileCMB {0} {{{1}}} {{{2}}} {{{3}}}", modelerIP, jobName, Environment.UserName, packName),
				reply, reply.Capacity);
			string answer = reply.ToString();
			if (answer.StartsWith("error", StringComparison.OrdinalIgnoreCase))
			{
				info.PackStatus = answer.IndexOf("Unable to establish connection", StringComparison.OrdinalIgnoreCase) >= 0
					? PackErrorCode.SEND_REJECTED : PackErrorCode.SEND_FAILED;
			}
			if (deleteTempJob && !isPartPacked(jobName))
			{
				File.Delete(jobName);
			}
			return info;
		}

		/// <summary>Compares "major.minor" versions; an unreadable one counts as the lowest.</summary>
		private static int CompareVersions(string a, string b)
		{
			Version va, vb;
			bool okA = Version.TryParse(a ?? "", out va), okB = Version.TryParse(b ?? "", out vb);
			if (!okA || !okB)
			{
				return okA.CompareTo(okB);
			}
			return va.CompareTo(vb);
		}

		#endregion
	}
}
