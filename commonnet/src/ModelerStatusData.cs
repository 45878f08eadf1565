/*
 * Keeps the latest modeler status as a DataSet named Status, loaded from an XML stream, and raises
 * ModelerStatusDataChangeEvent whenever its contents are replaced or cleared. Each load builds a
 * new DataSet, so callers should read the DataSet property after the event rather than hold on to
 * an older reference.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace commonnet
{
    public class ModelerStatusData
    {
        public ModelerStatusData()
        {
            _dataSet = new DataSet("Status");
        }

        public delegate void ModelerStatusDataEventHandler(object subj, object owner);

        public event ModelerStatusDataEventHandler ModelerStatusDataChangeEvent;

        public DataSet DataSet
        {
            get
            {
                return _dataSet;
            }
        }
        // RESPONSES HAVE A FEW DIFFERENCES FROM A NORMAL
        // STATUS XML.  THIS ALLOWS IT TO INTERPRET EACH
        // CORRECTLY.
        //
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetDataSetFromXMLStream(object owner, Stream xmlstream)
        {
            // Returns true only when the XML was read to the end without an exception. A null
            // stream returns false at once, raises no event and keeps the current DataSet.
            bool success = false;

            if (xmlstream != null)
            {
                try
                {
                    // A fresh DataSet is built on every load, so tables and rows from an earlier
                    // status never mix with the new one.
                    _dataSet = new DataSet("Status");
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    // The DTD is skipped and no resolver is set, so the reader does not load
                    // external resources while parsing.
                    readerSettings.DtdProcessing = DtdProcessing.Ignore;
                    readerSettings.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(xmlstream, readerSettings))
                    {
                        _dataSet.ReadXml(reader, XmlReadMode.Auto); // For whatever reason, auto does this just 
                                                                    // fine for responses, the only difference is namespace.
                    }
                    success = true;
                    if (ModelerStatusDataChangeEvent != null)
                    {
                        ModelerStatusDataChangeEvent(this, owner);
                    }
                }
                catch (Exception xcept)
                {
                    Debug.WriteLine(String.Format("** Excep in ModelerStatusData.SetDataSetFromXMLStream - xml to dataset error. [{0}]", xcept.Message));
                    Debug.WriteLine(xcept.ToString());
                    // On failure, anything read before the error is cleared and listeners are
                    // still notified, so they see an empty set rather than a partial one.
                    _dataSet.Clear();
                    if (ModelerStatusDataChangeEvent != null)
                    {
                        ModelerStatusDataChangeEvent(this, owner);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Empties the current DataSet in place and always raises the change event, even when it
        /// was already empty.
        /// </summary>
        public void ClearDataSet(object owner)
        {
            _dataSet.Clear();
            if (ModelerStatusDataChangeEvent != null)
            {
                ModelerStatusDataChangeEvent(this, owner);
            }
        }

        private DataSet _dataSet;
    }
}
