/*
 * Converts between a float fraction and its percent text in a given culture, handing any other
 * source or destination type to the SingleConverter base.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// Shows a fraction as a percentage: 0.25 is "25%", and "25%" or "25" is read back as 0.25.
    /// </summary>
    internal class FloatPercentConverter : SingleConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                if (culture == null)
                    culture = CultureInfo.CurrentCulture;
                text = text.Trim();
                string percent = culture.NumberFormat.PercentSymbol;
                // Only a trailing symbol is removed, and the second trim allows a space before it.
                if (text.EndsWith(percent))
                    text = text.Substring(0, text.Length - percent.Length).Trim();
                // Parses with the culture's number format, then divides by 100: "25%" becomes
                // "25", then 25, then 0.25f; text that float.Parse rejects throws FormatException.
                return (float)(float.Parse(text, NumberStyles.Float, culture) / 100.0);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is float)
            {
                if (culture == null)
                    culture = CultureInfo.CurrentCulture;
                // Scales to a percent and keeps at most two decimals, so 0.125f gives "12.5%" and
                // 1f gives "100%"; the symbol is appended with no space.
                return ((float)value * 100.0).ToString("0.##", culture) + culture.NumberFormat.PercentSymbol;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
