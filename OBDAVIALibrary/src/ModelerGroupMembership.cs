/*
 * Child business object linking one modeler, given by name, to one group id. The public
 * constructor builds a link that is not yet a child; Insert makes it one after storing it. A link
 * read from a data row is a child and old from the start. Insert, Update and DeleteSelf write
 * through ModelerGroupMembershipDB only when the object is dirty, then mark it old, or new after a
 * delete.
 */
using System;
using System.Data;
using OBDAVIA.Library.Data;
using OBDAVIA.Utilities.Logging;

using Csla;
using Csla.Data;

namespace OBDAVIA.Library
{
    /// <summary>
    /// A single modeler-to-group link, identified by ModelerGroupMembershipID. Mirrors
    /// UserGroupMembership; a modeler is named, not numbered.
    /// </summary>
    [Serializable()]
    public class ModelerGroupMembership : BusinessBase<ModelerGroupMembership>
    {
        private int modelerGroupMembershipID;
        private string modelerName = string.Empty;
        private int modelerGroupID;

        private static PropertyInfo<int> ModelerGroupMembershipIDProperty = RegisterProperty<int>(typeof(ModelerGroupMembership), new PropertyInfo<int>("ModelerGroupMembershipID"));
        private static PropertyInfo<string> ModelerNameProperty = RegisterProperty<string>(typeof(ModelerGroupMembership), new PropertyInfo<string>("ModelerName"));
        private static PropertyInfo<int> GroupIDProperty = RegisterProperty<int>(typeof(ModelerGroupMembership), new PropertyInfo<int>("GroupID"));

        public ModelerGroupMembership(string modelerName, int groupID)
        {
            // Not a child until it is inserted, like UserGroupMembership's public constructor.
            this.modelerName = modelerName;
            // Fields are set directly, so no change event is raised, and the id stays 0 until
            // Insert.
            this.modelerGroupID = groupID;
        }

        private ModelerGroupMembership()
        {
            MarkAsChild();
        }

        private ModelerGroupMembership(SafeDataReader dr)
        {
            MarkAsChild();
            // The reader must supply the ModelerGroupMembershipID, ModelerGroupID and ModelerName
            // columns.
            modelerGroupMembershipID = dr.GetInt32("ModelerGroupMembershipID");
            modelerGroupID = dr.GetInt32("ModelerGroupID");
            modelerName = dr.GetString("ModelerName");
            MarkOld();
        }

        protected override object GetIdValue()
        {
            // Csla tells objects apart by this id; every link not yet inserted shares 0.
            return modelerGroupMembershipID;
        }

        public int ModelerGroupMembershipID
        {
            get { return modelerGroupMembershipID; }
            set
            {
                // Setters raise a change even for an unchanged value, so any assignment marks the
                // link dirty.
                modelerGroupMembershipID = value;
                PropertyHasChanged(ModelerGroupMembershipIDProperty);
            }
        }

        public string ModelerName
        {
            get { return modelerName; }
            set
            {
                modelerName = value;
                PropertyHasChanged(ModelerNameProperty);
            }
        }

        public int GroupID
        {
            get { return modelerGroupID; }
            set
            {
                modelerGroupID = value;
                PropertyHasChanged(GroupIDProperty);
            }
        }

        internal static ModelerGroupMembership GetModelerGroupMembership(SafeDataReader dr)
        {
            return new ModelerGroupMembership(dr);
        }

        internal void Insert()
        {
            if (!this.IsDirty)
                return;
            // The new id goes into the field, not the property, so no change is raised before
            // MarkOld clears the dirty state.
            modelerGroupMembershipID = ModelerGroupMembershipDB.CreateModelerGroupMembership(modelerName, modelerGroupID);
            // A link made through the public constructor becomes a child only once it is stored.
            MarkAsChild();
            MarkOld();
        }

        internal void Update()
        {
            if (!this.IsDirty)
                return;
            ModelerGroupMembershipDB.UpdateModelerGroupMembership(this);
            MarkOld();
        }

        internal void DeleteSelf()
        {
            if (!this.IsDirty)
                return;
            // A link that was never inserted has no row to delete.
            if (this.IsNew)
                return;
            ModelerGroupMembershipDB.DeleteModelerGroupMembership(this);
            // Marked new after the delete, so saving the object again would insert a fresh row.
            MarkNew();
        }
    }
}
