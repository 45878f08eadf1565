/*
 * Keeps one shared, lazily loaded cache of saved filters, reached through the static Instance.
 * SavedFilters fetches the list on first use, and GetSavedFilters(true) drops it so the next read
 * fetches again. Adds and removals change only the cached list. SaveSavedFilters writes those
 * changes, replaces the cache with the list Save returns and raises SavedFilterListUpdatedEvent.
 */
using System;
using System.Collections.Generic;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Library
{
    // ---------------------------------------------------------- //
    
    public class SavedFilterMgr
    {
        #region private member variables

        // ---------------------------------------------------------- //

        private SavedFilterList savedFilters;

        // ---------------------------------------------------------- //

        #endregion

        #region methods for savedFilters

        // ---------------------------------------------------------- //

        public event EventHandler SavedFilterListUpdatedEvent;

        // ---------------------------------------------------------- //

        public SavedFilterList SavedFilters
        {
            get
            {
                // Null means the list was never loaded or was cleared by a forced reload.
                if (savedFilters == null)
                {
                    savedFilters = SavedFilterList.GetSavedFilters();
                }
                return savedFilters;
            }
        }

        // ---------------------------------------------------------- //

        public SavedFilterList GetSavedFilters(bool forceDatabaseGet)
        {
            if (forceDatabaseGet)
                savedFilters = null;

            return SavedFilters;
        }

        // ---------------------------------------------------------- //

        public SavedFilter GetSavedFilter(int savedFilterID)
        {
            foreach (SavedFilter savedFilter in SavedFilters)
            {
                // Returns the first match in list order, or null when nothing matches.
                if (savedFilter.FilterID == savedFilterID)
                {
                    return savedFilter;
                }
            }
            return null;

        }

        // ---------------------------------------------------------- //

        public SavedFilter GetSavedFilter(string savedFilterName)
        {
            foreach (SavedFilter savedFilter in SavedFilters)
            {
                // Filter names are compared ordinally and case-sensitively.
                if (savedFilter.FilterName == savedFilterName)
                {
                    return savedFilter;
                }
            }
            return null;

        }

        // ---------------------------------------------------------- //

        public SavedFilter AddSavedFilter(string filterName, string filterString)
        {
            // The owner is the current user's identity name read as a number. A name that is not
            // an integer makes int.Parse throw before anything is added.
            int ownerID = int.Parse(Csla.ApplicationContext.User.Identity.Name);
            SavedFilter savedFilter = new SavedFilter(filterName, filterString, ownerID);
            // Goes through SavedFilters, so the list is loaded if needed. The filter
            // reaches the database only on SaveSavedFilters.
            SavedFilters.Add(savedFilter);
            return savedFilter;
        }

        // ---------------------------------------------------------- //

        public void DeleteSavedFilter(SavedFilter savedFilterToDelete)
        {
            // Uses the field directly, so SavedFilters must have been read first. The removed
            // filter is deleted from the database only on SaveSavedFilters.
            savedFilters.Remove(savedFilterToDelete);
        }

        // ---------------------------------------------------------- //

        public void SaveSavedFilters()
        {
            try
            {
                // Save returns a new list instance, so the cache is replaced with it. On failure
                // the exception is published and rethrown, and no event is raised.
                savedFilters = savedFilters.Save();
                RefreshSavedFilters();
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
                throw exc;
            }
        }

        // ---------------------------------------------------------- //

        public void RefreshSavedFilters()
        {
            if (SavedFilterListUpdatedEvent != null)
            {
                SavedFilterListUpdatedEvent(this, EventArgs.Empty);
            }
        }

        // ---------------------------------------------------------- //

        #endregion

        #region singleton properties

        // ---------------------------------------------------------- //

        public static readonly SavedFilterMgr Instance = new SavedFilterMgr();

        // ---------------------------------------------------------- //
        #endregion
    }
    
    // ---------------------------------------------------------- //
}
