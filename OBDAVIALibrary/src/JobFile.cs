/*
 * Holds one job file's metadata as a CSLA child business object: build settings, material and tip
 * choices, slice and volume figures, the part's bounding box, and the CMB file info entries tied
 * to it. Instances come either from NewJobFile, which goes through the data portal to the private
 * parameterless constructor, or from GetJobFile, which fills every field from the current row of a
 * SafeDataReader. Insert writes the row through JobFileDB, copies the job file ID onto each CMB
 * entry, saves that list and marks the object old. GetUploadedFilename maps a job file to its
 * location under the configured file store.
 */
using Csla;
using Csla.Data;
using OBDAVIA.Library.Data;
using OBDAVIA.Library.Resources;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace OBDAVIA.Library
{
    [Serializable]
    public class JobFile : BusinessBase<JobFile>
    {
        #region Member Variables Private
        private int jobFileID;
        private string filename;
        private string fileType;
        private bool uploaded;
        private string packString;
        private string comment;
        private string machineType;
        private string buildMode;
        private string partMaterial;
        private string partTip;
        private string supportMaterial;
        private string supportTip;
        private double sliceHeight;
        private double timeEstimate;
        private double partVolume;
        private double supportVolume;
        private double minX;
        private double minY;
        private double minZ;
        private double maxX;
        private double maxY;
        private double maxZ;
        private int numberOfLayers;
        private DateTime created;

        private CmbFileInfoList cmbFileInfoList;
        #endregion

        #region Properties

        /// <summary>
        /// CSLA takes this as the object's identity value; for a new object it stays 0 until
        /// something assigns JobFileID.
        /// </summary>
        protected override object GetIdValue()
        {
            return jobFileID;
        }

        public int JobFileID
        {
            get { return jobFileID; }
            set { jobFileID = value; }
        }

        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        public string FileType
        {
            get { return fileType; }
            set { fileType = value; }
        }

        public bool Uploaded
        {
            get { return uploaded; }
            set { uploaded = value; }
        }

        /// <summary>
        /// Instance form of the static overload below, using this object's ID and file name.
        /// </summary>
        public string GetUploadedFilename(bool create)
        {
            return JobFile.GetUploadedFilename(this.JobFileID, this.Filename, create);
        }

        /// <summary>
        /// Builds FileStore, then a folder named after the ID, then the bare file name. With create
        /// true, the store root and then the per-job folder are made if missing, root first because
        /// the job folder sits inside it; with create false the path is only computed and may not
        /// exist on disk.
        /// </summary>
        public static string GetUploadedFilename(int jobFileID, string fileName, bool create)
        {
            string path = AdminCache.AdminSettings.FileStore;

            // check for existence of root directory for orginal file
            if (create && Directory.Exists(path) == false)
            {
                Directory.CreateDirectory(path);
            }

            // Zero-padding to ten digits gives every job folder the same width, so ID 42 becomes
            // 0000000042.
            path += "\\" + jobFileID.ToString("D10");

            // check for existence of job file directory
            if (create && Directory.Exists(path) == false)
            {
                Directory.CreateDirectory(path);
            }

            // Path.GetFileName drops any directory part the stored name carries, so only its last
            // segment lands in the job folder.
            return path + "\\" + Path.GetFileName(fileName);  // full name of file that has been uploaded to tool server
        }

        public void MarkForUpload()
        {
        }

        public string PackString
        {
            get { return packString; }
            set { packString = value; }
        }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        public string MachineType
        {
            get { return machineType; }
            set { machineType = value; }
        }

        public string BuildMode
        {
            get { return buildMode; }
            set { buildMode = value; }
        }

        public string PartMaterial
        {
            get { return partMaterial; }
            set { partMaterial = value; }
        }

        public string PartTip
        {
            get { return partTip; }
            set { partTip = value; }
        }

        public string SupportMaterial
        {
            get { return supportMaterial; }
            set { supportMaterial = value; }
        }

        public string SupportTip
        {
            get { return supportTip; }
            set { supportTip = value; }
        }

        public double SliceHeight
        {
            get { return sliceHeight; }
            set { sliceHeight = value; }
        }

        public double TimeEstimate
        {
            get { return timeEstimate; }
            set { timeEstimate = value; }
        }

        /// <summary>
        /// Computed once from TimeEstimate, taken as seconds, and cached in buildTime; while the
        /// cache is non-zero, later changes to TimeEstimate are not reflected. A zero or negative
        /// estimate leaves the result at TimeSpan.Zero and is checked again on the next read.
        /// </summary>
        public TimeSpan BuildTime
        {
            get 
            {
                if (buildTime == TimeSpan.Zero && this.TimeEstimate > 0)
                {
                    // round up to nearest minute
                    double timeEstimateSecs = this.TimeEstimate;
                    // Any partial minute rounds up: 125 s has remainder 5, so 125 + 60 - 5 = 180 s
                    // (3 min); 120 s has remainder 0 and stays 2 min. A fractional value such as
                    // 125.5 also reaches 180.
                    if (this.TimeEstimate % 60 > 0)
                    {
                        timeEstimateSecs = this.TimeEstimate + 60 - (this.TimeEstimate % 60);
                    }

                    // After rounding, a positive remainder always yields a whole multiple of 60,
                    // so the int cast loses nothing in that case.
                    buildTime = new TimeSpan(0, 0, (int)timeEstimateSecs); 
                }
                return buildTime; 
            }
        }

        public double PartVolume
        {
            get { return partVolume; }
            set { partVolume = value; }
        }

        public double SupportVolume
        {
            get { return supportVolume; }
            set { supportVolume = value; }
        }

        public double MinX
        {
            get { return minX; }
            set { minX = value; }
        }

        public double MinY
        {
            get { return minY; }
            set { minY = value; }
        }

        public double MinZ
        {
            get { return minZ; }
            set { minZ = value; }
        }

        public double MaxX
        {
            get { return maxX; }
            set { maxX = value; }
        }

        public double MaxY
        {
            get { return maxY; }
            set { maxY = value; }
        }

        public double MaxZ
        {
            get { return maxZ; }
            set { maxZ = value; }
        }

        public int NumberOfLayers
        {
            get { return numberOfLayers; }
            set { numberOfLayers = value; }
        }

        public DateTime Created
        {
            get { return created; }
            set { created = value; }
        }

        /// <summary>
        /// Exposes the eight-byte timestamp buffer declared below; the reader constructor does not
        /// fill it, so it changes only through this setter.
        /// </summary>
        public byte[] LastModified
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        /// <summary>
        /// Queries the CMB list anew on every read, unlike AssociatedCmbFileInfoList, which returns
        /// the list loaded when the object was constructed.
        /// </summary>
        public CmbFileInfoList AssociatedCmbFileInfoListFromDB
        {
            get 
            {
                return CmbFileInfoList.GetCmbInfoList(this.JobFileID);
            }
        }

        public CmbFileInfoList AssociatedCmbFileInfoList
        {
            get { return cmbFileInfoList; }
        }

        #endregion


        #region Factory Methods
        /// <summary>
        /// The data portal builds the object with the private parameterless constructor and then
        /// calls DataPortal_Create.
        /// </summary>
        public static JobFile NewJobFile()
        {
            return DataPortal.Create<JobFile>();
        }

        /// <summary>
        /// Bypasses the data portal: the caller supplies the ID and a reader already positioned on
        /// this job file's row.
        /// </summary>
        public static JobFile GetJobFile(int id, SafeDataReader dr)
        {
            return new JobFile(id, dr);
        }

        /// <summary>
        /// Only objects with unsaved changes are written; a clean one returns without touching the
        /// CMB list.
        /// </summary>
        internal void Insert()
        {
            if (!base.IsDirty)
            {
                return;
            }

            // The row is written before the CMB entries are stamped, so they pick up whatever
            // JobFileID this object holds once AddJobFile returns.
            JobFileDB.AddJobFile(this);

            foreach (CmbFileInfo cmbFileInfo in cmbFileInfoList)
            {
                cmbFileInfo.JobFileID = this.JobFileID;
            }

            // The CMB list is saved only after each entry carries the parent ID; MarkOld then
            // clears the new and dirty flags, so a repeated Insert call returns early.
            cmbFileInfoList.Save();
            this.MarkOld();
        }
        #endregion

        #region SQL Server Timestamp
        /// <summary>
        /// Eight bytes matches the size of a SQL Server timestamp (rowversion) value.
        /// </summary>
        private byte[] timestamp = new byte[8];
        #endregion

        #region Private Constructors

        /// <summary>
        /// MarkAsChild means the object is saved through its parent rather than on its own.
        /// </summary>
        private JobFile()
        {
            base.MarkAsChild();
            // jobFileID still holds its default here, so the list is fetched for ID 0; Insert
            // later writes the real ID onto each entry.
            cmbFileInfoList = CmbFileInfoList.GetCmbInfoList(this.jobFileID);
        }

        /// <summary>
        /// Reads each field by column name; the part, support and creation columns carry a JobFile
        /// prefix in the result set. SafeDataReader returns empty strings, zeros or default values
        /// in place of database nulls.
        /// </summary>
        private JobFile(int jobFileID, SafeDataReader dr) // used when reading from the database
        {
            base.MarkAsChild();
            this.jobFileID = jobFileID;
            this.filename = dr.GetString("FileName");
            this.fileType = dr.GetString("FileType");
            this.uploaded = dr.GetBoolean("Uploaded");
            this.packString = dr.GetString("PackString");
            this.comment = dr.GetString("Comment");
            this.machineType = dr.GetString("MachineType");
            this.buildMode = dr.GetString("BuildMode");
            this.partMaterial = dr.GetString("JobFilePartMaterial");
            this.partTip = dr.GetString("JobFilePartTip");
            this.supportMaterial = dr.GetString("JobFileSupportMaterial");
            this.supportTip = dr.GetString("JobFileSupportTip");
            this.sliceHeight = dr.GetDouble("SliceHeight");
            this.timeEstimate = dr.GetDouble("TimeEstimate");
            this.partVolume = dr.GetDouble("PartVolume");
            this.supportVolume = dr.GetDouble("SupportVolume");
            this.minX = dr.GetDouble("MinX");
            this.minY = dr.GetDouble("MinY");
            this.minZ = dr.GetDouble("MinZ");
            this.maxX = dr.GetDouble("MaxX");
            this.maxY = dr.GetDouble("MaxY");
            this.maxZ = dr.GetDouble("MaxZ");
            this.numberOfLayers = dr.GetInt32("NumberOfLayers");
            this.created = dr.GetDateTime("JobFileCreated");

            // The CMB list is loaded per job file, one extra query for every row read.
            cmbFileInfoList = CmbFileInfoList.GetCmbInfoList(this.jobFileID);

            // Flags the object as existing and clean, so Insert skips it unless it is marked dirty
            // afterwards.
            MarkOld();
        }

        /// <summary>
        /// RunLocal makes the data portal run this on the calling side; nothing is initialised, so
        /// every field keeps its default.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // no default values to set
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Cache behind BuildTime; TimeSpan.Zero means not yet computed.
        /// </summary>
        TimeSpan buildTime = TimeSpan.Zero;
        #endregion
    }
}
