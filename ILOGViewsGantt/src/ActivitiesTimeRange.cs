using System;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt {

  /// <summary>
  /// A time range encompassing all activities.
  /// </summary>
  public class ActivitiesTimeRange : GanttTimeRange {

    /// <summary>
    /// Constructs an empty ActivitiesTimeRange.
    /// </summary>
    public ActivitiesTimeRange() {
    }

    /// <summary>
    /// Constructs an ActivitiesTimeRange clipped on a Gantt data model.
    /// </summary>
    /// <param name="model">A Gantt data model.</param>
    public ActivitiesTimeRange(IGanttModel model)
      : base(model) {
    }

    /// <summary>
    /// Called after the Gantt data model has changed.
    /// </summary>
    protected override void OnGanttModelChanged() {
      // Subscribing only after the base has switched models keeps the range listening to the
      // current model and no other.
      if (GanttModel != null) {
        GanttModel.ActivitiesChanged +=
	  new ActivitiesChangeEventHandler(ActivitiesChanged);
      }
      // A new model (or none) invalidates the old bounds, so they are rebuilt from scratch; with
      // no model the range becomes empty.
      ComputeTimeInterval();
    }

    /// <summary>
    /// Called when the Gantt data model is about to change.
    /// </summary>
    protected override void OnGanttModelChanging() {
      // Runs before the model is replaced, so this detaches from the old model and it stops
      // driving this range.
      if (GanttModel != null) {
        GanttModel.ActivitiesChanged -=
	  new ActivitiesChangeEventHandler(ActivitiesChanged);
      }
    }

    // Compute time according to the interval
    private void ComputeTimeInterval(DateTimeInterval interval) {
      // Union only grows the range, so this path suits inserts and extensions, never shrinking.
      interval.Union(RealBounds);
      SetTimeInterval(interval, false);
    }

    // Compute the right interval
    private void ComputeTimeInterval() {
      // Now recompute from scratch ...
      DateTimeInterval interval = GanttModel == null ? DateTimeInterval.Empty :
	GanttModelUtil.ComputeActivityCollectionInterval(GanttModel.Activities);
      SetTimeInterval(interval, false);
    }

    // Callback for the activities collection changed event
    private void ActivitiesChanged(
      object sender,
      ActivitiesChangeEventArgs e) {
      // With no current bounds there is nothing to extend, so any change triggers a full
      // recompute.
      if (EmptyInterval) {
        ComputeTimeInterval();
        return;
      }
      if (e.Action == ActivitiesAction.Insert) {
        if (e.Children.Length != 0) { 
	  // An insert can only widen the span, so the merged interval of the new children is added to
	  // the current bounds.
	  ComputeTimeInterval(GanttModelUtil.MergeActivityIntervals(e.Children));
        }
      } else if (e.Action == ActivitiesAction.Delete) {
        if (e.Children.Length != 0) { 
	  DateTimeInterval removed = GanttModelUtil.MergeActivityIntervals(e.Children);
	  DateTimeInterval bounds = RealBounds;
	  // A removal only matters when it touched an edge. For example, with bounds 1..10, deleting
	  // 3..5 changes nothing, but deleting 1..4 forces a rescan to find the new start.
	  if (bounds.Start == removed.Start ||
	    bounds.End == removed.End) {
            ComputeTimeInterval();
          }
        }
      } else if (e.Action == ActivitiesAction.PropertyChange) {
	if (e.TimeEvent) {
	  DateTimeInterval modifiedInterval = e.Activity.TimeInterval;
	  // Compute the previous time interval of the changed object ...
	  DateTimeInterval oldInterval;
	  int type;
	  // A duration change keeps the start, so the old interval is rebuilt from the current start
	  // and the old duration.
	  if (e.Property == "Duration") {
            oldInterval = new DateTimeInterval(e.Activity.StartTime, (TimeSpan)e.OldValue);
	    type = 0;
	  } else if (e.Property == "TimeInterval") {
	    oldInterval = (DateTimeInterval)e.OldValue;
	    type = 1;
	  } else {
	    // Any other time property gives no old interval to compare against, so a full recompute is
	    // forced.
	    type = -1;
	    oldInterval = DateTimeInterval.Empty;
	  }

	  bool partialUpdateOnly = false;
	  bool requestCompleteUpdate = (type == -1);
	  // The start is only checked when the whole interval moved (type 1), because a duration
	  // change leaves the start in place.
	  if (!requestCompleteUpdate && type == 1) {
	    if (modifiedInterval.Start > oldInterval.Start) {
	      // When the start moves later, the bounds shrink only if this activity held the earliest
	      // start.
	      requestCompleteUpdate = (oldInterval.Start == RealBounds.Start);
	    } else if (modifiedInterval.Start < RealBounds.Start) {
	      partialUpdateOnly = true;
	    }
	  }
	  if (!requestCompleteUpdate) {
	    // When the end moves earlier, the bounds shrink only if this activity held the latest end.
	    // When it moves past the bounds, extending them is enough.
	    if (modifiedInterval.End < oldInterval.End) {
	      requestCompleteUpdate = (oldInterval.End == RealBounds.End);
	    } else if (modifiedInterval.End > RealBounds.End) {
	      partialUpdateOnly = true;
	    }
	  }
	  if (requestCompleteUpdate) {
	    ComputeTimeInterval();
	  } else if (partialUpdateOnly) {
	    ComputeTimeInterval(modifiedInterval);
	  }
        }
      } else {
        // Any other action, such as a reset, cannot be applied incrementally.
        ComputeTimeInterval();
      }
    }
  }
}
