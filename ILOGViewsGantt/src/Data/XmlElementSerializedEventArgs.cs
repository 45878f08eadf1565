using System;
using System.Xml;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// Data of the XmlElementSerialized and XmlElementDeserialized events of
    /// <see cref="GanttModelXmlSerializer"/>: the XML element and the object written to it or read
    /// from it. The serializer reuses one instance for all its events.
    /// </summary>
    public class XmlElementSerializedEventArgs : EventArgs
    {
        private XmlElement _element;
        private object _instance;
        private GanttModelXmlSerializer.Context _context;

        public XmlElementSerializedEventArgs()
        {
        }

        internal void SetValues(XmlElement element, object instance, GanttModelXmlSerializer.Context context)
        {
            _element = element;
            _instance = instance;
            _context = context;
        }

        /// <summary>The XML element.</summary>
        public XmlElement Element
        {
            get { return _element; }
        }

        /// <summary>The object written to the element or read from it: the model, a collection or an item.</summary>
        public object Instance
        {
            get { return _instance; }
        }

        /// <summary>The context of the serialization.</summary>
        public GanttModelXmlSerializer.Context Context
        {
            get { return _context; }
        }
    }
}
