using System;
using System.Linq;
using System.Text;

using Csla;
using Csla.Data;

using OBDAVIA.Utilities;
using OBDAVIA.Utilities.Logging;

using OBDAVIA.Library.Data;

namespace OBDAVIA.Library {
    /// <summary>
    /// A self-contained MaterialContainer object, capable of accessing the underlying database, if enabled.
    /// </summary>
    [Serializable()]
    public class MaterialContainer : BusinessBase<MaterialContainer> {
        /// <summary>
        /// CSLA uses this value as the object's identity, so two containers with the same
        /// MaterialContainerID count as the same object.
        /// </summary>
        protected override object GetIdValue() {
            return materialContainerID;
        }
        
        /// <summary>
        /// Default for both date fields, so a new container never carries DateTime.MinValue, which
        /// a SQL Server datetime column cannot store.
        /// </summary>
        private static DateTime arbitraryMinValue = Utils.EarlySQLDate;
        private int materialContainerID;
        /// <summary>
        /// Gets or sets the material container ID.  The index to this data row created by
        /// the database.
        /// </summary>
        /// <value>The material container ID.</value>
        public int MaterialContainerID {
            get { return materialContainerID; }
            set {
                if (materialContainerID != value) {
                    materialContainerID = value;
                    PropertyHasChanged(MaterialContainerIDProperty);
                }
            }
        }
      
        private int materialTypeID;
        public int MaterialTypeID {
            get { return materialTypeID; }
            set {
                if (materialTypeID != value) {
                    materialTypeID = value;
                    PropertyHasChanged(MaterialTypeIDProperty);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        public string SerialNumber {
            get { return serialNumber; }
            set {
                if (serialNumber != value) {
                    serialNumber = value;
                    PropertyHasChanged(SerialNumberProperty);
                }
            }
        }
        private string serialNumber = "";

        /// <summary>
        /// Gets or sets the name of the manufactured lot.  Might be empty.
        /// </summary>
        /// <value>The manufactured lot name.</value>
        public string ManufacturedLot {
            get { return manufacturedLot; }
            set {
                if (manufacturedLot != value) {
                    manufacturedLot = value;
                    PropertyHasChanged(ManufacturedLotProperty);
                }
            }
        }
        private string manufacturedLot = "";

        /// <summary>
        /// Gets or sets the manufactured date. 
        /// </summary>
        /// <value>The manufactured date.</value>
        public DateTime ManufacturedDate {
            get { return manufacturedDate; }
            set {
                if (manufacturedDate != value) {
                    manufacturedDate = value;
                    PropertyHasChanged(ManufacturedDateProperty);
                }
            }
        }
        /// <summary>
        /// Stays at the early SQL date until a caller or a loaded row sets it.
        /// </summary>
        private DateTime manufacturedDate = arbitraryMinValue;

        private double remainingMaterial;
        /// <summary>
        /// Gets or sets the remaining material.  The amount of material left in the
        /// material container (in whatever the units are)
        /// </summary>
        /// <value>The amount of remaining material.</value>
        public double RemainingMaterial {
            get { return remainingMaterial; }
            set {
                if (remainingMaterial != value) {
                    remainingMaterial = value;
                    PropertyHasChanged(RemainingMaterialProperty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the last modified data/time
        /// </summary>
        /// <value>The last modified data/time.</value>
        public DateTime MaterialTimestamp {
            get { return materialTimestamp; }
            set {
                if (materialTimestamp != value) {
                    materialTimestamp = value;
                    PropertyHasChanged(MaterialTimestampProperty);
                }
            }
        }
        private DateTime materialTimestamp = arbitraryMinValue;

        private string materialTypeName = "";

        /// <summary>
        /// Starts as eight zero bytes, the size of a SQL Server rowversion; neither constructor
        /// fills it from the database, so a loaded container keeps this value unless a caller sets
        /// it.
        /// </summary>
        private byte[] timestamp = new byte[8];
        /// <summary>
        /// Gets or sets the timestamp of the last record change for this material container.
        /// </summary>
        /// <value>The last modified.</value>
        public byte[] LastModified {
            get { return timestamp; }
            set {
                // This compares array references rather than contents, so assigning a new array
                // with the same bytes still marks the object changed.
                if (timestamp != value) {
                    timestamp = value;
                    PropertyHasChanged(LastModifiedProperty);
                }
            }
        }

        /// <summary>
        /// Check to see if a record in the database exists given a serialNumber, materialTypeID and manufacturedDate.
        /// </summary>
        public static bool Exists(string serialNumber, int materialTypeID, DateTime manufacturedDate)
        {
            // Asks the database rather than the cached list; the stored procedure receives the
            // full manufacturedDate, time of day included.
            return (Csla.DataPortal.Execute(new MaterialContainerExistsCommand(serialNumber, materialTypeID, manufacturedDate))).Exists;
        }

        protected override void AddBusinessRules() {
        }

        public static bool CanAddObject() {
            return true;
        }

        public static bool CanGetObject() {
            return true;
        }

        public static bool CanDeleteObject() {
            return true;
        }

        public static bool CanEditObject() {
            return true;
        }

        /// <summary>
        /// Creates a new, empty MaterialContainer through the data portal.
        /// </summary>
        public static MaterialContainer NewMaterialContainer() {
            return DataPortal.Create<MaterialContainer>();
        }

        /// <summary>
        /// Creates a MaterialContainer from the current row of a data reader.
        /// </summary>
        public static MaterialContainer GetMaterialContainer(SafeDataReader dr) {
            return new MaterialContainer(dr);
        }

        /// <summary>
        /// Creates a MaterialContainer from a DataRow.
        /// </summary>
        public static MaterialContainer GetMaterialContainer(System.Data.DataRow dr) {
            return new MaterialContainer(dr);
        }

        //no public constructor, you can't directly create one of these
        private MaterialContainer() {
            // Every container is a child, so it is saved only through its parent list and never on
            // its own.
            MarkAsChild();
        }

        /// <summary>
        /// Create a MaterialContainer object by taking data out of a SqlDataReader and using them to fill the fields
        /// of this newly created object.
        /// </summary>
        /// <param name="dr">The data reader from which you're going to get the data from.</param>
        private MaterialContainer(SafeDataReader dr) {
            MarkAsChild();
            materialContainerID = dr.GetInt32("MaterialContainerID");
            materialTypeID = dr.GetInt32("MaterialTypeID");
            serialNumber = dr.GetString("SerialNumber");
            manufacturedLot = dr.GetString("ManufacturedLot");
            manufacturedDate = dr.GetDateTime("ManufacturedDate");
            remainingMaterial = dr.GetDouble("RemainingMaterial");
            materialTimestamp = dr.GetDateTime("MaterialTimestamp");

            // A row read from the database is not new, and setting the fields directly bypasses
            // PropertyHasChanged, so the object also starts out clean.
            MarkOld();
        }

        /// <summary>
        /// Shared by every container built from a DataRow, counting up from 1 for the life of the
        /// process; these IDs are local and are never read back from the database.
        /// </summary>
        private static int newMaterialContainerID = 1;

        /// <summary>
        /// Use DataTable.Select() on the DataTable, which returns an array of DataRow objects.  For each one of those,
        /// send it to this function.
        /// </summary>
        /// <param name="dr">The DataRow from which we're going to get the data from.  Get it using DataTable.Select("").</param>
        private MaterialContainer(System.Data.DataRow dr) {
            MarkAsChild();
            // Each DataRow gets the next local ID, so two rows loaded in a row get 1 and then 2,
            // even if they describe the same container.
            materialContainerID = newMaterialContainerID++;
            // Direct casts throw InvalidCastException on a DBNull column, unlike the
            // SafeDataReader constructor, which uses SafeDataReader's own getters.
            serialNumber = (string)dr["SerialNumber"];
            materialTypeID = (int)dr["MaterialTypeID"];
            manufacturedLot = (string)dr["ManufacturedLot"];
            manufacturedDate = (DateTime)dr["ManufacturedDate"];
            remainingMaterial = (double)dr["RemainingMaterial"];

            materialTimestamp = (DateTime)dr["MaterialTimestamp"];

            MarkOld();
        }

        /// <summary>
        /// This overrides csla's BusinessBase.Save(), which eventually causes
        /// DataPortal_Update to be called.
        /// </summary>
        /// <returns>The saved MaterialContainer.</returns>
        public override MaterialContainer Save() {
            return base.Save();
        }
        
        protected override void DataPortal_Create() {
            BusinessRules.CheckRules();

            // After this a created container reads as new, so the list's update loop sends it to
            // Insert rather than Update.
            MarkNew();
        }
        
        //manages database operations.
        internal void Insert() {
            // Unchanged objects cause no database call.
            if (IsDirty == false) return;
            
            MaterialContainerDB.AddMaterialContainer(this);
            // Marks the object clean so the next save does not insert it a second time.
            MarkOld();
        }
        
        //manages database operations.
        internal void Update() {
            if (IsDirty == false) return;
            MaterialContainerDB.UpdateMaterialContainer(this);
            MarkOld();
        }
               
        /// <summary>
        /// Deletes this material container from the database.
        /// </summary>
        internal void DeleteSelf() {
            // An unchanged container is never deleted, even when this is called.
            if (IsDirty == false) return;   //if it hasn't changed, there's no need to update the database
            if (IsNew) return;              //if it hasn't been added to the DB yet, it can't be deleted from the DB

            MaterialContainerDB.DeleteMaterialContainer(this);

            // Once the row is gone the object counts as new again, so a later save would go
            // through the insert path.
            MarkNew();

            Log.Write(LogLevel.DATABASE, string.Format("MaterialContainer deleted ID: {0}; SN: {1}", MaterialContainerID, SerialNumber));
        }

        private static PropertyInfo<int> MaterialContainerIDProperty = RegisterProperty<int>(typeof(MaterialContainer), new PropertyInfo<int>("MaterialContainerID"));
        private static PropertyInfo<int> MaterialTypeIDProperty = RegisterProperty<int>(typeof(MaterialContainer), new PropertyInfo<int>("MaterialTypeID"));
        private static PropertyInfo<string> SerialNumberProperty = RegisterProperty<string>(typeof(MaterialContainer), new PropertyInfo<string>("SerialNumber"));
        private static PropertyInfo<string> ManufacturedLotProperty = RegisterProperty<string>(typeof(MaterialContainer), new PropertyInfo<string>("ManufacturedLot"));
        private static PropertyInfo<DateTime> ManufacturedDateProperty = RegisterProperty<DateTime>(typeof(MaterialContainer), new PropertyInfo<DateTime>("ManufacturedDate"));
        private static PropertyInfo<double> RemainingMaterialProperty = RegisterProperty<double>(typeof(MaterialContainer), new PropertyInfo<double>("RemainingMaterial"));
        private static PropertyInfo<DateTime> MaterialTimestampProperty = RegisterProperty<DateTime>(typeof(MaterialContainer), new PropertyInfo<DateTime>("MaterialTimestamp"));
        private static PropertyInfo<byte[]> LastModifiedProperty = RegisterProperty<byte[]>(typeof(MaterialContainer), new PropertyInfo<byte[]>("LastModified"));
    }
}
