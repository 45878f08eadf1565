namespace ILOG.Views.Gantt.Windows.Forms {
    using System;
    using Char = System.Char;
    using Font = System.Drawing.Font;
    using Rect = System.Drawing.Rectangle;
    using Graphics = System.Drawing.Graphics;
    using Brush = System.Drawing.Brush;

    /// <summary>
    /// Provides data for the <see cref="GanttSheet.DrawingRow"/> or
    /// <see cref="GanttSheet.DrawingRowBackground"/> events.
    /// </summary>
    /// 
    /// <seelist type="gendoc">
    /// <seemember cref="GanttSheet"/>
    /// <seemember cref="DrawGanttSheetRowEventHandler"/>
    /// </seelist>
    /// <threadsafety static="true" instance="false"/>
    /// <preliminary/>
    public class DrawGanttSheetRowEventArgs : EventArgs {
        private Brush _backBrush;
        private Brush _foreBrush;
        private Font _font;
        private Graphics _graphics;
        private GanttSheet _sheet;
        private int _row;
        private Rect _bounds;
        private bool _paintBackground;
        private bool _rightToLeft;
        private bool _selected;

        internal DrawGanttSheetRowEventArgs() { }

        /// <summary>
        /// Graphics and sheet are required. The brushes and the font may be null and are passed on
        /// unchanged.
        /// </summary>
        internal void Initialize(Graphics g,
                                 GanttSheet sheet,
                                 int row,
                                 Rect bounds,
                                 Brush backBrush,
                                 Brush foreBrush,
                                 Font font,
                                 bool paintBackground,
                                 bool rightToLeft) {
            if (g == null) {
                throw new ArgumentNullException("g");
            }
            if (sheet == null) {
                throw new ArgumentNullException("sheet");
            }
            _graphics = g;
            _sheet = sheet;
            _row = row;
            _bounds = bounds;
            _backBrush = backBrush;
            _foreBrush = foreBrush;
            _font = font;
            _paintBackground = paintBackground;
            _rightToLeft = rightToLeft;
            // Selection is read once, here, so IsRowSelected keeps that value for the life of this
            // paint call.
            _selected = sheet.RowController.IsSelected(_row);
        }

        /// <summary>
        /// Drops the references to the graphics, sheet, brushes and font so that a reused instance
        /// holds none of them between paints. Row, bounds and the flags are kept.
        /// </summary>
        internal void Clean() {
            _graphics = null;
            _sheet = null;
            _backBrush = null;
            _foreBrush = null;
            _font = null;
        }

        /// <summary>
        /// Gets the <see cref="System.Drawing.Graphics"/> object used to paint.
        /// </summary>
        public Graphics Graphics {
            get {
                return _graphics;
            }
        }

        /// <summary>
        /// Gets the <see cref="GanttSheet"/> backing the cell.
        /// </summary>
        public GanttSheet GanttSheet {
            get {
                return _sheet;
            }
        }

        /// <summary>
        /// Gets the row being drawn.
        /// </summary>
        public int Row {
            get {
                return _row;
            }
        }

        /// <summary>
        /// Gets the bounds of the cells being drawn.
        /// </summary>
        public Rect Bounds {
            get {
                return _bounds;
            }
        }

        /// <summary>
        /// Gets the background <see cref="System.Drawing.Brush"/> used to paint.
        /// </summary>
        public Brush BackBrush {
            get {
                return _backBrush;
            }
        }

        /// <summary>
        /// Gets the foreground <see cref="System.Drawing.Brush"/> used to paint.
        /// </summary>
        public Brush ForeBrush {
            get {
                return _foreBrush;
            }
        }

        /// <summary>
        /// Gets the <see cref="System.Drawing.Font"/> used to paint.
        /// </summary>
        public Font Font {
            get {
                return _font;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Grid has right-to-left
        /// orientation turned on.
        /// </summary>
        public bool IsRightToLeft {
            get {
                return _rightToLeft;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the background is being painted.
        /// </summary>
        public bool IsPaintingBackground {
            get {
                return _paintBackground;
            }
        }

        
        /// <summary>
        /// Gets whether the cell is selected. Only valid when
        /// not painting the background.
        /// </summary>
        public bool IsRowSelected {
            get {
                return _selected;
            }
        }

        /// <summary>
        /// Draws the row.
        /// </summary>
        public void DrawRow() {
            DrawRow(_bounds, _backBrush, _foreBrush, _font);
        }

        /// <summary>
        /// Draw the row.
        /// </summary>
        /// <param name="bounds">The <see cref="System.Drawing.Rectangle"/>
        /// defining the bounding for the cell.</param>
        /// <param name="backBrush">The <see cref="System.Drawing.Brush"/> to be used
        /// to paint the cell background.</param>
        /// <param name="foreBrush">The <see cref="System.Drawing.Brush"/> to be used
        /// to paint the cell foreground.</param>
        /// <param name="font">The <see cref="System.Drawing.Font"/> to be used
        /// to paint the cell.</param>
        public void DrawRow(Rect bounds,
                                 Brush backBrush,
                                 Brush foreBrush,
                                 Font font) {
            // When painting the background, a null back brush means nothing is drawn. The font and
            // fore brush are used only when painting the row itself.
            if (IsPaintingBackground) {
                if (backBrush != null) {
                    _sheet.PaintRowBackground(_graphics, _row, bounds, backBrush);
                }
            } else {
                _sheet.PaintRow(_graphics,
                                       _row,
                                       bounds,
                                       font,
                                       foreBrush,
                                       backBrush,
                                       _rightToLeft);
            }
        }
    }
}
