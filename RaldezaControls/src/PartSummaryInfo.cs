/*
 * Holds the summary of one part build as plain get/set state: file paths, printer, interior and
 * support choices, size, scale, material volumes, layer resolution, estimated time, completion
 * date and application version. Persistence goes through ISerializable: GetObjectData writes named
 * keys, and the protected constructor reads the same keys back, so the two must stay in step.
 * DumpDataForPUD flattens the values into one pipe-delimited line, and PrintDebug writes a
 * readable dump to the debug output. The three Internal strings and the instance ID are not
 * serialized, so a deserialized object has them null and zero.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Reflection;
using System.Text;
using System.Globalization;
using commonnet;

namespace RaldezaControls
{
	/// <summary>
	/// Contains summary information about a particular part
	/// </summary>
	[Serializable]
	public class PartSummaryInfo: ISerializable
	{
		/// <summary>
		/// Stamped into each new object and written under the Version key; the deserializing
		/// constructor reads it back but does not branch on it.
		/// </summary>
		private static int currentVersion = 1;
		/// <summary>
		/// Process-wide counter that starts at -1, so the first object built gets ID 0, the next
		/// gets 1, and so on; it is never saved, so IDs restart with each run.
		/// </summary>
		private static int _numinst = -1;

		private int _inst;
		private int _nVersion;

		private string _sStl;
		private string _sCmb;
		private string _sModelerType;
		private string _sPartInterior;
		private string _sSupportFill;
		private string _sAppVersion;

		private float _fStlScale;
		/// <summary>
		/// Holds X, Y and Z in that order; PrintDebug, DumpDataForPUD and GetObjectData index
		/// entries 0 to 2, so any array set through StlSize needs at least three elements.
		/// </summary>
		private float[] _fStlSize;
		private double _fModelVol;
		private double _fSupportVol;
		private double _fLayerRes;

		private TimeSpan _tsEstBuildTime;
		private DateTime _date;

		/// <summary>
		/// Kept separately from the strings of the same names and read only by PrintDebug and
		/// DumpDataForPUD; they start null and are never serialized.
		/// </summary>
		private string _sModelerTypeInternal;
		private string _sPartInteriorInternal;
		private string _sSupportFillInternal;

		/// <summary>
		/// Serialization ctor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected PartSummaryInfo(SerializationInfo info, StreamingContext context)
		{
			// Reads exactly the keys GetObjectData writes, and a missing key makes the read throw.
			// _inst is not set here, so every deserialized object reports ID 0 and the static
			// counter is untouched.
			_nVersion = info.GetInt32("Version");

			_sStl = info.GetString("Stl");
			_sCmb = info.GetString("Cmb");

			_sModelerType = info.GetString("Printer");
			_sPartInterior = info.GetString("Interior");
			_sSupportFill = info.GetString("Support");
			_sAppVersion = info.GetString("Ver");

			_fStlScale = info.GetSingle("Scale");
			_fStlSize = new float[3];
			_fStlSize[0] = info.GetSingle("X");
			_fStlSize[1] = info.GetSingle("Y");
			_fStlSize[2] = info.GetSingle("Z");

			_fModelVol = info.GetSingle("ModelV");
			_fSupportVol = info.GetSingle("SupportV");
			_fLayerRes = info.GetSingle("LayerRes");

			// Turns the stored seconds back into a TimeSpan; for example, a stored 5400 becomes 1
			// hour 30 minutes.
			TimeSpan time = TimeSpan.FromSeconds(info.GetDouble("EstTime"));
			_tsEstBuildTime = time;

			DateTime date = info.GetDateTime("Date");
			_date = date;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public PartSummaryInfo()
		{
			_nVersion = currentVersion;
			// inc count, then save for unique ID
			++_numinst;
			_inst = _numinst;

			_sStl = string.Empty;
			_sCmb = string.Empty;

			_sModelerType = string.Empty;
			_tsEstBuildTime = TimeSpan.Zero;
			_sPartInterior = string.Empty;
			_sSupportFill = string.Empty;

			_fStlSize = new float[3];
			_fStlScale = 0.0f;
			_fModelVol = 0.0;
			_fSupportVol = 0.0;
			// Layer resolution defaults to 0.01 until a caller sets LayerRes; the date defaults to
			// the local time of construction.
			_fLayerRes = 0.01;

			DateTime date = System.DateTime.Now;
			_date = date;

			// The version parts of the running program's entry assembly feed the version string
			// built below.
			Version version = Assembly.GetEntryAssembly().GetName().Version;
			int major = version.Major;
			int minor = version.Minor;
			int build = version.Build;
			int varRevision = version.Revision;

			// build the application version string
			System.Resources.ResourceManager resMgr = RaldezaUtil.GetStringResources();
			StringBuilder builder = new StringBuilder(80);
			// The VersionNumber format receives major and minor. The build is appended as .build
			// only when it is positive, followed by a space and the BuildNumber format with the
			// build again. For 2.3.45 this gives the VersionNumber text for 2 and 3, then .45, a
			// space, and the BuildNumber text for 45.
			builder.AppendFormat(resMgr.GetString("VersionNumber"), major, minor);
			if (build > 0)
				builder.AppendFormat(".{0}", build);

			builder.Append(" ");
			builder.AppendFormat(resMgr.GetString("BuildNumber"), build);

			_sAppVersion = builder.ToString();
		}

		#region "Properties"

		/// <summary>
		/// Get/set STL path
		/// </summary>
		public string StlPath
		{
			get { return _sStl; }
			set { _sStl = value; }
		}

		/// <summary>
		/// Get/set CMB path
		/// </summary>
		public string CmbPath
		{
			get { return _sCmb; }
			set { _sCmb = value; }
		}

		/// <summary>
		/// Get/set Modeler type
		/// </summary>
		public string ModelerType
		{
			get { return _sModelerType; }
			set { _sModelerType = value; }
		}

		/// <summary>
		/// Get/set Part interior
		/// </summary>
		public string PartInterior
		{
			get { return _sPartInterior; }
			set { _sPartInterior = value; }
		}

		/// <summary>
		/// Get/set Support fill
		/// </summary>
		public string SupportFill
		{
			get { return _sSupportFill; }
			set { _sSupportFill = value; }
		}

		/// <summary>
		/// Get/set application version
		/// </summary>
		public string AppVersion
		{
			get { return _sAppVersion; }
			set { _sAppVersion = value; }
		}

		/// <summary>
		/// Get/set STL size
		/// </summary>
		public float[] StlSize
		{
			// Returns and stores the array itself, not a copy, so changing an element through the
			// getter changes this object.
			get { return _fStlSize; }
			set { _fStlSize = value; }
		}

		/// <summary>
		/// Get/set STL scale
		/// </summary>
		public float StlScale
		{
			get{ return _fStlScale; }
			set{ _fStlScale = value; }
		}

        /// <summary>
        /// Get/set estimated build time
        /// </summary>
        public TimeSpan EstimatedBuildTime
        {
            get { return _tsEstBuildTime; }
            set { _tsEstBuildTime = value; }
        }

		/// <summary>
		/// Get/set model material volume
		/// </summary>
		public double ModelMatlVolume
		{
			get{ return _fModelVol; }
			set{ _fModelVol = value; }
		}

		/// <summary>
		/// Get/set support material volume
		/// </summary>
		public double SupportMatlVolume
		{
			get{ return _fSupportVol; }
			set{ _fSupportVol = value; }
		}

		/// <summary>
		/// Get/set layer resolution
		/// </summary>
		public double LayerRes
		{
			get{ return _fLayerRes; }
			set{ _fLayerRes = value; }
		}

		/// <summary>
		/// Get/set complete date
		/// </summary>
		public DateTime CompleteDate
		{
			get { return _date; }
			set { _date = value; }
		}


		/// <summary>
		/// Print the contents to the debug window
		/// </summary>
		public void PrintDebug()
		{
			// Output goes through Debug.WriteLine, which is compiled out of builds without DEBUG.
			// Hours include whole days, so 1 day 3 h 5 min prints as 27:5, with minutes not
			// zero-padded. Numbers use the invariant culture, but the date uses the current
			// culture.
			StringWriter  writer = new StringWriter();
			// version info, VERY important
			writer.WriteLine("Part Summary Info.  Object version = {0}", _nVersion );

			 writer.WriteLine("STL path: {0}", _sStl);
			 writer.WriteLine("CMB path: {0}", _sCmb);

			 writer.WriteLine("Printer type: {0}", _sModelerType);
			 writer.WriteLine("Printer type (internal): {0}", _sModelerTypeInternal);
			 writer.WriteLine("STL size: ({0}, {1}, {2})", 
				 Convert.ToString(_fStlSize[0], System.Globalization.CultureInfo.InvariantCulture),
				 Convert.ToString(_fStlSize[1], System.Globalization.CultureInfo.InvariantCulture),
				 Convert.ToString(_fStlSize[2], System.Globalization.CultureInfo.InvariantCulture));
			 writer.WriteLine("STL scale: {0}", Convert.ToString(_fStlScale, System.Globalization.CultureInfo.InvariantCulture));

			int hours = _tsEstBuildTime.Days * 24;
			writer.WriteLine("Estimated build time (HH:MM): {0}:{1}", _tsEstBuildTime.Hours+hours,
				_tsEstBuildTime.Minutes);
			writer.WriteLine("Model material volume: {0}", Convert.ToString(_fModelVol, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteLine("Support material volume: {0}", Convert.ToString(_fSupportVol, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteLine("Layer resolution: {0}", Convert.ToString(_fLayerRes, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteLine("Part interior: {0}", _sPartInterior);
			writer.WriteLine("Support fill: {0}", _sSupportFill);
			writer.WriteLine("Application version: {0}", _sAppVersion);
			writer.WriteLine("Date: {0}", _date.ToString());
			System.Diagnostics.Debug.WriteLine(  writer.ToString() );
		}

		/// <summary>
		/// Get/set Modeler type
		/// </summary>
		public string ModelerTypeInternal
		{
			get { return _sModelerTypeInternal; }
			set { _sModelerTypeInternal = value; }
		}

		/// <summary>
		/// Get/set Part interior
		/// </summary>
		public string PartInteriorInternal
		{
			get { return _sPartInteriorInternal; }
			set { _sPartInteriorInternal = value; }
		}

		/// <summary>
		/// Get/set Support fill
		/// </summary>
		public string SupportFillInternal
		{
			get { return _sSupportFillInternal; }
			set { _sSupportFillInternal = value; }
		}

		/// <summary>
		/// Sequential number assigned by the parameterless constructor; it is 0 for deserialized
		/// objects.
		/// </summary>
		public int ID
		{
			get { return _inst; }
		}


		/// <summary>
		/// Return a summary data, comma-delimited, for logging to PUD
		/// </summary>
		/// <returns></returns>
		public string DumpDataForPUD()
		{
			// Fields are joined with | in the order noted after the return, and numbers use the
			// invariant culture so the line reads the same in any locale. Layer resolution and
			// volumes get three decimals, X, Y and Z get two, and scale gets one to four; for
			// example, 1 gives 1.0 and 1.23456 gives 1.2346.
			StringBuilder builder = new StringBuilder(64);

			builder.AppendFormat("{0}", _nVersion);
			builder.AppendFormat("|{0}", _inst);
			builder.AppendFormat("|{0}", _date.ToString(CultureInfo.InvariantCulture));

			// A null internal string formats as empty, which leaves two adjacent pipes.
			builder.AppendFormat("|{0}", _sModelerTypeInternal);

			int hours = _tsEstBuildTime.Days * 24;
			builder.AppendFormat("|{0}", _fLayerRes.ToString("F3", CultureInfo.InvariantCulture));

			builder.AppendFormat("|{0}", _sPartInteriorInternal);
			builder.AppendFormat("|{0}", _sSupportFillInternal);
			builder.AppendFormat("|{0}", _fStlScale.ToString("0.0###", CultureInfo.InvariantCulture));
			builder.AppendFormat("|{0}", _fStlSize[0].ToString("F2", CultureInfo.InvariantCulture));
			builder.AppendFormat("|{0}", _fStlSize[1].ToString("F2", CultureInfo.InvariantCulture));
			builder.AppendFormat("|{0}", _fStlSize[2].ToString("F2", CultureInfo.InvariantCulture));

			// Writes total hours, then minutes padded to two digits, so 1 day 3 h 5 min becomes
			// 27:05.
			builder.AppendFormat("|{0}:{1}", _tsEstBuildTime.Hours+hours,
				_tsEstBuildTime.Minutes.ToString("D2"));

			builder.AppendFormat("|{0}", _fModelVol.ToString("F3", CultureInfo.InvariantCulture));
			builder.AppendFormat("|{0}", _fSupportVol.ToString("F3", CultureInfo.InvariantCulture));

			return builder.ToString();

			// order is:
            // _nVersion|_inst|_date|_sModelerTypeInternal|_fLayerRes|_sPartInteriorInternal|_sSupportFillInternal|_fStlScale|x|y|z
			//  |time |modelvol | suppvol
		}


		#endregion

		#region "ISerializable members"

		/// <summary>
		/// Writes each persisted field under a fixed key that the protected constructor reads by
		/// the same name, so renaming or dropping a key here breaks reading objects already saved.
		/// The Internal strings and the ID are not written.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Version", _nVersion);

			info.AddValue("Stl", _sStl);
			info.AddValue("Cmb", _sCmb);

			info.AddValue("Printer", _sModelerType);
			info.AddValue("Interior", _sPartInterior);
			info.AddValue("Support", _sSupportFill);
			info.AddValue("Ver", _sAppVersion);

			info.AddValue("Scale", _fStlScale);
			info.AddValue("X", _fStlSize[0]);
			info.AddValue("Y", _fStlSize[1]);
			info.AddValue("Z", _fStlSize[2]);

			info.AddValue("ModelV", _fModelVol);
			info.AddValue("SupportV", _fSupportVol);
			info.AddValue("LayerRes", _fLayerRes);

			// tried saving timeSpan object itself but deserialize would hang. So, save as a double
			info.AddValue("EstTime", _tsEstBuildTime.TotalSeconds);

			info.AddValue("Date", _date);
		}


		#endregion
	}
}
