using System.Drawing;
using System.Windows.Forms;

namespace PrinterServices
{
	/// <summary>
	/// Draws the pictures of TClassInfoForm when its image lists come without their art: a plain
	/// printer shape for each printer type, and a crossed-out one for "no picture".
	/// </summary>
	internal static class PrinterPictures
	{
		public static void Fill(ImageList il, int count, bool crossed)
		{
			if (il.Images.Count > 0)
			{
				return;
			}
			il.ColorDepth = ColorDepth.Depth32Bit;
			il.ImageSize = new Size(128, 128);
			for (int i = 0; i < count; i++)
			{
				Bitmap bmp = new Bitmap(128, 128);
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.White);
					g.FillRectangle(Brushes.Gainsboro, 14, 30, 100, 84);
					g.DrawRectangle(Pens.DimGray, 14, 30, 100, 84);
					g.FillRectangle(Brushes.LightSteelBlue, 26, 44, 76, 44);
					g.DrawRectangle(Pens.SteelBlue, 26, 44, 76, 44);
					if (crossed)
					{
						using (Pen pen = new Pen(Color.Firebrick, 6))
						{
							g.DrawLine(pen, 10, 10, 118, 118);
							g.DrawLine(pen, 118, 10, 10, 118);
						}
					}
				}
				il.Images.Add(bmp);
			}
		}
	}
}
