using System.Collections.Generic;
using System.Globalization;

namespace Telnedex.ServiceTypes.PrinterStatus
{
    /// <summary>
    /// One slice height (inches) a printer allows, as its gender's ValidSliceHeights lists it.
    /// </summary>
    public class SliceHeightItem
    {
        public SliceHeightItem(float sliceHeight)
        {
            SliceHeight = sliceHeight;
        }

        public float SliceHeight { get; private set; }

        public override string ToString()
        {
            return SliceHeight.ToString("0.0###", CultureInfo.InvariantCulture);
        }
    }

    public static class SliceHeightItemFactory
    {
        /// <summary>
        /// One item for each height of the list (in its order); the item of defaultHeight comes
        /// back in defaultItem (null when the list lacks it).
        /// </summary>
        public static List<SliceHeightItem> CreateSliceHeightList(ICollection<float> sliceHeights, float defaultHeight, out SliceHeightItem defaultItem)
        {
            List<SliceHeightItem> items = new List<SliceHeightItem>();
            defaultItem = null;
            foreach (float height in sliceHeights)
            {
                SliceHeightItem item = new SliceHeightItem(height);
                items.Add(item);
                if (height == defaultHeight)
                {
                    defaultItem = item;
                }
            }
            return items;
        }
    }
}
