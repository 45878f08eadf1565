/*
 * Adds and updates rows of a modeler's history. Each row holds the modeler name or history ID, an
 * optional job ID and queue ID, a status text, the status as XML and a date. Optional values are
 * sent as database nulls: a jobID of 0, a null or empty queueID, and a null status. When
 * Database.UseDB is off, adding hands out IDs from an in-memory counter, so callers still get
 * distinct IDs, and updating does nothing.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace OBDAVIA.Library.Data
{
    class ModelerHistoryDB
    {
        #region AddModelerHistory

        /// <summary>
        /// Used only when the database is off; it starts at 1 and is shared by all callers for the
        /// life of the process.
        /// </summary>
        private static int newModelerHistoryID = 1;

        public static int AddModelerHistory(string modelerName, int jobID, string queueID, string currentStatus, SafeModelerStatus modelerStatus, DateTime currentDate)
        {
            // The post-increment returns the current value first: the first three calls give 1, 2
            // and 3.
            if (!Database.UseDB) return newModelerHistoryID++;
            
            SqlParameter[] parms = { 
					
			    	// Modeler
			    Database.MakeInParam("@modelerName", SqlDbType.NVarChar, 200, modelerName),	
                    Database.MakeInParam("@jobID", SqlDbType.Int, 4, (jobID==0)?System.Convert.DBNull:jobID),
                    Database.MakeInParam("@queueID", SqlDbType.NVarChar, 200, (string.IsNullOrEmpty(queueID))?System.Convert.DBNull:queueID),	
                    Database.MakeInParam("@status", SqlDbType.NVarChar, 50, currentStatus),	
                Database.MakeInParam("@statusXML",SqlDbType.Xml, 0,(modelerStatus==null)?System.Convert.DBNull:modelerStatus.GetXml()),
                    Database.MakeInParam("@currentDate",SqlDbType.DateTime, 8, currentDate),
                    Database.MakeOutParam("@modelerHistoryID", SqlDbType.Int, 4)
		    };

            Database db = new Database();
            db.RunProc("ModelerHistoryAdd", parms);
            // The new history ID is the only output parameter, so it is the last entry.
            return (int)parms[parms.Length - 1].Value;
        }
        
        #endregion

        #region UpdateModelerHistory

        /// <summary>
        /// Takes an ID returned by AddModelerHistory. The same null rules apply, so an update with
        /// jobID 0 sends a database null, not 0.
        /// </summary>
        public static void UpdateModelerHistory(int modelerHistoryID, int jobID, string queueID, string currentStatus, SafeModelerStatus modelerStatus, DateTime currentDate)
        {
            if (!Database.UseDB) return;
            
            SqlParameter[] parms = { 
					
			    	// Modeler
			        Database.MakeInParam("@modelerHistoryID", SqlDbType.Int, 4, modelerHistoryID),
                    Database.MakeInParam("@jobID", SqlDbType.Int, 4, (jobID==0)?System.Convert.DBNull:jobID),
                    Database.MakeInParam("@queueID", SqlDbType.NVarChar, 200, (string.IsNullOrEmpty(queueID))?System.Convert.DBNull:queueID),	
                    Database.MakeInParam("@status", SqlDbType.NVarChar, 50, currentStatus),	
                    Database.MakeInParam("@statusXML",SqlDbType.Xml, 0,(modelerStatus==null)?System.Convert.DBNull:modelerStatus.GetXml()),
                    Database.MakeInParam("@currentDate",SqlDbType.DateTime, 8, currentDate)
		    };

            Database db = new Database();
            db.RunProc("ModelerHistoryUpdate", parms);
        }
        
        #endregion
    }
}
