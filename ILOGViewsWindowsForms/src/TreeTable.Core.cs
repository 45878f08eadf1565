namespace ILOG.Views.Windows.Forms
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using ILOG.Views.Internal;
    using ILOG.Views.Internal.Collections;
    using ILOG.Views.Internal.Drawing;

    /// <summary>
    /// Displays a hierarchical table of data: the core of the table (its state, its rows and
    /// their expansion, construction, initialization and mouse interaction).
    /// </summary>
    [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
    [DefaultProperty("TreeModel")]
    [DefaultEvent("SelectionChanged")]
    [Designer(typeof(ILOG.Views.Windows.Forms.Design.TreeTableDesigner))]
    public partial class TreeTable : Control, IRowController, ISupportInitialize
    {
        #region Flags and event keys

        // Flags 1 (MultiSelect) and 2 (ReadOnly) are declared with the keyboard handling; 4 is the
        // re-entry guard of UpdateScroll.
        private const ulong FlagVScrollBarVisible = 8;
        private const ulong FlagHScrollBarVisible = 16;
        private const ulong FlagScrollingHorizontally = 32;
        private const ulong FlagSettingVerticalScrollbarValues = 64;
        private const ulong FlagMovingColumn = 128;
        private const ulong FlagResizingColumn = 256;
        private const ulong FlagResizingRow = 512;
        private const ulong FlagCanResizeRow = 1024;
        private const ulong FlagCanResizeColumn = 2048;
        private const ulong FlagCanMoveColumn = 4096;
        private const ulong FlagInitializing = 8192;
        private const ulong FlagAutoExpand = 16384;
        private const ulong FlagFirstVisibleRowAdjusting = 32768;

        private static readonly object EventCurrentCellChanged = new object();
        private static readonly object EventTreeModelChanged = new object();
        private static readonly object EventAlternatingBackColorChanged = new object();
        private static readonly object EventGroupBackColorChanged = new object();
        private static readonly object EventBackgroundColorChanged = new object();
        private static readonly object EventGridLineColorChanged = new object();
        private static readonly object EventHeaderBackColorChanged = new object();
        private static readonly object EventHeaderForeColorChanged = new object();
        private static readonly object EventSelectionBackColorChanged = new object();
        private static readonly object EventSelectionForeColorChanged = new object();
        private static readonly object EventOwnerDrawChanged = new object();
        private static readonly object EventBorderStyleChanged = new object();
        private static readonly object EventGridLineStyleChanged = new object();
        private static readonly object EventHeaderFontChanged = new object();
        private static readonly object EventFlatStyleChanged = new object();
        private static readonly object EventColumnHeaderVisibleChanged = new object();
        private static readonly object EventRowHeadersVisibleChanged = new object();
        private static readonly object EventColumnHeaderHeightChanged = new object();
        private static readonly object EventRowHeaderWidthChanged = new object();
        private static readonly object EventPreferredRowHeightChanged = new object();
        private static readonly object EventPreferredColumnWidthChanged = new object();
        private static readonly object EventScrollbarVisibilityChanged = new object();
        private static readonly object EventQueryNewRow = new object();
        private static readonly object EventEditingNavigationChanged = new object();
        private static readonly object EventBeginEdit = new object();
        private static readonly object EventEndEdit = new object();
        private static readonly object EventEditingValidated = new object();
        private static readonly object EventReadOnlyChanged = new object();
        private static readonly object EventMultiSelectChanged = new object();
        private static readonly object EventCanResizeRowsChanged = new object();
        private static readonly object EventCanResizeColumnsChanged = new object();
        private static readonly object EventCanMoveColumnsChanged = new object();
        private static readonly object EventNodeStateChanging = new object();
        private static readonly object EventNodeStateChanged = new object();

        /// <summary>
        /// "Nothing changed yet" for the lower bounds of the selection ranges.
        /// </summary>
        private const int MAX = Int32.MaxValue;

        #endregion

        #region Fields

        // event handlers: row controller change, owner draw, selection change, interaction error
        private RowControllerChangeEventHandler n;
        private DrawTableCellEventHandler q;
        private TableSelectionChangedEventHandler t;
        private UnhandledExceptionEventHandler u;

        private License _license;
        private ulong _flags;
        private int _updating;
        private Control _designHost;

        private TreeModelView _view;
        private TableColumnCollection _columns;
        private bool _columnsModified;

        // rows: the visible rows in order, each row by value, and the rows kept for nodes that
        // are hidden for a while (collapsed) so that they get their height back
        private ArrayList _rows = new ArrayList();
        private Hashtable _rowsByValue = new Hashtable();
        private Hashtable _tableRowsCache = new Hashtable();
        // the nodes whose state differs from AutoExpand: the collapsed nodes when AutoExpand is
        // set, the expanded ones otherwise
        private HashSet _expandedCollapsedRows = new HashSet();
        private bool _hideExpandedParents;

        // selection
        private HashSet _selectedRows = new HashSet();
        private int _minSelectedIndex = MAX;
        private int _maxSelectedIndex = -1;
        private int _firstChangedIndex = MAX;
        private int _lastChangedIndex = -1;
        private int _firstAdjustedIndex = MAX;
        private int _lastAdjustedIndex = -1;
        private bool _selectionAdjusting;
        private int _selectionAnchor = -1;
        private int _currentRow;
        private int _currentCol;

        // scrolling
        private InternalVScrollBar _vScrollBar;
        private InternalHScrollBar _hScrollBar;
        private ScrollBarVisibility _vScrollBarVisibility;
        private ScrollBarVisibility _hScrollBarVisibility;
        private int _horizontalOffset;
        private int _verticalOffset;
        private bool _oldAdjusting;

        // appearance
        private Color _backgroundColor;
        private Color _alternatingBackColor;
        private Color _groupBackColor;
        private Color _gridLineColor;
        private Color _selectionBackColor;
        private Color _selectionForeColor;
        private Color _headerBackColor;
        private Color _headerForeColor;
        private bool _ownerDraw;
        private DrawTableCellEventArgs _ownerDrawArgs = new DrawTableCellEventArgs();
        private BorderStyle _borderStyle = BorderStyle.Fixed3D;
        private GridLineStyle _gridLineStyle = GridLineStyle.Solid;
        private FlatStyle _flatStyle = FlatStyle.Standard;
        private Font _headerFont;
        private int _fontHeight;
        private int _columnHeaderHeight = -1;
        private int _preferredRowHeight = -1;
        private int _preferredColumnWidth = 75;
        private int _rowHeaderWidth = 35;
        private bool _columnHeaderVisible = true;
        private bool _rowHeaderVisible = true;
        private bool _useCompatibleTextRendering;

        // column interaction
        private int _movedColumn = -1;
        private int _movedColumnPos;
        private int _initialMoveColumnPos;
        private int _destinationColumnIndex = -1;
        private int _resizedColumn = -1;
        private int _resizeColumnPos;
        private int _resizedRow = -1;
        private int _resizeRowPos;

        // editing
        private ITreeTableCellEditor _cellEditor;
        private ITreeTableCellEditor _defaultEditor;
        private ITreeTableCellEditor _defaultTimeSpanEditor;
        private Control _editorComp;
        private int _editingRow = -1;
        private int _editingColumn = -1;
        private bool _settingValueWithEditor;
        private bool _editingNavigation = true;
        private EditTreeTimer _editTimer;

        // tooltip: the cell the tooltip shows (Width -1: none)
        private ToolTip _tooltip;
        private Rectangle _tooltipObject = new Rectangle(0, 0, -1, 0);

        private PrintingContext _printingContext;

        #endregion

        #region Construction

        /// <summary>
        /// Creates an empty table. The table validates its licence.
        /// </summary>
        public TreeTable()
            : this(true)
        {
        }

        /// <summary>
        /// Creates an empty table; a table built inside a licensed control leaves the check to
        /// that control (see <see cref="ValidateLicense"/>).
        /// </summary>
        internal TreeTable(bool checkLicense)
        {
            if (checkLicense)
            {
                _license = LicenseManager.Validate(typeof(TreeTable), this);
            }
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer |
                     ControlStyles.Selectable |
                     ControlStyles.ResizeRedraw, true);
            SetFlag(FlagMultiSelect | FlagCanResizeRow | FlagCanResizeColumn |
                    FlagCanMoveColumn | FlagAutoExpand, true);
            _useCompatibleTextRendering = DrawUtil.UseCompatibleTextRenderingDefault;
            _fontHeight = Font.Height;
            _view = new TreeModelView();
            _view.TreeModelChanged += new TreeModelChangeEventHandler(TreeChanged);
            _columns = new TableColumnCollection(this);
            _tooltip = new ToolTip();
            _tooltip.ShowAlways = true;
            InitColors();
            CreateScrollBars();
            _columns.AddRange(CreateDefaultColumns());
            _columnsModified = false;
        }

        /// <summary>
        /// Validates the licence of the table for a control that builds it.
        /// </summary>
        internal void ValidateLicense(Type type, object instance)
        {
            _license = LicenseManager.Validate(type, instance);
        }

        /// <summary>
        /// Releases the editor, the timer, the tooltip and the licence.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopTreeEditTimer();
                StopEditing();
                _view.TreeModelChanged -= new TreeModelChangeEventHandler(TreeChanged);
                _view.TreeModel = null;
                if (_tooltip != null)
                {
                    _tooltip.Dispose();
                    _tooltip = null;
                }
                if (_license != null)
                {
                    _license.Dispose();
                    _license = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region ISupportInitialize

        /// <summary>
        /// Starts the initialization: changes made until EndInit cause no layout or repaint.
        /// </summary>
        public void BeginInit()
        {
            SetFlag(FlagInitializing, true);
        }

        /// <summary>
        /// Ends the initialization and lays the table out.
        /// </summary>
        public void EndInit()
        {
            SetFlag(FlagInitializing, false);
            UpdateScroll();
            InternalInvalidate();
        }

        internal bool IsInitializing()
        {
            return GetFlag(FlagInitializing);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether nodes show expanded until they are collapsed (true), or collapsed
        /// until they are expanded (false). Changing it forgets which nodes were toggled.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Indicates whether the nodes are expanded until they are collapsed.")]
        public bool AutoExpand
        {
            get { return GetFlag(FlagAutoExpand); }
            set
            {
                if (AutoExpand != value)
                {
                    SetFlag(FlagAutoExpand, value);
                    _expandedCollapsedRows.Clear();
                    RefreshNode(null);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether cell text is drawn with GDI+ (true) or GDI (false).
        /// </summary>
        [Category("Behavior")]
        [Description("Indicates whether the text is drawn with GDI+.")]
        public bool UseCompatibleTextRendering
        {
            get { return _useCompatibleTextRendering; }
            set
            {
                if (_useCompatibleTextRendering != value)
                {
                    _useCompatibleTextRendering = value;
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Gets the number of visible rows.
        /// </summary>
        [Browsable(false)]
        public int RowCount
        {
            get { return _rows.Count; }
        }

        /// <summary>
        /// Gets or sets the index of the current row.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CurrentRow
        {
            get { return _currentRow; }
            set
            {
                if (_currentRow != value)
                {
                    SetCurrentCell(value, _currentCol);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the first visible row; setting it scrolls the table.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int FirstVisibleRow
        {
            get
            {
                if (RowCount == 0)
                {
                    return 0;
                }
                return Math.Min(RowIndexFromPosition(VerticalOffset), RowCount - 1);
            }
            set
            {
                if (RowCount == 0)
                {
                    return;
                }
                value = Math.Max(0, Math.Min(value, RowCount - 1));
                VerticalScrollTo(PositionFromRowIndex(value));
            }
        }

        /// <summary>
        /// Gets or sets whether the first visible row is changing incrementally (scroll thumb
        /// dragged): the table then scrolls its content and paints at once.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FirstVisibleRowAdjusting
        {
            get { return GetFlag(FlagFirstVisibleRowAdjusting); }
            set { SetFlag(FlagFirstVisibleRowAdjusting, value); }
        }

        #endregion

        #region Rows

        /// <summary>
        /// A visible row: its value, index, top in the content and height.
        /// </summary>
        internal class TableRow
        {
            internal object value;
            internal int index;
            internal int position;
            internal int height;

            internal TableRow(object value, int height)
            {
                this.value = value;
                this.height = height;
            }
        }

        /// <summary>
        /// Gets the value shown in a row.
        /// </summary>
        public object GetValueAt(int index)
        {
            return GetRow(index).value;
        }

        /// <summary>
        /// Gets the row showing a value, or -1.
        /// </summary>
        public int IndexOfRow(object row)
        {
            if (row == null)
            {
                return -1;
            }
            TableRow tableRow = (TableRow)_rowsByValue[row];
            return tableRow == null ? -1 : tableRow.index;
        }

        /// <summary>
        /// Gets the height of a row.
        /// </summary>
        public int GetRowHeight(int row)
        {
            return GetRow(row).height;
        }

        /// <summary>
        /// Gets the height of the row showing a value; the preferred height for a value not shown.
        /// </summary>
        public int GetRowHeight(object value)
        {
            int row = IndexOfRow(value);
            return row == -1 ? PreferredRowHeight : GetRowHeight(row);
        }

        /// <summary>
        /// Gets the top of a row in client coordinates (below the column header, scrolled).
        /// </summary>
        public int GetRowPosition(int row)
        {
            return VisibleColumnHeaderHeight + PositionFromRowIndex(row) - VerticalOffset;
        }

        /// <summary>
        /// Sets the height of a row.
        /// </summary>
        public void SetRowHeight(int row, int height)
        {
            if (row < 0 || row >= RowCount)
            {
                throw new IndexOutOfRangeException("row must be between 0 and RowCount-1");
            }
            if (height < 0)
            {
                throw new ArgumentOutOfRangeException("height", "height must be positive");
            }
            if (GetRowHeight(row) == height)
            {
                return;
            }
            InternalSetRowHeight(row, height);
            RecomputeRowIndexesAndPositions(row);
            OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.RowHeight, row, 1, height));
            UpdateScroll();
            InternalInvalidate();
        }

        /// <summary>
        /// Sets the height of the row showing a value.
        /// </summary>
        public void SetRowHeight(object value, int height)
        {
            int row = IndexOfRow(value);
            if (row != -1)
            {
                SetRowHeight(row, height);
            }
        }

        /// <summary>
        /// Sets the height of every row, shown or kept for later.
        /// </summary>
        public void SetRowHeights(int height)
        {
            if (height < 0)
            {
                throw new ArgumentOutOfRangeException("height", "height must be positive");
            }
            foreach (TableRow row in _rows)
            {
                row.height = height;
            }
            foreach (TableRow row in _tableRowsCache.Values)
            {
                row.height = height;
            }
            RecomputeRowIndexesAndPositions(0);
            OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Init));
            UpdateScroll();
            InternalInvalidate();
        }

        private void InternalSetRowHeight(int row, int height)
        {
            GetRow(row).height = height;
        }

        private TableRow NewTableRow(object value, bool useCache)
        {
            if (useCache && value != null)
            {
                TableRow cached = (TableRow)_tableRowsCache[value];
                if (cached != null)
                {
                    _tableRowsCache.Remove(value);
                    return cached;
                }
            }
            return new TableRow(value, PreferredRowHeight);
        }

        /// <summary>
        /// Inserts rows showing <paramref name="values"/> at <paramref name="index"/>. With
        /// <paramref name="useCache"/>, values shown before get their row (height) back. The
        /// current row and the selection follow the rows they were on.
        /// </summary>
        internal void InsertRows(int index, IList values, bool useCache)
        {
            int count = values.Count;
            if (count == 0)
            {
                return;
            }
            int oldCount = RowCount;
            ArrayList newRows = new ArrayList(count);
            foreach (object value in values)
            {
                TableRow row = NewTableRow(value, useCache);
                newRows.Add(row);
                if (value != null)
                {
                    _rowsByValue[value] = row;
                }
            }
            _rows.InsertRange(index, newRows);
            RecomputeRowIndexesAndPositions(index);
            if (oldCount != 0 && _currentRow >= index)
            {
                _currentRow += count;
            }
            if (_editingRow >= index)
            {
                _editingRow += count;
            }
            if (_selectionAnchor >= index)
            {
                _selectionAnchor += count;
            }
            RecomputeSelectionBounds();
            OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Add, index, count));
            UpdateScroll();
            InternalInvalidate();
        }

        /// <summary>
        /// Removes <paramref name="count"/> rows from <paramref name="index"/>. With
        /// <paramref name="useCache"/>, the rows are kept for their values to be shown again. A
        /// current row among them moves to the row before; removed rows leave the selection.
        /// </summary>
        internal void RemoveRows(int index, int count, bool useCache)
        {
            if (count <= 0 || index < 0 || index >= RowCount)
            {
                return;
            }
            count = Math.Min(count, RowCount - index);
            int last = index + count - 1;
            if (IsEditing() && _editingRow >= index && _editingRow <= last)
            {
                StopEditing();
            }
            bool selectionChanged = false;
            for (int i = index; i <= last; i++)
            {
                TableRow row = GetRow(i);
                if (_selectedRows.Contains(row))
                {
                    _selectedRows.Remove(row);
                    selectionChanged = true;
                }
                if (row.value != null)
                {
                    _rowsByValue.Remove(row.value);
                    if (useCache)
                    {
                        _tableRowsCache[row.value] = row;
                    }
                }
            }
            _rows.RemoveRange(index, count);
            RecomputeRowIndexesAndPositions(index);
            if (_currentRow > last)
            {
                _currentRow -= count;
            }
            else if (_currentRow >= index)
            {
                _currentRow = Math.Max(0, Math.Min(index - 1, RowCount - 1));
            }
            if (_editingRow > last)
            {
                _editingRow -= count;
            }
            if (_selectionAnchor > last)
            {
                _selectionAnchor -= count;
            }
            else if (_selectionAnchor >= index)
            {
                _selectionAnchor = -1;
            }
            RecomputeSelectionBounds();
            OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Delete, index, count));
            if (selectionChanged)
            {
                RaiseSelectionChanged(Math.Max(0, Math.Min(index, RowCount - 1)), Math.Max(0, RowCount - 1));
            }
            UpdateScroll();
            InternalInvalidate();
        }

        /// <summary>
        /// Replaces every row. With <paramref name="useCache"/>, values shown before get their
        /// row back. The selection is emptied; callers restore it by value.
        /// </summary>
        internal void SetRows(IList values, bool useCache)
        {
            StopEditing();
            bool hadSelection = _selectedRows.Count != 0;
            int oldCount = RowCount;
            _selectedRows.Clear();
            _rowsByValue.Clear();
            ArrayList rows = new ArrayList(values.Count);
            foreach (object value in values)
            {
                TableRow row = NewTableRow(value, useCache);
                rows.Add(row);
                if (value != null)
                {
                    _rowsByValue[value] = row;
                }
            }
            _rows = rows;
            RecomputeRowIndexesAndPositions(0);
            _currentRow = Math.Max(0, Math.Min(_currentRow, RowCount - 1));
            _selectionAnchor = -1;
            RecomputeSelectionBounds();
            if (_verticalOffset > GetRowHeightSum())
            {
                _verticalOffset = 0;
            }
            OnRowControllerChanged(new RowControllerChangeEventArgs(RowControllerAction.Init));
            if (hadSelection)
            {
                RaiseSelectionChanged(0, Math.Max(0, Math.Max(oldCount, RowCount) - 1));
            }
            UpdateScroll();
            InternalInvalidate();
        }

        /// <summary>
        /// Sets the bounds of the selection from the selected rows.
        /// </summary>
        private void RecomputeSelectionBounds()
        {
            _minSelectedIndex = MAX;
            _maxSelectedIndex = -1;
            foreach (TableRow row in _selectedRows)
            {
                _minSelectedIndex = Math.Min(_minSelectedIndex, row.index);
                _maxSelectedIndex = Math.Max(_maxSelectedIndex, row.index);
            }
        }

        private bool ValidSelectionAnchor()
        {
            return _selectionAnchor >= 0 && _selectionAnchor < RowCount;
        }

        #endregion

        #region Tree

        /// <summary>Gets the parent of a node in the view.</summary>
        public object GetParent(object node)
        {
            return node == null ? null : _view.GetParent(node);
        }

        /// <summary>Gets a child of a node in the view.</summary>
        public object GetChild(object node, int index)
        {
            return _view.GetChild(node, index);
        }

        /// <summary>Gets the number of children of a node in the view.</summary>
        public int GetChildCount(object node)
        {
            return _view.TreeModel == null ? 0 : _view.GetChildCount(node);
        }

        /// <summary>Gets the index of a child in the view, or -1.</summary>
        public int GetIndexOfChild(object node, object child)
        {
            return _view.GetIndexOfChild(node, child);
        }

        /// <summary>Indicates whether a node has no children.</summary>
        public bool IsLeaf(object node)
        {
            return _view.TreeModel == null || _view.IsLeaf(node);
        }

        /// <summary>Indicates whether the value of a row has no children.</summary>
        public bool IsLeaf(int row)
        {
            return IsLeaf(GetValueAt(row));
        }

        /// <summary>
        /// Indicates whether a node is expanded. The root is always expanded.
        /// </summary>
        public bool IsRowExpanded(object node)
        {
            if (node == null)
            {
                return true;
            }
            bool toggled = _expandedCollapsedRows.Contains(node);
            return AutoExpand ? !toggled : toggled;
        }

        /// <summary>
        /// Indicates whether the value of a row is expanded.
        /// </summary>
        public bool IsRowExpanded(int row)
        {
            return IsRowExpanded(GetValueAt(row));
        }

        /// <summary>
        /// Indicates whether a node has a row (null, the root, is always visible).
        /// </summary>
        public bool IsRowVisible(object node)
        {
            return node == null || IndexOfRow(node) != -1;
        }

        private void SetExpandedState(object node, bool expanded)
        {
            if (expanded == AutoExpand)
            {
                _expandedCollapsedRows.Remove(node);
            }
            else
            {
                _expandedCollapsedRows.Add(node);
            }
        }

        /// <summary>
        /// Expands a node: the rows of its visible descendants appear below it.
        /// </summary>
        public void ExpandRow(object node)
        {
            if (node == null || IsRowExpanded(node) || !OnNodeStateChanging(node, true))
            {
                return;
            }
            int rowIndex = IndexOfRow(node);
            SetExpandedState(node, true);
            if (rowIndex != -1)
            {
                ArrayList rows = GetVisibleRows(node);
                InsertRows(rowIndex + 1, rows, true);
                InvalidateRow(rowIndex);
            }
            OnNodeStateChanged(new NodeStateChangeEventArgs(node, true));
        }

        /// <summary>
        /// Expands the value of a row.
        /// </summary>
        public void ExpandRow(int row)
        {
            ExpandRow(GetValueAt(row));
        }

        /// <summary>
        /// Collapses a node: the rows of its descendants disappear.
        /// </summary>
        public void CollapseRow(object node)
        {
            if (node == null || !IsRowExpanded(node) || !OnNodeStateChanging(node, false))
            {
                return;
            }
            int rowIndex = IndexOfRow(node);
            int count = rowIndex == -1 ? 0 : GetVisibleRowCount(node);
            SetExpandedState(node, false);
            if (count != 0)
            {
                RemoveRows(rowIndex + 1, count, true);
            }
            if (rowIndex != -1)
            {
                InvalidateRow(rowIndex);
            }
            OnNodeStateChanged(new NodeStateChangeEventArgs(node, false));
        }

        /// <summary>
        /// Collapses the value of a row.
        /// </summary>
        public void CollapseRow(int row)
        {
            CollapseRow(GetValueAt(row));
        }

        /// <summary>
        /// Expands the value of a row when it is collapsed, collapses it otherwise.
        /// </summary>
        public void ToggleExpandRow(int row)
        {
            object node = GetValueAt(row);
            if (IsRowExpanded(node))
            {
                CollapseRow(node);
            }
            else
            {
                ExpandRow(node);
            }
        }

        /// <summary>
        /// Expands a node and all its descendants (null: every node).
        /// </summary>
        public void ExpandAll(object node)
        {
            SetSubtreeState(node, true);
            if (node != null)
            {
                SetExpandedState(node, true);
            }
            RefreshNode(node);
        }

        /// <summary>
        /// Expands the value of a row and all its descendants.
        /// </summary>
        public void ExpandAll(int row)
        {
            ExpandAll(GetValueAt(row));
        }

        /// <summary>
        /// Expands every node.
        /// </summary>
        public void ExpandAll()
        {
            ExpandAll(null);
        }

        /// <summary>
        /// Collapses a node and all its descendants (null: every node).
        /// </summary>
        public void CollapseAll(object node)
        {
            if (node != null)
            {
                CollapseRow(node);
                SetSubtreeState(node, false);
            }
            else
            {
                SetSubtreeState(null, false);
                RefreshNode(null);
            }
        }

        /// <summary>
        /// Collapses the value of a row and all its descendants.
        /// </summary>
        public void CollapseAll(int row)
        {
            CollapseAll(GetValueAt(row));
        }

        /// <summary>
        /// Collapses every node.
        /// </summary>
        public void CollapseAll()
        {
            CollapseAll(null);
        }

        /// <summary>
        /// Shows the nodes down to <paramref name="level"/> levels: nodes of a smaller depth are
        /// expanded, the others collapsed.
        /// </summary>
        public void ShowOutlineLevel(int level)
        {
            SetOutlineState(null, 0, level);
            RefreshNode(null);
        }

        private void SetOutlineState(object node, int depth, int level)
        {
            int count = GetChildCount(node);
            for (int i = 0; i < count; i++)
            {
                object child = GetChild(node, i);
                SetExpandedState(child, depth + 1 < level);
                SetOutlineState(child, depth + 1, level);
            }
        }

        private void SetSubtreeState(object node, bool expanded)
        {
            int count = GetChildCount(node);
            for (int i = 0; i < count; i++)
            {
                object child = GetChild(node, i);
                if (!IsLeaf(child))
                {
                    SetExpandedState(child, expanded);
                    SetSubtreeState(child, expanded);
                }
            }
        }

        /// <summary>
        /// The node shown after <paramref name="node"/> and its visible descendants: its first
        /// child when expanded, else the next sibling of it or of its nearest ancestor; null at
        /// the end.
        /// </summary>
        private object GetNextVisible(object node)
        {
            if (node != null && IsRowExpanded(node) && GetChildCount(node) != 0)
            {
                return GetChild(node, 0);
            }
            while (node != null)
            {
                object parent = GetParent(node);
                int index = GetIndexOfChild(parent, node);
                if (index != -1 && index + 1 < GetChildCount(parent))
                {
                    return GetChild(parent, index + 1);
                }
                node = parent;
            }
            return null;
        }

        /// <summary>
        /// The node shown just before <paramref name="node"/>: the last visible descendant of its
        /// previous sibling, the sibling, or its parent; null for the first row.
        /// </summary>
        private object GetPreviousVisible(object node)
        {
            object parent = GetParent(node);
            int index = GetIndexOfChild(parent, node);
            if (index <= 0)
            {
                return parent;
            }
            object previous = GetChild(parent, index - 1);
            object last = GetLastDescendant(previous);
            return last != null ? last : previous;
        }

        /// <summary>
        /// The last visible descendant of a node, or null when it shows none.
        /// </summary>
        private object GetLastDescendant(object node)
        {
            object last = null;
            while (IsRowExpanded(node) && GetChildCount(node) != 0)
            {
                node = GetChild(node, GetChildCount(node) - 1);
                last = node;
            }
            return last;
        }

        /// <summary>
        /// Occurs before a node is expanded or collapsed; the change can be cancelled.
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs before a node is expanded or collapsed.")]
        public event NodeStateChangeEventHandler NodeStateChanging
        {
            add { Events.AddHandler(EventNodeStateChanging, value); }
            remove { Events.RemoveHandler(EventNodeStateChanging, value); }
        }

        /// <summary>
        /// Occurs after a node was expanded or collapsed.
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs after a node was expanded or collapsed.")]
        public event NodeStateChangeEventHandler NodeStateChanged
        {
            add { Events.AddHandler(EventNodeStateChanged, value); }
            remove { Events.RemoveHandler(EventNodeStateChanged, value); }
        }

        /// <summary>
        /// Raises NodeStateChanging; returns false when a handler cancelled the change.
        /// </summary>
        private bool OnNodeStateChanging(object node, bool expanded)
        {
            NodeStateChangeEventHandler handler = (NodeStateChangeEventHandler)Events[EventNodeStateChanging];
            if (handler == null)
            {
                return true;
            }
            NodeStateChangeEventArgs e = new NodeStateChangeEventArgs(node, expanded);
            handler(this, e);
            return !e.Cancel;
        }

        /// <summary>
        /// Raises the NodeStateChanged event.
        /// </summary>
        protected virtual void OnNodeStateChanged(NodeStateChangeEventArgs e)
        {
            NodeStateChangeEventHandler handler = (NodeStateChangeEventHandler)Events[EventNodeStateChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Row controller

        /// <summary>
        /// Occurs when rows, heights, selection or the first visible row change.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the row controller changes.")]
        public event RowControllerChangeEventHandler RowControllerChanged
        {
            add { n += value; }
            remove { n -= value; }
        }

        /// <summary>
        /// Scrolls up by one row.
        /// </summary>
        public void ScrollUp()
        {
            FirstVisibleRow = FirstVisibleRow - 1;
        }

        /// <summary>
        /// Scrolls down by one row.
        /// </summary>
        public void ScrollDown()
        {
            FirstVisibleRow = FirstVisibleRow + 1;
        }

        /// <summary>
        /// Scrolls up by the visible height.
        /// </summary>
        public void PageUp()
        {
            VerticalScrollTo(Math.Max(0, VerticalOffset - GetVisibleHeight()));
        }

        /// <summary>
        /// Scrolls down by the visible height.
        /// </summary>
        public void PageDown()
        {
            VerticalScrollTo(VerticalOffset + GetVisibleHeight());
        }

        #endregion

        #region Mouse

        /// <summary>
        /// Acts on a click made on a picture of the table: toggles an expand button, or makes the
        /// cell current and selects its row.
        /// </summary>
        internal void OnImageClick(Point pt)
        {
            HitTestInfo hit = HitTest(pt);
            if (hit.type == HitTestType.Cell || hit.type == HitTestType.RowHeader)
            {
                if (hit.type == HitTestType.Cell && ClickExpandButton(pt, hit.row, hit.column))
                {
                    return;
                }
                ChangeSelection(hit.row, false, false);
            }
        }

        /// <summary>
        /// Toggles the row when the point is on the expand button of a tree column.
        /// </summary>
        private bool ClickExpandButton(Point p, int row, int column)
        {
            TreeColumn treeColumn = Columns[column] as TreeColumn;
            if (treeColumn == null)
            {
                return false;
            }
            Rectangle bounds = GetCellBounds(row, column);
            if (!treeColumn.HitTestExpandButton(p, row, bounds, IsRightToLeft()))
            {
                return false;
            }
            treeColumn.OnExpandButtonClicked(row);
            return true;
        }

        /// <summary>
        /// Starts resizing or moving columns, resizing rows, expanding rows, selecting rows or
        /// editing the current cell.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!Focused && CanFocus)
            {
                Focus();
            }
            HideToolTip();
            try
            {
                InternalValidateEditing();
                if (e.Button != MouseButtons.Left)
                {
                    return;
                }
                Point p = new Point(e.X, e.Y);
                HitTestInfo hit = HitTest(p);
                bool shift = MultiSelect && (ModifierKeys & Keys.Shift) != 0;
                bool control = MultiSelect && (ModifierKeys & Keys.Control) != 0;
                switch (hit.type)
                {
                    case HitTestType.ColumnResize:
                        if (CanResizeColumns)
                        {
                            ColumnResizeDown(e, hit.column);
                        }
                        break;
                    case HitTestType.RowResize:
                        if (CanResizeRows)
                        {
                            SetFlag(FlagResizingRow, true);
                            _resizedRow = hit.row;
                            _resizeRowPos = e.Y;
                            RowResizeDrawLine();
                        }
                        break;
                    case HitTestType.ColumnHeader:
                        if (CanMoveColumns && hit.column != -1)
                        {
                            ColumnMoveDown(e, hit.column);
                        }
                        break;
                    case HitTestType.RowHeader:
                        ClickRow(hit.row, shift, control);
                        break;
                    case HitTestType.Cell:
                        if (ClickExpandButton(p, hit.row, hit.column))
                        {
                            break;
                        }
                        bool wasCurrent = hit.row == CurrentRow && hit.column == CurrentColumn;
                        SetCurrentCell(hit.row, hit.column);
                        ClickRow(hit.row, shift, control);
                        // A click on the current cell edits it; in a tree column the edit waits
                        // for the double-click time, so that a double click toggles the row.
                        if (wasCurrent && !shift && !control && e.Clicks == 1
                            && CanEditCell(hit.row, hit.column))
                        {
                            if (Columns[hit.column] is TreeColumn)
                            {
                                StartTreeEditTimer(hit.row, hit.column);
                            }
                            else
                            {
                                EditCell(hit.row, hit.column, e);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                OnInteractionException(new UnhandledExceptionEventArgs(ex, false));
            }
        }

        /// <summary>
        /// Selects a clicked row: Shift extends from the anchor, Control toggles the row.
        /// </summary>
        private void ClickRow(int row, bool shift, bool control)
        {
            if (row < 0)
            {
                return;
            }
            if (control && !shift)
            {
                SetCurrentCell(row, CurrentColumn);
                _selectionAnchor = row;
                SetSelected(row, !IsSelected(row));
            }
            else
            {
                ChangeSelection(row, shift, control);
            }
        }

        /// <summary>
        /// A double click on a tree cell toggles the row.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            StopTreeEditTimer();
            try
            {
                Point p = PointToClient(Control.MousePosition);
                HitTestInfo hit = HitTest(p);
                if (hit.type == HitTestType.Cell && Columns[hit.column] is TreeColumn
                    && !IsLeaf(hit.row))
                {
                    ToggleExpandRow(hit.row);
                }
            }
            catch (Exception ex)
            {
                OnInteractionException(new UnhandledExceptionEventArgs(ex, false));
            }
        }

        /// <summary>
        /// Follows a resize or a column move, sets the cursor over dividers and shows tooltips.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (GetFlag(FlagResizingColumn))
            {
                ColumnResizeDrawLine();
                _resizeColumnPos = e.X;
                ColumnResizeDrawLine();
                return;
            }
            if (GetFlag(FlagResizingRow))
            {
                RowResizeDrawLine();
                _resizeRowPos = e.Y;
                RowResizeDrawLine();
                return;
            }
            if (GetFlag(FlagMovingColumn))
            {
                ColumnMovingMove(e);
                return;
            }
            HitTestInfo hit = HitTest(new Point(e.X, e.Y));
            if (hit.type == HitTestType.ColumnResize && CanResizeColumns)
            {
                Cursor = Cursors.VSplit;
            }
            else if (hit.type == HitTestType.RowResize && CanResizeRows)
            {
                Cursor = Cursors.HSplit;
            }
            else
            {
                Cursor = Cursors.Default;
            }
            UpdateToolTip(hit, new Point(e.X, e.Y));
        }

        /// <summary>
        /// Ends a resize or a column move.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            try
            {
                if (GetFlag(FlagResizingColumn))
                {
                    ColumnResizeDrawLine();
                    SetFlag(FlagResizingColumn, false);
                    TableColumn column = Columns[_resizedColumn];
                    Rectangle bounds = GetColumnBounds(_resizedColumn);
                    int width = IsRightToLeft() ? bounds.Right - e.X : e.X - bounds.X;
                    column.Width = Math.Max(1, width);
                    _resizedColumn = -1;
                }
                else if (GetFlag(FlagResizingRow))
                {
                    RowResizeDrawLine();
                    SetFlag(FlagResizingRow, false);
                    int height = e.Y - GetRowPosition(_resizedRow);
                    SetRowHeight(_resizedRow, Math.Max(1, height));
                    _resizedRow = -1;
                }
                else if (GetFlag(FlagMovingColumn))
                {
                    ColumnMoveUp(e);
                }
            }
            catch (Exception ex)
            {
                OnInteractionException(new UnhandledExceptionEventArgs(ex, false));
            }
        }

        /// <summary>
        /// Hides the tooltip when the mouse leaves the table.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            HideToolTip();
        }

        /// <summary>
        /// Draws or erases (the line is reversible) the line that follows a column resize.
        /// </summary>
        private void ColumnResizeDrawLine()
        {
            Rectangle client = RectangleToScreen(ClientRectangle);
            Point top = PointToScreen(new Point(_resizeColumnPos, 0));
            ControlPaint.DrawReversibleLine(new Point(top.X, client.Top),
                                            new Point(top.X, client.Bottom), BackColor);
        }

        /// <summary>
        /// Draws or erases the line that follows a row resize.
        /// </summary>
        private void RowResizeDrawLine()
        {
            Rectangle client = RectangleToScreen(ClientRectangle);
            Point left = PointToScreen(new Point(0, _resizeRowPos));
            ControlPaint.DrawReversibleLine(new Point(client.Left, left.Y),
                                            new Point(client.Right, left.Y), BackColor);
        }

        private void HideToolTip()
        {
            if (_tooltip != null && _tooltipObject.Width != -1)
            {
                _tooltip.SetToolTip(this, null);
                _tooltipObject.Width = -1;
                _tooltip.Active = false;
            }
        }

        /// <summary>
        /// Shows the tooltip of the cell under the mouse when its column asks for one.
        /// </summary>
        private void UpdateToolTip(HitTestInfo hit, Point p)
        {
            if (_tooltip == null)
            {
                return;
            }
            if (hit.type != HitTestType.Cell || !Columns[hit.column].ShowToolTip)
            {
                HideToolTip();
                return;
            }
            TableColumn column = Columns[hit.column];
            Rectangle bounds = GetCellBounds(hit.row, hit.column);
            Point inCell = new Point(p.X - bounds.X, p.Y - bounds.Y);
            string text = column.ShouldShowToolTip(hit.row, inCell)
                          ? column.GetToolTipValue(hit.row, inCell) : null;
            if (string.IsNullOrEmpty(text))
            {
                HideToolTip();
                return;
            }
            if (_tooltipObject == bounds && _tooltip.GetToolTip(this) == text)
            {
                return;
            }
            _tooltipObject = bounds;
            _tooltip.Active = true;
            _tooltip.SetToolTip(this, text);
        }

        #endregion

        #region Nested types

        /// <summary>
        /// What a point of the table is over.
        /// </summary>
        public enum HitTestType
        {
            /// <summary>Nothing: the empty area.</summary>
            None,
            /// <summary>A cell.</summary>
            Cell,
            /// <summary>A column header.</summary>
            ColumnHeader,
            /// <summary>A row header.</summary>
            RowHeader,
            /// <summary>The divider at the right of a column header.</summary>
            ColumnResize,
            /// <summary>The divider at the bottom of a row header.</summary>
            RowResize,
            /// <summary>Other spelling of <see cref="Cell"/>: a point on a row.</summary>
            Row = Cell,
            /// <summary>Other spelling of <see cref="None"/>.</summary>
            Nothing = None
        }

        /// <summary>
        /// The result of <see cref="HitTest"/>: what the point is over, with its row and column
        /// (-1 when none).
        /// </summary>
        public sealed class HitTestInfo
        {
            internal HitTestType type = HitTestType.None;
            internal int row = -1;
            internal int column = -1;

            internal HitTestInfo()
            {
            }

            /// <summary>Gets what the point is over.</summary>
            public HitTestType Type
            {
                get { return type; }
            }

            /// <summary>Gets the row, or -1.</summary>
            public int Row
            {
                get { return row; }
            }

            /// <summary>Gets the column, or -1.</summary>
            public int Column
            {
                get { return column; }
            }
        }

        /// <summary>
        /// The geometry used while the table is printed: the page area it draws in, unscrolled.
        /// </summary>
        private class PrintingContext
        {
            internal readonly Rectangle ClientRect;
            internal readonly int HorizontalOffset;
            internal readonly int VerticalOffset;

            internal PrintingContext(Rectangle clientRect)
            {
                ClientRect = clientRect;
                HorizontalOffset = 0;
                VerticalOffset = 0;
            }
        }

        /// <summary>
        /// Starts editing a cell of a tree column once the double-click time has passed without a
        /// second click.
        /// </summary>
        private class EditTreeTimer : Timer
        {
            readonly TreeTable _table;
            readonly int _row;
            readonly int _column;

            internal EditTreeTimer(TreeTable table, int row, int column)
            {
                _table = table;
                _row = row;
                _column = column;
            }

            protected override void OnTick(EventArgs e)
            {
                base.OnTick(e);
                Stop();
                try
                {
                    _table.EditCell(_row, _column, e);
                }
                catch (Exception ex)
                {
                    _table.OnInteractionException(new UnhandledExceptionEventArgs(ex, false));
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Thrown when the value being edited in a <see cref="TreeTable"/> cannot be committed.
    /// </summary>
    [Serializable]
    public class TreeTableValidationException : Exception
    {
        /// <summary>
        /// Creates the exception with the error that made the commit fail.
        /// </summary>
        public TreeTableValidationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
