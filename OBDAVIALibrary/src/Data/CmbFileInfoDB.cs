/*
 * Stores one cmb file's metadata (name, path, quantity, pack string, comment, time estimate, part
 * and support volumes, bounding box and layer count) through the CmbFileInfoAdd procedure. The new
 * row's id and timestamp are then written back onto the same CmbFileInfo object, so the caller's
 * object matches the stored row after the call.
 */
using System.Windows;
using System.Data;
using System.Data.SqlClient;

namespace OBDAVIA.Library.Data
{
    class CmbFileInfoDB
    {
        public static int AddCmbInfo(CmbFileInfo cmbInfo)
        {
            // A fresh Database is made on each call, so no state is shared between calls.
            Database db = new Database();
            // The pack string's size comes from its own length rather than a fixed limit, so a
            // null PackString throws a NullReferenceException here, before the procedure runs.
            SqlParameter[] parms = new SqlParameter[] 
            {   
                Database.MakeInParam("@jobFileID", SqlDbType.Int, 4, cmbInfo.JobFileID),
                Database.MakeInParam("@cmbName", SqlDbType.NVarChar, 256, cmbInfo.Name),
                Database.MakeInParam("@cmbFullFilename", SqlDbType.NVarChar, 256, cmbInfo.FullFilename),
                Database.MakeInParam("@quantity", SqlDbType.Int, 4, cmbInfo.Quantity),
                Database.MakeInParam("@packString", SqlDbType.NVarChar, cmbInfo.PackString.Length, cmbInfo.PackString),
                Database.MakeInParam("@comment", SqlDbType.NVarChar, 500, cmbInfo.Comment),
                Database.MakeInParam("@timeEstimate", SqlDbType.Float, 8, cmbInfo.TimeEstimate),
                Database.MakeInParam("@partVolume", SqlDbType.Float, 8, cmbInfo.PartVolume),
                Database.MakeInParam("@supportVolume", SqlDbType.Float, 8, cmbInfo.SupportVolume),
                Database.MakeInParam("@minX", SqlDbType.Float, 8, cmbInfo.MinX),
                Database.MakeInParam("@minY", SqlDbType.Float, 8, cmbInfo.MinY),
                Database.MakeInParam("@minZ", SqlDbType.Float, 8, cmbInfo.MinZ),
                Database.MakeInParam("@maxX", SqlDbType.Float, 8, cmbInfo.MaxX),
                Database.MakeInParam("@maxY", SqlDbType.Float, 8, cmbInfo.MaxY),
                Database.MakeInParam("@maxZ", SqlDbType.Float, 8, cmbInfo.MaxZ),
                Database.MakeInParam("@numberOfLayers", SqlDbType.Int, 4, cmbInfo.NumberOfLayers),
                Database.MakeOutParam("@cmbFileInfoID", SqlDbType.Int, 4),
                Database.MakeOutParam("@lastModified", SqlDbType.Timestamp, 8)
            };

            /* Run the DB proc. */
            db.RunProc("CmbFileInfoAdd", parms);
            // Output values are read by position from the end, so @cmbFileInfoID must stay second
            // to last and @lastModified last.
            cmbInfo.CmbFileInfoID = (int)parms[parms.Length - 2].Value;
            // The timestamp is kept as raw bytes, matching the eight-byte output parameter
            // declared above.
            cmbInfo.LastModified = (byte[])parms[parms.Length - 1].Value;

            // The id is returned as well as stored on cmbInfo, so callers can use either.
            return cmbInfo.CmbFileInfoID;
        }
    }
}
