/*
 * Supplies the expression-evaluation contexts for Gantt objects, built on ObjectEvaluationContext.
 * A global name is looked up first as the built-in "today" or "now", then in a shared table of
 * localized words filled once by the static constructor. Date and time-span values get extended
 * format providers. Activity contexts add a computed "Normal" property. Reservation contexts keep
 * a child activity context and a child resource context pointed at the reservation's own activity
 * and resource, so that dotted names such as "Activity.Name" reach the right object.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using ILOG.Views.Internal;
using ILOG.Views.Internal.Expressions;
using ILOG.Views.Util;
using System.Diagnostics;

namespace ILOG.Views.Gantt.Data
{
	class GanttEvaluationContext : ObjectEvaluationContext
	{
		internal GanttEvaluationContext(object obj) 
			: base(obj)
		{}

		/// <summary>
		/// Asks the base class first, and only for a boxed TimeSpan or DateTime passes that
		/// provider into the extended format info's GetInstance; any other value, null included,
		/// gets the base provider unchanged.
		/// </summary>
		public override IFormatProvider GetFormatProvider(object value) {
			IFormatProvider defaultProvider = base.GetFormatProvider(value);
			if (value is TimeSpan) {
				return ExtendedTimeSpanFormatInfo
					.GetInstance(defaultProvider);
			}
			else if (value is DateTime) {
				return ExtendedDateTimeFormatInfo
					.GetInstance(defaultProvider);
			}
			else {
				return defaultProvider;
			}
		}

		public override bool GetGlobalVariableValue(string var, out object value) {
			// Names match exactly and case-sensitively, and the clock is read on each lookup, so
			// two evaluations can see different "now" values. Because these are tested before the
			// table, a table entry with either name would never be reached.
			if (var == "today") {
				value = DateTime.Today;
				return true;
			}
			if (var == "now") {
				value = DateTime.Now;
				return true;
			}
			if (_staticVariables.Contains(var)) {
				value = _staticVariables[var];
				return true;
			}
			return base.GetGlobalVariableValue(var, out value);
		}

		/// <summary>
		/// Runs once, before the type is first used, so every Gantt context shares one table in
		/// which a word such as "week" maps to its resource string; the texts are fetched here and
		/// never refreshed.
		/// </summary>
		static GanttEvaluationContext() {
			// Time span units used in string formats
			AddStaticVariable(
				"quarter", 
				ViewsResourceManager.GetString(ViewsResourceManager.Quarter));
			AddStaticVariable(
				"quarters", 
				ViewsResourceManager.GetString(ViewsResourceManager.Quarters));
			AddStaticVariable(
				"weeks", 
				ViewsResourceManager.GetString(ViewsResourceManager.Weeks));
			AddStaticVariable(
				"week", 
				ViewsResourceManager.GetString(ViewsResourceManager.Week));
			AddStaticVariable(
				"weeks", 
				ViewsResourceManager.GetString(ViewsResourceManager.Weeks));
			AddStaticVariable(
				"day", 
				ViewsResourceManager.GetString(ViewsResourceManager.Day));
			AddStaticVariable(
				"days", 
				ViewsResourceManager.GetString(ViewsResourceManager.Days));
			AddStaticVariable(
				"hour", 
				ViewsResourceManager.GetString(ViewsResourceManager.Hour));
			AddStaticVariable(
				"hours", 
				ViewsResourceManager.GetString(ViewsResourceManager.Hours));
			AddStaticVariable(
				"minute", 
				ViewsResourceManager.GetString(ViewsResourceManager.Minute));
			AddStaticVariable(
				"minutes", 
				ViewsResourceManager.GetString(ViewsResourceManager.Minutes));
			AddStaticVariable(
				"second", 
				ViewsResourceManager.GetString(ViewsResourceManager.Second));
			AddStaticVariable(
				"seconds", 
				ViewsResourceManager.GetString(ViewsResourceManager.Seconds));
			AddStaticVariable(
				"millisecond", 
				ViewsResourceManager.GetString(ViewsResourceManager.Millisecond));
			AddStaticVariable(
				"milliseconds", 
				ViewsResourceManager.GetString(ViewsResourceManager.Milliseconds));

			// Model objects
			AddStaticVariable(
				"activity", 
				GanttResourceManager.GetString(GanttResourceManager.Activity));
			AddStaticVariable(
				"resource", 
				GanttResourceManager.GetString(GanttResourceManager.Resource));
			AddStaticVariable(
				"constraint", 
				GanttResourceManager.GetString(GanttResourceManager.Constraint));
			AddStaticVariable(
				"reservation", 
				GanttResourceManager.GetString(GanttResourceManager.Reservation));
			AddStaticVariable(
				"startTime", 
				GanttResourceManager.GetString(GanttResourceManager.StartTime));
			AddStaticVariable(
				"endTime", 
				GanttResourceManager.GetString(GanttResourceManager.EndTime));
			AddStaticVariable(
				"duration", 
				GanttResourceManager.GetString(GanttResourceManager.Duration));
			AddStaticVariable(
				"from", 
				GanttResourceManager.GetString(GanttResourceManager.From));
			AddStaticVariable(
				"to", 
				GanttResourceManager.GetString(GanttResourceManager.To));
		}

		/// <summary>
		/// Assigning through the Hashtable indexer adds or overwrites, so registering a name again
		/// keeps the later value instead of throwing as Add would.
		/// </summary>
		static void AddStaticVariable(string var, object value) {
			_staticVariables[var] = value;
		}
	
		static Hashtable _staticVariables = new Hashtable();
	}

	class ActivityEvaluationContext : GanttEvaluationContext
	{
		internal ActivityEvaluationContext(IActivity activity)
			: base(activity)
		{}

		/// <include file="../code_doc/gantt/data/ActivityEvaluationContext.xml" path="doc/Method[@name='GetPropertyValue']/*" />
		public override bool GetPropertyValue(string property, out object value) {
			// Computed rather than read from the activity: true only when it is neither a summary
			// nor a milestone, so a milestone gives false. Object must be a non-null IActivity for
			// the cast and reads.
			if (property == "Normal") {
				IActivity activity = (IActivity)Object;
				value = !activity.IsSummary && !activity.Milestone;
				return true;
			}
			return base.GetPropertyValue(property, out value);
		}
	}

	class ResourceEvaluationContext : GanttEvaluationContext
	{
		internal ResourceEvaluationContext(IResource resource)
			: base(resource)
		{}
	}

	class ReservationEvaluationContext : GanttEvaluationContext
	{
		/// <summary>
		/// C# runs the field initializers below before this base call, so both child contexts exist
		/// here; with a null reservation they keep their null objects.
		/// </summary>
		internal ReservationEvaluationContext(IReservation reservation)
			: base(reservation)
		{
			if (reservation != null) {
				_activityContext.Object = reservation.Activity;
				_resourceContext.Object = reservation.Resource;
			}
		}

		public override object Object {
			get {
				return base.Object;
			}

			
			// Keeps both child contexts on the reservation's activity and resource. Any value that
			// is not an IReservation, null included, clears both, so dotted lookups never read a
			// stale object.
			set {
				base.Object = value;
				if (value is IReservation) {
					IReservation r = (IReservation)value;
					_activityContext.Object = r.Activity;
					_resourceContext.Object = r.Resource;
					return;
				}
				_activityContext.Object = null;
				_resourceContext.Object = null;
			}
		}

		/// <summary>
		/// Splits on the first dot only and upper-cases the prefix, so "activity.Name" and
		/// "ACTIVITY.Name" match alike. "Activity.Name" sends "Name" to the activity context, and
		/// "Reservation.Units" sends "Units" to this context's base. An empty prefix, an empty rest
		/// or an unknown prefix gives null. Later dots stay in the name, so "Activity.Parent.Name"
		/// hands on "Parent.Name".
		/// </summary>
		public override string ConvertPropertyValueToString(string property, object value, IFormatProvider formatProvider) {
			GanttEvaluationContext par_context = null;
			int i = property.IndexOf(".");
			if (i != -1) {
				string property_label = property.Substring(0, i).ToUpper();
				if (property_label.Length == 0) {
					return null;
				}
				property = property.Substring(i + 1);
				if (property.Length == 0) {
					return null;
				}
				switch (property_label) {
					case "RESERVATION":
						break;
					case "ACTIVITY":
						par_context = _activityContext;
						break;
					case "RESOURCE":
						par_context = _resourceContext;
						break;
					default:
						return null;
				}
			}
			else {
				// A non-null result means the reservation itself handled the name; only null falls
				// through to the activity context.
				string result = base.ConvertPropertyValueToString(property, value, formatProvider);
				if (result != null) {
					return result;
				}
				par_context = _activityContext;
			}
			if (par_context != null) {
				return ((DefaultEvaluationContext)par_context).ConvertPropertyValueToString(property, value, formatProvider);
			}
			return base.ConvertPropertyValueToString(property, value, formatProvider);
		}

		/// <include file="../code_doc/gantt/data/ReservationEvaluationContext.xml" path="doc/Method[@name='GetPropertyValue']/*" />
		public override bool GetPropertyValue(string property, out object value) {
			// The out parameter must be set before the early false returns below, so a rejected
			// name reports null.
			value = null;
			// Object must be a non-null IReservation, because the cast and the Activity read
			// happen before the name is parsed.
			IReservation reservation = (IReservation)Object;
			IActivity activity = reservation.Activity;
			GanttEvaluationContext par_context;
			int i = property.IndexOf(".");
			if (i != -1) {
				string property_label = property.Substring(0, i).ToUpper();
				if (property_label.Length == 0) {
					return false;
				}
				property = property.Substring(i + 1);
				if (property.Length == 0) {
					return false;
				}
				switch (property_label) {
					case "ACTIVITY":
						par_context = _activityContext;
						break;
					case "RESOURCE":
						par_context = _resourceContext;
						break;
					case "RESERVATION":
						par_context = null;
						break;
					default:
						return false;
				}
			}
			else {
				// Unprefixed names are tried on the reservation first and only then on the
				// activity, so a name both define resolves to the reservation's value.
				if (base.GetPropertyValue(property, out value)) {
					return true;
				}
				par_context = _activityContext;
			}
			if (par_context != null) {
				return ((DefaultEvaluationContext)par_context).GetPropertyValue(property, out value);
			}
			return base.GetPropertyValue(property, out value);
		}

		/// <summary>
		/// Created once per reservation context and retargeted by the Object setter rather than
		/// rebuilt.
		/// </summary>
		ActivityEvaluationContext _activityContext = new ActivityEvaluationContext(null);
		ResourceEvaluationContext _resourceContext = new ResourceEvaluationContext(null);
	}
}
