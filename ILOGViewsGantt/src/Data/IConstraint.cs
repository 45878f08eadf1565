namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// A dependency between two activities of a gantt model.
    /// </summary>
    public interface IConstraint
    {
        /// <summary>The model the constraint belongs to.</summary>
        IGanttModel GanttModel { get; }

        /// <summary>Indicates if the constraint has been added to its model.</summary>
        bool IsInModel { get; }

        /// <summary>The source activity.</summary>
        IActivity FromActivity { get; }

        /// <summary>The target activity.</summary>
        IActivity ToActivity { get; }

        /// <summary>The type of dependency.</summary>
        ConstraintType Type { get; set; }

        /// <summary>Additional information.</summary>
        string Info { get; set; }
    }
}
