using System;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt {

  /// <summary>
  /// A <see cref="GanttTimeRange"/> that clips time according to a resource.
  /// </summary>
  /// <remarks>
  /// When a resource is assigned, the clipping interval
  /// encompasses all reservations of all activities for that resource.
  /// The default resource is null, meaning that the time range is unclipped.
  /// </remarks>
  public class ResourceTimeRange : GanttTimeRange {

    private IResource resource;
    /// <summary>
    /// Set only while Resource switches the model. It tells OnGanttModelChanging that the change
    /// came from Resource.
    /// </summary>
    private bool resourceChanging;

    /// <summary>
    /// Constructs an empty ResourceTimeRange.
    /// </summary>
    public ResourceTimeRange() {
    }

    /// <summary>
    /// Constructs a ResourceTimeRange for the specified resource.
    /// </summary>
    /// <param name="resource">A resource.</param>
    public ResourceTimeRange(IResource resource)
      : base((IGanttModel)null) {
        // The model is taken from the resource, so the base starts with none and the Resource
        // setter attaches it.
        Resource = resource;
    }

    /// <summary>
    /// The resource whose reservations define the range of this time range.
    /// </summary>
    public IResource Resource {
      get {
	return resource;
      }
      set {
	// The field must be set before GanttModel changes, because OnGanttModelChanged recomputes from
	// Resource.
	this.resource = value;
        IGanttModel model = resource == null ? null : resource.GanttModel;
        // When the model stays the same, no model-change callback runs, so the recompute is done
        // here.
        if (model != GanttModel) {
	  // Any exception from the GanttModel setter leaves this flag set to true.
	  resourceChanging = true;
          GanttModel = model;
	  resourceChanging = false;
	} else {
	  ComputeTimeInterval();
        }
      }
    }

    /// <summary>
    /// Called after the Gantt data model has changed.
    /// </summary>
    protected override void OnGanttModelChanged() {
      if (GanttModel != null) {
        GanttModel.ActivitiesChanged +=
	  new ActivitiesChangeEventHandler(ActivitiesChanged);
        GanttModel.ReservationsChanged +=
	  new ReservationsChangeEventHandler(ReservationsChanged);
      }
      ComputeTimeInterval();
    }

    /// <summary>
    /// Called when the Gantt data model is about to change.
    /// </summary>
    protected override void OnGanttModelChanging() {
      // The model must follow the resource. Setting GanttModel directly throws; only the Resource
      // setter may change it.
      if (!resourceChanging) {
        throw new InvalidOperationException(
	  "Cannot change the GanttModel property of a ResourceTimeRange !");
      }
      // Detaches both handlers from the old model before the new one is attached.
      if (GanttModel != null) {
        GanttModel.ActivitiesChanged -=
	  new ActivitiesChangeEventHandler(ActivitiesChanged);
        GanttModel.ReservationsChanged -=
	  new ReservationsChangeEventHandler(ReservationsChanged);
      }
    }

    // Compute the time according to the interval
    private void ComputeTimeInterval(DateTimeInterval interval) {
      // Union only grows the range, so this path is used only for widening.
      interval.Union(RealBounds);
      SetTimeInterval(interval, false);
    }

    // Compute the right interval
    private void ComputeTimeInterval() {
      // Now recompute from scratch ...
      DateTimeInterval interval = Resource == null ?
	DateTimeInterval.Empty :
	GanttModelUtil.MergeResourceIntervals(Resource);
      // A null resource gives an empty interval, which means the range is unclipped.
      SetTimeInterval(interval, false);
    }

    /// <summary>
    /// True when the activity has a reservation on this range's resource. Unlike the reservations
    /// range, a null Resource matches reservations that have no resource.
    /// </summary>
    private bool HasAValidReservation(IActivity activity) {
      System.Collections.ICollection reservationCollection = activity.Reservations;
      foreach (IReservation reservation in reservationCollection) {
        if (reservation.Resource == Resource) {
	  return true;
        }
      }
      return false;
    }

    // Callback for the activities collection changed event
    private void ActivitiesChanged(
      object sender,
      ActivitiesChangeEventArgs e) {
      // Only time changes to activities booked on this resource can move the range.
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
	if (!requestCompleteUpdate && type == 1) {
	  if (modifiedInterval.Start > oldInterval.Start) {
	    // Moving the start later shrinks the range only if this activity set the earliest start.
	    requestCompleteUpdate = (oldInterval.Start == RealBounds.Start);
	  } else if (modifiedInterval.Start < RealBounds.Start) {
	    partialUpdateOnly = true;
	  }
	}
	if (!requestCompleteUpdate) {
	  if (modifiedInterval.End < oldInterval.End) {
	    // Moving the end earlier shrinks the range only if this activity set the latest end.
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
        // Only reservations on this range's resource are kept. If none remain, the insert is
        // ignored.
        IReservation[] resources = GanttModelUtil.GetReservations(e.Reservations, Resource);
	if (resources.Length != 0) {
	  ComputeTimeInterval(GanttModelUtil.MergeReservationIntervals(resources));
	}
      } else if (e.Action == ReservationsAction.Delete) {
        // Reservations on other resources cannot affect this range, so they are filtered out
        // first.
        IReservation[] resources = GanttModelUtil.GetReservations(e.Reservations, Resource);
	if (resources.Length != 0) {
	  DateTimeInterval removed = GanttModelUtil.MergeReservationIntervals(resources);
	  DateTimeInterval bounds = RealBounds;
	  // Recompute only when the removed span touched an edge of the bounds.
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
