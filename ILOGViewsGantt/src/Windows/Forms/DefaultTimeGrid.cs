using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using ILOG.Views.Windows.Forms;
using System.Diagnostics;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// The default TimeGrid implementation.
    /// </summary>
    /// <remarks>
    /// Use this class in a <see cref="TimeGridCollection"/>.
    /// </remarks>
	public class DefaultTimeGrid : TimeGrid
	{
        /// <summary>
        /// Create a new default time grid.
        /// </summary>
        public DefaultTimeGrid() : base() 
        {
        }

        #region Dash style

        /// <summary>
        /// Get/set the grid dash style. A value of <c>None</c>
        /// will disable the painting of gridlines.
        /// </summary>
        [Category("Appearance"),
        DefaultValue(GridLineStyle.Dot), 
        Description("The style of horizontal grid lines."),
        Localizable(true)]
        public GridLineStyle DashStyle 
        {
            get
            {
                return _dashStyle;
            }
            set
            {
                if (_dashStyle != value)
                {
                    _dashStyle = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Color

        /// <summary>
        /// Get/set the grid color.
        /// </summary>
        [Category("Appearance"),
        DefaultValue(typeof(Color), "ControlDark"),
        Description("The color of grid lines."),
        Localizable(true)]
        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region UnitDuration

        /// <summary>
        /// Get/set the unit duration of the grid.
        /// </summary>
        /// <remarks>
        /// Setting this property will set the <c>TimeUnit</c> to None,
        /// disabling use of explicit time units.
        /// </remarks>
		[Category("Appearance"), 
        RefreshProperties(RefreshProperties.All),
        Description("The unit duration of this row.")]
        public TimeSpan UnitDuration
        {
            get
            {
                return _unitDuration;
            }
            set
            {
                if (_unitDuration != value)
                {
                    // Only in the designer does setting a duration switch the grid to duration
                    // mode; at run time TimeUnit is kept, and GetTimeSampler keeps using the time
                    // unit until it is None.
                    if (DesignMode)
                    {
                        TimeUnit = TimeUnit.None;
                    }
                    // A zero or negative duration falls back to one day here, while
                    // SetUnitDuration throws for the same input instead.
                    _unitDuration = (value.Ticks <= 0) ? TimeSpan.FromDays(1) : value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The duration is written out only in duration mode, so a grid that uses a time unit does
        /// not persist a duration it ignores.
        /// </summary>
        private bool ShouldSerializeUnitDuration()
        {
            return _timeUnit == TimeUnit.None;
        }

        private void ResetUnitDuration()
        {
            this.UnitDuration = TimeSpan.FromDays(1);
        }


        #endregion

        #region TimeUnit

        /// <summary>
        /// Get/set the time unit for the grid.
        /// </summary>
        /// <remarks>
        /// By default this property is set to <c>Day</c>.
        /// A default grid using <c>TimeUnit</c> = <c>Month</c>
        /// will produce grid lines at the start of each month.
        /// </remarks>
        [Category("Appearance"), 
        DefaultValue(TimeUnit.Day),
        Description("The time unit of this grid.")]
        public TimeUnit TimeUnit
        {
            get
            {
                return _timeUnit;
            }
            set
            {
                if (_timeUnit != value)
                {
                    _timeUnit = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Steps

        /// <summary>
        /// Get/set the time unit steps of the grid.
        /// </summary>
        /// <remarks>
        /// By default this property is set to 1.
        /// </remarks>
        /// <seealso cref="TimeUnit"/>
        [Category("Appearance"), 
        DefaultValue(1),
        Description("The unit steps of the grid.")]
        public int Steps
        {
            get
            {
                return _steps;
            }
            set
            {
                if (_steps != value)
                {
                    // Steps below one are clamped to 1, so a sampler never advances by zero or a
                    // negative number of units.
                    _steps = (value < 1) ? 1 : value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the time unit and steps of the grid.
        /// </summary>
        /// <remarks>
        /// This method is a convenient way to set both
        /// <c>TimeUnit</c> and <c>Steps</c> properties.
        /// </remarks>
        /// <param name="timeUnit">The new time unit</param>
        /// <param name="steps">The number of steps</param>
        public void SetTimeUnit(TimeUnit timeUnit, int steps)
        {
            // The comparison uses the raw steps, so a call with steps 0 on a grid already at 1
            // step still raises the change event even though nothing changes after clamping.
            if (timeUnit != _timeUnit || steps != _steps)
            {
                _steps = (steps < 1) ? 1 : steps;
                _timeUnit = timeUnit;
                OnTimeGridChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the unit duration and steps of the grid.
        /// </summary>
        /// <param name="unitDuration">The new unit duration.</param>
        /// <param name="steps">The number of steps</param>
        public void SetUnitDuration(TimeSpan unitDuration, int steps)
        {
            if (unitDuration.Ticks <= 0)
            {
                throw new ArgumentOutOfRangeException("unitDuration", "The duration must be greater than 1.");
            }
            // A change is also signalled when only the mode switches from a time unit to None with
            // the same duration and steps.
            if (_timeUnit != TimeUnit.None || _unitDuration != unitDuration || steps != _steps)
            {
                _timeUnit = TimeUnit.None;
                _unitDuration = unitDuration;
                _steps = (steps < 1) ? 1 : steps;
                OnTimeGridChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Find a new <see cref="ITimeSampler"/> based on the current grid settings.
        /// </summary>
        public ITimeSampler GetTimeSampler()
        {
            // The sampler needs the control's visible range, reference date and timeline, so a
            // grid that is not in a connected collection cannot produce one.
            if (TimeControl == null)
            {
                throw new InvalidOperationException("Grid not connected to a TimeControl !");
            }

            return GetTimeSampler(this.TimeControl.FirstVisibleTime,
                this.TimeControl.LastVisibleTime);
        }

        /// <summary>
        /// Construct a new time sampler for a given time range.
        /// </summary>
		protected virtual ITimeSampler GetTimeSampler(DateTime startTime, DateTime endTime)
        {
            DefaultTimeSampler ts = (_timeUnit == TimeUnit.None) ? 
                new DefaultTimeSampler(startTime, endTime, _unitDuration, _steps) :
                new DefaultTimeSampler(startTime, endTime, _timeUnit, _steps);
            // Aligning to the control's reference date makes samples fall on the same boundaries
            // as the rest of the control rather than on the visible start.
            ts.ReferenceDate = this.TimeControl.ReferenceDate;
            ts.TimeLine = this.TimeControl;

            return ts;

        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Paint the grid lines.
        /// </summary>
        protected internal override void Paint(Graphics g, RectangleF rect)
        {
            // None turns painting off completely, before any pen is created.
            if (_dashStyle == GridLineStyle.None)
            {
                return;
            }

            Pen pen = new Pen(Color);            
            Point origin = g.RenderingOrigin;

            if (_dashStyle != GridLineStyle.Solid)
            {
                switch (_dashStyle)
                {
                    case GridLineStyle.Dash:
                        {
                            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                            break;
                        }
                    case GridLineStyle.Dot:
                        {
                            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                            break;
                        }
                    case GridLineStyle.DashDot:
                        {
                            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                            break;
                        }
                    case GridLineStyle.DashDotDot:
                        {
                            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
                            break;
                        }
                    default:
                        {
                            Debug.Fail("Dash style not set !");
                            break;
                        }
                }                

                // The dash lengths are summed to get the vertical period of the pattern. For
                // example, with pattern lengths 1 and 1 the period is 2, and a vertical offset of
                // 7 shifts the rectangle up by 7 % 2 = 1. This keeps the dots fixed to the content
                // while it scrolls.
                float[] pattern = pen.DashPattern;
                int patternVSize = 0;

                foreach(float f in pattern)
                {
                    patternVSize += (int)f;
                }
                // The top is moved up and the height grows by the same amount, so the bottom edge
                // stays where it was.
                rect.Y -= TimeControl.VerticalOffset % patternVSize;
                rect.Height += TimeControl.VerticalOffset % patternVSize;
            }

            // PaintGridLines throws InvalidOperationException for an empty sampler, or when the
            // grid is not connected. This call catches that exception so one grid cannot break the
            // paint of the whole control.
            try
            {
                PaintGridLines(g, pen, rect);
            }
            catch(InvalidOperationException)
            {
                // Ignore empty time samplers
            }
            finally
            {
                pen.Dispose();
                // The rendering origin is restored even though this method does not change it, so
                // every grid leaves the Graphics as it found it.
                g.RenderingOrigin = origin;
            }

        }

        #endregion

        #region Private methods

        /// <summary>
        /// Paint vertical grid lines.
        /// </summary>
        private void PaintGridLines(Graphics g, Pen pen, RectangleF rect)
        {
            ITimeSampler ts = GetTimeSampler();

            try
            {
                // The first sample is moved back to the start of the enclosing interval, so a line
                // before the visible start is still drawn at the left edge.
                DateTime startTime = ts.GetPreviousTime(ts.StartTime);

                // The first time is set to the start of the month, minute, etc. Pending on the 
                // specified time unit.
                ts.StartTime = startTime;          

                // The second date is the start of the next interval.
                DateTime nextTime = ts.GetNextTime(startTime);

                // If each interval is five pixels or less, don't paint it.
                if (((ITimeLine)this.TimeControl).GetSizeOf(nextTime-startTime) <= 5)
                {
                    return; // We can't. Too many steps, already too small.
                }
                
                RectangleF clipBounds = g.ClipBounds;
                // The clip is widened by one pixel so that a line lying exactly on the edge still
                // gets drawn.
                clipBounds.Inflate(1, 1);

                foreach (DateTime t in ts)
                {
                    float location = (float) GetLocation(t);

                    // In right-to-left layout locations decrease as time advances, so the loop
                    // stops when a line passes the left edge instead of the right one.
                    if (RightToLeft)
                    {
                        if (location < clipBounds.Left)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (location > clipBounds.Right)
                        {
                            break;
                        }
                    }
                    g.DrawLine(pen, location, rect.Y, location, rect.Bottom);
                }
            }
            finally
            {
                // Dispose of the time sampler.
                if (ts is IDisposable)
                {
                    ((IDisposable)ts).Dispose();
                }

            }
        }

        #endregion

        #region Private members

        private TimeUnit _timeUnit = TimeUnit.Day;
        private TimeSpan _unitDuration = TimeSpan.FromDays(1);
        private int _steps = 1;
        private GridLineStyle _dashStyle = GridLineStyle.Dot;
        private Color _color = SystemColors.ControlDark;
        #endregion

    }

}
