using System.Drawing;
using System.Windows.Forms;

namespace StatusNotifyGUI
{
	/// <summary>
	/// Draws the check-box state images of the list views (0 unchecked, 1 checked) when the
	/// image lists come without their art.
	/// </summary>
	internal static class CheckImages
	{
		public static void Fill(ImageList il, bool grey)
		{
			if (il.Images.Count > 0)
			{
				return;
			}
			ButtonState look = grey ? ButtonState.Inactive : ButtonState.Normal;
			foreach (ButtonState state in new ButtonState[] { look, look | ButtonState.Checked })
			{
				Bitmap bmp = new Bitmap(il.ImageSize.Width, il.ImageSize.Height);
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.Transparent);
					ControlPaint.DrawCheckBox(g, 1, 1, bmp.Width - 2, bmp.Height - 2, state | ButtonState.Flat);
				}
				il.Images.Add(bmp);
			}
		}
	}
}
