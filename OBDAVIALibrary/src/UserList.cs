/*
 * Loads users into a bindable CSLA list, either all of them or only the members of one group, and
 * saves edits back. The private Criteria carries that choice to DataPortal_Fetch, which picks the
 * UsersGet or UsersGetForUserGroup procedure and builds a UserInfo for each row. DataPortal_Update
 * deletes removed users first, then inserts new ones and updates the rest.
 */
using System;
using Csla;
using Csla.Security;
using Csla.Rules;
using Csla.Data;
using System.Data.SqlClient;
using System.Data;
using OBDAVIA.Utilities;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Library
{
    [Serializable()]
    public class UserList : BusinessBindingListBase<UserList, UserInfo>
    {
        #region Factory Methods

        private UserList()
        {
            AllowNew = true;
        }

        public UserInfo AddUser()
        {
            // Throws SecurityException unless the caller is Administrator or Power User, and the
            // new user stays unsaved until the list is saved.
            UserInfo user = UserInfo.NewUserInfo();
            this.Add(user);
            return user;
        }

        public static UserList GetUsers()
        {
            return DataPortal.Fetch<UserList>(new Criteria());
        }

        public static UserList GetUsersInGroup(int userGroupID)
        {
            return DataPortal.Fetch<UserList>(new Criteria(userGroupID));
        }
        #endregion


        #region Data Access

        /// <summary>
        /// GetAll true means every user and ignores GroupID. The group constructor sets it to
        /// false, so new Criteria(3) fetches group 3 only.
        /// </summary>
        [Serializable()]
        private class Criteria 
        {
            private int userGroupID;
            private bool getAll;

            // used to get users in a specific group
            public Criteria(int groupID)
            {
                getAll = false;
                this.userGroupID = groupID;
            }

            // used to get ALL the users
            public Criteria() 
            {
                getAll = true;
                this.userGroupID = 0;
            }

            public bool GetAll
            {
                get
                {
                    return this.getAll;
                }
            }

            public int GroupID
            {
                get
                {
                    return this.userGroupID;
                }
            }
        }


        private void DataPortal_Fetch(Criteria criteria)
        {
            // Change notifications are paused while rows are added and restored afterwards, so
            // bound views refresh once.
            RaiseListChangedEvents = false;
            using (SqlConnection cn = new SqlConnection(Library.Data.Database.ConnectionString))
            {
                cn.Open();
                using (SqlCommand command = cn.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    if (criteria.GetAll == true)
                        command.CommandText = "UsersGet";
                    else
                    {
                        command.CommandText = "UsersGetForUserGroup";
                        // Only the group form sends a parameter; UsersGet is called with none.
                        command.Parameters.AddWithValue("@userGroupID", criteria.GroupID);
                    }

                    using (SafeDataReader dr = new SafeDataReader(command.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            this.Add(UserInfo.GetUserInfo(dr));
                        }
                    }
                }
            }
            RaiseListChangedEvents = true;
        }

        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;
            using (SqlConnection cn = new SqlConnection(Library.Data.Database.ConnectionString))
            {
                cn.Open();
                foreach (UserInfo user in DeletedList)
                {
                    user.DeleteSelf();
                }
                // DeletedList is cleared so removed users are not deleted again on the next save.
                DeletedList.Clear();

                foreach (UserInfo user in this)
                {
                    // New users go to Insert because UserInfo creation leaves them new. Loaded
                    // users go to Update, which skips clean ones.
                    if (user.IsNew)
                        user.Insert();
                    else
                        user.Update();
                }
            }
            RaiseListChangedEvents = true;
        }
        #endregion
    }
}
