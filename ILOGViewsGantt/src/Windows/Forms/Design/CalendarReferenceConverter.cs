/*
 * Type converters let the property grid pick WorkCalendar references. CalendarReferenceConverter
 * maps the static calendars Standard, TwentyFourHours and NightShift to and from their
 * CalendarName strings, and passes any other value to the ReferenceConverter base. It also puts
 * those three calendars near the top of the drop-down list. BaseCalendarReferenceConverter reuses
 * all of this but allows only base calendars other than the component being edited.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  class CalendarReferenceConverter: ReferenceConverter
  {
    public CalendarReferenceConverter() : base(typeof(WorkCalendar))
    {
    }


    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string)) {
        // The == here compares object references, so only the static instances themselves match;
        // any other calendar, even one with an equal name, goes to the base converter.
        if (value == WorkCalendar.Standard)
          return WorkCalendar.Standard.CalendarName;
        else if (value == WorkCalendar.TwentyFourHours)
          return WorkCalendar.TwentyFourHours.CalendarName;
        else if (value == WorkCalendar.NightShift)
          return WorkCalendar.NightShift.CalendarName;
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (!(value is String)) {
        return base.ConvertFrom(context, culture, value);
      }
      string s = value as String;
      // The string comparison is exact and case-sensitive; any text that is not one of the three
      // names goes to the base converter.
      if (s == WorkCalendar.Standard.CalendarName)
        return WorkCalendar.Standard;
      else if (s == WorkCalendar.TwentyFourHours.CalendarName)
        return WorkCalendar.TwentyFourHours;
      else if (s == WorkCalendar.NightShift.CalendarName)
        return WorkCalendar.NightShift;

      return base.ConvertFrom(context, culture, value);
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      StandardValuesCollection svc = base.GetStandardValues(context);
      // The base values are copied from index 3, the first base value is moved to slot 0, and the
      // three statics fill slots 1 to 3. With base values [X, Y], the array has 5 slots and ends
      // as [X, Standard, TwentyFourHours, NightShift, Y]. With no base values, it has 4 slots and
      // slot 0 stays null.
      object[] arr = new object[Math.Max(svc.Count, 1) + 3];
      svc.CopyTo(arr, 3);
      arr[0] = arr[3];
      arr[1] = WorkCalendar.Standard;
      arr[2] = WorkCalendar.TwentyFourHours;
      arr[3] = WorkCalendar.NightShift;
      return new StandardValuesCollection(arr);
    }
  }

  class BaseCalendarReferenceConverter : CalendarReferenceConverter
  {
    public BaseCalendarReferenceConverter()
    {
    }

    protected override bool IsValueAllowed(ITypeDescriptorContext context, object value)
    {
      if (!base.IsValueAllowed(context,value) || value == null)
        return false;
      WorkCalendar calendar = value as WorkCalendar;
      // This rejects the calendar that is being edited, so a calendar cannot be offered as its own
      // base.
      if (context != null && context.Instance == value)
        return false;
      return calendar.IsBaseCalendar;
    }
  }
}
