/*
 * Loads all user groups into a bindable CSLA list and saves edits back in one pass.
 * DataPortal_Fetch fills the list from the UserGroupsGet procedure. DataPortal_Update first
 * deletes removed groups, then inserts or updates the remaining ones. Both return without touching
 * the database when Database.UseDB is false, which leaves an empty list on fetch.
 */
using System;
using Csla;
using Csla.Security;
using Csla.Rules;
using Csla.Data;
using System.Data.SqlClient;
using System.Data;

namespace OBDAVIA.Library
{
    [Serializable()]
    public class UserGroupList : BusinessBindingListBase<UserGroupList, UserGroup>
    {
        #region Factory Methods

        private UserGroupList()
        {
            AllowNew = true;
        }

        public static UserGroupList GetUserGroups() 
        {
            return DataPortal.Fetch<UserGroupList>(new Criteria());
        }

        public UserGroup AddUserGroup()
        {
            // Throws SecurityException for non-Administrators before anything is added; a
            // permitted call already has a database row.
            UserGroup ug = UserGroup.NewUserGroup();
            this.Add(ug);
            return ug;
        }
        #endregion


        #region Data Access

        [Serializable()]
        private class Criteria
        {
            public Criteria() { }           // basic trivial constructor
        }


        private void DataPortal_Fetch(Criteria criteria)
        {
            if (!Library.Data.Database.UseDB)
            {
                return;
            }

            // Notifications are switched off while loading so bound controls are not refreshed
            // once per row, and they are switched back on afterwards.
            RaiseListChangedEvents = false;
            using (SqlConnection cn = new SqlConnection(Library.Data.Database.ConnectionString))
            {
                cn.Open();
                using (SqlCommand command = cn.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "UserGroupsGet";

                    SqlParameter parameter = new SqlParameter("@lastUpdated", SqlDbType.DateTime);
                    parameter.Direction = ParameterDirection.Output;
                    command.Parameters.Add(parameter);

                    using (SafeDataReader dr = new SafeDataReader(command.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            this.Add(UserGroup.GetUserGroup(dr));
                        }
                    }
                }
            }
            RaiseListChangedEvents = true;
        }

        protected override void DataPortal_Update()
        {
            if (!Library.Data.Database.UseDB)
            {
                return;
            }

            RaiseListChangedEvents = false;
            using (SqlConnection cn = new SqlConnection(Library.Data.Database.ConnectionString))
            {
                cn.Open();

                // delete dirty items
                foreach (UserGroup userGroup in DeletedList)
                {
                    userGroup.DeleteSelf();
                }
                // Clearing DeletedList after the loop stops the same groups from being deleted
                // again on the next save.
                DeletedList.Clear();

                foreach (UserGroup userGroup in this)
                {
                    // A group counts for insert only when it is new and has no key yet. Groups
                    // from AddUserGroup were marked old on creation, so they go to Update instead.
                    if (userGroup.IsNew && userGroup.UserGroupID == 0)
                        userGroup.Insert();
                    else
                        userGroup.Update();
                }
            }
            RaiseListChangedEvents = true;
        }
        #endregion
    }
}
