/*
 * Two type converters let the designer show and serialize gantt data objects by their ID. Both
 * accept a string as input and can convert to a string or to an InstanceDescriptor. The resource
 * converter resolves the string through the gantt model of the SimpleReservation being edited,
 * which it takes from the descriptor context.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace ILOG.Views.Gantt.Data {
    internal class SimpleActivityTypeConverter : TypeConverter {
        public SimpleActivityTypeConverter() {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context,
                                          Type sourceType) {
            if ((sourceType == typeof(string)))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context, CultureInfo culture,
            object value) {
            if (value is string)
                return null;
            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
            if ((destType == typeof(InstanceDescriptor)))
                return true;
            if ((destType == typeof(string)))
                return true;
            return base.CanConvertTo(context, destType);
        }

        public override object ConvertTo(
            ITypeDescriptorContext context, CultureInfo culture,
            Object value, Type destType) {
            if ((destType == typeof(InstanceDescriptor))) {
                // An empty type array selects the public parameterless constructor. Null arguments
                // mean it is invoked with none, and isComplete false tells the code serializer
                // that the new object still needs its properties written.
                ConstructorInfo ctor = value.GetType().GetConstructor(
                    new Type[] { });
                return new InstanceDescriptor(ctor, null, false);
            }
            // Null becomes an empty string; otherwise the activity's ID is the text form.
            if ((destType == typeof(string)))
                return value == null ? String.Empty : (value as SimpleActivity).ID;

            return base.ConvertTo(context, culture, value, destType);
        }
    } 

    internal class SimpleResourceTypeConverter : TypeConverter {
        public SimpleResourceTypeConverter() {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context,
                                          Type sourceType) {
            if ((sourceType == typeof(string)))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context, CultureInfo culture,
            object value) {
            // The lookup needs the edited object. Only when the context's instance is a
            // SimpleReservation is the string passed to FindResource on that reservation's
            // GanttModel; every other case falls through to the base converter.
            if (value is string && context != null && context.Instance != null && 
                context.Instance is SimpleReservation) {
                IGanttModel ganttModel =
                    ((SimpleReservation)context.Instance).GanttModel;
                return ganttModel.FindResource((string)value);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) {
            if ((destType == typeof(InstanceDescriptor)))
                return true;
            if ((destType == typeof(string)))
                return true;
            return base.CanConvertTo(context, destType);
        }

        public override object ConvertTo(
            ITypeDescriptorContext context, CultureInfo culture,
            Object value, Type destType) {
            if ((destType == typeof(InstanceDescriptor))) {
                ConstructorInfo ctor = value.GetType().GetConstructor(
                    new Type[] { });
                return new InstanceDescriptor(ctor, null, false);
            }
            // The text form is the resource's ID, or empty for null, which is the same kind of
            // string that ConvertFrom hands to FindResource.
            if ((destType == typeof(string)))
                return value == null ? String.Empty : (value as SimpleResource).ID;

            return base.ConvertTo(context, culture, value, destType);
        }
    } 
}
