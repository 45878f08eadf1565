namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// A hierarchical data source for a <see cref="TreeTable"/>. The null node stands for the
    /// invisible root whose children are the top-level nodes.
    /// </summary>
    public interface ITreeModel
    {
        /// <summary>Gets the child of <paramref name="node"/> at <paramref name="index"/>.</summary>
        object GetChild(object node, int index);

        /// <summary>Gets the number of children of <paramref name="node"/>.</summary>
        int GetChildCount(object node);

        /// <summary>Indicates whether <paramref name="node"/> has no children.</summary>
        bool IsLeaf(object node);

        /// <summary>Gets the index of <paramref name="child"/> in <paramref name="node"/>, or -1.</summary>
        int GetIndexOfChild(object node, object child);

        /// <summary>Gets the parent of <paramref name="node"/>; null for a top-level node.</summary>
        object GetParent(object node);

        /// <summary>Indicates whether <paramref name="node"/> belongs to this model.</summary>
        bool Contains(object node);

        /// <summary>Occurs when nodes are added, removed, moved or changed.</summary>
        event TreeModelChangeEventHandler TreeModelChanged;
    }
}
