namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// Helpers that walk an <see cref="ITreeModel"/>.
    /// </summary>
    public sealed class TreeModelUtil
    {
        TreeModelUtil()
        {
        }

        /// <summary>
        /// Gets the depth of a node: 0 for a top-level node.
        /// </summary>
        public static int GetDepth(ITreeModel model, object node)
        {
            int depth = 0;
            object parent = model.GetParent(node);
            while (parent != null)
            {
                depth++;
                parent = model.GetParent(parent);
            }
            return depth;
        }

        /// <summary>
        /// Gets the first child of a node (null: of the root), or null.
        /// </summary>
        public static object GetFirstChild(ITreeModel model, object node)
        {
            return model.GetChildCount(node) == 0 ? null : model.GetChild(node, 0);
        }

        /// <summary>
        /// Gets the last child of a node (null: of the root), or null.
        /// </summary>
        public static object GetLastChild(ITreeModel model, object node)
        {
            int count = model.GetChildCount(node);
            return count == 0 ? null : model.GetChild(node, count - 1);
        }
    }
}
