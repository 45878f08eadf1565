/*
 * Derives an order name from a .cmb or .cmb.gz path as the first folder below the configured
 * automation folder. GetOrderNameFromCmbPath checks the extension and passes matching paths to
 * GetOrderNameFromCmb, which strips the prefix and cuts at the next backslash; other paths and any
 * exception yield an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBDAVIA.Utilities.Logging;

namespace OBDAVIA.Library.AutoScheduling
{
    public static class AutoSchedulingUtils
    {
     
        private static string GetOrderNameFromCmb(string cmbPath)
        {

            try
            {

                string prefix = AutoSchedulingAppSettings.Instance.AutomationFolderLocation;
               
                string folderName = cmbPath;

                // remove the "prefix"
                if (cmbPath.ToLower().Contains(prefix.ToLower()))
                {
                    if (prefix.EndsWith("\\"))
                    {
                        folderName = cmbPath.Remove(0, prefix.Length);
                    }
                    else
                    {
                        // The extra character drops the separator, e.g. prefix "D:\Auto" and path
                        // "D:\Auto\Order1\a.cmb" give "Order1\a.cmb".
                        folderName = cmbPath.Remove(0, prefix.Length + 1);
                    }

                }
               
                // With no backslash left, IndexOf returns -1, Remove throws, and the catch leads
                // to "".
                return folderName.Remove(folderName.IndexOf("\\"));

            }
            catch (Exception e)
            {
                Log.Write(OBDAVIA.Utilities.Logging.LogLevel.Always, string.Format("EXCEPTION - GetOrderNameFromCmb Message: {0}", e.Message));
            }
            return "";
        }


        public static string GetOrderNameFromCmbPath(string pathName)
        {
            string orderId = "";

            // cmb --> take the first folder below the automation folder (which is the order name)
            if (pathName.ToLower().EndsWith(".cmb") || pathName.ToLower().EndsWith(".cmb.gz"))
            {
                return GetOrderNameFromCmb(pathName);

            }
           
            return orderId;
        }
    }

}
