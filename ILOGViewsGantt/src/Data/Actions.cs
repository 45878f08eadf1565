namespace ILOG.Views.Gantt.Data
{
    /// <summary>The kinds of change of the activities of a model.</summary>
    public enum ActivitiesAction
    {
        /// <summary>General change; the whole collection may have changed.</summary>
        Reset,
        /// <summary>A property of an activity changed.</summary>
        PropertyChange,
        /// <summary>Activities were inserted.</summary>
        Insert,
        /// <summary>Same as Insert.</summary>
        Add = Insert,
        /// <summary>Activities were removed.</summary>
        Delete,
        /// <summary>An activity was moved.</summary>
        Move,
    }

    /// <summary>The kinds of change of the resources of a model.</summary>
    public enum ResourcesAction
    {
        Reset,
        PropertyChange,
        Insert,
        Add = Insert,
        Delete,
        Move,
    }

    /// <summary>The kinds of change of the constraints of a model.</summary>
    public enum ConstraintsAction
    {
        Reset,
        PropertyChange,
        Insert,
        Add = Insert,
        Delete,
    }

    /// <summary>The kinds of change of the reservations of a model.</summary>
    public enum ReservationsAction
    {
        Reset,
        PropertyChange,
        /// <summary>Same as PropertyChange.</summary>
        Modifying = PropertyChange,
        Insert,
        Add = Insert,
        /// <summary>Same as Insert.</summary>
        ChildInsert = Insert,
        Delete,
    }
}
