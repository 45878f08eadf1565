/*
 * Reads one order item XML file into properties: the constructor resets every property, requires
 * the file to exist and then parses a Part root element. Parse errors are published and rethrown
 * as a new exception carrying the file path, so a failed file never yields a half-filled object.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace OBDAVIA.Library.AutoScheduling
{
    public class RedEyeOrderItemXMLFile
    {
        // disabled default constructor
        // guarantees full order file properties are read from parse
        private RedEyeOrderItemXMLFile()
        {
        }

        public bool Automatable { get; private set; }

        public int Quantity { get; private set; }

        public string Material { get; private set; }

        public string ModelNumber { get; private set; }

        private string ModelNumberOriginal { get; set; }

        public string FilePath { get; private set; }

        public RedEyeOrderItemXMLFile(string filePath)
        {
            Automatable = false;
            Quantity = 0;
            Material = "";
            ModelNumber = "";
            ModelNumberOriginal = "";
            FilePath = "";
            if (File.Exists(filePath))
            {
                ParseXMLFile(filePath);
            }
            else
            {
                throw new Exception(string.Format("Attempted lookup for RedEye order Item, file [{0}] failed; file not found", filePath));
            }
        }

        private void ParseXMLFile(string filePath)
        {
            try
            {
                XDocument doc = XDocument.Load(filePath);
                // A missing Part root leaves root null, so the next line throws, and the catch
                // below reports it like any other parse failure.
                XElement root = doc.Element("Part");

                XElement modelNumber = root.Element("ModelNumber");
                XElement quantity = root.Element("Quantity");
                XElement material = root.Element("Material");

                XElement isLarge = root.Element("LargePart");
                XElement analysis = root.Element("Analysis");

                // Absent elements count as false, and matching is by case-insensitive substring,
                // so LargePart "False" with Analysis "Passed" makes the item automatable.
                bool largePartFalse = isLarge == null ? false : isLarge.Value.ToLower().Contains("false");
                bool analysisPassed = analysis == null ? false : analysis.Value.ToLower().Contains("pass");

                Automatable = (largePartFalse) && (analysisPassed) ;
                // int.Parse throws on non-numeric text such as "two", and the catch turns that
                // into a parse exception.
                Quantity = (quantity == null ? 0 : int.Parse(quantity.Value));
                Material = (material == null ? "" : material.Value);
                ModelNumberOriginal = (modelNumber == null ? "" : modelNumber.Value);
                // Dashes become underscores, so "AB-12-3" becomes "AB_12_3", the form
                // RedEyeOrderItem uses in its CMB folder and file searches.
                ModelNumber = ModelNumberOriginal.Replace('-', '_');
                FilePath = filePath;
            }
            catch (Exception file_exception)
            {
                Utilities.ErrorHandling.ExceptionManager.Publish(file_exception);
                throw new Exception(string.Format("Exception parsing RedEye order item file [{0}], message {1}", filePath, file_exception.Message));
            }
        }
    }
}
