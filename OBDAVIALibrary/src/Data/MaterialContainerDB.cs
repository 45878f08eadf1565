/*
 * Writes MaterialContainer records through three stored procedures, each run on a new Database
 * with a parameter array built from the container's properties. Adding reads the new id back from
 * an output parameter, stores it on the container and logs it. Updating and deleting pick the row
 * by MaterialContainerID and return nothing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using OBDAVIA.Utilities.Logging;

namespace OBDAVIA.Library.Data
{
    /// <summary>
    /// DB methods to add, update and delete MaterialContainers.
    /// </summary>
    internal class MaterialContainerDB
    {
        /// <summary>
        /// Returns the new id and also sets it on the container passed in, so a caller can use
        /// either.
        /// </summary>
        public static int AddMaterialContainer(MaterialContainer materialContainer)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[]
            {
                Database.MakeInParam("@materialTypeID", SqlDbType.Int, 4, materialContainer.MaterialTypeID),
                Database.MakeInParam("@serialNumber", SqlDbType.NVarChar, 100, materialContainer.SerialNumber),
                Database.MakeInParam("@manufacturedLot", SqlDbType.NVarChar, 100, materialContainer.ManufacturedLot),
                Database.MakeInParam("@manufacturedDate", SqlDbType.DateTime, 8, materialContainer.ManufacturedDate),
                Database.MakeInParam("@remainingMaterial", SqlDbType.Float, 8, materialContainer.RemainingMaterial),
                Database.MakeInParam("@materialTimestamp", SqlDbType.DateTime, 8, materialContainer.MaterialTimestamp),
                Database.MakeOutParam("@materialContainerID", SqlDbType.Int, 4),
            };

            // The output parameter's Value is only filled once the procedure has run, so it must
            // be read after this call.
            db.RunProc("MaterialContainerAdd", parms);
            // The new id comes from the last parameter, so @materialContainerID must remain last.
            materialContainer.MaterialContainerID = (int)parms[parms.Length - 1].Value;
            // Logged at DATABASE level with the new id and the serial number, which lets a trace
            // entry be matched to a container.
            Log.Write(LogLevel.DATABASE, string.Format("MaterialContainer added ID: {0}; SN: {1}", materialContainer.MaterialContainerID, materialContainer.SerialNumber));
            return materialContainer.MaterialContainerID;
        }

        public static void UpdateMaterialContainer(MaterialContainer materialContainer)
        {
            Database db = new Database();
            // Same fields and sizes as in the add, with MaterialContainerID in front to pick the
            // row. Int takes 4 bytes and Float and DateTime take 8.
            SqlParameter[] parms = new SqlParameter[]
            {
                Database.MakeInParam("@materialContainerID", SqlDbType.Int, 4, materialContainer.MaterialContainerID),
                Database.MakeInParam("@materialTypeID", SqlDbType.Int, 4, materialContainer.MaterialTypeID),
                Database.MakeInParam("@serialNumber", SqlDbType.NVarChar, 100, materialContainer.SerialNumber),
                Database.MakeInParam("@manufacturedLot", SqlDbType.NVarChar, 100, materialContainer.ManufacturedLot),
                Database.MakeInParam("@manufacturedDate", SqlDbType.DateTime, 8, materialContainer.ManufacturedDate),
                Database.MakeInParam("@remainingMaterial", SqlDbType.Float, 8, materialContainer.RemainingMaterial),
                Database.MakeInParam("@materialTimestamp", SqlDbType.DateTime, 8, materialContainer.MaterialTimestamp),
            };
            db.RunProc("MaterialContainerUpdate", parms);
        }

        public static void DeleteMaterialContainer(MaterialContainer materialContainer)
        {
            Database db = new Database();
            // A delete needs only the id; none of the other fields are sent.
            SqlParameter[] parms = new SqlParameter[]
            {
                Database.MakeInParam("@materialContainerID", SqlDbType.Int, 4, materialContainer.MaterialContainerID),
            };
            db.RunProc("MaterialContainerDelete", parms);
        }
    }
}
