/*
 * Checks whether a material container with a given serial number, material type ID and
 * manufactured date is stored in the database. The constructor captures the three key values, and
 * MaterialContainer.Exists runs the command through the data portal, which calls
 * DataPortal_Execute to query a stored procedure and record the result that Exists then returns.
 */
namespace OBDAVIA.Library
{
    using System;
    using System.Data.SqlClient;
    using Csla;

    using OBDAVIA.Library.Data;

    /// <summary>
    /// A command object for checking whether a MaterialContainer exists in the database
    /// </summary>
    [Serializable]
    class MaterialContainerExistsCommand : CommandBase<MaterialContainerExistsCommand> {
        public bool Exists {
            get { return exists; }
        }

        public MaterialContainerExistsCommand(string serialNumber, int materialTypeID, DateTime manufacturedDate) {
            this.serialNumber = serialNumber;
            this.materialTypeID = materialTypeID;
            this.manufacturedDate = manufacturedDate;
        }

        protected override void DataPortal_Execute() {
            using (SqlConnection dbConnection = new SqlConnection(Database.ConnectionString)) {
                dbConnection.Open();
                using (SqlCommand cmd = dbConnection.CreateCommand()) {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.CommandText = "MaterialContainerExists";
                    cmd.Parameters.AddWithValue("@serialNumber", this.serialNumber);
                    cmd.Parameters.AddWithValue("@materialTypeID", this.materialTypeID);
                    cmd.Parameters.AddWithValue("@manufacturedDate", this.manufacturedDate);
                    // The procedure's first column of the first row must be an int count; any
                    // other result makes this cast throw instead of returning false.
                    int count = (int)cmd.ExecuteScalar();
                    
                    // Any positive count means the container exists: 2 matching rows gives true, 0
                    // gives false.
                    this.exists = count > 0;
                }
            }
        }

        #region Private Members

        private string serialNumber;
        private int materialTypeID;
        private DateTime manufacturedDate;
        /// <summary>
        /// Stays false until DataPortal_Execute runs, so Exists reads false on a command that was
        /// never executed.
        /// </summary>
        private bool exists = false;
        #endregion
    }
}
