/*
 * Child business object for a named modeler group, read from a data row or created through
 * NewModelerGroup after a role check. Insert, Update and DeleteSelf each return at once when the
 * object is clean. Otherwise they write through ModelerGroupDB and then reset the Csla state: old
 * after an insert or update, new after a delete.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;

namespace OBDAVIA.Library
{
    /// <summary>
    /// A named group of modelers (editable child of ModelerGroupList). Mirrors UserGroup and is
    /// stored through ModelerGroupDB.
    /// </summary>
    [Serializable()]
    public class ModelerGroup : BusinessBase<ModelerGroup>
    {
        private static PropertyInfo<int> ModelerGroupIDProperty = RegisterProperty<int>(typeof(ModelerGroup), new PropertyInfo<int>("ModelerGroupID"));
        private static PropertyInfo<string> ModelerGroupNameProperty = RegisterProperty<string>(typeof(ModelerGroup), new PropertyInfo<string>("ModelerGroupName"));

        #region State Fields
        private int modelerGroupID;
        private string modelerGroupName = string.Empty;
        #endregion

        protected override object GetIdValue()
        {
            return modelerGroupID;
        }

        #region Properties
        public int ModelerGroupID
        {
            get { return modelerGroupID; }
            // Unlike MaterialType, the setters raise a change even when the value is the same, so
            // assigning the current value still marks the group dirty.
            set
            {
                modelerGroupID = value;
                PropertyHasChanged(ModelerGroupIDProperty);
            }
        }

        public string ModelerGroupName
        {
            get { return modelerGroupName; }
            set
            {
                modelerGroupName = value;
                PropertyHasChanged(ModelerGroupNameProperty);
            }
        }
        #endregion

        public override string ToString()
        {
            return ModelerGroupName;
        }

        #region Authorization Rules
        public static bool CanAddObject()
        {
            return CanEditObject();
        }

        public static bool CanEditObject()
        {
            // Only a current user in the Administrator role may add or edit groups.
            return ApplicationContext.User.IsInRole("Administrator");
        }
        #endregion

        #region Factory Methods

        internal static ModelerGroup NewModelerGroup()
        {
            // Checked before DataPortal.Create, so an unauthorized caller gets a SecurityException
            // and no object.
            if (!CanAddObject())
                throw new System.Security.SecurityException("User not authorized to add a modeler group");

            return DataPortal.Create<ModelerGroup>();
        }

        internal static ModelerGroup GetModelerGroup(SafeDataReader dr)
        {
            return new ModelerGroup(dr);
        }

        #endregion

        #region Constructors

        private ModelerGroup()
        {
            MarkAsChild();
        }

        private ModelerGroup(SafeDataReader dr)
        {
            MarkAsChild();
            modelerGroupID = dr.GetInt32("ModelerGroupID");
            // The column is GroupName, not ModelerGroupName.
            modelerGroupName = dr.GetString("GroupName");
            MarkOld();
        }
        #endregion

        #region data access

        protected override void DataPortal_Create()
        {
            BusinessRules.CheckRules();
            // A new group is not written until its list is saved; Insert gives it its id.
        }

        internal void Insert()
        {
            if (!IsDirty)
                return;

            // Setting the id through the property marks the group dirty again, so MarkOld must
            // come after it.
            this.ModelerGroupID = OBDAVIA.Library.Data.ModelerGroupDB.CreateModelerGroup(this.modelerGroupName);
            // Keeps the group a child once it is stored.
            MarkAsChild();
            MarkOld();
        }

        internal void Update()
        {
            if (!IsDirty)
                return;

            OBDAVIA.Library.Data.ModelerGroupDB.UpdateModelerGroup(this);
            MarkOld();
        }

        internal void DeleteSelf()
        {
            if (!IsDirty)
                return;
            // A group that was never inserted has no row to delete.
            if (IsNew)
                return;

            OBDAVIA.Library.Data.ModelerGroupDB.DeleteModelerGroup(this);
            // The object no longer matches a row, so a later save of it would insert it again.
            MarkNew();
        }
        #endregion
    }
}
