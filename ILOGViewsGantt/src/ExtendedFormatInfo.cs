using System;
using System.Globalization;

namespace ILOG.Views.Gantt
{
    /// <summary>
    /// Formats dates with the date and time patterns of a culture. Derived classes extend the
    /// patterns by rewriting them in <see cref="PreFormatDate"/> before the date is formatted.
    /// </summary>
    public class ExtendedDateTimeFormatInfo : IFormatProvider, ICustomFormatter
    {
        private IFormatProvider _provider;

        public ExtendedDateTimeFormatInfo()
            : this(null)
        {
        }

        /// <param name="provider">The culture or format to extend; null for the current culture.</param>
        public ExtendedDateTimeFormatInfo(IFormatProvider provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// Returns a formatter that extends the given culture or format.
        /// </summary>
        public static ExtendedDateTimeFormatInfo GetInstance(IFormatProvider provider)
        {
            return new ExtendedDateTimeFormatInfo(provider);
        }

        /// <summary>The culture the patterns are read from.</summary>
        protected CultureInfo Culture
        {
            get
            {
                CultureInfo culture = _provider as CultureInfo;
                return culture != null ? culture : CultureInfo.CurrentCulture;
            }
        }

        public virtual object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
                return this;
            if (_provider != null)
                return _provider.GetFormat(formatType);
            return Culture.GetFormat(formatType);
        }

        public virtual string Format(string format, object arg, IFormatProvider provider)
        {
            CultureInfo culture = Culture;
            IFormatProvider inner = _provider != null ? _provider : culture;
            if (arg is DateTime)
            {
                DateTime time = (DateTime)arg;
                if (format == null || format.Length == 0)
                    return time.ToString(inner);
                return time.ToString(PreFormatDate(format, time, culture), inner);
            }
            IFormattable formattable = arg as IFormattable;
            if (formattable != null)
                return formattable.ToString(format, inner);
            return arg == null ? string.Empty : arg.ToString();
        }

        /// <summary>
        /// Rewrites a date format before the date is formatted with it. Returns the format unchanged.
        /// </summary>
        protected virtual string PreFormatDate(string format, DateTime time, CultureInfo culture)
        {
            return format;
        }
    }

    /// <summary>
    /// Formats durations: a format is a TimeSpan custom format ("d\.hh\:mm"), and an empty format
    /// gives the usual [-][d.]hh:mm:ss text.
    /// </summary>
    public class ExtendedTimeSpanFormatInfo : IFormatProvider, ICustomFormatter
    {
        private IFormatProvider _provider;

        public ExtendedTimeSpanFormatInfo(IFormatProvider provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// Returns a formatter that extends the given culture or format.
        /// </summary>
        public static ExtendedTimeSpanFormatInfo GetInstance(IFormatProvider provider)
        {
            return new ExtendedTimeSpanFormatInfo(provider);
        }

        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
                return this;
            return (_provider != null ? _provider : CultureInfo.CurrentCulture).GetFormat(formatType);
        }

        public string Format(string format, object arg, IFormatProvider provider)
        {
            IFormatProvider inner = _provider != null ? _provider : CultureInfo.CurrentCulture;
            IFormattable formattable = arg as IFormattable;
            if (formattable != null)
                return formattable.ToString(format, inner);
            return arg == null ? string.Empty : arg.ToString();
        }
    }
}
