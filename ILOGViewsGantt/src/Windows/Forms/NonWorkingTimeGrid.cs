/*
 * Paints the non-working periods of each day as solid or hatched rectangles on a time grid, using
 * working hours set per weekday. Each weekday has two table entries that are kept in step: the
 * working hours as assigned (reduced to time of day and merged) and the gaps between them, which
 * are recomputed on every set. Each appearance or hours change raises OnTimeGridChanged. Paint
 * builds the brush and aligns hatch patterns with the scrolled content.
 * PaintNonWorkingTimeIntervals then walks the days around the visible range, turns each day's gaps
 * into dated intervals, joins touching ones and fills their bounds through the overridable
 * PaintNonWorkingTime.
 */
namespace ILOG.Views.Gantt.Windows.Forms {
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using Design = System.Windows.Forms.Design;
    using HatchBrush = System.Drawing.Drawing2D.HatchBrush;
    using Char = System.Char;
    using DateTime = System.DateTime;
    using SolidBrush = System.Drawing.SolidBrush;
    using TimeSpan = System.TimeSpan;

    /// <summary>
    /// This class is obsolete, please use the <see cref="WorkingTimesGrid"/>
    /// class instead.
    /// </summary>
    /// 
    /// <topic region="all">
    /// <title>NonWorkingTimeGrid Class</title>
    /// <preliminary/>
    /// <threadsafety static="true" instance="false"/>
    /// <requirements>
    /// <namespace raw="System"/>
    /// <namespace raw="System.Drawing"/>
    /// <namespace raw="System.Drawing.Drawing2D"/>
    /// <namespace raw="ILOG.Views.Gantt.Windows.Forms"/>
    /// <assembly>ilog.views.gantt</assembly>
    /// </requirements>
    /// </topic>
    [Obsolete("This class is obsolete. Please use the WorkingTimesGrid class instead.")]
    public class NonWorkingTimeGrid : TimeGrid {
        /// <summary>
        /// When ForeColor is left at this default, Paint draws the solid brush with alpha 100
        /// instead of fully opaque.
        /// </summary>
        private static readonly Color DefaultNonWorkingTimeForeColor = SystemColors.ControlDark;
        private static readonly Color DefaultNonWorkingTimeBackColor = Color.Transparent;
        /// <summary>
        /// An empty array means no working time, so Saturday and Sunday default to being
        /// non-working for the whole day.
        /// </summary>
        private static readonly DateTimeInterval[] DefaultWeekEndWorkingHours = new DateTimeInterval[0];
        private static readonly DateTimeInterval[] DefaultDailyWorkingHours;

        /// <summary>
        /// DateTime.Today is read once, when the type is initialized. Its date part has no later
        /// effect, because only TimeOfDay and Duration of these intervals are ever used. The two
        /// intervals are 8:00–12:00 and 13:00–18:00, which give default gaps of 0:00–8:00,
        /// 12:00–13:00 and 18:00–24:00.
        /// </summary>
        static NonWorkingTimeGrid() {
            DefaultDailyWorkingHours = new DateTimeInterval[] {
                                    new DateTimeInterval(DateTime.Today + new TimeSpan(8,0,0), new TimeSpan(4,0,0)),
                                    new DateTimeInterval(DateTime.Today + new TimeSpan(13,0,0), new TimeSpan(5,0,0))
                                  };
        }

        private Color _foreColor = DefaultNonWorkingTimeForeColor;
        private Color _backColor = DefaultNonWorkingTimeBackColor;
        private bool _useHatch = false;
        private bool _paintOnlyWeekEnds = false;
        private HatchStyle _hatchStyle = HatchStyle.Percent25;
        /// <summary>
        /// Keyed by DayOfWeek, holding the array for that day as stored by the constructor or a
        /// setter.
        /// </summary>
        private Hashtable _workingHours = new Hashtable(7);
        /// <summary>
        /// Gaps derived from the matching _workingHours entry. Painting reads only this table, so
        /// every write to _workingHours must be followed by recomputing the entry here.
        /// </summary>
        private Hashtable _nonWorkingHours = new Hashtable(7);

        /// <summary>
        /// Constructs a NonWorkingTimeGrid object.
        /// </summary>
        public NonWorkingTimeGrid() {
            // The defaults are stored directly, not through the setters, so they keep the shared
            // static arrays by reference, which the ShouldSerialize methods compare against. These
            // seven entries must be filled before the gap table below is built, because the day
            // getters read them.
            _workingHours[DayOfWeek.Monday] = DefaultDailyWorkingHours;
            _workingHours[DayOfWeek.Tuesday] = DefaultDailyWorkingHours;
            _workingHours[DayOfWeek.Wednesday] = DefaultDailyWorkingHours;
            _workingHours[DayOfWeek.Thursday] = DefaultDailyWorkingHours;
            _workingHours[DayOfWeek.Friday] = DefaultDailyWorkingHours;
            _workingHours[DayOfWeek.Saturday] = DefaultWeekEndWorkingHours;
            _workingHours[DayOfWeek.Sunday] = DefaultWeekEndWorkingHours;
            // initialize the non working time table
            _nonWorkingHours[DayOfWeek.Monday] = ComputeNonWorkingHours(MondayWorkingHours);
            _nonWorkingHours[DayOfWeek.Tuesday] = ComputeNonWorkingHours(TuesdayWorkingHours);
            _nonWorkingHours[DayOfWeek.Wednesday] = ComputeNonWorkingHours(WednesdayWorkingHours);
            _nonWorkingHours[DayOfWeek.Thursday] = ComputeNonWorkingHours(ThursdayWorkingHours);
            _nonWorkingHours[DayOfWeek.Friday] = ComputeNonWorkingHours(FridayWorkingHours);
            _nonWorkingHours[DayOfWeek.Saturday] = ComputeNonWorkingHours(SaturdayWorkingHours);
            _nonWorkingHours[DayOfWeek.Sunday] = ComputeNonWorkingHours(SundayWorkingHours);

        }

        /// <summary>
        /// Gets or sets the flag indicating to only paint week ends.
        /// </summary>
        [
        DefaultValue(false),
        Description("Indicates whether to paint only the week-ends."),
        Localizable(true),
        Category("Appearance")
        ]
        public bool PaintOnlyWeekEnds {
            get {
                return _paintOnlyWeekEnds;
            }
            set {
                // Assigning the current value again raises no change event; the same pattern
                // applies to the other appearance properties.
                if (_paintOnlyWeekEnds != value) {
                    _paintOnlyWeekEnds = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the hatch style of the non working time grid.
        /// </summary>
        [DefaultValue(HatchStyle.Percent25),
        Localizable(true),
        Description("The hatch style for the nonworking time areas."),
        Category("Appearance")
        ]
        public HatchStyle HatchStyle {
            get {
                return _hatchStyle;
            }
            set {
                if (value != _hatchStyle) {
                    _hatchStyle = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the flag indicating to use a hatch to draw the non working time grid.
        /// </summary>
        [
        DefaultValue(false),
        Localizable(true),
        Description("Indicates whether to paint nonworking time area using a hatch brush."),
        Category("Appearance")
        ]
        public bool UseHatch {
            get {
                return _useHatch;
            }
            set {
                if (_useHatch != value) {
                    _useHatch = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color used to paint the non working time grid.
        /// </summary>
        [
        Localizable(true),
        Description("The foreground color of nonworking time areas."),
        Category("Appearance")
        ]
        public Color ForeColor {
            get {
                return _foreColor;
            }
            set {
                if (_foreColor != value) {
                    _foreColor = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Follows the System.ComponentModel ShouldSerialize/Reset naming pattern used by the
        /// designer. Paint also calls it to decide whether to soften the color.
        /// </summary>
        private bool ShouldSerializeForeColor() {
            return ForeColor != DefaultNonWorkingTimeForeColor;
        }

        private void ResetForeColor() {
            ForeColor = DefaultNonWorkingTimeForeColor;
        }

        /// <summary>
        /// Gets or sets the color used to fill the non working time grid.
        /// </summary>
        [
        Description("The background color of nonworking time areas."),
        Localizable(true),
        Category("Appearance")
        ]
        public Color BackColor {
            get {
                return _backColor;
            }
            set {
                if (_backColor != value) {
                    _backColor = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        private bool ShouldSerializeBackColor() {
            return BackColor != DefaultNonWorkingTimeBackColor;
        }

        private void ResetBackColor() {
            BackColor = DefaultNonWorkingTimeBackColor;
        }

        /// <summary>
        /// Gets or set the hours working for monday.
        /// </summary>
        [
        Category("WorkingHours"),
        Description("The working hours for Mondays.")
        ]
        public DateTimeInterval[] MondayWorkingHours {
            get {
                return (DateTimeInterval[])_workingHours[DayOfWeek.Monday];
            }
            // A null value restores the weekday default. Any other value is reduced to time of day
            // and merged, so the getter can return a shorter, reordered array than the one
            // assigned. Unlike the appearance properties, this setter raises OnTimeGridChanged on
            // every assignment.
            set {
                if (value == null) {
                    value = DefaultDailyWorkingHours;
                } else {
                    value = CompactWorkingHours(value);
                }
                _workingHours[DayOfWeek.Monday] = value;
                _nonWorkingHours[DayOfWeek.Monday] = ComputeNonWorkingHours(value);
                OnTimeGridChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// This is a reference comparison. Any non-null assignment goes through
        /// CompactWorkingHours, which allocates a new array, so this returns true even when the
        /// contents match the default. It returns false only after null is assigned or after a
        /// reset.
        /// </summary>
        private bool ShouldSerializeMondayWorkingHours() {
            return MondayWorkingHours != DefaultDailyWorkingHours;
        }
        private void ResetMondayWorkingHours() {
            MondayWorkingHours = DefaultDailyWorkingHours;
        }

        /// <summary>
        /// Gets or set the hours working for Tuesday.
        /// </summary>
        [
        Category("WorkingHours"),
        Description("The working hours for Tuesdays.")
        ]
        public DateTimeInterval[] TuesdayWorkingHours {
            get {
                return (DateTimeInterval[])_workingHours[DayOfWeek.Tuesday];
            }
            set {
                if (value == null) {
                    value = DefaultDailyWorkingHours;
                } else {
                    value = CompactWorkingHours(value);
                }
                _workingHours[DayOfWeek.Tuesday] = value;
                _nonWorkingHours[DayOfWeek.Tuesday] = ComputeNonWorkingHours(value);
                OnTimeGridChanged(EventArgs.Empty);
            }
        }

        private bool ShouldSerializeTuesdayWorkingHours() {
            return TuesdayWorkingHours != DefaultDailyWorkingHours;
        }
        private void ResetTuesdayWorkingHours() {
            TuesdayWorkingHours = DefaultDailyWorkingHours;
        }

        /// <summary>
        /// Gets or set the hours working for Wednesday.
        /// </summary>
        [
        Category("WorkingHours"),
        Description("The working hours for Wednesdays.")
        ]
        public DateTimeInterval[] WednesdayWorkingHours {
            get {
                return (DateTimeInterval[])_workingHours[DayOfWeek.Wednesday];
            }
            set {
                if (value == null) {
                    value = DefaultDailyWorkingHours;
                } else {
                    value = CompactWorkingHours(value);
                }
                _workingHours[DayOfWeek.Wednesday] = value;
                _nonWorkingHours[DayOfWeek.Wednesday] = ComputeNonWorkingHours(value);
                OnTimeGridChanged(EventArgs.Empty);
            }
        }

        private bool ShouldSerializeWednesdayWorkingHours() {
            return WednesdayWorkingHours != DefaultDailyWorkingHours;
        }
        private void ResetWednesdayWorkingHours() {
            WednesdayWorkingHours = DefaultDailyWorkingHours;
        }

        /// <summary>
        /// Gets or set the hours working for Thursday.
        /// </summary>
        [
        Category("WorkingHours"),
        Description("The working hours for Thursdays.")
        ]
        public DateTimeInterval[] ThursdayWorkingHours {
            get {
                return (DateTimeInterval[])_workingHours[DayOfWeek.Thursday];
            }
            set {
                if (value == null) {
                    value = DefaultDailyWorkingHours;
                } else {
                    value = CompactWorkingHours(value);
                }
                _workingHours[DayOfWeek.Thursday] = value;
                _nonWorkingHours[DayOfWeek.Thursday] = ComputeNonWorkingHours(value);
                OnTimeGridChanged(EventArgs.Empty);
            }
        }

        private bool ShouldSerializeThursdayWorkingHours() {
            return ThursdayWorkingHours != DefaultDailyWorkingHours;
        }
        private void ResetThursdayWorkingHours() {
            ThursdayWorkingHours = DefaultDailyWorkingHours;
        }

        /// <summary>
        /// Gets or set the hours working for Friday.
        /// </summary>
        [
        Category("WorkingHours"),
        Description("The working hours for Fridays.")
        ]
        public DateTimeInterval[] FridayWorkingHours {
            get {
                return (DateTimeInterval[])_workingHours[DayOfWeek.Friday];
            }
            set {
                if (value == null) {
                    value = DefaultDailyWorkingHours;
                } else {
                    value = CompactWorkingHours(value);
                }
                _workingHours[DayOfWeek.Friday] = value;
                _nonWorkingHours[DayOfWeek.Friday] = ComputeNonWorkingHours(value);
                OnTimeGridChanged(EventArgs.Empty);
            }
        }

        private bool ShouldSerializeFridayWorkingHours() {
            return FridayWorkingHours != DefaultDailyWorkingHours;
        }
        private void ResetFridayWorkingHours() {
            FridayWorkingHours = DefaultDailyWorkingHours;
        }

        /// <summary>
        /// Gets or set the hours working for Satuday.
        /// </summary>
        [
        Category("WorkingHours"),
        Description("The working hours for Saturdays.")
        ]
        public DateTimeInterval[] SaturdayWorkingHours {
            get {
                return (DateTimeInterval[])_workingHours[DayOfWeek.Saturday];
            }
            // For weekend days, null falls back to the empty array, so the whole day becomes
            // non-working again.
            set {
                if (value == null) {
                    value = DefaultWeekEndWorkingHours;
                } else {
                    value = CompactWorkingHours(value);
                }
                _workingHours[DayOfWeek.Saturday] = value;
                _nonWorkingHours[DayOfWeek.Saturday] = ComputeNonWorkingHours(value);
                OnTimeGridChanged(EventArgs.Empty);
            }
        }

        private bool ShouldSerializeSaturdayWorkingHours() {
            return SaturdayWorkingHours != DefaultWeekEndWorkingHours;
        }
        private void ResetSaturdayWorkingHours() {
            SaturdayWorkingHours = DefaultWeekEndWorkingHours;
        }

        /// <summary>
        /// Gets or set the hours working for Sunday.
        /// </summary>
        [
        Category("WorkingHours"),
        Description("The working hours for Sundays.")
        ]
        public DateTimeInterval[] SundayWorkingHours {
            get {
                return (DateTimeInterval[])_workingHours[DayOfWeek.Sunday];
            }
            set {
                if (value == null) {
                    value = DefaultWeekEndWorkingHours;
                } else {
                    value = CompactWorkingHours(value);
                }
                _workingHours[DayOfWeek.Sunday] = value;
                _nonWorkingHours[DayOfWeek.Sunday] = ComputeNonWorkingHours(value);
                OnTimeGridChanged(EventArgs.Empty);
            }
        }

        private bool ShouldSerializeSundayWorkingHours() {
            return SundayWorkingHours != DefaultWeekEndWorkingHours;
        }
        private void ResetSundayWorkingHours() {
            SundayWorkingHours = DefaultWeekEndWorkingHours;
        }

        /// <summary>
        /// Keeps only the time of day of each interval, placed on today's date; for example,
        /// 9:00–11:00 on any date becomes today 9:00–11:00. The result is then merged by
        /// CompactWorkingTimes.
        /// </summary>
        private DateTimeInterval[] CompactWorkingHours(ICollection intervals) {
            DateTimeInterval[] ret = new DateTimeInterval[intervals.Count];
            int i = 0;
            foreach (DateTimeInterval interval in intervals) {
                ret[i++] = new DateTimeInterval(DateTime.Today + interval.Start.TimeOfDay, DateTime.Today + interval.End.TimeOfDay);
            }
            return CompactWorkingTimes(ret);
        }

        /// <summary>
        /// Builds a list sorted by start time with no overlapping entries, and inserts each
        /// incoming interval into it one at a time.
        /// </summary>
        private DateTimeInterval[] CompactWorkingTimes(ICollection intervals) {
            if (intervals.Count == 0) {
                return new DateTimeInterval[0];
            }
            SortedList list = new SortedList();
            foreach (DateTimeInterval interval in intervals) {
                if (list.Count == 0) {
                    list.Add(interval.Start, interval);
                } else {
                    // compute the sublist to compact
                    bool intersectStart = false;
                    bool intersectEnd = false;
                    int first = -1, last = -1;
                    // The scan finds two entries. first is the first entry that starts at or after
                    // the new start, or that contains the new start. last is the first entry, from
                    // first onward, that starts at or after the new end, or that contains the new
                    // end.
                    for (int i = 0; i < list.Count; i++) {
                        DateTimeInterval ti = (DateTimeInterval)list.GetByIndex(i);
                        if (first == -1) {
                            if (interval.Start <= ti.Start) {
                                intersectStart = false;
                                first = i;
                            } else if (interval.Start < ti.End) {
                                intersectStart = true;
                                first = i;
                            }
                        }
                        if (first != -1) {
                            // first has been set
                            if (interval.End <= ti.Start) {
                                intersectEnd = false;
                                last = i;
                                break;
                            } else if (interval.End < ti.End) {
                                intersectEnd = true;
                                last = i;
                                break;
                            }
                        }
                    }
                    // The new interval lies entirely in a gap before entry first, or after every
                    // entry when both indices stay -1, so it is inserted as is. The comparisons
                    // against End are strict, so touching intervals such as 8–12 and then 12–14
                    // also land here and stay separate.
                    if ((first == last) && !intersectStart && !intersectEnd) {
                        list.Add(interval.Start, interval);
                    } else {
                        // The new end is past every entry, so the merge covers everything up to
                        // the final entry.
                        if (last == -1) {
                            last = list.Count;
                        }
                        // When the end does not intersect, entry last starts after the new end and
                        // must survive, so the merge stops one entry earlier.
                        if (!intersectEnd) {
                            --last;
                        }
                        // For example, with {8–12, 13–18} and a new interval 11–14: first=0 with
                        // intersectStart, and last=1 with intersectEnd. The merge is 8–18, and
                        // both old entries are replaced by it.
                        DateTimeInterval merge = new DateTimeInterval((intersectStart ? ((DateTimeInterval)list.GetByIndex(first)).Start : interval.Start), (intersectEnd ? ((DateTimeInterval)list.GetByIndex(last)).End : interval.End));

                        // Removing from the highest index down keeps the lower indices valid
                        // during removal.
                        for (int i = last; i >= first; i--) {
                            list.RemoveAt(i);
                        }
                        list.Add(merge.Start, merge);
                    }
                }
            }
            DateTimeInterval[] ret = new DateTimeInterval[list.Count];
            list.GetValueList().CopyTo(ret, 0);
            return ret;
        }

        /// <summary>
        /// Expects its input already ordered by start, as PaintNonWorkingTimeIntervals produces it.
        /// Each interval is folded into the previous one when they touch or overlap. For example,
        /// Fri 18:00–Sat 0:00 followed by Sat 0:00–Sun 0:00 becomes a single interval, Fri
        /// 18:00–Sun 0:00.
        /// </summary>
        private DateTimeInterval[] CompactContinuousWorkingTimes(ICollection intervals) {
            if (intervals.Count == 0) {
                return new DateTimeInterval[0];
            }

            ArrayList list = new ArrayList(intervals.Count);
            DateTimeInterval previous = DateTimeInterval.Empty;

            foreach (DateTimeInterval interval in intervals) {
                if (list.Count == 0) {
                    list.Add(interval);
                } else {
                    if (previous.End >= interval.Start) {
                        // An interval that lies wholly inside the previous one adds nothing and is
                        // dropped.
                        if (interval.End > previous.End) {
                            previous.Duration = interval.End - previous.Start;
                            // The widened interval is written back into the last slot so that the
                            // list holds the new duration.
                            list[list.Count - 1] = previous;
                        }
                    } else {
                        list.Add(interval);
                    }
                }
                // previous always mirrors the last stored interval, which the next iteration
                // compares against.
                previous = (DateTimeInterval)list[list.Count - 1];
            }
            return (DateTimeInterval[])list.ToArray(typeof(DateTimeInterval));
        }

        /// <summary>
        /// Computes the interval where there is no working time.
        /// The result is specified as hours from midnight and does not contain any date.
        /// </summary>
        /// <param name="intervals">A range of intervals representing the daily time for a day, a day being represented by hours</param>
        private DateTimeInterval[] ComputeNonWorkingHours(DateTimeInterval[] intervals) {
            // With no working hours, the single gap runs from midnight to the next midnight.
            if (intervals.Length == 0) {
                return new DateTimeInterval[] { new DateTimeInterval(DateTime.Today, DateTime.Today.AddDays(1)) };
            } else {
                ArrayList timesList = new ArrayList();
                // Relies on sorted, non-overlapping input, which the setters ensure by compacting
                // and the defaults satisfy. A first interval starting at 0:00 produces a
                // zero-length gap at midnight.
                DateTime lastEnd = DateTime.Today;
                foreach (DateTimeInterval interval in intervals) {
                    timesList.Add(new DateTimeInterval(lastEnd, DateTime.Today + interval.Start.TimeOfDay));
                    lastEnd = DateTime.Today + interval.End.TimeOfDay;
                }
                // The closing gap runs from the last end to the following midnight, so its
                // Duration reaches 24:00.
                timesList.Add(new DateTimeInterval(lastEnd, DateTime.Today.AddDays(1)));
                return (DateTimeInterval[])timesList.ToArray(typeof(DateTimeInterval));
            }
        }

        #region Rendering

        /// <summary>
        /// Implements <see cref="ILOG.Views.Gantt.Windows.Forms.TimeGrid.Paint"/>.
        /// </summary>
        protected internal override void Paint(Graphics g, RectangleF rect) {
            // A customized ForeColor is used as is; the default one is drawn at alpha 100. The
            // hatch brush always uses the unmodified fore and back colors.
            Color color = ShouldSerializeForeColor() ? _foreColor : Color.FromArgb(100, _foreColor);

            Brush brush = _useHatch ?
            // Windows considers the origin of one hatch pattern to be at the
            // upper-left corner of the control window. Setting the rendering
            // origin to do the adjustment.
            (Brush)new HatchBrush(_hatchStyle, _foreColor, _backColor) : new SolidBrush(color);

            // Saved here so that the finally block can restore it after hatch alignment changes
            // it.
            Point renderingOrigin = g.RenderingOrigin;

            if (brush is HatchBrush) {
                // GDI+ hatch patterns repeat every 8 pixels. Offsetting the origin by the
                // reference date's pixel position and by the vertical scroll offset, both taken
                // modulo 8, makes the pattern move with the content instead of staying fixed to
                // the window.
                int left = (int)(Math.Floor(TimeControl.GetLocation(TimeControl.ReferenceDate)) % 8);
                int top = (-TimeControl.VerticalOffset) % 8;
                g.RenderingOrigin = new Point(left, top);
            }
            // An InvalidOperationException while painting is swallowed and leaves the area
            // unpainted. The brush is disposed and the origin restored in every case.
            try {
                PaintNonWorkingTimeIntervals(g, brush, rect);
            } catch (InvalidOperationException){
            } finally {
                brush.Dispose();
                g.RenderingOrigin = renderingOrigin;
            }
        }

        /// <summary>
        /// Paints the non working time intervals in the non working time grid.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/></param> object used to paint.
        /// <param name="brush">The <see cref="Brush"/></param> used to paint.
        private void PaintNonWorkingTimeIntervals(Graphics g, Brush brush, RectangleF rect) {
            // size of 1 day
            float pWidthAday = (float)((ITimeLine)TimeControl).GetSizeOf(TimeSpan.FromDays(1));

            // Below 10 pixels per day, nothing is painted at all.
            if (pWidthAday < 10) {
                // the day is not visible enough
                return;
            }

            try {
                // Sampling starts two days before the first visible time and ends two days after
                // the last, so periods that begin or end just outside the view are still built and
                // merged before their bounds are taken.
                DateTime firstDate = TimeUtil.AddTimeUnit(TimeControl.FirstVisibleTime, TimeUnit.Day, -2);
                DateTime lastDate = TimeUtil.AddTimeUnit(TimeControl.LastVisibleTime, TimeUnit.Day, 2);
                ITimeSampler sampler = new DefaultTimeSampler(firstDate, lastDate, TimeUnit.Day);
                // compute the non working periods
                ArrayList timeList = new ArrayList();
                foreach (DateTime time in sampler) {
                    // Weekdays are skipped when PaintOnlyWeekEnds is set or when a day is narrower
                    // than 100 pixels. For example, at 60 pixels per day only Saturday and Sunday
                    // periods are painted, while at 150 pixels per day every day is.
                    if ((PaintOnlyWeekEnds || (pWidthAday < 4 * 25)) &&
                        time.DayOfWeek != DayOfWeek.Saturday &&
                        time.DayOfWeek != DayOfWeek.Sunday) {
                        continue;
                    }
                    DateTimeInterval[] toPaint = (DateTimeInterval[])_nonWorkingHours[time.DayOfWeek];
                    if (toPaint == null) continue;
                    foreach (DateTimeInterval interval in toPaint) {
                        // Each stored gap is moved onto the sampled day's date using its time of
                        // day and duration. firstDate and lastDate are reused here as temporaries
                        // after the sampler has been created from them.
                        firstDate = time.Date + interval.Start.TimeOfDay;
                        lastDate = firstDate + interval.Duration;
                        timeList.Add(new DateTimeInterval(firstDate, lastDate));
                    }
                }
                // Joins gaps that meet at midnight, so an evening, a weekend and the next early
                // morning become one rectangle.
                DateTimeInterval[] nonWorkingTimes = CompactContinuousWorkingTimes(timeList);
                // paint the non working periods

                foreach (DateTimeInterval nonWorkingTime in nonWorkingTimes) {

                    RectangleF nonWorkingBounds = TimeControl.GetIntervalBounds(nonWorkingTime);

                    // Only the horizontal extent comes from the time control; the vertical span
                    // always fills the area being painted.
                    nonWorkingBounds.Y = rect.Y;
                    nonWorkingBounds.Height = rect.Height;

                    // Periods narrower than 10 pixels, or lying outside the clip region, are
                    // skipped.
                    if (nonWorkingBounds.Width >= 10 && g.IsVisible(nonWorkingBounds)) {
                        PaintNonWorkingTime(g, brush, nonWorkingTime, nonWorkingBounds);
                    }
                }
            } catch(InvalidOperationException){}
        }

        /// <summary>
        /// Paints the non working time interval.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/></param> object used to paint.
        /// <param name="brush">The <see cref="Brush"/></param> used to paint.
        /// <param name="interval">The interval to paint</param>
        /// <param name="rect">The rect into which the intervval must be painted.</param>
        protected virtual void PaintNonWorkingTime(Graphics g, Brush brush, DateTimeInterval interval, RectangleF rect) {
            // The default fill; a subclass can override this to draw each period differently while
            // keeping the interval computation.
            g.FillRectangle(brush, rect);
        }
        #endregion Rendering
    }
}
