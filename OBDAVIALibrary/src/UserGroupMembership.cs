/*
 * Represents one link between a user id and a user group id as an editable CSLA child object. Rows
 * read by UserGroupMembershipList arrive through the SafeDataReader factory and are marked old,
 * while new links come from the public constructor. The list's save calls Insert, Update or
 * DeleteSelf. Those methods skip clean objects and hand the database work to
 * UserGroupMembershipDB. The static Can... methods gate adding, editing and deleting on the
 * Administrator role.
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
    public class UserGroupMembership : BusinessBase<UserGroupMembership>
    {
        // ---------------------------------------------------------- //
        // Private Members

        private int userGroupMembershipID;
        private int userID;
        private int userGroupID;

        /// <summary>
        /// The registered property infos let the setters report changes per property through
        /// PropertyHasChanged, which marks the object dirty.
        /// </summary>
        private static PropertyInfo<int> UserGroupMembershipIDProperty = RegisterProperty<int>(typeof(UserGroupMembership), new PropertyInfo<int>("UserGroupMembershipID"));
        private static PropertyInfo<int> UserIDProperty = RegisterProperty<int>(typeof(UserGroupMembership), new PropertyInfo<int>("UserID"));
        private static PropertyInfo<int> GroupIDProperty = RegisterProperty<int>(typeof(UserGroupMembership), new PropertyInfo<int>("GroupID"));

        // ---------------------------------------------------------- //
        // Constructors

        // ---------------------------------------------------------- //

        public UserGroupMembership(int userID, int groupID)
        {
            // The fields are set directly, so no property-change notification runs here.
            this.userID = userID;
            this.userGroupID = groupID;
        }

        // ---------------------------------------------------------- //

        private UserGroupMembership()
        {
            MarkAsChild();
        }

        // ---------------------------------------------------------- //

        private UserGroupMembership(SafeDataReader dr)
        {
            // MarkAsChild ties the object to its parent list. MarkOld after loading flags it as
            // existing and unchanged, so the next save updates it rather than inserting it.
            MarkAsChild();
            userGroupMembershipID = dr.GetInt32("UserGroupMembershipID");
            userGroupID = dr.GetInt32("UserGroupID");
            userID = dr.GetInt32("UserID");
            MarkOld();
        }

        // ---------------------------------------------------------- //

        private UserGroupMembership(DataRow dr)
        {
            MarkAsChild();
            userGroupMembershipID = (int)dr["UserGroupMembershipID"];
            userGroupID = (int)dr["UserGroupID"];
            // This line goes through the setter, which records a change; the MarkOld below clears
            // that change again.
            UserID = (int)dr["UserID"];
            MarkOld();
        }

        // ---------------------------------------------------------- //
        // Implicit Methods

        // ---------------------------------------------------------- //

        protected override object GetIdValue()
        {
            // Every unsaved membership has id 0 here, so new objects share the same id value until
            // they are stored.
            return userGroupMembershipID;
        }

        // ---------------------------------------------------------- //

        protected override void AddBusinessRules()
        {
        }

        // ---------------------------------------------------------- //
        // Public Properties

        // ---------------------------------------------------------- //

        public int UserGroupMembershipID
        {
            get { return userGroupMembershipID; }
            set
            {
                userGroupMembershipID = value;
                PropertyHasChanged(UserGroupMembershipIDProperty);
            }
        }

        // ---------------------------------------------------------- //

        public int UserID
        {
            get { return userID; }
            set
            {
                userID = value;
                PropertyHasChanged(UserIDProperty);
            }
        }

        // ---------------------------------------------------------- //

        public int GroupID
        {
            get { return userGroupID; }
            set
            {
                userGroupID = value;
                PropertyHasChanged(GroupIDProperty);
            }
        }

        // ---------------------------------------------------------- //
        /// <summary>
        /// Is the current user allowed to add a UserGroupMembership object?
        /// </summary>
        public static bool CanAddObject()
        {
            // Adding needs the same right as editing.
            if (CanEditObject())
            {
                return true;
            }
            return false;
        }

        // ---------------------------------------------------------- //
        /// <summary>
        /// Is the current user allowed to get a UserGroupMembership object?
        /// </summary>
        public static bool CanGetObject()
        {
            return true;
        }

        // ---------------------------------------------------------- //
        /// <summary>
        /// Is the current user allowed to delete a UserGroupMembership object?
        /// </summary>
        public static bool CanDeleteObject()
        {
            return CanEditObject();
        }

        // ---------------------------------------------------------- //
        /// <summary>
        /// Is the current user allowed to edit a UserGroupMembership object?
        /// </summary>
        public static bool CanEditObject()
        {
            // Only members of the Administrator role may edit; CanAddObject and CanDeleteObject
            // both depend on this check.
            if (Csla.ApplicationContext.User.IsInRole("Administrator"))
            {
                return true;
            }
            return false;
        }

        // ---------------------------------------------------------- //
        // Factory Methods

        // ---------------------------------------------------------- //

        internal static UserGroupMembership GetUserGroupMembership(SafeDataReader dr)
        {
            return new UserGroupMembership(dr);
        }

        // ---------------------------------------------------------- //

        internal static UserGroupMembership GetUserGroupMembership(DataRow dr)
        {
            return new UserGroupMembership(dr);
        }

        // ---------------------------------------------------------- //
        // Data Access

        // ---------------------------------------------------------- //

        public override UserGroupMembership Save()
        {
            return base.Save();
        }

        // ---------------------------------------------------------- //

        protected override void DataPortal_Create()
        {
            Log.Write(LogLevel.VERBOSE, string.Format("UserGroupMembership DataPortal_Create()"));
            BusinessRules.CheckRules();
            // Rules are checked first. The row is then created at once from the current user and
            // group ids, and the id returned for it is kept.
            userGroupMembershipID = UserGroupMembershipDB.CreateUserGroupMembership(userID, userGroupID);
            MarkAsChild();
            MarkOld();
        }

        // ---------------------------------------------------------- //

        internal void Insert()
        {
            // A clean object is skipped. Otherwise the new row's id is stored, and MarkOld makes
            // later saves go through Update.
            if (!this.IsDirty)
            {
                return;
            }
            userGroupMembershipID = UserGroupMembershipDB.CreateUserGroupMembership(userID, userGroupID);
            MarkAsChild();
            MarkOld();
        }

        // ---------------------------------------------------------- //

        internal void Update()
        {
            if (!this.IsDirty)
            {
                return;
            }
            UserGroupMembershipDB.UpdateUserGroupMembership(this);
            // MarkOld resets the dirty flag after the database write.
            MarkOld();
        }

        // ---------------------------------------------------------- //

        internal void DeleteSelf()
        {
            // Only a changed, already stored membership reaches the database delete; a clean or
            // never-saved one returns at once.
            if (!this.IsDirty)
            {
                return;
            }
            if (this.IsNew)
            {
                return;
            }
            UserGroupMembershipDB.DeleteUserGroupMembership(this);
            // After deletion the object is flagged new, so saving it again would take the insert
            // path.
            MarkNew();
        }

        // ---------------------------------------------------------- //
    }
}
