using System;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Diagnostics;

namespace ILOG.Views.Gantt {
    // ==================================================================
    // Class GanttResourceManager
    // ------------------------------------------------------------------
    // Wraps the ResourceManager holding the gantt resources and exports
    // the resource names and type-specific getters.
    // ==================================================================
    internal class GanttResourceManager {

        public static readonly String ShortHourNotationFormat =
           "TimeScale.shortHourNotationFormat";
        public static readonly String HourNotationFormat =
            "TimeScale.hourNotationFormat";
        public static readonly String HourMinuteNotationFormat =
            "TimeScale.hourMinuteNotationFormat";
        public static readonly String HourMinuteSecondNotationFormat =
            "TimeScale.hourMinuteSecondNotationFormat";

        public static readonly String ShortDayMonthNotationFormat =
            "TimeScale.shortDayMonthNotationFormat";
        public static readonly String MediumDayMonthNotationFormat =
            "TimeScale.mediumDayMonthNotationFormat";
        public static readonly String LongDayMonthNotationFormat =
            "TimeScale.longDayMonthNotationFormat";
        public static readonly String FullDayMonthNotationFormat=
            "TimeScale.fullDayMonthNotationFormat";


        public static readonly String ActivityToolTipFormat =
            "activityTooltipFormat";
        public static readonly String ConstraintToolTipFormat =
            "constraintTooltipFormat";
        public static readonly String ActivityNameColumnHeader =
            "activityNameColumnHeader";
        public static readonly String ResourceNameColumnHeader =
            "resourceNameColumnHeader";
        public static readonly String DurationColumnHeader =
            "durationColumnHeader";
        public static readonly String StartTimeColumnHeader =
            "startTimeColumnHeader";
        public static readonly String EndTimeColumnHeader =
            "endTimeColumnHeader";
        public static readonly String ResourcesColumnHeader =
            "resourcesColumnHeader";
        public static readonly String ResourceColumnHeader =
            "resourceColumnHeader";
        public static readonly String ActivityColumnHeader =
            "activityColumnHeader";
        public static readonly String UnitsColumnHeader =
            "unitsColumnHeader";
        public static readonly String ActivityNameColumnSize =
            "activityNameColumnSize";
        public static readonly String ResourceNameColumnSize =
            "resourceNameColumnSize";
        public static readonly String DurationColumnSize =
            "durationColumnSize";
        public static readonly String UnitsColumnSize =
            "unitsColumnSize";
        public static readonly String StartTimeColumnSize =
            "startTimeColumnSize";
        public static readonly String EndTimeColumnSize =
            "endTimeColumnSize";
        public static readonly String ResourcesColumnSize =
            "resourcesColumnSize";
        public static readonly String ResourceInfoIconToolTip =
            "resourceInfoIconToolTip";
        public static readonly String ResourceNotAffectedIconToolTip =
            "resourceNotAffectedIconToolTip";
        public static readonly String ActivityInfoIconToolTip =
            "activityInfoIconToolTip";
        public static readonly String ActivityConstraintToolTip =
            "activityConstraintToolTip";
        public static readonly String ActivityCompletedToolTip =
            "activityCompletedToolTip";
        public static readonly String ActivityCalendarToolTip =
            "activityCalendarToolTip";
        public static readonly String ActivityNotAffectedIconToolTip =
            "activityNotAffectedIconToolTip";
        public static readonly String ActivityViolatedConstraintIconToolTip =
            "activityViolatedConstraintIconToolTip";
        public static readonly String Activity = "activity";
        public static readonly String Resource = "resource";
        public static readonly String Constraint = "constraint";
        public static readonly String Reservation = "reservation";
        public static readonly String StartTime = "startTime";
        public static readonly String EndTime = "endTime";
        public static readonly String Duration = "duration";
        public static readonly String From = "from";
        public static readonly String To = "to";
        public static readonly String ActivityDialogDateTimeFormat =
            "ActivityDialog.dateTimeFormat";

        public static readonly String EditingToolTipDateFormat =
            "EditingToolTip.DateFormat";
        public static readonly String EditingToolTipCreateTask =
            "EditingToolTip.createTask";

        public static readonly String ActivityDialogInvalidDuration =
            "ActivityDialog.invalidDuration";

        // singleton instance, created on first use.
        private static GanttResourceManager _instance = null;

        // the ResourceManager bundling all the resources
        private ResourceManager _resources;

        private GanttResourceManager() {
            _resources = new ResourceManager("ILOG.Views.Gantt.Resources",
                typeof(GanttResourceManager).Assembly);
        }


        // Get the unique instance of this class
        private static GanttResourceManager GetInstance() {
            if (_instance == null) {
                lock(typeof(GanttResourceManager)) {
                    if (_instance == null)
                        _instance = new GanttResourceManager();
                }
            }
            return _instance;
        }


        public static Object GetObject(
            String name) {
            return GetObject(null, name);
        }


        public static Object GetObject(
            CultureInfo culture, String name) {
            GanttResourceManager instance = GetInstance();
            return instance == null ? null : instance._resources.GetObject(name,
                culture);
        }


        public static bool GetBoolean(
            String name) {
            return GetBoolean(null, name);
        }


        public static bool GetBoolean(
            CultureInfo culture, String name) {
            Object o = GetObject(culture, name);
            if (o == null || ! (o is bool))
                return false;
            return (bool) o;
        }


        public static byte GetByte(
            String name) {
            return GetByte(null, name);
        }


        public static byte GetByte(
            CultureInfo culture, String name) {
            Object o = GetObject(culture, name);
            if (o == null || ! (o is byte))
                return 0;
            return (byte) o;
        }


        public static char GetChar(
            String name) {
            return GetChar(null, name);
        }


        public static char GetChar(
            CultureInfo culture, String name) {
            Object o = GetObject(culture, name);
            if (o == null || ! (o is char))
                return ' ';
            return (char) o;
        }


        public static double GetDouble(
            String name) {
            return GetDouble(null, name);
        }


        public static double GetDouble(
            CultureInfo culture, String name) {
            Object o = GetObject(culture, name);
            if (o == null || ! (o is double))
                return 0.0;
            return (double) o;
        }

        public static float GetFloat(
            String name) {
            return GetFloat(null, name);
        }


        public static float GetFloat(
            CultureInfo culture, String name) {
            Object o = GetObject(culture, name);
            if (o == null || ! (o is float))
                return 0;
            return (float) o;
        }


        public static int GetInt(
            String name) {
            return GetInt(null, name);
        }


        public static int GetInt(
            CultureInfo culture, String name) {
            Object o = GetObject(culture, name);
            if (o == null || ! (o is int))
                return 0;
            return (int) o;
        }

        public static long GetLong(
            String name) {
            return GetLong(null, name);
        }


        public static long GetLong(
            CultureInfo culture, String name) {
            Object o = GetObject(culture, name);
            if (o == null || ! (o is long))
                return 0;
            return (long) o;
        }


        public static short GetShort(
            String name) {
            return GetShort(null, name);
        }


        public static short GetShort(
            CultureInfo culture, String name) {
            Object o = GetObject(culture, name);
            if (o == null || ! (o is short))
                return 0;
            return (short) o;
        }


        public static String GetString(
            String name) {
            return GetString(null, name);
        }


        public static String GetString(
            CultureInfo culture, String name) {
            GanttResourceManager instance = GetInstance();
            return instance == null ? null : instance._resources.GetString(name,
                culture);
        }


        public static String GetString(
            String name, params Object[] args) {
            return GetString(null, name, args);
        }


        public static String GetString(
            CultureInfo culture, String name, params Object[] args) {
            String s = GetString(culture, name);
            if (s == null)
                return s;
            return args == null || args.Length <= 0 ? s : String.Format(s,
                args);
        }
    } // end of class GanttResourceManager
}
