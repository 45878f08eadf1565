using System;
using System.ComponentModel;

namespace ILOG.Views.Gantt
{
   /// <summary>
   /// Represents an interval of dates and times.
   /// </summary>
   public interface ITimeRange
   {
      /// <summary>
      /// Gets the date and time interval contained in the range.
      /// </summary>
      DateTimeInterval TimeInterval { get; set; }
      /// <summary>
      /// Gets the start time of this date and time range.
      /// </summary>
      DateTime StartTime { get; set; }
      /// <summary>
      /// Gets the end time of this date and time range.
      /// </summary>
      DateTime EndTime { get; set; }

      /// <summary>
      /// This event is raised before the range changes.
      /// </summary>
      event TimeRangeChangeEventHandler TimeRangeChanging;
      /// <summary>
      /// This event is raised when the range changes.
      /// </summary>
      event TimeRangeChangeEventHandler TimeRangeChanged;
   }

   /// <summary>
   /// The default implementation for ITimeRange.
   /// </summary>
   public class TimeRange : ITimeRange
   {
      /// <summary>
      /// Initializes a new instance of the TimeRange class.
      /// </summary>
      public TimeRange()
         : this(DefaultStartTime, DefaultEndTime)
      {
      }
      /// <summary>
      /// Initializes a new instance of the TimeRange class with start and
      /// end times.
      /// </summary>
      /// <param name="startTime">The start time of the interval.</param>
      /// <param name="endTime">The end time of the interval.</param>
      public TimeRange(DateTime startTime, DateTime endTime)
         : this(new DateTimeInterval(startTime, endTime))
      {
      }

      /// <summary>
      /// Initializes a new instance of the TimeRange class with a
      /// DateTimeInterval.
      /// </summary>
      /// <param name="interval">The bounds for the time range.</param>
      public TimeRange(DateTimeInterval interval)
      {
         // Start and end are kept as two fields, and TimeInterval builds a new interval from them
         // on every read.
         _startTime = interval.Start;
         _endTime = interval.End;
      }

      private DateTime _startTime;
      private DateTime _endTime;

      /// <summary>
      /// This is fired before the TimeInterval property changes values, and
      /// it can be used to cancel the change.
      /// </summary>
      public event TimeRangeChangeEventHandler TimeRangeChanging;

      /// <summary>
      /// This is fired after the TimeInterval property has changed values.
      /// </summary>
      public event TimeRangeChangeEventHandler TimeRangeChanged;

      /// <summary>
      /// Invokes TimeRangeChanging event.
      /// </summary>
      protected virtual void OnTimeRangeChanging(TimeRangeChangeEventArgs e)
      {
         if (TimeRangeChanging != null)
         {
            TimeRangeChanging(this, e);
         }
      }
      /// <summary>
      /// Invokes TimeRangeChanged event.
      /// </summary>
      protected virtual void OnTimeRangeChanged(TimeRangeChangeEventArgs e)
      {
         if (TimeRangeChanged != null)
         {
            TimeRangeChanged(this, e);
         }
      }

      #region ITimeRange Members

      /// <summary>
      /// Gets and sets the times interval where activities can be defined.
      /// When the interval is changed, the TimeRangeChanging and
      /// TimeRangeChanged events are fired.
      /// </summary>
      [Browsable(false),
      DesignerSerializationVisibility(
         DesignerSerializationVisibility.Hidden),
      RefreshProperties(RefreshProperties.All)]
      public DateTimeInterval TimeInterval
      {
         get { return new DateTimeInterval(_startTime, _endTime); }
         set
         {
            // Setting the interval it already holds raises no events.
            if (_startTime == value.Start && _endTime == value.End)
            {
               return;
            }
            // Handlers of TimeRangeChanging may cancel the change or replace args.TimeInterval, so
            // what gets stored is whatever the args hold after the event.
            TimeRangeChangeEventArgs args = new TimeRangeChangeEventArgs(value);
            OnTimeRangeChanging(args);
            if (args.Cancel)
            {
               return;
            }
            // A handler may have changed the proposed interval back to the current one; that case
            // is treated as no change and raises no Changed event.
            if (_startTime == args.TimeInterval.Start &&
               _endTime == args.TimeInterval.End)
            {
               return;
            }
            _startTime = args.TimeInterval.Start;
            _endTime = args.TimeInterval.End;
            OnTimeRangeChanged(args);
         }
      }

      /// <summary>
      /// Gets and sets the bounds in time of the range of dates in a Gantt
      /// model where activities can be defined.
      /// </summary>
      [Description("The start time of the time range."),
      Category("Time"),
      RefreshProperties(RefreshProperties.All)]
      public DateTime StartTime
      {
         get { return _startTime; }
         // Setting one end goes through TimeInterval so the Changing and Changed events fire and
         // the other end is kept.
         set { TimeInterval = new DateTimeInterval(value, EndTime); }
      }

      /// <summary>
      /// Gets and sets the bounds in time of the interval of dates in a Gantt
      /// model where activities can be defined.
      /// </summary>
      [Category("Time"),
      Description("The end time of the time range."),
      RefreshProperties(RefreshProperties.All)]
      public DateTime EndTime
      {
         get { return _endTime; }
         set { TimeInterval = new DateTimeInterval(StartTime, value); }
      }
      #endregion

      /// <summary>
      /// Range used by the parameterless constructor: 1 January 1900 to 1 January 2100.
      /// </summary>
      internal static DateTime DefaultStartTime = new DateTime(1900, 1, 1);
      internal static DateTime DefaultEndTime = new DateTime(2100, 1, 1);
   }
}
