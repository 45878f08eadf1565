/*
 * Holds the saved filters as an editable CSLA list. GetSavedFilters fetches every row returned by
 * the FilterStringsGet stored procedure. Saving the list deletes removed filters, then inserts or
 * updates the rest through each SavedFilter's own data methods. When Database.UseDB is false, both
 * fetch and update do nothing, which leaves an empty list.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library
{
    [Serializable()]
    public class SavedFilterList : BusinessBindingListBase<SavedFilterList, SavedFilter>
    {
        #region Constructors
        
        private SavedFilterList()
        {
            AllowNew = true;
        }
        #endregion // Constructors

        #region Factory

        public static SavedFilterList GetSavedFilters()
        {
            return DataPortal.Fetch<SavedFilterList>(new Criteria());
        }

        #endregion // Factory

        #region Data Access

        /// <summary>
        /// The fetch takes no filter values; this empty object only lets the data portal route the
        /// call to DataPortal_Fetch.
        /// </summary>
        [Serializable()]
        private class Criteria
        {
            public Criteria()
            { }
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            if (!Database.UseDB)
            {
                return;
            }
            // List-change notifications stay off while rows are added, so bound controls are not
            // refreshed once per row.
            RaiseListChangedEvents = false;
            using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();
                using (SqlCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "FilterStringsGet";
                    SqlParameter param =
                        new SqlParameter("@lastUpdated", SqlDbType.DateTime);
                    param.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(param);

                    using (SafeDataReader dr =
                        new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            Add(SavedFilter.GetSavedFilter(dr));
                        }

                    }

                }
            }
            RaiseListChangedEvents = true;
        }

        protected override void DataPortal_Update()
        {
            if (!Database.UseDB)
            {
                return;
            }
            RaiseListChangedEvents = false;
            using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();
                // Deletions run first, and the deleted list is then cleared so removed items are
                // not processed again on the next save.
                foreach (SavedFilter savedFilter in DeletedList)
                {
                    savedFilter.DeleteSelf();
                }
                DeletedList.Clear();
                foreach (SavedFilter savedFilter in this)
                {
                    // A filter that is new and still has key zero is inserted; anything else goes
                    // to Update, which returns early for clean objects.
                    if (savedFilter.IsNew && savedFilter.FilterID == 0)
                    {
                        savedFilter.Insert();
                    }
                    else
                    {
                        savedFilter.Update();
                    }
                }
            }
            RaiseListChangedEvents = true;
        }

        #endregion // Data Access
    }
}
