namespace ILOG.Views.Gantt.Windows.Forms {
    using System;

    using ILOG.Views.Gantt.Data;

    // Provides data for the creation of a new activity over a time interval.
    public sealed class CreateActivityEventArgs : EventArgs {
        private IGanttModel model;
        /// <summary>
        /// This can be null when the new activity is not reserved on any resource.
        /// </summary>
        private IResource resource;
        private DateTimeInterval interval;

        // Initializes a new instance of the CreateActivityEventArgs class.
        internal CreateActivityEventArgs(IGanttModel model, DateTimeInterval interval, IResource resource) {
            this.model = model;
            this.interval = interval;
            this.resource = resource;
        }

        // Gets the gantt data model in which the activity is created.
        public IGanttModel GanttModel {
            get { return model; }
        }

        // Gets the resource the new activity is reserved on, or null.
        public IResource Resource {
            get { return resource; }
        }

        // Gets the time interval of the new activity.
        public DateTimeInterval TimeInterval {
            get { return interval; }
        }

        // Creates the activity over the time interval, and its reservation of the resource when
        // there is one. Used when no handler is attached to the CreateActivity event.
        public void DefaultCreateActivity() {
            IActivity activity = model.NewActivity();
            activity.TimeInterval = interval;
            model.Activities.Add(activity);
            if (resource != null) {
                model.Reservations.Add(model.NewReservation(activity, resource));
            }
        }
    }
}
