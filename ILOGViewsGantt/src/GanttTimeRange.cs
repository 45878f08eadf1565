using System;
using System.ComponentModel;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt
{
   /// <summary>
   /// Defines the span of time where a Gantt model lies.
   /// </summary>
   public abstract class GanttTimeRange : TimeRange
   {
      private IGanttModel _model;

      /// <summary>
      /// Builds a GanttTimeRange.
      /// </summary>
      protected GanttTimeRange()
         : this(null)
      {
      }

      /// <summary>
      /// Builds a GanttTimeRange listening to the model passed as parameter.
      /// </summary>
      /// <param name="model">The Gantt model.</param>
      protected GanttTimeRange(IGanttModel model)
      {
         // The range starts empty, with the end equal to the start, until a model provides bounds.
         EndTime = StartTime;
         GanttModel = model;
      }

      private bool _emptyInterval = true;
      private DateTimeInterval _ganttBounds = DateTimeInterval.Empty;
      private TimeSpan _margin = TimeSpan.Zero;

      /// <summary>
      /// Gets and sets the Gantt model to listen to and get information from.
      /// </summary>
      [Description("The Gantt model to listen to."),
      RefreshProperties(RefreshProperties.All),
      DefaultValue(null)]
      public IGanttModel GanttModel
      {
         get { return _model; }
         set
         {
            if (_model != value)
            {
               OnGanttModelChanging();
               _model = value;
               OnGanttModelChanged();
            }
         }
      }

      /// <summary>
      /// Gets and sets the start time of a Gantt model.
      /// </summary>
      [DesignerSerializationVisibility(
         DesignerSerializationVisibility.Hidden),
      Browsable(false),
      RefreshProperties(RefreshProperties.All)]
      public new DateTime StartTime
      {
         get { return base.StartTime; }
         set { base.StartTime = value; }
      }

      /// <summary>
      /// Gets and sets the end date and time of a Gantt model.
      /// </summary>
      [DesignerSerializationVisibility(
         DesignerSerializationVisibility.Hidden),
      Browsable(false),
      RefreshProperties(RefreshProperties.All)]
      public new DateTime EndTime
      {
         get { return base.EndTime; }
         set { base.EndTime = value; }
      }

      /// <summary>
      /// Gets and sets the margin that will be added to the bounds of the
      /// Gantt model when navigating to the start or end.
      /// This can be a duration of 0, but not a negative one.
      /// </summary>
      [DefaultValue(typeof(TimeSpan), "0"),
      Category("Time"),
      Description("The margin that will be added to the bounds of the Gantt model."),
      RefreshProperties(RefreshProperties.All)]
      public TimeSpan TimeMargin
      {
         get { return _margin; }
         set
         {
            // A negative margin is ignored without an error; a valid one re-applies the stored
            // bounds with force, so the padded range is recomputed.
            if (value.Ticks >= 0)
            {
               _margin = value;
               SetTimeInterval(_ganttBounds, true);
            }
         }
      }

      /// <summary>
      /// Gets the real bounds of a Gantt model.
      /// </summary>
      public DateTimeInterval RealBounds
      {
         get { return _ganttBounds; }
      }

      /// <summary>
      /// Gets a value indicating if the Gantt model is in zero-length interval.
      /// </summary>
      internal bool EmptyInterval
      {
         get { return _emptyInterval; }
      }

      /// <summary>
      /// The raw bounds are kept in _ganttBounds; the published TimeInterval is those bounds padded
      /// by the margin on both sides. For example, 10 to 20 January with a one-day margin gives 9
      /// to 21 January.
      /// </summary>
      internal void SetTimeInterval(
         DateTimeInterval interval, bool force)
      {
         // force makes the interval be recomputed even when the bounds are the same, as needed
         // after the margin changes.
         if (_ganttBounds != interval || force)
         {
            _ganttBounds = interval;
            _emptyInterval = _ganttBounds.Duration <= TimeSpan.Zero;
            try
            {
               // If padding would go past the DateTime limits, the unpadded interval is kept.
               try
               {
                  interval.SetInterval(
                     interval.Start - _margin,
                     interval.Duration + _margin + _margin);
               }
               catch (Exception)
               {
                  // the duration could overflow
               }
            }
            finally
            {
               // A zero-length interval collapses to the current start rather than moving the
               // range to the model's point; this runs in finally so the interval is applied even
               // if padding fails.
               TimeInterval = (interval.Duration == TimeSpan.Zero) ?
                  new DateTimeInterval(TimeInterval.Start, TimeInterval.Start) :
                  interval;
            }
         }
      }

      /// <summary>
      /// Occurs when the model has changed.
      /// Overrides this method to add behavior for your subclasses.
      /// </summary>
      protected virtual void OnGanttModelChanged()
      {
      }

      /// <summary>
      /// Occurs before the model changes.
      /// Overrides this method to add behavior for your subclasses.
      /// </summary>
      protected virtual void OnGanttModelChanging()
      {
      }
   }
}
