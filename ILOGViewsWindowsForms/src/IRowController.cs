namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// A control that owns rows (their values, heights, selection and scrolling) that other
    /// controls, such as a gantt sheet, display in step with it.
    /// </summary>
    public interface IRowController
    {
        /// <summary>Occurs when rows, heights, selection or the first visible row change.</summary>
        event RowControllerChangeEventHandler RowControllerChanged;

        /// <summary>Gets or sets whether the first visible row is being changed incrementally.</summary>
        bool FirstVisibleRowAdjusting { get; set; }

        /// <summary>Gets or sets the index of the first visible row.</summary>
        int FirstVisibleRow { get; set; }

        /// <summary>Gets or sets the index of the current row.</summary>
        int CurrentRow { get; set; }

        /// <summary>Gets or sets whether the selection is being changed incrementally.</summary>
        bool SelectionAdjusting { get; set; }

        /// <summary>Gets the sorted indexes of the selected rows.</summary>
        int[] GetSelection();

        /// <summary>Selects exactly the rows from index0 to index1.</summary>
        void SetSelectionInterval(int index0, int index1);

        /// <summary>Adds the rows from index0 to index1 to the selection.</summary>
        void AddSelectionInterval(int index0, int index1);

        /// <summary>Removes the rows from index0 to index1 from the selection.</summary>
        void RemoveSelectionInterval(int index0, int index1);

        /// <summary>Selects or deselects a row.</summary>
        void SetSelected(int row, bool value);

        /// <summary>Indicates whether a row is selected.</summary>
        bool IsSelected(int row);

        /// <summary>Deselects every row.</summary>
        void ClearSelection();

        /// <summary>Gets the top of a row in client coordinates.</summary>
        int GetRowPosition(int row);

        /// <summary>Gets the height of a row.</summary>
        int GetRowHeight(int row);

        /// <summary>Sets the height of a row.</summary>
        void SetRowHeight(int row, int height);

        /// <summary>Sets the height of every row.</summary>
        void SetRowHeights(int height);

        /// <summary>Gets the number of rows.</summary>
        int RowCount { get; }

        /// <summary>Gets the value shown in a row.</summary>
        object GetValueAt(int index);

        /// <summary>Gets the row showing a value, or -1.</summary>
        int IndexOfRow(object row);
    }
}
