using System;
using System.Collections;

namespace ILOG.Views.Gantt
{
   /// <summary>
   /// Samples time as a series of stair-step points.
   /// </summary>
   public interface ITimeSampler : ITimeRange, ITimeIterator, IEnumerable
   {
   }

   /// <summary>
   /// An implementation of ITimeSampler using a time iterator.
   /// </summary>
   public class DefaultTimeSampler : TimeRange, ITimeSampler, IDisposable
   {
      private DefaultTimeIterator _timeIterator;

      /// <summary>
      /// Initializes a new instance of the DefaultTimeSampler class using day
      /// as time unit, 1 as the number of time unit for the steps other which
      /// to increase the date and using ReferenceDate at 01/01/2000 as
      /// a starting point for the periods of time.
      /// </summary>
      public DefaultTimeSampler()
         : this(DateTime.MinValue, DateTime.MaxValue, TimeUnit.Day)
      {
      }

      /// <summary>
      /// Initializes a new instance of the DefaultTimeSampler class using day
      /// as time unit, 1 as the number of time unit for the steps other which
      /// to increase the date and using ReferenceDate at 01/01/2000 as
      /// a starting point for the periods of time.
      /// </summary>
      /// <param name="startTime">The start time of the time sample.</param>
      /// <param name="endTime">The end time of the time sample.</param>
      public DefaultTimeSampler(DateTime startTime, DateTime endTime)
         : this(startTime, endTime, TimeUnit.Day)
      {
      }

      /// <summary>
      /// Initializes a new instance of the DefaultTimeSampler class using 1 as
      /// the number of time unit for the steps other which to increase the date
      /// and using ReferenceDate at 01/01/2000 as a starting point for the
      /// periods of time.
      /// </summary>
      /// <param name="startTime">The start time of the time sample.</param>
      /// <param name="endTime">The end time of the time sample.</param>
      /// <param name="timeUnit">The time interval unit given by one step.</param>
      public DefaultTimeSampler(DateTime startTime, DateTime endTime,
         TimeUnit timeUnit)
         : this(startTime, endTime, timeUnit, 1)
      {
      }

      /// <summary>
      /// Initializes a new instance of the DefaultTimeSampler class with the
      /// given time unit and number of steps, using ReferenceDate at
      /// 01/01/2000 as a starting point for the periods of time.
      /// </summary>
      /// <param name="startTime">The start time of the time sample.</param>
      /// <param name="endTime">The end time of the time sample.</param>
      /// <param name="timeUnit">The time interval unit given by one step.</param>
      /// <param name="steps">The number of steps other which the date will
      /// increase.</param>
      public DefaultTimeSampler(DateTime startTime, DateTime endTime,
         TimeUnit timeUnit, int steps)
         : base(startTime, endTime)
      {
         // Range data lives in the TimeRange base class; iteration is passed on to this inner
         // iterator, whose changes are raised again as this sampler's own event.
         _timeIterator = new DefaultTimeIterator(timeUnit, steps);
         _timeIterator.TimeIteratorChanged += new EventHandler(TimeIteratorHasChanged);
      }

      /// <summary>
      /// Initializes a new instance of the DefaultTimeSampler class with the
      /// given step duration and number of steps, using ReferenceDate at
      /// 01/01/2000 as a starting point for the periods of time.
      /// </summary>
      /// <param name="startTime">The start time of the time sample.</param>
      /// <param name="endTime">The end time of the time sample.</param>
      /// <param name="duration">The duration of a step.</param>
      /// <param name="steps">The number of steps other which the date will
      /// increase.</param>
      public DefaultTimeSampler(DateTime startTime, DateTime endTime,
         TimeSpan duration, int steps)
         : base(startTime, endTime)
      {
         _timeIterator = new DefaultTimeIterator(duration, steps);
         _timeIterator.TimeIteratorChanged += new EventHandler(TimeIteratorHasChanged);
      }

      /// <summary>
      /// Gets or sets the beginning of the index that is used to clear the
      /// periods of time.
      /// </summary>
      public DateTime ReferenceDate
      {
         get { return _timeIterator.ReferenceDate; }
         set { _timeIterator.ReferenceDate = value; }
      }

      /// <summary>
      /// Gets or sets the time line used to transform the time reality
      /// into a timeline view.
      /// </summary>
      public ITimeLine TimeLine
      {
         get { return _timeIterator.TimeLine; }
         set { _timeIterator.TimeLine = value; }
      }

      /// <summary>
      /// Gets or sets the unit of time.
      /// </summary>
      public TimeSpan UnitDuration
      {
         get { return _timeIterator.UnitDuration; }
         set { _timeIterator.UnitDuration = value; }
      }

      /// <summary>
      /// Gets or sets the units used to compute time.
      /// </summary>
      public TimeUnit TimeUnit
      {
         get { return _timeIterator.TimeUnit; }
         set { _timeIterator.TimeUnit = value; }
      }

      /// <summary>
      /// Gets or sets a value indicating the number of steps
      /// to undertake to iterate.
      /// </summary>
      public int Steps
      {
         get { return _timeIterator.Steps; }
         set
         {
            _timeIterator.Steps = value;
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
         return _timeIterator.GetPreviousTime(time);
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
         return _timeIterator.GetNextTime(time);
      }
      /// <summary>
      /// Occurs when this time iterator is changed, either by itself,
      /// or indirectly through its TimeLine.
      /// </summary>
      public event EventHandler TimeIteratorChanged;

      /// <summary>
      /// Returns an enumerator on the time intervals in the sample.
      /// </summary>
      public IEnumerator GetEnumerator()
      {
         return new TimeSamplerEnumerator(this);
      }

      /// <summary>
      /// Releases the time line.
      /// </summary>
      public void Dispose()
      {
         _timeIterator.Dispose();
      }

      /// <summary>
      /// Raises the event again with this sampler as the sender, so listeners such as an enumerator
      /// see the sampler and not the inner iterator.
      /// </summary>
      private void TimeIteratorHasChanged(object sender, EventArgs e)
      {
         if (TimeIteratorChanged != null)
         {
            TimeIteratorChanged(this, e);
         }
      }
   }

   /// <summary>
   /// The enumerator used by the time sample.
   /// </summary>
   public class TimeSamplerEnumerator : IEnumerator, IDisposable
   {
      private ITimeSampler _timeSampler;
      private DateTime _time;
      private DateTime _endTime;
      private bool _started;
      private bool _finished;
      private bool _modifiedDuringEnumeration;

      /// <summary>
      /// Initializes a new instance of the TimeSamplerEnumerator class.
      /// </summary>
      /// <param name="timeSampler">The sampler</param>
      public TimeSamplerEnumerator(ITimeSampler timeSampler)
      {
         _timeSampler = timeSampler;
      }

      /// <summary>
      /// Gets the time sampler.
      /// </summary>
      public ITimeSampler TimeSampler
      {
         get { return _timeSampler; }
      }

      #region IEnumerator Members

      /// <summary>
      /// Gets the current time.
      /// </summary>
      public object Current
      {
         get
         {
            if (!_started)
            {
               throw new InvalidOperationException(
                  "TimeSamplerEnumerator not started !");
            }
            if (_finished)
            {
               throw new InvalidOperationException(
                  "TimeSamplerEnumerator is over !");
            }
            return _time;
         }
      }

      /// <summary>
      /// Advances to the next time.
      /// </summary>
      public bool MoveNext()
      {
         if (_finished)
         {
            throw new InvalidOperationException(
               "TimeSamplerEnumerator is over !");
         }
         if (!_started)
         {
            _started = true;
            // The end time is read once when enumeration starts; later changes are caught through
            // the TimeRangeChanged listener instead.
            _endTime = _timeSampler.EndTime;
            // The first point is the period boundary at or before StartTime; if it comes before
            // StartTime, enumeration starts at the next boundary so every point is inside the
            // range.
            _time = _timeSampler.GetPreviousTime(_timeSampler.StartTime);
            if (_time < _timeSampler.StartTime)
            {
               _time = _timeSampler.GetNextTime(_time);
            }
            // Listeners are added only after the first move, and they set a flag that makes the
            // next MoveNext throw if the sampler changed in the meantime.
            _timeSampler.TimeIteratorChanged += TimeIteratorChanged;
            _timeSampler.TimeRangeChanged += TimeRangeChanged;
         }
         else
         {
            if (_modifiedDuringEnumeration)
            {
               throw new InvalidOperationException(
                  "TimeSampler was modified during its enumeration !");
            }
            _time = _timeSampler.GetNextTime(_time);
         }
         // MaxValue also ends enumeration, so stepping that reaches the upper limit of DateTime
         // stops instead of looping; the listeners are removed once it finishes.
         if (_time > _endTime || _time == DateTime.MaxValue)
         {
            _finished = true;
            _timeSampler.TimeIteratorChanged -= TimeIteratorChanged;
            _timeSampler.TimeRangeChanged -= TimeRangeChanged;
            return false;
         }
         return true;
      }

      private void TimeIteratorChanged(object sender, EventArgs args)
      {
         _modifiedDuringEnumeration = true;
      }

      private void TimeRangeChanged(object sender, TimeRangeChangeEventArgs args)
      {
         _modifiedDuringEnumeration = true;
      }

      /// <summary>
      /// Sets the enumerator to its initial position.
      /// </summary>
      public void Reset()
      {
         if (_started)
         {
            _started = false;
            // Listeners are still attached only while started and not finished; a finished
            // enumerator removed them already.
            if (!_finished)
            {
               _timeSampler.TimeIteratorChanged -= TimeIteratorChanged;
               _timeSampler.TimeRangeChanged -= TimeRangeChanged;
            }
            else
            {
               _finished = false;
            }
            _modifiedDuringEnumeration = false;
         }
      }

      #endregion

      /// <summary>
      /// Disposes and clears the enumerator
      /// </summary>
      public void Dispose()
      {
         // Only an unfinished, started enumerator still holds listeners to remove.
         if (_started && !_finished)
         {
            _timeSampler.TimeIteratorChanged -= TimeIteratorChanged;
            _timeSampler.TimeRangeChanged -= TimeRangeChanged;
         }
         _timeSampler = null;
      }
   }


}
