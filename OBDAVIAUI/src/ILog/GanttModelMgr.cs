using System;
using System.Collections.Generic;
using ILOG.Views.Gantt;
using ILOG.Views.Gantt.Data;
using OBDAVIA.Library;

namespace OBDAVIA.UI.ILog
{
    /// <summary>
    /// The singleton that keeps the schedule's gantt model in step with the modeler manager
    /// (one ModelerResource a modeler, with the bar of the job it is building) and the job
    /// manager (one JobActivity a job on a known modeler, reserved on that modeler's row).
    /// </summary>
    public class GanttModelMgr
    {
        public static readonly GanttModelMgr Instance = new GanttModelMgr();

        private readonly SimpleGanttModel ganttModel = new SimpleGanttModel();
        private readonly Dictionary<string, ModelerResource> resources = new Dictionary<string, ModelerResource>();
        private readonly Dictionary<string, StatusActivity> statusActivities = new Dictionary<string, StatusActivity>();
        private ITimeIterator snapController;

        public event JobSelectedEventHandeler JobSelectedEvent;
        public event ModelerResourceUpdatedEventHandeler ModelerResourceUpdatedEvent;

        private GanttModelMgr()
        {
            // BaseActivity keeps IsSelected as a custom property of the model (the Selection bar
            // style reads it).
            ganttModel.CustomActivityProperties.Add("IsSelected", typeof(bool), false);
        }

        public SimpleGanttModel GanttModel
        {
            get { return ganttModel; }
        }

        /// <summary>The chart's snap controller, handed over whenever its snap unit changes.</summary>
        public ITimeIterator SnapController
        {
            get { return snapController; }
            set { snapController = value; }
        }

        internal static string JobActivityID(Job job)
        {
            return "job" + job.JobID;
        }

        /// <summary>Null when the modeler has no row.</summary>
        public ModelerResource GetModelerResource(string modelerName)
        {
            ModelerResource resource;
            if (modelerName != null && resources.TryGetValue(modelerName, out resource))
                return resource;
            return null;
        }

        /// <summary>Tells the views that a job was picked, so they can scroll to it.</summary>
        public void SelectJob(Job job)
        {
            if (JobSelectedEvent != null)
                JobSelectedEvent(this, new JobSelectedEventArgs(job));
        }

        public void RemoveActivity(IActivity activity)
        {
            if (activity != null && activity.IsInModel)
                ganttModel.Activities.Remove(activity);
        }

        /// <summary>
        /// Only job bars may be moved: status bars never, queued jobs never (the printer owns
        /// them), and a job only by a user who may edit it.
        /// </summary>
        public bool CanEditReservation(IReservation reservation)
        {
            if (reservation == null)
                return false;
            JobActivity activity = reservation.Activity as JobActivity;
            if (activity == null || activity is QueueActivity || activity.Job == null)
                return false;
            return Job.CanUserEditObject(activity.Job.UserID);
        }

        /// <summary>Adds a row for each new modeler, drops the rows of modelers gone, and
        /// refreshes every row's status and the jobs on them.</summary>
        public void UpdateModelers()
        {
            ganttModel.BeginUpdate();
            try
            {
                Dictionary<string, Modeler> current = new Dictionary<string, Modeler>();
                foreach (Modeler modeler in ModelerMgr.Instance.Modelers)
                    current[modeler.Name] = modeler;

                foreach (string name in new List<string>(resources.Keys))
                {
                    if (!current.ContainsKey(name))
                    {
                        ganttModel.Resources.Remove(resources[name]);
                        resources.Remove(name);
                        statusActivities.Remove(name);
                    }
                }
                foreach (Modeler modeler in current.Values)
                {
                    ModelerResource resource = GetModelerResource(modeler.Name);
                    if (resource == null)
                    {
                        resource = new ModelerResource(ganttModel, modeler);
                        resources[modeler.Name] = resource;
                        ganttModel.Resources.Add(resource);
                    }
                    else
                    {
                        resource.Modeler = modeler;
                    }
                }
            }
            finally
            {
                ganttModel.EndUpdate();
            }
            foreach (ModelerResource resource in new List<ModelerResource>(resources.Values))
                UpdateModelerStatus(resource.Modeler);
            UpdateJobs();
        }

        /// <summary>
        /// Redraws the modeler's status bar (the job it is building, from its start to its end,
        /// WorkComplete the layers done) and its queued jobs, then raises
        /// ModelerResourceUpdatedEvent.
        /// </summary>
        public void UpdateModelerStatus(Modeler modeler)
        {
            ModelerResource resource = GetModelerResource(modeler.Name);
            if (resource == null)
                return;
            resource.Modeler = modeler;

            StatusActivity status;
            statusActivities.TryGetValue(modeler.Name, out status);
            DateTime start, end;
            bool building = DateTime.TryParse(modeler.StartTime, out start);
            if (!DateTime.TryParse(modeler.EndTime, out end))
                end = DateTime.Now;
            if (end <= start)
                end = start.AddMinutes(1);

            if (!building)
            {
                if (status != null)
                {
                    RemoveActivity(status);
                    statusActivities.Remove(modeler.Name);
                }
            }
            else
            {
                if (status == null)
                {
                    status = new StatusActivity(ganttModel);
                    status.ID = "status" + modeler.Name;
                    statusActivities[modeler.Name] = status;
                }
                status.Name = modeler.JobName;
                status.Status = modeler.Status;
                status.OwnerName = modeler.JobOwner;
                status.Type = "Status";
                status.TimeInterval = new DateTimeInterval(start, end);
                int total = modeler.ModelerStatus.JobTotalLayers;
                status.WorkComplete = total > 0 ? Math.Min(1f, (float)modeler.ModelerStatus.JobCurrentLayer / total) : 0f;
                if (!status.IsInModel)
                {
                    ganttModel.Activities.Add(status);
                    ganttModel.Reservations.Add(ganttModel.NewReservation(status, resource));
                }
            }

            UpdateQueueTimes(modeler);

            if (ModelerResourceUpdatedEvent != null)
                ModelerResourceUpdatedEvent(this, new ModelerResourceUpdatedEventArgs(modeler));
        }

        /// <summary>The building job shows the printer's elapsed and remaining time; the
        /// other queued jobs their estimated build time.</summary>
        private void UpdateQueueTimes(Modeler modeler)
        {
            foreach (IActivity activity in ganttModel.Activities)
            {
                QueueActivity queued = activity as QueueActivity;
                if (queued == null || queued.Job.ModelerName != modeler.Name)
                    continue;
                if (modeler.IsCurrentJob(queued.Job))
                {
                    queued.ElapsedTime = modeler.ElapsedTime;
                    queued.TimeRemaining = modeler.TimeRemaining;
                }
                else
                {
                    queued.ElapsedTime = string.Empty;
                    ModelServer.Data.ModelerStatus.QueueItemRow row = modeler.ModelerStatus.GetQueueItem(queued.Job.JobID, queued.Job.QueueID ?? string.Empty);
                    queued.TimeRemaining = row == null ? string.Empty : row.estimatedBuildTime;
                }
            }
        }

        /// <summary>
        /// Makes the job bars match the job list: a bar for each job (not deleted) on a modeler
        /// that has a row, of the kind its state gives (queued on the printer, unscheduled, or
        /// scheduled), on that modeler's row; bars of jobs no longer listed are removed.
        /// </summary>
        public void UpdateJobs()
        {
            ganttModel.BeginUpdate();
            try
            {
                Dictionary<string, JobActivity> existing = new Dictionary<string, JobActivity>();
                foreach (IActivity activity in ganttModel.Activities)
                {
                    JobActivity jobActivity = activity as JobActivity;
                    if (jobActivity != null)
                        existing[jobActivity.ID] = jobActivity;
                }

                List<JobActivity> keep = new List<JobActivity>();
                foreach (Job job in JobMgr.Instance.Jobs)
                {
                    ModelerResource resource = job.Deleted ? null : GetModelerResource(job.ModelerName);
                    if (resource == null)
                        continue;

                    Type kind = ActivityKind(job, resource.Modeler);
                    JobActivity activity;
                    if (existing.TryGetValue(JobActivityID(job), out activity) && activity.GetType() == kind)
                    {
                        activity.Update(job);
                    }
                    else
                    {
                        if (activity != null)
                            RemoveActivity(activity);
                        activity = NewJobActivity(kind, job);
                        ganttModel.Activities.Add(activity);
                    }
                    keep.Add(activity);
                    existing.Remove(activity.ID);

                    // One reservation, on the job's modeler.
                    IReservation onRow = null;
                    foreach (IReservation reservation in new List<IReservation>(Reservations(activity)))
                    {
                        if (reservation.Resource == resource && onRow == null)
                            onRow = reservation;
                        else
                            ganttModel.Reservations.Remove(reservation);
                    }
                    if (onRow == null)
                        ganttModel.Reservations.Add(ganttModel.NewReservation(activity, resource));
                }

                foreach (JobActivity gone in existing.Values)
                    RemoveActivity(gone);
            }
            finally
            {
                ganttModel.EndUpdate();
            }
            foreach (ModelerResource resource in resources.Values)
                UpdateQueueTimes(resource.Modeler);
        }

        private static IEnumerable<IReservation> Reservations(IActivity activity)
        {
            foreach (IReservation reservation in activity.Reservations)
                yield return reservation;
        }

        /// <summary>
        /// "Unscheduled Job"s came onto a printer's queue unscheduled; a downloaded job the
        /// printer still holds is queued; any other job is a scheduled bar.
        /// </summary>
        internal static Type ActivityKind(Job job, Modeler modeler)
        {
            if (job.Type == "Unscheduled Job")
                return typeof(UnscheduledJobActivity);
            if (job.DownloadState == Job.DownloadStates.InQueue && modeler.ModelerStatus.GetQueueItem(job.JobID, job.QueueID ?? string.Empty) != null)
                return typeof(QueueActivity);
            return typeof(JobActivity);
        }

        private JobActivity NewJobActivity(Type kind, Job job)
        {
            if (kind == typeof(UnscheduledJobActivity))
                return new UnscheduledJobActivity(ganttModel, job);
            if (kind == typeof(QueueActivity))
                return new QueueActivity(ganttModel, job);
            return new JobActivity(ganttModel, job);
        }
    }
}
