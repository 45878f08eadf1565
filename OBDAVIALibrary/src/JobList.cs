/*
 * Holds the editable list of jobs, which Csla's data portal fills through the JobsGet stored
 * procedure and saves job by job. The fetch does nothing when Database.UseDB is false and leaves
 * the list empty. While rows load, list-change events are off and JobMgr ignores incoming status,
 * and both are restored in finally even when the read fails. A fetch error is logged and
 * swallowed, so the list holds whatever rows were read before it. The update deletes removed jobs
 * first and then inserts or updates every job still in the list.
 */
using Csla;
using System;
using OBDAVIA.Library.Data;
using System.Data.SqlClient;

namespace OBDAVIA.Library
{
    /// <summary>
    /// Editable list of the jobs JobMgr works on (JobMgr.Jobs), fetched with JobsGet and saved
    /// as a whole, like JobListMaster. Save(jobID) also refreshes that job in the cached master
    /// list through UpdateJobsMasterCommand.
    /// </summary>
    [Serializable]
    public class JobList : BusinessBindingListBase<JobList, Job>
    {
        private JobList()
        {
            // Lets bound views add new rows to the list.
            AllowNew = true;
        }

        public static JobList GetJobs(bool getDeleted, System.DateTime fromDate)
        {
            // The data portal creates the list through the private constructor and passes this
            // criteria to DataPortal_Fetch.
            return DataPortal.Fetch<JobList>(new Criteria(getDeleted, fromDate));
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            if (!Database.UseDB)
                return;
            try
            {
                // Stops a ListChanged event being raised for each row added; re-enabled in
                // finally.
                RaiseListChangedEvents = false;
                // Incoming status is set aside while the jobs load, so none of it is applied to a
                // half-filled list.
                JobMgr.Instance.IgnoreIncomingStatus = true;
                using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
                {
                    cn.Open();

                    using (SqlCommand cm = cn.CreateCommand())
                    {
                        cm.CommandType = System.Data.CommandType.StoredProcedure;
                        cm.CommandText = "JobsGet";
                        cm.Parameters.AddWithValue("@getDeleted", criteria.GetDeleted);
                        cm.Parameters.AddWithValue("@fromDate", criteria.FromDate);
                        SqlParameter param = new SqlParameter("@lastUpdated", System.Data.SqlDbType.DateTime);
                        param.Direction = System.Data.ParameterDirection.Output;
                        cm.Parameters.Add(param);
                        using (var dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
                        {
                            while (dr.Read())
                            {
                                // Job.GetJob builds one job from the current row. SafeDataReader
                                // returns default values in place of database nulls.
                                this.Add(Job.GetJob(dr));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Not rethrown: the caller gets the list with any rows added before the failure.
                Utilities.Logging.Log.Write(String.Format("EXCEPTION IN JobList DataPortal_Fetch: {0}; source: {1}; stack: {2}", ex.Message, ex.Source, ex.StackTrace));
            }
            finally
            {
                JobMgr.Instance.IgnoreIncomingStatus = false;
                RaiseListChangedEvents = true;
            }
        }

        /// <summary>
        /// Carries the two fetch filters to DataPortal_Fetch. It is serializable so it can cross
        /// the data portal.
        /// </summary>
        [Serializable]
        private class Criteria
        {
            private bool getDeleted;
            private System.DateTime fromDate;
            public Criteria(bool getDeleted, System.DateTime fromDate)
            {
                this.getDeleted = getDeleted;
                this.fromDate = fromDate;
            }

            public bool GetDeleted
            {
                get { return getDeleted; }
            }

            public System.DateTime FromDate
            {
                get { return fromDate; }
            }
        }

        protected override void DataPortal_Update()
        {
            if (!Database.UseDB)
                return;
            RaiseListChangedEvents = false;
            try
            {
                // Removed jobs are deleted before the others are written. Clearing the list
                // afterwards keeps a second save from deleting them again.
                foreach (Job j in DeletedList)
                {
                    j.DeleteSelf();
                }
                DeletedList.Clear();

                foreach (Job j in this)
                {
                    // A job is inserted only when it is new and has no id yet; a new job that
                    // already has an id is updated instead.
                    if (j.IsNew && j.JobID == 0)
                        j.Insert();
                    else
                        j.Update();
                }
            }
            finally
            {
                RaiseListChangedEvents = true;
            }
        }

        /// <summary>
        /// Saves the list, then brings the saved job into the cached current master list so that
        /// it does not keep the job's old timestamp.
        /// </summary>
        public JobList Save(int jobID)
        {
            // Csla's Save returns the list as it was saved, which may be another object than this
            // one; callers should keep the returned list.
            JobList saved = Save();
            // A jobID of 0 only saves. With 42, UpdateJobsMasterCommand(42) runs after the save,
            // so the master list picks up what was stored.
            if (jobID != 0)
                DataPortal.Execute<UpdateJobsMasterCommand>(new UpdateJobsMasterCommand(jobID));
            return saved;
        }

        /// <summary>
        /// Matches by JobID, not by reference, and removes only the first match, as
        /// JobListMaster.Remove.
        /// </summary>
        public bool Remove(Job jobToRemove)
        {
            // Linear search by id; returns false when no job in the list has that id.
            for (int index = 0; index < this.Count; index++)
            {
                if (this[index].JobID == jobToRemove.JobID)
                {
                    // In Csla, removing an item puts a job that was already stored on DeletedList,
                    // so the next DataPortal_Update deletes its row.
                    RemoveItem(index);
                    return true;
                }
            }
            return false;
        }
    }
}
