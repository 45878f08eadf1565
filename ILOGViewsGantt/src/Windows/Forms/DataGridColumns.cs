using System;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms
{
	/// <summary>
	/// A read-only column of the bar styles dialog that shows a sample of the bar of the style
	/// of each row.
	/// </summary>
	[ReflectionPermission(SecurityAction.Assert, Unrestricted = true)]
	internal class DataGridAppearanceColumn : DataGridTextBoxColumn
	{
		public DataGridAppearanceColumn()
		{
			ReadOnly = true;
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			// Nothing to edit: the sample follows the properties edited in the dialog.
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			g.FillRectangle(backBrush, bounds);
			ActivityBarStyle style = (rowNum >= 0 && rowNum < source.Count) ? source.List[rowNum] as ActivityBarStyle : null;
			if (style == null)
				return;
			Rectangle r = Rectangle.Inflate(bounds, -4, -2);
			if (r.Width <= 0 || r.Height <= 0)
				return;
			float h = r.Height;
			RectangleF bar = new RectangleF(r.X + h / 2, r.Y + style.Bar.TopMargin * h, r.Width - h,
				Math.Max(0, h * (1 - style.Bar.TopMargin - style.Bar.BottomMargin)));
			if (bar.Width > 0 && bar.Height > 0)
				style.Bar.Paint(g, bar);
			if (style.StartSymbol.Visible)
				style.StartSymbol.Paint(g, new RectangleF(r.X, r.Y, h, h));
			if (style.EndSymbol.Visible)
				style.EndSymbol.Paint(g, new RectangleF(r.Right - h, r.Y, h, h));
		}
	}

	/// <summary>
	/// The lag column of the predecessor grid of the activity dialog: the text is read back
	/// through <see cref="EditedConstraint.Lag"/>, so a bad lag leaves the cell unchanged.
	/// </summary>
	[ReflectionPermission(SecurityAction.Assert, Unrestricted = true)]
	internal class DataGridLagColumn : DataGridTextBoxColumn
	{
		protected override void SetColumnValueAtRow(CurrencyManager source, int rowNum, object value)
		{
			try
			{
				base.SetColumnValueAtRow(source, rowNum, value);
			}
			catch (System.Reflection.TargetInvocationException)
			{
				// The lag text could not be read: the old lag is kept.
			}
			catch (FormatException)
			{
			}
		}
	}
}
