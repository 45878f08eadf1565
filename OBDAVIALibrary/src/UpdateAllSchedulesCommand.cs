/*
 * Starts a background refresh of every modeler's status and shifts each schedule, returning from
 * execution without waiting. The work runs through a delegate's BeginInvoke with no callback. Its
 * exceptions are therefore caught inside and published rather than reaching the caller.
 */
using System;

using Csla;
using OBDAVIA.Utilities;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Library
{
  [Serializable()]
  internal class UpdateAllSchedulesCommand : CommandBase<UpdateAllSchedulesCommand>
  {
  protected override void DataPortal_Execute()
    {
      SimpleDelegate dlgt = new SimpleDelegate(UpdateSchedules);
      dlgt.BeginInvoke(null, null);
    }

    private void UpdateSchedules()
    {
      try
      {
        foreach (Modeler modeler in ModelerMgr.Instance.Modelers)
        {
          ModelerMgr.Instance.GetUpdatedModelerStatus(modeler);
          if (modeler.ModelerStatus != null)
          {
            // Modelers whose status is still null after the refresh are skipped.
            StatusCollector.Instance.ShiftSchedule(modeler.Name, modeler.ModelerStatus, false);
          }

        }
      }
      catch (Exception exp)
      {
        ExceptionManager.Publish(exp);
      }
    }

    private delegate void SimpleDelegate();
  }
}
