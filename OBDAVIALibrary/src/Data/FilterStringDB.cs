/*
 * Creates, updates and deletes a user's named filter strings through three stored procedures.
 * Creation takes plain values and returns the new id. Update and delete take a SavedFilter and
 * pick the row by its FilterID.
 */
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Data;
using System.Data.SqlClient;
using Csla;
using OBDAVIA.Utilities;

namespace OBDAVIA.Library.Data
{
	/// <summary>
	/// DB methods to create, update and delete saved filter strings.
	/// </summary>
	internal class FilterStringDB
	{

        /// <summary>
        /// Names longer than 64 characters and filter strings longer than 1024 go beyond the
        /// parameter sizes declared below.
        /// </summary>
        public static int CreateFilterString(int userID, string filterName, string filterString)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
            {
                Database.MakeInParam("@filterName", SqlDbType.NVarChar, 64, filterName),
                Database.MakeInParam("@filterString", SqlDbType.NVarChar, 1024, filterString),
                Database.MakeInParam("@userID", SqlDbType.Int, 4, userID),
                Database.MakeOutParam("@filterID", SqlDbType.Int, 4),
            };

            /* Run the DB proc. */
            db.RunProc("FilterStringCreate", parms);
            // The new filter id is read from the last parameter, so @filterID must stay last in
            // the array.
            return (int)parms[parms.Length - 1].Value;
        }




        public static void UpdateFilterString(SavedFilter savedFilter)
        {
            Database db = new Database();
            // Every field of savedFilter is sent, so the name and the string must both be set even
            // if only one changes.
            SqlParameter[] parms = new SqlParameter[] 
            {
                 Database.MakeInParam("@filterID", SqlDbType.Int, 4, savedFilter.FilterID),
                 Database.MakeInParam("@userID", SqlDbType.Int, 4, savedFilter.UserID),
                 Database.MakeInParam("@filterName", SqlDbType.NVarChar, 64, savedFilter.FilterName),
                 Database.MakeInParam("@filterString", SqlDbType.NVarChar, 1024, savedFilter.FilterString),
            };
            db.RunProc("FilterStringUpdate", parms);
        }




        public static void DeleteFilterString(SavedFilter savedFilter)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
            {
                 Database.MakeInParam("@filterID", SqlDbType.Int, 4, savedFilter.FilterID),
            };
            // Only FilterID is sent, so the other fields of savedFilter have no effect on the
            // delete.
            db.RunProc("FilterStringDelete", parms);
        }
	}
}
