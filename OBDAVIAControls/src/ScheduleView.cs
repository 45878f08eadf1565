/*
 * Shows jobs as reservations on a Gantt chart with one row per modeler resource, and turns mouse
 * actions on it into job operations. A right-click or double-click on the sheet hit-tests the
 * point and picks the job, queue or schedule menu. Each menu's Opening handler enables items by
 * role and job state. Each item handler hit-tests again at the menu's own location to find the
 * reservation, then calls UIController, JobMgr or ModelerMgr and refreshes the modeler through
 * UpdateModeler. Admin settings are cached in two fields, refreshed on Load and on every
 * AdminSettingsChangedEvent, and the sheet's snap controller is shared with the GanttModelMgr
 * singleton. Drags and resizes pass through OnBeforeEditActivity, which adjusts or rejects them
 * and saves the job.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using ILOG.Views.Gantt;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Windows.Forms;
using OBDAVIA.Library;
using OBDAVIA.UI.ILog;
using OBDAVIA.Utilities.Logging;

namespace OBDAVIA.Controls
{
    public partial class ScheduleView : SystemView
    {
        /// <summary>
        /// Copied from AdminCache by UpdateAdminSettings; while false, downloadTimeIsTooClose
        /// returns false, so no download warning is shown.
        /// </summary>
        private bool autoDownloadOn;
        /// <summary>
        /// Lead time in minutes from admin settings; downloadTimeIsTooClose adds a 5-minute leeway
        /// to it to get the warning window.
        /// </summary>
        private int minutesBeforeDownload;

        /// <summary>
        /// Raised on every mouse move over the sheet with the snapped date under the cursor; it is
        /// null-checked because it may have no subscribers.
        /// </summary>
        public event DateTimeStatusEventHandeler DateTimeStatusEvent;
        public delegate void DateTimeStatusEventHandeler(object sender,DateTimeStatusEventArgs e);

        /// <summary>
        /// Wires the snap submenu items and the main menu, which come from the base view, and hides
        /// the print, view and zoom items. It subscribes to GanttModelMgr job selection and gives
        /// the model manager the sheet's snap controller, so snapping on the model side matches the
        /// sheet.
        /// </summary>
        public ScheduleView()
        {
            InitializeComponent();

            contextMenuMain.Opening += new CancelEventHandler(contextMenuMain_Opening);
            snapToolStripMenuItem.DropDownOpening += new EventHandler(snapToolStripMenuItem_DropDownOpening);
            minuteToolStripMenuItem.Click += new EventHandler(minuteToolStripMenuItem_Click);
            hourToolStripMenuItem.Click += new EventHandler(hourToolStripMenuItem_Click);

            printToolStripMenuItem.Visible = false;
            viewToolStripMenuItem.Visible = false;
            zoomToolStripMenuItem.Visible = false;
            GanttModelMgr.Instance.JobSelectedEvent += new JobSelectedEventHandeler(Instance_JobSelectedEvent);
            // This must be assigned again whenever SnapUnit changes, as the minute and hour
            // handlers do.
            GanttModelMgr.Instance.SnapController = scheduleChart1.GanttSheet.SnapController;
            //
            // Have to set this so that tooltip does not disappear after a few seconds
            //
            scheduleChart1.GanttSheet.ToolTip.AutoPopDelay = 32767;
        }

        /// <summary>
        /// Applies the admin settings once before subscribing to later changes, so the
        /// working-times grid and download fields hold values from the start. The
        /// ReservationsChanging hook lets the view veto moves onto a busy resource.
        /// </summary>
        private void ScheduleView_Load(object sender, EventArgs e)
        {
            UpdateAdminSettings();
            AdminCache.AdminSettingsChangedEvent += new EventHandler(AdminCache_AdminSettingsChangedEvent);
            scheduleChart1.GanttSheet.BeginInteraction += new System.EventHandler(this.OnGanttSheetBeginInteraction);
            scheduleChart1.GanttSheet.EndInteraction += new System.EventHandler(this.OnGanttSheetEndInteraction);
            GanttModelMgr.Instance.GanttModel.ReservationsChanging += new ReservationsChangeEventHandler(OnGanttModelReservationsChanging);
        }

        /// <summary>
        /// Opens the dialog for a new job with no prefilled modeler, file or name.
        /// </summary>
        public void ShowJobDialog()
        {
            ShowJobDialog(null,string.Empty,string.Empty,string.Empty);
        }

        /// <summary>
        /// A null reservation schedules a new job; otherwise the reservation's job is edited.
        /// </summary>
        public void ShowJobDialog(IReservation reservation)
        {
            ShowJobDialog(reservation, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Returns without a dialog if the login check fails, or if a new job is requested and the
        /// user may not add jobs. Job refresh is stopped while the dialog is open; the finally
        /// block restarts it on every exit from the try, including the silent return when the user
        /// may not edit the job's owner. Empty strings mean "no prefill".
        /// </summary>
        public void ShowJobDialog(IReservation reservation, string modelerName, string cmbFile, string jobName)
        {

            if (!UIController.Instance.CheckLogin())
                return;
            bool scheduleNew = reservation == null;
            if (scheduleNew && !Job.CanAddObject())
                return;

            UI.ScheduleJobDialog dlg = new UI.ScheduleJobDialog();
            try
            {
                JobMgr.Instance.StopJobRefresh();
                // The cast assumes the reservation belongs to a job; the callers check for
                // JobActivity before calling.
                JobActivity activity = scheduleNew ? null : (JobActivity)reservation.Activity;
                if (activity != null)
                {
                    if (Job.CanUserEditObject(activity.Job.UserID))
                    {
                        dlg.EditJob(activity.Job);
                    }
                    else
                        return;
                }
                else
                {
                    if (modelerName.Length > 0)
                        dlg.SelectedModelerName = modelerName;
                    else
                    {
                        // With no modeler passed in, the first selected row in the chart is used
                        // if any row is selected.
                        IResource[] resources = this.scheduleChart1.GetSelectedResources();
                        if (resources.Length > 0)
                            dlg.SelectedModelerName = resources[0].Name;
                    }
                    if (jobName.Length > 0)
                    {
                        dlg.ScheduleJobControl.JobName = jobName;
                    }
                    if (cmbFile.Length > 0)
                    {
                        dlg.ScheduleJobControl.CmbFile = cmbFile;
                    }
                }
                dlg.ShowDialog(this);
                // DialogResult is not checked, so the modeler is updated whether the dialog was
                // accepted or cancelled.
                if (dlg.SelectedModelerName.Length > 0)
                    ModelerMgr.Instance.UpdateModelerNow(dlg.SelectedModelerName);
            }
            finally
            {
                dlg.Dispose();
                JobMgr.Instance.StartJobRefresh();
            }
        }

        /// <summary>
        /// Settings may change on a non-UI thread; BeginInvoke queues UpdateAdminSettings on the UI
        /// thread and returns before it runs.
        /// </summary>
        void AdminCache_AdminSettingsChangedEvent(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                SimpleDelegate d = new SimpleDelegate(UpdateAdminSettings);
                BeginInvoke(d);
                return;
            }
            UpdateAdminSettings();
        }

        /// <summary>
        /// Applies the work calendar and working-hours visibility to the grid and caches the two
        /// auto-download values.
        /// </summary>
        private void UpdateAdminSettings()
        {
            workingTimesGrid1.Calendar = AdminCache.AdminSettings.WorkCalendar;
            workingTimesGrid1.Visible = AdminCache.AdminSettings.ApplyWorkingHours;
            autoDownloadOn = AdminCache.AdminSettings.AutoDownload;
            minutesBeforeDownload = AdminCache.AdminSettings.MinutesBeforeDownload;
        }

        /// <summary>
        /// Scrolls so that the selected job starts one hour in from the left edge, e.g. a job at
        /// 14:00 makes 13:00 the first visible time. The modeler's row is brought to the top only
        /// when that resource has a row in the sheet.
        /// </summary>
        void Instance_JobSelectedEvent(object sender, JobSelectedEventArgs e)
        {
            scheduleChart1.FirstVisibleTime = e.Job.StartTime.AddHours(-1);
            ModelerResource res = GanttModelMgr.Instance.GetModelerResource(e.Job.ModelerName);
            if (res != null)
            { 
                int rowIndex = scheduleChart1.GanttSheet.GetRowIndex(res);
                if (rowIndex >= 0)
                    scheduleChart1.GanttTable.FirstVisibleRow = rowIndex;
            }
        }

        protected void OnGanttSheetBeginInteraction(object sender, EventArgs e)
        {
        }

        protected void OnGanttSheetEndInteraction(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only a change of a reservation's Resource is checked. The move is cancelled when the
        /// target resource already holds any reservation overlapping the activity's time interval.
        /// A null or empty result lets the move proceed, and time-only changes are never vetoed
        /// here.
        /// </summary>
        private void OnGanttModelReservationsChanging(object sender, ReservationsChangeEventArgs args)
        {
            if (args.Action == ReservationsAction.Modifying && args.Property == "Resource")
            {
                IResource resource = args.Value as IResource;
                if (resource != null)
                {
                    ICollection conflicts = resource.GetReservations(
                        args.Reservation.Activity.TimeInterval);
                    if (conflicts != null && conflicts.Count != 0)
                        args.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Routing by what lies under the cursor: a job reservation opens the job menu and a queue
        /// reservation opens the queue menu, in both cases only on a right-click. Anywhere else, a
        /// right-click opens the schedule menu and any other button hides it.
        /// </summary>
        protected override void OnGanttSheetMouseUp(object sender, MouseEventArgs e)
        {
            Point p = new Point(e.X, e.Y);

            // When the canvas is right-clicked, show the menu for the item under the cursor
            GanttSheet.HitTestInfo hit = scheduleChart1.GanttSheet.HitTest(p);
            if (hit.Type == GanttSheet.HitTestType.Reservation && hit.Reservation.Activity is JobActivity)
            {
                if (e.Button == MouseButtons.Right)
                {
                    contextMenuJob.Show(scheduleChart1.GanttSheet, e.Location);
                }
            }
            else if (hit.Type == GanttSheet.HitTestType.Reservation && hit.Reservation.Activity is QueueActivity)
            {
                if (e.Button == MouseButtons.Right)
                {
                    contextMenuQueue.Show(scheduleChart1.GanttSheet, e.Location);
                }
            }
            else
            {
                if (e.Button == MouseButtons.Right)
                {
                    contextMenuSchedule.Show(scheduleChart1.GanttSheet, e.Location);
                    return;
                }
                contextMenuSchedule.Visible = false;
            }
        }

        /// <summary>
        /// The EventArgs is cast to MouseEventArgs to get the point; only job reservations open the
        /// edit dialog.
        /// </summary>
        protected override void OnGanttSheetDoubleClick(object sender, EventArgs e)
        {
            Point p = new Point(((MouseEventArgs)e).X, ((MouseEventArgs)e).Y);
            GanttSheet.HitTestInfo hit = scheduleChart1.GanttSheet.HitTest(p);
            if (hit.Type == GanttSheet.HitTestType.Reservation && hit.Reservation.Activity is JobActivity)
            {
                ShowJobDialog(hit.Reservation);
            }
        }

        /// <summary>
        /// A right-click on a table row is left to the base view. A right-click elsewhere in the
        /// table opens the schedule menu, positioned relative to the whole chart rather than the
        /// sheet. Any other button hides that menu.
        /// </summary>
        protected override void OnGanttTableMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point p = new Point(e.X, e.Y);

                TreeTable.HitTestInfo hi = scheduleChart1.GanttTable.HitTest(p);
                if (hi.Type == TreeTable.HitTestType.Row)
                {
                    base.OnGanttTableMouseUp(sender, e);
                    return;
                }
                contextMenuSchedule.Show(scheduleChart1, e.Location);
            }
            else
            {
                contextMenuSchedule.Visible = false;
            }
        }

        /// <summary>
        /// The status date is snapped with the same controller the chart uses, so it shows where a
        /// drop would land.
        /// </summary>
        protected override void OnGanttSheetMouseMove(object sender, MouseEventArgs e)
        {
            Point p = new Point(e.X, e.Y);
            GanttSheet.HitTestInfo hit = scheduleChart1.GanttSheet.HitTest(p);
            if (DateTimeStatusEvent != null)
            {
                DateTimeStatusEvent(this,new DateTimeStatusEventArgs(ILogTimeUtils.SnapTime(scheduleChart1.GanttSheet.SnapController, hit.Date)));
            }
            //we want to change the cursor if we are over a job that the user can edit.
            bool jobIsReservation = hit.Type == GanttSheet.HitTestType.Reservation;
            // The move cursor appears only over reservations that GanttModelMgr says the user may
            // edit; everywhere else the default cursor is shown.
            bool canUserEditObj = jobIsReservation && GanttModelMgr.Instance.CanEditReservation(hit.Reservation);
            Cursor = (jobIsReservation && canUserEditObj) ? scheduleChart1.MoveCursor : Cursors.Default;
        }

        /// <summary>
        /// On a move, the requested interval is replaced by whatever CheckIntervalValidity returns
        /// for the old and new intervals. On a resize, "Scheduled Job" types are refused. Other
        /// types keep the activity's current start and take only the validated duration. Any action
        /// that is not cancelled ends with the job's times overwritten and saved at once.
        /// </summary>
        protected override void OnBeforeEditActivity(object sender, BeforeEditActivityEventArgs e)
        {
            Job job = ((JobActivity)e.Activity).Job;
            if (e.Action == ActivityBarStyle.EditAction.StartMove)
            {
                DateTimeInterval iOld = e.OldTimeInterval;     // Where old activity was
                DateTimeInterval iNew = e.NewTimeInterval;  // Where User wants it
                DateTimeInterval szNew = ILogUtils.CheckIntervalValidity(e.Activity, iOld, iNew);
                e.NewTimeInterval = szNew;
            }
            else if (e.Action == ActivityBarStyle.EditAction.StartEditDuration)
            {
                if(job.Type == "Scheduled Job")
                {   
                    e.Cancel = true;
                    return;
                }
                DateTimeInterval newInterval;

                // Both intervals are anchored at the current start, so the check compares only
                // durations.
                DateTimeInterval oldInterval = new DateTimeInterval(e.Activity.StartTime, e.OldTimeInterval.Duration);
                newInterval = new DateTimeInterval(e.Activity.StartTime, e.NewTimeInterval.Duration);
                newInterval.Duration = ILogUtils.CheckIntervalValidity(e.Activity, oldInterval, newInterval).Duration;
                e.NewTimeInterval = newInterval;
            }
            
            //check to make sure the job isnt inthe past
            if (e.NewTimeInterval.Start < DateTime.Now)
            {
                // A new start in the past is refused only if it is also earlier than the old
                // start. For example, with the time now 10:30 and an old start of 10:00, moving to
                // 10:15 is allowed and moving to 9:45 is cancelled.
                if (e.NewTimeInterval.Start < e.OldTimeInterval.Start)
                {
                    e.Cancel = true;
                    return;
                }
            }

            /** Set the job to the new time and save 
             * that new time **/

            job.StartTime = e.NewTimeInterval.Start;
            job.EndTime = e.NewTimeInterval.End; 

            // Saves through the job's ID right after each edit, so a drag is saved without a
            // separate save step.
            JobMgr.Instance.SaveJobsForJob(job.JobID);
        }

        private void addJobToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowJobDialog();
        }

        /// <summary>
        /// Packing is done on another tab; this item only switches to it.
        /// </summary>
        private void packJobToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UIController.Instance.ShowPackTab();
        }

        /// <summary>
        /// Acts on the first selected row only; with no selection, a message is shown and nothing
        /// is updated.
        /// </summary>
        private void updateModelerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IResource[] resources = scheduleChart1.GetSelectedResources();
            if (resources.Length > 0)
            {
                string name = resources[0].Name;
                ModelerMgr.Instance.UpdateModelerNow(name);
            }
            else
            {
                MessageBox.Show(Properties.Resources.NoModelerFound);
            }
        }

        /// <summary>
        /// The resource is cast to ModelerResource. Any exception from the cast, the name lookup or
        /// the update is caught and reported with modName, which is still empty if the failure came
        /// before it was assigned. An empty name skips the update.
        /// </summary>
        private void UpdateModeler(IReservation reservation)
        {
            string modName = "";
            try
            {
                modName = ((ModelerResource)reservation.Resource).Modeler.Name;
                if (modName.Length > 0)
                    ModelerMgr.Instance.UpdateModelerNow(modName);
            }
            catch
            {
                MessageBox.Show(string.Format(Properties.Resources.ErrorAttemptingToUpdateModeler,modName));
            }
        }

        /// <summary>
        /// The menu's screen location is converted to sheet coordinates and hit-tested to find the
        /// reservation that was right-clicked. This works because the menu was shown at the click
        /// point. Unscheduled jobs are removed through the queue path and other jobs through
        /// scheduled deletion, and the modeler is refreshed in both cases.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Point menuPoint = scheduleChart1.GanttSheet.PointToClient(contextMenuJob.Location);
            //get the item in the schedule that is the current job in the right click context menu 
            GanttSheet.HitTestInfo hitTestInfo = scheduleChart1.GanttSheet.HitTest(menuPoint);
            if (hitTestInfo.Type == GanttSheet.HitTestType.Reservation && hitTestInfo.Reservation.Activity is JobActivity)
            {
                if(hitTestInfo.Reservation.Activity is UnscheduledJobActivity)
                    UIController.Instance.DeleteJobFromQueue(hitTestInfo.Reservation);
            else
                    UIController.Instance.DeleteScheduledJob(hitTestInfo.Reservation);


                UpdateModeler(hitTestInfo.Reservation);
            }
        }

        /// <summary>
        /// Same hit-test-at-menu approach as job deletion, but only for queue reservations.
        /// </summary>
        private void deleteQueuedJobToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Point menuPoint = scheduleChart1.GanttSheet.PointToClient(contextMenuQueue.Location);
            GanttSheet.HitTestInfo hitTestInfo = scheduleChart1.GanttSheet.HitTest(menuPoint);
            if (hitTestInfo.Type == GanttSheet.HitTestType.Reservation && hitTestInfo.Reservation.Activity is QueueActivity)
            {
                UIController.Instance.DeleteJobFromQueue(hitTestInfo.Reservation);
                UpdateModeler(hitTestInfo.Reservation);
            }
        }

        /// <summary>
        /// If the start is close enough to fall inside the auto-download window, the user must
        /// confirm with Yes; answering No does nothing. Otherwise the job downloads straight away.
        /// Either download is followed by a modeler refresh.
        /// </summary>
        private void downloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Point menuPoint = scheduleChart1.GanttSheet.PointToClient(contextMenuJob.Location);
            GanttSheet.HitTestInfo hitTestInfo = scheduleChart1.GanttSheet.HitTest(menuPoint);
            if (hitTestInfo.Type == GanttSheet.HitTestType.Reservation && hitTestInfo.Reservation.Activity is JobActivity)
            {
                Job job = ((JobActivity)hitTestInfo.Reservation.Activity).Job;
                //NOTE: the "CheckManualDownload" appConfig stuff is to we can turn off the pop-up warning for demos. Set the CheckManualDownload to false to turn it off.
                if (downloadTimeIsTooClose(job))
                {
                    if (MessageBox.Show(Properties.Resources.DownloadWarningText, Properties.Resources.DownloadWarningTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        UIController.Instance.DownloadJob(hitTestInfo.Reservation);
                        UpdateModeler(hitTestInfo.Reservation);
                    }
                }
                else
                {
                    UIController.Instance.DownloadJob(hitTestInfo.Reservation);
                    UpdateModeler(hitTestInfo.Reservation);
                }
            }
        }

        /// <summary>
        /// Refreshes the modeler under the reservation after the dialog closes, whatever the
        /// dialog's result.
        /// </summary>
        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Point menuPoint = scheduleChart1.GanttSheet.PointToClient(contextMenuJob.Location);
            GanttSheet.HitTestInfo hitTestInfo = scheduleChart1.GanttSheet.HitTest(menuPoint);
            if (hitTestInfo.Type == GanttSheet.HitTestType.Reservation && hitTestInfo.Reservation.Activity is JobActivity)
            {
                ShowJobDialog(hitTestInfo.Reservation);
                UpdateModeler(hitTestInfo.Reservation);
            }
        }

        /// <summary>
        /// Creates a copy of the right-clicked job; "Unscheduled Job" types are refused with a
        /// message. The start is the snapped date at the menu point, moved by ScheduleMgr to the
        /// next slot free on that modeler under the work calendar.
        /// </summary>
        private void repeatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Point menuPoint = scheduleChart1.GanttSheet.PointToClient(contextMenuJob.Location);
            GanttSheet.HitTestInfo hitTestInfo = scheduleChart1.GanttSheet.HitTest(menuPoint);
            if (hitTestInfo.Type == GanttSheet.HitTestType.Reservation && hitTestInfo.Reservation.Activity is JobActivity)
            {
                Modeler modeler = ((ModelerResource)hitTestInfo.Reservation.Resource).Modeler;
                Job prevJob = ((JobActivity)hitTestInfo.Reservation.Activity).Job;
                
                if (prevJob.Type == "Unscheduled Job")
                {
                    MessageBox.Show(
                        string.Format(Properties.Resources.RepeatUnscheduled, 
                            prevJob.Name));
                    return;
                }

                // The date comes from the menu's location, so it is the time where the user
                // right-clicked, not the original job's start.
                DateTime currentStartTime = ILogTimeUtils.SnapTime(scheduleChart1.GanttSheet.SnapController, hitTestInfo.Date);
                currentStartTime = ScheduleMgr.GetNextAvailableStartTime(modeler, currentStartTime, AdminCache.AdminSettings.WorkCalendar, AdminCache.AdminSettings.ApplyWorkingHours);
                Job job = JobMgr.Instance.AddJob();

                job.ModelerName = modeler.Name;
                string name = prevJob.Name + Properties.Resources.RepeatSuffix;
                // The suffix is kept by trimming the previous name. For example, with a maximum of
                // 50, a 48-character name and a 5-character suffix, the combined 53 characters
                // give an excess of 3, so 45 characters plus the suffix make 50, and the user is
                // told the new name.
                if (name.Length > UI.ScheduleJobControl.MaxJobNameLength)
                {
                    int excess = name.Length - UI.ScheduleJobControl.MaxJobNameLength;
                    name = prevJob.Name.Remove(prevJob.Name.Length - excess) + Properties.Resources.RepeatSuffix;
                    MessageBox.Show(string.Format(Properties.Resources.RepeatNameShortened, name));
                }
                job.Name = name;
                job.Type = prevJob.Type;
                job.JobFileID = prevJob.JobFileID;
                job.JobFile = prevJob.JobFile;
                job.StartTime = currentStartTime;
                // End time uses the job file's build time when a file is present; otherwise it
                // falls back to the old job's duration and logs an error.
                if (prevJob.JobFile != null)
                {
                    job.EndTime = currentStartTime.Add(prevJob.JobFile.BuildTime);
                }
                else
                {
                    job.EndTime = currentStartTime.Add(prevJob.Duration);
                    Log.Write(LogLevel.ERROR, string.Format("Attempt to repeat job {0} on modeler {1} resulted in null JobFile", prevJob.Name, modeler.Name));
                }
                job.Note = string.Format(Properties.Resources.RepeatNote, prevJob.Name, prevJob.Note);
                // int.Parse requires the identity name to be an integer string and throws
                // otherwise, before anything is saved.
                job.UserID = int.Parse(Csla.ApplicationContext.User.Identity.Name);

                // The new job from AddJob is persisted by SaveJobs rather than by a per-job save.
                JobMgr.Instance.SaveJobs();
                UpdateModeler(hitTestInfo.Reservation);
            }
        }

        /// <summary>
        /// Any exception during the hit test or while building the info form is shown in a message
        /// box instead of reaching the caller.
        /// </summary>
        private void displayJobInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Point menuPoint = scheduleChart1.GanttSheet.PointToClient(contextMenuJob.Location);
                GanttSheet.HitTestInfo hitTestInfo = scheduleChart1.GanttSheet.HitTest(menuPoint);
                if (hitTestInfo.Type == GanttSheet.HitTestType.Reservation && hitTestInfo.Reservation.Activity is JobActivity)
                {
                    JobActivity activity = (JobActivity)hitTestInfo.Reservation.Activity;

                    UI.JobInfoForm f = new UI.JobInfoForm();
                    f.SetJobInfoText(activity.Job);

                    f.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Exception trying to display job info: {0}",ex.Message));
            }
        }


        /// <summary>
        /// Ticks the unit the chart currently snaps to every time the submenu opens.
        /// </summary>
        private void snapToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            minuteToolStripMenuItem.Checked = scheduleChart1.SnapUnit == TimeUnit.Minute;
            hourToolStripMenuItem.Checked = scheduleChart1.SnapUnit == TimeUnit.Hour;
        }

        /// <summary>
        /// Reassigning the controller after a unit change keeps GanttModelMgr snapping in step with
        /// the sheet.
        /// </summary>
        private void minuteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            scheduleChart1.SnapUnit = TimeUnit.Minute;
            GanttModelMgr.Instance.SnapController = scheduleChart1.GanttSheet.SnapController;
        }

        private void hourToolStripMenuItem_Click(object sender, EventArgs e)
        {
            scheduleChart1.SnapUnit = TimeUnit.Hour;
            GanttModelMgr.Instance.SnapController = scheduleChart1.GanttSheet.SnapController;
        }

        /// <summary>
        /// Starts from defaults: delete, edit and info enabled, download and repeat tied to add
        /// permission. The "User" role may delete and edit only jobs that pass CanUserDeleteObject
        /// for the owner; other roles use the general delete and edit permissions. Later checks
        /// only disable items, so the modeler's current job, a downloaded job, reservation or
        /// maintenance types, or a completed build can never be turned back on. If no job
        /// reservation is hit, the defaults stay.
        /// </summary>
        private void contextMenuJob_Opening(object sender, CancelEventArgs e)
        {
            deleteToolStripMenuItem.Enabled = true;
            editToolStripMenuItem.Enabled = true;
            downloadToolStripMenuItem.Enabled = Job.CanAddObject();
            repeatToolStripMenuItem.Enabled = Job.CanAddObject();
            displayJobInfoToolStripMenuItem.Enabled = true;
            Point menuPoint = scheduleChart1.GanttSheet.PointToClient(contextMenuJob.Location);
            GanttSheet.HitTestInfo hitTestInfo = scheduleChart1.GanttSheet.HitTest(menuPoint);
            if (hitTestInfo.Type == GanttSheet.HitTestType.Reservation && hitTestInfo.Reservation.Activity is JobActivity)
            {
                Job job = ((JobActivity)hitTestInfo.Reservation.Activity).Job;
                Modeler modeler = ((ModelerResource)hitTestInfo.Reservation.Resource).Modeler;
                if (Csla.ApplicationContext.User.IsInRole("User"))
                {
                    if (!Job.CanUserDeleteObject(job.UserID))
                    {
                        deleteToolStripMenuItem.Enabled = false;
                        editToolStripMenuItem.Enabled = false;
                    }
                }
                else
                {
                    deleteToolStripMenuItem.Enabled = Job.CanDeleteObject();
                    editToolStripMenuItem.Enabled = Job.CanEditObject();
                }

                if (modeler.IsCurrentJob(job))
                {
                    deleteToolStripMenuItem.Enabled = false;
                    downloadToolStripMenuItem.Enabled = false;
                }
                else if (job.DownloadState == Job.DownloadStates.Downloaded)
                {
                    downloadToolStripMenuItem.Enabled = false;
                }
                else if (job.Type.ToLower().Contains("reservation") || (job.Type.ToLower().Contains("maintenance")))
                {
                    downloadToolStripMenuItem.Enabled = false;
                }
                if (job.BuildState == Job.BuildStates.Complete)
                {
                    deleteToolStripMenuItem.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Both items need permission to add jobs; this is checked each time the menu opens.
        /// </summary>
        private void contextMenuSchedule_Opening(object sender, CancelEventArgs e)
        {
            addJobToolStripMenuItem.Enabled = Job.CanAddObject();
                packJobToolStripMenuItem.Enabled = Job.CanAddObject();
        }

        /// <summary>
        /// Uses the same role rule as the job menu for deletion, and also disables deletion once
        /// the job has been downloaded.
        /// </summary>
        private void contextMenuQueue_Opening(object sender, CancelEventArgs e)
        {
            Point menuPoint = scheduleChart1.GanttSheet.PointToClient(contextMenuQueue.Location);
            GanttSheet.HitTestInfo hitTestInfo = scheduleChart1.GanttSheet.HitTest(menuPoint);
            Job job = ((JobActivity)hitTestInfo.Reservation.Activity).Job;

            deleteQueuedJobToolStripMenuItem.Enabled = true;
            if (Csla.ApplicationContext.User.IsInRole("User"))
            {
                if (!Job.CanUserDeleteObject(job.UserID))
                {
                    deleteQueuedJobToolStripMenuItem.Enabled = false;
                }
            }
            else
            {
                deleteQueuedJobToolStripMenuItem.Enabled = Job.CanDeleteObject();
            }

            if (job.DownloadState == Job.DownloadStates.Downloaded)
            {
                deleteQueuedJobToolStripMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Forces the snap submenu visible and enabled each time the main menu opens.
        /// </summary>
        private void contextMenuMain_Opening(object sender, CancelEventArgs e)
        {
            snapToolStripMenuItem.Visible = true;
            snapToolStripMenuItem.Enabled = true;
        }

        /// <summary>
        /// Warns only when auto-download is on and the app setting "CheckManualDownload" is exactly
        /// "on"; a missing key compares as null and gives false. For a start still ahead, the
        /// window is minutesBeforeDownload plus 5. With 30 minutes, a start in 33 minutes warns (33
        /// ≤ 35) and one in 40 does not. A start already passed warns only within 5 minutes, so 4
        /// minutes ago warns and 6 minutes ago does not. Equal times take the first branch.
        /// </summary>
        private bool downloadTimeIsTooClose(Job job)
        {
            bool isClose = false;
            int leeway = 5;//minutes

            if (autoDownloadOn)
            {
                if ((ConfigurationManager.AppSettings["CheckManualDownload"] == "on"))
                {//this should most of the time be true in operation
                    DateTime currentTime = DateTime.Now;
                    DateTime jobStartTime = job.StartTime;
                    if (currentTime.CompareTo(jobStartTime) <= 0)//current time is sooner
                    {
                        if (jobStartTime.Subtract(currentTime).TotalMinutes <= (minutesBeforeDownload + leeway))
                        {
                            isClose = true;
                        }
                    }
                    else
                    {//job starts earlier than current time
                        if (currentTime.Subtract(jobStartTime).TotalMinutes <= leeway)
                        {
                            isClose = true;
                        }
                    }
                }
            }
            return isClose;
        }
    }
}
