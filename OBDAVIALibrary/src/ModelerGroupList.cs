/*
 * Loads all modeler groups from the database into an editable, bindable list and writes the list's
 * changes back. GetModelerGroups runs DataPortal.Fetch with an empty Criteria. That call lands in
 * DataPortal_Fetch, where each stored-procedure row becomes one ModelerGroup child. Saving the
 * list reaches DataPortal_Update, which first deletes the items removed from the list and then
 * inserts or updates the rest. Both data-portal methods return without touching the database when
 * Database.UseDB is false, so the fetch then leaves the list empty.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Data;
using OBDAVIA.Library.Data;
using OBDAVIA.Utilities.Logging;

using Csla;
using Csla.Data;

namespace OBDAVIA.Library
{
    [Serializable]
    public class ModelerGroupList : BusinessBindingListBase<ModelerGroupList, ModelerGroup>
    {
        #region Business Methods

        // ---------------------------------------------------------- //

        private ModelerGroupList()
        {
            // The following is the way to allow users to add new modeler groups
            // to the list.
            this.AllowNew = true;
        }

        // ---------------------------------------------------------- //

        public static ModelerGroupList GetModelerGroups()
        {
            // A simple DataPortal.Fetch call will attempt to retrieve the ModelerGroupList via Server Side
            // Datanportal by using the Criteria class we defined below in this module. 
            return DataPortal.Fetch<ModelerGroupList>(new Criteria());
        }

        // ---------------------------------------------------------- //

        public ModelerGroup AddModelerGroup()
        {
            // The new group is created unsaved and reaches the database only when the whole list
            // is saved.
            ModelerGroup modelerGroup = ModelerGroup.NewModelerGroup();
            this.Add(modelerGroup);
            return modelerGroup;
        }

        // ---------------------------------------------------------- //

        [Serializable()]
        private class Criteria
        {
            /// <summary>
            /// Carries no data; its type only selects this list's DataPortal_Fetch overload.
            /// </summary>
            public Criteria()
            {

            }
        }

        // ---------------------------------------------------------- //

        private void DataPortal_Fetch(Criteria criteria)
        {
            if (!Database.UseDB)
            {
                return;
            }

            // List-changed events are off while rows are added, so bound controls are not notified
            // once per row; they are switched back on after the load.
            RaiseListChangedEvents = false;

            using (var cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();

                using (var cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = "ModelerGroupsGet";

                    // The output parameter is added for the procedure call; its value is not read
                    // after the fetch.
                    SqlParameter lastUpdated = new SqlParameter("@lastUpdated", SqlDbType.DateTime);
                    lastUpdated.Direction = ParameterDirection.Output;
                    cm.Parameters.Add(lastUpdated);

                    // SafeDataReader wraps the raw reader, and ModelerGroup.GetModelerGroup builds
                    // one child from the current row.
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            this.Add(ModelerGroup.GetModelerGroup(dr));
                        }
                    }
                }
            }

            RaiseListChangedEvents = true;
        }

        // ---------------------------------------------------------- //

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

                // Removed items wait in DeletedList until save. They are deleted first, and the
                // list is then emptied so a later save does not delete them again.
                foreach (ModelerGroup modelerGroup in this.DeletedList)
                {
                    modelerGroup.DeleteSelf();
                }

                this.DeletedList.Clear();

                // Loop through each non-deleted child object and call its Update()
                // method
                foreach (ModelerGroup modelerGroup in this)
                {
                    // A new group whose ModelerGroupID is 0 has never been stored, so it is
                    // inserted. A new group that already holds an id, and every loaded group, goes
                    // through Update.
                    if (modelerGroup.IsNew)
                    {
                        if (modelerGroup.ModelerGroupID == 0)
                        {
                            modelerGroup.Insert();
                        }
                        else
                            modelerGroup.Update();
                    }
                    else
                    {
                        modelerGroup.Update();
                    }
                }
            }

            RaiseListChangedEvents = true;
        }

        // ---------------------------------------------------------- //

        #endregion
    }
}
