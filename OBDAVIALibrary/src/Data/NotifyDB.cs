/*
 * Saves and loads one notification settings document as XML text through the NotifyUpdate and
 * NotifyGet procedures.
 */
using Csla.Data;
using System.Data;
using System.Data.SqlClient;

namespace OBDAVIA.Library.Data
{
    class NotifyDB
    {
        #region UpdateNotifySettings

        /// <summary>
        /// The settings string is passed unchanged; its XML is not checked before the call.
        /// </summary>
        public static void UpdateNotifySettings(string notifySettingsXml)
        {
            Database db = new Database();

            SqlParameter[] parms = { 
					
			    // Status Notifier
                Database.MakeInParam("@statusNotifySettings", SqlDbType.Xml, 0,notifySettingsXml)
		    };

            db.RunProc("NotifyUpdate", parms);
        }
        
        #endregion

        #region GetNotifySettings

        /// <summary>
        /// The notification settings document saved by UpdateNotifySettings; empty when none
        /// was saved.
        /// </summary>
        public static string GetNotifySettings()
        {
            Database db = new Database();
            SqlDataReader dr;
            // Only the StatusNotifySettings column of the first row is read; any further rows are
            // ignored.
            db.RunProc("NotifyGet", out dr);
            using (SafeDataReader sdr = new SafeDataReader(dr))
            {
                string xml = string.Empty;
                if (sdr.Read())
                    xml = sdr.GetString("StatusNotifySettings");
                return xml;
            }
        }

        #endregion
    }
}
