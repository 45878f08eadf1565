using System;
using System.Drawing;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// Captures part of a window as an image.
    /// </summary>
    public class ScreenImage
    {
        /// <summary>
        /// Returns a bitmap of the area of size sz at location pt in the client area of the window
        /// hwnd (pt is in that window's client coordinates).
        /// </summary>
        public static Image GetScreenshot(IntPtr hwnd, Point pt, Size sz)
        {
            if (sz.Width <= 0 || sz.Height <= 0)
            {
                return null;
            }

            Bitmap bmp = new Bitmap(sz.Width, sz.Height);
            Control ctl = Control.FromHandle(hwnd);
            if (ctl != null)
            {
                // Draw the control (and its children) into an image of its own size and cut the
                // asked-for part out; this works without reading the screen.
                Rectangle client = ctl.ClientRectangle;
                int w = Math.Max(client.Width, pt.X + sz.Width);
                int h = Math.Max(client.Height, pt.Y + sz.Height);
                using (Bitmap whole = new Bitmap(Math.Max(w, 1), Math.Max(h, 1)))
                {
                    ctl.DrawToBitmap(whole, new Rectangle(0, 0, whole.Width, whole.Height));
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.DrawImage(whole, new Rectangle(0, 0, sz.Width, sz.Height),
                            new Rectangle(pt.X, pt.Y, sz.Width, sz.Height), GraphicsUnit.Pixel);
                    }
                }
            }
            else
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.CopyFromScreen(pt, Point.Empty, sz);
                }
            }
            return bmp;
        }
    }
}
