namespace OBDAVIA.Controls
{
    using System;
    using System.Windows.Forms;
    using OBDAVIA.Library;

    public partial class SystemView
    {
        /// <summary>
        /// Schedules a new job, as the main window asks when a pack is added to the schedule:
        /// the schedule dialog opens on the given modeler with the given file and name (an empty
        /// string leaves that field alone). Needs a logged-in user who may add jobs.
        /// </summary>
        public void ShowJobDialog(string modelerName, string cmbFile, string jobName)
        {
            if (!UIController.Instance.CheckLogin() || !Job.CanAddObject())
                return;

            using (UI.ScheduleJobDialog dlg = new UI.ScheduleJobDialog())
            {
                JobMgr.Instance.StopJobRefresh();
                try
                {
                    if (jobName.Length > 0)
                        dlg.ScheduleJobControl.JobName = jobName;
                    if (cmbFile.Length > 0)
                    {
                        dlg.ScheduleJobControl.CmbFile = cmbFile;
                        dlg.ScheduleJobControl.TypeOfSchedule = UI.ScheduleJobControl.ScheduleType.PackedJob;
                    }
                    if (modelerName.Length > 0)
                        dlg.SelectedModelerName = modelerName;
                    dlg.ShowDialog(this);
                    if (dlg.SelectedModelerName.Length > 0)
                        ModelerMgr.Instance.UpdateModelerNow(dlg.SelectedModelerName);
                }
                finally
                {
                    JobMgr.Instance.StartJobRefresh();
                }
            }
        }

        /// <summary>
        /// The Administration item at the end of the view's menu (which the main window copies
        /// into its Systems menu): users, groups, printers and settings, for a logged-in user.
        /// </summary>
        private void AddAdminMenuItem()
        {
            ToolStripMenuItem adminItem = new ToolStripMenuItem("Administration...");
            adminItem.Name = "administrationToolStripMenuItem";
            adminItem.Click += new EventHandler(this.administrationToolStripMenuItem_Click);
            this.contextMenuMain.Items.Add(adminItem);
        }

        private void administrationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (UIController.Instance.CheckLogin())
                UIController.Instance.ShowAdmin(this.SelectedModeler);
        }
    }
}
