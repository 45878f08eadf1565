/*
 * Links one job to one material container as a CSLA child record. Rows come in through the
 * internal GetJobMaterialUse factories, from either a SafeDataReader or a DataRow, or a caller
 * builds one with the public constructor. New rows are written by Insert, which JobMaterialUseList
 * calls for items that are new with ID 0, and by DataPortal_Create. Setters report each change to
 * CSLA through registered property descriptors, while the values live in private fields.
 */
using System;
using Csla;
using Csla.Data;
using OBDAVIA.Library.Data;
using OBDAVIA.Utilities.Logging;

namespace OBDAVIA.Library
{
    [Serializable]
    public class JobMaterialUse : BusinessBase<JobMaterialUse>
    {
        #region Business Methods

        /// <summary>
        /// The descriptors only name the properties for PropertyHasChanged; the values stay in the
        /// fields below, not in CSLA managed storage.
        /// </summary>
        private static PropertyInfo<int> JobMaterialUseIDProperty = RegisterProperty<int>(typeof(JobMaterialUse), new PropertyInfo<int>("JobMaterialUseID"));
        private static PropertyInfo<int> JobIDProperty = RegisterProperty<int>(typeof(JobMaterialUse), new PropertyInfo<int>("JobID"));
        private static PropertyInfo<int> MaterialContaininerIDProperty = RegisterProperty<int>(typeof(JobMaterialUse), new PropertyInfo<int>("MaterialContainerID"));

        private int jobMaterialUseID;
        private int jobID;
        private int materialContainerID;

        /// <summary>
        /// Unlike the private constructors, this one does not call MarkAsChild.
        /// </summary>
        public JobMaterialUse(int jobID, int materialContainerID)
        {
            this.jobID = jobID;
            this.materialContainerID = materialContainerID;
        }

        protected override object GetIdValue()
        {
            return jobMaterialUseID;
        }

        public int JobMaterialUseID
        {
            get { return jobMaterialUseID; }
            // PropertyHasChanged marks the object dirty and raises change notification, which lets
            // Insert go ahead for an edited object.
            set
            {
                jobMaterialUseID = value;
                PropertyHasChanged(JobMaterialUseIDProperty);
            }
        }

        public int JobID
        {
            get { return jobID; }
            set
            {
                jobID = value;
                PropertyHasChanged(JobIDProperty);
            }
        }

        public int MaterialContainerID
        {
            get { return materialContainerID; }
            set
            {
                materialContainerID = value;
                PropertyHasChanged(MaterialContaininerIDProperty);
            }
        }

        protected override void AddBusinessRules()
        {
            // no rules
        }
        #endregion

        #region Authorization Rules

        /// <summary>
        /// All four authorization checks allow every operation.
        /// </summary>
        public static bool CanAddObject()
        {
            return true;
        }

        public static bool CanGetObject()
        {
            return true;
        }

        public static bool CanDeleteObject()
        {
            return true;
        }

        public static bool CanEditObject()
        {
            return true;
        }
        #endregion

        #region Factory Methods
        internal static JobMaterialUse GetJobMaterialUse(SafeDataReader dr)
        {
            return new JobMaterialUse(dr);
        }

        internal static JobMaterialUse GetJobMaterialUse(System.Data.DataRow dr) 
        {
            return new JobMaterialUse(dr);
        }

        #endregion

        #region Constructors
        private JobMaterialUse()
        { /* require use of factory methods */
            MarkAsChild();
        }

        /// <summary>
        /// Create a JobMaterialUse from data reader.
        /// </summary>
        /// <param name="dr"></param>
        private JobMaterialUse(SafeDataReader dr)
        {
            MarkAsChild();
            jobMaterialUseID = dr.GetInt32("JobMaterialUseID");
            jobID = dr.GetInt32("JobID");
            materialContainerID = dr.GetInt32("MaterialContainerID");
            MarkOld();
        }

        private JobMaterialUse(System.Data.DataRow dr) 
        {
            MarkAsChild();
            // These direct casts throw InvalidCastException on a DBNull column, whereas the
            // SafeDataReader constructor reads nulls as 0.
            jobMaterialUseID = (Int32)dr["JobMaterialUseID"];
            jobID = (Int32)dr["JobID"];
            materialContainerID = (Int32)dr["MaterialContainerID"];
            MarkOld();
        }
        #endregion

        public override JobMaterialUse Save()
        {
            return base.Save();
        }

        #region Data Access - Create
        // called to create a new job material use
        protected override void DataPortal_Create()
        {
            // Logs at ERROR level on every create. It then writes a row for the current jobID and
            // container and keeps the returned ID. MarkOld leaves the object clean and not new, so
            // a list update will not insert it again.
            Log.Write(LogLevel.ERROR, string.Format("JobMaterialUse DataPortal_Create()"));
            BusinessRules.CheckRules();

            jobMaterialUseID = JobMaterialUseDB.CreateJobMaterialUse(jobID, materialContainerID);
            MarkAsChild();
            MarkOld();
        }
        #endregion

        /// <summary>
        /// Skips objects that are not dirty; otherwise it stores the generated ID and marks the
        /// object old.
        /// </summary>
        internal void Insert()
        {
            if (!this.IsDirty)
                return;

            // save the JobMaterialUse into the database.
            jobMaterialUseID = JobMaterialUseDB.CreateJobMaterialUse(jobID, materialContainerID);

            MarkAsChild();
            MarkOld();
        }
    }
}
