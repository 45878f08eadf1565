using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// Edits a cell of a <see cref="TreeTable"/> with a <see cref="GenericValueEditor"/> set up
    /// for the type and converter of the column's property.
    /// </summary>
    public class DefaultTreeTableCellEditor : ITreeTableCellEditor
    {
        readonly GenericValueEditor _editor;
        readonly bool _keepConverter;

        /// <summary>
        /// Creates a cell editor with a plain value editor.
        /// </summary>
        public DefaultTreeTableCellEditor()
            : this(new GenericValueEditor(), false)
        {
        }

        /// <summary>
        /// Creates a cell editor around <paramref name="editor"/>; its converter, when set, is
        /// kept for every cell.
        /// </summary>
        public DefaultTreeTableCellEditor(GenericValueEditor editor)
            : this(editor, editor != null && editor.Converter != null)
        {
        }

        DefaultTreeTableCellEditor(GenericValueEditor editor, bool keepConverter)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }
            _editor = editor;
            _keepConverter = keepConverter;
            _editor.BorderStyle = BorderStyle.None;
        }

        /// <summary>
        /// Occurs when the edit ends.
        /// </summary>
        public event EventHandler EditingStopped;

        /// <summary>
        /// Occurs when the edited value is committed.
        /// </summary>
        public event EventHandler EditingValidated;

        /// <summary>
        /// Gets the value editor.
        /// </summary>
        public GenericValueEditor Editor
        {
            get { return _editor; }
        }

        /// <summary>
        /// Gets the edited value.
        /// </summary>
        public object Value
        {
            get { return _editor.Value; }
        }

        /// <summary>
        /// Sets the value editor up for the property of the column and the value of the cell.
        /// </summary>
        public virtual Control GetEditorControl(TreeTable table, object value, bool isSelected, int row, int column)
        {
            PropertyDescriptor pd = table.Columns[column].PropertyDescriptor;
            Type type = pd != null ? pd.PropertyType : (value != null ? value.GetType() : typeof(string));
            _editor.EditedType = type;
            if (!_keepConverter)
            {
                _editor.Converter = pd != null ? pd.Converter : null;
            }
            _editor.Font = table.Font;
            _editor.Value = value;
            return _editor;
        }

        /// <summary>
        /// Commits the typed text, then reports the value as committed.
        /// </summary>
        /// <exception cref="FormatException">The text is not a value of the edited type.</exception>
        public virtual void ValidateEditing()
        {
            _editor.CommitTextForCell();
            if (EditingValidated != null)
            {
                EditingValidated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Ends the edit.
        /// </summary>
        public virtual void StopEditing()
        {
            if (EditingStopped != null)
            {
                EditingStopped(this, EventArgs.Empty);
            }
        }
    }
}
