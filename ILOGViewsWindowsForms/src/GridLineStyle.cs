namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// The style of the grid lines drawn between rows and columns.
    /// </summary>
    public enum GridLineStyle
    {
        /// <summary>No grid lines.</summary>
        None,
        /// <summary>Solid lines.</summary>
        Solid,
        /// <summary>Dashed lines.</summary>
        Dash,
        /// <summary>Dotted lines.</summary>
        Dot,
        /// <summary>Dash-dot lines.</summary>
        DashDot,
        /// <summary>Dash-dot-dot lines.</summary>
        DashDotDot,
        /// <summary>The style is chosen by the control that draws the lines.</summary>
        Auto,
        /// <summary>Other spelling of <see cref="Dash"/>.</summary>
        Dashed = Dash,
        /// <summary>Other spelling of <see cref="Dash"/>.</summary>
        Dashes = Dash,
        /// <summary>Other spelling of <see cref="Dot"/>.</summary>
        Dotted = Dot
    }
}
