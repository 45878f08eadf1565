/*
 * Draws a Panel as a group box. One closed path forms the border, starting at half the caption
 * height, and each flagged corner is cut by a diagonal ClipSize pixels long. The caption is
 * painted over the top edge on a patch of BackColor, so the line seems to break behind it. Every
 * setter invalidates, so the panel repaints with the new corners or colour. Setting Text also lays
 * out the children again, because the caption height moves DisplayRectangle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// A panel drawn like a group box: a border with the caption (Text) at its top, whose corners
    /// can each be cut off diagonally. With ColoredBorder the border takes the product's colour
    /// instead of the system's.
    /// </summary>
    public class ClippedPanel : Panel
    {
        /// <summary>
        /// Pixels taken off each edge at a clipped corner; the caption also moves right by this
        /// much when the top-left corner is clipped.
        /// </summary>
        private const int ClipSize = 8;
        private bool _clipTopLeft;
        private bool _clipTopRight;
        private bool _clipBottomLeft;
        private bool _clipBottomRight;
        private bool _coloredBorder;

        public ClippedPanel()
        {
            // UserPaint with AllPaintingInWmPaint leaves all drawing to OnPaint, and double
            // buffering keeps it from flickering. ResizeRedraw repaints the whole border on
            // resize, not only the newly shown strip.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        [DefaultValue(false)]
        public bool ClipTopLeft
        {
            get { return _clipTopLeft; }
            set { _clipTopLeft = value; Invalidate(); }
        }

        [DefaultValue(false)]
        public bool ClipTopRight
        {
            get { return _clipTopRight; }
            set { _clipTopRight = value; Invalidate(); }
        }

        [DefaultValue(false)]
        public bool ClipBottomLeft
        {
            get { return _clipBottomLeft; }
            set { _clipBottomLeft = value; Invalidate(); }
        }

        [DefaultValue(false)]
        public bool ClipBottomRight
        {
            get { return _clipBottomRight; }
            set { _clipBottomRight = value; Invalidate(); }
        }

        [DefaultValue(false)]
        public bool ColoredBorder
        {
            get { return _coloredBorder; }
            set { _coloredBorder = value; Invalidate(); }
        }

        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return base.Text; }
            // PerformLayout is needed because DisplayRectangle depends on CaptionHeight, which
            // drops to 0 when Text becomes empty.
            set { base.Text = value; PerformLayout(); Invalidate(); }
        }

        private int CaptionHeight
        {
            get { return String.IsNullOrEmpty(Text) ? 0 : Font.Height; }
        }

        // Children keep clear of the border and the caption, as in a group box.
        public override Rectangle DisplayRectangle
        {
            get
            {
                Rectangle r = ClientRectangle;
                // Children start 2 pixels below the caption, or 5 from the top with no caption. A
                // 13-pixel font gives top 15, so a 100x80 client with no Padding gives (3, 15, 94,
                // 62).
                int top = Math.Max(CaptionHeight, 3) + 2;
                return new Rectangle(r.X + 3 + Padding.Left, r.Y + top + Padding.Top,
                    Math.Max(0, r.Width - 6 - Padding.Horizontal),
                    Math.Max(0, r.Height - top - 3 - Padding.Vertical));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            int caption = CaptionHeight;
            // The top line runs through the caption's middle, e.g. y 6 for a 13-pixel font
            // (integer division).
            int top = caption / 2;
            // Width - 1 and Height - 1 keep the right and bottom lines inside the control.
            Rectangle r = new Rectangle(0, top, Width - 1, Height - 1 - top);

            using (GraphicsPath path = new GraphicsPath())
            {
                int c = ClipSize;
                // The edges run clockwise. Each edge stops ClipSize short of a clipped corner and
                // the next starts ClipSize along, so the path's connecting segment forms the
                // diagonal.
                path.AddLine(r.Left + (_clipTopLeft ? c : 0), r.Top, r.Right - (_clipTopRight ? c : 0), r.Top);
                path.AddLine(r.Right, r.Top + (_clipTopRight ? c : 0), r.Right, r.Bottom - (_clipBottomRight ? c : 0));
                path.AddLine(r.Right - (_clipBottomRight ? c : 0), r.Bottom, r.Left + (_clipBottomLeft ? c : 0), r.Bottom);
                path.AddLine(r.Left, r.Bottom - (_clipBottomLeft ? c : 0), r.Left, r.Top + (_clipTopLeft ? c : 0));
                // Closing the figure adds the last gap, the top-left diagonal when that corner is
                // clipped.
                path.CloseFigure();

                Color border = _coloredBorder ? Color.FromArgb(0, 0, 170) : SystemColors.ControlDark;
                using (Pen pen = new Pen(border))
                {
                    g.DrawPath(pen, path);
                }
            }

            if (caption > 0)
            {
                Size textSize = TextRenderer.MeasureText(g, Text, Font);
                // The text starts 8 pixels in, or 16 with the top-left corner cut, keeping it
                // clear of the diagonal.
                Rectangle textRect = new Rectangle(8 + (_clipTopLeft ? ClipSize : 0), 0, textSize.Width, caption);
                using (SolidBrush back = new SolidBrush(BackColor))
                {
                    // This fill hides the top border line under the caption.
                    g.FillRectangle(back, textRect);
                }
                TextRenderer.DrawText(g, Text, Font, textRect, ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
