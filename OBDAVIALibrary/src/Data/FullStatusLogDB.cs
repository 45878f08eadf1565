/*
 * Writes one entry to a modeler's status log through the FullStatusLogAdd stored procedure, and
 * does nothing when Database.UseDB is false. With no status object, only the modeler name and the
 * status source are sent. Otherwise the general modeler state, the current and previous job
 * details, a comma-separated list of queued job names and the full status XML are flattened into
 * parameters. A new Database object is made for each call, so no connection state is kept between
 * calls.
 */
using Csla.Data;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using ModelServer.Data;

namespace OBDAVIA.Library.Data
{
    class FullStatusLogDB
    {
        /// <summary>
        /// Called with a null modelerStatus, the procedure receives only two parameters, so the
        /// call succeeds only if its other parameters have defaults on the SQL Server side.
        /// </summary>
        public static void AddFullStatusLog(string modelerName, SafeModelerStatus modelerStatus, string statusSource)
        {
            // With the database switched off, the log entry is dropped and nothing is kept to send
            // later.
            if (!Database.UseDB) return;

            SqlParameter[] parms;

            // This check picks between two parameter sets for the same procedure; only the
            // non-null branch builds the queue list and the XML copy.
            if (modelerStatus == null)
            {
                parms = new SqlParameter[]{ 
						
			        // Modeler
			        Database.MakeInParam("@modelerName", SqlDbType.NVarChar, 64, modelerName),
                    Database.MakeInParam("@statusSource", SqlDbType.NVarChar, 32, statusSource)
		        };
            }
            else
            {
                // Generate the queue job names
                StringBuilder queueJobs = new StringBuilder();
                // Every queued item adds its job name followed by a comma and a space, so the list
                // keeps a trailing separator: jobs A and B give "A, B, ", and an empty queue gives
                // an empty string.
                foreach (ModelerStatus.QueueItemRow item in modelerStatus.Queue)
                {
                    queueJobs.AppendFormat("{0}, ", item.jobName);
                }

                // Each name must match a parameter declared by FullStatusLogAdd. NVarChar sizes
                // are lengths in characters, and 4 and 8 are the sizes of Int and DateTime. The
                // status values are passed as they come from modelerStatus, so each must convert
                // to its declared SqlDbType when the command runs.
                parms = new SqlParameter[]{ 
						
			        // Modeler
			        Database.MakeInParam("@modelerName", SqlDbType.NVarChar, 64, modelerName),
                    Database.MakeInParam("@statusSource", SqlDbType.NVarChar, 32, statusSource),
                    Database.MakeInParam("@modelerState", SqlDbType.NVarChar, 50, modelerStatus.Status),
                    Database.MakeInParam("@currentModeler", SqlDbType.NVarChar, 64, modelerStatus.CurrentModelerName),
                    Database.MakeInParam("@partName", SqlDbType.NVarChar, 256, modelerStatus.PartName),
                    Database.MakeInParam("@startTimeRaw", SqlDbType.DateTime, 8, modelerStatus.StartTimeRaw),
                    Database.MakeInParam("@jobElapsedTime", SqlDbType.NVarChar, 50, modelerStatus.ElapsedTime),
                    Database.MakeInParam("@timeRemaining", SqlDbType.NVarChar, 50, modelerStatus.TimeRemaining),
                    Database.MakeInParam("@jobProgress", SqlDbType.NVarChar, 50, modelerStatus.JobProgress),
                    Database.MakeInParam("@layer", SqlDbType.NVarChar, 50, modelerStatus.Layer),
                    Database.MakeInParam("@modelMaterialName", SqlDbType.NVarChar, 50, modelerStatus.ModelMaterial),
                    Database.MakeInParam("@supportMaterialName", SqlDbType.NVarChar, 50, modelerStatus.SupportMaterial),
                    Database.MakeInParam("@queueIndexAdjust", SqlDbType.Int, 4, modelerStatus.QueueIndexAdjust),
                    Database.MakeInParam("@genModelerStatus", SqlDbType.NVarChar, 50, modelerStatus.GenModelerStatus),  
                    Database.MakeInParam("@genModCount", SqlDbType.Int, 4, modelerStatus.ModCount),
                    Database.MakeInParam("@genModelerType", SqlDbType.NVarChar, 50, modelerStatus.CurrentModelerType),
                    Database.MakeInParam("@genPartTip", SqlDbType.NVarChar, 50, modelerStatus.PartTip),
                    Database.MakeInParam("@genSupportTip", SqlDbType.NVarChar, 50, modelerStatus.SupportTip),
                    Database.MakeInParam("@genServerTime", SqlDbType.DateTime, 8, modelerStatus.ServerTime),

                // Current Job
                    Database.MakeInParam("@cjJobName", SqlDbType.NVarChar, 256, modelerStatus.JobName),
                    Database.MakeInParam("@cjJobID", SqlDbType.NVarChar, 50, modelerStatus.CurrentJobID),
                    Database.MakeInParam("@cjOwner", SqlDbType.NVarChar, 50, modelerStatus.JobOwner),
                    Database.MakeInParam("@cjSubmitTime", SqlDbType.DateTime, 8, modelerStatus.JobSubmitTime),
                    Database.MakeInParam("@cjBuildTime", SqlDbType.NVarChar, 50, modelerStatus.JobBuildTime),
                    Database.MakeInParam("@cjEstBuildTime", SqlDbType.NVarChar, 50, modelerStatus.JobEstBuildTime),
                    Database.MakeInParam("@cjStartTime", SqlDbType.DateTime, 8, modelerStatus.JobStartTime),
                    Database.MakeInParam("@cjEndTime", SqlDbType.DateTime, 8, modelerStatus.JobEndTime),
                    Database.MakeInParam("@cjCompletionStatus", SqlDbType.NVarChar, 64, modelerStatus.JobCompletionStatus),
                    Database.MakeInParam("@cjCurrentLayer", SqlDbType.Int, 4, modelerStatus.JobCurrentLayer),
                    Database.MakeInParam("@cjTotalLayers", SqlDbType.Int, 4, modelerStatus.JobTotalLayers),
                
                // Previous Job
                    Database.MakeInParam("@pjJobName", SqlDbType.NVarChar, 256, modelerStatus.PreviousJobName),
                    Database.MakeInParam("@pjJobID", SqlDbType.NVarChar, 50, modelerStatus.PrevJobID),
                    Database.MakeInParam("@pjOwner", SqlDbType.NVarChar, 50, modelerStatus.PreviousOwner),
                    Database.MakeInParam("@pjSubmitTime", SqlDbType.DateTime, 8, modelerStatus.PreviousJobSubmitTime),
                    Database.MakeInParam("@pjBuildTime", SqlDbType.NVarChar, 50, modelerStatus.PreviousJobBuildTime),
                    Database.MakeInParam("@pjEstBuildTime", SqlDbType.NVarChar, 50, modelerStatus.PreviousJobEstBuildTime),
                    Database.MakeInParam("@pjStartTime", SqlDbType.DateTime, 8, modelerStatus.PreviousJobStartTime),
                    Database.MakeInParam("@pjEndTime", SqlDbType.DateTime, 8, modelerStatus.PreviousJobEndTime),
                    Database.MakeInParam("@pjCompletionStatus", SqlDbType.NVarChar, 64, modelerStatus.PreviousJobCompletionStatus),
                    Database.MakeInParam("@pjCurrentLayer", SqlDbType.Int, 4, modelerStatus.PreviousJobCurrentLayer),
                    Database.MakeInParam("@pjTotalLayers", SqlDbType.Int, 4, modelerStatus.PreviousJobTotalLayers),
                
                // Queue
                Database.MakeInParam("@queueJobs", SqlDbType.NVarChar, 1024, queueJobs.ToString()),

               // XML
                    Database.MakeInParam("@fullStatusXML",SqlDbType.Xml, 0, (modelerStatus == null) ? System.Convert.DBNull : modelerStatus.GetXml())
		        };
            }

            // RunProc runs only after the whole array is built; no exception is caught here, so a
            // database failure reaches the caller.
            Database db = new Database();
            db.RunProc("FullStatusLogAdd", parms);
        }
    }
}
