using System;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// What changed in an <see cref="IRowController"/>.
    /// </summary>
    public enum RowControllerAction
    {
        /// <summary>All the rows were replaced: listeners read them again.</summary>
        Init,
        /// <summary>RowCount rows were inserted at Row.</summary>
        Add,
        /// <summary>RowCount rows were removed at Row.</summary>
        Delete,
        /// <summary>The height of Row became Height.</summary>
        RowHeight,
        /// <summary>The first visible row became Row.</summary>
        FirstVisibleRow,
        /// <summary>The selection of RowCount rows from Row changed.</summary>
        Selection,
        /// <summary>The content of Row changed (-1: of all rows).</summary>
        Change,
        /// <summary>Other spelling of <see cref="Selection"/>.</summary>
        SelectionChanged = Selection
    }

    /// <summary>
    /// Handles the RowControllerChanged event of an <see cref="IRowController"/>.
    /// </summary>
    public delegate void RowControllerChangeEventHandler(object sender, RowControllerChangeEventArgs e);

    /// <summary>
    /// Describes a change of an <see cref="IRowController"/>.
    /// </summary>
    public class RowControllerChangeEventArgs : EventArgs
    {
        RowControllerAction _action;
        int _row = -1;
        int _rowCount;
        int _height;

        /// <summary>All the rows were replaced.</summary>
        public RowControllerChangeEventArgs()
            : this(RowControllerAction.Init)
        { }

        /// <summary>The first visible row became <paramref name="firstVisibleRow"/>.</summary>
        public RowControllerChangeEventArgs(int firstVisibleRow)
            : this(RowControllerAction.FirstVisibleRow, firstVisibleRow)
        { }

        /// <summary>A change that concerns every row.</summary>
        public RowControllerChangeEventArgs(RowControllerAction action)
        {
            _action = action;
        }

        /// <summary>A change that concerns one row.</summary>
        public RowControllerChangeEventArgs(RowControllerAction action, int row)
            : this(action, row, 1)
        { }

        /// <summary>A change that concerns <paramref name="rowCount"/> rows from <paramref name="row"/>.</summary>
        public RowControllerChangeEventArgs(RowControllerAction action, int row, int rowCount)
        {
            _action = action;
            _row = row;
            _rowCount = rowCount;
        }

        /// <summary>A change of <paramref name="rowCount"/> rows from <paramref name="row"/>
        /// with their new <paramref name="height"/> (RowHeight).</summary>
        public RowControllerChangeEventArgs(RowControllerAction action, int row, int rowCount, int height)
            : this(action, row, rowCount)
        {
            _height = height;
        }

        /// <summary>Gets the kind of change.</summary>
        public RowControllerAction Action
        {
            get { return _action; }
        }

        /// <summary>Gets the first row concerned; -1 for all rows.</summary>
        public int Row
        {
            get { return _row; }
        }

        /// <summary>Gets the number of rows concerned.</summary>
        public int RowCount
        {
            get { return _rowCount; }
        }

        /// <summary>Gets the new height of the row, for RowHeight.</summary>
        public int Height
        {
            get { return _height; }
        }
    }
}
