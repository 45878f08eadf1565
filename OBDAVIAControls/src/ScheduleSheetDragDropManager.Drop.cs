using System;
using System.Windows.Forms;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms;
using OBDAVIA.Library;
using OBDAVIA.UI.ILog;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Controls
{
    internal partial class ScheduleSheetDragDropManager
    {
        /// <summary>
        /// A move drop puts the dragged job on the modeler and at the time DragOverTarget
        /// settled on, and saves it. It is refused, with a message, when that time is not valid
        /// or the job changed elsewhere since it was read. A copy drop changes nothing: the
        /// source puts the reservation back where it was.
        /// </summary>
        private void DragDropTarget(object sender, DragEventArgs e)
        {
            ScheduleSheet sheet = (ScheduleSheet)sender;
            int rowLocation = _targetRowLocation;
            try
            {
                if (_sourceReservation == null || _targetReservation == null || rowLocation == -1
                    || e.Effect != DragDropEffects.Move)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                ModelerResource targetResource = sheet.GetResourceAt(rowLocation) as ModelerResource;
                JobActivity activity = _sourceReservation.Activity as JobActivity;
                Job job = activity == null ? null : activity.Job;
                if (targetResource == null || job == null
                    || !VerifyTargetTimeInterval(targetResource, sheet) || !jobOkToMove(ref job))
                {
                    e.Effect = DragDropEffects.None;
                    MessageBox.Show(sheet, OBDAVIA.Controls.Properties.Resources.MoveOperationFailed,
                        OBDAVIA.Controls.Properties.Resources.MoveJob, MessageBoxButtons.OK);
                    return;
                }

                job.ModelerName = targetResource.Modeler.Name;
                job.StartTime = _targetTimeInterval.Start;
                job.EndTime = _targetTimeInterval.End;
                JobMgr.Instance.SaveJobsForJob(job.JobID);

                // The bar goes back into the model on its new row and time.
                GanttModelMgr.Instance.UpdateJobs();
            }
            catch (Exception ex)
            {
                e.Effect = DragDropEffects.None;
                ExceptionManager.Publish(ex);
                MessageBox.Show(sheet, OBDAVIA.Controls.Properties.Resources.MoveOperationFailed,
                    OBDAVIA.Controls.Properties.Resources.MoveJob, MessageBoxButtons.OK);
            }
            finally
            {
                _targetRowLocation = -1;
                _targetReservation = null;
                _target = null;
                tooltip.RemoveAll();
                if (rowLocation != -1)
                    sheet.InvalidateRow(rowLocation);
            }
        }
    }
}
