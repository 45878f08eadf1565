/*
 * Static wrappers that each create a Database object and run one named stored procedure. One
 * initializes the database, one writes the admin settings and one reads the admin table's row
 * version as raw bytes. No state is shared between calls.
 */
using System.Data;
using System.Linq;
using System.Xml.XPath;
using System.Data.SqlClient;
using System.Xml;
using System.Security.Cryptography;
using Csla;
using Csla.Data;
using OBDAVIA.Utilities.Logging;
using OBDAVIA.Utilities;


namespace OBDAVIA.Library.Data
{
    internal class AdminDB
    {
        /// <summary>
        /// Initializes the database.
        /// </summary>
        public static void InitDB()
        {
            Database db = new Database();

            db.RunProc("InitDB");
        }




        /// <summary>
        /// Each argument becomes an input parameter of AdminUpdate, and the working hours travel as
        /// a single SQL xml value declared with size 0 rather than as separate fields.
        /// </summary>
        public static void UpdateAdminSettings(bool autoDownload, bool autoShiftSchedule, bool applyWorkingHours,
                                    string workingHoursXml,
                                    string fileStore, int minutesBeforeDownload)
        {
            Database db = new Database();

            SqlParameter[] parms = new SqlParameter[] 
            {
                Database.MakeInParam("@autoDownload", SqlDbType.Bit, 1, autoDownload),
                Database.MakeInParam("@autoShiftSchedule", SqlDbType.Bit, 1, autoShiftSchedule),
                Database.MakeInParam("@applyWorkingHours", SqlDbType.Bit, 1, applyWorkingHours),
                Database.MakeInParam("@workingHours", SqlDbType.Xml, 0, workingHoursXml),
                Database.MakeInParam("@fileStore", SqlDbType.NVarChar, 256, fileStore),
                Database.MakeInParam("@minutesBeforeDownload", SqlDbType.Int, 4, minutesBeforeDownload),
                };

            /* Run the DB proc. */
            db.RunProc("AdminUpdate", parms);
          
        }



      /// <summary>
        /// Gets the lastModified from Admin table in database.
        /// </summary>
        /// <returns>timestamp for admin table</returns>
        public static byte[] GetAdminTimestamp()
        {
            Database db = new Database();
            // The single output parameter is declared as SQL Server timestamp, which is an 8-byte
            // row version counter, not a date and time.
            SqlParameter[] parms = new SqlParameter[]
            {
                Database.MakeOutParam("@lastModified", SqlDbType.Timestamp, 8)
            };
            db.RunProc("AdminLastModified", parms);
            // The explicit cast throws if the procedure leaves the value as DBNull rather than a
            // byte array.
            return (byte[])parms[parms.Length - 1].Value;
        }
    }
}
