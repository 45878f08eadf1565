/*
 * Loads user group memberships into an editable, bindable list and saves the list's changes. A
 * Criteria built by either GetUserGroupMemberships overload tells DataPortal_Fetch whether to run
 * the all-memberships procedure or the one-group procedure. Each row then becomes a
 * UserGroupMembership child. DataPortal_Update deletes removed items through DeleteSelf, then
 * inserts or updates the rest through each child's own Insert and Update. Both data-portal methods
 * return without touching the database when Database.UseDB is false.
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
    [Serializable()]
    public class UserGroupMembershipList : BusinessBindingListBase<UserGroupMembershipList, UserGroupMembership>
    {
        /// <summary>
        /// AllowNew lets bound grids add rows to the list.
        /// </summary>
        private UserGroupMembershipList()
        {
            // The following is the way to allow users to add new user group memberships
            // to the list.
            this.AllowNew = true;
        }
        public static UserGroupMembershipList GetUserGroupMemberships()
        {
            // A simple DataPortal.Fetch call will attempt to retrieve the UserGroupMembershipList via Server Side
            // Datanportal by using the Criteria class we defined below in this module. 
            return DataPortal.Fetch<UserGroupMembershipList>(new Criteria());
        }
        public static UserGroupMembershipList GetUserGroupMemberships(int userGroupID)
        {
            // A simple DataPortal.Fetch call will attempt to retrieve the UserGroupMembershipList via Server Side
            // Datanportal by using the Criteria class we defined below in this module. 
            return DataPortal.Fetch<UserGroupMembershipList>(new Criteria(userGroupID));
        }
        [Serializable()]
        private class Criteria
        {
            /// <summary>
            /// True selects every membership; userGroupID is then ignored.
            /// </summary>
            private bool getAll;
            private int userGroupID;


            public Criteria(int groupID)
            {
                getAll = false;
                userGroupID = groupID;
            }

            public Criteria()
            {
                getAll = true;
                userGroupID = 0;
            }

            public bool GetAll
            {
                get { return getAll; }
            }

            public int GroupID
            {
                get { return userGroupID; }
            }
        }
        private void DataPortal_Fetch(Criteria criteria)
        {
            if (!Database.UseDB)
            {
                return;
            }

            // Events are suppressed while rows are appended, so bound controls are not refreshed
            // once per row.
            RaiseListChangedEvents = false;

            using (var cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();

                using (var cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.StoredProcedure;
                    // Example: new Criteria(3) runs UserGetMembershipGroup with @userGroupID = 3,
                    // while new Criteria() runs UserGroupMembershipGetAll with no parameter.
                    if (criteria.GetAll)
                    {
                        cm.CommandText = "UserGroupMembershipGetAll";
                    }
                    else
                    {
                        cm.CommandText = "UserGetMembershipGroup";
                        cm.Parameters.AddWithValue("@userGroupID", criteria.GroupID);
                    }

                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            this.Add(UserGroupMembership.GetUserGroupMembership(dr));
                        }
                    }
                }
            }

            RaiseListChangedEvents = true;
        }
        protected override void DataPortal_Update()
        {
            // The two log lines bracket the UseDB check. If only the first one appears, the update
            // stopped before reaching the database.
            Log.Write(LogLevel.VERBOSE, string.Format("UserGroupMembershipList 1 DataPortal_Update()"));
            if (!Database.UseDB)
            {
                return;
            }
            Log.Write(LogLevel.VERBOSE, string.Format("UserGroupMembershipList 2 DataPortal_Update()"));

            RaiseListChangedEvents = false;

            using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();

                // Removed items are deleted first, and DeletedList is then cleared so a later save
                // does not repeat them. DeleteSelf itself skips clean or never-stored items.
                foreach (UserGroupMembership userGroupMembership in this.DeletedList)
                {
                    userGroupMembership.DeleteSelf();
                }
                this.DeletedList.Clear();
                foreach (UserGroupMembership userGroupMembership in this)
                {
                    if (userGroupMembership.IsNew)
                    {
                        // Example: a membership made with the public constructor still has id 0
                        // and is inserted; an item that already holds an id goes to Update.
                        if (userGroupMembership.UserGroupMembershipID == 0)
                            userGroupMembership.Insert();
                        else
                            userGroupMembership.Update();
                    }
                    else
                    {
                        userGroupMembership.Update();
                    }
                }
            }

            RaiseListChangedEvents = true;
        }
    }
}
