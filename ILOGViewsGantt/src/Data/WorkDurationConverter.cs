using System;
using System.ComponentModel;
using ILOG.Views.Internal;
using System.Globalization;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// Converts a value of type <see cref="T:System.TimeSpan" /> into a pretty string and vice versa.
    /// </summary>
    /// <example>
    /// Conversions are performed as follows:
    /// <list type="bullet">
    /// <item><description><c>"2.5 hours"</c> = <c>TimeSpan.FromHours(2.5)</c>;</description></item>
    /// <item><description><c>"2.5 days"</c> = <c>TimeSpan.FromDays(2.5)</c>;</description></item>
    /// <item><description><c>"2.5 weeks"</c> = <c>TimeSpan.FromDays(2.5*7)</c>;</description></item>
    /// <item><description><c>"2.5 months"</c> = <c>TimeSpan.FromDays(2.5*DaysPerMonth)</c>;</description></item>
    /// </list>
    /// </example>
    public class WorkDurationConverter : TypeConverter
    {
        /// <summary>
        /// Returns true if object can be converted from one of the specified source types.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext object.</param>
        /// <param name="sourceType">A Type object representing the source type.</param>
        /// <returns>boolean</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(String))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Returns true if object can be converted to one of the specified source types.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext object.</param>
        /// <param name="destinationType">A Type object representing the source type.</param>
        /// <returns>boolean</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the specified value to a <see cref="T:System.TimeSpan" />.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext object.</param>
        /// <param name="culture">A CultureInfo object that specifies the culture
        /// to represent the double.</param>
        /// <param name="value">An Object that represents the value to convert.</param>
        /// <returns>object</returns>
        /// <exception cref="T:System.FormatException">The conversion cannot be performed.</exception>
        public override object ConvertFrom(ITypeDescriptorContext context,
                                           CultureInfo culture,
                                           object value)
        {
            if (value is String)
            {
                return ParsePrettyTimeSpan(GetModel(context),(String)value, culture);
            }
            return base.ConvertFrom(context, culture, value);
        }


        /// <summary>
        /// Maps the edited object to the model whose working-time settings drive conversion;
        /// returns null when there is no context, no instance or an unrecognised instance, which
        /// makes callers fall back to the built-in defaults.
        /// </summary>
        private ProjectSchedulingModel GetModel(ITypeDescriptorContext context)
        {
            if (context == null || context.Instance == null) 
            {
                return null;
            }
            object instance = context.Instance;
            if (instance is ProjectSchedulingModel)
            {
                return instance as ProjectSchedulingModel;
            }
            if (instance is SchedulingActivity)
            {
                return (instance as SchedulingActivity).GanttModel;
            }
            if (instance is SchedulingResource)
            {
                return (instance as SchedulingResource).GanttModel;
            }
            if (instance is SchedulingConstraint)
            {
                return (instance as SchedulingConstraint).GanttModel;
            }
            if (instance is SchedulingReservation)
            {
                return (instance as SchedulingReservation).GanttModel;
            }
            return null;
        }

        /// <summary>
        /// Converts the specified value to the specified type.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext object.</param>
        /// <param name="culture">A CultureInfo object that specifies
        /// the culture to use.</param>
        /// <param name="value">An Object that represents the value to convert.</param>
        /// <param name="destinationType">A Type object that specifies the target type.</param>
        /// <returns>object</returns>
        /// <exception cref="T:System.FormatException">The conversion cannot be performed.</exception>
        /// <exception cref="T:ArgumentNullException">The destinationType parameter
        /// cannot be null.</exception>
        public override object ConvertTo(ITypeDescriptorContext context,
                                         CultureInfo culture,
                                         object value,
                                         Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentNullException ("destinationType");
            
            if (destinationType == typeof(string) && value is TimeSpan)
            {
                return PrettyTimeSpan(GetModel(context),(TimeSpan)value, culture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Built-in defaults used when no model is known: 8 hours per day, 5 such days (2400
        /// minutes) per week, and 20 days per month.
        /// </summary>
        static double _minutesperday = 8*60;
        static double _minutesperweek = 5*_minutesperday;
        static double _dayspermonth = 20;
        
        /// <summary>
        /// Strips the suffix by length only, so the caller must already have checked EndsWith; any
        /// whitespace before the suffix is left for Double.Parse, which accepts leading and
        /// trailing white space by default.
        /// </summary>
        static double GetDoubleFromString(string s, string suffix, CultureInfo info)
        {
            s = s.Substring(0, s.Length - suffix.Length);
            return Double.Parse(s, info);
        }

        /// <summary>
        /// Parses the specified string to a <see cref="T:System.TimeSpan" />.
        /// </summary>
        /// <param name="s">The string to convert.</param>
        /// <param name="info">A <see cref="T:System.Globalization.CultureInfo" /> containing informations about the culture.
        /// </param>
        /// <param name="model">The scheduling model in which this instance lives.</param>
        /// <see cref="M:ILOG.Views.Gantt.Data.WorkDurationConverter.PrettyTimeSpan(ILOG.Views.Gantt.Data.ProjectSchedulingModel,System.TimeSpan,System.Globalization.CultureInfo)" />
        /// <example>
        /// Conversions are performed as follows:
        /// <list type="bullet">
        /// <item><description><c>"2.5 hours"</c> = <c>TimeSpan.FromHours(2.5)</c>;</description></item>
        /// <item><description><c>"2.5 days"</c> = <c>TimeSpan.FromDays(2.5)</c>;</description></item>
        /// <item><description><c>"2.5 weeks"</c> = <c>TimeSpan.FromDays(2.5*7)</c>;</description></item>
        /// <item><description><c>"2.5 months"</c> = <c>TimeSpan.FromDays(2.5*DaysPerMonth)</c>;</description></item>
        /// </list>
        /// </example>
        public static TimeSpan ParsePrettyTimeSpan(ProjectSchedulingModel model, string s, CultureInfo info)
        {
            // Suffixes are tested in a fixed order and the first match wins, so a suffix that ends
            // another one must be tested first. The singular and plural hour suffixes are both
            // checked before days, weeks and months.
            String suffix = ViewsResourceManager.GetString(info, ViewsResourceManager.Hour);
            if (s.EndsWith(suffix)) 
            {
                double n = GetDoubleFromString(s, suffix, info);
                return TimeSpan.FromHours(n);
            }
            suffix = ViewsResourceManager.GetString(info, ViewsResourceManager.Hours);
            if (s.EndsWith(suffix))
            {
                double n = GetDoubleFromString(s, suffix, info);
                return TimeSpan.FromHours(n);
            }
            // A "day" is a working day, not 24 hours: with the default 480 minutes, "2.5 days"
            // gives 1200 minutes, that is 20 hours.
            double minutesPerDay = model != null? model.MinutesPerDay:_minutesperday;
            suffix = ViewsResourceManager.GetString(info, ViewsResourceManager.Day);
            if (s.EndsWith(suffix)) {
                double n = GetDoubleFromString(s, suffix, info);
                return TimeSpan.FromMinutes(n * minutesPerDay);
            }
            suffix = ViewsResourceManager.GetString(info, ViewsResourceManager.Days);
            if (s.EndsWith(suffix)) {
                double n = GetDoubleFromString(s, suffix, info);
                return TimeSpan.FromMinutes(n * minutesPerDay);
            }
            // A "week" uses the model's working minutes, so with the defaults "2 weeks" is 4800
            // minutes, not 14 calendar days.
            double minutesPerWeek = model != null? model.MinutesPerWeek:_minutesperweek;
            suffix = ViewsResourceManager.GetString(info, ViewsResourceManager.Week);
            if (s.EndsWith(suffix)) {
                double n = GetDoubleFromString(s, suffix, info);
                return TimeSpan.FromMinutes(n * minutesPerWeek);
            }
            suffix = ViewsResourceManager.GetString(info, ViewsResourceManager.Weeks);
            if (s.EndsWith(suffix)) {
                double n = GetDoubleFromString(s, suffix, info);
                return TimeSpan.FromMinutes(n * minutesPerWeek);
            }
            // Months are derived through working days: with the defaults "1 month" is 20 × 480 =
            // 9600 minutes.
            double daysPerMonth = model != null? model.DaysPerMonth:_dayspermonth;
            suffix = ViewsResourceManager.GetString(info, ViewsResourceManager.Month);
            if (s.EndsWith(suffix))
            {
                double n = GetDoubleFromString(s, suffix, info);
                return TimeSpan.FromMinutes(n * daysPerMonth * minutesPerDay);
            }
            suffix = ViewsResourceManager.GetString(info, ViewsResourceManager.Months);
		    if (s.EndsWith(suffix)) {
                double n = GetDoubleFromString(s, suffix, info);
                return TimeSpan.FromMinutes(n * daysPerMonth * minutesPerDay);
		    }
            // The short forms come after all the long forms, so a short suffix that is the tail of
            // a long one cannot take over that long form.
            suffix = ViewsResourceManager.GetString(info, ViewsResourceManager.ShortHours);
            if (s.EndsWith(suffix))
            {
                double n = GetDoubleFromString(s, suffix, info);
                return TimeSpan.FromHours(n);
            }
            suffix = ViewsResourceManager.GetString(info, ViewsResourceManager.ShortDays);
            if (s.EndsWith(suffix)) {
                double n = GetDoubleFromString(s, suffix, info);
                return TimeSpan.FromMinutes(n * minutesPerDay);
            }
            suffix = ViewsResourceManager.GetString(info, ViewsResourceManager.ShortWeeks);
            if (s.EndsWith(suffix)) {
                double n = GetDoubleFromString(s, suffix, info);
                return TimeSpan.FromMinutes(n * minutesPerWeek);
            }
            // A bare number with no recognised suffix is read as working days, so "3" gives 3 ×
            // minutesPerDay. Text that is not a number makes Double.Parse throw FormatException.
            return TimeSpan.FromMinutes(Double.Parse(s, info) * minutesPerDay);
        }

        /// <summary>
        /// Converts a <see cref="T:System.TimeSpan" /> to a <c>string</c>.
        /// </summary>
        /// <param name="model">The scheduling model in which this instance lives.</param>
        /// <param name="ts">The time span to convert.</param>
        /// <param name="info">A <see cref="T:System.Globalization.CultureInfo" /> containing informations about the culture.
        /// </param>
        /// <returns>the converted string</returns>
        /// <see cref="M:ILOG.Views.Gantt.Data.WorkDurationConverter.ParsePrettyTimeSpan(ILOG.Views.Gantt.Data.ProjectSchedulingModel,System.String,System.Globalization.CultureInfo)" />
        public static string PrettyTimeSpan (ProjectSchedulingModel model, TimeSpan ts, CultureInfo info) 
        {
            // default culture info is the current culture
            if (info == null)
                info = System.Globalization.CultureInfo.CurrentCulture;

            // the time is shown in days
            double minutesPerDay = model != null? model.MinutesPerDay:_minutesperday;

            // Output is always in working days, whatever unit was parsed, so a round trip changes
            // the unit: with the defaults "1 week" comes back as "5 days".
            string singular = ViewsResourceManager.GetString(info, ViewsResourceManager.Day);
            string plural = ViewsResourceManager.GetString(info, ViewsResourceManager.Days);
            double nminutes = ts.TotalMinutes;
            // Zero is special-cased so it always uses the plural form, "0 days".
            if (nminutes == 0) 
                return "0" + " " + plural;
            double numberOfDays = (nminutes / minutesPerDay);
            // At most two decimals, with trailing zeros dropped: 600 minutes at 480 per day is
            // 1.25, shown as "1.25 days". The singular form is used only when the exact value is
            // 1.
            string test = "0.##";
            return 
                numberOfDays.ToString(test, info) + " " + 
                (numberOfDays == 1 ? singular : plural);
            
        }
    }
}
