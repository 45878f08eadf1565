/*
 * Lays out and paints tree rows inside a table column: an indent of depth times Indent, optional
 * connector lines, a +/- button, a state image, then the text. HitTestExpandButton, Paint and the
 * two preferred-size methods use the same spacing constants and GetIndentOffset, so the clickable
 * area and measured sizes match what is drawn. Each appearance setter stores the value only on a
 * real change, tells the owning table through ColumnChanged, and raises its event through the
 * keyed Events list. A bold variant of the row font is cached with both heights and rebuilt when
 * the base font changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ILOG.Views.Internal.Drawing;
using ILOG.Views.Windows;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// A column of a <see cref="TreeTable"/> that displays tree nodes.
    /// </summary>
    [ToolboxItem(false)]
    public class TreeColumn : TableColumn
    {
        /// <summary>
        /// Used as the initial value of _indent and as the designer default, so an unchanged Indent
        /// is not serialized.
        /// </summary>
        const int defaultIndentValue = 20;
        /// <summary>
        /// Side in pixels of the square +/- button; the hit test and the painter both use it, so
        /// they cover the same pixels.
        /// </summary>
        const int _expandButtonSize = 9;
        /// <summary>
        /// Vertical padding above the text, and the gap left between a node image and the text.
        /// </summary>
        const int _spacing = 2;
        const int _spacing2 = 3;
        /// <summary>
        /// Gap in pixels between the end of the indentation and the button slot.
        /// </summary>
        const int _leftmargin = 4;

        /// <summary>
        /// Creates a new instance of an empty tree column.
        /// </summary>
        public TreeColumn()
        {
        }

        /// <summary>
        /// Creates a new instance with an associated data model table column.
        /// Using this constructor will bind this instance to a specific
        /// table column in the underlying data model.
        /// </summary>
        /// <param name="headerText">The column header text.</param>
        /// <param name="mappingName">The name of the column in the underlying
        /// data model this column is bound to.</param>
        public TreeColumn(string headerText, string mappingName)
            : base(headerText, mappingName)
        { }

        /// <summary>
        /// Creates a new instance with an associated data model table column
        /// specified by <paramref name="prop"/>. If <paramref name="prop"/> is
        /// not null, the new instance will be bound to a specific
        /// table column in the underlying data model.
        /// </summary>
        /// <param name="prop">The descriptor of the underlying data property
        /// that this column refers to.</param>
        public TreeColumn(PropertyDescriptor prop)
            : base(prop)
        { }

        /// <summary>
        /// Gets or sets the distance in pixels to indent each of the
        /// child tree levels.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The specified value
        /// is negative.</exception>
        [Category("Appearance")]
        [Description("The distance in pixels to indent each of the child " +
                   "tree levels.")]
        [Browsable(true)]
        [DefaultValue(defaultIndentValue)]
        public int Indent
        {
            get
            { return _indent; }
            set
            {
                // Zero is accepted and puts every level flush against the leading edge.
                if (value < 0)
                {
                    throw new System.ArgumentOutOfRangeException(
                        "value must be a positive integer");
                }
                // Reassigning the current value does nothing, so no relayout and no IndentChanged
                // event happen.
                if (value != this._indent)
                {
                    this._indent = value;
                    // notify table
                    if (Table != null)
                    {
                        // The column may not be attached to a table yet; then the value is only
                        // stored and the event still fires.
                        Table.ColumnChanged(this, false);
                    }
                    OnIndentChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Each static object is the lookup key for one event in the Events list, shared by all
        /// instances, so each event has a distinct key.
        /// </summary>
        static object EventShowPlusMinus = new object();
        static object EventLineStyle = new object();
        static object EventUseBoldFontForParent = new object();
        static object EventIndent = new object();

        /// <summary>
        /// Occurs when the <see cref="Indent"/> property is changed
        /// on the control.
        /// </summary>
        [Description("Occurs when the Indent property is changed on the " +
                     "control.")]
        [Category("Property Changed")]
        public event System.EventHandler IndentChanged
        {
            add { Events.AddHandler(EventIndent, value); }
            remove { Events.RemoveHandler(EventIndent, value); }
        }

        /// <summary>
        /// Called when the Indent property changes.
        /// Raises the <see cref="IndentChanged"/> event.
        /// </summary>
        protected virtual void OnIndentChanged(EventArgs e)
        {
            FireEvent(EventIndent, e);
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether + and - buttons are
        /// displayed in front of the rows.
        /// </summary>
        [Category("Appearance")]
        [Description("Indicates whether plus-sign (+) and minus-sign (-) " +
                     "buttons are displayed.")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool ShowPlusMinus
        {
            get
            { return _showPlusMinus; }
            set
            {
                // As with Indent, only a real change stores the value, notifies the table and
                // raises the event.
                if (value != this._showPlusMinus)
                {
                    this._showPlusMinus = value;
                    // notify table
                    if (Table != null)
                    {
                        Table.ColumnChanged(this, false);
                    }
                    OnShowPlusMinusChanged(System.EventArgs.Empty);
                }
            }
        }
        
        /// <summary>
        /// Occurs when the <see cref="ShowPlusMinus"/> property is changed
        /// on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the ShowPlusMinus property is changed on " +
                     "the control.")]
        public event System.EventHandler ShowPlusMinusChanged
        {
            add { Events.AddHandler(EventShowPlusMinus, value); }
            remove { Events.RemoveHandler(EventShowPlusMinus, value); }
        }
        
        /// <summary>
        /// Called when the <see cref="ShowPlusMinus"/> property changes.
        /// Raises the <see cref="ShowPlusMinusChanged"/> event.
        /// </summary>
        protected virtual void OnShowPlusMinusChanged(EventArgs e)
        {
            FireEvent(EventShowPlusMinus, e);
        }
        
        /// <summary>
        /// Gets or sets the line style between the tree.
        /// </summary>
        [DefaultValue(GridLineStyle.None)]
        [Localizable(true)]
        [Category("Appearance")]
        [Description("The style of lines linking parent and child nodes.")]
        public GridLineStyle LineStyle
        {
            get
            { return _lineStyle; }
            set
            {
                // Only a real change is stored; Paint turns this style into a pen through
                // Table.CreateGridPen on each cell.
                if (value != _lineStyle)
                {
                    _lineStyle = value;
                    // notify table
                    if (Table != null)
                    {
                        Table.ColumnChanged(this, false);
                    }
                    OnLineStyleChanged(System.EventArgs.Empty);
                }
            }
        }
        
        /// <summary>
        /// Occurs when the <see cref="LineStyle"/> property is changed
        /// on the control.
        /// </summary>
        [Description("Occurs when the LineStyle property is changed on the " +
                     "control.")]
        [Category("Property Changed")]
        public event System.EventHandler LineStyleChanged
        {
            add { Events.AddHandler(EventLineStyle, value); }
            remove { Events.RemoveHandler(EventLineStyle, value); }
        }
        
        /// <summary>
        /// Raises the <see cref="LineStyleChanged"/> event.
        /// </summary>
        /// <param name="e">a <see cref="EventArgs"/> containing event data</param>
        protected virtual void OnLineStyleChanged(EventArgs e)
        {
            FireEvent(EventLineStyle, e);
        }

        /// <summary>
        /// Indicates whether parent nodes should be displayed using a bold
        /// font.
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Indicates whether parent nodes are displayed using a " +
                     "bold font.")]
        public bool UseBoldFontForParent
        {
            get
            {
                return this._useBoldFontForParent;
            }
            set
            {
                // Only a real change is stored; the flag picks the cached bold font for rows that
                // have children in painting, hit testing and measuring.
                if (value != this._useBoldFontForParent)
                {
                    this._useBoldFontForParent = value;
                    if (Table != null)
                    {
                        Table.ColumnChanged(this, false);
                    }
                    OnUseBoldFontForParentChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the <see cref="UseBoldFontForParent"/> property is
        /// changed.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the UseBoldFontForParent property is " +
                     "changed on the control.")]
        public event System.EventHandler UseBoldFontForParentChanged
        {
            add { Events.AddHandler(EventUseBoldFontForParent, value); }
            remove { Events.RemoveHandler(EventUseBoldFontForParent, value); }
        }
        
        /// <summary>
        /// Called when the <see cref="UseBoldFontForParent"/> property changes.
        /// Raises the <see cref="UseBoldFontForParentChanged"/> event.
        /// </summary>
        protected virtual void OnUseBoldFontForParentChanged(EventArgs e)
        {
            FireEvent(EventUseBoldFontForParent, e);
        }

        /// <summary>
        /// Gets/sets the index of the image to be used when the tree
        /// node is in the collapsed state.
        /// </summary>
        [Description("The image displayed next to a tree node when it is in " +
                     "the collapsed state.")]
        [Category("Appearance")]
        [TypeConverter(typeof(ImageIndexConverter))]
        [Editor("ILOG.Views.Windows.Forms.Design.ImageIndexEditor",
                typeof(System.Drawing.Design.UITypeEditor))]
        public int CollapsedImageIndex
        {
            get
            {
                ImageList imageList = ImageList;
                // Without an ImageList the index always reads as -1, whatever value is stored.
                if (imageList == null)
                    return -1;
                // An index past the end of the list is clamped to the last image rather than
                // failing; with 3 images, a stored 7 reads as 2, and with an empty list it reads
                // as -1.
                if (_collapsedImageIndex >= imageList.Images.Count)
                    return imageList.Images.Count - 1;
                return _collapsedImageIndex;
            }
            set
            {
                // Every negative value is normalized to -1, so "no image" has one form, which
                // ShouldSerializeCollapsedImageIndex tests.
                if (value < 0)
                {
                    value = -1;
                }

                if (_collapsedImageIndex != value)
                {
                    this._collapsedImageIndex = value;
                    if (Table != null)
                    {
                        Table.ColumnChanged(this, false);
                    }
                }
            }
        }
        
        /// <summary>
        /// Follows the Windows Forms ShouldSerialize naming convention: the designer writes the
        /// index only when it is not -1.
        /// </summary>
        bool ShouldSerializeCollapsedImageIndex()
        {
            return _collapsedImageIndex != -1;
        }
        
        /// <summary>
        /// Gets or sets the image displayed when the tree node is in the
        /// collapsed state.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Image CollapsedImage
        {
            get
            {
                // An explicit image wins; otherwise the getter falls back to the ImageList entry
                // at the clamped index. With an empty list the index reads as -1, so the getter
                // returns the null explicit image.
                if (_collapsedImage == null && ImageList != null &&
                    CollapsedImageIndex >= 0)
                    return ImageList.Images[CollapsedImageIndex]; return _collapsedImage;
            }
            set
            {
                if (_collapsedImage != value)
                {
                    _collapsedImage = value;
                    // A non-null image resets the index to -1, so the two sources do not both hold
                    // a value; setting null leaves the index, and the getter falls back to it.
                    if (_collapsedImage != null)
                    {
                        CollapsedImageIndex = -1;
                    }
                    if (Table != null)
                    {
                        // Runs even when the index assignment above already notified the table, so
                        // one change can notify twice.
                        Table.ColumnChanged(this, false);
                    }
                }
            }
        }
        
        /// <summary>
        /// Gets/sets the index of the image to be used when the tree node is
        /// in the expanded state.
        /// </summary>
        [TypeConverter(typeof(ImageIndexConverter))]
        [Category("Appearance")]
        [Description("The image displayed next to a tree node when it is in " +
                     "the expanded state.")]
        [Editor("ILOG.Views.Windows.Forms.Design.ImageIndexEditor",
                typeof(System.Drawing.Design.UITypeEditor))]
        public int ExpandedImageIndex
        {
            get
            {
                ImageList imageList = ImageList;
                if (imageList == null)
                    return -1;
                // Same clamping as CollapsedImageIndex: a too large index maps to the last image,
                // or -1 for an empty list.
                if (_expandedImageIndex >= imageList.Images.Count)
                    return imageList.Images.Count - 1;
                return _expandedImageIndex;
            }
            set
            {
                if (value < 0)
                {
                    value = -1;
                }

                // Same rule as CollapsedImageIndex: negatives become -1 and only a real change
                // notifies the table.
                if (_expandedImageIndex != value)
                {
                    this._expandedImageIndex = value;
                    if (Table != null)
                    {
                        Table.ColumnChanged(this, false);
                    }
                }
            }
        }
        
        bool ShouldSerializeExpandedImageIndex()
        {
            return _expandedImageIndex != -1;
        }
        
        /// <summary>
        /// Gets/sets the image to be used when the tree node is
        /// in the expanded state.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Image ExpandedImage
        {
            get
            {
                // Explicit image first, then the ImageList entry at the clamped index, else null.
                if (_expandedImage == null && ImageList != null && ExpandedImageIndex >= 0)
                    return ImageList.Images[ExpandedImageIndex];
                return _expandedImage;
            }
            set
            {
                if (_expandedImage != value)
                {
                    _expandedImage = value;
                    // A non-null image clears the index so the getter returns this image; a null
                    // image lets the index show again.
                    if (_expandedImage != null)
                    {
                        ExpandedImageIndex = -1;
                    }
                    if (Table != null)
                    {
                        Table.ColumnChanged(this, false);
                    }
                }
            }
        }
        
        /// <summary>
        /// Gets/sets the index of the image which is displayed when the tree
        /// node has no children.
        /// </summary>
        [Editor("ILOG.Views.Windows.Forms.Design.ImageIndexEditor",
                typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ImageIndexConverter))]
        [Category("Appearance")]
        [Description("The image displayed next to a tree node when it has " +
                     "no children.")]
        public int LeafImageIndex
        {
            get
            {
                ImageList imageList = ImageList;
                if (imageList == null)
                    return -1;
                // Same clamping as the other two indexes: a too large index reads as the last
                // image, or -1 for an empty list.
                if (_leafImageIndex >= imageList.Images.Count)
                    return imageList.Images.Count - 1;
                return _leafImageIndex;
            }
            set
            {
                if (value < 0)
                {
                    value = -1;
                }

                // Negatives were normalized to -1 above; only a real change notifies the table.
                if (_leafImageIndex != value)
                {
                    this._leafImageIndex = value;
                    if (Table != null)
                    {
                        Table.ColumnChanged(this, false);
                    }
                }
            }
        }
        
        bool ShouldSerializeLeafImageIndex()
        {
            return _leafImageIndex != -1;
        }
        
        /// <summary>
        /// Gets/sets the image of the tree node is as leaf node
        /// without children.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Image LeafImage
        {
            get
            {
                // Explicit leaf image first, then the ImageList entry, else null.
                if (_leafImage == null && ImageList != null && LeafImageIndex >= 0)
                    return ImageList.Images[LeafImageIndex];
                return _leafImage;
            }
            set
            {
                if (_leafImage != value)
                {
                    _leafImage = value;
                    // As with the other images, a non-null image resets LeafImageIndex to -1.
                    if (_leafImage != null)
                    {
                        LeafImageIndex = -1;
                    }
                    if (Table != null)
                    {
                        Table.ColumnChanged(this, false);
                    }
                }
            }
        }
        
        /// <summary>
        /// Called to test whether p, which is in coordinates relative to the
        /// top-left corner of the table, is over the expand button of the row
        /// in this column at rowIndex.
        /// </summary>
        protected internal virtual bool HitTestExpandButton(
            Point p, int rowIndex, Rectangle bounds, bool isRightToLeft)
        {
            // When buttons are hidden, nothing counts as a button, even on parent rows.
            if (!ShowPlusMinus)
            {
                return false;
            }
            object row = Table.GetValueAt(rowIndex);
            if (row == null)
            {
                return false;
            }
            // Leaves get no button, so a click on their leading area is never a button hit.
            bool hasChildren = !Table.IsLeaf(row);
            if (!hasChildren)
            {
                return false;
            }
            // The button is centered on the first text line, so the hit test picks the same
            // regular or bold font height that painting uses for this row.
            Font font = GetFont(hasChildren && UseBoldFontForParent);
            int indentOffset = GetIndentOffset(rowIndex);
            // Same formula as Paint; 9/2 is 4 in integer math. With bounds.Y 40 and a font height
            // of 15, ey = 40 + 2 + 7 - 4 = 45, so the button spans y 45 to 53.
            int ey = bounds.Y + _spacing + GetFontHeight(font)/2 - _expandButtonSize/2;
            // Mirrors the button x used in Paint. With bounds.X 0, depth 2 and Indent 20, the
            // offset is 40, so ex = 44. In right-to-left order the button is also shifted by its
            // own width, because Paint measures ex from its right edge.
            int ex = isRightToLeft ? bounds.Right - indentOffset - _leftmargin - _expandButtonSize
                                   : bounds.X + indentOffset + _leftmargin;
            // Half-open ranges: the 9-pixel button covers x from ex to ex + 8, and a point at ex +
            // 9 is outside.
            return (p.X >= ex && p.X < ex + _expandButtonSize
                    && p.Y >= ey && p.Y < ey + _expandButtonSize);
        }

        /// <summary>
        /// Called to when the expand button is clicked.
        /// </summary>
        protected internal virtual void OnExpandButtonClicked(int row)
        {
            // The column only forwards the click; the table owns the expanded state.
            Table.ToggleExpandRow(row);
        }

        /// <summary>
        /// Computes the preferred height of the cell value at the specified
        /// row. Takes into account the indent offset and word wrapping
        /// </summary>
        protected internal override int GetPreferredHeight(Graphics g, int row)
        {
            string s = GetTextValue(row);
            // Wrapping is measured only when it is enabled, the text is not empty and the column
            // is narrower than the unwrapped width; every other case uses the table's default row
            // height.
            if (WordWrapping && !string.IsNullOrEmpty(s) && Width < GetPreferredWidth(g, row))
            {
                object obj = Table.GetValueAt(row);
                bool hasChildren = !TreeModelView.IsLeaf(obj);
                int w = Width;
                Image image = GetImage(row);
                if (image != null)
                {
                    w -= image.Width + _spacing;
                }
                // A 14-pixel slot is reserved whenever a button or connector lines are shown,
                // matching the slot Paint leaves.
                int buttonwidth = ShowPlusMinus || LineStyle != GridLineStyle.None
                                ? 14 : 0;
                int indentOffset = GetIndentOffset(row);
                // Leaves the width the text actually gets. With Width 200 and a 16-pixel image, w
                // = 182; at depth 1 with Indent 20 and a button slot, w = 182 - 20 - 4 - 14 = 144.
                w -= indentOffset + _leftmargin + buttonwidth;
                Font font = GetFont(hasChildren && UseBoldFontForParent);
                Size size;
                // The two measuring paths match the two drawing paths in Paint, GDI+ strings or
                // TextRenderer, so the measured height fits what is drawn.
                if (Table.UseCompatibleTextRendering)
                {
                    size = Size.Round(g.MeasureString(s, font, w, StringFormat));
                }
                else
                {
                    size = TextRenderer.MeasureText(g, s, font, new Size(w, Int32.MaxValue),
                                                    GetTextFormatFlags(
                                                        Table.RightToLeft == RightToLeft.Yes));
                }
                // Adds the top and bottom padding to the wrapped text height.
                return size.Height + _spacing + _spacing;
            }
            else
            {
                return Table.DefaultRowHeight;
            }
        }

        /// <summary>
        /// Computes the preferred width of the cell value at the specified
        /// row. Takes into account the indent offset
        /// </summary>
        protected internal override int GetPreferredWidth(Graphics g, int row)
        {
            object obj = Table.GetValueAt(row);
            bool hasChildren = !TreeModelView.IsLeaf(obj);
            Font font = GetFont(hasChildren && UseBoldFontForParent);
            Size size;
            if (Table.UseCompatibleTextRendering)
            {
                // Ceiling rounds fractional GDI+ widths up, so a measured width is never narrower
                // than the text.
                size = Size.Ceiling(g.MeasureString(GetTextValue(row), font, Int32.MaxValue, StringFormat));
            }
            else
            {
                size = TextRenderer.MeasureText(g, GetTextValue(row), font,
                                                new Size(Int32.MaxValue, Int32.MaxValue),
                                                GetTextFormatFlags(
                                                    Table.RightToLeft == RightToLeft.Yes));
            }
            Image image = GetImage(row);
            if (image != null)
            {
                size.Width += image.Width + _spacing;
            }
            int buttonwidth = ShowPlusMinus || LineStyle != GridLineStyle.None
                            ? 14 : 0;
            int indentOffset = GetIndentOffset(row);
            // Adds indent, margin and button slot the way Paint lays them out.
            size.Width += indentOffset + _leftmargin + buttonwidth;
            // One _spacing on each side. With 60-pixel text, a 16-pixel image, depth 0 and a
            // button slot: 60 + 18 + 0 + 4 + 14 + 4 = 100.
            return size.Width + 2*_spacing;
        }

        /// <summary>
        /// Gets the value of the cell in this column and the specified row as a formatted string.
        /// </summary>
        protected internal override string GetTextValue(int rowIndex)
        {
            object v = Table.GetValueAt(rowIndex);
            // Values the tree model holds go through the base column's formatting; any other value
            // falls back to its own ToString.
            bool c = TreeModel.Contains(v);
            if (c)
            {
                return base.GetTextValue(rowIndex);
            }
            return v.ToString();
        }

        /// <summary>
        /// Gets the indentation offset of the specified index if a tree-like structure
        /// is displayed.
        /// </summary>
        internal virtual int GetIndentOffset(int rowIndex)
        {
            object row = Table.GetValueAt(rowIndex);
            if (row == null)
            {
                return 0;
            }
            // Offset grows linearly with depth; a depth of 3 with the default Indent of 20 gives
            // 60 pixels.
            int depth = TreeModelUtil.GetDepth(TreeModelView, row);
            return depth * Indent;
        }

        protected internal override void Paint(Graphics g, Rectangle bounds, int rowNum,
                                               Brush background, Brush foreground,
                                               Font font, bool isRightToLeft)
        {
            // The background covers the whole cell first, even when the early returns below leave
            // the cell otherwise empty.
            if (background != null)
            {
                g.FillRectangle(background, bounds);
            }
            if (font == null)
            {
                return;
            }
            object row = Table.GetValueAt(rowNum);
            if (row == null)
            {
                return;
            }
            bool hasChildren = !Table.IsLeaf(row);
            // The bold variant is derived from the font passed in, and replaces the cached pair if
            // that font differs from the last one.
            font = GetFont(font, (hasChildren && UseBoldFontForParent));
            int indentOffset = GetIndentOffset(rowNum);
            int ey = bounds.Y + _spacing + GetFontHeight(font)/2 - _expandButtonSize/2;
            // In left-to-right order ex is the button's left edge; in right-to-left order it is
            // the button's right edge, measured inward from bounds.Right.
            int ex = isRightToLeft ? bounds.Right - indentOffset - _leftmargin
                                   : bounds.X + indentOffset + _leftmargin;
            // The clip is narrowed to the cell so lines, image and text cannot spill into
            // neighbours, and the finally block restores the caller's clip even if drawing throws.
            Region oldClip = g.Clip;
            g.IntersectClip(bounds);
            try
            {
                // A null pen means this style draws no lines; then the button slot is reserved
                // only when ShowPlusMinus is on.
                Pen linePen = Table.CreateGridPen(LineStyle);
                int buttonwidth = ShowPlusMinus || (linePen != null)
                                ? 14 : 0;
                // Distance from the cell's leading edge to where the image or text starts, and it
                // is the same in both directions. With bounds 0 to 200, offset 20 and a slot of
                // 14: LTR gives 24 + 14 - 0 = 38, and RTL gives 200 - (176 - 14) = 38.
                int leftOffset = isRightToLeft ? bounds.Right - (ex - buttonwidth)
                                   : ex + buttonwidth - bounds.X;
                if (linePen != null)
                {
                    try
                    {
                        object parent = Table.GetParent(row);
                        // Only the first child at the root level starts its vertical line at the
                        // row middle, because no line comes down from above it.
                        bool first = TreeModelUtil.GetFirstChild(TreeModelView, null) == row;
                        // The last child of its parent ends its vertical line at the middle, which
                        // draws an elbow instead of a tee.
                        bool last = TreeModelUtil.GetLastChild(TreeModelView, parent) == row;
                        int dash = DrawUtil.GetDashLength(linePen);
                        // Vertical center of the 9-pixel button, where the horizontal connector
                        // runs.
                        int midy = ey + 4;
                        int tline = bounds.Top;
                        // Four pixels in from the button edge puts the vertical line through the
                        // button's center.
                        int xline = ex + (isRightToLeft ? -4 : 4);
                        // Dashed or dotted pens are aligned to the scrolled position, so dashes in
                        // adjacent rows join into one unbroken pattern.
                        if (dash != 0)
                        {
                            int yoffset = Table.VerticalOffset;
                            // Moves the line start back to a dash boundary in scrolled
                            // coordinates. With dash 4, tline 42 and offset 0, 42 % 4 = 2, so
                            // tline becomes 40.
                            tline -= (tline + yoffset) % dash;
                            // Moves the connector to an even absolute y, so horizontal dotted
                            // lines keep the same phase from row to row.
                            if ((midy + yoffset) % 2 != 0)
                            {
                                midy--;
                            }
                        }
                        g.DrawLine(linePen, xline, first ? midy : tline, xline, last ? midy : bounds.Bottom);
                        // Horizontal connector from the vertical line to where the image or text
                        // starts.
                        g.DrawLine(linePen, xline, midy, isRightToLeft ? bounds.Right - leftOffset : bounds.X + leftOffset, midy);
                        // paint previous vertical lines
                        while (parent != null)
                        {
                            // Each ancestor's line sits one Indent further toward the leading
                            // edge: left in LTR order, right in RTL order.
                            xline -= isRightToLeft ? -Indent : Indent;
                            object parentParent = Table.GetParent(parent);
                            bool parentIsLastChild = TreeModelUtil.GetLastChild(TreeModelView, parentParent) == parent;
                            // An ancestor that still has a later sibling keeps its vertical line
                            // running through this row; for the last sibling the line has already
                            // ended.
                            if (!parentIsLastChild)
                            {
                                g.DrawLine(linePen, xline, tline, xline, bounds.Bottom);
                            }
                            parent = parentParent;
                        }
                    }
                    finally
                    {
                        // The pen is created for each cell paint, so it is disposed here even if
                        // drawing throws.
                        linePen.Dispose();
                    }
                }
                // Only parent rows get a button, and only when ShowPlusMinus is on; the slot
                // itself may still be reserved for lines.
                if (hasChildren && ShowPlusMinus)
                {
                    int bx = ex;
                    if (isRightToLeft)
                    {
                        // In RTL order ex is the button's right edge, so the drawing origin is
                        // moved left by the button size.
                        bx -= _expandButtonSize;
                    }
                    // With no foreground brush the fallback button draws no outline and no glyph.
                    Pen pen = foreground != null ? new Pen(foreground) : null;
                    try
                    {
                        PaintButton(g, background, pen, bx, ey,
                                    _expandButtonSize, _expandButtonSize,
                                    Table.IsRowExpanded(row));
                    }
                    finally
                    {
                        if (pen != null)
                        {
                            pen.Dispose();
                        }
                    }
                }
                Image img = GetImage(rowNum);
                if (img != null)
                {
                    if (!isRightToLeft)
                    {
                        // The image is vertically centered on the first text line, starting right
                        // after the button slot.
                        g.DrawImage(img, bounds.X + leftOffset,
                                    bounds.Y + _spacing + font.Height/2 - img.Height/2);
                    }
                    else
                    {
                        g.DrawImage(img, bounds.Right - leftOffset - img.Width,
                                    bounds.Y + _spacing + font.Height/2 - img.Height/2);
                    }
                    // Pushes the text past the image and its gap.
                    leftOffset += img.Width + _spacing;
                }
                Rectangle textBounds = bounds;
                // Text is drawn only when room is left after the indent, button and image;
                // otherwise the cell shows just those parts.
                if (foreground != null && textBounds.Width > leftOffset)
                {
                    if (!isRightToLeft)
                    {
                        // In RTL order only the width shrinks, which takes the offset off the
                        // right side where the tree parts are.
                        textBounds.X += leftOffset;
                    }
                    textBounds.Width -= leftOffset;
                    string sv = GetTextValue(rowNum);
                    textBounds.Y += _spacing;
                    if (Table.UseCompatibleTextRendering)
                    {
                        // Clones the shared StringFormat so per-cell flags never change the
                        // column's own format; using disposes the clone.
                        using (StringFormat textFormat = (StringFormat) StringFormat.Clone())
                        {
                            if (WordWrapping && textBounds.Height >= Table.DefaultRowHeight)
                            {
                                // LineLimit makes GDI+ draw only lines that fit fully, so a
                                // wrapped row shows no cut-off bottom line.
                                textFormat.FormatFlags |= StringFormatFlags.LineLimit;
                            }
                            if (isRightToLeft)
                            {
                                textFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                            }
                            g.DrawString(sv, font, foreground, textBounds, textFormat);
                        }
                    }
                    else
                    {
                        Color textColor = Color.Black;
                        // TextRenderer takes a color instead of a brush, so on this path text is
                        // drawn only when the foreground is a SolidBrush.
                        if (foreground is SolidBrush)
                        {
                            textColor = (foreground as SolidBrush).Color;
                            TextRenderer.DrawText(g, sv, font, textBounds,
                                                  textColor, GetTextFormatFlags(isRightToLeft));
                        }
                    }
                }
            }
            finally
            {
                g.Clip = oldClip;
            }
        }

        /// <summary>
        /// Draws a +/- button.
        /// </summary>
        protected virtual void PaintButton(Graphics g, Brush background, Pen foreground,
                                           int x, int y, int w, int h, bool expanded)
        {
            // The themed tree glyph is used on screen when visual styles are on and the element
            // exists; printing always uses the hand-drawn box.
            if (!Table.IsPrinting()
                && Application.RenderWithVisualStyles)
            {
                VisualStyleElement element
                    = expanded
                    ? VisualStyleElement.TreeView.Glyph.Opened
                    : VisualStyleElement.TreeView.Glyph.Closed;
                if (VisualStyleRenderer.IsElementDefined(element))
                {
                    VisualStyleRenderer renderer
                        = new VisualStyleRenderer(element);
                    renderer.DrawBackground(g, new Rectangle(x, y, w, h));
                    return;
                }
            }
            if (background != null)
            {
                // Width and height minus one, because DrawRectangle draws one pixel past its size:
                // with w 9 the box covers x to x + 8.
                g.FillRectangle(background, x, y, w-1, h-1);
            }
            if (foreground != null)
            {
                g.DrawRectangle(foreground, x, y, w-1, h-1);
                int midw = x + w/2;
                int midh = y + h/2;
                // The minus bar leaves a two-pixel gap inside the border: for a 9-pixel box it
                // spans x + 2 to x + 6.
                g.DrawLine(foreground, x + 2, midh, x + w - 3, midh);
                if (!expanded)
                {
                    // A collapsed node adds the vertical bar, which turns the minus into a plus.
                    g.DrawLine(foreground, midw, y + 2, midw, y + h - 3);
                }
            }
        }

        /// <summary>
        /// Gets the image used for the specified index.
        /// </summary>
        protected virtual Image GetImage(int row)
        {
            // Returns null quickly when no image is configured by index or directly.
            if (ExpandedImage == null && CollapsedImage == null && LeafImage == null)
            {
                return null;
            }
            TreeTable table = Table;
            object parent = table.GetValueAt(row);
            // Leaves take LeafImage, which may be null even when other images are set.
            if (TreeModelView.IsLeaf(parent))
            {
                return LeafImage;
            }
            else if (TreeModelView.GetChildCount(parent) == 0
                || !table.IsRowExpanded(parent))
            {
                // A parent with no children yet, or one that is collapsed, shows the collapsed
                // image.
                return CollapsedImage;
            }
            return ExpandedImage;
        }

        /// <summary>
        /// Cache of the last base font, its bold variant and both heights, filled by GetFont and
        /// read by GetFontHeight.
        /// </summary>
        Font _lastFont;
        Font _boldFont;
        int _lastFontHeight;
        int _boldFontHeight;
        int _indent = defaultIndentValue;
        bool _showPlusMinus = true;
        bool _useBoldFontForParent = true;
        int _leafImageIndex = -1;
        int _expandedImageIndex = -1;
        int _collapsedImageIndex = -1;
        Image _leafImage = null;
        Image _expandedImage = null;
        Image _collapsedImage = null;
        GridLineStyle _lineStyle;

        Font GetFont(bool bold)
        {
            return GetFont(Table.Font, bold);
        }

        Font GetFont(Font font, bool bold)
        {
            // Rebuilds when either cached font is missing or the base font differs by value, so
            // repeated calls with an equal font reuse the bold variant.
            if (_lastFont == null || _boldFont == null ||
                    !_lastFont.Equals(font))
            {
                if (_boldFont != null)
                {
                    // Only the bold font is created here, so only it is disposed; the base font
                    // belongs to the caller.
                    _boldFont.Dispose();
                }
                _boldFont = new Font(font,
                                     font.Style | FontStyle.Bold);
                _boldFontHeight = _boldFont.Height;
                _lastFont = font;
                _lastFontHeight = _lastFont.Height;
            }
            if (!bold)
            {
                return _lastFont;
            }
            return _boldFont;
        }
        
        /// <summary>
        /// Matches by reference against the cached fonts so their stored heights are reused; any
        /// other font reads its own Height.
        /// </summary>
        int GetFontHeight(Font font)
        {
            if (font == _boldFont)
            {
                return _boldFontHeight;
            }
            else if (font == _lastFont)
            {
                return _lastFontHeight;
            }
            else
            {
                return font.Height;
            }
        }
    }   
}
