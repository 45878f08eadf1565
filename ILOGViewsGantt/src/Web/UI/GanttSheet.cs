/*
 * Exposes a Windows Forms Gantt sheet as an abstract ASP.NET server control. The wrapped sheet is
 * handed to the TimeControl base, and nearly every property, event and row-geometry method
 * forwards straight to it through InnerControl. A few settings live only here: the three
 * view-state switches and the web tooltip flag. These act at render and view-state time rather
 * than on the wrapped sheet. Most serialization checks defer to the wrapped sheet's own property
 * descriptors, so both sides agree on what counts as a default. Parsed markup children are routed
 * into the time grid, date indicator and bar style collections, and clicks on the rendered image
 * are passed back to the sheet by pixel position.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

using System.Web;
using System.Web.UI;

using ILOG.Views.Windows.Forms;
using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Web.UI {
    /// <summary>
    /// The class is abstract and its only constructor is internal, so concrete sheets can only be
    /// derived inside this assembly. The designer type is named by string and resolved at design
    /// time, and RowController is the property a designer selects first.
    /// </summary>
    [
        Designer("ILOG.Views.Gantt.Web.UI.Design.GanttSheetDesigner"),
        LicenseProvider(typeof(ILOGWinFormsLicenseProvider)),
        DefaultProperty("RowController")
    ]
    public abstract class GanttSheet : TimeControl
    {
        /// <summary>
        /// These switches are read only by FilterViewStateProperties, and none of them is forwarded
        /// to the wrapped sheet. When a switch is false, the matching collection is dropped from
        /// the saved view state, so it is not restored on postback.
        /// </summary>
        bool _enableBarStyleViewState = true;
        bool _enableTimeGridViewState = true;
        bool _enableDateIndicatorViewState = true;
        /// <summary>
        /// This is the web-side tooltip switch, kept apart from the wrapped sheet's ShowTooltips,
        /// which the constructor turns off. It only decides whether RenderImageMap emits an image
        /// map.
        /// </summary>
        bool _showToolTips = true;

        /// <summary>
        /// Turns off the wrapped sheet's own tooltip and editing-tooltip display, so tooltips on
        /// the page are governed by ShowTooltips and RenderImageMap instead. It also subscribes to
        /// grid changes, and Dispose must undo that subscription.
        /// </summary>
        internal GanttSheet(ILOG.Views.Gantt.Windows.Forms.GanttSheet sheet)
            : base(sheet)
        {
            InnerControl.UseCompatibleTextRendering = true;
            InnerControl.ShowEditingToolTips = false;
            InnerControl.ShowTooltips = false;
            InnerControl.GridsChanged += new EventHandler(GridsHasChanged);
        }

        /// <summary>
        /// Hides the base InnerControl with a Gantt-typed view. The cast holds because the
        /// constructor passed a Gantt sheet to the base; any other inner control would make this
        /// throw InvalidCastException.
        /// </summary>
        internal new ILOG.Views.Gantt.Windows.Forms.GanttSheet InnerControl
        {
            get
            {
                return (ILOG.Views.Gantt.Windows.Forms.GanttSheet)base.InnerControl;
            }
        }

        /// <summary>
        /// Unsubscribes before base disposal. A freshly built delegate over the same method and
        /// target compares equal to the one added in the constructor, so this removes that handler
        /// from the wrapped sheet's event.
        /// </summary>
        public override void Dispose()
        {
            InnerControl.GridsChanged -= new EventHandler(GridsHasChanged);
            base.Dispose();
        }

        /// <summary>
        /// Runs whenever the wrapped sheet reports that its grids changed. It acts only when this
        /// control is sited in design mode: each time grid that still has a site is removed from
        /// its designer container, so it is no longer a sited component there. Outside design mode
        /// it does nothing.
        /// </summary>
        void GridsHasChanged(object sender, EventArgs e)
        {
            if (Site != null && Site.DesignMode)
            {
                foreach (TimeGrid grid in TimeGrids)
                {
                    if (grid.Site != null)
                        grid.Site.Container.Remove(grid);
                }
            }
        }


        [
            Category("Behavior"),
            Description("Indicates if the user will handle the painting of gantt sheet rows."),
            ILOG.Views.Internal.ViewStateProperty,
            DefaultValue(false)
        ]
        public bool OwnerDraw
        {
            get
            {
                return InnerControl.OwnerDraw;
            }
            set
            {
                InnerControl.OwnerDraw = value;
            }
        }

        /// <summary>
        /// Nothing is stored here: adding and removing go straight to the wrapped sheet's event, so
        /// the handlers are kept in the sheet's subscription list.
        /// </summary>
        [
            Category("Behavior"),
            Description("Occurs when the gantt sheet draws rows in owner draw mode.")
        ]
        public event DrawGanttSheetRowEventHandler DrawRow
        {
            add
            {
                InnerControl.DrawRow += value;
            }
            remove
            {
                InnerControl.DrawRow -= value;
            }
        }

        /// <summary>
        /// Turning this off removes ActivityBarStyles from the saved view state, so the styles then
        /// come from markup or code on each request.
        /// </summary>
        [
            Category("Behavior"),
            Description("Whether the control automatically saves its bar styles for use in round-trips."),
            DefaultValue(true)
        ]
        public bool EnableBarStyleViewState
        {
            get
            {
                return _enableBarStyleViewState;
            }
            set
            {
                _enableBarStyleViewState = value;
            }
        }

        /// <summary>
        /// Follows the same pattern as EnableBarStyleViewState, for the TimeGrids entry.
        /// </summary>
        [
            Category("Behavior"),
            Description("Whether the control automatically saves its time grids for use in round-trips."),
            DefaultValue(true)
        ]
        public bool EnableTimeGridViewState
        {
            get
            {
                return _enableTimeGridViewState;
            }
            set
            {
                _enableTimeGridViewState = value;
            }
        }

        /// <summary>
        /// Follows the same pattern for the DateIndicators entry.
        /// </summary>
        [
            Category("Behavior"),
            Description("Whether the control automatically saves its date indicators for use in round-trips."),
            DefaultValue(true)
        ]
        public bool EnableDateIndicatorsViewState
        {
            get
            {
                return _enableDateIndicatorViewState;
            }
            set
            {
                _enableDateIndicatorViewState = value;
            }
        }


        [
            Category("Appearance"),
            Description("Indicates whether the vertical grid should be painted on the nonrow area of the sheet."),
            DefaultValue(false),
            Browsable(true),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public bool VerticalGridToBottom
        {
            get
            {
                return InnerControl.VerticalGridToBottom;
            }
            set
            {
                InnerControl.VerticalGridToBottom = value;
            }
        }

        /// <summary>
        /// No DefaultValue is given, so whether the height is persisted is decided by
        /// ShouldSerializeActivityBarHeight, which asks the wrapped sheet. Any value, the ambient
        /// -1 included, is passed to the sheet unchanged.
        /// </summary>
        [
            Category("Layout"),
            AmbientValue(-1),
            Description("The height of activity bars."),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public int ActivityBarHeight
        {
            get
            {
                return InnerControl.ActivityBarHeight;
            }
            set
            {
                InnerControl.ActivityBarHeight = value;
            }
        }

        /// <summary>
        /// Looks up the wrapped sheet's own ActivityBarHeight descriptor and asks it, so designer
        /// persistence follows the sheet's default rules rather than a copy of them. The other
        /// ShouldSerialize and Reset helpers here use the same lookup pattern.
        /// </summary>
        bool ShouldSerializeActivityBarHeight()
        {
            PropertyDescriptor descr = TypeDescriptor.GetProperties(InnerControl)["ActivityBarHeight"];
            return descr.ShouldSerializeValue(InnerControl);
        }

        [
            Category("Appearance"),
            Description("Indicates whether selected rows should be painted."),
            DefaultValue(true),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public bool ShowSelectedRows
        {
            get
            {
                return InnerControl.ShowSelectedRows;
            }
            set
            {
                InnerControl.ShowSelectedRows = value;

            }
        }

        [
            Category("Appearance"),
            Description("The style of horizontal grid lines."),
            DefaultValue(GridLineStyle.Dashes),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public GridLineStyle GridLineStyle
        {
            get
            {
                return InnerControl.GridLineStyle;
            }
            set
            {
                InnerControl.GridLineStyle = value;
            }
        }

        /// <summary>
        /// Hidden from designer serialization, so the controller is never written into markup. It
        /// also carries no ViewStateProperty marker, so it has to be supplied from code or data
        /// binding.
        /// </summary>
        [
            Category("Data"),
            Description("The row controller."),
            AmbientValue((string)null),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            Bindable(true)
        ]
        public IGanttRowController RowController
        {
            get
            {
                return InnerControl.RowController;
            }
            set
            {
                InnerControl.RowController = value;
            }
        }

        [
            Browsable(false)
        ]
        public IGanttModel GanttModel
        {
            get
            {
                return InnerControl.GanttModel;
            }
        }

        [
            Browsable(false)
        ]
        public int RowCount
        {
            get
            {
                return InnerControl.RowCount;
            }
        }

        /// <summary>
        /// The row helpers pass indices and sizes straight through, and no range checking happens
        /// in this class.
        /// </summary>
        public int GetRowHeight(int rowIndex)
        {
            return InnerControl.GetRowHeight(rowIndex);
        }

        public void SetRowHeight(int rowIndex, int newHeight)
        {
            InnerControl.SetRowHeight(rowIndex, newHeight);
        }

        /// <summary>
        /// RowFromPosition and GetRowPosition are converse lookups between a position and a row
        /// index, and both are answered by the wrapped sheet.
        /// </summary>
        public int RowFromPosition(int position)
        {
            return InnerControl.RowFromPosition(position);
        }

        public int GetRowPosition(int rowIndex)
        {
            return InnerControl.GetRowPosition(rowIndex);
        }

        public Rectangle GetRowBounds(int rowIndex)
        {
            return InnerControl.GetRowBounds(rowIndex);
        }

        /// <summary>
        /// There is no setter, so markup parsing and view state fill the sheet's collection in
        /// place. View state stores it as a string through the HTML text collection converter.
        /// </summary>
        [
            PersistenceMode(PersistenceMode.InnerProperty),
            Editor("ILOG.Views.Gantt.Windows.Forms.Design.ActivityBarStyleCollectionEditor", typeof(UITypeEditor)),
            Category("Appearance"),
            Description("The collection of styles for activities."),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
            MergableProperty(false),
            ILOG.Views.Internal.ViewStateProperty(typeof(ILOG.Views.Internal.HtmlTextCollectionConverter),
                                          typeof(string))
        ]
        public ActivityBarStyleCollection ActivityBarStyles
        {
            get
            {
                return InnerControl.ActivityBarStyles;
            }
        }

        /// <summary>
        /// True when the sheet's descriptor reports that the styles differ from its default.
        /// AddParsedSubObject also uses this to decide whether the default styles must be cleared
        /// before a parsed style is added.
        /// </summary>
        internal bool ShouldSerializeActivityBarStyles()
        {
            PropertyDescriptor descr = TypeDescriptor.GetProperties(InnerControl)["ActivityBarStyles"];
            return descr.ShouldSerializeValue(InnerControl);
        }

        /// <summary>
        /// Tells the sheet whether a designer hosts this control while it resets its styles. The
        /// flag is true only when the control is sited and that site is in design mode.
        /// </summary>
        public void ResetActivityBarStyles()
        {
            InnerControl.ResetActivityBarStyles(Site != null && Site.DesignMode);
        }

        [
            Category("Appearance"),
            Description("The collection of date indicators."),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
            Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.DateIndicatorCollectionEditor),
                   typeof(UITypeEditor)),
            MergableProperty(false),
            PersistenceMode(PersistenceMode.InnerProperty),
            ILOG.Views.Internal.ViewStateProperty(typeof(ILOG.Views.Internal.HtmlTextCollectionConverter),
                                          typeof(string))
        ]
        public DateIndicatorCollection DateIndicators
        {
            get
            {
                return InnerControl.DateIndicators;
            }
        }

        /// <summary>
        /// Unlike the other collections, this test does not ask the wrapped sheet: any indicator at
        /// all counts as non-default. ResetDateIndicators matches that rule by clearing to empty.
        /// For example, one indicator gives Count 1, so the collection is persisted.
        /// </summary>
        internal bool ShouldSerializeDateIndicators()
        {
            return DateIndicators.Count > 0;
        }

        internal void ResetDateIndicators()
        {
            DateIndicators.Clear();
        }

        [
            Category("Appearance"),
            Description("The collection of vertical grids."),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
            Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.TimeGridCollectionEditor),
                   typeof(UITypeEditor)),
            MergableProperty(false),
            PersistenceMode(PersistenceMode.InnerProperty),
            ILOG.Views.Internal.ViewStateProperty(typeof(ILOG.Views.Internal.HtmlTextCollectionConverter),
                                          typeof(string))
        ]
        public TimeGridCollection TimeGrids
        {
            get
            {
                return InnerControl.TimeGrids;
            }
        }

        /// <summary>
        /// Both TimeGrids helpers defer to the sheet's TimeGrids descriptor. A reset therefore
        /// restores whatever that descriptor defines, unlike ResetDateIndicators, which simply
        /// clears.
        /// </summary>
        internal bool ShouldSerializeTimeGrids()
        {
            PropertyDescriptor descr = TypeDescriptor.GetProperties(InnerControl)["TimeGrids"];
            return descr.ShouldSerializeValue(InnerControl);
        }

        internal void ResetTimeGrids()
        {
            PropertyDescriptor descr = TypeDescriptor.GetProperties(InnerControl)["TimeGrids"];
            descr.ResetValue(InnerControl);
        }

        /// <summary>
        /// RefreshProperties.All makes a property grid re-read every property after this one
        /// changes.
        /// </summary>
        [
            Category("Colors"),
            Description("The background color."),
            DefaultValue(typeof(Color), "Window"),
            RefreshProperties(RefreshProperties.All),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public override Color BackColor
        {
            get
            {
                return InnerControl.BackColor;
            }
            set
            {
                InnerControl.BackColor = value;
            }
        }

        [
            Category("Colors"),
            Description("The color of the nonrow area of the sheet."),
            DefaultValue(typeof(Color), "AppWorkspace"),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public override Color BackgroundColor
        {
            get
            {
                return InnerControl.BackgroundColor;
            }
            set
            {
                InnerControl.BackgroundColor = value;
            }
        }

        [
            Category("Colors"),
            Description("The foreground color."),
            DefaultValue(typeof(Color), "WindowText"),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public override Color ForeColor
        {
            get
            {
                return InnerControl.ForeColor;
            }
            set
            {
                InnerControl.ForeColor = value;
            }
        }

        [
            Category("Colors"),
            Description("The color of grid lines."),
            DefaultValue(typeof(Color), "Control"),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public Color GridLineColor
        {
            get
            {
                return InnerControl.GridLineColor;
            }
            set
            {
                InnerControl.GridLineColor = value;
            }
        }

        /// <summary>
        /// Uses an ambient value instead of a default, so persistence is decided by
        /// ShouldSerializeAlternatingBackColor below, through the sheet's descriptor.
        /// </summary>
        [
            Category("Colors"),
            Description("The alternating background color."),
            AmbientValue(typeof(Color), ""),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public Color AlternatingBackColor
        {
            get
            {
                return InnerControl.AlternatingBackColor;
            }
            set
            {
                InnerControl.AlternatingBackColor = value;
            }
        }

        bool ShouldSerializeAlternatingBackColor()
        {
            PropertyDescriptor descr = TypeDescriptor.GetProperties(InnerControl)["AlternatingBackColor"];
            return descr.ShouldSerializeValue(InnerControl); 
        }

        [
            Category("Colors"),
            Description("The background color of selected rows."),
            DefaultValue(typeof(Color), "Highlight"),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public Color SelectionBackColor
        {
            get
            {
                return InnerControl.SelectionBackColor;
            }
            set
            {
                InnerControl.SelectionBackColor = value;
            }
        }

        [
            Category("Colors"),
            Description("The foreground color of selected rows."),
            DefaultValue(typeof(Color), "HighlightText"),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public Color SelectionForeColor
        {
            get
            {
                return InnerControl.SelectionForeColor;
            }
            set
            {
                InnerControl.SelectionForeColor = value;
            }
        }

        /// <summary>
        /// Always forwards a fixed false argument, so callers of this wrapper cannot pick the other
        /// mode.
        /// </summary>
        public void ZoomToFit()
        {
            InnerControl.ZoomToFit(false);
        }

        [
            Category("Layout"),
            Description("The visibility of the vertical scrollbar."),
            DefaultValue(ILOG.Views.Windows.Forms.ScrollBarVisibility.Visible),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public ILOG.Views.Windows.Forms.ScrollBarVisibility VScrollBar
        {
            get
            {
                return InnerControl.VScrollBar;
            }
            set
            {
                InnerControl.VScrollBar = value;
            }
        }

        [
            Category("Layout"),
            Description("The visibility of the horizontal scrollbar."),
            DefaultValue(ILOG.Views.Windows.Forms.ScrollBarVisibility.Visible),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public ILOG.Views.Windows.Forms.ScrollBarVisibility HScrollBar
        {
            get
            {
                return InnerControl.HScrollBar;
            }
            set
            {
                InnerControl.HScrollBar = value;
            }
        }

        /// <summary>
        /// Hidden from the designer and not marked for view state, so a value set here is not
        /// carried across requests by the view-state mechanism.
        /// </summary>
        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public int FirstVisibleRow
        {
            get
            {
                return InnerControl.FirstVisibleRow;
            }
            set
            {
                InnerControl.FirstVisibleRow = value;
            }
        }

        public void EnsureRowVisible(int rowIndex)
        {
            InnerControl.EnsureRowVisible(rowIndex);
        }

        /// <summary>
        /// Backed by the local field rather than the sheet, whose own tooltip flag stays off from
        /// the constructor on. Only RenderImageMap reads it.
        /// </summary>
        [
            Category("Behavior"),
            Description("Indicates whether tooltips should be displayed on activities."),
            DefaultValue(true),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public bool ShowTooltips
        {
            get
            {
                return _showToolTips;
            }
            set
            {
                _showToolTips = value;
            }
        }

        [
            Category("Behavior"),
            Description("Indicates whether tooltips should be displayed using activity bar styles."),
            DefaultValue(true),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public bool EnableStyleToolTips
        {
            get
            {
                return InnerControl.EnableStyleToolTips;
            }
            set
            {
                InnerControl.EnableStyleToolTips = value;
            }
        }

        /// <summary>
        /// Has no DefaultValue; ShouldSerializeActivityToolTip and ResetActivityToolTip below defer
        /// to the sheet's descriptor to decide persistence and reset.
        /// </summary>
        [
            Category("Behavior"),
            Description("The format of tooltip for activities."),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public string ActivityToolTip
        {
            get
            {
                return InnerControl.ActivityToolTip;
            }
            set
            {
                InnerControl.ActivityToolTip = value;
            }
        }

        bool ShouldSerializeActivityToolTip()
        {
            PropertyDescriptor descr = TypeDescriptor.GetProperties(InnerControl)["ActivityToolTip"];
            return descr.ShouldSerializeValue(InnerControl);
        }

        void ResetActivityToolTip()
        {
            PropertyDescriptor descr = TypeDescriptor.GetProperties(InnerControl)["ActivityToolTip"];
            descr.ResetValue(InnerControl);
        }

        /// <summary>
        /// Passes the point unchanged and returns the sheet's own nested HitTestInfo type.
        /// </summary>
        public ILOG.Views.Gantt.Windows.Forms.GanttSheet.HitTestInfo HitTest(Point point)
        {
            return InnerControl.HitTest(point);
        }

        #region ILOG.Views.Web.UI.Control implementation

        /// <summary>
        /// The control counts as interactive exactly when it is enabled, so a disabled sheet
        /// reports false to the base.
        /// </summary>
        override protected bool IsInteractive
        {
            get
            {
                return Enabled;
            }
        }

        /// <summary>
        /// Forwards the click's pixel coordinates to the sheet first, so whatever the sheet changes
        /// on that click is already in place when the base click processing runs. For example, a
        /// click at (120, 40) on the image reaches the sheet as Point(120, 40).
        /// </summary>
        override protected void OnClick(ImageClickEventArgs e)
        {
            InnerControl.OnImageClick(new Point(e.X, e.Y));
            base.OnClick(e);
        }

        #endregion

        #region Gantt specific event processing

        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public ITimeRange TimeBounds
        {
            get
            {
                return InnerControl.TimeBounds;
            }
            set
            {
                InnerControl.TimeBounds = value;
            }
        }

        /// <summary>
        /// Forwarded to the sheet. The default is 50, and a property grid re-reads all properties
        /// after this one changes.
        /// </summary>
        [
            Category("Behavior"),
            Description("The right and left margin for time scrolling."),
            DefaultValue(50),
            RefreshProperties(RefreshProperties.All),
            ILOG.Views.Internal.ViewStateProperty
        ]
        public int TimeMargin
        {
            get
            {
                return InnerControl.TimeMargin;
            }
            set
            {
                InnerControl.TimeMargin = value;
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Emits the image map only when web tooltips are on and a row controller with at least one
        /// row exists; otherwise it returns null, so no map is written. The null check comes before
        /// RowCount, so an unset controller is never dereferenced. For example, ShowTooltips true
        /// with a controller of 0 rows returns null.
        /// </summary>
        protected override string RenderImageMap(HtmlTextWriter writer)
        {
            if(ShowTooltips && RowController != null && RowController.RowCount != 0)
                return base.RenderImageMap(writer);
            return null;
        }

        #endregion

        /// <summary>
        /// Base filtering runs first, then each of the three collections is removed by key when its
        /// switch is off. The keys must match the property names exactly, and removing a key that
        /// is absent leaves the dictionary unchanged.
        /// </summary>
        protected override void FilterViewStateProperties(IDictionary properties)
        {
            base.FilterViewStateProperties(properties);

            if (!EnableBarStyleViewState)
                properties.Remove("ActivityBarStyles");
            if (!EnableDateIndicatorsViewState)
                properties.Remove("DateIndicators");
            if (!EnableTimeGridViewState)
                properties.Remove("TimeGrids");
        }

        /// <summary>
        /// Routes parsed markup children by type. For time grids and bar styles, if the sheet still
        /// reports the collection at its default, the collection is cleared before adding, so
        /// markup entries replace the defaults instead of being appended to them. Date indicators
        /// need no clearing because their default is empty. The as-casts cannot yield null because
        /// the is test has already passed, and any other object goes to the base handling.
        /// </summary>
        protected override void  AddParsedSubObject(object obj)
        {
            if (obj is TimeGrid)
            {
                if (!ShouldSerializeTimeGrids())
                    TimeGrids.Clear();
                TimeGrids.Add(obj as TimeGrid);
            }
            else if (obj is DateIndicator)
            {
                DateIndicators.Add(obj as DateIndicator);
            }
            else if (obj is ActivityBarStyle)
            {
                if (!ShouldSerializeActivityBarStyles())
                    ActivityBarStyles.Clear();
                ActivityBarStyles.Add(obj as ActivityBarStyle);
            }
            else
                base.AddParsedSubObject(obj);
        }

    }
}
