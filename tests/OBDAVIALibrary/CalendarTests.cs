/*
 * Builds a Monday-to-Friday 08:00 to 17:00 calendar in the admin settings without the database. It
 * serializes the calendar through WorkingHours with XmlSerializer, as the settings store it, and
 * checks NextWorkingTime on the reloaded copy.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using ILOG.Views.Gantt;
using OBDAVIA.Library;
using OBDAVIA.Library.Data;
using Xunit;

namespace Tests.OBDAVIALibrary
{
    /// <summary>Admin settings' working hours and the next free start they give.</summary>
    public class CalendarTests
    {
        /// <summary>
        /// With UseDB false, GetAdminSettings does not go to the database.
        /// </summary>
        public CalendarTests() { Database.UseDB = false; }

        [Fact]
        public void WorkingHoursSurviveTheirXmlAndGiveTheNextWorkingStart()
        {
            AdminSettings settings = AdminSettings.GetAdminSettings(false);
            WorkCalendar calendar = settings.WorkCalendar;
            calendar.SetNonWorking(DayOfWeek.Saturday);
            calendar.SetNonWorking(DayOfWeek.Sunday);
            foreach (DayOfWeek day in new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday })
                calendar.SetWorkingTimes(day, new[] { new WorkingTime(TimeSpan.FromHours(8), TimeSpan.FromHours(17)) });
            // Edits made to the calendar count as a pending change of the settings.
            Assert.True(settings.IsDirty);

            // stored as AdminSettings stores it: the WorkingHours XML
            var serializer = new XmlSerializer(typeof(WorkingHours));
            var xml = new StringWriter();
            serializer.Serialize(xml, new WorkingHours(calendar));
            var stored = (WorkingHours)serializer.Deserialize(new StringReader(xml.ToString()));
            WorkCalendar reloaded = stored.GetWorkCalendar();

            DateTime saturday = new DateTime(2024, 6, 8, 10, 0, 0);
            // A Saturday at 10:00 moves to the following Monday at 08:00, and a Tuesday at 18:30,
            // after closing, moves to Wednesday at 08:00. A time within working hours comes back
            // unchanged.
            Assert.Equal(new DateTime(2024, 6, 10, 8, 0, 0), reloaded.NextWorkingTime(saturday));
            Assert.Equal(new DateTime(2024, 6, 12, 8, 0, 0), reloaded.NextWorkingTime(new DateTime(2024, 6, 11, 18, 30, 0)));
            Assert.Equal(new DateTime(2024, 6, 11, 9, 15, 0), reloaded.NextWorkingTime(new DateTime(2024, 6, 11, 9, 15, 0)));
        }
    }
}
