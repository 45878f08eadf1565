/*
 * Holds one print job as a CSLA editable child object: its loaded fields, change tracking on its
 * editable properties, role checks, and the create, fetch, insert, update and delete steps. A job
 * comes into being in one of three ways. DataPortal_Create writes a new row at once and keeps its
 * id, the SafeDataReader constructor loads a full row together with its job file, and the DataRow
 * constructor builds a partial copy with an id local to the process. Setters call
 * PropertyHasChanged so the object turns dirty, and Insert, Update and DeleteSelf skip a clean job
 * and otherwise call JobDB. Material and tip values fall back to the attached JobFile when the job
 * holds none of its own.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Security;
using System.Text;
using Csla;
using Csla.Data;
using Csla.Validation;
using System.Net.NetworkInformation;
using Csla.Core;
using OBDAVIA.Library.Data;
using OBDAVIA.Library.Security;

namespace OBDAVIA.Library
{
    /// <summary>
    /// Job (editable child object).<br/>
    /// A job is user submission to a printer queue.  A job has a download state 
    /// and a build state.  It can also have time 
    /// constraints such as StartTime and EndTime.
    /// </summary>
    /// <remarks>
    /// This is a CSLA.Net framework implementation.
    /// </remarks>
    [Serializable()]
    public class Job : BusinessBase<Job>
    {
        #region Business Methods

        /// <summary>
        /// Database id of the job, also returned to CSLA by GetIdValue. Jobs built from a DataRow
        /// take their id from newJobID instead.
        /// </summary>
        private int jobID;
        private int userID;
        /// <summary>
        /// Name from the user account. OwnerName reads it first and falls back to jobOwner when it
        /// is empty, which is why both start as empty strings rather than null.
        /// </summary>
        private string userName = string.Empty;
        private int jobFileID;
        /// <summary>
        /// Attached job file, or null when jobFileID is 0. The material, tip and PartList getters
        /// read through it.
        /// </summary>
        private JobFile jobFile;
        private string queueID;
        private string jobOwner = string.Empty;
        private string jobName;
        private string modelerName;
        private string jobType;
        private DateTime startTime;
        private DateTime endTime;
        private string note = string.Empty;
        private string partMaterial = string.Empty;
        private string partTip = string.Empty;
        private string supportMaterial = string.Empty;
        private string supportTip = string.Empty;
        private DownloadStates downloadState;
        private BuildStates buildState;
        private bool deleted;
        /// <summary>
        /// Eight-byte buffer filled from the JobLastModified column, or replaced by the bytes
        /// JobDB.CreateJob returns. It is exposed as LastModified.
        /// </summary>
        private byte[] timestamp = new byte[8];
        private bool syncedWithSyteline;
        /// <summary>
        /// Stays -1 until a layer is loaded or set.
        /// </summary>
        private int currentLayer = -1;
        private double buildTimeInSeconds;
        private double partConsumed;
        private double supportConsumed;
        private DateTime created;
        /// <summary>
        /// Counter shared by every job built from a DataRow for the life of the process. Those ids
        /// start at 1 and only grow, and they are not database ids.
        /// </summary>
        private static int newJobID = 1;

        /// <summary>
        /// Descriptors passed to PropertyHasChanged to name the changed property. The values
        /// themselves live in the private fields above. Duration has a descriptor so its change can
        /// be announced even though it has no field.
        /// </summary>
        private static PropertyInfo<string> NameProperty = RegisterProperty<string>(typeof(Job), new PropertyInfo<string>("Name"));
        private static PropertyInfo<string> ModelerNameProperty = RegisterProperty<string>(typeof(Job), new PropertyInfo<string>("ModelerName"));
        private static PropertyInfo<string> TypeProperty = RegisterProperty<string>(typeof(Job), new PropertyInfo<string>("Type"));
        private static PropertyInfo<DateTime> StartTimeProperty = RegisterProperty<DateTime>(typeof(Job), new PropertyInfo<DateTime>("StartTime"));
        private static PropertyInfo<DateTime> EndTimeProperty = RegisterProperty<DateTime>(typeof(Job), new PropertyInfo<DateTime>("EndTime"));
        private static PropertyInfo<TimeSpan> DurationProperty = RegisterProperty<TimeSpan>(typeof(Job), new PropertyInfo<TimeSpan>("Duration"));
        private static PropertyInfo<string> NoteProperty = RegisterProperty<string>(typeof(Job), new PropertyInfo<string>("Note"));
        private static PropertyInfo<string> PartMaterialProperty = RegisterProperty<string>(typeof(Job), new PropertyInfo<string>("PartMaterial"));
        private static PropertyInfo<string> SupportMaterialProperty = RegisterProperty<string>(typeof(Job), new PropertyInfo<string>("SupportMaterial"));
        private static PropertyInfo<string> PartTipProperty = RegisterProperty<string>(typeof(Job), new PropertyInfo<string>("PartTip"));
        private static PropertyInfo<string> SupportTipProperty = RegisterProperty<string>(typeof(Job), new PropertyInfo<string>("SupportTip"));
        private static PropertyInfo<DownloadStates> DownloadStateProperty = RegisterProperty<DownloadStates>(typeof(Job), new PropertyInfo<DownloadStates>("DownloadState"));
        private static PropertyInfo<BuildStates> BuildStateProperty = RegisterProperty<BuildStates>(typeof(Job), new PropertyInfo<BuildStates>("BuildState"));
        private static PropertyInfo<bool> DeletedProperty = RegisterProperty<bool>(typeof(Job), new PropertyInfo<bool>("Deleted"));
        private static PropertyInfo<byte[]> LastModifiedProperty = RegisterProperty<byte[]>(typeof(Job), new PropertyInfo<byte[]>("LastModified"));
        private static PropertyInfo<bool> SyncedWithSytelineProperty = RegisterProperty<bool>(typeof(Job), new PropertyInfo<bool>("SyncedWithSyteline"));
        private static PropertyInfo<int> CurrentLayerProperty = RegisterProperty<int>(typeof(Job), new PropertyInfo<int>("CurrentLayer"));
        private static PropertyInfo<double> BuildTimeInSecondsProperty = RegisterProperty<double>(typeof(Job), new PropertyInfo<double>("BuildTimeInSeconds"));
        private static PropertyInfo<double> PartConsumedProperty = RegisterProperty<double>(typeof(Job), new PropertyInfo<double>("PartConsumed"));
        private static PropertyInfo<double> SupportConsumedProperty = RegisterProperty<double>(typeof(Job), new PropertyInfo<double>("SupportConsumed"));

        /// <summary>
        /// Build progress, stored as an int in the BuildState column and cast back on load.
        /// </summary>
        public enum BuildStates
        {
            NotBuilt = 0,
            Building = 1,
            Built = 2,
            Cancelled = 3,
            // the same states as other callers spell them
            NotStarted = NotBuilt,
            Complete = Built,
        }

        /// <summary>
        /// Download progress, stored as an int in the DownloadState column. InQueue and Mapped
        /// share the value of Downloaded, so once stored they cannot be told apart from it.
        /// </summary>
        public enum DownloadStates
        {
            NotDownloaded = 0,
            Downloaded = 1,
            FailedToDownload = 2,
            // a downloaded job sits in the printer's queue; a queue item taken into the schedule
            // (mapped) is one too
            InQueue = Downloaded,
            Mapped = Downloaded,
        }

        /// <summary>
        /// Override of Csla.Core.BusinessBase to provide Id property.
        /// </summary>
        protected override object GetIdValue()
        {
            return this.jobID;
        }

        /// <summary>
        /// Setting the id does not mark the job dirty. DataPortal_Create stores the new database id
        /// through this setter.
        /// </summary>
        public int JobID
        {
            get { return jobID; }
            set { jobID = value; }
        }

        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        /// <summary>
        /// Returns the account name when it is set, else the stored owner text. The setter writes
        /// only the account name. Example: with userName empty and jobOwner "lab" this gives "lab",
        /// and after setting "guest" it gives "guest".
        /// </summary>
        public string OwnerName
        {
            get { return userName.Length > 0 ? userName : jobOwner; }
            set { userName = value; }
        }

        public int JobFileID
        {
            get { return jobFileID; }
            set { jobFileID = value; }
        }

        public JobFile JobFile
        {
            get { return jobFile; }
            set { jobFile = value; }
        }

        public string QueueID
        {
            get { return queueID; }
            set { queueID = value; }
        }

        public string Name
        {
            get { return jobName; }
            set 
            {
                // A change is announced only when the value differs, so assigning the same name
                // leaves the job clean. The other tracked setters follow the same pattern.
                if (jobName != value)
                {
                    jobName = value;
                    PropertyHasChanged(NameProperty);
                }
            }
        }

        public string ModelerName
        {
            get { return modelerName; }
            set 
            {
                if (modelerName != value)
                {
                    modelerName = value;
                    PropertyHasChanged(ModelerNameProperty);
                }
            }
        }

        /// <summary>
        /// Looks the modeler up by ModelerName on every read, so the result always follows the
        /// current name and whatever ModelerMgr holds.
        /// </summary>
        public Modeler Modeler
        {
            get { return ModelerMgr.Instance.GetModeler(ModelerName); }
        }

        public string Type
        {
            get { return jobType; }
            set 
            {
                if (jobType != value)
                {
                    jobType = value;
                    PropertyHasChanged(TypeProperty);
                }
            }
        }

        public DateTime StartTime
        {
            get { return startTime; }
            set 
            {
                // Both StartTime and Duration are announced, since Duration is derived from it.
                // The new start is not checked against EndTime.
                if (startTime != value)
                {
                    startTime = value;
                    PropertyHasChanged(StartTimeProperty);
                    PropertyHasChanged(DurationProperty);
                }
            }
        }

        public DateTime EndTime
        {
            get { return endTime; }
            set 
            {
                // An end at or before the current start is dropped without error, so order matters
                // when moving a job earlier. Example: for 10:00–12:00 moved to 07:00–09:00,
                // setting EndTime 09:00 first is ignored because 09:00 is not after 10:00, so set
                // StartTime first.
                if (endTime != value && value > startTime)
                {
                    endTime = value;
                    PropertyHasChanged(EndTimeProperty);
                    PropertyHasChanged(DurationProperty);
                }
            }
        }
        public TimeSpan Duration
        {
            // Computed on every read from the two times. Only the EndTime setter checks their
            // order, so moving StartTime past EndTime makes this negative.
            get { return EndTime - StartTime; }
        }

        public double BuildTimeInSeconds
        {
            get { return buildTimeInSeconds; }
            set
            {
                // Only larger values are taken, so the total can only grow: setting 120 and then
                // 90 leaves 120.
                if (buildTimeInSeconds != value && value > buildTimeInSeconds)
                {
                    buildTimeInSeconds = value;
                    PropertyHasChanged(BuildTimeInSecondsProperty);
                }
            }
        }

        public string Note
        {
            get { return note; }
            set 
            {
                if (note != value)
                {
                    note = value;
                    PropertyHasChanged(NoteProperty);
                }
            }
        }

        public string PartMaterial
        {
            get 
            {
                // The job's own value wins, then the job file's value, then an empty string.
                // Setting an empty string therefore brings back the job file's value.
                if (partMaterial.Length > 0)
                    return partMaterial;
                if (jobFile != null)
                    return jobFile.PartMaterial;
                return string.Empty;
            }
            set 
            {
                if (partMaterial != value)
                {
                    partMaterial = value;
                    PropertyHasChanged(PartMaterialProperty);
                }
            }
        }

        public string PartTip
        {
            get 
            {
                // Same lookup order as PartMaterial: own value, then the job file's, then empty.
                if (partTip.Length > 0)
                    return partTip;
                if (jobFile != null)
                    return jobFile.PartTip;
                return string.Empty;
            }
            set 
            {
                if (partTip != value)
                {
                    partTip = value;
                    PropertyHasChanged(PartTipProperty);
                }
            }
        }

        public double PartConsumed
        {
            get { return partConsumed; }
            set 
            {
                // Same grow-only rule as BuildTimeInSeconds: a smaller amount is ignored.
                if (partConsumed != value && value > partConsumed)
                {
                    partConsumed = value;
                    PropertyHasChanged(PartConsumedProperty);
                }
            }
        }

        public string SupportMaterial
        {
            get 
            {
                // Same lookup order as PartMaterial: own value, then the job file's, then empty.
                if (supportMaterial.Length > 0)
                    return supportMaterial;
                if (jobFile != null)
                    return jobFile.SupportMaterial;
                return string.Empty;
            }
            set 
            {
                if (supportMaterial != value)
                {
                    supportMaterial = value;
                    PropertyHasChanged(SupportMaterialProperty);
                }
            }
        }

        public string SupportTip
        {
            get 
            {
                // Same lookup order as PartMaterial: own value, then the job file's, then empty.
                if (supportTip.Length > 0)
                    return supportTip;
                if (jobFile != null)
                    return jobFile.SupportTip;
                return string.Empty;
            }
            set 
            {
                if (supportTip != value)
                {
                    supportTip = value;
                    PropertyHasChanged(SupportTipProperty);
                }
            }
        }

        public double SupportConsumed
        {
            get { return supportConsumed; }
            set 
            {
                // Same grow-only rule as BuildTimeInSeconds: a smaller amount is ignored.
                if (supportConsumed != value && value > supportConsumed)
                {
                    supportConsumed = value;
                    PropertyHasChanged(SupportConsumedProperty);
                }
            }
        }

        public string PartList
        {
            get 
            {
                // Taken from the job file's PackString, or empty when no file is attached.
                if (jobFile != null)
                    return jobFile.PackString;
                return string.Empty;
            }
        }

        public DownloadStates DownloadState
        {
            get { return downloadState; }
            set 
            {
                if (downloadState != value)
                {
                    downloadState = value;
                    PropertyHasChanged(DownloadStateProperty);
                }
            }
        }

        public BuildStates BuildState
        {
            get { return buildState; }
            set 
            {
                if (buildState != value)
                {
                    buildState = value;
                    PropertyHasChanged(BuildStateProperty);
                }
            }
        }

        public string Status
        {
            get 
            {
                // The checks run in priority order: build state first, then download state, else
                // Scheduled. Example: Cancelled with Downloaded gives Queued, and Cancelled with
                // NotDownloaded gives Scheduled.
                if (BuildState == BuildStates.Built)
                    return Resources.Resources.Completed;
                if (BuildState == BuildStates.Building)
                    return Resources.Resources.Building;
                if (DownloadState == DownloadStates.Downloaded)
                    return Resources.Resources.Queued;
                if (DownloadState == DownloadStates.FailedToDownload)
                    return Resources.Resources.DownloadFailed;
                return Resources.Resources.Scheduled;
            }
        }

        public bool Deleted
        {
            get { return deleted; }
            set 
            {
                if (deleted != value)
                {
                    deleted = value;
                    PropertyHasChanged(DeletedProperty);
                }
            }
        }

        public byte[] LastModified
        {
            get { return timestamp; }
            set 
            {
                // Compares array references, not contents, so assigning any different array counts
                // as a change.
                if (timestamp != value)
                {
                    timestamp = value;
                    PropertyHasChanged(LastModifiedProperty);
                }
            }
        }
        public DateTime Created
        {
            get { return created; }
        }

        internal static string Suffix
        {
            get
            {
                // Appended, followed by the job id, to the pack name sent to the modeler. Job 42
                // named "Bracket" becomes "Bracket__!OBDAVIA42". Changing it changes how sent jobs
                // are recognised in the build queue.
                return "__!OBDAVIA";
            }
        }

        public bool SyncedWithSyteline
        {
            get { return syncedWithSyteline; }
        }

        public int CurrentLayer
        {
            get { return this.currentLayer; }
            set
            {
                if (currentLayer != value)
                {
                    currentLayer = value;
                    PropertyHasChanged(CurrentLayerProperty);
                }
            }
        }

        #endregion

        #region Validation Rules

        /// <summary>
        /// Empty, so the CheckRules call in DataPortal_Create finds no rules.
        /// </summary>
        protected override void AddBusinessRules()
        {
        }


        #endregion

        #region Authorization Rules

        /// <summary>
        /// Editors (Power User or Administrator) may add jobs, and so may members of the User role.
        /// </summary>
        public static bool CanAddObject()
        {
            if (CanEditObject())
                return true;
            if (Csla.ApplicationContext.User.IsInRole("User"))
                return true;
            return false;
        }

        /// <summary>
        /// Any caller may read jobs.
        /// </summary>
        public static bool CanGetObject()
        {
            return true;
        }

        public static bool CanDeleteObject()
        {
            return CanEditObject();
        }

        public static bool CanUserDeleteObject(int jobUserID)
        {
            return CanUserEditObject(jobUserID);
        }

        public static bool CanUserEditObject(int jobUserID)
        {
            // A User may edit only their own jobs. The identity name must equal the job's user id
            // written in decimal, e.g. identity "17" for UserID 17. Anyone else needs
            // CanEditObject.
            if ((ApplicationContext.User.IsInRole("User")) && (ApplicationContext.User.Identity.Name.Equals(jobUserID.ToString())))
                return true;
            return CanEditObject();
        }

        public static bool CanEditObject()
        {
            if (Csla.ApplicationContext.User.IsInRole("Power User"))
                return true;
            if (Csla.ApplicationContext.User.IsInRole("Administrator"))
                return true;
            return false;
        }

        #endregion
        #region Factory Methods

        /// <summary>
        /// Factory method. Loads a Job object.
        /// </summary>
        /// <param name="jobID">The Job Id parameter of the Job to fetch.</param>
        public static Job GetJobFromIDForClient(int jobID)
        {
            // Goes through the CSLA data portal, so DataPortal_Fetch runs wherever the portal is
            // configured. GetJobFromID, by contrast, queries SQL directly in the calling process.
            return DataPortal.Fetch<Job>(new Criteria(jobID));
        }

        /// <summary>
        /// Factory method. Loads a Job object.
        /// </summary>
        /// <param name="jobID">The Job Id parameter of the Job to fetch.</param>
        public static Job GetJobFromID(int jobID)
        {
            // Opens its own connection and calls the JobGetFromID procedure. The first row read
            // becomes the returned job, and the method returns null when there are no rows.
            using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();
                using (SqlCommand cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = "JobGetFromID";

                    cm.Parameters.AddWithValue("@jobID", jobID);
                    SqlParameter param = new SqlParameter("@lastUpdated", SqlDbType.DateTime);
                    param.Direction = ParameterDirection.Output;
                    cm.Parameters.Add(param);

                    using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            return Job.GetJob(dr);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Factory method. Adds a new Job object to the database and 
        /// returns a new Job object as a child to the collection.
        /// </summary>
        internal static Job NewJob()
        {
            // The role check comes before DataPortal.Create, because DataPortal_Create inserts a
            // database row at once.
            if (!CanAddObject())
                throw new SecurityException("User not authorized to add a job");
            return DataPortal.Create<Job>();
        }

        /// <summary>
        /// Factory method. Loads a Job object from the given SafeDataReader.
        /// </summary>
        internal static Job GetJob(SafeDataReader dr)
        {
            return new Job(dr);
        }

        internal static Job GetJob(DataRow dr)
        {
            return new Job(dr);
        }

        #endregion

        #region Constructors

        private Job()
        { /* require use of factory method */
            // Every constructor marks the object as a child.
            MarkAsChild();
        }

        private Job(SafeDataReader dr)
        { /* require use of factory method */
            // Any failure while reading is published and swallowed. The caller still gets a Job
            // holding the fields read before the failure, and it stays unmarked as old because
            // MarkOld is skipped.
            try {
                MarkAsChild();

                this.jobID = dr.GetInt32("JobID");
                this.userID = dr.GetInt32("UserID");
                this.userName = dr.GetString("UserName");
                this.jobFileID = dr.GetInt32("JobFileID");
                this.queueID = dr.GetString("QueueID");
                this.jobOwner = dr.GetString("JobOwner");
                this.jobName = dr.GetString("JobName");
                this.modelerName = dr.GetString("ModelerName");
                this.jobType = dr.GetString("JobType");
                this.startTime = dr.GetDateTime("StartTime");
                this.endTime = dr.GetDateTime("EndTime");
                this.note = dr.GetString("Note");
                this.partMaterial = dr.GetString("PartMaterial");
                this.partTip = dr.GetString("PartTip");
                this.supportMaterial = dr.GetString("SupportMaterial");
                this.supportTip = dr.GetString("SupportTip");
                this.downloadState = (DownloadStates)dr.GetInt32("DownloadState");
                this.buildState = (BuildStates)dr.GetInt32("BuildState");
                this.deleted = dr.GetBoolean("Deleted");
                this.created = dr.GetDateTime("JobCreated");
                this.currentLayer = dr.GetInt32("CurrentLayer");
                // BuildTimeInSeconds has its own try, so a problem with that column is logged and
                // becomes 0 instead of abandoning the rest of the row.
                try
                {
                    this.buildTimeInSeconds = dr.GetDouble("BuildTimeInSeconds");
                }
                catch (Exception e)
                {
                    OBDAVIA.Utilities.Logging.Log.Write(string.Format("Exception trying to get BuildTimeInSeconds: {0}", e.Message));
                    this.buildTimeInSeconds = 0;
                }
                this.partConsumed = dr.GetDouble("PartVolume");
                this.supportConsumed = dr.GetDouble("SupportVolume");
                // Copies exactly 8 bytes into the preallocated timestamp buffer.
                dr.GetBytes("JobLastModified", 0, this.timestamp, 0, 8);

                // The job file is built from the same reader row when there is a file id. A file
                // id of 0 means no file.
                this.jobFile = this.jobFileID == 0 ? null : JobFile.GetJobFile(this.jobFileID, dr);

                // parent properties         
                this.MarkOld();
            } catch(Exception e) {
                Utilities.ErrorHandling.ExceptionManager.Publish(e);
            }
        }

        private void CopyFrom(Job from)
        {
            // Copies another job's values in place for DataPortal_Fetch, and null leaves this job
            // unchanged. Owner, material and tip are read through getters, so resolved values are
            // stored. Example: a job with an empty partMaterial whose file says "M1" copies "M1"
            // into partMaterial.
            if (from != null)
            {
                this.jobID = from.JobID;
                this.userID = from.UserID;
                this.userName = from.userName;
                this.jobFileID = from.JobFileID;
                this.jobFile = from.JobFile;
                this.queueID = from.QueueID;
                this.jobOwner = from.OwnerName;
                this.jobName = from.Name;
                this.modelerName = from.ModelerName;
                this.jobType = from.Type;
                this.startTime = from.StartTime;
                this.endTime = from.EndTime;
                this.note = from.Note;
                this.partMaterial = from.PartMaterial;
                this.partTip = from.PartTip;
                this.supportMaterial = from.SupportMaterial;
                this.supportTip = from.SupportTip;
                this.downloadState = from.DownloadState;
                this.buildState = from.BuildState;
                this.deleted = from.Deleted;
                this.created = from.Created;
                this.currentLayer = from.CurrentLayer;
                this.buildTimeInSeconds = from.BuildTimeInSeconds;
                this.partConsumed = from.PartConsumed;
                this.supportConsumed = from.SupportConsumed;
                this.LastModified = from.LastModified;
            }
        }

        /// <summary>
        /// DataRow constructor copies the row to child.
        /// </summary>
        private Job(DataRow dr)
        { /* require use of factory method */
            MarkAsChild();

			// Only queue, owner, name, modeler, type, times and states come from the row, and all
			// other fields keep their defaults. The id comes from the shared counter, so three
			// rows loaded first in a process get 1, 2 and 3.
			this.jobID = newJobID++;
			this.queueID = (string)dr["QueueID"];
			this.jobOwner = (string)dr["JobOwner"];
			this.jobName = (string)dr["JobName"];
			this.modelerName = (string)dr["ModelerName"];
			this.jobType = (string)dr["JobType"];
			this.startTime = (DateTime)dr["StartTime"];
			this.endTime = (DateTime)dr["EndTime"];
			this.downloadState = (DownloadStates)dr["DownloadState"];
			this.buildState = (BuildStates)dr["BuildState"];
			
			// Marked old so the copy is not treated as a new, unsaved job.
			this.MarkOld();
        }


        #endregion

        #region Save
        public override Job Save()
        {
            // Each failing check throws a SecurityException with its own message before base.Save
            // runs.
            if (base.IsDeleted && !CanDeleteObject())
                throw new System.Security.SecurityException("User not authorized to remove a job");
            else if (base.IsNew && !CanAddObject())
                throw new System.Security.SecurityException("User not authorized to add a job");
            else if (!CanEditObject())
                throw new System.Security.SecurityException("User not authorized to update a job");
            return base.Save();
        }
        #endregion


        #region DataPortal methods

        protected override void DataPortal_Create()
        {
            // The identity name must be a numeric user id, or int.Parse throws. The identity must
            // also be a OBDAVIAIdentity for the cast below.
            userID = int.Parse(ApplicationContext.User.Identity.Name);
            // Requires an OBDAVIAIdentity. Its FullName goes into userName, which OwnerName reads
            // first.
            userName = ((OBDAVIAIdentity)ApplicationContext.User.Identity).FullName;
            BusinessRules.CheckRules();
            // JobDB.CreateJob writes the row and returns the new id together with timestamp bytes,
            // which replace the default 8-byte buffer.
            JobID = JobDB.CreateJob(userID, out timestamp);
            // Marked old because the row now exists in the database.
            this.MarkOld();
        }

        /// <summary>
        /// Carries the job id through the data portal. It is Serializable so it can cross to a
        /// remote portal.
        /// </summary>
        [Serializable]
        private class Criteria
        {
            private int jobID;
            public Criteria(int jobID)
            {
                this.jobID = jobID;
            }
            public int JobID
            {
                get { return jobID; }
            }
        }

		private void DataPortal_Fetch(Criteria criteria)
		{
            // Nothing is loaded when the database is off or the id is not positive, which leaves a
            // default job. An id with no row also leaves a default job, since CopyFrom ignores
            // null.
            if (!Database.UseDB)
                return;
            if (criteria.JobID <= 0)
                return;

            CopyFrom(GetJobFromID(criteria.JobID));
		}

        #endregion

        #region Database Access Methodss

        internal void Insert()
        {
            // A clean job is skipped.
            if (!this.IsDirty)
                return;
            // A new job file is inserted before the job itself is written.
            if (this.jobFile != null && this.jobFile.IsNew)
            {
                JobFile.Insert();
            }
            
            OBDAVIA.Library.Data.JobDB.AddJob(this);
            this.MarkOld();
        }

        internal void Update()
        {
            if (!this.IsDirty)
                return;
            // A new job file is inserted before the job update is written.
            if (this.jobFile != null && jobFile.IsNew)
            {
                JobFile.Insert();
            }

            OBDAVIA.Library.Data.JobDB.UpdateJob(this);
            this.MarkOld();
        }

        internal void DeleteSelf()
        {
            // A clean job, or one never saved, is left alone.
            if (!this.IsDirty)
                return;
            if (this.IsNew)
                return;
            OBDAVIA.Library.Data.JobDB.DeleteJob(this);
            // Once its row is deleted the object is marked new, so a later insert would write it
            // again.
            this.MarkNew();
            OBDAVIA.Utilities.Logging.Log.Write(OBDAVIA.Utilities.Logging.LogLevel.Trace, string.Format("Job deleted: {0}, {1}, {2}", this.ModelerName, this.Name, this.JobID));
        }

        #endregion

    }
}
