/*
 * Draws a wrapped ScrollBar's arrows, track and thumb onto any Graphics, and maps points on it to
 * scroll actions. The layout comes from the bar's client size, range, Value, Enabled and
 * RightToLeft settings. ComputeBBox holds the shared geometry. Paint, HitTest and OnClick each
 * call it afresh, so their results follow the bar's current state. OnClick turns a HitTest result
 * into a clamped change of Value. Painting uses ScrollBarRenderer when visual styles are on and
 * supported, and ControlPaint otherwise. No method may be called after Dispose, since each one
 * dereferences the wrapped bar.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ILOG.Views.Internal.Drawing
{
    internal class ScrollBarWrapper : IDisposable
    {
        /// <summary>
        /// Thumb length floor in pixels. A track shorter than this gets no thumb, and shorter
        /// computed thumbs are stretched to it.
        /// </summary>
        private static readonly int SCROLLBAR_MIN_SLIDER_SIZE = 8;
        private System.Windows.Forms.ScrollBar _sb;
        private IntPtr _theme = IntPtr.Zero;

        /// <summary>
        /// Rejecting null here lets every other method use _sb without checks.
        /// </summary>
        public ScrollBarWrapper(ScrollBar sb)
        {
            if (sb == null)
                throw new System.ArgumentNullException("sb");
            _sb = sb;
        }

        ~ScrollBarWrapper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both Dispose and the finalizer reach this method, and it only drops the reference to the
        /// wrapped bar.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _sb = null;
        }

        public void Paint(Graphics g)
        {
            Paint(g, new Point(0, 0));
        }

        /// <summary>
        /// The track is drawn first and the thumb last, so the thumb sits on top of it. p shifts
        /// all four rectangles from the bar's client coordinates to wherever the bar is being
        /// drawn.
        /// </summary>
        public void Paint(Graphics g, Point p)
        {
            Rectangle arrow1;
            Rectangle track, slider, arrow2;
            ComputeBBox(out arrow1, out track, out slider, out arrow2);
            arrow1.Offset(p);
            track.Offset(p);
            slider.Offset(p);
            arrow2.Offset(p);
            PaintTrack(g, track);
            PaintArrow(g, arrow1, true);
            PaintArrow(g, arrow2, false);
            PaintSlider(g, slider);
        }

        /// <summary>
        /// pt is in the bar's client coordinates, with no offset as in Paint. Arrows are tested
        /// before the thumb and the thumb before the track, and EndScroll stands for a point that
        /// hits no part. Only a right-to-left horizontal bar is mirrored, so there the left arrow
        /// increments.
        /// </summary>
        public ScrollEventType HitTest(Point pt)
        {
            Rectangle arrow1;
            Rectangle track, slider, arrow2;
            ComputeBBox(out arrow1, out track, out slider, out arrow2);
            bool mirrored = _sb is HScrollBar && _sb.RightToLeft == RightToLeft.Yes;
            if (arrow1.Contains(pt))
                return mirrored ? ScrollEventType.SmallIncrement : ScrollEventType.SmallDecrement;
            if (arrow2.Contains(pt))
                return mirrored ? ScrollEventType.SmallDecrement : ScrollEventType.SmallIncrement;
            if (slider.Contains(pt))
            {
                return ScrollEventType.ThumbTrack;
            }
            if (track.Contains(pt))
            {
                // For a horizontal bar a click left of the thumb decrements, and the != flips that
                // when mirrored. A vertical bar ignores RightToLeft.
                if (_sb is HScrollBar && (pt.X < slider.X) != mirrored ||
                    _sb is VScrollBar && pt.Y < slider.Y)
                    return ScrollEventType.LargeDecrement;
                else
                    return ScrollEventType.LargeIncrement;
            }
            return ScrollEventType.EndScroll;
        }

        /// <summary>
        /// Decrements stop at Minimum, and increments stop at Maximum - LargeChange + 1, the
        /// highest value a user can reach. With range 0..100, LargeChange 10 and Value 95, a large
        /// increment gives min(91, 105) = 91. ThumbTrack and EndScroll leave Value unchanged.
        /// </summary>
        public void OnClick(Point pt)
        {
            switch (HitTest(pt))
            {
                case ScrollEventType.SmallDecrement:
                    _sb.Value = Math.Max(_sb.Minimum, _sb.Value - _sb.SmallChange);
                    break;
                case ScrollEventType.SmallIncrement:
                    _sb.Value = Math.Min(_sb.Maximum - _sb.LargeChange + 1, _sb.Value + _sb.SmallChange);
                    break;
                case ScrollEventType.LargeDecrement:
                    _sb.Value = Math.Max(_sb.Minimum, _sb.Value - _sb.LargeChange);
                    break;
                case ScrollEventType.LargeIncrement:
                    _sb.Value = Math.Min(_sb.Maximum - _sb.LargeChange + 1, _sb.Value + _sb.LargeChange);
                    break;
            }
        }

        /// <summary>
        /// Empty rectangles are skipped. The arrow glyph depends on orientation and end, and
        /// disabled glyphs are used when the bar is disabled.
        /// </summary>
        private void PaintArrow(Graphics g, Rectangle rect, bool topOrLeft)
        {
            if (rect.Width == 0 || rect.Height == 0)
                return;
            if (Application.RenderWithVisualStyles && ScrollBarRenderer.IsSupported)
            {
                System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState state;
                state = _sb.Enabled
                            ? topOrLeft
                                  ? _sb is HScrollBar
                                        ? ScrollBarArrowButtonState.LeftNormal
                                        : ScrollBarArrowButtonState.UpNormal
                                  : _sb is HScrollBar
                                        ? ScrollBarArrowButtonState.RightNormal
                                        : ScrollBarArrowButtonState.DownNormal
                            : topOrLeft
                                  ? _sb is HScrollBar
                                        ? ScrollBarArrowButtonState.LeftDisabled
                                        : ScrollBarArrowButtonState.UpDisabled
                                  : _sb is HScrollBar
                                        ? ScrollBarArrowButtonState.RightDisabled
                                        : ScrollBarArrowButtonState.DownDisabled;
                ScrollBarRenderer.DrawArrowButton(g, rect, state);
            }
            else
            {
                ScrollButton arrowButton;
                arrowButton = topOrLeft
                                  ? _sb is HScrollBar
                                        ? ScrollButton.Left
                                        : ScrollButton.Up
                                  : _sb is HScrollBar
                                        ? ScrollButton.Right
                                        : ScrollButton.Down;
                ButtonState buttonState = _sb.Enabled ? ButtonState.Normal : ButtonState.Inactive;
                ControlPaint.DrawScrollButton(g, rect, arrowButton, buttonState);
            }
        }

        /// <summary>
        /// Without visual styles the thumb is drawn as a normal button whether or not the bar is
        /// enabled.
        /// </summary>
        private void PaintSlider(Graphics g, Rectangle rect)
        {
            if (rect.Width == 0 || rect.Height == 0)
                return;
            if (Application.RenderWithVisualStyles && ScrollBarRenderer.IsSupported)
            {
                System.Windows.Forms.VisualStyles.ScrollBarState state;
                state = _sb.Enabled ? ScrollBarState.Normal : ScrollBarState.Disabled;
                if (_sb is HScrollBar)
                    ScrollBarRenderer.DrawHorizontalThumb(g, rect, state);
                else
                    ScrollBarRenderer.DrawVerticalThumb(g, rect, state);
            }
            else
            {
                ControlPaint.DrawButton(g, rect, ButtonState.Normal);
            }
        }

        /// <summary>
        /// The whole track is drawn with the left or upper track part. Without visual styles it is
        /// filled with ControlLightLight.
        /// </summary>
        private void PaintTrack(Graphics g, Rectangle rect)
        {
            if (rect.Width == 0 || rect.Height == 0)
                return;
            if (Application.RenderWithVisualStyles && ScrollBarRenderer.IsSupported)
            {
                System.Windows.Forms.VisualStyles.ScrollBarState state;
                state = _sb.Enabled ? ScrollBarState.Normal : ScrollBarState.Disabled;
                if (_sb is HScrollBar)
                    ScrollBarRenderer.DrawLeftHorizontalTrack(g, rect, state);
                else
                    ScrollBarRenderer.DrawUpperVerticalTrack(g, rect, state);
            }
            else
            {
                g.FillRectangle(SystemBrushes.ControlLightLight, rect);
            }
        }

        /// <summary>
        /// Splits the client rectangle into arrow1 (left or top), the track between the arrows, the
        /// thumb inside the track, and arrow2 (right or bottom). The vertical branch repeats the
        /// horizontal one along Y.
        /// </summary>
        public void ComputeBBox(out Rectangle arrow1, out Rectangle track, out Rectangle slider, out Rectangle arrow2)
        {
            Rectangle rect = _sb.ClientRectangle;
            if (_sb is HScrollBar)
            {
                int arrowWidth = SystemInformation.HorizontalScrollBarArrowWidth;
                int h = rect.Height;
                // When two full arrows do not fit, each gets half the width and any odd pixel
                // stays between them, while track and slider are left empty. For width 33, arrow1
                // covers 0..16 and arrow2 starts at 17 with width 16.
                if (2 * arrowWidth >= rect.Width)
                {
                    slider = arrow2 = arrow1 = rect;
                    arrow1.Width = rect.Width / 2;
                    arrow2.Width = rect.Width / 2;
                    arrow2.X += rect.Width / 2 + rect.Width % 2;
                    track = slider = Rectangle.Empty;
                    return;
                }
                int trackWidth = rect.Width - 2 * arrowWidth;
                arrow1 = new Rectangle(rect.X, rect.Y, arrowWidth, h);
                arrow2 = arrow1;
                arrow2.X = rect.Right - arrowWidth;
                track = new Rectangle(rect.X + arrowWidth, rect.Y, trackWidth, h);
                slider = track;
                // slider size
                if (trackWidth < SCROLLBAR_MIN_SLIDER_SIZE || !_sb.Enabled)
                    slider.Width = 0;
                else
                {
                    int maxv = _sb.Maximum;
                    int minv = _sb.Minimum;
                    int lc = _sb.LargeChange;
                    // A LargeChange spanning the whole range makes the thumb fill the track.
                    if (lc >= (maxv - minv))
                    {
                        slider = track;
                    }
                    else
                    {
                        // Thumb length is proportional to LargeChange over the range. A 100-pixel
                        // track with range 0..100 and LargeChange 10 gives 10 pixels.
                        int sw =
                            (int) (track.Width*((double) lc/(double) (maxv - minv)));
                        // When the thumb is stretched to the minimum, lc is recomputed as the
                        // range those pixels stand for, so positioning uses the enlarged thumb.
                        // For a 100-pixel track, range 0..1000 and LargeChange 5: sw = 0, which
                        // becomes 8, and lc = 80.
                        if (sw < SCROLLBAR_MIN_SLIDER_SIZE)
                        {
                            sw = SCROLLBAR_MIN_SLIDER_SIZE;
                            lc = (int) ((maxv - minv)*(double) sw/track.Width);
                        }
                        int delta = (maxv - minv - lc);
                        // The thumb's offset is the free pixels times (Value - Minimum) / (range -
                        // lc), and it is 0 when that divisor is 0. With track X 17, width 100, sw
                        // 10, range 0..100, lc 10 and Value 45: 90 * 0.5 = 45, so the thumb sits
                        // at 62.
                        int xs = delta == 0 ? 0 : (int)((track.Width - sw) * ((double)(_sb.Value - minv) / delta));
                        // Right-to-left measures the offset from the track's right end and clamps
                        // it at the track start. Left-to-right clamps it so the thumb never passes
                        // the track end.
                        if (_sb.RightToLeft == RightToLeft.Yes)
                        {
                            xs = track.Right - xs - sw;
                            if (xs < track.X)
                                xs = track.X;
                        }
                        else
                        {
                            xs += track.X;
                            if (xs + sw > track.Right)
                                xs = track.Right - sw;
                        }
                        slider = new Rectangle(xs, rect.Y, sw, rect.Height);
                    }
                }
            }
            else
            // vertical
            {
                int arrowHeight = SystemInformation.VerticalScrollBarArrowHeight;
                int w = rect.Width;
                // Same degenerate split as the horizontal case, halving the height instead.
                if (2 * arrowHeight >= rect.Height)
                {
                    slider = arrow2 = arrow1 = rect;
                    arrow1.Height = rect.Height / 2;
                    arrow2.Height = rect.Height / 2;
                    arrow2.Y += rect.Height / 2 + rect.Height % 2;
                    track = slider = Rectangle.Empty;
                    return;
                }
                int trackHeight = rect.Height - 2 * arrowHeight;
                arrow1 = new Rectangle(rect.X, rect.Y, w, arrowHeight);
                arrow2 = arrow1;
                arrow2.Y = rect.Bottom - arrowHeight;
                track = new Rectangle(rect.X, rect.Y + arrowHeight, w, trackHeight);
                slider = track;
                // slider size
                if (trackHeight < SCROLLBAR_MIN_SLIDER_SIZE || !_sb.Enabled)
                    slider.Height = 0;
                else
                {
                    int maxv = _sb.Maximum;
                    int minv = _sb.Minimum;
                    int lc = _sb.LargeChange;
                    if (lc >= (maxv - minv))
                    {
                        slider = track;
                    }
                    else
                    {
                        int sh =
                            (int) (track.Height*((double) lc/(double) (maxv - minv)));
                        if (sh < SCROLLBAR_MIN_SLIDER_SIZE)
                        {
                            sh = SCROLLBAR_MIN_SLIDER_SIZE;
                            lc = (int) ((maxv - minv)*(double) sh/track.Height);
                        }
                        int delta = (maxv - minv - lc);
                        int y = track.Y;
                        // With a zero divisor the thumb stays at the top of the track. Only the
                        // bottom is clamped, and RightToLeft plays no part vertically.
                        if (delta != 0)
                            y += (int) ((track.Height - sh)*((double) (_sb.Value - minv)/delta));
                        if (y + sh > track.Bottom)
                            y = track.Bottom - sh;
                        slider = new Rectangle(rect.X, y, rect.Width, sh);
                    }
                }
            }
        }
    }
}
