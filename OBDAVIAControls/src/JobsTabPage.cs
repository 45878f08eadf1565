/*
 * Keeps one shared jobs page through Instance, which builds a new page once the old one is
 * disposed. The constructor restores the saved pin state and float placement, subscribes to the
 * job manager's list-change event and fills the list. Each change refills it on the UI thread.
 * Docking and pin clicks write the current placement and pin state back to the settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using OBDAVIA.Library;
using OBDAVIA.UI.ILog;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Controls
{
  /// <summary>
  /// Floating tab page with the list of jobs on the schedule: name, system, type, status, start,
  /// end and owner, refreshed whenever the job manager's list changes. Double-clicking a job
  /// shows it on the schedule. Its pinned state and float bounds are kept in JobsTabSettings.
  /// </summary>
  public class JobsTabPage : OBDAVIA.UI.FloatTabPage
  {
    private static JobsTabPage instance;

    private ListView lvJobs;

    /// <summary>The page, made on first use.</summary>
    public static JobsTabPage Instance
    {
      get
      {
        // A disposed page is replaced rather than returned, so callers never get a dead control.
        if (instance == null || instance.IsDisposed)
          instance = new JobsTabPage();
        return instance;
      }
    }

    public JobsTabPage()
    {
      InitializeComponent();

      // In the designer only the controls are built; the settings and the job manager are left
      // untouched.
      if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
        return;

      Pinned = Properties.JobsTabSettings.Default.TabPinned;
      FormStartPosition = Properties.JobsTabSettings.Default.FloatFormStartPosition;
      // Saved location and size apply only when the start position is Manual, which
      // OnBeforeTabDock sets; otherwise the float form starts at its minimum size.
      if (FormStartPosition == System.Windows.Forms.FormStartPosition.Manual)
      {
        FormLocation = Properties.JobsTabSettings.Default.FloatFormLocation;
        FormSize = Properties.JobsTabSettings.Default.FloatFormSize;
      }
      else
        FormSize = FormMinimumSize;

      JobMgr.Instance.JobListUpdatedEvent += new EventHandler(this.JobMgr_JobListUpdatedEvent);
      FillJobs();
    }

    private void InitializeComponent()
    {
      this.lvJobs = new ListView();
      this.SuspendLayout();

      this.lvJobs.Dock = DockStyle.Fill;
      this.lvJobs.FullRowSelect = true;
      this.lvJobs.HideSelection = false;
      this.lvJobs.MultiSelect = false;
      this.lvJobs.Name = "lvJobs";
      this.lvJobs.View = View.Details;
      this.lvJobs.Columns.Add("Job", 180);
      this.lvJobs.Columns.Add("System", 110);
      this.lvJobs.Columns.Add("Type", 100);
      this.lvJobs.Columns.Add("Status", 100);
      this.lvJobs.Columns.Add("Start", 130);
      this.lvJobs.Columns.Add("End", 130);
      this.lvJobs.Columns.Add("Owner", 110);
      this.lvJobs.DoubleClick += new EventHandler(this.lvJobs_DoubleClick);

      this.Controls.Add(this.lvJobs);
      this.Name = "JobsTabPage";
      this.Text = "Jobs";
      this.ResumeLayout(false);
    }

    /// <summary>The jobs as listed, one row a job, in start order.</summary>
    public ListView.ListViewItemCollection JobItems
    {
      get { return lvJobs.Items; }
    }

    private void FillJobs()
    {
      try
      {
        lvJobs.BeginUpdate();
        lvJobs.Items.Clear();
        System.Collections.Generic.List<Job> jobs = new System.Collections.Generic.List<Job>();
        foreach (Job job in JobMgr.Instance.Jobs)
        {
          // Jobs flagged Deleted are left out of the page.
          if (!job.Deleted)
            jobs.Add(job);
        }
        jobs.Sort(delegate(Job a, Job b) { return a.StartTime.CompareTo(b.StartTime); });
        foreach (Job job in jobs)
        {
          ListViewItem item = new ListViewItem(new string[] {
            job.Name, job.ModelerName, job.Type, job.Status,
            job.StartTime.ToString("g"), job.EndTime.ToString("g"), job.OwnerName });
          // The Job rides on the row so a double-click can pass it straight to the schedule.
          item.Tag = job;
          lvJobs.Items.Add(item);
        }
      }
      catch (Exception ex)
      {
        ExceptionManager.Publish(ex);
      }
      finally
      {
        // Runs even when filling fails, so the list is never left with its updates suspended.
        lvJobs.EndUpdate();
      }
    }

    private void JobMgr_JobListUpdatedEvent(object sender, EventArgs e)
    {
      if (this.IsDisposed)
        return;
      // The event may be raised off the UI thread; BeginInvoke queues the refill there without
      // blocking the raiser.
      if (this.InvokeRequired)
        this.BeginInvoke(new MethodInvoker(FillJobs));
      else
        FillJobs();
    }

    private void lvJobs_DoubleClick(object sender, EventArgs e)
    {
      if (lvJobs.SelectedItems.Count > 0)
        GanttModelMgr.Instance.SelectJob((Job)lvJobs.SelectedItems[0].Tag);
    }

    protected override void OnBeforeTabDock()
    {
      // Each chained assignment sets both the page and the saved settings, so the next page
      // restores these float bounds.
      Properties.JobsTabSettings.Default.FloatFormStartPosition = FormStartPosition = FormStartPosition.Manual;
      Properties.JobsTabSettings.Default.FloatFormLocation = FormLocation = FloatForm.Location;
      Properties.JobsTabSettings.Default.FloatFormSize = FormSize = FloatForm.Size;
      Properties.JobsTabSettings.Default.Save();

      TabParent.Focus();
    }

    protected override void OnPinClick(object sender, EventArgs e)
    {
      base.OnPinClick(sender, e);
      // Read after the base call has toggled the pin, so the new state is saved.
      Properties.JobsTabSettings.Default.TabPinned = Pinned;
      Properties.JobsTabSettings.Default.Save();
    }
  }
}
