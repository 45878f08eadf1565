/*
 * Exposes a Windows Forms Gantt chart as an ASP.NET image control. It holds a Windows Forms
 * ScrollGanttSheet as an inner control, and nearly every property, method and interface member is
 * forwarded to it. The constructor subscribes to the inner control's change events and calls
 * BeginInit. The matching EndInit happens either in OnInit, when there is no view state to
 * restore, or in LoadViewState, after the saved properties are applied. While the inner control is
 * initializing, the relayed time events are not raised. Each request draws the chart with ToImage
 * in GenerateImageURL. RenderImageMap adds activity tooltips, and FilterViewStateProperties and
 * AddParsedSubObject decide which collections are saved in view state or filled from page markup.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ILOG.Views;
using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Gantt.Windows.Forms.Design;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Web.UI;
using ILOG.Views.Gantt.Web.UI.Design;
using ILOG.Views.Internal;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Web.UI;

namespace ILOG.Views.Gantt.Web.UI {
  /// <summary>
  /// An ASP.NET control that combines a GanttSheet, a TimeScale, and a vertical scrollbar to display activities along a time scale.
  /// </summary>
  ///	<remarks>
  ///  <para>The ScrollGanttSheet is an ASP.NET web control that offers a container to display activities and rows along a time scale.
  /// <seealso cref="T:ILOG.Views.Gantt.Data.IGanttModel"/> and <seealso cref="T:ILOG.Views.Gantt.Data.IRow"/> define how activities and rows of the Gantt chart are stored. Please refer to the <see cref="T:ILOG.Views.Gantt.Windows.Forms.ScrollGanttSheet"/> class for more information.</para>
  ///  <para>To create a Gantt application for the Web, the simplest way is to use the ScrollGanttSheet control.</para>
  ///  <para>The ScrollGanttSheet control automatically renders an image map that matches the activities displayed, supporting dynamic tooltips.</para>
  ///  <para>The <b>ScrollGanttSheet</b> uses the standard <see cref="T:ILOG.Graphics.ImageExport2D"/> provider mechanism to export its painting code to various image formats.
  /// You can use the <see cref="P:ILOG.Views.Web.UI.ImageControl.ImageExportProvider"/> to specify the provider that will be used by the control 
  /// <seealso cref="M:ILOG.Views.Web.UI.ImageControl.GetImageExportProvider"/> to specify another way to provide the export2D to render the image.</para>
  /// </remarks>
  [DefaultProperty("RowController")]
  [Designer("ILOG.Views.Gantt.Web.UI.Design.ScrollGanttSheetDesigner")]
  [LicenseProviderAttribute(typeof(ILOGWinFormsLicenseProvider))]
  public abstract class ScrollGanttSheet : ImageControl, ITimeScrollable, ITimeLine 
  {
    /// <summary>
    /// Takes ownership of the given Windows Forms sheet: it checks the license against this web
    /// type, sets the sheet up for image rendering, subscribes seven relay handlers, and leaves the
    /// sheet in its initializing state. Dispose removes these handlers and disposes the sheet, so
    /// the sheet passed in should not be shared.
    /// </summary>
    internal ScrollGanttSheet(ILOG.Views.Gantt.Windows.Forms.ScrollGanttSheet sheet)
    {
      // don't craete the inner control yet, because some properties need to set
      // DefaultValues first.
      sheet.ValidateLicense(typeof(ScrollGanttSheet), this);

      // The field is used here and in Dispose instead of the InnerControl property, because
      // reading the property would call CreateControl.
      _innerControl = sheet;

      // always enable compatible text rendering
      _innerControl.UseCompatibleTextRendering = true;

      // disable internal activity tooltip handling. We use the image map to add them (Bug #9245).
      _innerControl.ShowTooltips = false;
      // The gantt sheet's editing tooltips are turned off as well. Activity tooltips on the web
      // depend only on the ShowTooltips flag of this control, which is stored in _showToolTips and
      // not on the inner control.
      _innerControl.GanttSheet.ShowEditingToolTips = false;

      // The exported image then carries no Windows Forms border.
      _innerControl.BorderStyle = System.Windows.Forms.BorderStyle.None;

      // Each relay handler raises the matching event of this control with this control as sender.
      // Dispose unsubscribes with new delegate instances, which works because delegate removal
      // matches on target and method.
      _innerControl.TimeLineChanging +=
	new TimeLineChangeEventHandler(TimeLineIsChanging);

      _innerControl.TimeLineChanged +=
	new TimeLineChangeEventHandler(TimeLineHasChanged);

      _innerControl.VisibleWidthChanged +=
	new EventHandler(VisibleWidthHasChanged);

      _innerControl.VisibleDurationChanged +=
	new EventHandler(VisibleDurationHasChanged);

      _innerControl.TimeScaleRowsChanged +=
	new EventHandler(TimeScaleRowsHasChanged);

      _innerControl.AdjustTimeScaleRows +=
        new EventHandler(TimeScaleRowsAdjusted);

      _innerControl.GanttSheet.GridsChanged +=
	new EventHandler(GridsHasChanged);

      // Property values set during markup parsing and view state loading are applied while the
      // sheet is initializing. OnInit or LoadViewState ends this phase, and until then
      // TimeLineIsChanging, TimeLineHasChanged, VisibleWidthHasChanged and
      // VisibleDurationHasChanged raise nothing.
      _innerControl.BeginInit();
    }

    /// <summary>
    /// Creates the inner control's handle on first use and returns the control. Apart from the
    /// constructor and Dispose, members go through this property, so the first property access or
    /// rendering call is the point where the Windows Forms control is created.
    /// </summary>
    internal ILOG.Views.Gantt.Windows.Forms.ScrollGanttSheet InnerControl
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

    /// <summary>
    /// In design mode, detaches each time grid that has a site from its design container, so grids
    /// stay part of the TimeGrids collection and do not appear as separate components. Unlike
    /// TimeScaleRowsHasChanged, no event of this control is raised here.
    /// </summary>
    private void GridsHasChanged(object sender, EventArgs e)
    {
      if (Site != null && Site.DesignMode) {
            TimeGridCollection coll = TimeGrids;
            foreach (TimeGrid grid in coll) {
                if (grid.Site != null) {
                      grid.Site.Container.Remove(grid);
                    }
            }
        }
    }

    /// <summary>
    /// Unsubscribes every handler added in the constructor before disposal. This control's base is
    /// disposed first, then the inner control it owns.
    /// </summary>
    public override void Dispose()
    {
      _innerControl.TimeLineChanging -=
	new TimeLineChangeEventHandler(TimeLineIsChanging);

      _innerControl.TimeLineChanged -=
	new TimeLineChangeEventHandler(TimeLineHasChanged);

      _innerControl.VisibleWidthChanged -=
	new EventHandler(VisibleWidthHasChanged);

      _innerControl.VisibleDurationChanged -=
	new EventHandler(VisibleDurationHasChanged);

      _innerControl.TimeScaleRowsChanged -=
	new EventHandler(TimeScaleRowsHasChanged);

      _innerControl.AdjustTimeScaleRows -=
        new EventHandler(TimeScaleRowsAdjusted);

      _innerControl.GanttSheet.GridsChanged -=
	new EventHandler(GridsHasChanged);

      base.Dispose();
      _innerControl.Dispose();
    }

    /// <summary>
    /// Relays the event only after initialization has ended and only when subscribers exist. The
    /// event args are passed through unchanged, but the sender becomes this control.
    /// </summary>
    private void TimeLineIsChanging(object sender, TimeLineChangeEventArgs e)
    {
      if (!InnerControl.IsInitializing && TimeLineChanging != null)
	{
	  TimeLineChanging(this, e);
	}
    }

    /// <summary>
    /// Same rule as TimeLineIsChanging: no relay while the inner control is initializing.
    /// </summary>
    private void TimeLineHasChanged(object sender, TimeLineChangeEventArgs e)
    {
      if (!InnerControl.IsInitializing && TimeLineChanged != null)
	{
	  TimeLineChanged(this, e);
	}
    }

    [Category("Time")]
    [Description("Occurs when the visible time duration has changed.")]
    public event EventHandler VisibleDurationChanged;

    /// <summary>
    /// Suppressed during initialization like the time line events, so values restored from view
    /// state do not raise VisibleDurationChanged.
    /// </summary>
    private void VisibleDurationHasChanged(object sender, EventArgs e)
    {
      if (!InnerControl.IsInitializing && VisibleDurationChanged != null)
	{
	  VisibleDurationChanged(this, e);
	}
    }

    [Category("Time")]
    [Description("Occurs when the time line is changing.")]
    public event TimeLineChangeEventHandler TimeLineChanging;

    [Category("Time")]
    [Description("Occurs when the time line has changed.")]
    public event TimeLineChangeEventHandler TimeLineChanged;

    [Category("Time")]
    [Description("Occurs when the visible width has changed.")]
    public event EventHandler VisibleWidthChanged;
    [Category("TimeScale")]
    [Description("Occurs when the rows of the time scale have changed.")]
    public event EventHandler TimeScaleRowsChanged;
    [Category("TimeScale")]
    [Description("Occurs when the rows of the time scale must be recomputed.")]
    public event EventHandler AdjustTimeScaleRows;

    /// <summary>
    /// Suppressed during initialization like the other time events.
    /// </summary>
    private void VisibleWidthHasChanged(object sender, EventArgs e)
    {
      if (!InnerControl.IsInitializing && VisibleWidthChanged != null)
	{
	  VisibleWidthChanged(this, e);
	}
    }

    /// <summary>
    /// Unlike the time events, this one is relayed even while the inner control is still
    /// initializing, because there is no IsInitializing check.
    /// </summary>
    private void TimeScaleRowsHasChanged(object sender, EventArgs e)
    {
      // if we're in design mode, make sure the row doesn't belong to any container
      if (Site != null && Site.DesignMode)
	{
            TimeScaleRowCollection coll = TimeScaleRows;
            foreach (TimeScaleRow row in coll)
	    {
		if (row.Site != null)
		{
		    row.Site.Container.Remove(row);
		}
	    }

	}
      if (TimeScaleRowsChanged != null)
      {
        TimeScaleRowsChanged(this, e);
      }
    }

    /// <summary>
    /// Relayed with no design-mode cleanup and no initialization check.
    /// </summary>
    private void TimeScaleRowsAdjusted(object sender, EventArgs e)
    {
      if (AdjustTimeScaleRows != null)
      {
        AdjustTimeScaleRows(this, e);
      }
    }

    // Behavior
    [Category("Behavior")]
    [Description("Whether the control automatically saves its time scale rows for use in round-trips.")]
    [DefaultValue(true)]
    public bool EnableTimeScaleRowViewState
    {
      // Read only by FilterViewStateProperties. When false, the TimeScaleRows entry is dropped
      // from the properties saved in view state. The same applies to the three Enable flags below
      // and their collections.
      get { 
        return _enableTimeScaleRowViewState;
      }
      set
      {
        _enableTimeScaleRowViewState = value;
      }
    }
    
    [Category("Behavior")]
    [Description("Whether the control automatically saves its bar styles for use in round-trips.")]
    [DefaultValue(true)]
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
    
    [Category("Behavior")]
    [Description("Whether the control automatically saves its time grids for use in round-trips.")]
    [DefaultValue(true)]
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

    [Category("Behavior")]
    [Description("Whether the control automatically saves its date indicators for use in round-trips.")]
    [DefaultValue(true)]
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

    #region ImageControl

    /// <summary>
    /// Overridden only to put BorderColor in the Colors category; the value is still stored by the
    /// base control.
    /// </summary>
    [Category("Colors")]
      public override System.Drawing.Color BorderColor
      {
          get
          {
              return base.BorderColor;
          }
          set
          {
              base.BorderColor = value;
          }
      }

    #endregion

    #region Control

    /// <summary>
    /// The getter reports the inner control's width in pixels. The setter takes value.Value as
    /// pixels whatever the unit type and truncates it: 120.7px becomes 120. base.Width is then set
    /// from that int, so both sizes stay equal.
    /// </summary>
    [ViewStateProperty]
    public override Unit Width
    {
      get { return Unit.Pixel(InnerControl.Width); }
      set 
      { 
	InnerControl.Width = (int)value.Value;
	base.Width = (Unit)InnerControl.Width; 
      }
    }
    /// <summary>
    /// Same conversion as Width: the pixel count is truncated to an int, stored on the inner
    /// control, then copied back to base.Height.
    /// </summary>
    [ViewStateProperty]
    public override Unit Height
    {
      get { return Unit.Pixel(InnerControl.Height); }
      set 
      { 
	InnerControl.Height = (int)value.Value;
	base.Height = (Unit)InnerControl.Height; 
      }
    }

    /// <summary>
    /// Exposes the inner control's System.Drawing font. The web-style Font property below is
    /// hidden, so this is the font that reaches the rendered image.
    /// </summary>
    [Category("Appearance")]
    [AmbientValue(null)]
    [ViewStateProperty]
    [Description("The font used to draw text.")]
    public Font TextFont
    {
      get { return InnerControl.Font; }
      set { InnerControl.Font = value; }
    }

    /// <summary>
    /// Asks the inner control's own Font property descriptor whether its value differs from the
    /// default, so the designer persists TextFont exactly when the inner control would persist
    /// Font. The other ShouldSerialize methods in this class follow the same pattern with their own
    /// property names.
    /// </summary>
    private bool ShouldSerializeTextFont()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["Font"];
      return prop.ShouldSerializeValue(InnerControl);
    }

    /// <summary>
    /// Hidden from the property grid and from designer serialization, because the base FontInfo is
    /// not forwarded to the inner control.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override FontInfo Font
    {
      get { return base.Font; }
    }

    #endregion
    #region IScrollGanttSheet Members

    [Category("Data")]
    [AmbientValue(null)]
    [Description("The time controller for the chart.")]
    [Bindable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [RefreshProperties(RefreshProperties.All)]
    public ITimeLine TimeLine
    {
      get { return InnerControl.TimeLine; }
      // Only in design mode, the TimeControl cycle check runs with this control and the new time
      // line before assigning it. At run time the value is assigned directly.
      set
      {
	if (Site != null && Site.DesignMode)
	  {
	    ILOG.Views.Gantt.Windows.Forms.TimeControl.CheckForTimeLineCycles(this, value);
	  }
	InnerControl.TimeLine = value;
      }
    }

    /// <summary>
    /// Hidden from the designer, and it carries no ViewStateProperty attribute, so it is not
    /// restored across round trips. FirstVisibleTime and VisibleDuration are.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DateTimeInterval VisibleTimeInterval
    {

      get
      {
	return InnerControl.VisibleTimeInterval;
      }
      set
      {
	InnerControl.VisibleTimeInterval = value;
      }
    }

    [Category("Time")]
    [Description("The last visible time for the control.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [RefreshProperties(RefreshProperties.All)]
    public DateTime LastVisibleTime
    {
      get 
      {
	return InnerControl.LastVisibleTime;
      }
      set 
      {
	InnerControl.LastVisibleTime = value;
      }
    }

    /// <summary>
    /// Read-only; the model is owned by the inner control and reached through it.
    /// </summary>
    [Browsable(false)]
    public IGanttModel GanttModel
    {
      get
      {
        return InnerControl.GanttModel;
      }
    }

    [AmbientValue(null)]
    [Category("Data")]
    [Description("The row controller for the sheet.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Bindable(true)]
    public IGanttRowController RowController
    {
      get { return InnerControl.RowController; }
      set { InnerControl.RowController = value; }
    }

    [Category("Appearance")]
    [ViewStateProperty]
    [Description("Indicates whether the grid should be automatically adjusted with the time scale.")]
    [DefaultValue(true)]
    public bool AutoGrid
    {
      get { return InnerControl.AutoGrid; }
      set { InnerControl.AutoGrid = value; }
    }

    [Category("Appearance")]
    [AmbientValue(null)]
    [ViewStateProperty]
    [Description("The font used for the time scale.")]
    public Font TimeScaleFont
    {
      get { return InnerControl.TimeScaleFont; }
      set { InnerControl.TimeScaleFont = value; }
    }

    private bool ShouldSerializeTimeScaleFont()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["TimeScaleFont"];
      return prop.ShouldSerializeValue(InnerControl);
    }

    #endregion

    #region IGanttSheet Members

    /// <summary>
    /// Overrides the WebControl color so the value lives on the inner control. The chart image is
    /// painted with it, not the HTML style of this control.
    /// </summary>
    [Category("Colors")]
    [ViewStateProperty]
    [DefaultValue(typeof(Color), "Window")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The background color.")]
    public override Color BackColor
    {
      get { return InnerControl.BackColor; }
      set { InnerControl.BackColor = value; }
    }

    [Category("Colors")]
    [ViewStateProperty]
    [AmbientValue(typeof(Color), "")]
    [Description("The alternating background color.")]
    public Color AlternatingBackColor
    {
      get { return InnerControl.AlternatingBackColor; }
      set { InnerControl.AlternatingBackColor = value; }
    }

    /// <summary>
    /// AlternatingBackColor uses an ambient empty color instead of a DefaultValue, so whether to
    /// persist it is decided by the inner control's descriptor.
    /// </summary>
    private bool ShouldSerializeAlternatingBackColor()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["AlternatingBackColor"];
      return prop.ShouldSerializeValue(InnerControl);
    }

    [Category("Colors")]
    [ViewStateProperty]
    [DefaultValue(typeof(Color), "WindowText")]
    [Description("The foreground color.")]
    public override Color ForeColor
    {
      get { return InnerControl.ForeColor; }
      set { InnerControl.ForeColor = value; }
    }

    [Category("Colors")]
    [ViewStateProperty]
    [DefaultValue(typeof(Color), "AppWorkspace")]
    [Description("The color of the non-row area of the chart.")]
    public Color BackgroundColor
    {
      get { return InnerControl.BackgroundColor; }
      set { InnerControl.BackgroundColor = value; }
    }

    [Category("Colors")]
    [ViewStateProperty]
    [DefaultValue(typeof(Color), "Control")]
    [Description("The color of grid lines.")]
    public Color GridLineColor
    {
      get { return InnerControl.GridLineColor; }
      set { InnerControl.GridLineColor = value; }
    }

    [Category("Appearance")]
    [ViewStateProperty]
    [DefaultValue(GridLineStyle.Solid)]
    [Description("The style of horizontal grid lines.")]
    public GridLineStyle GridLineStyle
    {
      get { return InnerControl.GridLineStyle;}
      set {InnerControl.GridLineStyle = value;}
    }

    [Category("Colors")]
    [ViewStateProperty]
    [DefaultValue(typeof(Color), "Control")]
    [Description("The background color of the time scale.")]
    public Color TimeScaleBackColor
    {
      get { return InnerControl.TimeScaleBackColor; }
      set { InnerControl.TimeScaleBackColor = value; }
    }

    [Category("Colors")]
    [ViewStateProperty]
    [DefaultValue(typeof(Color), "ControlText")]
    [Description("The foreground color of the time scale.")]
    public Color TimeScaleForeColor
    {
      get { return InnerControl.TimeScaleForeColor; }
      set { InnerControl.TimeScaleForeColor = value; }
    }

    [ViewStateProperty]
    [Category("Colors")]
    [DefaultValue(typeof(Color), "Highlight")]
    [Description("The background color of selected rows.")]
    public Color SelectionBackColor
    {
      get { return InnerControl.SelectionBackColor; }
      set { InnerControl.SelectionBackColor = value; }
    }

    [Category("Colors")]
    [ViewStateProperty]
    [DefaultValue(typeof(Color), "HighlightText")]
    [Description("The foreground color of selected rows.")]
    public Color SelectionForeColor
    {
      get { return InnerControl.SelectionForeColor; }
      set { InnerControl.SelectionForeColor = value; }
    }

    [Category("Behavior")]
    [ViewStateProperty]
    [DefaultValue(false)]
    [Description("Indicates if the user will handle the painting of gantt sheet rows.")]
    public bool GanttSheetOwnerDraw
    {
      get {return InnerControl.GanttSheetOwnerDraw;}
      set {InnerControl.GanttSheetOwnerDraw = value;}
    }

    /// <summary>
    /// Handlers are attached directly to the inner control's event and are not relayed, so they
    /// fire with the arguments the inner control supplies.
    /// </summary>
    [Category("Behavior")]
    [Description("Occurs when the gantt sheet draws rows in owner draw mode.")]
    public event DrawGanttSheetRowEventHandler DrawGanttSheetRow
    {
      add { InnerControl.DrawGanttSheetRow += value; }
      remove { InnerControl.DrawGanttSheetRow -= value; }
    }

    [Category("Layout")]
    [ViewStateProperty]
    [DefaultValue(ScrollBarVisibility.Auto)]
    [Description("The visibility of the vertical scrollbar.")]
    [Browsable(true)]
    public ScrollBarVisibility VScrollBar
    {
      get { return InnerControl.VScrollBar;}
      set { InnerControl.VScrollBar = value;}
    }

    [Category("Layout")]
    [ViewStateProperty]
    [DefaultValue(ScrollBarVisibility.Auto)]
    [Description("The visibility of the horizontal scrollbar.")]
    [Browsable(true)]
    public ScrollBarVisibility HScrollBar
    {
      get {return InnerControl.HScrollBar;}
      set { InnerControl.HScrollBar = value;}
    }

    /// <summary>
    /// Persisted as inner markup content. Child ActivityBarStyle elements parsed from the page
    /// reach this collection through AddParsedSubObject.
    /// </summary>
    [Category("Appearance")]
    [Description("The collection of styles for activities.")]
    [Editor("ILOG.Views.Gantt.Windows.Forms.Design.ActivityBarStyleCollectionEditor", typeof(UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [MergableProperty(false)]
    public ActivityBarStyleCollection ActivityBarStyles
    {
      get {
	return InnerControl.ActivityBarStyles;
      }
    }

    internal bool ShouldSerializeActivityBarStyles()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["ActivityBarStyles"];
      return prop.ShouldSerializeValue(InnerControl);
    }

    /// <summary>
    /// Passes whether the control is sited in design mode to the gantt sheet's reset.
    /// </summary>
    public void ResetActivityBarStyles()
    {
	InnerControl.GanttSheet.ResetActivityBarStyles(Site != null && Site.DesignMode);
      }

    [Category("Appearance")]
    [ViewStateProperty]
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("Indicates whether the vertical grid should be painted on the non-row area of the Gantt sheet.")]
    public bool VerticalGridToBottom
    {
      get {return InnerControl.VerticalGridToBottom;}
      set {InnerControl.VerticalGridToBottom = value;}
    }

    [Category("Layout")]
    [AmbientValue(-1)]
    [ViewStateProperty]
    [Description("The height of activity bars.")]
    public int ActivityBarHeight
    {
      get { return InnerControl.ActivityBarHeight; }
      set { InnerControl.ActivityBarHeight = value; }
    }
    /// <summary>
    /// ActivityBarHeight declares -1 as its ambient value, and persistence is decided by the inner
    /// control's descriptor.
    /// </summary>
    private bool ShouldSerializeActivityBarHeight()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["ActivityBarHeight"];
      return prop.ShouldSerializeValue(InnerControl);
    }

    [Category("Appearance")]
    [ViewStateProperty]
    [DefaultValue(true)]
    [Description("Indicates whether selected rows should be painted on the Gantt sheet.")]
    public bool ShowSelectedRowsOnGanttSheet
    {
      get {return InnerControl.ShowSelectedRowsOnGanttSheet;}
      set {InnerControl.ShowSelectedRowsOnGanttSheet = value;}
    }

    /// <summary>
    /// Saved in view state as a string through HtmlTextCollectionConverter, unless
    /// EnableTimeGridViewState is false.
    /// </summary>
    [Category("Appearance")]
    [Description("The collection of vertical grids of the Gantt sheet.")]
    [Editor(typeof(TimeGridCollectionEditor), typeof(UITypeEditor)), 
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    PersistenceMode(PersistenceMode.InnerProperty)]
    [ViewStateProperty(typeof(HtmlTextCollectionConverter), typeof(string))]
    [MergableProperty(false)]
    public TimeGridCollection TimeGrids
    {
      get {
	return InnerControl.TimeGrids;
      }
    }

    internal bool ShouldSerializeTimeGrids()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["TimeGrids"];
      return prop.ShouldSerializeValue(InnerControl);
    }

    /// <summary>
    /// Resets through the inner control's property descriptor, which restores whatever that control
    /// defines as the default grids.
    /// </summary>
    internal void ResetTimeGrids()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["TimeGrids"];
      prop.ResetValue(InnerControl);
    }

    [Category("Appearance")]
    [Description("The collection of date indicators.")]
    [Editor(typeof(DateIndicatorCollectionEditor), typeof(UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    [ViewStateProperty(typeof(HtmlTextCollectionConverter), typeof(string))]
    [MergableProperty(false)]
    public DateIndicatorCollection DateIndicators
    {
      get {
	return InnerControl.DateIndicators;
      }
    }

    internal bool ShouldSerializeDateIndicators()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["DateIndicators"];
      return prop.ShouldSerializeValue(InnerControl);
    }

    /// <summary>
    /// Resets through the inner control's property descriptor, like ResetTimeGrids.
    /// </summary>
    internal void ResetDateIndicators()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["DateIndicators"];
      prop.ResetValue(InnerControl);
    }

    [Category("Behavior")]
    [ViewStateProperty]
    [DefaultValue(false)]
    [Description("Indicates if the user will handle the painting of time scale rows.")]
    public bool TimeScaleOwnerDraw
    {
      get {return InnerControl.TimeScaleOwnerDraw;}
      set {InnerControl.TimeScaleOwnerDraw = value;}
    }

    [Category("Behavior")]
    [Description("Occurs when the time scale draws rows in owner draw mode.")]
    public event DrawTimeScaleRowEventHandler DrawTimeScaleRow
    {
      add { InnerControl.DrawTimeScaleRow += value; }
      remove { InnerControl.DrawTimeScaleRow -= value; }
    }

    [Category("Appearance")]
    [ViewStateProperty]
    [DefaultValue(FlatStyle.Smooth)]
    [Localizable(true)]
    [Description("The drawing mode for the time scale.")]
    public FlatStyle FlatStyle
    {
      // Converts between this namespace's FlatStyle and System.Windows.Forms.FlatStyle by numeric
      // value. Both enums must keep matching underlying values for each member.
      get {
	return (FlatStyle)InnerControl.FlatStyle;
      }
      set {
	InnerControl.FlatStyle = (System.Windows.Forms.FlatStyle)value;
      }
    }

    /// <summary>
    /// Marked ReadOnly for the property grid, so rows are edited through
    /// TimeScaleRowCollectionEditor. Parsed TimeScaleRow children are appended in
    /// AddParsedSubObject.
    /// </summary>
    [Category("Appearance")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    PersistenceMode(PersistenceMode.InnerProperty), ReadOnly(true)]
    [Description("The collection of rows of the time scale.")]
    [Editor(typeof(TimeScaleRowCollectionEditor), typeof(UITypeEditor))]
    [ViewStateProperty(typeof(HtmlTextCollectionConverter), typeof(string))]
    [MergableProperty(false)]
    public TimeScaleRowCollection TimeScaleRows
    {
      get {
	return InnerControl.TimeScaleRows;
      }
    }

    private bool ShouldSerializeTimeScaleRows()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["TimeScaleRows"];
      return prop.ShouldSerializeValue(InnerControl);
    }

    /// <summary>
    /// RefreshProperties.All makes the designer re-read the other properties after a change, since
    /// the policy can alter the time scale rows.
    /// </summary>
    [Category("Appearance")]
    [ViewStateProperty]
    [DefaultValue(TimeScaleRowPolicy.TwoRows)]
    [Description("The policy used to handle the time scale rows.")]
    [RefreshProperties(RefreshProperties.All)]
    public TimeScaleRowPolicy TimeScaleRowPolicy
    {
      get {return InnerControl.TimeScaleRowPolicy;}
      set {InnerControl.TimeScaleRowPolicy = value;}
    }

    [Category("Appearance")]
    [ViewStateProperty]
    [DefaultValue(true)]
    [Localizable(true)]
    [Description("Indicates whether the separators of the time scale should be drawn.")]
    public bool PaintTimeScaleTicks
    {
      get { return InnerControl.PaintTimeScaleTicks; }
      set { InnerControl.PaintTimeScaleTicks = value; }
    }

    #endregion

    #region ITimeScrollable Members

    [Category("Time")]
    [Description("The first visible time of the control.")]
    [ViewStateProperty]
    public virtual DateTime FirstVisibleTime
    {
      // Restored from view state. OnLoad later reapplies VisibleDuration separately.
      get { return InnerControl.FirstVisibleTime; }
      set { InnerControl.FirstVisibleTime = value; }
    }

    internal bool ShouldSerializeFirstVisibleTime()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["FirstVisibleTime"];
      return prop.ShouldSerializeValue(InnerControl);
    }

    #endregion

    #region ITimeLine Members

    /// <summary>
    /// The ITimeLine members call the inner control through the interface. This control can
    /// therefore itself be assigned as another control's TimeLine.
    /// </summary>
    public double GetUnits(DateTime startTime, DateTime endTime)
    {
      return ((ITimeLine)InnerControl).GetUnits(startTime, endTime);
    }

    public DateTime GetTime(DateTime reference, double units)
    {
      return ((ITimeLine)InnerControl).GetTime(reference, units);
    }

    public void SetTimeInterval(DateTime startTime, DateTime endTime, float width)
    {
      ((ITimeLine)InnerControl).SetTimeInterval(startTime, endTime, width);
    }

    #region Unpublished Members

    /// <summary>
    /// Implemented explicitly, so these members are reachable only through an ITimeLine reference.
    /// </summary>
    bool ITimeLine.Adjusting
    {
      get
      {
        return ((ITimeLine)InnerControl).Adjusting;
      }
      set
      {
        ((ITimeLine)InnerControl).Adjusting = value;
      }
    }

    bool ITimeLine.IsLinear
    {
      get
      {
        return ((ITimeLine)InnerControl).IsLinear;
      }
    }

    double ITimeLine.GetSizeOf(TimeSpan duration)
    {
      return ((ITimeLine)InnerControl).GetSizeOf(duration);
    }

    DateTime ITimeLine.GetNextTime(DateTime time)
    {
      return ((ITimeLine)InnerControl).GetNextTime(time);
    }

    DateTime ITimeLine.GetPreviousTime(DateTime time)
    {
      return ((ITimeLine)InnerControl).GetPreviousTime(time);
    }

    #endregion
    #endregion
    #region Time control/scaling

    [Category("Time")]
    [Description("The visible duration of the control.")]
    [ViewStateProperty]
    public TimeSpan VisibleDuration
    {
      get { return InnerControl.VisibleDuration; }
      set { InnerControl.VisibleDuration = value; }
    }
    private bool ShouldSerializeVisibleDuration()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["VisibleDuration"];
      return prop.ShouldSerializeValue(InnerControl);
    }

    /// <summary>
    /// Explicit ITimeScrollable member that forwards through the inner control's interface
    /// implementation.
    /// </summary>
    int ITimeScrollable.VisibleWidth
    {
      get {
	return ((ITimeScrollable)InnerControl).VisibleWidth;
      }
    }

    #endregion
    #region Events

    /// <summary>
    /// Ends initialization at once when no view state will be restored: view state is disabled, the
    /// control has no page, or the request is not a postback. On a postback with view state
    /// enabled, EndInit is left to LoadViewState.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
      if (!EnableViewState ||
	  Page == null ||
	  !Page.IsPostBack)
	{
	  InnerControl.EndInit();
	}
      base.OnInit(e);
    }

    /// <exclude/>
    protected override void LoadViewState(object savedState)
    {
      // The base restores the saved properties first, so they are applied inside the
      // initialization phase. The IsInitializing check keeps a second EndInit from running if
      // OnInit has already ended it.
      base.LoadViewState (savedState);

      if (InnerControl.IsInitializing)
	InnerControl.EndInit();
    }

    /// <summary>
    /// Reads the raw view state entry instead of relying on the earlier restore. A null entry means
    /// no value was saved, and the value is cast to TimeSpan as stored.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      if (EnableViewState) {
        // VisibleDuration is handled here because it causes two round-trips.
        object visibleDurationState = ViewState["VisibleDuration"];
        if (visibleDurationState != null) 
          VisibleDuration = (TimeSpan)visibleDurationState;
      }
      base.OnLoad (e);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Draws the chart into Image. Any exception from ToImage is replaced by an error image built
    /// from it, so the base can still produce an image URL.
    /// </summary>
    protected override void GenerateImageURL()
    {
      try
      {
        this.Image = InnerControl.ToImage();
      } catch (Exception ex)
      {
        this.Image = this.CreateErrorImage(ex);
      }
      base.GenerateImageURL ();
    }

    public void ZoomIn()
    {
      InnerControl.ZoomIn();
    }

    public void ZoomOut()
    {
      InnerControl.ZoomOut();
    }

    public void ScrollLeft()
    {
      InnerControl.ScrollLeft();
    }

    public void ScrollRight()
    {
      InnerControl.ScrollRight();
    }

    public void ZoomToFit()
    {
      InnerControl.ZoomToFit(false);
    }

    public void EnsureRowVisible(int rowIndex)
    {
      InnerControl.EnsureRowVisible(rowIndex);
    }

    /// <summary>
    /// The point is in control coordinates. It is shifted up by the gantt sheet's top offset before
    /// hit testing: with GanttSheet.Top at 40, a click at Y=100 is tested at Y=60. Point is a
    /// struct, so the caller's value is unchanged.
    /// </summary>
    public ILOG.Views.Gantt.Windows.Forms.GanttSheet.HitTestInfo HitTestSheet(Point point)
    {
      point.Y -= InnerControl.GanttSheet.Top;
      return InnerControl.GanttSheet.HitTest(point);
    }

    #endregion
    #region Activity ToolTip

    [Category("Behavior")]
    [ViewStateProperty]
    [DefaultValue(true)]
    [Description("Indicates whether tooltips should be displayed on activities.")]
    public bool ShowTooltips
    {
      // Stored on this control only. The inner control's ShowTooltips stays false from the
      // constructor, and this flag gates RenderImageMap.
      get { return _showToolTips; }
      set { _showToolTips = value; }
    }

    [Category("Behavior")]
    [ViewStateProperty]
    [DefaultValue(true)]
    [Description("Indicates whether tooltips should be displayed using activity bar styles.")]
    public bool EnableStyleToolTips
    {
      get { return InnerControl.EnableStyleToolTips; }
      set { InnerControl.EnableStyleToolTips = value; }
    }

    [Category("Behavior")]
    [ViewStateProperty]
    [Description("The format of tooltip for activities.")]
    public string ActivityToolTip
    {
      // The tooltip format is stored on the inner control. ShouldSerializeActivityToolTip and
      // ResetActivityToolTip use its property descriptor.
      get { return InnerControl.ActivityToolTip; }
      set { InnerControl.ActivityToolTip = value; }
    }

    private bool ShouldSerializeActivityToolTip()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["ActivityToolTip"];
      return prop.ShouldSerializeValue(InnerControl);
    }

    private void ResetActivityToolTip()
    {
      PropertyDescriptor prop =
	TypeDescriptor.GetProperties(InnerControl)["ActivityToolTip"];
      prop.ResetValue(InnerControl);
    }

    #endregion
    #region Not published

    protected override bool IsInteractive
    {
      get
      {
	// A disabled control is reported as not interactive to ImageControl.
	return Enabled;
      }
    }

    protected override void OnClick(ImageClickEventArgs e)
    {
      // Passes the click position to the inner control before the base raises the click, so
      // handlers see the inner control's updated state.
      InnerControl.OnImageClick(new Point(e.X, e.Y));
      base.OnClick(e);
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ITimeRange TimeBounds
    {
      // Hidden from the designer and not saved in view state; it must be set again on each request
      // if needed.
      get { return InnerControl.TimeBounds; }
      set { InnerControl.TimeBounds = value; }
    }

    [Category("Behavior")]
    [ViewStateProperty]
    [Description("The right and left margin for time scrolling.")]
    [DefaultValue(50)]
    [RefreshProperties(RefreshProperties.All)]
    public int TimeMargin
    {
      get { return InnerControl.TimeMargin; }
      set { InnerControl.TimeMargin = value; }
    }

    #endregion
    #region Component code

    protected override string RenderImageMap(HtmlTextWriter writer)
    {
      // The image map is rendered only when tooltips are enabled and a row controller with at
      // least one row exists. Otherwise null is returned, for example with zero rows.
      if (ShowTooltips &&
	  RowController != null && 
	  RowController.RowCount != 0)
      {
	return base.RenderImageMap(writer);
      }
      return null;
    }

    /// <summary>
    /// These defaults match the DefaultValue(true) attributes on the four Enable view state
    /// properties.
    /// </summary>
    private bool _enableTimeScaleRowViewState = true;
    private bool _enableBarStyleViewState = true;
    private bool _enableTimeGridViewState = true;
    private bool _enableDateIndicatorViewState = true;

    /// <summary>
    /// After the base filter, removes the entry of each collection whose Enable flag is false. The
    /// keys must match the property names exactly, or the removal does nothing.
    /// </summary>
    protected override void FilterViewStateProperties(IDictionary properties)
    {
      base.FilterViewStateProperties (properties);
      if (!EnableTimeScaleRowViewState)
      {
	properties.Remove("TimeScaleRows");
      }
      if (!EnableBarStyleViewState)
      {
	properties.Remove("ActivityBarStyles");
      }
      if (!EnableDateIndicatorsViewState)
      {
	properties.Remove("DateIndicators");
      }
      if (!EnableTimeGridViewState)
      {
	properties.Remove("TimeGrids");
      }
    }

    /// <summary>
    /// Owned by this control: it is created by the caller of the constructor and disposed in
    /// Dispose.
    /// </summary>
    private ILOG.Views.Gantt.Windows.Forms.ScrollGanttSheet _innerControl;
    /// <summary>
    /// Backs ShowTooltips and defaults to true, matching its DefaultValue attribute.
    /// </summary>
    private bool _showToolTips = true;

    /// <summary>
    /// Routes child objects parsed from page markup into the matching collection, and passes any
    /// other object to the base.
    /// </summary>
    protected override void AddParsedSubObject(Object obj) {
      if (obj is TimeGrid) {

	// When the grid collection reports nothing to serialize, it is cleared before the add, so
	// markup grids replace the default content instead of being mixed with it.
	if (!ShouldSerializeTimeGrids()) {
	    TimeGrids.Clear();
      }
      TimeGrids.Add(obj as TimeGrid);
      } else
	if (obj is DateIndicator) {
	  // Date indicators are appended without clearing.
	  DateIndicators.Add(obj as DateIndicator);
        } else
        if (obj is ActivityBarStyle) {
	
      // Same rule as for time grids: a collection still at its serialized default is cleared
      // before the first parsed style is added.
      if (!ShouldSerializeActivityBarStyles()) {
          ActivityBarStyles.Clear();
	}
	  ActivityBarStyles.Add(obj as ActivityBarStyle);
	} else
	  if (obj is TimeScaleRow)
	  {
	    // Time scale rows are appended without clearing the existing rows.
	    TimeScaleRows.Add(obj as TimeScaleRow);
	} else
	  base.AddParsedSubObject(obj);

      }
    #endregion
  }
}
