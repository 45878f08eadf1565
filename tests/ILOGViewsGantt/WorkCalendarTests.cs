/*
 * Checks `WorkCalendar`: its default Monday-to-Friday week, changes per weekday and per date
 * range, the `Changed` event, and derived calendars that follow their base. It also checks
 * backward searches across date periods, refused input, and the predefined all-day and night-shift
 * calendars. `Mon` and `WT` build the dates and working-time ranges the tests pass in.
 */
using System;
using ILOG.Views.Gantt;
using Xunit;

namespace Tests.ILOGViewsGantt
{
    public class WorkCalendarTests
    {
        // 2024-03-04 is a Monday.
        static DateTime Mon(int dayOffset, double hours) => new DateTime(2024, 3, 4).AddDays(dayOffset).AddHours(hours);

        static WorkingTime WT(double from, double to) => new WorkingTime(TimeSpan.FromHours(from), TimeSpan.FromHours(to));

        [Fact]
        public void WorkingTimesNonWorkingDaysAndPeriods()
        {
            var cal = new WorkCalendar("Plant", null);
            int changes = 0;
            cal.Changed += (s, e) => changes++;

            // Default week: Monday to Friday, 8-12 and 13-17.
            Assert.False(cal.IsWorkingDay(DayOfWeek.Saturday));
            // A time in the lunch break moves to 13:00. Friday evening moves to the next Monday at
            // 8:00.
            Assert.Equal(Mon(0, 13), cal.NextWorkingTime(Mon(0, 12.5)));
            Assert.Equal(Mon(7, 8), cal.NextWorkingTime(Mon(4, 17.5)));
            Assert.Equal(Mon(4, 17), cal.PreviousWorkingTime(Mon(7, 8)));
            // Day 0 gives 8 h and day 1 from 8 to 12 gives 4 h, so 12 h in all. Adding 8 h from
            // 10:00 uses 2 h and 4 h on day 0, then 2 h on day 1, ending at 10:00. `Remove` walks
            // the same way back.
            Assert.Equal(TimeSpan.FromHours(12), cal.WorkBetween(Mon(0, 8), Mon(1, 12)));
            Assert.Equal(Mon(1, 10), cal.Add(Mon(0, 10), TimeSpan.FromHours(8)));
            Assert.Equal(Mon(0, 10), cal.Remove(Mon(1, 10), TimeSpan.FromHours(8)));

            // A holiday on Wednesday and a Saturday worked 9-13.
            cal.SetNonWorking(Mon(2, 0), Mon(2, 0));
            cal.SetWorkingTimes(Mon(5, 0), Mon(5, 0), new[] { WT(9, 13) });
            cal.SetWorkingTimes(DayOfWeek.Friday, new[] { WT(7, 15) });
            // Each of the three calls above raises `Changed` once, whether it sets a weekday or a
            // date range.
            Assert.Equal(3, changes);
            Assert.False(cal.IsWorkingDay(Mon(2, 0)));
            Assert.True(cal.IsWorkingDay(Mon(5, 0)));
            Assert.Equal(Mon(3, 8), cal.NextWorkingTime(Mon(2, 9)));
            // Friday now ends at 15:00, so the next working time is Saturday's 9:00 start.
            Assert.Equal(Mon(5, 9), cal.NextWorkingTime(Mon(4, 15)));
            // Thursday gives 8 h, Friday gives 8 h (7-15) and Saturday gives 4 h, so 20 h in all.
            // Adding 11 h from Thursday 16:00 uses 1 h on Thursday, 8 h on Friday and 2 h on
            // Saturday, ending at 11:00.
            Assert.Equal(TimeSpan.FromHours(8 + 8 + 4), cal.WorkBetween(Mon(3, 0), Mon(6, 0)));
            Assert.Equal(Mon(5, 11), cal.Add(Mon(3, 16), TimeSpan.FromHours(1 + 8 + 2)));

            // Only the two date-range changes are periods, with the holiday first; the Friday
            // weekday change does not make a period.
            WorkingPeriod[] periods = cal.GetPeriods();
            Assert.Equal(2, periods.Length);
            Assert.False(periods[0].IsWorking);
            Assert.Equal(Mon(5, 0), periods[1].StartDate);
            Assert.Equal(TimeSpan.FromHours(9), periods[1].GetWorkingTimes()[0].StartTime);
        }

        [Fact]
        public void DerivedCalendarFollowsItsBase()
        {
            var baseCal = new WorkCalendar("Base", null);
            var derived = new WorkCalendar("Team", baseCal);
            // A derived calendar follows later changes to its base and does not count them as its
            // own changes.
            baseCal.SetNonWorking(Mon(1, 0), Mon(1, 0));
            Assert.False(derived.IsWorkingDay(Mon(1, 0)));
            Assert.False(derived.IsModifiedFromBaseCalendar());

            derived.SetWorkingTimes(Mon(1, 0), Mon(1, 0), new[] { WT(10, 12) });
            Assert.True(derived.IsModifiedFromBaseCalendar());
            Assert.Equal(TimeSpan.FromHours(2), derived.WorkBetween(Mon(1, 0), Mon(2, 0)));
            // Resetting the date drops the derived calendar's own hours, and the base's holiday
            // shows through again.
            derived.ResetToDefault(Mon(1, 0), Mon(1, 0));
            Assert.False(derived.IsWorkingDay(Mon(1, 0)));
        }

        [Fact]
        public void BackwardOverSeveralPeriodsOfACalendarWithNoWorkingWeekdays()
        {
            // All weekdays are closed, so the only working time comes from the two date periods.
            var cal = new WorkCalendar("Periods", null);
            for (int d = 0; d < 7; d++)
                cal.SetNonWorking((DayOfWeek)d);
            // Monday-Tuesday 8-12, then the next Monday 8-12.
            cal.SetWorkingTimes(Mon(0, 0), Mon(1, 0), new[] { WT(8, 12) });
            cal.SetWorkingTimes(Mon(7, 0), Mon(7, 0), new[] { WT(8, 12) });

            Assert.Equal(Mon(1, 12), cal.PreviousWorkingTime(Mon(3, 10)));
            // Going back 6 h from day 7 at 10:00 takes 2 h on day 7. It then skips the closed days
            // and takes 4 h on the Tuesday, from 12 back to 8.
            Assert.Equal(Mon(1, 8), cal.Remove(Mon(7, 10), TimeSpan.FromHours(6)));
            // On the later period's first day, before its working time.
            Assert.Equal(Mon(1, 12), cal.PreviousWorkingTime(Mon(7, 6)));
        }

        [Fact]
        public void BadWorkingTimesAndPredefinedCalendarsAreRefused()
        {
            var cal = new WorkCalendar("c", null);
            // Two ranges that meet at 12:00 are refused, as is a range that ends before it starts.
            // The predefined `Standard` calendar cannot be changed. A calendar whose base has a
            // base of its own cannot be created either.
            Assert.Throws<ArgumentException>(() => cal.SetWorkingTimes(DayOfWeek.Monday, new[] { WT(8, 12), WT(12, 13) }));
            Assert.Throws<ArgumentException>(() => WT(10, 9));
            Assert.Throws<InvalidOperationException>(() => WorkCalendar.Standard.SetNonWorking(DayOfWeek.Monday));
            Assert.Throws<ArgumentException>(() => new WorkCalendar("d", new WorkCalendar("e", cal)));
        }

        [Fact]
        public void AllDayAndNightShiftCalendars()
        {
            // Adding 24 h in the all-day calendar lands at the same hour the next day.
            Assert.Equal(Mon(5, 3), WorkCalendar.TwentyFourHours.Add(Mon(4, 3), TimeSpan.FromHours(24)));
            // Night shift: Monday 23-24 continues Tuesday 0-3 and 4-8.
            Assert.Equal(Mon(1, 5), WorkCalendar.NightShift.Add(Mon(0, 23), TimeSpan.FromHours(5)));
            // A time that is already non-working comes back unchanged. From 23:30, the next
            // non-working time is the end of work at 3:00, because work runs on past midnight.
            Assert.Equal(Mon(0, 12), WorkCalendar.NightShift.NextNonWorkingTime(Mon(0, 12)));
            Assert.Equal(Mon(1, 3), WorkCalendar.NightShift.NextNonWorkingTime(Mon(0, 23.5)));
        }
    }
}
