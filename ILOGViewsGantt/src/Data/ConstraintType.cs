namespace ILOG.Views.Gantt.Data
{
    /// <summary>The types of dependency between two activities.</summary>
    public enum ConstraintType
    {
        /// <summary>The target starts after the source ends.</summary>
        EndToStart,
        /// <summary>The target starts after the source starts.</summary>
        StartToStart,
        /// <summary>The target ends after the source ends.</summary>
        EndToEnd,
        /// <summary>The target ends after the source starts.</summary>
        StartToEnd,
    }

    /// <summary>The date constraints of a scheduled activity.</summary>
    public enum ActivityConstraintType
    {
        /// <summary>No date constraint: same as AsSoonAsPossible. Declared first so that the
        /// value is named AsSoonAsPossible when written.</summary>
        None,
        AsSoonAsPossible = None,
        AsLateAsPossible,
        StartNoEarlierThan,
        StartNoLaterThan,
        FinishNoEarlierThan,
        FinishNoLaterThan,
        StartOn,
        FinishOn,
    }

    /// <summary>How the lag of a scheduling constraint is read.</summary>
    public enum LagFormat
    {
        /// <summary>Working time, in tenths of minutes.</summary>
        Duration,
        /// <summary>Elapsed time, in tenths of minutes.</summary>
        EllapsedDuration,
        /// <summary>A percentage of the working duration of the source activity.</summary>
        Percentage,
        /// <summary>A percentage of the duration of the source activity, in elapsed time.</summary>
        EllapsedPercentage,
    }

    /// <summary>The kinds of scheduling resource.</summary>
    public enum ResourceType
    {
        /// <summary>A resource whose calendar drives the work of its activities: same as Work.
        /// Declared first so that the value is named Work when written.</summary>
        Generic,
        /// <summary>A resource that does work.</summary>
        Work = Generic,
        /// <summary>A material resource; its calendar does not drive the work.</summary>
        Material,
    }
}
