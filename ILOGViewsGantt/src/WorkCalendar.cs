/*
 * Models working and non-working time as a weekly pattern of seven per-weekday slots plus a
 * date-ordered list of dated exception periods. It answers scheduling questions over that model:
 * how much work lies between two instants, which instant is reached by adding or removing an
 * amount of work, and where the next or previous working or non-working time falls. A calendar is
 * either a base calendar, with all seven slots filled, or derived from one. In a derived calendar,
 * empty slots fall through to the base, and the base's periods are copied in marked Standard with
 * the calendar's own periods laid over them. Base calendars hold weak references to the calendars
 * derived from them, and every change goes through OnChanged, which makes each live derived
 * calendar rebuild its inherited periods and raise its own Changed event.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace ILOG.Views.Gantt {
    /// <summary>
    /// WorkCalendar enables to handle the working and non working times both for tasks and resources.
    /// </summary>
    [Description("Enables to store working and non working times for a project, activity or resource.")]
    [TypeConverterAttribute(
         "ILOG.Views.Gantt.Windows.Forms.Design.CalendarTypeConverter")]
    [DesignerSerializer(
         typeof(ILOG.Views.Gantt.Windows.Forms.Design.WorkCalendarSerializer),
         typeof(CodeDomSerializer))]
    [Designer("ILOG.Views.Gantt.Windows.Forms.Design.WorkCalendarDesigner")]
    public class WorkCalendar : MarshalByValueComponent, ICloneable, ISupportInitialize {
        /// <summary>
        /// This static field represents a standard work calendar with :
        /// <list type="">
        /// <item>Monday to Friday working days</item>
        /// <item>
        /// 2 working times per day : from 8 to 12 and from 13 to 17
        /// </item></list>
        /// </summary>
        public static readonly WorkCalendar Standard = CreateStandard();

        /// <summary>
        /// This static field represents a work calendar with 24 hours per day working times.
        /// </summary>
        public static readonly WorkCalendar TwentyFourHours = Create24Hours();

        /// <summary>
        /// This static field represents a night shift work calendar. 
        /// </summary>
        public static readonly WorkCalendar NightShift = CreateNightShift();

        /// <summary>
        /// Backing value for CalendarName; the getter maps null to an empty string.
        /// </summary>
        private string _name;
        /// <summary>
        /// Dated exception periods, kept ordered by date and without overlap by SetWorkingTimes,
        /// SetNonWorking and ResetToDefault; GetPeriod, NextPeriod and PreviousPeriod scan it in
        /// order and depend on that. Entries with Standard set are copies of the base calendar's
        /// periods, the others belong to this calendar.
        /// </summary>
        private ArrayList _periods;
        /// <summary>
        /// Culture calendar captured at construction, used by GetCalendarPeriod and
        /// NextNonWorkingTime to get the day of week of a date.
        /// </summary>
        internal Calendar _calendar;
        /// <summary>
        /// One slot per DayOfWeek, indexed by its integer value (Sunday is 0). Base calendars keep
        /// all seven filled; in a derived calendar a null slot means the day is read from the base
        /// calendar by GetWorkingDay.
        /// </summary>
        private WorkingDay[] _workingDays;
        /// <summary>
        /// Null for a base calendar; IsBaseCalendar is computed from this field alone.
        /// </summary>
        private WorkCalendar _baseCalendar;
        /// <summary>
        /// Weak references to calendars derived from this one, so being registered here does not
        /// keep them alive; dead entries are pruned in OnChanged. Stays null for predefined
        /// calendars, which never record sub calendars.
        /// </summary>
        private ArrayList _subCalendars;
        /// <summary>
        /// Set only while InheritBasePeriods replays periods, so the SetNonWorking and
        /// SetWorkingTimes calls it makes don't each raise Changed and cascade into sub calendars.
        /// </summary>
        private bool _disableevents;
        /// <summary>
        /// True between BeginInit and EndInit; lets another calendar's BaseCalendar setter accept
        /// this calendar as a base while it is still derived, by turning it into a base calendar
        /// first.
        /// </summary>
        private bool _initializing;

        /// <summary>
        /// Derives from Standard; since Standard is predefined, AddSubcalendar on it records
        /// nothing, so Standard does not track this calendar.
        /// </summary>
        public WorkCalendar(string name)
            : this(name, WorkCalendar.Standard) {
        }

        public WorkCalendar()
            : this("Default", WorkCalendar.Standard) {
        }

        /// <summary>
        /// The base, if given, must itself be a base calendar, so a chain is never deeper than one
        /// level and GetWorkingDay only needs to look one level up. A base calendar gets the seven
        /// default days marked Standard; a derived one leaves its slots null and copies the base's
        /// periods through InheritBasePeriods.
        /// </summary>
        public WorkCalendar(string name, WorkCalendar baseCalendar) {
            if (baseCalendar != null && !baseCalendar.IsBaseCalendar) {
                throw new ArgumentException("specified base calendar is not a base calendar");
            }
            _name = name;
            _periods = new ArrayList(2);

            _calendar = CultureInfo.CurrentCulture.Calendar;
            _workingDays = new WorkingDay[7];
            _baseCalendar = baseCalendar;
            if (_baseCalendar != null) {
                _baseCalendar.AddSubcalendar(this);
            }
            if (IsBaseCalendar) {
                for (int i = 0; i < 7; i++) {
                    DayOfWeek d = (DayOfWeek)i;
                    _workingDays[i] = CreateDefaultWorkingDay(this, d);
                    _workingDays[i].Standard = true;
                }
            }
            else {
                InheritBasePeriods();
            }
        }

        #region Initialization

        /// <summary>
        /// Called when components trats to be loaded.
        /// <seealso cref="System.ComponentModel.ISupportInitialize"/>
        /// </summary>
        public void BeginInit() {
            // Only sets the flag; it is read when this calendar is assigned as another calendar's
            // BaseCalendar.
            _initializing = true;
        }

        /// <summary>
        /// Called when components are loaded.
        /// <seealso cref="System.ComponentModel.ISupportInitialize"/>
        /// </summary>
        public void EndInit() {
            _initializing = false;
        }

        #endregion

        #region ReadOnly

        //
        // ReadOnly : a predefined calendar are ReadOnly
        //
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsPredefinedCalendar {
            // Compares by reference. During the static initializers each predefined calendar is
            // configured before its field is assigned, so while Create24Hours and CreateNightShift
            // call SetWorkingTimes the calendar is not yet seen as predefined and
            // AssertNotReadOnly lets that set-up through.
            get {
                return
                     (this == WorkCalendar.Standard) ||
                     (this == WorkCalendar.TwentyFourHours) ||
                     (this == WorkCalendar.NightShift);
            }
        }

        /// <summary>
        /// Copies the source calendar into this calendar
        /// </summary>
        /// <param name="cal"></param>
        public void CopyFrom(WorkCalendar cal) {
            // Working days and periods are replaced by clones of the source's, but the source's
            // base calendar is not taken over. When the two bases differ, InheritBasePeriods
            // rebuilds the list: the source's Standard copies are dropped, this calendar's base
            // periods are copied in, and the copied own periods are reapplied on top.
            AssertNotReadOnly();
            for (int i = 0; i < 7; i++) {
                WorkingDay wd = cal._workingDays[i];
                _workingDays[i] = (wd != null) ? (WorkingDay)wd.Clone() : null;
            }
            Periods.Clear();
            foreach (Period item in cal.Periods) {
                Periods.Add(item.Clone());
            }
            if (cal.BaseCalendar != BaseCalendar) {
                InheritBasePeriods();
            }
            OnChanged(EventArgs.Empty);
        }
        #endregion

        //
        // Dispose : sub calendars fall back to the standard calendar
        //           when the calendar is disposed
        //
        protected override void Dispose(bool disposing) {
            // Sub calendars are moved to Standard before this calendar goes away. The weak
            // references are first copied into an array because each BaseCalendar assignment calls
            // RemoveSubcalendar here and changes _subCalendars, which must not happen while it is
            // being enumerated.
            if (disposing) {
                if (_subCalendars != null) {
                    WeakReference[] subs =
                         (WeakReference[])_subCalendars.ToArray(typeof(WeakReference));
                    foreach (WeakReference wr in subs) {
                        WorkCalendar c = (WorkCalendar)wr.Target;
                        if (c != null) {
                            c.BaseCalendar = Standard;
                        }
                    }
                }
            }
            base.Dispose(disposing);
        }

        //
        // ICloneable
        //
        public object Clone() {
            // The constructor registers the clone with the same base and, for a derived calendar,
            // fills its periods from that base; both the period list and the working days are then
            // replaced by clones of this calendar's. Event handlers are not carried over.
            WorkCalendar cal = new WorkCalendar(CalendarName, BaseCalendar);
            cal._periods = new ArrayList(Periods.Count);
            foreach (Period item in Periods) {
                cal.Periods.Add(item.Clone());
            }
            // Array.Clone gives a new array holding the same WorkingDay references; the loop then
            // puts clones of each non-null slot in place so the two calendars don't share day
            // objects.
            cal._workingDays = (WorkingDay[])_workingDays.Clone();
            for (int i = 0; i < 7; i++) {
                if (_workingDays[i] != null) {
                    cal._workingDays[i] = (WorkingDay)_workingDays[i].Clone();
                }
            }
            return cal;
        }

        [Description("Occurs when the calendar has changed.")]
        public event EventHandler Changed {
            add {
                // Subscriptions on a predefined calendar are dropped without error, so Changed
                // never fires for them.
                if (!IsPredefinedCalendar) {
                    Events.AddHandler(CalendarChangedKey, value);
                }
            }
            remove {
                if (!IsPredefinedCalendar) {
                    Events.RemoveHandler(CalendarChangedKey, value);
                }
            }
        }

        public virtual void OnChanged(EventArgs e) {
            // Does nothing while _disableevents is set. Otherwise each live sub calendar
            // re-inherits the periods and raises its own Changed, and only then do this calendar's
            // handlers run.
            if (!_disableevents) {
                if (_subCalendars != null) {
                    // The weak references are copied first so dead ones can be removed from
                    // _subCalendars inside the loop without disturbing the enumeration.
                    WeakReference[] subs =
                         new WeakReference[_subCalendars.Count];
                    _subCalendars.CopyTo(subs);
                    foreach (WeakReference wr in subs) {
                        WorkCalendar c = (WorkCalendar)wr.Target;
                        if (c != null) {
                            c.OnBaseCalendarChanged();
                        }
                        else {
                            _subCalendars.Remove(wr);
                        }
                    }
                }
                FireEvent(CalendarChangedKey, e);
            }
        }

        private void FireEvent(object key, EventArgs e) {
            // Events is the component's EventHandlerList; the keys are the identity objects
            // declared at the end of the class.
            EventHandler eh = (EventHandler)Events[key];
            if (eh != null) {
                eh(this, e);
            }
        }

        [Description("Occurs when the CalendarName property has changed on the calendar.")]
        [Category("Property Changed")]
        public event EventHandler CalendarNameChanged {
            add {
                // Same rule as Changed: handlers added to a predefined calendar are ignored.
                if (!IsPredefinedCalendar) {
                    Events.AddHandler(CalendarNameChangedKey, value);
                }
            }
            remove {
                if (!IsPredefinedCalendar) {
                    Events.RemoveHandler(CalendarNameChangedKey, value);
                }
            }
        }

        /// <summary>
        /// Name of the calendar
        /// </summary>
        [Category("Data")]
        [Description("The name of the calendar")]
        [DefaultValue("Default")]
        public string CalendarName {
            get {
                return (_name != null) ? _name : string.Empty;
            }
            set {
                AssertNotReadOnly();
                // Raises CalendarNameChanged only when the value really differs, using string
                // equality.
                if (_name != value) {
                    _name = value;
                    OnCalendarNameChanged(this, EventArgs.Empty);
                }
            }
        }

        public virtual void OnCalendarNameChanged(object sender, EventArgs e) {
            // Raises only the name event; sub calendars are not notified because a name change
            // does not alter their periods.
            FireEvent(CalendarNameChangedKey, e);
        }

        /// <summary>
        /// Returns the name of the calendar.
        /// </summary>
        public override string ToString() {
            if (!IsBaseCalendar) {
                // A derived calendar is shown as its own name followed by " based on " and its
                // base's name.
                return CalendarName + " based on " + BaseCalendar.CalendarName;
            }
            else {
                return CalendarName;
            }
        }

        [Browsable(false)]
        public bool IsBaseCalendar {
            get {
                return (_baseCalendar == null);
            }
        }

        [Category("Data")]
        [TypeConverter(
             "ILOG.Views.Gantt.Windows.Forms.Design.BaseCalendarReferenceConverter")]
        [Description("The base calendar from which this calendar inherits its description")]
        public WorkCalendar BaseCalendar {
            get {
                return _baseCalendar;
            }
            set {
                AssertNotReadOnly();
                // A calendar cannot be its own base; null is allowed and makes this a base
                // calendar.
                if (value != null && value == this) {
                    throw new ArgumentException(
                         "The base calendar cannot be this calendar");
                }
                // A derived calendar cannot serve as a base. While value is between BeginInit and
                // EndInit, the assignment is still accepted: value's own base is cleared first,
                // which turns it into a base calendar.
                if (value != null && !value.IsBaseCalendar) {
                    if (value._initializing) {
                        value.BaseCalendar = null; // this calendar will become a base calendar 
                    }
                    else {
                        throw new ArgumentException("The calendar is not a base calendar");
                    }
                }

                if (value != BaseCalendar) {
                    // Turning a base calendar into a derived one. Its own sub calendars are moved
                    // to Standard first, since only base calendars may have sub calendars; the
                    // list is cleared before the loop so their RemoveSubcalendar calls find
                    // nothing.
                    if (IsBaseCalendar) {
                        // become a derived calendar
                        if (_subCalendars != null) {
                            WeakReference[] subs =
                                 (WeakReference[])_subCalendars.ToArray(
                                typeof(WeakReference));
                            _subCalendars.Clear();
                            foreach (WeakReference wr in subs) {
                                WorkCalendar c = (WorkCalendar)wr.Target;
                                if (c != null) {
                                    c.BaseCalendar = Standard;
                                }
                            }
                        }
                        // A day equal to the new base's day, or matching the default pattern for
                        // its weekday (IsStandard), is cleared so it is inherited; other days stay
                        // as own days with Standard cleared. For example, a Monday with 8–12 and
                        // 13–17 is cleared even if the new base's Monday differs, so it then
                        // follows the new base.
                        for (int i = 0; i < 7; i++) {
                            WorkingDay wd = _workingDays[i];
                            if (wd.Equals(value._workingDays[i])) {
                                // same working day : inherits
                                _workingDays[i] = null;
                            }
                            else if (IsStandard((DayOfWeek)i)) {
                                _workingDays[i] = null;
                            }
                            else {
                                _workingDays[i].Standard = false;
                            }
                        }
                        // existing periods become own periods, the base periods
                        // are readded by InheritBasePeriods
                        foreach (Period p in _periods) {
                            p.Standard = false;
                        }
                        _baseCalendar = value;
                        _baseCalendar.AddSubcalendar(this);
                        InheritBasePeriods();
                    }
                    else {
                        // Already derived: unregister from the old base before switching or
                        // detaching.
                        _baseCalendar.RemoveSubcalendar(this);
                        if (value == null) {
                            // become a base calendar
                            for (int i = 0; i < 7; i++) {
                                WorkingDay wd = _workingDays[i];
                                if (wd == null) {
                                    _workingDays[i] =
                                         CreateDefaultWorkingDay(this, (DayOfWeek)i);
                                }
                                _workingDays[i].Standard = true;
                            }
                            // remove standard periods
                            Period[] all = new Period[_periods.Count];
                            _periods.CopyTo(all);
                            foreach (Period p in all) {
                                if (p.Standard) {
                                    _periods.Remove(p);
                                }
                            }
                            _baseCalendar = null;
                        }
                        else {
                            // Switching to another base: register with it and rebuild the Standard
                            // copies from its periods.
                            _baseCalendar = value;
                            _baseCalendar.AddSubcalendar(this);
                            InheritBasePeriods();
                        }
                    }

                    // One Changed for the whole switch, which also updates any sub calendars of
                    // this one.
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        // code generation support. Designer serialization
        private bool ShouldSerializeBaseCalendar() {
            // Designer serialization convention: BaseCalendar is written to code only when it
            // isn't Standard, and ResetBaseCalendar restores that default.
            return BaseCalendar != Standard;
        }

        // code generation support
        private void ResetBaseCalendar() {
            BaseCalendar = Standard;
        }

        private void RemoveSubcalendar(WorkCalendar cal) {
            // Only the first entry whose target is cal is removed. The loop breaks right after
            // Remove so the ArrayList enumerator is never advanced after the list has changed,
            // which would throw.
            if (!IsPredefinedCalendar && _subCalendars != null) {
                foreach (WeakReference wr in _subCalendars) {
                    if (wr.Target == cal) {
                        _subCalendars.Remove(wr);
                        break;
                    }
                }
            }
        }

        private void AddSubcalendar(WorkCalendar cal) {
            // Predefined calendars keep no list, so calendars derived from them are never notified
            // or reassigned through it. No check against duplicates is made.
            if (!IsPredefinedCalendar) {
                if (_subCalendars == null) {
                    _subCalendars = new ArrayList();
                }
                _subCalendars.Add(new WeakReference(cal));
            }
        }

        private IList Periods {
            get {
                return _periods;
            }
        }

        /// <summary>
        /// Returns only this calendar's own periods, leaving out Standard copies of the base's,
        /// each as a new WorkingPeriod built from its dates, working flag and times.
        /// </summary>
        public WorkingPeriod[] GetPeriods() {
            ArrayList periods = new ArrayList();
            foreach (Period p in _periods) {
                if (!p.Standard) {
                    periods.Add(new WorkingPeriod(p.StartDate, p.EndDate, p.IsWorking, p.GetWorkingTimes()));
                }
            }
            return (WorkingPeriod[])periods.ToArray(typeof(WorkingPeriod));
        }

        /// <summary>
        /// Monday to Friday are working and Saturday and Sunday are not; the hours come from the
        /// WorkingDay constructor.
        /// </summary>
        internal static WorkingDay CreateDefaultWorkingDay(WorkCalendar cal, DayOfWeek d) {
            return new WorkingDay(
                 cal,
                 (d != DayOfWeek.Saturday) && (d != DayOfWeek.Sunday),
                 d);
        }

        private static WorkCalendar CreateStandard() {
            return new WorkCalendar("Standard", null);
        }

        private static WorkCalendar Create24Hours() {
            // One interval from midnight to the next midnight on every day, Sunday included.
            WorkCalendar cal = new WorkCalendar("24 Hours", null);
            WorkingTime[] wts = new WorkingTime[] {
				new WorkingTime(new TimeSpan(0), TimeSpan.FromHours(24))
			};
            for (int i = 0; i < 7; i++) {
                cal.SetWorkingTimes((DayOfWeek)i, wts);
            }
            return cal;
        }

        private static WorkCalendar CreateNightShift() {
            // Each day's working times stay within that day, so a shift crossing midnight is split
            // into 23:00–24:00 on the evening's day and the early-morning intervals on the next
            // day. Monday has only the evening part, Saturday only the morning parts, and Sunday
            // is off.
            WorkCalendar cal = new WorkCalendar("Night Shift", null);
            cal.SetNonWorking(DayOfWeek.Sunday);
            WorkingTime[] wts =
                 new WorkingTime[] {
					new WorkingTime(TimeSpan.FromHours(23), TimeSpan.FromHours(24))
				};
            cal.SetWorkingTimes(DayOfWeek.Monday, wts);
            wts = new WorkingTime[] {
					new WorkingTime(new TimeSpan(0), TimeSpan.FromHours(3)),
					new WorkingTime(TimeSpan.FromHours(4), TimeSpan.FromHours(8)),
					new WorkingTime(TimeSpan.FromHours(23), TimeSpan.FromHours(24))
				};
            cal.SetWorkingTimes(DayOfWeek.Tuesday, wts);
            cal.SetWorkingTimes(DayOfWeek.Wednesday, wts);
            cal.SetWorkingTimes(DayOfWeek.Thursday, wts);
            cal.SetWorkingTimes(DayOfWeek.Friday, wts);
            wts = new WorkingTime[] {
					new WorkingTime(new TimeSpan(0), TimeSpan.FromHours(3)),
					new WorkingTime(TimeSpan.FromHours(4), TimeSpan.FromHours(8))
				};
            cal.SetWorkingTimes(DayOfWeek.Saturday, wts);
            return cal;
        }

        /// <summary>
        /// Returns the amount of work between the specified dates
        /// </summary>
        public TimeSpan WorkBetween(DateTime t1, DateTime t2) {
            // Reversed arguments are swapped and the result negated, so WorkBetween(a, b) equals
            // minus WorkBetween(b, a).
            bool negative = false;
            if (t2 < t1) {
                DateTime tmp = t1;
                t1 = t2;
                t2 = tmp;
                negative = true;
            }

            if (t1 == t2) {
                return TimeSpan.Zero;
            }

            CalendarPeriod cp;
            long result;
            // Both instants on the same day: that day's period or weekday pattern alone gives the
            // answer, and a non-working day gives zero.
            if (t1.Date == t2.Date) {
                cp = GetCalendarPeriod(t1.Date);
                if (!cp.IsWorking) {
                    return TimeSpan.Zero;
                }
                result = cp.WorkBetweenHours(t1, t2);
                return TimeSpan.FromTicks(negative?-result:result);
            }

            result = 0;
            //replaces the times with the next working time if they are non working
            t1 = NextWorkingTime(t1);
            t2 = PreviousWorkingTime(t2);
            // When no work lies between, snapping makes the bounds cross: in a calendar with
            // weekends off, t1 on a Saturday and t2 on the following Sunday snap to the Monday
            // after and the Friday before, so zero is returned.
            if (t1 >= t2) {
                return TimeSpan.Zero;
            }
            // Walks forward through the periods in date order. Gaps between periods are measured
            // with the weekly pattern by StandardWorkBetween, and each period by its own
            // WorkBetween, a period covering from its StartDate midnight to the midnight after its
            // EndDate.
            while (true) {
                Period p = NextPeriod(t1);
                if (p == null) {
                    result += StandardWorkBetween(t1, t2);
                    break;
                }
                // The next period starts after t2's day, so all remaining time follows the weekly
                // pattern.
                if (t2.Date < p.StartDate) {
                    result += StandardWorkBetween(t1, t2);
                    break;
                }
                if (t1 < p.StartDate) {
                    result += StandardWorkBetween(t1, p.StartDate);
                    t1 = p.StartDate;
                }
                // t2 falls inside this period, so the walk ends there.
                if (t2.Date <= p.EndDate) {
                    result += p.WorkBetween(t1, t2);
                    break;
                }
                // Otherwise the whole period is consumed and the walk continues at the midnight
                // after it.
                result += p.WorkBetween(t1, p.EndDate.AddDays(1));
                t1 = p.EndDate.AddDays(1);
            }
            return TimeSpan.FromTicks(negative?-result:result);
        }

        private long StandardWorkBetween(DateTime t1, DateTime t2) {
            // Measures work from the weekly pattern only, ignoring periods; requires t1 <= t2.
            if (t1 > t2) {
                throw new ArgumentException();
            }
            if (t1 == t2) {
                return 0;
            }
            long result;
            WorkingDay wd = GetWorkingDay(t1);
            DateTime t1Date = t1.Date;
            DateTime t2Date = t2.Date;
            DateTime nextDay = t1Date.AddDays(1);
            // Same day, or t2 exactly at the following midnight, is answered by one day's
            // WorkBetween.
            if (t1.Date == t2.Date || t2 == nextDay) {
                result = wd.WorkBetween(t1, t2);
            }
            else {
                // Otherwise it takes the rest of t1's day, then whole weeks at WorkInOneWeek each,
                // then remaining whole days one by one, then t2's partial day. Example: t1 on day
                // 0 at 10:00 and t2 on day 17 at 09:00; the first day runs to day 1, diff is 16 so
                // two weeks are added and date moves to day 15, days 15 and 16 are added singly,
                // and day 17 from 00:00 to 09:00 is the rest.
                result = wd.WorkBetween(t1, nextDay);
                // First loop without working time.
                DateTime date = nextDay;
                int diff = (t2Date - date).Days;
                int weeks = diff / 7;
                result += weeks * WorkInOneWeek;
                date = date.AddDays(weeks * 7);
                while (date < t2Date) {
                    nextDay = date.AddDays(1);
                    wd = GetWorkingDay(date);
                    result += wd.WorkBetween(date, nextDay);
                    date = nextDay;
                }
                // process the rest
                if (t2 > date) {
                    wd = GetWorkingDay(date);
                    result += wd.WorkBetween(date, t2);
                }
            }
            return result;
        }

        private long WorkInOneWeek {
            get {
                // Sums a full day's work for each weekday, with null slots read from the base;
                // used to skip whole weeks in StandardWorkBetween, Add and Remove.
                long work = 0;
                for (int i = 0; i < 7; i++) {
                    work += GetWorkingDay((DayOfWeek)i).WorkInOneDay;
                }
                return work;
            }
        }

        private Period NextPeriod(DateTime t) {
            // Returns the first period in list order that ends on or after t's day: either the one
            // containing t or the next to come. Relies on the list being sorted.
            if (_periods.Count == 0) {
                return null;
            }
            DateTime dt = t.Date;
            foreach (Period p in _periods) {
                if (dt <= p.EndDate) {
                    return p;
                }
            }
            return null;
        }

        private Period PreviousPeriod(DateTime t) {
            // Returns the last period starting strictly before t's day, scanning from the end; a
            // period starting on t's own day is not returned.
            int count = _periods.Count;
            if (count == 0) {
                return null;
            }
            DateTime dt = t.Date;
            for (int i = count - 1; i >= 0; i--) {
                Period p = (Period)_periods[i];
                if (dt > p.StartDate) {
                    return p;
                }
            }
            return null;
        }

        public DateTime Remove(DateTime time, TimeSpan work) {
            try {
                // Walks backward from time, taking work ticks away. Non-positive work returns time
                // unchanged, and any exception yields DateTime.MinValue.
                long rest = work.Ticks;
                if (rest <= 0) {
                    return time;
                }
                // Backward !
                while (rest != 0) {
                    // Snap back to working time; if no earlier work exists, stop and return what
                    // has been reached.
                    time = PreviousWorkingTime(time);
                    if (!HasPreviousWorkingTime(time)) {
                        return time;
                    }
                    // Inside a period (by the boundary rule of GetPeriodBackWard), the period
                    // consumes from rest and returns the new time.
                    Period p = GetPeriodBackWard(time);
                    if (p != null) {
                        time = p.Remove(time, ref rest);
                        continue;
                    }

                    // Outside periods, the weekly pattern applies only back to the midnight after
                    // the previous period ends. standard is capped at the work in that gap so the
                    // walk stops at the period boundary and the next loop pass continues inside
                    // the period.
                    p = PreviousPeriod(time);
                    long standard = rest;
                    if (p != null) {
                        long standardWork =
                             StandardWorkBetween(p.EndDate.AddDays(1), time);
                        standard = Math.Min(rest, standardWork);
                    }
                    rest -= standard;
                    long perWeek = WorkInOneWeek;
                    // Whole weeks are skipped in one jump, but one week fewer when standard is an
                    // exact multiple, so the day-by-day walk always has work left to place the
                    // final time. With 40 h per week, 100 h jumps 2 weeks and leaves 20 h, while
                    // 80 h jumps only 1 week and leaves 40 h.
                    if (standard >= perWeek) {
                        long nbWeek = standard / perWeek;
                        if ((standard % perWeek) == 0) {
                            nbWeek--;
                        }
                        time = time.AddDays(-7 * nbWeek);
                        standard -= nbWeek * perWeek;
                    }
                    // Each day's Remove takes what it can from standard and moves time back;
                    // MinValue ends the walk.
                    while (standard != 0 && time != DateTime.MinValue) {
                        time = PreviousWorkingTime(time);
                        WorkingDay dayWork = GetWorkingDayBackward(time);
                        time = dayWork.Remove(time, ref standard);
                    }
                }
                return time;
            }
            catch (Exception) {
                return DateTime.MinValue;
            }
        }

        public DateTime Add(DateTime time, TimeSpan work) {
            try {
                // Forward mirror of Remove. Period time is consumed by the period's Add, pattern
                // time up to the next period's start is consumed by the working days, and whole
                // weeks are skipped in one jump. Non-positive work returns time, and an exception
                // yields DateTime.MaxValue.
                long rest = work.Ticks;
                if (rest <= 0) {
                    return time;
                }
                while (rest != 0) {
                    time = NextWorkingTime(time);
                    if (!HasNextWorkingTime(time)) {
                        return time;
                    }
                    Period p = GetPeriod(time);
                    if (p != null) {
                        time = p.Add(time, ref rest);
                        continue;
                    }
                    p = NextPeriod(time);
                    long standard = rest;
                    // Pattern work is capped at what lies before the next period starts, so the
                    // following pass handles that period itself.
                    if (p != null) {
                        long standardWork = StandardWorkBetween(time, p.StartDate);
                        standard = Math.Min(rest, standardWork);
                    }
                    rest -= standard;
                    long perWeek = WorkInOneWeek;
                    // A zero week (no working weekday) skips the jump and so avoids dividing by
                    // zero. The exact-multiple rule from Remove applies here too.
                    if (perWeek != 0 && standard >= perWeek) {
                        long nbWeek = standard / perWeek;
                        if ((standard % perWeek) == 0) {
                            nbWeek--;
                        }
                        time = time.AddDays(7 * nbWeek);
                        standard -= nbWeek * perWeek;
                    }
                    while (standard != 0) {
                        time = NextWorkingTime(time);
                        WorkingDay dayWork = GetWorkingDay(time);
                        time = dayWork.Add(time, ref standard);
                    }
                }
                return time;
            }
            catch (Exception) {
                return DateTime.MaxValue;
            }
        }

        public DateTime PreviousWorkingTime(DateTime time) {
            // Returns time unchanged when no earlier work exists and MinValue on an exception.
            // Otherwise it moves back using the covering period where there is one and the weekly
            // pattern elsewhere.
            if (!HasPreviousWorkingTime(time)) {
                return time;
            }
            try {
                while (true) {
                    Period p = GetPeriodBackWard(time);
                    if (p != null) {
                        if (p.IsWorking) {
                            bool isDayWork;
                            // isDayWork reports whether a working time was found; if not, time has
                            // been moved and the loop looks again from there.
                            time = p.PreviousWorkingTimeFromWT(time, out isDayWork);
                            if (isDayWork) {
                                return time;
                            }
                            else {
                                continue;
                            }
                        }
                        else {
                            // A non-working period is skipped to its StartDate midnight, which the
                            // backward lookup then assigns to the day before it.
                            time = p.StartDate;
                        }
                    }
                    else {
                        WorkingDay wd = GetWorkingDayBackward(time);
                        if (wd.IsWorking) {
                            bool isDayWork;
                            time = wd.PreviousWorkingTimeFromWT(time, out isDayWork);
                            if (isDayWork) {
                                return time;
                            }
                            else {
                                continue;
                            }
                        }
                        else {
                            // On a non-working weekday, from midnight the walk steps to the
                            // previous midnight, skipping the day just examined; from mid-day it
                            // drops to that day's midnight, after which GetWorkingDayBackward
                            // reads the previous day.
                            if (time == time.Date) {
                                time = time.AddDays(-1);
                            }
                            else {
                                time = time.Date;
                            }
                        }
                    }
                }
            }
            catch (Exception) {
                return DateTime.MinValue;
            }
        }

        public DateTime NextWorkingTime(DateTime time) {
            // Forward counterpart: returns time unchanged when no later work exists and MaxValue
            // on an exception.
            if (!HasNextWorkingTime(time)) {
                return time;
            }
            try {
                // With no periods, only the weekly pattern is consulted.
                if (_periods.Count == 0) {
                    while (true) {
                        WorkingDay wd = GetWorkingDay(time.DayOfWeek);
                        if (wd.IsWorking) {
                            bool isDayWork;
                            time = wd.NextWorkingTimeFromWT(time, out isDayWork);
                            if (isDayWork) {
                                return time;
                            }
                            else {
                                continue;
                            }
                        }
                        else {
                            // A non-working weekday is skipped to the next midnight.
                            DateTime dt = time.Date;
                            time = dt.AddDays(1);
                        }
                    }
                }
    
                while (true) {
                    Period p = GetPeriod(time);
                    if (p != null) {
                        if (p.IsWorking) {
                            bool isDayWork;
                            time = p.NextWorkingTimeFromWT(time, out isDayWork);
                            if (isDayWork) {
                                return time;
                            }
                            else {
                                continue;
                            }
                        }
                        else {
                            // A non-working period is skipped to the midnight after its EndDate.
                            DateTime dt = p.EndDate;
                            time = dt.AddDays(1);
                        }
                    }
                    else {
                        WorkingDay wd = GetWorkingDay(time.DayOfWeek);
                        if (wd.IsWorking) {
                            bool isDayWork;
                            time = wd.NextWorkingTimeFromWT(time, out isDayWork);
                            if (isDayWork) {
                                return time;
                            }
                            else {
                                continue;
                            }
                        }
                        else {
                            time = time.Date.AddDays(1);
                        }
                    }
                }
            }
            catch {
                return DateTime.MaxValue;
            }
        }

        public bool HasNextWorkingTime(DateTime time) {
            try {
                // Any working weekday means work recurs every week, so the answer is true without
                // looking at periods.
                for (int i = 0; i < 7; i++) {
                    if (GetWorkingDay((DayOfWeek)i).IsWorking) {
                        return true;
                    }
                }
                // Otherwise work can only come from periods. Scanning from the last period, those
                // ending before time's day are skipped; a working period that ends after time's
                // day gives true, and on its last day true only if some interval ends after time's
                // clock time, in ticks from midnight.
                int count = _periods.Count;
                for (int i = count - 1; i >= 0; i--) {
                    Period p = (Period)_periods[i];
                    DateTime date = time.Date;
                    if (date > p.EndDate) {
                        continue;
                    }
                    if (p.IsWorking) {
                        if (date < p.EndDate) {
                            return true;
                        }
                        long ticks = (time - date).Ticks;
                        int n = p.WorkingTimes.Count;
                        for (int j = n - 1; j >= 0; j--) {
                            WorkingTime wt = (WorkingTime)p.WorkingTimes[j];
                            if (ticks < wt._endTime) {
                                return true;
                            }
                        }
                        // The first working period met in this backward scan decides; earlier
                        // periods are not examined.
                        return false;
                    }
                }
                return false;
            }
            catch (Exception) {
                return false;
            }
        }

        public bool HasPreviousWorkingTime(DateTime time) {
            try {
                // Any working weekday means earlier work exists somewhere in the repeating week.
                for (int i = 0; i < 7; i++) {
                    if (GetWorkingDay((DayOfWeek)i).IsWorking) {
                        return true;
                    }
                }
                // Scanning from the last period, those starting after time's day are skipped; a
                // working period already under way before time's day gives true.
                int count = _periods.Count;
                for (int i = count - 1; i >= 0; i--) {
                    Period p = (Period)_periods[i];
                    DateTime date = time.Date;
                    if (date < p.StartDate) {
                        continue;
                    }
                    if (p.IsWorking) {
                        if (date > p.StartDate) {
                            return true;
                        }
                        // On a period's first day, only an interval starting at or before time's
                        // time of day counts; otherwise earlier periods are scanned.
                        long ticks = (time - date).Ticks;
                        int n = p.WorkingTimes.Count;
                        for (int j = n - 1; j >= 0; j--) {
                            WorkingTime wt = (WorkingTime)p.WorkingTimes[j];
                            if (ticks >= wt._startTime) {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Ticks in 24 hours, the end offset of an interval that runs to midnight.
        /// </summary>
        internal static readonly long OneDay = TimeSpan.FromDays(1).Ticks;

        public bool HasNextNonWorkingTime(DateTime time) {
            try {
                // Any weekday not worked round the clock gives non-working time every week.
                for (int i = 0; i < 7; i++) {
                    if (!GetWorkingDay((DayOfWeek)i).Is24HoursWork()) {
                        return true;
                    }
                }
                // Otherwise periods are scanned forward. Periods ending before time's day are
                // skipped, and a non-working period gives true. A period worked round the clock
                // moves time to the midnight after it and the scan goes on. A working period with
                // days left after time's day gives true.
                int count = _periods.Count;
                for (int n = 0; n < count; n++) {
                    Period p = (Period)_periods[n];
                    DateTime date = time.Date;
                    if (date > p.EndDate) {
                        continue;
                    }
                    if (!p.IsWorking) {
                        return true;
                    }
                    if (p.Is24HoursWork()) {
                        time = p.EndDate.AddDays(1);
                        continue;
                    }
                    if (date < p.EndDate) {
                        return true;
                    }
                    // On the period's last day, time before some interval's start gives true;
                    // inside an interval, the answer is true if this is the last period or if that
                    // interval ends before midnight.
                    long ticks = (time - date).Ticks;
                    int z = p.WorkingTimes.Count;
                    for (int i = 0; i < z; i++) {
                        WorkingTime wt = (WorkingTime)p.WorkingTimes[i];
                        if (ticks < wt._startTime) {
                            return true;
                        }
                        if (ticks <= wt._endTime) {
                            if (n == count - 1) {
                                return true;
                            }
                            if (wt._endTime != OneDay) {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                return false;
            }
            catch (Exception) {
                return false;
            }
        }

        public DateTime NextNonWorkingTime(DateTime time) {
            try {
                // Moves forward until time lies in non-working time. Inside a working period or
                // weekday, the FromWT helper moves time and reports whether it got there. A
                // non-working period or weekday means time already qualifies and is returned as
                // is. Returns time unchanged when none exists and MaxValue on an exception.
                if (!HasNextNonWorkingTime(time)) {
                    return time;
                }
                bool isNonWork = false;
                while (!isNonWork) {
                    Period p = GetPeriod(time);
                    if (p != null) {
                        if (p.IsWorking) {
                            time = p.NextNonWorkingTimeFromWT(time, out isNonWork);
                            if (isNonWork) {
                                break;
                            }
                            continue;
                        }
                        isNonWork = true;
                        break;
                    }
                    WorkingDay wd = GetWorkingDay(_calendar.GetDayOfWeek(time));
                    if (wd.IsWorking) {
                        time = wd.NextNonWorkingTimeFromWT(time, out isNonWork);
                        if (isNonWork) {
                            break;
                        }
                        continue;
                    }
                    isNonWork = true;
                    break;
                }
                return time;
            }
            catch (Exception) {
                return DateTime.MaxValue;
            }
        }


        /// <summary>
        /// Reset the calendar to its default model working periods.
        /// Exeptions are removed.
        /// </summary>
        /// <param name="start">The start date of the period.</param>
        /// <param name="end">The end date of the period.</param>
        public void ResetToDefault(DateTime start, DateTime end) {
            AssertNotReadOnly();
            // Works on whole days: both bounds are truncated to midnight and the range includes
            // end's day.
            start = start.Date;
            end = end.Date;
            if (end < start) {
                throw new ArgumentException("start after end");
            }
            if (Periods.Count == 0) {
                return;
            }
            Period[] old = new Period[Periods.Count];
            Periods.CopyTo(old, 0);
            // Every period touching the range, own or inherited, is removed, and its parts outside
            // the range are reinserted at its index, keeping the list order. Example: a period on
            // days 1–10 reset over days 4–6 leaves days 1–3 and 7–10.
            foreach (Period p in old) {
                if (!p.Intersects(start, end)) {
                    continue;
                }
                int idx = Periods.IndexOf(p);
                Periods.Remove(p);
                if (p.StartDate < start) {
                    Period before = (Period)p.Clone();
                    before.EndDate = start.AddDays(-1);
                    Periods.Insert(idx++, before);
                }
                if (p.EndDate > end) {
                    Period after = (Period)p.Clone();
                    after.StartDate = end.AddDays(1);
                    Periods.Insert(idx, after);
                }
            }
            // A base calendar has nothing to restore; its range now follows the weekly pattern.
            if (_baseCalendar == null) {
                OnChanged(EventArgs.Empty);
                return;
            }

            // add base periods which were previously removed
            foreach (Period bp in _baseCalendar.Periods) {
                if (!bp.Intersects(start, end)) {
                    continue;
                }
                Period p = (Period)bp.Clone();
                p.Standard = true;
                p.StartDate = TimeUtil.Max(bp.StartDate, start);
                p.EndDate = TimeUtil.Min(bp.EndDate, end);
                int idx = Periods.Count;
                int i = 0;
                foreach (Period tpbis in Periods) {
                    if (p.StartDate < tpbis.StartDate) {
                        idx = i;
                        break;
                    }
                    i++;
                }
                Periods.Insert(idx, p);
            }
            OnChanged(EventArgs.Empty);
        }

        public void SetWorkingTimes(DateTime from, DateTime to, WorkingTime[] times) {
            AssertNotReadOnly();
            // Dates are truncated to whole days. With null or empty times the period keeps the
            // times the Period constructor gives it; otherwise the times are validated and their
            // clones replace them.
            from = from.Date;
            to = to.Date;
            Period per = new Period(this, true, from, to);
            if (times != null && times.Length != 0) {
                CheckWorkingTimes(times);
                per.WorkingTimes.Clear();
                foreach (WorkingTime atime in times) {
                    per.WorkingTimes.Add(atime.Clone());
                }
            }
            if (Periods.Count == 0) {
                Periods.Add(per);
            }
            else {
                Period[] openPeriod = new Period[Periods.Count];
                Periods.CopyTo(openPeriod, 0);
                ArrayList old = new ArrayList();
                foreach (Period p in openPeriod) {
                    // Working periods that neither overlap nor touch per are kept. An own working
                    // period with the same times that overlaps or touches is absorbed by widening
                    // per; for example, per on days 5–8 and an own period on days 9–12 give one
                    // period on days 5–12. Other working periods keep only their parts outside
                    // per, so an adjacent one with different times stays whole.
                    if (p.IsWorking) {
                        if (!per.Intersects(p) &&
                             (p.EndDate.AddDays(1) != per.StartDate) &&
                             (per.EndDate.AddDays(1) != p.StartDate)) {
                            old.Add(p);
                            continue;
                        }

                        if (!p.Standard && per.SameWorkingTimes(p)) {
                            per.StartDate = TimeUtil.Min(p.StartDate, per.StartDate);
                            per.EndDate = TimeUtil.Max(p.EndDate, per.EndDate);
                            continue;
                        }

                        if (p.StartDate < per.StartDate) {
                            Period before = (Period)p.Clone();
                            before.EndDate = per.StartDate.AddDays(-1);
                            old.Add(before);
                        }

                        if (p.EndDate > per.EndDate) {
                            Period after = (Period)p.Clone();
                            after.StartDate = per.EndDate.AddDays(1);
                            old.Add(after);
                        }
                    }
                    else if (p.Intersects(per)) {
                        if (p.StartDate < per.StartDate) {
                            Period before = (Period)p.Clone();
                            before.EndDate = per.StartDate.AddDays(-1);
                            old.Add(before);
                        }

                        if (p.EndDate > per.EndDate) {
                            Period after = (Period)p.Clone();
                            after.StartDate = per.EndDate.AddDays(1);
                            old.Add(after);
                        }
                    }
                    else {
                        old.Add(p);
                    }
                }
                // per goes before the first remaining period ending after it, or at the end. The
                // loop breaks right after Insert so the enumerator over old is not used after the
                // change.
                int idx = 0;
                bool added = false;
                foreach (Period p in old) {
                    if (per.EndDate < p.EndDate) {
                        old.Insert(idx, per);
                        added = true;
                        break;
                    }
                    idx++;
                }
                if (!added) {
                    old.Add(per);
                }
                Periods.Clear();
                foreach (Period p in old) {
                    Periods.Add(p);
                }
            }

            OnChanged(EventArgs.Empty);
        }

        public void SetNonWorking(DateTime from, DateTime to) {
            AssertNotReadOnly();
            // Same merge as the working-times overload, except that any own non-working period
            // that overlaps or touches is absorbed regardless of its times, while Standard copies
            // keep only their parts outside per.
            from = from.Date;
            to = to.Date;
            Period per = new Period(this, false, from, to);
            if (Periods.Count == 0) {
                Periods.Add(per);
            }
            else {
                Period[] period = new Period[Periods.Count];
                Periods.CopyTo(period, 0);
                ArrayList old = new ArrayList();
                foreach (Period p in period) {
                    if (!p.IsWorking) {
                        if (!p.Intersects(per) &&
                             (p.EndDate.AddDays(1) != per.StartDate) &&
                             (per.EndDate.AddDays(1) != p.StartDate)) {
                            old.Add(p);
                            continue;
                        }

                        if (!p.Standard) {
                            per.StartDate = TimeUtil.Min(p.StartDate, per.StartDate);
                            per.EndDate = TimeUtil.Max(p.EndDate, per.EndDate);
                            continue;
                        }

                        if (p.StartDate < per.StartDate) {
                            Period before = (Period)p.Clone();
                            before.EndDate = per.StartDate.AddDays(-1);
                            old.Add(before);
                        }
                        if (p.EndDate > per.EndDate) {
                            Period after = (Period)p.Clone();
                            after.StartDate = per.EndDate.AddDays(1);
                            old.Add(after);
                        }
                    }
                    else if (p.Intersects(per)) {
                        if (p.StartDate < per.StartDate) {
                            Period before = (Period)p.Clone();
                            before.EndDate = per.StartDate.AddDays(-1);
                            old.Add(before);
                        }
                        if (p.EndDate > per.EndDate) {
                            Period after = (Period)p.Clone();
                            after.StartDate = per.EndDate.AddDays(1);
                            old.Add(after);
                        }
                    }
                    else {
                        old.Add(p);
                    }
                }

                int idx = 0;
                bool added = false;
                foreach (Period p in old) {
                    if (per.EndDate < p.EndDate) {
                        old.Insert(idx, per);
                        added = true;
                        break;
                    }
                    idx++;
                }
                if (!added) {
                    old.Add(per);
                }
                Periods.Clear();
                foreach (Period p in old) {
                    Periods.Add(p);
                }
            }
            OnChanged(EventArgs.Empty);
        }

        public void SetNonWorking(DayOfWeek dayOfWeek) {
            AssertNotReadOnly();
            // The slot becomes an own non-working day, in a derived calendar too, so the base no
            // longer decides this weekday.
            _workingDays[(int)dayOfWeek] = new WorkingDay(this, false, dayOfWeek);
            OnChanged(EventArgs.Empty);
        }

        public bool IsWorkingDay(DayOfWeek dayOfWeek) {
            // Weekly pattern only; periods are not consulted.
            return GetWorkingDay(dayOfWeek).IsWorking;
        }

        public bool IsWorkingDay(DateTime date) {
            // A period covering the date overrides the weekday pattern.
            return GetCalendarPeriod(date.Date).IsWorking;
        }

        public bool IsModifiedFromBaseCalendar() {
            // True if some own weekday differs from the base's, or some period is own rather than
            // a Standard copy; a base calendar always gives false.
            if (IsBaseCalendar) {
                return false;
            }
            for (int i = 0; i < 7; i++) {
                if (_workingDays[i] != null && !_workingDays[i].Equals(_baseCalendar._workingDays[i])) {
                    return true;
                }
            }
            IList periods = Periods;
            for (int i = 0, n = periods.Count; i < n; i++) {
                if (!((Period)periods[i]).Standard) {
                    return true;
                }
            }
            return false;
        }

        public bool IsModifiedPeriod(DateTime date) {
            // For a base calendar, true when no period covers the date; for a derived calendar,
            // also true when the covering period is a Standard copy from the base.
            if (IsBaseCalendar) {
                CalendarPeriod wd = GetCalendarPeriod(date.Date);
                return !(wd is Period);
            }
            else {
                CalendarPeriod wd = GetCalendarPeriod(date.Date);
                return !(wd is Period) || wd.Standard;
            }
        }

        public bool IsDefaultWorkingDay(DateTime date) {
            // In a base calendar, a weekday counts as default when IsStandard holds and a period
            // when it has the 8–12 and 13–17 times; in a derived calendar, the Standard flag of
            // whatever covers the date decides.
            if (IsBaseCalendar) {
                CalendarPeriod wd = GetCalendarPeriod(date.Date);
                if (wd is WorkingDay) {
                    return IsStandard(((WorkingDay)wd).DayOfWeek);
                }
                return WorkCalendar.HasStandardWorkingTimes(wd);
            }
            else {
                return GetCalendarPeriod(date.Date).Standard;
            }
        }

        private bool IsStandard(DayOfWeek dayOfWeek) {
            // The default pattern is Saturday and Sunday off and other days working with exactly
            // 8–12 and 13–17, judged on the effective day, inherited if the slot is null.
            if (dayOfWeek == DayOfWeek.Saturday || dayOfWeek == DayOfWeek.Sunday) {
                return !(GetWorkingDay(dayOfWeek)).IsWorking;
            }
            WorkingDay wd = GetWorkingDay(dayOfWeek);
            return wd.IsWorking && WorkCalendar.HasStandardWorkingTimes(wd);
        }

        public bool IsDefaultWorkingDay(DayOfWeek dayOfWeek) {
            // Base calendars compare with the default pattern; derived ones read the Standard flag
            // of the effective day.
            if (IsBaseCalendar) {
                return IsStandard(dayOfWeek);
            }
            else {
                return (GetWorkingDay(dayOfWeek)).Standard;
            }
        }

        public WorkingTime[] GetWorkingTimes(DateTime date) {
            // Times of the covering period if any, otherwise of the weekday.
            CalendarPeriod wd = GetCalendarPeriod(date.Date);
            return wd.GetWorkingTimes();
        }

        public WorkingTime[] GetWorkingTimes(DayOfWeek dayOfWeek) {
            WorkingDay wd = GetWorkingDay(dayOfWeek);
            return wd.GetWorkingTimes();
        }

        private static void CheckWorkingTimes(WorkingTime[] times) {
            // Each interval must start strictly after the previous one ends, so the list is
            // ascending and intervals don't touch: 8–12 followed by 12–13 is rejected because 12
            // <= 12. Only consecutive entries are compared.
            if (times == null || times.Length == 0) {
                throw new ArgumentException("working times should not be empty");
            }
            for (int i = 1; i < times.Length; i++) {
                if (times[i].StartTime <= times[i - 1].EndTime) {
                    throw new ArgumentException("working times are badly specified");
                }
            }
        }

        public void SetWorkingTimes(DayOfWeek dayOfWeek, WorkingTime[] times) {
            // Always stores a new own WorkingDay, in a derived calendar too; null or empty times
            // leave the WorkingDay constructor's times in place, otherwise clones of the validated
            // entries are stored.
            AssertNotReadOnly();
            WorkingDay wd = new WorkingDay(this, true, dayOfWeek);
            if (times != null && times.Length != 0) {
                CheckWorkingTimes(times);
                wd.WorkingTimes.Clear();
                for (int i = 0; i < times.Length; i++) {
                    wd.WorkingTimes.Add(times[i].Clone());
                }
            }
            _workingDays[(int)dayOfWeek] = wd;
            OnChanged(EventArgs.Empty);
        }

        internal static bool HasStandardWorkingTimes(CalendarPeriod wd) {
            // True only for exactly two intervals, 8–12 then 13–17, compared through TotalHours;
            // 8:00–12:00 with 13:00–17:30 gives false.
            if (wd.WorkingTimes.Count == 2) {
                WorkingTime time = wd.WorkingTimes[0] as WorkingTime;
                if (time.StartTime.TotalHours == 8.0 &&
                     time.EndTime.TotalHours == 12.0) {
                    time = wd.WorkingTimes[1] as WorkingTime;
                    if (time.StartTime.TotalHours == 13.0 &&
                         time.EndTime.TotalHours == 17.0) {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool HasStandardWorkingTimes(DateTime date) {
            return WorkCalendar.HasStandardWorkingTimes(GetCalendarPeriod(date.Date));
        }

        public bool HasStandardWorkingTimes(DayOfWeek dayOfWeek) {
            return WorkCalendar.HasStandardWorkingTimes(GetWorkingDay(dayOfWeek));
        }

        public void ResetToDefault(DayOfWeek dow) {
            // A base calendar gets a fresh default day marked Standard; a derived one clears the
            // slot to inherit. Nothing changes and no event is raised when the day is already
            // default.
            AssertNotReadOnly();
            if (!IsDefaultWorkingDay(dow)) {
                if (IsBaseCalendar) {
                    _workingDays[(int)dow] = CreateDefaultWorkingDay(this, dow);
                    _workingDays[(int)dow].Standard = true;
                }
                else {
                    _workingDays[(int)dow] = null;
                }
                OnChanged(EventArgs.Empty);
            }
        }

        public bool IsDefaultDayOfWeek(DayOfWeek dayOfWeek) {
            // Reads the slot directly: a base calendar uses its Standard flag, while in a derived
            // calendar only an inherited (null) slot counts as default.
            if (IsBaseCalendar) {
                return _workingDays[(int)dayOfWeek].Standard;
            }
            else {
                return _workingDays[(int)dayOfWeek] == null;
            }
        }

        private void OnBaseCalendarChanged() {
            // Called from the base's OnChanged; re-inheriting first means this calendar's handlers
            // and its own sub calendars see the updated periods.
            InheritBasePeriods();
            OnChanged(EventArgs.Empty);
        }

        private void InheritBasePeriods() {
            // Needs a base calendar. It rebuilds the list from copies of the base's periods marked
            // Standard, discarding earlier Standard entries. Each own period is then replayed
            // through SetNonWorking or SetWorkingTimes so it splits or overrides the base copies
            // it overlaps. Events are off during the replay and switched back on in finally, also
            // on an exception.
            try {
                _disableevents = true;
                Period[] openPeriod = new Period[Periods.Count];
                Periods.CopyTo(openPeriod, 0);
                Periods.Clear();
                foreach (Period p in _baseCalendar.Periods) {
                    Period baseP = (Period)p.Clone();
                    baseP.Standard = true;
                    Periods.Add(baseP);
                }
                foreach (Period p in openPeriod) {
                    if (!p.Standard) {
                        if (!p.IsWorking) {
                            SetNonWorking(p.StartDate, p.EndDate);
                        }
                        else {
                            WorkingTime[] times = new WorkingTime[p.WorkingTimes.Count];
                            p.WorkingTimes.CopyTo(times, 0);
                            SetWorkingTimes(p.StartDate, p.EndDate, times);
                        }
                    }
                }
            }
            finally {
                _disableevents = false;
            }
        }

        private void AssertNotReadOnly() {
            // Every public mutator calls this first, so changing a predefined calendar throws
            // InvalidOperationException.
            if (IsPredefinedCalendar) {
                throw new InvalidOperationException(
                     "Changing this calendar is not allowed");
            }
        }

        private WorkingDay GetWorkingDay(DateTime time) {
            return GetWorkingDay(time.DayOfWeek);
        }

        private WorkingDay GetWorkingDayBackward(DateTime time) {
            // Going backward, midnight closes the previous day, so at exactly 00:00 the previous
            // weekday is used: Monday 00:00 reads Sunday, and Sunday 00:00 wraps to Saturday
            // (index 6).
            if (time == time.Date) {
                int diff = (int)time.DayOfWeek - 1;
                if (diff == -1) {
                    diff = 6;
                }
                return GetWorkingDay((DayOfWeek)diff);
            }
            return GetWorkingDay(time.DayOfWeek);
        }

        private WorkingDay GetWorkingDay(DayOfWeek dow) {
            // A null slot is read from the base calendar; one level suffices because a base
            // calendar has all seven slots filled.
            WorkingDay result = (_workingDays[(int)dow]);
            if (result == null) {
                return _baseCalendar._workingDays[(int)dow];
            }
            return result;
        }

        private Period GetPeriod(DateTime time) {
            int count = _periods.Count;
            if (count == 0) {
                return null;
            }
            // Compares days only, returning the period whose StartDate to EndDate covers time's
            // day and stopping early once a period starts later, since the list is sorted.
            DateTime dt = time.Date;
            for (int i = 0; i < count; i++) {
                Period p = (Period)_periods[i];
                // looking for the first period not intersecting with time
                if (dt < p.StartDate) {
                    break;
                }
                // if the time belongs to the period.
                if (dt <= p.EndDate) {
                    return p;
                }
            }
            return null;
        }

        private Period GetPeriodBackWard(DateTime time) {
            int count = _periods.Count;
            if (count == 0) {
                return null;
            }
            // Compares full times so boundary midnights belong to the preceding day: for a period
            // on days 3–5, day 3 at 00:00 is outside it while day 6 at 00:00 is inside.
            for (int i = 0; i < count; i++) {
                Period p = (Period)_periods[i];
                // looking for the first period not intersecting with time.
                if (time <= p.StartDate) {
                    break;
                }
                // if the time belongs to the period.
                if (time <= p.EndDate.AddDays(1)) {
                    return p;
                }
            }
            return null;
        }

        internal CalendarPeriod GetCalendarPeriod(DateTime time) {
            // Period first, weekly pattern otherwise, with the weekday taken from the culture
            // calendar captured at construction.
            CalendarPeriod period = GetPeriod(time);
            if (period != null) {
                return period;
            }
            else {
                return GetWorkingDay(_calendar.GetDayOfWeek(time));
            }
        }


        private static bool SameWorkingDays(WorkingDay[] a, WorkingDay[] b) {
            // Slots match when both are null or both are equal; a null slot against a filled one
            // is a difference.
            for (int i = 0; i < 7; i++) {
                if (a[i] != null || b[i] != null) {
                    if (a[i] != null && b[i] == null) {
                        return false;
                    }
                    if (a[i] == null && b[i] != null) {
                        return false;
                    }
                    if (!a[i].Equals(b[i])) {
                        return false;
                    }
                }
            }
            return true;
        }

        private static bool SamePeriods(ArrayList a, ArrayList b) {
            // Order-sensitive: periods are compared pairwise by position.
            if (a.Count != b.Count) {
                return false;
            }
            for (int i = 0; i < a.Count; i++) {
                if (!((Period)a[i]).Equals(b[i])) {
                    return false;
                }
            }
            return true;
        }

        public bool Equals(WorkCalendar obj) {
            // Equal when both share the same base calendar by reference, the same name, and equal
            // slots and periods; own and inherited entries are compared alike.
            if (obj == this) {
                return true;
            }
            WorkCalendar cal = obj;
            return cal._baseCalendar == _baseCalendar &&
                 cal._name == _name &&
                 SameWorkingDays(cal._workingDays, _workingDays) &&
                 SamePeriods(cal._periods, _periods);
        }

        /// <summary>
        /// Identity keys into the Events list; only their reference matters.
        /// </summary>
        private static readonly object CalendarChangedKey = new object();
        private static readonly object CalendarNameChangedKey = new object();
    }
}
