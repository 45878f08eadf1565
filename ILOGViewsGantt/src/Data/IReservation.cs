namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// The use of a resource by an activity.
    /// </summary>
    public interface IReservation
    {
        /// <summary>The model the reservation belongs to.</summary>
        IGanttModel GanttModel { get; }

        /// <summary>Indicates if the reservation has been added to its model.</summary>
        bool IsInModel { get; }

        /// <summary>The activity that uses the resource.</summary>
        IActivity Activity { get; }

        /// <summary>The reserved resource.</summary>
        IResource Resource { get; set; }

        /// <summary>The quantity of the resource used.</summary>
        float Units { get; set; }

        /// <summary>Additional information.</summary>
        string Info { get; set; }
    }
}
