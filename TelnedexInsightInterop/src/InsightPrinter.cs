/*
 * Checks whether a device at an IP address is a supported modeler. VerifyPrinter connects, has
 * getStatus write a status file to a temporary path, scans that file for modeler type and serial
 * number lines, and deletes the file afterwards.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using Telnedex.Insight.GlobalResources;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Provides an interop implementation of printer related functionality using Insight API.
    /// </summary>
    internal class InsightPrinter : IInsightPrinter
    {
        /// <summary>
        /// Returns true only when a -modelerType line names a type found in the configured
        /// PrinterTypeList; serialNumber stays empty unless a -productSerialNumber line is read.
        /// </summary>
        public bool VerifyPrinter(IPAddress ipAddress, out PrinterTypes printerType, out string serialNumber)
        {
            bool machineIsModeler = false;
            printerType = PrinterTypes.Unknown;
            serialNumber = "";
            // The connection is made before the status query, under the current Windows user name.
            InteropHelper.DoSpdqCommand(string.Format("makeConnection {0} {{{1}}}", ipAddress.ToString(), Environment.UserName));

            // GetTempFileName creates an empty file; its path is converted to forward slashes for
            // the command text.
            string fileName = System.IO.Path.GetTempFileName().Replace('\\', '/');
            try
            {
                // Set ping timeout default to 500ms.
                InteropHelper.DoSpdqCommand(string.Format("setPingTimeout {0}",
                    "500"));
                string ret = InteropHelper.DoSpdqCommand(string.Format(
                    "getStatus {0} {{{1}}}", ipAddress.ToString(), fileName));
                // An empty return from getStatus means the file was written; any other text skips
                // parsing and returns false.
                if (ret == "")
                {
                    string[] lines = File.ReadAllLines(fileName);
                    int numberFound = 0;
                    foreach (string line in lines)
                    {
                        if (line.Contains("-modelerType"))
                        {
                            // The value is the last space-separated token on the line, without braces.
                            string[] parts = line.Trim().Split(new char[] { ' ' });
                            // For a line ending in {name}, the last space-separated token with its
                            // braces trimmed gives name.
                            string machType = parts[parts.Length - 1].Trim(new char[] { '{', '}' });
                            // A type missing from PrinterTypeList is still counted but leaves
                            // printerType Unknown and the result false.
                            if (PrinterTypesExtensions.PrinterTypeInDictionary(machType, InsightAPI.API.Vars.PrinterTypeList))
                            {
                                printerType = PrinterTypesExtensions.Parse(machType);
                                machineIsModeler = true;
                            }
                            numberFound++;
                        }
                        else if (line.Contains("-productSerialNumber"))
                        {
                            try
                            {
                                string[] parts = line.Trim().Split(new char[] { ' ' });
                                string val = parts[parts.Length - 1];
                                serialNumber = val.Trim(new char[] { '{', '}' });
                            }
                            catch (Exception ex)
                            {
                                System.Diagnostics.Trace.WriteLine(string.Format("*** Exception in InsightPrinter.VerifyPrinter, reading/parsing serial #.  {0}", ex.ToString()));
                            }
                        }

                        // The scan stops early once numberFound reaches 2.
                        if (numberFound == 2)
                        {
                            break;
                        }
                    }
                }
            }
            finally
            {
                // The temporary file is removed whether parsing succeeded or threw.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }

            return machineIsModeler;
        }
    }
}
