/*
 * Shows resources from a gantt model as a tree-shaped table and implements the resource row
 * controller operations on it. A nested ResourceTreeModel, built in CreateTreeModel, wraps the
 * gantt model. It answers child, parent and index queries with the root resource collection
 * standing for the null node, and turns resource and reservation change events into tree-model
 * notifications for the table. The table turns row actions (move, insert, remove, clipboard) into
 * gantt model calls. When its tree view needs mapping, it also positions nodes in the view itself,
 * because the model order and the shown order can differ.
 */
using ILOG.Views.Gantt.Data;
using ILOG.Views.Internal;
using ILOG.Views.Internal.Collections;
using ILOG.Views.Windows.Forms;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using CurrencyManager=System.Windows.Forms.CurrencyManager;
using Message=System.Windows.Forms.Message;

namespace ILOG.Views.Gantt.Windows.Forms {
/// <summary>
/// Displays a hierarchical table of resources.
/// </summary>
[Description("Displays a hierarchical table of resources.")]
[LicenseProviderAttribute(typeof(ILOGWinFormsLicenseProvider))]
public class ResourceTable : GanttTable, IResourceRowController
{
    /// <summary>
    /// True when at least one column has the mapping name "Reservations"; UpdateColumnFlags
    /// recomputes it whenever the column set or a column changes.
    /// </summary>
    private bool _hasReservationsColumn;

    /// <summary>
    /// Constructs a new instance of <see cref="ResourceTable"/>.
    /// </summary>
    public ResourceTable() : this(null) {
    }

    /// <summary>
    /// Constructs a new instance of <see cref="ResourceTable"/> associated with specified IGanttModel.
    /// </summary>
    /// <param name="model">The IGanttModel to use.</param>
    public ResourceTable(IGanttModel model) : this(model, true)
    {
    }

    internal ResourceTable(IGanttModel model, bool checkLicense)
        : base(model, checkLicense)
    {
        // Subscribing here, then computing the flag once, covers the columns present at
        // construction; later additions and removals arrive through the handler.
        Columns.CollectionChanged
            += new TableColumnsChangeEventHandler(ColumnCollectionChanged);
        UpdateColumnFlags();
    }

    protected override void OnGanttModelChanging(EventArgs e)
    {
        // Detaches the current tree model from its gantt model's events so the outgoing model
        // stops pushing notifications into this table, then lets the base class continue.
        if (TreeModel is ResourceTreeModel) 
        {
            ((ResourceTreeModel)TreeModel).Disconnect();
        }
        base.OnGanttModelChanging(e);
    }

    protected override ITreeModel CreateTreeModel(IGanttModel ganttModel)
    {
        // Each gantt model gets a fresh wrapper that subscribes to that model's events until
        // Disconnect is called.
        return new ResourceTreeModel(ganttModel);
    }

    /// <summary>
    /// Defines the default columns for this table.
    /// </summary>
    protected override TableColumn[] CreateDefaultColumns()
    {
        // The info column comes first, then the hierarchical Name column whose width is read from
        // the localized resources.
        TableColumn infoColumn = new InfoColumn();
        TreeColumn nameColumn =
            new TreeColumn(
                GanttResourceManager.GetString(
                    GanttResourceManager.ResourceNameColumnHeader),
                "Name");
        nameColumn.WordWrapping = true;
        nameColumn.ShowToolTip = true;
        nameColumn.Width
            = GanttResourceManager.GetInt(
                GanttResourceManager.ResourceNameColumnSize);
        return new TableColumn[] { infoColumn, nameColumn };
    }

    protected override void MoveNode(object node, object newParent, int index)
    {
        // With a mapped view, the model move and the displayed position are handled separately.
        // The resource is reparented in the model at index 0, then the view node is placed at the
        // requested index, clamped to the last child slot. For example, with 4 children and index
        // 9 the node goes to slot 3.
        if (TreeModelView.NeedsMapping)
        {
            // We cannot move a node that is flattened in a group
            // into another parent (because adequate notifications
            // would then be difficult to fire)
            if (TreeModelView.RowGroup != null)
            {
                object parent = TreeModelView.GetParent(node);
                // Inside a row group only reordering among the same parent is allowed; reparenting
                // throws before anything is changed.
                if (parent != newParent)
                {
                    throw new InvalidOperationException("Cannot change hierarchy of nodes when a row group is used !");
                }
            }
            if ((node is IResource) && 
                (newParent == null || newParent is IResource))
            {
                GanttModel.MoveResource(node as IResource, newParent as IResource, 0);
            }
            int childCount = TreeModelView.GetChildCount(newParent);
            TreeModelView.MoveNode(node, Math.Min(childCount - 1, index));
        }
        else
        {
            // Without mapping, the model order is the displayed order, so one model call both
            // reparents and positions the resource.
            GanttModel.MoveResource(node as IResource, 
                                    newParent as IResource, 
                                    index);
        }
    }

    protected override void NodesChanged(TreeModelChangeEventArgs e)
    {
        base.NodesChanged(e);
    }

    /// <include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.GetResourceAt(System.Int32)"]/*'/>
    public IResource GetResourceAt(int rowIndex) {
        // Returns null when the row's value is not an IResource.
        return GetValueAt(rowIndex) as IResource;
    }

    /// <include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.GetSelectedResources"]/*'/>
    public IResource[] GetSelectedResources() {
        // Rows whose value is not an IResource are skipped, so the array can be shorter than the
        // selection.
        int[] rows = GetSelection();
        ArrayList resources = new ArrayList(rows.Length);
        for (int i = 0; i < rows.Length; i++) {
            IResource res = GetResourceAt(rows[i]);
            if (res != null) {
                resources.Add(res);
            }
        }
        return (IResource[])resources.ToArray(typeof(IResource));
    }

    /// <include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.GetCurrentResource"]/*'/>
    public IResource GetCurrentResource() {
        // An empty table yields null without reading CurrentRow.
        if (RowCount == 0) {
            return null;
        }
        return GetResourceAt(CurrentRow);
    }

    public override void RemoveSelectedRows()
    {
        // The last argument is true only when the table shows the model's own order without
        // mapping.
        GanttModelUtil.RemoveResources(
            GetSelectedResources(), true, !NeedsMapping);
    }

    public override void CutToClipboard()
    {
        GanttClipboard.CutToClipboard((IResourceRowController) this, !NeedsMapping);
    }

    public override void CopyToClipboard()
    {
        GanttClipboard.CopyToClipboard((IResourceRowController) this);
    }

    public override void PasteFromClipboard()
    {
        GanttClipboard.PasteResourcesFromClipboard(this);
    }

    /// <include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.NewResource(System.String,System.String)"]/*'/>
    public int NewResource(string id, string name) {
        // A null id or name leaves the value set by NewResource in the gantt model unchanged.
        IResource res = GanttModel.NewResource();
        if (id != null) {
            res.ID = id;
        }
        if (name != null) {
            res.Name = name;
        }
        // With no rows, the resource is appended to the root collection. Otherwise it becomes the
        // next sibling of the current row's node.
        if (RowCount == 0) {
            GanttModel.Resources.Add(res);
        } else {
            object node = GetValueAt(CurrentRow);
            // Must find the parent based on the position of nodes
            // and not only on the persistent links.
            object parent = GetParent(node);
            // For example, if the current node is child 2 of parent P, the new resource lands at
            // index 3 of P's ChildResources, or of the root collection when the parent is null or
            // not a resource.
            int parentChildIndex = GetIndexOfChild(parent, node);
            IResourceCollection resources 
                = parent == null || !(parent is IResource) ? GanttModel.Resources : ((IResource) parent).ChildResources;
            if (TreeModelView.NeedsMapping)
            {
                // In mapped mode the view position is set to just after the current node, and the
                // model insertion uses index 0, since the model order does not decide the
                // displayed order.
                TreeModelView.MoveNode(res, parentChildIndex + 1);
                resources.Insert(0, res);
            }
            else
            {
                resources.Insert(parentChildIndex + 1, res);
            }
        }
        // IndexOfRow returns -1 when no row shows the resource; then nothing is selected or edited
        // and -1 is returned.
        int index = IndexOfRow(res);
        if (index != -1) {
            CurrentRow = index;
            SetSelectionInterval(index, index);
            // Without a given name, the first column mapped to "Name" gets focus and enters edit
            // mode so the user can type one.
            if (name == null) {
                TableColumn[] columns = Columns.FindColumnsByMappingName("Name");
                if (columns.Length != 0) {
                    int colindex = Columns.IndexOf(columns[0]);
                    CurrentColumn = colindex;
                    EditCell(index, colindex);
                }
            }
        }
        return index;
    }

    protected internal override void ColumnChanged(TableColumn column, bool size)
    {
        base.ColumnChanged(column, size);
        // A column's mapping name may have changed, so the Reservations flag is recomputed after
        // the base update.
        UpdateColumnFlags();
    }

    private void UpdateColumnFlags()
    {
        TableColumn[] rsvColumns
            = Columns.FindColumnsByMappingName("Reservations");
        _hasReservationsColumn = (rsvColumns.Length != 0);
    }

    private void ColumnCollectionChanged(object sender, 
                                         TableColumnsChangeEventArgs e)
    {
        UpdateColumnFlags();
    }

    #region ResourceTreeModel

    /// <summary>
    /// Adapts the gantt model's resource hierarchy to ITreeModel. A null node means the root, whose
    /// children are the model's top-level Resources.
    /// </summary>
    internal class ResourceTreeModel : ITreeModel
    {
        private IGanttModel _ganttModel;
        public event TreeModelChangeEventHandler TreeModelChanged;

        internal ResourceTreeModel(IGanttModel ganttModel)
        {
            _ganttModel = ganttModel;
            _ganttModel.ResourcesChanged
                += new ResourcesChangeEventHandler(ResourcesChanged);
            _ganttModel.ReservationsChanged
                += new ReservationsChangeEventHandler(ReservationsChanged);
        }

        /// <summary>
        /// Removing a fresh delegate works because delegates compare equal by target and method.
        /// After the model reference is cleared, the instance must not be used again.
        /// </summary>
        internal void Disconnect()
        {
            _ganttModel.ResourcesChanged
                -= new ResourcesChangeEventHandler(ResourcesChanged);
            _ganttModel.ReservationsChanged
                -= new ReservationsChangeEventHandler(ReservationsChanged);
            _ganttModel = null;
        }

        public object GetChild(object node, int index)
        {
            IResource res = (IResource)node;
            IResourceCollection children = res == null ? _ganttModel.Resources : res.ChildResources;
            return children[index];
        }

        public int GetChildCount(object node)
        {
            IResource res = (IResource)node;
            IResourceCollection children = res == null ? _ganttModel.Resources : res.ChildResources;
            return children.Count;
        }

        /// <summary>
        /// A resource is a leaf whenever its child collection is empty; the null root is a leaf
        /// when the model has no resources.
        /// </summary>
        public bool IsLeaf(object node) {
            return GetChildCount(node) == 0;
        }

        public int GetIndexOfChild(object node, object child)
        {
            IResource res = (IResource)node;
            IResourceCollection children = res == null ? _ganttModel.Resources : res.ChildResources;
            return children.IndexOf(child as IResource);
        }

        public object GetParent(object node)
        {
            return ((IResource)node).Parent;
        }

        public bool Contains(object node)
        {
            // Anything that is not an IResource, including null, is reported as absent. A resource
            // counts only while its IsInModel is true.
            IResource res = node as IResource;
            if (res == null)
            {
                return false;
            }
            return res.IsInModel;
        }

        private void ReservationsChanged(object sender, 
                                         ReservationsChangeEventArgs e)
        {
            // Nothing is reported while the model has no root resources.
            if (GetChildCount(null) == 0)
                return;
            // Reassigning a reservation affects two rows, the new resource and the old one carried
            // in OldValue, so both are notified.
            if (e.Action == ReservationsAction.PropertyChange &&
                e.Property == "Resource") {
                object[] objs = new object[]{ e.Reservation.Resource, e.OldValue };
                OnTreeModelChanged(
                    new TreeModelChangeEventArgs(objs, "Reservations"));
            } else if (e.Action == ReservationsAction.Reset) {
                OnTreeModelChanged(
                    new TreeModelChangeEventArgs("Reservations"));
            } else {
                // The set removes duplicates, so a resource holding several of the changed
                // reservations is notified once. For example, reservations on A, A and B give {A,
                // B}.
                HashSet set = new HashSet();
                foreach (IReservation res in e.Reservations) {
                    set.Add(res.Resource);
                }
                Object[] objs = new Object[set.Count];
                set.CopyTo(objs, 0);
                OnTreeModelChanged(
                    new TreeModelChangeEventArgs(objs, "Reservations"));
            }
        }

        private void ResourcesChanged(object sender, 
                                      ResourcesChangeEventArgs e)
        {
            TreeModelChangeEventArgs evt = null;

            // Each resource action maps to the matching tree notification. Move carries both the
            // old and the new parent and index, and any other action raises nothing.
            switch (e.Action)
            {
                case ResourcesAction.Reset:
                    evt = new TreeModelChangeEventArgs(e.Resource);
                    break;

                case ResourcesAction.PropertyChange:
                    evt = new TreeModelChangeEventArgs(e.Resource, e.Property, e.Value);
                    break;

                case ResourcesAction.Add:
                    evt = new TreeModelChangeEventArgs(TreeModelAction.Insert, e.Resource, e.Index, e.Children);
                    break;

                case ResourcesAction.Delete:
                    evt = new TreeModelChangeEventArgs(TreeModelAction.Remove, e.Resource, e.Index, e.Children);
                    break;

                case ResourcesAction.Move:
                    evt = new TreeModelChangeEventArgs(e.Resource, e.OldParent, e.OldIndex, e.NewParent, e.Index);
                    break;
            }
            if (evt != null) {
                OnTreeModelChanged(evt);
            }
        }

        protected void OnTreeModelChanged(TreeModelChangeEventArgs e) {
            // The check avoids invoking a null delegate when nobody has subscribed.
            if (TreeModelChanged != null) {
                TreeModelChanged(this, e);
            }
        }
    }
    #endregion ResourceTreeModel
}

}
