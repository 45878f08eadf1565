using System;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// What happened to the nodes of an <see cref="ITreeModel"/>.
    /// </summary>
    public enum TreeModelAction
    {
        /// <summary>A node and its subtree must be read again (null: the whole model).</summary>
        Reset,
        /// <summary>A property of some nodes changed.</summary>
        PropertyChange,
        /// <summary>Children were added to a node.</summary>
        Add,
        /// <summary>Children were removed from a node.</summary>
        Delete,
        /// <summary>A node moved to another parent or index.</summary>
        Move,
        /// <summary>Other spelling of <see cref="Add"/>.</summary>
        Insert = Add,
        /// <summary>Other spelling of <see cref="Delete"/>.</summary>
        Remove = Delete
    }

    /// <summary>
    /// Handles the TreeModelChanged event of an <see cref="ITreeModel"/>.
    /// </summary>
    public delegate void TreeModelChangeEventHandler(object sender, TreeModelChangeEventArgs e);

    /// <summary>
    /// Describes a change of an <see cref="ITreeModel"/>.
    /// </summary>
    public class TreeModelChangeEventArgs : EventArgs
    {
        TreeModelAction _action;
        object _node;
        object[] _nodes;
        object[] _children;
        int _index = -1;
        int _oldIndex = -1;
        object _oldParent;
        object _newParent;
        string _property;
        object _value;

        /// <summary>
        /// The node and its subtree must be read again; null stands for the whole model.
        /// </summary>
        public TreeModelChangeEventArgs(object node)
        {
            _action = TreeModelAction.Reset;
            _node = node;
        }

        /// <summary>
        /// The property <paramref name="property"/> changed on every node.
        /// </summary>
        public TreeModelChangeEventArgs(string property)
            : this((object[])null, property)
        { }

        /// <summary>
        /// The property <paramref name="property"/> changed on <paramref name="nodes"/>; a null
        /// array stands for every node, a null property for any property.
        /// </summary>
        public TreeModelChangeEventArgs(object[] nodes, string property)
        {
            _action = TreeModelAction.PropertyChange;
            _nodes = nodes;
            _property = property;
        }

        /// <summary>
        /// The property <paramref name="property"/> of <paramref name="node"/> took
        /// <paramref name="value"/>.
        /// </summary>
        public TreeModelChangeEventArgs(object node, string property, object value)
            : this(new object[] { node }, property)
        {
            _node = node;
            _value = value;
        }

        /// <summary>
        /// <paramref name="children"/> were added to (Add) or removed from (Delete)
        /// <paramref name="node"/>, starting at <paramref name="index"/>.
        /// </summary>
        public TreeModelChangeEventArgs(TreeModelAction action, object node, int index, object[] children)
        {
            _action = action;
            _node = node;
            _index = index;
            _children = children;
        }

        /// <summary>
        /// <paramref name="node"/> moved from <paramref name="oldParent"/> at
        /// <paramref name="oldIndex"/> to <paramref name="newParent"/> at <paramref name="index"/>.
        /// </summary>
        public TreeModelChangeEventArgs(object node, object oldParent, int oldIndex, object newParent, int index)
        {
            _action = TreeModelAction.Move;
            _node = node;
            _oldParent = oldParent;
            _oldIndex = oldIndex;
            _newParent = newParent;
            _index = index;
        }

        /// <summary>Gets the kind of change.</summary>
        public TreeModelAction Action
        {
            get { return _action; }
        }

        /// <summary>Gets the node concerned: the parent for Add and Delete, the moved node for Move.</summary>
        public object Node
        {
            get { return _node; }
        }

        /// <summary>Gets the nodes whose property changed; null for all nodes.</summary>
        public object[] Nodes
        {
            get { return _nodes; }
        }

        /// <summary>Gets the added or removed children.</summary>
        public object[] Children
        {
            get { return _children; }
        }

        /// <summary>Gets the index of the first added or removed child, or the new index of a moved node.</summary>
        public int Index
        {
            get { return _index; }
        }

        /// <summary>Gets the former index of a moved node.</summary>
        public int OldIndex
        {
            get { return _oldIndex; }
        }

        /// <summary>Gets the former parent of a moved node.</summary>
        public object OldParent
        {
            get { return _oldParent; }
        }

        /// <summary>Gets the new parent of a moved node.</summary>
        public object NewParent
        {
            get { return _newParent; }
        }

        /// <summary>Gets the name of the changed property; null for any property.</summary>
        public string Property
        {
            get { return _property; }
        }

        /// <summary>Gets the new value of the changed property, when known.</summary>
        public object Value
        {
            get { return _value; }
        }
    }
}
