/*
 * Combines a row table, a splitter and a scrolling Gantt sheet with its time scale into one
 * Windows Forms control that shows rows on one side and their activities over time on the other.
 * The constructor builds both children through abstract factory methods, docks them, makes the
 * table the sheet's row controller and installs a default linear time line. Most public members
 * forward to one child or push one value into both children so the two halves look alike; several
 * events are re-raised with the chart as sender. Splitter width is tracked in _maxSplitterPos,
 * which resizing, dragging, double-clicking and SplitterPosition all keep up to date.
 * BeginInit/EndInit, BeginUpdate/EndUpdate and the time line setter are the calls whose pairing
 * and order matter.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using ILOG.Views;
using System.Xml.Serialization;
using ILOG.Views.Util;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Internal;

namespace ILOG.Views.Gantt.Windows.Forms {
  /// <summary>
  /// Abstract: a subclass supplies the concrete table and scrolling sheet, and this class wires
  /// them together. Events declared with a private backing delegate are invoked with this chart as
  /// sender. The other events add handlers straight to a child, so the sender and any mouse
  /// coordinates are whatever that child passes. For properties that set both children, the getter
  /// usually reads only one of them, so a value set directly on the other child is not reflected.
  /// </summary>
  [Designer("ILOG.Views.Gantt.Windows.Forms.Design.HierarchyChartDesigner")]
  [DefaultProperty("GanttModel")]
  [DefaultEvent("GanttSheetClick")]
  [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
  [SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
  [UIPermission(SecurityAction.Assert, Unrestricted = true)]
  public abstract class HierarchyChart:
    Control,
    System.ComponentModel.ISupportInitialize,
    ITimeScrollable,
    ITimeLine,
    IGanttRowController,
    IRowController {

    /// <summary>
    /// Row table docked beside the splitter. It is the sheet's row controller and the source read
    /// by the row, selection and most color getters.
    /// </summary>
    private GanttTable _table;
    /// <summary>
    /// Container that owns the GanttSheet and TimeScale exposed by this chart. It also reports the
    /// visible-duration and visible-width changes that the chart re-raises.
    /// </summary>
    private ScrollGanttSheet _scrollSheet;
    private Splitter _splitter;
    /// <summary>
    /// Table width the user last chose through a drag, a double-click or SplitterPosition. OnResize
    /// narrows the table below it when the chart is too small, and widens it back up to this value
    /// but never past it.
    /// </summary>
    private int _maxSplitterPos;
    /// <summary>
    /// Never null once the constructor has run: the setter puts a LinearTimeLine in place of null,
    /// and Dispose swaps in a fresh one. The ITimeLine forwarders and FirstVisibleTime therefore
    /// dereference it without checking.
    /// </summary>
    private ITimeLine _timeLine;
    /// <summary>
    /// True while _timeLine is the internally created LinearTimeLine. It decides whether the
    /// designer writes out TimeLine itself or FirstVisibleTime and VisibleDuration instead.
    /// </summary>
    private bool _defaultTimeLine;
    /// <summary>
    /// Set between BeginInit and EndInit. OnResize skips all splitter adjustment while it is true,
    /// so widths restored by the designer are not clamped against a half-restored control size.
    /// </summary>
    private bool _initializing;

    /// <summary>
    /// Constructor for subclasses, which always runs the license checks. Only code inside the
    /// assembly can reach the internal overload that skips them.
    /// </summary>
    protected HierarchyChart() : this(true) {}

    /// <summary>
    /// Called from the base constructor, before the subclass constructor body runs. Overrides must
    /// therefore not rely on fields the subclass sets in its own constructor. The result is
    /// dereferenced at once, so it must not be null.
    /// </summary>
    protected abstract GanttTable CreateGanttTable();
    /// <summary>
    /// Same timing rule as CreateGanttTable. The constructor subscribes to the returned sheet's
    /// GanttSheet and TimeScale straight away, so both must be available when this returns.
    /// </summary>
    protected abstract ScrollGanttSheet CreateScrollGanttSheet();

    [SecurityPermission(SecurityAction.InheritanceDemand, 
                        Unrestricted = true)]
    internal HierarchyChart(bool checkLicense) : base() {
      _table = CreateGanttTable();
      _table.SetDesignHost(this);
      _splitter = new Splitter();

      _scrollSheet = CreateScrollGanttSheet();
      _scrollSheet.SetDesignHost(this);
      // With checkLicense false, all three license validations are skipped. The children are still
      // created and wired the same way.
      if (checkLicense) {
        _table.ValidateLicense(typeof(ILOG.Views.Windows.Forms.TreeTable),
                               _table);
        _scrollSheet.GanttSheet.ValidateLicense(typeof(GanttSheet),
                                                _scrollSheet.GanttSheet);
        _scrollSheet.TimeScale.ValidateLicense(typeof(TimeScale),
                                               _scrollSheet.TimeScale);
      }

      // Keeps the table's column header height equal to the time scale height, so the first table
      // row starts at the same vertical offset as the first sheet row.
      TimeScale.SizeChanged += 
        new EventHandler(TimeScaleSizeChanged);
      // The sheet's duration and width notifications are relayed through DurationHasChanged and
      // VisibleWidthHasChanged, which re-raise them with the chart as sender.
      _scrollSheet.VisibleDurationChanged +=
        new System.EventHandler(DurationHasChanged);
      _scrollSheet.VisibleWidthChanged +=
        new System.EventHandler(VisibleWidthHasChanged);
      // Row-controller and model changes on the table are relayed the same way, so subscribers of
      // the chart's events see the chart rather than the table.
      _table.RowControllerChanged +=
        new RowControllerChangeEventHandler(RowControllerHasChanged);
      _table.GanttModelChanging +=
        new System.EventHandler(GanttModelIsChanging);
      _table.GanttModelChanged += 
        new System.EventHandler(GanttModelHasChanged);

      // These go through the chart's own setters, so each value reaches both children. They match
      // the DefaultValue attributes on the same properties, so the designer treats them as
      // unchanged.
      BackColor = SystemColors.Window;
      ForeColor = SystemColors.WindowText;
      HeaderBackColor = SystemColors.Control;
      HeaderForeColor = SystemColors.ControlText;
      FlatStyle = FlatStyle.Standard;

      // The table always shows a vertical scrollbar and never a horizontal one. Its visible width
      // is controlled by the splitter instead.
      _table.TabIndex = 1;
      _table.VScrollBar = ScrollBarVisibility.Visible;
      _table.HScrollBar = ScrollBarVisibility.Never;

      // Drags and double-clicks go through SplitterHasMoved and SplitterDoubleClick. Both update
      // _maxSplitterPos and raise SplitterPositionChanged.
      _splitter.BackColor = SystemColors.Control;
      _splitter.SplitterMoved += new SplitterEventHandler(SplitterHasMoved);
      _splitter.DoubleClick += new System.EventHandler(SplitterDoubleClick);

      // The table becomes the sheet's row controller, which is the link through which the sheet's
      // rows follow the table's rows.
      _scrollSheet.RowController = _table;

      // SizeChanged only fires on later changes, so the handler is called once here to set the
      // initial column header height.
      TimeScaleSizeChanged(TimeScale, EventArgs.Empty);

      // Any value other than Yes, Inherit included, docks the table and splitter on the left. The
      // sheet always fills what remains. OnRightToLeftChanged repeats this choice for later
      // changes.
      if (RightToLeft != RightToLeft.Yes) {
        _table.Dock = DockStyle.Left;
        _scrollSheet.Dock = DockStyle.Fill;
        _splitter.Dock = DockStyle.Left;
      } else {
        _table.Dock = DockStyle.Right;
        _scrollSheet.Dock = DockStyle.Fill;
        _splitter.Dock = DockStyle.Right;
      }

      
      // Windows Forms docks controls starting from the end of the Controls collection. The table,
      // added last, takes the edge first; the splitter docks next to it; and the sheet, added
      // first, fills the rest. Changing the order of the three Add calls changes this layout.
      // Layout is suspended so the three additions cause one layout pass.
      SuspendLayout();
      Controls.Add(_scrollSheet);
      Controls.Add(_splitter);
      Controls.Add(_table);
      ResumeLayout(true);

      // Read after ResumeLayout so it holds the width layout actually gave the table. That width
      // becomes the first preferred splitter position.
      _maxSplitterPos = GanttTable.Width;

      // Passing null makes the setter create the default LinearTimeLine, subscribe to it, hand it
      // to the sheet and set _defaultTimeLine.
      TimeLine = null;

      // A press on the sheet or the time scale moves focus to the table, so keyboard handling
      // stays with the table whichever half was clicked.
      GanttSheet.MouseDown +=
        new MouseEventHandler(ScrollGanttSheetMouseDown);
      TimeScale.MouseDown +=
        new MouseEventHandler(ScrollGanttSheetMouseDown);
      // Makes the chart selectable, then gives the initial focus request to the table.
      SetStyle(ControlStyles.Selectable, true);
      _table.Focus();
    }
    

    // Remove references
    protected override void Dispose(bool disposing) {
      // Only on explicit disposal: the chart unsubscribes from the current time line so that
      // line's events no longer hold a reference to it. An unattached LinearTimeLine then takes
      // its place so _timeLine stays non-null. The three children are disposed before the base
      // class finishes.
      if (disposing) {
        if (_timeLine is IComponent) {
          ((IComponent)_timeLine).Disposed -= 
            new System.EventHandler(DetachTimeLine);
        }
        _timeLine.TimeLineChanging -= 
          new TimeLineChangeEventHandler(TimeLineIsChanging);
        _timeLine.TimeLineChanged -= 
          new TimeLineChangeEventHandler(TimeLineHasChanged);
        _timeLine = new LinearTimeLine();
        if (_table != null) {
          _table.Dispose();
        }
        if (_scrollSheet != null) {
          _scrollSheet.Dispose();
        }
        if (_splitter != null) {
          _splitter.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Runs the given license check against both children, for callers in the assembly that
    /// validate types other than the chart's own.
    /// </summary>
    internal void ValidateLicense(Type type,
                                  object instance) {
      GanttTable.ValidateLicense(type, instance);
      ScrollGanttSheet.ValidateLicense(type, instance);
    }

    // Implementation of ISupportInitialize

    public void BeginInit() {
      _initializing = true;
      _table.BeginInit();
      _scrollSheet.BeginInit();
    }

    public void EndInit() {
      _scrollSheet.EndInit();
      _table.EndInit();
      _initializing = false;
    }

    /// <summary>
    /// Exposes the initialization flag to other classes in the assembly.
    /// </summary>
    internal bool IsInitializing {
      get {
        return _initializing;
      }
    }

    /// <summary>
    /// Internal access to the scrolling container, used by the color setters and by OnImageClick
    /// for hit testing.
    /// </summary>
    internal ScrollGanttSheet ScrollGanttSheet {
      get {
        return _scrollSheet;
      }
    }

    /// <summary>
    /// Hides Text from the property grid; reading and writing are unchanged.
    /// </summary>
    [Browsable(false)]
    public override string Text {
      get {
        return base.Text;
      }
      set {
        base.Text = value;
      }
    }

    /// <summary>
    /// Stored on the scrolling sheet; the chart keeps no copy.
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(true)]
    [Description("A Boolean value indicating whether the grid should be " +
                 "automatically adjusted with the time scale.")]
    public bool AutoGrid {
      get {
        return _scrollSheet.AutoGrid;
      }
      set {
        _scrollSheet.AutoGrid = value;
      }
    }

    /// <summary>
    /// Stored on the scrolling sheet; Localizable lets it vary per culture in designer resources.
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Localizable(true)]
    [Description("Indicates if scrolling is instantaneous or delayed until " +
                 "the user releases the mouse.")]
    public bool InstantTimeScrolling {
      get {
        return _scrollSheet.InstantTimeScrolling;
      }
      set {
        _scrollSheet.InstantTimeScrolling = value;
      }
    }

    /// <summary>
    /// Size used when the chart is created without an explicit size: 400 by 200 pixels.
    /// </summary>
    protected override System.Drawing.Size DefaultSize {
      get {
        return new Size(400, 200);
      }
    }

    /// <summary>
    /// Hidden from designer serialization so generated code does not write out the three internal
    /// children. The constructor already creates them.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new ControlCollection Controls {
      get {
        return base.Controls;
      }
    }

    /// <summary>
    /// Only the table and splitter change sides; the sheet keeps Fill. This test uses No, so
    /// Inherit falls to the else branch and docks right. Layout is suspended so both re-docks cause
    /// a single layout pass.
    /// </summary>
    protected override void OnRightToLeftChanged(EventArgs e) {
      base.OnRightToLeftChanged(e);
      SuspendLayout();
      if (RightToLeft == RightToLeft.No) {
        _table.Dock = DockStyle.Left;
        _splitter.Dock = DockStyle.Left;
      } else {
        _table.Dock = DockStyle.Right;
        _splitter.Dock = DockStyle.Right;
      }
      ResumeLayout();
    }

    /// <summary>
    /// Keeps the table at most as wide as the room left beside the splitter, and restores the
    /// preferred width when space returns. Example with SplitterWidth 3 and a preferred width of
    /// 200: at Width 150, 147 is less than 200, so the table becomes 147 and the event fires.
    /// Growing back to Width 400 gives min(200, 397) = 200, so the table returns to 200.
    /// _maxSplitterPos is unchanged either way.
    /// </summary>
    protected override void OnResize(EventArgs e) {
      base.OnResize(e);
      if (!_initializing) {
        if (Width - SplitterWidth < GanttTable.Width) {
          GanttTable.Width = Width - SplitterWidth;
          OnSplitterPositionChanged(EventArgs.Empty);
        } else {
          int newWidth = Math.Min(_maxSplitterPos, Width - SplitterWidth);
          if (newWidth != GanttTable.Width) {
            GanttTable.Width = newWidth;
            OnSplitterPositionChanged(EventArgs.Empty);
          }
        }
      }
    }

    /// <summary>
    /// The setter writes the chart, the table and the scrolling sheet. The getter reads only the
    /// chart's base value. RefreshProperties.All makes the property grid re-read everything
    /// afterwards.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(typeof(Color), "Window")]
    [Localizable(true)]
    [Category("Colors")]
    [Description("The background color.")]
    public override Color BackColor {
      get {
        return base.BackColor;
      }
      set {
        base.BackColor = value;
        GanttTable.BackColor = value;
        ScrollGanttSheet.BackColor = value;
      }
    }

    /// <summary>
    /// Goes through the setter so both children are reset along with the chart.
    /// </summary>
    public override void ResetBackColor() {
      BackColor = SystemColors.Window;
    }

    /// <summary>
    /// Backing list for SplitterPositionChanged, invoked only by OnSplitterPositionChanged.
    /// </summary>
    event EventHandler _splitterPositionChanged;

    [Description("Occurs when the position of the splitter is changed.")]
    [Category("Property Changed")]
    public event System.EventHandler SplitterPositionChanged {
      // Synchronized accessors lock the instance while the delegate list changes, so concurrent
      // subscribe and unsubscribe calls do not lose handlers.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        _splitterPositionChanged += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        _splitterPositionChanged -= value;
      }
    }

    /// <summary>
    /// Read and written on the table only; the sheet is not touched. The empty AmbientValue marks
    /// an unset color for the designer.
    /// </summary>
    [AmbientValue(typeof(Color), "")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The background color for rows groups.")]
    public Color GroupBackColor {
      get {
        return GanttTable.GroupBackColor;
      }
      set {
        GanttTable.GroupBackColor = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the GroupBackColor property is changed " +
                 "on the control.")]
    public event System.EventHandler GroupBackColorChanged {
      add {
        GanttTable.GroupBackColorChanged += value;
      }
      remove {
        GanttTable.GroupBackColorChanged -= value;
      }
    }

    /// <summary>
    /// Finds the table's own GroupBackColor descriptor so the table's default rules decide whether
    /// the chart writes this property. If the table has no such property, nothing is written.
    /// </summary>
    private bool ShouldSerializeGroupBackColor() {
      PropertyDescriptorCollection properties =
        TypeDescriptor.GetProperties(GanttTable);

      PropertyDescriptor descriptor = 
        properties["GroupBackColor"];
      if (descriptor == null) {
        return false;
      } else {
        return descriptor.ShouldSerializeValue(GanttTable);
      }
    }

    [AmbientValue(typeof(Color), "")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The alternating background color.")]
    public Color AlternatingBackColor {
      // The setter writes both the table and the sheet. The getter and the Changed event come from
      // the table alone.
      get {
        return GanttTable.AlternatingBackColor;
      }
      set {
        GanttTable.AlternatingBackColor = value;
        this.GanttSheet.AlternatingBackColor = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the AlternatingBackColor property is changed " +
                 "on the control.")]
    public event System.EventHandler AlternatingBackColorChanged {
      add {
        GanttTable.AlternatingBackColorChanged += value;
      }
      remove {
        GanttTable.AlternatingBackColorChanged -= value;
      }
    }

    /// <summary>
    /// Same delegation as ShouldSerializeGroupBackColor, applied to the table's
    /// AlternatingBackColor descriptor.
    /// </summary>
    private bool ShouldSerializeAlternatingBackColor() {
      PropertyDescriptorCollection properties =
        TypeDescriptor.GetProperties(GanttTable);

      PropertyDescriptor descriptor = 
        properties["AlternatingBackColor"];
      if (descriptor == null) {
        return false;
      } else {
        return descriptor.ShouldSerializeValue(GanttTable);
      }
    }

    /// <summary>
    /// Like BackColor: the setter writes the chart and both children, and the getter returns the
    /// chart's base value.
    /// </summary>
    [DefaultValue(typeof(Color), "WindowText")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The foreground color.")]
    public override Color ForeColor {
      get {
        return base.ForeColor;
      }
      set {
        base.ForeColor = value;
        GanttTable.ForeColor = value;
        ScrollGanttSheet.ForeColor = value;
      }
    }

    /// <summary>
    /// Goes through the setter so the reset also reaches the table and the sheet.
    /// </summary>
    public override void ResetForeColor() {
      ForeColor = SystemColors.WindowText;
    }

    /// <summary>
    /// Fills the area below the last row in both halves. The getter reads the table's value.
    /// </summary>
    [DefaultValue(typeof(Color), "AppWorkspace")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The color of the non-row area of the chart.")]
    public Color BackgroundColor {
      get {
        return GanttTable.BackgroundColor;
      }
      set {
        GanttTable.BackgroundColor = value;
        ScrollGanttSheet.BackgroundColor = value;
      }
    }
 
    [Category("Property Changed")]
    [Description("Occurs when the BackgroundColor property is changed " +
                 "on the control.")]
    public event System.EventHandler BackgroundColorChanged {
      add {
        GanttTable.BackgroundColorChanged += value;
      }
      remove {
        GanttTable.BackgroundColorChanged -= value;
      }
    }

    /// <summary>
    /// Horizontal grid color, applied to the table and the GanttSheet together so row lines
    /// continue across the splitter.
    /// </summary>
    [DefaultValue(typeof(Color), "Control")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The color of grid lines.")]
    public Color GridLineColor {
      get {
        return GanttTable.GridLineColor;
      }
      set {
        GanttTable.GridLineColor = value;
        this.GanttSheet.GridLineColor = value;
      }
    }
 
    [Category("Property Changed")]
    [Description("Occurs when the GridLineColor property is changed " +
                 "on the control.")]
    public event System.EventHandler GridLineColorChanged {
      add {
        GanttTable.GridLineColorChanged += value;
      }
      remove {
        GanttTable.GridLineColorChanged -= value;
      }
    }

    /// <summary>
    /// Shared by the table's headers and the time scale background, so the header strip looks the
    /// same on both sides.
    /// </summary>
    [DefaultValue(typeof(Color), "Control")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The background color of row header, column headers and " +
                 "time scale.")]
    public Color HeaderBackColor {
      get {
        return _table.HeaderBackColor;
      }
      set {
        _table.HeaderBackColor = value;
        TimeScale.BackColor = value;
      }
    }
 
    [Category("Property Changed")]
    [Description("Occurs when the HeaderBackColor property is changed " +
                 "on the control.")]
    public event System.EventHandler HeaderBackColorChanged {
      add {
        _table.HeaderBackColorChanged += value;
      }
      remove {
        _table.HeaderBackColorChanged -= value;
      }
    }

    /// <summary>
    /// Text color of the same header strip: table headers and time scale.
    /// </summary>
    [DefaultValue(typeof(Color), "ControlText")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The foreground color of row headers, column headers and " +
                 "time scale.")]
    public Color HeaderForeColor {
      get {
        return _table.HeaderForeColor;
      }
      set {
        _table.HeaderForeColor = value;
        TimeScale.ForeColor = value;
      }
    }
 
    [Category("Property Changed")]
    [Description("Occurs when the HeaderForeColor property is changed " +
                 "on the control.")]
    public event System.EventHandler HeaderForeColorChanged {
      add {
        _table.HeaderForeColorChanged += value;
      }
      remove {
        _table.HeaderForeColorChanged -= value;
      }
    }

    /// <summary>
    /// Selected rows are painted with this color in both halves. The getter and event come from the
    /// table.
    /// </summary>
    [DefaultValue(typeof(Color), "Highlight")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The background color of selected rows.")]
    public Color SelectionBackColor {
      get {
        return GanttTable.SelectionBackColor;
      }
      set {
        GanttTable.SelectionBackColor = value;
        this.GanttSheet.SelectionBackColor = value;
      }
    }
 
    [Category("Property Changed")]
    [Description("Occurs when the SelectionBackColor property is changed " +
                 "on the control.")]
    public event System.EventHandler SelectionBackColorChanged {
      add {
        GanttTable.SelectionBackColorChanged += value;
      }
      remove {
        GanttTable.SelectionBackColorChanged -= value;
      }
    }

    /// <summary>
    /// Text color counterpart of SelectionBackColor, applied to the same two controls.
    /// </summary>
    [DefaultValue(typeof(Color), "HighlightText")]
    [Category("Colors")]
    [Localizable(true)]
    [Description("The foreground color of selected rows.")]
    public Color SelectionForeColor {
      get {
        return GanttTable.SelectionForeColor;
      }
      set {
        GanttTable.SelectionForeColor = value;
        this.GanttSheet.SelectionForeColor = value;
      }
    }
 
    [Category("Property Changed")]
    [Description("Occurs when the SelectionForeColor property is changed " +
                 "on the control.")]
    public event System.EventHandler SelectionForeColorChanged {
      add {
        GanttTable.SelectionForeColorChanged += value;
      }
      remove {
        GanttTable.SelectionForeColorChanged -= value;
      }
    }

    /// <summary>
    /// The getter reads the GanttSheet while the setter writes the sheet and the table. The chart's
    /// own base background image is never set here.
    /// </summary>
    [DefaultValue(null)]
    [Category("Appearance")]
    [Localizable(true)]
    [Description("The background image of the control.")]
    public override Image BackgroundImage {
      get {
        return this.GanttSheet.BackgroundImage;
      }
      set {
        GanttSheet.BackgroundImage = value;
        GanttTable.BackgroundImage = value;
      }
    }

    /// <summary>
    /// Hidden from the property grid; it affects only the chart's base value, not the children's
    /// images.
    /// </summary>
    [Browsable(false)]
    public override ImageLayout BackgroundImageLayout {
      get {
        return base.BackgroundImageLayout;
      }
      set {
        base.BackgroundImageLayout = value;
      }
    }

    /// <summary>
    /// Both children get the same border. SplitterDoubleClick reads the table's border style to add
    /// the border width to its fitted width.
    /// </summary>
    [DefaultValue(BorderStyle.Fixed3D)]
    [Category("Appearance")]
    [Localizable(true)]
    [Description("The border style of the control.")]
    public BorderStyle BorderStyle {
      get {
        return _table.BorderStyle;
      }
      set {
        _table.BorderStyle = value;
        _scrollSheet.BorderStyle = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the BorderStyle property is changed " +
                 "on the control.")]
    public event System.EventHandler BorderStyleChanged {
      add {
        GanttTable.BorderStyleChanged += value;
      }
      remove {
        GanttTable.BorderStyleChanged -= value;
      }
    }

    /// <summary>
    /// Horizontal line style, kept identical on the table and the GanttSheet.
    /// </summary>
    [DefaultValue(GridLineStyle.Solid)]
    [Category("Appearance")]
    [Localizable(true)]
    [Description("The style of horizontal grid lines.")]
    public GridLineStyle GridLineStyle {
      get {
        return GanttTable.GridLineStyle;
      }
      set {
        GanttTable.GridLineStyle = value;
        this.GanttSheet.GridLineStyle = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the GridLineStyle property is changed on the control.")]
    public event System.EventHandler GridLineStyleChanged {
      add {
        GanttTable.GridLineStyleChanged += value;
      }
      remove {
        GanttTable.GridLineStyleChanged -= value;
      }
    }

    /// <summary>
    /// Setting it changes only the base font. OnFontChanged then copies it to the children. The
    /// whole grid is refreshed after a change.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public override Font Font {
      get {
        return base.Font;
      }
      set {
        base.Font = value;
      }
    }

    [Category("Appearance")]
    [Localizable(true)]
    [AmbientValue(null)]
    [Description("The font used for headers.")]
    public Font HeaderFont {
      get {
        return GanttTable.HeaderFont;
      }
      set {
        GanttTable.HeaderFont = value;
        TimeScale.Font = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the HeaderFont property is changed " +
                 "on the control.")]
    public event System.EventHandler HeaderFontChanged {
      add {
        GanttTable.HeaderFontChanged += value;
      }
      remove {
        GanttTable.HeaderFontChanged -= value;
      }
    }

    /// <summary>
    /// Lets the table's HeaderFont descriptor decide whether the chart serializes HeaderFont. A
    /// missing descriptor means it is not written.
    /// </summary>
    private bool ShouldSerializeHeaderFont() {
      PropertyDescriptorCollection properties =
        TypeDescriptor.GetProperties(GanttTable);

      PropertyDescriptor descriptor = 
        properties["HeaderFont"];
      if (descriptor == null) {
        return false;
      } else {
        return descriptor.ShouldSerializeValue(GanttTable);
      }
    }

    /// <summary>
    /// Windows Forms also calls this when an inherited parent font changes. The children therefore
    /// follow ambient fonts as well as explicit assignments.
    /// </summary>
    protected override void OnFontChanged(EventArgs e) {
      base.OnFontChanged(e);
      GanttTable.Font = Font;
      GanttSheet.Font = Font;
    }

    /// <summary>
    /// Header drawing mode for the table and the time scale together.
    /// </summary>
    [DefaultValue(FlatStyle.Standard)]
    [Category("Appearance")]
    [Localizable(true)]
    [Description("The drawing mode for headers.")]
    public FlatStyle FlatStyle {
      get {
        return GanttTable.FlatStyle;
      }
      set {
        GanttTable.FlatStyle = value;
        TimeScale.FlatStyle = value;
      }
    }

    /// <summary>
    /// Reads the table's width. Negative values throw. Larger values are cut to the chart's full
    /// Width, not Width minus SplitterWidth. Example: at Width 300, assigning 500 stores 300. A
    /// real change also becomes the preferred width in _maxSplitterPos and raises
    /// SplitterPositionChanged; assigning the current width does nothing.
    /// </summary>
    [Category("Layout")]
    [Localizable(true)]
    [Description("The position of the splitter.")]
    public int SplitterPosition {
      get {
        return _table.Width;
      }
      set {
        if (value < 0)
          throw new ArgumentOutOfRangeException("value",
                                                "SplitterPosition cannot be negative");
        value = Math.Min(value, Width);
        if (SplitterPosition != value) {
          _table.Width = value;
          _maxSplitterPos = value;
          OnSplitterPositionChanged(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Negative widths throw. OnResize and SplitterDoubleClick subtract this width from the chart
    /// width to get the room left for the table.
    /// </summary>
    [DefaultValue(3)]
    [Category("Layout")]
    [Localizable(true)]
    [Description("The width of the splitter.")]
    public int SplitterWidth {
      get {
        return _splitter.Width;
      }
      set {
        if (value < 0)
          throw new ArgumentOutOfRangeException("value",
                                                "SplitterWidth cannot be negative");
        if (SplitterWidth != value) {
          _splitter.Width = value;
        }
      }
    }

    /// <summary>
    /// A user drag makes the table's resulting width the new preferred width, so later resizes
    /// restore it.
    /// </summary>
    private void SplitterHasMoved(object sender, 
                                  SplitterEventArgs e) {
      _maxSplitterPos = GanttTable.Width;
      OnSplitterPositionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Fits the table to its content: the row header width when row headers are visible, plus all
    /// column widths, minus the horizontal scroll offset, plus the border on both sides, plus one
    /// pixel. Example: headers 35 and columns 100 and 80 give 215; Fixed3D adds 2 * 2 and then 1,
    /// giving 220. At Width 500 with a 3-pixel splitter, min(497, 220) = 220 becomes both the width
    /// and the preferred position.
    /// </summary>
    private void SplitterDoubleClick(object sender, 
                                     System.EventArgs e) {
      int width = GanttTable.RowHeadersVisible ? GanttTable.RowHeaderWidth : 0;
      foreach (TableColumn column in GanttTable.Columns) {
        width += column.Width;
      }
      int space;
      switch (GanttTable.BorderStyle) {
        case BorderStyle.Fixed3D:
          space = 2;
          break;
        case BorderStyle.FixedSingle:
          space = 1;
          break;
        default:
          space = 0;
          break;
      }
      GanttTable.Width = 
        Math.Min(Width - _splitter.Width, 
                 width - GanttTable.HorizontalOffset + (2 * space) + 1);
      _maxSplitterPos = GanttTable.Width;
      OnSplitterPositionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Single raise point for every splitter change: resize, drag, double-click and the
    /// SplitterPosition setter. Subclasses can override it to react before subscribers do.
    /// </summary>
    protected virtual void OnSplitterPositionChanged(EventArgs e) {
      if (_splitterPositionChanged != null) {
        _splitterPositionChanged(this, e);
      }
    }

    /// <summary>
    /// Stored as the splitter's Enabled state. When false, the user cannot drag the splitter, but
    /// SplitterPosition and resizing still change the width.
    /// </summary>
    [Localizable(true)]
    [DefaultValue(true)]
    [Category("Behavior")]
    [Description("Indicates whether the splitter can be moved.")]
    public bool CanMoveSplitter {
      get {
        return _splitter.Enabled;
      }
      set {
        _splitter.Enabled = value;
      }
    }

    /// <summary>
    /// Applied to the table and the scrolling sheet together; the getter reads the table.
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Specifies if the text rendering should be compatible with " +
                 "old version of Gantt for .NET")]
    public bool UseCompatibleTextRendering {
      get {
        return GanttTable.UseCompatibleTextRendering;
      }
      set {
        GanttTable.UseCompatibleTextRendering = value;
        _scrollSheet.UseCompatibleTextRendering = value;
      }
    }

    /// <summary>
    /// These click events attach handlers directly to a child control. Handlers therefore receive
    /// that child's notifications, not the chart's own Click.
    /// </summary>
    [Category("Action")]
    [Description("Occurs when the Gantt table is clicked.")]
    public event System.EventHandler GanttTableClick {
      add {
        GanttTable.Click += value;
      }
      remove {
        GanttTable.Click -= value;
      }
    }

    [Category("Action")]
    [Description("Occurs when the Gantt sheet is clicked.")]
    public event System.EventHandler GanttSheetClick {
      add {
        this.GanttSheet.Click += value;
      }
      remove {
        this.GanttSheet.Click -= value;
      }
    }

    [Category("Action")]
    [Description("Occurs when the time scale is clicked.")]
    public event System.EventHandler TimeScaleClick {
      add {
        TimeScale.Click += value;
      }
      remove {
        TimeScale.Click -= value;
      }
    }

    [Category("Action")]
    [Description("Occurs when the Gantt table is double-clicked.")]
    public event System.EventHandler GanttTableDoubleClick {
      add {
        GanttTable.DoubleClick += value;
      }
      remove {
        GanttTable.DoubleClick -= value;
      }
    }


    [Category("Action")]
    [Description("Occurs when the Gantt sheet is double-clicked.")]
    public event System.EventHandler GanttSheetDoubleClick {
      add {
        this.GanttSheet.DoubleClick += value;
      }
      remove {
        this.GanttSheet.DoubleClick -= value;
      }
    }

    [Category("Action")]
    [Description("Occurs when the time scale is double-clicked.")]
    public event System.EventHandler TimeScaleDoubleClick {
      add {
        TimeScale.DoubleClick += value;
      }
      remove {
        TimeScale.DoubleClick -= value;
      }
    }

    /// <summary>
    /// Handlers go to the child itself, so by Windows Forms convention the mouse coordinates are
    /// relative to that child, not to the chart.
    /// </summary>
    [Category("Mouse")]
    [Description("Occurs when the mouse pointer is over the Gantt Table and " +	
    "the mouse button is pressed.")]
    public event System.Windows.Forms.MouseEventHandler GanttTableMouseDown {
      add {
        GanttTable.MouseDown += value;
      }
      remove {
        GanttTable.MouseDown -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer is over the Gantt sheet " +	
    "and the mouse button is pressed.")]
    public event System.Windows.Forms.MouseEventHandler GanttSheetMouseDown {
      add {
        this.GanttSheet.MouseDown += value;
      }
      remove {
        this.GanttSheet.MouseDown -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer is over the time scale and " +	
    "the mouse button is pressed.")]
    public event System.Windows.Forms.MouseEventHandler TimeScaleMouseDown {
      add {
        TimeScale.MouseDown += value;
      }
      remove {
        TimeScale.MouseDown -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer enters the Gantt table.")]
    public event System.EventHandler GanttTableMouseEnter {
      add {
        GanttTable.MouseEnter += value;
      }
      remove {
        GanttTable.MouseEnter -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer enters the Gantt sheet.")]
    public event System.EventHandler GanttSheetMouseEnter {
      add {
        this.GanttSheet.MouseEnter += value;
      }
      remove {
        this.GanttSheet.MouseEnter -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer enters the time scale.")]
    public event System.EventHandler TimeScaleMouseEnter {
      add {
        TimeScale.MouseEnter += value;
      }
      remove {
        TimeScale.MouseEnter -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer hovers over the " +
                 "Gantt table.")]
    public event System.EventHandler GanttTableMouseHover {
      add {
        GanttTable.MouseHover += value;
      }
      remove {
        GanttTable.MouseHover -= value;
      }
    }
      
    [Category("Mouse")]
    [Description("Occurs when the mouse pointer hovers over the Gantt sheet.")]
    public event System.EventHandler GanttSheetMouseHover {
      add {
        this.GanttSheet.MouseHover += value;
      }
      remove {
        this.GanttSheet.MouseHover -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer hovers over the time scale.")]
    public event System.EventHandler TimeScaleMouseHover {
      add {
        TimeScale.MouseHover += value;
      }
      remove {
        TimeScale.MouseHover -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer leaves the Gantt table.")]
    public event System.EventHandler GanttTableMouseLeave {
      add {
        GanttTable.MouseLeave += value;
      }
      remove {
        GanttTable.MouseLeave -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer leaves the Gantt sheet.")]
    public event System.EventHandler GanttSheetMouseLeave {
      add {
        this.GanttSheet.MouseLeave += value;
      }
      remove {
        this.GanttSheet.MouseLeave -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer leaves the time scale.")]
    public event System.EventHandler TimeScaleMouseLeave {
      add {
        TimeScale.MouseLeave += value;
      }
      remove {
        TimeScale.MouseLeave -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer is moved over the " +
                 "Gantt table.")]
    public event System.Windows.Forms.MouseEventHandler GanttTableMouseMove {
      add {
        GanttTable.MouseMove += value;
      }
      remove {
        GanttTable.MouseMove -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer is moved over the " +
                 "Gantt sheet.")]
    public event System.Windows.Forms.MouseEventHandler GanttSheetMouseMove {
      add {
        this.GanttSheet.MouseMove += value;
      }
      remove {
        this.GanttSheet.MouseMove -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer is moved over the " +
                 "time scale.")]
    public event System.Windows.Forms.MouseEventHandler TimeScaleMouseMove {
      add {
        TimeScale.MouseMove += value;
      }
      remove {
        TimeScale.MouseMove -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer is over the Gantt table " +
    "and a mouse button is released.")]
    public event System.Windows.Forms.MouseEventHandler GanttTableMouseUp {
      add {
        GanttTable.MouseUp += value;
      }
      remove {
        GanttTable.MouseUp -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer is over the Gantt sheet " +
    "and a mouse button is released.")]
    public event System.Windows.Forms.MouseEventHandler GanttSheetMouseUp {
      add {
        this.GanttSheet.MouseUp += value;
      }
      remove {
        this.GanttSheet.MouseUp -= value;
      }
    }

    [Category("Mouse")]
    [Description("Occurs when the mouse pointer is over the time scale " +
    "and a mouse button is released.")]
    public event System.Windows.Forms.MouseEventHandler TimeScaleMouseUp {
      add {
        TimeScale.MouseUp += value;
      }
      remove {
        TimeScale.MouseUp -= value;
      }
    }

    /// <summary>
    /// Expand and collapse events come from the table, which owns the tree state for both halves.
    /// </summary>
    [Category("Behavior")]
    [Description("Occurs when a node is being expanded or collapsed.")]
    public event NodeStateChangeEventHandler NodeStateChanging {
      add {
        GanttTable.NodeStateChanging += value;
      }
      remove {
        GanttTable.NodeStateChanging -= value;
      }
    }

    [Category("Behavior")]
    [Description("Event fired after a node has been expanded or collapsed.")]
    public event NodeStateChangeEventHandler NodeStateChanged {
      add {
        GanttTable.NodeStateChanged += value;
      }
      remove {
        GanttTable.NodeStateChanged -= value;
      }
    }

    /// <summary>
    /// Applies only to table cells. Drawing is then done through DrawGanttTableCell.
    /// </summary>
    [Category("Behavior")]
    [Localizable(true)]
    [DefaultValue(false)]
    [Description("Indicates if the user will handle the painting of table cells.")]
    public bool GanttTableOwnerDraw {
      get {
        return GanttTable.OwnerDraw;
      }
      set {
        GanttTable.OwnerDraw = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the GanttTableOwnerDraw property is changed " +
    "on the control.")]
    public event System.EventHandler GanttTableOwnerDrawChanged {
      add {
        GanttTable.OwnerDrawChanged += value;
      }
      remove {
        GanttTable.OwnerDrawChanged -= value;
      }
    }

    [Category("Behavior")]
    [Description("Occurs when the table draw cells in owner draw mode.")]
    public event DrawTableCellEventHandler DrawGanttTableCell {
      add {
        GanttTable.DrawTableCell += value;
      }
      remove {
        GanttTable.DrawTableCell -= value;
      }
    }

    /// <summary>
    /// The table and the GanttSheet get the same selection mode; the getter and event come from the
    /// table.
    /// </summary>
    [Localizable(true)]
    [DefaultValue(true)]
    [Browsable(true)]
    [Category("Behavior")]
    [Description("Allows multiple rows to be selected." )]
    public bool MultiSelect {
      get {
        return GanttTable.MultiSelect;
      }
      set {
        GanttTable.MultiSelect = value;
        this.GanttSheet.MultiSelect = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the MultiSelect property is changed " +
    "on the control.")]
    public event System.EventHandler MultiSelectChanged {
      add {
        GanttTable.MultiSelectChanged += value;
      }
      remove {
        GanttTable.MultiSelectChanged -= value;
      }
    }

    /// <summary>
    /// Content serialization writes the columns themselves into designer code. The internal
    /// ShouldSerialize and Reset methods below pass the decision to the table.
    /// </summary>
    [Category("Appearance")]
    [Editor("ILOG.Views.Windows.Forms.Design.TableColumnCollectionEditor", 
            typeof(System.Drawing.Design.UITypeEditor))]
    [MergableProperty(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The collection of columns of the table.")]
    public TableColumnCollection TableColumns {
      get {
        return GanttTable.Columns;
      }
    }

    internal bool ShouldSerializeTableColumns() {
      return GanttTable.ShouldSerializeColumns();
    }

    internal void ResetTableColumns() {
      GanttTable.ResetColumns();
    }

    /// <summary>
    /// Stored on the table. The AmbientValue of -1 marks an unset height for the designer.
    /// </summary>
    [AmbientValue(-1)]
    [Category("Layout")]
    [Localizable(true)]
    [Browsable(true)]
    [Description("The preferred height of rows." )]
    public int PreferredRowHeight {
      get {
        return GanttTable.PreferredRowHeight;
      }
      set {
        GanttTable.PreferredRowHeight = value;
      }
    }

    /// <summary>
    /// Asks the table's PreferredRowHeight descriptor whether the value differs from its default.
    /// </summary>
    private bool ShouldSerializePreferredRowHeight() {
      PropertyDescriptorCollection properties =
        TypeDescriptor.GetProperties(GanttTable);
      return properties["PreferredRowHeight"].ShouldSerializeValue(GanttTable);
    }

    /// <summary>
    /// Also feeds the fitted width in SplitterDoubleClick while row headers are visible.
    /// </summary>
    [DefaultValue(35)]
    [Category("Layout")]
    [Localizable(true)]
    [Description("The width of the row headers of the table.")]
    public int RowHeaderWidth {
      get {
        return GanttTable.RowHeaderWidth;
      }
      set {
        GanttTable.RowHeaderWidth = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the RowHeaderWidth property is changed " +
    "on the control.")]
    public event System.EventHandler RowHeaderWidthChanged {
      add {
        GanttTable.RowHeaderWidthChanged += value;
      }
      remove {
        GanttTable.RowHeaderWidthChanged -= value;
      }
    }

    [DefaultValue(true)]
    [Category("Layout")]
    [Localizable(true)]
    [Description("The visibility of row headers.")]
    public bool RowHeadersVisible {
      get {
        return GanttTable.RowHeadersVisible;
      }
      set {
        GanttTable.RowHeadersVisible = value;
      }
    }
 
    [Category("Property Changed")]
    [Description("Occurs when the RowHeadersVisible property is changed " +
    "on the control.")]
    public event System.EventHandler RowHeadersVisibleChanged {
      add {
        GanttTable.RowHeadersVisibleChanged += value;
      }
      remove {
        GanttTable.RowHeadersVisibleChanged -= value;
      }
    }

    [Browsable(true)]
    [Localizable(true)]
    [DefaultValue(true)]
    [Category("Behavior")]
    [Description("Indicates whether the user can resize rows " +
                 "using the mouse pointer.")]
    public bool CanResizeRows {
      get {
        return GanttTable.CanResizeRows;
      }
      set {
        GanttTable.CanResizeRows = value;
      }
    }
 
    [Category("Property Changed")]
    [Description("Occurs when the CanResizeRows property is changed " +
    "on the control.")]
    public event System.EventHandler CanResizeRowsChanged {
      add {
        GanttTable.CanResizeRowsChanged += value;
      }
      remove {
        GanttTable.CanResizeRowsChanged -= value;
      }
    }

    [Browsable(true)]
    [Localizable(true)]
    [DefaultValue(true)]
    [Category("Behavior")]
    [Description("Indicates if the columns of the table can be resized " +
                 "with the mouse.")]
    public bool CanResizeTableColumns {
      get {
        return GanttTable.CanResizeColumns;
      }
      set {
        GanttTable.CanResizeColumns = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the CanResizeTableColumns property is " +
    "changed on the control.")]
    public event System.EventHandler CanResizeTableColumnsChanged {
      add {
        GanttTable.CanResizeColumnsChanged += value;
      }
      remove {
        GanttTable.CanResizeColumnsChanged -= value;
      }
    }

    [Browsable(true)]
    [Localizable(true)]
    [DefaultValue(true)]
    [Category("Behavior")]
    [Description("Indicates if the columns of the table can be moved " +
                 "with the mouse.")]
    public bool CanMoveTableColumns {
      get {
        return GanttTable.CanMoveColumns;
      }
      set {
        GanttTable.CanMoveColumns = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the CanMoveTableColumns property is changed " +
    "on the control.")]
    public event System.EventHandler CanMoveTableColumnsChanged {
      add {
        GanttTable.CanMoveColumnsChanged += value;
      }
      remove {
        GanttTable.CanMoveColumnsChanged -= value;
      }
    }

    /// <summary>
    /// Direct access to the table for members the chart does not forward. It is hidden from the
    /// designer because it is constructed internally.
    /// </summary>
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public GanttTable GanttTable {
      get {
        return _table;
      }
    }

    /// <summary>
    /// Filter text is kept by the table. SetRowFilter passes an object filter to the same table.
    /// </summary>
    [DefaultValue("")]
    [Category("Data")]
    [Localizable(true)]
    [Description("A filter expression to show subsets of rows depending " +
    "on their column values.")]
    public string RowFilter {
      get {
        return GanttTable.RowFilter;
      }
      set {
        GanttTable.RowFilter = value;
      }
    }

    public void SetRowFilter(IRowFilter filter) {
      GanttTable.SetRowFilter(filter);
    }

    [Browsable(false)]
    public bool GanttTableNeedsMapping {
      get {
        return GanttTable.NeedsMapping;
      }
    }

    public void ResetGanttTableView() {
      GanttTable.ResetView();
    }

    /// <summary>
    /// Sorting happens in the table. The two shorter overloads pass a null node and depth -1 to the
    /// table's full overloads.
    /// </summary>
    public void SortRows(object node, 
                         string mappingName, 
                         bool ascending,
                         int depth) {
      GanttTable.SortRows(node, mappingName, ascending, depth);
    }

    public void SortRows(string mappingName, 
                         bool ascending) {
      GanttTable.SortRows(null, mappingName, ascending, -1);
    }

    public void SortRows(object node, 
                         System.Collections.IComparer comparer,
                         int depth) {
      GanttTable.SortRows(node, comparer, depth);
    }

    public void SortRows(System.Collections.IComparer comparer) {
      GanttTable.SortRows(null, comparer, -1);
    }

    /// <summary>
    /// Grouping is delegated to the table.
    /// </summary>
    public void SetRowGroup(IRowGroup group) {
      GanttTable.SetRowGroup(group);
    }

    /// <summary>
    /// The time-based sheet inside the scrolling container, hidden from the designer like
    /// GanttTable.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public GanttSheet GanttSheet {
      get {
        return _scrollSheet.GanttSheet;
      }
    }

    /// <summary>
    /// Applies only to sheet rows. Drawing is then done through DrawGanttSheetRow.
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(false)]
    [Localizable(true)]
    [Description("Indicates if the user will handle the painting of Gantt sheet rows." )]
    public bool GanttSheetOwnerDraw {
      get {
        return this.GanttSheet.OwnerDraw;
      }
      set {
        this.GanttSheet.OwnerDraw = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the GanttSheetOwnerDraw property is changed " +
    "on the control.")]
    public event System.EventHandler GanttSheetOwnerDrawChanged {
      add {
        this.GanttSheet.OwnerDrawChanged += value;
      }
      remove {
        this.GanttSheet.OwnerDrawChanged -= value;
      }
    }

    [Category("Behavior")]
    [Description("Occurs when the Gantt sheet draws rows " +
                 "in owner draw mode.")]
    public event 
      ILOG.Views.Gantt.Windows.Forms.DrawGanttSheetRowEventHandler
      DrawGanttSheetRow {
      add {
        this.GanttSheet.DrawRow += value;
      }
      remove {
        this.GanttSheet.DrawRow -= value;
      }
    }

    /// <summary>
    /// Stored on the GanttSheet. -1 is the ambient value, and the sheet decides whether it is
    /// serialized.
    /// </summary>
    [AmbientValue(-1)]
    [Category("Layout")]
    [Description("The height of activity bars.")]
    public int ActivityBarHeight {
      get {
        return this.GanttSheet.ActivityBarHeight;
      }
      set {
        this.GanttSheet.ActivityBarHeight = value;
      }
    }

    private bool ShouldSerializeActivityBarHeight() {
      return this.GanttSheet.ShouldSerializeActivityBarHeight();
    }

    [Category("Property Changed")]
    [Description("Occurs when the ActivityBarHeight property is changed " +
    "on the control.")]
    public event System.EventHandler ActivityBarHeightChanged {
      add {
        this.GanttSheet.ActivityBarHeightChanged += value;
      }
      remove {
        this.GanttSheet.ActivityBarHeightChanged -= value;
      }
    }

    /// <summary>
    /// Content-serialized collection owned by the GanttSheet and edited with a dedicated collection
    /// editor.
    /// </summary>
    [Category("Appearance")]
    [MergableProperty(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(
      "ILOG.Views.Gantt.Windows.Forms.Design.ActivityBarStyleCollectionEditor", 
      typeof(System.Drawing.Design.UITypeEditor))]
    [Description("The collection of styles for activities.")]
    public ActivityBarStyleCollection ActivityBarStyles {
      get {
        return this.GanttSheet.ActivityBarStyles;
      }
    }

    private bool ShouldSerializeActivityBarStyles() {
      return this.GanttSheet.ShouldSerializeActivityBarStyles();
    }

    /// <summary>
    /// Passes DesignMode so the sheet can reset differently inside the designer.
    /// </summary>
    public void ResetActivityBarStyles() {
      this.GanttSheet.ResetActivityBarStyles(DesignMode);
    }

    /// <summary>
    /// The private ShouldSerialize and Reset pairs for the cursors below are found by the designer
    /// through their naming pattern. Each one passes the decision to the GanttSheet.
    /// </summary>
    [Browsable(true)]
    [Category("Behavior")]
    [Description("The cursor used to indicate that an activity can be moved in " +
                 "the Gantt sheet.")]
    public Cursor MoveCursor {
      get {
        return this.GanttSheet.MoveCursor;
      }
      set {
        this.GanttSheet.MoveCursor = value;
      }
    }

    private bool ShouldSerializeMoveCursor() {
      return this.GanttSheet.ShouldSerializeMoveCursor();
    }

    private void ResetMoveCursor() {
      this.GanttSheet.ResetMoveCursor();
    }

    [Category("Property Changed")]
    [Description("Occurs when the MoveCursor property is changed " +
    "on the control.")]
    public event System.EventHandler MoveCursorChanged {
      add {
        this.GanttSheet.MoveCursorChanged += value;
      }
      remove {
        this.GanttSheet.MoveCursorChanged -= value;
      }
    }

    [Browsable(true)]
    [Category("Behavior")]
    [Description("The cursor used to move an activity.")]
    public Cursor MoveActivityCursor {
      get {
        return this.GanttSheet.MoveActivityCursor;
      }
      set {
        this.GanttSheet.MoveActivityCursor = value;
      }
    }

    private bool ShouldSerializeMoveActivityCursor() {
      return this.GanttSheet.ShouldSerializeMoveActivityCursor();
    }

    private void ResetMoveActivityCursor() {
      this.GanttSheet.ResetMoveActivityCursor();
    }

    [Browsable(true)]
    [Category("Behavior")]
    [Description("The cursor used to resize an activity to the east.")]
    public Cursor SizeEastCursor {
      get {
        return this.GanttSheet.SizeEastCursor;
      }
      set {
        this.GanttSheet.SizeEastCursor = value;
      }
    }

    private bool ShouldSerializeSizeEastCursor() {
      return this.GanttSheet.ShouldSerializeSizeEastCursor();
    }

    private void ResetSizeEastCursor() {
      this.GanttSheet.ResetSizeEastCursor();
    }

    [Category("Property Changed")]
    [Description("Occurs when the SizeEastCursor property is changed " +
    "on the control.")]
    public event System.EventHandler SizeEastCursorChanged {
      add {
        this.GanttSheet.SizeEastCursorChanged += value;
      }
      remove {
        this.GanttSheet.SizeEastCursorChanged -= value;
      }
    }

    [Browsable(true)]
    [Category("Behavior")]
    [Description("The cursor used to resize an activity to the west.")]
    public Cursor SizeWestCursor {
      get {
        return this.GanttSheet.SizeWestCursor;
      }
      set {
        this.GanttSheet.SizeWestCursor = value;
      }
    }

    private bool ShouldSerializeSizeWestCursor() {
      return this.GanttSheet.ShouldSerializeSizeWestCursor();
    }

    private void ResetSizeWestCursor() {
      this.GanttSheet.ResetSizeWestCursor();
    }

    [Category("Property Changed")]
    [Description("Occurs when the SizeWestCursor property is changed " +
    "on the control.")]
    public event System.EventHandler SizeWestCursorChanged {
      add {
        this.GanttSheet.SizeWestCursorChanged += value;
      }
      remove {
        this.GanttSheet.SizeWestCursorChanged -= value;
      }
    }

    /// <summary>
    /// Stored on the GanttSheet, which applies vertical grids to the area below the rows when set.
    /// </summary>
    [Browsable(true)]
    [Category("Appearance")]
    [DefaultValue(false)]
    [Description("Indicates whether the vertical grid should be painted on " +
                 "non-row area of the Gantt sheet.")]
    public bool VerticalGridToBottom {
      get {
        return this.GanttSheet.VerticalGridToBottom;
      }
      set {
        this.GanttSheet.VerticalGridToBottom = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the VerticalGridToBottom property is changed " +
    "on the control.")]
    public event System.EventHandler VerticalGridToBottomChanged {
      add {
        this.GanttSheet.VerticalGridToBottomChanged += value;
      }
      remove {
        this.GanttSheet.VerticalGridToBottomChanged -= value;
      }
    }

    /// <summary>
    /// Vertical time grids live on the GanttSheet; the designer writes their content.
    /// </summary>
    [Category("Appearance")]
    [MergableProperty(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(
      typeof(ILOG.Views.Gantt.Windows.Forms.Design.TimeGridCollectionEditor), 
      typeof(System.Drawing.Design.UITypeEditor))]
    [Description("The collection of vertical grids of the Gantt sheet.")]
    public TimeGridCollection TimeGrids {
      get {
        return this.GanttSheet.TimeGrids;
      }
    }

    private bool ShouldSerializeTimeGrids() {
      return this.GanttSheet.ShouldSerializeTimeGrids();
    }

    private void ResetTimeGrids() {
      this.GanttSheet.ResetTimeGrids();
    }

    /// <summary>
    /// Editing events come from the GanttSheet, where activities are dragged.
    /// </summary>
    [Category("Behavior")]
    [Description("Event fired before the time interval of an activity is " +
    "changed using the mouse pointer.")]
    public event BeforeEditActivityEventHandler BeforeEditActivity {
      add {
        this.GanttSheet.BeforeEditActivity += value;
      }
      remove {
        this.GanttSheet.BeforeEditActivity -= value;
      }
    }

    [Category("Behavior")]
    [Description("Event fired before the time interval of an activity " +
    "is changed using the mouse pointer to check if the activity can " +
    "be edited")]
    public event QueryActivityEditableEventHandler QueryActivityEditable {
      add {
        this.GanttSheet.QueryActivityEditable += value;
      }
      remove {
        this.GanttSheet.QueryActivityEditable -= value;
      }
    }

    /// <summary>
    /// Controls only whether the GanttSheet paints selected rows; the table's selection display is
    /// separate.
    /// </summary>
    [Category("Appearance")]
    [Description("Indicates whether selected rows should be painted on the " +
                 "Gantt sheet.")]
    [DefaultValue(true)]
    public bool ShowSelectedRowsOnGanttSheet {
      get {
        return this.GanttSheet.ShowSelectedRows;
      }
      set {
        this.GanttSheet.ShowSelectedRows = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the ShowSelectedRowsOnGanttSheet property is changed " +
    "on the control.")]
    public event System.EventHandler ShowSelectedRowsOnGanttSheetChanged {
      add {
        this.GanttSheet.ShowSelectedRowsChanged += value;
      }
      remove {
        this.GanttSheet.ShowSelectedRowsChanged -= value;
      }
    }

    /// <summary>
    /// Date indicators belong to the GanttSheet; serialization and reset are decided by the sheet.
    /// </summary>
    [Category("Appearance")]
    [MergableProperty(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(
      typeof(ILOG.Views.Gantt.Windows.Forms.Design.DateIndicatorCollectionEditor), 
      typeof(System.Drawing.Design.UITypeEditor))]
    [Description("The collection of date indicators.")]
    public DateIndicatorCollection DateIndicators {
      get {
        return this.GanttSheet.DateIndicators;
      }
    }

    private bool ShouldSerializeDateIndicators() {
      return this.GanttSheet.ShouldSerializeDateIndicators();
    }

    private void ResetDateIndicators() {
      this.GanttSheet.ResetDateIndicators();
    }

    /// <summary>
    /// The tooltip settings below are stored on the GanttSheet, with matching Changed events from
    /// the sheet.
    /// </summary>
    [DefaultValue(true)]
    [Category("Behavior")]
    [Description("Indicates whether tooltips should be displayed using " +
                 "activity bar styles.")]
    public bool EnableStyleToolTips {
      get {
        return this.GanttSheet.EnableStyleToolTips;
      }
      set {
        this.GanttSheet.EnableStyleToolTips = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the EnableStyleToolTips property is changed " +
    "on the control.")]
    public event System.EventHandler EnableStyleToolTipsChanged {
      add {
        this.GanttSheet.EnableStyleToolTipsChanged += value;
      }
      remove {
        this.GanttSheet.EnableStyleToolTipsChanged -= value;
      }
    }

    /// <summary>
    /// Format text kept by the GanttSheet; the private ShouldSerialize/Reset pair passes the
    /// decision to the sheet.
    /// </summary>
    [Category("Behavior")]
    [Description("The format of tooltip for activities.")]
    public string ActivityToolTip {
      get {
        return this.GanttSheet.ActivityToolTip;
      }
      set {
        this.GanttSheet.ActivityToolTip = value;
      }
    }

    private bool ShouldSerializeActivityToolTip() {
      return this.GanttSheet.ShouldSerializeActivityToolTip();
    }

    private void ResetActivityToolTip() {
      this.GanttSheet.ResetActivityToolTip();
    }

    [Category("Property Changed")]
    [Description("Occurs when the ActivityToolTip property is changed " +
    "on the control.")]
    public event System.EventHandler ActivityToolTipChanged {
      add {
        this.GanttSheet.ActivityToolTipChanged += value;
      }
      remove {
        this.GanttSheet.ActivityToolTipChanged -= value;
      }
    }

    [DefaultValue(true)]
    [Category("Behavior")]
    [Description("Indicates whether tooltips should be displayed on " +
                 "activities.")]
    public bool ShowTooltips {
      get {
        return this.GanttSheet.ShowTooltips;
      }
      set {
        this.GanttSheet.ShowTooltips = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the ShowTooltips property is changed " +
    "on the control.")]
    public event System.EventHandler ShowToolTipsChanged {
      add {
        this.GanttSheet.ShowToolTipsChanged += value;
      }
      remove {
        this.GanttSheet.ShowToolTipsChanged -= value;
      }
    }

    /// <summary>
    /// Editing permission and InstantEditing below are both read and written on the GanttSheet.
    /// </summary>
    [DefaultValue(true)]
    [Category("Behavior")]
    [Description("Indicates whether the user can modify the start time, " +
                 "end time or duration of the displayed activities with " +
                 "the mouse pointer.")]
    public bool CanEditActivities {
      get {
        return this.GanttSheet.CanEditActivities;
      }
      set {
        this.GanttSheet.CanEditActivities = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the CanEditActivities property is changed " +
    "on the control.")]
    public event System.EventHandler CanEditActivitiesChanged {
      add {
        this.GanttSheet.CanEditActivitiesChanged += value;
      }
      remove {
        this.GanttSheet.CanEditActivitiesChanged -= value;
      }
    }

    [DefaultValue(true)]
    [Category("Behavior")]
    [Description("Indicates whether the modification of the time interval " +
                 "of an activity with the mouse pointer is instantaneous.")]
    public bool InstantEditing {
      get {
        return this.GanttSheet.InstantEditing;
      }
      set {
        this.GanttSheet.InstantEditing = value;
      }
    }

    [Category("Property Changed")]
    [Description("Occurs when the InstantEditing property is changed " +
    "on the control.")]
    public event System.EventHandler InstantEditingChanged {
      add {
        this.GanttSheet.InstantEditingChanged += value;
      }
      remove {
        this.GanttSheet.InstantEditingChanged -= value;
      }
    }

    /// <summary>
    /// Snapping unit stored on the GanttSheet.
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(TimeUnit.Hour)]
    [Description("The time unit used for snapping date and time values.")]
    public TimeUnit SnapUnit {
      get {
        return this.GanttSheet.SnapUnit;
      }
      set {
        this.GanttSheet.SnapUnit = value;
      }
    }

    /// <summary>
    /// Only the GanttSheet's vertical scrollbar; the constructor already fixed the table's bar to
    /// Visible.
    /// </summary>
    [Category("Layout")]
    [Localizable(true)]
    [Browsable(true)]
    [DefaultValue(ScrollBarVisibility.VisibleAtEnd)]
    [Description("The visibility of the vertical scrollbar.")]
    public ScrollBarVisibility VScrollBar {
      get {
        return this.GanttSheet.VScrollBar;
      }
      set {
        this.GanttSheet.VScrollBar = value;
      }
    }

    /// <summary>
    /// Held by the scrolling container, which runs the zoom animation.
    /// </summary>
    [Category("Behavior")]
    [Browsable(true)]
    [DefaultValue(0)]
    [Description("The number of animation steps when zooming.")]
    public int ZoomAnimationSteps {
      get {
        return _scrollSheet.ZoomAnimationSteps;
      }
      set {
        _scrollSheet.ZoomAnimationSteps = value;
      }
    }

    /// <summary>
    /// Applies only to time scale rows. Drawing is then done through DrawTimeScaleRow.
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(false)]
    [Localizable(true)]
    [Description("Indicates if the user will handle the painting of time " +
    "scale rows.")]
    public bool TimeScaleOwnerDraw {
      get {
        return this.TimeScale.OwnerDraw;
      }
      set {
        this.TimeScale.OwnerDraw = value;
      }
    }

    [Category("Behavior")]
    [Description("Occurs when the time scale draws rows in owner draw mode.")]
    public event 
      ILOG.Views.Gantt.Windows.Forms.DrawTimeScaleRowEventHandler
      DrawTimeScaleRow {
      add {
        this.TimeScale.DrawRow += value;
      }
      remove {
        this.TimeScale.DrawRow -= value;
      }
    }

    /// <summary>
    /// Row events and row settings from here on are forwarded to the TimeScale owned by the
    /// scrolling sheet.
    /// </summary>
    [Category("TimeScale")]
    [Description("Occurs when the rows of the time scale have changed.")]
    public event System.EventHandler TimeScaleRowsChanged {
      add {
        this.TimeScale.RowsChanged += value;
      }
      remove {
        this.TimeScale.RowsChanged -= value;
      }
    }

    [Category("TimeScale")]
    [Description("Occurs when the rows of the time scale must be recomputed.")]
    public event System.EventHandler AdjustTimeScaleRows {
      add {
        this.TimeScale.AdjustRows += value;
      }
      remove {
        this.TimeScale.AdjustRows -= value;
      }
    }

    /// <summary>
    /// The collection reference is read-only, but its contents are serialized and can be edited in
    /// the designer.
    /// </summary>
    [Category("Appearance")]
    [Editor(typeof(TimeScaleRowCollectionEditor), 
            typeof(System.Drawing.Design.UITypeEditor))]
    [MergableProperty(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    [Description("The collection of rows of the time scale.")]
    public TimeScaleRowCollection TimeScaleRows {
      get {
        return this.TimeScale.Rows;
      }
    }

    private bool ShouldSerializeTimeScaleRows() {
      return this.TimeScale.ShouldSerializeRows();
    }

    /// <summary>
    /// Refreshes the whole property grid, since the row policy can change TimeScaleRows.
    /// </summary>
    [DefaultValue(TimeScaleRowPolicy.TwoRows)]
    [Category("Appearance")]
    [Description("The policy used to handle the time scale rows.")]
    [RefreshProperties(RefreshProperties.All)]
    public TimeScaleRowPolicy TimeScaleRowPolicy {
      get {
        return this.TimeScale.RowPolicy;
      }
      set {
        this.TimeScale.RowPolicy = value;
      }
    }

    /// <summary>
    /// Zoom and pan permissions are stored on the TimeScale, and so is PaintTimeScaleTicks.
    /// </summary>
    [DefaultValue(true)]
    [Category("Behavior")]
    [Localizable(true)]
    [Description("Indicates whether the user can modify the zoom level " +
                 "of the time scale with the mouse pointer.")]
    public bool CanZoomTimeScale {
      get {
        return this.TimeScale.CanZoom;
      }
      set {
        this.TimeScale.CanZoom = value;
      }
    }

    [DefaultValue(true)]
    [Category("Behavior")]
    [Localizable(true)]
    [Description("Indicates whether the user can pan the time scale " +
                 "with the mouse pointer.")]
    public bool CanPanTimeScale {
      get {
        return this.TimeScale.CanPan;
      }
      set {
        this.TimeScale.CanPan = value;
      }
    }

    [DefaultValue(true)]
    [Category("Appearance")]
    [Localizable(true)]
    [Description("Indicates whether or not the separators of the " +
                 "time scale should be drawn.")]
    public bool PaintTimeScaleTicks {
      get {
        return this.TimeScale.PaintTicks;
      }
      set {
        this.TimeScale.PaintTicks = value;
      }
    }


    /// <summary>
    /// Row indexes in these expand and collapse helpers are the table's row indexes.
    /// </summary>
    public bool IsRowExpanded(int row) {
      return this.GanttTable.IsRowExpanded(row);
    }

    public void ExpandRow(int row) {
      this.GanttTable.ExpandRow(row);
    }

    public void CollapseRow(int row) {
      this.GanttTable.CollapseRow(row);
    }

    public void ExpandAll(int row) {
      this.GanttTable.ExpandAll(row);
    }

    public void CollapseAll(int row) {
      this.GanttTable.CollapseAll(row);
    }

    public void ExpandAll() {
      this.GanttTable.ExpandAll();
    }

    public void CollapseAll() {
      this.GanttTable.CollapseAll();
    }

    public void ShowOutlineLevel(int level) {
      this.GanttTable.ShowOutlineLevel(level);
    }
      
    /// <summary>
    /// Time scale from the scrolling container; hidden from the designer because the container
    /// creates it.
    /// </summary>
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TimeScale TimeScale {
      get {
        return _scrollSheet.TimeScale;
      }
    }

    /// <summary>
    /// In design mode the cycle check runs before anything changes. The setter then unsubscribes
    /// from the old line, replaces null with a new LinearTimeLine, subscribes to the new line's
    /// Disposed and change events, hands the line to the scrolling sheet, and raises
    /// TimeLineChanged with fresh arguments. Disposing an assigned component later reverts the
    /// chart to a default line.
    /// </summary>
    [Category("Data")]
    [Description("The time controller for the chart.")]
    [RefreshProperties(RefreshProperties.All)]
    public ITimeLine TimeLine {
      get {
        return _timeLine;
      }
      set {
        if (DesignMode) {
          TimeControl.CheckForTimeLineCycles(this, value);
        }
        if (_timeLine is IComponent) {
          ((IComponent)_timeLine).Disposed -= 
            new System.EventHandler(DetachTimeLine);
        }
        if (_timeLine != null) {
          _timeLine.TimeLineChanging -= 
          new TimeLineChangeEventHandler(TimeLineIsChanging);
          _timeLine.TimeLineChanged -= 
          new TimeLineChangeEventHandler(TimeLineHasChanged);
        }
        if (value == null) {
          value = new LinearTimeLine();
          _defaultTimeLine = true;
        } else {
          _defaultTimeLine = false;
        }
        _timeLine = value;
        if (_timeLine is IComponent) {
          ((IComponent)_timeLine).Disposed += 
            new System.EventHandler(DetachTimeLine);
        }
        _timeLine.TimeLineChanging += 
          new TimeLineChangeEventHandler(TimeLineIsChanging);
        _timeLine.TimeLineChanged += 
          new TimeLineChangeEventHandler(TimeLineHasChanged);
        _scrollSheet.TimeLine = value;
        OnTimeLineChanged(new TimeLineChangeEventArgs());
      }
    }

    /// <summary>
    /// An assigned external time line is written out. The default one is not, since
    /// FirstVisibleTime and VisibleDuration are serialized in its place.
    /// </summary>
    private bool ShouldSerializeTimeLine() {
      return !_defaultTimeLine;
    }

    /// <summary>
    /// Reset and disposal both go through the setter with null, so the default line is rebuilt and
    /// subscribed.
    /// </summary>
    private void ResetTimeLine() {
      TimeLine = null;
    }

    private void DetachTimeLine(object sender, EventArgs e) {
      TimeLine = null;
    }

    /// <summary>
    /// Keeps the table's column header height matched to the time scale height whenever the scale
    /// resizes.
    /// </summary>
    private void TimeScaleSizeChanged(object sender, EventArgs e) {
      _table.ColumnHeaderHeight = TimeScale.Height;
    }

    /// <summary>
    /// Backing lists for the GanttModel events. They are invoked only by the protected On methods,
    /// which the table relays reach.
    /// </summary>
    event System.EventHandler _ganttModelChanging;

    [Description("Occurs when the GanttModel property is changing " +
                 "on the control.")]
    [Category("Property Changed")]
    public event System.EventHandler GanttModelChanging {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        _ganttModelChanging += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        _ganttModelChanging -= value;
      }
    }

    event System.EventHandler _ganttModelChanged;

    [Description("Occurs when the GanttModel property has changed " +
                 "on the control.")]
    [Category("Property Changed")]
    public event System.EventHandler GanttModelChanged {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        _ganttModelChanged += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        _ganttModelChanged -= value;
      }
    }

    /// <summary>
    /// The model is stored only on the table. The table's change notifications are re-raised as the
    /// chart's GanttModelChanging and GanttModelChanged.
    /// </summary>
    [Category("Data")]
    [Description("The Gantt data model for the chart.")]
    public IGanttModel GanttModel {
      get {
        return _table.GanttModel;
      }
      set {
        _table.GanttModel = value;
      }
    }

    private bool ShouldSerializeGanttModel() {
      return _table.ShouldSerializeGanttModel();
    }

    private void ResetGanttModel() {
      _table.ResetGanttModel();
    }

    /// <summary>
    /// Virtual raise points, called from the table relays, that subclasses can override around
    /// model changes.
    /// </summary>
    protected virtual void OnGanttModelChanging(EventArgs e) {
      if (_ganttModelChanging != null) {
        _ganttModelChanging(this, e);
      }
    }

    protected virtual void OnGanttModelChanged(EventArgs e) {
      if (_ganttModelChanged != null) {
        _ganttModelChanged(this, e);
      }
    }

    /// <summary>
    /// Suspends updates on the table, then the sheet; EndUpdate resumes them in the same order.
    /// Each BeginUpdate needs a matching EndUpdate.
    /// </summary>
    public void BeginUpdate() {
      _table.BeginUpdate();
      _scrollSheet.BeginUpdate();
    }

    public void EndUpdate() {
      _table.EndUpdate();
      _scrollSheet.EndUpdate();
    }

    /// <summary>
    /// Uses a 32-bit ARGB bitmap.
    /// </summary>
    public Image ToImage() {
      return ToImage(PixelFormat.Format32bppArgb);
    }

    /// <summary>
    /// Creates the handle if needed, because child images need real layout. A zero-size client area
    /// returns null. Otherwise the two children's images are drawn at their own offsets, sheet
    /// first in right-to-left mode and table first otherwise. The splitter area is filled with the
    /// control color. The child images are disposed here; the returned bitmap belongs to the
    /// caller.
    /// </summary>
    public Image ToImage(PixelFormat format) {
      if (!IsHandleCreated) {
        CreateControl();
      }
      if (ClientSize.Width == 0 || ClientSize.Height == 0) {
        return null;
      }
      Bitmap result = new Bitmap(ClientSize.Width,
                                 ClientSize.Height,
                                 format);
      Graphics graphics = Graphics.FromImage(result);
      using (PaintEventArgs pea = new PaintEventArgs(graphics, ClientRectangle)) {
        graphics.Clip = new Region(pea.ClipRectangle);
        using (Image image1 = _scrollSheet.ToImage(format)) {
        using (Image image2 = _table.Visible ? _table.ToImage(format) : null) {
          if (RightToLeft == RightToLeft.Yes) {
            if (image1 != null) {
               graphics.DrawImage(image1, 0, 0);
            }
            if (image2 != null) {
              graphics.DrawImage(image2, _table.Left, 0);
            }
            
          } else {
            if (image2 != null) {
              graphics.DrawImage(image2, 0, 0);
            }
            if (image1 != null) {
              graphics.DrawImage(image1, _scrollSheet.Left, 0);
            }
          }
          graphics.FillRectangle(SystemBrushes.Control,
                                 _splitter.Bounds);
        }}
      }
      return result;
    }

    /// <summary>
    /// Backing list for RowControllerChanged, raised by RowControllerHasChanged with the chart as
    /// sender.
    /// </summary>
    event RowControllerChangeEventHandler _rowControllerChanged;

    [Description("Occurs when the row controller changes.")]
    [Category("Property Changed")]
    public event RowControllerChangeEventHandler RowControllerChanged {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        _rowControllerChanged += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        _rowControllerChanged -= value;
      }
    }

    /// <summary>
    /// Explicit IRowController member passed through to the table, which does the actual row
    /// control.
    /// </summary>
    bool IRowController.FirstVisibleRowAdjusting {
      get {
        return _table.FirstVisibleRowAdjusting;
      }
      set {
        _table.FirstVisibleRowAdjusting = value;
      }
    }

    /// <summary>
    /// Row scrolling and the current row are held by the table, so setting them moves both halves.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public int FirstVisibleRow {
      get {
        return _table.FirstVisibleRow;
      }
      set {
        _table.FirstVisibleRow = value;
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int CurrentRow {
      get {
        return _table.CurrentRow;
      }
      set {
        _table.CurrentRow = value;
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(
        DesignerSerializationVisibility.Hidden)]
    public bool SelectionAdjusting {
      get {
        return this.GanttTable.SelectionAdjusting;
      }
      set {
        this.GanttTable.SelectionAdjusting = value;
      }
    }

    [Description("Occurs when the selection has changed on the control.")]
    [Category("Behavior")]
    public event TableSelectionChangedEventHandler SelectionChanged {
      add {
        GanttTable.SelectionChanged += value;
      }
      remove {
        GanttTable.SelectionChanged -= value;
      }
    }    

    /// <summary>
    /// Selection calls pass through to the table; row indexes are the table's indexes.
    /// </summary>
    public int[] GetSelection() {
      return _table.GetSelection();
    }

    public void SetSelectionInterval(int index0, int index1) {
      _table.SetSelectionInterval(index0, index1);
    }

    public void AddSelectionInterval(int index0, int index1) {
      _table.AddSelectionInterval(index0, index1);
    }

    public void RemoveSelectionInterval(int index0, int index1) {
      _table.RemoveSelectionInterval(index0, index1);
    }

    public void SetSelected(int row, bool value) {
      _table.SetSelected(row, value);
    }

    public bool IsSelected(int row) {
      return _table.IsSelected(row);
    }

    public void ClearSelection() {
      _table.ClearSelection();
    }

    /// <summary>
    /// Row geometry comes from the table, the row controller the sheet follows.
    /// </summary>
    public int GetRowPosition(int row) {
      return _table.GetRowPosition(row);
    }

    public int GetRowHeight(int row) {
      return _table.GetRowHeight(row);
    }

    public void SetRowHeight(int row, int height) {
      _table.SetRowHeight(row, height);
    }

    public void SetRowHeights(int height) {
      _table.SetRowHeights(height);
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public int RowCount {
      get {
        return _table.RowCount;
      }
    }

    /// <summary>
    /// Maps between row indexes and row objects through the table.
    /// </summary>
    public object GetValueAt(int index) {
      return _table.GetValueAt(index);
    }

    public int IndexOfRow(object row) {
      return _table.IndexOfRow(row);
    }

    /// <summary>
    /// Moves focus only when the table does not already have it, so repeated presses do not trigger
    /// extra focus changes.
    /// </summary>
    private void ScrollGanttSheetMouseDown(object sender,
                                           MouseEventArgs e) {
      if (!_table.Focused) {
        _table.Focus();
      }
    }

    /// <summary>
    /// Re-raises the table's notification with the chart as sender and the same arguments.
    /// </summary>
    private void RowControllerHasChanged(object sender, 
                                         RowControllerChangeEventArgs e) {
      if (_rowControllerChanged != null) {
        _rowControllerChanged(this, e);
      }
    }

    /// <summary>
    /// Relays the table's model notifications through the overridable On methods.
    /// </summary>
    private void GanttModelIsChanging(object sender,
                                   EventArgs e) {
      OnGanttModelChanging(e);
    }

    private void GanttModelHasChanged(object sender, 
                                   EventArgs e) {
      OnGanttModelChanged(e);
    }

    /// <summary>
    /// Time line events are raised with the chart as sender, whether they come from the current
    /// line or from the TimeLine setter.
    /// </summary>
    event TimeLineChangeEventHandler _timeLineChanged;

    [Description("Occurs when the time line has changed, for " +
                 "example when the first visible time has changed " +
                 "or the sheet has zoomed.")]
    [Category("Time")]
    public event TimeLineChangeEventHandler TimeLineChanged {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        _timeLineChanged += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        _timeLineChanged -= value;
      }
    }

    event TimeLineChangeEventHandler _timeLineChanging;

    [Description("Occurs when the time line is changing, for " +
                 "example when the first visible time is changing " +
                 "or the sheet is zooming.")]
    [Category("Time")]
    public event TimeLineChangeEventHandler TimeLineChanging {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        _timeLineChanging += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        _timeLineChanging -= value;
      }
    }

    /// <summary>
    /// Backing lists for VisibleDurationChanged and VisibleWidthChanged, raised from the scrolling
    /// sheet's notifications.
    /// </summary>
    event System.EventHandler _visibleDurationChanged;

    [Description("Occurs when the visible time duration has changed.")]
    [Category("Time")]
    public event System.EventHandler VisibleDurationChanged {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        _visibleDurationChanged += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        _visibleDurationChanged -= value;
      }
    }

    event System.EventHandler _visibleWidthChanged;

    [Description("Occurs when the visible width has changed.")]
    [Category("Time")]
    public event System.EventHandler VisibleWidthChanged {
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
    /// The explicit ITimeLine members let the chart itself serve as a time line. Each one forwards
    /// to the current _timeLine, which is the reason design mode checks for cycles.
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

    double ITimeLine.GetSizeOf(TimeSpan duration) {
      return _timeLine.GetSizeOf(duration);
    }

    /// <summary>
    /// Time interval and Adjusting are applied to the current line, whose change events then come
    /// back through the handlers below.
    /// </summary>
    void ITimeLine.SetTimeInterval(DateTime startTime, DateTime endTime,
                                   float width) {
      _timeLine.SetTimeInterval(startTime, endTime, width);
    }

    bool ITimeLine.Adjusting {
      get {
        return _timeLine.Adjusting;
      }
      set {
        _timeLine.Adjusting = value;
      }
    }

    /// <summary>
    /// Runs while the current line is changing and re-raises the event with the chart as sender.
    /// </summary>
    private void TimeLineIsChanging(object sender, 
                                    TimeLineChangeEventArgs e) {
      if (_timeLineChanging != null) {
        _timeLineChanging(this, e);
      }
    }

    /// <summary>
    /// Shared raise point for the line's own changes and for the TimeLine setter.
    /// </summary>
    private void OnTimeLineChanged(TimeLineChangeEventArgs e) {
      if (_timeLineChanged != null) {
        _timeLineChanged(this, e);
      }
    }

    private void TimeLineHasChanged(object sender, 
                                    TimeLineChangeEventArgs e) {
      OnTimeLineChanged(e);
    }

    /// <summary>
    /// Relays the sheet's duration change with the chart as sender.
    /// </summary>
    private void DurationHasChanged(object sender, 
                                    EventArgs e) {
      if (_visibleDurationChanged != null) {
        _visibleDurationChanged(this, e);
      }
    }

    /// <summary>
    /// Relays the sheet's visible width change with the chart as sender.
    /// </summary>
    private void VisibleWidthHasChanged(object sender, 
                                        EventArgs e) {
      if (_visibleWidthChanged != null) {
        _visibleWidthChanged(this, e);
      }
    }

    /// <summary>
    /// Read and written on the current time line, so with an external line this moves every control
    /// sharing it.
    /// </summary>
    [Localizable(true)]
    [Category("Time")]
    [Description("The first visible time for the chart.")]
    [RefreshProperties(RefreshProperties.All)]
    public DateTime FirstVisibleTime {
      get {
        return _timeLine.FirstVisibleTime;
      }
      set {
        _timeLine.FirstVisibleTime = value;
      }
    }

    /// <summary>
    /// Only written for the default line; with an external line, that component stores its own
    /// time.
    /// </summary>
    private bool ShouldSerializeFirstVisibleTime() {
      return _defaultTimeLine;
    }

    /// <summary>
    /// The duration is stored by the scrolling sheet and serialized under the same rule as
    /// FirstVisibleTime.
    /// </summary>
    [Localizable(true)]
    [Category("Time")]
    [Description("The visible duration of the chart.")]
    [RefreshProperties(RefreshProperties.All)]
    public TimeSpan VisibleDuration {
      get {
        return _scrollSheet.VisibleDuration;
      }
      set {
        _scrollSheet.VisibleDuration = value;
      }
    }

    private bool ShouldSerializeVisibleDuration() {
      return _defaultTimeLine;
    }

    /// <summary>
    /// Derived from the TimeScale and hidden from serialization, because the first visible time and
    /// the duration already determine it.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Time")]
    [Description("The last visible time of the chart.")]
    [RefreshProperties(RefreshProperties.All)]
    public DateTime LastVisibleTime {
      get {
        return this.TimeScale.LastVisibleTime;
      }
      set {
        this.TimeScale.LastVisibleTime = value;
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DateTimeInterval VisibleTimeInterval {
      get {
        return this.TimeScale.VisibleTimeInterval;
      }
      set {
        this.TimeScale.VisibleTimeInterval = value;
      }
    }

    /// <summary>
    /// Width of the GanttSheet's time rectangle, the area that maps to the visible time range.
    /// </summary>
    int ITimeScrollable.VisibleWidth {
      get {
        return this.GanttSheet.TimeRectangle.Width;
      }
    }

    /// <summary>
    /// The scrolling range stored on the GanttSheet, which also decides serialization and reset.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Data")]
    [Description("The scrolling time bounds of the Gantt sheet.")]
    public ITimeRange TimeBounds {
      get {
        return this.GanttSheet.TimeBounds;
      }
      set {
        this.GanttSheet.TimeBounds = value;
      }
    }

    private bool ShouldSerializeTimeBounds() {
      return this.GanttSheet.ShouldSerializeTimeBounds();
    }

    private void ResetTimeBounds() {
      this.GanttSheet.ResetTimeBounds();
    }

    /// <summary>
    /// Margin for time scrolling, stored on the GanttSheet.
    /// </summary>
    [DefaultValue(50)]
    [Category("Behavior")]
    [Localizable(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The right and left margin for time scrolling.")]
    public int TimeMargin {
      get {
        return this.GanttSheet.TimeMargin;
      }
      set {
        this.GanttSheet.TimeMargin = value;
      }
    }

    /// <summary>
    /// With Ctrl held, a positive wheel delta zooms in; any other delta, zero included, zooms out.
    /// Without Ctrl, only the base handling runs.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs e) {
      base.OnMouseWheel(e);
      if ((ModifierKeys & Keys.Control) != 0) {
        if (e.Delta > 0) {
          ZoomIn();
          return;
        }
        ZoomOut();
      }
    }

    /// <summary>
    /// The point is in chart coordinates. The table is tested first, then the sheet, and the point
    /// is shifted into the hit child's coordinates. Example: table at Left 0 and width 200, sheet
    /// at Left 203; point (250, 10) misses the table and reaches the sheet as (47, 10). Hidden
    /// children are skipped.
    /// </summary>
    internal void OnImageClick(Point pt) {
      if (this.GanttTable.Visible) {
        Rectangle rect = this.GanttTable.Bounds;
        if (rect.Contains(pt)) {
          pt.Offset(-this.GanttTable.Left, -this.GanttTable.Top);
          this.GanttTable.OnImageClick(pt);
          return;
        }
      }
      if (this.ScrollGanttSheet.Visible) {
        if (this.ScrollGanttSheet.Bounds.Contains(pt)) {
          pt.Offset(-this.ScrollGanttSheet.Left, -this.ScrollGanttSheet.Top);
          this.ScrollGanttSheet.OnImageClick(pt);
        }
      }
    }

    /// <summary>
    /// Vertical scrolling goes through the table, which the sheet follows as row controller.
    /// </summary>
    public void ScrollUp() {
      this.GanttTable.ScrollUp();
    }

    public void ScrollDown() {
      this.GanttTable.ScrollDown();
    }

    public void PageUp() {
      this.GanttTable.PageUp();
    }

    public void PageDown() {
      this.GanttTable.PageDown();
    }

    /// <summary>
    /// Row removal and clipboard operations act on the table's current selection.
    /// </summary>
    public void RemoveSelectedRows() {
      this.GanttTable.RemoveSelectedRows();
    }

    public void CutToClipboard() {
      this.GanttTable.CutToClipboard();
    }

    public void CopyToClipboard() {
      this.GanttTable.CopyToClipboard();
    }

    public void PasteFromClipboard() {
      this.GanttTable.PasteFromClipboard();
    }

    /// <summary>
    /// Zoom steps are applied by the TimeScale, which changes the visible duration.
    /// </summary>
    public void ZoomIn() {
      this.TimeScale.ZoomIn();
    }

    public void ZoomOut() {
      this.TimeScale.ZoomOut();
    }

    /// <summary>
    /// Horizontal time scrolling is done by the scrolling container.
    /// </summary>
    public void ScrollLeft() {
      this.ScrollGanttSheet.ScrollLeft();
    }

    public void ScrollRight() {
      this.ScrollGanttSheet.ScrollRight();
    }

    /// <summary>
    /// Fitting is done by the GanttSheet; animate is passed on unchanged.
    /// </summary>
    public void ZoomToFit(bool animate) {
      this.GanttSheet.ZoomToFit(animate);
    }

    /// <summary>
    /// Scrolls the table so the row is shown; the sheet follows through the row controller link.
    /// </summary>
    public void EnsureRowVisible(int rowIndex) {
      this.GanttTable.EnsureRowVisible(rowIndex);
    }
  }
}
