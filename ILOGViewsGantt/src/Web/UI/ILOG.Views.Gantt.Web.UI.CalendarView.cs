/*
 * Renders a Windows Forms calendar view as an image inside a web page. Nearly every property
 * forwards to a hidden inner Forms control, and those marked ViewStateProperty survive postbacks
 * through the base image control's view state. The ShouldSerialize and Reset helpers ask the inner
 * control's property descriptors, so designer persistence follows the inner defaults. On each
 * request, OnInit or LoadViewState ends the inner control's initialization. GenerateImageURL then
 * draws the image, and RenderImageMapAreas walks the laid-out activities to emit tooltip areas.
 * Image clicks are handed back to the inner control as points.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Collections;
using System.Windows.Forms;

using ILOG.Views;
using ILOG.Views.Gantt;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Gantt.Data.Design;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Web.UI;
using ILOG.Views.Internal;

namespace ILOG.Views.Gantt.Web.UI {
  /**
   * The class for the Calendar View control.
   * @see ILOG.Views.Gantt.Windows.Forms.CalendarView
   **/
  [DefaultProperty("GanttModel"),
   ToolboxData("<{0}:CalendarView runat=server></{0}:CalendarView>"),
   Designer("ILOG.Views.Gantt.Web.UI.Design.CalendarViewDesigner"),
   PersistChildren(false),
   ParseChildren(false),
   LicenseProvider(typeof(ILOGWinFormsLicenseProvider)),
   Description("Displays the activities in a calendar control.")
  ]
  public class CalendarView : ImageControl
  {
    /// <summary>
    /// Holds all calendar state and does all drawing; members other than the constructor and
    /// Dispose reach it through InnerControl so that its handle exists.
    /// </summary>
    private ILOG.Views.Gantt.Windows.Forms.CalendarView _innerControl;

    /// <summary>
    /// Read only by FilterViewStateProperties; this flag is a plain field and is not itself saved
    /// in view state.
    /// </summary>
    private bool _enableBarStyleViewState = true;

    /**
     * Creates a Calendar view instance.
     **/
    public CalendarView() : base()
    {
      _innerControl = new ILOG.Views.Gantt.Windows.Forms.CalendarView(false, false);
      // The license is checked against this web control type, with this instance as the licensed
      // object, rather than against the inner Forms type.
      _innerControl.ValidateLicense(typeof(CalendarView), this);
      _innerControl.UseCompatibleTextRendering = true;
      // No border is drawn by the inner control, so the rendered image contains no frame of its
      // own.
      _innerControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
      _innerControl.ShowEditingToolTips = false; // in any case the user should not be able to edit tooltips.
    }

    /// <summary>
    /// Gives access to the inner control, creating its handle on first use so that every forwarded
    /// getter and setter works on a created control.
    /// </summary>
    internal ILOG.Views.Gantt.Windows.Forms.CalendarView InnerControl
    {
      get 
      {
        if (!_innerControl.IsHandleCreated)
        {
          _innerControl.CreateControl();
        }
        return _innerControl; 
      }
    }

    /**
     * Disposes of the CalendarView control.
     **/
    public override void Dispose()
    {
      base.Dispose();
      // The base control is disposed first, then the inner control that this instance created and
      // owns.
      _innerControl.Dispose();
    }

    /**
     * The format of tooltips for activities.
     **/
    [Description("The format of tooltip for activities."),
    ViewStateProperty,
    Category("Behavior")]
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

    /// <summary>
    /// Found by the designer through the ShouldSerialize naming pattern; the value is persisted
    /// only when the inner control's own descriptor reports a non-default value.
    /// </summary>
    private bool ShouldSerializeActivityToolTip()
    {
      PropertyDescriptor desc = TypeDescriptor.GetProperties(InnerControl)["ActivityToolTip"];
      return desc.ShouldSerializeValue(InnerControl);
    }

    /// <summary>
    /// Found by the designer through the Reset naming pattern; it restores the inner control's
    /// default for the property.
    /// </summary>
    private void ResetActivityToolTip()
    {
      PropertyDescriptor desc = TypeDescriptor.GetProperties(InnerControl)["ActivityToolTip"];
      desc.ResetValue(InnerControl);
    }

    /**
     * Indicates whether tooltips should be displayed on activities.
     **/
    [Description("Indicates whether tooltips should be displayed on activities."),
    ViewStateProperty,
    Category("Behavior"),
    DefaultValue(true)]
    public bool ShowTooltips
    {
      get
      {
        return InnerControl.ShowTooltips;
      }
      set
      {
        InnerControl.ShowTooltips = value;
      }
    }

    /**
     * Indicates whether the bar styles are saved as view state properties.
     **/
    [Description("Whether the control automatically saves its bar styles for use in round-trips."),
    Category("Behavior"),
    DefaultValue(true)]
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

    /**
     * @see ILOG.Views.Windows.Forms.ScrollableControl.Width
     **/
    [ViewStateProperty]
    public override Unit Width
    {
      // The getter always reports pixels. The setter keeps only the numeric part of the unit,
      // truncated to an int, so 120.7px becomes 120. base.Width is then read back from the inner
      // control, keeping the two widths equal.
      get { return Unit.Pixel(InnerControl.Width); }
      set {
        InnerControl.Width = (int)value.Value;
        base.Width = InnerControl.Width;
      }
    }

    /**
     * @see ILOG.Views.Windows.Forms.ScrollableControl.Height
     **/
    [ViewStateProperty]
    public override Unit Height
    {
      // Same rule as Width: the numeric part is truncated, and the base height copies the inner
      // control's resulting height.
      get { return Unit.Pixel(InnerControl.Height); }
      set {
        InnerControl.Height = (int)value.Value;
        base.Height = InnerControl.Height;
      }
    }

    /// <exclude/>
    [Category("Colors")]
    public override Color BorderColor
    {
      // Kept on the base control, not forwarded; the override only places it in the Colors
      // category.
      get
      {
        return base.BorderColor;
      }
      set
      {
        base.BorderColor = value;
      }
    }

    /**
     * The font used to draw the text of the CalendarView.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.Font
     **/
    [Description("The font used to draw text."),
    Category("Appearance"),
    AmbientValue(null),
    ViewStateProperty]
    public Font TextFont
    {
      // Maps to the inner control's Font, because the web Font property below is a FontInfo and
      // cannot carry a drawing Font.
      get
      {
        return InnerControl.Font;
      }
      set
      {
        InnerControl.Font = value;
      }
    }

    /// <summary>
    /// Checks the inner control's Font descriptor, since TextFont has no descriptor of its own on
    /// the inner control.
    /// </summary>
    private bool ShouldSerializeTextFont()
    {
      PropertyDescriptor desc = TypeDescriptor.GetProperties(InnerControl)["Font"];
      return desc.ShouldSerializeValue(InnerControl);
    }

    /**
     * @see ILOG.Views.Windows.Forms.ScrollableControl.Font
     **/
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override FontInfo Font
    {
      // Hidden from the property grid and from serialization, so TextFont is the only font setting
      // exposed.
      get { return base.Font; }
    }

    /**
     * The background color of this control. By default, its value is {@link System.Drawing.SystemColors SystemColors}.Window.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.BackColor
    **/
    [DefaultValue(typeof(Color), "Window"),
    Category("Colors"),
    ViewStateProperty]
    public override Color BackColor
    {
      // The DefaultValue attribute states Window; the actual value lives in the inner control.
      get
      {
        return InnerControl.BackColor;
      }
      set
      {
        InnerControl.BackColor = value;
      }
    }

    /**
     * The foreground color of this control. By default, its value is {@link System.Drawing.SystemColors SystemColors}.WindowText. 
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.ForeColor
      **/
    [DefaultValue(typeof(Color), "WindowText"),
    Category("Colors"),
    ViewStateProperty]
    public override Color ForeColor
    {
      get { return InnerControl.ForeColor; }
      set { InnerControl.ForeColor = value; }
    }

    /**
     * The color of the non-row area of the calendar.
     **/
    [DefaultValue(typeof(Color), "AppWorkspace"),
    Category("Colors"),
    ViewStateProperty,
    Description("The color of the non-row area of the calendar.")]
    public virtual Color BackgroundColor
    {
      // Fills the area outside the calendar rows, as described by its attribute.
      get
      {
        return InnerControl.BackgroundColor;
      }
      set
      {
        InnerControl.BackgroundColor = value;
      }
    }

    /**
     * The alternate background color. No alternate background color by default.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.AlternatingBackColor
      **/
    [Description("The alternating background color."),
    Category("Colors"),
    AmbientValue(typeof(Color), ""),
    ViewStateProperty]
    public Color AlternatingBackColor
    {
      // Forwarded to the inner control; whether it is persisted is decided by
      // ShouldSerializeAlternatingBackColor rather than by a DefaultValue.
      get { return InnerControl.AlternatingBackColor; }
      set { InnerControl.AlternatingBackColor = value; }
    }

    private bool ShouldSerializeAlternatingBackColor()
    {
      PropertyDescriptor desc = TypeDescriptor.GetProperties(InnerControl)["AlternatingBackColor"];
      return desc.ShouldSerializeValue(InnerControl);
    }

    /**
     * The background color of column headers.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.HeaderBackColor
      **/
    [DefaultValue(typeof(Color), "Control"),
    Category("Colors"),
    Description("The background color of column headers."),
    ViewStateProperty]
    public Color HeaderBackColor
    {
      get { return InnerControl.HeaderBackColor; }
      set { InnerControl.HeaderBackColor = value; }
    }

    /**
     * The foreground color of row and column headers.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.HeaderForeColor
     **/
    [DefaultValue(typeof(Color), "ControlText"),
    Category("Colors"),
    Description("The foreground color of row and column headers."),
    ViewStateProperty]
    public Color HeaderForeColor
    {
      get { return InnerControl.HeaderForeColor; }
      set { InnerControl.HeaderForeColor = value; }
    }

    /**
     * The color of grid lines.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.DayGridLineColor
      **/
    [Description("The color of grid lines."),
    Category("Colors"),
    DefaultValue(typeof(Color), "Control"),
    ViewStateProperty]
    public Color DayGridLineColor
    {
      get { return InnerControl.DayGridLineColor; }
      set { InnerControl.DayGridLineColor = value; }
    }

    /**
     * The color of grid lines.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.WeekGridLineColor
      **/
    [Description("The color of grid lines."),
    Category("Colors"),
    DefaultValue(typeof(Color), "Control"),
    ViewStateProperty]
    public Color WeekGridLineColor
    {
      get { return InnerControl.WeekGridLineColor; }
      set { InnerControl.WeekGridLineColor = value; }
    }

    /**
     * The collection of styles for activities. 
     **/
    [Description("The collection of styles for activities."),
    Category("Appearance"),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    PersistenceMode(PersistenceMode.InnerProperty),
    ViewStateProperty(typeof(ILOG.Views.Internal.HtmlTextCollectionConverter), typeof(string)),
    MergableProperty(false)]
    public CalendarViewBarStyleCollection BarStyles
    {
      // Read-only and returns the inner control's own collection, so styles added from markup or
      // code go directly into the inner control. In view state the collection is converted to a
      // string with HtmlTextCollectionConverter.
      get
      {
        return InnerControl.BarStyles;
      }
    }

    /// <summary>
    /// Internal because AddParsedSubObject uses it to tell whether the collection still holds the
    /// inner control's defaults.
    /// </summary>
    internal bool ShouldSerializeBarStyles()
    {
      PropertyDescriptor desc = TypeDescriptor.GetProperties(InnerControl)["BarStyles"];
      return desc.ShouldSerializeValue(InnerControl);
    }

    /// <summary>
    /// Restores the inner control's default bar style collection through its property descriptor.
    /// </summary>
    internal void ResetBarStyles()
    {
      PropertyDescriptor desc = TypeDescriptor.GetProperties(InnerControl)["BarStyles"];
      desc.ResetValue(InnerControl);
    }

    /**
     * The format of date in cell headers.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.CellHeaderDateFormat
      **/
    [DefaultValue("%d"),
    Category("Appearance"),
    Description("The format of date in cell headers."),
    ViewStateProperty]
    public string CellHeaderDateFormat
    {
      get { return InnerControl.CellHeaderDateFormat; }
      set { InnerControl.CellHeaderDateFormat = value; }
    }

    /**
     * The style for drawing horizontal grid lines.
     **/
    [DefaultValue(GridLineStyle.Dot),
    Category("Appearance"),
    Description("The style of grid lines."),
    ViewStateProperty]
    public GridLineStyle DayGridLineStyle
    {
      get { return InnerControl.DayGridLineStyle; }
      set { InnerControl.DayGridLineStyle = value; }
    }

    /**
     * The style of horizontal grid lines that separates two weeks.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.WeekGridLineStyle
      **/
    [Description("The style of horizontal grid lines that separates two weeks."),
    Category("Appearance"),
    DefaultValue(GridLineStyle.Dot),
    ViewStateProperty]
    public GridLineStyle WeekGridLineStyle
    {
      get { return InnerControl.WeekGridLineStyle; }
      set { InnerControl.WeekGridLineStyle = value; }
    }

    /**
     * The font used for column headers.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.HeaderFont
      **/
    [Description("The font used for column headers."),
    Category("Appearance"),
    AmbientValue(null),
    ViewStateProperty]
    public Font HeaderFont
    {
      get { return InnerControl.HeaderFont; }
      set { InnerControl.HeaderFont = value; }
    }

    private bool ShouldSerializeHeaderFont()
    {
      PropertyDescriptor desc = TypeDescriptor.GetProperties(InnerControl)["HeaderFont"];
      return desc.ShouldSerializeValue(InnerControl);
    }

    /**
     * The flag mode for the header.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.FlatStyle
      **/
    [DefaultValue(ILOG.Views.Web.UI.FlatStyle.Document),
    Category("Appearance"),
    Description("The drawing mode for headers."),
    ViewStateProperty]
    public ILOG.Views.Web.UI.FlatStyle FlatStyle
    {
      // Both directions cast by underlying numeric value, so each web FlatStyle member must have
      // the same value as its Forms counterpart.
      get { return (ILOG.Views.Web.UI.FlatStyle)InnerControl.FlatStyle; }
      set
      { 
        InnerControl.FlatStyle = (System.Windows.Forms.FlatStyle)value; 
      }
    }

    /**
     * The back color of cell headers.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.CellHeaderColor
      **/
    [Description("The back color of cell headers."),
    Category("Colors"),
    DefaultValue(typeof(Color), "Control"),
    ViewStateProperty]
    public Color CellHeaderColor
    {
      get { return InnerControl.CellHeaderColor; }
      set { InnerControl.CellHeaderColor = value; }
    }

    /**
     * The scrolling offset.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.HorizontalOffset
     **/
    [Browsable(false), 
    DefaultValue(0),
    ViewStateProperty]
    public int HorizontalOffset
    {
      // Hidden from the property grid, but saved in view state so the scroll position survives
      // postbacks.
      get { return InnerControl.HorizontalOffset; }
      set { InnerControl.HorizontalOffset = value; }
    }

    /**
     * Indicates whether the column width is automatically adjusted so all the columns are visible.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.AutoFit
     **/
    [Description("Indicates if the column width is automatically adjusted so that all columns are visible."),
    Category("Layout"),
    DefaultValue(false),
    ViewStateProperty]
    public bool AutoFit
    {
      get { return InnerControl.AutoFit; }
      set { InnerControl.AutoFit = value; }
    }

    /**
     * The gantt data model.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.GanttModel
     **/
    [Bindable(true), 
    Category("Data"),
    AmbientValue(null),
    Description("The Gantt data model that contains the data to display in the calendar."),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IGanttModel GanttModel
    {
      get
      {
        // Has no ViewStateProperty and is hidden from designer serialization, so the model is not
        // restored on postback and has to be supplied again on each request.
        return InnerControl.GanttModel;
      }
      set
      {
        InnerControl.GanttModel = value; 
      }
    }

    /**
     * The date of the first day of the first week of the calendar.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.FirstVisibleDate
     **/
    [Description("The first visible date."),
    Category("Appearance"),
    ViewStateProperty]
    public DateTime FirstVisibleDate
    {
      // Has no DefaultValue, so the designer always treats it as set; it is saved in view state
      // like the other layout properties.
      get
      {
        return InnerControl.FirstVisibleDate;
      }
      set
      {
        InnerControl.FirstVisibleDate = value; 
      }
    }

    /**
     * Indicates whether the weekend should be displayed in one single column.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.CompactWeekEnd
     **/
    [Description("Indicates whether the weekend is displayed in one single column."),
    Category("Layout"),
    DefaultValue(false),
    ViewStateProperty]
    public bool CompactWeekEnd
    {
      get { return InnerControl.CompactWeekEnd; }
      set { InnerControl.CompactWeekEnd = value; }
    }

    /**
     * The height of the rows.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.RowHeight
     **/
    [Description("The height of the rows."),
    Category("Layout"),
    ViewStateProperty]
    public int RowHeight
    {
      // Has no DefaultValue attribute; persistence and reset go through ShouldSerializeRowHeight
      // and ResetRowHeight, which ask the inner control.
      get { return InnerControl.RowHeight; }
      set { InnerControl.RowHeight = value; }
    }

    /// <summary>
    /// Restores the inner control's default row height.
    /// </summary>
    private void ResetRowHeight()
    {
      PropertyDescriptor desc = TypeDescriptor.GetProperties(InnerControl)["RowHeight"];
      desc.ResetValue(InnerControl);
    }

    /// <summary>
    /// Persists the row height only when the inner control reports a non-default value.
    /// </summary>
    private bool ShouldSerializeRowHeight()
    {
      PropertyDescriptor desc = TypeDescriptor.GetProperties(InnerControl)["RowHeight"];
      return desc.ShouldSerializeValue(InnerControl);
    }

    /**
     * The width of columns.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.ColumnWidth
     **/
    [Description("The width of columns."),
    Category("Layout"),
    DefaultValue(100),
    ViewStateProperty]
    public int ColumnWidth
    {
      get { return InnerControl.ColumnWidth; }
      set { InnerControl.ColumnWidth = value; }
    }

    /**
     * Indicates whether we sort in ascending order or not.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.AscendingSort
     **/
    [Description("Indicates whether the sorting of activities in a day is done in ascending or descending order."),
    Category("Appearance"),
    DefaultValue(true),
    ViewStateProperty]
    public bool AscendingSort
    {
      get { return InnerControl.AscendingSort; }
      set { InnerControl.AscendingSort = value; }
    }

    /**
     * The sort by attribute.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.SortBy
     **/
    [Description("The name of an activity property used to sort the activities displayed in a day."),
    Category("Appearance"),
    DefaultValue(""),
    ViewStateProperty]
    public string SortBy
    {
      // An empty string is the declared default.
      get { return InnerControl.SortBy; }
      set { InnerControl.SortBy = value; }
    }

    /**
     * The resource.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.Resource
     **/
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IResource Resource
    {
      // Hidden and not in view state, so like GanttModel it has to be assigned again after each
      // postback.
      get
      {
        return InnerControl.Resource;
      }
      set
      {
        InnerControl.Resource = value;
      }
    }

    /**
     * Indicates whether the layout of activities should be compacted so that more
     * activities are visible.
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.CompactLayout
     **/
    [Description("Indicates if the layout of activities attempt to compact the activities so that more activities are visible."),
    Category("Appearance"),
    DefaultValue(false),
    ViewStateProperty]
    public bool CompactLayout
    {
      get { return InnerControl.CompactLayout; }
      set { InnerControl.CompactLayout = value; }
    }

    /**
     * Tests whether the control contains the specified point in the control's client coordinates.
     * @param point the point to test 
     * @return a <code>HitTestInfo</code> indicating what is at the location of the specified point
     * @see ILOG.Views.Gantt.Windows.Forms.CalendarView.HitTest
     **/
    public ILOG.Views.Gantt.Windows.Forms.CalendarView.HitTestInfo HitTest(Point point)
    {
      // The point is tested directly by the inner control. The result is the inner control's
      // HitTestInfo type, not a web type.
      return InnerControl.HitTest(point);
    }

    /// <include file='xmldoc.xml' path='doc/member[@name="P:ILOG.Views.Web.UI.ImageControl.IsInteractive"]/*' />
    protected override bool IsInteractive
    {
      get
      {
        // Clicks on the image are treated as interactive only while the control is Enabled.
        return this.Enabled;
      }
    }

    /// <exclude/>
    protected override void OnClick(ImageClickEventArgs e)
    {
      // The click position is forwarded to the inner control before base processing runs.
      InnerControl.OnImageClick(new Point(e.X, e.Y));
      base.OnClick(e);
    }

    /// <include file='xmldoc.xml' path='doc/member[@name="M:ILOG.Views.Gantt.Web.UI.DvtmControl.OnInit(System.EventArgs)"]/*' />
    protected override void OnInit(EventArgs e)
    {
      // On a first request, or when view state is disabled, no LoadViewState follows, so
      // initialization ends here. On a postback with view state, LoadViewState ends it after the
      // saved properties have been applied.
      if (!EnableViewState || Page == null || !Page.IsPostBack)
      {
        InnerControl.EndInit();
      }

      base.OnInit(e);
    }

    /// <exclude/>
    protected override void LoadViewState(object savedState)
    {
      base.LoadViewState(savedState);
      // The IsInitializing check keeps EndInit from running a second time when the inner control
      // is no longer initializing.
      if (InnerControl.IsInitializing())
      {
        InnerControl.EndInit();
      }
    }

    /// <exclude/>
    protected override void GenerateImageURL()
    {
      // A rendering failure does not stop the page: the exception is drawn into an error image,
      // and base.GenerateImageURL publishes whichever image was produced.
      try
      {
        Image = InnerControl.ToImage();
      }
      catch (Exception exc)
      {
        Image = CreateErrorImage(exc);
      }
      base.GenerateImageURL();
    }

    /// <summary>
    /// Carries the control, writer and href into the per-activity callback, whose signature
    /// supplies only activity data and rectangles.
    /// </summary>
    class RenderImageMapAreasHandler
    {
      CalendarView _control;
      HtmlTextWriter _writer;
      string _href;
      Rectangle _drawingRect;

      public RenderImageMapAreasHandler(CalendarView control,
                                        HtmlTextWriter writer, string href)
      {
        _control = control;
        _writer = writer;
        _href = href;
        // The cells rectangle is captured once, when the handler is built for one image map
        // rendering.
        _drawingRect = _control.InnerControl.CellsRectangle;
      }

      /// <summary>
      /// Emits one map area for each activity piece the inner control reports, but only when the
      /// activity has a non-empty tooltip.
      /// </summary>
      public bool IterateActivity(ILOG.Views.Gantt.Windows.Forms.CalendarView.ActivityData ad,
                                  Rectangle cellRect, Rectangle activityRect,
                                  bool drawingStart, bool drawingEnd)
      {
        string toolTip = _control.InnerControl.GetActivityToolTip(ad.activity);
        if (toolTip != null && toolTip.Length > 0)
        {
          // The area is clipped to its day cell and then to the cells rectangle. For example, an
          // activity spanning x 0 to 300 in a cell spanning 100 to 200 yields an area from 100 to
          // 200.
          activityRect.Intersect(cellRect);
          activityRect.Intersect(_drawingRect);
          _control.AddToolTipMapArea(_writer, activityRect, toolTip, _href);
        }
        return true;
      }
    };

    /// <include file='xmldoc.xml' path='doc/member[@name="M:ILOG.Views.Web.UI.ImageControl.RenderImageMap(System.Web.UI.HtmlTextWriter)"]/*' />
    protected override string RenderImageMap(HtmlTextWriter writer)
    {
      // No map is written when tooltips are off or there is no model; null is returned instead of
      // the base map.
      if(ShowTooltips && GanttModel != null)
	return base.RenderImageMap(writer);
      else
	return null;
    }

    /// <include file='xmldoc.xml' path='doc/member[@name="M:ILOG.Views.Web.UI.ImageControl.RenderImageMapAreas(System.Web.UI.HtmlTextWriter)"]/*' />
    protected override void RenderImageMapAreas(HtmlTextWriter writer)
    {
      // A null href is passed, so the areas carry tooltip text without a link target supplied
      // here.
      RenderImageMapAreasHandler handler = 
        new RenderImageMapAreasHandler(this, writer, null);
      // The inner control drives the walk, calling the handler for each activity piece it has laid
      // out.
      InnerControl.IterateActivities(
        new ILOG.Views.Gantt.Windows.Forms.CalendarView.IterateActivityCallback(handler.IterateActivity));
    }

    /// <exclude/>
    protected override void FilterViewStateProperties(IDictionary properties)
    {
      // Base filtering runs first; then the BarStyles entry, keyed by the property name, is
      // dropped when bar style view state is turned off.
      base.FilterViewStateProperties(properties);
      if(!EnableBarStyleViewState)
        properties.Remove("BarStyles");
    }

    /// <exclude/>
    protected override void AddParsedSubObject(object obj)
    {
      // A bar style parsed from markup goes into BarStyles. While the collection still equals the
      // inner default, it is cleared first, so markup replaces the defaults instead of adding to
      // them. For example, three default styles and two markup styles end up as the two markup
      // styles.
      if(obj is CalendarViewBarStyle)
      {
        if(! ShouldSerializeBarStyles())
          BarStyles.Clear();
        BarStyles.Add(obj as CalendarViewBarStyle);
      }
      else
        base.AddParsedSubObject(obj);
    }
  }
}
