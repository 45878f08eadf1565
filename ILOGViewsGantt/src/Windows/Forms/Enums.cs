namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>The height of an activity bar in its row.</summary>
    public enum BarSize
    {
        /// <summary>No bar is drawn.</summary>
        None,
        /// <summary>The whole height of the bar area.</summary>
        Normal,
        /// <summary>The upper half.</summary>
        HalfUp,
        /// <summary>The lower half.</summary>
        HalfDown,
        /// <summary>The middle half.</summary>
        HalfCenter,
        /// <summary>The upper third.</summary>
        ThirdUp,
        /// <summary>The lower third.</summary>
        ThirdDown,
        /// <summary>The middle third.</summary>
        ThirdCenter,
    }

    /// <summary>How an activity bar is filled.</summary>
    public enum ActivityBarFillStyle
    {
        HorizontalGradient,
        VerticalGradient,
        VerticalReliefGradient,
        Hatch,
    }

    /// <summary>How a calendar view bar is filled.</summary>
    public enum CalendarBarFillStyle
    {
        Solid,
        Hatch,
    }

    /// <summary>How the activities of a row of a schedule are laid out.</summary>
    public enum ActivityLayoutStyle
    {
        /// <summary>All the activities of a row on one line.</summary>
        Simple,
        /// <summary>Overlapping activities on separate lines.</summary>
        Pretty,
    }

    /// <summary>How the links of the constraints are drawn.</summary>
    public enum ConstraintLinkStyle
    {
        None,
        /// <summary>A straight line.</summary>
        Direct,
        /// <summary>Horizontal and vertical segments.</summary>
        Horizontal,
    }

    /// <summary>What the selection of a calendar viewer holds.</summary>
    public enum SelectionType
    {
        None,
        DayOfWeek,
        Period,
    }

    /// <summary>How the rows of a time scale are chosen.</summary>
    public enum TimeScaleRowPolicy
    {
        /// <summary>The rows are set by the application.</summary>
        Manual,
        /// <summary>One row, chosen from the zoom.</summary>
        OneRow,
        /// <summary>Two rows, chosen from the zoom.</summary>
        TwoRows,
    }
}
