using System;
using System.Data.SqlClient;

using Csla;
using Csla.Data;

using OBDAVIA.Library.Data;
using OBDAVIA.Utilities;
using OBDAVIA.Utilities.Logging;


namespace OBDAVIA.Library {
    [Serializable()]
    public class MaterialTypeList : BusinessBindingListBase<MaterialTypeList, MaterialType> {

        // limit object creation to Create and Fetch methods 
        private MaterialTypeList() {
            // Allows new children to be added directly to this bound list.
            AllowNew = true;
        }

        public static MaterialTypeList GetMaterialTypes() {
            return DataPortal.Fetch<MaterialTypeList>(new Criteria());
        }

        /// <summary>
        /// The nested class named Criteria is passed to
        /// DataPortal_Fetch through the data portal.
        /// </summary>
        [Serializable]
        private class Criteria {
            public Criteria() {
            }
        }

        public MaterialType AddMaterialType() {
            MaterialType type = MaterialType.NewMaterialType();
            this.Add(type);

            return type;
        }


        /// <summary>
        /// Fills the list with the material types returned by the stored procedure.
        /// </summary>
        /// <param name="criteria"></param>
        private void DataPortal_Fetch(Criteria criteria) {

            // List events stay off during loading and come back on only if the loop finishes
            // without throwing.
            this.RaiseListChangedEvents = false;
            using (SqlConnection dbConnection = new SqlConnection(Database.ConnectionString)) {
                dbConnection.Open();
                using (SqlCommand cmd = dbConnection.CreateCommand()) {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.CommandText = "MaterialTypesGet";
                    //the output parameter @lastUpdated is a special new type of parameter.  this code allows
                    //us to capture the timestamp of the last row that was modified by the stored procedure.
                    SqlParameter param = new SqlParameter("@lastUpdated", System.Data.SqlDbType.DateTime);
                    param.Direction = System.Data.ParameterDirection.Output;
                    cmd.Parameters.Add(param);

                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader())) {
                        while (dr.Read()) {
                            this.Add(MaterialType.GetMaterialType(dr));
                        }
                    }
                }
            }
            this.RaiseListChangedEvents = true;
        }

        
        protected override void DataPortal_Update() {

            if (!Database.UseDB) return;
            this.RaiseListChangedEvents = false;

            using (SqlConnection dbConnection = new SqlConnection(Database.ConnectionString)) {
                dbConnection.Open();

                foreach (MaterialType materialType in this) {
                    // Only new types with ID 0 are inserted. AddMaterialType in MaterialMgr sets
                    // the ID before adding, so such types go through Update.
                    if (materialType.IsNew && materialType.MaterialTypeID == 0) {
                        materialType.Insert();
                    }
                    else {
                        materialType.Update();
                    }
                }
            }

            this.RaiseListChangedEvents = true;
        }
    }
}
