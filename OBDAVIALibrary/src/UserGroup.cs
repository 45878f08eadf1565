/*
 * Edits one user group as a CSLA child object inside UserGroupList. Rows read from a reader or a
 * DataRow become existing objects through MarkOld. NewUserGroup goes through DataPortal_Create,
 * which already writes a row and stores its key. The list's DataPortal_Update calls Insert, Update
 * and DeleteSelf, which persist through UserGroupDB, while Save and the Can* methods allow changes
 * only for the Administrator role. UserGroupExistsCommand counts groups with a given name through
 * a stored procedure.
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
    public class UserGroup : BusinessBase<UserGroup>
    {
        /// <summary>
        /// The registered property descriptors are used only to raise change notifications; the
        /// values themselves live in the private fields below.
        /// </summary>
        private static PropertyInfo<int> UserGroupIDProperty = RegisterProperty<int>(typeof(UserGroup), new PropertyInfo<int>("UserGroupID"));
        private static PropertyInfo<string> UserGroupNameProperty = RegisterProperty<string>(typeof(UserGroup), new PropertyInfo<string>("UserGroupName"));

        #region State Fields
        private int userGroupID;
        private string userGroupName = string.Empty;
        #endregion

        /// <summary>
        /// Unlike the private constructors, this public constructor does not call MarkAsChild, so
        /// CSLA treats the object as a root.
        /// </summary>
        public UserGroup(string nameToSave)
        {
            userGroupName = nameToSave;
        }

        protected override object GetIdValue()
        {
            return userGroupID;
        }

        #region Properties
        public int UserGroupID
        {
            get
            {
                return userGroupID;
            }
            set
            {
                userGroupID = value;
                // Raises the change notification, so assigning the key also makes the object
                // dirty.
                PropertyHasChanged(UserGroupIDProperty);
            }
        }

        public string UserGroupName
        {
            get
            {
                return userGroupName;
            }
            set
            {
                userGroupName = value;
                PropertyHasChanged(UserGroupNameProperty);
            }
        }
        #endregion

        public override string ToString()
        {
            return UserGroupName;
        }

        #region Existance Checks

        public static bool Exists(string userGroupName)
        {
            UserGroupExistsCommand cmd = DataPortal.Execute<UserGroupExistsCommand>(new UserGroupExistsCommand(userGroupName));
            return cmd.Exists;
        }
        #endregion

        #region Authorization Rules
        protected override void AddBusinessRules()
        { }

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
        /// Only the Administrator role may add, edit or delete, because CanAddObject and
        /// CanDeleteObject both forward here.
        /// </summary>
        public static bool CanEditObject()
        {
            bool result = false;

            if (ApplicationContext.User.IsInRole("Administrator"))
                result = true;

            return result;
        }
        #endregion

        #region Factory Methods

        internal static UserGroup NewUserGroup()
        {
            if (!CanAddObject())
                throw new System.Security.SecurityException("User not authorized to add a user group");

            // The data portal builds a fresh instance through the private constructor and runs
            // DataPortal_Create, which inserts a row straight away.
            return DataPortal.Create<UserGroup>();
        }

        internal static UserGroup GetUserGroup(Csla.Data.SafeDataReader dr)
        {
            return new UserGroup(dr);
        }

        internal static UserGroup GetUserGroup(DataRow dr)
        {
            return new UserGroup(dr);
        }

        #endregion

        #region Constructors

        // child constructor
        private UserGroup()
        {
            // prevent direct creation
            // std csla code
            MarkAsChild();
        }

        private UserGroup(Csla.Data.SafeDataReader dr)
        {
            // prevent direct creation
            // std csla code
            MarkAsChild();
            // The result set must contain the UserGroupID and GroupName columns, and MarkOld then
            // flags the row as saved and clean.
            userGroupID = dr.GetInt32("UserGroupID");
            userGroupName = dr.GetString("GroupName");
            MarkOld();
        }

        private UserGroup(DataRow dr)
        {
            // prevent direct creation
            // std csla code
            MarkAsChild();
            userGroupID = (int)dr["UserGroupID"];
            userGroupName = (string)dr["GroupName"];
            MarkOld();
        }
        #endregion

        #region data access

        public override UserGroup Save()
        {
            // All three checks run in order, and the last one applies to every save, so deleting
            // or adding also needs edit rights.
            if (this.IsDeleted && !CanDeleteObject())
                throw new System.Security.SecurityException("User not authorized to remove a user group");
            if (this.IsNew && !CanAddObject())
                throw new System.Security.SecurityException("User not authorized to add a user group");
            if (!CanEditObject())
                throw new System.Security.SecurityException("User not authorized to update a user group");

            return base.Save();
        }

        /// <summary>
        /// Runs on a portal-built instance whose name is still the field's initial empty string, so
        /// the row is created with that name. MarkOld afterwards makes the list's update treat the
        /// group as existing and call Update once it is renamed.
        /// </summary>
        protected override void DataPortal_Create()
        {
            BusinessRules.CheckRules();            
            this.UserGroupID = OBDAVIA.Library.Data.UserGroupDB.CreateUserGroup(this.userGroupName);

            // std csla code
            MarkAsChild();
            MarkOld();
        }

        internal void Insert() 
        {
            // Clean objects are skipped, so calling this twice writes only once.
            if (!IsDirty)
                return;

            this.UserGroupID = OBDAVIA.Library.Data.UserGroupDB.CreateUserGroup(this.userGroupName);

            // std csla code
            MarkAsChild();
            MarkOld();
        }

        internal void Update()
        {
            if (!IsDirty)
                return;

            OBDAVIA.Library.Data.UserGroupDB.UpdateUserGroup(this);
            MarkOld();
        }

        /// <summary>
        /// Does nothing for a clean or never-saved group. After the database delete, MarkNew flags
        /// the instance as unsaved.
        /// </summary>
        internal void DeleteSelf()
        {
            if (!IsDirty)
                return;

            if (IsNew)
                return;

            OBDAVIA.Library.Data.UserGroupDB.DeleteUserGroup(this);
            MarkNew();
        }
        #endregion
    }

    /// <summary>
    /// Sets Exists to true when the UserGroupExists procedure's scalar count is above zero, for
    /// example 1 for one match; the scalar is cast straight to int.
    /// </summary>
    [Serializable()]
    class UserGroupExistsCommand : Csla.CommandBase<UserGroupExistsCommand>
    {
        private string userGroupName;
        private bool exists;

        public bool Exists
        {
            get
            {
                return exists;
            }
        }

        public UserGroupExistsCommand(string userGroupName)
        {
            this.userGroupName = userGroupName;
        }

        protected override void DataPortal_Execute()
        {
            using (SqlConnection cn = new SqlConnection(Data.Database.ConnectionString))
            {
                cn.Open();
                using (SqlCommand command = cn.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "UserGroupExists";
                    command.Parameters.AddWithValue("@userGroupName", this.userGroupName);
                    int result = (int)command.ExecuteScalar();
                    exists = result > 0;
                }
            }
        }
    }
}
