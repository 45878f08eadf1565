using System;
using System.ComponentModel;
using ILOG.Views.Gantt.Windows.Forms;
using Xunit;

namespace Tests.ILOGViewsGantt
{
    public class LicenceTests
    {
        [Fact]
        public void ViewsStopAtTheLicenceCheck()
        {
            // No licence key is installed: every view refuses to be created.
            Assert.Throws<LicenseException>(() => new GanttChart());
            Assert.Throws<LicenseException>(() => new ScheduleChart());
            Assert.Throws<LicenseException>(() => new ResourceTable());
        }

        [Fact]
        public void WebControlsStopAtTheLicenceCheck()
        {
            // The Web controls check the licence of the view they wrap before using it.
            Assert.Throws<LicenseException>(() => new ILOG.Views.Gantt.Web.UI.GanttChart());
            Assert.Throws<LicenseException>(() => new ILOG.Views.Gantt.Web.UI.ActivityTable());
        }
    }
}
