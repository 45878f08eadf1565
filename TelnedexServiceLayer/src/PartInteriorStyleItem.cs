using System.Collections.Generic;
using Telnedex.Insight.Interop;

namespace Telnedex.ServiceTypes.PrinterStatus
{
    /// <summary>
    /// One part interior style a printer allows, as its gender's ValidPartInteriorStyles lists it.
    /// </summary>
    public class PartInteriorStyleItem
    {
        public PartInteriorStyleItem(PartInteriorStyles partInteriorStyle, string name)
        {
            PartInteriorStyle = partInteriorStyle;
            Name = name;
        }

        public PartInteriorStyles PartInteriorStyle { get; private set; }
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class PartInteriorStyleItemFactory
    {
        /// <summary>
        /// One item for each style of the list (in its order), named by the list; the item of
        /// defaultStyle comes back in defaultItem (null when the list lacks it).
        /// </summary>
        public static List<PartInteriorStyleItem> CreatePartInteriorStyleList(IDictionary<PartInteriorStyles, string> styles, PartInteriorStyles defaultStyle, out PartInteriorStyleItem defaultItem)
        {
            List<PartInteriorStyleItem> items = new List<PartInteriorStyleItem>();
            defaultItem = null;
            foreach (KeyValuePair<PartInteriorStyles, string> kvp in styles)
            {
                PartInteriorStyleItem item = new PartInteriorStyleItem(kvp.Key, kvp.Value);
                items.Add(item);
                if (kvp.Key == defaultStyle)
                {
                    defaultItem = item;
                }
            }
            return items;
        }
    }
}
