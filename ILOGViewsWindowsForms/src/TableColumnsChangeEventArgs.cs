using System;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// What happened to a <see cref="TableColumnCollection"/>.
    /// </summary>
    public enum TableColumnsChangeAction
    {
        /// <summary>Columns were added.</summary>
        ColumnsAdded,
        /// <summary>Columns were removed.</summary>
        ColumnsRemoved,
        /// <summary>All the columns were removed.</summary>
        ColumnsCleared,
        /// <summary>A column was replaced by another.</summary>
        ColumnReplaced,
        /// <summary>A column moved to another index.</summary>
        ColumnMoved
    }

    /// <summary>
    /// Handles the CollectionChanged event of a <see cref="TableColumnCollection"/>.
    /// </summary>
    public delegate void TableColumnsChangeEventHandler(object sender, TableColumnsChangeEventArgs e);

    /// <summary>
    /// Describes a change of a <see cref="TableColumnCollection"/>.
    /// </summary>
    public class TableColumnsChangeEventArgs : EventArgs
    {
        TableColumnsChangeAction _action;
        TableColumn[] _columns;
        TableColumn _oldColumn;
        TableColumn _newColumn;

        /// <summary>
        /// <paramref name="columns"/> were added, removed or cleared (or moved).
        /// </summary>
        public TableColumnsChangeEventArgs(TableColumnsChangeAction action, TableColumn[] columns)
        {
            _action = action;
            _columns = columns;
        }

        /// <summary>
        /// <paramref name="oldColumn"/> was replaced by <paramref name="newColumn"/>.
        /// </summary>
        public TableColumnsChangeEventArgs(TableColumn oldColumn, TableColumn newColumn)
        {
            _action = TableColumnsChangeAction.ColumnReplaced;
            _oldColumn = oldColumn;
            _newColumn = newColumn;
            _columns = new TableColumn[] { newColumn };
        }

        /// <summary>Gets the kind of change.</summary>
        public TableColumnsChangeAction Action
        {
            get { return _action; }
        }

        /// <summary>Gets the columns concerned.</summary>
        public TableColumn[] Columns
        {
            get { return _columns; }
        }

        /// <summary>Gets the replaced column.</summary>
        public TableColumn OldColumn
        {
            get { return _oldColumn; }
        }

        /// <summary>Gets the column that replaced the old one.</summary>
        public TableColumn NewColumn
        {
            get { return _newColumn; }
        }
    }
}
