/*
 * Maps user group creation, renaming and deletion onto stored procedures. Creation calls
 * UserGroupAdd and returns the generated ID. Update and delete identify the group only by the
 * UserGroupID on the object passed in.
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
    /// DB methods to create, update and delete UserGroups.
    /// </summary>
    internal class UserGroupDB
    {

        public static int CreateUserGroup(string userGroupName)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@userGroupName", SqlDbType.NVarChar, 50, userGroupName),
              Database.MakeOutParam("@userGroupID", SqlDbType.Int, 4),
          };

            /* Run the DB proc. */
            db.RunProc("UserGroupAdd", parms);
            // The new ID is read from the last parameter, so the output parameter must remain last
            // in the array.
            return (int)parms[parms.Length - 1].Value;
        }




        public static void UpdateUserGroup(UserGroup userGroup)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@userGroupID", SqlDbType.Int, 4, userGroup.UserGroupID),
              Database.MakeInParam("@userGroupName", SqlDbType.NVarChar, 50, userGroup.UserGroupName),
          };
            db.RunProc("UserGroupUpdate", parms);
        }




        public static void DeleteUserGroup(UserGroup userGroup)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@userGroupID", SqlDbType.Int, 4, userGroup.UserGroupID)
          };
            // Only the ID is passed, and the group's name is not used for deletion.
            db.RunProc("UserGroupDelete", parms);
        }
    }
}
