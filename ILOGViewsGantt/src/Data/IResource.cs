using System;
using System.Collections;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// A resource of a gantt model, reserved by activities.
    /// </summary>
    public interface IResource
    {
        /// <summary>The model the resource belongs to.</summary>
        IGanttModel GanttModel { get; }

        /// <summary>Indicates if the resource has been added to its model.</summary>
        bool IsInModel { get; }

        /// <summary>The unique ID of the resource in its model.</summary>
        string ID { get; set; }

        /// <summary>A descriptive name.</summary>
        string Name { get; set; }

        /// <summary>Additional information.</summary>
        string Info { get; set; }

        /// <summary>The maximum quantity of the resource.</summary>
        float MaxUnits { get; set; }

        /// <summary>The parent resource, or null for a top-level resource.</summary>
        IResource Parent { get; }

        /// <summary>The resources nested in this resource.</summary>
        IResourceCollection ChildResources { get; }

        /// <summary>The reservations of this resource.</summary>
        ICollection Reservations { get; }

        /// <summary>The reservations of this resource whose activity intersects an interval.</summary>
        ICollection GetReservations(DateTimeInterval interval);
    }
}
