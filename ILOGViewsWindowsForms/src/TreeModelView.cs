using System;
using System.Collections;
using System.ComponentModel;
using ILOG.Views.Internal;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// The tree a <see cref="TreeTable"/> shows: its tree model, seen through a row filter, a
    /// grouping of the top-level rows, a sort and rows moved by hand. Without any of these the
    /// view is the model itself; with one of them (<see cref="NeedsMapping"/>) the view keeps its
    /// own ordered list of children for each node it has shown.
    /// </summary>
    public class TreeModelView : ITreeModel
    {
        /// <summary>
        /// A row that gathers the top-level rows sharing a group key. It shows as its key.
        /// </summary>
        public sealed class GroupNode
        {
            readonly object _key;

            internal GroupNode(object key)
            {
                _key = key;
            }

            /// <summary>Gets the key shared by the rows of the group.</summary>
            public object Key
            {
                get { return _key; }
            }

            /// <summary>Returns the key as text.</summary>
            public override string ToString()
            {
                return Convert.ToString(_key);
            }
        }

        /// <summary>
        /// Orders nodes by a property (group rows by their key); values that cannot be compared
        /// are ordered by their text.
        /// </summary>
        sealed class PropertyComparer : IComparer
        {
            readonly string _property;
            readonly bool _ascending;

            internal PropertyComparer(string property, bool ascending)
            {
                _property = property;
                _ascending = ascending;
            }

            object GetValue(object node)
            {
                if (node is GroupNode)
                {
                    return ((GroupNode)node).Key;
                }
                if (node == null)
                {
                    return null;
                }
                PropertyDescriptor pd = TypeDescriptor.GetProperties(node).Find(_property, false);
                return pd == null ? null : pd.GetValue(node);
            }

            public int Compare(object x, object y)
            {
                object vx = GetValue(x);
                object vy = GetValue(y);
                int result;
                if (vx == null || vy == null)
                {
                    result = (vx == null ? 0 : 1) - (vy == null ? 0 : 1);
                }
                else if (vx is IComparable && vx.GetType() == vy.GetType())
                {
                    result = ((IComparable)vx).CompareTo(vy);
                }
                else
                {
                    result = string.Compare(vx.ToString(), vy.ToString(), StringComparison.CurrentCulture);
                }
                return _ascending ? result : -result;
            }
        }

        static readonly object RootKey = new object();

        ITreeModel _model;
        IRowFilter _filter;
        IRowGroup _group;
        IComparer _comparer;
        bool _moved;

        /// <summary>Mapped children of each node shown so far (RootKey for the root).</summary>
        Hashtable _children = new Hashtable();
        /// <summary>The group row holding each grouped top-level node.</summary>
        Hashtable _groupOf = new Hashtable();
        /// <summary>The group rows by key.</summary>
        Hashtable _groups = new Hashtable();
        /// <summary>Positions asked by MoveNode for nodes not yet in the model.</summary>
        Hashtable _pending = new Hashtable();
        /// <summary>Whether each node passes the filter, itself or through a descendant.</summary>
        Hashtable _visible = new Hashtable();

        /// <summary>
        /// Occurs when the rows of the view change.
        /// </summary>
        public event TreeModelChangeEventHandler TreeModelChanged;

        /// <summary>
        /// Gets or sets the tree model seen through this view.
        /// </summary>
        public ITreeModel TreeModel
        {
            get { return _model; }
            set
            {
                if (_model == value)
                {
                    return;
                }
                if (_model != null)
                {
                    _model.TreeModelChanged -= new TreeModelChangeEventHandler(ModelChanged);
                }
                _model = value;
                if (_model != null)
                {
                    _model.TreeModelChanged += new TreeModelChangeEventHandler(ModelChanged);
                }
                ClearMapping();
                _pending.Clear();
            }
        }

        /// <summary>
        /// Gets whether the view holds its own order of rows (filter, grouping, sort or rows
        /// moved by hand).
        /// </summary>
        public bool NeedsMapping
        {
            get { return _filter != null || _group != null || _comparer != null || _moved; }
        }

        /// <summary>
        /// Gets or sets the filter of the rows; null shows every row.
        /// </summary>
        public IRowFilter RowFilter
        {
            get { return _filter; }
            set
            {
                if (_filter == value)
                {
                    return;
                }
                if (_filter != null)
                {
                    _filter.FilterChanged -= new EventHandler(MappingChanged);
                }
                _filter = value;
                if (_filter != null)
                {
                    _filter.FilterChanged += new EventHandler(MappingChanged);
                }
                MappingChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the grouping of the top-level rows; null groups nothing.
        /// </summary>
        public IRowGroup RowGroup
        {
            get { return _group; }
            set
            {
                if (_group == value)
                {
                    return;
                }
                if (_group != null)
                {
                    _group.GroupChanged -= new EventHandler(MappingChanged);
                }
                _group = value;
                if (_group != null)
                {
                    _group.GroupChanged += new EventHandler(MappingChanged);
                }
                MappingChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Drops the filter, the grouping, the sort and the moves: the view shows the model again.
        /// </summary>
        public void ResetView()
        {
            if (_filter != null)
            {
                _filter.FilterChanged -= new EventHandler(MappingChanged);
                _filter = null;
            }
            if (_group != null)
            {
                _group.GroupChanged -= new EventHandler(MappingChanged);
                _group = null;
            }
            _comparer = null;
            _moved = false;
            _pending.Clear();
            MappingChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sorts the children of <paramref name="node"/> (null: the top-level rows) by the
        /// property <paramref name="mappingName"/>, down <paramref name="depth"/> more levels
        /// (-1: all levels).
        /// </summary>
        public void SortRows(object node, string mappingName, bool ascending, int depth)
        {
            SortRows(node, new PropertyComparer(mappingName, ascending), depth);
        }

        /// <summary>
        /// Sorts the children of <paramref name="node"/> (null: the top-level rows) with
        /// <paramref name="comparer"/>, down <paramref name="depth"/> more levels (-1: all
        /// levels). Rows added later take their sorted place.
        /// </summary>
        public void SortRows(object node, IComparer comparer, int depth)
        {
            if (comparer == null)
            {
                throw new ArgumentNullException("comparer");
            }
            _comparer = comparer;
            SortChildren(node, depth);
            OnTreeModelChanged(new TreeModelChangeEventArgs(node));
        }

        void SortChildren(object node, int depth)
        {
            ArrayList children = GetChildren(node);
            MergeSort.Sort(children, _comparer);
            if (depth != 0)
            {
                foreach (object child in children)
                {
                    SortChildren(child, depth - 1);
                }
            }
        }

        /// <summary>
        /// Moves <paramref name="node"/> to <paramref name="index"/> among the rows of its parent.
        /// A node not yet in the model takes that place when it is added.
        /// </summary>
        public void MoveNode(object node, int index)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            if (_model == null || !_model.Contains(node))
            {
                _pending[node] = index;
                _moved = true;
                return;
            }
            object parent = GetParent(node);
            ArrayList siblings = GetChildren(parent);
            int oldIndex = siblings.IndexOf(node);
            if (oldIndex == -1)
            {
                return;
            }
            _moved = true;
            index = Math.Max(0, Math.Min(index, siblings.Count - 1));
            if (index == oldIndex)
            {
                return;
            }
            siblings.RemoveAt(oldIndex);
            siblings.Insert(index, node);
            OnTreeModelChanged(new TreeModelChangeEventArgs(node, parent, oldIndex, parent, index));
        }

        /// <summary>
        /// Gets the group row whose key is <paramref name="id"/> (or shows as it), or null.
        /// </summary>
        public object FindGroup(object id)
        {
            if (id == null || _group == null)
            {
                return null;
            }
            GetChildren(null);
            GroupNode group = (GroupNode)_groups[id];
            if (group != null)
            {
                return group;
            }
            string text = id.ToString();
            foreach (GroupNode node in _groups.Values)
            {
                if (node.ToString() == text)
                {
                    return node;
                }
            }
            return null;
        }

        #region ITreeModel

        /// <summary>Gets a child of a row in the view.</summary>
        public object GetChild(object node, int index)
        {
            if (!NeedsMapping)
            {
                return _model.GetChild(node, index);
            }
            return GetChildren(node)[index];
        }

        /// <summary>Gets the number of children of a row in the view.</summary>
        public int GetChildCount(object node)
        {
            if (!NeedsMapping)
            {
                return _model == null ? 0 : _model.GetChildCount(node);
            }
            return GetChildren(node).Count;
        }

        /// <summary>Indicates whether a row has no children in the view.</summary>
        public bool IsLeaf(object node)
        {
            if (!NeedsMapping)
            {
                return _model == null || _model.IsLeaf(node);
            }
            return GetChildren(node).Count == 0;
        }

        /// <summary>Gets the index of a child in the view, or -1.</summary>
        public int GetIndexOfChild(object node, object child)
        {
            if (!NeedsMapping)
            {
                return _model == null ? -1 : _model.GetIndexOfChild(node, child);
            }
            return GetChildren(node).IndexOf(child);
        }

        /// <summary>Gets the parent of a row in the view: a grouped row's parent is its group.</summary>
        public object GetParent(object node)
        {
            if (node is GroupNode)
            {
                return null;
            }
            if (NeedsMapping && _group != null)
            {
                GetChildren(null);
                object group = _groupOf[node];
                if (group != null)
                {
                    return group;
                }
            }
            return _model.GetParent(node);
        }

        /// <summary>Indicates whether a node is a row of the view.</summary>
        public bool Contains(object node)
        {
            if (node is GroupNode)
            {
                return _groups.ContainsValue(node);
            }
            if (_model == null || !_model.Contains(node))
            {
                return false;
            }
            return _filter == null || IsVisible(node);
        }

        #endregion

        #region Mapping

        void ClearMapping()
        {
            _children.Clear();
            _groupOf.Clear();
            _groups.Clear();
            _visible.Clear();
        }

        void MappingChanged(object sender, EventArgs e)
        {
            ClearMapping();
            OnTreeModelChanged(new TreeModelChangeEventArgs((object)null));
        }

        /// <summary>
        /// A node passes the filter when it is accepted or one of its descendants is.
        /// </summary>
        bool IsVisible(object node)
        {
            object cached = _visible[node];
            if (cached != null)
            {
                return (bool)cached;
            }
            bool visible = _filter.Accept(node);
            if (!visible)
            {
                int count = _model.GetChildCount(node);
                for (int i = 0; i < count && !visible; i++)
                {
                    visible = IsVisible(_model.GetChild(node, i));
                }
            }
            _visible[node] = visible;
            return visible;
        }

        /// <summary>
        /// Gets the mapped children of a node, building them the first time.
        /// </summary>
        ArrayList GetChildren(object node)
        {
            object key = node == null ? RootKey : node;
            ArrayList children = (ArrayList)_children[key];
            if (children == null)
            {
                if (node == null)
                {
                    BuildRoot();
                    children = (ArrayList)_children[RootKey];
                }
                else
                {
                    children = BuildChildren(node, null);
                    _children[key] = children;
                }
            }
            return children;
        }

        /// <summary>
        /// The children of a model node that pass the filter, in the order of
        /// <paramref name="previous"/> for those already shown; the others take their asked place,
        /// their sorted place or their model place.
        /// </summary>
        ArrayList BuildChildren(object node, ArrayList previous)
        {
            ArrayList result = new ArrayList();
            if (node is GroupNode || _model == null)
            {
                return result;
            }
            int count = _model.GetChildCount(node);
            for (int i = 0; i < count; i++)
            {
                object child = _model.GetChild(node, i);
                if (_filter == null || IsVisible(child))
                {
                    result.Add(child);
                }
            }
            return Order(result, previous);
        }

        ArrayList Order(ArrayList modelOrder, ArrayList previous)
        {
            ArrayList result = new ArrayList(modelOrder.Count);
            if (previous != null)
            {
                foreach (object child in previous)
                {
                    if (modelOrder.Contains(child))
                    {
                        result.Add(child);
                    }
                }
            }
            for (int i = 0; i < modelOrder.Count; i++)
            {
                object child = modelOrder[i];
                if (result.Contains(child))
                {
                    continue;
                }
                object asked = _pending[child];
                int index;
                if (asked != null)
                {
                    _pending.Remove(child);
                    index = (int)asked;
                }
                else if (_comparer != null)
                {
                    index = 0;
                    while (index < result.Count && _comparer.Compare(result[index], child) <= 0)
                    {
                        index++;
                    }
                }
                else
                {
                    index = i;
                }
                result.Insert(Math.Max(0, Math.Min(index, result.Count)), child);
            }
            return result;
        }

        /// <summary>
        /// Builds the top-level rows: the ungrouped nodes and one group row per key, placed where
        /// its first node was.
        /// </summary>
        void BuildRoot()
        {
            ArrayList previous = (ArrayList)_children[RootKey];
            ArrayList nodes = BuildChildren(null, null);
            if (_group == null)
            {
                _children[RootKey] = Order(nodes, previous);
                return;
            }
            Hashtable oldGroups = (Hashtable)_groups.Clone();
            _groupOf.Clear();
            _groups.Clear();
            ArrayList roots = new ArrayList();
            foreach (object node in nodes)
            {
                object groupKey = _group.GetGroupKey(node);
                if (groupKey == null)
                {
                    roots.Add(node);
                    continue;
                }
                GroupNode group = (GroupNode)_groups[groupKey];
                if (group == null)
                {
                    group = (GroupNode)oldGroups[groupKey];
                    if (group == null)
                    {
                        group = new GroupNode(groupKey);
                    }
                    _groups[groupKey] = group;
                    roots.Add(group);
                    _children[group] = new ArrayList();
                }
                ((ArrayList)_children[group]).Add(node);
                _groupOf[node] = group;
            }
            foreach (GroupNode group in _groups.Values)
            {
                _children[group] = Order((ArrayList)_children[group], null);
            }
            _children[RootKey] = Order(roots, previous);
        }

        /// <summary>
        /// Builds again the children of a node, keeping the order of those already shown.
        /// </summary>
        void Rebuild(object node)
        {
            if (node == null || _group != null && (node is GroupNode || _groupOf.ContainsKey(node) || _model.GetParent(node) == null))
            {
                BuildRoot();
                return;
            }
            if (_children.ContainsKey(node))
            {
                _children[node] = BuildChildren(node, (ArrayList)_children[node]);
            }
        }

        /// <summary>
        /// The (parent, child) pairs of every row the view shows, to tell whether a property
        /// change moved rows in or out of the filter or between groups.
        /// </summary>
        ArrayList Snapshot()
        {
            ArrayList pairs = new ArrayList();
            Collect(null, pairs);
            return pairs;
        }

        void Collect(object node, ArrayList pairs)
        {
            foreach (object child in GetChildren(node))
            {
                pairs.Add(node);
                pairs.Add(child);
                Collect(child, pairs);
            }
        }

        static bool SameSnapshot(ArrayList a, ArrayList b)
        {
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (!Equals(a[i], b[i]))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Passes the changes of the model on. With a mapping, a structural change rebuilds the
        /// children of the parents concerned and is passed on as a reset of those parents.
        /// </summary>
        void ModelChanged(object sender, TreeModelChangeEventArgs e)
        {
            if (!NeedsMapping)
            {
                OnTreeModelChanged(e);
                return;
            }
            switch (e.Action)
            {
                case TreeModelAction.Reset:
                    ClearMapping();
                    OnTreeModelChanged(new TreeModelChangeEventArgs((object)null));
                    break;
                case TreeModelAction.PropertyChange:
                    if (_filter != null || _group != null)
                    {
                        ArrayList before = Snapshot();
                        Hashtable children = (Hashtable)_children.Clone();
                        _visible.Clear();
                        foreach (DictionaryEntry entry in children)
                        {
                            Rebuild(entry.Key == RootKey ? null : entry.Key);
                        }
                        if (!SameSnapshot(before, Snapshot()))
                        {
                            OnTreeModelChanged(new TreeModelChangeEventArgs((object)null));
                            break;
                        }
                    }
                    OnTreeModelChanged(e);
                    break;
                case TreeModelAction.Move:
                    _visible.Clear();
                    Rebuild(e.OldParent);
                    Rebuild(e.NewParent);
                    OnTreeModelChanged(new TreeModelChangeEventArgs(
                        e.OldParent == e.NewParent && _group == null ? e.NewParent : null));
                    break;
                default:
                    _visible.Clear();
                    Rebuild(e.Node);
                    OnTreeModelChanged(new TreeModelChangeEventArgs(_group == null ? e.Node : null));
                    break;
            }
        }

        /// <summary>
        /// Raises the TreeModelChanged event.
        /// </summary>
        protected virtual void OnTreeModelChanged(TreeModelChangeEventArgs e)
        {
            if (TreeModelChanged != null)
            {
                TreeModelChanged(this, e);
            }
        }
    }
}
