namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// When a scroll bar of a control is shown.
    /// </summary>
    public enum ScrollBarVisibility
    {
        /// <summary>Shown only when the content does not fit.</summary>
        AsNeeded,
        /// <summary>Always shown.</summary>
        Visible,
        /// <summary>Never shown.</summary>
        Hidden,
        /// <summary>Other spelling of <see cref="AsNeeded"/>.</summary>
        Auto = AsNeeded,
        /// <summary>Other spelling of <see cref="AsNeeded"/>.</summary>
        VisibleAtEnd = AsNeeded,
        /// <summary>Other spelling of <see cref="AsNeeded"/>.</summary>
        Vertical = AsNeeded,
        /// <summary>Other spelling of <see cref="Hidden"/>.</summary>
        None = Hidden,
        /// <summary>Other spelling of <see cref="Hidden"/>.</summary>
        Never = Hidden
    }
}
