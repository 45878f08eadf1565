/*
 * Designer for a WorkCalendar component. It adds two verbs: one edits working times in a dialog,
 * the other resets them. Working times are not an ordinary property here. So PreFilterProperties
 * adds a hidden, design-only bool named WorkingTimes that this designer stores. After each edit or
 * reset the designer flips that bool and raises changing and changed events for it. This marks the
 * calendar as modified, so the designer records the change.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.Win32;
using System.Globalization;
using System.ComponentModel.Design.Serialization;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  class WorkCalendarDesigner: ComponentDesigner
  {
    public WorkCalendarDesigner() : base()
    {
    }


    WorkingTimesDialog dialog;
    DesignerVerbCollection verbs;

    public override DesignerVerbCollection Verbs
    {
      get
      {
        if (verbs == null)
        {
          verbs = new DesignerVerbCollection();
          verbs.Add(new DesignerVerb("Edit Working Times...", new EventHandler(OnEdit)));
          verbs.Add(new DesignerVerb("Reset Working Times...", new EventHandler(OnReset)));
        }
        return verbs;
      }
    }

    protected override void PreFilterProperties(IDictionary properties)
    {
      base.PreFilterProperties(properties);
      // The property is created on the designer type, so reads and writes of WorkingTimes reach
      // the designer's field and not the calendar.
      properties["WorkingTimes"] = TypeDescriptor.CreateProperty(this.GetType(), "WorkingTimes", typeof(bool),DesignOnlyAttribute.Yes,CategoryAttribute.Design,new BrowsableAttribute(false));
    }

    bool wt;

    public bool WorkingTimes
    {
      get
      {
        return wt;
      }
      set
      {
        wt = value;
      }
    }

    private void OnEdit(object sender, EventArgs e)
    {
      WorkCalendar cal = (WorkCalendar) Component;
      if (dialog == null)
        dialog = new WorkingTimesDialog();
      dialog.StartPosition = FormStartPosition.CenterScreen;
      dialog.Calendar = cal;
      if (dialog.ShowDialog() == DialogResult.OK) {
        // The dialog's edits are applied to the calendar before the change events, so anything
        // reacting to the change sees the new working times.
        dialog.ApplyCalendarModification();
        RaiseComponentChanging(TypeDescriptor.GetProperties(cal)["WorkingTimes"]);
        wt = !wt;
        // After the toggle, !wt is the previous value, so the event reports old and new values
        // that really differ.
        RaiseComponentChanged(TypeDescriptor.GetProperties(cal)["WorkingTimes"], !wt, wt);
      }
    }

    private void OnReset(object sender, EventArgs e)
    {
      WorkCalendar cal = (WorkCalendar) Component;
      // Reset copies from the base calendar when there is one, otherwise from
      // WorkCalendar.Standard, and does not ask for confirmation.
      if (cal.BaseCalendar != null)
        cal.CopyFrom(cal.BaseCalendar);
      else
        cal.CopyFrom(WorkCalendar.Standard);
      RaiseComponentChanging(TypeDescriptor.GetProperties(cal)["WorkingTimes"]);
      wt = !wt;
      RaiseComponentChanged(TypeDescriptor.GetProperties(cal)["WorkingTimes"], !wt, wt);
    }
  }
}
