using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Security.Permissions;

namespace ILOG.Views.Gantt.Data {
  /// <summary>
  /// This class extends the <see cref="ILOG.Views.Gantt.Data.SimpleActivity"/>
  /// class and defines additional working attributes that are used when
  /// scheduling a work plan.
  /// </summary>
  /// <remarks>
  /// <para>
  /// In addition to the attributes defined in the parent class, this class
  /// adds the following dates:<br />
  /// - early start (<see cref="EarlyStart"/>)<br />
  /// - early finish (<see cref="EarlyFinish"/>)<br />
  /// - late start (<see cref="LateStart"/>)<br />
  /// - late finish (<see cref="LateFinish"/>)<br />
  /// Note that these dates are not meant to
  /// be set manually: they are read-only properties and are set by the scheduling
  /// process.
  /// </para>
  /// </remarks>
  public class SchedulingActivity : SimpleActivity {

    /// <summary>
    /// Creates a new instance of this type.
    /// </summary>
    /// <param name="model">The Gantt model that owns this activity.</param>
    /// <remarks>
    /// <para>
    ///  You should not use this constructor in your code. The activity is created
    /// by the associated Gantt model when you add work plan data.
    /// </para>
    /// </remarks>
    protected internal SchedulingActivity(ProjectSchedulingModel model) : base(model) {
      // The start comes from the model and the end from the model calendar, because the activity
      // has no own calendar or reservations yet; the default 8-hour duration is added through that
      // calendar.
      _startTime = model.StartDate;
      _endTime = model.Calendar.Add(_startTime, _duration);
      // Early start and late finish begin equal to the planned bounds so leveling and slack code
      // can read them before the first schedule computation sets them.
      _earlyStart = StartTime;
      _lateFinish = EndTime;
      // The preleveled bounds also start as the planned bounds, so they hold valid dates before
      // leveling first runs.
      _prelevedStart = StartTime;
      _prelevedEnd = EndTime;
    }

    /// <summary>
    /// Gets the Gantt model that owns this activity.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This property is overridden to return a
    /// <see cref="ILOG.Views.Gantt.Data.ProjectSchedulingModel"/>.
    /// </para>
    /// </remarks>
    [GanttProperty(false, false)]
    public new ProjectSchedulingModel GanttModel {
      get {
        return (ProjectSchedulingModel)base.GanttModel;
      }
    }

    
    private WorkCalendar _calendar = null;
    /// <summary>Set or get the calendar associated with this activty.</summary>
    /// <remarks>
    /// <para>
    /// If this property is set to a non-null value, then the duration and the
    /// end date for this activity will be computed based on this calendar, instead
    /// of the calendars associated with its reserved resources or the calendar of
    /// the Gantt model.
    /// </para>
    /// </remarks>
    [TypeConverter(typeof(ActivityCalendarTypeConverter))]
    [GanttProperty(true, false)]
    public WorkCalendar Calendar {
      get { return _calendar; }
      set {
        // Only a base calendar that the model lists may be assigned; null clears the override and
        // falls back to resource or model calendars.
        if (value != null && !value.IsBaseCalendar) {
          throw new ArgumentException("calendar must be a base calendar");
        }

        if (value != null && !GanttModel.BaseCalendars.Contains(value)) {
          throw new ArgumentException("Calendar must be in the list of base calendars of the model");
        }

        if (value != _calendar) {
          ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "Calendar", value, _calendar);
          OnActivityChanging(ea);
          if (!ea.Cancel) {
            // The handler moves from the old calendar to the new one, so edits to a calendar no
            // longer assigned never invalidate this schedule.
            if(_calendar != null) {
              _calendar.Changed -= new EventHandler(CalendarChanged);
            }
            _calendar = value;
            if(_calendar != null) {
              _calendar.Changed += new EventHandler(CalendarChanged);
            }
            OnActivityChanged(ea);
          }
        }
      }
    }

    /// <summary>
    /// Fires when the assigned calendar is edited; the schedule is invalidated only while the
    /// activity belongs to a model.
    /// </summary>
    private void CalendarChanged(object sender, EventArgs e) {
      if (Calendar != null && !GanttModel.BaseCalendars.Contains(Calendar)) {
        throw new ArgumentException("Calendar must be in the list of base calendars of the model");
      }
      if (IsInModel) {
        GanttModel.InvalidateSchedule();
      }
    }

    /// <summary>
    /// Finish date for a given amount of work. With no own calendar, each generic resource whose
    /// calendar differs from the model calendar counts, and the latest result wins, since work ends
    /// when the slowest resource finishes. Resources on the model calendar share one evaluation,
    /// and with no generic resource the model calendar alone is used.
    /// </summary>
    internal DateTime AddWorkDuration(DateTime d, TimeSpan work) {
      if (_calendar != null) {
        return _calendar.Add(d, work);
      } else {
        bool autoCalendarFound = false;
        DateTime result = DateTime.MinValue;
        bool anyWorkCalendarFound = false;
        foreach (IReservation r in Reservations) {
          SchedulingResource sr = (SchedulingResource)r.Resource;
          if (sr.Type == ResourceType.Generic) {
            WorkCalendar cal = sr.Calendar;
            // A resource calendar counts as distinct if its base is not the model calendar or it
            // was edited after being derived from it; otherwise it gives the same answer as the
            // model calendar.
            if (cal != null && (cal.BaseCalendar != GanttModel.Calendar || cal.IsModifiedFromBaseCalendar())) {
              result = TimeUtil.Max(result,cal.Add(d,work));
            } else {
              if (!autoCalendarFound) {
                result = TimeUtil.Max(result, GanttModel.Calendar.Add(d, work));
                autoCalendarFound = true;
              }
            }
            anyWorkCalendarFound = true;
          }
        }
        if (!anyWorkCalendarFound) {
          result = GanttModel.Calendar.Add(d, work);
        }
        return result;
      }
    }

    /// <summary>
    /// Mirror of AddWorkDuration working backward: the earliest result over the distinct calendars
    /// wins, so every resource has room to do its work before the date.
    /// </summary>
    internal DateTime RemoveWorkDuration(DateTime d, TimeSpan work) {
      if (_calendar != null) {
        return _calendar.Remove(d, work);
      } else {
        bool autoCalendarFound = false;
        DateTime result = DateTime.MaxValue;
        bool anyWorkCalendarFound = false;
        foreach (IReservation r in Reservations) {
          SchedulingResource sr = (SchedulingResource)r.Resource;
          if (sr.Type == ResourceType.Generic) {
            WorkCalendar cal = sr.Calendar;
            if (cal != null && (cal.BaseCalendar != GanttModel.Calendar || cal.IsModifiedFromBaseCalendar())) {
              result = TimeUtil.Min(result,cal.Remove(d,work));
            } else {
              if (!autoCalendarFound) {
                result = TimeUtil.Min(result, GanttModel.Calendar.Remove(d, work));
                autoCalendarFound = true;
              }
            }
            anyWorkCalendarFound = true;
          }
        }
        if (!anyWorkCalendarFound) {
          result = GanttModel.Calendar.Remove(d, work);
        }
        return result;
      }
    }

    /// <summary>
    /// The earliest next working time across the distinct calendars, since the activity can begin
    /// as soon as any resource is available.
    /// </summary>
    internal DateTime NextWorkingTime(DateTime d) {
      if (_calendar != null) {
        return _calendar.NextWorkingTime(d);
      } else {
        bool autoCalendarFound = false;
        DateTime result = DateTime.MaxValue;
        bool anyWorkCalendarFound = false;
        foreach (IReservation r in Reservations) {
          SchedulingResource sr = (SchedulingResource)r.Resource;
          if (sr.Type == ResourceType.Generic) {
            WorkCalendar cal = sr.Calendar;
            if (cal != null && (cal.BaseCalendar != GanttModel.Calendar || cal.IsModifiedFromBaseCalendar())) {
              result = TimeUtil.Min(result,cal.NextWorkingTime(d));
            } else {
              if (!autoCalendarFound) {
                result = TimeUtil.Min(result, GanttModel.Calendar.NextWorkingTime(d));
                autoCalendarFound = true;
              }
            }
            anyWorkCalendarFound = true;
          }
        }
        if (!anyWorkCalendarFound) {
          result = GanttModel.Calendar.NextWorkingTime(d);
        }
        return result;
      }
    }

    /// <summary>
    /// The latest previous working time across the distinct calendars; the seed of MinValue is
    /// replaced by the first calendar evaluated.
    /// </summary>
    internal DateTime PreviousWorkingTime(DateTime d) {
      if (_calendar != null) {
        return PWT(_calendar,d);
      } else {
        bool autoCalendarFound = false;
        DateTime result = DateTime.MinValue;
        bool anyWorkCalendarFound = false;
        foreach (IReservation r in Reservations) {
          SchedulingResource sr = (SchedulingResource)r.Resource;
          if (sr.Type == ResourceType.Generic) {
            WorkCalendar cal = sr.Calendar;
            if (cal != null && (cal.BaseCalendar != GanttModel.Calendar || cal.IsModifiedFromBaseCalendar())) {
              result = TimeUtil.Max(result, PWT(cal,d));
            } else {
              if (!autoCalendarFound) {
                result = TimeUtil.Max(result, PWT(GanttModel.Calendar,d));
                autoCalendarFound = true;
              }
            }
            anyWorkCalendarFound = true;
          }
        }
        if (!anyWorkCalendarFound) {
          result = PWT(GanttModel.Calendar,d);
        }
        return result;
      }
    }

    /// <summary>
    /// If t is already a boundary that PreviousWorkingTime gives back when stepping back from the
    /// next working time, t is kept; otherwise the calendar's previous working time is used, so a
    /// date already on a working edge does not move back a whole period.
    /// </summary>
    private static DateTime PWT(WorkCalendar cal, DateTime t) {
      if (cal.PreviousWorkingTime(cal.NextWorkingTime(t)) == t) {
        return t;
      } else {
        return cal.PreviousWorkingTime(t);
      }
    }

    private ActivityConstraintType _constraintType;
    /// <summary>
    /// Specifies the constraint that this activity should respect.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Note that some constraints depend on a time value, which is set
    /// by the <see cref="ILOG.Views.Gantt.Data.SchedulingActivity.ConstraintDate"/>
    /// property.
    /// </para>
    /// </remarks>
    [GanttProperty(true,false)]
    public ActivityConstraintType Constraint {
      get {
        return _constraintType;
      }
      set {
        if (value != _constraintType) {
          // A session wraps the change and the ConstraintDate change made below it, so the
          // schedule is recomputed once at the end.
          this.GanttModel.BeginScheduleSession();
          try {
            ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "Constraint", value, _constraintType);
            OnActivityChanging(ea);
            if (ea.Cancel) {
              return;
            }
            _constraintType = value;
            OnActivityChanged(ea);

            // The switch runs after the change notification. ASAP and ALAP clear the date;
            // start-type constraints take the current start and finish-type constraints the
            // current end, but only when no date is set yet.
            switch(value) {
              case ActivityConstraintType.AsSoonAsPossible:
              case ActivityConstraintType.AsLateAsPossible:
                this.ConstraintDate = ProjectSchedulingModel.DateUnknown;
                break;
              case ActivityConstraintType.StartNoEarlierThan:
              case ActivityConstraintType.StartNoLaterThan:
              case ActivityConstraintType.StartOn:
                if (_constraintDate == ProjectSchedulingModel.DateUnknown) {
                  ConstraintDate = StartTime;
                }
                break;
              case ActivityConstraintType.FinishNoLaterThan:
              case ActivityConstraintType.FinishNoEarlierThan:
              case ActivityConstraintType.FinishOn:
                if (_constraintDate == ProjectSchedulingModel.DateUnknown) {
                  ConstraintDate = EndTime;
                }
                break;
            }
          } finally {
            this.GanttModel.EndScheduleSession();
          }
        }
      }
    }

    /// <summary>
    /// Gets the display name of a <see cref="ActivityConstraintType"/> enum value.
    /// </summary>
    public static string GetActivityConstraintTypeDisplayName(ActivityConstraintType constraint) {
      // Uses the UI culture, so the names follow the interface language rather than the formatting
      // culture.
      CultureInfo info = CultureInfo.CurrentUICulture;
      switch(constraint) {
        case ActivityConstraintType.AsSoonAsPossible:
          return  GanttResourceManager.GetString(info, "ASAP");
        case ActivityConstraintType.AsLateAsPossible:
          return GanttResourceManager.GetString(info, "ALAP");
        case ActivityConstraintType.StartNoEarlierThan:
          return GanttResourceManager.GetString(info, "SNET");
        case ActivityConstraintType.StartNoLaterThan:
          return GanttResourceManager.GetString(info, "SNLT");
        case ActivityConstraintType.FinishNoEarlierThan:
          return GanttResourceManager.GetString(info, "FNET");
        case ActivityConstraintType.FinishNoLaterThan:
          return GanttResourceManager.GetString(info, "FNLT");
        case ActivityConstraintType.StartOn:
          return GanttResourceManager.GetString(info, "MSO");
        case ActivityConstraintType.FinishOn:
          return GanttResourceManager.GetString(info, "MFO");
        default:
          throw new ArgumentException("Not an activity constraint");
      }
    }

    private DateTime _constraintDate;
    /// <summary>
    /// Gets the date that is used with the
    /// <see cref="ILOG.Views.Gantt.Data.SchedulingActivity.Constraint"/>
    /// property.
    /// </summary>
    [GanttProperty(true,false)]
    public DateTime ConstraintDate {
      get {
        return _constraintDate;
      }
      set {
        if (value != _constraintDate) {
          ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "ConstraintDate", value, _constraintDate);
          OnActivityChanging(ea);
          if (!ea.Cancel) {
            _constraintDate = value;
            OnActivityChanged(ea);
          }
        }
      }
    }

    /// <summary>
    /// Moves a computed finish date so it obeys the constraint. Summary and started activities are
    /// left alone, because their dates come from children or from actual progress.
    /// </summary>
    internal DateTime ApplyConstraintEnd(DateTime end) {
      if(IsSummary) {
        return end;
      }
      if(IsStarted) {
        return end;
      }
      switch(Constraint) {
        case ActivityConstraintType.StartOn:
          // A start-on constraint fixes the finish at the constraint date plus the duration,
          // worked in the activity's calendars.
          end = AddWorkDuration(ConstraintDate,Duration);
          break;
        case ActivityConstraintType.FinishOn:
          end = ConstraintDate;
          break;
        case ActivityConstraintType.FinishNoEarlierThan:
          end = TimeUtil.Max(end, ConstraintDate);
          break;
        case ActivityConstraintType.StartNoEarlierThan:
          end = TimeUtil.Max(end, AddWorkDuration(ConstraintDate, Duration));
          break;
        case ActivityConstraintType.StartNoLaterThan:
          end = TimeUtil.Min(end, AddWorkDuration(ConstraintDate, Duration));
          break;
        case ActivityConstraintType.FinishNoLaterThan:
          end = TimeUtil.Min(end, ConstraintDate);
          break;
      }
      return end;
    }

    /// <summary>
    /// Start-side counterpart of ApplyConstraintEnd with the same exemptions for summary and
    /// started activities.
    /// </summary>
    internal DateTime ApplyConstraintStart(DateTime start) {
      if(IsSummary) {
        return start;
      }
      if(IsStarted) {
        return start;
      }
      // A zero-duration activity keeps the exact constraint date; snapping it to working time
      // would move a milestone off its date.
      bool noDuration = Duration == TimeSpan.Zero;
      switch(Constraint) {
        case ActivityConstraintType.StartOn:
          start = ConstraintDate;
          break;
        case ActivityConstraintType.FinishOn:
          start = RemoveWorkDuration(ConstraintDate,Duration);
          break;
        case ActivityConstraintType.FinishNoEarlierThan:
          start = TimeUtil.Max(start, RemoveWorkDuration(ConstraintDate, Duration));
          break;
        case ActivityConstraintType.StartNoEarlierThan:
          start = TimeUtil.Max(start, noDuration ? ConstraintDate : NextWorkingTime(ConstraintDate));
          break;
        case ActivityConstraintType.StartNoLaterThan:
          start = TimeUtil.Min(start, noDuration ? ConstraintDate : PreviousWorkingTime(ConstraintDate));
          break;
        case ActivityConstraintType.FinishNoLaterThan:
          start = TimeUtil.Min(start, RemoveWorkDuration(ConstraintDate, Duration));
          break;
      }
      return start;
    }

    /// <summary>
    /// Fixed-date constraints, summaries and started activities can never be delayed by leveling.
    /// </summary>
    internal bool CanDelay() {
      return _constraintType != ActivityConstraintType.FinishOn && 
        _constraintType != ActivityConstraintType.StartOn &&
        !IsSummary && !IsStarted;
    }

    private TimeSpan _levelingDelay = TimeSpan.Zero;
    /// <summary>
    /// The delay in ticks following this activity that is required for it to be
    /// leveled when scheduling under resource constraints. This delay is added
    /// typically by the resource leveling procedure when it detects that this task
    /// should be delayed to satisfy resource constraints.
    /// </summary>
    [GanttProperty(true, false)]
    public TimeSpan LevelingDelay {
      get {
        // The getter also reports zero when delay is not allowed, so a delay stored before the
        // constraint changed is hidden and not applied.
        if (!CanDelay()) {
          return TimeSpan.Zero;
        } else {
          return _levelingDelay;
        }
      }
      set {
        if (!CanDelay()) {
          value = TimeSpan.Zero;
        }
        if (value != _levelingDelay) {
          ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "LevelingDelay", value, _levelingDelay);
          OnActivityChanging(ea);
          if (!ea.Cancel) {
            _levelingDelay = value;
            // A new delay makes the cached leveled early start stale.
            _levelEarlyStartValid = false;
            OnActivityChanged(ea);
          }
        }
      }
    }

    private DateTime _prelevedStart;
    /// <summary>
    /// The start of the activity after preleveling of resource constraints.
    /// </summary>
    [GanttProperty(true, false)]
    [ReadOnly(true)]
    public DateTime PreleveledStart {
      get {
        return _prelevedStart;
      }
      set {
        if (value != _prelevedStart) {
          ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "PreleveledStart", value, _prelevedStart);
          OnActivityChanging(ea);
          if (!ea.Cancel) {
            _prelevedStart = value;
            OnActivityChanged(ea);
          }
        }
      }
    }

    private DateTime _prelevedEnd;
    /// <summary>
    /// The end of the activity after preleveling of resource constraints.
    /// </summary>
    [GanttProperty(true, false)]
    [ReadOnly(true)]
    public DateTime PreleveledEnd {
      get {
        return _prelevedEnd;
      }
      set {
        if (value != _prelevedEnd) {
          ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "PreleveledEnd", value, _prelevedEnd);
          OnActivityChanging(ea);
          if (!ea.Cancel) {
            _prelevedEnd = value;
            OnActivityChanged(ea);
          }
        }
      }
    }

    /// <summary>
    /// Returns false: we do not want children activities to set this
    /// activity's start and end dates.
    /// </summary>
    protected override bool AutoComputeSummary {
      // Summary dates are kept by scheduling instead of being rebuilt from children by the base
      // class.
      get {
        return false;
      }
    }

    /// <summary>
    /// The Gantt time interval for this activity.
    /// </summary>
    public override DateTimeInterval TimeInterval {
      get {
        return new DateTimeInterval(StartTime, EndTime);
      }
      // For a normal activity, the interval becomes a start plus a work duration measured in its
      // calendar or the model calendar. A summary stores both ends directly.
      set {
        if (!IsSummary) {
          if (IsInModel) {
            GanttModel.BeginScheduleSession();
          }
          // The previous Adjusting value is restored in finally, so nested calls made while
          // adjusting keep the outer state.
          bool adjusting = this.Adjusting;
          try {
            Adjusting = true;
            StartTime = value.Start;
            WorkCalendar cal = Calendar;
            if(cal == null) {
              cal = GanttModel.Calendar;
            }
            Duration = cal.WorkBetween(value.Start,value.End);
          } finally {
            Adjusting = adjusting;
            if (IsInModel) {
              GanttModel.EndScheduleSession();
            }
          }
        } else {
          if (IsInModel) {
            GanttModel.BeginScheduleSession();
          }
          bool adjusting = this.Adjusting;
          try {
            Adjusting = true;
            StartTime = value.Start;
            EndTime = value.End;
          } finally {
            Adjusting = adjusting;
            if(IsInModel) {
              GanttModel.EndScheduleSession();
            }
          }
        }
      }
    }

    /// <summary>
    /// An activity counts as started once its actual start is set to a known date.
    /// </summary>
    internal bool IsStarted {
      get { return ActualStartTime != ProjectSchedulingModel.DateUnknown; }
    }

    internal DateTime _startTime;
    /// <summary>
    /// Date when the activity starts.
    /// </summary>
    /// <remarks>
    /// This property is created for easier use of this class from database and
    /// GUI controls.
    /// </remarks>
    public override DateTime StartTime {
      get {
        return _startTime;
      }
      set {
        ProjectSchedulingModel GanttModel = this.GanttModel;
        // While the model loads or computes, the value is stored as is. Outside that, a user edit
        // on a started task moves the actual start, and on an unstarted task it becomes a
        // start-no-earlier-than constraint at that date with leveling delay cleared, leaving the
        // scheduler to place the start.
        if(GanttModel._loading || GanttModel._computingSchedule) {
          if(_startTime != value) {
            ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this,"StartTime",value,_startTime);
            OnActivityChanging(ea);
            if(ea.Cancel) {
              return;
            }
            _startTime = value;
            OnActivityChanged(ea);
          }
        } else {
          if (!IsSummary) {
            if (IsStarted) {
              ActualStartTime = value;
            } else {
              if (_startTime != value) {
                bool adjust = this.Adjusting;
                this.Adjusting = true;
                GanttModel.BeginScheduleSession();
                try {
                  // The date is set before the constraint type, so the Constraint setter sees a
                  // known date and keeps it instead of taking the old start.
                  ConstraintDate = value;
                  LevelingDelay = TimeSpan.Zero;
                  Constraint = ActivityConstraintType.StartNoEarlierThan;
                } finally {
                  GanttModel.EndScheduleSession();
                  this.Adjusting = adjust;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets the end time of an activity that has started.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This property evaluates the
    /// actual end time of an activity. This time is different from
    /// <see cref="ILOG.Views.Gantt.Data.SchedulingActivity.EndTime">EndTime</see>,
    /// which is an estimation of the end of an activity (both non-started and
    /// in-progress), and from either the
    /// <see cref="ILOG.Views.Gantt.Data.SchedulingActivity.CompletedThrough">CompletedThrough</see>
    /// property, which estimates the end of an activity in progress and equals the
    /// activity end time when the activity is complete, or from the
    /// <see cref="ILOG.Views.Gantt.Data.SchedulingActivity.ActualStartTime">ActualStartTime</see>
    /// property, which is the start time of an activity that is in progress or
    /// that is complete.
    /// </para>
    /// <para>
    /// As opposed to <see cref="ILOG.Views.Gantt.Data.SchedulingActivity.EndTime">EndTime</see>,
    /// the <c>ActualEndTime</c> time property is not meant to be set by the end-user
    /// but rather is evaluated from the values of the
    /// <see cref="ILOG.Views.Gantt.Data.SchedulingActivity.ActualStartTime">ActualStartTime</see>
    /// and <see cref="ILOG.Views.Gantt.Data.SchedulingActivity.Duration">Duration</see> property.
    /// </para>
    /// </remarks>
    [GanttProperty(true,false)]
    [RefreshProperties(RefreshProperties.All)]
    public DateTime ActualEndTime {
      get {
        // Known only when the activity is started and fully complete. For example, a start on
        // Monday 8:00 with 16 working hours on an 8-hour-per-day calendar ends Tuesday at the
        // close of work.
        if (ActualStartTime == ProjectSchedulingModel.DateUnknown || WorkComplete != 1) {
          return ProjectSchedulingModel.DateUnknown;
        }
        WorkCalendar cal = Calendar;
        if (cal == null)
          cal = GanttModel.Calendar;
        return cal.Add(ActualStartTime, ActualDuration);
      }
    }

    /// <summary>
    /// Is set or get the actual duration of the activity in working ticks.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Note that activities that are not started have a TimeSpan.Zero actual duration,
    /// and activities that are completed have an actual duration equal to their duration.
    /// </para>
    /// <para>
    /// If the value of ActualDuration does not exactly match the boundaries of ticks,
    /// there may be a loss of accuracy.
    /// </para>
    /// </remarks>
    [TypeConverter(typeof(WorkDurationConverter))]
    [GanttProperty(true,false)]
    public TimeSpan ActualDuration {
      get {
        if (!IsStarted) {
          return TimeSpan.Zero;
        } else if (WorkComplete == 1f) {
          return Duration;
        } else {
          // The fraction goes through a percentage. For example, a duration of 1000 ticks at 0.25
          // gives (long)(1000 × 25) / 100 = 250 ticks; float rounding can lose ticks.
          return TimeSpan.FromTicks((long)(Duration.Ticks * (WorkComplete * 100)) / 100);
        }
      }
      set {
        if (value.Ticks < 0) {
          throw new ArgumentException("actual duration cannot be smaller than zero");
        }
        ProjectSchedulingModel model = GanttModel;
        if (!IsSummary) {
          bool adjust = Adjusting;
          Adjusting = true;
          model.BeginScheduleSession();
          try {
            // Actual work beyond the planned duration extends the duration and marks the task
            // complete. Otherwise the ratio becomes the completion, and a zero duration gives 0.
            if (value > Duration) {
              Duration = value;
              WorkComplete = 1;
            } else {
              float w;
              if (Duration.Ticks == 0)
                w = 0;
              else
                w = (float)value.Ticks / (float)Duration.Ticks;
              WorkComplete = Math.Min(1, w);
            }
          } finally {
            model.EndScheduleSession();
            Adjusting = adjust;
          }
        }
      }
    }

    /// <summary>
    /// This property is overridden to notify the Gantt model when an update is made
    /// that may require a recomputation of the project schedule..
    /// </summary>
    /// <remarks>
    /// <para>
    /// Setting this property invalidates the schedule.
    /// </para>
    /// </remarks>
    public override float WorkComplete {
      get {
        return base.WorkComplete;
      }
      set {
        if (value < 0 || value > 1) {
          throw new ArgumentException("Value must be in [0..1] range");
        }
        // Summaries ignore this setter. Any progress above zero on an unstarted task sets the
        // actual start to the planned start first, so the activity counts as started.
        if (WorkComplete != value) {
          if (!IsSummary) {
            ProjectSchedulingModel model = GanttModel;
            bool adjust = Adjusting;
            Adjusting = true;
            model.BeginScheduleSession();
            try {
              if (!IsStarted && value != 0) {
                ActualStartTime = StartTime;
              }
              base.WorkComplete = value;
            } finally {
              model.EndScheduleSession();
              Adjusting = adjust;
            }
          }
        }
      }
    }

    private DateTime _actualStartTime;
    /// <summary>
    /// Gets or sets the actual start time of the activity.
    /// </summary>
    /// <remarks>
    /// This property is created for easier use of this class from database and
    /// GUI controls.
    /// </remarks>
    [GanttProperty(true,false)]
    [RefreshProperties(RefreshProperties.All)]
    public DateTime ActualStartTime { 
      get { return _actualStartTime; }
      set {
        if(_actualStartTime != value) {
          ProjectSchedulingModel model = GanttModel;
          if (!IsSummary) {
            bool adjust = Adjusting;
            Adjusting = true;
            model.BeginScheduleSession();
            try {
              ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "ActualStartTime", value, _actualStartTime);
              OnActivityChanging(ea);
              if (ea.Cancel) {
                return;
              }
              _actualStartTime = value;
              OnActivityChanged(ea);
              // Clearing the actual start also resets progress to zero, so no completion is left
              // on an unstarted task.
              if (value == ProjectSchedulingModel.DateUnknown) {
                ActualDuration = TimeSpan.Zero;
              }
            } finally {
              model.EndScheduleSession();
              Adjusting = adjust;
            }
          }
        }
      }
    }

    private DateTime _endTime;
    /// <summary>
    /// Gets or sets the date when this activity ends.
    /// </summary>
    /// <remarks>
    /// Setting this property will set the duration of the activity. For example,
    /// if the start date of the activity is a Monday, 8 a.m., Setting this date
    /// to the next day will set its duration to 16 hours if the default calendar
    /// is being used.
    /// </remarks>
    [RefreshProperties(RefreshProperties.All)]
    public override DateTime EndTime {
      get {
        return _endTime;
      }
      set {
        ProjectSchedulingModel GanttModel = this.GanttModel;
        // During load or computation the raw end is stored. A user edit on a non-summary becomes a
        // finish-no-earlier-than constraint, and the duration itself is kept.
        if(GanttModel._computingSchedule || GanttModel._loading) {
          if(_endTime != value) {
            GanttModel.BeginScheduleSession();
            try {
              ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this,"EndTime",value,_endTime);
              OnActivityChanging(ea);
              if(ea.Cancel) {
                return;
              }
              _endTime = value;
              OnActivityChanged(ea);
            } finally {
              GanttModel.EndScheduleSession();
            }
          }
        } else {
          if (!IsSummary) {
            if (_endTime != value) {
              bool adjust = this.Adjusting;
              this.Adjusting = true;
              GanttModel.BeginScheduleSession();
              try {
                ConstraintDate = value;
                LevelingDelay = TimeSpan.Zero;
                Constraint = ActivityConstraintType.FinishNoEarlierThan;
              } finally {
                GanttModel.EndScheduleSession();
                this.Adjusting = adjust;
              }
            }
          }
        }
      }
    }

    private TimeSpan _duration = TimeSpan.FromHours(8);
    /// <summary>
    /// Gets or sets the duration of this activity.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The duration of an activity can be changed by model computations
    /// when its start, end or assignments are changed.
    /// </para>
    /// </remarks>
    [GanttProperty(true,false)]
    [TypeConverter(typeof(WorkDurationConverter))]
    public override TimeSpan Duration { 
      get {
        // A summary's duration is always derived as the model-calendar work between its dates;
        // setting it has no effect.
        if (IsSummary) {
          return this.GanttModel.Calendar.WorkBetween(StartTime,EndTime);
        }
        return _duration; 
      }
      set {
        if (!IsSummary) {
          if(value.Ticks < 0) {
            throw new ArgumentException("duration cannot be smaller than zero");
          }
          if(value != _duration) {
            ProjectSchedulingModel model = GanttModel;
            bool adjust = Adjusting;
            Adjusting = true;
            model.BeginScheduleSession();
            try {
              ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this,"Duration",value,_duration);
              OnActivityChanging(ea);
              if(!ea.Cancel) {
                _duration = value;
                OnActivityChanged(ea);
              }
            } finally {
              model.EndScheduleSession();
              Adjusting = adjust;
            }
          }
        }
      }
    }

    private TimeSpan _freeSlack = TimeSpan.Zero;
    /// <summary>
    /// Gets the free slack duration, i.e. the maximum amount of time than this
    /// activity can be delayed without affecting the end of its successors.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This property is read-only and is set by the Gantt model after the
    /// project schedule has been computed.
    /// </para>
    /// </remarks>
    [TypeConverter(typeof(WorkDurationConverter))]
    public TimeSpan FreeSlack {
      get { return _freeSlack;  }
    }

    internal void SetFreeSlack(TimeSpan value) {
      _freeSlack = value;
    }

    /// <summary>
    /// Gets the slack date, that is the maximum duration that this activity can be
    /// delayed without delaying its successors.
    /// </summary>
    [GanttProperty(false,false)]
    public DateTime Slack {
      // Adds the free slack to the end through the model calendar, so the date lands on working
      // time.
      get {
        return GanttModel.Calendar.Add(EndTime, FreeSlack);
      }
    }

    private TimeSpan _totalSlack = TimeSpan.Zero;
    /// <summary>
    /// Gets the total amount of time than this activity can be delayed without
    /// affecting the project end date.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This property is read-only and is set by the Gantt model after the
    /// project schedule has been computed.
    /// </para>
    /// </remarks>
    [TypeConverter(typeof(WorkDurationConverter))]
    public TimeSpan TotalSlack {
      get { return _totalSlack; }
    }

    internal void SetTotalSlack(TimeSpan value) {
      _totalSlack = value;
    }

    private int _priority = 500;
    /// <summary>
    /// Gets or sets the priority of this task, a value in the [1-1000] range.
    /// </summary>
    /// <remarks>
    /// <para>
    /// A task that is of a lower priority than another task will be deferred before
    /// the later task in case of resource constraint violation during resource
    /// leveling. The priority value has no effect for schedules ignoring resource
    /// constraints. The default priority value is 500.
    /// </para>
    /// </remarks>
    [GanttProperty(true, false)]
    public int Priority {
      get { return _priority; }
      set {
        if (value != _priority) {
          ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "Priority", value, _priority);
          OnActivityChanging(ea);
          if (!ea.Cancel) {
            _priority = value;
            OnActivityChanged(ea);
          }
        }
      }
    }

    /// <summary>
    /// Determines the completion date of this activity.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This property evaluates the
    /// date through which the activity has been completed. This time is different from
    /// <see cref="ILOG.Views.Gantt.Data.SchedulingActivity.EndTime">EndTime</see>
    /// , which is an estimation of the end of an activity, and from the
    /// <see cref="ILOG.Views.Gantt.Data.SchedulingActivity.ActualEndTime">ActualEndTime</see>
    /// property, which is the end time of an activity that is complete and equals its end time. <c>CompletedThrough</c>
    /// is not meant to be set by the end-user
    /// but rather is evaluated from the value of the
    /// <see cref="ILOG.Views.Gantt.Data.SchedulingActivity.WorkComplete">WorkComplete</see> and
    /// <see cref="ILOG.Views.Gantt.Data.SchedulingActivity.Duration">Duration</see> properties of an
    /// activity.
    /// </para>
    /// </remarks>
    [GanttProperty(true,false)]
    [RefreshProperties(RefreshProperties.All)]
    public DateTime CompletedThrough {
      get {
        DateTime res;
        // Completion is the duration times the fraction, added in working time. For example, 16 h
        // at 0.5 is 8 working hours after the start. The result is capped at EndTime.
        TimeSpan worked = new TimeSpan((long)(Duration.Ticks * WorkComplete));
        if (IsSummary)
          res = StartTime + worked;
        else
          res = AddWorkDuration(StartTime, worked);
        if (res > EndTime)
          return EndTime;
        return res;
      }
      set {
        if( Milestone || IsSummary ) {
          return;
        }
        // Milestones, summaries and zero-duration tasks ignore this value. Otherwise the
        // completion becomes the work between the start and the given date divided by the
        // duration, capped at 1.
        if (this.Duration.Ticks != 0) {
          if (value != CompletedThrough) {
            if (value > this.EndTime) {
              value = this.EndTime;
            }
            WorkCalendar cal = this.Calendar;
            if (cal == null) {
              cal = this.GanttModel.Calendar;
            }
            TimeSpan span = cal.WorkBetween(this.StartTime,value);
            float w = (float)span.Ticks / (float)this.Duration.Ticks;
            if (w > 1) {
              w = 1;
            }
            WorkComplete = w;
          }
        }
      }
    }

    private DateTime _earlyStart;
    /// <summary>
    /// Gets the early start date for this activity.
    /// </summary>
    /// <remarks>
    ///  <para>
    /// This property is read-only and is set by the Gantt model after the
    /// project schedule has been computed.
    /// </para> 
    /// </remarks>
    public DateTime EarlyStart {
      get { return _earlyStart; }
    }

    /// <summary>
    /// Only a real change drops the cached leveled early start.
    /// </summary>
    internal void SetEarlyStart(DateTime value) {
      if (_earlyStart != value) {
        _earlyStart = value;
        _levelEarlyStartValid = false;
      }
    }

    private DateTime _earlyFinish;
    /// <summary>
    /// Gets the early finish date for this activity.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This property is read-only and is set by the Gantt model after the
    /// project schedule has been computed.
    /// </para> 
    /// </remarks>
    public DateTime EarlyFinish {
      get { return _earlyFinish; }
    }

    internal void SetEarlyFinish(DateTime value) {
      _earlyFinish = value;
    }

    private DateTime _lateStart;
    /// <summary>
    /// Gets the late start date for this activity.
    /// </summary>
    /// <remarks>
    ///  <para>
    /// This property is read-only and is set by the Gantt model after the
    /// project schedule has been computed.
    /// </para> 
    /// </remarks>
    public DateTime LateStart {
      get { return _lateStart; }
    }

    internal void SetLateStart(DateTime value) {
      _lateStart = value;
    }

    private DateTime _lateFinish;
    /// <summary>
    /// Gets the late finish date for this activity.
    /// </summary>
    /// <remarks>
    ///  <para>
    /// This property is read-only and is set by the Gantt model after the
    /// project schedule has been computed.
    /// </para> 
    /// </remarks>
    public DateTime LateFinish {
      get { return _lateFinish; }
    }

    internal void SetLateFinish(DateTime value) {
      _lateFinish = value;
    }

    /// <summary>
    /// A task with late finish equal to early finish has no slack, so its finish follows from the
    /// early start. Otherwise the late finish is pulled back by the leveling delay and constrained.
    /// </summary>
    internal DateTime PreLevelLateFinish {
      get {
        if(LateFinish == EarlyFinish) {
          return AddWorkDuration(EarlyStart,Duration);
        }
        return ApplyConstraintEnd(LateFinish - LevelingDelay);
      }
    }

    private bool _levelEarlyStartValid = false;
    private DateTime _levelEarlyStart;
    /// <summary>
    /// Cached until the early start or delay changes. A delayable task with duration is first
    /// snapped to working time, then the delay is added and the result snapped again; for example,
    /// a Friday 17:00 early start with an 8 h delay lands at the next working time after Monday
    /// 08:00 + 8 h, and then the constraint applies.
    /// </summary>
    internal DateTime LeveledEarlyStart {
      get {
        if(!_levelEarlyStartValid) {
          DateTime res = EarlyStart;
          bool noDuration = Duration == TimeSpan.Zero;
          if(noDuration || !CanDelay()) {
            res = res + LevelingDelay;
          } else {
            res = NextWorkingTime(NextWorkingTime(res)+LevelingDelay);
          }
          res = ApplyConstraintStart(res);
          _levelEarlyStart = res;
          _levelEarlyStartValid = true;
        }
        return _levelEarlyStart;
      }
    }

    /// <summary>
    /// Same rule as PreLevelLateFinish for the start: no slack means the early start.
    /// </summary>
    internal DateTime PreLevelLateStart {
      get {
        if(LateFinish == EarlyFinish) {
          return EarlyStart;
        }
        return ApplyConstraintStart(LateStart - LevelingDelay);
      }
    }

    private bool _critical = false;
    /// <summary>
    /// Critical flags is true if this activity is on the critical path.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This property is read-only and is set by the Gantt model after the
    /// project schedule has been computed.
    /// </para>
    /// </remarks>
    public bool Critical {
      get { return _critical; }
    }

    internal void SetCritical(bool value) {
      _critical = value;
    }

    /// <summary>
    /// Saves the activity's current timing (start, duration) for later use in the
    /// Baseline properties.
    /// </summary>
    public virtual void SaveBaseline() {
      // Saving recurses into children, so a summary's baseline also captures its whole subtree.
      _baselineDuration = Duration;
      _baselineStart = StartTime;
      _baselineEnd = EndTime;
      foreach (SchedulingActivity a in ChildActivities) {
        a.SaveBaseline();
      }
    }

    private DateTime _baselineStart = ProjectSchedulingModel.DateUnknown;
    /// <summary>
    /// Gets or sets the activity's baseline start.
    /// </summary>
    [ReadOnly(true)]
    public DateTime BaselineStart {
      get { return _baselineStart; }
      set {
        if (value != _baselineStart) {
          ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "BaselineStart", value, _baselineStart);
          OnActivityChanging(ea);
          if (!ea.Cancel) {
            _baselineStart = value;
            OnActivityChanged(ea);
          }
        }
      }
    }

    private DateTime _baselineEnd = ProjectSchedulingModel.DateUnknown;
    /// <summary>
    /// Gets the activity's baseline end.
    /// </summary>
    [ReadOnly(true)]
    public DateTime BaselineEnd {
      get { return _baselineEnd; }
      set {
        if (value != _baselineEnd) {
          ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "BaselineEnd", value, _baselineEnd);
          OnActivityChanging(ea);
          if (!ea.Cancel) {
            _baselineEnd = value;
            OnActivityChanged(ea);
          }
        }
      }
    }

    private TimeSpan _baselineDuration = TimeSpan.Zero;
    /// <summary>
    /// Gets the activity's baseline duration.
    /// </summary>
    [ReadOnly(true)]
    public TimeSpan BaselineDuration {
      get { return _baselineDuration; }
      set {
        if (value != _baselineDuration) {
          ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "BaselineDuration", value, _baselineDuration);
          OnActivityChanging(ea);
          if (!ea.Cancel) {
            _baselineDuration = value;
            OnActivityChanged(ea);
          }
        }
      }
    }
  }
}
