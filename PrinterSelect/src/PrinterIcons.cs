using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PrinterSelect
{
	/// <summary>
	/// Draws the printer icons of the list when the image lists come without their art: the same
	/// plain printer shape for every type, with a check mark on the images that mark the current
	/// printer.
	/// </summary>
	internal static class PrinterIcons
	{
		public static void Fill(ImageList il, int size, params int[] checkedIndices)
		{
			if (il.Images.Count > 0)
			{
				return;
			}
			il.ColorDepth = ColorDepth.Depth32Bit;
			il.ImageSize = new Size(size, size);
			for (int i = 0; i < 30; i++)
			{
				Bitmap bmp = new Bitmap(size, size);
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.Transparent);
					g.SmoothingMode = SmoothingMode.AntiAlias;
					float u = size / 16f;
					g.FillRectangle(Brushes.LightSteelBlue, 2 * u, 5 * u, 12 * u, 7 * u);
					g.DrawRectangle(Pens.SteelBlue, 2 * u, 5 * u, 12 * u, 7 * u);
					g.FillRectangle(Brushes.White, 4 * u, 2 * u, 8 * u, 3 * u);
					g.DrawRectangle(Pens.Gray, 4 * u, 2 * u, 8 * u, 3 * u);
					if (Array.IndexOf(checkedIndices, i) >= 0)
					{
						using (Pen pen = new Pen(Color.Green, 2 * u))
						{
							g.DrawLines(pen, new PointF[] { new PointF(7 * u, 10 * u), new PointF(10 * u, 14 * u), new PointF(15 * u, 7 * u) });
						}
					}
				}
				il.Images.Add(bmp);
			}
		}
	}
}
