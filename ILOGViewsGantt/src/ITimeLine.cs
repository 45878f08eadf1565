using System;

namespace ILOG.Views.Gantt
{
    /// <summary>
    /// Converts times to positions (in units, typically pixels) along a time axis and back.
    /// </summary>
    public interface ITimeLine
    {
        /// <summary>Occurs before the time line changes.</summary>
        event TimeLineChangeEventHandler TimeLineChanging;

        /// <summary>Occurs when the time line has changed.</summary>
        event TimeLineChangeEventHandler TimeLineChanged;

        /// <summary>The first visible time of the time line.</summary>
        DateTime FirstVisibleTime { get; set; }

        /// <summary>Indicates that a series of changes is in progress, for example during a drag.</summary>
        bool Adjusting { get; set; }

        /// <summary>Indicates that the same duration always has the same size.</summary>
        bool IsLinear { get; }

        /// <summary>The number of units between a reference time and a time.</summary>
        double GetUnits(DateTime reference, DateTime time);

        /// <summary>The time that is a number of units away from a reference time.</summary>
        DateTime GetTime(DateTime reference, double units);

        /// <summary>The size of a duration, in units.</summary>
        double GetSizeOf(TimeSpan duration);

        /// <summary>The first visible time after a time.</summary>
        DateTime GetNextTime(DateTime time);

        /// <summary>The last visible time before a time.</summary>
        DateTime GetPreviousTime(DateTime time);

        /// <summary>Shows the interval from startTime to endTime over width units.</summary>
        void SetTimeInterval(DateTime startTime, DateTime endTime, float width);
    }

    /// <summary>
    /// A time line shown over a visible width that can be scrolled.
    /// </summary>
    public interface ITimeScrollable : ITimeLine
    {
        /// <summary>Occurs when the visible width has changed.</summary>
        event EventHandler VisibleWidthChanged;

        /// <summary>The visible width, in units.</summary>
        int VisibleWidth { get; }
    }

    /// <summary>
    /// The kinds of change of a time line.
    /// </summary>
    public enum TimeLineEventType
    {
        /// <summary>The conversion between times and units changed (zoom or unit).</summary>
        ConversionChanged,
        /// <summary>The first visible time changed; the conversion is the same.</summary>
        FirstVisibleTimeChanged,
        /// <summary>The time line is scrolled by whole units.</summary>
        Scrolling,
        /// <summary>A change in progress.</summary>
        Changing,
    }

    /// <summary>
    /// Data of the TimeLineChanging and TimeLineChanged events. During TimeLineChanging a handler
    /// may change the first visible time that is about to be applied.
    /// </summary>
    public class TimeLineChangeEventArgs : EventArgs
    {
        private TimeLineEventType _eventType;
        private DateTime _firstVisibleTime;

        /// <summary>
        /// A general change: the conversion may have changed.
        /// </summary>
        public TimeLineChangeEventArgs()
            : this(TimeLineEventType.ConversionChanged, DateTime.MinValue)
        {
        }

        public TimeLineChangeEventArgs(TimeLineEventType eventType, DateTime firstVisibleTime)
        {
            _eventType = eventType;
            _firstVisibleTime = firstVisibleTime;
        }

        /// <summary>The kind of change.</summary>
        public TimeLineEventType EventType
        {
            get { return _eventType; }
        }

        /// <summary>The first visible time after the change.</summary>
        public DateTime FirstVisibleTime
        {
            get { return _firstVisibleTime; }
            set { _firstVisibleTime = value; }
        }
    }

    /// <summary>Handles the changes of a time line.</summary>
    public delegate void TimeLineChangeEventHandler(object sender, TimeLineChangeEventArgs e);

    /// <summary>Handles the changes of a time range.</summary>
    public delegate void TimeRangeChangeEventHandler(object sender, TimeRangeChangeEventArgs e);
}
