/*
 * Writes models to XML text with a serializer and reads the text back into a new, empty model
 * given to `Deserialize`. Each check then finds the copied items through the IDs of the originals,
 * so a round trip must keep IDs. Three cases are covered: a simple Gantt model with custom
 * properties, a project model with calendars and constraints, and a document that does not parse.
 */
using System;
using System.IO;
using System.Linq;
using ILOG.Views.Gantt;
using ILOG.Views.Gantt.Data;
using Xunit;

namespace Tests.ILOGViewsGantt
{
    public class SerializerTests
    {
        /// <summary>
        /// Returns the XML as a string, so two writes can be compared text for text.
        /// </summary>
        static string Write(GanttModelXmlSerializer serializer, IGanttModel model)
        {
            var writer = new StringWriter();
            serializer.Serialize(writer, model);
            return writer.ToString();
        }

        [Fact]
        public void GanttModelRoundTrip()
        {
            var model = new SimpleGanttModel();
            // The custom property is declared on the model, as an int with default 0, before any
            // activity is created. The activities can then carry the property, and b's value 42 is
            // read back through the named indexer.
            model.CustomActivityProperties.Add("Cost", typeof(int), 0);
            DateTime d = new DateTime(2024, 3, 4, 8, 0, 0);
            // Only parent is added to the model's activities list. The activities a and b reach
            // the model as its children, and the constraint and reservation refer to them.
            IActivity parent = model.NewActivity(), a = model.NewActivity(), b = model.NewActivity();
            parent.Name = "Phase";
            a.Name = "Cut";
            a.TimeInterval = new DateTimeInterval(d, TimeSpan.FromHours(4));
            b.Name = "Pack";
            b.TimeInterval = new DateTimeInterval(d.AddHours(5), TimeSpan.FromHours(2));
            b.Info = "fragile";
            ((INamedIndexerProvider)b)["Cost"] = 42;
            parent.ChildActivities.Add(a);
            parent.ChildActivities.Add(b);
            model.Activities.Add(parent);
            IResource r = model.NewResource();
            r.Name = "Printer 1";
            r.MaxUnits = 2;
            model.Resources.Add(r);
            model.Constraints.Add(model.NewConstraint(a, b, ConstraintType.EndToStart));
            IReservation res = model.NewReservation(b, r);
            res.Units = 0.5f;
            model.Reservations.Add(res);

            string xml = Write(new GanttModelXmlSerializer(), model);
            var copy = new SimpleGanttModel();
            new GanttModelXmlSerializer().Deserialize(new StringReader(xml), copy);

            IActivity phase = copy.FindActivity(parent.ID);
            Assert.Equal("Phase", phase.Name);
            // The children come back in the order they were added.
            Assert.Equal(new[] { "Cut", "Pack" }, phase.ChildActivities.Cast<IActivity>().Select(x => x.Name).ToArray());
            IActivity pack = copy.FindActivity(b.ID);
            Assert.Equal(b.TimeInterval, pack.TimeInterval);
            Assert.Equal("fragile", pack.Info);
            Assert.Equal(42, ((INamedIndexerProvider)pack)["Cost"]);
            Assert.Equal(ConstraintType.EndToStart, copy.FindConstraint(a.ID, b.ID).Type);
            IReservation copyRes = copy.FindReservation(b.ID, r.ID);
            Assert.Equal(0.5f, copyRes.Units);
            // The copied reservation points at the copied resource, which kept its `MaxUnits` of
            // 2.
            Assert.Equal(2f, copyRes.Resource.MaxUnits);
            // Writing the copy gives exactly the same text, so a read and write round trip leaves
            // the output unchanged.
            Assert.Equal(xml, Write(new GanttModelXmlSerializer(), copy));
        }

        [Fact]
        public void ProjectRoundTripKeepsCalendarsAndSchedule()
        {
            SchedulingActivity a, b, c, d;
            // Reuses the scheduling fixture, then adds a holiday on day 2 and gives d a base
            // calendar that works only Monday 20-24. The copy must keep these calendars and the
            // scheduled times that follow from them.
            ProjectSchedulingModel model = SchedulingTests.Project(out a, out b, out c, out d);
            model.Calendar.SetNonWorking(SchedulingTests.Mon(2, 0), SchedulingTests.Mon(2, 0));
            var night = new WorkCalendar("Night", null);
            night.SetWorkingTimes(DayOfWeek.Monday, new[] { new WorkingTime(TimeSpan.FromHours(20), TimeSpan.FromHours(24)) });
            model.BaseCalendars.Add(night);
            d.Calendar = night;

            string xml = Write(new ProjectSchedulingModelSerializer(), model);
            var copy = new ProjectSchedulingModel();
            new ProjectSchedulingModelSerializer().Deserialize(new StringReader(xml), copy);

            Assert.Equal(model.StartDate, copy.StartDate);
            Assert.False(copy.Calendar.IsWorkingDay(SchedulingTests.Mon(2, 0)));
            var copyD = (SchedulingActivity)copy.FindActivity(d.ID);
            Assert.Equal("Night", copyD.Calendar.CalendarName);
            Assert.Equal(ActivityConstraintType.StartNoEarlierThan, copyD.Constraint);
            // The lag comes back in its stored tenths of minutes, unchanged.
            Assert.Equal(4800, ((SchedulingConstraint)copy.FindConstraint(a.ID, b.ID)).Lag);
            foreach (IActivity x in new IActivity[] { a, b, c, d })
                Assert.Equal(x.TimeInterval, copy.FindActivity(x.ID).TimeInterval);
        }

        [Fact]
        public void MalformedDocumentsAreRejected()
        {
            var copy = new SimpleGanttModel();
            // The text ends before the root element is closed. Reading must fail, and the target
            // model must not keep the activity read before the failure.
            Assert.ThrowsAny<Exception>(() => new GanttModelXmlSerializer().Deserialize(new StringReader("<schedule><activities><activity/></activities>"), copy));
            Assert.Empty(copy.Activities);
        }
    }
}
