using System;
using System.Collections;
using System.ComponentModel;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// A gantt model that schedules its activities: from the project start date, the durations,
    /// the constraints between activities (with their lags), the date constraints of the
    /// activities and the calendars of the project, the activities and the resources, it computes
    /// the start and end of each activity, its early and late dates, its slacks and whether it is
    /// on the critical path.
    /// </summary>
    /// <remarks>
    /// The schedule is recomputed after each change that affects it. Changes made between
    /// <see cref="BeginScheduleSession"/> and <see cref="EndScheduleSession"/> are scheduled once,
    /// when the outermost session ends.
    /// </remarks>
    [Description("A Gantt data model that computes the schedule of its activities.")]
    public class ProjectSchedulingModel : SimpleGanttModel
    {
        /// <summary>
        /// The value of a date that is not set, such as the actual start of an activity that has not
        /// started.
        /// </summary>
        public static readonly DateTime DateUnknown = DateTime.MinValue;

        /// <summary>Set while a document is loaded: changes are stored and not scheduled.</summary>
        internal bool _loading;
        /// <summary>Set while the schedule is computed: activities store the dates they are given.</summary>
        internal bool _computingSchedule;

        private int _sessions;
        private bool _invalid;
        private DateTime _startDate = DateTime.Today;
        private WorkCalendar _calendar;
        private CalendarCollection _baseCalendars;
        private int _minutesPerDay = 480;
        private int _minutesPerWeek = 2400;
        private int _daysPerMonth = 20;
        private TimeSpan _criticalSlackThreshold = TimeSpan.Zero;
        private bool _multipleCriticalPath;

        /// <summary>
        /// Creates an empty project that starts today, with a standard calendar.
        /// </summary>
        public ProjectSchedulingModel()
        {
            _baseCalendars = new CalendarCollection(this);
            _calendar = new WorkCalendar("Standard", null);
            _calendar.Changed += new EventHandler(CalendarChanged);
            _baseCalendars.Add(_calendar);
        }

        /// <summary>The start of the project: no activity starts before it.</summary>
        [Category("Schedule")]
        [GanttProperty(false)]
        [Description("The start date of the project.")]
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (value != _startDate)
                {
                    _startDate = value;
                    InvalidateSchedule();
                }
            }
        }

        /// <summary>
        /// The calendar of the project. It must be one of the <see cref="BaseCalendars"/>.
        /// </summary>
        [Category("Schedule")]
        [GanttProperty(false)]
        [Description("The calendar of the project.")]
        [TypeConverter(typeof(BaseCalendarsTypeConverter))]
        public WorkCalendar Calendar
        {
            get { return _calendar; }
            set
            {
                if (value == null || !value.IsBaseCalendar)
                {
                    throw new ArgumentException("calendar must be a base calendar");
                }
                if (!_baseCalendars.Contains(value))
                {
                    throw new ArgumentException("Calendar must be in the list of base calendars of the model");
                }
                if (value != _calendar)
                {
                    _calendar.Changed -= new EventHandler(CalendarChanged);
                    _calendar = value;
                    _calendar.Changed += new EventHandler(CalendarChanged);
                    InvalidateSchedule();
                }
            }
        }

        /// <summary>The base calendars the project, its activities and its resources may use.</summary>
        [Category("Schedule")]
        [GanttProperty(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CalendarCollection BaseCalendars
        {
            get { return _baseCalendars; }
        }

        /// <summary>The working minutes of a day, used to show durations in days.</summary>
        [Category("Schedule")]
        [GanttProperty(false)]
        [DefaultValue(480)]
        public int MinutesPerDay
        {
            get { return _minutesPerDay; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value");
                _minutesPerDay = value;
            }
        }

        /// <summary>The working minutes of a week, used to show durations in weeks.</summary>
        [Category("Schedule")]
        [GanttProperty(false)]
        [DefaultValue(2400)]
        public int MinutesPerWeek
        {
            get { return _minutesPerWeek; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value");
                _minutesPerWeek = value;
            }
        }

        /// <summary>The working days of a month, used to show durations in months.</summary>
        [Category("Schedule")]
        [GanttProperty(false)]
        [DefaultValue(20)]
        public int DaysPerMonth
        {
            get { return _daysPerMonth; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value");
                _daysPerMonth = value;
            }
        }

        /// <summary>An activity whose total slack is at most this value is critical.</summary>
        [Category("Schedule")]
        [GanttProperty(false)]
        public TimeSpan CriticalSlackThreshold
        {
            get { return _criticalSlackThreshold; }
            set
            {
                if (value != _criticalSlackThreshold)
                {
                    _criticalSlackThreshold = value;
                    InvalidateSchedule();
                }
            }
        }

        /// <summary>
        /// When true, every chain of activities has its own critical path: an activity without
        /// successors has no slack. Otherwise the late dates are counted from the end of the project.
        /// </summary>
        [Category("Schedule")]
        [GanttProperty(false)]
        [DefaultValue(false)]
        public bool MultipleCriticalPath
        {
            get { return _multipleCriticalPath; }
            set
            {
                if (value != _multipleCriticalPath)
                {
                    _multipleCriticalPath = value;
                    InvalidateSchedule();
                }
            }
        }

        public override IActivity NewActivity()
        {
            return new SchedulingActivity(this);
        }

        public override IResource NewResource()
        {
            return new SchedulingResource(this);
        }

        public override IConstraint NewConstraint(IActivity fromActivity, IActivity toActivity, ConstraintType type)
        {
            return new SchedulingConstraint(this, (SchedulingActivity)fromActivity, (SchedulingActivity)toActivity, type);
        }

        public override IReservation NewReservation(IActivity activity, IResource resource)
        {
            return new SchedulingReservation(this, (SchedulingActivity)activity, (SchedulingResource)resource);
        }

        /// <summary>
        /// Starts a series of changes: the schedule is computed once, when the outermost session ends.
        /// </summary>
        public void BeginScheduleSession()
        {
            _sessions++;
        }

        /// <summary>
        /// Ends a series of changes, and computes the schedule if a change made it out of date.
        /// </summary>
        public void EndScheduleSession()
        {
            if (_sessions > 0)
                _sessions--;
            if (_sessions == 0 && _invalid)
                Schedule();
        }

        /// <summary>
        /// Marks the schedule out of date: it is computed now, or at the end of the current session.
        /// </summary>
        public void InvalidateSchedule()
        {
            if (_loading || _computingSchedule)
                return;
            _invalid = true;
            if (_sessions == 0)
                Schedule();
        }

        private void CalendarChanged(object sender, EventArgs e)
        {
            InvalidateSchedule();
        }

        protected internal override void OnActivitiesChanged(ActivitiesChangeEventArgs e)
        {
            base.OnActivitiesChanged(e);
            if (e.Action != ActivitiesAction.PropertyChange || IsScheduleProperty(e.Property))
                InvalidateSchedule();
        }

        protected internal override void OnConstraintsChanged(ConstraintsChangeEventArgs e)
        {
            base.OnConstraintsChanged(e);
            InvalidateSchedule();
        }

        protected internal override void OnReservationsChanged(ReservationsChangeEventArgs e)
        {
            base.OnReservationsChanged(e);
            InvalidateSchedule();
        }

        protected internal override void OnResourcesChanged(ResourcesChangeEventArgs e)
        {
            base.OnResourcesChanged(e);
            if (e.Action == ResourcesAction.PropertyChange &&
                (e.Property == "Calendar" || e.Property == "BaseCalendar" || e.Property == "Type"))
                InvalidateSchedule();
        }

        /// <summary>The activity properties the schedule depends on.</summary>
        private static bool IsScheduleProperty(string property)
        {
            switch (property)
            {
                case "Duration":
                case "Constraint":
                case "ConstraintDate":
                case "LevelingDelay":
                case "ActualStartTime":
                case "Calendar":
                case "AllowSummary":
                case "IsSummary":
                    return true;
                default:
                    return false;
            }
        }

        #region Schedule computation

        /// <summary>
        /// Computes the schedule of all the activities.
        /// </summary>
        public void Schedule()
        {
            if (_computingSchedule)
                return;
            _computingSchedule = true;
            _invalid = false;
            try
            {
                ArrayList leaves = new ArrayList();
                ArrayList summaries = new ArrayList();
                CollectActivities(Activities, leaves, summaries);
                ArrayList order = SortByPrecedence(leaves);

                // Forward pass: the early dates, and the planned dates of all but the
                // as-late-as-possible activities.
                foreach (SchedulingActivity a in order)
                    ComputeEarlyDates(a);
                DateTime projectEnd = _startDate;
                foreach (SchedulingActivity a in leaves)
                    if (a.EarlyFinish > projectEnd)
                        projectEnd = a.EarlyFinish;

                // Backward pass: the late dates.
                for (int i = order.Count - 1; i >= 0; i--)
                    ComputeLateDates((SchedulingActivity)order[i], projectEnd);

                // As late as possible activities are placed on their late dates.
                foreach (SchedulingActivity a in order)
                {
                    if (a.Constraint == ActivityConstraintType.AsLateAsPossible && !a.IsStarted
                        && a.LateStart > a.StartTime)
                    {
                        a.StartTime = a.LateStart;
                        a.EndTime = a.LateFinish;
                    }
                }

                foreach (SchedulingActivity a in order)
                    ComputeSlacks(a);

                // Summaries span their children; they are listed parents first.
                for (int i = summaries.Count - 1; i >= 0; i--)
                    ComputeSummary((SchedulingActivity)summaries[i]);
            }
            finally
            {
                _computingSchedule = false;
            }
        }

        private static void CollectActivities(ICollection activities, ArrayList leaves, ArrayList summaries)
        {
            foreach (SchedulingActivity a in activities)
            {
                if (a.IsSummary)
                {
                    summaries.Add(a);
                    CollectActivities(a.ChildActivities, leaves, summaries);
                }
                else
                {
                    leaves.Add(a);
                }
            }
        }

        /// <summary>
        /// The constraints that bind an activity as a target: its own and those of its ancestors.
        /// </summary>
        private static ArrayList GetPredecessorConstraints(SchedulingActivity a)
        {
            ArrayList list = new ArrayList();
            for (IActivity act = a; act != null; act = act.Parent)
                list.AddRange(act.ToConstraints);
            return list;
        }

        /// <summary>
        /// The constraints that bind an activity as a source: its own and those of its ancestors.
        /// </summary>
        private static ArrayList GetSuccessorConstraints(SchedulingActivity a)
        {
            ArrayList list = new ArrayList();
            for (IActivity act = a; act != null; act = act.Parent)
                list.AddRange(act.FromConstraints);
            return list;
        }

        /// <summary>The leaf activities of an activity: itself when it is not a summary.</summary>
        private static void GetLeaves(IActivity a, ArrayList leaves)
        {
            if (!a.IsSummary)
            {
                leaves.Add(a);
                return;
            }
            foreach (IActivity child in a.ChildActivities)
                GetLeaves(child, leaves);
        }

        /// <summary>
        /// Orders the leaf activities so that each comes after the activities it depends on.
        /// Activities on a cycle are put at the end, in model order.
        /// </summary>
        private static ArrayList SortByPrecedence(ArrayList leaves)
        {
            Hashtable predecessors = new Hashtable();
            Hashtable pending = new Hashtable();
            foreach (SchedulingActivity a in leaves)
            {
                ArrayList preds = new ArrayList();
                foreach (IConstraint c in GetPredecessorConstraints(a))
                    GetLeaves(c.FromActivity, preds);
                predecessors[a] = preds;
                pending[a] = preds.Count;
            }
            Hashtable successors = new Hashtable();
            foreach (SchedulingActivity a in leaves)
            {
                foreach (SchedulingActivity p in (ArrayList)predecessors[a])
                {
                    ArrayList succ = (ArrayList)successors[p];
                    if (succ == null)
                        successors[p] = succ = new ArrayList();
                    succ.Add(a);
                }
            }
            ArrayList order = new ArrayList(leaves.Count);
            Queue ready = new Queue();
            foreach (SchedulingActivity a in leaves)
                if ((int)pending[a] == 0)
                    ready.Enqueue(a);
            Hashtable done = new Hashtable();
            while (ready.Count != 0)
            {
                SchedulingActivity a = (SchedulingActivity)ready.Dequeue();
                order.Add(a);
                done[a] = a;
                ArrayList succ = (ArrayList)successors[a];
                if (succ == null)
                    continue;
                foreach (SchedulingActivity s in succ)
                {
                    int n = (int)pending[s] - 1;
                    pending[s] = n;
                    if (n == 0)
                        ready.Enqueue(s);
                }
            }
            foreach (SchedulingActivity a in leaves)
                if (!done.Contains(a))
                    order.Add(a);
            return order;
        }

        /// <summary>The planned start of an activity or the earliest start of its leaves.</summary>
        private static DateTime PlannedStart(IActivity a)
        {
            if (!a.IsSummary)
                return ((SchedulingActivity)a).StartTime;
            DateTime start = DateTime.MaxValue;
            foreach (IActivity child in a.ChildActivities)
                start = TimeUtil.Min(start, PlannedStart(child));
            return start;
        }

        /// <summary>The planned end of an activity or the latest end of its leaves.</summary>
        private static DateTime PlannedEnd(IActivity a)
        {
            if (!a.IsSummary)
                return ((SchedulingActivity)a).EndTime;
            DateTime end = DateTime.MinValue;
            foreach (IActivity child in a.ChildActivities)
                end = TimeUtil.Max(end, PlannedEnd(child));
            return end;
        }

        /// <summary>The late start of an activity or the earliest late start of its leaves.</summary>
        private static DateTime LateStartOf(IActivity a)
        {
            if (!a.IsSummary)
                return ((SchedulingActivity)a).LateStart;
            DateTime start = DateTime.MaxValue;
            foreach (IActivity child in a.ChildActivities)
                start = TimeUtil.Min(start, LateStartOf(child));
            return start;
        }

        /// <summary>The late finish of an activity or the latest late finish of its leaves.</summary>
        private static DateTime LateFinishOf(IActivity a)
        {
            if (!a.IsSummary)
                return ((SchedulingActivity)a).LateFinish;
            DateTime end = DateTime.MinValue;
            foreach (IActivity child in a.ChildActivities)
                end = TimeUtil.Max(end, LateFinishOf(child));
            return end;
        }

        /// <summary>
        /// The earliest start allowed by the predecessors, then the planned dates once the leveling
        /// delay and the date constraint are applied. A started activity keeps its actual start.
        /// </summary>
        private void ComputeEarlyDates(SchedulingActivity a)
        {
            TimeSpan duration = a.Duration;
            DateTime start;
            if (a.IsStarted)
            {
                start = a.ActualStartTime;
                a.SetEarlyStart(start);
            }
            else
            {
                // The activity caches its start with delay and date constraint until its early
                // start changes; resetting it first makes a changed constraint apply.
                a.SetEarlyStart(DateUnknown);
                start = _startDate;
                foreach (SchedulingConstraint c in GetPredecessorConstraints(a))
                {
                    IActivity from = c.FromActivity;
                    switch (c.Type)
                    {
                        case ConstraintType.EndToStart:
                            start = TimeUtil.Max(start, c.AddLag(PlannedEnd(from)));
                            break;
                        case ConstraintType.StartToStart:
                            start = TimeUtil.Max(start, c.AddLag(PlannedStart(from)));
                            break;
                        case ConstraintType.EndToEnd:
                            start = TimeUtil.Max(start, a.RemoveWorkDuration(c.AddLag(PlannedEnd(from)), duration));
                            break;
                        case ConstraintType.StartToEnd:
                            start = TimeUtil.Max(start, a.RemoveWorkDuration(c.AddLag(PlannedStart(from)), duration));
                            break;
                    }
                }
                if (duration != TimeSpan.Zero)
                    start = a.NextWorkingTime(start);
                a.SetEarlyStart(start);
                start = a.LeveledEarlyStart;
            }
            DateTime end = duration == TimeSpan.Zero ? start : a.AddWorkDuration(start, duration);
            a.StartTime = start;
            a.EndTime = end;
            a.SetEarlyFinish(end);
        }

        /// <summary>
        /// The latest finish that does not delay the successors, or the end of the project.
        /// </summary>
        private void ComputeLateDates(SchedulingActivity a, DateTime projectEnd)
        {
            TimeSpan duration = a.Duration;
            ArrayList successors = GetSuccessorConstraints(a);
            DateTime finish = (_multipleCriticalPath && successors.Count == 0) ? a.EarlyFinish : projectEnd;
            foreach (SchedulingConstraint c in successors)
            {
                IActivity to = c.ToActivity;
                switch (c.Type)
                {
                    case ConstraintType.EndToStart:
                        finish = TimeUtil.Min(finish, c.RemoveLag(LateStartOf(to)));
                        break;
                    case ConstraintType.EndToEnd:
                        finish = TimeUtil.Min(finish, c.RemoveLag(LateFinishOf(to)));
                        break;
                    case ConstraintType.StartToStart:
                        finish = TimeUtil.Min(finish, AddDuration(a, c.RemoveLag(LateStartOf(to)), duration));
                        break;
                    case ConstraintType.StartToEnd:
                        finish = TimeUtil.Min(finish, AddDuration(a, c.RemoveLag(LateFinishOf(to)), duration));
                        break;
                }
            }
            if (a.Constraint == ActivityConstraintType.FinishNoLaterThan ||
                a.Constraint == ActivityConstraintType.FinishOn)
                finish = TimeUtil.Min(finish, a.ConstraintDate);
            else if (a.Constraint == ActivityConstraintType.StartNoLaterThan ||
                a.Constraint == ActivityConstraintType.StartOn)
                finish = TimeUtil.Min(finish, AddDuration(a, a.ConstraintDate, duration));
            DateTime start = duration == TimeSpan.Zero ? finish : a.RemoveWorkDuration(finish, duration);
            a.SetLateFinish(finish);
            a.SetLateStart(start);
        }

        private static DateTime AddDuration(SchedulingActivity a, DateTime start, TimeSpan duration)
        {
            return duration == TimeSpan.Zero ? start : a.AddWorkDuration(start, duration);
        }

        /// <summary>
        /// The total slack (late finish minus planned end, in working time), the free slack (the
        /// delay that moves no successor) and the critical flag.
        /// </summary>
        private void ComputeSlacks(SchedulingActivity a)
        {
            TimeSpan total = _calendar.WorkBetween(a.EndTime, a.LateFinish);
            ArrayList successors = GetSuccessorConstraints(a);
            TimeSpan free = total;
            foreach (SchedulingConstraint c in successors)
            {
                IActivity to = c.ToActivity;
                DateTime needed, actual;
                switch (c.Type)
                {
                    case ConstraintType.EndToStart:
                        needed = c.AddLag(a.EndTime); actual = PlannedStart(to); break;
                    case ConstraintType.EndToEnd:
                        needed = c.AddLag(a.EndTime); actual = PlannedEnd(to); break;
                    case ConstraintType.StartToStart:
                        needed = c.AddLag(a.StartTime); actual = PlannedStart(to); break;
                    default:
                        needed = c.AddLag(a.StartTime); actual = PlannedEnd(to); break;
                }
                TimeSpan room = _calendar.WorkBetween(needed, actual);
                if (room < free)
                    free = room;
            }
            if (free < TimeSpan.Zero)
                free = TimeSpan.Zero;
            a.SetTotalSlack(total);
            a.SetFreeSlack(free);
            a.SetCritical(total <= _criticalSlackThreshold);
        }

        /// <summary>
        /// A summary spans its children; its slack is the smallest slack of its children.
        /// </summary>
        private void ComputeSummary(SchedulingActivity s)
        {
            DateTime start = DateTime.MaxValue, end = DateTime.MinValue;
            DateTime earlyStart = DateTime.MaxValue, earlyFinish = DateTime.MinValue;
            DateTime lateStart = DateTime.MaxValue, lateFinish = DateTime.MinValue;
            TimeSpan total = TimeSpan.MaxValue, free = TimeSpan.MaxValue;
            bool critical = false;
            foreach (SchedulingActivity child in s.ChildActivities)
            {
                start = TimeUtil.Min(start, child.StartTime);
                end = TimeUtil.Max(end, child.EndTime);
                earlyStart = TimeUtil.Min(earlyStart, child.EarlyStart);
                earlyFinish = TimeUtil.Max(earlyFinish, child.EarlyFinish);
                lateStart = TimeUtil.Min(lateStart, child.LateStart);
                lateFinish = TimeUtil.Max(lateFinish, child.LateFinish);
                if (child.TotalSlack < total) total = child.TotalSlack;
                if (child.FreeSlack < free) free = child.FreeSlack;
                critical |= child.Critical;
            }
            s.StartTime = start;
            s.EndTime = end;
            s.SetEarlyStart(earlyStart);
            s.SetEarlyFinish(earlyFinish);
            s.SetLateStart(lateStart);
            s.SetLateFinish(lateFinish);
            s.SetTotalSlack(total);
            s.SetFreeSlack(free);
            s.SetCritical(critical);
        }

        #endregion
    }
}
