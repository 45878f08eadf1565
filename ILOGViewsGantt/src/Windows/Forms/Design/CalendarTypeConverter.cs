/*
 * Tells designer code serialization how to recreate a WorkCalendar. Each of the three static
 * calendars becomes a reference to its public static field. Any other calendar becomes a call to
 * the parameterless constructor of its runtime type.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  class CalendarTypeConverter: TypeConverter
  {
    public CalendarTypeConverter ()
    {
    }
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(InstanceDescriptor))
        return true;
      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(InstanceDescriptor)) {
        if (value == WorkCalendar.Standard) {
          MemberInfo member = typeof(WorkCalendar).GetField("Standard");
          // A field descriptor marked complete means the serializer writes only the field
          // reference and adds no property assignments.
          return new InstanceDescriptor(member, null, true);
        }
        else if (value == WorkCalendar.TwentyFourHours) {
          MemberInfo member = typeof(WorkCalendar).GetField("TwentyFourHours");
          return new InstanceDescriptor(member, null, true);
        }
        else if (value == WorkCalendar.NightShift) {
          MemberInfo member = typeof(WorkCalendar).GetField("NightShift");
          return new InstanceDescriptor(member, null, true);
        }
        else {
          // The descriptor is not complete here, so the serializer still writes the calendar's
          // properties after the constructor call. A subclass is created as its own type.
          MemberInfo member = value.GetType().GetConstructor(new Type[0]);
          return new InstanceDescriptor(member, null, false);
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }
}
