/*
 * Builds a composite Gantt view from two children: a time scale docked along the top and a Gantt
 * sheet, made by the subclass's CreateGanttSheet, that fills the rest. Most designer properties
 * and events are forwarded to one child or the other, and a few setters write to both. Both
 * children share one ITimeLine held in _timeLine, and this panel re-raises that time line's
 * changing and changed events as its own. When the time scale's rows change, the sheet's time
 * grids are resynchronized if AutoGrid is on, and the horizontal small scroll step is recomputed
 * from the last row's step. A visible duration set before the handle exists, or between BeginInit
 * and EndInit, is held in _duration and applied later by EndInit or OnCreateControl.
 */
using System;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Internal;
using System.Runtime.CompilerServices;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms {
  /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/class[@name="ScrollGanttSheet"]/*'/>
  /// <internalonly /> 
  [Designer(typeof(ILOG.Views.Gantt.Windows.Forms.Design.ScrollGanttSheetDesigner)),
  DefaultProperty("RowController"),
  DefaultEvent("GanttSheetClick"),
  LicenseProvider(typeof(ILOGWinFormsLicenseProvider)),
  SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
  public abstract class ScrollGanttSheet : Panel, ITimeScrollable, ITimeLine, ISupportInitialize {

    /// <summary>
    /// The content control returned by CreateGanttSheet in the constructor. This panel subscribes
    /// to its TimeRectangleChanged event and disposes it in Dispose.
    /// </summary>
    private GanttSheet _sheet;
    /// <summary>
    /// Owned by this panel and disposed in Dispose. Its VisibleDurationChanged, VisibleWidthChanged
    /// and RowsChanged events feed the handlers in the time handling region.
    /// </summary>
    private TimeScale _timeScale;      // The Time Scale.
    /// <summary>
    /// True between BeginInit and EndInit. While set, grid synchronization, margin updates and
    /// scroll increment updates are skipped, and VisibleDuration reads and writes _duration instead
    /// of the time scale.
    /// </summary>
    private bool _initializing;

    private ITimeLine _timeLine;                       // The time line.
    /// <summary>
    /// ShouldSerializeTimeLine returns the opposite of this flag, while
    /// ShouldSerializeFirstVisibleTime and ShouldSerializeVisibleDuration return the flag itself.
    /// So either the time line or the visible position is persisted, never both.
    /// </summary>
    private bool _defaultTimeLine;                     // True if the time line is the default one.

    /// <summary>
    /// Starts true, so grids follow the time scale rows unless a user turns this off.
    /// </summary>
    private bool _autoGrid = true;
    /// <summary>
    /// Pending visible duration. Zero means nothing is pending, because EndInit and OnCreateControl
    /// apply it only when Ticks is above zero, and they reset it to zero after applying it.
    /// </summary>
    private TimeSpan _duration = TimeSpan.Zero;
    
    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="CreateGanttSheet"]/*'/>
    protected abstract GanttSheet CreateGanttSheet();
    
    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="ScrollGanttSheet"]/*'/>
    protected ScrollGanttSheet() : this(true) {}

    /// <exclude/>
    internal ScrollGanttSheet(bool checkLicense) {
      // The outer panel itself is not selectable. CreateGanttSheet is called further down from
      // this base constructor, so an override runs before any derived constructor body and must
      // not rely on fields that body sets.
      SetStyle(ControlStyles.Selectable, false);

      // The time scale.
      _timeScale = new TimeScale(checkLicense);
      // Both children have no border, so only the Fixed3D border set on this panel further down is
      // shown.
      _timeScale.BorderStyle = BorderStyle.None;
      // These three handlers re-raise the duration and width events as this panel's own and react
      // to row changes by resyncing grids and the scroll step.
      _timeScale.VisibleDurationChanged += DurationHasChanged;
      _timeScale.VisibleWidthChanged += VisibleWidthHasChanged;
      _timeScale.RowsChanged += TimeScaleRowsHasChanged;
      _timeScale.BackColor = SystemColors.Control;
      _timeScale.ForeColor = SystemColors.ControlText;
      _timeScale.BackgroundColor = SystemColors.Control;
      // The content of the Gantt sheet.
      _sheet = CreateGanttSheet();
      // The sheet is given this panel as its design host, and SetDesignHost below forwards the
      // same call.
      _sheet.SetDesignHost(this);
      // The public parameterless constructor passes true. Only then is the sheet's license
      // validated, and the same flag is passed to the TimeScale constructor.
      if (checkLicense) {
        _sheet.ValidateLicense(typeof(GanttSheet), _sheet);

      }
      _sheet.BorderStyle = BorderStyle.None;
      // The sheet's horizontal scrollbar is set to Never here.
      _sheet.HScrollBar = ScrollBarVisibility.Never;
      // When the sheet's time rectangle moves or resizes, SheetHasChanged recomputes the time
      // scale's right margin so both children map time to the same horizontal pixels.
      _sheet.TimeRectangleChanged += SheetHasChanged;
      // WinForms lays out docked controls starting from the end of the Controls collection. Adding
      // the Fill sheet first and the Top time scale second lets the time scale take its strip
      // before the sheet fills what remains.
      _timeScale.Dock = DockStyle.Top;
      _sheet.Dock = DockStyle.Fill;
      // Layout is suspended so no layout pass runs between the two Add calls.
      SuspendLayout();
      Controls.Add(_sheet);
      Controls.Add(_timeScale);
      ResumeLayout();

      // These go through the overridden setters below. BackColor and ForeColor also reach the
      // sheet, and BackgroundColor goes to the sheet only.
      BackColor = SystemColors.Window;
      ForeColor = SystemColors.WindowText;
      BackgroundColor = SystemColors.AppWorkspace;
      BorderStyle = BorderStyle.Fixed3D;
      // Assigning null installs a fresh LinearTimeLine, marks it as the default, hands it to both
      // children and subscribes to its events.
      TimeLine = null;
    }

    /// <exclude/>
    protected override void Dispose(bool disposing) {
      // Managed cleanup happens only when called with disposing true. Otherwise the work is left
      // to the base class.
      if (disposing) {
        // The Disposed hook is removed first, so that disposing a shared time line component later
        // does not call DetachTimeLine on this disposed panel.
        if (_timeLine is IComponent) {
          ((IComponent)_timeLine).Disposed -= DetachTimeLine;
        }
        _timeLine.TimeLineChanging -= TimeLineIsChanging;
        _timeLine.TimeLineChanged -= TimeLineHasChanged;
        // A new LinearTimeLine replaces the old one instead of null, so members that dereference
        // _timeLine still find an object after disposal. No events are wired to it.
        _timeLine = new LinearTimeLine();
        // Each child is disposed only if it exists.
        if (_sheet != null) {
          _sheet.Dispose();
        }
        if (_timeScale != null) {
          _timeScale.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <exclude/>
    internal void SetDesignHost(Control host) {
      // Forwards only to the sheet. The time scale is not given a design host here.
      GanttSheet.SetDesignHost(host);
    }

    /// <exclude/>
    internal void ValidateLicense(Type type, object instance) {
      // Runs the same license check against both children with the caller's type and instance.
      TimeScale.ValidateLicense(type, instance);
      GanttSheet.ValidateLicense(type, instance);
    }

    #region DESIGN-TIME PROPERTIES

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="TimeBounds"]/*'/>
    [Description("The scrolling time bounds of the Gantt sheet.")]
    [Category("Data")]
    [RefreshProperties(RefreshProperties.All)]
    public ITimeRange TimeBounds {
      // Stored entirely on the sheet. This panel keeps no copy.
      get { return GanttSheet.TimeBounds; }
      set { GanttSheet.TimeBounds = value; }
    }

    /// <summary>
    /// The designer finds private ShouldSerializeX and ResetX methods by name through reflection.
    /// Each pair in this class defers to the owning child's own decision.
    /// </summary>
    private bool ShouldSerializeTimeBounds() {
      return GanttSheet.ShouldSerializeTimeBounds();
    }

    private void ResetTimeBounds() {
      GanttSheet.ResetTimeBounds();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="TimeMargin"]/*'/>
    [Description("The right and left margin for time scrolling.")]
    [Category("Behavior")]
    [DefaultValue(50)]
    [Localizable(true)]
    [RefreshProperties(RefreshProperties.All)]
    public int TimeMargin {
      // Stored on the sheet. The margin affects the sheet's TimeRectangle, which
      // UpdateTimeScaleMargin then copies to the time scale.
      get { return GanttSheet.TimeMargin; }
      set { GanttSheet.TimeMargin = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="BeginInit"]/*'/>
    public void BeginInit() {
      // The flag is raised before either child enters init, so events the children raise from here
      // on are ignored by this panel's guarded handlers.
      _initializing = true;
      TimeScale.BeginInit();
      GanttSheet.BeginInit();
    }

    // Indicates whether we're initializing this instance.
    internal bool IsInitializing {
      get {
        return _initializing;
      }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="EndInit"]/*'/>
    public void EndInit() {

      // The flag is cleared first so the helpers below are not skipped. The margin is pushed to
      // the time scale before TimeScale.EndInit runs, and grid synchronization waits until both
      // children have left init.
      _initializing = false;
      UpdateTimeScaleMargin();
      TimeScale.EndInit();
      GanttSheet.EndInit();
      if (AutoGrid) {
        SyncGridWithTimeScale();
      }
      UpdateSmallScrollBarIncrement();
      // Worked example: designer code sets VisibleDuration to seven days while initializing, so
      // _duration holds seven days. Here, with the handle created, the assignment passes through
      // the setter, which now forwards to the time scale, and _duration returns to zero. Without a
      // handle, OnCreateControl does the same later.
      if (IsHandleCreated && _duration.Ticks > 0) {
        VisibleDuration = _duration;
        _duration = TimeSpan.Zero;
      }

    }

    #endregion DESIGN-TIME PROPERTIES

    // Properties overloaded to allow use in design time

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="BorderStyle"]/*'/>
    [Category("Appearance")]
    [DefaultValue(BorderStyle.Fixed3D)]
    [Description("Inidicates whether or not the panel should have a border.")]
    public new BorderStyle BorderStyle {
      // Redeclared with new to attach designer attributes. It reads and writes the base panel's
      // border.
      get { return base.BorderStyle; }
      set { base.BorderStyle = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="BackgroundImage"]/*'/>
    [DefaultValue(null)]
    [Localizable(true)]
    [Category("Appearance")]
    [Description("The background image of the control.")]
    public override Image BackgroundImage {
      // The image is stored on the sheet, not painted by this panel.
      get { return GanttSheet.BackgroundImage; }
      set { GanttSheet.BackgroundImage = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="BackgroundImageLayout"]/*'/>
    [Browsable(false)]
    public override ImageLayout BackgroundImageLayout {
      // Kept on the base panel and hidden from the property browser. The sheet's layout setting is
      // not touched.
      get { return base.BackgroundImageLayout;}
      set { base.BackgroundImageLayout = value; }     
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="BackColor"]/*'/>
    [DefaultValue(typeof(Color), "Window")]
    [Localizable(true)]
    [Category("Colors")]
    [Description("The background color.")]
    [RefreshProperties(RefreshProperties.All)]
    public override Color BackColor {
      // The getter reads the sheet while the setter writes both the panel and the sheet. A value
      // read back therefore reflects the sheet's color.
      get { return GanttSheet.BackColor; }
      set { base.BackColor = value; GanttSheet.BackColor = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="AlternatingBackColor"]/*'/>
    [AmbientValue(typeof(Color), "")]
    [Localizable(true)]
    [Category("Colors")]
    [Description("The alternating background color.")]
    public Color AlternatingBackColor {
      // Stored on the sheet. The AmbientValue of an empty color lets the designer treat an unset
      // value as inherited.
      get { return GanttSheet.AlternatingBackColor; }
      set { GanttSheet.AlternatingBackColor = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="AlternatingBackColorChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the AlternatingBackColor property is changed on the control.")]
    public event EventHandler AlternatingBackColorChanged 
    {
      // Handlers are stored on the sheet's event, so the sheet decides when they fire.
      add { GanttSheet.AlternatingBackColorChanged += value; }
      remove { GanttSheet.AlternatingBackColorChanged -= value; }
    }

    /// <exclude/>
    internal bool ShouldSerializeAlternatingBackColor() {
      // Asks the sheet's own property descriptor whether its value differs from its default. If
      // the sheet exposes no AlternatingBackColor property, nothing is serialized.
      PropertyDescriptorCollection properties =
        TypeDescriptor.GetProperties(GanttSheet);
      PropertyDescriptor p = properties["AlternatingBackColor"];
      if (p == null) {
        return false;
      }
      return p.ShouldSerializeValue(GanttSheet);
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="ForeColor"]/*'/>
    [Localizable(true)]
    [DefaultValue(typeof(Color), "WindowText")]
    [Category("Colors")]
    [Description("The foreground color.")]
    public override Color ForeColor {
      // Unlike BackColor, the getter reads the base panel. The setter still copies the value to
      // the sheet.
      get { return base.ForeColor; }
      set { base.ForeColor = value; GanttSheet.ForeColor = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="BackgroundColor"]/*'/>
    [DefaultValue(typeof(Color), "AppWorkspace")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The color of the non-row area of the chart.")]
    public Color BackgroundColor {
      // Colors the sheet's area outside the rows. The constructor sets it to AppWorkspace, which
      // matches the DefaultValue attribute.
      get { return GanttSheet.BackgroundColor; }
      set { GanttSheet.BackgroundColor = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="BackgroundColorChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the BackgroundColor property is changed on the control.")]
    public event EventHandler BackgroundColorChanged 
    {
      add { GanttSheet.BackgroundColorChanged += value; }
      remove { GanttSheet.BackgroundColorChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="GridLineColor"]/*'/>
    [DefaultValue(typeof(Color), "Control")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The color of grid lines.")]
    public Color GridLineColor {
      // The grid line properties and their events are stored on the sheet.
      get { return GanttSheet.GridLineColor; }
      set { GanttSheet.GridLineColor = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="GridLineColorChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the GridLineColor property is changed on the control.")]
    public event EventHandler GridLineColorChanged {
      add { GanttSheet.GridLineColorChanged += value; }
      remove { GanttSheet.GridLineColorChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="GridLineStyle"]/*'/>
    /// <threadsafe />
    [DefaultValue(GridLineStyle.Auto)]
    [Localizable(true)]
    [Description("The style of horizontal grid lines.")]
    [Category("Appearance")]
    public GridLineStyle GridLineStyle {
      get { return GanttSheet.GridLineStyle; }
      set { GanttSheet.GridLineStyle = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="GridLineStyleChanged"]/*'/>
    [Description("Occurs when the GridLineStyle property is changed on the control.")]
    [Category("Property Changed")]
    public event EventHandler GridLineStyleChanged {
      add { GanttSheet.GridLineStyleChanged += value; }
      remove { GanttSheet.GridLineStyleChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="TimeScaleBackColor"]/*'/>
    [DefaultValue(typeof(Color), "Control")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The background color of the time scale.")]
    public Color TimeScaleBackColor {
      // Time scale colors are stored on the time scale. The constructor sets Control and
      // ControlText, matching the DefaultValue attributes.
      get { return TimeScale.BackColor; }
      set { TimeScale.BackColor = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeScaleBackColorChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the TimeScaleBackColor property is changed on the control.")]
    public event EventHandler TimeScaleBackColorChanged {
      // Maps to the time scale's standard BackColorChanged event.
      add { TimeScale.BackColorChanged += value; }
      remove { TimeScale.BackColorChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="TimeScaleForeColor"]/*'/>
    [DefaultValue(typeof(Color), "ControlText")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The foreground color of the time scale.")]
    public Color TimeScaleForeColor {
      get { return TimeScale.ForeColor; }
      set { TimeScale.ForeColor = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeScaleColorChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the TimeScaleForeColor property is changed on the control.")]
    public event EventHandler TimeScaleColorChanged {
      // The event name differs from the property. It forwards the time scale's standard
      // ForeColorChanged event.
      add { TimeScale.ForeColorChanged += value; }
      remove { TimeScale.ForeColorChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="SelectionBackColor"]/*'/>
    [DefaultValue(typeof(Color), "Highlight")]
    [Localizable(true)]
    [Description("The background color of selected rows.")]
    [Category("Colors")]
    public Color SelectionBackColor {
      // Selection colors, like most row appearance settings, are stored on the sheet.
      get { return GanttSheet.SelectionBackColor; }
      set { GanttSheet.SelectionBackColor = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="SelectionBackColorChanged"]/*'/>
    [Description("Occurs when the SelectionBackColor property is changed on the control.")]
    [Category("Property Changed")]
    public event EventHandler SelectionBackColorChanged {
      add { GanttSheet.SelectionBackColorChanged += value; }
      remove { GanttSheet.SelectionBackColorChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="SelectionForeColor"]/*'/>
    [DefaultValue(typeof(Color), "HighlightText")]
    [Localizable(true)]
    [Description("The foreground color of selected rows.")]
    [Category("Colors")]
    public Color SelectionForeColor {
      get { return GanttSheet.SelectionForeColor; }
      set { GanttSheet.SelectionForeColor = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="SelectionForeColorChanged"]/*'/>
    [Description("Occurs when the SelectionForeColor property is changed on the control.")]
    [Category("Property Changed")]
    public event EventHandler SelectionForeColorChanged {
      add { GanttSheet.SelectionForeColorChanged += value; }
      remove { GanttSheet.SelectionForeColorChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="GanttSheetClick"]/*'/>
    [Description("Occurs when the Gantt sheet is clicked.")]
    [Category("Action")]
    public event EventHandler GanttSheetClick {
      // These are the child controls' standard Control events. WinForms raises them with the child
      // as sender, so handlers receive the sheet or the time scale, not this panel.
      add { GanttSheet.Click += value; }
      remove { GanttSheet.Click -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeScaleClick"]/*'/>
    [Description("Occurs when the time scale is clicked.")]
    [Category("Action")]
    public event EventHandler TimeScaleClick {
      add { TimeScale.Click += value; }
      remove { TimeScale.Click -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="GanttSheetDoubleClick"]/*'/>
    [Description("Occurs when the Gantt sheet is double-clicked.")]
    [Category("Action")]
    public event EventHandler GanttSheetDoubleClick {
      add { GanttSheet.DoubleClick += value; }
      remove { GanttSheet.DoubleClick -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeScaleDoubleClick"]/*'/>
    [Description("Occurs when the time scale is double-clicked.")]
    [Category("Action")]
    public event EventHandler TimeScaleDoubleClick {
      add { TimeScale.DoubleClick += value; }
      remove { TimeScale.DoubleClick -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="GanttSheetMouseDown"]/*'/>
    [Description("Occurs when the mouse pointer is over the Gantt sheet and the mouse button is pressed.")]
    [Category("Mouse")]
    public event MouseEventHandler GanttSheetMouseDown {
      add { GanttSheet.MouseDown += value; }
      remove { GanttSheet.MouseDown -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeScaleMouseDown"]/*'/>
    [Description("Occurs when the mouse pointer is over the time scale and the mouse button is pressed.")]
    [Category("Mouse")]
    public event MouseEventHandler TimeScaleMouseDown {
      add { TimeScale.MouseDown += value; }
      remove { TimeScale.MouseDown -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="GanttSheetMouseEnter"]/*'/>
    [Description("Occurs when the mouse pointer enters the Gantt sheet.")]
    [Category("Mouse")]
    public event EventHandler GanttSheetMouseEnter {
      add { GanttSheet.MouseEnter += value; }
      remove { GanttSheet.MouseEnter -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeScaleMouseEnter"]/*'/>
    [Description("Occurs when the mouse pointer enters the time scale.")]
    [Category("Mouse")]
    public event EventHandler TimeScaleMouseEnter {
      add { TimeScale.MouseEnter += value; }
      remove { TimeScale.MouseEnter -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="GanttSheetMouseHover"]/*'/>
    [Description("Occurs when the mouse pointer hovers over the Gantt sheet.")]
    [Category("Mouse")]
    public event EventHandler GanttSheetMouseHover {
      add { GanttSheet.MouseHover += value; }
      remove { GanttSheet.MouseHover -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeScaleMouseHover"]/*'/>
    [Description("Occurs when the mouse pointer hovers over the time scale.")]
    [Category("Mouse")]
    public event EventHandler TimeScaleMouseHover {
      add { TimeScale.MouseHover += value; }
      remove { TimeScale.MouseHover -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="GanttSheetMouseLeave"]/*'/>
    [Description("Occurs when the mouse pointer leaves the Gantt sheet.")]
    [Category("Mouse")]
    public event EventHandler GanttSheetMouseLeave {
      add { GanttSheet.MouseLeave += value; }
      remove { GanttSheet.MouseLeave -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeScaleMouseLeave"]/*'/>
    [Description("Occurs when the mouse pointer leaves the time scale.")]
    [Category("Mouse")]
    public event EventHandler TimeScaleMouseLeave {
      add { TimeScale.MouseLeave += value; }
      remove { TimeScale.MouseLeave -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="GanttSheetMouseMove"]/*'/>
    [Description("Occurs when the mouse pointer is moved over the Gantt sheet.")]
    [Category("Mouse")]
    public event MouseEventHandler GanttSheetMouseMove {
      add { GanttSheet.MouseMove += value; }
      remove { GanttSheet.MouseMove -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeScaleMouseMove"]/*'/>
    [Description("Occurs when the mouse pointer is moved over the time scale.")]
    [Category("Mouse")]
    public event MouseEventHandler TimeScaleMouseMove {
      add { TimeScale.MouseMove += value; }
      remove { TimeScale.MouseMove -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="GanttSheetMouseUp"]/*'/>
    [Description("Occurs when the mouse pointer is over the Gantt sheet and a mouse button is released.")]
    [Category("Mouse")]
    public event MouseEventHandler GanttSheetMouseUp {
      add { GanttSheet.MouseUp += value; }
      remove { GanttSheet.MouseUp -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeScaleMouseUp"]/*'/>
    [Description("Occurs when the mouse pointer is over the time scale and a mouse button is released.")]
    [Category("Mouse")]
    public event MouseEventHandler TimeScaleMouseUp {
      add { TimeScale.MouseUp += value; }
      remove { TimeScale.MouseUp -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="GanttSheet"]/*'/>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    public GanttSheet GanttSheet {
       // Marked Hidden, so the designer does not serialize the child object itself. Its settings
       // persist through the forwarding properties in this class.
       get {
        return _sheet;
      }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="GanttSheetOwnerDraw"]/*'/>
    [Category("Behavior")]
    [DefaultValue(false)]
    [Localizable(true)]
    [Description("Indicates if the user will handle the painting of Gantt sheet rows.")]
    public bool GanttSheetOwnerDraw {
      // When true, the sheet leaves row painting to handlers of DrawGanttSheetRow.
      get { return GanttSheet.OwnerDraw; }
      set { GanttSheet.OwnerDraw = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="GanttSheetOwnerDrawChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the GanttSheetOwnerDraw property is changed on the control.")]
    public event EventHandler GanttSheetOwnerDrawChanged {
      add { GanttSheet.OwnerDrawChanged += value; }
      remove { GanttSheet.OwnerDrawChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="DrawGanttSheetRow"]/*'/>
    [Category("Behavior")]
    [Description("Occurs when the Gantt sheet draws rows in owner draw mode.")]
    public event DrawGanttSheetRowEventHandler DrawGanttSheetRow {
      // Maps to the sheet's DrawRow event.
      add { GanttSheet.DrawRow += value; }
      remove { GanttSheet.DrawRow -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="MultiSelect"]/*'/>
    [Browsable(true)]
    [Description("Allows multiple rows to be selected.")]
    [Category("Behavior")]
    [DefaultValue(true)]
    [Localizable(true)]
    public bool MultiSelect {
      // Selection mode is kept on the sheet.
      get { return GanttSheet.MultiSelect; }
      set { GanttSheet.MultiSelect = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="MultiSelectChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the MultiSelect property is changed on the control.")]
    public event EventHandler MultiSelectChanged {
      add { GanttSheet.MultiSelectChanged += value; }
      remove { GanttSheet.MultiSelectChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="ActivityBarHeight"]/*'/>
    [AmbientValue(-1)]
    [Category("Layout")]
    [Description("The height of activity bars.")]
    public int ActivityBarHeight {
      // There is no DefaultValue attribute. The AmbientValue of -1 and the sheet's
      // ShouldSerializeActivityBarHeight decide whether a value is written.
      get { return GanttSheet.ActivityBarHeight; }
      set { GanttSheet.ActivityBarHeight = value; }
    }

    private bool ShouldSerializeActivityBarHeight() {
      return GanttSheet.ShouldSerializeActivityBarHeight();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="ActivityBarHeightChanged"]/*'/>
    [Description("Occurs when the ActivityBarHeight property is changed on the control.")]
    [Category("Property Changed")]
    public event EventHandler ActivityBarHeightChanged {
      add { GanttSheet.ActivityBarHeightChanged += value; }
      remove { GanttSheet.ActivityBarHeightChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="ActivityBarStyles"]/*'/>
    [MergableProperty(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.ActivityBarStyleCollectionEditor), typeof(UITypeEditor))]
    [Category("Appearance")]
    [Description("The collection of styles for activities.")]
    public ActivityBarStyleCollection ActivityBarStyles {
      // Returns the sheet's live collection. Content serialization makes the designer write its
      // items rather than replace the collection.
      get { return GanttSheet.ActivityBarStyles; }
    }

    private bool ShouldSerializeActivityBarStyles() {
      return GanttSheet.ShouldSerializeActivityBarStyles();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="ResetActivityBarStyles"]/*'/>
    public void ResetActivityBarStyles() {
      // Public, unlike the other Reset methods. It passes DesignMode so the sheet can reset
      // differently at design time.
      GanttSheet.ResetActivityBarStyles(DesignMode);
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="MoveCursor"]/*'/>
    [Category("Behavior")]
    [Browsable(true)]
    [Description("The cursor used to indicate that an activity can be moved in the Gantt sheet.")]
    public Cursor MoveCursor {
      // Each cursor property below pairs with ShouldSerialize and Reset methods that defer to the
      // sheet's defaults.
      get { return GanttSheet.MoveCursor; }
      set { GanttSheet.MoveCursor = value; }
    }

    private bool ShouldSerializeMoveCursor() {
      return GanttSheet.ShouldSerializeMoveCursor();
    }

    private void ResetMoveCursor() {
      GanttSheet.ResetMoveCursor();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="MoveCursorChanged"]/*'/>
    [Description("Occurs when the MoveCursor property is changed on the control.")]
    [Category("Property Changed")]
    public event EventHandler MoveCursorChanged {
      add { GanttSheet.MoveCursorChanged += value; }
      remove { GanttSheet.MoveCursorChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="MoveActivityCursor"]/*'/>
    [Category("Behavior")]
    [Browsable(true)]
    [Description("The cursor used to move an activity.")]
    public Cursor MoveActivityCursor {
      get { return GanttSheet.MoveActivityCursor; }
      set { GanttSheet.MoveActivityCursor = value; }
    }

    private bool ShouldSerializeMoveActivityCursor() {
      return GanttSheet.ShouldSerializeMoveActivityCursor();
    }

    private void ResetMoveActivityCursor() {
      GanttSheet.ResetMoveActivityCursor();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="BeforeEditActivity"]/*'/>
    [Category("Behavior")]
    [Description("Event fired before the time interval of an activity is changed using the mouse pointer.")]
    public event BeforeEditActivityEventHandler BeforeEditActivity {
      // Handlers are stored on the sheet, which raises the event when an activity is edited with
      // the mouse.
      add { GanttSheet.BeforeEditActivity += value; }
      remove { GanttSheet.BeforeEditActivity -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="QueryActivityEditable"]/*'/>
    [Category("Behavior")]
    [Description("Event fired before the time interval of an activity is changed using the mouse pointer to check if the activity can be edited.")]
    public event QueryActivityEditableEventHandler QueryActivityEditable {
      // Handlers are stored on the sheet, which raises the event before an activity is edited with
      // the mouse.
      add { GanttSheet.QueryActivityEditable += value; }
      remove { GanttSheet.QueryActivityEditable -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="SizeEastCursor"]/*'/>
    [Category("Behavior")]
    [Browsable(true)]
    [Description("The cursor used to resize an activity to the east.")]
    public Cursor SizeEastCursor {
      get { return GanttSheet.SizeEastCursor; }
      set { GanttSheet.SizeEastCursor = value; }
    }

    private bool ShouldSerializeSizeEastCursor() {
      return GanttSheet.ShouldSerializeSizeEastCursor();
    }

    private void ResetSizeEastCursor() {
      GanttSheet.ResetSizeEastCursor();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="SizeEastCursorChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the SizeEastCursor property is changed on the control.")]
    public event EventHandler SizeEastCursorChanged {
      add { GanttSheet.SizeEastCursorChanged += value; }
      remove { GanttSheet.SizeEastCursorChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="SizeWestCursor"]/*'/>
    [Category("Behavior")]
    [Browsable(true)]
    [Description("The cursor used to resize an activity to the west.")]
    public Cursor SizeWestCursor {
      get { return GanttSheet.SizeWestCursor; }
      set { GanttSheet.SizeWestCursor = value; }
    }

    private bool ShouldSerializeSizeWestCursor() {
      return GanttSheet.ShouldSerializeSizeWestCursor();
    }

    private void ResetSizeWestCursor() {
      GanttSheet.ResetSizeWestCursor();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="SizeWestCursorChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the SizeWestCursor property is changed on the control.")]
    public event EventHandler SizeWestCursorChanged {
      add { GanttSheet.SizeWestCursorChanged += value; }
      remove { GanttSheet.SizeWestCursorChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="VerticalGridToBottom"]/*'/>
    [Browsable(true)]
    [DefaultValue(false)]
    [Category("Appearance")]
    [Description("Indicates whether the vertical grid should be painted on the non-row area of the Gantt sheet.")]
    public bool VerticalGridToBottom {
      // Stored on the sheet, which decides whether vertical grids extend into the area below the
      // last row.
      get { return GanttSheet.VerticalGridToBottom; }
      set { GanttSheet.VerticalGridToBottom = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="VerticalGridToBottomChanged"]/*'/>
    [Description("Occurs when the VerticalGridToBottom property is changed on the control.")]
    [Category("Property Changed")]
    public event EventHandler VerticalGridToBottomChanged {
      add { GanttSheet.VerticalGridToBottomChanged += value; }
      remove { GanttSheet.VerticalGridToBottomChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="TimeGrids"]/*'/>
    [Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.TimeGridCollectionEditor), typeof(UITypeEditor))]
    [MergableProperty(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Appearance")]
    [Description("The collection of vertical grids of the Gantt sheet.")]
    public TimeGridCollection TimeGrids {
      // Reads the _sheet field directly, which is the same object the GanttSheet property returns.
      get { return _sheet.TimeGrids; }
    }

    private bool ShouldSerializeTimeGrids() {
      return _sheet.ShouldSerializeTimeGrids();
    }

    private void ResetTimeGrids() {
      // Resets the sheet's grids. With AutoGrid on, the next time scale row change resynchronizes
      // them.
      _sheet.ResetTimeGrids();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="ShowSelectedRowsOnGanttSheet"]/*'/>
    [Description("Indicates whether selected rows should be painted on the Gantt sheet.")]
    [DefaultValue(true)]
    [Category("Appearance")]
    public bool ShowSelectedRowsOnGanttSheet {
      // The names differ: this maps to the sheet's ShowSelectedRows.
      get { return GanttSheet.ShowSelectedRows; }
      set { GanttSheet.ShowSelectedRows = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="ShowSelectedRowsOnGanttSheetChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the ShowSelectedRowsOnGanttSheet property is changed on the control.")]
    public event EventHandler ShowSelectedRowsOnGanttSheetChanged {
      add { GanttSheet.ShowSelectedRowsChanged += value; }
      remove { GanttSheet.ShowSelectedRowsChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="DateIndicators"]/*'/>
    [MergableProperty(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.DateIndicatorCollectionEditor), typeof(UITypeEditor))]
    [Category("Appearance")]
    [Description("The collection of date indicators.")]
    public DateIndicatorCollection DateIndicators {
      // Returns the sheet's live collection of date indicators.
      get { return GanttSheet.DateIndicators; }
    }

    private bool ShouldSerializeDateIndicators() {
      return GanttSheet.ShouldSerializeDateIndicators();
    }

    private void ResetDateIndicators() {
      GanttSheet.ResetDateIndicators();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="EnableStyleToolTips"]/*'/>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates whether tooltips should be displayed using activity bar styles.")]
    public bool EnableStyleToolTips {
      // The tooltip settings are all stored on the sheet.
      get { return GanttSheet.EnableStyleToolTips; }
      set { GanttSheet.EnableStyleToolTips = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="EnableStyleToolTipsChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the EnableStyleToolTips property is changed on the control.")]
    public event EventHandler EnableStyleToolTipsChanged {
      add { GanttSheet.EnableStyleToolTipsChanged += value; }
      remove { GanttSheet.EnableStyleToolTipsChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="ActivityToolTip"]/*'/>
    [Category("Behavior")]
    [Description("The format of tooltip for activities.")]
    public string ActivityToolTip {
      get { return GanttSheet.ActivityToolTip; }
      set { GanttSheet.ActivityToolTip = value; }
    }

    private bool ShouldSerializeActivityToolTip() {
      return GanttSheet.ShouldSerializeActivityToolTip();
    }

    private void ResetActivityToolTip() {
      GanttSheet.ResetActivityToolTip();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="ActivityToolTipChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the ActivityToolTip property is changed on the control.")]
    public event EventHandler ActivityToolTipChanged {
      add { GanttSheet.ActivityToolTipChanged += value; }
      remove { GanttSheet.ActivityToolTipChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="ShowTooltips"]/*'/>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates whether tooltips should be displayed on activities.")]
    public bool ShowTooltips {
      get { return GanttSheet.ShowTooltips; }
      set { GanttSheet.ShowTooltips = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="ShowToolTipsChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the ShowTooltips property is changed on the control.")]
    public event EventHandler ShowToolTipsChanged {
      add { GanttSheet.ShowToolTipsChanged += value; }
      remove { GanttSheet.ShowToolTipsChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="CanEditActivities"]/*'/>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates whether the user can modify the start time, end time or duration of the displayed activities with the mouse pointer.")]
    public bool CanEditActivities {
      // The editing switches are kept on the sheet, which handles the mouse interaction.
      get { return GanttSheet.CanEditActivities; }
      set { GanttSheet.CanEditActivities = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="CanEditActivitiesChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the CanEditActivities property is changed on the control.")]
    public event EventHandler CanEditActivitiesChanged {
      add { GanttSheet.CanEditActivitiesChanged += value; }
      remove { GanttSheet.CanEditActivitiesChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="InstantEditing"]/*'/>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates whether the modification of the time interval of an activity with the mouse pointer is instantaneous.")]
    public bool InstantEditing {
      get { return GanttSheet.InstantEditing; }
      set { GanttSheet.InstantEditing = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="InstantEditingChanged"]/*'/>
    [Category("Property Changed")]
    [Description("Occurs when the InstantEditing property is changed on the control.")]
    public event EventHandler InstantEditingChanged {
      add { GanttSheet.InstantEditingChanged += value; }
      remove { GanttSheet.InstantEditingChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="SnapUnit"]/*'/>
    [Category("Behavior")]
    [DefaultValue(TimeUnit.Hour)]
    [Description("The time unit used for snapping date and time values.")]
    public TimeUnit SnapUnit {
      // The snapping unit is stored on the sheet.
      get { return GanttSheet.SnapUnit; }
      set { GanttSheet.SnapUnit = value; }
    }
    
    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="VScrollBar"]/*'/>
    [Category("Layout")]
    [Description("The visibility of the vertical scrollbar.")]
    [DefaultValue(ScrollBarVisibility.AsNeeded)]
    [Localizable(true)]
    [Browsable(true)]
    public ScrollBarVisibility VScrollBar {
      // Both scrollbar settings write through to the sheet. The constructor set HScrollBar to
      // Never.
      get { return GanttSheet.VScrollBar; }
      set { GanttSheet.VScrollBar = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="HScrollBar"]/*'/>
    [Category("Layout")]
    [Localizable(true)]
    [Browsable(true)]
    [Description("The visibility of the horizontal scrollbar.")]
    [DefaultValue(ScrollBarVisibility.AsNeeded)]
    public ScrollBarVisibility HScrollBar {
      get { return GanttSheet.HScrollBar; }
      set { GanttSheet.HScrollBar = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="TimeScale"]/*'/>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TimeScale TimeScale {
      // Returns the field set in the constructor, hidden from serialization like GanttSheet.
      get {
        return _timeScale;
      }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeScaleRowsChanged"]/*'/>
    [Category("TimeScale")]
    [Description("Occurs when the rows of the time scale have changed.")]
    public event EventHandler TimeScaleRowsChanged {
      // External handlers are added to the same RowsChanged event that the constructor wired to
      // TimeScaleRowsHasChanged.
      add { TimeScale.RowsChanged += value; }
      remove { TimeScale.RowsChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="AdjustTimeScaleRows"]/*'/>
    [Category("TimeScale")]
    [Description("Occurs when the rows of the time scale must be recomputed.")]
    public event EventHandler AdjustTimeScaleRows {
      // Handlers are stored on the time scale's AdjustRows event.
      add { TimeScale.AdjustRows += value; }
      remove { TimeScale.AdjustRows -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="TimeScaleOwnerDraw"]/*'/>
    [Category("Behavior")]
    [DefaultValue(false)]
    [Localizable(true)]
    [Description("Indicates if the user will handle the painting of time scale rows.")]
    public bool TimeScaleOwnerDraw {
      // When true, the time scale leaves row painting to handlers of DrawTimeScaleRow.
      get { return TimeScale.OwnerDraw; }
      set { TimeScale.OwnerDraw = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="DrawTimeScaleRow"]/*'/>
    [Category("Behavior")]
    [Description("Occurs when the time scale draws rows in owner draw mode.")]
    public event DrawTimeScaleRowEventHandler DrawTimeScaleRow {
      add { TimeScale.DrawRow += value; }
      remove { TimeScale.DrawRow -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="FlatStyle"]/*'/>
    [DefaultValue(FlatStyle.Standard)]
    [Category("Appearance")]
    [Localizable(true)]
    [Description("The drawing mode for the time scale.")]
    public FlatStyle FlatStyle {
      // Affects only the time scale's drawing.
      get { return TimeScale.FlatStyle; }
      set { TimeScale.FlatStyle = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="ZoomAnimationSteps"]/*'/>
    [Category("Behavior")]
    [Browsable(true)]
    [DefaultValue(0)]
    [Description("The number of animation steps when zooming.")]
    public int ZoomAnimationSteps {
      // The getter reads the time scale, while the setter writes both children so they animate
      // zooms with the same number of steps.
      get { return TimeScale.ZoomAnimationSteps; }
      set { TimeScale.ZoomAnimationSteps = value;
            GanttSheet.ZoomAnimationSteps = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="TimeScaleRows"]/*'/>
    [Editor(typeof(TimeScaleRowCollectionEditor), typeof(UITypeEditor))]
    [MergableProperty(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Appearance")]
    [Description("The collection of rows of the time scale.")]
    [ReadOnly(true)]
    public TimeScaleRowCollection TimeScaleRows {
      // Returns the time scale's live row collection. Changes to it raise RowsChanged, which
      // drives grid synchronization.
      get { return TimeScale.Rows; }
    }

    private bool ShouldSerializeTimeScaleRows() {
      return TimeScale.ShouldSerializeRows();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="TimeScaleRowPolicy"]/*'/>
    [DefaultValue(TimeScaleRowPolicy.TwoRows)]
    [Category("Appearance")]
    [Description("The policy used to handle the time scale rows.")]
    [RefreshProperties(RefreshProperties.All)]
    public TimeScaleRowPolicy TimeScaleRowPolicy {
      // Stored on the time scale, which owns the row policy.
      get { return TimeScale.RowPolicy; }
      set { TimeScale.RowPolicy = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="CanZoomTimeScale"]/*'/>
    [Category("Behavior")]
    [Localizable(true)]
    [DefaultValue(true)]
    [Description("Indicates whether the user can modify the zoom level of the time scale with the mouse pointer.")]
    public bool CanZoomTimeScale {
      // The zoom and pan permissions belong to the time scale, which handles those mouse gestures.
      get { return TimeScale.CanZoom; }
      set { TimeScale.CanZoom = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="CanPanTimeScale"]/*'/>
    [DefaultValue(true)]
    [Localizable(true)]
    [Category("Behavior")]
    [Description("Indicates whether the user can pan the time scale with the mouse pointer.")]
    public bool CanPanTimeScale {
      get { return TimeScale.CanPan; }
      set { TimeScale.CanPan = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="PaintTimeScaleTicks"]/*'/>
    [DefaultValue(true)]
    [Localizable(true)]
    [Category("Appearance")]
    [Description("Indicates whether the separators of the time scale should be drawn.")]
    public bool PaintTimeScaleTicks {
      // Stored on the time scale.
      get { return TimeScale.PaintTicks; }
      set { TimeScale.PaintTicks = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="TimeLine"]/*'/>
    [Description("The time controller for the chart.")]
    [Category("Data")]
    [RefreshProperties(RefreshProperties.All)]
    public ITimeLine TimeLine {
      get {
        return _timeLine;
      }
      set {
        if (DesignMode) {
          // In design mode the new value is checked for cycles before any state changes, so a
          // rejected value leaves the current time line in place.
          TimeControl.CheckForTimeLineCycles(this, value);
        }
        // The old time line's hooks are removed before the field is replaced, so a discarded time
        // line no longer calls back into this panel.
        if (_timeLine is IComponent) {
          ((IComponent)_timeLine).Disposed -= DetachTimeLine;
        }
        if (_timeLine != null) {
          _timeLine.TimeLineChanging -= TimeLineIsChanging;
          _timeLine.TimeLineChanged -= TimeLineHasChanged;
        }
        // Each null assignment builds a new LinearTimeLine. Any position held by a previous
        // default time line is not carried over.
        if (value == null) {
          value = new LinearTimeLine();
          _defaultTimeLine = true;
        }
        else {
          _defaultTimeLine = false;
        }
        _timeLine = value;
        // If the time line is a component, its disposal triggers DetachTimeLine, which falls back
        // to a fresh default.
        if (_timeLine is IComponent) {
          ((IComponent)_timeLine).Disposed += DetachTimeLine;
        }
        _timeLine.TimeLineChanging += TimeLineIsChanging;
        _timeLine.TimeLineChanged += TimeLineHasChanged;
        // Both children receive the same instance, so they convert between times and pixels with
        // one shared mapping.
        _timeScale.TimeLine = value;
        _sheet.TimeLine = value;
        // Tells this panel's TimeLineChanged subscribers that the time line object itself was
        // replaced.
        OnTimeLineChanged(new TimeLineChangeEventArgs());
      }
    }

    private bool ShouldSerializeTimeLine() {
      // Only a time line supplied by the user is written to designer code.
      return !_defaultTimeLine;
    }

    private void ResetTimeLine() {
      // Resetting installs a default time line, the same as assigning null.
      TimeLine = null;
    }

    private void DetachTimeLine(object sender, EventArgs e) {
      // Handler for the Disposed event of a component time line. It swaps in a default time line
      // and unhooks the disposed one.
      TimeLine = null;
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="GanttModel"]/*'/>
    [Browsable(false)]
    public IGanttModel GanttModel {
      get {
        // Returns null when no row controller is set, rather than failing.
        if (RowController == null) {
          return null;
        }
        return RowController.GanttModel;
      }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="RowController"]/*'/>
    [Description("The row controller for the sheet.")]
    [DefaultValue(null)]
    [Category("Data")]
    public IGanttRowController RowController {
      // Stored on the sheet. GanttModel above reads through it.
      get { return _sheet.RowController; }
      set { _sheet.RowController = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="AutoGrid"]/*'/>
    [Category("Appearance")]
    [DefaultValue(true)]
    [Description("Indicates whether the grid should be automatically adjusted with the time scale.")]
    public bool AutoGrid {
      get { return _autoGrid; } 
      set {
        // Turning the flag on synchronizes immediately. Turning it off leaves the current grids
        // unchanged.
        _autoGrid = value;
        if (_autoGrid) {
          SyncGridWithTimeScale();
        }
      } 
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="Font"]/*'/>
    [RefreshProperties(RefreshProperties.All)]
    public override Font Font {
      // Overridden only to attach RefreshProperties. Storage is the base panel's.
      get { return base.Font; }
      set { base.Font = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="TimeScaleFont"]/*'/>
    [Localizable(true)]
    [AmbientValue(null)]
    [Category("Appearance")]
    [Description("The font used for the time scale.")]
    public Font TimeScaleFont {
      // The time scale keeps its own font. AmbientValue null lets the designer treat an unset font
      // as inherited.
      get { return _timeScale.Font; }
      set { _timeScale.Font = value; }
    }

    /// <summary>
    /// Same descriptor query as ShouldSerializeAlternatingBackColor, but against the time scale's
    /// Font property.
    /// </summary>
    private bool ShouldSerializeTimeScaleFont() {
      PropertyDescriptorCollection properties =
        TypeDescriptor.GetProperties(TimeScale);
      PropertyDescriptor p = properties["Font"];
      if (p == null) {
        return false;
      }
      return p.ShouldSerializeValue(TimeScale);
    }


    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="InstantTimeScrolling"]/*'/>
    [DefaultValue(true)]
    [Category("Behavior")]
    [Description("Indicates whether the scrolling with the time scale is instantaneous or delayed until the user stops the interaction.")]
    public bool InstantTimeScrolling {
      // The getter reads the time scale, while the setter writes both children so scrolling
      // behaves the same in each.
      get { return _timeScale.InstantTimeScrolling; }
      set { _timeScale.InstantTimeScrolling = value;
            _sheet.InstantTimeScrolling = value; }
    }

    /// <include file="..\Doc\ScrollGanttSheet.xml" path='doc/property[@name="UseCompatibleTextRendering"]/*' />
    [Category("Behavior"), DefaultValue(false),
    Description("Specifies if the text rendering should be compatible with old version of Gantt for .NET")]
    public bool UseCompatibleTextRendering {
      // The getter reads the time scale, while the setter writes both children.
      get {
        return TimeScale.UseCompatibleTextRendering;
      }
      set {
        TimeScale.UseCompatibleTextRendering = value;
        GanttSheet.UseCompatibleTextRendering = value;
      }
    }

    /// <summary>
    /// Runs on every time scale row change, so grids and the scroll step follow the new rows.
    /// </summary>
    private void TimeScaleRowsHasChanged(object sender, EventArgs e) {
      if (AutoGrid) {
        SyncGridWithTimeScale();
      }
      UpdateSmallScrollBarIncrement();
    }

    private void SyncGridWithTimeScale() {
      // Skipped while initializing, since EndInit calls it afterwards, and skipped when the time
      // scale has no rows to copy.
      if (!_initializing && _timeScale.Rows.Count>0) {
        // When the grids are not already flagged as modified, the sync is bracketed by
        // ForgetGridModification(true) and (false). The finally clause makes the closing call even
        // if Synchronize throws. Grids already flagged as modified get no bracket.
        bool modified = GanttSheet.IsGridsModified();
        if (!modified) {
          GanttSheet.ForgetGridModification(true);
        }
        try {
          _sheet.TimeGrids.Synchronize(_timeScale.Rows);
        }
        finally {
          if (!modified) {
            GanttSheet.ForgetGridModification(false);
          }
        }
      }
    }

    /// <exclude/>
    protected override Size DefaultSize {
      get {
        // Initial size of 260 by 200 pixels when dropped on a form.
        return new Size(260, 200);
      }
    }

    // Update the right margin of the TimeScale to match the right 
    // margin in the Gantt sheet.
    private void UpdateTimeScaleMargin() {
      // Left to right, the margin is the gap between the panel's right edge and the end of the
      // sheet's time area. With a client width of 300 and a TimeRectangle.Right of 283, the margin
      // is 17. Right to left, ClientRectangle.X is zero, so the margin equals TimeRectangle.X, the
      // gap on the left.
      int right = 
        (RightToLeft == RightToLeft.No)
        ? ClientRectangle.Right - _sheet.TimeRectangle.Right
        : -ClientRectangle.X + _sheet.TimeRectangle.X;
        
      _timeScale.TimeMargins.Right = right;
    }

    // Duration of one step of the last time scale row.
    private TimeSpan GetSmallScrollBarIncrement() {
      // Returns zero when the time scale has no rows. Callers treat zero as no step.
      TimeSpan res = TimeSpan.Zero;
      if (TimeScale.Rows.Count != 0) {
        TimeScaleRow row = TimeScale.Rows[TimeScale.Rows.Count-1];
        ITimeSampler sampler = row.GetTimeSampler();
        // Measures one step of the last row's sampler around today's date. A day row gives 24
        // hours, while a month row gives 28 to 31 days depending on the current month.
        DateTime first = sampler.GetPreviousTime(DateTime.Today);
        DateTime second = sampler.GetNextTime(first);
        // The sampler is disposed when it supports it, since a new one is requested on each call.
        if (sampler is IDisposable) {
          ((IDisposable)sampler).Dispose();
        }
        res = second - first;
      }
      return res;
    }

    // Update the small increment of the horizontal scrollbar.
    private void UpdateSmallScrollBarIncrement() {
      // Converts the step to pixels with the sheet's time line, and the cast truncates the value.
      // If a day maps to 48.7 pixels, the increment is 48. A result of zero or less leaves the
      // existing increment untouched.
      int inc = (int)_sheet.TimeLine.GetSizeOf(GetSmallScrollBarIncrement());
      if (inc > 0) {
        _sheet.TimeScrollBar.SmallIncrement = inc;
      }
    }


    /// <summary>
    /// Skipped while initializing, because EndInit recomputes the margin once the children are
    /// ready.
    /// </summary>
    private void SheetHasChanged(object sender, EventArgs e) {
      if (!_initializing) {
        UpdateTimeScaleMargin();
      }
    }

    /// <exclude/>
    protected override void OnCreateControl() {
      // Applies a duration stored while no handle existed, the same way EndInit does. This covers
      // the case where EndInit ran before the control was created.
      base.OnCreateControl();
      if (!IsInitializing && _duration.Ticks > 0) {
        VisibleDuration = _duration;
        _duration = TimeSpan.Zero;
      }
    }

    /// <exclude/>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new ControlCollection Controls {
      // Redeclared with Hidden so the designer does not write the two internal children as
      // separate controls.
      get {
        return base.Controls;
      }
    }

    /// <exclude/>
    internal void OnImageClick(Point pt) {
      // The point is in this panel's client coordinates. The sheet is tested first and wins, and
      // the return keeps the time scale from also receiving the click.
      if (GanttSheet.Visible) {
        Rectangle sheetRectangle = GanttSheet.Bounds;
        if (sheetRectangle.Contains(pt)) {
          // Converts to child coordinates. With the sheet at Top 40, a point (100, 60) becomes
          // (100, 20).
          pt.Offset(-GanttSheet.Left, -GanttSheet.Top);
          GanttSheet.OnImageClick(pt);
          return;
        }
      }
      if (TimeScale.Visible) {
        if (TimeScale.Bounds.Contains(pt)) {
          pt.Offset(-TimeScale.Left, -TimeScale.Top);
          TimeScale.OnImageClick(pt);
        }
      }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="BeginUpdate"]/*'/>
    public void BeginUpdate() {
      // Both children enter update mode together. Every call must be paired with EndUpdate.
      _timeScale.BeginUpdate();
      _sheet.BeginUpdate();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="EndUpdate"]/*'/>
    public void EndUpdate() {
      // Ends update on both children in the same order they were started.
      _timeScale.EndUpdate();
      _sheet.EndUpdate();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="ToImage"]/*'/>
    public Image ToImage() {
      // The default format is 32-bit ARGB.
      return ToImage(PixelFormat.Format32bppArgb);
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="ToImage_ILOG_Views_Gantt_Drawing_PixelFormat"]/*'/>
    public Image ToImage(PixelFormat format) {
      // The control is created first so that layout has run and the client size is meaningful.
      if (!IsHandleCreated) {
        CreateControl();
      }
      // A zero width or height would make the Bitmap constructor fail, so null is returned
      // instead.
      if (ClientSize.Width == 0 || this.ClientSize.Height == 0) {
        return null;
      }

      Bitmap bitmap = new Bitmap(ClientSize.Width, ClientSize.Height, format);
      Graphics g = Graphics.FromImage(bitmap);
      PaintEventArgs e = new PaintEventArgs(g, ClientRectangle);

      try {
        // Drawing is clipped to the panel's client rectangle.
        g.Clip = new Region(e.ClipRectangle);
        // Each child renders itself. A hidden time scale contributes nothing, and the child images
        // are disposed after compositing while the caller owns the returned bitmap.
        using(Image sheetImage = _sheet.ToImage(format)) {
          using (Image timeScaleImage = _timeScale.Visible? 
                      _timeScale.ToImage(format): null) {

            if (timeScaleImage != null) {
              // The time scale is drawn at the origin, matching its top-docked position.
              g.DrawImage(timeScaleImage, 0, 0);
            }
            if (sheetImage != null) {
              // The sheet image is drawn at the sheet's Top, which under the docking above equals
              // the time scale height, at x zero.
              g.DrawImage(sheetImage, 0, _sheet.Top);
            }
          }
        }
      }
      finally {
        e.Dispose();
      }

      return bitmap;
    }

    #region Time handling - Implements ITimeLine

    /// <summary>
    /// Backing delegates for the four events below. The accessors are marked Synchronized, which
    /// locks on this instance during add and remove.
    /// </summary>
    private TimeLineChangeEventHandler _timeLineChanging; // Event listeners for TimeLineChanging.
    private TimeLineChangeEventHandler _timeLineChanged;  // Event listeners for TimeLineChanged.
    private EventHandler _visibleDurationChanged;            // Event listeners for VisibleDurationChanged.
    private EventHandler _visibleWidthChanged;               // Event listeners for VisibleWidthChanged.

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeLineChanging"]/*'/>
    [Category("Time")]
    [Description("Occurs when the time line is changing, for example when the first visible time is changing or the sheet is zooming.")]
    public event TimeLineChangeEventHandler TimeLineChanging {
      // The Synchronized attribute makes concurrent subscriptions serialize on this instance's
      // lock.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _timeLineChanging += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _timeLineChanging -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="TimeLineChanged"]/*'/>
    [Category("Time")]
    [Description("Occurs when the time line has changed, for example when the first visible time has changed or the sheet has zoomed.")]
    public event TimeLineChangeEventHandler TimeLineChanged {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _timeLineChanged += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _timeLineChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="VisibleDurationChanged"]/*'/>
    [Category("Time")]
    [Description("Occurs when the visible duration has changed.")]
    public event EventHandler VisibleDurationChanged {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _visibleDurationChanged += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _visibleDurationChanged -= value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/event[@name="VisibleWidthChanged"]/*'/>
    [Category("Time")]
    [Description("Occurs when the visible width has changed.")]
    public event EventHandler VisibleWidthChanged {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        _visibleWidthChanged += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        _visibleWidthChanged -= value;
      }
    }

    /// <summary>
    /// The explicit ITimeLine members delegate to the current _timeLine, so this panel can be
    /// passed wherever an ITimeLine is expected.
    /// </summary>
    double ITimeLine.GetUnits(DateTime reference, DateTime time) {
      return _timeLine.GetUnits(reference, time);
    }

    DateTime ITimeLine.GetTime(DateTime reference, double units) {
      return _timeLine.GetTime(reference, units);
    }

    DateTime ITimeLine.GetNextTime(DateTime time) {
      return _timeLine.GetNextTime(time);
    }

    DateTime ITimeLine.GetPreviousTime(DateTime time) {
      return _timeLine.GetPreviousTime(time);
    }

    bool ITimeLine.IsLinear {
      get {
        return _timeLine.IsLinear;
      }
    }

    /// <summary>
    /// ITimeLine.GetSizeOf also goes to _timeLine. UpdateSmallScrollBarIncrement calls the sheet's
    /// time line instead, which is the same instance.
    /// </summary>
    double ITimeLine.GetSizeOf(TimeSpan duration) {
      return _timeLine.GetSizeOf(duration);
    }

    /// <summary>
    /// ITimeLine.SetTimeInterval passes the call to _timeLine without any checks.
    /// </summary>
    void ITimeLine.SetTimeInterval(DateTime startTime,
                                   DateTime endTime, float width) {
      _timeLine.SetTimeInterval(startTime, endTime, width);
    }

    /// <summary>
    /// Re-raises the time line's changing event with this panel as sender and the original
    /// arguments.
    /// </summary>
    private void TimeLineIsChanging(object sender, TimeLineChangeEventArgs e) {
      if (_timeLineChanging != null) {
        _timeLineChanging(this, e);
      }
    }

    /// <summary>
    /// Only conversion changes alter how many pixels a duration covers, so only they trigger a
    /// scroll step update, and never during init. Subscribers are notified for every event type.
    /// </summary>
    private void OnTimeLineChanged(TimeLineChangeEventArgs e) {
      if (!_initializing && e.EventType == TimeLineEventType.ConversionChanged) {
        UpdateSmallScrollBarIncrement();
      }
      if (_timeLineChanged != null) {
        _timeLineChanged(this, e);
      }
    }

    private void TimeLineHasChanged(object sender, TimeLineChangeEventArgs e) {
      // Hooked to the current time line's TimeLineChanged event by the TimeLine setter.
      OnTimeLineChanged(e);
    }

    /// <summary>
    /// Relays the time scale's VisibleDurationChanged event with this panel as sender.
    /// </summary>
    private void DurationHasChanged(object sender, EventArgs e) {
      if (_visibleDurationChanged != null) {
        _visibleDurationChanged(this, e);
      }
    }

    /// <summary>
    /// Relays the time scale's VisibleWidthChanged event with this panel as sender.
    /// </summary>
    private void VisibleWidthHasChanged(object sender, EventArgs e) {
      if (_visibleWidthChanged != null) {
        _visibleWidthChanged(this, e);
      }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="FirstVisibleTime"]/*'/>
    [Description("The first visible time for the chart.")]
    [Localizable(true)]
    [Category("Time")]
    [RefreshProperties(RefreshProperties.All)]
    public DateTime FirstVisibleTime {
      // Reads and writes the shared time line directly. Changing it moves both children through
      // that time line.
      get { return _timeLine.FirstVisibleTime; }
      set { _timeLine.FirstVisibleTime = value; }
    }

    private bool ShouldSerializeFirstVisibleTime() {
      // The position is persisted only with the default time line.
      return _defaultTimeLine;
    }

    bool ITimeLine.Adjusting {
      // ITimeLine.Adjusting passes straight to _timeLine.
      get { return _timeLine.Adjusting; }
      set { _timeLine.Adjusting = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="VisibleDuration"]/*'/>
    [Localizable(true)]
    [Description("The visible duration for the time scale.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Time")]
    public TimeSpan VisibleDuration {
      get {
        // Before the handle exists, or during init, the getter returns the stored value, which is
        // zero if nothing was set.
        if (!IsHandleCreated || IsInitializing) {
          return _duration;
        }
        else {
          return _timeScale.VisibleDuration;
        }
      }
      set {
        // During init any value is stored, even zero or negative, but EndInit applies only
        // positive values. Otherwise the value must be positive. Without a handle it is stored,
        // and with a handle it goes to the time scale.
        if (value.Ticks > 0 || IsInitializing) {
          if (!IsHandleCreated || IsInitializing) {
            _duration = value;
          }
          else {
            _timeScale.VisibleDuration = value;
          }
        }
        else {
          throw new ArgumentOutOfRangeException
            ("value", "Visible Duration must be positive");
        }
      }
    }

    private bool ShouldSerializeVisibleDuration() {
      // Like FirstVisibleTime, the duration is persisted only with the default time line.
      return _defaultTimeLine;
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="LastVisibleTime"]/*'/>
    [Description("The last visible time of the chart.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Time")]
    [RefreshProperties(RefreshProperties.All)]
    public DateTime LastVisibleTime {
      // Handled by the time scale, which keeps it consistent with the first visible time and
      // duration.
      get { return _timeScale.LastVisibleTime; }
      set { _timeScale.LastVisibleTime = value; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/property[@name="VisibleTimeInterval"]/*'/>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DateTimeInterval VisibleTimeInterval {
      // The visible interval is read from and written to the time scale.
      get { return _timeScale.VisibleTimeInterval; }
      set { _timeScale.VisibleTimeInterval = value; }
    }

    int ITimeScrollable.VisibleWidth {
      // The visible width is the sheet's time area, not the whole panel, so it excludes space the
      // sheet uses outside its TimeRectangle.
      get { return GanttSheet.TimeRectangle.Width; }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="ZoomIn"]/*'/>
    public void ZoomIn() {
      // Zooming goes through the time scale, which updates the shared time line.
      TimeScale.ZoomIn();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="ZoomOut"]/*'/>
    public void ZoomOut() {
      // Zooming out also goes through the time scale.
      TimeScale.ZoomOut();
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="ScrollLeft"]/*'/>
    public void ScrollLeft() {
      // Steps back by one unit of the last time scale row. With no rows, the step is zero and
      // nothing moves. If the subtraction goes below DateTime.MinValue, it throws, and the start
      // is clamped to MinValue.
      try {
        TimeSpan inc = GetSmallScrollBarIncrement();
        FirstVisibleTime -= inc;
      } catch (Exception) {
        FirstVisibleTime = DateTime.MinValue;
      }
    }
    
    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="ScrollRight"]/*'/>
    public void ScrollRight() {
      // Steps forward by one unit. If the result passes DateTime.MaxValue, the start is set so
      // that the visible range ends exactly at MaxValue.
      try {
        TimeSpan inc = GetSmallScrollBarIncrement();
        FirstVisibleTime += inc;
      }
      catch (Exception) {
        FirstVisibleTime = DateTime.MaxValue - VisibleDuration;
      }
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="ZoomToFit_System_Boolean"]/*'/>
    public void ZoomToFit(bool animate) {
      // Delegated to the sheet, which fits the view to its content, animated when requested.
      GanttSheet.ZoomToFit(animate);
    }

    /// <include file='../Doc/ScrollGanttSheet.xml' path='doc/method[@name="EnsureRowVisible_System_Int32"]/*'/>
    public void EnsureRowVisible(int rowIndex) {
      // The sheet scrolls vertically so that the row at this index is shown.
      GanttSheet.EnsureRowVisible(rowIndex);
    }

    #endregion
  }
}
