/*
 * Builds one schedulable item from a parsed order XML file: quantity, color, material and model
 * number come from the XML, and the CMB file is then located by model number inside a subfolder of
 * the order folder. Any failure is published and recorded as AutomationConflict instead of being
 * thrown, so callers must check that flag.
 */
using System;
using System.IO;
using System.Linq;
using OBDAVIA.Utilities.Logging;

namespace OBDAVIA.Library.AutoScheduling
{
    public class RedEyeOrderItem
    {
        public string CMBFile { get; private set; }

        public MaterialUtil.SupportedColors Color { get; private set; }

        public MaterialUtil.SupportedMaterials Material { get; private set; }

        public string ModelNumber { get; private set; }

        public int Quantity { get; private set; }

        public Boolean AutomationConflict { get; private set; }

        public RedEyeOrderItem(RedEyeOrderItemXMLFile redEyeOrderItemXMLFile)
        {
            Boolean boolIsForMojo_Testing = true;
            try
            {
                AutomationConflict = false;
                Quantity = redEyeOrderItemXMLFile.Quantity;
                
                Color = MaterialUtil.GetColorFromXML(redEyeOrderItemXMLFile.Material);
                Material = MaterialUtil.GetMaterial(redEyeOrderItemXMLFile.Material);
                // ModelNumber must be set before GetCMBFolder and GetCMBFile run, because both
                // build their search patterns from it.
                ModelNumber = redEyeOrderItemXMLFile.ModelNumber;

                string currentOrderFolder = new FileInfo(redEyeOrderItemXMLFile.FilePath).DirectoryName;
                Log.Write(string.Format("RedEyeOrderItem constructor folder: {0}", currentOrderFolder));

                
                // Directory where CMB files for  the item are located
                string cmbFolder = GetCMBFolder(currentOrderFolder);

                // CMB Path to use for the item in the order
                CMBFile = GetCMBFile(cmbFolder);
                Log.Write(string.Format("RedEyeOrderItem constructor CMBFile: {0}", CMBFile));

                // For MOJO test, adjust Quantity and Color from fixed MOJO settings
                if (cmbFolder.ToUpper().EndsWith("_MOJO") && boolIsForMojo_Testing)
                {
                    Quantity = 1;
                    Color = MaterialUtil.SupportedColors.Ivory;
                }
            }
            catch (Exception e)
            {
                AutomationConflict = true;
                OBDAVIA.Utilities.ErrorHandling.ExceptionManager.Publish(e);
            }

            Log.Write(string.Format("Exiting RedEyeOrderItem constructor, AutomationConflict: {0}", AutomationConflict));
        }

        private RedEyeOrderItem()
        {
        }

        /// <summary>
        /// Returns the full path of the alphabetically first entry whose name matches the folder
        /// prefix, the model number and an underscore; returns an empty string when the base folder
        /// is missing or nothing matches.
        /// </summary>
        private string GetCMBFolder(string baseFolder)
        {
            string returnString = "";

            if (Directory.Exists(baseFolder))
            {
                DirectoryInfo di = new DirectoryInfo(baseFolder);
                
                string pattern = AutoSchedulingConstants.FolderPrefix + ModelNumber + "_*.";                
                FileSystemInfo[] dirArray = di.GetFileSystemInfos(pattern);
                
                if (dirArray.Count() > 0)
                {
                    returnString = dirArray.OrderBy(f => f.Name).First().FullName;
                }
            }

            return returnString;
        }

        /// <summary>
        /// Matches any name that contains the model number and has an extension starting with
        /// ".cmb", and requires exactly one match; zero or two matches throw, and the constructor
        /// turns that into AutomationConflict. An empty or missing cmbFolder returns an empty
        /// string without throwing, so CMBFile stays empty and no conflict is set.
        /// </summary>
        private string GetCMBFile(string cmbFolder)
        {
            string returnString = "";

            if (Directory.Exists(cmbFolder))
            {
                DirectoryInfo di = new DirectoryInfo(cmbFolder);
                //to deal with a lazy operator in red eye
                string pattern = "*" + ModelNumber + "*.cmb*";
                FileSystemInfo[] fileArray = di.GetFileSystemInfos(pattern);

                if (fileArray.Count() != 1)
                {
                    throw new Exception(string.Format("Found {0} cmb files in {1}", fileArray.Count(), cmbFolder));
                }

                returnString = fileArray.First().FullName;
            }

            return returnString;
        }
    }
}
