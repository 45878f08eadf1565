using System;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt {

  /// <summary>
  /// A time range encompassing all reservations.
  /// </summary>
  public class ReservationsTimeRange : GanttTimeRange {

    /// <summary>
    /// Constructs an empty ReservationsTimeRange.
    /// </summary>
    public ReservationsTimeRange() {
    }

    /// <summary>
    /// Constructs a ReservationsTimeRange for the specified Gantt data model.
    /// </summary>
    /// <param name="model">A Gantt data model.</param>
    public ReservationsTimeRange(IGanttModel model)
      : base(model) {
    }

    /// <summary>
    /// Called after the Gantt data model has changed.
    /// </summary>
    protected override void OnGanttModelChanged() {
      // Both events are needed: reservation events cover insert and delete, while activity events
      // cover time shifts of activities that are already reserved.
      if (GanttModel != null) {
        GanttModel.ActivitiesChanged += new ActivitiesChangeEventHandler(ActivitiesChanged);
        GanttModel.ReservationsChanged +=
	  new ReservationsChangeEventHandler(ReservationsChanged);
      }
      // A new model (or none) invalidates the old bounds, so they are rebuilt from scratch; with
      // no model the range becomes empty.
      ComputeTimeInterval();
    }

    /// <summary>
    /// Called when the Gantt data model is about to change.
    /// </summary>
    protected override void OnGanttModelChanging() {
      // Runs before the model is replaced and detaches both handlers from the old model.
      if (GanttModel != null) {
        GanttModel.ActivitiesChanged -= new ActivitiesChangeEventHandler(
          ActivitiesChanged);
        GanttModel.ReservationsChanged -=
	  new ReservationsChangeEventHandler(ReservationsChanged);
      }
    }

    // Compute time according to the interval
    private void ComputeTimeInterval(DateTimeInterval interval) {
      // Union only grows the range, so this path is used only for widening.
      interval.Union(RealBounds);
      SetTimeInterval(interval, false);
    }

    // Compute the right interval
    private void ComputeTimeInterval() {
      // Now recompute from scratch ...
      DateTimeInterval interval = GanttModel == null ? DateTimeInterval.Empty :
	GanttModelUtil.MergeReservationIntervals(GanttModel.Reservations);
      SetTimeInterval(interval, false);
    }

    /// <summary>
    /// True when at least one reservation has a resource. Only such activities contribute to the
    /// reservation bounds.
    /// </summary>
    private static bool HasAValidReservation(IActivity activity) {
      System.Collections.ICollection reservationCollection = activity.Reservations;
      foreach (IReservation reservation in reservationCollection) {
        if (reservation.Resource != null) {
	  return true;
        }
      }
      return false;
    }

    // Callback for the activities collection changed event
    private void ActivitiesChanged(
      object sender,
      ActivitiesChangeEventArgs e) {
      // Activity time changes matter here only for activities that hold a reservation with a
      // resource; others leave the range as it is.
      if (e.TimeEvent && e.Action == ActivitiesAction.PropertyChange &&
          HasAValidReservation(e.Activity)) {
	DateTimeInterval modifiedInterval = e.Activity.TimeInterval;
	// Compute the previous time interval of the changed object ...
	DateTimeInterval oldInterval;
	int type;
	// A duration change keeps the start, so the old interval is rebuilt from the current start and
	// the old duration.
	if (e.Property == "Duration") {
          oldInterval = new DateTimeInterval(e.Activity.StartTime, (TimeSpan)e.OldValue);
	  type = 0;
	} else if (e.Property == "TimeInterval") {
	  oldInterval = (DateTimeInterval)e.OldValue;
	  type = 1;
	} else {
	  // An unknown time property leaves no old interval to compare with, so a full recompute is
	  // forced.
	  type = -1;
	  oldInterval = DateTimeInterval.Empty;
	}

	bool partialUpdateOnly = false;
	bool requestCompleteUpdate = (type == -1);
	// The start is compared only for whole-interval moves (type 1).
	if (!requestCompleteUpdate && type == 1) {
	  if (modifiedInterval.Start > oldInterval.Start) {
	    // Moving the start later shrinks the range only if this activity set the earliest start.
	    requestCompleteUpdate = (oldInterval.Start == RealBounds.Start);
	  } else if (modifiedInterval.Start < RealBounds.Start) {
	    partialUpdateOnly = true;
	  }
	}
	if (!requestCompleteUpdate) {
	  // Moving the end earlier shrinks the range only if this activity set the latest end.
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
    }

    // Callback for the reservations changed event
    private void ReservationsChanged(
      object sender,
      ReservationsChangeEventArgs e) {
      // With no current bounds there is nothing to extend, so a full recompute is done.
      if (EmptyInterval) {
        ComputeTimeInterval();
        return;
      }
      if (e.Action == ReservationsAction.ChildInsert) {
        if (e.Reservations.Length != 0) {
	  ComputeTimeInterval(GanttModelUtil.MergeReservationIntervals(e.Reservations));
        }
      } else if (e.Action == ReservationsAction.Delete) {
        if (e.Reservations.Length != 0) { 
          DateTimeInterval removed = GanttModelUtil.MergeReservationIntervals(e.Reservations);
          DateTimeInterval bounds = RealBounds;
	  // Recompute only when the removed span touched an edge of the bounds. Interior removals
	  // cannot change them.
	  if (bounds.Start == removed.Start ||
	    bounds.End == removed.End) {
	    ComputeTimeInterval();
	  }
        }
      } else if (e.Action == ReservationsAction.PropertyChange) {
      } else {
        // Any other action cannot be applied incrementally, so the bounds are rebuilt.
        ComputeTimeInterval();
      }
    }
  }
}
