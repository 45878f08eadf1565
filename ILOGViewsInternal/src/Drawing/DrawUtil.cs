using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Windows.Forms;

using ILOG.Views.Internal.Windows;

namespace ILOG.Views.Internal.Drawing
{
	/// <summary>
	/// The assert covers the native call and the control creation done by these helpers.
	/// </summary>
	[SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
    internal sealed class DrawUtil
	{
	    private DrawUtil() { }

		
		//
		// Static methods
		//

		/// <summary>
		/// Transforms a text alignment level into a gdi text alignment.
		/// </summary>
		/// <param name="align">Horizontal text alignment.</param>
		/// <param name="rightToLeft">Is the direction of the string left-to-right or right-to-left.</param>
		/// <returns>The converted flags.</returns>
		public static TextFormatFlags ConvertTextAlignForGDI(StringAlignment align, bool rightToLeft) {
			switch (align) {
				case StringAlignment.Center:
					return TextFormatFlags.HorizontalCenter;
				case StringAlignment.Near:
					// In right-to-left text, Near means the right edge; Far maps to the opposite
					// side.
					return rightToLeft ? TextFormatFlags.Right : TextFormatFlags.Default;
				default:
					return rightToLeft ? TextFormatFlags.Default : TextFormatFlags.Right;
			}
		}
		
		/// <summary>
		/// Transforms a text alignment vertical level into a gdi text alignment.
		/// </summary>
		/// <param name="align">Vertical text alignment.</param>
		/// <returns>The converted flags.</returns>
		public static TextFormatFlags ConvertTextPositionForGDI(StringAlignment align) {
			switch (align) {
			case StringAlignment.Center:
				return TextFormatFlags.VerticalCenter;
			case StringAlignment.Near:
				return TextFormatFlags.Default;
			default:
				// Far and any other value map to the bottom.
				return TextFormatFlags.Bottom;
			}
		}
		
		[SuppressMessage("Microsoft.Maintainability", "CA1811:AvoidUncalledPrivateCode", Justification = "ILOG: intentionally kept")]
		public static bool UseCompatibleTextRenderingDefault {
			get { 
				// Computed once by reading the property from a temporary Button, which is then
				// disposed; later calls reuse the cached value.
				if (!_compatibleTextRenderingComputed) {
					Button button = new Button();
					_useCompatibleTextRenderingDefault = button.UseCompatibleTextRendering;
					button.Dispose();
					_compatibleTextRenderingComputed = true;
				}
				return _useCompatibleTextRenderingDefault;
			}
		}

		/// <summary>
		/// Return "true" if the current local menu has "Drop shadow effect" current on.
		/// </summary>
		public static bool UseDropShadows {
			get {
				IntPtr val = new IntPtr (0);
				return UnsafeNativeMethods.SystemParametersInfo
					(0x1024, // SPI_GETDROPSHADOW
					 0,
					 ref val,
					 0) &&
					val.ToInt32 () != 0;
			}
		}

		public static int GetDashLength(Pen pen) {
			int dashLength = 0;
			// A solid pen contributes 0; otherwise each dash and gap entry is truncated to an int
			// before summing, so {2.5, 1.5} gives 3.
			float[] pattern = pen.DashStyle != DashStyle.Solid ? pen.DashPattern : null;
			if (pattern != null) {
				foreach (float val in pattern) {
					dashLength += (int)val;
				}
			}
			return dashLength;
		}
		
		public static Rectangle CropRectangle(RectangleF r) {
			float minX = r.X;
			float minY = r.Y;
			// Floors the origin and grows the size by the fraction dropped, so the integer
			// rectangle covers the float one: X 1.5, width 2.2 gives X 1, width ceil(2.7) = 3.
			float floorMinX = (float)Math.Floor(minX);
			float floorMinY = (float)Math.Floor(minY);
			float width = minX - floorMinX + r.Width;
			float height = minY - floorMinY + r.Height;
			return new Rectangle(
				(int)floorMinX,
				(int)floorMinY,
				(int)Math.Ceiling(width),
				(int)Math.Ceiling(height)
				);
		}
		
		//
		// Data members
		//
		private static bool _compatibleTextRenderingComputed;
		private static bool _useCompatibleTextRenderingDefault = true;
	}

}
