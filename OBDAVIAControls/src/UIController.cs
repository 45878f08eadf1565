/*
 * Central singleton for user-interface actions: it checks login, shows the admin window and the
 * pack and jobs tabs, and deletes or downloads jobs picked from schedule reservations. The
 * reservation methods cast the activity to JobActivity and the resource to ModelerResource, ask
 * for confirmation, then call the job, modeler and Gantt managers under a wait cursor. Failures
 * inside their try blocks are published through ExceptionManager, and each finally block resets
 * the cursor. The only state kept between calls is the admin form reference.
 */
namespace OBDAVIA.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Forms;

    using OBDAVIA.Library;
    using OBDAVIA.UI;
    using OBDAVIA.UI.ILog;
    using OBDAVIA.Utilities;
    using OBDAVIA.Utilities.ErrorHandling;

    using Csla;

    using ILOG.Views.Gantt.Data;

    /// <summary>
    /// The singleton used to manage the OBDAVIA user interface.
    /// </summary>
    public class UIController
    {
        /// <summary>
        /// Reused while it is visible; once it has been closed or hidden, ShowAdmin builds a fresh
        /// form.
        /// </summary>
        private AdminForm adminForm;

        /// <summary>
        /// Private constructor for singleton pattern.
        /// </summary>
        private UIController()
        {
        }

        /// <summary>
        /// Singleton instance
        /// </summary>
        public readonly static UIController Instance = new UIController();

        /// <summary>
        /// The application main form.
        /// </summary>
        public Form MainForm
        {
            // Found from the process main window handle; Control.FromHandle yields null when that
            // handle is not a Windows Forms control, so the result can be null.
            get { return (Form)Control.FromHandle(Process.GetCurrentProcess().MainWindowHandle); }
        }

        /// <summary>
        /// If the current user is not logged on, pop up the login form
        /// </summary>
        /// <returns>True if the current user is logged in</returns>
        public bool CheckLogin()
        {
            bool validLogin = true;
            try
            {
                if (!Csla.ApplicationContext.User.Identity.IsAuthenticated)
                {
                    LoginForm.DoLogin(this.MainForm, true, ref validLogin);
                }

                // Identity is read again after the dialog, so true means the user is now
                // authenticated, whatever validLogin holds.
                return Csla.ApplicationContext.User.Identity.IsAuthenticated;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            return false;
        }

        /// <summary>
        /// Show the admin form that allows for modeler management.
        /// </summary>
        public void ShowAdmin(Modeler currentModeler)
        {
            // A null, closed or hidden form is replaced; a visible one keeps its window and only
            // gets the new default modeler and focus.
            if (this.adminForm == null || !this.adminForm.Visible)
            {
                this.adminForm = new AdminForm();
                this.adminForm.DefaultModeler = currentModeler;
                this.adminForm.Show();
            }
            else
            {
                this.adminForm.DefaultModeler = currentModeler;
                this.adminForm.Activate();
            }
        }

        /// <summary>
        /// Show the Pack tab. This will attempt a login if neccessary.
        /// </summary>
        public void ShowPackTab()
        {
            if (!this.CheckLogin())
            {
                return;
            }
            // When Job.CanAddObject returns false the tab is not shown and no message is given.
            if (!OBDAVIA.Library.Job.CanAddObject())
            {
                return;
            }
            // The page is made the first time it is asked for.
            if (PackTabPage.Instance == null || PackTabPage.Instance.IsDisposed)
            {
                // The new object is not kept here; the next line reads PackTabPage.Instance, so
                // the constructor is relied on to set it.
                new PackTabPage();
            }
            PackTabPage.Instance.ShowPage();
        }

        /// <summary>
        /// Show the Job tab. This will not check for a logged in user or attempt a login.
        /// </summary>
        public void ShowJobsTab()
        {
            // Unlike ShowPackTab, nothing is created here, so JobsTabPage.Instance must exist
            // before this call.
            JobsTabPage.Instance.ShowPage();
        }

        /// <summary>
        /// Deletes the reservation's job after confirmation. The casts and the current-job check
        /// sit outside the try block, so a wrong activity or resource type raises to the caller
        /// instead of being published.
        /// </summary>
        public void DeleteScheduledJob(IReservation reservation)
        {
            Job job;
            job = ((JobActivity)reservation.Activity).Job;
            if (job == null)
            {
                return;
            }
            Modeler modeler = ((ModelerResource)reservation.Resource).Modeler;

            // The job the modeler is currently running, matched by JobID, cannot be deleted.
            if (job.JobID == modeler.CurrentOBDAVIAJobID)
            {
                MessageBox.Show(OBDAVIA.Controls.Properties.Resources.CannotDeleteCurrentJob,
                    OBDAVIA.Controls.Properties.Resources.DeleteJob, MessageBoxButtons.OK);
                return;
            }
            if (MessageBox.Show(
                string.Format(OBDAVIA.Controls.Properties.Resources.ConfirmJobDelete, job.Name),
                OBDAVIA.Controls.Properties.Resources.DeleteJob, MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            try
            {
                Application.DoEvents();
                Cursor.Current = Cursors.WaitCursor;

                // A job still waiting in the modeler queue is taken out of that queue before it
                // leaves the job list.
                if (job.DownloadState == Job.DownloadStates.InQueue)
                {
                    ModelerMgr.Instance.DeleteQueuedJob(modeler, job);
                }

                // The job list is saved and the Gantt activity removed only when Remove found the
                // job; otherwise the user sees the failure message and nothing else changes.
                if (JobMgr.Instance.Jobs.Remove(job))
                {
                    JobMgr.Instance.SaveJobs();
                    GanttModelMgr.Instance.RemoveActivity(reservation.Activity);
                }
                else
                {
                    MessageBox.Show(
                        string.Format(OBDAVIA.Controls.Properties.Resources.DeleteJobFailed, job.Name),
                        OBDAVIA.Controls.Properties.Resources.DeleteJob, MessageBoxButtons.OK);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Removes a job from the modeler queue after confirmation; here the casts are inside the
        /// try block, so their failures are published rather than thrown.
        /// </summary>
        public void DeleteJobFromQueue(IReservation reservation)
        {
            try
            {
                Modeler modeler = ((ModelerResource)reservation.Resource).Modeler;
                Job job = ((JobActivity)reservation.Activity).Job;

                if (modeler.IsCurrentJob(job))
                {
                    MessageBox.Show(OBDAVIA.Controls.Properties.Resources.CannotDeleteCurrentJob,
                        OBDAVIA.Controls.Properties.Resources.DeleteJob, MessageBoxButtons.OK);
                    return;
                }
                if (MessageBox.Show(
                    string.Format(OBDAVIA.Controls.Properties.Resources.ConfirmJobDelete, job.Name),
                    OBDAVIA.Controls.Properties.Resources.DeleteJob, MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }


                Application.DoEvents();
                Cursor.Current = Cursors.WaitCursor;

                ModelerMgr.Instance.DeleteQueuedJob(modeler, job);
                // Only an unscheduled activity also leaves the job list and the Gantt model; a
                // scheduled job stays in both after leaving the queue.
                if (reservation.Activity is UnscheduledJobActivity)
                {
                    JobMgr.Instance.Jobs.Remove(job);
                    JobMgr.Instance.SaveJobs();
                    GanttModelMgr.Instance.RemoveActivity(reservation.Activity);
                }

            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Download the job to the modeler.
        /// </summary>
        /// <param name="reservation">The reservation containing the job.</param>
        public void DownloadJob(IReservation reservation)
        {
            Job job;
            job = ((JobActivity)reservation.Activity).Job;
            // Returns silently unless the job exists and has a modeler name, a job file and a
            // filename; none of these checks are inside the try block.
            if (job == null || job.ModelerName.Length == 0 || job.JobFile == null || job.JobFile.Filename.Length == 0)
            {
                return;
            }
            try
            {
                Application.DoEvents();
                Cursor.Current = Cursors.WaitCursor;

                JobDownloadMgr.Instance.DownloadJob(job);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
