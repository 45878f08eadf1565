using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// Edits the calendar of a scheduling activity: one of the base calendars of its model, or
    /// none (an empty text), in which case the activity follows its resources and its model.
    /// </summary>
    internal class ActivityCalendarTypeConverter : BaseCalendarsTypeConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList list = new ArrayList();
            list.Add(null);
            list.AddRange(base.GetStandardValues(context));
            return new StandardValuesCollection(list);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string && ((string)value).Length == 0)
                return null;
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value == null)
                return String.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
