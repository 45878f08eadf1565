/*
 * Drives the scheduling UI through its singletons with a logged-in user and one printer fixture
 * named C1. It loads the system view by reflection, opens the jobs, admin and pack pages, and
 * downloads a job from the schedule on a separate UI thread. The constructor writes the printer
 * fixture and logs in before each test, and Dispose logs out after it. Tests that change shared
 * settings put them back in finally blocks.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ILOG.Views.Gantt.Data;
using OBDAVIA.Controls;
using OBDAVIA.Library;
using OBDAVIA.UI;
using OBDAVIA.UI.ILog;
using Tests.OBDAVIALibrary;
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
            // C1 is the printer name that the jobs and download tests use as ModelerName.
            Fixtures.Printers("C1 hana");
            Fixtures.LogIn();
        }

        public void Dispose() => Fixtures.LogOut();

        [Fact]
        public void TheSystemViewStaysBehindTheGanttLicenceCheck()
        {
            // What the main window does for its Schedule tab; it catches the refusal.
            Exception refused = Record.Exception(() => System.Reflection.Assembly.Load("OBDAVIAControls").CreateInstance("OBDAVIA.Controls.SystemView"));
            // CreateInstance wraps an exception thrown by a constructor in a
            // TargetInvocationException, so GetBaseException is taken to reach the
            // LicenseException.
            Assert.IsType<LicenseException>(refused.GetBaseException());
        }

        [Fact]
        public void TheJobsTabListsTheJobsAndPicksOneOnTheSchedule()
        {
            JobList jobs = JobMgr.Instance.Jobs;
            Job job = JobMgr.Instance.AddJob();
            // A six-character GUID suffix keeps the name unique, because Single below must find
            // exactly one row with it.
            job.Name = "Gear " + Guid.NewGuid().ToString("N").Substring(0, 6);
            job.ModelerName = "C1";
            job.Type = "Maintenance";
            // Four days ahead at 08:00, one hour long.
            job.StartTime = DateTime.Today.AddDays(4).AddHours(8);
            job.EndTime = job.StartTime.AddHours(1);
            JobMgr.Instance.SaveJobs();

            UIController.Instance.ShowJobsTab();
            JobsTabPage page = JobsTabPage.Instance;
            Assert.True(page.FloatForm.Visible);
            ListViewItem row = page.JobItems.Cast<ListViewItem>().Single(i => i.Text == job.Name);
            // Column 1 of the row holds the printer name.
            Assert.Equal("C1", row.SubItems[1].Text);

            Job picked = null;
            JobSelectedEventHandeler pick = (s, e) => picked = e.Job;
            GanttModelMgr.Instance.JobSelectedEvent += pick;
            try
            {
                row.Selected = true;
                // The double-click handler is private, so it is found by reflection and invoked
                // with the page as sender; the row is selected first so the handler has a
                // selection to act on.
                typeof(JobsTabPage).GetMethod("lvJobs_DoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(page, new object[] { page, EventArgs.Empty });
            }
            finally
            {
                // Unsubscribing and closing in finally means that a failed invoke does not leave
                // this test's handler on the singleton manager.
                GanttModelMgr.Instance.JobSelectedEvent -= pick;
                page.FloatForm.Close();
            }
            // If the event never fired, picked is null and this line throws, which also fails the
            // test.
            Assert.Equal(job.JobID, picked.JobID);
        }

        [Fact]
        public void DownloadOnTheScheduleReturnsOnTheUIThreadAndMarksTheJobDownloaded()
        {
            Job job = JobDownloadTests.Scheduled("C1");
            // Called before the gantt model is read, so the model includes the job just scheduled;
            // Single then requires exactly one reservation bar for it.
            GanttModelMgr.Instance.UpdateModelers();
            IReservation bar = GanttModelMgr.Instance.GanttModel.Activities.Cast<IActivity>().OfType<JobActivity>()
                .Single(a => a.Job.JobID == job.JobID).Reservations.Cast<IReservation>().Single();

            // The Schedule view's Download menu, on a UI thread: one with Windows Forms' context.
            var ui = new Thread(() =>
            {
                // DownloadJob runs where SynchronizationContext.Current is a Windows Forms
                // context, as on the real UI thread; the Join timeout catches a call that never
                // returns.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                UIController.Instance.DownloadJob(bar);
            }) { IsBackground = true };
            // Windows Forms needs a single-threaded apartment thread. IsBackground lets the
            // process exit even if this thread hangs past the 30-second Join.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(30)), "Download did not return");

            // The printer's queue file under ENGINE_PRINTERS must hold the job's tagged name, the
            // __!OBDAVIA marker followed by the job ID.
            Assert.Contains("__!OBDAVIA" + job.JobID, File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("ENGINE_PRINTERS"), "C1", "queue")));
            Assert.Equal(Job.DownloadStates.Downloaded, Job.GetJobFromID(job.JobID).DownloadState);
        }

        [Fact]
        public void ASettingSavedInTheAdminFormIsWhatTheAdminCacheReadsNext()
        {
            // Reading the settings first fills the cache before the form opens.
            AdminCache.GetCurrentAdminSettings();   // what the database holds, as the form shows it
            var changed = new AutoResetEvent(false);
            EventHandler onChange = (s, e) => changed.Set();
            AdminCache.AdminSettingsChangedEvent += onChange;
            UIController.Instance.ShowAdmin(null);
            AdminForm form = Application.OpenForms.OfType<AdminForm>().Single();
            // Controls are found by their designer names, and the settings tab is selected before
            // its controls are used.
            Fixtures.Find<TabControl>(form, "tabControl1").SelectedTab = Fixtures.Find<TabPage>(form, "tabSettings");
            NumericUpDown minutes = Fixtures.Find<NumericUpDown>(form, "nudMinutesBeforeDownload");
            decimal old = minutes.Value;
            try
            {
                // Adding 7 makes the new value differ from the stored one, whatever that was.
                minutes.Value = old + 7;
                Fixtures.Find<Button>(form, "btnSaveSettings").PerformClick();
                // The database's change notification clears the cache (the Schedule view reloads on it).
                Assert.True(changed.WaitOne(TimeSpan.FromSeconds(30)), "no change notification");
                // The cast is needed because the NumericUpDown holds a decimal while the cached
                // setting is an int.
                Assert.Equal((int)old + 7, AdminCache.AdminSettings.MinutesBeforeDownload);
            }
            finally
            {
                // The old value is saved back even when an assertion fails, because the settings
                // row is shared by all tests.
                minutes.Value = old;
                Fixtures.Find<Button>(form, "btnSaveSettings").PerformClick();
                changed.WaitOne(TimeSpan.FromSeconds(2));   // its notification, before the next test reads the cache
                AdminCache.AdminSettingsChangedEvent -= onChange;
                form.Close();
            }
        }

        [Fact]
        public void ThePackTabOpensWithThePackEditorForALoggedInUser()
        {
            UIController.Instance.ShowPackTab();
            PackTabPage page = PackTabPage.Instance;
            try
            {
                Assert.True(page.FloatForm.Visible);
                // The pack editor control must be a direct child of the float form.
                Assert.Contains(page.PackControl, page.FloatForm.Controls.Cast<Control>());
            }
            finally
            {
                page.FloatForm.Close();
            }
        }
    }
}
