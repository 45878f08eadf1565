/*
 * Runs a tree table's in-place cell editing, keyboard navigation and row selection, mouse-wheel
 * scrolling, row and column auto-sizing, on/off behaviour properties and column dragging. Keys
 * reach ProcessGridKey from ProcessDialogKey and OnKeyDown. ProcessGridKey moves the current cell
 * through SelectNextCell or ChangeSelection, opens an editor through EditCell, and commits or
 * cancels through InternalValidateEditing and StopEditing. EditCell picks an editor with
 * GetCellEditor, hosts its control as a child placed over the cell and subscribes to it. The
 * editor's EditingValidated writes the value back with SetValueAt, and its EditingStopped tears
 * everything down in RemoveEditor. Exceptions in the key, wheel and editor-leave handlers are
 * routed to the InteractionException event instead of escaping.
 */
namespace ILOG.Views.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Security.Permissions;

    public partial class TreeTable : Control, IRowController
        , ISupportInitialize
    {
        /// <summary>
        /// Bit masks tested by GetFlag and SetFlag. 1 and 2 are separate powers of two, so
        /// MultiSelect and ReadOnly each toggle their own bit without disturbing the other.
        /// </summary>
        private const ulong FlagMultiSelect = 1;
        private const ulong FlagReadOnly = 2;

        /// <summary>
        /// Edits a cell
        /// </summary>
        /// <param name="row">The cell row</param>
        /// <param name="column">The cell column</param>
        /// <param name="e">The eventArgs</param>
        /// <returns>True if valid cell</returns>
        private bool EditCell(int row, int column, EventArgs e)
        {
            // Any pending delayed tree edit is cancelled and any open edit is ended first, so the
            // table hosts at most one editor. StopEditing only asks the current editor to stop;
            // the teardown itself comes back through the EditingStopped handler attached below.
            StopTreeEditTimer();
            StopEditing();

            // Out-of-range coordinates return false before any state changes, so false means
            // nothing happened. A table with no rows or no columns always lands here.
            if (row < 0 || row >= RowCount || column < 0 || column >= Columns.Count)
            {
                return false;
            }

            // GetCellEditor is virtual. In this class it falls back to a default editor, but an
            // override may return null, so null is still handled.
            ITreeTableCellEditor editor = GetCellEditor(row, column);

            if (editor == null)
            {
                return false;
            }

            // The editor builds its control from the cell's current value and the row's selection
            // state. A null control means the editor produced nothing for this cell, and no state
            // has been changed yet.
            _editorComp = PrepareEditor(editor, row, column);

            if (_editorComp == null)
            {
                return false;
            }

            // EnsureVisible runs before GetCellBounds so that the bounds read below reflect any
            // scrolling it causes.
            EnsureVisible(row, column);

            // The editor control becomes a child of the table, so the Bounds set next are in the
            // table's client coordinates.
            Controls.Add(_editorComp);

            _editorComp.Bounds = GetCellBounds(row, column);

            // EditingRow and EditingColumn are recorded before the handlers are attached, because
            // OnEditingValidated and RemoveEditor read them to know which cell to write and
            // repaint.
            SetEditingCell(row, column);

            InvalidateCell(row, column);

            CellEditor = editor;

            // These subscriptions are undone in RemoveEditor. Removing with a freshly built
            // delegate works because delegates to the same method on the same instance compare
            // equal. The Leave subscription makes focus leaving the editor trigger validation.
            editor.EditingStopped += new EventHandler(OnEditingStopped);
            editor.EditingValidated += new EventHandler(OnEditingValidated);

            _editorComp.Leave += new EventHandler(OnLeaveEditing);

            // Focus moves into the editor only if it can take it; otherwise keystrokes keep
            // reaching the table.
            if (_editorComp.CanFocus)
                _editorComp.Focus();

            // BeginEdit is raised last, once the editor is wired, placed and focused.
            OnBeginEdit(EventArgs.Empty);

            return true;
        }

        /// <summary>
        /// Removes the cell editor
        /// </summary>
        private void RemoveEditor()
        {
            // With no active editor this returns at once, so a call after teardown has already
            // happened does nothing.
            ITreeTableCellEditor editor = CellEditor;

            if (editor == null)
            {
                return;
            }

            editor.EditingStopped -= new EventHandler(OnEditingStopped);
            editor.EditingValidated -= new EventHandler(OnEditingValidated);

            if (_editorComp != null)
            {
                _editorComp.Leave -= new EventHandler(OnLeaveEditing);

                // Removing the control from Controls takes it off the table; the control is not
                // disposed here.
                Controls.Remove(_editorComp);
            }

            CellEditor = null;
            _editorComp = null;

            // The old cell is invalidated while EditingRow and EditingColumn still name it.
            // Swapping these two lines would invalidate (-1, -1) instead of the edited cell.
            InvalidateCell(EditingRow, EditingColumn);
            SetEditingCell(-1, -1);

            // Focus comes back to the table when nothing else holds it, so keyboard navigation
            // continues without a click.
            if (!Focused && CanFocus)
            {
                Focus();
            }

            // EndEdit pairs with the BeginEdit raised at the end of EditCell.
            OnEndEdit(EventArgs.Empty);
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="GetValueAt"]/*' />
        public object GetValueAt(int row, int column)
        {
            // Cell data is read through the column object, so the column decides how a row maps to
            // a value. In this file the editing code reads cells only through this method and
            // writes them only through SetValueAt.
            return Columns[column].GetColumnValueAtRow(row);
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="SetValueAt"]/*' />
        public void SetValueAt(object value, int row, int column)
        {
            Columns[column].SetColumnValueAtRow(row, value);
        }

        /// <summary>
        /// Prepares the editor
        /// </summary>
        /// <param name="editor">The editor</param>
        /// <param name="row">the row</param>
        /// <param name="column">The column</param>
        /// <returns></returns>
        private Control PrepareEditor(ITreeTableCellEditor editor, int row, int column)
        {
            // The editor gets the table, the column's current value for this row, whether the row
            // is selected, and the cell coordinates.
            Control ed = editor.GetEditorControl(this, GetValueAt(row, column), IsSelected(row), row, column);

            return ed;
        }

        /// <summary>
        /// Callback
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arg</param>
        private void OnEditingStopped(object sender, EventArgs e)
        {
            // Tearing down on EditingStopped covers both paths that end an edit. Escape goes
            // through StopEditing, and a successful InternalValidateEditing also ends by calling
            // StopEditing on the editor.
            RemoveEditor();
        }

        /// <summary>
        /// Callback
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arg</param>
        private void OnLeaveEditing(object sender, EventArgs e)
        {
            // Leave fires when focus moves out of the editor, and the edit is validated and closed
            // then. If validation throws, the error goes to InteractionException with
            // IsTerminating false, and the editor stays open because StopEditing is not reached.
            try
            {
                InternalValidateEditing();
            }
            catch (Exception ex)
            {
                UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(ex, false);
                OnInteractionException(args);
            }
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="InteractionException"]/*' />
        [Category("Behavior")]
        [Description("Occurs when an exception is being thrown during an interaction in the table.")]
        public event UnhandledExceptionEventHandler InteractionException
        {
            add
            {
                u += value;
            }

            remove
            {
                u -= value;
            }
        }

        /// <summary>
        /// Applies the editor value to the edited cell
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arg</param>
        private void OnEditingValidated(object sender, EventArgs e)
        {
            // Re-entrancy guard: if writing the value causes EditingValidated to be raised again
            // while SetValueAt runs, the nested call returns at once instead of writing a second
            // time.
            if (_settingValueWithEditor)
                return;

            ITreeTableCellEditor editor = CellEditor;
            if (editor != null)
            {
                object value = editor.Value;
                // The finally clears the guard even when SetValueAt throws. In that case the
                // public EditingValidated event is not raised and the exception propagates to
                // whoever triggered validation.
                _settingValueWithEditor = true;
                try
                {
                    SetValueAt(value, EditingRow, EditingColumn);
                }
                finally
                {
                    _settingValueWithEditor = false;
                }
                // The public event fires only after the cell value has been written.
                OnEditingValidated(EventArgs.Empty);
            }
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="EditingValidated"]/*' />
        [Category("Behavior")]
        [Description("Occurs when the table validates the editing of a cell.")]
        public event EventHandler EditingValidated
        {
            add
            {
                // Handlers are kept in the control's Events list under EventEditingValidated, and
                // OnEditingValidated passes the same key to FireEvent.
                Events.AddHandler(EventEditingValidated, value);
            }

            remove
            {
                Events.RemoveHandler(EventEditingValidated, value);
            }
        }


        protected virtual void OnEditingValidated(EventArgs e)
        {
            FireEvent(EventEditingValidated, e);
        }

        /// <summary>
        /// raises the Interaction exception event
        /// </summary>
        /// <param name="args">The arg</param>
        protected virtual void OnInteractionException(System.UnhandledExceptionEventArgs args)
        {
            // With no subscribers nothing further happens, so an interaction error is visible only
            // through this event.
            if (u != null)
            {
                u(this, args);
            }
        }

        /// <summary>
        /// Returns the default editor
        /// </summary>
        /// <returns></returns>
        private ITreeTableCellEditor GetDefaultEditor()
        {
            // One DefaultTreeTableCellEditor is created on first use and then shared by every cell
            // that falls back to it.
            if (_defaultEditor == null)
            {
                _defaultEditor = new DefaultTreeTableCellEditor();
            }

            return _defaultEditor;
        }

        /// <summary>
        /// Returns the cell editor
        /// </summary>
        /// <returns></returns>
        private ITreeTableCellEditor GetDefaultTimeSpanEditor()
        {
            if (_defaultTimeSpanEditor == null)
            {
                // TimeSpan cells get a TimeSpanUpDown control wrapped in the default editor type.
                // The Converter is cleared before wrapping, and the result is created once and
                // shared like the general default.
                GenericValueEditor val = new TimeSpanUpDown();
                val.Converter = null;
                _defaultTimeSpanEditor = new DefaultTreeTableCellEditor(val);

            }

            return _defaultTimeSpanEditor;
        }

        /// <summary>
        /// Returns the cell editor
        /// </summary>
        /// <param name="row">The row</param>
        /// <param name="column">The column</param>
        /// <returns>The editor</returns>
        virtual protected ITreeTableCellEditor GetCellEditor(int row, int column)
        {
            // Lookup order is: the column's own CellEditor, then a TreeTableEditorAttribute on the
            // bound property, then one on the property's type, then the shared TimeSpan editor for
            // TimeSpan properties, then the general default. For example, a TimeSpan property with
            // no attributes and no column editor ends at GetDefaultTimeSpanEditor.
            TableColumn col = Columns[column];

            ITreeTableCellEditor editor = col.CellEditor;

            if (editor == null)
            {
                PropertyDescriptor pd = col.PropertyDescriptor;
                if (pd != null)
                {
                    // Indexing an AttributeCollection by a type it does not contain yields null,
                    // so the cast gives null and the type-level lookup below runs.
                    TreeTableEditorAttribute attr = (TreeTableEditorAttribute)pd.Attributes[typeof(TreeTableEditorAttribute)];
                    if (attr == null)
                    {
                        attr = (TreeTableEditorAttribute)TypeDescriptor.GetAttributes(pd.PropertyType)[typeof(TreeTableEditorAttribute)];

                    }

                    if (attr != null)
                    {
                        // CreateEditor runs on every lookup that reaches it, so attribute-based
                        // editors are not cached here the way the two default editors are.
                        editor = attr.CreateEditor();
                    }

                    // The TimeSpan fallback applies only when neither attribute produced an
                    // editor, which includes CreateEditor returning null.
                    if (editor == null && pd.PropertyType == typeof(TimeSpan))
                    {
                        editor = GetDefaultTimeSpanEditor();
                    }
                }
            }

            // Columns without a PropertyDescriptor come straight here.
            if (editor == null)
            {
                editor = GetDefaultEditor();
            }

            return editor;
        }

        /// <summary>
        /// Determines if the cell is editable
        /// </summary>
        /// <param name="row">The row</param>
        /// <param name="column">The column</param>
        /// <returns>True if editable</returns>

        private bool CanEditCell(int row, int column)
        {
            // ReadOnly is checked first and short-circuits, so a read-only table never reaches the
            // range check in IsCellEditable.
            return !ReadOnly && IsCellEditable(row, column);
        }

        /// <summary>
        /// Determines if the cell is editable
        /// </summary>
        /// <param name="row">The row</param>
        /// <param name="column">The column</param>
        /// <returns>True if editable</returns>

        virtual public bool IsCellEditable(int row, int column)
        {
            // Unlike EditCell, which returns false, this throws for out-of-range coordinates. The
            // callers in this file test TableHasCells before getting here.
            if (row < 0 || row >= RowCount || column < 0 || column >= Columns.Count)
            {
                throw new IndexOutOfRangeException("bad row or column index");
            }
            // Editability is decided per row by the column, so one column can mix editable and
            // fixed rows.
            return Columns[column].IsRowEditable(row);
        }

        /// <summary>
        /// Validates the editing state.
        /// </summary>
        private void InternalValidateEditing()
        {
            // With no open edit this does nothing and does not throw.
            if (IsEditing())
            {
                try
                {
                    // Any failure from the editor's validation is wrapped in
                    // TreeTableValidationException with the original as inner exception.
                    // StopEditing is then skipped, so the edit stays open.
                    CellEditor.ValidateEditing();
                }
                catch (Exception e)
                {
                    throw new TreeTableValidationException("Cannot validate editing", e);
                }
                // CellEditor is read again because it can be cleared during validation, in which
                // case there is nothing left to stop.
                if (CellEditor != null)
                    CellEditor.StopEditing();
            }
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="ValidateAndStopEditing"]/*' />
        /// <summary>
        /// Stops the editing
        /// </summary>
        public void ValidateAndStopEditing()
        {
            // This public overload validates and closes the edit but swallows every exception. On
            // failure the editor remains open and the caller gets no indication.
            try
            {
                InternalValidateEditing();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Stops the editing
        /// </summary>
        /// <param name="force">True to force the stopping</param>

        private void ValidateAndStopEditing(bool force)
        {
            // With force true, the editor is stopped in the finally block even when validation
            // throws, so the edit is dropped while the exception still propagates. With force
            // false this behaves like InternalValidateEditing.
            try
            {
                InternalValidateEditing();
            }
            finally
            {
                if (force)
                {
                    if (CellEditor != null)
                        CellEditor.StopEditing();
                }
            }
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="StopEditing"]/*' />
        public void StopEditing()
        {
            // No ValidateEditing call is made here, so this path, which Escape takes, closes the
            // editor without the validation step.
            if (IsEditing())
            {
                CellEditor.StopEditing();
            }
        }

        /// <summary>
        /// Moves the edit control to its required position
        /// </summary>
        private void PlaceEditControl()
        {
            // Re-applies the editing cell's current bounds to the editor control so it stays over
            // its cell when the cell's bounds change. Outside an edit it does nothing.
            if (IsEditing() && _editorComp != null)
            {
                _editorComp.Bounds = GetCellBounds(EditingRow, EditingColumn);
            }
        }

        #region TreeEditTimer
        /// <summary>
        /// Starts the tree edit timer
        /// </summary>
        /// <param name="row">The row</param>
        /// <param name="column">The column</param>
        private void StartTreeEditTimer(int row, int column)
        {
            // Only one pending timer is kept; starting a new one stops and disposes the previous
            // one.
            StopTreeEditTimer();

            _editTimer = new EditTreeTimer(this, row, column);
            // The delay equals the system double-click time, so the timer fires only after the
            // span in which a second click could arrive.
            _editTimer.Interval = SystemInformation.DoubleClickTime;
            _editTimer.Start();
        }

        /// <summary>
        /// Stops the tree edit timer
        /// </summary>
        private void StopTreeEditTimer()
        {
            // Clearing the field after Stop and Dispose lets later calls see that no timer is
            // pending.
            if (_editTimer != null)
            {
                _editTimer.Stop();
                _editTimer.Dispose();
                _editTimer = null;
            }
        }
        #endregion

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="ToolTip"]/*' />
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public System.Windows.Forms.ToolTip ToolTip
        {
            get
            {
                return _tooltip;
            }
        }

        /// <summary>
        /// Determines if the table has cell
        /// </summary>
        /// <returns>true if rows and columns</returns>
        private bool TableHasCells()
        {
            // Both counts must be positive for any cell coordinate to be valid. The keyboard and
            // focus handlers test this before touching CurrentRow or CurrentColumn.
            return RowCount > 0 && Columns.Count > 0;
        }

        #region Overriden methods
        ///<summary>
        /// Initializes the current edit row and column and begin editing.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            try
            {
                // start editing with any key except Escape
                if (e.KeyChar != (char)27 && TableHasCells() && !IsEditing() && CanEditCell(CurrentRow, CurrentColumn))
                {
                    // EditCell moves focus into the new editor, and the typed character is
                    // replayed with SendKeys so that it reaches the now-focused editor as its
                    // first input. Handled stops further processing of the original key press.
                    EditCell(CurrentRow, CurrentColumn, e);
                    System.Windows.Forms.SendKeys.Send(e.KeyChar.ToString());
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                // Errors while starting an edit from a key press are reported through
                // InteractionException instead of leaving the handler.
                UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(ex, false);
                OnInteractionException(args);
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow keys, alone or with Shift, Control or both, are claimed as input keys. They
            // therefore arrive at OnKeyDown and ProcessGridKey instead of being used as
            // focus-moving dialog keys. Combinations with Alt fall to the base rule.
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Left | Keys.Shift:
                case Keys.Right | Keys.Shift:
                case Keys.Up | Keys.Shift:
                case Keys.Down | Keys.Shift:
                case Keys.Left | Keys.Control:
                case Keys.Right | Keys.Control:
                case Keys.Up | Keys.Control:
                case Keys.Down | Keys.Control:
                case Keys.Left | Keys.Control | Keys.Shift:
                case Keys.Right | Keys.Control | Keys.Shift:
                case Keys.Up | Keys.Control | Keys.Shift:
                case Keys.Down | Keys.Control | Keys.Shift:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // While editing, this returns false without calling the base, so no command-key
            // handling happens at this level.
            return (!IsEditing()) && base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Tab, Enter and Escape are offered to ProcessGridKey before default dialog handling.
            // They fall back to it only when ProcessGridKey returns false, for example Tab without
            // EditingNavigation. Modifiers are stripped for the switch but passed on intact, so
            // Shift+Tab reaches ProcessGridKey as Tab with Shift set.
            Keys code = (keyData & Keys.KeyCode);
            switch (code)
            {
                case Keys.Tab:
                case Keys.Enter:
                case Keys.Escape:
                    if (ProcessGridKey(new KeyEventArgs(keyData)))
                        return true;
                    break;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Selects the next cell
        /// </summary>
        /// <param name="vertical">True if select the next vertical cell</param>
        /// <param name="next">True to select the next</param>
        /// <param name="loop">True to loop when reaching the end</param>
        private void SelectNextCell(bool vertical, bool next, bool loop)
        {
            // Vertical moves wrap only when loop is true, carrying into the next or previous
            // column. Horizontal moves always wrap and carry into the next or previous row,
            // ignoring loop. With 3 rows and 2 columns, a vertical next move from (2,1) with loop
            // gives (0,0); without loop it stays at (2,1).
            int row = CurrentRow;
            int column = CurrentColumn;

            if (vertical)
            {
                if (next)
                {
                    if (row < RowCount - 1)
                    {
                        row++;
                    }
                    else if (loop)
                    {
                        row = 0;
                        if (column < Columns.Count - 1)
                        {
                            column++;
                        }
                        else
                        {
                            column = 0;
                        }
                    }
                }
                else
                {
                    if (row > 0)
                    {
                        row--;
                    }
                    else if (loop)
                    {
                        row = RowCount - 1;
                        if (column > 0)
                        {
                            column--;
                        }
                        else
                        {
                            column = Columns.Count - 1;
                        }
                    }
                }
            }
            else
            {
                if (next)
                {
                    if (column < Columns.Count - 1)
                    {
                        column++;
                    }
                    else
                    {
                        // Past the last column the move goes to column 0 of the next row, and from
                        // the very last cell it goes to (0, 0).
                        column = 0;
                        if (row < RowCount - 1)
                        {
                            row++;
                        }
                        else
                        {
                            row = 0;
                        }
                    }
                }
                else
                {
                    if (column > 0)
                    {
                        column--;
                    }
                    else
                    {
                        // Before column 0 the move goes to the last column of the previous row,
                        // and from (0, 0) it goes to the very last cell.
                        column = Columns.Count - 1;
                        if (row > 0)
                        {
                            row--;
                        }
                        else
                        {
                            row = RowCount - 1;
                        }
                    }
                }
            }

            // The new cell is scrolled into view and becomes the only selected row. The anchor is
            // reset to it, so a later Shift selection extends from here.
            SetCurrentCell(row, column);
            EnsureVisible(CurrentRow, CurrentColumn);

            _selectionAnchor = CurrentRow;
            SetSelectionInterval(CurrentRow, CurrentRow);
        }
        /// <summary>
        /// Process the agrid key message
        /// </summary>
        /// <param name="e">The KeyEventAgr</param>
        /// <returns>True if the messge has ben processed</returns>
        private bool ProcessGridKey(System.Windows.Forms.KeyEventArgs e)
        {
            // On an empty table this returns false, so ProcessDialogKey falls back to default Tab,
            // Enter and Escape handling.
            if (!TableHasCells())
            {
                return false;
            }

            Keys key = e.KeyData & Keys.KeyCode;

            // Shift extends and Control toggles the selection only when MultiSelect is on;
            // otherwise both act like plain moves. isEditing is captured before any validation
            // below and decides wrap-around, so Tab and Enter wrap only when no edit was open.
            bool isShiftKeyDown = ((e.KeyData & Keys.Shift) != 0);
            bool isControlKeyDown = ((e.KeyData & Keys.Control) != 0);

            bool isMultipleSelection = MultiSelect && isShiftKeyDown;
            bool isToggleSelection = MultiSelect && isControlKeyDown;

            bool isEditing = IsEditing();
            try
            {
                switch (key)
                {
                    case Keys.Tab:
                        // Tab validates the open edit first. If validation throws, the catch below
                        // reports it and still returns true, so the key is consumed and the
                        // current cell does not move. Shift+Tab moves backwards.
                        if (EditingNavigation)
                        {
                            InternalValidateEditing();
                            SelectNextCell(false /*horizontal*/, !isShiftKeyDown /*next*/, !isEditing /*loop*/);
                            return true;
                        }
                        return false;

                    case Keys.Enter:
                        if (EditingNavigation)
                        {
                            InternalValidateEditing();
                            // On the last row, Enter raises QueryNewRow instead of moving, and
                            // Shift+Enter on the last row takes the same branch.
                            if (CurrentRow == RowCount - 1)
                            {
                                OnQueryNewRow(EventArgs.Empty);
                            }
                            else
                            {
                                SelectNextCell(true /*vertical*/, !isShiftKeyDown /*next*/, !isEditing /*loop*/);
                            }
                            return true;
                        }

                        // Without EditingNavigation, Enter only commits an open edit and leaves
                        // the current cell where it is. With no edit open, the key is left to
                        // default handling.
                        if (IsEditing())
                        {
                            InternalValidateEditing();
                            return true;
                        }
                        return false;

                    case Keys.Escape: //If this key is pressed
                        if (IsEditing()) //when editing
                        {
                            StopEditing(); //Stop the edition
                            return true;
                        }
                        // With no edit open, Escape is returned unhandled to the base dialog-key
                        // handling.
                        return false;

                    case Keys.F2: //If F2 is pressed
                        if (!IsEditing() && CanEditCell(CurrentRow, CurrentColumn)) //when not editing
                        {
                            EditCell(CurrentRow, CurrentColumn, e);
                        }
                        // F2 is consumed even when the cell cannot be edited or an edit is already
                        // open.
                        return true;

                    case Keys.Multiply: // Expand all
                        // ExpandAll receives the result of a GetValueAt overload that takes only
                        // the row, not a cell value.
                        ExpandAll(GetValueAt(CurrentRow));
                        return true;

                    case Keys.Left:
                    case Keys.Right: //We move to the left or right
                        // Right means forward in left-to-right layout, and Left means forward in
                        // right-to-left layout. Forward on a collapsed non-leaf row in a
                        // TreeColumn expands it through the column's expand-button handler;
                        // otherwise it moves one column forward. Backward on an expanded one
                        // collapses it; otherwise it moves one column back. At the first or last
                        // column nothing changes, but the key is still consumed.
                        if ((key == Keys.Right && !IsRightToLeft()) || (key == Keys.Left && IsRightToLeft()))
                        {
                            //we want to move to the right
                            if (Columns[CurrentColumn] is TreeColumn && !IsLeaf(CurrentRow) && !IsRowExpanded(CurrentRow))
                            {
                                (Columns[CurrentColumn] as TreeColumn).OnExpandButtonClicked(CurrentRow);
                                //expand the cell
                            }
                            else if (CurrentColumn < Columns.Count - 1) //If not, we go to the next cell
                            {
                                SetCurrentCell(CurrentRow, CurrentColumn + 1);
                                EnsureVisible(CurrentRow, CurrentColumn);
                                ChangeSelection(CurrentRow, isMultipleSelection, isToggleSelection);
                            }
                        }
                        else if (Columns[CurrentColumn] is TreeColumn && !IsLeaf(CurrentRow) && IsRowExpanded(CurrentRow))
                        {
                            //            if the cell is deployed
                            (Columns[CurrentColumn] as TreeColumn).OnExpandButtonClicked(CurrentRow); //collapse the cell
                        }
                        else if (CurrentColumn > 0) //If not, we go to the previous cell
                        {
                            SetCurrentCell(CurrentRow, CurrentColumn - 1);
                            EnsureVisible(CurrentRow, CurrentColumn);
                            ChangeSelection(CurrentRow, isMultipleSelection, isToggleSelection);
                        }
                        return true;

                    case Keys.Up: // If Up is pressed
                        if (CurrentRow > 0)       //If there is a top row
                        {
                            ChangeSelection(CurrentRow - 1, isMultipleSelection, isToggleSelection);//we go to i
                        }
                        // Up at row 0 and Down at the last row change nothing but still consume
                        // the key.
                        return true;

                    case Keys.Down: //If down is pressed
                        if (CurrentRow < RowCount - 1)//if there is a row after
                        {
                            ChangeSelection(CurrentRow + 1, isMultipleSelection, isToggleSelection); //we go to it
                        }
                        return true;

                    case Keys.Home:
                        // Home and End jump to the first and last row in the current column, with
                        // the same Shift and Control rules as the arrow keys.
                        ChangeSelection(0, isMultipleSelection, isToggleSelection);
                        return true;

                    case Keys.End:
                        ChangeSelection(RowCount - 1, isMultipleSelection, isToggleSelection);
                        return true;

                    case Keys.PageUp:
                        {
                            // PageUp aims for the row one visible height above the bottom edge of
                            // the current row, clamped to 0. If that row starts above the vertical
                            // offset, so it would be partly hidden, the next row is used, except
                            // at the first or last row. Example, assuming 20-pixel rows from 0:
                            // row 10 spans 200 to 220 and the visible height is 100, so y = 120
                            // and row 6. With VerticalOffset 130, row 6 starts above it, so row 7
                            // is chosen.
                            int height = GetVisibleHeight();
                            int y = PositionFromRowIndex(CurrentRow) + GetRowHeight(CurrentRow);
                            y = Math.Max(0, y - height);
                            int newRow = RowIndexFromPosition(y);
                            if (newRow < RowCount - 1
                                && newRow != 0
                                && PositionFromRowIndex(newRow) - VerticalOffset < 0)
                                ++newRow;
                            ChangeSelection(newRow, isMultipleSelection, isToggleSelection);
                        }
                        return true;

                    case Keys.PageDown:
                        {
                            // PageDown aims for the row one visible height below the top of the
                            // current row, clamped to the last row. If that row's bottom would
                            // extend past the visible height at the current offset, the previous
                            // row is used, except at the first or last row. Example, with 20-pixel
                            // rows: row 5 starts at 100 and the height is 100, so y = 200 gives
                            // row 10. At offset 0 its bottom, 220, is past 100, so row 9 is
                            // chosen.
                            int height = GetVisibleHeight();
                            int y = PositionFromRowIndex(CurrentRow) + height;
                            int newRow = Math.Min(RowCount - 1, RowIndexFromPosition(y));
                            if (newRow < RowCount - 1
                                && newRow != 0
                                && PositionFromRowIndex(newRow) + GetRowHeight(newRow) - VerticalOffset > height)
                                --newRow;
                            ChangeSelection(newRow, isMultipleSelection, isToggleSelection);
                        }
                        return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception in key handling, including a TreeTableValidationException from
                // validation, is reported through InteractionException, and the key counts as
                // handled.
                UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(ex, false);
                OnInteractionException(args);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Processes the keydown event
        /// </summary>
        /// <param name="e">The event</param>
        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Keys the dialog-key path did not consume reach the same handler here. The result is
            // ignored, so KeyEventArgs.Handled is not set.
            ProcessGridKey(e);
        }

        private void ChangeSelection(int row, bool isMultipleSelection, bool isToggleSelection)
        {
            // The column stays fixed and only the row changes. With Shift, MultiSelect and a valid
            // anchor, the selection becomes the interval between the anchor and the new row; with
            // Control also held, that interval is added to the existing selection. Control alone
            // moves the current cell and leaves the selection and anchor untouched. A plain move,
            // or Shift without a valid anchor, selects just the new row and makes it the anchor.
            // Example: anchor 2, then Shift+Down from row 4 calls SetSelectionInterval(5, 2).
            SetCurrentCell(row, CurrentColumn);
            EnsureVisible(row, CurrentColumn);

            if (isMultipleSelection && ValidSelectionAnchor())
            {
                if (isToggleSelection)
                {
                    AddSelectionInterval(row, _selectionAnchor);
                }
                else
                {
                    SetSelectionInterval(row, _selectionAnchor);
                }
            }
            else if (!isToggleSelection)
            {
                _selectionAnchor = row;
                SetSelectionInterval(row, row);
            }
        }
        #endregion

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="AutoResizeRow"]/*' />
        public void AutoResizeRow(int row)
        {
            if (row < 0 || row >= RowCount)
            {
                throw new System.IndexOutOfRangeException("row");
            }

            // The Graphics object is passed to each column's measuring call and disposed by the
            // using block.
            using (Graphics gfx = CreateGraphics())
            {
                int columnCount = Columns.Count;
                int maxHeight = 0;

                for (int i = 0; i < columnCount; i++)
                {
                    TableColumn column = Columns[i];

                    // Each column's preferred height is floored at PreferredRowHeight, and the
                    // tallest wins. Example: with PreferredRowHeight 18 and columns asking 14 and
                    // 25, the result is 25. If every column asks less than 18, the row gets 18.
                    // With no columns the result stays 0.
                    int height = Math.Max(PreferredRowHeight, column.GetPreferredHeight(gfx, row));

                    if (height > maxHeight)
                    {
                        maxHeight = height;
                    }
                }

                // SetRowHeight is called only when the height actually differs.
                if (GetRowHeight(row) != maxHeight)
                {
                    SetRowHeight(row, maxHeight);
                }
            }
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="AutoResizeColumn"]/*' />
        public void AutoResizeColumn(int column)
        {
            if (column < 0 || column >= Columns.Count)
            {
                throw new System.IndexOutOfRangeException("column");
            }

            TableColumn col = Columns[column];

            int rowCount = RowCount;

            using (Graphics gfx = CreateGraphics())
            {
                // The header's preferred width is the starting value and is not floored by
                // PreferredColumnWidth, while each row's width is. Example: header 40,
                // PreferredColumnWidth 60, rows asking 30 and 75 gives 75. With no rows the width
                // is 40. Every row is measured, so the cost grows with RowCount.
                int width = col.GetPreferredHeaderWidth(gfx);

                for (int i = 0; i < rowCount; i++)
                {
                    int w = Math.Max(PreferredColumnWidth, col.GetPreferredWidth(gfx, i));

                    if (w > width)
                    {
                        width = w;
                    }
                }

                if (col.Width != width)
                {
                    col.Width = width;
                }
            }
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="ReadOnly"]/*' />
        [Description("Indicates whether the table cells can be edited.")]
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get
            {
                return GetFlag(FlagReadOnly);
            }
            set
            {
                // The setter compares first, so ReadOnlyChanged fires only when the stored bit
                // actually flips. The other flag properties below follow the same pattern with
                // their own bits and events.
                if (ReadOnly != value)
                {
                    SetFlag(FlagReadOnly, value);
                    OnReadOnlyChanged(EventArgs.Empty);
                }
            }
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="ReadOnlyChanged"]/*' />
        [Description("Occurs when the ReadOnly property is changed on the control.")]
        [Category("Property Changed")]
        public event EventHandler ReadOnlyChanged
        {
            add
            {
                Events.AddHandler(EventReadOnlyChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventReadOnlyChanged, value);
            }
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="OnReadOnlyChanged"]/*' />
        protected virtual void OnReadOnlyChanged(EventArgs e)
        {
            FireEvent(EventReadOnlyChanged, e);
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="MultiSelect"]/*' />
        [Description("Allows multiple rows to be selected.")]
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool MultiSelect
        {
            get
            {
                return GetFlag(FlagMultiSelect);
            }
            set
            {
                if (MultiSelect != value)
                {
                    SetFlag(FlagMultiSelect, value);
                    OnMultiSelectChanged(EventArgs.Empty);
                }
            }
        }


        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="MultiSelectChanged"]/*' />
        [Description("Occurs when the MultiSelect property is changed on the control.")]
        [Category("Property Changed")]
        public event EventHandler MultiSelectChanged
        {
            add
            {
                Events.AddHandler(EventMultiSelectChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventMultiSelectChanged, value);
            }
        }

        protected virtual void OnMultiSelectChanged(EventArgs e)
        {
            FireEvent(EventMultiSelectChanged, e);
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="CanResizeRows"]/*' />
        [Description("Indicates whether the rows can be resized using the mouse.")]
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool CanResizeRows
        {
            get
            {
                return GetFlag(FlagCanResizeRow);
            }
            set
            {
                if (CanResizeRows != value)
                {
                    SetFlag(FlagCanResizeRow, value);
                    OnCanResizeRowsChanged(EventArgs.Empty);
                }
            }
        }


        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="CanResizeRowsChanged"]/*' />
        [Description("Occurs when the CanResizeRows property is changed on the control.")]
        [Category("Property Changed")]
        public event EventHandler CanResizeRowsChanged
        {
            add
            {
                Events.AddHandler(EventCanResizeRowsChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventCanResizeRowsChanged, value);
            }
        }

        protected virtual void OnCanResizeRowsChanged(EventArgs e)
        {
            FireEvent(EventCanResizeRowsChanged, e);
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="CanResizeColumns"]/*' />
        [Description("Indicates whether the columns can be resized using the mouse.")]
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool CanResizeColumns
        {
            get
            {
                return GetFlag(FlagCanResizeColumn);
            }
            set
            {
                if (CanResizeColumns != value)
                {
                    SetFlag(FlagCanResizeColumn, value);
                    OnCanResizeColumnsChanged(EventArgs.Empty);
                }
            }
        }


        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="CanResizeColumnsChanged"]/*' />
        [Description("Occurs when the CanResizeColumns property is changed on the control.")]
        [Category("Property Changed")]
        public event EventHandler CanResizeColumnsChanged
        {
            add
            {
                Events.AddHandler(EventCanResizeColumnsChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventCanResizeColumnsChanged, value);
            }
        }

        protected virtual void OnCanResizeColumnsChanged(EventArgs e)
        {
            FireEvent(EventCanResizeColumnsChanged, e);
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="CanMoveColumns"]/*' />
        [Description("Indicates whether the columns can be moved using the mouse.")]
        [Category("Behavior")]
        [Localizable(true)]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool CanMoveColumns
        {
            get
            {
                return GetFlag(FlagCanMoveColumn);
            }
            set
            {
                if (CanMoveColumns != value)
                {
                    SetFlag(FlagCanMoveColumn, value);
                    OnCanMoveColumnsChanged(EventArgs.Empty);
                }
            }
        }



        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="CanMoveColumnsChanged"]/*' />
        [Description("Occurs when the CanMoveColumns property is changed on the control.")]
        [Category("Property Changed")]
        public event EventHandler CanMoveColumnsChanged
        {
            add
            {
                Events.AddHandler(EventCanMoveColumnsChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventCanMoveColumnsChanged, value);
            }
        }

        protected virtual void OnCanMoveColumnsChanged(EventArgs e)
        {
            FireEvent(EventCanMoveColumnsChanged, e);
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="OnLostFocus"]/*' />

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            // The current cell is repainted on focus change so it redraws in the new focus state.
            if (TableHasCells())
            {
                InvalidateCell(CurrentRow, CurrentColumn);
            }

            // Losing focus also cancels any pending delayed tree edit.
            StopTreeEditTimer();
        }

        /// <include file='ILOG.Views.TreeTable.doc' path='//Doc/Member[@MemberName="OnGotFocus"]/*' />
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (TableHasCells())
            {
                InvalidateCell(CurrentRow, CurrentColumn);
            }

            // When focus returns to the table during an edit, it is passed straight on to the
            // editor control, so typing keeps going to the editor.
            if (IsEditing())
            {
                if (_editorComp != null && _editorComp.CanFocus)
                    _editorComp.Focus();
            }
        }

        /// <summary>
        /// Processes the mouse wheel to scroll the row
        /// </summary>
        /// <param name="e">The mouseEventArgs</param>
        internal void ProcessMouseWheel(MouseEventArgs e)
        {
            // Wheel scrolling with any modifier key held is ignored here.
            if (Control.ModifierKeys != 0)
            {
                return;
            }

            // An open edit is validated and closed before scrolling. If validation fails, the
            // exception leaves this method before any scrolling happens.
            InternalValidateEditing();

            int rowCount = RowCount;

            if (rowCount == 0)
            {
                return;
            }

            int offset = VerticalOffset;

            // Delta comes in multiples of 120 per wheel notch, and integer division means a
            // partial delta such as 60 scrolls nothing. A negative delta scrolls down: with 3
            // lines per notch, Delta -120 gives lines = -3, and the loop adds the heights of the
            // next three rows to the offset.
            int lines = SystemInformation.MouseWheelScrollLines * (e.Delta / 120);

            // Scrolling starts from the row at the current offset. Each step adds or subtracts one
            // whole row's height, and the loop stops early at the last or first row.
            int row = RowIndexFromPosition(offset);

            for (int i = 0; i < Math.Abs(lines); i++)
            {
                if (lines < 0)
                {
                    if (row >= rowCount - 1)
                    {
                        break;
                    }

                    offset += GetRowHeight(row++);
                }
                else
                {
                    if (row == 0)
                    {
                        break;
                    }

                    offset -= GetRowHeight(--row);
                }
            }

            // FirstVisibleRowAdjusting is set only for the duration of VerticalScrollTo.
            FirstVisibleRowAdjusting = true;
            VerticalScrollTo(offset);
            FirstVisibleRowAdjusting = false;
        }

        /// <summary>
        /// Handle mouse wheel events
        /// </summary>
        /// <param name="e">The MouseEventArgs</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            try
            {
                base.OnMouseWheel(e);

                // Only a focused table scrolls. Exceptions, including validation failures from
                // ProcessMouseWheel, go to InteractionException.
                if (Focused)
                {
                    ProcessMouseWheel(e);
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionEventArgs args = new UnhandledExceptionEventArgs(ex, false);
                OnInteractionException(args);
            }
        }

        #region mouse
        private void ColumnResizeDown(MouseEventArgs e, int column)
        {
            // Starting a column resize sets the resizing flag, records the column and the
            // pointer's X, then calls ColumnResizeDrawLine.
            SetFlag(FlagResizingColumn, true);

            _resizedColumn = column;
            _resizeColumnPos = e.X;

            ColumnResizeDrawLine();
        }

        private void ColumnMoveDown(MouseEventArgs e, int column)
        {
            // Starting a column drag records the column and both the current and the initial
            // pointer X. The column's own index, clamped to 0, becomes the initial drop gap.
            SetFlag(FlagMovingColumn, true);

            _movedColumn = column;
            _movedColumnPos = e.X;
            _initialMoveColumnPos = _movedColumnPos;

            _destinationColumnIndex = Math.Max(0, column);

            InvalidateColumnHeaders();
        }

        private void ColumnMoveUp(MouseEventArgs e)
        {
            // _destinationColumnIndex is a gap between columns, where gap k lies before column k.
            // Dropping into the gap just before or just after the moved column changes nothing.
            // When moving right, the target drops by one because removing the column shifts later
            // ones left. Example: column 1 dropped at gap 4 becomes Move(1, 3); column 3 dropped
            // at gap 1 becomes Move(3, 1).
            if (_movedColumn != _destinationColumnIndex && _movedColumn != _destinationColumnIndex - 1)
            {
                TableColumn col = Columns[_movedColumn];
                if (_movedColumn < _destinationColumnIndex)
                {
                    _destinationColumnIndex--;
                }
                Columns.Move(_movedColumn, _destinationColumnIndex);
                // The moved column is looked up again after the move so that CurrentColumn follows
                // it.
                CurrentColumn = Columns.IndexOf(col);
                EnsureColumnVisible(CurrentColumn);
                InternalInvalidate();
            }
            else
            {
                // On a drop that moves nothing, the dragged column still becomes current.
                CurrentColumn = _movedColumn;
            }

            SetFlag(FlagMovingColumn, false);
            InvalidateColumnHeaders();
        }

        private void ColumnMovingMove(MouseEventArgs e)
        {
            // Recomputes the drop gap from the pointer X. In right-to-left layout X is mirrored
            // against the client width, so the walk can use left-to-right positions. Starting at
            // the first column's left edge (row header width minus scroll), the gap advances past
            // each column whose midpoint lies left of the pointer. Example: header 30, no scroll,
            // columns 100 wide, X = 180. Column 0's midpoint is 80, so the gap becomes 1; column
            // 1's midpoint is 180, so the walk stops at gap 1.
            _movedColumnPos = e.X;
            _destinationColumnIndex = 0;
            int minx = VisibleRowHeaderWidth - HorizontalOffset;
            int columnCount = Columns.Count;
            int _x = IsRightToLeft() ? ClientSize.Width - _movedColumnPos : _movedColumnPos;
            int firstVisibleColumn = -1;
            int i;

            for (i = 0; i < columnCount; ++i)
            {
                // firstVisibleColumn becomes the first column reached whose left edge is not
                // scrolled under the row header.
                if (firstVisibleColumn == -1 && minx - VisibleRowHeaderWidth >= 0)
                {
                    firstVisibleColumn = i;
                }

                if (_x <= minx + Columns[i].Width / 2)
                {
                    break;
                }

                _destinationColumnIndex = i + 1;
                minx += Columns[i].Width;
            }

            // The column scrolled into view is the one just before the gap, except when the gap is
            // 0 or at or before the first visible column.
            int newDestinationColumn = _destinationColumnIndex;
            if (firstVisibleColumn != -1
                && newDestinationColumn != 0
                && _destinationColumnIndex > firstVisibleColumn)
                --newDestinationColumn;

            // If EnsureColumnVisible scrolls, _initialMoveColumnPos shifts by the scroll amount,
            // in opposite directions for left-to-right and right-to-left layout. This keeps the
            // drag origin tied to the content rather than the screen.
            int oldHorizontalOffset = HorizontalOffset;
            EnsureColumnVisible(newDestinationColumn);
            if (IsRightToLeft())
                _initialMoveColumnPos += HorizontalOffset - oldHorizontalOffset;
            else
                _initialMoveColumnPos -= HorizontalOffset - oldHorizontalOffset;

            InvalidateColumnHeaders();
        }

        #endregion
    }
}
