/*
 * Aligns and steps dates by units of time for time-line grids and labels. GetTimeUnit picks a unit
 * for a duration, AddTimeUnit moves a time by whole units, and TrimTimeUnit snaps a time down onto
 * a grid of units. The calendar-aware TrimTimeUnit first rounds both the time and the reference
 * down to their unit with Trim, then uses CountUnits and FloorDiv to land on a whole multiple of
 * steps from the aligned reference. FloorDiv is used throughout so that times before the reference
 * round to an earlier grid line, not toward the reference.
 */
using System;
using System.Globalization;

namespace ILOG.Views.Gantt
{
    /// <summary>
    /// Date arithmetic by units of time. Min and Max return b on ties.
    /// </summary>
    internal sealed class TimeUtil
    {
        private TimeUtil() {}

        public static DateTime Min(DateTime a, DateTime b)
        {
            if (a < b)
                return a;
            return b;
        }

        public static DateTime Max(DateTime a, DateTime b)
        {
            if (a > b)
                return a;
            return b;
        }

        /// <summary>
        /// Returns the unit that best describes a duration: the longest unit not longer than it.
        /// </summary>
        public static TimeUnit GetTimeUnit(TimeSpan duration)
        {
            // Thresholds are checked from shortest to longest, and the first match wins: 30 days
            // fails every test up to days < 28 and matches days < 89, giving Month. Zero and
            // negative durations return Millisecond, and None is never returned.
            double days = duration.TotalDays;
            if (duration < TimeSpan.FromSeconds(1)) return TimeUnit.Millisecond;
            if (duration < TimeSpan.FromMinutes(1)) return TimeUnit.Second;
            if (duration < TimeSpan.FromHours(1)) return TimeUnit.Minute;
            if (duration < TimeSpan.FromHours(12)) return TimeUnit.Hour;
            if (days < 1) return TimeUnit.HalfDay;
            if (days < 7) return TimeUnit.Day;
            if (days < 28) return TimeUnit.Week;
            if (days < 89) return TimeUnit.Month;
            if (days < 181) return TimeUnit.Quarter;
            if (days < 365) return TimeUnit.HalfYear;
            if (days < 3652) return TimeUnit.Year;
            if (days < 36524) return TimeUnit.Decade;
            return TimeUnit.Century;
        }

        /// <summary>
        /// Adds steps times a duration to a time.
        /// </summary>
        public static DateTime AddTimeUnit(DateTime time, TimeSpan duration, int steps)
        {
            // A negative steps value moves the time backward by that many durations.
            return time.AddTicks(duration.Ticks * steps);
        }

        /// <summary>
        /// Adds steps units to a time, with the calendar of the current culture.
        /// </summary>
        public static DateTime AddTimeUnit(DateTime time, TimeUnit unit, int steps)
        {
            return AddTimeUnit(CultureInfo.CurrentCulture.DateTimeFormat.Calendar, time, unit, steps);
        }

        /// <summary>
        /// Adds steps units to a time, with the given calendar.
        /// </summary>
        public static DateTime AddTimeUnit(Calendar calendar, DateTime time, TimeUnit unit, int steps)
        {
            switch (unit)
            {
                case TimeUnit.Millisecond: return calendar.AddMilliseconds(time, steps);
                case TimeUnit.Second: return calendar.AddSeconds(time, steps);
                case TimeUnit.Minute: return calendar.AddMinutes(time, steps);
                case TimeUnit.Hour: return calendar.AddHours(time, steps);
                // Coarser units are multiples of finer calendar steps: a half day is 12 hours, a
                // quarter 3 months, and a century 100 years. None falls to the default case and
                // returns the time unchanged.
                case TimeUnit.HalfDay: return calendar.AddHours(time, 12 * steps);
                case TimeUnit.Day: return calendar.AddDays(time, steps);
                case TimeUnit.Week: return calendar.AddWeeks(time, steps);
                case TimeUnit.Month: return calendar.AddMonths(time, steps);
                case TimeUnit.Quarter: return calendar.AddMonths(time, 3 * steps);
                case TimeUnit.HalfYear: return calendar.AddMonths(time, 6 * steps);
                case TimeUnit.Year: return calendar.AddYears(time, steps);
                case TimeUnit.Decade: return calendar.AddYears(time, 10 * steps);
                case TimeUnit.Century: return calendar.AddYears(time, 100 * steps);
                default: return time;
            }
        }

        /// <summary>
        /// Aligns a time down on the grid of steps times a duration that starts at the reference.
        /// </summary>
        public static DateTime TrimTimeUnit(DateTime reference, DateTime time, TimeSpan duration, int steps)
        {
            // A steps value of zero or less counts as one step. A zero or negative duration leaves
            // no grid to align to, so the time is returned as is.
            long step = duration.Ticks * Math.Max(1, steps);
            if (step <= 0)
                return time;
            // Example: reference 00:00, 15 minutes, 2 steps gives a 30-minute grid. Time 01:47
            // gives n = 3, so the result is 01:30. Ten minutes before the reference gives n = -1,
            // so the result is 30 minutes before it.
            long n = FloorDiv(time.Ticks - reference.Ticks, step);
            return reference.AddTicks(n * step);
        }

        /// <summary>
        /// Aligns a time down to the start of its unit (the day, the week as the format starts it,
        /// the month...). With several steps, the result is also a whole number of steps away from
        /// the reference aligned the same way.
        /// </summary>
        public static DateTime TrimTimeUnit(DateTimeFormatInfo format, DateTime reference, DateTime time, TimeUnit unit, int steps)
        {
            Calendar calendar = format.Calendar;
            DateTime trimmed = Trim(format, time, unit);
            // With one step, every unit start is already on the grid, so the reference is not
            // needed.
            if (steps <= 1 || unit == TimeUnit.None)
                return trimmed;
            // Aligning the reference the same way makes the distance a whole number of units.
            // Example: quarterly grid by months (Month, 3 steps), reference 15 Feb, time 20 Jul.
            // The origin is 1 Feb and trimmed is 1 Jul, so n = 5, k = 3, and the result is 1 May.
            DateTime origin = Trim(format, reference, unit);
            long n = CountUnits(calendar, origin, trimmed, unit);
            long k = FloorDiv(n, steps) * steps;
            return AddTimeUnit(calendar, origin, unit, (int)k);
        }

        private static DateTime Trim(DateTimeFormatInfo format, DateTime time, TimeUnit unit)
        {
            Calendar calendar = format.Calendar;
            switch (unit)
            {
                case TimeUnit.Millisecond:
                    // Subtracting the remainder of the ticks truncates to the unit while keeping
                    // the Kind of the input.
                    return new DateTime(time.Ticks - time.Ticks % TimeSpan.TicksPerMillisecond, time.Kind);
                case TimeUnit.Second:
                    return new DateTime(time.Ticks - time.Ticks % TimeSpan.TicksPerSecond, time.Kind);
                case TimeUnit.Minute:
                    return new DateTime(time.Ticks - time.Ticks % TimeSpan.TicksPerMinute, time.Kind);
                case TimeUnit.Hour:
                    return new DateTime(time.Ticks - time.Ticks % TimeSpan.TicksPerHour, time.Kind);
                case TimeUnit.HalfDay:
                    return time.Date.AddHours(time.Hour < 12 ? 0 : 12);
                case TimeUnit.Day:
                    return time.Date;
                case TimeUnit.Week:
                {
                    // Adding 7 before the modulo keeps diff between 0 and 6. Example: with Monday
                    // first, a Sunday gives (0 - 1 + 7) % 7 = 6, so the result is the Monday six
                    // days earlier.
                    int diff = ((int)calendar.GetDayOfWeek(time) - (int)format.FirstDayOfWeek + 7) % 7;
                    return time.Date.AddDays(-diff);
                }
                case TimeUnit.Month:
                    return StartOfMonth(calendar, time, 1);
                case TimeUnit.Quarter:
                    return StartOfMonth(calendar, time, 3);
                case TimeUnit.HalfYear:
                    return StartOfMonth(calendar, time, 6);
                case TimeUnit.Year:
                    return StartOfYear(calendar, time, 1);
                case TimeUnit.Decade:
                    return StartOfYear(calendar, time, 10);
                case TimeUnit.Century:
                    return StartOfYear(calendar, time, 100);
                default:
                    return time;
            }
        }

        private static DateTime StartOfMonth(Calendar calendar, DateTime time, int months)
        {
            int year = calendar.GetYear(time);
            int month = calendar.GetMonth(time);
            // Months are grouped in blocks counted from January. August with 3-month blocks gives
            // ((8 - 1) / 3) * 3 + 1 = 7, so the result is July.
            month = ((month - 1) / months) * months + 1;
            return calendar.ToDateTime(year, month, 1, 0, 0, 0, 0);
        }

        private static DateTime StartOfYear(Calendar calendar, DateTime time, int years)
        {
            int year = calendar.GetYear(time);
            // Example: 1987 with 10-year blocks gives 1980. A year below the block size would give
            // 0, so it is raised to 1, the smallest year ToDateTime accepts.
            year = Math.Max(1, (year / years) * years);
            return calendar.ToDateTime(year, 1, 1, 0, 0, 0, 0);
        }

        /// <summary>
        /// The number of whole units from one aligned time to another.
        /// </summary>
        private static long CountUnits(Calendar calendar, DateTime from, DateTime to, TimeUnit unit)
        {
            // Fixed-length units are counted from the tick difference. Calendar units, handled
            // after this, are counted by month difference, which is exact because both times were
            // aligned by Trim.
            long ticks = to.Ticks - from.Ticks;
            switch (unit)
            {
                case TimeUnit.Millisecond: return FloorDiv(ticks, TimeSpan.TicksPerMillisecond);
                case TimeUnit.Second: return FloorDiv(ticks, TimeSpan.TicksPerSecond);
                case TimeUnit.Minute: return FloorDiv(ticks, TimeSpan.TicksPerMinute);
                case TimeUnit.Hour: return FloorDiv(ticks, TimeSpan.TicksPerHour);
                case TimeUnit.HalfDay: return FloorDiv(ticks, TimeSpan.TicksPerHour * 12);
                case TimeUnit.Day: return FloorDiv(ticks, TimeSpan.TicksPerDay);
                case TimeUnit.Week: return FloorDiv(ticks, TimeSpan.TicksPerDay * 7);
            }
            // Example: from November 2019 to February 2020 gives 1 * 12 + 2 - 11 = 3 months.
            long months = (calendar.GetYear(to) - calendar.GetYear(from)) * 12L
                + calendar.GetMonth(to) - calendar.GetMonth(from);
            switch (unit)
            {
                case TimeUnit.Month: return months;
                case TimeUnit.Quarter: return FloorDiv(months, 3);
                case TimeUnit.HalfYear: return FloorDiv(months, 6);
                case TimeUnit.Year: return FloorDiv(months, 12);
                case TimeUnit.Decade: return FloorDiv(months, 120);
                case TimeUnit.Century: return FloorDiv(months, 1200);
                // Only None reaches this case; the calendar-aware TrimTimeUnit returns before
                // calling here with None.
                default: return 0;
            }
        }

        private static long FloorDiv(long a, long b)
        {
            // Integer division truncates toward zero, so a quotient with a remainder and operands
            // of opposite signs is lowered by one. Example: -7 / 2 truncates to -3, and the
            // adjustment gives -4. The divisor must not be zero.
            long q = a / b;
            if ((a % b != 0) && ((a < 0) != (b < 0)))
                q--;
            return q;
        }
    }
}
