using System;
using System.ComponentModel;
using System.Globalization;

namespace ILOG.Views.Util
{
    /// <summary>
    /// Converts a <see cref="TimeSpan"/> to a readable text in calendar units and back:
    /// "2.5 days" is 60 hours, "3 hours", "45 minutes", "2 weeks" is 14 days. A bare number is a
    /// number of days; the usual "d.hh:mm:ss" form is read too.
    /// </summary>
    public class PrettyTimeSpanConverter : TypeConverter
    {
        /// <summary>
        /// A text can be converted.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// A time span can be converted to a text.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Reads a time span from a text.
        /// </summary>
        /// <exception cref="FormatException">The text is not a duration.</exception>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                return Parse(((string)value).Trim(), culture == null ? CultureInfo.CurrentCulture : culture);
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Writes a time span as a text.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
                                         object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }
            if (destinationType == typeof(string) && value is TimeSpan)
            {
                return Format((TimeSpan)value, culture == null ? CultureInfo.CurrentCulture : culture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Days when the span is at least a day, else hours when at least an hour, else minutes;
        /// at most two decimals, singular only for exactly one.
        /// </summary>
        static string Format(TimeSpan ts, CultureInfo culture)
        {
            double amount;
            string singular;
            string plural;
            double days = Math.Abs(ts.TotalDays);
            if (days >= 1 || ts.Ticks == 0)
            {
                amount = ts.TotalDays;
                singular = ViewsResourceManager.Day;
                plural = ViewsResourceManager.Days;
            }
            else if (Math.Abs(ts.TotalHours) >= 1)
            {
                amount = ts.TotalHours;
                singular = ViewsResourceManager.Hour;
                plural = ViewsResourceManager.Hours;
            }
            else
            {
                amount = ts.TotalMinutes;
                singular = ViewsResourceManager.Minute;
                plural = ViewsResourceManager.Minutes;
            }
            amount = Math.Round(amount, 2);
            string unit = ViewsResourceManager.GetString(culture, amount == 1 ? singular : plural);
            return amount.ToString("0.##", culture) + " " + unit;
        }

        static TimeSpan Parse(string s, CultureInfo culture)
        {
            // Longer names first, so that "days" is not read as "day" + "s".
            string[] units = new string[] {
                ViewsResourceManager.Milliseconds, ViewsResourceManager.Millisecond,
                ViewsResourceManager.Seconds, ViewsResourceManager.Second,
                ViewsResourceManager.Minutes, ViewsResourceManager.Minute,
                ViewsResourceManager.Hours, ViewsResourceManager.Hour,
                ViewsResourceManager.Days, ViewsResourceManager.Day,
                ViewsResourceManager.Weeks, ViewsResourceManager.Week,
                ViewsResourceManager.ShortHours, ViewsResourceManager.ShortDays,
                ViewsResourceManager.ShortWeeks
            };
            double[] minutes = new double[] {
                1.0 / 60000, 1.0 / 60000, 1.0 / 60, 1.0 / 60, 1, 1, 60, 60,
                24 * 60, 24 * 60, 7 * 24 * 60, 7 * 24 * 60, 60, 24 * 60, 7 * 24 * 60
            };
            for (int i = 0; i < units.Length; i++)
            {
                string suffix = ViewsResourceManager.GetString(culture, units[i]);
                if (s.EndsWith(suffix, true, culture))
                {
                    double n = Double.Parse(s.Substring(0, s.Length - suffix.Length), culture);
                    return TimeSpan.FromMinutes(n * minutes[i]);
                }
            }
            double number;
            if (Double.TryParse(s, NumberStyles.Float, culture, out number))
            {
                return TimeSpan.FromDays(number);
            }
            return TimeSpan.Parse(s, culture);
        }
    }
}
