using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace ILOG.Views
{
    /// <summary>
    /// Serves the localizable strings of the views: time units and printing texts. The keys are
    /// the constants of this class, or literal keys such as "Printing.pageX".
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ViewsResourceManager
    {
        public const string Millisecond = "Millisecond";
        public const string Milliseconds = "Milliseconds";
        public const string Second = "Second";
        public const string Seconds = "Seconds";
        public const string Minute = "Minute";
        public const string Minutes = "Minutes";
        public const string Hour = "Hour";
        public const string Hours = "Hours";
        public const string Day = "Day";
        public const string Days = "Days";
        public const string Week = "Week";
        public const string Weeks = "Weeks";
        public const string Month = "Month";
        public const string Months = "Months";
        public const string Quarter = "Quarter";
        public const string Quarters = "Quarters";
        public const string ShortHours = "ShortHours";
        public const string ShortDays = "ShortDays";
        public const string ShortWeeks = "ShortWeeks";
        public const string ShortElapsedDays = "ShortElapsedDays";
        public const string ShortElapsedPercent = "ShortElapsedPercent";

        static readonly ResourceManager _resources =
            new ResourceManager("ILOG.Views.ViewsResources", typeof(ViewsResourceManager).Assembly);

        ViewsResourceManager()
        {
        }

        /// <summary>
        /// Gets the string of a key in the current UI culture.
        /// </summary>
        public static string GetString(string key)
        {
            return GetString(null, key);
        }

        /// <summary>
        /// Gets the string of a key in a culture (null: the current UI culture); a key without a
        /// string gives the key itself.
        /// </summary>
        public static string GetString(CultureInfo culture, string key)
        {
            string value = _resources.GetString(key, culture);
            return value == null ? key : value;
        }
    }
}
