/*
 * Records that a job used a material container through the JobMaterialUseAdd procedure, returns
 * the new row's ID, and logs the result only when a debug setting is on.
 */
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Data;
using System.Data.SqlClient;
using Csla;
using OBDAVIA.Utilities.Logging;
using OBDAVIA.Utilities;
using System.Configuration;

namespace OBDAVIA.Library.Data
{
    /// <summary>
    /// DB methods to create JobMaterialUses.
    /// </summary>
    internal class JobMaterialUseDB
    {
        public static int CreateJobMaterialUse(int jobID, int materialContainerID)
        {
            Database db = new Database();
            SqlParameter[] parms = new SqlParameter[] 
          {
              Database.MakeInParam("@jobID", SqlDbType.Int, 4, jobID),
              Database.MakeInParam("@materialContainerID", SqlDbType.Int, 4, materialContainerID),
              Database.MakeOutParam("@jobMaterialUseID", SqlDbType.Int, 4),
          };

            /* Run the DB proc. */
            db.RunProc("JobMaterialUseAdd", parms);
            // The new ID is read from the last parameter, so the output parameter must stay at the
            // end of the array. A DBNull value there makes the int cast throw.
            int jobMaterialUseID = (int)parms[parms.Length - 1].Value;

            // The comparison with "on" is exact and case-sensitive, and a missing key yields null,
            // so nothing is logged in that case.
            if (ConfigurationManager.AppSettings["DebugJobs"] == "on")
                Log.Write(LogLevel.INFO, string.Format("JobMaterialUseDB - CreateJobMaterialUse, created JobMaterialUseID: {0}; jobID: {1}; materialContainerID: {2}",
                    jobMaterialUseID, jobID, materialContainerID));

            return jobMaterialUseID;
        }   
    }
}
