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
                // What is on the screen at the window's client point (Mono's DrawToBitmap paints
                // the control alone, not its children).
                pt = ctl.PointToScreen(pt);
            }
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.CopyFromScreen(pt, Point.Empty, sz);
            }
            return bmp;
        }
    }
}
