/*
 * Lets a type-descriptor client, such as a property grid, list and pick the scheduling model's
 * base calendars by name. ModelFromContext finds the model through the object being edited.
 * GetStandardValues offers that model's base calendars as the only allowed choices. ConvertFrom
 * maps a typed name back to a calendar, and ConvertTo shows a calendar as its name.
 */
using System.ComponentModel;
using System.Globalization;

namespace ILOG.Views.Gantt.Data {
	class BaseCalendarsTypeConverter : System.ComponentModel.TypeConverter {

		/// <summary>
		/// Finds a model that contains this context as one of its parts
		/// </summary>
		/// <param name="context">A variable bound to a model</param>
		private static ProjectSchedulingModel ModelFromContext(ITypeDescriptorContext context) {
			// check if we are in a designer scenario
			if (context == null)
				return null;

			// Stays null when the edited instance is none of the listed types, so callers fall
			// back to an empty list or to the base conversion.
			ProjectSchedulingModel model = null;

			object o = context.Instance;

			if (o is ProjectSchedulingModel) {
				model = (ProjectSchedulingModel) o;
			} else if (o is SchedulingResource) {
				model = ((SchedulingResource) o).GanttModel;
			} else if (o is SchedulingActivity) {
				model = ((SchedulingActivity) o).GanttModel;
			} else if (o is SchedulingReservation) {
				model = ((SchedulingReservation)o).GanttModel;
			} else if (o is SchedulingConstraint) {
				model = ((SchedulingConstraint)o).GanttModel;
			}
			return model;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			ProjectSchedulingModel model = ModelFromContext(context);
			if (model == null) {
				// With no model there are no choices, and an empty collection is returned rather
				// than null.
				return new StandardValuesCollection(new object[] { });
			} else {
				object[] array = new object[model.BaseCalendars.Count];
				model.BaseCalendars.CopyTo(array, 0);
				return new StandardValuesCollection(array);
			}

		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType) {
			if (sourceType == typeof(string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			if (value is string) {
				ProjectSchedulingModel model = ModelFromContext(context);
				if (model != null) {
					foreach (WorkCalendar cal in model.BaseCalendars) {
						// Names are compared case-sensitively with ==, and when names repeat the
						// first calendar in collection order wins.
						if (cal.CalendarName == (string)value) {
							return cal;
						}
					}
				}
			}
			// An unmatched name, a missing model or a non-string value goes to the base converter,
			// which throws NotSupportedException.
			return base.ConvertFrom(context, culture, value);
		}


		public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType) {
			if (destinationType == typeof(string)) {
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType) {
			if (destinationType == typeof(string)) {
				if (value == null)
					return string.Empty;
				return ((WorkCalendar)value).CalendarName;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
			// True restricts input to the values from GetStandardValues, so free text is not
			// offered as a choice.
			return true;
		}
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			return true;
		}
	}
}
