/*
 * Maps modeler group creation, renaming and deletion onto the ModelerGroupCreate,
 * ModelerGroupUpdate and ModelerGroupDelete stored procedures. Creation returns the
 * database-generated ID. Update and delete identify the group only by the ModelerGroupID held on
 * the object passed in, so that property must already hold the stored row's ID.
 */
using Csla;
using Csla.Data;
using System.Security.Cryptography;
using System.Xml.Schema;
using System.Data;
using System.Data.SqlClient;
using OBDAVIA.Utilities.Logging;
using OBDAVIA.Utilities;

namespace OBDAVIA.Library.Data
{
    /// <summary>
    /// DB methods to create, update and delete ModelerGroups.
    /// </summary>
    internal class ModelerGroupDB
    {

        public static int CreateModelerGroup(string modelerGroupName)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@modelerGroupName", SqlDbType.NVarChar, 50, modelerGroupName),
              Database.MakeOutParam("@modelerGroupID", SqlDbType.Int, 4),
          };

            /* Run the DB proc. */
            db.RunProc("ModelerGroupCreate", parms);
            // The generated ID is the last parameter, and a DBNull there makes the int cast throw.
            return (int)parms[parms.Length - 1].Value;
        }




        public static void UpdateModelerGroup(ModelerGroup modelerGroup)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@modelerGroupID", SqlDbType.Int, 4, modelerGroup.ModelerGroupID),
              Database.MakeInParam("@modelerGroupName", SqlDbType.NVarChar, 50, modelerGroup.ModelerGroupName),
          };
            // The procedure receives only the ID and the name from the object.
            db.RunProc("ModelerGroupUpdate", parms);
        }




        public static void DeleteModelerGroup(ModelerGroup modelerGroup)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@modelerGroupID", SqlDbType.Int, 4, modelerGroup.ModelerGroupID)
          };
            // Only the ID is sent, and the object's name plays no part in the delete.
            db.RunProc("ModelerGroupDelete", parms);
        }
    }
}
