/*
 * CodeDom serializer for WorkCalendar components. Serialize first lets the serializer of
 * WorkCalendar's base type write the usual code. It then adds method-call statements on the
 * calendar's field: one for each weekday that differs from its default, then one for each working
 * period. Deserialize hands everything to that same base-type serializer.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel.Design.Serialization;
using System;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  class WorkCalendarSerializer : CodeDomSerializer
  {
    public WorkCalendarSerializer()
      : base()
    {
    }

    public override object Deserialize(IDesignerSerializationManager manager, object codeDomObject)
    {
      CodeDomSerializer baseSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(ILOG.Views.Gantt.WorkCalendar).BaseType, typeof(CodeDomSerializer));
      return baseSerializer.Deserialize(manager, codeDomObject);
    }

    public override object Serialize(IDesignerSerializationManager manager, object value)
    {
      CodeDomSerializer baseSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(ILOG.Views.Gantt.WorkCalendar).BaseType, typeof(CodeDomSerializer));
      object codeObject = baseSerializer.Serialize(manager, value);
      // Extra statements are added only when the base serializer returns a statement collection;
      // any other result is returned unchanged.
      if (codeObject is CodeStatementCollection)
      {
        CodeStatementCollection statements = (CodeStatementCollection)codeObject;
        SerializeWorkingDays(manager, (WorkCalendar) value, statements);
        SerializePeriods(manager, (WorkCalendar)value, statements);
      }

      return codeObject;
    }

    private void SerializeWorkingDays(IDesignerSerializationManager manager, WorkCalendar cal, CodeStatementCollection statements)
    {
      // Casting 0 to 6 covers each DayOfWeek once, from Sunday (0) to Saturday (6).
      for(int i = 0; i < 7; i++)
        SerializeWorkingDay(manager, cal, (DayOfWeek)i, statements);
    }

    private void SerializePeriods(IDesignerSerializationManager manager, WorkCalendar cal, CodeStatementCollection statements)
    {
      WorkingPeriod[] periods = cal.GetPeriods();
      foreach (WorkingPeriod p in periods)
        SerializePeriod(manager, cal, p, statements);
    }

    private void SerializePeriod(IDesignerSerializationManager manager, WorkCalendar cal, WorkingPeriod p, CodeStatementCollection statements)
    {
      // The generated call targets this.<site name>, so the calendar must be sited, and its site
      // name must be the field name used in the generated code.
      CodeFieldReferenceExpression calRef = new CodeFieldReferenceExpression(
        new CodeThisReferenceExpression(),
        cal.Site.Name);

      CodeExpression expr;
      // A non-working period becomes SetNonWorking(start, end). A working period becomes
      // SetWorkingTimes(start, end, times), where times is the period's working-time array.
      if (!p.IsWorking) {
        expr = new CodeMethodInvokeExpression(
          calRef,
          "SetNonWorking",
          SerializeDate(p.StartDate),
          SerializeDate(p.EndDate));
      }
      else {
        expr = new CodeMethodInvokeExpression(
                  calRef,
          "SetWorkingTimes",
          SerializeDate(p.StartDate),
          SerializeDate(p.EndDate),
          SerializeWorkingTime(p.GetWorkingTimes()));
      }
      statements.Add(expr);
    }

    private CodeExpression SerializeDate(DateTime date)
    {
      // Only year, month and day are written, so any time of day is lost: a start at 14:30 is
      // regenerated as midnight of the same day.
      return new CodeObjectCreateExpression(
        typeof(DateTime),
        new CodePrimitiveExpression(date.Year),
        new CodePrimitiveExpression(date.Month),
        new CodePrimitiveExpression(date.Day));
    }

    private CodeExpression SerializeWorkingTime(WorkingTime[] wts)
    {
      CodeExpression[] arr = new CodeExpression[wts.Length];
      int i = 0;
      foreach (WorkingTime wt in wts) {
        // Each bound is written as TimeSpan.FromHours of its total hours; 8 hours 30 minutes
        // becomes FromHours(8.5). The type name is emitted without a namespace, exactly as
        // "TimeSpan".
        arr[i++] = new CodeObjectCreateExpression(
          typeof(WorkingTime),
          new CodeMethodInvokeExpression(
            new CodeTypeReferenceExpression("TimeSpan"), "FromHours", new CodePrimitiveExpression(wt.StartTime.TotalHours)),
          new CodeMethodInvokeExpression(
            new CodeTypeReferenceExpression("TimeSpan"), "FromHours", new CodePrimitiveExpression(wt.EndTime.TotalHours))
            );
      }
      return new CodeArrayCreateExpression(typeof(WorkingTime), arr);
    }

    private void SerializeWorkingDay(IDesignerSerializationManager manager, WorkCalendar cal, DayOfWeek dow, CodeStatementCollection statements)
    {
      // Days that still match their default produce no statement, so an unchanged calendar adds
      // nothing for weekdays.
      if (!cal.IsDefaultWorkingDay(dow)) {
        CodeFieldReferenceExpression calRef = new CodeFieldReferenceExpression(
          new CodeThisReferenceExpression(),
          cal.Site.Name);

        CodePropertyReferenceExpression dowRef = new CodePropertyReferenceExpression(
          new CodeTypeReferenceExpression("DayOfWeek"), dow.ToString());

        CodeExpression expr;
        // A changed working day gets SetWorkingTimes with its full time array. A changed day that
        // no longer works gets SetNonWorking with just the day.
        if (cal.IsWorkingDay(dow)) {
          expr = new CodeMethodInvokeExpression(
                    calRef,
            "SetWorkingTimes",
            dowRef,
            SerializeWorkingTime(cal.GetWorkingTimes(dow)));
        }
        else {
          expr = new CodeMethodInvokeExpression(
                    calRef,
            "SetNonWorking",
            dowRef);
        }
        statements.Add(expr);
      }
    }
  }
}
