/*
 * Describes one networked modeler as a serializable record of identity, network and status fields,
 * and collects such records in a sorted, key-based list. Each Modeler owns an optional temporary
 * XML file: reassigning XMLFile or finalizing the object deletes it, and Clone copies it so the
 * copy gets a file of its own. Static tables, filled once in the static constructor, map an
 * internal type key to a long name, a short name, an upgrade file name and a serial-number prefix.
 * The lookup methods fall back to the input or to a default when a key is missing. Modelers keys
 * its entries by UDN and exposes typed accessors over SortedList.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Runtime.Serialization;
using System.Resources;
using System.Text;
using System.Threading;
using System.Diagnostics;

namespace ModelServerTypes
{
    #region Modeler class

    /// <summary>
    /// Holds one modeler's state. Everything is serialized except the trace source, which
    /// OnDeserialization rebuilds.
    /// </summary>
    [Serializable]
    public class Modeler : ICloneable, IDeserializationCallback
    {
        #region Private variables

        /// <summary>
        /// This is the key Modelers files the object under. Changing it after the object is added
        /// does not move its entry, so remove the object and add it again to re-key it.
        /// </summary>
        private string m_sUDN = "";
        /// <summary>
        /// Starts as the unspecified address until a caller sets the real one.
        /// </summary>
        private string m_sIPAddress = "0.0.0.0";
        private string m_sModel = "";
        private string m_sInternalModel = "";
        /// <summary>
        /// Empty means not set, and then SerialNumber derives a value from the UDN instead.
        /// </summary>
        private string m_sSerialNumber = "";
        private string m_sName = "";
        private string m_sLocation = "";
        private string m_sMaterials = "";
        /// <summary>
        /// Path of a temp file this object owns; empty means none. The XMLFile setter and the
        /// finalizer delete it, and Clone copies it.
        /// </summary>
        private string m_sXMLFile = "";
        private string m_sCmdResult = "";
        private bool m_bUpgradeSent = false;
        private int m_nCmdResultLength = 0;
        private bool m_bHaveCachedData = false;
        private bool m_bNotifiedDisconnected = false;
        /// <summary>
        /// DateTime.MinValue is the initial value, and ToString prints it unchanged.
        /// </summary>
        private DateTime m_datFirstDisconnect = DateTime.MinValue;
        /// <summary>
        /// Excluded from serialization, so it is null after deserialization until OnDeserialization
        /// creates a new one.
        /// </summary>
        [NonSerialized]
        private TraceSource _trace;
        /// <summary>
        /// Initial status timeout in milliseconds. AdjustStatusTimeout replaces it with the
        /// standard value once a request has been counted.
        /// </summary>
        private int m_nStatusTimeoutMS = 1500;
        private int m_nNumStatusRequests = 0;
        /// <summary>
        /// Shared by all instances and incremented by every constructor call, so _inst records
        /// creation order starting at 1.
        /// </summary>
        private static int _numinst = 0;
        private int _inst;
        #endregion

        #region Constructor/Destructor


        /// <summary>
        /// Each new object takes the next instance number and a trace source that reports only
        /// errors by default.
        /// </summary>
        public Modeler()
        {
            _numinst++;
            _inst = _numinst;
            _trace = new TraceSource("TraceMSStatus", SourceLevels.Error);

        }

        /// <summary>
        /// Removes the owned temp file when the object is collected. DeleteTempFile catches delete
        /// failures, which matters here because an exception escaping a finalizer ends the process.
        /// </summary>
        ~Modeler()
        {
            if (m_sXMLFile != "")
                this.DeleteTempFile(m_sXMLFile);
        }

        #endregion

        #region OnDeserialization

        /// <summary>
        /// Needed because the trace source field is skipped by serialization. Without it, trace
        /// calls on a deserialized object would pass null.
        /// </summary>
        void System.Runtime.Serialization.IDeserializationCallback.OnDeserialization(object sender)
        {
            _trace = new TraceSource("TraceMSStatus", SourceLevels.Error);

        }
        #endregion

        #region Properties

        public string UDN
        {
            get { return m_sUDN; }
            set { m_sUDN = value; }
        }

        public string IPAddress
        {
            get { return m_sIPAddress; }
            set { m_sIPAddress = value; }
        }

        public string Model
        {
            get { return m_sModel; }
            set { m_sModel = value; }
        }

        public string InternalModel
        {
            get { return m_sInternalModel; }
            set { m_sInternalModel = value; }
        }

        /// <summary>
        /// Long name for InternalModel, or InternalModel itself when the table has no entry for it.
        /// </summary>
        public string DisplayType
        {
            get
            {
                return DisplayTypeFromInternalMType(m_sInternalModel);
            }
        }

        public string ShortDisplayType
        {
            get
            {
                return ShortDisplayTypeFromInternalMType(m_sInternalModel);
            }
        }

        /// <summary>
        /// Example: Name "Lab1" with InternalModel "x1" and no table entry gives "Lab1  (x1)", with
        /// two spaces before the parenthesis.
        /// </summary>
        public string NameAndFriendlyType
        {
            get
            {
                string sNameAndFriendlyType = string.Format("{0}  ({1})", m_sName, this.DisplayType);
                return sNameAndFriendlyType;
            }
        }

        public string SerialNumber
        {
            get
            {
                // An explicitly set serial number wins. Otherwise the value is parsed from the UDN
                // on every read, so setting it back to "" restores the derived value.
                if (!string.Equals(m_sSerialNumber, ""))
                    return m_sSerialNumber;
                else
                    return SerialNumberFromUDN();
            }
            set { m_sSerialNumber = value; }
        }

        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        public string Location
        {
            get { return m_sLocation; }
            set { m_sLocation = value; }
        }

        public string Materials
        {
            get { return m_sMaterials; }
            set { m_sMaterials = value; }
        }

        public bool UpgradeSent
        {
            get { return m_bUpgradeSent; }
            set { m_bUpgradeSent = value; }
        }

        public bool NotifiedDisconnected
        {
            get { return m_bNotifiedDisconnected; }
            set { m_bNotifiedDisconnected = value; }
        }

        public int StatusTimeoutMS
        {
            get { return m_nStatusTimeoutMS; }
            set { m_nStatusTimeoutMS = value; }
        }

        /// <summary>
        /// Only changed through this setter. Whatever polls status must count requests here for
        /// AdjustStatusTimeout to take effect.
        /// </summary>
        public int NumStatusRequests
        {
            get { return m_nNumStatusRequests; }
            set { m_nNumStatusRequests = value; }
        }

        // start out with a short timeout; if no printer responds, we'll stick with that, but when a printer does respond
        // (after the 1st tick) we immediately switch out to the standard timeout value so that the active printers don't get spurious "no response" errors
        /// <summary>
        /// AdjustStatusTimeout() uses short time out values in the first tick so that polling threads do not
        /// wait for the full time out on the first tick.  This adjustsAdjusts the timeout of all Modelers to
        /// normal times when the network status thread is notified stopping the short time out
        /// Resulting in an action where all modelers wait for the same long timeout after a short first try.
        /// </summary>
        /// <param name="nStandardTimeout"></param>
        public void AdjustStatusTimeout(int nInitialTimeout, int nStandardTimeout)
        {
            // With zero counted requests the current timeout stays (1500 ms unless set), so the
            // first poll uses the short value. From the first counted request on, each call sets
            // the standard value; repeating the call changes nothing more. nInitialTimeout is not
            // consulted.
            if (m_nNumStatusRequests >= 1)
            {
                int currentThreadId = Thread.CurrentThread.ManagedThreadId;
                MSTrace.WriteLine(_trace, TraceEventType.Information,
                    string.Format("MSTypes: [{0}] Adjust timeout for {1} to {2}",
                                    Convert.ToString(currentThreadId),
                                    this.Name,
                                    nStandardTimeout));
                StatusTimeoutMS = nStandardTimeout;
            }
        }

        public string XMLFile
        {
            get { return m_sXMLFile; }
            set
            {
                // Assigning a different path deletes the previously owned file first, including
                // when the new value is "". Assigning the same path keeps the file.
                if ((m_sXMLFile != "") && (m_sXMLFile != value))
                {
                    DeleteTempFile(m_sXMLFile);
                }
                m_sXMLFile = value;
            }
        }

        public string CmdResult
        {
            get { return m_sCmdResult; }
            set { m_sCmdResult = value; }
        }

        public int CmdResultLength
        {
            get { return m_nCmdResultLength; }
            set { m_nCmdResultLength = value; }
        }

        public bool HaveCachedData
        {
            get { return m_bHaveCachedData; }
            set { m_bHaveCachedData = value; }
        }

        public DateTime FirstDisconnect
        {
            get { return m_datFirstDisconnect; }
            set { m_datFirstDisconnect = value; }
        }

        #endregion

        /// <summary>
        /// Reading SerialNumber here may return the UDN-derived value rather than the stored field.
        /// </summary>
        public override string ToString()
        {
            StringBuilder objStr = new StringBuilder();
            objStr.AppendFormat("Name:{0}", this.Name);
            objStr.AppendFormat(", InternalModel:{0}", this.InternalModel);
            objStr.AppendFormat(", IPAddress:{0}", this.IPAddress); 
            objStr.AppendFormat(", UDN:{0}", this.UDN);
            objStr.AppendFormat(", Model:{0}", this.Model); 
            objStr.AppendFormat(", Location:{0}", this.Location);
            objStr.AppendFormat(", Materials:{0}", this.Materials);            
            objStr.AppendFormat(", XMLFile:{0}", this.XMLFile);
            objStr.AppendFormat(", CmdResult:{0}", this.CmdResult);
            objStr.AppendFormat(", CmdResultLength:{0}", this.CmdResultLength.ToString());           
            objStr.AppendFormat(", SerialNumber:{0}", this.SerialNumber);             
            objStr.AppendFormat(", UpgradeSent:{0}", this.UpgradeSent.ToString());             
            objStr.AppendFormat(", HaveCachedData:{0}", this.HaveCachedData.ToString());
            objStr.AppendFormat(", NotifiedDisconnected:{0}", this.NotifiedDisconnected.ToString());
            objStr.AppendFormat(", FirstDisconnect:{0}", this.FirstDisconnect.ToString());
            return (objStr.ToString());
        }

        #region ICloneable Members

        /// <summary>
        /// Copies every stored field except the trace source, instance number, status timeout and
        /// request count. The copy takes constructor defaults for those: a new trace source, the
        /// next instance number, 1500 ms and zero.
        /// </summary>
        public object Clone()
        {
            Modeler objCopyModeler = new Modeler();

            objCopyModeler.m_sUDN = m_sUDN;
            objCopyModeler.m_sIPAddress = m_sIPAddress;
            objCopyModeler.m_sModel = m_sModel;
            objCopyModeler.m_sInternalModel = m_sInternalModel;
            objCopyModeler.m_sSerialNumber = m_sSerialNumber;
            objCopyModeler.m_sName = m_sName;
            objCopyModeler.m_sLocation = m_sLocation;
            objCopyModeler.m_sMaterials = m_sMaterials;
            objCopyModeler.m_bUpgradeSent = m_bUpgradeSent;
            objCopyModeler.m_sCmdResult = m_sCmdResult;
            objCopyModeler.m_nCmdResultLength = m_nCmdResultLength;
            objCopyModeler.m_bHaveCachedData = m_bHaveCachedData;
            objCopyModeler.m_bNotifiedDisconnected = m_bNotifiedDisconnected;
            objCopyModeler.m_datFirstDisconnect = m_datFirstDisconnect;
            // Gives the copy its own file. Without this, finalizing or reassigning either object
            // would delete a file the other still points to.
            if (m_sXMLFile != "")
            {
                // if we have an XML file - it's a temporary file that has been downloaded
                // and stored in the %TEMP% folder
                FileInfo fi = new FileInfo(m_sXMLFile);
                // The new name is placed in the same directory as the source file and uses the
                // prefix ms9.
                string sFilename = Win32Util.GetTempFileName(fi.DirectoryName, "ms9");
                // We want to copy the file, and give that one to the new modeler object
                File.Copy(m_sXMLFile, sFilename, true);
                // File.Copy above overwrites any file already at the new name. If the copy throws,
                // the exception leaves Clone before the copy is returned.
                objCopyModeler.m_sXMLFile = sFilename;
            }
            return (objCopyModeler);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Deletes one temp file if it exists, logging the attempt and any failure instead of
        /// throwing. Paths containing DBGStatus (a case-sensitive match) return before any check or
        /// logging.
        /// </summary>
        private void DeleteTempFile(string TempFile)
        {
            // Bypass deleting the file when it is a status file, because we get a file
            // access conflict when we attempt to delete the file that is used by other code
            
            if (TempFile.IndexOf("DBGStatus", 0) >=0) return;  

            int currentThreadId = Thread.CurrentThread.ManagedThreadId;
            // We have to make sure this file exists before removing it
            if (TempFile.Length > 0)
            {
                // Checking existence first means a file that is already gone produces neither a
                // trace line nor an exception. An empty path skips both.
                if (System.IO.File.Exists(TempFile))
                {                    
                    MSTrace.WriteLine(_trace, TraceEventType.Information,
                        String.Format("MS:fil [{0}] Modeler.DeleteTempFile deleting temp file {1}",
                         Convert.ToString(currentThreadId), TempFile));
                    // Errors such as a locked file are written to the trace at Error level and
                    // swallowed, so callers including the finalizer and the XMLFile setter never
                    // see them.
                    try
                    {
                        System.IO.File.Delete(TempFile);
                    }
                    catch (System.Exception ex)
                    {
                        MSTrace.WriteLine(_trace, TraceEventType.Error,
                            String.Format("MS:fil [{0}] Modeler.DeleteTempFile - FAILURE to delete temp file {1} [{2}]",
                             Convert.ToString(currentThreadId), TempFile, ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Takes everything after the last P, T, M, K or D in the UDN (case-sensitive). Example:
        /// "uuid:abc-T45678" has its last tag letter T at index 9, so the result is "45678". A UDN
        /// with no tag letter, or an empty UDN, gives "".
        /// </summary>
        private string SerialNumberFromUDN()
        {           
            string sSerialNumber = "";
            if (!m_sUDN.Equals(""))
            {
                // at the end of the UDN is a UUID, which might have letters inside, so we have to look for the last letter tag
                int lastIndexPDTMK = m_sUDN.LastIndexOfAny(new char[] { 'P', 'T', 'M', 'K', 'D' });
                // A tag letter at index 0 or 1 is not accepted. A tag letter as the final
                // character yields "", because the substring then has length zero.
                if ((lastIndexPDTMK > 1) && (lastIndexPDTMK < m_sUDN.Length))
                {
                    lastIndexPDTMK = lastIndexPDTMK + 1;
                    sSerialNumber = m_sUDN.Substring(lastIndexPDTMK, m_sUDN.Length - lastIndexPDTMK);                    
                }
            }
            return sSerialNumber;
        }
        #endregion

        #region Printer names start here

        /// <summary>
        /// Maps an internal type key to its long display name; lookups compare keys with Equals, so
        /// they are case-sensitive.
        /// </summary>
        private static ListDictionary _printerTypes = new ListDictionary();

        /// <summary>
        /// Static field initializers run before this body, so the three tables declared further
        /// down already exist here. ListDictionary.Add throws on a duplicate key, which would fail
        /// type initialization and make every later use of Modeler throw, so each key may appear
        /// only once per table.
        /// </summary>
        static Modeler()
        {
            _printerTypes.Add("oahu", "Dimension BST 1200");
            _printerTypes.Add("kona", "Dimension SST 1200");
            _printerTypes.Add("bst1230", "Dimension BST 1200es");
            _printerTypes.Add("sst1230", "Dimension SST 1200es");
            _printerTypes.Add("solo", "Mojo");
            _printerTypes.Add("lanai", "Dimension Elite");
            _printerTypes.Add("hana", "uPrint");
            _printerTypes.Add("paia", "uPrint Plus");
            _printerTypes.Add("kaila", "uPrint SE");
            _printerTypes.Add("molokai", "uPrint SE Plus");
            _printerTypes.Add("lahaina", "HP Designjet 3D");
            _printerTypes.Add("kapalua", "HP Designjet Color 3D");
            _printerTypes.Add("dimension", "Dimension/BST/BST 768");
            _printerTypes.Add("schooner", "Dimension SST/SST 768");
            _printerTypes.Add("mariner", "Prodigy");
            _printerTypes.Add("spinnaker", "Prodigy Plus");
            _printerTypes.Add("200mc", "Fortus 200mc");
            _printerTypes.Add("kapaa", "Fortus 250mc");
            _printerTypes.Add("waikiki", "Fortus 450mc");
            _printerTypes.Add("vt2l", "Fortus 400mc Large");
            _printerTypes.Add("vt2s", "Fortus 400mc Small");
            _printerTypes.Add("mc360", "Fortus 360mc Small");
            _printerTypes.Add("mc360l", "Fortus 360mc Large");
            _printerTypes.Add("kahuku", "Fortus 380mc");
            _printerTypes.Add("kula", "Fortus 380mc Carbon Fiber Edition");
            _printerTypes.Add("fox", "FDM Titan");
            _printerTypes.Add("titanti", "FDM TitanTI");
            _printerTypes.Add("lffs", "Fortus 900mc");
            _printerTypes.Add("f900", "Brisavia F900");
            _printerTypes.Add("mercury", "Fortus 900mc sq");  // This is bogus, buggy GUI, calls Fortus 900mc sq "Mercury". File fom Brisavia uses Lffs.
            _printerTypes.Add("caesara", "FDM Vantage i");
            _printerTypes.Add("caesarx", "FDM Vantage X");
            _printerTypes.Add("caesarb", "FDM Vantage S");
            _printerTypes.Add("caesarc", "FDM Vantage SE");
            _printerTypes.Add("quantum", "FDM Maxum/Quantum");
            _printerTypes.Add("connex", "Objet500 Connex");
            _printerTypes.Add("dorado1", "Brisavia F170");  // METHOD machine Dorado1  
            _printerTypes.Add("dorado2", "Brisavia F270");  // METHOD machine Dorado2
            _printerTypes.Add("dorado3", "Brisavia F370");  // METHOD machine Dorado3
            _printerTypes.Add("dorado4", "Brisavia F120");  // METHOD machine Dorado4
            _printerTypes.Add("dorado5", "Brisavia Dorado5");  // METHOD_M2 machines Dorado5
            _printerTypes.Add("dorado6", "Brisavia F375M");
            _printerTypes.Add("tarpon1", "Brisavia Tarpon1");

            // Uses the same keys as the long-name table. Each lookup falls back on its own, so a
            // key missing from one table still resolves through the other.
            _shortPrinterTypes.Add("oahu", "BST 1200");
            _shortPrinterTypes.Add("kona", "SST 1200");
            _shortPrinterTypes.Add("bst1230", "BST 1200es");
            _shortPrinterTypes.Add("sst1230", "SST 1200es");
            _shortPrinterTypes.Add("solo", "Mojo");
            _shortPrinterTypes.Add("lanai", "Elite");
            _shortPrinterTypes.Add("hana", "uPrint");
            _shortPrinterTypes.Add("paia", "uPrint Plus");
            _shortPrinterTypes.Add("kaila", "uPrint SE");
            _shortPrinterTypes.Add("molokai", "uPrint SE Plus");
            _shortPrinterTypes.Add("lahaina", "Designjet 3D");
            _shortPrinterTypes.Add("kapalua", "Designjet Color 3D");
            _shortPrinterTypes.Add("dimension", "BST 768");
            _shortPrinterTypes.Add("schooner", "SST 768");
            _shortPrinterTypes.Add("mariner", "Prodigy");
            _shortPrinterTypes.Add("spinnaker", "Prodigy Plus");
            _shortPrinterTypes.Add("200mc", "200mc");
            _shortPrinterTypes.Add("kapaa", "250mc");
            _shortPrinterTypes.Add("waikiki", "450mc");
            _shortPrinterTypes.Add("vt2l", "400mc Large");
            _shortPrinterTypes.Add("vt2s", "400mc Small");
            _shortPrinterTypes.Add("mc360", "360mc Small");
            _shortPrinterTypes.Add("mc360l", "360mc Large");
            _shortPrinterTypes.Add("kahuku", "380mc");
            _shortPrinterTypes.Add("kula", "380mc CFE");
            _shortPrinterTypes.Add("fox", "Titan");
            _shortPrinterTypes.Add("titanti", "TitanTI");
            _shortPrinterTypes.Add("lffs", "900mc");
            _shortPrinterTypes.Add("f900", "F900");
            _shortPrinterTypes.Add("mercury", "900mc sq"); // This is bogus, buggy GUI, calls Fortus 900mc sq "Mercury". File fom Brisavia uses Lffs.
            _shortPrinterTypes.Add("caesara", "Vantage i");
            _shortPrinterTypes.Add("caesarx", "Vantage X");
            _shortPrinterTypes.Add("caesarb", "Vantage S");
            _shortPrinterTypes.Add("caesarc", "Vantage SE");
            _shortPrinterTypes.Add("quantum", "Maxum/Quantum");
            _shortPrinterTypes.Add("connex", "Connex");
            _shortPrinterTypes.Add("dorado1", "F170");  //METHOD 
            _shortPrinterTypes.Add("dorado2", "F270");  //METHOD
            _shortPrinterTypes.Add("dorado3", "F370");  //METHOD
            _shortPrinterTypes.Add("dorado4", "F120");  //METHOD
            _shortPrinterTypes.Add("dorado5", "Dorado5");  // METHOD Dorado5
            _shortPrinterTypes.Add("dorado6", "F375M");
            _shortPrinterTypes.Add("tarpon1", "Tarpon1");

            // Has two keys, elite and fdm200mc, that the name tables lack, and several keys share
            // one file name. connex has no entry here, so it yields invalid.upg.
            _printerUpgs.Add("oahu", "bst1200.upg");
            _printerUpgs.Add("kona", "sst1200.upg");
            _printerUpgs.Add("bst1230", "bst1200es.upg");
            _printerUpgs.Add("sst1230", "sst1200es.upg");
            _printerUpgs.Add("kapaa", "250mc.upg");
            _printerUpgs.Add("waikiki", "450mc.upg");
            _printerUpgs.Add("solo", "solo.upg");
            _printerUpgs.Add("lanai", "elite.upg");
            _printerUpgs.Add("elite", "elite.upg");
            _printerUpgs.Add("hana", "uPrint.upg");
            _printerUpgs.Add("paia", "uPrintPlus.upg");
            _printerUpgs.Add("kaila", "uPrintSE.upg");
            _printerUpgs.Add("molokai", "uPrintSEPlus.upg");
            _printerUpgs.Add("lahaina", "HP Designjet 3D.upg");
            _printerUpgs.Add("kapalua", "HP Designjet Color 3D.upg");
            _printerUpgs.Add("dimension", "Dimension_BST768.upg");
            _printerUpgs.Add("schooner", "Dimension_SST768.upg");
            _printerUpgs.Add("mariner", "Prodigy.upg");
            _printerUpgs.Add("spinnaker", "ProdigyPlus.upg");
            _printerUpgs.Add("200mc", "200mc.upg");
            _printerUpgs.Add("fdm200mc", "200mc.upg");
            _printerUpgs.Add("vt2l", "vt2l.upg");
            _printerUpgs.Add("vt2s", "vt2s.upg");
            _printerUpgs.Add("mc360", "mc360.upg");
            _printerUpgs.Add("mc360l", "mc360l.upg");
            _printerUpgs.Add("kahuku", "380mc.upg");
            _printerUpgs.Add("kula", "380mc_cfe.upg");
            _printerUpgs.Add("fox", "titan.upg");
            _printerUpgs.Add("titanti", "titan.upg");
            _printerUpgs.Add("lffs", "900mc.upg");
            _printerUpgs.Add("f900", "f900.upg");
            _printerUpgs.Add("mercury", "900mc2.upg");
            _printerUpgs.Add("caesara", "titan.upg");
            _printerUpgs.Add("caesarx", "titan.upg");
            _printerUpgs.Add("caesarb", "titan.upg");
            _printerUpgs.Add("caesarc", "titan.upg");
            _printerUpgs.Add("quantum", "maxum.upg");
            _printerUpgs.Add("dorado1", "f170.upg");
            _printerUpgs.Add("dorado2", "f270.upg");
            _printerUpgs.Add("dorado3", "f370.upg");
            _printerUpgs.Add("dorado4", "f120.upg");
            _printerUpgs.Add("dorado5", "dorado5.upg");
            _printerUpgs.Add("dorado6", "f375m.upg");
            _printerUpgs.Add("tarpon1", "tarpon1.upg");

            // Prefix letters per type. connex has no entry, so its prefix lookup returns null.
            _printerSerialNumberPrefixs.Add("oahu", "P");
            _printerSerialNumberPrefixs.Add("kona", "P");
            _printerSerialNumberPrefixs.Add("bst1230", "P");
            _printerSerialNumberPrefixs.Add("sst1230", "P");
            _printerSerialNumberPrefixs.Add("kapaa", "P"); 
            _printerSerialNumberPrefixs.Add("waikiki", "K");
            _printerSerialNumberPrefixs.Add("kahuku", "K");
            _printerSerialNumberPrefixs.Add("kula", "K");
            _printerSerialNumberPrefixs.Add("solo", "J");
            _printerSerialNumberPrefixs.Add("lanai", "P");
            _printerSerialNumberPrefixs.Add("hana", "P");
            _printerSerialNumberPrefixs.Add("paia", "P");
            _printerSerialNumberPrefixs.Add("kaila", "P");
            _printerSerialNumberPrefixs.Add("molokai", "P");
            _printerSerialNumberPrefixs.Add("lahaina", "M");
            _printerSerialNumberPrefixs.Add("kapalua", "M");
            _printerSerialNumberPrefixs.Add("dimension", "P");
            _printerSerialNumberPrefixs.Add("schooner", "P");
            _printerSerialNumberPrefixs.Add("mariner", "P");
            _printerSerialNumberPrefixs.Add("spinnaker", "P");
            _printerSerialNumberPrefixs.Add("200mc", "P");
            _printerSerialNumberPrefixs.Add("mercury", "P");
            _printerSerialNumberPrefixs.Add("vt2l", "T");
            _printerSerialNumberPrefixs.Add("vt2s", "T");
            _printerSerialNumberPrefixs.Add("mc360", "T");
            _printerSerialNumberPrefixs.Add("mc360l", "T");
            _printerSerialNumberPrefixs.Add("fox", "T");
            _printerSerialNumberPrefixs.Add("titanti", "T");
            _printerSerialNumberPrefixs.Add("lffs", "T");  //Technically 900mc printers are mp or ep.
            _printerSerialNumberPrefixs.Add("f900", "E");
            _printerSerialNumberPrefixs.Add("caesara", "T");  
            _printerSerialNumberPrefixs.Add("caesarx", "T");
            _printerSerialNumberPrefixs.Add("caesarb", "T");
            _printerSerialNumberPrefixs.Add("caesarc", "T");
            _printerSerialNumberPrefixs.Add("quantum", "Q");
            _printerSerialNumberPrefixs.Add("dorado1", "D");
            _printerSerialNumberPrefixs.Add("dorado2", "D");
            _printerSerialNumberPrefixs.Add("dorado3", "D");
            _printerSerialNumberPrefixs.Add("dorado4", "D");
            _printerSerialNumberPrefixs.Add("dorado5", "D"); // no serial numbers available in MPC yet.
            _printerSerialNumberPrefixs.Add("dorado6", "D");
            _printerSerialNumberPrefixs.Add("tarpon1", "T");
        }

        /// <summary>
        /// Returns the shared table itself, so any change a caller makes affects every later
        /// lookup.
        /// </summary>
        public static ListDictionary PrinterTypes
        {
            get
            {
                return _printerTypes;
            }
        }

        #region SwitchStatements

        /// <summary>
        /// Looks up by exact, case-sensitive key; an unknown key or an empty stored name returns
        /// the input unchanged. A null input throws from the ListDictionary indexer.
        /// </summary>
        public static string DisplayTypeFromInternalMType(string sInternalType)
        {
            string retVal = (string)_printerTypes[sInternalType];
            // if none specified, return the internal type
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = sInternalType;
            }
            return retVal;
        }

        private static ListDictionary _shortPrinterTypes = new ListDictionary();

        /// <summary>
        /// Same rules as DisplayTypeFromInternalMType, but against the short-name table.
        /// </summary>
        public static string ShortDisplayTypeFromInternalMType(string sInternalType)
        {
            string retVal = (string)_shortPrinterTypes[sInternalType];
            // if none specified, return the internal type
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = sInternalType;
            }
            return retVal;
        }
        /// <summary>
        /// Reverse lookup over long names only. It returns the key of the first entry whose long
        /// name equals the input exactly, or the input itself when none matches, so a short name
        /// passed here comes back unchanged.
        /// </summary>
        public static string InternalTypeFromDisplayMType(string sDisplayType)
        {
            string retVal;
            retVal = sDisplayType;
            foreach (DictionaryEntry item in _printerTypes)
            {
                if ((string)item.Value == sDisplayType)
                {
                    retVal = (string)item.Key;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Unknown types map to invalid.upg rather than null, so the caller gets a file name in
        /// every case.
        /// </summary>
        public static string UpgFromInternalMType(string sInternalType)
        {
            string retVal = (string)_printerUpgs[sInternalType];
            // default to an invalid UPG filename
            if (string.IsNullOrEmpty(retVal))
            {
                retVal = "invalid.upg";
            }
            return retVal;
        }
        /// <summary>
        /// Unlike the other lookups, this one has no fallback: an unknown type returns null.
        /// </summary>
        public static string SerialNumberPrefixFromInternalType(string sInternalType)
        {
            string retVal = (string)_printerSerialNumberPrefixs[sInternalType];
            return retVal;
        }


        /// <summary>
        /// The checks are ordered so the longer prefix wins: PCABS-FR must come before PCABS, which
        /// also matches it. Example: PCABS-FR_Black gives PCABS-FR, P401x gives P400, and an
        /// unmatched name such as Q100 is returned unchanged. A null argument throws.
        /// </summary>
        public static string GetBaseMaterial(string matlWithColor)
        {
            string baseMaterial = matlWithColor;
            if (matlWithColor.StartsWith("M30"))
                baseMaterial = "ABS-M30";
            else if (matlWithColor.StartsWith("P430"))
                baseMaterial = "P430";
            else if (matlWithColor.StartsWith("PCABS-FR"))
                baseMaterial = "PCABS-FR";
            else if (matlWithColor.StartsWith("PCABS"))
                baseMaterial = "PC-ABS";
            else if (matlWithColor.StartsWith("ULT_"))
                baseMaterial = "ULT9085";
            else if (matlWithColor.StartsWith("ASA"))
                baseMaterial = "ASA";
            else if (matlWithColor.StartsWith("P400"))
                baseMaterial = "P400";
            else if (matlWithColor.StartsWith("P500"))
                baseMaterial = "P500";
            else if (matlWithColor.StartsWith("P401"))
                baseMaterial = "P400";
            else if (matlWithColor.StartsWith("P501"))
                baseMaterial = "P500";
            else if (matlWithColor.StartsWith("PLA_"))
                baseMaterial = "PLA";
            else if (matlWithColor.StartsWith("ABS_"))
                baseMaterial = "ABS";
            return baseMaterial;
        }
        #endregion

        #endregion

        #region Printer Upgrades

        
        /// <summary>
        /// Upgrade file names keyed by internal type, filled in the static constructor.
        /// </summary>
        static private ListDictionary _printerUpgs = new ListDictionary();
       
        #endregion

        #region Printer serial numbers start here

        /// <summary>
        /// Serial-number prefix letters keyed by internal type, filled in the static constructor.
        /// </summary>
        static private ListDictionary _printerSerialNumberPrefixs = new ListDictionary();

        #endregion
    }
    #endregion Modeler Class



    #region Modelers class

    /// <summary>
    /// Keeps modelers sorted by UDN with the SortedList default comparer, so index positions shift
    /// whenever an entry is added or removed.
    /// </summary>
    public class Modelers : SortedList
    {
        #region Constructors

        public Modelers() : base()
        {
        }

        #endregion

        #region Methods to manipulate collection

        // Use the add with a modeler object - uses the UDN as the key
        public void Add(Modeler objModeler)
        {
            // Throws if a modeler with the same UDN is already present or if its UDN is null. The
            // key is taken now and does not follow later UDN changes.
            Add(objModeler.UDN, objModeler);
        }

        #endregion

        #region Overridden this[] index methods

        // Returns modeler objects based on index into modelers collection
        new public Modeler this[string sUDN]
        {
            get
            {
                // For an unknown UDN, IndexOfUDN returns -1 and GetByIndex then throws, so unlike
                // the base indexer this never returns null. Check ContainsUDN first.
                return this.GetByIndex(this.IndexOfUDN(sUDN));
            }
            set
            {
                // Only replaces an existing entry: an unknown UDN throws instead of adding one. It
                // does not check that the new modeler's UDN matches the key.
                this.SetByIndex(this.IndexOfUDN(sUDN), value);
            }
        }

        #endregion

        #region Overridden base methods

        public bool ContainsUDN(string sUDN)
        {
            // Matches keys only, using the list's comparer.
            return Contains(sUDN);
        }


        // Modeler objects indexed based ont he UDN - use the overridden
        // this[] method to use a string as the key to the SortedList
        // the C# compiler resolves this[] fine, but these vb.net methods
        // cannot resolve resolves conflict
        new public Modeler GetByIndex(int index)
        {
            // The cast throws InvalidCastException if a non-Modeler value was stored through the
            // base Add(object, object). An out-of-range index throws as well.
            return (Modeler)base.GetByIndex(index);
        }

        // returns a printer UDN based on its index into modelers collection
        public string GetUDN(int index)
        {
            // Returns the UDN at a sorted position, which changes as entries are added or removed.
            return (string)GetKey(index);
        }

        // returns the index into modelers collection, based on the UDN
        public int IndexOfUDN(string sUDN)
        {
            // Returns -1 when the UDN is absent.
            return IndexOfKey(sUDN);
        }

        public void Remove(string sUDN)
        {
            // Removing a UDN that is not present does nothing.
            base.Remove(sUDN);
        }

        #endregion

        #region Overridden operators


        public override string ToString()
        {
            // Build a list of the SortedList that is held by this object
            // first the index, then the serialized Value
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < this.Count; i++)
            {
                // Each line holds the sorted index, a dash and the modeler's ToString, ending with
                // a newline. An empty collection gives an empty string.
                sb.AppendFormat("{0} - {1}\n", i.ToString(), this.GetByIndex(i).ToString());
            }
            return sb.ToString();
        }

        #endregion
    }
    #endregion
}
