namespace ILOG.Views.Windows.Forms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Security.Permissions;
    using ILOG.Views.Internal;
    using ILOG.Views.Internal.Collections;

    using System.ComponentModel.Design.Serialization;
    using System.Drawing.Design;
    using ILOG.Views.Windows.Forms.Design;
    using System.Collections;

    /// <summary>
    /// Displays a hierarchical table of data.
    /// </summary>
    public partial class TreeTable : System.Windows.Forms.Control, IRowController,
                                     System.ComponentModel.ISupportInitialize
    {

        // TreeTable

        #region TreeTable

        private void RecomputeRowIndexesAndPositions(int index)
        {
            // Row positions are cumulative: each row starts where the previous one ends, so
            // recomputation from index must begin from the row just before it. Example: heights
            // 20, 20, 30 give positions 0, 20, 40.
            TableRow previous = (index == 0) ? null : (TableRow)_rows[index - 1];
            int count = RowCount;
            for (int i = index; i < count; i++) {
                TableRow row = (TableRow)_rows[i];
                // Every row from index onward gets its index and position rewritten, so an insert
                // or delete near the top costs a pass over all later rows.
                row.index = i;
                row.position = (previous == null) ? 0 : previous.position + previous.height;
                previous = row;
            }
        }

        private int PositionFromRowIndex(int rowIndex)
        {
            int count = _rows.Count;
            // With no rows every position is 0, including the one past the end.
            if (count == 0)
                return 0;
            // rowIndex equal to the row count is accepted and yields the bottom edge of the last
            // row, so callers can ask for the position just past the end. With positions 0, 20, 40
            // and last height 30 the result is 70.
            if (rowIndex == count) {
                TableRow lastRow = GetRow(count - 1);
                return lastRow.position + lastRow.height;
            }
            else
                return GetRow(rowIndex).position;
        }

        // Indexes come from a set of visible cells
        private int RowIndexFromPosition(int position)
        {
            int count = _rows.Count;
            if (count == 0)
                return 0;
            else {
                // Procedure : binary search
                int lower_index = 0;
                // The search range is half open, [lower_index, higher_index), and it ends on the
                // first row whose bottom edge lies below position.
                int higher_index = count;
                while (higher_index > lower_index) {
                    int test_index = (lower_index + higher_index) / 2;
                    int test_p;
                    // The last row has no successor, so its bottom edge is computed from its own
                    // position and height.
                    if (test_index + 1 >= count)
                        test_p = GetRow(test_index).position + GetRow(test_index).height;
                    else
                        test_p = GetRow(test_index + 1).position;
                    // A position on a row boundary belongs to the lower row, because the bottom
                    // edge of a row is excluded. With positions 0, 20, 40: position 20 gives row
                    // 1, position 19 gives row 0.
                    if (position < test_p)
                        higher_index = test_index;
                    else
                        lower_index = test_index + 1;
                }
                // A position past the bottom of the last row returns the row count, one past the
                // last valid index; a negative position returns 0.
                return lower_index;
            }
        }

        private TableRow GetRow(int rowIndex) {
            return (TableRow)_rows[rowIndex];
        }

        /// <summary>
        /// Returns all the visible descendants of a node.
        /// </summary>
        private ArrayList GetVisibleRows(object node)
        {
            // The result is a flat list in display order, with each child followed by its visible
            // descendants.
            ArrayList results = new ArrayList(2048);
            ComputeVisibleRows(node, results);
            return results;
        }
        /// <summary>
        /// Passing a null list only counts the rows and collects nothing; the return value is the
        /// number of visible rows below node, node itself excluded.
        /// </summary>
        private int ComputeVisibleRows(object node, ArrayList list)
        {
            int count = _view.GetChildCount(node);
            int result = 0;
            for (int i = 0; i < count; i++) {
                object child = _view.GetChild(node, i);
                // In normal mode a parent is listed before its children.
                if (!_hideExpandedParents) {
                    if (list != null) {
                        list.Add(child);
                    }
                    result++;
                }
                bool childExpanded = IsRowExpanded(child);
                if (childExpanded) {
                    result += ComputeVisibleRows(child,list);
                }
                // When expanded parents are hidden, a child is listed only if it is a leaf or is
                // collapsed, and it comes after the rows of its own subtree, which are empty in
                // those cases.
                if (_hideExpandedParents) {
                    if (_view.IsLeaf(child) || !childExpanded) {
                        if (list != null) {
                            list.Add(child);
                        }
                        result++;
                    }
                }
            }
            return result;
        }

        private int GetVisibleRowCount(object node) {
            return ComputeVisibleRows(node, null);
        }

        /// <summary>
        /// The new rows are inserted as one contiguous block at index; the last argument of
        /// InsertRows is false here, while move and refresh pass true.
        /// </summary>
        private void AddNodesInternal(object node, int index, object[] children)
        {
            ArrayList allNewRows = new ArrayList(2048);
            for (int i = 0; i < children.Length; i++) {
                // When expanded parents are hidden, the child row is inserted after its descendants,
                // and only when it is a leaf or collapsed.
                if (!_hideExpandedParents) {
                    allNewRows.Add(children[i]);
                }
                // Descendants are added only when AutoExpand is set, because a newly added node's
                // expanded state is shown by AutoExpand alone.
                if (AutoExpand) {
                    allNewRows.AddRange(GetVisibleRows(children[i]));
                }
                if (_hideExpandedParents && (_view.IsLeaf(children[i]) || !AutoExpand)) {
                    allNewRows.Add(children[i]);
                }
            }
            InsertRows(index, allNewRows, false);
        }

        /// <summary>
        /// Removes the contiguous block of rows that held the deleted children of node, starting at
        /// the removal index in the parent.
        /// </summary>
        private void RemoveNodesInternal(object node, int index, object[] children)
        {
            // we need to compute the lower and upper bound of the row to delete
            // lets compute first its lower bound
            int rowIndex;
            // No children means nothing was removed, so the rows stay as they are.
            if (children.Length == 0) {
                return;
            }
            else if (children[0] != null) {
                // When the deleted child is known, its row marks the start of the block.
                rowIndex = IndexOfRow(children[0]);
            }
            else {
                // Case of a dynamic model from a reader
                object rowPrevious;
                // At index 0 the block starts right after the parent's own row, or at row 0 when
                // the parent is the root, which has no row.
                if (index == 0) {
                    rowPrevious = node;
                }
                else {
                    rowPrevious = GetChild(node, index - 1);
                    // The block starts after the deepest last descendant of the sibling before the
                    // removed range.
                    object rowLastDescendant = GetLastDescendant(rowPrevious);
                    if (rowLastDescendant != null)
                        rowPrevious = rowLastDescendant;
                }
                rowIndex = (rowPrevious == null) ? 0 : IndexOfRow(rowPrevious) + 1;
            }

            // then compute its upper-bound
            object nextVisible;
            bool wasExpanded;
            // If a sibling follows the removed range, its row marks the end of the block.
            if (index < GetChildCount(node)) {
                nextVisible = GetChild(node, index);
            }
            else if (node != null) {
                // The stored expanded state is flipped for a moment so GetNextVisible skips the
                // parent's subtree, then flipped back right after; removing a node's last child
                // must not change what is stored for it.
                wasExpanded = IsRowExpanded(node);
                // In leaf situation, we don't want this to change the stored state
                if (wasExpanded) {
                    if (AutoExpand)
                        _expandedCollapsedRows.Add(node);
                    else
                        _expandedCollapsedRows.Remove(node);
                }
                nextVisible = GetNextVisible(node);
                // In leaf situation, we don't want this to change the stored state
                if (wasExpanded) {
                    if (AutoExpand)
                        _expandedCollapsedRows.Remove(node);
                    else
                        _expandedCollapsedRows.Add(node);
                }
            }
            else {
                nextVisible = null;
            }
            // With no following visible row, the block runs to the end of the table.
            int nextVisibleIndex =
                (nextVisible == null) ? (RowCount - 1) : (IndexOfRow(nextVisible) - 1);
            // The count is last minus first plus one, inclusive; for example rows 5 through 8
            // remove 4 rows.
            RemoveRows(rowIndex, nextVisibleIndex - rowIndex + 1, false);
        }

        /// <summary>
        /// Gets or sets the index of the current column.
        /// </summary>
        /// <seealso cref="CurrentCellChanged"/>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CurrentColumn {
            get {
                return _currentCol;
            }
            // Only a real change goes through SetCurrentCell, which validates the range and raises
            // CurrentCellChanged.
            set {
                if (_currentCol != value) {
                    SetCurrentCell(_currentRow, value);
                }
            }
        }

        /// <summary>
        /// Occurs when the current cell is changed on the control.
        /// </summary>
        [Description("Occurs when the current cell is changed on the control.")]
        [Category("Property Changed")]
        public event System.EventHandler CurrentCellChanged
        {
            add { this.Events.AddHandler(EventCurrentCellChanged, value); }
            remove { this.Events.RemoveHandler(EventCurrentCellChanged, value); }
        }

        /// <summary>
        /// Sets the index of the current row.
        /// </summary>
        /// <seealso cref="CurrentCellChanged"/>
        public void SetCurrentCell(int row, int column)
        {
            int rowCount = RowCount;
            int columnCount = Columns.Count;
            // Row and column may be 0 when their counts are 0; otherwise each must lie within 0
            // and count minus 1. Anything else throws IndexOutOfRangeException.
            if ((rowCount == 0 && row != 0)
                || (columnCount == 0 && column != 0)
                || ((rowCount != 0)
                    && (row < 0 || row >= rowCount))
                || ((columnCount != 0) && (column < 0 || column >= columnCount))) {
                throw new IndexOutOfRangeException("row or column is out of range");
            }
            // A repeated call with the same cell does nothing and raises no event.
            if ((_currentRow != row) || (_currentCol != column)) {
                // Editing is validated before the cell moves, so the edit belongs to the old cell.
                InternalValidateEditing();
                // Both the old and the new current rows are repainted, so the focus mark is drawn
                // in the new place and cleared from the old one. There are no rows to repaint when
                // the table is empty.
                if (rowCount != 0)
                    InvalidateRow(_currentRow);
                _currentRow = row;
                _currentCol = column;
                if (rowCount != 0)
                    InvalidateRow(_currentRow);
                OnCurrentCellChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Triggers the <see cref="CurrentCellChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Components that derive from this class may overrride the method <see cref="OnCurrentCellChanged"/>
        /// instead of adding an event handler for <see cref="CurrentCellChanged"/>.
        /// </remarks>
        /// <seealso cref="CurrentCellChanged"/>
        protected virtual void OnCurrentCellChanged(EventArgs e) {
            FireEvent(EventCurrentCellChanged, e);
        }

        /// <summary>
        /// Gets the tree view object corresponding to the tree model.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeModelView TreeModelView {
            get {
                return _view;
            }
        }

        /// <summary>
        /// Gets and sets the tree model object to display in the table.
        /// </summary>
        [Category("Data"),
         Description("The Tree Model object that contains the data to display in the table.")]
        public ITreeModel TreeModel {
            get {
                return _view.TreeModel;
            }
            set {
                // Assigning the same model again does not rebuild the rows.
                if (_view.TreeModel != value) {
                    _view.TreeModel = value;
                    // The rows are rebuilt before TreeModelChanged is raised, so handlers see the
                    // rows of the new model.
                    RefreshFromModel();
                    OnTreeModelChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the TreeModel property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the TreeModel property is changed on the control.")]
        public event System.EventHandler TreeModelChanged
        {
            add { this.Events.AddHandler(EventTreeModelChanged, value); }
            remove { this.Events.RemoveHandler(EventTreeModelChanged, value); }
        }

        private void TreeChanged(object sender, TreeModelChangeEventArgs e) {
            switch (e.Action) {
                // Other actions are ignored.
                case TreeModelAction.Reset :
                    NodesReset(e);
                    break;
                case TreeModelAction.PropertyChange :
                    NodesChanged(e);
                    break;
                case TreeModelAction.Add :
                    NodesAdded(e);
                    break;
                case TreeModelAction.Delete :
                    NodesDeleted(e);
                    break;
                case TreeModelAction.Move :
                    NodesMoved(e);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Triggers the <see cref="TreeModelChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Components that derive from this class may overrride the method <see cref="OnTreeModelChanged"/>
        /// instead of adding an event handler for <see cref="TreeModelChanged"/>.
        /// </remarks>
        /// <seealso cref="TreeModelChanged"/>
        protected virtual void OnTreeModelChanged(EventArgs e) {
            FireEvent(EventTreeModelChanged, e);
        }

        /// <summary>
        /// Called whenever a node is moved, renamed, a node was inserted or nodes were removed.
        /// </summary>
        protected virtual void NodesMoved(TreeModelChangeEventArgs e) {
            // A move to the same parent at the same index changes nothing.
            if (e.Node == null ||
                (e.NewParent == e.OldParent && e.Index == e.OldIndex))
                return;

            // A root parent is null and maps to row 0; -1 means the parent has no visible row.
            int oldParentRow = (e.OldParent != null) ? IndexOfRow(e.OldParent) : 0;
            int newParentRow = (e.NewParent != null) ? IndexOfRow(e.NewParent) : 0;
            // If neither parent is visible the moved node shows up in no row, so the table stays
            // as it is.
            if ((oldParentRow == -1) && (newParentRow == -1))
                return;

            ArrayList newRows = new ArrayList();

            // The moved node and, if expanded, its visible subtree move as one block of rows.
            newRows.Add(e.Node);
            if (IsRowExpanded(e.Node)) {
                newRows.AddRange(GetVisibleRows(e.Node));
            }

            // The current cell, selection and first visible row are saved by their values, not by
            // their indexes, because the indexes shift when rows move.
            object currentValue =
                (RowCount > 0)
                ? GetValueAt(CurrentRow)
                : null;
            int currentColumn = CurrentColumn;

            // take a lazy copy of the selection
            HashSet copyOfSelectedRows =
                (HashSet)_selectedRows.Clone();

            // take a lazy copy of the first visible value
            object firstValue =
                (RowCount > 0)
                ? GetValueAt(FirstVisibleRow)
                : null;

            // remove rows if parent was expanded
            if (oldParentRow != -1) {
                // The node's rows appear only when the old parent is expanded; a collapsed parent
                // is only repainted, which can change its expand mark.
                if (IsRowExpanded(e.OldParent)) {
                    int rowIndex = IndexOfRow(e.Node);
                    RemoveRows(rowIndex, newRows.Count, true);
                }
                else {
                    if (CanInvalidate)
                        InvalidateRow(oldParentRow);
                    OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change, oldParentRow));
                }
            }
            if (newParentRow != -1) {
                if (IsRowExpanded(e.NewParent)) {
                    // The node's new place follows its previous visible row, or is row 0 when
                    // there is none.
                    object previousVisible = GetPreviousVisible(e.Node);
                    int rowIndex =
                        (previousVisible == null)
                        ? 0
                        : (IndexOfRow(previousVisible) + 1);
                    InsertRows(rowIndex, newRows, true);
                }
                else {
                    if (CanInvalidate)
                        InvalidateRow(newParentRow);
                    OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change, newParentRow));
                }
            }
            // restore current cell
            if (currentValue != null) {
                int currentRow = IndexOfRow(currentValue);
                if (currentRow != -1) {
                    SetCurrentCell(currentRow, currentColumn);
                }
            }

            // restore selection
            foreach (TableRow row in copyOfSelectedRows) {
                int rowIndex = IndexOfRow(row.value);
                if (rowIndex != -1) {
                    SetSelected(rowIndex, true);
                }
            }
            // restore scroll position
            if (firstValue != null) {
                int firstRow = IndexOfRow(firstValue);
                if (firstRow != -1) {
                    FirstVisibleRow = firstRow;
                }
            }
        }

        /// <summary>
        /// Reset the column descriptors.
        /// </summary>
        private void ResetTableColumnDescriptors() {
            // Only columns bound through a non-empty MappingName that already hold a descriptor
            // are reset; the descriptor is looked up again later.
            foreach (TableColumn column in Columns) {
                // we set the PropertyDescriptor to null in order to recompute it
                // if the column is bound to a property.
                if (column.MappingName != null && column.MappingName.Length > 0 &&
                    column.PropertyDescriptor != null)
                    column.ResetPropertyDescriptor();
            }
        }

        /// <summary>
        /// Called whenever some nodes have been added or deleted.
        /// </summary>
        protected virtual void NodesReset(TreeModelChangeEventArgs e) {
            // If the root is reset, refresh the whole table, and notify
            // column properties of this reset event.
            if (e.Node == null) {
                // A root reset resets the column descriptors before the rows are rebuilt, since
                // the item properties may have changed.
                ResetTableColumnDescriptors();
                RefreshNode(null);
            }
            // If children are specified for the event, refresh these nodes.
            else if (e.Children != null) {
                foreach (object node in e.Children)
                    RefreshNode(node);
            }
            // Otherwise, refresh the specified node.
            else
                RefreshNode(e.Node);
        }

        /// <summary>
        /// Called whenever some nodes have been deleted.
        /// </summary>
        protected virtual void NodesDeleted(TreeModelChangeEventArgs e) {

            // The node is still in the model at this point, so IsRowVisible and IsRowExpanded
            // still work on it.
            if (IsRowVisible(e.Node)) {
                // not yet deleted from the model.
                bool expanded =
                    IsRowExpanded(e.Node);
                if (expanded) {
                    RemoveNodesInternal(e.Node,
                                        e.Index,
                                        e.Children);
                }
                else if (CanInvalidate) {
                    InvalidateRow(IndexOfRow(e.Node));
                }
            }
            // Cached state for nodes no longer in the view is dropped, even when the parent is not
            // visible.
            UpdateExpandedCollapsedRows();
            UpdateTableRowsCache();
        }

        /// <summary>
        /// Called whenever some nodes have been inserted.
        /// </summary>
        protected virtual void NodesAdded(TreeModelChangeEventArgs e) {
            if (IsRowVisible(e.Node)) {
                bool isExpanded = IsRowExpanded(e.Node);
                if (isExpanded) {
                    // Children are taken as a contiguous run, and the block is inserted after the
                    // row that precedes the first new child. A null or empty Children would fail
                    // here.
                    object firstVisible = e.Children[0];
                    object previous = GetPreviousVisible(firstVisible);
                    int rowIndex = (previous == null) ? 0 : IndexOfRow(previous) + 1;
                    AddNodesInternal(e.Node, rowIndex, e.Children);
                }
                else if (CanInvalidate) {
                    InvalidateRow(IndexOfRow(e.Node));
                }
            }
        }

        /// <summary>
        /// Determines whether a change of the specified property requires whole rows to be repainted.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        /// <returns>True when whole rows must be repainted, false otherwise.</returns>
        protected virtual bool ShouldInvalidateRow(string propertyName) {
            // A null property name or an empty table means any property could have changed, so
            // whole rows are repainted.
            if (propertyName == null || RowCount == 0) {
                return true;
            }
            // look for the first non null value to inspect its properties
            object value = null;
            int index = 0;
            // The first non-null row value is used as a sample of the item type, on the assumption
            // that all rows share its properties.
            value = GetValueAt(index++);
            while (value == null && index < RowCount) {
                value = GetValueAt(index++);
            }
            if (value == null) {
                return true;
            }
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value);
            if (properties != null) {
                PropertyDescriptor descriptor = properties.Find(propertyName, false);
                if (descriptor != null) {
                    RefreshPropertiesAttribute refresh =
                        (RefreshPropertiesAttribute)descriptor.Attributes[typeof(RefreshPropertiesAttribute)];
                    // Whole rows are repainted only when the property is marked
                    // RefreshProperties.All or Repaint. An unknown property name falls through to
                    // false, so only the affected columns are repainted.
                    return refresh != null && refresh.RefreshProperties != RefreshProperties.None;
                }
            }
            return false;
        }

        /// <summary>
        /// Called whenever some nodes have changed.
        /// </summary>
        protected virtual void NodesChanged(TreeModelChangeEventArgs e) {

            // An empty table has nothing to repaint.
            if (RowCount == 0) {
                return;
            }
            // cache indexes of the changed nodes
            int[] indexes =
                (e.Nodes != null)
                ? new System.Int32[e.Nodes.Length]
                : null;
            if (indexes != null) {
                int index = 0;
                foreach (object node in e.Nodes) {
                    // A node that has no visible row gets -1; it is passed on to the columns as is
                    // and filtered out before repainting.
                    indexes[index++] = IndexOfRow(node);
                }
            }
            bool shouldInvalidateRow =
                ShouldInvalidateRow(e.Property);
            // we just notify the column
            foreach (TableColumn column in Columns) {
                // only send defined propertyname if we do not need to repaint the row
                column.RowsChanged(e.Nodes,
                                   indexes,
                                   shouldInvalidateRow ? null : e.Property);
            }
            // now we do repaint
            if (e.Nodes == null) {
                // the change applies to all rows
                if (CanInvalidate) {
                    if (shouldInvalidateRow) {
                        StopEditing();
                        InternalInvalidate();
                    }
                    else {
                        // invalidate columns individually
                        for (int i = 0; i < Columns.Count; i++) {
                            TableColumn column = Columns[i];
                            if (column.ShouldInvalidateColumn(e.Property)) {
                                // An edit in progress is stopped only when the column being edited
                                // is repainted, and never while the editor itself is writing the
                                // value, since that change comes from the edit.
                                if (_editingColumn == i &&
                                    !_settingValueWithEditor) {
                                    StopEditing();
                                }
                                InvalidateColumn(column);
                            }
                        }
                    }
                }
                OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change));
            }
            else {
                // invalidate only a few rows
                ArrayList allIndexes =
                    new ArrayList(e.Nodes.Length);
                foreach (int index in indexes) {
                    if (index != -1) {
                        allIndexes.Add(index);
                    }
                }
                int[] verifiedIndexes =
                    (int[])allIndexes.ToArray(typeof(int));

                if (shouldInvalidateRow) {
                    // At 50 changed rows or more, the table repaints everything at once instead of
                    // row by row.
                    if (verifiedIndexes.Length < 50) {
                        foreach (int rowIndex in verifiedIndexes) {
                            if (_editingRow == rowIndex &&
                                !_settingValueWithEditor) {
                                StopEditing();
                            }
                            InvalidateRow(rowIndex);
                            OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change, rowIndex));
                        }
                    }
                    else {
                        // maybe more efficient to invalidate everything
                        StopEditing();
                        InternalInvalidate();
                        OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change));
                    }
                }
                else {
                    for (int i = 0; i < Columns.Count; i++) {
                        TableColumn column = Columns[i];
                        if (column.ShouldInvalidateColumn(e.Property)) {
                            // Same 50-row threshold, applied per column: at or above it the whole
                            // column is repainted.
                            if (verifiedIndexes.Length < 50) {
                                foreach (int rowIndex in verifiedIndexes) {
                                    // Editing stops only if the exact cell being edited changes
                                    // and the editor is not the source of the change.
                                    if (IsEditing() && _editingRow == rowIndex && _editingColumn == i &&
                                        !_settingValueWithEditor) {
                                        StopEditing();
                                    }
                                    InvalidateCell(rowIndex, i);
                                    OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change, rowIndex));
                                }
                            }
                            else {
                                // maybe more efficient to invalidate the column
                                if (_editingColumn == i &&
                                    !_settingValueWithEditor) {
                                    StopEditing();
                                }

                                InvalidateColumn(i);
                                OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Change));
                            }
                        }
                    }
                }
            }
        }

        #region TreeTable

        private void UpdateTableRowsCache() {
            // The cache is copied first because entries are removed while its keys are being
            // listed.
            Hashtable newTableRowsCache =
                (Hashtable)_tableRowsCache.Clone();
            foreach (object key in newTableRowsCache.Keys) {
                // An entry is kept only while its node is in the view and has no visible row;
                // visible nodes already hold their TableRow in the row list.
                if (!_view.Contains(key) ||
                        IndexOfRow(key) != -1) {
                    _tableRowsCache.Remove(key);
                }
            }
        }

        private void UpdateExpandedCollapsedRows() {

            // The set is copied first so nodes can be removed from the original while going
            // through it.
            HashSet newExpandedCollapsedRows =
                (HashSet)_expandedCollapsedRows.Clone();
            foreach (object node in newExpandedCollapsedRows) {
                if (!_view.Contains(node)) {
                    _expandedCollapsedRows.Remove(node);
                }
            }
        }
        #endregion

        /// <summary>
        /// Update the table rows based on the internal expanded/collapsed state.
        /// </summary>
        private void RefreshNode(object node) {
            // The same save and restore by value as in NodesMoved, because a refresh can rebuild
            // every row.
            object currentValue =
                (RowCount > 0)
                ? GetValueAt(CurrentRow)
                : null;
            int currentColumn = CurrentColumn;

            // take a lazy copy of the selection
            HashSet copyOfSelectedRows =
                (HashSet)_selectedRows.Clone();

            // take a lazy copy of the first visible value
            object firstValue =
                (RowCount > 0)
                ? GetValueAt(FirstVisibleRow)
                : null;

            if (node == null) {
                IList newRows             = GetVisibleRows(null);

                // Memoize all the rows for clone operations
                for (int i = 0; i < RowCount; ++i)
                    _tableRowsCache[GetValueAt(i)] = GetRow(i);

                SetRows(newRows, true);
            }
            else if (IsRowVisible(node)) {
                bool isExpanded = IsRowExpanded(node);
                int rowIndex = IndexOfRow(node);
                // An expanded node is refreshed by removing all of its descendant rows and
                // inserting them again from the model; the node's own row stays.
                if (isExpanded) {
                    // remove old rows
                    int firstIndex = rowIndex + 1;
                    // In leaf situation, we don't want this to change the stored state
                    if (AutoExpand)
                        _expandedCollapsedRows.Add(node);
                    else
                        _expandedCollapsedRows.Remove(node);

                    object nextVisible = GetNextVisible(node);
                    int lastIndex =
                        (nextVisible == null)
                        ? (RowCount - 1)
                        : (IndexOfRow(nextVisible) - 1);

                    RemoveRows(firstIndex,
                               lastIndex - firstIndex + 1,
                               true);

                    // In leaf situation, we don't want this to change the stored state
                    if (GetChildCount(node) != 0) {
                        if (AutoExpand)
                            _expandedCollapsedRows.Remove(node);
                        else
                            _expandedCollapsedRows.Add(node);
                        IList newRows = GetVisibleRows(node);

                        InsertRows(firstIndex, newRows, true);
                    }
                }
                else {
                    InvalidateRow(rowIndex);
                }
            }

            // restore current cell
            if (currentValue != null) {
                int currentRow = IndexOfRow(currentValue);
                if (currentRow != -1) {
                    SetCurrentCell(currentRow, currentColumn);
                }
            }

            // restore selection
            foreach (TableRow row in copyOfSelectedRows) {
                int rowIndex = IndexOfRow(row.value);
                if (rowIndex != -1) {
                    SetSelected(rowIndex, true);
                }
            }
            // restore scroll position
            if (firstValue != null) {
                int firstRow = IndexOfRow(firstValue);
                if (firstRow != -1) {
                    FirstVisibleRow = firstRow;
                }
            }
            // The cache is pruned after the restore, so rows that became visible again no longer
            // hold cache entries.
            UpdateTableRowsCache();
            UpdateExpandedCollapsedRows();
        }

        /// <summary>
        /// Update the table rows from the model tree based on
        /// the internal exanded/collapsed state.
        /// </summary>
        private void RefreshFromModel() {
            // A new model starts with all stored expanded or collapsed state cleared and an empty
            // row cache.
            _expandedCollapsedRows.Clear();

            _tableRowsCache.Clear();

            IList newRows = GetVisibleRows(null);

            SetRows(newRows, false);

            // The fields are set directly, so no validation takes place and CurrentCellChanged is
            // not raised.
            _currentRow = 0;
            _currentCol = 0;
        }

#pragma warning disable 0618

        private void SetFlag(ulong flag, bool value) {
            if (value)
                _flags |= flag;
            else
                _flags &= ~flag;
        }

        private bool GetFlag(ulong flag) {
            return (_flags & flag) != 0;
        }

        private bool InternalDesignMode
        {
            get
            {
                ISite designSite = DesignSite;
                // With a design host, design mode is read from the host's site instead of the
                // table's own.
                return designSite != null && designSite.DesignMode;
            }
        }

        /// <summary>
        /// Sets the control hosting the table at design time.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void SetDesignHost(Control host)
        {
            _designHost = host;
        }

        private ISite DesignSite
        {
            get
            {
                if (_designHost != null)
                {
                    return _designHost.Site;
                }
                else
                {
                    return this.Site;
                }
            }
        }
#pragma warning restore 0618

        // Columns Property

        /// <summary>
        /// Gets the collection of columns.
        /// </summary>
        [
        Description("The collection of columns."),
        Category("Appearance"),
        MergableProperty(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Editor(typeof(ILOG.Views.Windows.Forms.Design.TableColumnCollectionEditor), typeof(UITypeEditor))
        ]
        public TableColumnCollection Columns {
            get {
                return _columns;
            }
        }

        /// <summary>
        /// Create columns.
        /// </summary>
        /// <remarks>
        /// The default method creates an empty array.
        /// </remarks>
        protected virtual TableColumn[] CreateDefaultColumns ()
        {
            // The default is an empty array, so ResetColumns leaves no columns unless a subclass
            // overrides this.
            TableColumn [] empty = new TableColumn[0];
            return empty;
        }

        internal bool ShouldSerializeColumns() {
            return _columnsModified;
        }

        internal void ResetColumns() {
            // The old columns are copied out before Clear so they can still be disposed
            // afterwards.
            TableColumn[] toDispose = new TableColumn[Columns.Count];
            Columns.CopyTo(toDispose, 0);
            Columns.Clear();
            Columns.AddRange(CreateDefaultColumns());
            // After a reset the columns count as unmodified and are no longer serialized, until
            // the collection changes again.
            _columnsModified = false;

            // Columns are disposed or removed from the container only in design mode, and only
            // those that have a site.
            if (InternalDesignMode) {
                // dispose removed columns
                // because dispose should not be called if site is null
                foreach (TableColumn column in toDispose) {
                    if (column.Site != null) {
                        column.Dispose();
                    }
                }
                foreach (TableColumn column in Columns) {
                    if (column.Site != null) {
                        column.Site.Container.Remove(column);
                    }
                }
            }
        }

        /// <summary>
        /// Called when a column has changed.
        /// </summary>
        /// <param name="column">The changed column.</param>
        /// <param name="size">True when the size has changed, false otherwise.</param>
        protected internal virtual void ColumnChanged(TableColumn column, bool size) {
            // Changes made during initialization cause no repaint or scroll update.
            if (IsInitializing())
                return;

            // A width change moves every later column, so scrolling is updated and the whole
            // control repainted; other changes repaint only this column.
            if (size) {
                UpdateScroll();
                InternalInvalidate();
            }
            else {
                InvalidateColumn(column);
            }
        }

        internal void ColumnCollectionChanging(TableColumnsChangeEventArgs e) {
            StopEditing();
            // The current column goes back to 0, since its index may no longer exist.
            _currentCol = 0;
        }

        internal void ColumnCollectionChanged(TableColumnsChangeEventArgs e) {
            switch (e.Action) {
            case TableColumnsChangeAction.ColumnsAdded :
                foreach (TableColumn column in e.Columns) {
                    column.SetTable(this);
                }
                break;
            case TableColumnsChangeAction.ColumnsCleared :
            case TableColumnsChangeAction.ColumnsRemoved :
                foreach (TableColumn column in e.Columns) {
                    column.SetTable(null);
                }
                break;
            case TableColumnsChangeAction.ColumnReplaced :
                e.OldColumn.SetTable(null);
                e.NewColumn.SetTable(this);
                break;
            }

            // for the designer
            ISite designSite = DesignSite;

            // At design time every column without a site is added to the designer container, so it
            // shows up as a component and is serialized.
            if (designSite != null) {
                // add new columns to the site container
                foreach (TableColumn column in Columns) {
                    if (column.Site == null) {
                        designSite.Container.Add(column);
                    }
                }
            }
            _columnsModified = true;
            // updateScroll and invalidate only if not moving.
            if (!GetFlag(FlagMovingColumn)) {
                UpdateScroll();
                InternalInvalidate();
            }
        }

        private int GetColumnsWidth() {
            int width = 0;
            foreach (TableColumn column in Columns) {
                width += column.Width;
            }
            return width;
        }

        private void InitColors()
        {
            _backgroundColor = System.Drawing.SystemColors.AppWorkspace;
            // Color.Empty means the color follows BackColor.
            _alternatingBackColor = System.Drawing.Color.Empty;
            _groupBackColor = System.Drawing.Color.Empty;
            _gridLineColor       = System.Drawing.SystemColors.Control;

            _selectionBackColor = System.Drawing.SystemColors.Highlight;
            _selectionForeColor = System.Drawing.SystemColors.HighlightText;

            _headerBackColor= System.Drawing.SystemColors.Control;
            _headerForeColor= System.Drawing.SystemColors.ControlText;

            BackColor = System.Drawing.SystemColors.Window;
            ForeColor = System.Drawing.SystemColors.WindowText;
        }

#pragma warning disable 0633
        /// <include file='TreeTableDoc.xml' path='Members[@name="BackColor"]/*'/>
#pragma warning restore 0633
        [
        Category("Colors"),
        Description("The background color."),
        RefreshProperties(RefreshProperties.All),
        DefaultValue(typeof(Color), "Window"),
        Localizable(true)
        ]
        public override System.Drawing.Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }

        /// <summary>
        /// Resets the BackColor property to <c>SystemColors.Window</c>.
        /// </summary>
        /// <seealso cref="BackColor"/>
        public override void ResetBackColor () {
            BackColor = System.Drawing.SystemColors.Window;
        }

        protected override void OnBackColorChanged(EventArgs e) {
            base.OnBackColorChanged(e);
            // An alternating or group color left empty follows BackColor, so a change to BackColor
            // also changes them and raises their events.
            if (_alternatingBackColor == Color.Empty) {
                InternalInvalidate();
                OnAlternatingBackColorChanged(EventArgs.Empty);
            }
            if (_groupBackColor == Color.Empty) {
                InternalInvalidate();
                OnGroupBackColorChanged(EventArgs.Empty);
            }
        }

        private void FireEvent(object key, EventArgs e) {
            // Handlers are stored in the control's Events list under a key, so events without
            // subscribers use no field.
            EventHandler handler = (EventHandler)Events[key];
            if (handler != null) {
                handler(this, e);
            }
        }
        /// <summary>
        /// Gets and sets the alternating background color.
        /// </summary>
        [
        Category("Colors"),
        Description("The alternating background color."),
        AmbientValue(typeof(Color),""),
        Localizable(true)
        ]
        public System.Drawing.Color AlternatingBackColor
        {
            get {
                // An empty color reads back as BackColor, so the getter never returns Color.Empty.
                return (_alternatingBackColor == Color.Empty) ?
                       BackColor :
                       _alternatingBackColor;
            }
            set {
                if (_alternatingBackColor != value) {
                    _alternatingBackColor = value;
                    InternalInvalidate();
                    OnAlternatingBackColorChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the AlternatingBackColor property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the AlternatingBackColor property is changed on the control.")]
        public event System.EventHandler AlternatingBackColorChanged
        {
            add { this.Events.AddHandler(EventAlternatingBackColorChanged, value); }
            remove { this.Events.RemoveHandler(EventAlternatingBackColorChanged, value); }
        }
        /// <summary>
        /// Triggers the <see cref="AlternatingBackColorChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Components that derive from this class may overrride the method <see cref="OnAlternatingBackColorChanged"/>
        /// instead of adding an event handler for <see cref="AlternatingBackColorChanged"/>.
        /// </remarks>
        /// <seealso cref="AlternatingBackColorChanged"/>
        protected virtual void OnAlternatingBackColorChanged(EventArgs e) {
            FireEvent(EventAlternatingBackColorChanged, e);
        }

        private bool ShouldSerializeAlternatingBackColor() {
            // Only an explicitly set color is serialized; an empty one follows BackColor.
            return _alternatingBackColor != Color.Empty;
        }

        /// <summary>
        /// Gets and sets the background color for rows groups.
        /// </summary>
        [
        Category("Colors"),
        Description("The background color for rows groups."),
        AmbientValue(typeof(Color),""),
        Localizable(true)
        ]
        public System.Drawing.Color GroupBackColor
        {
            get {
                return (_groupBackColor == Color.Empty) ?
                       BackColor :
                       _groupBackColor;
            }
            set {
                if (_groupBackColor != value) {
                    _groupBackColor = value;
                    InternalInvalidate();
                    OnGroupBackColorChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the GroupBackColor property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the GroupBackColor property is changed on the control.")]
        public event System.EventHandler GroupBackColorChanged
        {
            add { this.Events.AddHandler(EventGroupBackColorChanged, value); }
            remove { this.Events.RemoveHandler(EventGroupBackColorChanged, value); }
        }
        /// <summary>
        /// Triggers the <see cref="GroupBackColorChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Components that derive from this class may overrride the method <see cref="OnGroupBackColorChanged"/>
        /// instead of adding an event handler for <see cref="GroupBackColorChanged"/>.
        /// </remarks>
        /// <seealso cref="GroupBackColorChanged"/>
        protected virtual void OnGroupBackColorChanged(EventArgs e) {
            FireEvent(EventGroupBackColorChanged, e);
        }

        private bool ShouldSerializeGroupBackColor() {
            return _groupBackColor != Color.Empty;
        }

        /// <include file='TreeTableDoc.xml' path='Members[@name="ForeColor"]/*'/>
        [
        Category("Colors"),
        Description("The foreground color."),
        DefaultValue(typeof(Color), "WindowText"),
        Localizable(true)
        ]
        public override System.Drawing.Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }

        /// <summary>
        /// Resets the ForeColor property to <c>SystemColors.WindowText</c>.
        /// </summary>
        /// <seealso cref="ForeColor"/>
        public override void ResetForeColor ()
        {
            ForeColor = System.Drawing.SystemColors.WindowText;
        }

        /// <summary>
        /// Gets and sets the color of the non-row area of the grid.
        /// </summary>
        [
        Category("Colors"),
        Description("The color of the non-row area of the grid."),
        DefaultValue(typeof(Color), "AppWorkspace"),
        Localizable(true)
        ]
        public System.Drawing.Color BackgroundColor
        {
            get {
                return _backgroundColor;
            }
            set {
                if (_backgroundColor != value) {
                    _backgroundColor = value;
                    InternalInvalidate();
                    OnBackgroundColorChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the BackgroundColor property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the BackgroundColor property is changed on the control.")]
        public event System.EventHandler BackgroundColorChanged
        {
            add { this.Events.AddHandler(EventBackgroundColorChanged, value); }
            remove { this.Events.RemoveHandler(EventBackgroundColorChanged, value); }
        }
        /// <summary>
        /// Triggers the <see cref="BackgroundColorChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Components that derive from this class may overrride the method <see cref="OnBackgroundColorChanged"/>
        /// instead of adding an event handler for <see cref="BackgroundColorChanged"/>.
        /// </remarks>
        /// <seealso cref="BackgroundColorChanged"/>
        protected virtual void OnBackgroundColorChanged(EventArgs e) {
            FireEvent(EventBackgroundColorChanged, e);
        }

        /// <summary>
        /// Gets and sets the color of grid lines.
        /// </summary>
        [
        Category("Colors"),
        Description("The color of grid lines."),
        DefaultValue(typeof(Color), "Control"),
        Localizable(true)
        ]
        public System.Drawing.Color GridLineColor
        {
            get {
                return _gridLineColor;
            }
            set {
                if (_gridLineColor != value) {
                    _gridLineColor = value;
                    InternalInvalidate();
                    OnGridLineColorChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the GridLineColor property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the GridLineColor property is changed on the control.")]
        public event System.EventHandler GridLineColorChanged
        {
            add { this.Events.AddHandler(EventGridLineColorChanged, value); }
            remove { this.Events.RemoveHandler(EventGridLineColorChanged, value); }
        }
        /// <summary>
        /// Triggers the <see cref="GridLineColorChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Components that derive from this class may overrride the method <see cref="OnGridLineColorChanged"/>
        /// instead of adding an event handler for <see cref="GridLineColorChanged"/>.
        /// </remarks>
        /// <seealso cref="GridLineColorChanged"/>
        protected virtual void OnGridLineColorChanged(EventArgs e) {
            FireEvent(EventGridLineColorChanged, e);
        }

        /// <summary>
        /// Gets and sets the background color of row and column headers.
        /// </summary>
        [
        Category("Colors"),
        Description("The background color of row and column headers."),
        DefaultValue(typeof(Color), "Control"),
        Localizable(true)
        ]
        public System.Drawing.Color HeaderBackColor
        {
            get {
                return _headerBackColor;
            }
            set {
                if (_headerBackColor != value) {
                    _headerBackColor = value;
                    InternalInvalidate();
                    OnHeaderBackColorChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the HeaderBackColor property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the HeaderBackColor property is changed on the control.")]
        public event System.EventHandler HeaderBackColorChanged
        {
            add { this.Events.AddHandler(EventHeaderBackColorChanged, value); }
            remove { this.Events.RemoveHandler(EventHeaderBackColorChanged, value); }
        }
        /// <summary>
        /// Triggers the <see cref="HeaderBackColorChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Components that derive from this class may overrride the method <see cref="OnHeaderBackColorChanged"/>
        /// instead of adding an event handler for <see cref="HeaderBackColorChanged"/>.
        /// </remarks>
        /// <seealso cref="HeaderBackColorChanged"/>
        protected virtual void OnHeaderBackColorChanged(EventArgs e) {
            FireEvent(EventHeaderBackColorChanged, e);
        }
        #endregion
    }
}
