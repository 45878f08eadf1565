using System.Collections.Generic;
using Telnedex.Insight.Interop;

namespace Telnedex.ServiceTypes.PrinterStatus
{
    /// <summary>
    /// One support style a printer allows, as its gender's ValidSupportStyles lists it.
    /// </summary>
    public class SupportStyleItem
    {
        public SupportStyleItem(SupportTypes supportType, string name)
        {
            SupportType = supportType;
            Name = name;
        }

        public SupportTypes SupportType { get; private set; }
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class SupportStyleItemFactory
    {
        /// <summary>
        /// One item for each support type of the list (in its order), named by the list; the item
        /// of defaultType comes back in defaultItem (null when the list lacks it).
        /// </summary>
        public static List<SupportStyleItem> CreateSupportStyleList(IDictionary<SupportTypes, string> supportTypes, SupportTypes defaultType, out SupportStyleItem defaultItem)
        {
            List<SupportStyleItem> items = new List<SupportStyleItem>();
            defaultItem = null;
            foreach (KeyValuePair<SupportTypes, string> kvp in supportTypes)
            {
                SupportStyleItem item = new SupportStyleItem(kvp.Key, kvp.Value);
                items.Add(item);
                if (kvp.Key == defaultType)
                {
                    defaultItem = item;
                }
            }
            return items;
        }
    }
}
