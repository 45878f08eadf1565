using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using ILOG.Views;
using ILOG.Views.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// The time range grid implementation.
    /// </summary>
    /// <remarks>
    /// Use this class to create a time range grid.
    /// </remarks>
	public class TimeRangeGrid : TimeGrid
    {
        /// <summary>
        /// Create a new TimeRangeGrid with a default time range.
        /// </summary>
        public TimeRangeGrid() : this(new TimeRange())
        {
        }

        /// <summary>
        /// Create a new <c>TimeRangeGrid</c>.
        /// </summary>
        /// <param name="interval">The time range of the grid.</param>
        public TimeRangeGrid(DateTimeInterval interval) : this(new TimeRange(interval))
        {            

        }

        /// <summary>
        /// Create a new <c>TimeRangeGrid</c> using the specified time range.
        /// </summary>
        /// <param name="timeRange">The grid time range.</param>
        public TimeRangeGrid(ITimeRange timeRange)
        {
            _timeRange = timeRange;
            if (_timeRange != null)
            {
                _timeRange.TimeRangeChanged += new TimeRangeChangeEventHandler(TimeRangeChanged);
            }
        }

        #region TimeRange
        /// <summary>
        /// The time range of the grid.
        /// </summary>
        [Browsable(false)]
        public ITimeRange TimeRange
        {
            get
            {
                return _timeRange; 
            }
            set
            {
                // A null value is rejected here, although the constructor accepts null and
                // StartTime and EndTime would then fail on first use.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The change is detected with a reference comparison, so a different range object
                // with the same times still rewires the event and notifies.
                if ((object) value != _timeRange)
                {
                    if (_timeRange != null)
                    {
                        // The handler on the old range is removed before it is replaced, so the
                        // old range can no longer cause repaints of this grid.
                        _timeRange.TimeRangeChanged -= new TimeRangeChangeEventHandler(TimeRangeChanged);
                    }
                    _timeRange = value;
                    if (_timeRange != null)
                    {
                        _timeRange.TimeRangeChanged += new TimeRangeChangeEventHandler(TimeRangeChanged);
                    }
                    OnTimeGridChanged(EventArgs.Empty);
                }                
            }
        }

        private void TimeRangeChanged(object sender, TimeRangeChangeEventArgs args)
        {
            OnTimeGridChanged(EventArgs.Empty);
        }
        #endregion
        
        #region StartTime/EndTime

        /// <summary>
        /// Get/set the starting time of the grid time range.
        /// </summary>
        [Description("The start time of the grid time range.")]
        public DateTime StartTime
        {
            get
            {
                return _timeRange.StartTime;
            }
            set
            {
                _timeRange.StartTime = value;
            }
        }

        /// <summary>
        /// Get/set the ending time of the grid time range.
        /// </summary>
        [Description("The end time of the grid time range.")]
        public DateTime EndTime
        {
            get
            {
                return _timeRange.EndTime;
            }
            set
            {
                _timeRange.EndTime = value;
            }
        }
        #endregion
        
        #region HatchStyle

        /// <summary>
        /// Get/set the hatch style used when painting the grid.
        /// </summary>
        /// <remarks>
        /// By default this property is set to <c>HatchStyle.Percent25</c>.
        /// </remarks>
        [DefaultValue(HatchStyle.Percent25),
        Description("The hatch style for the grid."), 
        Category("Appearance"), 
        Localizable(true)]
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
        #endregion
       
        #region UseHatch
        /// <summary>
        /// Get/set whether to paint the grid using a solid color or a hatched pattern.
        /// </summary>        
        /// <remarks>
        /// By default this property is set to <c>true</c>. When this property is set to <c>false</c>,
        /// the grid will be painted according to the <see cref="ForeColor"/> property only and
        /// the <c>HatchStyle</c> and <c>BackColor</c> properties will be ignored.
        /// </remarks>
        [DefaultValue(true), 
        Description("Indicates whether to paint the grid using a hatch brush."), 
        Category("Appearance"), 
        Localizable(true)]
        public bool UseHatch
        {
            get
            {
                return _useHatch;
            }
            set
            {
                if (_useHatch != value)
                {
                    _useHatch = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region PaintInside
        /// <summary>
        /// Get or Set whether to paint inside the grid time interval or outside the grid time interval. 
        /// </summary>
        [DefaultValue(true),
        Description("Indicates whether to paint the grid inside or outside the grid time range."), 
        Category("Appearance"), 
        Localizable(true)]
        public bool PaintInside
        {
            get
            {
                return _paintInside;
            }
            set
            {
                if (_paintInside != value)
                {
                    _paintInside = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        #endregion
        #region ForeColor
        /// <summary>
        /// Get/set the foreground color of the grid.
        /// </summary>
        /// <remarks>
        /// This property is used to paint the grid whether or not the <see cref="UseHatch"/> property
        /// is set.
        /// </remarks>
        [Description("The foreground color of the grid."),
        Localizable(true),
        DefaultValue(typeof(Color), "ControlDark"),
        Category("Appearance")]
        public Color ForeColor
        {
            get 
            {
                return _foreColor;
            }
            set
            {
                if (_foreColor != value)
                {
                    _foreColor = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        #endregion        
        #region BackColor
        
        /// <summary>
        /// Get/set the background color of the grid.
        /// </summary>
        /// <remarks>
        /// This property is only used to paint the grid when <see cref="UseHatch"/> is <c>true</c>.
		/// When <c>UseHatch</c> is <c>true</c> and <c>BackColor</c> is <c>Color.Transparent</c>, 
		/// the grid will paint over the control background.
        /// </remarks>
        [DefaultValue(typeof(Color), "Transparent"), 
        Description("The background color of nonworking time areas."), 
        Category("Appearance"), 
        Localizable(true)]
        public Color BackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                if (_backColor != value)
                {
                    _backColor = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Paint routine.
        /// </summary>
        /// <param name="g">The current graphics.</param>
        /// <param name="rect">The grid canvas area.</param>
        protected internal override void Paint(Graphics g, RectangleF rect) 
        {
            Color foreground = _foreColor;
            Brush brush = (!_useHatch) ?
                (Brush) new SolidBrush(foreground) : new HatchBrush(_hatchStyle, _foreColor, _backColor);

            Point origin = g.RenderingOrigin;

            // The hatch pattern repeats every 8 pixels. Its origin is taken modulo 8 from the
            // reference date's x position and from the vertical offset, which keeps the hatch
            // fixed to the chart as it scrolls horizontally and vertically.
            if (brush is HatchBrush)
            {
                // The offsets here are derived from the behavior of the windows hatch brushes.
                int x = (int) (((long) Math.Floor(TimeControl.GetLocation(TimeControl.ReferenceDate))) % 8);
                int y = -TimeControl.VerticalOffset % 8;

                g.RenderingOrigin = new Point(x, y);
            }
            RectangleF b = TimeControl.GetIntervalBounds(_timeRange.TimeInterval);

            try
            {
                if (_paintInside)
                {
                    // When painting inside, the interval is clipped to the area; if the two do not
                    // overlap, left is not below right and nothing is filled.
                    float left = Math.Max(b.X, rect.X);
                    float right = Math.Min(b.Right, rect.Right);

                    if (left < right)
                    {
                        g.FillRectangle(brush, left, rect.Top, right-left, rect.Height);
                    }
                }
                else
                {
                    // When painting outside, the area on each side of the interval is filled. When
                    // the interval starts after the area's left edge and ends past its right edge,
                    // only the part on the left is filled.
                    if (b.X > rect.X)
                    {
                        if (b.Right > rect.Right)
                        {
                            g.FillRectangle(brush, rect.X, rect.Top, Math.Min(b.X, rect.Right) - rect.X, rect.Height);
                        }
                        else
                        {
                            // Here the interval lies within the area, so the parts to its left and
                            // to its right are both filled.
                            g.FillRectangle(brush, rect.X, rect.Top, b.X - rect.X, rect.Height);
                            g.FillRectangle(brush, b.Right, rect.Top, rect.Right - b.Right, rect.Height);
                        }                        
                    }
                    else
                    {
                        // Here the interval starts at or before the area's left edge, so only the
                        // part after its end is filled. If the interval ends past the right edge,
                        // the width is zero or negative.
                        float left = Math.Max(b.Right, rect.X);
                        g.FillRectangle(brush, left, rect.Top, rect.Right-left, rect.Height);
                    }
                }
            }
            finally
            {
                brush.Dispose();
                // The rendering origin was moved for the hatch, so it is restored for the grids
                // painted later.
                g.RenderingOrigin = origin;
            }
        }

        #endregion
        
        private ITimeRange _timeRange;
        private Color _foreColor = SystemColors.ControlDark;
        private Color _backColor = Color.Transparent;
        private HatchStyle _hatchStyle = HatchStyle.Percent25;
        private bool _useHatch = true;
        private bool _paintInside = true;
    }
}
