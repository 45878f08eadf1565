using System;
using System.Windows.Forms;
using OBDAVIA.Library;

namespace OBDAVIA.UI
{
    /// <summary>
    /// The dialog that schedules a new job on a modeler or edits one on the schedule: a
    /// ScheduleJobControl with OK and Cancel. OK closes it only when the job was saved.
    /// </summary>
    public partial class ScheduleJobDialog : Form
    {
        public ScheduleJobDialog()
        {
            InitializeComponent();
        }

        public ScheduleJobControl ScheduleJobControl
        {
            get { return scheduleJobControl1; }
        }

        public string SelectedModelerName
        {
            get { return scheduleJobControl1.SelectedModelerName; }
            set { scheduleJobControl1.InitScheduleJob(ModelerMgr.Instance.GetModeler(value), true); }
        }

        public void EditJob(Job job)
        {
            this.Text = Properties.Resources.EditJob;
            scheduleJobControl1.EditJob(job);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            bool saved = scheduleJobControl1.DoScheduleJob();
            scheduleJobControl1.ApprovedJobSystemMismatch = false;
            if (saved)
                this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
