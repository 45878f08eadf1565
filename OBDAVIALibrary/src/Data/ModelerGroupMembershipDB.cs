/*
 * Adds, changes and removes the link between a modeler, identified by name, and a modeler group
 * through three stored procedures. Creation returns the new membership ID. It also writes four
 * INFO log entries, numbered 1 to 4, that bracket parameter setup, the procedure call and the
 * result read, so the last number in the log shows how far a failing call got. Update and delete
 * select the row by the membership ID held on the object passed in.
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
    internal class ModelerGroupMembershipDB
    {
        public static int CreateModelerGroupMembership(string modelerName, int modelerGroupID)
        {
            Log.Write(LogLevel.INFO, String.Format("ModelerGroupMembershipDB1 Create modelername: {0}, GroupID: {1}", modelerName, modelerGroupID));

            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@modelerName", SqlDbType.NVarChar, 50, modelerName),
              Database.MakeInParam("@modelerGroupID", SqlDbType.Int, 4, modelerGroupID),
              Database.MakeOutParam("@modelerGroupMembershipID", SqlDbType.Int, 4),
          };
            // This entry is written before RunProc, so if entry 3 never follows, the procedure
            // call itself threw.
            Log.Write(LogLevel.INFO, String.Format("ModelerGroupMembershipDB2 Create modelername: {0}, GroupID: {1}", modelerName, modelerGroupID));

            /* Run the DB proc. */
            db.RunProc("ModelerGroupMembershipAdd", parms);
            Log.Write(LogLevel.INFO, String.Format("ModelerGroupMembershipDB3 Create modelername: {0}, GroupID: {1}", modelerName, modelerGroupID));
            // The output ID comes from the last array element, which must stay the output
            // parameter. A DBNull there makes the cast throw, leaving entry 3 as the last one
            // logged.
            int retVal = (int)parms[parms.Length - 1].Value;
            Log.Write(LogLevel.INFO, String.Format("ModelerGroupMembershipDB4 Create modelername: {0}, GroupID: {1}", modelerName, modelerGroupID));

            return retVal;
        }




        public static void UpdateModelerGroupMembership(ModelerGroupMembership modelerGroupMembership)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@modelerGroupMembershipID", SqlDbType.Int, 4, modelerGroupMembership.ModelerGroupMembershipID),
              Database.MakeInParam("@modelerName", SqlDbType.NVarChar, 50, modelerGroupMembership.ModelerName),
              Database.MakeInParam("@modelerGroupID", SqlDbType.Int, 4, modelerGroupMembership.GroupID),
          };
            db.RunProc("ModelerGroupMembershipUpdate", parms);
        }



        public static void DeleteModelerGroupMembership(ModelerGroupMembership modelerGroupMembership)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@modelerGroupMembershipID", SqlDbType.Int, 4, modelerGroupMembership.ModelerGroupMembershipID)

          };
            db.RunProc("ModelerGroupMembershipDelete", parms);
        }
    }
}
