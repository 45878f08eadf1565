using System;
using System.Collections;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// An activity of a gantt model: a task with a time interval, nested activities, the
    /// reservations of the resources it uses and the constraints that link it to other activities.
    /// </summary>
    public interface IActivity
    {
        /// <summary>The model the activity belongs to.</summary>
        IGanttModel GanttModel { get; }

        /// <summary>Indicates if the activity has been added to its model.</summary>
        bool IsInModel { get; }

        /// <summary>The unique ID of the activity in its model.</summary>
        string ID { get; set; }

        /// <summary>A descriptive name.</summary>
        string Name { get; set; }

        /// <summary>Additional information.</summary>
        string Info { get; set; }

        /// <summary>Indicates a summary activity, whose interval is computed from its children.</summary>
        bool IsSummary { get; }

        /// <summary>Indicates a milestone activity.</summary>
        bool Milestone { get; set; }

        /// <summary>Indicates if the activity is in an adjusting mode.</summary>
        bool Adjusting { get; set; }

        /// <summary>The time interval of the activity.</summary>
        DateTimeInterval TimeInterval { get; set; }

        /// <summary>The start time of the activity.</summary>
        DateTime StartTime { get; set; }

        /// <summary>The end time of the activity.</summary>
        DateTime EndTime { get; set; }

        /// <summary>The duration of the activity.</summary>
        TimeSpan Duration { get; set; }

        /// <summary>The completed part of the work, from 0 to 1.</summary>
        float WorkComplete { get; set; }

        /// <summary>The parent activity, or null for a top-level activity.</summary>
        IActivity Parent { get; }

        /// <summary>The activities nested in this activity.</summary>
        IActivityCollection ChildActivities { get; }

        /// <summary>The reservations of the resources used by the activity.</summary>
        ICollection Reservations { get; }

        /// <summary>The constraints whose target is this activity.</summary>
        ICollection ToConstraints { get; }

        /// <summary>The constraints whose source is this activity.</summary>
        ICollection FromConstraints { get; }
    }
}
