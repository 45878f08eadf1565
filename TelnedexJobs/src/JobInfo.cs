using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Telnedex.Jobs {
	/// <summary>
	/// Holds the paths one print job reads and writes, all derived from the job folder and job name
	/// when the object is built.
	/// </summary>
	public class JobInfo {
		#region static properties
		public const string STLTempExtension = ".stlTMP";
		public const string STLExtension = ".stl";
		public const string CMBTempExtension = ".cmbTMP";
		public const string CMBExtension = ".cmb";
		public const string ThumbnailExtension = ".thumb";
		#endregion

		#region properties
		public string JobFolder { get; protected set; }
		public int JobNumber {get;protected set;}
		public string JobName {get;protected set;}
		public string JobNameBase { get; protected set; }
		public string STLFilename { get; protected set; }
		public string STLTempFilename { get; protected set; }
		public string CMBTempFilenameTarget { get; protected set; }
		public string CMBFilenameActual { get; protected set; }
		public string CMBTempFilenameActual { get; protected set; }
		public string CMBThumbnailFilename {get;protected set;}
		public int NumLayers { get; protected set; }
		// Kept in an object field so that the class loads where WPF is absent (Mono); only the
		// property itself needs PresentationCore.
		public System.Windows.Media.Imaging.BitmapSource Image { get { return (BitmapSource)image; } set { image = value; } }
		private object image;
		#endregion

		#region constructor
		public JobInfo(string jobFolder, int jobNumber, string jobName, string jobNameBase) {
			// input
			this.JobFolder = jobFolder;
			this.JobNumber = jobNumber;
			this.JobName = jobName;
			this.JobNameBase = jobNameBase;

			// output 
			STLFilename = Path.Combine(jobFolder, jobName + JobInfo.STLExtension);  // final name for the .STL file to be saved (after rotation)
			// Same base name as STLFilename, only the extension differs, so the temp and final
			// model files sit side by side in the job folder.
			STLTempFilename = Path.Combine(jobFolder, jobName + JobInfo.STLTempExtension); // pre-rotation .STL file is saved here - STLTemp file can not exist after a job is done
			// Replace swaps every occurrence of ".stl", not just the suffix, so a folder or job
			// name containing ".stl" also gets rewritten in these derived paths.
			CMBTempFilenameTarget = STLFilename.Replace(JobInfo.STLExtension, JobInfo.CMBTempExtension); // target cmb to write after job is done.  
			CMBFilenameActual = STLFilename.Replace(JobInfo.STLExtension, JobInfo.CMBExtension); // if target cmb exists (no other file extension params passed to Trebuchet ::SendFile, Trebuchet will load the target cmb anyway.
			CMBTempFilenameActual = STLFilename.Replace(JobInfo.STLExtension, JobInfo.CMBTempExtension);  // if target cmb exists and another extension other than .cmb is passed to trebuchet::SendFile, Trebuchet will load the "actual" filename
			// Thumbnail name stacks both suffixes, e.g. "part1.stl" becomes "part1.cmbTMP.thumb",
			// so it follows the temp fabrication file.
			CMBThumbnailFilename = STLFilename.Replace(JobInfo.STLExtension, JobInfo.CMBTempExtension + JobInfo.ThumbnailExtension);
		} 
		#endregion
	}
}
