/*
 * List of JobMaterial items recording the material used by one job, fetched through the
 * "GetMaterialUsedForJob" stored procedure with the job's ID. Each row from the reader becomes one
 * child through JobMaterial.GetJobMaterial, and list-change events are turned off while rows are
 * added.
 */
using Csla;
using System;
using OBDAVIA.Library;
using OBDAVIA.Library.Data;
using System.Data.SqlClient;
using System.Data;
using Csla.Data;

namespace OBDAVIA.Library
{
    [Serializable]
    public class JobMaterialList : BusinessBindingListBase<JobMaterialList, JobMaterial>
    {
        /// <summary>
        /// The jobID is wrapped in a Criteria object, which picks the DataPortal_Fetch overload
        /// below.
        /// </summary>
        public static JobMaterialList GetJobMaterialForJob(int jobID)
        {
            return DataPortal.Fetch<JobMaterialList>(new Criteria(jobID));
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            // With no database the list stays empty.
            if (!Database.UseDB)
                return;
            RaiseListChangedEvents = false;
            using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();

                using (SqlCommand cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = "GetMaterialUsedForJob";
                    cm.Parameters.AddWithValue("@jobID", criteria.JobID);
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            this.Add(JobMaterial.GetJobMaterial(dr));
                        }
                    }

                }
            }

            // Events come back on only after every row is added, so bound controls refresh once
            // instead of once per item.
            RaiseListChangedEvents = true;
        }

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
    }
}
