/*
 * Checks that bar style collections raise CollectionChanged once for each add, insert and remove.
 */
using System;
using ILOG.Views.Gantt.Windows.Forms;
using Xunit;

namespace Tests.ILOGViewsGantt
{
    public class BarStyleCollectionTests
    {
        [Fact]
        public void EveryChangeRaisesCollectionChanged()
        {
            // A collection of its own does not listen to its styles, yet each change is reported.
            var styles = new ActivityBarStyleCollection();
            int changes = 0;
            styles.CollectionChanged += (s, e) => changes++;
            var style = new ActivityBarStyle();
            styles.Add(style);
            styles.Insert(0, new ActivityBarStyle());
            styles.Remove(style);
            // One change each for the add, the insert and the remove.
            Assert.Equal(3, changes);

            var calendarStyles = new CalendarViewBarStyleCollection();
            int calendarChanges = 0;
            calendarStyles.CollectionChanged += (s, e) => calendarChanges++;
            // The calendar view collection reports its single add the same way.
            calendarStyles.Add(new CalendarViewBarStyle());
            Assert.Equal(1, calendarChanges);
        }
    }
}
