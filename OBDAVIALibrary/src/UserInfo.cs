/*
 * Edits one user account as a CSLA child inside UserList. A reader row becomes an existing user
 * through the private constructor, which reads six columns by position and hands the same reader
 * to Role.GetRole. NewUserInfo creates a new, unsaved user locally. UserList's DataPortal_Update
 * calls Insert, Update or DeleteSelf, which persist through UserDB, and Insert also adds the user
 * to group 1. Save and the Can* methods allow changes for the Administrator and Power User roles.
 */
using System;

using OBDAVIA.Library.Security;
using Csla;
using Csla.Data;
using System.Data.SqlClient;
using System.Data;

namespace OBDAVIA.Library
{
    [Serializable()]
    public class UserInfo : BusinessBase<UserInfo>
    {
        /// <summary>
        /// These descriptors only name the properties for change notifications; the values are kept
        /// in the private fields.
        /// </summary>
        private static PropertyInfo<string> UsernameProperty = RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("Username"));
        private static PropertyInfo<string> PasswordProperty = RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("Password"));
        private static PropertyInfo<string> FullNameProperty = RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("FullName"));
        private static PropertyInfo<string> EmailProperty = RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("Email"));
        private static PropertyInfo<string> FileUnderProperty = RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("FileUnder"));
        private static PropertyInfo<Role> RoleProperty = RegisterProperty<Role>(typeof(UserInfo), new PropertyInfo<Role>("Role"));

        #region State Fields
        private int userID;        
        private string username;
        private string password;
        private string fullName;
        private string email;
        private string fileUnder;
        private Role role;
        #endregion

        #region Properties
        protected override object GetIdValue()
        {
            return userID;
        }

        /// <summary>
        /// The setter raises no change notification, so assigning the id alone does not make the
        /// user dirty.
        /// </summary>
        public int UserID
        {
            get 
            { 
                return userID; 
            }
            set 
            { 
                userID = value; 
            }
        }

        public string Username
        {
            get 
            { 
                return username; 
            }
            set
            {
                // Assigning the same value again is ignored and does not make the object dirty;
                // the other string setters follow the same rule.
                if (username != value)
                {
                    username = value;
                    PropertyHasChanged(UsernameProperty);
                }
            }
        }

        public string Password
        {
            get 
            { 
                return password; 
            }
            set
            {
                if (password != value)
                {
                    password = value;
                    PropertyHasChanged(PasswordProperty);
                }
            }
        }

        public string FullName
        {
            get 
            { 
                return fullName; 
            }
            set
            {
                if (fullName != value)
                {
                    fullName = value;
                    PropertyHasChanged(FullNameProperty);
                }
            }
        }

        public string Email
        {
            get 
            { 
                return email; 
            }
            set
            {
                if (email != value)
                {
                    email = value;
                    PropertyHasChanged(EmailProperty);
                }
            }
        }

        public string FileUnder
        {
            get 
            { 
                return fileUnder; 
            }
            set
            {
                if (fileUnder != value)
                {
                    fileUnder = value;
                    PropertyHasChanged(FileUnderProperty);
                }
            }
        }

        public Role Role
        {
            get 
            { 
                return role; 
            }
            set
            {
                // While the current role is null, any assignment counts as a change, even null
                // again. Otherwise Equals decides, so setting an equal role object is ignored.
                if (role == null || !role.Equals(value))
                {
                    role = value;
                    PropertyHasChanged(RoleProperty);
                }
            }
        }
        #endregion

        #region Existance Checks

        public static bool Exists(string username)
        {
            UserExistsCommand cmd = DataPortal.Execute<UserExistsCommand>(new UserExistsCommand(username));
            return cmd.Exists;
        }

        #endregion

        #region Authorization Rules
        public static bool CanAddObject()
        {
            return CanEditObject();
        }

        public static bool CanGetObject()
        {
            return true;
        }

        public static bool CanDeleteObject()
        {
            return CanEditObject();
        }

        /// <summary>
        /// Either Administrator or Power User grants edit rights, and CanAddObject and
        /// CanDeleteObject forward here; both role checks always run.
        /// </summary>
        public static bool CanEditObject()
        {
            bool result = false;

            if (ApplicationContext.User.IsInRole("Administrator"))
                result = true;

            if (ApplicationContext.User.IsInRole("Power User"))
                result = true;

            return result;
        }
        #endregion

        #region Factory Methods

        internal static UserInfo NewUserInfo()
        {
            if (!CanAddObject())
                throw new System.Security.SecurityException("User not authorized to add a user");

            // The data portal builds the instance through the private constructor, so it is a
            // child, and DataPortal_Create only checks rules; no database row exists until Insert.
            return DataPortal.Create<UserInfo>();
        }

        internal static UserInfo GetUserInfo(SafeDataReader dr)
        {
            return new UserInfo(dr);
        }
        #endregion

        #region Constructors
        // child constructor
        private UserInfo()
        {
            // prevent direct creation
            // std csla code
            MarkAsChild();
        }

        private UserInfo(SafeDataReader dr)
        {
            // prevent direct creation
            // std csla code
            MarkAsChild();
            // Columns are read by ordinal: 0 id, 1 Username, 2 Password, 3 FullName, 4 Email, 5
            // FileUnder, so any procedure feeding this reader must keep that order.
            userID = dr.GetInt32(0);
            username = dr.GetString(1);
            password = dr.GetString(2);
            fullName = dr.GetString(3);
            email = dr.GetString(4);
            fileUnder = dr.GetString(5);
            // Role.GetRole receives the reader on the same row, so the role data comes from that
            // row.
            role = OBDAVIA.Library.Role.GetRole(dr);
            MarkOld();
        }
        #endregion

        #region data access

        /// <summary>
        /// The checks run in order and the last one applies to every save, so any save needs
        /// Administrator or Power User.
        /// </summary>
        public override UserInfo Save()
        {
            if (this.IsDeleted && !CanDeleteObject())
                throw new System.Security.SecurityException("User not authorized to remove a user");
            if (this.IsNew && !CanAddObject())
                throw new System.Security.SecurityException("User not authorized to add a user");
            if (!CanEditObject())
                throw new System.Security.SecurityException("User not authorized to update a user");

            return base.Save();
        }

        /// <summary>
        /// RunLocal keeps creation on the calling side, without a trip to an application server.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            BusinessRules.CheckRules();
        }

        internal void Insert() 
        {
            if (!IsDirty)
                return;

            // The membership call that follows passes the current UserID with group 1, so that id
            // must hold the new user's key by then.
            OBDAVIA.Library.Data.UserDB.AddUser(this);

            // updated UserGroupMembership table to add user to the "Default" group
            UserGroupMgr.Instance.AddUserGroupMembership(this.UserID, 1);

            // MarkOld clears the new and dirty flags, so the next list save calls Update rather
            // than inserting again.
            MarkOld();
        }

        /// <summary>
        /// Writes only when something changed, then marks the user clean.
        /// </summary>
        internal void Update()
        {
            if (!IsDirty)
                return;

            OBDAVIA.Library.Data.UserDB.UpdateUser(this);
            MarkOld();
        }

        /// <summary>
        /// Clean or never-saved users are skipped. After the delete, MarkNew flags the instance as
        /// unsaved.
        /// </summary>
        internal void DeleteSelf()
        {
            if (!IsDirty)
                return;

            if (IsNew)
                return;

            OBDAVIA.Library.Data.UserDB.DeleteUser(this);
            MarkNew();
        }
        #endregion
    }

    /// <summary>
    /// Sets Exists from the UserExists procedure's scalar count, which is true for any value above
    /// zero.
    /// </summary>
    [Serializable()]
    class UserExistsCommand : Csla.CommandBase<UserExistsCommand>
    {
        private string username;
        private bool exists;

        public bool Exists
        {
            get
            {
                return exists;
            }
        }

        public UserExistsCommand(string username)
        {
            this.username = username;
        }

        protected override void DataPortal_Execute()
        {
            using (SqlConnection cn = new SqlConnection(Data.Database.ConnectionString))
            {
                cn.Open();
                using (SqlCommand command = cn.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "UserExists";
                    command.Parameters.AddWithValue("@username", this.username);
                    int result = (int)command.ExecuteScalar();
                    exists = result > 0;
                }
            }
        }
    }
}
