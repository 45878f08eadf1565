using System;
using System.Globalization;
using System.ComponentModel;

namespace ILOG.Views.Gantt
{
   /// <summary>
   /// Provides information about the interval of time between two consecutive
   /// points in a sample in a Gantt model.
   /// </summary>
   public interface ITimeIterator
   {
      /// <summary>
      /// Gets the start date and time of a Gantt model.
      /// </summary>
      DateTime ReferenceDate { get; set; }

      /// <summary>
      /// Gets the unit of time multiplied by the number of steps used to
      /// compute the interval of time between two consecutive points in a
      /// sample in a Gantt model.
      /// </summary>
      TimeUnit TimeUnit { get; set; }

      /// <summary>
      /// Gets the duration of a time step in a sample in a Gantt model.
      /// </summary>
      TimeSpan UnitDuration { get; set; }

      /// <summary>
      /// Gets the number of consecutive steps of a unit done to obtain an
      /// interval of time between two consecutive points in a sample in a
      /// Gantt model.
      /// </summary>
      int Steps { get; set; }

      /// <summary>
      /// This event is raised when there is a change in the current iterator
      /// function, or its parameters (such as reference date, time unit...)
      /// </summary>
      event EventHandler TimeIteratorChanged;

      /// <summary>
      /// Gets the first date in the Gantt model that is before or is the time
      /// passed in parameter.
      /// </summary>
      /// <param name="time">The time.</param>
      /// <returns>The first date in the Gantt model that is before
      /// or is the time passed in parameter.</returns>
      DateTime GetPreviousTime(DateTime time);
      /// <summary>
      /// Gets the first date in the Gantt model that is after the time
      /// passed in parameter.
      /// </summary>
      /// <param name="time">The time.</param>
      /// <returns>The first date in the Gantt model that is after the
      /// time passed in parameter.</returns>
      DateTime GetNextTime(DateTime time);

   }

   /// <summary>
   /// An implementation of ITimeIterator.
   /// </summary>
   public class DefaultTimeIterator : ITimeIterator, IDisposable
   {
      /// <summary>
      /// Initializes a new instance of the DefaultTimeIterator class with
      /// day as time unity and 1 as number of steps.
      /// </summary>
      public DefaultTimeIterator()
         : this(TimeUnit.Day, 1)
      {
      }

      private TimeUnit _timeUnit;
      private int _steps;
      private TimeSpan _duration;

      /// <summary>
      /// Periods are aligned on this date; for example, with two-day steps, boundaries fall on 1
      /// Jan 2000, 3 Jan 2000 and every two days on either side.
      /// </summary>
      private DateTime _referenceDate = new DateTime(2000, 1, 1);

      /// <summary>
      /// Occurs when this time iterator is changed, either by itself,
      /// or indirectly through its TimeLine.
      /// </summary>
      public event EventHandler TimeIteratorChanged;

      /// <summary>
      /// Initializes a new instance of the DefaultTimeIterator class.
      /// </summary>
      /// <param name="timeUnit">The time interval unit given by one step.</param>
      /// <param name="steps">The number of steps other which the date will
      /// increase.</param>
      public DefaultTimeIterator(TimeUnit timeUnit, int steps)
      {
         // Steps must be at least 1; a zero step would never advance the date and enumeration
         // would never end.
         if (steps < 1)
         {
            throw new ArgumentOutOfRangeException("steps",
               "Steps must be greater than 0.");
         }
         TimeUnit = timeUnit;
         Steps = steps;
         // Even when a calendar unit is used, a one-day duration is set so UnitDuration always
         // holds a positive value.
         UnitDuration = TimeSpan.FromDays(1);
      }

      /// <summary>
      /// Initializes a new instance of the DefaultTimeIterator class.
      /// </summary>
      /// <param name="duration">The duration of a step.</param>
      /// <param name="steps">The number of steps other which the date will
      /// increase.</param>
      public DefaultTimeIterator(TimeSpan duration, int steps)
      {
         if (steps < 1)
         {
            throw new ArgumentOutOfRangeException("steps",
               "Steps must be greater than 0.");
         }
         // TimeUnit.None makes the iterator step by the fixed UnitDuration rather than by calendar
         // units.
         TimeUnit = TimeUnit.None;
         UnitDuration = duration;
         Steps = steps;
      }

      /// <summary>
      /// The calendar and date format are read from the current culture on every call, so results
      /// can change if the thread's culture changes.
      /// </summary>
      private System.Globalization.Calendar Calendar
      {
         get
         {
            return CultureInfo.CurrentCulture.DateTimeFormat.Calendar;
         }
      }

      private DateTimeFormatInfo DateFormat
      {
         get
         {
            return CultureInfo.CurrentCulture.DateTimeFormat;
         }
      }

      /// <summary>
      /// Gets or sets the beginning of the index that is used to clear the
      /// periods of time.
      /// </summary>
      public DateTime ReferenceDate
      {
         get { return _referenceDate; }
         set
         {
            _referenceDate = value;
            OnTimeIteratorChanged(EventArgs.Empty);
         }
      }

      private ITimeLine _timeLine;

      /// <summary>
      /// Gets or sets the time line used to transform the time reality
      /// into a timeline view.
      /// </summary>
      public ITimeLine TimeLine
      {
         get
         {
            return _timeLine;
         }
         set
         {
            // Both the Disposed and TimeLineChanged handlers are removed from the old time line
            // before it is replaced, so a dropped time line no longer notifies this iterator.
            if (_timeLine != value)
            {
               // Remove the listener from the old timeline, if any.
               System.ComponentModel.IComponent c =
                  _timeLine as System.ComponentModel.IComponent;
               if (c != null)
               {
                  c.Disposed -= new EventHandler(DetachTimeLine);
               }
               if (_timeLine != null)
               {
                  _timeLine.TimeLineChanged -= TimeLineHasChanged;
               }
               _timeLine = value;
               // Register a listener to the new time line, if any.
               if (_timeLine != null)
               {
                  // Only the TimeLineChanged listener is added here; the Disposed handler is not
                  // subscribed in this setter.
                  _timeLine.TimeLineChanged += TimeLineHasChanged;
               }
               OnTimeIteratorChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// A disposed time line is dropped by setting TimeLine to null.
      /// </summary>
      private void DetachTimeLine(object sender, EventArgs e)
      {
         TimeLine = null;
      }

      private void TimeLineHasChanged(object sender, TimeLineChangeEventArgs args)
      {
         // Only conversion changes affect where the next point falls, so other time line events
         // are ignored.
         if (args.EventType == TimeLineEventType.ConversionChanged)
         {
            OnTimeIteratorChanged(EventArgs.Empty);
         }
      }

      /// <summary>
      /// Gets or sets the units used to compute time.
      /// </summary>
      [DefaultValue(TimeUnit.Day)]
      public TimeUnit TimeUnit
      {
         get { return _timeUnit; }
         set
         {
            _timeUnit = value;
            OnTimeIteratorChanged(EventArgs.Empty);
         }
      }

      /// <summary>
      /// Gets or sets the unit of time.
      /// </summary>
      public TimeSpan UnitDuration
      {
         get { return _duration; }
         set
         {
            // A zero or negative duration is rejected because stepping by it would never reach the
            // end of a range.
            if (value.Ticks < 1)
            {
               throw new ArgumentOutOfRangeException("value",
                  "UnitDuration must be greater than 0.");
            }
            _duration = value;
            OnTimeIteratorChanged(EventArgs.Empty);
         }
      }

      /// <summary>
      /// Gets and sets a value indicating the number of steps
      /// to undertake to iterate.
      /// </summary>
      [DefaultValue(1)]
      public int Steps
      {
         get { return _steps; }
         set
         {
            if (value < 1)
            {
               throw new ArgumentOutOfRangeException("value",
                  "Steps must be greater than 0.");
            }
            _steps = value;
            OnTimeIteratorChanged(EventArgs.Empty);
         }
      }

      /// <summary>
      /// Fires the time iterator changed event.
      /// </summary>
      protected virtual void OnTimeIteratorChanged(EventArgs e)
      {
         if (TimeIteratorChanged != null)
         {
            TimeIteratorChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Gets the first date in the Gantt model that is before or is the time
      /// passed in parameter.
      /// </summary>
      /// <param name="time">The time.</param>
      /// <returns>The first date in the Gantt model that is before
      /// or is the time passed in parameter.</returns>
      public DateTime GetPreviousTime(DateTime time)
      {
         // Aligns time down to a period boundary counted from the reference date, either by the
         // fixed duration or by calendar units in the current culture.
         if (_timeUnit == TimeUnit.None)
         {
            time = TimeUtil.TrimTimeUnit(_referenceDate, time,
               _duration,
               _steps);
         }
         else
         {
            time = TimeUtil.TrimTimeUnit(DateFormat, _referenceDate, time, _timeUnit,
               _steps);
         }
         return time;
      }

      /// <summary>
      /// Gets the first date in the Gantt model that is after the time
      /// passed in parameter.
      /// </summary>
      /// <param name="time">The time.</param>
      /// <returns>The first date in the Gantt model that is after
      /// the time passed in parameter.</returns>
      public DateTime GetNextTime(DateTime time)
      {
         if (_timeUnit == TimeUnit.None)
         {
            // The next point is found by aligning time down to its period start and then adding
            // one step, so it is always a boundary and never the input itself.
            DateTime current = TimeUtil.TrimTimeUnit(_referenceDate, time,
               _duration, _steps);
            time = TimeUtil.AddTimeUnit(current, _duration, _steps);
            // A non-linear time line may skip over hidden time, so the candidate is moved to the
            // line's next visible time and aligned again.
            if (TimeLine != null && !TimeLine.IsLinear)
            {
               time = TimeUtil.TrimTimeUnit(
                  _referenceDate, TimeLine.GetNextTime(time), _duration, _steps);
            }
         }
         else
         {
            DateTime current = TimeUtil.TrimTimeUnit(DateFormat,
               _referenceDate, time, _timeUnit, _steps);
            time = TimeUtil.AddTimeUnit(Calendar, current, _timeUnit, _steps);
            if (TimeLine != null && !TimeLine.IsLinear)
            {
               time = TimeUtil.TrimTimeUnit(DateFormat,
                  _referenceDate, TimeLine.GetNextTime(time), _timeUnit, _steps);
            }
         }
         return time;
      }

      /// <summary>
      /// Releases time line.
      /// </summary>
      public void Dispose()
      {
         TimeLine = null;
      }
   }
}
