using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace StatusFileTypes
{
    /// <summary>
    /// Reads a raw status file as fetched from a printer and saves it as the status XML the
    /// screens read.
    ///
    /// The raw file is a series of sections "set machineStatus(name) { keyword value ... };"
    /// (see StatusFileObjectFactory): general, cassette, currentJob, previousJob, queue, and
    /// sections named after the machine (e.g. solo, mariner) with its odometers and product data.
    /// The keywords of each section are listed on its class.
    ///
    /// The XML is a DataSet document: root "Status", an inline schema, then the tables
    /// ExtractedStatus, General, MachineStatusCurrentJob, MachineStatusPreviousJob, Cassettes
    /// holding the Cassette rows (one per bay), one table per machine section, and Queue holding
    /// the QueueItem rows. Each row
    /// is an element whose attributes are its columns.
    /// </summary>
    public class StatusFileReader : IDisposable
    {
        private string _rawFile;
        private string _modelerTypes = "";
        private StatusFileGeneral _general;
        private StatusFileCassette _cassette;
        private StatusFileCurrentJob _currentJob;
        private StatusFilePreviousJob _previousJob;
        private StatusFileQueue _queue;
        private List<StatusFileMachine> _machines = new List<StatusFileMachine>();

        public StatusFileReader(string rawFile)
        {
            _rawFile = rawFile;
        }

        /// <summary>
        /// Modeler types (internal names, separated by spaces or commas) whose status is taken;
        /// empty takes every type.
        /// </summary>
        public string ModelerRestrictList
        {
            get { return _modelerTypes; }
            set { _modelerTypes = (value == null) ? "" : value; }
        }

        /// <summary>
        /// Splits the raw file into its sections. Failure when the file can't be read or has no
        /// general section; ModelerNotFound when the machine's type is not in
        /// ModelerRestrictList; ParsingError when a section's body is malformed.
        /// </summary>
        public StsFileStatus Parse()
        {
            try
            {
                using (StreamReader sr = new StreamReader(_rawFile))
                using (StatusFileObjectFactory factory = new StatusFileObjectFactory(sr))
                {
                    while (!factory.Done())
                    {
                        StatusFileObject obj = factory.GetNextObject();
                        if (obj is StatusFileGeneral) _general = (StatusFileGeneral)obj;
                        else if (obj is StatusFileCassette) _cassette = (StatusFileCassette)obj;
                        else if (obj is StatusFileCurrentJob) _currentJob = (StatusFileCurrentJob)obj;
                        else if (obj is StatusFilePreviousJob) _previousJob = (StatusFilePreviousJob)obj;
                        else if (obj is StatusFileQueue) _queue = (StatusFileQueue)obj;
                        else if (obj is StatusFileMachine) _machines.Add((StatusFileMachine)obj);
                    }
                }
            }
            catch (FormatException ex)
            {
                Debug.WriteLine(string.Format("MSNEW: StatusFileReader.Parse malformed section in [{0}]: [{1}]", _rawFile, ex.Message));
                return StsFileStatus.ParsingError;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("MSNEW: Exception in StatusFileReader.Parse [{0}]: [{1}]", _rawFile, ex.Message));
                return StsFileStatus.Failure;
            }

            if (_general == null)
                return StsFileStatus.Failure;

            if (_modelerTypes.Trim().Length > 0)
            {
                string[] types = _modelerTypes.Split(new char[] { ' ', ',', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (Array.IndexOf(types, _general.ValueByName("modelerType")) < 0)
                    return StsFileStatus.ModelerNotFound;
            }
            return StsFileStatus.OK;
        }

        /// <summary>
        /// Works out the derived values and the queue, and writes the XML to sFile. OK when all
        /// was written; ParsingError when the queue could not be worked out (the rest is still
        /// written); Failure when the file could not be written.
        /// </summary>
        public StsFileStatus SaveXML(string sFile, string sModelerName, string sModelerIP, string sDisplayUnits)
        {
            StsFileStatus result = StsFileStatus.OK;
            StatusFileExtracted extracted = null;
            StatusFileMachine machine = (_machines.Count > 0) ? _machines[0] : null;
            try
            {
                if (_queue == null)
                    _queue = new StatusFileQueue("");
                extracted = new StatusFileExtracted(_general, _cassette, _previousJob, _currentJob, _queue, machine);
                extracted.ExtractValues(sModelerName);

                // the queue works from the raw values, so it comes before the formatting
                if (_queue.PopulateQueue(_general, extracted, _currentJob) != StsFileStatus.Success)
                    result = StsFileStatus.ParsingError;

                extracted.ValidateTypedData(sDisplayUnits);
                _general.ValidateTypedData(sDisplayUnits);
                if (_cassette != null) _cassette.ValidateTypedData(sDisplayUnits);
                if (_currentJob != null) _currentJob.ValidateTypedData(sDisplayUnits);
                if (_previousJob != null) _previousJob.ValidateTypedData(sDisplayUnits);
                foreach (StatusFileMachine m in _machines) m.ValidateTypedData(sDisplayUnits);
                _queue.ValidateTypedData(sDisplayUnits);

                using (StreamWriter sw = new StreamWriter(sFile, false, new UTF8Encoding(false)))
                {
                    sw.WriteLine("<?xml version=\"1.0\" standalone=\"yes\"?>");
                    sw.WriteLine("<Status>");
                    sw.WriteLine("<xs:schema id=\"Status\" xmlns=\"\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:msdata=\"urn:schemas-microsoft-com:xml-msdata\">");
                    sw.WriteLine("<xs:element name=\"Status\" msdata:IsDataSet=\"true\" msdata:UseCurrentLocale=\"true\">");
                    sw.WriteLine("<xs:complexType>");
                    sw.WriteLine("<xs:choice minOccurs=\"0\" maxOccurs=\"unbounded\">");
                    pvtSchemaTable(sw, "ExtractedStatus", extracted);
                    pvtSchemaTable(sw, "General", _general);
                    if (_currentJob != null) pvtSchemaTable(sw, "MachineStatusCurrentJob", _currentJob);
                    if (_previousJob != null) pvtSchemaTable(sw, "MachineStatusPreviousJob", _previousJob);
                    if (_cassette != null) pvtSchemaList(sw, "Cassettes", "Cassette", _cassette);
                    foreach (StatusFileMachine m in _machines) pvtSchemaTable(sw, m.XmlNodeName, m);
                    pvtSchemaList(sw, "Queue", "QueueItem", _queue);
                    sw.WriteLine("</xs:choice>");
                    sw.WriteLine("</xs:complexType>");
                    sw.WriteLine("</xs:element>");
                    sw.WriteLine("</xs:schema>");

                    extracted.WriteXmlContent("ExtractedStatus", sw);
                    _general.WriteXmlContent("General", sw);
                    if (_currentJob != null) _currentJob.WriteXmlContent("MachineStatusCurrentJob", sw);
                    if (_previousJob != null) _previousJob.WriteXmlContent("MachineStatusPreviousJob", sw);
                    if (_cassette != null) _cassette.WriteXmlContent("Cassettes", sw);
                    foreach (StatusFileMachine m in _machines) m.WriteXmlContent(m.XmlNodeName, sw);
                    _queue.WriteXmlContent("Queue", sw);
                    sw.WriteLine("</Status>");
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("MSNEW: Exception in StatusFileReader.SaveXML [{0}]: [{1}]", sFile, ex.ToString()));
                result = StsFileStatus.Failure;
            }
            finally
            {
                if (extracted != null) extracted.Dispose();
            }
            return result;
        }

        private static void pvtSchemaTable(StreamWriter sw, string sElement, StatusFileObject obj)
        {
            sw.WriteLine(string.Format("<xs:element name=\"{0}\">", sElement));
            sw.WriteLine("<xs:complexType>");
            obj.WriteXmlSchema(sw);
            sw.WriteLine("</xs:complexType>");
            sw.WriteLine("</xs:element>");
        }

        //  A list table: sList holds the sItem rows.
        private static void pvtSchemaList(StreamWriter sw, string sList, string sItem, StatusFileObject obj)
        {
            sw.WriteLine(string.Format("<xs:element name=\"{0}\">", sList));
            sw.WriteLine("<xs:complexType>");
            sw.WriteLine("<xs:sequence>");
            sw.WriteLine(string.Format("<xs:element name=\"{0}\" minOccurs=\"0\" maxOccurs=\"unbounded\">", sItem));
            sw.WriteLine("<xs:complexType>");
            obj.WriteXmlSchema(sw);
            sw.WriteLine("</xs:complexType>");
            sw.WriteLine("</xs:element>");
            sw.WriteLine("</xs:sequence>");
            sw.WriteLine("</xs:complexType>");
            sw.WriteLine("</xs:element>");
        }

        public void Dispose()
        {
            if (_general != null) _general.Dispose();
            if (_cassette != null) _cassette.Dispose();
            if (_currentJob != null) _currentJob.Dispose();
            if (_previousJob != null) _previousJob.Dispose();
            if (_queue != null) _queue.Dispose();
            foreach (StatusFileMachine m in _machines) m.Dispose();
            _machines.Clear();
        }
    }
}
