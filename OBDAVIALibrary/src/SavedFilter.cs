/*
 * Represents one named filter string owned by a user, as a CSLA editable child object that is
 * loaded from a data reader or a data row and written back through FilterStringDB. Each property
 * setter stores its field and calls PropertyHasChanged, which makes the object dirty. The owning
 * list calls Insert, Update and DeleteSelf during its save, and these skip objects that are not
 * dirty. The static Can methods decide access from the current user's roles.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library
{
	/// <summary>
	/// A Filter that is saved in the database, so that the same filter
    /// can be retrieved and reapplied later
	/// </summary>
	[Serializable()]
	public class SavedFilter : BusinessBase<SavedFilter>
	{
		private static PropertyInfo<int> FilterIDProperty =
			RegisterProperty<int>(typeof(SavedFilter), new PropertyInfo<int>("FilterID"));
		public int FilterID
		{
			get { return filterID; }
			set 
			{ 
				filterID = value; 
				// Marking the object dirty here is what lets Insert and Update run instead of
				// returning early.
				PropertyHasChanged(FilterIDProperty);
			}
		}	

		private static PropertyInfo<int> UserIDProperty = 
			RegisterProperty<int>(typeof(SavedFilter), new PropertyInfo<int>("UserID"));
		public int UserID
		{
			get { return userID; }
			set 
			{
				userID = value; 
				PropertyHasChanged(UserIDProperty);
            }
        }	
		
		private static PropertyInfo<string> FilterNameProperty = 
			RegisterProperty<string>(typeof(SavedFilter), new PropertyInfo<string>("FilterName"));
		public string FilterName
		{
			get { return filterName; }
            set
            {
                filterName = value; 
				PropertyHasChanged(FilterNameProperty);
            }
        }

		private static PropertyInfo<string> FilterStringProperty = 
			RegisterProperty<string>(typeof(SavedFilter), new PropertyInfo<string>("FilterString"));
		public string FilterString
		{
            get { return filterString; }
            set
            {
                filterString = value;
				PropertyHasChanged(FilterStringProperty);
            }
        }            

        /// <summary>
        /// The filter's database key is the identity value reported to the CSLA base class.
        /// </summary>
        protected override object GetIdValue()
        {
            return FilterID;
        }

        public override string ToString()
        {
            return FilterName;
        }

        private int filterID;
        private int userID;
        private string filterName = string.Empty;
        private string filterString = string.Empty;

        #region Constructors

        /// <summary>
        /// Builds an unsaved filter for the given owner; unlike the private constructors, it does
        /// not call MarkAsChild.
        /// </summary>
        public SavedFilter(string nameToSave, string stringToSave, int ownerID)
        {
            userID = ownerID;
            filterString = stringToSave;
            filterName = nameToSave;
        }

        #endregion // Constructors

        #region Business Rules

        protected override void AddBusinessRules()
        {
        }

        #endregion // Business Rules

        #region Factory

        /// <summary>
        /// Anyone who can edit (Power User or Administrator) may add, and so may the User role.
        /// </summary>
        public static bool CanAddObject()
        {
            if (CanEditObject())
            {
                return true;
            }
            if (ApplicationContext.User.IsInRole("User"))
            {
                return true;
            }
            return false;
        }

        public static bool CanGetObject()
        {
            return true;
        }

        public static bool CanDeleteObject()
        {
            return (CanEditObject());
        }

        public static bool CanEditObject()
        {
            if (ApplicationContext.User.IsInRole("Power User"))
            {
                return true;
            }
            if (ApplicationContext.User.IsInRole("Administrator"))
            {
                return true;
            }
            
            return false;
        }

        internal static SavedFilter GetSavedFilter(SafeDataReader dr)
        {
            return new SavedFilter(dr);
        }

        internal static SavedFilter GetSavedFilter(DataRow dr)
        {
            return new SavedFilter(dr);
        }


        private SavedFilter()
        {
            MarkAsChild();
        }

        /// <summary>
        /// Copies the four columns from the current reader row. MarkOld then flags the object as
        /// persisted and clean, so a freshly loaded filter is not inserted again.
        /// </summary>
        private SavedFilter(SafeDataReader dr)
        {
            MarkAsChild();
            filterID = dr.GetInt32("FilterID");
            filterName = dr.GetString("FilterName");
            filterString = dr.GetString("FilterString");
            userID = dr.GetInt32("UserID");
            MarkOld();
        }

        /// <summary>
        /// Uses the same mapping as the reader constructor; the direct casts throw if a column
        /// holds DBNull or a value of another type.
        /// </summary>
        private SavedFilter(DataRow dr)
        {
            MarkAsChild();
            filterID = (int)dr["FilterID"];
            filterName = (string)dr["FilterName"];
            filterString = (string)dr["FilterString"];
            userID = (int)dr["UserID"];
            MarkOld();
        }

        public override SavedFilter Save()
        {
            return base.Save();
        }

        protected override void DataPortal_Create()
        {
            // The owner is taken from the current identity's name, which must parse as an integer
            // or Int32.Parse throws.
            userID = Int32.Parse(ApplicationContext.User.Identity.Name);

            // run rules
            this.BusinessRules.CheckRules();

            // The key returned by the insert is set through the property, which marks the object
            // dirty again until MarkOld clears that.
            FilterID = FilterStringDB.CreateFilterString(userID, filterName, filterString);

            MarkAsChild();
            MarkOld();
        }

        /// <summary>
        /// The list calls this for new filters whose FilterID is still zero; a clean object is left
        /// untouched.
        /// </summary>
        internal void Insert()
        {
            if (!this.IsDirty)
                return;

            FilterID = FilterStringDB.CreateFilterString(userID, filterName, filterString);

            MarkAsChild();
            MarkOld();
        }

        internal void Update()
        {
            if (!this.IsDirty)
                return;

            // Before writing, the owner is reset to the current user's numeric identity, so an
            // update assigns the filter to whoever saves it.
            userID = Int32.Parse(ApplicationContext.User.Identity.Name);

            // update to database           
            FilterStringDB.UpdateFilterString(this);

            // flag as an old object
            MarkOld();
        }

        /// <summary>
        /// Removes the stored row unless the object is clean or was never saved, then marks it new
        /// so that a later save would insert it again.
        /// </summary>
        internal void DeleteSelf()
        {
            if (!this.IsDirty)
                return;

            if (this.IsNew)
                return;

            // delete from the database
            FilterStringDB.DeleteFilterString(this);

            // flag this object as new so that it can be inserted
            // as necessary
            MarkNew();
        }

        #endregion // Factory

    }
}
