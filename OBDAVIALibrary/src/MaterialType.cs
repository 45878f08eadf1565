/*
 * Child business object holding a material type's id and name. It is created from a name by the
 * public constructor or by DataPortal.Create, or read from a data row. Insert and Update write
 * only when the object is dirty, then mark it old, so a repeated save skips unchanged types.
 */
using System;

using Csla;
using Csla.Data;

using OBDAVIA.Library.Data;

namespace OBDAVIA.Library {
    /// <summary>
    /// A kind of material (the name a printer reports for a cassette), editable child of
    /// MaterialTypeList and stored through MaterialTypeDB. The database keeps names unique.
    /// </summary>
    [Serializable()]
    public class MaterialType : BusinessBase<MaterialType> {
        /// <summary>
        /// Csla tells objects apart by this value; every type not yet inserted has 0.
        /// </summary>
        protected override object GetIdValue() {
            return materialTypeID;
        }

        private int materialTypeID;
        public int MaterialTypeID {
            get { return materialTypeID; }
            set {
                // Only a real change raises PropertyHasChanged and marks the object dirty.
                if (materialTypeID != value) {
                    materialTypeID = value;
                    PropertyHasChanged(MaterialTypeIDProperty);
                }
            }
        }

        private string name = "";
        public string Name {
            get { return name; }
            set {
                // A null name is stored as "", so Name is never null; setting null over "" changes
                // nothing.
                if (value == null) value = "";
                if (name != value) {
                    name = value;
                    PropertyHasChanged(NameProperty);
                }
            }
        }

        public override string ToString() {
            return Name;
        }

        /// <summary>
        /// A new type of the given name, not yet stored (MaterialMgr.AddMaterialType stores it).
        /// </summary>
        public MaterialType(string name) {
            MarkAsChild();
            this.name = name ?? "";
        }

        private MaterialType() {
            MarkAsChild();
        }

        private MaterialType(SafeDataReader dr) {
            MarkAsChild();
            materialTypeID = dr.GetInt32("MaterialTypeID");
            // The column MaterialTypeName feeds Name.
            name = dr.GetString("MaterialTypeName");
            // A row from the database is neither new nor dirty, so Insert and Update skip it until
            // a property changes.
            MarkOld();
        }

        internal static MaterialType NewMaterialType() {
            return DataPortal.Create<MaterialType>();
        }

        internal static MaterialType GetMaterialType(SafeDataReader dr) {
            return new MaterialType(dr);
        }

        protected override void DataPortal_Create() {
            BusinessRules.CheckRules();
        }

        internal void Insert() {
            if (IsDirty == false) return;
            // Assigning through the property raises a change for the new id; MarkOld then clears
            // the dirty state.
            MaterialTypeID = MaterialTypeDB.CreateMaterialType(name);
            MarkOld();
        }

        internal void Update() {
            if (IsDirty == false) return;
            // MaterialTypeUpdate is skipped when nothing has changed since the load or the last
            // save.
            MaterialTypeDB.UpdateMaterialType(this);
            MarkOld();
        }

        /// <summary>
        /// The registered names match the properties that the setters report through
        /// PropertyHasChanged.
        /// </summary>
        private static PropertyInfo<int> MaterialTypeIDProperty = RegisterProperty<int>(typeof(MaterialType), new PropertyInfo<int>("MaterialTypeID"));
        private static PropertyInfo<string> NameProperty = RegisterProperty<string>(typeof(MaterialType), new PropertyInfo<string>("Name"));
    }
}
