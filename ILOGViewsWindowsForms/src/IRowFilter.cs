using System;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// Chooses the rows a <see cref="TreeModelView"/> shows.
    /// </summary>
    public interface IRowFilter
    {
        /// <summary>
        /// Indicates whether <paramref name="node"/> is shown. A refused node is still shown when
        /// one of its descendants is accepted, so that the descendant keeps its place.
        /// </summary>
        bool Accept(object node);

        /// <summary>Occurs when the filter changes; the view then filters again.</summary>
        event EventHandler FilterChanged;
    }

    /// <summary>
    /// Gathers the top-level rows of a <see cref="TreeModelView"/> under group rows.
    /// </summary>
    public interface IRowGroup
    {
        /// <summary>
        /// Gets the key of the group of a top-level node; null leaves the node outside any group.
        /// </summary>
        object GetGroupKey(object node);

        /// <summary>Occurs when the grouping changes; the view then groups again.</summary>
        event EventHandler GroupChanged;
    }
}
