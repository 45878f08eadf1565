namespace commonnet
{
    /// <summary>
    /// What ConfigDataGrid shows under the cursor while a column is dragged: nothing, an image of
    /// the whole column, or an image of the column header only.
    /// </summary>
    public enum DragColumnDisplayMode
    {
        None,
        FullColumn,
        NameAndValue
    }

    /// <summary>
    /// How a read-only DataGrid column selects when its cell is clicked: the entire cell text or
    /// nothing (no edit caret).
    /// </summary>
    public enum CellSelectMode
    {
        None,
        Entire
    }
}
