/*
 * Static helpers for modeler status. Status calls are passed the short form of a temp file path,
 * and GetModelerStatus loads the XML they write into a SafeModelerStatus. GetTypeFromModeler sends
 * SpdqDll commands and scans the status file they write. The remaining helpers parse layer strings
 * and "h:mm" time strings. The helpers that use temp files create them with Path.GetTempFileName
 * and delete them in finally.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Specialized;

using System.Data;
using OBDAVIA.Library.Interop;
using OBDAVIA.Utilities;
using OBDAVIA.Utilities.ErrorHandling;
using commonnet;
using ModelServerTypes;

namespace OBDAVIA.Library
{
    public class ModelerUtils
    {
        /// <summary>
        /// Win32 call that converts a path to its short form; the path must already exist, which
        /// holds for files made by GetTempFileName.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetShortPathName(string lpszLongPath, [Out] StringBuilder
            lpszShortPath, int cchBuffer);

        public static ListDictionary PrinterTypes
        {
            get
            {
                // A new dictionary is filled on every get, so callers can change it without
                // affecting others.
                ListDictionary modelerDict = new ListDictionary();
                InsightUtil.GetInsightModes("modelerType", modelerDict, false);
                return modelerDict;
            }
        }

        public static string ToShortPathName(string longName)
        {
            string shortName;
            // Uses a 256-character buffer; the result is the buffer contents, and the API's
            // returned length is not used.
            StringBuilder sbShortName = new StringBuilder(256);
            int nCapacity = sbShortName.Capacity;
            GetShortPathName(longName,sbShortName,nCapacity);
            shortName = sbShortName.ToString();
            return shortName;
        }

        public static string GetModelerDisplayType( string internalType)
        {
            return ModelServerTypes.Modeler.DisplayTypeFromInternalMType(internalType);
        }

        public static bool GetModelerStatus(IStatus modelStatus, Modeler modeler)
        {
            // The guard checks the manager's Status, but the call below uses the modelStatus
            // argument.
            if (modeler.Name.Length == 0 || (ModelServerMgr.Instance.IStatus == null)) 
                    return false;

            string cmdResult = "";
            int cmdResultLength = 0;
            string fileName = System.IO.Path.GetTempFileName();
            try
            {
                modelStatus.GetXmlStatusSynch(ToShortPathName(fileName), modeler.Name, modeler.IPAddress, ref cmdResult, ref cmdResultLength);
                SafeModelerStatus status = new SafeModelerStatus();
                FileInfo file = new System.IO.FileInfo(fileName);
                // Returns true and replaces modeler.ModelerStatus only when a non-empty file was
                // written and parsed. An empty or missing file, or any exception, returns false
                // and leaves the modeler unchanged.
                if (file.Exists && file.Length > 0)
                {
					using (FileStream fs = System.IO.File.OpenRead(fileName))
					{
						status.ReadXml(fs, XmlReadMode.Auto);
					}
                    modeler.ModelerStatus = status;
                    return true;
                }
            }
			catch (System.Runtime.Remoting.RemotingException re)
			{
				ExceptionManager.Publish(re);
			}
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }
            finally
            {
                if (System.IO.File.Exists(fileName)) File.Delete(fileName);
            }
            return false;
        }

        /// <summary>
        /// Returns "noStatus" when the status file is empty, the trimmed last token of the first
        /// "-modelerType" line otherwise ("tclass" given as "titanti"), and "" if no such line exists.
        /// </summary>
        public static string GetTypeFromModeler(Modeler oldModeler)
        {
            string modelerType = "";
            string tmpFileName = Path.GetTempFileName();
            // Forward slashes are used in the path placed inside the command text.
            string localFile = tmpFileName.Replace('\\', '/');
            StreamReader config = null;
            StringBuilder sb = new StringBuilder();
            StringBuilder output = new StringBuilder(200);
            char[] sep = {' '};
            char[] trim = { '"', '{', '}' };

            // For example, address host1 gives "makeConnection host1 {name}", with the current
            // Windows user name inside the braces. The reply is not read.
            sb.AppendFormat("makeConnection {0} {{{1}}}", oldModeler.IPAddress, Environment.UserName);
            SpdqDll.doSpdqCmd(sb.ToString(), null, 0);
            sb.Remove(0, sb.Length);
            // Asks for the status to be written to the temp file, for example "getStatus host1
            // {C:/Temp/tmp1.tmp}".
            sb.AppendFormat("getStatus {0} {{{1}}}", oldModeler.IPAddress, localFile.ToString());
            SpdqDll.doSpdqCmd(sb.ToString(), output, output.Capacity);
            string line;
            try
            {
                config = new StreamReader(File.OpenRead(tmpFileName));
                // Returning here still runs finally, so the file is closed and deleted.
                if (config.EndOfStream == true)
                {
                    return "noStatus";
                }
                while ((line = config.ReadLine()) != null)
                {
                    if (line.IndexOf("-modelerType")>=0)
                    {
                        // Takes the last space-separated token and strips quotes and braces; for
                        // example, a line ending -modelerType "abc" gives abc.
                        string[] array = line.Split(sep);
                        modelerType = array.GetValue(array.Length - 1).ToString();
                        modelerType = modelerType.Trim(trim);
                        if (modelerType.Equals("tclass")) modelerType = "titanti";
                        break;
                    }
                }
            }
            catch
            {
                // A failed read returns what was read so far, "tclass" mapped as on a normal read.
                if (modelerType.Equals("tclass")) modelerType = "titanti";
                return modelerType;
            }
            finally
            {
                if (config != null) config.Close();
                if (File.Exists(tmpFileName)) File.Delete(tmpFileName);
            }
            return modelerType;
        }

        public static int GetLayerFromStatusLayerString( SafeModelerStatus modelerStatus)
        {
            int CurrentLayer = -1;
			try
			{
                string currentLayerString = modelerStatus.Layer;
                // For example, "12 of 40" gives 12. A string without "of" gives 0, and a parse
                // failure is published and returns -1.
                if (currentLayerString.ToLower().Contains("of"))
                {
                    int of = currentLayerString.IndexOf("of");
                    currentLayerString = currentLayerString.Substring(0, of);
                    currentLayerString = currentLayerString.Trim();
                    CurrentLayer = Int32.Parse(currentLayerString);
                }
                else CurrentLayer = 0;
    		}
			catch (System.Runtime.Remoting.RemotingException re)
			{
				ExceptionManager.Publish(re);
			}
			catch (Exception e)
			{
				ExceptionManager.Publish(e);
			}
            return CurrentLayer;
        }
        public static double GetSecondsFromTimeString(string hourMinuteString)
        {
            double seconds = 0;
            // A "day" string throws to the caller, since it is outside the try.
            if (hourMinuteString.ToLower().Contains("day")) throw new Exception("GetSecondsFromTimeString contains day");
            if (hourMinuteString.Contains(":"))
            {
				try
				{
					// Only the first two fields count: "2:30" gives 9000 seconds and "1:30:15"
					// gives 5400. Text without a colon, or a parse failure, returns 0.
					TimeSpan ts = new TimeSpan(Int32.Parse(hourMinuteString.Split(':')[0]), Int32.Parse(hourMinuteString.Split(':')[1]), 0);
					seconds = ts.TotalSeconds;
				}
				catch (System.Runtime.Remoting.RemotingException re)
				{
					ExceptionManager.Publish(re);
				}
				catch (Exception e)
				{
					ExceptionManager.Publish(e);
				}
				
            }
            return seconds;
        }

    }
}
