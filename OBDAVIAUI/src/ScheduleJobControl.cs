using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using OBDAVIA.Library;
using OBDAVIA.UI.ILog;
using OBDAVIA.Utilities.ErrorHandling;
using PackMethods;

namespace OBDAVIA.UI
{
    /// <summary>
    /// The fields of one job on the schedule: its printer (modeler), type, name, build file
    /// (for a scheduled job), start, length (for a reservation or maintenance) and note.
    /// DoScheduleJob checks them and saves the job through the job manager: a new one, or the
    /// one given to EditJob.
    /// </summary>
    public partial class ScheduleJobControl : UserControl
    {
        /// <summary>The longest job name the printers' queues take.</summary>
        public const int MaxJobNameLength = 50;

        /// <summary>What the control schedules: a job the user fills in, a job being edited, or
        /// the pack handed over by the Pack tab (its file and name are given).</summary>
        public enum ScheduleType
        {
            NewJob,
            EditJob,
            PackedJob,
        }

        public const string ScheduledJobType = "Scheduled Job";
        public const string ReservationType = "Reservation";
        public const string MaintenanceType = "Maintenance";

        private ScheduleType typeOfSchedule = ScheduleType.NewJob;
        private Job editedJob;
        private JobFile jobFile;
        private string jobFileName = string.Empty;
        private List<CmbInfo> jobFileCmbInfoList;
        private bool approvedJobSystemMismatch;

        public ScheduleJobControl()
        {
            InitializeComponent();
            cbJobType.Items.AddRange(new object[] { ScheduledJobType, ReservationType, MaintenanceType });
            cbJobType.SelectedIndex = 0;
            txtJobName.MaxLength = MaxJobNameLength;
            dtpStart.Value = DateTime.Now;
        }

        public ScheduleType TypeOfSchedule
        {
            get { return typeOfSchedule; }
            set
            {
                typeOfSchedule = value;
                // The pack's file comes from the Pack tab and is not picked here.
                bool packed = value == ScheduleType.PackedJob;
                txtCmbFile.ReadOnly = packed;
                btnBrowse.Enabled = !packed;
                cbJobType.Enabled = !packed;
                if (packed)
                    cbJobType.SelectedItem = ScheduledJobType;
            }
        }

        /// <summary>Set once the user agreed to schedule a file made for another system type;
        /// cleared by the caller after each scheduling.</summary>
        public bool ApprovedJobSystemMismatch
        {
            get { return approvedJobSystemMismatch; }
            set { approvedJobSystemMismatch = value; }
        }

        public string JobName
        {
            get { return txtJobName.Text.Trim(); }
            set
            {
                string name = value ?? string.Empty;
                txtJobName.Text = name.Length > MaxJobNameLength ? name.Substring(0, MaxJobNameLength) : name;
            }
        }

        public string JobType
        {
            get { return (string)cbJobType.SelectedItem; }
            set { cbJobType.SelectedItem = value; }
        }

        public string CmbFile
        {
            get { return txtCmbFile.Text.Trim(); }
            set { txtCmbFile.Text = value ?? string.Empty; }
        }

        /// <summary>The models of the pack, each with its settings, stored with the job file.</summary>
        public List<CmbInfo> JobFileCmbInfoList
        {
            get { return jobFileCmbInfoList; }
            set { jobFileCmbInfoList = value; }
        }

        public DateTime StartTime
        {
            get { return dtpStart.Value; }
            set { dtpStart.Value = value; }
        }

        /// <summary>The length of a reservation or maintenance; a build takes its file's time.</summary>
        public TimeSpan Duration
        {
            get { return new TimeSpan((int)nudHours.Value, (int)nudMinutes.Value, 0); }
            set
            {
                nudHours.Value = Math.Min(nudHours.Maximum, (decimal)Math.Floor(value.TotalHours));
                nudMinutes.Value = value.Minutes;
            }
        }

        public string Note
        {
            get { return txtNote.Text; }
            set { txtNote.Text = value ?? string.Empty; }
        }

        public string SelectedModelerName
        {
            get { return cbModelers.SelectedItem == null ? string.Empty : ((Modeler)cbModelers.SelectedItem).Name; }
            set
            {
                LoadModelers();
                Modeler modeler = string.IsNullOrEmpty(value) ? null : ModelerMgr.Instance.GetModeler(value);
                cbModelers.SelectedItem = modeler;
            }
        }

        public Modeler SelectedModeler
        {
            get { return cbModelers.SelectedItem as Modeler; }
        }

        public void SetSelectedModeler(Modeler modeler)
        {
            SelectedModelerName = modeler == null ? string.Empty : modeler.Name;
        }

        /// <summary>
        /// Readies a new job on the modeler: a scheduled job whose file (already set) gives its
        /// length, starting at the modeler's next free time when setStartTime is set.
        /// </summary>
        public void InitScheduleJob(Modeler modeler, bool setStartTime)
        {
            editedJob = null;
            SetSelectedModeler(modeler);
            if (CmbFile.Length > 0)
                JobType = ScheduledJobType;
            ReadJobFile();
            if (setStartTime && modeler != null)
                StartTime = NextAvailableStart(modeler, DateTime.Now);
        }

        /// <summary>Fills the fields from a job on the schedule; DoScheduleJob then saves the
        /// changes to it.</summary>
        public void EditJob(Job job)
        {
            editedJob = job;
            typeOfSchedule = ScheduleType.EditJob;
            SelectedModelerName = job.ModelerName;
            JobType = job.Type;
            JobName = job.Name;
            jobFile = job.JobFile;
            jobFileName = jobFile == null ? string.Empty : jobFile.Filename;
            txtCmbFile.Text = jobFileName;
            StartTime = job.StartTime;
            Duration = job.Duration;
            Note = job.Note;
            ShowJobFileInfo();
        }

        /// <summary>
        /// A file made for another system type than the modeler's is scheduled only when the
        /// user agrees (ApprovedJobSystemMismatch is then set). An unreadable file is refused.
        /// </summary>
        public bool CheckJobAgainstModeler(JobFile jobFile, Modeler modeler)
        {
            if (jobFile == null)
            {
                MessageBox.Show(this, Properties.Resources.CmbFileUnreadable, Properties.Resources.ScheduleJob);
                return false;
            }
            if (modeler == null)
            {
                MessageBox.Show(this, Properties.Resources.NoModelerSelected, Properties.Resources.ScheduleJob);
                return false;
            }
            if (approvedJobSystemMismatch || jobFile.MachineType.Length == 0 || modeler.IsCompatibleModeler(jobFile.MachineType))
                return true;
            string msg = string.Format(Properties.Resources.JobSystemMismatch, jobFile.MachineType, modeler.Name, modeler.Type);
            if (MessageBox.Show(this, msg, Properties.Resources.ScheduleJob, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                approvedJobSystemMismatch = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the fields and saves the job. Returns false, after telling the user why, when
        /// a field is missing or wrong, the start falls on another job of the modeler, or the
        /// save fails.
        /// </summary>
        public bool DoScheduleJob()
        {
            string error = CheckFields(out TimeSpan length);
            if (error != null)
            {
                MessageBox.Show(this, error, Properties.Resources.ScheduleJob);
                return false;
            }
            if (JobType == ScheduledJobType && !CheckJobAgainstModeler(jobFile, SelectedModeler))
                return false;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                JobList jobs = JobMgr.Instance.Jobs;
                Job job = editedJob ?? JobMgr.Instance.AddJob();
                job.ModelerName = SelectedModelerName;
                job.Name = JobName;
                job.Type = JobType;
                job.StartTime = StartTime;
                job.EndTime = StartTime.Add(length);
                job.Note = Note;
                if (JobType == ScheduledJobType)
                {
                    if (job.JobFile != jobFile)
                        job.JobFile = jobFile;
                }
                else
                {
                    job.JobFile = null;
                    job.JobFileID = 0;
                }
                if (editedJob != null)
                    JobMgr.Instance.SaveJobsForJob(job.JobID);
                else
                    JobMgr.Instance.SaveJobs();
                editedJob = job;
                typeOfSchedule = typeOfSchedule == ScheduleType.PackedJob ? typeOfSchedule : ScheduleType.EditJob;
                return true;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
                MessageBox.Show(this, string.Format(Properties.Resources.ScheduleJobFailed, ex.Message), Properties.Resources.ScheduleJob);
                return false;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>The job saved last, or the one being edited.</summary>
        public Job Job
        {
            get { return editedJob; }
        }

        /// <summary>Null when the fields make a job; else what is wrong. length is the job's
        /// length: its file's build time for a build, the entered length otherwise.</summary>
        private string CheckFields(out TimeSpan length)
        {
            length = Duration;
            Modeler modeler = SelectedModeler;
            if (modeler == null)
                return Properties.Resources.NoModelerSelected;
            if (JobName.Length == 0)
                return Properties.Resources.NoJobName;
            if (JobType == ScheduledJobType)
            {
                if (CmbFile.Length == 0 || !File.Exists(CmbFile))
                    return Properties.Resources.NoCmbFile;
                ReadJobFile();
                if (jobFile == null)
                    return Properties.Resources.CmbFileUnreadable;
                length = jobFile.BuildTime;
            }
            if (length <= TimeSpan.Zero)
                return Properties.Resources.NoDuration;
            if (editedJob == null && StartTime < DateTime.Now.AddMinutes(-1))
                return Properties.Resources.StartInPast;

            DateTime end = StartTime.Add(length);
            foreach (Job other in JobMgr.Instance.Jobs)
            {
                if (other == editedJob || other.Deleted || other.ModelerName != modeler.Name)
                    continue;
                if (other.StartTime < end && StartTime < other.EndTime)
                    return string.Format(Properties.Resources.JobOverlaps, other.Name, NextAvailableStart(modeler, StartTime));
            }
            return null;
        }

        private DateTime NextAvailableStart(Modeler modeler, DateTime from)
        {
            AdminSettings settings = AdminCache.AdminSettings;
            return ScheduleMgr.GetNextAvailableStartTime(modeler, from,
                settings == null ? null : settings.WorkCalendar, settings != null && settings.ApplyWorkingHours);
        }

        /// <summary>Reads the header of the file named in the file field once per file name;
        /// the pack's models, when given, go with it.</summary>
        private void ReadJobFile()
        {
            string name = CmbFile;
            if (name == jobFileName && (jobFile != null || name.Length == 0))
                return;
            jobFileName = name;
            jobFile = null;
            if (name.Length > 0 && File.Exists(name))
            {
                int errCode;
                jobFile = CmbUtils.GetCmbJobFile(name, out errCode);
                if (jobFile != null)
                {
                    if (jobFileCmbInfoList != null && jobFileCmbInfoList.Count > 0)
                    {
                        foreach (CmbInfo info in jobFileCmbInfoList)
                        {
                            CmbFileInfo cfi = CmbUtils.GetCmbInfo(info);
                            if (cfi != null)
                                jobFile.AssociatedCmbFileInfoList.Add(cfi);
                        }
                    }
                    else
                    {
                        CmbFileInfo cfi = CmbUtils.GetCmbInfo(jobFile);
                        if (cfi != null)
                            jobFile.AssociatedCmbFileInfoList.Add(cfi);
                    }
                }
            }
            ShowJobFileInfo();
        }

        private void ShowJobFileInfo()
        {
            if (jobFile == null)
            {
                lblFileInfo.Text = string.Empty;
                return;
            }
            lblFileInfo.Text = string.Format(Properties.Resources.JobFileInfo,
                jobFile.MachineType, jobFile.PartMaterial, jobFile.SupportMaterial,
                (int)jobFile.BuildTime.TotalHours, jobFile.BuildTime.Minutes);
            if (JobType == ScheduledJobType)
                Duration = jobFile.BuildTime;
        }

        private void LoadModelers()
        {
            if (cbModelers.DataSource == null && LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                try
                {
                    cbModelers.DataSource = ModelerMgr.Instance.Modelers;
                    cbModelers.DisplayMember = "Name";
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
            }
        }

        private void ScheduleJobControl_Load(object sender, EventArgs e)
        {
            if (DesignMode)
                return;
            string selected = SelectedModelerName;
            LoadModelers();
            if (selected.Length > 0)
                SelectedModelerName = selected;
        }

        private void cbJobType_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool build = JobType == ScheduledJobType;
            lblCmbFile.Enabled = txtCmbFile.Enabled = build;
            btnBrowse.Enabled = build && typeOfSchedule != ScheduleType.PackedJob;
            nudHours.Enabled = nudMinutes.Enabled = !build;
        }

        private void txtCmbFile_Leave(object sender, EventArgs e)
        {
            ReadJobFile();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = Properties.Resources.CmbFileFilter;
                if (CmbFile.Length > 0)
                    dlg.FileName = CmbFile;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    CmbFile = dlg.FileName;
                    if (JobName.Length == 0)
                        JobName = Path.GetFileNameWithoutExtension(dlg.FileName.EndsWith(".gz", StringComparison.OrdinalIgnoreCase)
                            ? Path.GetFileNameWithoutExtension(dlg.FileName) : dlg.FileName);
                    ReadJobFile();
                }
            }
        }

        private void btnNextAvailable_Click(object sender, EventArgs e)
        {
            if (SelectedModeler != null)
                StartTime = NextAvailableStart(SelectedModeler, DateTime.Now);
        }
    }
}
