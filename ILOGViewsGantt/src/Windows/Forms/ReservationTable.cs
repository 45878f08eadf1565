/*
 * Shows the reservations of a gantt model as a flat table. An adapter presents every reservation
 * as a child of the null root and keeps its own list of them in step with the model's
 * ReservationsChanged event. The table gets this adapter from CreateTreeModel and disconnects it
 * when the model is about to change, so an old adapter stops receiving events. Removing the
 * selected rows deletes their reservations from the model, and the adapter turns the resulting
 * events into row removals. The clipboard operations do nothing, and rows can only be reordered at
 * the top level.
 */
using ILOG.Views.Gantt.Data;
using ILOG.Views.Internal;
using ILOG.Views.Windows.Forms;
using System;
using System.Collections;
using System.ComponentModel;

namespace ILOG.Views.Gantt.Windows.Forms {
/// <summary>
/// A table whose rows are the reservations of a gantt model, in the order they were added.
/// </summary>
[Description("Displays a table of reservations.")]
[LicenseProviderAttribute(typeof(ILOGWinFormsLicenseProvider))]
public class ReservationTable : GanttTable, IReservationRowController
{
    /// <summary>
    /// Starts with no model and goes through the chained constructors, so the license is checked.
    /// </summary>
    public ReservationTable() : this(null) {
    }

    public ReservationTable(IGanttModel model) : this(model, true)
    {
    }

    internal ReservationTable(IGanttModel model, bool checkLicense)
        : base(model, checkLicense)
    {
    }

    protected override void OnGanttModelChanging(EventArgs e)
    {
        // The old adapter is unsubscribed before the base class handles the change. The type test
        // skips a tree model of another type, and also skips a null TreeModel.
        if (TreeModel is ReservationTreeModel)
        {
            ((ReservationTreeModel)TreeModel).Disconnect();
        }
        base.OnGanttModelChanging(e);
    }

    protected override ITreeModel CreateTreeModel(IGanttModel ganttModel)
    {
        // The adapter copies the model's reservations as soon as it is built, so ganttModel must
        // not be null.
        return new ReservationTreeModel(ganttModel);
    }

    protected override TableColumn[] CreateDefaultColumns()
    {
        // The resource, the activity and the units of each reservation.
        TableColumn resourceColumn = new TableColumn(
            GanttResourceManager.GetString(GanttResourceManager.ResourceColumnHeader), "Resource");
        resourceColumn.Width = GanttResourceManager.GetInt(GanttResourceManager.ResourceNameColumnSize);
        TableColumn activityColumn = new TableColumn(
            GanttResourceManager.GetString(GanttResourceManager.ActivityColumnHeader), "Activity");
        activityColumn.Width = GanttResourceManager.GetInt(GanttResourceManager.ActivityNameColumnSize);
        TableColumn unitsColumn = new TableColumn(
            GanttResourceManager.GetString(GanttResourceManager.UnitsColumnHeader), "Units");
        unitsColumn.Width = GanttResourceManager.GetInt(GanttResourceManager.UnitsColumnSize);
        return new TableColumn[] { resourceColumn, activityColumn, unitsColumn };
    }

    /// <summary>
    /// Reservations are not nested: only the order of the view can change, when it is mapped.
    /// </summary>
    protected override void MoveNode(object node, object newParent, int index)
    {
        // Every reservation is a child of the null root, so any non-null parent is refused.
        if (newParent != null)
        {
            throw new InvalidOperationException("Reservations cannot be nested");
        }
        // When the view does not need mapping, the move is ignored.
        if (TreeModelView.NeedsMapping)
        {
            // The index is clamped to the last position: with 5 rows, a move to index 7 goes to
            // index 4.
            TreeModelView.MoveNode(node, Math.Min(TreeModelView.GetChildCount(null) - 1, index));
        }
    }

    public IReservation GetReservationAt(int rowIndex) {
        // The as cast gives null when the row does not hold an IReservation.
        return GetValueAt(rowIndex) as IReservation;
    }

    public IReservation[] GetSelectedReservations() {
        int[] rows = GetSelection();
        ArrayList reservations = new ArrayList(rows.Length);
        for (int i = 0; i < rows.Length; i++) {
            IReservation res = GetReservationAt(rows[i]);
            // Rows whose value is not a reservation are skipped, so the result can be shorter than
            // the selection.
            if (res != null) {
                reservations.Add(res);
            }
        }
        return (IReservation[])reservations.ToArray(typeof(IReservation));
    }

    public IReservation GetCurrentReservation() {
        // An empty table has no current row to read.
        if (RowCount == 0) {
            return null;
        }
        return GetReservationAt(CurrentRow);
    }

    public override void RemoveSelectedRows()
    {
        // No rows are removed here. The reservations are removed from the model, and the adapter's
        // Delete handling then reports each removed row.
        IReservation[] reservations = GetSelectedReservations();
        if (reservations.Length != 0)
        {
            GanttModel.Reservations.RemoveRange(reservations);
        }
    }

    /// <summary>The clipboard holds activities and resources only: reservations are not cut.</summary>
    public override void CutToClipboard()
    {
    }

    /// <summary>
    /// Empty like CutToClipboard, so copying and pasting do nothing in this table.
    /// </summary>
    public override void CopyToClipboard()
    {
    }

    public override void PasteFromClipboard()
    {
    }

    #region ReservationTreeModel

    /// <summary>
    /// The reservations of a model as the children of the root. The reservation collection has
    /// no index, so its order is kept in a list updated from the reservation events.
    /// </summary>
    internal class ReservationTreeModel : ITreeModel
    {
        private IGanttModel _ganttModel;
        /// <summary>
        /// The rows in order: a copy of the model's reservations made at creation or on reset,
        /// extended at the end by inserts and shrunk by deletes.
        /// </summary>
        private ArrayList _reservations;
        public event TreeModelChangeEventHandler TreeModelChanged;

        /// <summary>
        /// Subscribes to the model here; Disconnect, which the table calls in OnGanttModelChanging,
        /// removes the subscription.
        /// </summary>
        internal ReservationTreeModel(IGanttModel ganttModel)
        {
            _ganttModel = ganttModel;
            _reservations = new ArrayList(ganttModel.Reservations);
            _ganttModel.ReservationsChanged
                += new ReservationsChangeEventHandler(ReservationsChanged);
        }

        internal void Disconnect()
        {
            // A new delegate with the same target and method equals the one that was added, so -=
            // removes it.
            _ganttModel.ReservationsChanged
                -= new ReservationsChangeEventHandler(ReservationsChanged);
            _ganttModel = null;
        }

        public object GetChild(object node, int index)
        {
            // Only the root (null) has children, and a reservation gives null. index is not
            // checked, so an index out of range throws from the list.
            return node == null ? _reservations[index] : null;
        }

        public int GetChildCount(object node)
        {
            return node == null ? _reservations.Count : 0;
        }

        /// <summary>
        /// Every non-null node is a reservation and therefore a leaf; the root is not a leaf.
        /// </summary>
        public bool IsLeaf(object node) {
            return node != null;
        }

        public int GetIndexOfChild(object node, object child)
        {
            // Gives -1 for a child that is not in the list, and for any parent other than the
            // root.
            return node == null ? _reservations.IndexOf(child) : -1;
        }

        public object GetParent(object node)
        {
            return null;
        }

        /// <summary>
        /// Membership is read from the reservation's IsInModel, not from the list.
        /// </summary>
        public bool Contains(object node)
        {
            IReservation res = node as IReservation;
            return res != null && res.IsInModel;
        }

        private void ReservationsChanged(object sender, ReservationsChangeEventArgs e)
        {
            TreeModelChangeEventArgs evt = null;
            switch (e.Action)
            {
                case ReservationsAction.Reset:
                    // Reset rebuilds the whole list from the model, so any order that was built up
                    // before is dropped.
                    _reservations = new ArrayList(_ganttModel.Reservations);
                    evt = new TreeModelChangeEventArgs((object)null);
                    break;
                case ReservationsAction.PropertyChange:
                    // A property change keeps the order and is passed on with the property and its
                    // new value.
                    evt = new TreeModelChangeEventArgs(e.Reservation, e.Property, e.Value);
                    break;
                case ReservationsAction.Insert:
                    // Inserted reservations are appended, so they are reported from the old count:
                    // with 3 rows and 2 inserted, they sit at indexes 3 and 4.
                    int index = _reservations.Count;
                    _reservations.AddRange(e.Reservations);
                    evt = new TreeModelChangeEventArgs(TreeModelAction.Insert, null, index, e.Reservations);
                    break;
                case ReservationsAction.Delete:
                    // Each removed reservation is reported at the index it had.
                    foreach (IReservation res in e.Reservations)
                    {
                        // Each Remove event is raised right after its own removal, so its index
                        // matches the list at that moment: deleting the rows at 1 and 2, in that
                        // order, reports 1 and then 1 again. Reservations that are not in the list
                        // are skipped.
                        int i = _reservations.IndexOf(res);
                        if (i != -1)
                        {
                            _reservations.RemoveAt(i);
                            OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Remove, null, i, new object[] { res }));
                        }
                    }
                    break;
            }
            // Delete leaves evt null because its events were already raised in the loop.
            if (evt != null) {
                OnTreeModelChanged(evt);
            }
        }

        protected void OnTreeModelChanged(TreeModelChangeEventArgs e) {
            if (TreeModelChanged != null) {
                TreeModelChanged(this, e);
            }
        }
    }
    #endregion ReservationTreeModel
}

}
