using System.ComponentModel;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// Handles the NodeStateChanging and NodeStateChanged events of a <see cref="TreeTable"/>.
    /// </summary>
    public delegate void NodeStateChangeEventHandler(object sender, NodeStateChangeEventArgs e);

    /// <summary>
    /// Describes a node being expanded or collapsed. Setting Cancel while the change is announced
    /// (NodeStateChanging) keeps the node as it is.
    /// </summary>
    public class NodeStateChangeEventArgs : CancelEventArgs
    {
        object _node;
        bool _expanded;

        /// <summary>
        /// <paramref name="node"/> is being expanded (<paramref name="expanded"/> true) or collapsed.
        /// </summary>
        public NodeStateChangeEventArgs(object node, bool expanded)
        {
            _node = node;
            _expanded = expanded;
        }

        /// <summary>Gets the node.</summary>
        public object Node
        {
            get { return _node; }
        }

        /// <summary>Gets the new state: true when the node is expanded.</summary>
        public bool Expanded
        {
            get { return _expanded; }
        }
    }
}
