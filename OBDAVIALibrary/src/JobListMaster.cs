/*
 * Business list of Job objects, fetched through the "JobsGet" stored procedure and saved child by
 * child. While the list loads, list-change events are turned off and JobMgr is told to ignore
 * incoming status; both are turned back on in a finally block, so they are restored even when
 * loading fails. Saving first deletes the jobs in DeletedList, then inserts new jobs and updates
 * the rest. Remove takes a job out by JobID and not by reference.
 */
using Csla;
using System;
using OBDAVIA.Library;
using OBDAVIA.Library.Data;
using System.Data.SqlClient;
using Csla.Data;

namespace OBDAVIA.Library
{
    [Serializable]
    public class JobListMaster : BusinessBindingListBase<JobListMaster, Job>
    {
        private JobListMaster()
        {
            // Lets bound controls add new rows.
            AllowNew = true;
        }

        public static JobListMaster GetJobs(bool getDeleted, System.DateTime lastUpdated)
        {
            return DataPortal.Fetch<JobListMaster>(new Criteria(getDeleted, lastUpdated));
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            // With no database the list stays empty.
            if (!Database.UseDB)
                return;
            try
            {
                RaiseListChangedEvents = false;
                // Set for the whole load and cleared in the finally block, so status arriving
                // while jobs are added is not applied.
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
                        // Output parameter that the procedure requires; the value it returns is
                        // not read here.
                        SqlParameter param = new SqlParameter("@lastUpdated", System.Data.SqlDbType.DateTime);
                        param.Direction = System.Data.ParameterDirection.Output;
                        cm.Parameters.Add(param);
                        using (var dr = new SafeDataReader(cm.ExecuteReader()))
                        {
                            while (dr.Read())
                            {
                                Job j = Job.GetJob(dr);
                                this.Add(j);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller gets the jobs that were
                // added before the error.
                Utilities.Logging.Log.Write(String.Format("EXCEPTION IN JobListMaster DataPortal_Fetch: {0}; source: {1}; stack: {2}", ex.Message, ex.Source, ex.StackTrace));
            }
            finally
            {
                JobMgr.Instance.IgnoreIncomingStatus = false;
                RaiseListChangedEvents = true;
            }
        }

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
                using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
                {
                    cn.Open();
                    // delete all marked for delete.
                    foreach (Job j in DeletedList)
                    {
                        // Deletions run before inserts and updates, and the list is emptied after,
                        // so a job is not deleted again on the next save.
                        j.DeleteSelf();
                    }
                    DeletedList.Clear();

                    foreach (Job j in this)
                    {
                        // A job is inserted only when it is new and has no JobID yet; any other
                        // job, including a new one that already has an ID, goes through Update.
                        if (j.IsNew && j.JobID == 0)
                        {
                            j.Insert();
                        }
                        else
                        {
                            j.Update();
                        }
                    }
                }
            }
            finally
            {
                RaiseListChangedEvents = true;
            }
        }

        /// <summary>
        /// Finds the first job with the same JobID, so a different instance that has the same ID
        /// also matches.
        /// </summary>
        public bool Remove(Job jobToRemove)
        {
            int index = 0;
            int count = this.Count;
            // If nothing matches, the loop ends with index equal to Count and the check below
            // removes nothing.
            for (index = 0; index < this.Count; index++)
            {
                if (this[index].JobID == jobToRemove.JobID)
                    break;
            }
            if (index < this.Count && this[index].JobID == jobToRemove.JobID)
                RemoveItem(index);
            // True only when the list shrank by one. For example, with three jobs and a match at
            // index 1, RemoveItem(1) leaves two jobs and this returns true; with no match it
            // returns false.
            return this.Count == count - 1;
        }
    }
}
