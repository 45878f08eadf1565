using System;
using System.ComponentModel;

namespace ILOG.Views.Gantt
{
    /// <summary>
    /// The default time line: every duration has the same size. <see cref="Zoom"/> is the number
    /// of units (pixels) of one <see cref="UnitDuration"/>.
    /// </summary>
    /// <remarks>
    /// A change of the first visible time alone is reported as
    /// <see cref="TimeLineEventType.FirstVisibleTimeChanged"/>; any other change as
    /// <see cref="TimeLineEventType.ConversionChanged"/>.
    /// </remarks>
    [ToolboxItem(false)]
    [Description("A time line where every duration has the same size.")]
    public class LinearTimeLine : Component, ITimeLine
    {
        private DateTime _firstVisibleTime = DateTime.Today;
        private TimeSpan _unitDuration = TimeSpan.FromHours(1);
        private double _zoom = 20;
        private double _minZoom = 1e-9;
        private double _maxZoom = 1e9;
        private bool _adjusting;

        /// <summary>Occurs before the time line changes.</summary>
        public event TimeLineChangeEventHandler TimeLineChanging;

        /// <summary>Occurs when the time line has changed.</summary>
        public event TimeLineChangeEventHandler TimeLineChanged;

        /// <summary>
        /// Creates a time line starting today, with 20 units for one hour.
        /// </summary>
        public LinearTimeLine()
        {
        }

        /// <summary>The first visible time.</summary>
        [Category("Time")]
        public DateTime FirstVisibleTime
        {
            get { return _firstVisibleTime; }
            set
            {
                if (value == _firstVisibleTime)
                    return;
                TimeLineChangeEventArgs e = new TimeLineChangeEventArgs(TimeLineEventType.FirstVisibleTimeChanged, value);
                OnTimeLineChanging(e);
                _firstVisibleTime = e.FirstVisibleTime;
                OnTimeLineChanged(new TimeLineChangeEventArgs(TimeLineEventType.FirstVisibleTimeChanged, _firstVisibleTime));
            }
        }

        /// <summary>The duration whose size is <see cref="Zoom"/>.</summary>
        [Category("Time")]
        public TimeSpan UnitDuration
        {
            get { return _unitDuration; }
            set
            {
                if (value.Ticks <= 0)
                    throw new ArgumentOutOfRangeException("value", "UnitDuration must be positive");
                if (value == _unitDuration)
                    return;
                SetConversion(_firstVisibleTime, value, _zoom);
            }
        }

        /// <summary>The size, in units, of one <see cref="UnitDuration"/>. It stays between
        /// <see cref="MinZoom"/> and <see cref="MaxZoom"/>.</summary>
        [Category("Time")]
        public double Zoom
        {
            get { return _zoom; }
            set
            {
                if (!(value > 0))
                    throw new ArgumentOutOfRangeException("value", "Zoom must be positive");
                SetConversion(_firstVisibleTime, _unitDuration, value);
            }
        }

        /// <summary>The smallest zoom.</summary>
        [Category("Time")]
        public double MinZoom
        {
            get { return _minZoom; }
            set
            {
                if (!(value > 0) || value > _maxZoom)
                    throw new ArgumentOutOfRangeException("value");
                _minZoom = value;
                if (_zoom < value)
                    SetConversion(_firstVisibleTime, _unitDuration, value);
            }
        }

        /// <summary>The largest zoom.</summary>
        [Category("Time")]
        public double MaxZoom
        {
            get { return _maxZoom; }
            set
            {
                if (value < _minZoom)
                    throw new ArgumentOutOfRangeException("value");
                _maxZoom = value;
                if (_zoom > value)
                    SetConversion(_firstVisibleTime, _unitDuration, value);
            }
        }

        /// <summary>Indicates that a series of changes is in progress.</summary>
        [Browsable(false)]
        public bool Adjusting
        {
            get { return _adjusting; }
            set { _adjusting = value; }
        }

        /// <summary>Always true.</summary>
        [Browsable(false)]
        public bool IsLinear
        {
            get { return true; }
        }

        public double GetUnits(DateTime reference, DateTime time)
        {
            return GetSizeOf(time - reference);
        }

        public DateTime GetTime(DateTime reference, double units)
        {
            double ticks = reference.Ticks + units / _zoom * _unitDuration.Ticks;
            if (ticks <= DateTime.MinValue.Ticks)
                return DateTime.MinValue;
            if (ticks >= DateTime.MaxValue.Ticks)
                return DateTime.MaxValue;
            return new DateTime((long)Math.Round(ticks));
        }

        public double GetSizeOf(TimeSpan duration)
        {
            return (double)duration.Ticks / _unitDuration.Ticks * _zoom;
        }

        /// <summary>Every time is visible: returns the time itself.</summary>
        public DateTime GetNextTime(DateTime time)
        {
            return time;
        }

        /// <summary>Every time is visible: returns the time itself.</summary>
        public DateTime GetPreviousTime(DateTime time)
        {
            return time;
        }

        /// <summary>
        /// Starts the time line at startTime and sets the zoom so that endTime is width units
        /// further, within <see cref="MinZoom"/> and <see cref="MaxZoom"/>.
        /// </summary>
        public void SetTimeInterval(DateTime startTime, DateTime endTime, float width)
        {
            if (endTime <= startTime)
                throw new ArgumentException("The end time must be after the start time");
            if (!(width > 0))
                throw new ArgumentOutOfRangeException("width");
            double zoom = width * (double)_unitDuration.Ticks / (endTime - startTime).Ticks;
            SetConversion(startTime, _unitDuration, zoom);
        }

        private void SetConversion(DateTime firstVisibleTime, TimeSpan unitDuration, double zoom)
        {
            zoom = Math.Max(_minZoom, Math.Min(_maxZoom, zoom));
            if (firstVisibleTime == _firstVisibleTime && unitDuration == _unitDuration && zoom == _zoom)
                return;
            TimeLineChangeEventArgs e = new TimeLineChangeEventArgs(TimeLineEventType.ConversionChanged, firstVisibleTime);
            OnTimeLineChanging(e);
            _firstVisibleTime = e.FirstVisibleTime;
            _unitDuration = unitDuration;
            _zoom = zoom;
            OnTimeLineChanged(new TimeLineChangeEventArgs(TimeLineEventType.ConversionChanged, _firstVisibleTime));
        }

        protected virtual void OnTimeLineChanging(TimeLineChangeEventArgs e)
        {
            if (TimeLineChanging != null)
                TimeLineChanging(this, e);
        }

        protected virtual void OnTimeLineChanged(TimeLineChangeEventArgs e)
        {
            if (TimeLineChanged != null)
                TimeLineChanged(this, e);
        }
    }
}
