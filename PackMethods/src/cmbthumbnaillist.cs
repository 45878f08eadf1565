/*
 * Stores thumbnail images as width, height, bytes per pixel (4 by default) and a raw byte buffer,
 * kept in a list read by position.
 */
using System;
using System.Collections.Generic;

namespace PackMethods
{
    public class cmbThumbnailItem
    {
        public int width;
        public int height;
        public int bytesPerPixel;
        public byte[] bytes;

        public cmbThumbnailItem()
        {
            width = 0;
            height = 0;
            bytesPerPixel = 4;
            bytes = null;
        }

    }

    public class cmbThumbnailList
    {
        private List<cmbThumbnailItem> thumbs;

        public cmbThumbnailItem getThumbnailByIndex(int index)
        {
            // An empty list or an index outside 0 to Count-1 yields null instead of an exception.
            if (thumbs.Count > 0 && (0 <= index && index < thumbs.Count))
            {
                    return thumbs[index];
            }

            return null;
        }

    }
}
