using System;
using System.Drawing;

namespace commonnet
{
    /// <summary>
    /// The column being dragged in a ConfigDataGrid: where it started, where it is now, where
    /// the cursor grabbed it and the image shown while it moves.
    /// </summary>
    public class DraggedDataGridColumn : IDisposable
    {
        private int _index;
        private int _currentIndex;
        private Rectangle _initialRegion;
        private Rectangle _currentRegion;
        private Point _cursorLocation;
        private Bitmap _columnImage;
        private bool _hasMoved;
        private int _insertionX;

        /// <param name="index">column index the drag started from</param>
        /// <param name="initialRegion">the column's area when the drag started</param>
        /// <param name="cursorLocation">cursor offset inside that area</param>
        /// <param name="columnImage">image of the column (null for none)</param>
        public DraggedDataGridColumn(int index, Rectangle initialRegion, Point cursorLocation, Bitmap columnImage)
        {
            _index = index;
            _currentIndex = index;
            _initialRegion = initialRegion;
            _currentRegion = initialRegion;
            _cursorLocation = cursorLocation;
            _columnImage = columnImage;
            _hasMoved = false;
            _insertionX = initialRegion.X;
        }

        public int Index
        {
            get { return _index; }
        }

        public int CurrentIndex
        {
            get { return _currentIndex; }
            set { _currentIndex = value; }
        }

        public Rectangle InitialRegion
        {
            get { return _initialRegion; }
        }

        public Rectangle CurrentRegion
        {
            get { return _currentRegion; }
            set { _currentRegion = value; }
        }

        public Point CursorLocation
        {
            get { return _cursorLocation; }
        }

        public Bitmap ColumnImage
        {
            get { return _columnImage; }
        }

        public bool HasMoved
        {
            get { return _hasMoved; }
            set { _hasMoved = value; }
        }

        public int InsertionX
        {
            get { return _insertionX; }
            set { _insertionX = value; }
        }

        public void Dispose()
        {
            if (_columnImage != null)
            {
                _columnImage.Dispose();
                _columnImage = null;
            }
        }
    }
}
