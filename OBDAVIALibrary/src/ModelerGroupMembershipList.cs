/*
 * Loads modeler group memberships from the database into an editable, bindable list and saves the
 * list's changes. The two GetModelerGroupMemberships overloads build a Criteria that asks either
 * for every membership or for one group's memberships. DataPortal.Fetch routes that Criteria to
 * DataPortal_Fetch, which picks the stored procedure from its flag. Saving the list reaches
 * DataPortal_Update, which deletes removed items before it inserts or updates the remaining ones.
 * Nothing is read or written when Database.UseDB is false.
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
    // ---------------------------------------------------------- //

    [Serializable()]
    public class ModelerGroupMembershipList : BusinessBindingListBase<ModelerGroupMembershipList, ModelerGroupMembership>
    {
        #region Business Methods

        // ---------------------------------------------------------- //

        private ModelerGroupMembershipList()
        {
            // The following is the way to allow users to add new modeler group memberships
            // to the list.
            this.AllowNew = true;
        }

        // ---------------------------------------------------------- //

        public static ModelerGroupMembershipList GetModelerGroupMemberships()
        {
            // A simple DataPortal.Fetch call will attempt to retrieve the ModelerGroupMembershipList via Server Side
            // Datanportal by using the Criteria class we defined below in this module. 
            return DataPortal.Fetch<ModelerGroupMembershipList>(new Criteria());
        }

        // ---------------------------------------------------------- //

        public static ModelerGroupMembershipList GetModelerGroupMemberships(int modelerGroupID)
        {
            // A simple DataPortal.Fetch call will attempt to retrieve the ModelerGroupMembershipList via Server Side
            // Datanportal by using the Criteria class we defined below in this module. 
            return DataPortal.Fetch<ModelerGroupMembershipList>(new Criteria(modelerGroupID));
        }

        // ---------------------------------------------------------- //

        [Serializable()]
        private class Criteria
        {
            /// <summary>
            /// True when every membership is wanted; modelerGroupID is then ignored.
            /// </summary>
            private bool getAll;
            private int modelerGroupID;


            public Criteria(int groupID)
            {
                getAll = false;
                modelerGroupID = groupID;
            }

            /// <summary>
            /// Asks for every membership; the group id stays 0 and is never sent.
            /// </summary>
            public Criteria()
            {
                getAll = true;
                modelerGroupID = 0;
            }

            public bool GetAll
            {
                get { return getAll; }
            }

            public int GroupID
            {
                get { return modelerGroupID; }
            }
        }

        // ---------------------------------------------------------- //

        private void DataPortal_Fetch(Criteria criteria)
        {
            if (!Database.UseDB)
            {
                return;
            }

            // Events stay off during the load so bound views are not refreshed for every added
            // row.
            RaiseListChangedEvents = false;

            using (var cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();

                using (var cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.StoredProcedure;
                    // Example: new Criteria(7) runs ModelerGetMembershipGroup with @modelerGroupID
                    // = 7, while new Criteria() runs ModelerGroupMembershipGetAll with no
                    // parameters.
                    if (criteria.GetAll)
                    {
                        cm.CommandText = "ModelerGroupMembershipGetAll";
                    }
                    else
                    {
                        cm.CommandText = "ModelerGetMembershipGroup";
                        cm.Parameters.AddWithValue("@modelerGroupID", criteria.GroupID);
                    }
                    

                    cm.CommandType = CommandType.StoredProcedure;

                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            // Each row becomes one child membership built by
                            // ModelerGroupMembership.GetModelerGroupMembership.
                            this.Add(ModelerGroupMembership.GetModelerGroupMembership(dr));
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

                // Deletions run first, and DeletedList is cleared afterwards so the same items are
                // not deleted on the next save.
                foreach (ModelerGroupMembership modelerGroupMembership in this.DeletedList)
                {
                    modelerGroupMembership.DeleteSelf();
                }

                this.DeletedList.Clear();

                // Loop through each non-deleted child object and call its Update()
                // method
                foreach (ModelerGroupMembership modelerGroupMembership in this)
                {
                    if (modelerGroupMembership.IsNew)
                    {
                        // An id of 0 means the row was never stored, so it is inserted. Otherwise
                        // the item is updated, even when it is flagged new.
                        if (modelerGroupMembership.ModelerGroupMembershipID == 0)
                            modelerGroupMembership.Insert();
                        else
                            modelerGroupMembership.Update();
                    }
                    else
                    {
                        modelerGroupMembership.Update();
                    }
                }
            }

            RaiseListChangedEvents = true;
        }

        // ---------------------------------------------------------- //

        #endregion
    }
}
