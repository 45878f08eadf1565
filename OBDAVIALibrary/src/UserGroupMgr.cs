/*
 * Keeps one shared, lazily loaded cache of user groups and one of all user group memberships, both
 * reached through the static Instance. Each property fetches its list on first use, and the
 * Get...(true) methods drop a cache so the next read fetches it again. Lookups walk the cached
 * list and return the first match or null. Changes stay in the cached lists until a Save method
 * replaces the cache with the list Save returns and raises the matching updated event.
 */
using System;
using System.Collections.Generic;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Library
{
    public class UserGroupMgr
    {
        private UserGroupList userGroups;
        private UserGroupMembershipList userGroupMemberships;
        public event EventHandler UserGroupListUpdatedEvent;
        public UserGroupList UserGroups
        {
            get
            {
                // Null means the list was not loaded yet or was cleared by a forced reload.
                if (userGroups == null)
                {
                    userGroups = UserGroupList.GetUserGroups();
                }
                return userGroups;
            }
        }
        public UserGroupList GetUserGroups(bool forceDatabaseGet)
        {
            if (forceDatabaseGet)
                userGroups = null;

            return UserGroups;
        }
        public UserGroup GetUserGroup(int userGroupID)
        {
            foreach (UserGroup userGroup in UserGroups)
            {
                if (userGroup.UserGroupID == userGroupID)
                {
                    return userGroup;
                }
            }
            return null;

        }
        public UserGroup GetUserGroup(string userGroupName)
        {
            foreach (UserGroup userGroup in UserGroups)
            {
                // Group names are compared ordinally and case-sensitively.
                if (userGroup.UserGroupName == userGroupName)
                {
                    return userGroup;
                }
            }
            return null;

        }

        public event EventHandler UserGroupMembershipListUpdatedEvent;
        public UserGroupMembershipList UserGroupMemberships
        {
            get
            {
                if (userGroupMemberships == null)
                {
                    userGroupMemberships = UserGroupMembershipList.GetUserGroupMemberships();
                }
                return userGroupMemberships;
            }
        }
        public UserGroupMembershipList GetUserGroupMemberships(bool forceDatabaseGet)
        {
            if (forceDatabaseGet)
                userGroupMemberships = null;

            return UserGroupMemberships;
        }
        public UserGroupMembership GetUserGroupMembership(int userGroupMembershipID)
        {
            foreach (UserGroupMembership userGroupMembership in UserGroupMemberships)
            {
                if (userGroupMembership.UserGroupMembershipID == userGroupMembershipID)
                {
                    return userGroupMembership;
                }
            }
            return null;
        }
        public UserGroupMembership GetUserGroupMembershipForUser(int userID)
        {
            foreach (UserGroupMembership userGroupMembership in UserGroupMemberships)
            {
                // Returns only the first membership found for the user, even if the user belongs
                // to several groups.
                if (userGroupMembership.UserID == userID)
                {
                    return userGroupMembership;
                }
            }
            return null;
        }
        public void DeleteUserGroup(UserGroup userGroupToDelete)
        {
            // Uses the field, so UserGroups must have been read first. The removal reaches the
            // database on SaveUserGroups.
            userGroups.Remove(userGroupToDelete);
        }
        public void SaveUserGroups()
        {
            try
            {
                userGroups = userGroups.Save();
                RefreshUserGroups();
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
                throw exc;
            }
        }
        public void RefreshUserGroups()
        {
            if (UserGroupListUpdatedEvent != null)
            {
                UserGroupListUpdatedEvent(this, EventArgs.Empty);
            }
        }
        public UserGroupMembership AddUserGroupMembership(int userID, int userGroupID)
        {
            UserGroupMembership userGroupMembership = new UserGroupMembership(userID, userGroupID);
            // The membership is added to the cached list, which is then saved at once so the new
            // membership gets its id.
            UserGroupMemberships.Add(userGroupMembership);
            // Saves the whole cached list, so any other pending edits or removals in it are
            // written too.
            userGroupMemberships = UserGroupMemberships.Save();   // It's actually not enough to simply add the membership to the collection as the db can't lookup the UserGroupMembershipID fast enough.  But after a save the UserGroupMembershipID will come back.
            // Example: with 3 cached memberships, the new one lands at index 3, which is Count - 1
            // after the save. This relies on Save keeping the order, with the new item last.
            return userGroupMemberships[userGroupMemberships.Count - 1];
        }
        public void DeleteUserGroupMembership(UserGroupMembership userGroupMembershipToDelete)
        {
            // Only queues the removal; the row is deleted on SaveUserGroupMemberships.
            UserGroupMemberships.Remove(userGroupMembershipToDelete);
        }
        public void SaveUserGroupMemberships()
        {
            try
            {
                // On failure the exception is published and rethrown, the event is not raised, and
                // the cache keeps the unsaved list.
                userGroupMemberships = UserGroupMemberships.Save();
                RefreshUserGroupMemberships();
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
                throw exc;
            }
        }
        public void RefreshUserGroupMemberships()
        {
            if (UserGroupMembershipListUpdatedEvent != null)
            {
                UserGroupMembershipListUpdatedEvent(this, EventArgs.Empty);
            }
        }
        public static readonly UserGroupMgr Instance = new UserGroupMgr();
    }
}
