/*
 * Two property grid editors paint small samples in the bar styles dialog. One fills the value box
 * with the chosen hatch, black on white. The other fills it with a black and white gradient that
 * follows the chosen fill. Both always report that they can paint, and each creates a brush for
 * every paint and disposes it afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace ILOG.Views.Gantt.Windows.Forms
{
	/// <summary>
	/// Shows a sample of a <see cref="HatchStyle"/> in the bar styles dialog.
	/// </summary>
	internal class HatchStyleEditor : UITypeEditor
	{
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			// A value of any other type paints nothing.
			if (e.Value is HatchStyle)
			{
				using (HatchBrush brush = new HatchBrush((HatchStyle)e.Value, Color.Black, Color.White))
					e.Graphics.FillRectangle(brush, e.Bounds);
			}
		}
	}

	/// <summary>
	/// Shows a sample of a gradient fill of the bar styles dialog.
	/// </summary>
	internal class GradientStyleEditor : UITypeEditor
	{
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			// Empty bounds are skipped because LinearGradientBrush throws on a rectangle of zero
			// width or height.
			if (!(e.Value is ActivityBarStylesDialog.DialogBarFillStyle) || e.Bounds.Width < 1 || e.Bounds.Height < 1)
				return;
			Rectangle r = e.Bounds;
			LinearGradientBrush brush;
			switch ((ActivityBarStylesDialog.DialogBarFillStyle)e.Value)
			{
				case ActivityBarStylesDialog.DialogBarFillStyle.Vertical:
					brush = new LinearGradientBrush(r, Color.Black, Color.White, LinearGradientMode.Vertical);
					break;
				case ActivityBarStylesDialog.DialogBarFillStyle.VerticalRelief:
					brush = new LinearGradientBrush(r, Color.White, Color.Black, LinearGradientMode.Vertical);
					// With white at the start and black at the end, a focus of 0.5 makes the
					// middle black and both edges white, which gives the relief.
					brush.SetBlendTriangularShape(0.5f);
					break;
				default:
					// Any other fill value is painted as a left to right gradient.
					brush = new LinearGradientBrush(r, Color.Black, Color.White, LinearGradientMode.Horizontal);
					break;
			}
			using (brush)
				e.Graphics.FillRectangle(brush, r);
		}
	}
}
