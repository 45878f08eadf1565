/*
 * Builds small project scheduling models and checks the dates the model computes for activities
 * under links, lags, date constraints, calendars, summaries and resource calendars. `Project`
 * builds a four-activity fixture that `SerializerTests` also reuses, and `Add` creates each
 * activity through the model's own factory. The asserts read dates right after each edit, so they
 * rely on the model rescheduling on every change, except inside a schedule session.
 */
using System;
using ILOG.Views.Gantt;
using ILOG.Views.Gantt.Data;
using Xunit;

namespace Tests.ILOGViewsGantt
{
    public class SchedulingTests
    {
        // 2024-03-04 is a Monday; the project calendar works Monday to Friday, 8-12 and 13-17.
        internal static DateTime Mon(int dayOffset, double hours) => new DateTime(2024, 3, 4).AddDays(dayOffset).AddHours(hours);

        /// <summary>
        /// Casts the result of `NewActivity`, so the model must hand out `SchedulingActivity`
        /// objects. The duration counts working hours of the project calendar, not clock hours.
        /// </summary>
        internal static SchedulingActivity Add(ProjectSchedulingModel model, string name, double hours)
        {
            var a = (SchedulingActivity)model.NewActivity();
            a.Name = name;
            a.Duration = TimeSpan.FromHours(hours);
            model.Activities.Add(a);
            return a;
        }

        /// <summary>
        /// The fixture has four activities: a (16 h), b (8 h), c (8 h) and d (4 h). Activity b
        /// follows a end-to-start with a one-day lag, c starts with a, and d may not start before
        /// day 3 at 10:00.
        /// </summary>
        internal static ProjectSchedulingModel Project(out SchedulingActivity a, out SchedulingActivity b, out SchedulingActivity c, out SchedulingActivity d)
        {
            var model = new ProjectSchedulingModel();
            model.StartDate = Mon(0, 8);
            a = Add(model, "a", 16);
            b = Add(model, "b", 8);
            c = Add(model, "c", 8);
            d = Add(model, "d", 4);
            var lag = (SchedulingConstraint)model.NewConstraint(a, b, ConstraintType.EndToStart);
            lag.Lag = 4800;  // one working day, in tenths of minutes
            model.Constraints.Add(lag);
            model.Constraints.Add(model.NewConstraint(a, c, ConstraintType.StartToStart));
            d.ConstraintDate = Mon(3, 10);
            d.Constraint = ActivityConstraintType.StartNoEarlierThan;
            return model;
        }

        [Fact]
        public void ConstrainedActivitiesAreScheduled()
        {
            SchedulingActivity a, b, c, d;
            ProjectSchedulingModel model = Project(out a, out b, out c, out d);

            // Activity a runs 8 h on day 0 and 8 h on day 1, ending at 17:00. The lag then skips
            // day 2, so b fills day 3. Activity d runs 10-12 and 13-15, which is 4 h. The project
            // ends with b, so c may start as late as day 3 at 8:00, which gives 3 working days × 8
            // h = 24 h of slack.
            Assert.Equal(new DateTimeInterval(Mon(0, 8), Mon(1, 17)), a.TimeInterval);
            Assert.Equal(new DateTimeInterval(Mon(3, 8), Mon(3, 17)), b.TimeInterval);
            Assert.Equal(Mon(0, 8), c.StartTime);
            Assert.Equal(new DateTimeInterval(Mon(3, 10), Mon(3, 15)), d.TimeInterval);
            Assert.True(a.Critical && b.Critical);
            Assert.False(c.Critical);
            Assert.Equal(TimeSpan.FromHours(24), c.TotalSlack);
            Assert.Equal(Mon(3, 8), c.LateStart);

            // A shorter predecessor pulls its successor back at once.
            a.Duration = TimeSpan.FromHours(8);
            // With a at 8 h, a ends on day 0 at 17:00, the lag takes day 1, and b starts on day 2.
            Assert.Equal(Mon(2, 8), b.StartTime);
        }

        [Fact]
        public void MovingAnActivityBecomesADateConstraint()
        {
            SchedulingActivity a, b, c, d;
            ProjectSchedulingModel model = Project(out a, out b, out c, out d);
            // Setting a start time turns into a start-no-earlier-than constraint on that date.
            // Activity c's 8 h then run 13-17 on day 1 and 8-12 on day 2.
            c.StartTime = Mon(1, 13);
            Assert.Equal(ActivityConstraintType.StartNoEarlierThan, c.Constraint);
            Assert.Equal(new DateTimeInterval(Mon(1, 13), Mon(2, 12)), c.TimeInterval);
            // A finish-no-later-than date wins over the lag from its predecessor.
            b.ConstraintDate = Mon(2, 17);
            b.Constraint = ActivityConstraintType.FinishNoLaterThan;
            // Without the finish date, the lag would put b on day 3; the constraint keeps b on day
            // 2, and b is still reported as critical.
            Assert.Equal(new DateTimeInterval(Mon(2, 8), Mon(2, 17)), b.TimeInterval);
            Assert.True(b.Critical);
        }

        [Fact]
        public void SummarySpansChildrenAndSessionsDeferTheSchedule()
        {
            SchedulingActivity a, b, c, d;
            ProjectSchedulingModel model = Project(out a, out b, out c, out d);
            // The new activity's own 8 h give way once it has children: it becomes a summary from
            // c's start to d's end.
            var phase = Add(model, "phase", 8);
            model.MoveActivity(c, phase, 0);
            model.MoveActivity(d, phase, 1);
            Assert.True(phase.IsSummary);
            Assert.Equal(new DateTimeInterval(Mon(0, 8), Mon(3, 15)), phase.TimeInterval);

            // Inside the session, d's new duration leaves its end time where it was. Ending the
            // session reschedules: 10-12 and 13-17 on day 3, then 8-10 on day 4, which makes 8 h.
            // The summary's end follows.
            model.BeginScheduleSession();
            d.Duration = TimeSpan.FromHours(8);
            Assert.Equal(Mon(3, 15), d.EndTime);
            model.EndScheduleSession();
            Assert.Equal(Mon(4, 10), d.EndTime);
            Assert.Equal(Mon(4, 10), phase.EndTime);

            // A holiday in the project calendar moves the work after it.
            model.Calendar.SetNonWorking(Mon(3, 0), Mon(3, 0));
            // Activity b sat on day 3; with that day a holiday, its 8 h move to day 4.
            Assert.Equal(new DateTimeInterval(Mon(4, 8), Mon(4, 17)), b.TimeInterval);
        }

        [Fact]
        public void EditingAResourceCalendarReschedulesItsWork()
        {
            // The activity is reserved on a resource whose calendar is edited after the
            // reservation is added. Closing day 0 on that calendar moves the activity's 8 h to day
            // 1, so the activity follows the resource's calendar.
            var model = new ProjectSchedulingModel();
            model.StartDate = Mon(0, 8);
            var shop = new WorkCalendar("Shop", null);
            model.BaseCalendars.Add(shop);
            var a = Add(model, "a", 8);
            var r = (SchedulingResource)model.NewResource();
            model.Resources.Add(r);
            model.Reservations.Add(model.NewReservation(a, r));
            r.BaseCalendar = shop;
            r.Calendar.SetNonWorking(Mon(0, 0), Mon(0, 0));
            Assert.Equal(new DateTimeInterval(Mon(1, 8), Mon(1, 17)), a.TimeInterval);
        }

        [Fact]
        public void WorkDurationsAreReadInWorkingDays()
        {
            // With 420 minutes per day, one day is 7 h. So "2 days" reads as 14 h, 10.5 h prints
            // as 1.5 days, and a plain "3h" stays 3 h. Text that is not a duration throws
            // `FormatException`.
            var model = new ProjectSchedulingModel { MinutesPerDay = 420 };
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            Assert.Equal(TimeSpan.FromHours(14), WorkDurationConverter.ParsePrettyTimeSpan(model, "2 days", culture));
            Assert.Equal(TimeSpan.FromHours(3), WorkDurationConverter.ParsePrettyTimeSpan(model, "3h", culture));
            Assert.Equal("1.5 days", WorkDurationConverter.PrettyTimeSpan(model, TimeSpan.FromHours(10.5), culture));
            Assert.Throws<FormatException>(() => WorkDurationConverter.ParsePrettyTimeSpan(model, "soon", culture));
        }
    }
}
