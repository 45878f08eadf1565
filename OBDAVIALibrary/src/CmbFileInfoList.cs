using System;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library
{
    /// <summary>
    /// Editable list of CmbFileInfo children for one job file; saving only inserts new items and
    /// never updates or deletes rows.
    /// </summary>
    [Serializable]
    public class CmbFileInfoList : BusinessBindingListBase<CmbFileInfoList, CmbFileInfo>
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// Allow new cmb file infos to be added to the list.
        /// </summary>
        private CmbFileInfoList()
        {
            AllowNew = true;
        }
        #endregion

        #region Static Factory Methods
        /// <summary>
        /// Factory method. Loads a <see cref="CmbFileInfoList"/> object, based on given parameters.
        /// </summary>
        /// <param name="jobFileID">The JobFileID parameter of the CmbFileInfoList to fetch.</param>
        /// <returns>A reference to the fetched <see cref="CmbFileInfoList"/>.</returns>
        public static CmbFileInfoList GetCmbInfoList(int jobFileID)
        {
            return DataPortal.Fetch<CmbFileInfoList>(new Criteria(jobFileID));
        }
        #endregion

        #region Data Access - Fetch Functions
        /// <summary>
        /// Load default values for <see cref="CmbFileInfoList"/> object properties/fields.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            // With the database switched off, the fetch returns an empty list rather than failing.
            if (!Database.UseDB)
                return;

            // we find cmbInfo co JobFile
            if (criteria.JobFileID <= 0)
                return;

            // Suppressing change events while bulk adding avoids one event per row; it must be
            // turned back on at the end.
            RaiseListChangedEvents = false;
            using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();
                using (SqlCommand cm = cn.CreateCommand())
                {
                    cm.CommandType = System.Data.CommandType.StoredProcedure;
                    cm.CommandText = "CmbFileInfoGetForJobFile";
                    cm.Parameters.AddWithValue("@jobFileID", criteria.JobFileID);
                    using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            Add(CmbFileInfo.GetCmbFileInfo(dr));
                        }
                    }

                }
            }

            // If the reader throws, this line is not reached and events stay suppressed on the
            // list.
            RaiseListChangedEvents = true;
        } // end Datasource_Fetch
        #endregion

        #region Data Access - Update

        /// <summary>
        /// Update all changes made to the <see cref="CmbFileInfoList"/> object and its child objects.
        /// </summary>
        protected override void DataPortal_Update()
        {
            if (!Database.UseDB)
                return;

            RaiseListChangedEvents = false;
            using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();
#region Since we dont have relational mapping, we don't need to delete related records
                // Removed items are dropped without issuing deletes, so removing an item from the
                // list leaves its row in the database.
                DeletedList.Clear();
#endregion
                foreach (CmbFileInfo item in this)
                {
                    // Only items that are new and have no key yet are inserted; edits to existing
                    // items are not saved.
                    if (item.IsNew && item.CmbFileInfoID == 0)
                        item.Insert();
                }
            }

            RaiseListChangedEvents = true;
        }
        #endregion

        #region Criteria
        [Serializable()]
        private class Criteria
        {
            private int jobFileID;

            public Criteria(int jobFileID)
            {
                this.jobFileID = jobFileID;
            }

            public int JobFileID
            {
                get { return jobFileID; }
            }
        }
        #endregion
    }
}
