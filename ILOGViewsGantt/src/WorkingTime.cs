using System;

namespace ILOG.Views.Gantt
{
    /// <summary>
    /// A working interval inside a day, from <see cref="StartTime"/> to <see cref="EndTime"/>,
    /// both measured from midnight. The end is excluded and may be 24:00.
    /// </summary>
    public class WorkingTime : ICloneable
    {
        /// <summary>Ticks from midnight.</summary>
        internal long _startTime;
        /// <summary>Ticks from midnight, at most one day.</summary>
        internal long _endTime;

        public WorkingTime(TimeSpan startTime, TimeSpan endTime)
        {
            if (startTime.Ticks < 0 || endTime.Ticks > TimeSpan.TicksPerDay || endTime <= startTime)
            {
                throw new ArgumentException("A working time must lie within one day and end after its start");
            }
            _startTime = startTime.Ticks;
            _endTime = endTime.Ticks;
        }

        /// <summary>The start of the interval, from midnight.</summary>
        public TimeSpan StartTime
        {
            get { return new TimeSpan(_startTime); }
        }

        /// <summary>The end of the interval, from midnight.</summary>
        public TimeSpan EndTime
        {
            get { return new TimeSpan(_endTime); }
        }

        /// <summary>The length of the interval.</summary>
        public TimeSpan Duration
        {
            get { return new TimeSpan(_endTime - _startTime); }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            WorkingTime wt = obj as WorkingTime;
            return wt != null && wt._startTime == _startTime && wt._endTime == _endTime;
        }

        public override int GetHashCode()
        {
            return _startTime.GetHashCode() ^ _endTime.GetHashCode();
        }

        public override string ToString()
        {
            return StartTime + "-" + EndTime;
        }
    }

    /// <summary>
    /// A period of whole days of a calendar that differs from its weekly pattern, as returned by
    /// <see cref="WorkCalendar.GetPeriods"/>.
    /// </summary>
    public class WorkingPeriod
    {
        private DateTime _startDate;
        private DateTime _endDate;
        private bool _isWorking;
        private WorkingTime[] _workingTimes;

        public WorkingPeriod(DateTime startDate, DateTime endDate, bool isWorking, WorkingTime[] workingTimes)
        {
            _startDate = startDate;
            _endDate = endDate;
            _isWorking = isWorking;
            _workingTimes = workingTimes != null ? workingTimes : new WorkingTime[0];
        }

        /// <summary>The first day of the period.</summary>
        public DateTime StartDate
        {
            get { return _startDate; }
        }

        /// <summary>The last day of the period, included.</summary>
        public DateTime EndDate
        {
            get { return _endDate; }
        }

        /// <summary>Whether the days of the period are worked.</summary>
        public bool IsWorking
        {
            get { return _isWorking; }
        }

        /// <summary>The working times of each day of the period; empty when it is not worked.</summary>
        public WorkingTime[] GetWorkingTimes()
        {
            return (WorkingTime[])_workingTimes.Clone();
        }
    }
}
