/*
 * Database wrappers for material types. Two methods insert a name and return the generated ID, and
 * one sends a new name for an existing ID. CreateMaterialType takes a bare name and calls
 * MaterialTypeCreate. AddMaterialType calls the separate MaterialTypeAdd procedure and also writes
 * the new ID back onto the MaterialType object it was given.
 */
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Data;
using System.Data.SqlClient;
using Csla;
using OBDAVIA.Utilities.Logging;
using OBDAVIA.Utilities;

namespace OBDAVIA.Library.Data
{
    /// <summary>
    /// DB methods to create, update and delete MaterialTypes.
    /// </summary>
    internal class MaterialTypeDB
    {

        public static int CreateMaterialType(string materialTypeName)
        {
            /* The database will ensure that the material name is unique. */
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@materialTypeName", SqlDbType.NVarChar, 100, materialTypeName),
              Database.MakeOutParam("@materialTypeID", SqlDbType.Int, 4),
          };

            /* Run the DB proc. */
            db.RunProc("MaterialTypeCreate", parms);
            // The output ID is taken from the last array element. Moving the output parameter
            // elsewhere would make this read an input value instead.
            return (int)parms[parms.Length - 1].Value;
        }




        public static int AddMaterialType(MaterialType materialType)
        {
            /* The database will ensure that the material name is unique. */
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
            {
                Database.MakeInParam("@materialTypeName", SqlDbType.NVarChar, 100, materialType.Name),
                Database.MakeOutParam("@materialTypeID", SqlDbType.Int, 4),
            };

            /* Run the DB proc. */
            db.RunProc("MaterialTypeAdd", parms);
            // Storing the ID on the object lets the caller pass the same instance to
            // UpdateMaterialType later, which selects the row by MaterialTypeID.
            materialType.MaterialTypeID = (int)parms[parms.Length - 1].Value;

            return materialType.MaterialTypeID;
        }




        public static void UpdateMaterialType(MaterialType materialType)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
            {
                 Database.MakeInParam("@materialTypeID", SqlDbType.Int, 4, materialType.MaterialTypeID),
                 Database.MakeInParam("@materialTypeName", SqlDbType.NVarChar, 100, materialType.Name),
            };
            db.RunProc("MaterialTypeUpdate", parms);
        }
    }
}
