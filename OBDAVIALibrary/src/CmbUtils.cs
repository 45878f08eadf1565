/*
 * Converts CMB data into business objects. GetCmbJobFile reads a file's header with CmbHeader and
 * copies it into a new JobFile. The two GetCmbInfo overloads build a new CmbFileInfo from either
 * pack data or an existing JobFile. All three catch exceptions, publish them through
 * ExceptionManager and return null, so callers must test for null. CmbName derives the short name
 * stored in CmbFileInfo.Name from a full path.
 */
using System;
using OBDAVIA.Library.Interop;
using OBDAVIA.Utilities.Logging;
using OBDAVIA.Utilities.ErrorHandling;
using System.Data.SqlClient;

namespace OBDAVIA.Library
{
    public class CmbUtils
    {
        /// <summary>
        /// A bad file does not necessarily yield null. CmbHeader catches its own errors, so a
        /// JobFile still comes back with whatever was read, and errCode carries the header's
        /// nonzero code. A null result with -103 means an exception outside the header read, for
        /// instance while creating or filling the JobFile.
        /// </summary>
        public static JobFile GetCmbJobFile(string cmbFile, out int errCode)
        {
            errCode = 0;
            try
            {
                CmbHeader c = new CmbHeader(cmbFile);
                JobFile j = JobFile.NewJobFile();

                j.Filename = cmbFile;
                j.FileType = "cmb";
                j.PackString = c.PackString;
                j.Comment = c.Comment;
                j.MachineType = c.MachineType;
                j.BuildMode = c.BuildMode;
                j.PartMaterial = c.PartMaterial;
                j.PartTip = c.PartTip;
                j.SupportMaterial = c.SupportMaterial;
                j.SupportTip = c.SupportTip;
                j.SliceHeight = c.SliceHeight;
                // The round trip through TimeSpan gives back the same number of seconds, so 5400
                // stays 5400.
                j.TimeEstimate = c.TimeSpanEstimate.TotalSeconds;
                j.PartVolume = c.PartVolume;
                j.SupportVolume = c.SupportVolume;
                j.MinX = c.BoundingBox[0, 0];
                j.MinY = c.BoundingBox[0, 1];
                j.MinZ = c.BoundingBox[0, 2];
                j.MaxX = c.BoundingBox[1, 0];
                j.MaxY = c.BoundingBox[1, 1];
                j.MaxZ = c.BoundingBox[1, 2];
                j.NumberOfLayers = c.NumLayers;

                errCode = c.ErrCode;
                return j;
            }
            catch (Exception ex)
            {
                errCode = -103;
                ExceptionManager.Publish(ex);
            }
            return null;
        }


        /// <summary>
        /// Strips the extension and directory part repeatedly until no '.' or ':' remains. For
        /// example, C:\jobs\part.v2.cmb gives part.v2 and then part. A null path throws inside the
        /// try, is published, and comes back as null.
        /// </summary>
        private static string CmbName(string cmbFullPath)
        {
            string Name = cmbFullPath;
            try
            {
                while (Name.Contains(".") || Name.Contains(":"))
                {
                    Name = System.IO.Path.GetFileNameWithoutExtension(Name);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            return Name;

        }


        /// <summary>
        /// Quantity always starts at 1. Unlike the JobFile overload, this one also fills color,
        /// shrink, shift and tip labels. A null text field in the pack data makes ToString throw,
        /// which is published and yields null.
        /// </summary>
        public static CmbFileInfo GetCmbInfo(PackMethods.CmbInfo cmbInfo)
        {
            try
            {
                CmbFileInfo cfi = CmbFileInfo.NewCmbInfo();

                cfi.Name = CmbName(cmbInfo.fullPath);
                cfi.FullFilename = cmbInfo.fullPath;
                cfi.Quantity = 1;
                cfi.PackString = cmbInfo.packString.ToString();
                cfi.Comment = cmbInfo.comment.ToString();
                cfi.MinX = cmbInfo.boundingBox[0, 0];
                cfi.MinY = cmbInfo.boundingBox[0, 1];
                cfi.MinZ = cmbInfo.boundingBox[0, 2];
                cfi.MaxX = cmbInfo.boundingBox[1, 0];
                cfi.MaxY = cmbInfo.boundingBox[1, 1];
                cfi.MaxZ = cmbInfo.boundingBox[1, 2];
                cfi.TimeEstimate = cmbInfo.timeEstimate;
                cfi.PartVolume = cmbInfo.partVolume;
                cfi.SupportVolume = cmbInfo.supportVolume;
                cfi.NumberOfLayers = cmbInfo.numLayers;
                cfi.Color = cmbInfo.color.ToString();
                cfi.XShrink = cmbInfo.xShrink;
                cfi.YShrink = cmbInfo.yShrink;
                cfi.ZShrink = cmbInfo.zShrink;
                cfi.XShift = cmbInfo.xShift;
                cfi.YShift = cmbInfo.yShift;
                cfi.ZShift = cmbInfo.zShift;
                cfi.PartTipLabel = cmbInfo.partTipLabel.ToString();
                cfi.SupportTipLabel = cmbInfo.supportTipLabel.ToString();

                return cfi;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            return null;
        }


        /// <summary>
        /// Color, shrink, shift and tip labels are not copied here, so they keep their defaults of
        /// null or 0.
        /// </summary>
        public static CmbFileInfo GetCmbInfo(JobFile jobFile)
        {
            try
            {
                CmbFileInfo cfi = CmbFileInfo.NewCmbInfo();

                cfi.Name = CmbName(jobFile.Filename);
                cfi.FullFilename = jobFile.Filename;
                cfi.Quantity = 1;
                cfi.PackString = jobFile.PackString;
                cfi.Comment = jobFile.Comment;
                cfi.MinX = jobFile.MinX;
                cfi.MinY = jobFile.MinY;
                cfi.MinZ = jobFile.MinZ;
                cfi.MaxX = jobFile.MaxX;
                cfi.MaxY = jobFile.MaxY;
                cfi.MaxZ = jobFile.MaxZ;
                cfi.TimeEstimate = jobFile.TimeEstimate;
                cfi.PartVolume = jobFile.PartVolume;
                cfi.SupportVolume = jobFile.SupportVolume;
                cfi.NumberOfLayers = jobFile.NumberOfLayers;

                return cfi;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            return null;
        }

    } // end class CmbUtils
}
