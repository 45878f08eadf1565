using System;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// Handles the SelectionChanged event of a <see cref="TreeTable"/>.
    /// </summary>
    public delegate void TableSelectionChangedEventHandler(object sender, TableSelectionChangedEventArgs e);

    /// <summary>
    /// Describes a change of the selected rows of a <see cref="TreeTable"/>.
    /// </summary>
    public class TableSelectionChangedEventArgs : EventArgs
    {
        int _firstIndex;
        int _lastIndex;
        bool _isAdjusting;

        /// <summary>
        /// The selection state of some rows between <paramref name="firstIndex"/> and
        /// <paramref name="lastIndex"/> (inclusive) changed.
        /// </summary>
        public TableSelectionChangedEventArgs(int firstIndex, int lastIndex, bool isAdjusting)
        {
            _firstIndex = firstIndex;
            _lastIndex = lastIndex;
            _isAdjusting = isAdjusting;
        }

        /// <summary>Gets the first row whose selection may have changed.</summary>
        public int FirstIndex
        {
            get { return _firstIndex; }
        }

        /// <summary>Gets the last row whose selection may have changed.</summary>
        public int LastIndex
        {
            get { return _lastIndex; }
        }

        /// <summary>Gets whether more changes follow (keyboard or incremental selection).</summary>
        public bool IsAdjusting
        {
            get { return _isAdjusting; }
        }
    }
}
