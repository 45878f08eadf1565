using System.Collections;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// A gantt model: activities, resources, the constraints between activities and the
    /// reservations of resources by activities, with the events that report their changes.
    /// </summary>
    public interface IGanttModel
    {
        event ActivitiesChangeEventHandler ActivitiesChanging;
        event ActivitiesChangeEventHandler ActivitiesChanged;
        event ResourcesChangeEventHandler ResourcesChanging;
        event ResourcesChangeEventHandler ResourcesChanged;
        event ConstraintsChangeEventHandler ConstraintsChanging;
        event ConstraintsChangeEventHandler ConstraintsChanged;
        event ReservationsChangeEventHandler ReservationsChanging;
        event ReservationsChangeEventHandler ReservationsChanged;

        /// <summary>The top-level activities.</summary>
        IActivityCollection Activities { get; }

        /// <summary>The top-level resources.</summary>
        IResourceCollection Resources { get; }

        /// <summary>The constraints between activities.</summary>
        IConstraintCollection Constraints { get; }

        /// <summary>The reservations of resources by activities.</summary>
        IReservationCollection Reservations { get; }

        IActivity NewActivity();
        IResource NewResource();
        IConstraint NewConstraint(IActivity fromActivity, IActivity toActivity, ConstraintType type);
        IReservation NewReservation(IActivity activity, IResource resource);

        IActivity FindActivity(string id);
        IResource FindResource(string id);
        IConstraint FindConstraint(string fromActivityID, string toActivityID);
        IReservation FindReservation(string activityID, string resourceID);

        void MoveActivity(IActivity activity, IActivity parent, int index);
        void MoveResource(IResource resource, IResource parent, int index);

        void BeginUpdate();
        void EndUpdate();
        bool IsUpdating { get; }
    }
}
