/*
 * Loads and saves lists of job-to-material-container links. The three factories each choose a
 * Criteria: all rows, rows for one job (container 0), or rows for one container (job 0).
 * DataPortal_Fetch runs the matching stored procedure and adds a JobMaterialUse for each reader
 * row. DataPortal_Update later writes the list's new items through JobMaterialUse.Insert.
 */
using System;
using Csla;
using Csla.Data;
using System.Data.SqlClient;
using OBDAVIA.Library.Data;
using OBDAVIA.Utilities.Logging;

namespace OBDAVIA.Library
{
    [Serializable]
    public class JobMaterialUseList : BusinessBindingListBase<JobMaterialUseList, JobMaterialUse>
    {
        #region Authorization Rules
        public static bool CanGetObject()
        {
            return true;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// Allow new job material uses to be added to the list.
        /// </summary>
        private JobMaterialUseList()
        {
            AllowNew = true;
        }
        #endregion

        #region Static Factory Methods

        public static JobMaterialUseList GetAllJobMaterialUses()
        {
            // Criteria() sets the get-all flag, so the fetch calls JobMaterialUseGetAll with no
            // parameters.
            return DataPortal.Fetch<JobMaterialUseList>(new Criteria());
        }


        public static JobMaterialUseList GetMaterialUsesForJob(int jobID) 
        {
            return DataPortal.Fetch<JobMaterialUseList>(new Criteria(jobID, 0));
        }


        public static JobMaterialUseList GetJobUsesOfMaterial(int materialContainerID) 
        {
            return DataPortal.Fetch<JobMaterialUseList>(new Criteria(0, materialContainerID));
        }

        #endregion

        #region Data Access - Fetch Functions

        /// <summary>
        /// Load default values for <see cref="JobMaterialUseList"/> object properties/fields.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {

            // When the database is switched off, the list stays empty.
            if (!Database.UseDB)
                return;

            // Change events are off while rows are added, so no ListChanged event fires per row;
            // they are turned back on after loading.
            RaiseListChangedEvents = false;
            using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();
                using (SqlCommand cm = cn.CreateCommand())
                {
                    cm.CommandType = System.Data.CommandType.StoredProcedure;
                    // The filtered fetch matches the job and/or the container; a 0 matches any.
                    if (criteria.GetAll)
                        cm.CommandText = "JobMaterialUseGetAll";
                    else
                    {
                        // Every filtered fetch sends both parameters; for example,
                        // GetMaterialUsesForJob(7) sends @jobID 7 and @materialContainerID 0.
                        cm.CommandText = "JobMaterialUseGet";
                        cm.Parameters.AddWithValue("@jobID", criteria.JobID);
                        cm.Parameters.AddWithValue("@materialContainerID", criteria.MaterialContainerID);
                    }
                    using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            // The JobMaterialUse reader constructor marks each row old, so fetched
                            // items are skipped by the next update.
                            this.Add(JobMaterialUse.GetJobMaterialUse(dr));
                        }
                    }

                } // end using SqlCommand
            }

            RaiseListChangedEvents = true;

        } // end Datasource_Fetch
        #endregion

        #region Criteria
        [Serializable()]
        private class Criteria
        {
            private bool getAll;
            private int jobID;
            private int materialContainerID;

            public Criteria(int jobID, int materialContainerID)
            {
                getAll = false;
                this.jobID = jobID;
                this.materialContainerID = materialContainerID;
            }

            /// <summary>
            /// The parameterless form selects the get-all procedure, so its zero IDs are never
            /// sent.
            /// </summary>
            public Criteria()
            {
                getAll = true;
                jobID = 0;
                materialContainerID = 0;
            }

            public bool GetAll
            {
                get { return getAll; }
            }

            public int JobID
            {
                get { return jobID; }
            }

            public int MaterialContainerID
            {
                get { return materialContainerID; }
            }

        }


        #endregion

        #region Data Access - Update

        /// <summary>
        /// Update all changes made to the <see cref="JobMaterialUseList"/> object and its child objects.
        /// </summary>
        protected override void DataPortal_Update()
        {
            // Both log calls write at ERROR level on every update.
            Log.Write(LogLevel.ERROR, string.Format("JobMaterialUseList 1 DataPortal_Update()"));

            if (!Database.UseDB)
                return;

            Log.Write(LogLevel.ERROR, string.Format("JobMaterialUseList 2 DataPortal_Update()"));

            RaiseListChangedEvents = false;
            using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();
                foreach (JobMaterialUse item in this)
                {
                    // Only new items with ID 0 are inserted; this method does not write edits to
                    // existing items or removals.
                    if (item.IsNew && item.JobMaterialUseID == 0)
                        item.Insert();
                }
            }

            RaiseListChangedEvents = true;

        }
        #endregion
    }
}
