using System;
using System.Drawing;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// Handles the DrawTableCell event of a <see cref="TreeTable"/>.
    /// </summary>
    public delegate void DrawTableCellEventHandler(object sender, DrawTableCellEventArgs e);

    /// <summary>
    /// The cell to paint when the table is in owner-draw mode. <see cref="DrawCell"/> paints it
    /// as the column would.
    /// </summary>
    public class DrawTableCellEventArgs : EventArgs
    {
        Graphics _graphics;
        TreeTable _table;
        int _row;
        int _column;
        Rectangle _bounds;
        Brush _backBrush;
        Brush _foreBrush;
        Font _font;
        bool _isRightToLeft;

        internal DrawTableCellEventArgs()
        {
        }

        internal void Initialize(Graphics graphics, TreeTable table, int row, int column,
                                 Rectangle bounds, Brush backBrush, Brush foreBrush,
                                 Font font, bool isRightToLeft)
        {
            _graphics = graphics;
            _table = table;
            _row = row;
            _column = column;
            _bounds = bounds;
            _backBrush = backBrush;
            _foreBrush = foreBrush;
            _font = font;
            _isRightToLeft = isRightToLeft;
        }

        /// <summary>
        /// Drops the references to the painting objects once the handler returned.
        /// </summary>
        internal void Clean()
        {
            _graphics = null;
            _backBrush = null;
            _foreBrush = null;
            _font = null;
        }

        /// <summary>Gets the surface to paint on.</summary>
        public Graphics Graphics
        {
            get { return _graphics; }
        }

        /// <summary>Gets the table.</summary>
        public TreeTable TreeTable
        {
            get { return _table; }
        }

        /// <summary>Gets the row of the cell.</summary>
        public int Row
        {
            get { return _row; }
        }

        /// <summary>Gets the column of the cell.</summary>
        public int Column
        {
            get { return _column; }
        }

        /// <summary>Gets the bounds of the cell.</summary>
        public Rectangle Bounds
        {
            get { return _bounds; }
        }

        /// <summary>Gets the brush of the cell background.</summary>
        public Brush BackBrush
        {
            get { return _backBrush; }
        }

        /// <summary>Gets the brush of the cell text.</summary>
        public Brush ForeBrush
        {
            get { return _foreBrush; }
        }

        /// <summary>Gets the font of the cell text.</summary>
        public Font Font
        {
            get { return _font; }
        }

        /// <summary>Gets whether the table is laid out right to left.</summary>
        public bool IsRightToLeft
        {
            get { return _isRightToLeft; }
        }

        /// <summary>
        /// Paints the cell as its column does.
        /// </summary>
        public void DrawCell()
        {
            _table.Columns[_column].Paint(_graphics, _bounds, _row, _backBrush, _foreBrush,
                                          _font, _isRightToLeft);
        }
    }
}
