using System;
using System.Collections;

namespace ILOG.Views.Gantt
{
    /// <summary>
    /// The working times of a day of a calendar: a day of the week of its weekly pattern
    /// (<see cref="WorkingDay"/>) or the days of a period (<see cref="Period"/>). Times inside a
    /// day are ticks from midnight; working intervals are sorted and do not touch.
    /// </summary>
    internal abstract class CalendarPeriod : ICloneable
    {
        private WorkCalendar _owner;
        private bool _isWorking;
        private bool _standard;
        private ArrayList _workingTimes;

        /// <summary>
        /// A working day gets the default working times, 8:00-12:00 and 13:00-17:00.
        /// </summary>
        protected CalendarPeriod(WorkCalendar owner, bool isWorking)
        {
            _owner = owner;
            _isWorking = isWorking;
            _workingTimes = new ArrayList(2);
            if (isWorking)
            {
                _workingTimes.Add(new WorkingTime(TimeSpan.FromHours(8), TimeSpan.FromHours(12)));
                _workingTimes.Add(new WorkingTime(TimeSpan.FromHours(13), TimeSpan.FromHours(17)));
            }
        }

        /// <summary>The calendar the period was made for.</summary>
        public WorkCalendar Owner
        {
            get { return _owner; }
        }

        public bool IsWorking
        {
            get { return _isWorking; }
        }

        /// <summary>
        /// On a base calendar: a default day. On a derived calendar: inherited from the base.
        /// </summary>
        public bool Standard
        {
            get { return _standard; }
            set { _standard = value; }
        }

        /// <summary>The <see cref="WorkingTime"/> intervals, in order.</summary>
        public IList WorkingTimes
        {
            get { return _workingTimes; }
        }

        /// <summary>Copies of the working times; empty when the period is not worked.</summary>
        public WorkingTime[] GetWorkingTimes()
        {
            if (!_isWorking)
                return new WorkingTime[0];
            WorkingTime[] times = new WorkingTime[_workingTimes.Count];
            for (int i = 0; i < times.Length; i++)
                times[i] = (WorkingTime)((WorkingTime)_workingTimes[i]).Clone();
            return times;
        }

        /// <summary>Ticks of work in one day.</summary>
        public long WorkInOneDay
        {
            get
            {
                if (!_isWorking)
                    return 0;
                long work = 0;
                foreach (WorkingTime wt in _workingTimes)
                    work += wt._endTime - wt._startTime;
                return work;
            }
        }

        /// <summary>Whether the whole day, midnight to midnight, is worked.</summary>
        public bool Is24HoursWork()
        {
            if (!_isWorking || _workingTimes.Count != 1)
                return false;
            WorkingTime wt = (WorkingTime)_workingTimes[0];
            return wt._startTime == 0 && wt._endTime == TimeSpan.TicksPerDay;
        }

        /// <summary>
        /// Ticks of work from t1 to t2 in the day of t1; t2 is on the same day or the next midnight.
        /// </summary>
        public long WorkBetweenHours(DateTime t1, DateTime t2)
        {
            if (!_isWorking)
                return 0;
            DateTime day = t1.Date;
            return WorkInDay((t1 - day).Ticks, (t2 - day).Ticks);
        }

        private long WorkInDay(long from, long to)
        {
            long work = 0;
            foreach (WorkingTime wt in _workingTimes)
            {
                long s = Math.Max(from, wt._startTime);
                long e = Math.Min(to, wt._endTime);
                if (e > s)
                    work += e - s;
            }
            return work;
        }

        /// <summary>
        /// The first working time at or after time in its day. When there is none, gives the next
        /// midnight and isDayWork false.
        /// </summary>
        public DateTime NextWorkingTimeFromWT(DateTime time, out bool isDayWork)
        {
            DateTime day = time.Date;
            long ticks = (time - day).Ticks;
            if (_isWorking)
            {
                foreach (WorkingTime wt in _workingTimes)
                {
                    if (ticks < wt._endTime)
                    {
                        isDayWork = true;
                        return ticks < wt._startTime ? day.AddTicks(wt._startTime) : time;
                    }
                }
            }
            isDayWork = false;
            return day.AddDays(1);
        }

        /// <summary>
        /// The last working time at or before time, looking backward: a midnight belongs to the day
        /// it ends. When the day has no work before time, gives the midnight that starts the day
        /// and isDayWork false.
        /// </summary>
        public DateTime PreviousWorkingTimeFromWT(DateTime time, out bool isDayWork)
        {
            DateTime day = BackwardDay(time);
            long ticks = (time - day).Ticks;
            if (_isWorking)
            {
                for (int i = _workingTimes.Count - 1; i >= 0; i--)
                {
                    WorkingTime wt = (WorkingTime)_workingTimes[i];
                    if (ticks > wt._startTime)
                    {
                        isDayWork = true;
                        return ticks > wt._endTime ? day.AddTicks(wt._endTime) : time;
                    }
                }
            }
            isDayWork = false;
            return day;
        }

        /// <summary>
        /// The first non-working time at or after time in its day. When the work goes on until
        /// midnight, gives the next midnight and isNonWork false.
        /// </summary>
        public DateTime NextNonWorkingTimeFromWT(DateTime time, out bool isNonWork)
        {
            DateTime day = time.Date;
            long ticks = (time - day).Ticks;
            if (_isWorking)
            {
                foreach (WorkingTime wt in _workingTimes)
                {
                    if (ticks < wt._startTime)
                        break;
                    if (ticks < wt._endTime)
                    {
                        if (wt._endTime == TimeSpan.TicksPerDay)
                        {
                            isNonWork = false;
                            return day.AddDays(1);
                        }
                        isNonWork = true;
                        return day.AddTicks(wt._endTime);
                    }
                }
            }
            isNonWork = true;
            return time;
        }

        /// <summary>
        /// Consumes work forward from time in its day; rest is decreased by the work done. Gives
        /// the time the work ends, or the next midnight when the day has not enough work.
        /// </summary>
        protected DateTime AddInDay(DateTime time, ref long rest)
        {
            DateTime day = time.Date;
            long ticks = (time - day).Ticks;
            if (_isWorking)
            {
                foreach (WorkingTime wt in _workingTimes)
                {
                    if (wt._endTime <= ticks)
                        continue;
                    long s = Math.Max(ticks, wt._startTime);
                    long available = wt._endTime - s;
                    if (rest <= available)
                    {
                        DateTime end = day.AddTicks(s + rest);
                        rest = 0;
                        return end;
                    }
                    rest -= available;
                    ticks = wt._endTime;
                }
            }
            return day.AddDays(1);
        }

        /// <summary>
        /// Consumes work backward from time in its backward day; rest is decreased by the work
        /// done. Gives the time the work starts, or the midnight starting the day when the day has
        /// not enough work.
        /// </summary>
        protected DateTime RemoveInDay(DateTime time, ref long rest)
        {
            DateTime day = BackwardDay(time);
            long ticks = (time - day).Ticks;
            if (_isWorking)
            {
                for (int i = _workingTimes.Count - 1; i >= 0; i--)
                {
                    WorkingTime wt = (WorkingTime)_workingTimes[i];
                    if (wt._startTime >= ticks)
                        continue;
                    long e = Math.Min(ticks, wt._endTime);
                    long available = e - wt._startTime;
                    if (rest <= available)
                    {
                        DateTime start = day.AddTicks(e - rest);
                        rest = 0;
                        return start;
                    }
                    rest -= available;
                    ticks = wt._startTime;
                }
            }
            return day;
        }

        /// <summary>The day a time belongs to looking backward: a midnight ends the previous day.</summary>
        protected static DateTime BackwardDay(DateTime time)
        {
            return time == time.Date ? time.AddDays(-1) : time.Date;
        }

        /// <summary>Whether two periods have the same working times.</summary>
        protected bool SameTimes(CalendarPeriod other)
        {
            if (other._isWorking != _isWorking || other._workingTimes.Count != _workingTimes.Count)
                return false;
            for (int i = 0; i < _workingTimes.Count; i++)
            {
                if (!_workingTimes[i].Equals(other._workingTimes[i]))
                    return false;
            }
            return true;
        }

        public virtual object Clone()
        {
            CalendarPeriod copy = (CalendarPeriod)MemberwiseClone();
            copy._workingTimes = new ArrayList(_workingTimes.Count);
            foreach (WorkingTime wt in _workingTimes)
                copy._workingTimes.Add(wt.Clone());
            return copy;
        }

        public override int GetHashCode()
        {
            return _isWorking.GetHashCode() ^ _workingTimes.Count;
        }
    }

    /// <summary>
    /// A day of the week of the weekly pattern of a calendar.
    /// </summary>
    internal class WorkingDay : CalendarPeriod
    {
        private DayOfWeek _dayOfWeek;

        public WorkingDay(WorkCalendar owner, bool isWorking, DayOfWeek dayOfWeek)
            : base(owner, isWorking)
        {
            _dayOfWeek = dayOfWeek;
        }

        public DayOfWeek DayOfWeek
        {
            get { return _dayOfWeek; }
        }

        /// <summary>
        /// Ticks of work from t1 to t2; t2 is on the day of t1 or the next midnight.
        /// </summary>
        public long WorkBetween(DateTime t1, DateTime t2)
        {
            return WorkBetweenHours(t1, t2);
        }

        /// <summary>Consumes work forward from time in its day.</summary>
        public DateTime Add(DateTime time, ref long rest)
        {
            return AddInDay(time, ref rest);
        }

        /// <summary>Consumes work backward from time in its backward day.</summary>
        public DateTime Remove(DateTime time, ref long rest)
        {
            return RemoveInDay(time, ref rest);
        }

        /// <summary>Same working times; the Standard flag is not compared.</summary>
        public override bool Equals(object obj)
        {
            WorkingDay wd = obj as WorkingDay;
            return wd != null && SameTimes(wd);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// A period of whole days, StartDate to EndDate included, with the same working times each day.
    /// </summary>
    internal class Period : CalendarPeriod
    {
        private DateTime _startDate;
        private DateTime _endDate;

        public Period(WorkCalendar owner, bool isWorking, DateTime startDate, DateTime endDate)
            : base(owner, isWorking)
        {
            if (endDate.Date < startDate.Date)
                throw new ArgumentException("The end date of a period must not be before its start date");
            _startDate = startDate.Date;
            _endDate = endDate.Date;
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value.Date; }
        }

        /// <summary>The last day of the period, included.</summary>
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value.Date; }
        }

        /// <summary>Whether the period shares a day with the days from start to end.</summary>
        public bool Intersects(DateTime start, DateTime end)
        {
            return _startDate <= end.Date && _endDate >= start.Date;
        }

        public bool Intersects(Period p)
        {
            return Intersects(p._startDate, p._endDate);
        }

        public bool SameWorkingTimes(Period p)
        {
            return SameTimes(p);
        }

        /// <summary>
        /// Ticks of work from t1 to t2, both inside the period (t2 may be the midnight after it).
        /// </summary>
        public long WorkBetween(DateTime t1, DateTime t2)
        {
            if (!IsWorking || t2 <= t1)
                return 0;
            DateTime nextDay = t1.Date.AddDays(1);
            if (t2 <= nextDay)
                return WorkBetweenHours(t1, t2);
            long work = WorkBetweenHours(t1, nextDay);
            work += (t2.Date - nextDay).Days * WorkInOneDay;
            if (t2 > t2.Date)
                work += WorkBetweenHours(t2.Date, t2);
            return work;
        }

        /// <summary>
        /// Consumes work forward from time until the end of the period. Gives the time the work
        /// ends, or the midnight after the period.
        /// </summary>
        public DateTime Add(DateTime time, ref long rest)
        {
            DateTime end = _endDate.AddDays(1);
            if (!IsWorking)
                return end;
            while (rest != 0 && time < end)
                time = AddInDay(time, ref rest);
            return time;
        }

        /// <summary>
        /// Consumes work backward from time until the start of the period. Gives the time the work
        /// starts, or the midnight starting the period.
        /// </summary>
        public DateTime Remove(DateTime time, ref long rest)
        {
            if (!IsWorking)
                return _startDate;
            while (rest != 0 && time > _startDate)
                time = RemoveInDay(time, ref rest);
            return time;
        }

        /// <summary>Same days, same working state and same working times.</summary>
        public override bool Equals(object obj)
        {
            Period p = obj as Period;
            return p != null && p._startDate == _startDate && p._endDate == _endDate && SameTimes(p);
        }

        public override int GetHashCode()
        {
            return _startDate.GetHashCode() ^ base.GetHashCode();
        }
    }
}
