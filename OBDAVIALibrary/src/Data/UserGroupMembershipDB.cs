/*
 * Adds, changes and removes links between a user and a user group through stored procedures, with
 * both sides identified by integer IDs. Creation returns the generated membership ID. It logs four
 * numbered INFO entries around parameter setup, the procedure call and the result read, so the
 * last number logged shows where a failure stopped. Update and delete select the row by the
 * membership ID held on the object passed in.
 */
using System;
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
    /// DB methods to create, update and delete group memberships.
    /// </summary>
    internal class UserGroupMembershipDB
    {
        public static int CreateUserGroupMembership(int userID, int userGroupID)
        {
            Log.Write(LogLevel.INFO, String.Format("UserGroupMembershipDB1 Create userID: {0}, GroupID: {1}", userID, userGroupID));

            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@userID", SqlDbType.Int, 4, userID),
              Database.MakeInParam("@userGroupID", SqlDbType.Int, 4, userGroupID),
              Database.MakeOutParam("@userGroupMembershipID", SqlDbType.Int, 4),
          };
            // This entry is logged before the call, so if entry 3 never follows, RunProc itself
            // threw.
            Log.Write(LogLevel.INFO, String.Format("UserGroupMembershipDB2 Create userID: {0}, GroupID: {1}", userID, userGroupID));

            /* Run the DB proc. */
            db.RunProc("UserGroupMembershipAdd", parms);
            Log.Write(LogLevel.INFO, String.Format("UserGroupMembershipDB3 Create userID: {0}, GroupID: {1}", userID, userGroupID));
            // The membership ID comes from the last array element, which must stay the output
            // parameter. A DBNull value makes the int cast throw before entry 4 is written.
            int retVal = (int)parms[parms.Length - 1].Value;
            Log.Write(LogLevel.INFO, String.Format("UserGroupMembershipDB4 Create userID: {0}, GroupID: {1}", userID, userGroupID));

            return retVal;
        }




        public static void UpdateUserGroupMembership(UserGroupMembership userGroupMembership)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@userGroupMembershipID", SqlDbType.Int, 4, userGroupMembership.UserGroupMembershipID),
              Database.MakeInParam("@userID", SqlDbType.Int, 4, userGroupMembership.UserID),
              Database.MakeInParam("@userGroupID", SqlDbType.Int, 4, userGroupMembership.GroupID),
          };
            db.RunProc("UserGroupMembershipUpdate", parms);
        }



        public static void DeleteUserGroupMembership(UserGroupMembership userGroupMembership)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@userGroupMembershipID", SqlDbType.Int, 4, userGroupMembership.UserGroupMembershipID)

          };
            db.RunProc("UserGroupMembershipDelete", parms);
        }
    }
}
