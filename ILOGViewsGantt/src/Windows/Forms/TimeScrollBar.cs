/*
 * Ties a horizontal scrollbar to a time-scrollable view by mapping the bar's integer range
 * 0..MaxScrollBarValue onto a time span. That span is the time range widened by TimeMargin units
 * on each side, then stretched so it always contains the view's visible window. Events from the
 * scrollable or the range rerun UpdateIntervalWithMargin and then UpdateValues, which rebuild
 * Minimum, Maximum, LargeChange, SmallChange and Value under the _updating guard. User scrolling
 * flows the other way: OnScroll handles arrow and page steps in time units through DoScroll, and
 * OnValueChanged turns thumb moves back into a first visible time. The nested ToolTipWindow is one
 * shared borderless form that shows the first visible time while the thumb moves.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

using ILOG.Views;
using ILOG.Views.Internal;
using ILOG.Views.Internal.Drawing;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// Displays an horizontal scrollbar that allows to scroll over a period of time.
    /// </summary>
    [System.ComponentModel.Description("Displays an horizontal scrollbar that allows to scroll over a period of time.")]
    [DefaultProperty("TimeScrollable")]
    [Designer("ILOG.Views.Gantt.Windows.Forms.Design.TimeScrollBarDesigner")]
    [SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
    public class TimeScrollBar : HScrollBar
    {
        /// <summary>
        /// Upper bound of the integer scroll range; UpdateValues sets Maximum to it, and every
        /// value-to-time mapping scales by Maximum - Minimum.
        /// </summary>
        private static readonly int MaxScrollBarValue = 214748364;
        /// <summary>
        /// Default number of scrollable units added before MinimumTime and after MaximumTime when
        /// _interval is built.
        /// </summary>
        private const int DefaultTimeMargin = 50;
        /// <summary>
        /// Zero makes GetSmallIncrement derive the arrow step from the visible width instead.
        /// </summary>
        private const int DefaultSmallIncrement = 0;
        #region Data
        /// <summary>
        /// Time span the scroll range covers: TimeBounds widened by TimeMargin on both sides,
        /// rebuilt by UpdateIntervalWithMargin.
        /// </summary>
        private DateTimeInterval _interval = DateTimeInterval.Empty;
        private ITimeScrollable _timeScrollable;
        private ITimeRange _timeRange;
        private int _timeMargin = TimeScrollBar.DefaultTimeMargin;
        private int _smallIncrement = TimeScrollBar.DefaultSmallIncrement;
        private bool _instantScrolling = true;
        private bool _showTooltip = true;
        private string _dateFormat = "D";
        /// <summary>
        /// True when _timeRange is the internal TimeRange created for a null assignment; it decides
        /// which properties the designer serializes.
        /// </summary>
        private bool _defaultTimeRange = false;
        #region Private

        /// <summary>
        /// Set while the code itself writes scrollbar values, so that OnValueChanged does not turn
        /// them back into a time change.
        /// </summary>
        private bool _updating = false;
        /// <summary>
        /// Set during arrow and page scrolling, where DoScroll has already moved the time; cleared
        /// at EndScroll.
        /// </summary>
        private bool _arrowScrolling = false;
        /// <summary>
        /// Adjusting state saved when a drag starts and restored on EndScroll.
        /// </summary>
        private bool _oldAdjusting = false;
        /// <summary>
        /// First visible time kept locally while the thumb moves when InstantTimeScrolling is off;
        /// it is pushed to the scrollable on EndScroll.
        /// </summary>
        private DateTime _firstVisibleTime;
        #endregion
        #endregion
        #region CTOR
        public TimeScrollBar()
            : this(null)
        {
        }
        public TimeScrollBar(ITimeScrollable timeScrollable)
            : base()
        {
            // TimeRange must be set before TimeScrollable, because the TimeScrollable setter
            // recomputes the interval and that reads the range's times; null installs an internal
            // TimeRange.
            TimeRange = null;
            TimeScrollable = timeScrollable;
        }
        #endregion
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // Unhooks from every event source so that neither the scrollable nor the range keeps
            // calling into a disposed control.
            if (disposing)
            {
                if (_timeScrollable is IComponent)
                    ((IComponent)_timeScrollable).Disposed -= new EventHandler(DetachTimeScrollable);
                if (_timeScrollable != null)
                {
                    _timeScrollable.TimeLineChanged -= new TimeLineChangeEventHandler(TimeScrollableChanged);
                    _timeScrollable.VisibleWidthChanged -= new EventHandler(TimeScrollableSizeChanged);
                    _timeScrollable = null;
                }

                if (_timeRange is IComponent)
                    ((IComponent)_timeRange).Disposed -= new EventHandler(DetachTimeRange);
                if (_timeRange != null)
                {
                    _timeRange.TimeRangeChanged -= new TimeRangeChangeEventHandler(TimeRangeChanged);
                    _timeRange = new TimeRange();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// The object to scroll in time accordingly to the scrollbar.
        /// </summary>
        [Description("The object to scroll in time accordingly to the scrollbar.")]
        [DefaultValue(null)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Data")]
        public ITimeScrollable TimeScrollable
        {
            get { return _timeScrollable; }
            set
            {
                // Assigning the same instance does nothing; otherwise the handlers move from the
                // old object to the new one before the values are recomputed.
                if (_timeScrollable != value)
                {
                    if (_timeScrollable is IComponent)
                        ((IComponent)_timeScrollable).Disposed -=
                            new EventHandler(DetachTimeScrollable);
                    if (_timeScrollable != null)
                    {
                        _timeScrollable.TimeLineChanged -=
                            new TimeLineChangeEventHandler(TimeScrollableChanged);
                        _timeScrollable.VisibleWidthChanged -=
                            new EventHandler(TimeScrollableSizeChanged);
                    }
                    _timeScrollable = value;
                    // When the scrollable is a component, its disposal sets this property back to
                    // null through DetachTimeScrollable.
                    if (_timeScrollable is IComponent)
                        ((IComponent)_timeScrollable).Disposed +=
                            new EventHandler(DetachTimeScrollable);
                    if (_timeScrollable != null)
                    {
                        _timeScrollable.TimeLineChanged +=
                            new TimeLineChangeEventHandler(TimeScrollableChanged);
                        _timeScrollable.VisibleWidthChanged +=
                            new EventHandler(TimeScrollableSizeChanged);
                    }
                    OnTimeScrollableChanged();
                }
            }
        }
        private void DetachTimeScrollable(object sender, EventArgs e)
        {
            TimeScrollable = null;
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITimeRange TimeRange
        {
            get { return _timeRange; }
            set
            {
                // The first assignment, from the constructor, always passes because the current
                // range is null; a later null assignment also passes and replaces the range with a
                // fresh internal TimeRange.
                if ((_timeRange == null) || (_timeRange != value))
                {
                    if (_timeRange is IComponent)
                        ((IComponent)_timeRange).Disposed -=
                            new EventHandler(DetachTimeRange);
                    if (_timeRange != null)
                    {
                        _timeRange.TimeRangeChanged -=
                            new TimeRangeChangeEventHandler(TimeRangeChanged);
                    }
                    // Records whether the range is internal, which decides between serializing
                    // TimeRange and serializing MinimumTime and MaximumTime.
                    _defaultTimeRange = (value == null);
                    _timeRange = (value != null) ? value : new TimeRange();

                    if (_timeRange is IComponent)
                        ((IComponent)_timeRange).Disposed +=
                            new EventHandler(DetachTimeRange);
                    // No null check is needed here, because _timeRange was just made non-null.
                    _timeRange.TimeRangeChanged +=
                        new TimeRangeChangeEventHandler(TimeRangeChanged);
                    OnTimeRangeChanged();
                }
            }
        }
        private void DetachTimeRange(object sender, EventArgs e)
        {
            TimeRange = null;
        }
        /// <summary>
        /// Only an externally supplied range is serialized by the designer.
        /// </summary>
        private bool ShouldSerializeTimeRange()
        {
            return !_defaultTimeRange;
        }
        /// <summary>
        /// The margin in pixels added to the interval of the time range.
        /// </summary>
        [Description("The margin in pixels added to the interval of the time range.")]
        [Category("Behavior")]
        [DefaultValue(TimeScrollBar.DefaultTimeMargin)]
        [RefreshProperties(RefreshProperties.All)]
        [Localizable(true)]
        public int TimeMargin
        {
            get { return _timeMargin; }
            set
            {
                // This checks the incoming value.
                if (value < 0)
                    throw new ArgumentOutOfRangeException(
                        "value",
                        "Cannot set a negative margin !");
                // An equal value skips the interval recomputation.
                if (_timeMargin != value)
                {
                    _timeMargin = value;
                    OnTimeMarginChanged();
                }
            }
        }
        /// <summary>
        /// The number of pixels added or removed to the current scrollbar value
        /// when the arrows are pressed.
        /// </summary>
        [Description("The number of pixels added or removed to the current scrollbar value "+
        "when the arrows are pressed.")]
        [Category("Behavior")]
        [DefaultValue(TimeScrollBar.DefaultSmallIncrement)]
        [Localizable(true)]
        public int SmallIncrement
        {
            get { return _smallIncrement; }
            set
            {
                // This checks the incoming value.
                if (value < 0)
                    throw new ArgumentOutOfRangeException(
                        "value",
                        "Cannot set a negative increment !");
                _smallIncrement = value;
            }
        }
        /// <summary>
        /// Arrow step in scrollable units: SmallIncrement when it is non-zero, otherwise a tenth of
        /// the visible width with a floor of 1. For example, VisibleWidth 250 gives 25 and
        /// VisibleWidth 5 gives 1. Returns 0 when there is no scrollable.
        /// </summary>
        private int GetSmallIncrement()
        {
            if (_smallIncrement != 0)
                return _smallIncrement;
            else
            {
                if (_timeScrollable == null)
                    return 0;
                return Math.Max(1, _timeScrollable.VisibleWidth / 10);
            }
        }
        /// <summary>
        /// The minimum time for the thumb.
        /// </summary>
        [Description("The minimum time for the thumb.")]
        [Category("Behavior")]
        public DateTime MinimumTime
        {
            // Reads and writes go straight to the current range, so recomputation depends on that
            // range raising TimeRangeChanged.
            get { return _timeRange.StartTime; }
            set { _timeRange.StartTime = value; }
        }
        private bool ShouldSerializeMinimumTime()
        {
            // Written only for the internal range, and only when its start differs from the
            // TimeRange default start.
            return _defaultTimeRange && ILOG.Views.Gantt.TimeRange.DefaultStartTime != MinimumTime;
        }
        /// <summary>
        /// The maximum time for the thumb.
        /// </summary>
        [Description("The maximum time for the thumb.")]
        [Category("Behavior")]
        public DateTime MaximumTime
        {
            get { return _timeRange.EndTime; }
            set { _timeRange.EndTime = value; }
        }
        private bool ShouldSerializeMaximumTime()
        {
            return _defaultTimeRange && ILOG.Views.Gantt.TimeRange.DefaultEndTime != MaximumTime;
        }
        [Browsable(false)]
        public DateTimeInterval TimeBounds
        {
            get { return _timeRange.TimeInterval; }
            set { _timeRange.TimeInterval = value; }
        }
        private bool ShouldSerializeTimeBounds()
        {
            // TimeBounds is never serialized, since it covers the same data as MinimumTime and
            // MaximumTime.
            return false;
        }
        /// <summary>
        /// Indicates whether the scrolling occurs every time the user moves
        /// the thumb or only when the thumb is released.
        /// </summary>
        [Description("Indicates whether the scrolling occurs every time the user moves the thumb or only when the thumb is released.")]
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool InstantTimeScrolling
        {
            // Read by FirstVisibleTime and OnScroll to choose between moving the view on every
            // step and moving it only at EndScroll.
            get { return _instantScrolling; }
            set { _instantScrolling = value; }
        }
        /// <summary>
        /// Indicates whether a tooltip will be displayed when moving the thumb.
        /// </summary>
        [Description("Indicates whether a tooltip will be displayed when moving the thumb.")]
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool ShowToolTip
        {
            get { return _showTooltip; }
            set { _showTooltip = value; }
        }
        /// <summary>
        /// The date format for the tooltip.
        /// </summary>
        [Description("The date format for the tooltip.")]
        [Category("Appearance")]
        [DefaultValue("D")]
        public string DateFormat
        {
            get { return _dateFormat; }
            set { _dateFormat = value; }
        }
        #region HScrollbar
        // ScrollBar has those properties protected, should appear even in
        // the designer property grid.
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected new int Minimum
        {
            // Redeclared with new as protected, so code holding a TimeScrollBar reference sees
            // only the time-based properties; through a ScrollBar reference the base members stay
            // public.
            get { return base.Minimum; }
            set { base.Minimum = value; }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected new int Maximum
        {
            get { return base.Maximum; }
            set { base.Maximum = value; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected new int Value
        {
            get { return base.Value; }
            set { base.Value = value; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected new int SmallChange
        {
            get { return base.SmallChange; }
            set { base.SmallChange = value; }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected new int LargeChange
        {
            get { return base.LargeChange; }
            set { base.LargeChange = value; }
        }
        #endregion
        #endregion
        #region Private methods
        #region Updating

        /// <summary>
        /// Each of these three handlers only forwards to an overridable On... method.
        /// </summary>
        private void TimeRangeChanged(object sender, TimeRangeChangeEventArgs e)
        {
            OnTimeRangeChanged();
        }
        private void TimeScrollableChanged(object sender, TimeLineChangeEventArgs e)
        {
            OnTimeScrollableChanged();
        }
        private void TimeScrollableSizeChanged(object sender, EventArgs e)
        {
            OnTimeScrollableChanged();
        }
        /// <summary>
        /// Overrides should keep this order: the interval must be current before UpdateValues maps
        /// times to scroll values.
        /// </summary>
        protected virtual void OnTimeScrollableChanged()
        {
            UpdateIntervalWithMargin();
            UpdateValues();
        }
        protected virtual void OnTimeRangeChanged()
        {
            UpdateIntervalWithMargin();
            UpdateValues();
        }
        protected virtual void OnTimeMarginChanged()
        {
            UpdateIntervalWithMargin();
            UpdateValues();
        }
        /// <summary>
        /// Returns whether _interval changed. Without a scrollable there is no unit conversion, so
        /// the raw range is used. Otherwise each end moves outward by TimeMargin units; with a
        /// margin of 50, the start becomes 50 units before MinimumTime.
        /// </summary>
        private bool UpdateIntervalWithMargin()
        {
            if (_timeScrollable == null)
            {
                _interval = TimeBounds;
                return true;
            }
            DateTime start = _timeScrollable.GetTime(this.MinimumTime, -this.TimeMargin);
            DateTime end = _timeScrollable.GetTime(this.MaximumTime, this.TimeMargin);
            if ((_interval.Start != start) || (_interval.End != end))
            {
                _interval = new DateTimeInterval(start, end);
                return true;
            }
            return false;
        }
        #endregion
        #region Tooltip
        /// <summary>
        /// Formats with DateFormat in the current culture; the default "D" is the standard long
        /// date pattern.
        /// </summary>
        protected virtual string GetTooltipText(DateTime time)
        {
            return time.ToString(
                DateFormat,
                CultureInfo.CurrentCulture);
        }
        protected virtual Rectangle GetTooltipRectangle(
            string tooltipText, 
            Font tooltipFont, 
            DateTime time)
        {
            // The Graphics object is used only to measure the text, and the using block disposes
            // it.
            using (Graphics g = this.CreateGraphics())
            {
                SizeF textSize = g.MeasureString(tooltipText, tooltipFont);
                // Adds 4 pixels to each dimension as padding around the measured text.
                Size tooltipSize = new Size((int)(textSize.Width + 4), (int)(textSize.Height + 4));
                Rectangle clientRectangle = this.ClientRectangle;
                // Centres the tooltip horizontally over the bar and puts its bottom 10 pixels
                // above the bar's top. For example, a 200-pixel bar and a 60-pixel tooltip give X
                // = 100 - 30 = 70.
                Point tooltipLocation = new Point(
                    (clientRectangle.X + (clientRectangle.Width / 2) - (tooltipSize.Width / 2)),
                    (clientRectangle.Top - 10 - tooltipSize.Height));
                // Returned in screen coordinates, because the tooltip is a separate top-level
                // form.
                return this.RectangleToScreen(new Rectangle(tooltipLocation, tooltipSize));
            }
        }
        #endregion
        #region Scroll implementation
        /// <summary>
        /// In instant mode this is the scrollable's own first visible time; otherwise it is the
        /// local copy, so a drag leaves the view unchanged until EndScroll. Instant mode needs a
        /// non-null scrollable.
        /// </summary>
        private DateTime FirstVisibleTime
        {
            get { 
                if (InstantTimeScrolling)
                    return _timeScrollable.FirstVisibleTime;
                return _firstVisibleTime;
            }
            set { 
                if (InstantTimeScrolling)
                    _timeScrollable.FirstVisibleTime = value;
                else
                    _firstVisibleTime = value;
            }
        }
        private DateTime LastVisibleTime
        {
            // End of the visible window: the first visible time plus VisibleWidth units.
            get { return _timeScrollable.GetTime(FirstVisibleTime, _timeScrollable.VisibleWidth); }
        }
        protected override void OnScroll(ScrollEventArgs e)
        {
            base.OnScroll(e);

            // Without a scrollable, the bar behaves as a plain HScrollBar.
            if (_timeScrollable == null)
                return;

            // Keep in sync when the notion of arrow is the one of sme other
            // scrollable controls.
            switch (e.Type)
            {
                case ScrollEventType.SmallDecrement :
                case ScrollEventType.SmallIncrement :
                case ScrollEventType.LargeDecrement :
                case ScrollEventType.LargeIncrement :
                    // DoScroll moves the time directly, and NewValue is then taken from the new
                    // time; the flag stops OnValueChanged from converting that value back into a
                    // time.
                    _arrowScrolling = true;
                    DoScroll(e.Type);
                    e.NewValue = GetValue(FirstVisibleTime);
                    break;

                // Notifications
                case ScrollEventType.EndScroll :
                    // Restores the Adjusting state saved when the drag began; in deferred mode,
                    // the held time is applied to the view in one step.
                    if (_timeScrollable.Adjusting)
                        _timeScrollable.Adjusting = _oldAdjusting;
                    _arrowScrolling = false;
                    if (!InstantTimeScrolling)
                        _timeScrollable.FirstVisibleTime = _firstVisibleTime;
                    if (ShowToolTip)
                        ToolTipWindow.HideTooltip(this);
                    break;

                case ScrollEventType.ThumbTrack :
                    // Adjusting is raised only once per gesture, and _oldAdjusting keeps the value
                    // to restore at EndScroll.
                    if (!_timeScrollable.Adjusting)
                    {
                        _oldAdjusting = _timeScrollable.Adjusting;
                        _timeScrollable.Adjusting = true;
                    }
                    if (ShowToolTip && !ToolTipWindow.IsVisible(this))
                        ToolTipWindow.ShowTooltip(this);
                    break;

                // The remaining event types, such as thumb position, first and last, are handled
                // the same way as a thumb drag.
                default :
                    if (!_timeScrollable.Adjusting)
                    {
                        _oldAdjusting = _timeScrollable.Adjusting;
                        _timeScrollable.Adjusting = true;
                    }
                    if (ShowToolTip && !(ToolTipWindow.IsVisible(this)))
                        ToolTipWindow.ShowTooltip(this);
                    break;
            }
        }
        protected override void OnValueChanged(EventArgs e)
        {
            // Skips values written by UpdateValues (_updating) and by arrow or page scrolling
            // (_arrowScrolling), because in those cases the time is already set.
            if ((_timeScrollable != null) && (!_arrowScrolling) && (!_updating))
            {
                DateTime oldTime = FirstVisibleTime;
                _updating = true;
                DateTime value = GetTime(Value);
                // Moves from the old time by a whole number of units; the cast truncates the
                // offset, so the view lands on a unit boundary rather than on the exact fractional
                // time from GetTime.
                FirstVisibleTime = _timeScrollable.GetTime(
                    oldTime,
                    (int)_timeScrollable.GetUnits(
                        oldTime, value));
                // Refreshes the tooltip text and position while the tooltip is shown for this bar.
                if (ToolTipWindow.IsVisible(this))
                    ToolTipWindow.ShowTooltip(this);
                _updating = false;
            }
            base.OnValueChanged(e);
        }
        /// <summary>
        /// Page steps move by VisibleWidth units and arrow steps by GetSmallIncrement, negated for
        /// decrements.
        /// </summary>
        internal void DoScroll(ScrollEventType type)
        {
            if (_timeScrollable == null)
                return;

            bool decrement = ((type == ScrollEventType.LargeDecrement) ||
                (type == ScrollEventType.SmallDecrement));
            bool large = ((type == ScrollEventType.LargeIncrement) ||
                (type == ScrollEventType.LargeDecrement));
            try
            {
                int units =
                    large ? _timeScrollable.VisibleWidth : GetSmallIncrement();
                if (decrement)
                    units = (-units);
            
                // Compute the time to scroll to  :
                DateTime time =
                    _timeScrollable.GetTime(FirstVisibleTime, units);

                // Constrain a little bit
                if (large)
                {
                    // Page steps are clamped. A page back stops at MinimumTimeWithMargin, and a
                    // page forward whose window would end past MaximumTimeWithMargin is pulled
                    // back so the window ends there; with VisibleWidth 500, the start becomes
                    // MaximumTimeWithMargin minus 500 units. Arrow steps are not clamped.
                    if (decrement)
                    {
                        if (time < MinimumTimeWithMargin)
                            time = MinimumTimeWithMargin;
                    }
                    else
                    {
                        DateTime endTime = _timeScrollable.GetTime(
                            time, _timeScrollable.VisibleWidth);
                        if (endTime > MaximumTimeWithMargin)
                            time = _timeScrollable.GetTime(
                                MaximumTimeWithMargin, -_timeScrollable.VisibleWidth);
                    }
                }

                // As in OnValueChanged, the move from the old time is snapped to a whole number of
                // units.
                DateTime oldTime = FirstVisibleTime;
                FirstVisibleTime =
                    _timeScrollable.GetTime(
                        oldTime, (int)_timeScrollable.GetUnits(oldTime, time));
            }
            catch (Exception)
            {
                // If any step throws, the view goes to DateTime.MinValue when scrolling back, or
                // to one visible width before DateTime.MaxValue when scrolling forward.
                if (decrement)
                    FirstVisibleTime = DateTime.MinValue;
                else
                    FirstVisibleTime = _timeScrollable.GetTime(
                        DateTime.MaxValue, -_timeScrollable.VisibleWidth);
            }
        }
        /// <summary>
        /// The minumim time for the thumb or the minimum time visible on the task view
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        internal DateTime MinimumTimeWithMargin
        {
            // Takes the earlier of the interval start and the first visible time, so the scroll
            // range includes the current view even when the view starts before the range.
            get
            {
                if (_interval.Start < this.FirstVisibleTime)
                    return _interval.Start;
                return FirstVisibleTime;
            }
        }
        /// <summary>
        /// The maximum time for the thumb or the maximum time visible on the task view
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        internal DateTime MaximumTimeWithMargin
        {
            // Takes the later of the interval end and the last visible time; together with
            // MinimumTimeWithMargin, this keeps the whole visible window inside the mapped span.
            get
            {
                if (_interval.End < this.LastVisibleTime)
                    return LastVisibleTime;
                return _interval.End;
            }
        }

        /// <summary>
        /// Maps a scroll value linearly onto the span: value / (Maximum - Minimum) is the fraction
        /// of the total units past MinimumTimeWithMargin. For example, Maximum 214748364, value
        /// 107374182 and 1000 total units give a time 500 units after the start. Returns
        /// DateTime.MinValue when there is no scrollable.
        /// </summary>
        public DateTime GetTime(int value)
        {
            if (_timeScrollable == null)
                return DateTime.MinValue;

            double valFraction = (double)value / (Maximum - Minimum);
            double units =
                _timeScrollable.GetUnits(MinimumTimeWithMargin, MaximumTimeWithMargin);
            return _timeScrollable.GetTime(
                MinimumTimeWithMargin, (units * valFraction));
        }
        public int GetValue(DateTime time)
        {
            if (_timeScrollable == null)
                return Minimum;

            // Total span in units, taken from the same bounds that GetTime uses, so the two
            // mappings agree.
            double totalUnits =
                _timeScrollable.GetUnits(MinimumTimeWithMargin, MaximumTimeWithMargin);
            double unit =
                _timeScrollable.GetUnits(MinimumTimeWithMargin, FirstVisibleTime);
            double valFraction = (unit / totalUnits);
            // Floor keeps the result within 0..Maximum - Minimum when the fraction is between 0
            // and 1; for example, 250 of 1000 units gives floor(0.25 * 214748364) = 53687091.
            return (int)Math.Floor(valFraction * (Maximum - Minimum));
        }
        /// <summary>
        /// Converts a width in units into scroll-value units for the thumb size; for example, a
        /// 500-unit width over 2000 total units gives floor(0.25 * 214748364) = 53687091.
        /// </summary>
        private int GetExtent(int width)
        {
            double totalUnits =
                _timeScrollable.GetUnits(this.MinimumTimeWithMargin, this.MaximumTimeWithMargin);
            double extentFraction = (width / totalUnits);
            return (int)Math.Floor(extentFraction * (Maximum - Minimum));
        }

        private void UpdateValues()
        {
            // Without a scrollable nothing is mapped, and the bar keeps its previous values.
            if (_timeScrollable == null)
                return;

            // Guards every write below, so the ValueChanged raised by setting Value is not treated
            // as user scrolling.
            _updating = true;
            // Resyncs the deferred copy with the real view before any value is computed from
            // FirstVisibleTime.
            _firstVisibleTime = _timeScrollable.FirstVisibleTime;
            // The range must be set before GetValue and GetExtent run, because both scale by
            // Maximum - Minimum.
            Minimum = 0;
            Maximum = MaxScrollBarValue;

            int val = GetValue(FirstVisibleTime);
            // Clamps the value so the Value assignment below stays inside Minimum..Maximum, which
            // the base property requires.
            if (val < Minimum)
                val = Minimum;
            else if (val > Maximum)
                val = Maximum;

            // LargeChange is the thumb size, meaning the visible width expressed in scroll-value
            // units, with a floor of 1; SmallChange is a tenth of it, also with a floor of 1.
            LargeChange = Math.Max(1, GetExtent(_timeScrollable.VisibleWidth));
            SmallChange = Math.Max(1, LargeChange / 10);

            Value = val;

            _updating = false;
        }
        #endregion
        /// <summary>
        /// Work-around for a bug : <see href="http://support.microsoft.com/default.aspx?scid=kb;en-us;830683"/>.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // On WM_CANCELMODE, release the mouse capture and recreate the
            // window handle.
            if (m.Msg == 0x001F)
            {
                // The message is consumed here and is not passed to the base handler.
                this.Capture = false;
                this.RecreateHandle();
            }
            else
            {
                // A click between the arrows is ignored when the scroll bar has
                // no range or when the thumb fills the whole track.
                int ctlWidth = this.Width - 2 * SystemInformation.HorizontalScrollBarArrowWidth;
                // Only the two click messages are filtered; x is the low 16 bits of LParam, the
                // horizontal client position of the click.
                if ((m.Msg == 0x0201) || (m.Msg == 0x0203))
                {
                    int lParam = (int)m.LParam;
                    int x = (lParam & 0xFFFF);
                    // Applies only to clicks in the track, between the two arrow buttons.
                    if ((x >= SystemInformation.HorizontalScrollBarArrowWidth) &&
                        ctlWidth > 0 &&
                        (x < (this.Width - SystemInformation.HorizontalScrollBarArrowWidth)))
                    {
                        int max = this.Maximum;
                        int min = this.Minimum;
                        int largeChange = this.LargeChange;
                        if ((this.Minimum == this.Maximum)
                            || ((this.Maximum - this.Minimum) == (this.LargeChange - 1)))
                        {
                            return;
                        }
                        // Estimates the thumb width in pixels as LargeChange's share of the range
                        // times the track width, plus 1; a LargeChange of a quarter of the range
                        // on a 200-pixel track gives 51. If the thumb is at least as wide as the
                        // track, the click is ignored.
                        int thumbSize = (int)(((float)largeChange / (max - min)) * ctlWidth) + 1;

                        if (thumbSize >= ctlWidth)
                        {
                            return;
                        }
                    }
                }
                // Otherwise let the scroll bar handle the message.
                base.WndProc(ref m);
            }
        }
        #endregion
        #region Internal class Tooltip
        /// <summary>
        /// One instance is shared by all TimeScrollBars and created on first show; _scrollbar
        /// records the bar that currently owns it, and IsVisible returns true only for that owner.
        /// </summary>
        [UIPermission(SecurityAction.Assert, Unrestricted = true)]
        internal class ToolTipWindow : Form
        {
            #region Data
            /// <summary>
            /// Show command passed to the native ShowWindow; it displays the window without
            /// activating it, so focus stays on the scrollbar.
            /// </summary>
            private const short SW_SHOWNA = 8;
            private static ToolTipWindow _Instance;
            private Label _label;
            private TimeScrollBar _scrollbar;
            /// <summary>
            /// Cached working area of the screen under the mouse, stored as an object so that null
            /// means not yet measured; it is cleared on hide.
            /// </summary>
            private object _screen = null;
            #endregion
            /// <summary>
            /// Builds a borderless, non-selectable form in the system tooltip colours, whose only
            /// child is a label that fills it.
            /// </summary>
            private ToolTipWindow()
            {
                this.ShowInTaskbar = false;
                this.SetStyle(ControlStyles.Selectable, false);
                this.FormBorderStyle = FormBorderStyle.None;
                this.BackColor = SystemColors.Info;
                this.ForeColor = SystemColors.InfoText;
                this.StartPosition = FormStartPosition.Manual;
                _label = new Label();
                _label.AutoSize = false;
                _label.Dock = DockStyle.Fill;
                _label.BorderStyle = BorderStyle.FixedSingle;
                _label.TextAlign = ContentAlignment.MiddleCenter;
                this.Controls.Add(_label);
            }
            #region Overrides
            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams res = base.CreateParams;
                    // Adds a window class style bit only when DrawUtil.UseDropShadows is set.
                    if (ILOG.Views.Internal.Drawing.DrawUtil.UseDropShadows)
                        res.ClassStyle |= 0x00020000;
                    return res;
                }
            }
            #endregion
            #region Public methods

            /// <summary>
            /// Creates the shared window lazily; later calls reuse it, even for a different
            /// scrollbar.
            /// </summary>
            internal static void ShowTooltip(TimeScrollBar scrollbar)
            {
                if (_Instance == null)
                    _Instance = new ToolTipWindow();
                _Instance.ShowTooltipInternal(scrollbar);
            }
            private void ShowTooltipInternal(TimeScrollBar scrollbar)
            {
                _scrollbar = scrollbar;
                // Ownership moves to the calling bar even when that bar has no scrollable and
                // nothing is shown.
                if (_scrollbar.TimeScrollable == null)
                    return;

                UpdateLabel();
                UpdateTooltipBounds();

                // A hidden window is shown through the native call instead of Form.Show; a window
                // that is already visible is only repainted.
                if (!this.Visible)
                    UnsafeNativeMethods.ShowWindow(this.Handle, SW_SHOWNA);
                else
                    this.Update();
            }
            private void UpdateLabel()
            {
                _label.Text = _scrollbar.GetTooltipText(_scrollbar.FirstVisibleTime);
            }
            private void UpdateTooltipBounds()
            {
                // Reading Handle creates the native window, if it does not exist yet, before its
                // bounds are set.
                IntPtr h = this.Handle;

                // Compute its bounds.
                Rectangle bounds = _scrollbar.GetTooltipRectangle(_label.Text, _label.Font, _scrollbar.FirstVisibleTime);
                if (_screen == null)
                    _screen = UnsafeNativeMethods.GetWorkingArea(Control.MousePosition);
                // The working area is measured once per showing, at the mouse position of the
                // first update. The top and left checks run first, and the right-edge check runs
                // last, so the right edge wins when the tooltip is wider than the area.
                Rectangle dim = (Rectangle)_screen;

                // Slide it up
                if (bounds.Top < dim.Top)
                    bounds.Y = dim.Top;
                // Slide it right
                if (bounds.X < dim.X)
                    bounds.X = dim.X;
                // Slide it left
                if (bounds.Right > dim.Right)
                    bounds.X = (dim.Right - bounds.Width);
                // While the tooltip is visible it only grows: a narrower text keeps the current
                // width and X, so the box does not shrink during a drag.
                if (this.Visible)
                {
                    Rectangle rc = this.Bounds;
                    if (bounds.Width < rc.Width)
                    {
                        bounds.Width = rc.Width;
                        bounds.X = rc.X;
                    }
                }

                this.Location = new Point(bounds.X, bounds.Y);
                this.Size = new Size(bounds.Width, bounds.Height);
                if (this.Visible)
                    this.UpdateBounds();
            }
            /// <summary>
            /// Does nothing before any tooltip has been created.
            /// </summary>
            internal static void HideTooltip(TimeScrollBar scrollbar)
            {
                if (_Instance != null)
                    _Instance.HideTooltipInternal(scrollbar);
            }
            internal static bool IsVisible(TimeScrollBar scrollbar)
            {
                return ((_Instance != null) &&
                    (_Instance._scrollbar == scrollbar) && 
                    (_Instance.Visible == true));
            }
            /// <summary>
            /// Always forgets the cached working area, but hides the window only if this bar owns
            /// it, so one bar cannot hide another bar's tooltip.
            /// </summary>
            private void HideTooltipInternal(TimeScrollBar scrollbar)
            {
                _screen = null;
                if (IsVisible(scrollbar))
                {
                    _scrollbar = null;
                    this.Hide();
                }
            }
            #endregion
        }
        #endregion
    }
}
