using System;
using ILOG.Views.Gantt;
using ILOG.Views.Gantt.Data;
using OBDAVIA.Library;

namespace OBDAVIA.UI.ILog
{
    /// <summary>
    /// A bar on a modeler's row for one job of the job list. The texts the bar styles and
    /// tooltips read (Name, Type, Status, OwnerName, materials, ...) are copied from the job by
    /// Update.
    /// </summary>
    public class JobActivity : BaseActivity
    {
        private Job job;

        public JobActivity(SimpleGanttModel model, Job job) : base(model)
        {
            this.IsSelected = false;
            this.Update(job);
        }

        public Job Job
        {
            get { return job; }
        }

        public override bool IsCompleted
        {
            get { return job != null && job.BuildState == Job.BuildStates.Complete; }
        }

        /// <summary>
        /// Takes the job's values; the ID is the job's id so the activity is found again after
        /// the job list is fetched anew.
        /// </summary>
        public virtual void Update(Job job)
        {
            this.job = job;
            this.ID = GanttModelMgr.JobActivityID(job);
            this.Name = job.Name ?? string.Empty;
            this.JobIDStr = job.JobID.ToString();
            this.Type = job.Type ?? string.Empty;
            this.Status = job.Status ?? string.Empty;
            this.OwnerName = job.OwnerName ?? string.Empty;
            this.Note = job.Note ?? string.Empty;
            this.PackString = job.PartList ?? string.Empty;
            this.Created = job.Created;
            this.PartTip = job.PartTip ?? string.Empty;
            this.PartMaterial = job.PartMaterial ?? string.Empty;
            this.SupportTip = job.SupportTip ?? string.Empty;
            this.SupportMaterial = job.SupportMaterial ?? string.Empty;
            this.SystemType = job.JobFile != null ? (job.JobFile.MachineType ?? string.Empty) : string.Empty;
            DateTime end = job.EndTime > job.StartTime ? job.EndTime : job.StartTime.AddMinutes(1);
            this.TimeInterval = new DateTimeInterval(job.StartTime, end);
        }
    }

    /// <summary>
    /// A job that sits in the modeler's own queue (downloaded). It shows the queue times the
    /// printer reports.
    /// </summary>
    public class QueueActivity : JobActivity
    {
        private string elapsedTime = string.Empty;
        private string timeRemaining = string.Empty;

        public QueueActivity(SimpleGanttModel model, Job job) : base(model, job)
        {
        }

        public string ElapsedTime
        {
            get { return elapsedTime; }
            set { elapsedTime = value ?? string.Empty; }
        }

        public string TimeRemaining
        {
            get { return timeRemaining; }
            set { timeRemaining = value ?? string.Empty; }
        }
    }

    /// <summary>
    /// A job that came onto the printer's queue without being scheduled (type "Unscheduled Job").
    /// </summary>
    public class UnscheduledJobActivity : QueueActivity
    {
        public UnscheduledJobActivity(SimpleGanttModel model, Job job) : base(model, job)
        {
        }
    }

    /// <summary>
    /// The progress bar of the job a modeler is building: from its start to its end, with the
    /// part done as WorkComplete.
    /// </summary>
    public class StatusActivity : BaseActivity
    {
        public StatusActivity(SimpleGanttModel model) : base(model)
        {
            this.IsSelected = false;
        }

        public bool IsStatus
        {
            get { return true; }
        }
    }
}
