/*
 * Creates, adds, updates and deletes job rows, and records a job's download state, each through
 * one stored procedure called with a freshly built parameter array. The database assigns the job
 * ID and the row timestamp and returns them through output parameters at the end of each array.
 * These are read by position from the end, so they must stay the last entries. AddJob and
 * UpdateJob also copy the ID of the attached job file, or 0 when there is none, onto the job after
 * the call.
 */
using System;
using Csla.Data;
using System.Data;
using System.Data.SqlClient;

namespace OBDAVIA.Library.Data
{
    class JobDB
    {
        public static int CreateJob(int userID, out byte[] timestamp)
        {
            Database db = new Database();

            SqlParameter[] parms = { 
					
			    // Job
			    Database.MakeInParam("@userID",SqlDbType.Int, 4, userID),
                Database.MakeOutParam("@jobID", SqlDbType.Int, 4),	                
                Database.MakeOutParam("@lastModified", SqlDbType.Timestamp, 8)
		    };

            db.RunProc("JobCreate", parms);
            // The second-to-last parameter is @jobID and the last is @lastModified; inserting a
            // parameter after them would shift both reads.
            int jobID = (int)parms[parms.Length - 2].Value;
            timestamp = (byte[])parms[parms.Length - 1].Value;
            return jobID;
        }
        
        #region AddJob

        /// <summary>
        /// Inserts the job, writes the new JobID and LastModified back onto the same object, and
        /// also returns the ID. A job with no JobFile sends a database null for the file ID. Note
        /// must not be null, because its Length sets the parameter size.
        /// </summary>
        public static int AddJob(Job job)
        {
            Database db = new Database();

            SqlParameter[] parms = { 
					
			    // Job
			    Database.MakeInParam("@userID", SqlDbType.Int, 4, job.UserID),
                Database.MakeInParam("jobFileID", SqlDbType.Int, 4,(job.JobFile == null)?System.Convert.DBNull:job.JobFile.JobFileID),
			    Database.MakeInParam("@jobName",SqlDbType.NVarChar, 200, job.Name),
			    Database.MakeInParam("@modelerName",SqlDbType.NVarChar, 200, job.ModelerName),
			    Database.MakeInParam("@jobType", SqlDbType.VarChar, 20, job.Type),
			    Database.MakeInParam("@startTime",SqlDbType.DateTime, 8, job.StartTime),
			    Database.MakeInParam("@endTime", SqlDbType.DateTime,8, job.EndTime),
			    Database.MakeInParam("@note",SqlDbType.NVarChar, job.Note.Length, job.Note),
                Database.MakeOutParam("@jobID", SqlDbType.Int, 4),	                
                Database.MakeOutParam("@lastModified", SqlDbType.Timestamp, 8)
		    };

            db.RunProc("JobAdd", parms);
            
            // Kept in step with what was sent: the file's ID, or 0 standing for the null that went
            // to the database.
            job.JobFileID = (job.JobFile==null)?0:job.JobFile.JobFileID;
            job.JobID = (int)parms[parms.Length - 2].Value;
            job.LastModified = (byte[])parms[parms.Length - 1].Value;
            
            return job.JobID;
        }

        #endregion

        #region UpdateJob

        public static void UpdateJob(Job job)
        {
            Database db = new Database();

            SqlParameter[] parms = { 
					
			    // Job
			    Database.MakeInParam("@jobID",SqlDbType.Int, 4, job.JobID),
                Database.MakeInParam("jobFileID", SqlDbType.Int, 4, (job.JobFile == null) ? System.Convert.DBNull : job.JobFile.JobFileID),
			    Database.MakeInParam("@jobName",SqlDbType.NVarChar, 200, job.Name),
			    Database.MakeInParam("@modelerName",SqlDbType.NVarChar, 200, job.ModelerName),
			    Database.MakeInParam("@jobType", SqlDbType.VarChar, 20, job.Type),
			    Database.MakeInParam("@startTime",SqlDbType.DateTime, 8, job.StartTime),
			    Database.MakeInParam("@endTime", SqlDbType.DateTime, 8, job.EndTime),
			    Database.MakeInParam("@note",SqlDbType.NVarChar, job.Note.Length, job.Note),
                Database.MakeInParam("@syncedWithSyteline",SqlDbType.Bit, 1, job.SyncedWithSyteline),
                Database.MakeInParam("@currentLayer",SqlDbType.Int, 4, job.CurrentLayer),
                Database.MakeInParam("@buildTimeInSeconds",SqlDbType.Float, 8, job.BuildTimeInSeconds),
                Database.MakeInParam("@partConsumed",SqlDbType.Float, 8, job.PartConsumed),
                Database.MakeInParam("@supportConsumed",SqlDbType.Float, 8, job.SupportConsumed),
                Database.MakeInParam("@lastModified", SqlDbType.Timestamp, 8, job.LastModified),
                Database.MakeOutParam("@newLastModified", SqlDbType.Timestamp, 8)
		    };

            db.RunProc("JobUpdate", parms);

            job.JobFileID = (job.JobFile == null) ? 0 : job.JobFile.JobFileID;
            job.LastModified = (byte[])parms[parms.Length - 1].Value;
        }
        
        #endregion

        #region DeleteJob

        /// <summary>
        /// Only JobID is sent, and the Job object is not changed, so it keeps its old ID and
        /// timestamp after the row is gone.
        /// </summary>
        public static void DeleteJob(Job job)
        {
            Database db = new Database();

            SqlParameter[] parms = { 
					
			    // Job
			    Database.MakeInParam("@jobID",SqlDbType.Int, 4, job.JobID)
		    };

            db.RunProc("JobDelete", parms);
        }
        
        #endregion

        #region JobDownloaded
        /// <summary>
        /// Takes only a job ID, not a Job object, so no object in memory is updated by this call.
        /// </summary>
        public static void JobDownloaded(int jobID, Job.DownloadStates downloadState)
        {
            Database db = new Database();

            SqlParameter[] parms = { 
					
			    // Job
			    Database.MakeInParam("@jobID",SqlDbType.Int, 4, jobID),
                    Database.MakeInParam("@downloadState",SqlDbType.Int, 4, downloadState),
                    Database.MakeOutParam("@lastModified", SqlDbType.Timestamp, 8)
		    };

            db.RunProc("JobDownloaded", parms);
        }
        
        #endregion
    }
}
