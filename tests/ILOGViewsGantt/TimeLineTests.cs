/*
 * Checks how `LinearTimeLine` converts between times and units, how it clips zoom to its limits,
 * and which change events it raises. It also checks how `DefaultTimeIterator` and
 * `DefaultTimeSampler` step through calendar units from a reference date. The second test switches
 * the thread culture, because week boundaries depend on it, and restores it in a `finally` block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using ILOG.Views.Gantt;
using Xunit;

namespace Tests.ILOGViewsGantt
{
    public class TimeLineTests
    {
        static readonly DateTime Start = new DateTime(2024, 3, 4, 8, 0, 0);

        [Fact]
        public void ZoomUnitsAndEvents()
        {
            var line = new LinearTimeLine();
            var events = new List<TimeLineEventType>();
            line.TimeLineChanged += (s, e) => events.Add(e.EventType);

            // One day shown over 240 units: one hour is 10 units.
            line.SetTimeInterval(Start, Start.AddDays(1), 240);
            Assert.Equal(Start, line.FirstVisibleTime);
            // 24 h over 240 units gives 10 units per hour; the last argument is the precision of
            // the comparison.
            Assert.Equal(10, line.GetSizeOf(TimeSpan.FromHours(1)), 6);
            Assert.Equal(25, line.GetUnits(Start, Start.AddHours(2.5)), 6);
            // Negative units go back in time: -30 units is -3 h.
            Assert.Equal(Start.AddHours(-3), line.GetTime(Start, -30));
            Assert.True(line.IsLinear);
            // Here a time passed to `GetNextTime` comes back as given.
            Assert.Equal(Start.AddHours(1), line.GetNextTime(Start.AddHours(1)));

            // A zoom outside the limits is clipped.
            line.MaxZoom = 5;
            // Lowering `MaxZoom` clips the current zoom at once. A later interval that would need
            // a larger zoom, such as 1 minute over 1000 units, is clipped to 5 units per unit
            // duration.
            Assert.Equal(5, line.Zoom);
            line.SetTimeInterval(Start, Start.AddMinutes(1), 1000);
            Assert.Equal(5, line.GetSizeOf(line.UnitDuration), 6);

            // A changing handler can move the first visible time being set.
            line.TimeLineChanging += (s, e) => { if (e.EventType == TimeLineEventType.FirstVisibleTimeChanged) e.FirstVisibleTime = e.FirstVisibleTime.Date; };
            // The changing handler rounds the new first visible time down to midnight, so the line
            // keeps day 2 at 0:00 instead of 8:00.
            line.FirstVisibleTime = Start.AddDays(2);
            Assert.Equal(Start.Date.AddDays(2), line.FirstVisibleTime);
            // Only two conversion events are recorded for the three zoom-related calls above. The
            // changed event comes after the changing handler's edit.
            Assert.Equal(new[] { TimeLineEventType.ConversionChanged, TimeLineEventType.ConversionChanged, TimeLineEventType.FirstVisibleTimeChanged }, events.ToArray());
            // An empty interval, with start equal to end, is refused.
            Assert.Throws<ArgumentException>(() => line.SetTimeInterval(Start, Start, 10));
        }

        [Fact]
        public void IteratorsStepByUnitsFromTheReference()
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var week = new DefaultTimeIterator(TimeUnit.Week, 1);
                // The invariant culture starts weeks on Sunday.
                Assert.Equal(new DateTime(2024, 3, 3), week.GetPreviousTime(Start));
                Assert.Equal(new DateTime(2024, 3, 10), week.GetNextTime(Start));

                // Three-month steps counted from a first-of-month reference give boundaries on
                // that day and three months later. The time between them falls back to the first
                // boundary and forward to the second.
                var quarter = new DefaultTimeIterator(TimeUnit.Month, 3) { ReferenceDate = new DateTime(2024, 2, 1) };
                Assert.Equal(new DateTime(2024, 2, 1), quarter.GetPreviousTime(Start));
                Assert.Equal(new DateTime(2024, 5, 1), quarter.GetNextTime(Start));

                // Six-hour steps from 1:00 give boundaries at 1, 7 and 13. From 8:00, the previous
                // one is 7:00 and the next is 13:00.
                var sixHours = new DefaultTimeIterator(TimeSpan.FromHours(6), 1) { ReferenceDate = new DateTime(2024, 3, 4, 1, 0, 0) };
                Assert.Equal(Start.AddHours(-1), sixHours.GetPreviousTime(Start));
                Assert.Equal(Start.AddHours(5), sixHours.GetNextTime(Start));

                var days = new List<DateTime>();
                // The start, at 8:00, is not on a day boundary and is not yielded. The sampler
                // yields only the midnights that follow it, up to and including the end.
                foreach (DateTime t in new DefaultTimeSampler(Start, Start.AddDays(2), TimeUnit.Day))
                    days.Add(t);
                Assert.Equal(new[] { Start.Date.AddDays(1), Start.Date.AddDays(2) }, days.ToArray());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }
    }
}
