using System;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// The time printed on a page: an interval of time shown over a width, with the time line
    /// that converts between the two. All the time controls printed on a page share it.
    /// </summary>
    public class TimePrintContext
    {
        internal DateTimeInterval _interval;
        private LinearTimeLine _timeLine;

        /// <summary>
        /// Creates the context of the interval printed over width units.
        /// </summary>
        public TimePrintContext(DateTimeInterval interval, float width)
        {
            _interval = interval;
            _timeLine = new LinearTimeLine();
            _timeLine.SetTimeInterval(interval.Start, interval.End, width);
        }

        /// <summary>The first printed time.</summary>
        public DateTime StartTime
        {
            get { return _interval.Start; }
        }

        /// <summary>The last printed time.</summary>
        public DateTime EndTime
        {
            get { return _interval.End; }
        }

        /// <summary>The conversion between the printed times and the printed width.</summary>
        public ITimeLine TimeLine
        {
            get { return _timeLine; }
        }
    }
}
