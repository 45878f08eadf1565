using System;
using System.ComponentModel;
using System.Drawing;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// A column that shows a row of images in each cell, side by side from the leading edge.
    /// </summary>
    [ToolboxItem(false)]
    public class ImageTableColumn : TableColumn
    {
        /// <summary>
        /// Pixels between the cell edge and the images, and between two images.
        /// </summary>
        const int _spacing = 2;

        /// <summary>
        /// Creates an image column.
        /// </summary>
        public ImageTableColumn()
        {
        }

        /// <summary>
        /// Creates an image column bound to the property <paramref name="mappingName"/>, whose
        /// value is an <see cref="Image"/>, an array of images or an index into the image list.
        /// </summary>
        public ImageTableColumn(string headerText, string mappingName)
            : base(headerText, mappingName)
        { }

        /// <summary>
        /// Gets the images of the cell at the row; null for none.
        /// </summary>
        protected virtual Image[] GetImages(int rowIndex)
        {
            object value = GetColumnValueAtRow(rowIndex);
            if (value is Image[])
            {
                return (Image[])value;
            }
            if (value is Image)
            {
                return new Image[] { (Image)value };
            }
            if (value is int && ImageList != null)
            {
                int index = (int)value;
                if (index >= 0 && index < ImageList.Images.Count)
                {
                    return new Image[] { ImageList.Images[index] };
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the bounds of each image of the cell at the row, relative to the cell.
        /// </summary>
        Rectangle[] GetImageBounds(Image[] images, int rowIndex, int cellWidth, bool isRightToLeft)
        {
            Rectangle[] bounds = new Rectangle[images.Length];
            int height = Table.GetRowHeight(rowIndex);
            int x = _spacing;
            for (int i = 0; i < images.Length; i++)
            {
                Image image = images[i];
                int y = Math.Max(0, (height - image.Height) / 2);
                int left = isRightToLeft ? cellWidth - x - image.Width : x;
                bounds[i] = new Rectangle(left, y, image.Width, image.Height);
                x += image.Width + _spacing;
            }
            return bounds;
        }

        /// <summary>
        /// Gets the image of the cell at the row under a point relative to the cell; null when
        /// the point is between or outside the images.
        /// </summary>
        protected Image PointToImage(int rowIndex, Point p)
        {
            Image[] images = GetImages(rowIndex);
            if (images == null || images.Length == 0)
            {
                return null;
            }
            bool isRightToLeft = Table.RightToLeft == System.Windows.Forms.RightToLeft.Yes;
            Rectangle[] bounds = GetImageBounds(images, rowIndex, Width, isRightToLeft);
            for (int i = 0; i < bounds.Length; i++)
            {
                if (bounds[i].Contains(p))
                {
                    return images[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Paints the background and the images of the cell.
        /// </summary>
        protected internal override void Paint(Graphics g, Rectangle bounds, int rowNum,
                                               Brush background, Brush foreground,
                                               Font font, bool isRightToLeft)
        {
            if (background != null)
            {
                g.FillRectangle(background, bounds);
            }
            Image[] images = GetImages(rowNum);
            if (images == null || images.Length == 0)
            {
                return;
            }
            Region oldClip = g.Clip;
            g.IntersectClip(bounds);
            try
            {
                Rectangle[] imageBounds = GetImageBounds(images, rowNum, bounds.Width, isRightToLeft);
                for (int i = 0; i < images.Length; i++)
                {
                    Rectangle r = imageBounds[i];
                    r.Offset(bounds.X, bounds.Y);
                    g.DrawImage(images[i], r);
                }
            }
            finally
            {
                g.Clip = oldClip;
            }
        }

        /// <summary>
        /// Image cells have no text.
        /// </summary>
        protected internal override string GetTextValue(int rowIndex)
        {
            return string.Empty;
        }

        /// <summary>
        /// Image cells are not edited.
        /// </summary>
        protected internal override bool IsRowEditable(int rowIndex)
        {
            return false;
        }

        /// <summary>
        /// The width of the images side by side.
        /// </summary>
        protected internal override int GetPreferredWidth(Graphics g, int row)
        {
            int width = _spacing;
            Image[] images = GetImages(row);
            if (images != null)
            {
                foreach (Image image in images)
                {
                    width += image.Width + _spacing;
                }
            }
            return width;
        }

        /// <summary>
        /// The height of the tallest image, at least the default row height.
        /// </summary>
        protected internal override int GetPreferredHeight(Graphics g, int row)
        {
            int height = Table.DefaultRowHeight;
            Image[] images = GetImages(row);
            if (images != null)
            {
                foreach (Image image in images)
                {
                    height = Math.Max(height, image.Height + 2 * _spacing);
                }
            }
            return height;
        }
    }
}
