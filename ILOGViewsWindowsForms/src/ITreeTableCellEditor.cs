using System;
using System.Windows.Forms;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// Edits the value of a <see cref="TreeTable"/> cell with a control placed over the cell.
    /// </summary>
    public interface ITreeTableCellEditor
    {
        /// <summary>
        /// Gets the control that edits <paramref name="value"/>, the value of the cell at
        /// <paramref name="row"/> and <paramref name="column"/>.
        /// </summary>
        Control GetEditorControl(TreeTable table, object value, bool isSelected, int row, int column);

        /// <summary>Gets the edited value.</summary>
        object Value { get; }

        /// <summary>Commits the edit; throws when the edited text is not a valid value.</summary>
        void ValidateEditing();

        /// <summary>Ends the edit; the table then removes the editor control.</summary>
        void StopEditing();

        /// <summary>Occurs when the edit ends.</summary>
        event EventHandler EditingStopped;

        /// <summary>Occurs when the edited value is committed.</summary>
        event EventHandler EditingValidated;
    }
}
