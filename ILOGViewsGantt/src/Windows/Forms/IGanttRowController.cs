using System;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// Controls the rows of a gantt view: the rows of a table whose nodes are the items of a
    /// gantt model.
    /// </summary>
    public interface IGanttRowController : IRowController
    {
        /// <summary>Occurs before the model shown changes.</summary>
        event EventHandler GanttModelChanging;

        /// <summary>Occurs when the model shown has changed.</summary>
        event EventHandler GanttModelChanged;

        /// <summary>The model shown.</summary>
        IGanttModel GanttModel { get; }
    }

    /// <summary>Controls rows that show activities.</summary>
    public interface IActivityRowController : IGanttRowController
    {
        /// <summary>The activity of a row.</summary>
        IActivity GetActivityAt(int rowIndex);

        /// <summary>The activities of the selected rows.</summary>
        IActivity[] GetSelectedActivities();
    }

    /// <summary>Controls rows that show resources.</summary>
    public interface IResourceRowController : IGanttRowController
    {
        /// <summary>The resource of a row.</summary>
        IResource GetResourceAt(int rowIndex);

        /// <summary>The resources of the selected rows.</summary>
        IResource[] GetSelectedResources();
    }

    /// <summary>Controls rows that show reservations.</summary>
    public interface IReservationRowController : IGanttRowController
    {
        /// <summary>The reservation of a row.</summary>
        IReservation GetReservationAt(int rowIndex);
    }
}
