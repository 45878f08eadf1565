using System;
using System.Data.SqlClient;
using System.Linq;

using Csla;
using Csla.Data;

using OBDAVIA.Library.Data;
using OBDAVIA.Utilities;
using OBDAVIA.Utilities.Logging;

namespace OBDAVIA.Library {
    /// <summary>
    /// A collection of all the MaterialContainers currently in the database.
    /// </summary>
    [Serializable()]
    public class MaterialContainerList : BusinessBindingListBase<MaterialContainerList, MaterialContainer> {
        // limit object creation to Create and Fetch methods 
        private MaterialContainerList() {
            // Allows new children to be added directly to this bound list.
            AllowNew = true;
        }

        /// <summary>
        /// Gets the list of material containers from the database.
        /// </summary>
        /// <returns>A list of material containers.</returns>
        public static MaterialContainerList GetMaterialContainers() {
            return DataPortal.Fetch<MaterialContainerList>(new Criteria());
        }

        public MaterialContainer AddMaterialContainer() {
            MaterialContainer newMaterialContainer = MaterialContainer.NewMaterialContainer();
            this.Add(newMaterialContainer);

            return newMaterialContainer;
        }

        [Serializable]
        private class Criteria {
            public Criteria() {
            }
        }

        private void DataPortal_Fetch(Criteria criteria) {
            // With the database turned off the fetch returns an empty list rather than failing.
            if (!Database.UseDB) return;
            // List events stay off while rows are loaded, so bound controls are not notified once
            // per row.
            this.RaiseListChangedEvents = false;
            using (SqlConnection dbConnection = new SqlConnection(Database.ConnectionString)) {
                dbConnection.Open();

                using (SqlCommand cmd = dbConnection.CreateCommand()) {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.CommandText = "MaterialContainersGet";

                    //the output parameter @lastUpdated is a special new type of parameter.  this code allows
                    //us to capture the timestamp of the last row that was modified by the stored procedure.
                    SqlParameter param = new SqlParameter("@lastUpdated", System.Data.SqlDbType.DateTime);
                    param.Direction = System.Data.ParameterDirection.Output;
                    cmd.Parameters.Add(param);
                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader())) {
                        while (dr.Read()) {
                            this.Add(MaterialContainer.GetMaterialContainer(dr));
                        }
                    }
                }
            }
            // If a database call throws, this line is skipped and list events stay off.
            this.RaiseListChangedEvents = true;
        }
        
        protected override void DataPortal_Update() {
            if (!Database.UseDB) return;
            this.RaiseListChangedEvents = false;
            using (SqlConnection dbConnection = new SqlConnection(Database.ConnectionString)) {
                dbConnection.Open();

                foreach (MaterialContainer materialContainer in DeletedList) {
                    materialContainer.DeleteSelf();
                }
                DeletedList.Clear();

                foreach (MaterialContainer materialContainer in this) {
                    // Only a new item with no ID yet is inserted; new items that already hold an
                    // ID, such as those built from a DataRow, go through Update.
                    if (materialContainer.IsNew && materialContainer.MaterialContainerID == 0) {
                        materialContainer.Insert();
                    }
                    else {
                        materialContainer.Update();
                    }
                }
            }
            this.RaiseListChangedEvents = true;
        }
    }
}
