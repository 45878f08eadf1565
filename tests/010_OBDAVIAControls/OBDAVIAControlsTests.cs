using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using OBDAVIA.Controls;
using OBDAVIA.Library;
using OBDAVIA.UI.ILog;
using Tests.OBDAVIAUI;
using Xunit;

namespace Tests.OBDAVIAControls
{
    /// <summary>
    /// The scheduling views the main window loads from OBDAVIAControls. The gantt chart checks
    /// the gantt library's licence and no key is made, so the system view stays behind that check;
    /// the jobs and pack pages need none. Database-bound (the SQL Server stand-in must be
    /// running); WinForms: run under xvfb-run.
    /// </summary>
    [Trait("Needs", "Database")]
    public class OBDAVIAControlsTests : IDisposable
    {
        public OBDAVIAControlsTests()
        {
            Fixtures.Printers("C1 hana");
            Fixtures.LogIn();
        }

        public void Dispose() => Fixtures.LogOut();

        [Fact]
        public void TheSystemViewStaysBehindTheGanttLicenceCheck()
        {
            // What the main window does for its Schedule tab; it catches the refusal.
            Exception refused = Record.Exception(() => System.Reflection.Assembly.Load("OBDAVIAControls").CreateInstance("OBDAVIA.Controls.SystemView"));
            Assert.IsType<LicenseException>(refused.GetBaseException());
        }

        [Fact]
        public void TheJobsTabListsTheJobsAndPicksOneOnTheSchedule()
        {
            JobList jobs = JobMgr.Instance.Jobs;
            Job job = JobMgr.Instance.AddJob();
            job.Name = "Gear " + Guid.NewGuid().ToString("N").Substring(0, 6);
            job.ModelerName = "C1";
            job.Type = "Maintenance";
            job.StartTime = DateTime.Today.AddDays(4).AddHours(8);
            job.EndTime = job.StartTime.AddHours(1);
            JobMgr.Instance.SaveJobs();

            UIController.Instance.ShowJobsTab();
            JobsTabPage page = JobsTabPage.Instance;
            Assert.True(page.FloatForm.Visible);
            ListViewItem row = page.JobItems.Cast<ListViewItem>().Single(i => i.Text == job.Name);
            Assert.Equal("C1", row.SubItems[1].Text);

            Job picked = null;
            JobSelectedEventHandeler pick = (s, e) => picked = e.Job;
            GanttModelMgr.Instance.JobSelectedEvent += pick;
            try
            {
                row.Selected = true;
                typeof(JobsTabPage).GetMethod("lvJobs_DoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(page, new object[] { page, EventArgs.Empty });
            }
            finally
            {
                GanttModelMgr.Instance.JobSelectedEvent -= pick;
                page.FloatForm.Close();
            }
            Assert.Equal(job.JobID, picked.JobID);
        }

        [Fact]
        public void ThePackTabOpensWithThePackEditorForALoggedInUser()
        {
            UIController.Instance.ShowPackTab();
            PackTabPage page = PackTabPage.Instance;
            try
            {
                Assert.True(page.FloatForm.Visible);
                Assert.Contains(page.PackControl, page.FloatForm.Controls.Cast<Control>());
            }
            finally
            {
                page.FloatForm.Close();
            }
        }
    }
}
