/*
 * Keeps one shared, lazily loaded cache of modeler groups and one of all modeler group
 * memberships, both reached through the static Instance. The ModelerGroups and
 * ModelerGroupMemberships properties fetch their list from the database on first use. The
 * Get...(true) methods drop a cache so the next read fetches it again. Edits go into the cached
 * lists and reach the database when a Save method replaces the cache with the list Save returns;
 * the matching updated event is then raised for listeners. Lookups walk the cached list and return
 * the first match or null.
 */
using System;
using System.Collections.Generic;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Library
{
    // ---------------------------------------------------------- //
    
    public class ModelerGroupMgr
    {
        #region private member variables

        // ---------------------------------------------------------- //

        private ModelerGroupList modelerGroups;

        /// <summary>
        /// Holds every membership, not one group's. GetModelerGroupMembershipsForGroup fetches a
        /// separate list and leaves this cache alone.
        /// </summary>
        private ModelerGroupMembershipList modelerGroupMemberships;

        // ---------------------------------------------------------- //

        #endregion

        #region methods for modelerGroups

        // ---------------------------------------------------------- //

        public event EventHandler ModelerGroupListUpdatedEvent;

        // ---------------------------------------------------------- //

        public ModelerGroupList ModelerGroups
        {
            get
            {
                // Null means the list was never loaded or was dropped by a forced reload.
                if (modelerGroups == null)
                {
                    modelerGroups = ModelerGroupList.GetModelerGroups();
                }
                return modelerGroups;
            }
        }

        // ---------------------------------------------------------- //

        public ModelerGroupList GetModelerGroups(bool forceDatabaseGet)
        {
            // Clearing the field makes the property fetch again. Any unsaved edits in the old list
            // can then no longer be reached through this manager.
            if (forceDatabaseGet)
                modelerGroups = null;

            return ModelerGroups;
        }

        // ---------------------------------------------------------- //

        public ModelerGroup GetModelerGroup(int modelerGroupID)
        {
            foreach (ModelerGroup modelerGroup in ModelerGroups)
            {
                // Linear search: with duplicate ids the first one in list order wins, and null is
                // returned when none match.
                if (modelerGroup.ModelerGroupID == modelerGroupID)
                {
                    return modelerGroup;
                }
            }
            return null;

        }

        // ---------------------------------------------------------- //

        public ModelerGroup GetModelerGroup(string modelerGroupName)
        {
            foreach (ModelerGroup modelerGroup in ModelerGroups)
            {
                // The == comparison on strings is ordinal and case-sensitive.
                if (modelerGroup.ModelerGroupName == modelerGroupName)
                {
                    return modelerGroup;
                }
            }
            return null;

        }

        // ---------------------------------------------------------- //

        public void DeleteModelerGroup(ModelerGroup modelerGroupToDelete)
        {
            // Uses the field, so ModelerGroups must have been read first. Removal only queues the
            // group in the list's DeletedList; its database row is deleted on SaveModelerGroups.
            modelerGroups.Remove(modelerGroupToDelete);
        }

        // ---------------------------------------------------------- //

        public void SaveModelerGroups()
        {
            try
            {
                // Save returns a new list instance, so the field is replaced with it; keeping the
                // old reference would cache the pre-save objects.
                modelerGroups = modelerGroups.Save();
                // Listeners hear about the change only after a successful save. On failure the
                // exception is published and rethrown, and the cache keeps the unsaved list.
                RefreshModelerGroups();
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
                throw exc;
            }
        }

        // ---------------------------------------------------------- //

        public void RefreshModelerGroups()
        {
            if (ModelerGroupListUpdatedEvent != null)
            {
                ModelerGroupListUpdatedEvent(this, EventArgs.Empty);
            }
        }

        // ---------------------------------------------------------- //

        #region methods for modelerGroupMemberships

        // ---------------------------------------------------------- //

        public event EventHandler ModelerGroupMembershipListUpdatedEvent;

        // ---------------------------------------------------------- //

        public ModelerGroupMembershipList ModelerGroupMemberships
        {
            get
            {
                if (modelerGroupMemberships == null)
                {
                    modelerGroupMemberships = ModelerGroupMembershipList.GetModelerGroupMemberships();
                }
                return modelerGroupMemberships;
            }
        }

        // ---------------------------------------------------------- //

        public ModelerGroupMembershipList GetModelerGroupMemberships(bool forceDatabaseGet)
        {
            if (forceDatabaseGet)
                modelerGroupMemberships = null;

            return ModelerGroupMemberships;
        }

        // ---------------------------------------------------------- //

        public ModelerGroupMembershipList GetModelerGroupMembershipsForGroup(int modelerGroupID)
        {
            // Always fetches from the database and does not touch the cached full list.
            return ModelerGroupMembershipList.GetModelerGroupMemberships(modelerGroupID);
        }

        // ---------------------------------------------------------- //


        public ModelerGroupMembership GetModelerGroupMembershipForModeler(string modelerName)
        {
            foreach (ModelerGroupMembership modelerGroupMembership in ModelerGroupMemberships)
            {
                // Equals makes an ordinal, case-sensitive match, and the first membership found
                // for the modeler is returned.
                if (modelerGroupMembership.ModelerName.Equals(modelerName))
                {
                    return modelerGroupMembership;
                }
            }
            return null;
        }

        // ---------------------------------------------------------- //

        public ModelerGroupMembership AddModelerGroupMembership(string modelerName, int modelerGroupID)
        {
            ModelerGroupMembership modelerGroupMembership = new ModelerGroupMembership(modelerName, modelerGroupID);
            // Forces a fresh load first, which drops any unsaved edits in the previous cache, then
            // adds the new membership to the fresh list.
            GetModelerGroupMemberships(true).Add(modelerGroupMembership);
            // Example: if the reload returns 5 memberships, the new one sits at index 5. After
            // Save, the item at index 5 of the returned list, now carrying its stored id, is
            // handed back. This relies on Save keeping the item order.
            int membershipIndex = ModelerGroupMemberships.IndexOf(modelerGroupMembership);
            // Save returns a new list instance, so the cache is replaced with it.
            modelerGroupMemberships = ModelerGroupMemberships.Save();   // It's actually not enough to simply add the membership to the collection as the db can't lookup the ModelerGroupMembershipID fast enough.  But after a save the ModelerGroupMembershipID will come back.
            return modelerGroupMemberships[membershipIndex];
        }

        // ---------------------------------------------------------- //

        public void DeleteModelerGroupMembership (ModelerGroupMembership modelerGroupMembershipToDelete)
        {
            // Removing the membership queues it in DeletedList for the next save; DeleteSelf is
            // also called on it directly here.
            ModelerGroupMemberships.Remove(modelerGroupMembershipToDelete);
            modelerGroupMembershipToDelete.DeleteSelf();
        }

        // ---------------------------------------------------------- //

        public void SaveModelerGroupMemberships()
        {
            try
            {
                modelerGroupMemberships = ModelerGroupMemberships.Save();
                RefreshModelerGroupMemberships();
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
                throw exc;
            }
        }

        // ---------------------------------------------------------- //

        public void RefreshModelerGroupMemberships()
        {
            if (ModelerGroupMembershipListUpdatedEvent != null)
            {
                ModelerGroupMembershipListUpdatedEvent(this, EventArgs.Empty);
            }
        }

        // ---------------------------------------------------------- //
        #endregion

        #endregion

        #region singleton properties

        // ---------------------------------------------------------- //

        public static readonly ModelerGroupMgr Instance = new ModelerGroupMgr();

        // ---------------------------------------------------------- //
        #endregion
    }
    
    // ---------------------------------------------------------- //
}
