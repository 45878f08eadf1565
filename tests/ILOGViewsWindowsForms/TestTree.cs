/*
 * Keeps a tree of `Node` objects under a hidden root and exposes it through `ITreeModel`, where a
 * null node stands for that root. `Add` appends a child and raises an add event that views
 * listening to `TreeModelChanged` can use to update.
 */
using System.Collections.Generic;
using ILOG.Views.Windows.Forms;

namespace Tests.ILOGViewsWindowsForms
{
    /// <summary>A small tree model of the tests' own: named, typed nodes.</summary>
    public class Node
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public Node Parent;
        public readonly List<Node> Children = new List<Node>();
        public override string ToString() { return Name; }
    }

    public class TestTreeModel : ITreeModel
    {
        public readonly Node Root = new Node();
        public event TreeModelChangeEventHandler TreeModelChanged;

        /// <summary>
        /// A null node means the root, so top-level nodes are the root's children.
        /// </summary>
        List<Node> Kids(object node) { return node == null ? Root.Children : ((Node)node).Children; }
        public object GetChild(object node, int index) { return Kids(node)[index]; }
        public int GetChildCount(object node) { return Kids(node).Count; }
        public bool IsLeaf(object node) { return Kids(node).Count == 0; }
        public int GetIndexOfChild(object node, object child) { return Kids(node).IndexOf((Node)child); }
        /// <summary>
        /// Top-level nodes report a null parent rather than the hidden root, matching the null that
        /// means the root in the other methods.
        /// </summary>
        public object GetParent(object node) { Node p = ((Node)node).Parent; return p == Root ? null : p; }
        public bool Contains(object node)
        {
            // A node belongs to the model if following its parent links reaches the root. A node
            // with no such path, or an object that is not a `Node`, gives false.
            for (Node n = node as Node; n != null; n = n.Parent) if (n == Root) return true;
            return false;
        }

        public Node Add(Node parent, string name, string type = "A")
        {
            Node p = parent ?? Root;
            Node n = new Node { Name = name, Type = type, Parent = p };
            p.Children.Add(n);
            // The event carries the parent as the caller passed it, null for top-level nodes, and
            // the new child's index, which is the last index.
            Raise(new TreeModelChangeEventArgs(TreeModelAction.Add, parent, p.Children.Count - 1, new object[] { n }));
            return n;
        }

        public void Raise(TreeModelChangeEventArgs e)
        {
            // Does nothing when no handler is attached.
            if (TreeModelChanged != null) TreeModelChanged(this, e);
        }
    }
}
