/*
 * Draws its owning GenericValueEditor's state on each repaint. It reads Enabled, ReadOnly,
 * PaintValueOnly, focus and the paint-value box from the editor given at construction. It fills
 * and outlines from those values, then lets the base paint run so Paint subscribers draw on top.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ILOG.Views.Windows.Forms
{
    // Container that paints the disabled background and focus rectangle of a value editor
    class ClipControl : ContainerControl
    {
        GenericValueEditor _editor;

        internal ClipControl(GenericValueEditor editor)
        {
            this._editor = editor;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (!_editor.Enabled || _editor.ReadOnly)
            {
                pe.Graphics.FillRectangle(SystemBrushes.Control,
                                          ClientRectangle);
            }
            if (_editor.PaintValueOnly && _editor.PaintValueBox.Visible &&
                _editor.ContainsFocus)
            {
                Rectangle r = _editor.PaintValueBox.Bounds;
                // Grows the box by one pixel on each side, so the dotted outline sits just outside
                // the value box instead of over its edge.
                r.Inflate(1, 1);
                ControlPaint.DrawFocusRectangle(pe.Graphics, r,
                                                _editor.ForeColor,
                                                _editor.BackColor);
            }
            base.OnPaint(pe);
        }
    }
}
