/*
 * Stores job files through stored procedures: adding a row, deleting it, and marking it uploaded.
 * A row holds the file's name, type, build settings, material and tip names, volumes, bounding box
 * and layer count. Each call builds its own Database object and parameter array. Where the
 * database returns values, they are copied onto the JobFile passed in: the new ID, the row
 * timestamp or the uploaded flag. Output parameters are read by position from the end of the
 * array, so they must stay last.
 */
using Csla.Data;
using System.Data;
using System.Data.SqlClient;

namespace OBDAVIA.Library.Data
{
    class JobFileDB
    {
        #region AddJobFile

        /// <summary>
        /// Returns the new JobFileID after storing it and the row timestamp on jobFile; JobDB later
        /// reads that ID when a job refers to this file. PackString must not be null, because its
        /// Length sets the parameter size.
        /// </summary>
        public static int AddJobFile(JobFile jobFile)
        {
            Database db = new Database();

            SqlParameter[] parms = { 
					
			    // JobFile
			    Database.MakeInParam("@filename", SqlDbType.NVarChar, 256, jobFile.Filename),
			    Database.MakeInParam("@fileType", SqlDbType.NVarChar, 10, jobFile.FileType),
                Database.MakeInParam("@uploaded",SqlDbType.Bit, 1, jobFile.Uploaded),
			    Database.MakeInParam("@packString", SqlDbType.NVarChar, jobFile.PackString.Length, jobFile.PackString),
			    Database.MakeInParam("@comment", SqlDbType.NVarChar, 500, jobFile.Comment),
			    Database.MakeInParam("@machineType", SqlDbType.NVarChar, 100, jobFile.MachineType),
			    Database.MakeInParam("@buildMode", SqlDbType.NVarChar, 100, jobFile.BuildMode),
			    Database.MakeInParam("@partMaterial", SqlDbType.NVarChar, 100, jobFile.PartMaterial),
			    Database.MakeInParam("@partTip", SqlDbType.NVarChar, 100, jobFile.PartTip),
			    Database.MakeInParam("@supportMaterial", SqlDbType.NVarChar, 100, jobFile.SupportMaterial),
			    Database.MakeInParam("@supportTip", SqlDbType.NVarChar, 100, jobFile.SupportTip),
			    Database.MakeInParam("@sliceHeight", SqlDbType.Float, 8, jobFile.SliceHeight),
                Database.MakeInParam("@timeEstimate", SqlDbType.Float, 8, jobFile.TimeEstimate),
			    Database.MakeInParam("@partVolume", SqlDbType.Float, 8, jobFile.PartVolume),
			    Database.MakeInParam("@supportVolume", SqlDbType.Float, 8, jobFile.SupportVolume),
			    Database.MakeInParam("@minX", SqlDbType.Float, 8, jobFile.MinX),
			    Database.MakeInParam("@minY", SqlDbType.Float, 8, jobFile.MinY),
			    Database.MakeInParam("@minZ", SqlDbType.Float, 8, jobFile.MinZ),
			    Database.MakeInParam("@maxX", SqlDbType.Float, 8, jobFile.MaxX),
			    Database.MakeInParam("@maxY", SqlDbType.Float, 8, jobFile.MaxY),
			    Database.MakeInParam("@maxZ", SqlDbType.Float, 8, jobFile.MaxZ),
			    Database.MakeInParam("@numLayers",SqlDbType.Int, 4, jobFile.NumberOfLayers),
                Database.MakeOutParam("@jobFileID", SqlDbType.Int, 4),	                
                Database.MakeOutParam("@lastModified", SqlDbType.Timestamp, 8)
		    };

            db.RunProc("JobFileAdd", parms);
            jobFile.JobFileID = (int)parms[parms.Length - 2].Value;
            jobFile.LastModified = (byte[])parms[parms.Length - 1].Value;

            return jobFile.JobFileID;
        }

        #endregion

        #region DeleteJobFile

        /// <summary>
        /// Setting JobFileID to 0 after the delete leaves the object with no database row ID, so a
        /// job still referring to this file would send 0 as its file ID.
        /// </summary>
        public static void DeleteJobFile(JobFile jobFile)
        {
            Database db = new Database();

            SqlParameter[] parms = { 
					
			    // JobFile
			    Database.MakeInParam("@jobFileID", SqlDbType.Int, 4, jobFile.JobFileID)
		    };

            db.RunProc("JobFileDelete", parms);

            jobFile.JobFileID = 0;
        }

        /// <summary>
        /// Marks the stored file as uploaded and mirrors that on the object: Uploaded becomes true
        /// and LastModified takes the returned timestamp. Both are set only after RunProc returns,
        /// so a failing call leaves them unchanged.
        /// </summary>
        public static void JobFileUploaded(JobFile jobFile)
        {
            Database db = new Database();

            SqlParameter[] parms = { 
					
			    // JobFile
			    Database.MakeInParam("@jobFileID", SqlDbType.Int, 4, jobFile.JobFileID),
                Database.MakeOutParam("@lastModified", SqlDbType.Timestamp, 8)
		    };

            db.RunProc("JobFileUploaded", parms);
            jobFile.Uploaded = true;
            jobFile.LastModified = (byte[])parms[parms.Length - 1].Value;
        }

        #endregion
    }
}
