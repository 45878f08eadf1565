/*
 * Keeps the database copy of each modeler's latest status: it clears all of them, flags one for
 * update, saves a status as XML, and reads the newest status back into a Modeler. Every method
 * returns at once, or returns false, when Database.UseDB is off. GetModelerStatus sends the
 * timestamp held in Modeler.StatusLastModified and changes the modeler only when the database
 * reports a new status. It then stores the returned timestamp to send on the next call.
 */
using System;
using Csla.Data;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

namespace OBDAVIA.Library.Data
{
    class ModelerDB
    {
        #region ClearModelerStatus

        /// <summary>
        /// Clears the status of every modeler in one procedure call with no parameters.
        /// </summary>
        public static void ClearModelerStatus()
        {
            if (!Database.UseDB) return;

            Database db = new Database();
            db.RunProc("ModelerStatusClearAll");
        }

        #endregion

        #region ModelerNeedsUpdate

        public static void ModelerNeedsUpdate(string modelerName)
        {
            if (!Database.UseDB) return;

            SqlParameter[] parms = { 
					
			    // Modeler
			    Database.MakeInParam("@modelerName", SqlDbType.NVarChar, 200, modelerName)
		    };

            Database db = new Database();
            db.RunProc("ModelerNeedsUpdate", parms);
        }

        #endregion

        #region UpdateModelerStatus

        /// <summary>
        /// A null status is sent as a database null instead of XML.
        /// </summary>
        public static void UpdateModelerStatus(string modelerName, SafeModelerStatus modelerStatus)
        {
            if (!Database.UseDB) return;
            
            SqlParameter[] parms = { 
					
			    // Modeler
			    Database.MakeInParam("@modelerName", SqlDbType.NVarChar, 200, modelerName),	
                Database.MakeInParam("@statusXML",SqlDbType.Xml, 0,(modelerStatus==null)?System.Convert.DBNull:modelerStatus.GetXml())   
		    };

            Database db = new Database();
            db.RunProc("ModelerStatusAddOrUpdate", parms);
        }

        #endregion

        #region GetModelerStatus

        public static bool GetModelerStatus(Modeler modeler)
        {
            if (!Database.UseDB) return false;
            
            SqlParameter[] parms = { 
					
			    // Modeler
			    Database.MakeInParam("@modelerName", SqlDbType.NVarChar, 200, modeler.Name),	
                Database.MakeInParam("@lastModified", SqlDbType.Timestamp, 8, modeler.StatusLastModified),
			    Database.MakeOutParam("@newStatus", SqlDbType.Bit, 1),			
                Database.MakeOutParam("@newLastModified", SqlDbType.Timestamp, 8),
                Database.MakeOutParam("@statusXML",SqlDbType.Xml, 1)
		    };

            Database db = new Database();
            SqlDataReader reader = null;
            // The procedure returns the history rows as a result set and the status through output
            // parameters.
            db.RunProc("ModelerStatusGetLatest", parms, out reader);

            ModelerHistoryList historyList = null;
            // The reader is read and disposed before any output parameter is looked at, because
            // ADO.NET fills output parameters only after the data reader is closed.
            using (SafeDataReader dr = new SafeDataReader(reader))
            {
                historyList = ModelerHistoryList.GetModelerHistoryList(dr);
            }

            // Check if the modeler exists
            if (parms[parms.Length - 2].Value == System.DBNull.Value)
                return false;

            // A false @newStatus means nothing changed since the timestamp sent, so the modeler
            // keeps its current state and timestamp.
            if (!(bool)parms[parms.Length - 3].Value)
                return false;

            modeler.StatusLastModified = (byte[])parms[parms.Length - 2].Value;

            // Check if history list exists
            if (historyList != null && historyList.Count > 0)
                modeler.ModelerHistory = historyList;

            // Only during a disconnect will the xml be null
            if (parms[parms.Length - 1].Value == System.DBNull.Value)
                modeler.Disconnected = true;
            else
            {
                modeler.Disconnected = false;
                // The XML is read through SqlValue as SqlXml and loaded into a fresh
                // SafeModelerStatus, which replaces the modeler's status object whole.
                XmlReader xmlRead = ((System.Data.SqlTypes.SqlXml)parms[parms.Length - 1].SqlValue).CreateReader();
                SafeModelerStatus status = new SafeModelerStatus();
                status.ReadXml(xmlRead, XmlReadMode.Auto);

                modeler.ModelerStatus = status;
            }

            return true;
        }

        #endregion
    }
}
