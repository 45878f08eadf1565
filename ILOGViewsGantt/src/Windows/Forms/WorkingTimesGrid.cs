/*
 * Paints the non-working periods of a WorkCalendar as vertical strips over the visible time range
 * of a TimeControl. Each appearance setter stores its new value and calls OnTimeGridChanged only
 * when the value actually differs, which tells the owning control to repaint. The Calendar setter
 * moves the Changed and Disposed subscriptions from the old calendar to the new one, skipping
 * predefined calendars, and a disposed calendar clears the property. Paint builds a hatch or solid
 * brush, aligns the hatch to the time scale and hands off to PaintNonWorkingTimeIntervals, which
 * walks the calendar from the first to the last visible time and passes each strip wide enough to
 * the overridable PaintNonWorkingTime.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;


namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// Displays non-working times on a <see cref="T:ILOG.Views.Gantt.Windows.Forms.TimeControl"/>.
    /// </summary>
    public class WorkingTimesGrid : TimeGrid 
    {
        /// <summary>
        /// Default foreground color for nonworking time areas.
        /// </summary>
        private static readonly Color DefaultNonWorkingTimeForeColor = SystemColors.ControlDark;

        /// <summary>
        /// Default background color for nonworking time areas.
        /// </summary>
        private static readonly Color DefaultNonWorkingTimeBackColor = Color.Transparent;

        /// <summary>
        /// When null, Paint returns at once and nothing is drawn.
        /// </summary>
        WorkCalendar _calendar;

        Color _foreColor = DefaultNonWorkingTimeForeColor;

        Color _backColor = DefaultNonWorkingTimeBackColor;

        bool _useHatch;

        HatchStyle _hatchStyle = HatchStyle.Percent25;

        /// <summary>
        /// Width threshold in pixels: strips narrower than this are not drawn, and the same value
        /// drives the skip-ahead in PaintNonWorkingTimeIntervals.
        /// </summary>
        int _minSize = 20;

        /// <summary>
        /// Initializes a new instance of the WorkingTimesGrid class.
        /// </summary>
        public WorkingTimesGrid()
        {
            // Assigned through the property rather than the field, so subscription and change
            // notification follow the same rules as any later assignment.
            Calendar = WorkCalendar.Standard;
        }

        /// <summary>
        /// Initializes a new instance of the WorkingTimesGrid class.
        /// </summary>
        /// <param name="calendar">The work calendar.</param>
        public WorkingTimesGrid(WorkCalendar calendar)
        {
            // A null calendar leaves _calendar null, because the setter sees no change, and the
            // grid then paints nothing.
            Calendar = calendar;
        }

        /// <summary>
        /// Gets/sets Min Strip Size.
        /// </summary>
        [DefaultValue(20), Category("Appearance"), Localizable(true), Description("The minimum size of non-working time strips.")]
        public int MinStripSize {
            get {
                return _minSize;
            }
            set {
                // Zero or negative values throw ArgumentOutOfRangeException and leave the previous
                // size unchanged.
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("value", value, "MinStripSize must be greater than 0.");
                }
                if (_minSize != value) {
                    _minSize = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the hatch style for the nonworking time areas.
        /// </summary>
        [DefaultValue(HatchStyle.Percent25), Category("Appearance"), Localizable(true), Description("The hatch style for the nonworking time areas.")]
        public HatchStyle HatchStyle 
        {
            get 
            {
                return _hatchStyle;
            }
            set 
            {
                if (value != _hatchStyle) 
                {
                    _hatchStyle = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to paint nonworking time area using a hatch brush.
        /// </summary>
        [DefaultValue(false), Category("Appearance"), Localizable(true), Description("Indicates whether to paint nonworking time area using a hatch brush.")]
        public bool UseHatch {
            get {
                return _useHatch;
            }
            set {
                if (_useHatch != value)
                {
                    _useHatch = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of nonworking time areas.
        /// </summary>
        [Category("Appearance"), Localizable(true), Description("The foreground color of nonworking time areas.")]
        public Color ForeColor {
            get {
                return _foreColor;
            }
            set {
                if (_foreColor != value) 
                {
                    _foreColor = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Besides guiding the designer, Paint uses this test to decide whether the solid fill is
        /// drawn translucent.
        /// </summary>
        private bool ShouldSerializeForeColor()
        {
            return ForeColor != DefaultNonWorkingTimeForeColor;
        }

        private void ResetForeColor()
        {
            ForeColor = DefaultNonWorkingTimeForeColor;
        }

        /// <summary>
        /// Gets or sets the background color of nonworking time areas.
        /// </summary>
        [Category("Appearance"), Localizable(true), Description("The background color of nonworking time areas.")]
        public Color BackColor {
            get {
                return _backColor;
            }
            set {
                if (_backColor != value) 
                {
                    _backColor = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        private bool ShouldSerializeBackColor()
        {
            return BackColor != DefaultNonWorkingTimeBackColor;
        }

        private void ResetBackColor()
        {
            BackColor = DefaultNonWorkingTimeBackColor;
        }

        /// <summary>
        /// Gets/sets Calendar.
        /// </summary>
        [TypeConverter("ILOG.Views.Gantt.Windows.Forms.Design.CalendarReferenceConverter"), Category("Data"), Description("The calendar object that defines working times.")]
        public WorkCalendar Calendar {
            get {
                return _calendar;
            }
            set {
                if (_calendar!=value)
                {
                    // Predefined calendars are never subscribed to, so they are also skipped when
                    // unsubscribing, which keeps each += paired with its -=.
                    if (_calendar!=null && !_calendar.IsPredefinedCalendar) {
                        _calendar.Changed -= new EventHandler(CalendarChanged);
                        _calendar.Disposed -= new EventHandler(OnWorkCalendarDisposed);
                    }
                    _calendar = value;
                    if (_calendar!=null && !_calendar.IsPredefinedCalendar) {
                        _calendar.Changed += new EventHandler(CalendarChanged);
                        _calendar.Disposed += new EventHandler(OnWorkCalendarDisposed);
                    }
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Compares by reference, so only the Standard instance itself counts as the default.
        /// </summary>
        private bool ShouldSerializeCalendar()
        {
            return Calendar != WorkCalendar.Standard;
        }

        private void ResetCalendar()
        {
            Calendar = WorkCalendar.Standard;
        }

        private void OnWorkCalendarDisposed(object sender, System.EventArgs e)
        {
            // Going through the setter unsubscribes from the disposed calendar and raises
            // TimeGridChanged, so the grid stops drawing it.
            Calendar = null;
        }

        /// <summary>
        /// The method responsible for the painting of the grid.
        /// </summary>
        /// <param name="g">The graphics context to use to draw
        /// the grid.</param>
        /// <param name="rect">The location where the grid is to be drawn.
        /// </param>
        protected internal override void Paint(Graphics g, RectangleF rect)
        {
            WorkCalendar calendar = Calendar;
            if (calendar == null)
                return;

            // With the default fore color the solid brush gets alpha 100 out of 255, so the strips
            // are translucent, while a custom color is used exactly as set; the hatch brush always
            // uses both colors unchanged.
            Color foreColor = ShouldSerializeForeColor() ? _foreColor : Color.FromArgb(100, _foreColor);
            
            Brush brush = _useHatch ?
                        (Brush)new HatchBrush(_hatchStyle, _foreColor, _backColor)
                        :
                        (Brush)new SolidBrush(foreColor);

            using (brush)
            {
                // Saved so the finally block can restore it for later drawing on the same
                // Graphics.
                Point renderingOrigin = g.RenderingOrigin;
                if (brush is HatchBrush)
                {
                    // Hatch patterns repeat every 8 pixels, so the origin is offset by the
                    // reference date's location and the vertical scroll, both taken modulo 8. For
                    // example, l = 1234.7 gives Floor 1234 % 8 = 2, and VerticalOffset 13 gives
                    // -13 % 8 = -5, because the C# remainder keeps the sign.
                    double l = TimeControl.GetLocation(TimeControl.ReferenceDate);
                    int x = (int)(Math.Floor(l) % 8);
                    int y = (-TimeControl.VerticalOffset % 8);
                    g.RenderingOrigin = new Point(x, y);
                }

                // An InvalidOperationException ends the pass without drawing the remaining strips,
                // and the rendering origin is still restored.
                try
                {
                    PaintNonWorkingTimeIntervals(g, brush, rect);
                }
                catch (InvalidOperationException)
                {
                }
                finally
                {
                    g.RenderingOrigin = renderingOrigin;
                }
            }
        }

        private void PaintNonWorkingTimeIntervals(Graphics g, Brush brush, RectangleF rect)
        {
           double minpixels = (double)_minSize;
           // ppd is pixels per day; ndaysfills is how many days span MinStripSize - 1 pixels. For
           // example, with MinStripSize 20 and 4 px per day, ndaysfills = 19 / 4 = 4.75 days and
           // pfills is 19 pixels.
           double ppd = ((ITimeLine)TimeControl).GetSizeOf(TimeSpan.FromDays(1));
           double ndaysfills = (minpixels-1)/ppd;
           double pfills = ((ITimeLine)TimeControl).GetSizeOf(TimeSpan.FromDays(ndaysfills));
        
           // An exception thrown by the calendar or the time control anywhere in this block stops
           // the walk, and the strips already drawn stay on screen.
           try 
           {
               DateTime firstVisibleTime;
               try 
               {
                   // Stepping back to the previous working time widens the range, so a non-working
                   // period already in progress at the left edge is found; if the calendar throws,
                   // the range is opened to MinValue.
                   firstVisibleTime = Calendar.HasPreviousWorkingTime(TimeControl.FirstVisibleTime) ?
                       Calendar.PreviousWorkingTime(TimeControl.FirstVisibleTime) : TimeControl.FirstVisibleTime;
               }
               catch (Exception)
               {
                   firstVisibleTime = DateTime.MinValue;
               }
   
               DateTime lastVisibleTime;
               try 
               {
                   // The same widening at the right edge, falling back to MaxValue when the
                   // calendar throws.
                   lastVisibleTime = Calendar.HasNextWorkingTime(TimeControl.LastVisibleTime) ?
                       Calendar.NextWorkingTime(TimeControl.LastVisibleTime) : TimeControl.LastVisibleTime;
               }
               catch (Exception)
               {
                   lastVisibleTime = DateTime.MaxValue;
               }
               
               if (!Calendar.HasNextNonWorkingTime(firstVisibleTime))
                   return;
               DateTime start = Calendar.NextNonWorkingTime(firstVisibleTime);
               while (start < lastVisibleTime) 
               {
                    DateTime end;
                    // A non-working period with no later working time runs to the end of the
                    // visible range.
                    if (!Calendar.HasNextWorkingTime(start)) 
                    {
                        end = lastVisibleTime;
                    }
                    else 
                    {
                        end = Calendar.NextWorkingTime(start);
                    }
                    if (end>lastVisibleTime)
                        end = lastVisibleTime;
                    DateTimeInterval interval = new DateTimeInterval(start, end);
                    double psize = ((ITimeLine)TimeControl).GetSizeOf(interval.Duration);
                    // Strips narrower than MinStripSize are skipped; at 4 px per day with the
                    // default 20, a 2-day break is only 8 px wide and is not drawn.
                    if (psize >= minpixels) 
                    {
                        RectangleF r = TimeControl.GetIntervalBounds(interval);
                        // Only the horizontal extent comes from the time interval; the vertical
                        // extent is taken from the area being painted.
                        r.Y = rect.Y;
                        r.Height = rect.Height;
                        // Also drops strips narrower than one pixel and those outside the clip
                        // region.
                        if (r.Width >= 1f && g.IsVisible(r)) 
                        {
                            PaintNonWorkingTime(g, brush, interval, r);
                        }
                    }
                    // When zoomed out, the walk jumps ahead: with ndaysfills 4.75 and pfills 19 <
                    // 20, end moves to the working time before end + 4.75 days, so runs of small
                    // gaps are not visited one by one. At 40 px per day, ndaysfills is 0.475, no
                    // jump is made and every gap is visited.
                    if (ndaysfills >= 1 && pfills < minpixels)
                    {
                        end = Calendar.PreviousWorkingTime(end.AddDays(ndaysfills));
                    }
                    // The next search starts from end, which is either the working time after this
                    // strip or the jumped-ahead point.
                    if (!Calendar.HasNextNonWorkingTime(end))
                        return;
                    start = Calendar.NextNonWorkingTime(end);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Paints a nonworking time interval.
        /// </summary>
        /// <param name="g">The graphics context.</param>
        /// <param name="brush">The brush to be used to draw the nonworking
        /// interval.</param>
        /// <param name="interval">The time interval.</param>
        /// <param name="rect">The rectangle in which nonworking time
        /// is to be drawn.</param>
        protected virtual void PaintNonWorkingTime(Graphics g, Brush brush, DateTimeInterval interval, RectangleF rect)
        {
            // Paint disposes the brush once painting finishes, so an override must not keep a
            // reference to it.
            g.FillRectangle(brush, rect);
        }

        private void CalendarChanged(object sender, System.EventArgs e)
        {
            // Forwards any change inside the calendar as a grid change so the owner repaints.
            OnTimeGridChanged(EventArgs.Empty);
        }

   }
}
