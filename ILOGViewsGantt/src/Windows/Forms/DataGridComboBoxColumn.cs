/*
 * A DataGrid column style that paints each cell as plain text and, while a cell is being edited,
 * lays one shared ComboBox over it. Edit loads the row's value into the combo, remembers the
 * previous selection and opens an editing session; Commit writes the combo's item (or typed text)
 * back to the row; Abort restores the remembered selection. DBNull and NullText are swapped in
 * both directions, so a null cell shows NullText and committing NullText stores DBNull. The
 * editing flag makes Commit write only after Edit, and makes ColumnStartedEditing fire once per
 * session.
 */
using System;
using System.Data;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms {

    [
    UIPermission(SecurityAction.Assert, Unrestricted = true),
    ReflectionPermission(SecurityAction.Assert, Unrestricted = true)
    ]
    class DataGridComboBoxColumn : DataGridColumnStyle {

        /// <summary>
        /// Callers fill this control's Items; Edit and UpdateUI match cell values against them
        /// through SelectedItem.
        /// </summary>
        public ComboBox Combo {
            get {
                return combo;
            }
        }

        ComboBox combo = new ComboBox();
        bool editing;
        object originalItem;
        
        public DataGridComboBoxColumn() {
            combo.Visible = false;
            combo.DropDownStyle = ComboBoxStyle.DropDown;
        }
        
        public ComboBoxStyle DropDownStyle {
            get { 
                return combo.DropDownStyle; 
            }
            set {
                combo.DropDownStyle = value;
            }
        }
        
        /// <summary>
        /// RollBack runs first so the combo shows its previous selection again before it is hidden
        /// and the session is closed.
        /// </summary>
        protected override void Abort(int row) {
            RollBack();
            HideComboBox();
            EndEdit();
        }
        
        /// <summary>
        /// The combo is hidden even when no edit is open; in that case nothing is written and true
        /// is returned.
        /// </summary>
        protected override bool Commit(CurrencyManager cm, int row) {
            HideComboBox();
            if (!editing) return true;
            try {
                Object value;
                // In DropDown style, text typed but not in the list is stored: typing "abc" leaves
                // SelectedItem null, so the string "abc" is written. In DropDownList style a
                // missing selection writes null.
                if (combo.DropDownStyle == ComboBoxStyle.DropDown) {
                    value = combo.SelectedItem;
                    if (value == null) value = combo.Text;
                } else {
                    value = combo.SelectedItem;
                }
                // Only a string equal to NullText matches; it is stored as DBNull, which mirrors
                // how Edit displays DBNull.
                if (NullText.Equals(value)) value = Convert.DBNull;
                SetColumnValueAtRow(cm, row, value);
            } catch {
                RollBack();
                return false;
            }
            EndEdit();
            return true;
        }
        
        protected override void ConcedeFocus() {
            HideComboBox();
        }

        protected override void Edit(CurrencyManager cm, int row, 
            Rectangle rect, bool readOnly, string text, bool visible) {
            // The current selection is saved for RollBack before the box is cleared, so the box
            // starts blank before this row's value is applied.
            originalItem = combo.SelectedItem;
            combo.SelectedIndex = -1;
            combo.Text = string.Empty;
            combo.Bounds = rect;
            combo.RightToLeft = DataGridTableStyle.DataGrid.RightToLeft;
            combo.Visible = visible;
            Object value = GetColumnValueAtRow(cm, row);
            if (value == System.DBNull.Value) {
                combo.SelectedIndex = -1;
                combo.Text = NullText;
            } else {
                combo.SelectedItem = value;
            }
            // Puts the caret after the text with nothing selected.
            combo.Select(combo.Text.Length, 0);            
            if (visible) {
                DataGridTableStyle.DataGrid.Invalidate(combo.Bounds);
                if (DataGridTableStyle.DataGrid.Focused) combo.Focus();
            }
            // A read-only column or cell still shows the combo, but disabled.
            combo.Enabled = !(ReadOnly || readOnly);
            // Later Edit calls in the same session skip ColumnStartedEditing.
            if (!editing) {
                editing = true;
                ColumnStartedEditing(combo);
            }
        }

        /// <summary>
        /// Rows are kept at least as tall as the combo, so the control fits inside a cell.
        /// </summary>
        protected override int GetMinimumHeight() {
            return combo.PreferredHeight;
        }

        protected override int GetPreferredHeight(Graphics g, object o) {
            return 0;
        }

        protected override Size GetPreferredSize(Graphics g, object o) {
            return new Size(0, 0);
        }

        protected override void Paint(Graphics g, Rectangle rect, 
            CurrencyManager cm, int row) {
            Paint(g, rect, cm, row, false);
        }

        protected override void Paint(Graphics g, Rectangle rect, 
            CurrencyManager cm, int row, bool alignToRight) {
            string text = GetText(GetColumnValueAtRow(cm, row));
            PaintText(g, rect, text, alignToRight);
        }

        protected override void Paint(Graphics g, Rectangle rect, 
            CurrencyManager cm, int row, 
            Brush backBrush, Brush foreBrush, bool alignToRight) {
            string value = GetText(GetColumnValueAtRow(cm, row));
            PaintText(g, rect, value, backBrush, foreBrush, alignToRight);
        }

        /// <summary>
        /// Moves the combo from any previous grid to the new one; passing null only detaches it.
        /// </summary>
        protected override void SetDataGridInColumn(DataGrid dg) {
            base.SetDataGridInColumn(dg);
            if (combo.Parent != dg && combo.Parent != null)
                combo.Parent.Controls.Remove(combo);
            if (dg != null) dg.Controls.Add(combo);
        }
        
        /// <summary>
        /// Same DBNull-to-NullText mapping as Edit, without touching bounds, focus or the editing
        /// flag.
        /// </summary>
        protected override void UpdateUI(CurrencyManager cm, int row, string text) {
            Object value = GetColumnValueAtRow(cm, row);
            if (value == System.DBNull.Value) {
                combo.SelectedIndex = -1;
                combo.Text = NullText;
            } else {
                 combo.SelectedItem = value;
            }
        }  
        
        /// <summary>
        /// One pixel when the table draws solid grid lines, zero for any other style.
        /// </summary>
        int DataGridTableGridLineWidth {
            get {
                if (DataGridTableStyle.GridLineStyle ==
                   DataGridLineStyle.Solid) {
                    return 1;
                } else {
                    return 0;
                }
            }
        }
    
        /// <summary>
        /// Invalidate repaints the column, so the cell shows its text again once the combo is gone.
        /// </summary>
        public void EndEdit() {
            editing = false;
            Invalidate();
        }

        /// <summary>
        /// DBNull maps to NullText, null to an empty string, and anything else to ToString.
        /// </summary>
        string GetText(object o) {
            if (o == System.DBNull.Value) return NullText;
            if (o != null) return o.ToString(); else return string.Empty;
        }
        
        void HideComboBox() {
            // Focus goes back to the grid before hiding, so it does not stay on an invisible
            // control.
            if (combo.Focused)
                DataGridTableStyle.DataGrid.Focus();
            combo.Visible = false;
        }

        void RollBack() {
            combo.SelectedItem = originalItem;
        }

        protected virtual void PaintText(Graphics g, Rectangle rect, 
            string text, bool alignToRight) {
            // The brushes come from the table style's colours and are disposed in the finally
            // block, even if drawing throws.
            Brush backBrush = new SolidBrush(DataGridTableStyle.BackColor);
            Brush foreBrush = new SolidBrush(DataGridTableStyle.ForeColor);
            try {
                PaintText(g, rect, text, backBrush, foreBrush, alignToRight);
            } finally {
                backBrush.Dispose();
                foreBrush.Dispose();
            }
        }

        protected virtual void PaintText(Graphics g, Rectangle rect, 
            string text, Brush backBrush, Brush foreBrush, bool alignToRight) {
            using (StringFormat format = new StringFormat()) {
                format.FormatFlags |= StringFormatFlags.NoWrap;
                if (alignToRight) {
                    format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                switch (Alignment) {
                case HorizontalAlignment.Left:
                    format.Alignment = StringAlignment.Near;
                    break;
                case HorizontalAlignment.Right:
                    format.Alignment = StringAlignment.Far;
                    break;
                case HorizontalAlignment.Center:
                    format.Alignment = StringAlignment.Center;
                    break;
                }

                // The whole cell is filled, then the text is drawn 2 pixels lower in a rectangle 2
                // pixels shorter, on one line, aligned by the column's Alignment.
                g.FillRectangle(backBrush, rect);
                rect.Offset(0, 2);
                rect.Height -= 2;
                g.DrawString(text, DataGridTableStyle.DataGrid.Font,
                    foreBrush, rect, format);                
            }
        }
    }
}
