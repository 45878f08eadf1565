using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ILOG.Views.Internal.Drawing;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// A column of a <see cref="TreeTable"/>: shows, for each row, the property named by
    /// <see cref="MappingName"/> of the row's value.
    /// </summary>
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    [DefaultProperty("HeaderText")]
    [Designer(typeof(ILOG.Views.Windows.Forms.Design.TableColumnDesigner))]
    public class TableColumn : Component
    {
        /// <summary>
        /// Pixels left free around the text of a cell or header.
        /// </summary>
        const int _spacing = 2;
        const int defaultWidth = 75;

        static object EventWidthChanged = new object();
        static object EventHeaderTextChanged = new object();
        static object EventMappingNameChanged = new object();

        TreeTable _table;
        string _headerText = string.Empty;
        string _mappingName = string.Empty;
        int _width = defaultWidth;
        bool _wordWrapping;
        bool _showToolTip;
        bool _readOnly;
        StringAlignment _textAlign = StringAlignment.Near;
        Image _headerImage;
        ImageList _imageList;
        ITreeTableCellEditor _cellEditor;
        PropertyDescriptor _propertyDescriptor;
        StringFormat _stringFormat;

        /// <summary>
        /// Creates an unbound column.
        /// </summary>
        public TableColumn()
        {
        }

        /// <summary>
        /// Creates a column showing the property <paramref name="mappingName"/> of the rows under
        /// the header <paramref name="headerText"/>.
        /// </summary>
        public TableColumn(string headerText, string mappingName)
        {
            _headerText = headerText == null ? string.Empty : headerText;
            _mappingName = mappingName == null ? string.Empty : mappingName;
        }

        /// <summary>
        /// Creates a column bound to the property described by <paramref name="prop"/>.
        /// </summary>
        public TableColumn(PropertyDescriptor prop)
        {
            if (prop != null)
            {
                _propertyDescriptor = prop;
                _mappingName = prop.Name;
                _headerText = prop.DisplayName;
            }
        }

        /// <summary>
        /// Gets the table that holds this column.
        /// </summary>
        [Browsable(false)]
        public TreeTable Table
        {
            get { return _table; }
        }

        internal void SetTable(TreeTable table)
        {
            _table = table;
            _stringFormat = null;
        }

        /// <summary>
        /// Gets the tree model view of the table.
        /// </summary>
        protected internal TreeModelView TreeModelView
        {
            get { return _table == null ? null : _table.TreeModelView; }
        }

        /// <summary>
        /// Gets the tree model of the table.
        /// </summary>
        protected internal ITreeModel TreeModel
        {
            get { return _table == null ? null : _table.TreeModel; }
        }

        /// <summary>
        /// Gets or sets the text of the column header.
        /// </summary>
        [Category("Appearance")]
        [Localizable(true)]
        [DefaultValue("")]
        [Description("The text of the column header.")]
        public string HeaderText
        {
            get { return _headerText; }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (value != _headerText)
                {
                    _headerText = value;
                    if (_table != null)
                    {
                        _table.InvalidateColumnHeaders();
                    }
                    FireEvent(EventHeaderTextChanged, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the HeaderText property changes.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler HeaderTextChanged
        {
            add { Events.AddHandler(EventHeaderTextChanged, value); }
            remove { Events.RemoveHandler(EventHeaderTextChanged, value); }
        }

        /// <summary>
        /// Gets or sets the image drawn in the column header before the text.
        /// </summary>
        [Category("Appearance")]
        [Localizable(true)]
        [DefaultValue(null)]
        [Description("The image of the column header.")]
        public Image HeaderImage
        {
            get { return _headerImage; }
            set
            {
                if (value != _headerImage)
                {
                    _headerImage = value;
                    if (_table != null)
                    {
                        _table.InvalidateColumnHeaders();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the images the column draws by index.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(null)]
        [Description("The image list of the column.")]
        public ImageList ImageList
        {
            get { return _imageList; }
            set
            {
                if (value != _imageList)
                {
                    _imageList = value;
                    if (_table != null)
                    {
                        _table.ColumnChanged(this, false);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the property of the row values shown in this column. An empty
        /// name shows the row value itself.
        /// </summary>
        [Category("Data")]
        [DefaultValue("")]
        [Description("The name of the property displayed in the column.")]
        public string MappingName
        {
            get { return _mappingName; }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (value != _mappingName)
                {
                    _mappingName = value;
                    _propertyDescriptor = null;
                    if (_table != null)
                    {
                        _table.ColumnChanged(this, false);
                    }
                    FireEvent(EventMappingNameChanged, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the MappingName property changes.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler MappingNameChanged
        {
            add { Events.AddHandler(EventMappingNameChanged, value); }
            remove { Events.RemoveHandler(EventMappingNameChanged, value); }
        }

        /// <summary>
        /// Gets or sets the width of the column in pixels.
        /// </summary>
        [Category("Layout")]
        [Localizable(true)]
        [DefaultValue(defaultWidth)]
        [Description("The width of the column.")]
        public int Width
        {
            get { return _width; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", "value must be a positive integer");
                }
                if (value != _width)
                {
                    _width = value;
                    if (_table != null)
                    {
                        _table.ColumnChanged(this, true);
                    }
                    FireEvent(EventWidthChanged, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the Width property changes.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler WidthChanged
        {
            add { Events.AddHandler(EventWidthChanged, value); }
            remove { Events.RemoveHandler(EventWidthChanged, value); }
        }

        /// <summary>
        /// Gets or sets whether long texts wrap onto several lines.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("Indicates whether the text of the cells wraps.")]
        public bool WordWrapping
        {
            get { return _wordWrapping; }
            set
            {
                if (value != _wordWrapping)
                {
                    _wordWrapping = value;
                    _stringFormat = null;
                    if (_table != null)
                    {
                        _table.ColumnChanged(this, false);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether a tooltip shows the cell text under the mouse.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Indicates whether tooltips are shown for the cells.")]
        public bool ShowToolTip
        {
            get { return _showToolTip; }
            set { _showToolTip = value; }
        }

        /// <summary>
        /// Gets or sets whether the cells of this column can be edited.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Indicates whether the cells of the column can be edited.")]
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the cell text.
        /// </summary>
        [Category("Appearance")]
        [Localizable(true)]
        [DefaultValue(StringAlignment.Near)]
        [Description("The alignment of the text in the cells.")]
        public StringAlignment TextAlign
        {
            get { return _textAlign; }
            set
            {
                if (value != _textAlign)
                {
                    _textAlign = value;
                    _stringFormat = null;
                    if (_table != null)
                    {
                        _table.ColumnChanged(this, false);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the editor of the cells; null lets the table choose one from the property.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITreeTableCellEditor CellEditor
        {
            get { return _cellEditor; }
            set { _cellEditor = value; }
        }

        /// <summary>
        /// Gets the descriptor of the bound property, found on the first row value that has it.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PropertyDescriptor PropertyDescriptor
        {
            get
            {
                if (_propertyDescriptor == null && _mappingName.Length != 0 && _table != null)
                {
                    int count = _table.RowCount;
                    for (int i = 0; i < count && _propertyDescriptor == null; i++)
                    {
                        object value = _table.GetValueAt(i);
                        if (value != null)
                        {
                            GetPropertyDescriptor(value);
                        }
                    }
                }
                return _propertyDescriptor;
            }
        }

        /// <summary>
        /// Drops the cached descriptor so that it is looked up again by name.
        /// </summary>
        internal void ResetPropertyDescriptor()
        {
            _propertyDescriptor = null;
        }

        /// <summary>
        /// Gets the descriptor of the bound property for one row value; null when the value has
        /// no property of that name (group rows, for example).
        /// </summary>
        PropertyDescriptor GetPropertyDescriptor(object value)
        {
            if (value == null || _mappingName.Length == 0)
            {
                return null;
            }
            if (_propertyDescriptor != null
                && _propertyDescriptor.ComponentType.IsInstanceOfType(value))
            {
                return _propertyDescriptor;
            }
            PropertyDescriptor pd = TypeDescriptor.GetProperties(value).Find(_mappingName, false);
            if (pd != null && _propertyDescriptor == null)
            {
                _propertyDescriptor = pd;
            }
            return pd;
        }

        internal void FireEvent(object key, EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[key];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Gets the format used to draw and measure the cell text with GDI+.
        /// </summary>
        protected StringFormat StringFormat
        {
            get
            {
                if (_stringFormat == null)
                {
                    StringFormat format = new StringFormat();
                    format.Alignment = _textAlign;
                    format.LineAlignment = StringAlignment.Near;
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    if (!_wordWrapping)
                    {
                        format.FormatFlags |= StringFormatFlags.NoWrap;
                    }
                    _stringFormat = format;
                }
                return _stringFormat;
            }
        }

        /// <summary>
        /// Gets the flags used to draw and measure the cell text with GDI.
        /// </summary>
        protected TextFormatFlags GetTextFormatFlags(bool isRightToLeft)
        {
            TextFormatFlags flags = DrawUtil.ConvertTextAlignForGDI(_textAlign, isRightToLeft)
                                    | TextFormatFlags.NoPrefix;
            if (_wordWrapping)
            {
                flags |= TextFormatFlags.WordBreak;
            }
            else
            {
                flags |= TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
            }
            if (isRightToLeft)
            {
                flags |= TextFormatFlags.RightToLeft;
            }
            return flags;
        }

        /// <summary>
        /// Gets the value of the bound property for the row; the row value itself when the column
        /// has no mapping name, null when the value has no such property.
        /// </summary>
        protected internal virtual object GetColumnValueAtRow(int rowIndex)
        {
            object value = _table.GetValueAt(rowIndex);
            if (value == null || _mappingName.Length == 0)
            {
                return value;
            }
            PropertyDescriptor pd = GetPropertyDescriptor(value);
            return pd == null ? null : pd.GetValue(value);
        }

        /// <summary>
        /// Sets the bound property of the row value. A value of another type than the property is
        /// converted, from text through the property's converter.
        /// </summary>
        protected internal virtual void SetColumnValueAtRow(int rowIndex, object value)
        {
            object row = _table.GetValueAt(rowIndex);
            PropertyDescriptor pd = GetPropertyDescriptor(row);
            if (pd == null || pd.IsReadOnly)
            {
                throw new InvalidOperationException("The cell cannot be edited.");
            }
            if (value != null && !pd.PropertyType.IsInstanceOfType(value))
            {
                if (value is string && pd.Converter != null
                    && pd.Converter.CanConvertFrom(typeof(string)))
                {
                    value = pd.Converter.ConvertFromString((string)value);
                }
                else
                {
                    value = Convert.ChangeType(value, pd.PropertyType);
                }
            }
            pd.SetValue(row, value);
        }

        /// <summary>
        /// Indicates whether the cell of this column at the row can be edited.
        /// </summary>
        protected internal virtual bool IsRowEditable(int rowIndex)
        {
            if (_readOnly)
            {
                return false;
            }
            PropertyDescriptor pd = GetPropertyDescriptor(_table.GetValueAt(rowIndex));
            return pd != null && !pd.IsReadOnly;
        }

        /// <summary>
        /// Gets the text of the cell at the row, formatted by the property's converter.
        /// </summary>
        protected internal virtual string GetTextValue(int rowIndex)
        {
            object value = GetColumnValueAtRow(rowIndex);
            if (value == null)
            {
                return string.Empty;
            }
            PropertyDescriptor pd = GetPropertyDescriptor(_table.GetValueAt(rowIndex));
            if (pd != null && pd.Converter != null && pd.Converter.CanConvertTo(typeof(string)))
            {
                return pd.Converter.ConvertToString(value);
            }
            return value.ToString();
        }

        /// <summary>
        /// Paints the cell of this column at the row.
        /// </summary>
        protected internal virtual void Paint(Graphics g, Rectangle bounds, int rowNum,
                                              Brush background, Brush foreground,
                                              Font font, bool isRightToLeft)
        {
            if (background != null)
            {
                g.FillRectangle(background, bounds);
            }
            if (foreground == null || font == null)
            {
                return;
            }
            string text = GetTextValue(rowNum);
            if (text.Length == 0)
            {
                return;
            }
            Rectangle textBounds = Rectangle.Inflate(bounds, -_spacing, -_spacing);
            if (textBounds.Width <= 0 || textBounds.Height <= 0)
            {
                return;
            }
            if (_table.UseCompatibleTextRendering)
            {
                using (StringFormat format = (StringFormat)StringFormat.Clone())
                {
                    if (isRightToLeft)
                    {
                        format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    }
                    g.DrawString(text, font, foreground, textBounds, format);
                }
            }
            else if (foreground is SolidBrush)
            {
                TextRenderer.DrawText(g, text, font, textBounds, ((SolidBrush)foreground).Color,
                                      GetTextFormatFlags(isRightToLeft));
            }
        }

        /// <summary>
        /// Paints the header of this column: the image, then the text.
        /// </summary>
        protected internal virtual void PaintHeader(Graphics g, Rectangle bounds,
                                                    Brush foreground, Brush background,
                                                    bool isRightToLeft)
        {
            Rectangle textBounds = bounds;
            Image image = _headerImage;
            if (image != null)
            {
                int y = bounds.Y + (bounds.Height - image.Height) / 2;
                int x = isRightToLeft ? bounds.Right - image.Width : bounds.X;
                // An image alone is centred in the header.
                if (_headerText.Length == 0)
                {
                    x = bounds.X + (bounds.Width - image.Width) / 2;
                }
                g.DrawImage(image, x, y, image.Width, image.Height);
                textBounds.Width -= image.Width + _spacing;
                if (!isRightToLeft)
                {
                    textBounds.X += image.Width + _spacing;
                }
            }
            if (_headerText.Length == 0 || textBounds.Width <= 0 || foreground == null)
            {
                return;
            }
            using (StringFormat format = new StringFormat())
            {
                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags |= StringFormatFlags.NoWrap;
                if (isRightToLeft)
                {
                    format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                g.DrawString(_headerText, _table.HeaderFont, foreground, textBounds, format);
            }
        }

        /// <summary>
        /// Computes the width needed to show the cell at the row on one line.
        /// </summary>
        protected internal virtual int GetPreferredWidth(Graphics g, int row)
        {
            string text = GetTextValue(row);
            Font font = _table.Font;
            Size size;
            if (_table.UseCompatibleTextRendering)
            {
                size = Size.Ceiling(g.MeasureString(text, font, Int32.MaxValue, StringFormat));
            }
            else
            {
                size = TextRenderer.MeasureText(g, text, font, new Size(Int32.MaxValue, Int32.MaxValue),
                                                GetTextFormatFlags(_table.RightToLeft == RightToLeft.Yes));
            }
            return size.Width + 2 * _spacing;
        }

        /// <summary>
        /// Computes the height needed to show the cell at the row within the column width.
        /// </summary>
        protected internal virtual int GetPreferredHeight(Graphics g, int row)
        {
            string text = GetTextValue(row);
            if (!_wordWrapping || text.Length == 0)
            {
                return _table.DefaultRowHeight;
            }
            int w = Math.Max(1, _width - 2 * _spacing);
            Size size;
            if (_table.UseCompatibleTextRendering)
            {
                size = Size.Ceiling(g.MeasureString(text, _table.Font, w, StringFormat));
            }
            else
            {
                size = TextRenderer.MeasureText(g, text, _table.Font, new Size(w, Int32.MaxValue),
                                                GetTextFormatFlags(_table.RightToLeft == RightToLeft.Yes));
            }
            return size.Height + 2 * _spacing;
        }

        /// <summary>
        /// Computes the width needed to show the header image and text.
        /// </summary>
        protected internal virtual int GetPreferredHeaderWidth(Graphics g)
        {
            int width = 4 * _spacing;
            if (_headerImage != null)
            {
                width += _headerImage.Width + _spacing;
            }
            if (_headerText.Length != 0)
            {
                width += Size.Ceiling(g.MeasureString(_headerText, _table.HeaderFont)).Width;
            }
            return width;
        }

        /// <summary>
        /// Called when properties of some rows changed; <paramref name="indexes"/> holds their row
        /// indexes (-1 for rows not shown). Null nodes stand for every row.
        /// </summary>
        protected internal virtual void RowsChanged(object[] nodes, int[] indexes, string property)
        {
        }

        /// <summary>
        /// Indicates whether a change of the property must repaint this column.
        /// </summary>
        protected internal virtual bool ShouldInvalidateColumn(string property)
        {
            return property == null || _mappingName.Length == 0 || property == _mappingName;
        }

        /// <summary>
        /// Called when the rows of the table change.
        /// </summary>
        protected internal virtual void RowControllerChanged(RowControllerChangeEventArgs e)
        {
        }

        /// <summary>
        /// Indicates whether a tooltip is shown for the cell at the row, the point being relative
        /// to the cell: when the text does not fit in the column.
        /// </summary>
        public virtual bool ShouldShowToolTip(int rowIndex, Point p)
        {
            string text = GetTextValue(rowIndex);
            if (text.Length == 0)
            {
                return false;
            }
            Size size = TextRenderer.MeasureText(text, _table.Font);
            return size.Width + 2 * _spacing > _width
                || (_wordWrapping && size.Height + 2 * _spacing > _table.GetRowHeight(rowIndex));
        }

        /// <summary>
        /// Gets the parts of the cell at the row, relative to the cell, that show a tooltip of
        /// their own: the whole cell.
        /// </summary>
        public virtual Rectangle[] GetToolTipAreas(int rowIndex)
        {
            return new Rectangle[] { new Rectangle(0, 0, _width, _table.GetRowHeight(rowIndex)) };
        }

        /// <summary>
        /// Gets the tooltip text of the cell at the row, the point being relative to the cell.
        /// </summary>
        public virtual string GetToolTipValue(int rowIndex, Point p)
        {
            return GetTextValue(rowIndex);
        }

        /// <summary>
        /// Removes the column from its table before it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_table != null)
                {
                    _table.Columns.Remove(this);
                }
                if (_stringFormat != null)
                {
                    _stringFormat.Dispose();
                    _stringFormat = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the header text.
        /// </summary>
        public override string ToString()
        {
            return _headerText.Length != 0 ? _headerText : base.ToString();
        }
    }
}
