/*
 * Event data holding the interval of a time-range change and a Cancel flag. Both have setters, so
 * a handler can replace the interval or set Cancel.
 */
using System;
namespace ILOG.Views.Gantt
{
    public class TimeRangeChangeEventArgs : EventArgs
    {
        public TimeRangeChangeEventArgs(DateTimeInterval interval)
        {
            this._interval = interval;
        }

        public DateTimeInterval TimeInterval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }

        private DateTimeInterval _interval;
        private bool _cancel;
    }
}
