/*
 * Holds the appearance and layout side of the tree table control: colors, fonts, border, header
 * and row sizes, and the two scroll bars. Most setters follow one pattern. They compare the new
 * value with the stored one, store it, then invalidate or re-layout, then raise a matching Changed
 * event through FireEvent using a key in the control's Events list. Font changes go through
 * AdjustRowHeights into ScaleRowHeights, which resizes rows in proportion to the new font.
 * UpdateScroll is the central layout step: it decides scroll bar visibility, clamps the horizontal
 * offset, sets the bar ranges and places the edit control. Several sizes store a negative value to
 * mean "automatic" and derive their real value from the fonts.
 */
using ILOG.Views.Internal.Drawing;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Resources;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ILOG.Views.Windows.Forms
{
    public partial class TreeTable : Control, IRowController, ISupportInitialize
    {
        /// <summary>
        /// Setting an equal color does nothing. A new color repaints the control, then raises
        /// HeaderForeColorChanged, so handlers see the control already invalidated.
        /// </summary>
        [Category("Colors"), DefaultValue(typeof(Color), "ControlText"), Description("The foreground color of row and column headers."), Localizable(true)]
        public Color HeaderForeColor
        {
            get { return _headerForeColor; }
            set
            {
                if (_headerForeColor != value)
                {
                    _headerForeColor = value;
                    InternalInvalidate();
                    OnHeaderForeColorChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The handler is stored in the control's Events list under a key rather than in a delegate
        /// field, so events nobody subscribes to take no per-instance storage.
        /// </summary>
        [Category("Property Changed"), Description("Occurs when the HeaderForeColor property is changed on the control.")]
        public event EventHandler HeaderForeColorChanged
        {
            add
            {
                Events.AddHandler(EventHeaderForeColorChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventHeaderForeColorChanged, value);
            }
        }

        /// <summary>
        /// Protected virtual so a derived control can react to the change; an override that skips
        /// the base call stops HeaderForeColorChanged handlers from running.
        /// </summary>
        protected virtual void OnHeaderForeColorChanged(EventArgs e)
        {
            FireEvent(EventHeaderForeColorChanged, e);
        }

        /// <summary>
        /// Same compare, store, repaint, notify order as HeaderForeColor; only an actual change
        /// raises SelectionBackColorChanged.
        /// </summary>
        [Description("The background color of selected rows."), DefaultValue(typeof(Color), "Highlight"), Category("Colors"), Localizable(true)]
        public Color SelectionBackColor
        {
            get
            {
                return _selectionBackColor;
            }
            set
            {
                if (_selectionBackColor != value)
                {
                    _selectionBackColor = value;
                    InternalInvalidate();
                    OnSelectionBackColorChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Property Changed"), Description("Occurs when the SelectionBackColor property is changed on the control.")]
        public event EventHandler SelectionBackColorChanged
        {
            add
            {
                Events.AddHandler(EventSelectionBackColorChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventSelectionBackColorChanged, value);
            }
        }
        protected virtual void OnSelectionBackColorChanged(EventArgs e)
        {
            FireEvent(EventSelectionBackColorChanged, e);
        }

        /// <summary>
        /// Pairs with SelectionBackColor; an unchanged value triggers neither a repaint nor the
        /// event.
        /// </summary>
        [DefaultValue(typeof(Color), "HighlightText"), Localizable(true), Description("The foreground color of selected rows."), Category("Colors")]
        public Color SelectionForeColor
        {
            get
            {
                return _selectionForeColor;
            }
            set
            {
                if (_selectionForeColor != value)
                {
                    _selectionForeColor = value;
                    InternalInvalidate();
                    OnSelectionForeColorChanged(EventArgs.Empty);
                }
            }
        }

        [Description("Occurs when the SelectionForeColor property is changed on the control."), Category("Property Changed")]
        public event EventHandler SelectionForeColorChanged
        {
            add
            {
                Events.AddHandler(EventSelectionForeColorChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventSelectionForeColorChanged, value);
            }
        }

        protected virtual void OnSelectionForeColorChanged(EventArgs e)
        {
            FireEvent(EventSelectionForeColorChanged, e);
        }

        /// <summary>
        /// Toggling the flag repaints the whole control, so the next paint uses the new mode;
        /// assigning the current value is a no-op.
        /// </summary>
        [Category("Behavior"), DefaultValue(false), Description("Indicates if the user will handle the painting of cells."), Localizable(true)]
        public bool OwnerDraw
        {
            get
            {
                return _ownerDraw;
            }
            set
            {
                if (_ownerDraw != value)
                {
                    _ownerDraw = value;
                    InternalInvalidate();
                    OnOwnerDrawChanged(EventArgs.Empty);
                }
            }
        }

        [Description("Occurs when the OwnerDraw property is changed on the control."), Category("Property Changed")]
        public event EventHandler OwnerDrawChanged
        {
            add
            {
                Events.AddHandler(EventOwnerDrawChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventOwnerDrawChanged, value);
            }
        }

        protected virtual void OnOwnerDrawChanged(EventArgs e)
        {
            FireEvent(EventOwnerDrawChanged, e);
        }

        /// <summary>
        /// Only hides Text from the property grid; getting and setting still go straight to the
        /// base control.
        /// </summary>
        [Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// The border is produced through window styles, so UpdateStyles makes the control re-read
        /// CreateParams. The border also changes the client size, so scroll ranges and bar
        /// positions are recomputed before the repaint and the event.
        /// </summary>
        [DefaultValue(System.Windows.Forms.BorderStyle.Fixed3D), Category("Appearance"), Description("The border style of the control."), Localizable(true)]
        public System.Windows.Forms.BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                if (_borderStyle != value)
                {
                    _borderStyle = value;
                    UpdateStyles();
                    UpdateScroll();
                    LayoutScrollBars();
                    InternalInvalidate();
                    OnBorderStyleChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Property Changed"), Description("Occurs when the BorderStyle property is changed on the control.")]
        public event EventHandler BorderStyleChanged
        {
            add
            {
                Events.AddHandler(EventBorderStyleChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventBorderStyleChanged, value);
            }
        }

        protected virtual void OnBorderStyleChanged(EventArgs e)
        {
            FireEvent(EventBorderStyleChanged, e);
        }

        /// <summary>
        /// Fixed3D ORs a bit into the extended style and FixedSingle ORs a bit into the regular
        /// style, keeping every flag the base class set. BorderStyle.None adds nothing, leaving the
        /// base styles as they are.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                switch (_borderStyle)
                {
                    case System.Windows.Forms.BorderStyle.Fixed3D:
                        cp.ExStyle |= 512;
                        break;

                    case System.Windows.Forms.BorderStyle.FixedSingle:
                        cp.Style |= 0x800000;
                        break;
                }
                return cp;
            }
        }
        
        /// <summary>
        /// Scroll bar thickness comes from SystemInformation and can change together with system
        /// colors, so the thickness is re-applied here. A zero size means that bar is hidden, and
        /// then its size is left alone. The block runs only once both bars exist.
        /// </summary>
        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);
            if ((_hScrollBar != null) && (_vScrollBar != null))
            {
                if (this.HScrollBarHeight != 0)
                {
                    _hScrollBar.Height = this.HScrollBarHeight;
                }
                if (this.VScrollBarWidth != 0)
                {
                    _vScrollBar.Width = this.VScrollBarWidth;
                }
                UpdateScroll();
                LayoutScrollBars();
            }
        }

        /// <summary>
        /// Row heights are re-checked each time the control becomes visible; AdjustRowHeights
        /// returns at once when the font height equals the cached one.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
            {
                AdjustRowHeights();
            }
        }

        /// <summary>
        /// UpdateScroll returns early until the window handle exists, so this is the first point
        /// where the full layout can run. Bar sizes are set first so LayoutScrollBars and
        /// UpdateScroll work with the right thickness. Rows are rescaled before the scroll ranges
        /// are computed from their heights.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            _vScrollBar.Width = VScrollBarWidth;
            _hScrollBar.Height = HScrollBarHeight;
            AdjustRowHeights();
            UpdateScroll();
            LayoutScrollBars();
        }

        [Description("The style of grid lines."), Localizable(true), Category("Appearance"), DefaultValue(ILOG.Views.Windows.Forms.GridLineStyle.Solid)]
        public GridLineStyle GridLineStyle
        {
            get
            {
                return _gridLineStyle;
            }
            set
            {
                if (_gridLineStyle != value)
                {
                    _gridLineStyle = value;
                    InternalInvalidate();
                    OnGridLineStyleChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Property Changed"), Description("Occurs when the GridLineStyle property is changed on the control.")]
        public event EventHandler GridLineStyleChanged
        {
            add
            {
                Events.AddHandler(EventGridLineStyleChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventGridLineStyleChanged, value);
            }
        }

        protected virtual void OnGridLineStyleChanged(EventArgs e)
        {
            FireEvent(EventGridLineStyleChanged, e);
        }

        /// <summary>
        /// Overridden only to add RefreshProperties, so the property grid re-reads values derived
        /// from Font, such as HeaderFont and an automatic ColumnHeaderHeight.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public override System.Drawing.Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
            }
        }

        /// <summary>
        /// A null backing field means "follow Font": the getter then returns Font, and assigning
        /// null returns to that fallback. Reference comparison is used, so a new Font instance with
        /// equal settings still counts as a change and raises the event.
        /// </summary>
        [Category("Appearance"), Localizable(true), Description("The font used for column headers."), AmbientValue(null)]
        public System.Drawing.Font HeaderFont
        {
            get
            {
                if (_headerFont != null)
                {
                    return _headerFont;
                }
                return this.Font;
            }
            set
            {
                if (ReferenceEquals(_headerFont, value) == false)
                {
                    _headerFont = value;
                    InternalInvalidate();
                    OnHeaderFontChanged(EventArgs.Empty);
                }
            }
        }
        [Category("Property Changed"), Description("Occurs when the HeaderFont property is changed on the control.")]
        public event EventHandler HeaderFontChanged
        {
            add
            {
                Events.AddHandler(EventHeaderFontChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventHeaderFontChanged, value);
            }
        }

        /// <summary>
        /// An automatic header height (negative field) is HeaderFont.Height + 4, so a header font
        /// change also changes the header height. Scroll ranges are then recomputed and
        /// ColumnHeaderHeightChanged is raised too.
        /// </summary>
        protected virtual void OnHeaderFontChanged(EventArgs e)
        {
            FireEvent(EventHeaderFontChanged, e);
            //if the header is automatic, its size might change so...
            if (_columnHeaderHeight < 0)
            {
                this.UpdateScroll();
                InternalInvalidate();
                OnColumnHeaderHeightChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// The designer writes HeaderFont only when it was set explicitly, so a header font
        /// inherited from Font is not persisted as its own value.
        /// </summary>
        private bool ShouldSerializeHeaderFont()
        {          // this is important to avoid serialization when value is null
            return !(_headerFont == null);
        }

        /// <summary>
        /// Single place that defines which font height drives row sizing; AdjustRowHeights and the
        /// cached _fontHeight depend on it.
        /// </summary>
        private int ComputePreferredFontHeight()
        {
            return this.Font.Height;
        }

        /// <summary>
        /// Compares the current font height with the cached _fontHeight and does nothing when they
        /// match. Rows are rescaled only while no preferred row height is set. The order matters:
        /// the cache is updated after ScaleRowHeights, because ScaleRowHeights reads
        /// PreferredRowHeight. That value is derived from _fontHeight and must still give the old
        /// default, so rows at that default can be recognized.
        /// </summary>
        private void AdjustRowHeights()
        {
            int newFontHeight = ComputePreferredFontHeight();
            if (_fontHeight != newFontHeight)
            {
                int oldFontHeight = _fontHeight;
                //1) if preferred height not set, adjust according to font's size
                if (_preferredRowHeight < 0)
                {
                    // Scale ratio of new to old font height; for example a font going from 13 to
                    // 26 pixels gives coef 2.0.
                    float coef = (float)newFontHeight / (float)oldFontHeight;
                    ScaleRowHeights(coef);
                }
                //2) update cached font height for next time
                _fontHeight = newFontHeight;
                // With no explicit preferred height, PreferredRowHeight is derived from
                // _fontHeight and has just changed, so listeners are notified.
                if (_preferredRowHeight < 0)
                {
                    OnPreferredRowHeightChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Rescales every row and every entry in _tableRowsCache by coef while keeping a fixed
        /// 4-pixel padding (2 above, 2 below, as in DefaultRowHeight). A row still at the old
        /// preferred height gets round(coef * (preferred - 4)) + 4. Any other row gets 4 +
        /// truncate((height - 4) * coef), clamped at 0. With coef 2 and preferred 17, default rows
        /// become 30 and a 10-pixel row becomes 16. Positions are then recomputed from row 0,
        /// because every later row's offset can shift.
        /// </summary>
        private void ScaleRowHeights(float coef)
        {
            int nrows = this.RowCount;
            // Nothing to do for an empty table or an unchanged ratio.
            if ((nrows == 0) || (coef == 1.0))
                return;

            // Captured once, before any row changes, so each row is compared with the preferred
            // height that applied before scaling.
            int preferredHeight = this.PreferredRowHeight;
            // Example: coef 2.0 and preferred height 17 give a cell area of round(2 * 13) = 26, so
            // default rows become 26 + 4 = 30.
            int cell_height = (int)Math.Round(coef * (this.PreferredRowHeight - 4));

            // adjust row heights
            for (int i = 0; i < nrows; ++i)
            {
                int height = GetRowHeight(i);
                if (height == preferredHeight)
                {
                    InternalSetRowHeight(i, cell_height + 2 + 2);
                    continue;
                }
                // Only the content part above the 4-pixel padding is scaled. A row shorter than 4
                // would give a negative height when enlarged (height 0, coef 2 gives -4), so the
                // next line clamps it to 0.
                int new_height = 4 + (int)((height - 4) * coef);
                new_height = Math.Max(0, new_height);
                InternalSetRowHeight(i, new_height);
            }
            // adjust cached rows
            foreach (TableRow row in _tableRowsCache.Values)
            {
                int height = row.height;
                if (height == preferredHeight)
                {
                    row.height = cell_height + 2 + 2;
                    continue;
                }
                int new_height = 4 + (int)((height - 4) * coef);
                new_height = Math.Max(0, new_height);
                row.height = new_height;
            }
             //  force recomputation of all row indexes and positions
            RecomputeRowIndexesAndPositions(0);
            // Raised after positions are recomputed, so listeners read the new row heights and
            // offsets.
            OnRowControllerChanged(new RowControllerChangeEventArgs());
            //  update the layout
            UpdateScroll();
            InternalInvalidate();
        }
        /// <summary>
        /// Rows are rescaled to the new font first. When HeaderFont follows Font, the header is
        /// repainted and HeaderFontChanged is raised; in automatic mode this also updates the
        /// column header height.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            AdjustRowHeights();
            //if header font is not set, use the main font
            if (_headerFont == null)
            {
                InternalInvalidate();
                OnHeaderFontChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only stores the style and repaints; FlatMode below reduces it to a yes/no value for
        /// header drawing.
        /// </summary>
        [DefaultValue(System.Windows.Forms.FlatStyle.Standard), Localizable(true), Category("Appearance"), Description("The drawing mode for headers.")]
        public System.Windows.Forms.FlatStyle FlatStyle
        {
            get { return _flatStyle; }
            set
            {
                if (_flatStyle != value)
                {
                    _flatStyle = value;
                    InternalInvalidate();
                    OnFlatStyleChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Flat and Popup both count as flat; Standard and System do not.
        /// </summary>
        private bool FlatMode
        {
            get
            {
                return (FlatStyle == System.Windows.Forms.FlatStyle.Flat || FlatStyle == System.Windows.Forms.FlatStyle.Popup);
            }
        }

        [Description("Occurs when the FlatStyle property is changed on the control."), Category("Property Changed")]
        public event EventHandler FlatStyleChanged
        {
            add
            {
                Events.AddHandler(EventFlatStyleChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventFlatStyleChanged, value);
            }
        }

        protected virtual void OnFlatStyleChanged(EventArgs e)
        {
            FireEvent(EventFlatStyleChanged, e);
        }

        /// <summary>
        /// Only repaints. While hidden, VisibleColumnHeaderHeight returns 0, so cells take the
        /// header's space in CellsRectangle and GetVisibleHeight.
        /// </summary>
        [Category("Layout"), Description("The visibility of column headers."), Localizable(true), DefaultValue(true)]
        public bool ColumnHeadersVisible
        {
            get
            {
                return _columnHeaderVisible;
            }
            set
            {
                if (_columnHeaderVisible != value)
                {
                    _columnHeaderVisible = value;
                    InternalInvalidate();
                    OnColumnHeadersVisibleChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Property Changed"), Description("Occurs when the ColumnHeadersVisible property is changed on the control.")]
        public event EventHandler ColumnHeadersVisibleChanged
        {
            add
            {
                Events.AddHandler(EventColumnHeaderVisibleChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventColumnHeaderVisibleChanged, value);
            }
        }

        protected virtual void OnColumnHeadersVisibleChanged(EventArgs e)
        {
            FireEvent(EventColumnHeaderVisibleChanged, e);
        }

        /// <summary>
        /// Only repaints. While hidden, VisibleRowHeaderWidth returns 0, which widens the cell area
        /// and the horizontal page size.
        /// </summary>
        [DefaultValue(true), Localizable(true), Description("The visibility of row headers."), Category("Layout")]
        public bool RowHeadersVisible
        {
            get
            {
                return _rowHeaderVisible;
            }
            set
            {
                if (_rowHeaderVisible != value)
                {
                    _rowHeaderVisible = value;
                    InternalInvalidate();
                    OnRowHeadersVisibleChanged(EventArgs.Empty);
                }
            }
        }

        [Description("Occurs when the RowHeadersVisible property is changed on the control."), Category("Property Changed")]
        public event EventHandler RowHeadersVisibleChanged
        {
            add
            {
                Events.AddHandler(EventRowHeadersVisibleChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventRowHeadersVisibleChanged, value);
            }
        }

        protected virtual void OnRowHeadersVisibleChanged(EventArgs e)
        {
            FireEvent(EventRowHeadersVisibleChanged, e);
        }

        /// <summary>
        /// A boolean view of whether _columnHeaderHeight is negative. Setting true stores -1,
        /// meaning automatic. Setting false freezes the height currently computed from the header
        /// font as an explicit value; for example a 13-pixel header font stores 17. This setter
        /// raises no event.
        /// </summary>
        [Browsable(false), Obsolete("Please see ColumnHeaderHeight"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AutoColumnHeaderSize
        {
            get
            {
                return _columnHeaderHeight < 0;
            }
            set
            {
                if (this.AutoColumnHeaderSize != value)
                {
                    _columnHeaderHeight = (value) ? -1 : this.ColumnHeaderHeight;
                }
            }
        }

        /// <summary>
        /// Automatic header height: the header font's height plus 4 pixels.
        /// </summary>
        private int DefaultColumnHeaderHeight
        {
            get { return this.HeaderFont.Height + 4; }
        }

        /// <summary>
        /// A negative stored value means automatic, and the getter then returns
        /// DefaultColumnHeaderHeight. The setter compares with the raw field, so assigning -1 while
        /// already automatic does nothing. Any negative value switches to automatic mode.
        /// </summary>
        [AmbientValue(-1), Localizable(true), Category("Layout"), Description("The height of column header.")]
        public int ColumnHeaderHeight
        {
            get
            {
                if (_columnHeaderHeight >= 0)
                {
                    return _columnHeaderHeight;
                }
                return this.DefaultColumnHeaderHeight;
            }
            set
            {
                if (value != _columnHeaderHeight)
                {
                    _columnHeaderHeight = value;
                    UpdateScroll();
                    InternalInvalidate();
                    OnColumnHeaderHeightChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The designer persists the height only when it is explicit; automatic mode stores nothing
        /// and keeps following the header font.
        /// </summary>
        internal bool ShouldSerializeColumnHeaderHeight()
        {
            // this is important to avoid serialization when value is null
            return _columnHeaderHeight >= 0;
        }

        [Category("Property Changed"), Description("Occurs when the ColumnHeaderHeight property is changed on the control.")]
        public event EventHandler ColumnHeaderHeightChanged
        {
            add
            {
                Events.AddHandler(EventColumnHeaderHeightChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventColumnHeaderHeightChanged, value);
            }
        }

        protected virtual void OnColumnHeaderHeightChanged(EventArgs e)
        {
            FireEvent(EventColumnHeaderHeightChanged, e);
        }

        /// <summary>
        /// Height the header actually takes in layout: 0 while column headers are hidden.
        /// </summary>
        private int VisibleColumnHeaderHeight
        {
            get
            {
                if (!ColumnHeadersVisible)
                {
                    return 0;
                }
                return this.ColumnHeaderHeight;
            }
        }
        /// <summary>
        /// Negative widths throw before anything is stored. A new width changes the space left for
        /// cells, so scroll ranges are recomputed before the repaint.
        /// </summary>
        [Description("The width of row headers."), Category("Layout"), Localizable(true), DefaultValue(0x23)]
        public int RowHeaderWidth
        {
            get
            {
                return _rowHeaderWidth;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", "value must be positive");
                }
                if (_rowHeaderWidth != value)
                {
                    _rowHeaderWidth = value;
                    //3) update the layout
                    this.UpdateScroll();
                    this.InternalInvalidate();
                    OnRowHeaderWidthChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Property Changed"), Description("Occurs when the RowHeaderWidth property is changed on the control.")]
        public event EventHandler RowHeaderWidthChanged
        {
            add
            {
                Events.AddHandler(EventRowHeaderWidthChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventRowHeaderWidthChanged, value);
            }
        }

        protected virtual void OnRowHeaderWidthChanged(EventArgs e)
        {
            FireEvent(EventRowHeaderWidthChanged, e);
        }

        /// <summary>
        /// Width the row header actually takes in layout: 0 while row headers are hidden.
        /// </summary>
        private int VisibleRowHeaderWidth
        {
            get
            {
                if (!RowHeadersVisible)
                {
                    return 0;
                }
                return RowHeaderWidth;
            }
        }
        /// <summary>
        /// Cached font height plus 2 pixels above and 2 below. This is the automatic row height,
        /// and it is also what ScaleRowHeights treats as padding.
        /// </summary>
        internal int DefaultRowHeight
        {
            get
            {
                return _fontHeight + 2 + 2;
            }
        }

        /// <summary>
        /// A negative stored value means "follow the font", and the getter then returns
        /// DefaultRowHeight. Only in design mode or during initialization are all rows reset to the
        /// new height right away. At runtime only the value and the event change, and existing rows
        /// keep their heights.
        /// </summary>
        [AmbientValue(-1), Category("Layout"), Description("The preferred height of rows."), Browsable(true), Localizable(true)]
        public int PreferredRowHeight
        {
            get
            {
                if (_preferredRowHeight >= 0)
                {
                    return _preferredRowHeight;
                }
                return DefaultRowHeight;
            }
            set
            {
                if (_preferredRowHeight != value)
                {
                    _preferredRowHeight = value;
                    if (InternalDesignMode || IsInitializing())
                    {
                        SetRowHeights(PreferredRowHeight);
                    }
                    OnPreferredRowHeightChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The designer persists the preferred row height only when it was set explicitly.
        /// </summary>
        private bool ShouldSerializePreferredRowHeight()
        {          // this is important to avoid serialization when value is null
            return _preferredRowHeight >= 0;
        }

        [Category("Property Changed"), Description("Occurs when the PreferredRowHeight property is changed on the control.")]
        public event EventHandler PreferredRowHeightChanged
        {
            add
            {
                Events.AddHandler(EventPreferredRowHeightChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventPreferredRowHeightChanged, value);
            }
        }

        protected virtual void OnPreferredRowHeightChanged(EventArgs e)
        {
            FireEvent(EventPreferredRowHeightChanged, e);
        }

        /// <summary>
        /// Negative widths throw. A valid change is stored and announced but does not repaint or
        /// re-layout.
        /// </summary>
        [DefaultValue(0x4b), Category("Layout"), Localizable(true), Description("The preferred column width.")]
        public int PreferredColumnWidth
        {
            get
            {
                return _preferredColumnWidth;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", "value must be a positive integer");
                }
                if (value != _preferredColumnWidth)
                {
                    _preferredColumnWidth = value;
                    OnPreferredColumnWidthChanged(EventArgs.Empty);
                }
            }
        }

        [Description("Occurs when the PreferredColumnWidth property is changed on the control."), Category("Property Changed")]
        public event EventHandler PreferredColumnWidthChanged
        {
            add
            {
                Events.AddHandler(EventPreferredColumnWidthChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventPreferredColumnWidthChanged, value);
            }
        }

        protected virtual void OnPreferredColumnWidthChanged(EventArgs e)
        {
            FireEvent(EventPreferredColumnWidthChanged, e);
        }

        /// <summary>
        /// 0 while the vertical bar's visible flag is off, so layout sums can subtract it without
        /// checking visibility; otherwise the system scroll bar width.
        /// </summary>
        private int VScrollBarWidth
        {
            get
            {
                if (!GetFlag(FlagVScrollBarVisible))
                {
                    return 0;
                }
                return SystemInformation.VerticalScrollBarWidth;
            }
        }

        /// <summary>
        /// 0 while the horizontal bar is hidden, otherwise the system scroll bar height.
        /// </summary>
        private int HScrollBarHeight
        {
            get
            {
                if (!GetFlag(FlagHScrollBarVisible))
                {
                    return 0;
                }
                return SystemInformation.HorizontalScrollBarHeight;
            }
        }

        /// <summary>
        /// Both bars start hidden and in AsNeeded mode, and are added as child controls of the
        /// table. The vertical bar reports both ValueChanged and Scroll to the table; the
        /// horizontal bar reports only ValueChanged.
        /// </summary>
        private void CreateScrollBars()
        {
            SetFlag(FlagVScrollBarVisible, false);
            _vScrollBarVisibility = ScrollBarVisibility.AsNeeded;
            _vScrollBar = new InternalVScrollBar();
            _vScrollBar.Cursor = System.Windows.Forms.Cursors.Default;
            _vScrollBar.ValueChanged += new EventHandler(this.HandleVerticalScroll);
            _vScrollBar.Scroll += new ScrollEventHandler(this.HandleVerticalScrollBarScroll);
            SetFlag(FlagHScrollBarVisible, false);
            _hScrollBarVisibility = ScrollBarVisibility.AsNeeded;
            _hScrollBar = new InternalHScrollBar();
            _hScrollBar.Cursor = System.Windows.Forms.Cursors.Default;
            _hScrollBar.ValueChanged += new EventHandler(HandleHorizontalScroll);
            this.Controls.AddRange(new Control[] { _vScrollBar, _hScrollBar });
        }

        /// <summary>
        /// No equality check and no event: every assignment reruns UpdateScroll, which re-evaluates
        /// both bars.
        /// </summary>
        [Category("Layout"), Browsable(true), DefaultValue(ScrollBarVisibility.AsNeeded), Description("The visibility of the vertical scrollbar."), Localizable(true)]
        public ScrollBarVisibility VScrollBar
        {
            get
            {
                return _vScrollBarVisibility;
            }
            set
            {
                _vScrollBarVisibility = value;
                UpdateScroll();
            }
        }

        /// <summary>
        /// Like VScrollBar: every assignment triggers UpdateScroll and raises no property event.
        /// </summary>
        [Description("The visibility of the horizontal scrollbar."), Localizable(true), Browsable(true), DefaultValue(ScrollBarVisibility.AsNeeded), Category("Layout")]
        public ScrollBarVisibility HScrollBar
        {
            get
            {
                return _hScrollBarVisibility;
            }
            set
            {
                _hScrollBarVisibility = value;
                UpdateScroll();
            }
        }

        private bool IsHScrollBarVisible
        {
            get
            {
                return GetFlag(FlagHScrollBarVisible);
            }
        }

        private bool IsVScrollBarVisible
        {
            get
            {
                return GetFlag(FlagVScrollBarVisible);
            }
        }

        /// <summary>
        /// Visible forces the flag on and Hidden forces it off; AsNeeded leaves the flag as it was,
        /// so the caller must set it itself.
        /// </summary>
        private void UpdateScrollBarForcedVisibility(ScrollBarVisibility visibility, ulong flag)
        {
            switch (visibility)
            {
                case ScrollBarVisibility.Visible:
                    this.SetFlag(flag, true);
                    break;

                case ScrollBarVisibility.Hidden:
                    this.SetFlag(flag, false);
                    break;
            }
        }

        /// <summary>
        /// Reads the current horizontal bar flag, so the result shrinks once the horizontal bar is
        /// shown. Clamped at 0 for very small controls.
        /// </summary>
        private int GetVisibleHeight()
        {
            return System.Math.Max(0, this.ClientSize.Height - this.VisibleColumnHeaderHeight - HScrollBarHeight);
        }

        /// <summary>
        /// The bar is needed only when rows exist, some height is available, and the total row
        /// height is strictly greater than that height.
        /// </summary>
        private bool IsVerticalScrollBarNeeded()
        {
            //optimisation : if nothing to show, scrollbar not needed
            if (RowCount == 0)
            {
                return false;
            }
            int visibleHeight = GetVisibleHeight();
            if (visibleHeight <= 0)
            {
                return false;
            }
            int sumHeight = this.GetRowHeightSum();
            return sumHeight > visibleHeight;
        }

        /// <summary>
        /// Unlike the vertical test, a column total exactly equal to the available width already
        /// counts as needing the bar. The result depends on the current vertical bar flag through
        /// VScrollBarWidth.
        /// </summary>
        private bool IsHorizontalScrollBarNeeded()
        {
            int sumWidth = this.GetColumnsWidth();
            int visibleWidth = this.ClientSize.Width
                 - this.VisibleRowHeaderWidth - this.VScrollBarWidth;
            return visibleWidth <= sumWidth;
        }

        /// <summary>
        /// Showing one bar takes space from the other direction. In full AsNeeded mode both flags
        /// are therefore cleared, both needs are tested, and if only one bar is needed it is shown
        /// and the other is tested again with it present. For example, rows filling 190 of 200
        /// pixels fit, but a 17-pixel horizontal bar leaves 183 and then needs the vertical bar. If
        /// only one direction is AsNeeded, the forced bar is set first so the AsNeeded test sees
        /// its size.
        /// </summary>
        private void UpdateScrollBarVisibility()
        {
            bool oldVScrollBarVisibility = GetFlag(FlagVScrollBarVisible);
            bool oldHScrollBarVisibility = GetFlag(FlagHScrollBarVisible);
            //vertical and horizontal are AsNeeded
            if ((_hScrollBarVisibility == ScrollBarVisibility.AsNeeded)
                && (_vScrollBarVisibility == ScrollBarVisibility.AsNeeded))
            {
                this.SetFlag(FlagVScrollBarVisible, false);
                this.SetFlag(FlagHScrollBarVisible, false);
                bool horizontalNeeded = this.IsHorizontalScrollBarNeeded();
                bool verticalNeeded = this.IsVerticalScrollBarNeeded();
                if ((horizontalNeeded || verticalNeeded))
                {
                    if ((horizontalNeeded && verticalNeeded))
                    {
                        this.SetFlag(FlagVScrollBarVisible, true);
                        this.SetFlag(FlagHScrollBarVisible, true);
                    }
                    else
                    {
                        if (horizontalNeeded == true)
                        {
                            this.SetFlag(FlagHScrollBarVisible, true);
                            this.SetFlag(FlagVScrollBarVisible, this.IsVerticalScrollBarNeeded());
                        }
                        else
                        {
                            this.SetFlag(FlagVScrollBarVisible, true);
                            this.SetFlag(FlagHScrollBarVisible, this.IsHorizontalScrollBarNeeded());
                        }
                    }
                }
            }
            else
            {
                //vertical is AsNeeded (and not horizontal)
                if (_hScrollBarVisibility == ScrollBarVisibility.AsNeeded)
                {
                    this.UpdateScrollBarForcedVisibility(_vScrollBarVisibility, FlagVScrollBarVisible);
                    this.SetFlag(FlagHScrollBarVisible, IsHorizontalScrollBarNeeded());
                }
                else
                {
                    //horizontal is AsNeeded (and not vertical
                    if (_vScrollBarVisibility == ScrollBarVisibility.AsNeeded)
                    {
                        this.UpdateScrollBarForcedVisibility(_hScrollBarVisibility, FlagHScrollBarVisible);
                        this.SetFlag(FlagVScrollBarVisible, IsVerticalScrollBarNeeded());
                    }
                    else
                    {
                        //  nothing AsNeeded (hidden or visible)
                        this.UpdateScrollBarForcedVisibility(_vScrollBarVisibility, FlagVScrollBarVisible);
                        this.UpdateScrollBarForcedVisibility(_hScrollBarVisibility, FlagHScrollBarVisible);
                    }
                }
            }
            // Only when a flag actually flips are the bars resized (0 for a hidden bar), laid out
            // again and ScrollBarVisibilityChanged raised.
            if ((oldVScrollBarVisibility != GetFlag(FlagVScrollBarVisible)) || (oldHScrollBarVisibility != GetFlag(FlagHScrollBarVisible)))
            {
                _vScrollBar.Width = this.VScrollBarWidth;
                _hScrollBar.Height = this.HScrollBarHeight;
                LayoutScrollBars();
                OnScrollBarVisibilityChanged();
            }
        }

        [Category("Property Changed"), Description("Occurs when the visibility of scrollbars is changed on the control.")]
        public event EventHandler ScrollBarVisibilityChanged
        {
            add
            {
                Events.AddHandler(EventScrollbarVisibilityChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventScrollbarVisibilityChanged, value);
            }
        }

        protected virtual void OnScrollBarVisibilityChanged()
        {
            FireEvent(EventScrollbarVisibilityChanged, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing until both bars exist and the handle is created. Flag 4 marks an update in
        /// progress, so a nested call during the update returns at once; the finally block clears
        /// it even if a step throws. Visibility is settled first because the scroll ranges depend
        /// on which bars take space. The edit control is placed last, after the offsets are final.
        /// </summary>
        internal void UpdateScroll()
        {
            //check if initialization has been completed
            if ((_vScrollBar == null) || (_hScrollBar == null) || !IsHandleCreated)
            {
                return;
            }
            //check for recursive calls
            if (GetFlag(4UL))
            {
                return;
            }
            SetFlag(4UL, true);
            try
            {
                if (IsEditing())
                {
                    this.EnsureVisible(EditingRow, EditingColumn);
                }
                this.UpdateScrollBarVisibility();
                this.UpdateHorizontalScroll();
                this.UpdateVerticalScroll();
                this.PlaceEditControl();
            }
            finally
            {
                SetFlag(4UL, false);
            }
        }

        /// <summary>
        /// The range runs from 0 to the total column width. The page size (LargeChange) is the
        /// width left for cells, capped at maxValue + 1. The offset is clamped to [0, maxValue -
        /// largeChange + 1], the highest value the bar can reach. Example: columns of 500 and 300
        /// visible pixels allow offsets up to 201. Columns of 200 with 300 visible give LargeChange
        /// 201, force the offset to 0 and disable the bar.
        /// </summary>
        private void UpdateHorizontalScroll()
        {
            int minValue = 0;
            int maxValue = GetColumnsWidth();
            int largeChange = Math.Max(0, ClientSize.Width - VisibleRowHeaderWidth - VScrollBarWidth);
            if (largeChange > maxValue + 1)
            {
                largeChange = maxValue + 1;
            }
            if (HorizontalOffset < minValue)
            {
                _horizontalOffset = minValue;
            }
            // Because largeChange never exceeds maxValue + 1, this upper bound is at least 0, so
            // the low clamp above still holds after this one.
            if (HorizontalOffset > (maxValue - largeChange + 1))
            {
                _horizontalOffset = maxValue - largeChange + 1;
            }
            _hScrollBar.Minimum = minValue;
            _hScrollBar.Maximum = maxValue;
            _hScrollBar.LargeChange = largeChange;
            // Assigned after Minimum, Maximum and LargeChange, so the clamped offset already lies
            // in the bar's new range.
            _hScrollBar.Value = HorizontalOffset;
            _hScrollBar.SmallChange = 10;
            _hScrollBar.Enabled = largeChange != (maxValue + 1);
            InternalInvalidate();
        }

        /// <returns>The height in pixel of all the rows.</returns>
        public int GetRowHeightSum()
        {
            // Uses the last row's position plus its height instead of adding up every row; an
            // empty table gives 0.
            int height = 0;
            int n = RowCount;
            if (n != 0)
            {
                height = PositionFromRowIndex(n - 1) + GetRowHeight(n - 1);
            }
            return height;
        }

        /// <summary>
        /// The rectangle in which cells are displayed
        /// (not including column headers, scroll bars and
        /// vertical header).
        /// </summary>
        [Browsable(false)]
        public Rectangle CellsRectangle
        {
            // Starts from the client area and removes the visible column header at the top and the
            // horizontal bar at the bottom. Left to right, cells start after the row header. Right
            // to left, they start after the vertical bar, which is on the left. Both widths are
            // removed in either case. Example: a 400 by 300 client with a 20-pixel header,
            // 35-pixel row header, 17-pixel vertical bar and no horizontal bar gives (35, 20, 348,
            // 280) left to right.
            get
            {
                Rectangle rgBounds = ClientRectangle;
                int columnHeaderHeight = VisibleColumnHeaderHeight;
                // column header
                rgBounds.Y += columnHeaderHeight;
                rgBounds.Height -= columnHeaderHeight;
                // horizontal scrollbar
                rgBounds.Height -= HScrollBarHeight;
                // row headers
                int rowHeaderWidth = VisibleRowHeaderWidth;
                int vScrollBarWidth = VScrollBarWidth;
                if (!this.IsRightToLeft())
                {
                    rgBounds.X += rowHeaderWidth;
                }
                else
                {
                    rgBounds.X += vScrollBarWidth;
                }
                rgBounds.Width -= rowHeaderWidth;
                // vertical scrollbar
                rgBounds.Width -= vScrollBarWidth;
                return rgBounds;
            }
        }
    }

}
