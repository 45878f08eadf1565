/*
 * Draws one resource's load over time as a stepped bar chart next to a vertical scale, inside a
 * time-scrolling control. The resource is either set directly or found by looking up ResourceID in
 * the data model. The control listens to that model's resource, activity and reservation change
 * events so it can repaint when the resource's data changes. On each paint, the reservations in
 * the visible time window are merged into a sorted step function of load (the nested DoublePoints
 * list). UpdateInformation turns that into the scale's row count, tick step, tick count and
 * labels, and the paint helpers then draw from those cached values. Layout rectangles are cached
 * behind bit flags, which font, margin and position changes clear.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Globalization;
using System.Drawing.Text;
using System.Resources;
using System.Windows.Forms;
using ILOG.Views;
using ILOG.Views.Internal;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Internal.Drawing;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Gantt.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms
{
  /// <summary>
  /// A Windows Forms control that displays the load of a resource along the
  /// time.
  /// </summary>
  [Description(
      "Displays the load of a resource along the time.")]
  [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
  [Designer("ILOG.Views.Gantt.Windows.Forms.Design.LoadChartDesigner")]
  [DefaultProperty("GanttModel")]
  [SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
  [UIPermission(SecurityAction.Assert, Unrestricted = true)]
  public class LoadChart : TimeControl
  {
    // Flags for dirty state of geometric computations.
    private const ushort FlagTimeRectangleValid = 1;
    /// <summary>
    /// Set once ScaleBBox has recomputed the scale box for the current client area;
    /// OnTimeRectangleChanged clears it.
    /// </summary>
    private const ushort FlagScaleBBoxValid = 1 << 1;
    /// <summary>
    /// Cleared whenever the scale height, material mode, maximum value or auto-scale setting
    /// changes, so UpdateInformation recomputes the tick step even when the row count is unchanged.
    /// </summary>
    private const ushort FlagStepUnitValid = 1 << 2;

    /// <summary>
    /// Model searched for _resID when the resource is resolved lazily; while _res is connected, its
    /// change events drive repaints.
    /// </summary>
    private IGanttModel _ganttModel;
    /// <summary>
    /// Resolved resource, or null until the Resource getter finds it in _ganttModel; its model's
    /// events are subscribed exactly while this is non-null.
    /// </summary>
    private IResource _res;
    /// <summary>
    /// Never null, because the ResourceID setter rejects null; an empty string means no lookup is
    /// attempted.
    /// </summary>
    private string _resID = string.Empty;
    /// <summary>
    /// Value between two adjacent scale ticks, in resource units where 1 is 100 percent for
    /// non-material resources; ComputeStepUnit also reads the previous value to keep the step
    /// stable when a new one would crowd the scale.
    /// </summary>
    private double _stepUnit = 1.0;
    /// <summary>
    /// Number of scale ticks including the zero tick; after UpdateInformation it is at least 2,
    /// which keeps the spacing divisions in the paint helpers from dividing by zero.
    /// </summary>
    private int _nbStep = 1;
    private bool _updateScale = true;
    private GridLineStyle _gridLineStyle;
    private Color _defaultChartForeColor;
    private Color _chartForeColor;
    private Color _chartBackColor;
    private Color _gridLineColor;
    private Color _maxLineColor;
    /// <summary>
    /// Step function of the visible load: X holds DateTime ticks and Y holds the load from that
    /// instant until the next point. It is rebuilt at the start of every paint and stays null when
    /// there is no timeline or resource.
    /// </summary>
    private DoublePoints _chartPoints;
    private int _maxScaleValue = 1;
    /// <summary>
    /// Row count used for the last scale computation; UpdateInformation compares against it to skip
    /// recomputing.
    /// </summary>
    private int _chartRows;
    /// <summary>
    /// Extra vertical gap between scale labels on top of the label height; it follows the font
    /// height.
    /// </summary>
    private int _stepsSpacing;
    /// <summary>
    /// Vertical pixels trimmed from the scale and time areas, half at the top and half at the
    /// bottom.
    /// </summary>
    private int _scaleMargin = 2;
    /// <summary>
    /// Height of one scale label as measured by UpdateLabelHeight; it also sizes the margins of
    /// TimeRectangle.
    /// </summary>
    private float _labelsHeight;
    /// <summary>
    /// Label text per tick, indexed from the bottom (zero) tick upward.
    /// </summary>
    private string[] _scaleLabels;
    /// <summary>
    /// True once the grid collection differs from the defaults; ShouldSerializeTimeGrids uses it to
    /// decide whether the designer writes the grids out.
    /// </summary>
    private bool _gridsModified;

    private readonly TimeGridCollection _grids;
    private readonly DateIndicatorCollection _timeIndicators;

    // Flags
    private Rectangle _scaleBBox = new Rectangle(0, 0, 45, 0);
    /// <summary>
    /// Cached result of the TimeRectangle getter, valid while FlagTimeRectangleValid is set.
    /// </summary>
    private Rectangle _timeRectangle = Rectangle.Empty;
    /// <summary>
    /// Bit set of the three validity flags above, read and written only through GetFlag and
    /// SetFlag.
    /// </summary>
    private ushort _flags;
    private bool _isMaterialResource;
    /// <summary>
    /// While true, TimeGridChanged does not mark the grids as modified; ResetTimeGrids sets it
    /// around the re-creation of the defaults.
    /// </summary>
    private bool _forgetGridModif;
    /// <summary>
    /// Tri-state backing value: -1 follows the library default, 1 means true and 0 means false.
    /// </summary>
    private int _useCompatibleTextRendering = -1;

    /// <summary>
    /// Creates an empty resource load chart.
    /// </summary>
    public LoadChart() : this(true)
    {
    }

    /// <summary>
    /// The flag is forwarded to the TimeControl base constructor. The collections must exist before
    /// CreateDefaultGrids adds to them, and the modified flag is cleared afterwards so the default
    /// grids do not count as a user change.
    /// </summary>
    internal LoadChart(bool checkLicense)
        : base(null, checkLicense)
    {
        _timeIndicators = new DateIndicatorCollection(this);
        _grids = new TimeGridCollection(this);
        CreateDefaultGrids();
        _gridsModified = false;
        _gridLineStyle = GridLineStyle.Solid;
        InitColors();
    }

    /// <summary>
    /// Assigns the starting colors. BackColor and ForeColor go through the overridden properties,
    /// so they match the DefaultValue attributes declared on them.
    /// </summary>
    private void InitColors()
        {
      _defaultChartForeColor = Color.FromArgb(0, 134, 198);
      _chartForeColor = SystemColors.ActiveCaption;
      _chartBackColor = Color.Empty;
      _gridLineColor = SystemColors.Control;
      _maxLineColor = SystemColors.HotTrack;
      BackColor = SystemColors.Window;
      ForeColor = SystemColors.WindowText;
    }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup only runs for an explicit dispose, not from finalization.
            if (disposing) 
            {
                // Unhooks the Disposed handler added by the GanttModel setter, so a later disposal
                // of the model no longer calls back into this control.
                if (_ganttModel is IComponent) 
                {
                    ((IComponent)_ganttModel).Disposed -= DetachGanttModel;
                }
                _ganttModel = null;
                // Removes the three model event handlers added when the resource was resolved.
                if (_res != null)
                {
                    DisconnectResource(_res);
                    _res = null;
                }
                // The grid objects belong to this control, so they are disposed along with it.
                foreach (TimeGrid grid in TimeGrids)
                {
                    grid.Dispose();
                }
            }
            base.Dispose(disposing);
        }

    /// <summary>
    /// Sets or clears one bit of _flags; for example, with _flags at 5 (binary 101), clearing 4
    /// leaves 1.
    /// </summary>
    private void SetFlag(ushort flag, bool value)
    {
      if (value)
        _flags |= flag;
      else
        _flags = (ushort)(_flags & ~flag);
    }

    /// <summary>
    /// True when any bit of the mask is set; callers pass a single flag.
    /// </summary>
    private bool GetFlag(ushort flag)
    {
      return (_flags & flag) != 0;
    }

        /// <summary>
        /// Gets or sets the style of horizontal grid lines.
        /// </summary>
        /// <remarks>
        /// The default value is GridLineStyle.Solid.
        /// </remarks>
        [
            DefaultValue(GridLineStyle.Solid),
            Description("The style of horizontal grid lines."),
            Category("Appearance"),
            Localizable(true)
        ]
        public GridLineStyle GridLineStyle
        {
            get
            {
                return _gridLineStyle;
            }
            set
            {
                // Assigning the same style again does not repaint.
                if(_gridLineStyle != value)
                {
                    _gridLineStyle = value;
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the control.
        /// </summary>
        /// <remarks>
        /// The default value is SystemColors.WindowText.
        /// </remarks>
        [
            DefaultValue(typeof(Color), "WindowText"),
            Description("The color of the scale labels."),
            Localizable(true),
            Category("Colors")
        ]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }

        /// <summary>
        /// Gets or sets the background color of the control's chart area.
        /// </summary>
        /// <remarks>
        /// The default value is SystemColors.Window.
        /// </remarks>
        [
            RefreshProperties(RefreshProperties.All),
            DefaultValue(typeof(Color), "Window"),
            Description("The background color of the chart."),
            Localizable(true),
            Category("Colors")
        ]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        /// <summary>
        /// Gets or sets the background color of the control.
        /// </summary>
        [
            Description("The color of the non-chart area of the control."),
            Localizable(true),
            Category("Colors")
        ]
        public Color BackgroundColor
        {
            get {  return base.BackgroundColor; }
            set {  base.BackgroundColor = value;}
        }

        /// <summary>
        /// Found by the designer through the ShouldSerialize naming convention; it defers to the
        /// base decision for the same color.
        /// </summary>
        private bool ShouldSerializeBackgroundColor()
        {
            return base.ShouldSerializeBackgroundColor();
        }
    
  /// <summary>
  /// Gets or sets the color of the load chart bars.
  /// </summary>
  /// <remarks>
  /// The default value is SystemColors.ActiveCaption.
  /// </remarks>
  [
      DefaultValue(typeof(Color), "ActiveCaption"),
      Description("The color of load chart bars."),
      Localizable(true),
      Category("Colors")
  ]
    public Color ChartColor
    {
      get
      {
        return _chartForeColor;
      }
      set
      {
        // Repaints only on an actual change.
        if (_chartForeColor != value)
        {
          _chartForeColor = value;
          InternalInvalidate();
        }
      }
    }

        /// <summary>
        /// Gets or sets the color of horizontal grid lines.
        /// </summary>
        /// <remarks>
        /// The default value is SystemColors.Control.
        /// </remarks>
        [
            DefaultValue(typeof(Color), "Control"),
            Description("The color of grid lines."),
            Localizable(true),
            Category("Colors")
        ]
        public Color GridLineColor
        {
            get
            {
                return _gridLineColor;
            }
            set
            {
                if(_gridLineColor != value)
                {
                    _gridLineColor = value;
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the maximum line.
        /// </summary>
        /// <remarks>The default value is SystemColors.HotTrack.</remarks>
        [
            DefaultValue(typeof(Color), "HotTrack"),
            Description("The color of the maximum line."),
            Localizable(true),
            Category("Colors")
        ]
        public Color MaxLineColor
        {
            get
            {
                return _maxLineColor;
            }
            set
            {
                if (_maxLineColor != value)
                {
                    _maxLineColor = value;
                    InternalInvalidate();
                }
            }
        }
        /// <summary>
        /// Gets or sets the Gantt data model that shall be used when searching
        /// for the resource:<br></br>
        /// If the value of <see cref="Resource">Resource</see> is not null,
        /// setting the GanttModel doesn't affect Resource.<br></br>
        /// If the ResourceID property is used to specify this property, the model
        /// that shall be used will be the value of this property when searching
        /// for the proper resource.<br></br>
        /// </summary>
        /// <remarks>
        /// Changing this property at runtime has no effect until the resource ID
        /// changes.
        /// </remarks>
        [Description("The Gantt data model that contains the data to display " +
            "in the chart.")]
        [Category("Data")]
        public IGanttModel GanttModel
        {
      get
      {
        return _ganttModel;
      }
            set
            {
        // Unhooks the previous model's Disposed handler and drops the resolved resource. The ID is
        // kept, so the next Resource read searches the new model for the same ID.
        if (_ganttModel != value)
        {
                    if (_ganttModel is IComponent)
                    {
                        ((IComponent)_ganttModel).Disposed -= DetachGanttModel;
                    }
                    if (_res != null)
                        DisconnectResource(_res);
                    _res = null;
                    _ganttModel = value;
                    // Subscribes to Disposed so that disposing the model detaches it from this
                    // control through DetachGanttModel.
                    if (_ganttModel is IComponent)
                    {
                        ((IComponent)_ganttModel).Disposed += DetachGanttModel;
                    }
          InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Reaches the model through the resource itself, so it must run while res.GanttModel is
        /// still the model it was connected to.
        /// </summary>
        private void DisconnectResource(IResource res)
        {
            if (res.GanttModel != null)
            {
                res.GanttModel.ResourcesChanged -= ResourcesChanged;
                res.GanttModel.ActivitiesChanged -= ActivitiesChanged;
                res.GanttModel.ReservationsChanged -= ReservationsChanged;
            }
        }

        /// <summary>
        /// Subscriptions are made on the resource's own model, which may differ from _ganttModel
        /// before the Resource setter aligns them.
        /// </summary>
        private void ConnectResource(IResource res)
        {
            if (res.GanttModel != null)
            {
                res.GanttModel.ResourcesChanged += ResourcesChanged;
                res.GanttModel.ActivitiesChanged += ActivitiesChanged;
                res.GanttModel.ReservationsChanged += ReservationsChanged;
            }
        }

        /// <summary>
        /// Handler for the model's Disposed event; it goes through the property setter so every
        /// subscription tied to the old model is released.
        /// </summary>
        private void DetachGanttModel(object sender, EventArgs e)
        {
            GanttModel = null;
        }    
     
    /// <summary>
    /// Gets or sets the identifier of the resource displayed in the control.
    /// </summary>
    [
        Description("The identifier of the resource to display in the control."),
        Category("Data"),
        DefaultValue("")
    ]
    public string ResourceID
    {
      get
      {
        return _resID;
      }
      set
      {
        // A null ID is rejected; clearing the resource takes an empty string instead.
        if (value == null)
        {
            throw new ArgumentNullException("ResourceID");
        }
        if (_resID != value)
        {
          // Disconnects the old resource, then leaves _res null so the next Resource read looks up
          // the new ID lazily.
          if (_res != null)
            DisconnectResource(_res);
          _resID = value;
          _res = null;
          InternalInvalidate();
        }
      }
    }

        /// <summary>
        /// Gets or sets the Resource object to represent in this LoadChart.
        /// </summary>
        /// <remarks>
        /// When a resource is set, this sets the the GanttModel and ResourceID
        /// properties if needed.
        /// </remarks>
    [ 
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
    ]
    public IResource Resource
    {
      get
      {
        // Lazy resolution: the lookup happens only when nothing is resolved yet, a model is
        // present and the ID is non-empty. A failed lookup leaves _res null, so it is retried on
        // every read.
        if (_res == null 
                    && _ganttModel != null 
                    && _resID.Length != 0)
        {
          _res = _ganttModel.FindResource(_resID);
          if (_res != null)
          {
            ConnectResource(_res);
          }
        }
        return _res;
      }
            set
            {
        // Setting a resource also takes its model and ID, keeping the three properties consistent;
        // setting null clears both.
        if (_res != value)
        {
          if (_res != null)
            DisconnectResource(_res);
          _res = value;
                    if (_res != null)
                    {
            _ganttModel = _res.GanttModel;
            ConnectResource(_res);
            _resID = _res.ID;
          }
          else
          {
            _ganttModel = null;
            _resID = "";
                    }
          InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Reacts to changes in the connected model's resources. A delete or reset drops the
        /// resource once it has left the model, and a property change repaints only when it
        /// concerns the displayed resource.
        /// </summary>
        private void ResourcesChanged(object sender, ResourcesChangeEventArgs e)
        {
            if (_res != null)
            {
                if (e.Action == ResourcesAction.Delete ||
                    e.Action == ResourcesAction.Reset)
                {
                    // A delete or reset of other resources leaves this one in place, and then
                    // nothing happens.
                    if (!_res.IsInModel)
                    {
                        // The sender is the model raising the event. Handlers are removed from it
                        // directly because _res is about to become null.
                        IGanttModel model = (IGanttModel)sender;
                        model.ResourcesChanged -= ResourcesChanged;
                        model.ActivitiesChanged -= ActivitiesChanged;
                        model.ReservationsChanged -= ReservationsChanged;
                        // _resID is kept, so a later Resource read can resolve a resource with the
                        // same ID if the model holds one again.
                        _res = null;
                        InternalInvalidate();
                    }
                }
                else if(e.Action == ResourcesAction.PropertyChange)
                {
                    if(e.Resource == _res)
                        InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Repaints when a changed activity reserves the displayed resource. An event with no
        /// activity is treated as a bulk change and always repaints.
        /// </summary>
        private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
        {
            if (_res != null)
            {
                if (e.Activity != null)
                {
                    // Stops after the first matching reservation, since one repaint covers them
                    // all.
                    foreach (IReservation r in e.Activity.Reservations)
                    {
                        if (r.Resource == _res)
                        {
                            InternalInvalidate();
                            break;
                        }
                    }
                }
                else
                {
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Same rule as for activities: repaints when any listed reservation uses this resource, or
        /// always when the event carries no reservation list.
        /// </summary>
        private void ReservationsChanged(
            object sender, ReservationsChangeEventArgs e)
        {
            if (_res != null)
            {
                if (e.Reservations != null)
                {
                    foreach (IReservation r in e.Reservations)
                    {
                        if (r.Resource == _res)
                        {
                            InternalInvalidate();
                            break;
                        }
                    }
                }
                else
                {
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Gets the default size of the control, which is (300, 300).
        /// </summary>
        protected override Size DefaultSize
        {
      // Default size used by the designer when the control is dropped on a form.
      get
      {
        return new Size(300, 300);
      }
    }

        /// <summary>
        /// During the creation of the control handle, updates the height of
        /// the labels.       
        /// </summary>
        protected override void OnCreateControl()
        {
            // Label height needs a Graphics object, so it is measured once the control is being
            // created.
            base.OnCreateControl();
            UpdateLabelHeight();
        }

        /// <summary>
        /// Invalidates the time rectangle.
        /// </summary>
        protected override void OnTimeRectangleChanged(EventArgs e)
        {
      // Both cached rectangles depend on the label height and the chart position, so they are
      // invalidated together before the base notification.
      SetFlag(FlagTimeRectangleValid, false);
            SetFlag(FlagScaleBBoxValid, false);
            base.OnTimeRectangleChanged(e);
        }

        /// <summary>
        /// Gets the time rectangle of this control: the rectangle that has the same
        /// horizontal range as ScaleBBox, but which is vertically larger by
        /// ScaleMargin as well as the max height of the labels.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Rectangle TimeRectangle
        {
            get
            {
                // Derives the chart area from the base rectangle. In left-to-right mode it starts
                // ChartPosition pixels from the left, and it loses half a label plus margin at top
                // and bottom. Example: a 300x300 base, ChartPosition 45, label height 15 and
                // margin 2 give X 45, width 255, Y 8 (17/2) and height 283.
                if (!GetFlag(FlagTimeRectangleValid))
                {
                    Rectangle r = base.TimeRectangle;
                    // In right-to-left mode the scale sits on the right, so only the width
                    // shrinks.
                    if(RightToLeft == RightToLeft.No)
                        r.X += ChartPosition;
                    r.Width -= ChartPosition;
                    if (r.Width < 0)
                        r.Width = 0;
                    // Half the label height above the top tick and below the zero tick leaves room
                    // for the labels centered on those ticks.
                    r.Y += (int)(_labelsHeight + _scaleMargin) / 2;
                    r.Height -= (int)(_labelsHeight + _scaleMargin);
                    if (r.Height < 0)
                        r.Height = 0;
                    _timeRectangle = r;
                    SetFlag(FlagTimeRectangleValid, true);
                }
                return _timeRectangle;
            }
        }

        /// <summary>
        /// Gets the bounding box of the scale part of this control.
        /// </summary>
        [Browsable(false)]
        public Rectangle ScaleBBox
        {
            get
            {
                // Rebuilds the scale box from the client area, keeping the stored width, which is
                // ChartPosition. A height change invalidates the step unit because the number of
                // ticks that fit depends on it.
                if (!GetFlag(FlagScaleBBoxValid))
                {
                    int w = _scaleBBox.Width;
                    int h = _scaleBBox.Height;
          _scaleBBox = ClientRectangle;
          _scaleBBox.Width = w;
                    _scaleBBox.Height -= _scaleMargin;
                    _scaleBBox.Y += _scaleMargin / 2;
                    if (_scaleBBox.Height != h)
                        SetFlag(FlagStepUnitValid, false);
                    // In right-to-left mode the scale is placed against the right edge of the
                    // client area.
                    if (RightToLeft == RightToLeft.Yes)
                    {
                        _scaleBBox.X = ClientRectangle.Right - w;
                    }

                    SetFlag(FlagScaleBBoxValid, true);
                }
                return _scaleBBox;
        }
        }

        /// <summary>
        /// Gets or sets the horizontal position of horizontal grid lines and
        /// quantities rectangles in this control.
        /// </summary>
        /// <remarks>The default value is zero. </remarks>
        [
            RefreshProperties(RefreshProperties.All),
            Localizable(true),
            Description("The horizontal position of the chart."),
            Category("Layout")
        ]
        public int ChartPosition
        {
            get
            {
                // The scale box width doubles as the chart position; the default is 45 pixels.
                return _scaleBBox.Width;
            }
            set
            {
                if (_scaleBBox.Width != value)
                {
                    _scaleBBox.Width = value;
                    // Notifying a change of the time rectangle clears both cached rectangles so
                    // they are recomputed with the new width.
                    OnTimeRectangleChanged(EventArgs.Empty);
                    InternalInvalidate();
                }
            }
        }

        private void UpdateLabelHeight()
        {
          // Measures a sample of digits and a percent sign to get a label height that suits every
          // numeric label. The measurement path follows the selected text renderer, then the
          // cached rectangles are invalidated.
          using (Graphics g = CreateGraphics())
          {
            SizeF s;
            if (UseCompatibleTextRendering)
            {
              //old layout
              s = g.MeasureString("0123456789%", Font);
            }
            else
            {
              s = TextRenderer.MeasureText("0123456789%", Font);
            }
            _labelsHeight = s.Height;
            OnTimeRectangleChanged(EventArgs.Empty);
          }
        }

        /// <summary>
        /// Gets or sets a value indicating if previous text rendering shall be
        /// used.
        /// </summary>
        [DefaultValue(false)]
        [Description("Specifies if the text rendering should be compatible "+
            "with old version of Gantt for .NET")]
        [Category("Behavior")]
        public bool UseCompatibleTextRendering
        {
          get
          {
            // -1 means no explicit choice, so the library-wide default applies.
            if (_useCompatibleTextRendering == -1)
              return DrawUtil.UseCompatibleTextRenderingDefault;
            return _useCompatibleTextRendering == 1;
          }
          set
          {
            // Compares against the effective value, so explicitly setting the current default
            // still records it.
            if (UseCompatibleTextRendering != value) 
            {
              _useCompatibleTextRendering = (value ? 1 : 0);
              UpdateLabelHeight();
              Invalidate();
            }
          }
        }

        /// <summary>
        /// Invalidates the label height.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            // Label spacing follows the new font before the base notification and the label
            // re-measurement run.
            _stepsSpacing = Font.Height;
            base.OnFontChanged(e);
            UpdateLabelHeight();
        }

    /// <summary>
    /// Gets or sets a value indicating if the maximum value of the scale is
    /// calculated with the visible reservations.
    /// </summary>
    [Description(
        "Indicates whether the maximum value of the scale is calculated with " +
            "the visible reservations.")]
    [DefaultValue(true)]
    [Category("Appearance")]
    [Localizable(true)]
    public bool AutoScaleUpdate
    {
      get
      {
        return _updateScale;
      }
      set
      {
        if (_updateScale != value)
        {
          _updateScale = value;
        }
        // The step unit is invalidated and the control repainted even when the value is unchanged.
        SetFlag(FlagStepUnitValid, false);
        InternalInvalidate();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating if the resource is a material.
    /// </summary>
    [Description("Indicates if the resource is a material.")]
    [DefaultValue(false)]
    [Category("Appearance")]
    [Localizable(true)]
    public bool IsMaterialResource
    {
      get
      {
        return _isMaterialResource;
      }
      set
      {
        if (_isMaterialResource != value)
        {
            _isMaterialResource = value;
          // Material resources are labelled in plain units and need a step of at least 1, so the
          // scale must be recomputed.
          SetFlag(FlagStepUnitValid, false);
          InternalInvalidate();
        }
      }
    }

        /// <summary>
        /// Gets or sets the maximum value for the scale when the property
        /// AutoScaleUpdate is false.
        /// </summary>
        /// <remarks>
        /// The default value is 1.
        /// </remarks>
    /// <seealso cref="AutoScaleUpdate"/>
        [
      Description("The maximum value for the scale when AutoScaleUpdate " +
          "is false."),
      Category("Appearance"),
      DefaultValue(1),
      Localizable(true)
        ]
        public int MaxScaleValue
        {
            get
            {
                return _maxScaleValue;
            }
            set
            {
                if (_maxScaleValue != value)
                {
                    _maxScaleValue = value;
          // Only used while AutoScaleUpdate is false, and only when positive.
          SetFlag(FlagStepUnitValid, false);
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Creates the default time grids for the vertical grid lines.
        /// </summary>
        protected virtual void CreateDefaultGrids()
        {
            // Adding the working-times grid after the default grid fixes their order in the
            // collection.
            TimeGrid grid = new DefaultTimeGrid();
            TimeGrids.Add(grid);
            grid = new WorkingTimesGrid();
            TimeGrids.Add(grid);
        }

  /// <summary>
  /// Gets the collection of time grids of this load chart.
  /// </summary>
    /// <remarks>
    /// This collection is initialized with the following time grids:<br></br>
    /// <ul>
    /// <li>An instance of <see cref="DefaultTimeGrid"/> for the major and minor ticks
    /// on the time axis.</li>
    /// <li>An instance of <see cref="WorkingTimesGrid"/> instance to indicate
    /// which time intervals are non working times.</li>
    /// That way, when calling this method, the time grids are drawn over
    /// the non working zones.
    /// </ul>
    /// </remarks>
    [
      MergableProperty(false),
      Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.TimeGridCollectionEditor),
          typeof(System.Drawing.Design.UITypeEditor)),
      DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
      Description("The collection of vertical grids."),
      Category("Appearance")
    ]
  public TimeGridCollection TimeGrids
    {
        get
        {
            return _grids;
        }
    }

        internal bool ShouldSerializeTimeGrids()
        {
            return _gridsModified;
        }

        private void ForgetGridModification(bool forget)
        {
            _forgetGridModif = forget;
        }

        internal bool IsGridsModified()
        {
            return _gridsModified;
        }

        internal void ResetTimeGrids()
        {
            // Empties the collection first, then disposes only the grids that have a site, which
            // are the ones registered in a designer container. The defaults are re-created with
            // modification tracking suspended, so the collection reads as unmodified again.
            TimeGrid[] olds = new TimeGrid[TimeGrids.Count];
            TimeGrids.CopyTo(olds, 0);
            TimeGrids.Clear();
            foreach (TimeGrid grid in olds)
            {
                if (grid.Site != null)
                    grid.Dispose();
            }
            _grids.Clear();
            ForgetGridModification(true);
            try
            {
                CreateDefaultGrids();
                _gridsModified = false;
            }
            finally
            {
                // Restored in finally so tracking resumes even if creating the defaults throws.
                ForgetGridModification(false);
            }
        }

        /// <summary>
        /// Called when a grid changes. Unless suppressed, it registers any grid without a site in
        /// the designer container, so the designer can handle it, and marks the collection for
        /// serialization.
        /// </summary>
        internal override void TimeGridChanged(TimeGrid grid)
        {
            if (!_forgetGridModif)
            {
                ISite site = Site;
                if (site != null)
                {
                    foreach (TimeGrid tg in TimeGrids)
                    {
                        if (tg.Site == null)
                        {
                            site.Container.Add(tg);
                        }
                    }
                }
                _gridsModified = true;
            }
            base.TimeGridChanged(grid);
        }

    /// <summary>
    /// Gets the collection of <see cref="DateIndicator">DateIndicator</see> to
    /// be drawn over the data of the control.
    /// </summary>
    /// <remarks>
    /// This collection is initially empty.
    /// </remarks>
    [
      DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
      MergableProperty(false),
      Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.DateIndicatorCollectionEditor),
          typeof(System.Drawing.Design.UITypeEditor)),
      Description("The collection of date indicators."),
      Category("Appearance")
    ]
    public DateIndicatorCollection DateIndicators
    {
        get
        {
            return _timeIndicators;
        }
    }

        internal bool ShouldSerializeDateIndicators()
        {
            // Date indicators are serialized only when at least one exists.
            return DateIndicators.Count != 0;
        }

        internal void ResetDateIndicators()
        {
            DateIndicators.Clear();
        }

        private static Color GetDarkerColor(Color c)
        {
            // Makes a darker shade for bar outlines and hatching by lowering the HSB brightness at
            // index 3: bright colors are divided by 1.4 and dark ones by 1.6. For example, 0.8
            // becomes about 0.57 and 0.4 becomes 0.25.
            float[] hsb = HSBColor.ColortoHSB(c, null);
            float brightness = hsb[3];
            if (brightness > 0.5)
            {
                hsb[3] = (float)Math.Min(1.0, brightness / 1.4);
            }
            else
            {
                hsb[3] = (float)Math.Min(1.0, brightness / 1.6);
            }
            return Color.FromArgb(HSBColor.HSBtoRGB(hsb));
        }

        /// <summary>
        /// Builds the load step function by merging each reservation's activity interval, weighted
        /// by the reservation's units, into one initially empty point list.
        /// </summary>
        private static DoublePoints GetDoublePoints(ICollection reservations)
    {
            DoublePoints lines = new DoublePoints(0);
            foreach (IReservation reservation in reservations)
            {
                IActivity activity = reservation.Activity;
                AddActivity(lines, activity, reservation.Units);
            }
      return lines;
    }

    /// <summary>
    /// Adds units over the half-open interval [start, end) of the activity to a step function kept
    /// sorted by X, where each point's Y holds until the next point. For example, adding 2 units
    /// over [5,15) to (0,1),(10,0) gives (0,1),(5,3),(10,2),(15,0).
    /// </summary>
    private static void AddActivity(DoublePoints points,
        IActivity activity, float units)
    {
      long a = activity.StartTime.Ticks;
      long b = activity.EndTime.Ticks;
      // Zero-length activities add no load.
      if (a == b)
      {
        return;
      }
      int count = points.Size();
      // First interval: the load rises at the start and returns to 0 at the end.
      if (count == 0)
      {
        points.Add(a, units);
        points.Add(b, 0);
        return;
      }

      int i0 = -1;
      int i1 = -1;
      // Adds the units to every existing point inside [a,b) and records i0, the first point at or
      // after a, and i1, the first point at or after b; -1 means there is none.
      for (int i = 0; i < count; i++)
      {
        double x0 = points.GetX(i);
        double y0 = points.GetY(i);
        if (a <= x0 && x0 < b)
          points.SetY(i, y0 + units);
        if (a <= x0 && i0 == -1)
          i0 = i;
        if (b <= x0 && i1 == -1)
          i1 = i;
      }

      // Every point lies before a, and the last load is back at 0, so the new interval is simply
      // appended.
      if (i0 == -1)
      {
        points.Add(a, units);
        points.Add(b, 0);
      }
      else
      {
        // If a falls between points, a new point is inserted at a carrying the load just before a
        // plus the units. Since this shifts later points, i1 moves along with them.
        if (a != points.GetX(i0))
        {
          double y = ((double)units);
          if (i0 > 0)
            y += points.GetY(i0 - 1);
          InsertPoint(points, i0, a, y);
          if (i1 >= 0)
            i1++;
        }
        // If b lies past all points, the last point's value is still raised by the units, so a
        // closing point at b brings the load back to 0.
        if (i1 == -1)
        {
          points.Add(b, 0);
        }
        else
        {
          // If b falls between points, the load before b drops back by the units at b. If b
          // matches an existing point, that point was not incremented, so it already holds the
          // right value.
          if (b != points.GetX(i1))
            InsertPoint(points, i1, b,
                points.GetY(i1 - 1) - (double)units);
        }
      }
    }

    /// <summary>
    /// Inserts a single point at index i through the array-insertion overload.
    /// </summary>
    private static void InsertPoint(DoublePoints points, int i, 
        double x, double y)
    {
      points.Add(i, new double[] { x }, new double[] { y }, 1);
    }

    /// <summary>
    /// Gives the number of unit rows the scale must cover. A positive manual maximum wins when
    /// auto-scaling is off. Otherwise it takes the highest load, either of the visible points
    /// (auto) or of all reservations (manual with no positive maximum), with a floor of 1 and
    /// rounded up to a whole number.
    /// </summary>
    private int GetChartRows()
    {
      // Case with user defined scale
      if (!_updateScale && _maxScaleValue > 0)
        return _maxScaleValue;

      DoublePoints doublePoints;
      // Auto-scaling uses only the visible window computed in OnPaint; otherwise every reservation
      // of the resource is scanned.
      if (_updateScale)
            doublePoints = _chartPoints;
        else if (this._res != null)
            doublePoints = GetDoublePoints(this._res.Reservations);
        else
            doublePoints = null;

            double nbRows = 1; // Resource with no reservation
      if (doublePoints != null)
      {
        double[] yValues = doublePoints.GetYValues();
        for (int i = 0; i < yValues.Length; i++)
        {
          if (yValues[i] > nbRows)
            nbRows = yValues[i];
        }
      }
      // Rounds a fractional peak up, so 2.3 units needs 3 rows while exactly 2.0 stays 2.
      if (nbRows != Math.Floor(nbRows))
        nbRows = Math.Floor(nbRows) + 1.0;
      return (int)nbRows;
    }

    /// <summary>
    /// Returns the exponent of the largest power of the base not above the unit, that is
    /// floor(log_base(unit)). For example, 0.5 gives -1 and 250 gives 2; the small epsilon keeps
    /// exact powers such as 0.001 from rounding down to -4.
    /// </summary>
    private static double GetUnitPrecision(double unit, double precisionBase)
    {
      return Math.Floor(
          Math.Log(Math.Abs(unit)) / Math.Log(precisionBase) + 1e-6);

    }

    /// <summary>
    /// Base for the step rounding; the 1-2-5 snapping in ComputeStepUnit only applies when it is
    /// 10.
    /// </summary>
    private double GetPrecisionBase()
    {
      return 10;
    }

        /// <summary>
        /// Computes the height of steps on the scale.
        /// </summary>
        protected double ComputeStepUnit(
            Graphics g, int nbStep, int scaleHeight)
        {
            // Chooses the value between ticks so that the labels for 0 to nbStep units fit the
            // scale height, snapped to 1, 2 or 5 times a power of ten.
            if (_stepsSpacing == 0)
                _stepsSpacing = Font.Height;

            // At least 2 ticks, so the division below always has a positive divisor.
            int maxStepCount = GetMaxStepCount(scaleHeight, _stepsSpacing);
            // The raw step spreads nbStep over the available gaps. For example, 3 rows on a
            // 200-pixel scale with 15-pixel labels and 15-pixel spacing gives round(200/30) = 7
            // ticks and a raw step of 3/6 = 0.5.
            double stepUnit = (double)nbStep / (double)(maxStepCount - 1);
            double digitCount = GetUnitPrecision(stepUnit, GetPrecisionBase());
            double precisionBase = Math.Pow(GetPrecisionBase(), digitCount);
            if (GetPrecisionBase() == 10)
            {
                // Snaps upward: a step above 2 times the power becomes 5 times the power if it
                // fits, otherwise the next power. For example, 0.5 with power 0.1 stays 0.5, 0.7
                // becomes 1, and 3 with power 1 becomes 5.
                while (stepUnit > 2.0 * precisionBase)
                {
                    if (stepUnit <= 5.0 * precisionBase)
                    {
                        stepUnit = 5.0 * precisionBase;
                        break;
                    }
                    digitCount += 1;
                    precisionBase = Math.Pow(GetPrecisionBase(), digitCount);
                    stepUnit = precisionBase;
                }
            }
            // An unchanged step is kept as is.
            if (stepUnit == _stepUnit)
                return stepUnit;

            // Checks whether the snapped step still produces more ticks than fit. If so, it reuses
            // the previous step when one exists; with no previous step it picks 2, 5 or the
            // ceiling of the overflow ratio times the power.
            int stepCount = (int)Math.Floor(nbStep / stepUnit) + 1;
            maxStepCount = GetMaxStepCount(scaleHeight, _stepsSpacing);
            if (stepCount > maxStepCount)
            {
                if (_stepUnit == 0)
                {
                    double nbStepUnit = stepCount / (double)maxStepCount;
                    if (nbStepUnit <= 2.0)
                        stepUnit = 2.0 * precisionBase;
                    else if (nbStepUnit <= 5.0)
                        stepUnit = 5.0 * precisionBase;
                    else
                        stepUnit = Math.Ceiling(nbStepUnit) * precisionBase;
                }
                else
                {
                    stepUnit = _stepUnit;
                }
            }
            return stepUnit;
        }

        /// <summary>
        /// Estimated tick count for a height, where each tick takes one label height plus the
        /// spacing; it never goes below 2.
        /// </summary>
        private int GetMaxStepCount(int scaleHeight, int stepsSpacing)
        {
            return (int)Math.Max(
                Math.Round(scaleHeight / (_labelsHeight + stepsSpacing)), 2.0);
        }

        /// <summary>
        /// Recomputes the scale when the row count changed or the step-unit flag was cleared. It
        /// derives the step from the current time rectangle height, rounds it, and builds the tick
        /// count and labels. It must run before the grid and chart painters, which divide by
        /// _nbStep - 1.
        /// </summary>
        private void UpdateInformation(Graphics g)
        {
            int chartRows = GetChartRows();
            // The flag is set before ComputeStepUnit runs, because the TimeRectangle read inside
            // the call chain can clear it again through ScaleBBox.
            if (_chartRows == chartRows && GetFlag(FlagStepUnitValid))
                return;
            
            _chartRows = chartRows;
      SetFlag(FlagStepUnitValid, true);
            _stepUnit = ComputeStepUnit(g, chartRows, TimeRectangle.Height);
            // Rounds to 0 decimals above 1, to 1 decimal above 0.1 and to 2 otherwise, so labels
            // stay short; for example 0.5 stays 0.5 and 2.4 becomes 2.
            _stepUnit = Math.Round(_stepUnit, (_stepUnit > 1) ? 0 : (_stepUnit > 0.1) ? 1 : 2);
            // A step that rounds to zero would give infinite ticks, so it falls back to 0.05.
            if (_stepUnit == 0.0)
                _stepUnit = 0.05;
            //could be <1 if stepsSpacing = 0.
            if (_isMaterialResource && _stepUnit < 1)
            {
                // Material resources are counted in whole units, so their scale never steps by a
                // fraction.
                _stepUnit = 1;
            }
            // The tick count is the ceiling of rows over step, plus the zero tick. For example, 3
            // rows with step 0.5 gives 6 + 1 = 7 ticks, labelled from 0% to 300%.
            _nbStep = (int)(chartRows / _stepUnit);
            if (_nbStep * _stepUnit < chartRows)
                _nbStep += 1;
            _nbStep += 1;
            _scaleLabels = new string[_nbStep];
            for (int i = 0; i < _nbStep; i++)
            {
                // Each label shows the value i steps above zero.
                _scaleLabels[i] = ComputeScaleLabel((float)(i * _stepUnit));
            }
        }

        /// <summary>
        /// Computes the scale label for the specified float value.
        /// </summary>
        /// <remarks>
        /// By default, this method returns the float value as a percentage
        /// if the resource is not a material, otherwise the float value
        /// is returned.
        /// </remarks>
        /// <param name="value">The value to compute a label for.</param>
        /// <returns>The computed label.</returns>
        protected virtual string ComputeScaleLabel(float value)
    {
            // Non-material loads are shown as percentages, so 0.5 becomes "50%". Material loads
            // are shown as plain numbers; both use the current culture.
            if (!_isMaterialResource)
        {
                return
        (value * 100).ToString(CultureInfo.CurrentCulture) + "%";
            }
            else
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

    /// <summary>
    /// Paints the chart.
    /// </summary>    
    /// <param name="e">Paint event arguments. </param>
    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      // The chart points are reset on every paint, so PaintChart draws nothing unless a timeline
      // and a resource provide new ones.
      _chartPoints = null;
            IResource res = Resource;
      // The visible window runs from the first visible time to the time reached after the width of
      // the time rectangle, in timeline units.
      if (TimeLine != null)
      {
        // The currently exposed load. 
        DateTime end = TimeLine.GetTime(
        TimeLine.FirstVisibleTime, TimeRectangle.Width);
        DateTimeInterval window = new DateTimeInterval(
        TimeLine.FirstVisibleTime, end);
        if (res != null)
        {
          // Only reservations in that window are merged, which also limits the peak that
          // auto-scaling sees.
          _chartPoints = GetDoublePoints(res.GetReservations(window));
        }
      }
      // Scale values must be current before any painter uses _nbStep or _stepUnit.
      UpdateInformation(g);
            
      Region oldClip = g.Clip;
      // Everything but the frame and the scale is clipped to the chart area. Painting in this
      // order puts the horizontal grid and the under-layer time grids below the bars, with top
      // grids and date indicators over them.
      g.IntersectClip(TimeRectangle);
      try
      {
        PaintHorizontalGrid(g);
        PaintGrids(g, false);
        PaintChart(g);
        PaintGrids(g, true);
        PaintDateIndicators(g);
      }
      finally
      {
        g.Clip = oldClip;
      }

      Pen pen = new Pen(ForeColor);
      try
      {
        Rectangle r = TimeRectangle;
        // In left-to-right mode the frame's left edge moves one pixel left, onto the column where
        // PaintScale draws its ticks (the scale's right edge minus one).
        if (RightToLeft != RightToLeft.Yes)
        {
                    r.X -= 1;
        }
        g.DrawRectangle(pen, r);
      }
      finally
      {
        if (pen != null)
          pen.Dispose();
      }
      // The scale is painted last and unclipped, because its labels extend into the margins above
      // and below the chart area.
      PaintScale(g);
            base.OnPaint(e);
    }

        /// <summary>
        /// Paints the scale.
        /// </summary>
        protected virtual void PaintScale(Graphics g)
    {
            // Nothing is drawn before UpdateInformation has produced labels.
            if (_scaleLabels == null)
                return;

            bool compat = UseCompatibleTextRendering;

            Rectangle r = TimeRectangle;
            Rectangle bbox = ScaleBBox;
            Rectangle rect = 
                new Rectangle(bbox.X, r.Y, ScaleBBox.Width, r.Height);

            Pen pen = new Pen(ForeColor);
            Brush brush = null;

            StringFormat sf = null;
            TextFormatFlags tff = TextFormatFlags.Default;
            if (compat)
            {
              sf = new StringFormat();
              brush = new SolidBrush(ForeColor);
            }
            try
            {
                bool leftToRight = RightToLeft == RightToLeft.No;
                if (compat)
                {
                  if (!leftToRight)
                    sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                else
                {
                  if (!leftToRight)
                    tff = TextFormatFlags.RightToLeft;
                }
                // Ticks are 3 pixels long and point from the chart edge into the scale; labels end
                // at the inner end of each tick.
                int x = leftToRight ? rect.Right - 1 : rect.Left;
                int lineLength = x + (leftToRight ? -3 : 3);
                // Evenly spaces the ticks over the chart height. For example, 283 pixels and 7
                // labels give about 47.2 pixels per step, with tick i at Bottom - i * 47.2.
                float stepSpacing = rect.Height / (float)(_scaleLabels.Length - 1);
                float textMaxWidth = 0;
                // When the chart is shorter than one label, only the top label is drawn, to avoid
                // overlapping text.
                for (int i = (rect.Height < _labelsHeight ? (_scaleLabels.Length - 1) : 0); i < _scaleLabels.Length; i++)
                {
                    float y = rect.Bottom - i * stepSpacing;
                    g.DrawLine(pen, lineLength, y, x, y);
                    // Moves up half a label height so the text is vertically centered on its tick.
                    y -= _labelsHeight / 2;
                    float textX = lineLength;
                    SizeF s;
                    if (compat)
                    {
                      s= g.MeasureString(_scaleLabels[i], Font); ;
                    }
                    else 
                    {
                      s = TextRenderer.MeasureText(g, _scaleLabels[i], Font);
                    }
                    textMaxWidth = Math.Max(textMaxWidth, s.Width);
                    // In left-to-right mode the text is right-aligned against the tick. Compatible
                    // rendering in right-to-left mode shifts the point by the measured width to
                    // suit its right-to-left string format.
                    if (leftToRight)
                    {
                        textX -= s.Width;
                    }
                    else if (compat)
                    {
                        textX += s.Width;
                    }
                    if (compat)
                        g.DrawString(_scaleLabels[i], Font, brush, textX, y, sf);
                    else
                        TextRenderer.DrawText(g, _scaleLabels[i], Font, new Point((int)textX, (int)y), ForeColor, tff);
                }
                // resource information box
                if (_res != null)
                {
                    // The resource box uses the space of the scale area left over after the widest
                    // label and a 10-pixel margin on each side. In right-to-left mode it is
                    // shifted past the labels.
                    Rectangle box = _scaleBBox;
                    int margin = 10;
                    box.Width -= (int)(textMaxWidth + 2 * margin);
                    box.Height -= 2 * margin;
                    box.X += margin;
                    box.Y += margin;
                    if (!leftToRight)
                        box.X += (int)textMaxWidth;
                    PaintResourceInformation(g, pen, box);
                }
            }
            finally
            {
              if (sf != null)
                sf.Dispose();
              if (brush != null)
                brush.Dispose();
                pen.Dispose();
            }
        }

        /// <summary>
        /// Draws a centered box holding the resource name and, if there is room, a legend. The
        /// legend shows a solid swatch for allocated load and a hatched swatch for overallocated
        /// load, matching the bar fills. Nothing is drawn when the name row does not fit.
        /// </summary>
        private void PaintResourceInformation(Graphics g, Pen pen,
            Rectangle rect)
        {
      SizeF sSize;
      if (UseCompatibleTextRendering)
      {
        //old layout
        sSize = g.MeasureString(_res.Name, Font);
      }
      else
      {
        sSize = TextRenderer.MeasureText(_res.Name, Font);
      }
      // The name row is the text height plus 5 pixels of padding above and below.
      float h = sSize.Height + 10;
      if (h > rect.Height || 10 > rect.Width)
      {
        return;
      }
      string overAllocated = GanttResourceManager.GetString(
          "LoadChart.overallocated");
      string allocated = GanttResourceManager.GetString(
          "LoadChart.allocated");
      bool compat = UseCompatibleTextRendering;
      SizeF oSize, aSize;
      if (compat)
      {
        oSize = g.MeasureString(overAllocated, Font);
        aSize = g.MeasureString(allocated, Font);
      }
      else
      {
        oSize = TextRenderer.MeasureText(g, overAllocated, Font);
        aSize = TextRenderer.MeasureText(g, allocated, Font);
      }
      float legendTextMaxHeight =
        Math.Max(oSize.Height, aSize.Height);
      // Legend width is a 25-pixel indent, a square swatch as tall as the text, a 5-pixel gap, the
      // longer caption and 5 pixels of padding. Its height is two text rows, each followed by 5
      // pixels.
      float width1 = 25 + legendTextMaxHeight + 5 +
          Math.Max(oSize.Width, aSize.Width) + 5;
      float height1 = legendTextMaxHeight + 5 + legendTextMaxHeight + 5;

      bool fit2 = false;
      float width2 = sSize.Width + 10;
      float height2 = h;

      float width;
      float height;
      // The legend is shown only if both it and the name row fit; otherwise the box holds the name
      // alone.
      if (rect.Width >= width1 && rect.Height >= (h + height1))
      {
        fit2 = true;
        height = h + height1;
        width = Math.Max(width2, width1);
      } 
      else
      {
        height = h;
        width = width2;
      }
      // The box never exceeds the available width; a long name is cut with an ellipsis instead.
      width = Math.Min((float)rect.Width, width);

      // Centers the box both ways inside the given rectangle.
      Rectangle r = new Rectangle(
          (int)(rect.X + (rect.Width - width) / 2),
          (int)(rect.Y + (rect.Height - height) / 2),
          (int)width,
          (int)height);
      g.DrawRectangle(pen, r);
      bool left = RightToLeft == RightToLeft.No;
      Brush brush = null;
      StringFormat sf = null;
      TextFormatFlags tf = TextFormatFlags.Default;
      if (compat)
      {
        brush = new SolidBrush(ForeColor);
        sf = new StringFormat();
        if (!left)
          sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
        sf.FormatFlags |= StringFormatFlags.NoWrap;
      }
      else
      {
        tf = TextFormatFlags.SingleLine;
        if (!left)
          tf |= TextFormatFlags.RightToLeft;
      }
      try
      {
        // resource name
        RectangleF nameLayoutRect =
          new RectangleF(r.X + 5,
          r.Y + 5, r.Width - 10 + 1,
          sSize.Height);
        if (compat)
        {
          // The name is trimmed with an ellipsis in both render modes, and in right-to-left mode
          // it is right-aligned.
          sf.Trimming = StringTrimming.EllipsisCharacter;
          g.DrawString(_res.Name, Font, brush, nameLayoutRect, sf);
        }
        else
        {
          TextFormatFlags xtf = tf;
          xtf |= TextFormatFlags.EndEllipsis;
          if (!left)
          {
            xtf |= TextFormatFlags.Right;
          }
          TextRenderer.DrawText(g, _res.Name, Font,
            Rectangle.Ceiling(nameLayoutRect), ForeColor, xtf);
        }
        // information
        if (fit2)
        {
          Brush maxBrush = new SolidBrush(ChartColor);
          Color c = GetDarkerColor(ChartColor);
          Pen p = new Pen(c);
          Brush hatchBrush = new HatchBrush(HatchStyle.LightDownwardDiagonal,
              c, ChartColor);

          try
          {
            // Swatches sit 25 pixels in from the leading edge, so in right-to-left mode they are
            // measured back from the right side of the box.
            float w1 = left ? r.X + 25 : r.Right - (25 + legendTextMaxHeight);
            float w2 = w1 + legendTextMaxHeight + 5;
            float h1 = r.Y + h;
            float h2 = r.Y + h + 5 + legendTextMaxHeight;

            // The top swatch is the solid chart color, labelled with the allocated caption at the
            // same height.
            g.FillRectangle(maxBrush, w1, h1,
                legendTextMaxHeight, legendTextMaxHeight);
            g.DrawRectangle(p, w1, h1, legendTextMaxHeight,
                legendTextMaxHeight);

            // The lower swatch uses the same hatch as overallocated bars in PaintChart.
            g.FillRectangle(hatchBrush, w1, h2,
                legendTextMaxHeight, legendTextMaxHeight);
            g.DrawRectangle(p, w1, h2, legendTextMaxHeight,
                legendTextMaxHeight);

            // Captions start 5 pixels past the swatch on its trailing side.
            float resX = left ? w2 : w1 - 5;
            if (compat)
            {
              g.DrawString(overAllocated, Font, brush, resX, h2, sf);
              h1 = r.Y + h;
              g.DrawString(allocated, Font, brush, resX, h1, sf);
            }
            else
            {
              int titleX = (int)resX;
              if (!left)
              {
                // In right-to-left mode the caption is moved left by its own width so its right
                // end sits at resX.
                titleX -= TextRenderer.MeasureText(overAllocated, Font, new Size(int.MaxValue, int.MaxValue), tf).Width;
              }
              TextRenderer.DrawText(g, overAllocated, Font, new Point(titleX, (int)h2), ForeColor, tf);
              titleX = (int)resX;
              if (!left)
              {
                titleX -= TextRenderer.MeasureText(allocated, Font, new Size(int.MaxValue, int.MaxValue), tf).Width;
              }
              h1 = r.Y + h;
              TextRenderer.DrawText(g, allocated, Font, new Point(titleX, (int)h1), ForeColor, tf);
            }
          }
          finally
          {
            maxBrush.Dispose();
            hatchBrush.Dispose();
            p.Dispose();
          }
        }
      }
      finally
      {
        if (compat)
        {
          sf.Dispose();
          brush.Dispose();
        }
      }
    }

        /// <summary>
        /// Paints the horizontal grid lines. Called from OnPaint.
        /// </summary>
        protected virtual void PaintHorizontalGrid(Graphics g)
    {
          // Draws one horizontal line per scale tick from the top of the chart area down, with the
          // configured dash style. Dashed lines are phased to the reference date, so the dash
          // pattern scrolls with the timeline.
          Rectangle r = TimeRectangle;
            if(r.Height <= 0 || _gridLineStyle == GridLineStyle.None)
                return;

          int offset = 0;
          Pen pen = new Pen(_gridLineColor);
          switch (_gridLineStyle)
          {
              case GridLineStyle.Dash:
                  pen.DashStyle = DashStyle.Dash;
                  break;

              case GridLineStyle.Dot:
                  pen.DashStyle = DashStyle.Dot;
                  break;

              case GridLineStyle.DashDot:
                  pen.DashStyle = DashStyle.DashDot;
                  break;

              case GridLineStyle.DashDotDot:
                  pen.DashStyle = DashStyle.DashDotDot;
                  break;
          }
          // Compute the gap of the dashed line.
          int dashTotalGap = 0;
          // Adds up the dash pattern lengths to get one full pattern period in pixels.
          if (pen.DashStyle != DashStyle.Solid)
          {
              foreach (float len in pen.DashPattern)
              {
                  float floatLen = len;
                  dashTotalGap += (int)floatLen;
              }
          }
          // The offset is the reference date's distance from the chart origin, taken modulo the
          // period and made non-negative. For example, with a period of 8, a location of -19 gives
          // 3 and a location of 5 gives -5 % 8 = -5, then 3.
          if (dashTotalGap != 0)
          {
              // case of a gap for a dashed line.
              double dashTickX = - GetLocation(ReferenceDate);
              offset = ((int)Math.Floor(dashTickX)) % dashTotalGap;
              if (offset < 0)
              {
                  offset = dashTotalGap + offset;
              }
          }

          // Paint horizontal lines.
          float stepSpacing = r.Height / (float)(_nbStep - 1);
            try
            {
          // Lines start offset pixels left of the chart area, which lines up the dash pattern; the
          // clip set in OnPaint hides the extra part.
          for (int i = 0; i < _nbStep; i++)
          {
              float y = r.Y + i * stepSpacing;
                g.DrawLine(pen, r.X - offset, y, r.X + r.Width, y);
            }
            }
            finally
            {
                pen.Dispose();
            }
        }

        /// <summary>
        /// Paints the chart.
        /// </summary>
        protected virtual void PaintChart(Graphics g)
        {
      // Fills one rectangle per constant-load segment between consecutive chart points, solid up
      // to the resource's MaxUnits and hatched above it. Each segment gets a top edge and a
      // vertical edge at its end down to the next level, and the maximum line is drawn over them.
      if (_chartPoints == null)
        return;

      Rectangle r = TimeRectangle;
      if (r.Height <= 0)
        return;

            // Format of chart rectangles
      Brush chartBrush = new SolidBrush(ChartColor);
            Color darkerColor = GetDarkerColor(ChartColor);
      Pen pen = new Pen(darkerColor);
            Brush overAllocatedBrush = new HatchBrush(
                HatchStyle.LightDownwardDiagonal, darkerColor, ChartColor);
      Pen maxPen = new Pen(_maxLineColor);
      // The maximum line takes its dash style from a fresh solid pen.
      maxPen.DashStyle = pen.DashStyle;
            try
            {
                // Paint chart
                double maxValue = (double)Resource.MaxUnits;
                Rectangle timeRect = TimeRectangle;
                double[] xValues = _chartPoints.GetXValues();
                double[] yValues = _chartPoints.GetYValues();
                DateTime start = TimeLine.FirstVisibleTime;

                double prev = 0;
                int pos = r.X + (int)TimeLine.GetUnits(start,
                    TimeLine.FirstVisibleTime);
                // For each visible resource load change point.
                Rectangle rect = TimeRectangle;
                // Pixels per load unit: the chart height over the value of the top tick. For
                // example, 283 pixels with 7 ticks of 0.5 gives 283 / 3, about 94.3 pixels per 100
                // percent.
                double valueBase = (double)(rect.Height) / ((_nbStep - 1) * _stepUnit);
                bool leftToRight = RightToLeft == RightToLeft.No;
                // pos marks where the current segment, carrying load prev, began; point i ends it,
                // and x is the segment's pixel width.
                for (int i = 0; i < _chartPoints.Count; i++)
                {
                    DateTime xValue = new DateTime((long)xValues[i]);
                    int x = r.X + (int)TimeLine.GetUnits(start, xValue) - pos;
                    // A segment that starts before the visible area is clipped at its left edge.
                    // For example, with r.X 45 and a first point 30 units before the start, pos
                    // becomes 15; a next point 50 units in gives x = 80 - 30 = 50, starting at 45.
                    if (pos < r.X)
                    {
                        x -= (r.X - pos);
                        pos = r.X;
                    }
                    // Segments with no visible width draw nothing but still move pos forward.
                    if (x > 0)
                    {
                        // In right-to-left mode the segment is mirrored from the right edge of the
                        // chart area.
                        int realPosX = leftToRight ? pos : (r.Right - pos - x);
                        float h = (float)(valueBase * prev);
                        float realPosY = r.Bottom - h;
                        if (h > 0)
                        {
                            // A load above MaxUnits is hatched to show overallocation; a load
                            // exactly at the maximum stays solid.
                            g.FillRectangle((prev <= maxValue)
                                ? chartBrush : overAllocatedBrush,
                                realPosX, realPosY, (float)x, h);
                        }

                        if (prev > 0)
                        {
                            g.DrawLine(pen,
                                realPosX, realPosY, realPosX + x - 1, realPosY);
                        }
                        // The vertical edge at the segment's end joins the old level to the level
                        // that starts at point i.
                        float posY2 = (float)(r.Bottom - (valueBase * _chartPoints.GetY(i)));
                        int posX = leftToRight ? realPosX + x - 1 : realPosX;
                        g.DrawLine(pen, posX, posY2, posX, realPosY);
                    }
                    // Moves on to the next segment: it starts where this one ended and carries the
                    // load of point i.
                    pos += x;
                    prev = _chartPoints.GetY(i);
                }
                // Paint the maximum line.
        Rectangle rec = TimeRectangle;
        
                // The maximum line is drawn twice, one pixel apart, for a 2-pixel-thick line at
                // MaxUnits on the scale.
                float ycoord = (float)(rec.Bottom - (Resource.MaxUnits * valueBase));
                g.DrawLine(maxPen, TimeRectangle.X, ycoord,
          (float)TimeRectangle.Right,
                    ycoord);
                ycoord++;
                g.DrawLine(maxPen, TimeRectangle.X, ycoord,
          (float)TimeRectangle.Right,
                    ycoord);
            }
            finally
            {
                chartBrush.Dispose();
                overAllocatedBrush.Dispose();
                pen.Dispose();
                maxPen.Dispose();
            }
        }

        /// <summary>
        /// Paints the date indicators. Called from OnPaint.
        /// </summary>
        private void PaintDateIndicators(Graphics g)
        {
            // Indicators paint inside the chart area only; they are skipped when that area is
            // empty.
            if (DateIndicators.Count != 0)
            {
                Region oldClip = g.Clip;
                RectangleF clipRect = TimeRectangle;
                if (clipRect.Height == 0 || clipRect.Width == 0)
            {
                    return;
                }
                // The clip is narrowed again here and restored in finally, whatever an indicator
                // does.
                g.IntersectClip(clipRect);
                try
                {
                    foreach (DateIndicator indicator in DateIndicators)
                    {
                        indicator.Paint(g, clipRect);
                    }
                }
                finally
                {
                    g.Clip = oldClip;
                }
            }
        }

        private void PaintGrids(Graphics g, bool showOnTop)
        {
            // Called twice per paint: with false for grids drawn below the bars and true for grids
            // drawn above them.
            _grids.Paint(g, TimeRectangle, showOnTop);
        }


        /// <summary>
        /// Growable list of (x, y) points kept in two parallel arrays with a count. Every growth
        /// here allocates exactly the size needed, so in this file the arrays hold exactly Count
        /// points, and GetYValues can be scanned whole.
        /// </summary>
        private class DoublePoints
        {
            private int _count;
            private double[] _xValues;
            private double[] _yValues;
            /// <summary>
            /// Shared empty array used as a placeholder; the array Add overload allocates new
            /// arrays instead of writing into it.
            /// </summary>
            private static double[] NULL_ARRAY = new double[0];
            private static double COORD_EPSILON = 1e-6;


            public int Count
            {
                get
                {
                    return _count;
                }
            }

            public double[] XValues
            {
                get
                {
                    return _xValues;
                }
            }

            public double[] YValues
            {
                get
                {
                    return _yValues;
                }
            }

            /// <summary>
            /// Empty list backed by the shared placeholder arrays.
            /// </summary>
            public DoublePoints()
                : this(0, NULL_ARRAY, NULL_ARRAY)
            {
            }

            public DoublePoints(int count, double[] xValues, double[] yValues)
            {
                _xValues = xValues;
                _yValues = yValues;
                _count = count;
            }

            /// <summary>
            /// The argument is the initial capacity; the list itself starts empty.
            /// </summary>
            public DoublePoints(int count)
            {
                _count = 0;
                _xValues = new double[count];
                _yValues = new double[count];
            }

            public DoublePoints(double x, double y)
                : this(1)
            {
                Add(x, y);
            }

            /// <summary>
            /// Writes into spare capacity when there is some, otherwise grows by exactly one
            /// through the array overload.
            /// </summary>
            public virtual void Add(double x, double y)
            {
                if ((_xValues.Length == _count) || (_yValues.Length == _count))
                {
                    Add(new double[] { x }, new double[] { y }, 1);
                }
                else
                {
                    _xValues[_count] = x;
                    _yValues[_count++] = y;
                }
            }


            /// <summary>
            /// Appends count points, enlarging each array to exactly the new total when needed.
            /// Existing values are copied over before the new ones are written after them.
            /// </summary>
            public virtual void Add(double[] x, double[] y, int count)
            {
                int growth = _count + count;
                if (_xValues != NULL_ARRAY)
                {
                    double[] tmpx;
                    if (growth > _xValues.Length)
                    {
                        tmpx = new double[growth];
                        _xValues.CopyTo(tmpx, 0);
                        _xValues = tmpx;
                    }
                    if (growth > _yValues.Length)
                    {
                        tmpx = new double[growth];
                        _yValues.CopyTo(tmpx, 0);
                        _yValues = tmpx;
                    }
                }
                else
                {
                    _xValues = new double[count];
                    _yValues = new double[count];
                }
                x.CopyTo(_xValues, _count);
                y.CopyTo(_yValues, _count);
                _count = growth;
            }


            /// <summary>
            /// Inserts count points before index insertIdx. An index equal to Count appends, and
            /// anything outside 0..Count throws.
            /// </summary>
            public virtual void Add(int insertIdx, double[] x, double[] y, int count)
            {
                if (insertIdx < 0 || insertIdx > _count)
                {
                    throw new IndexOutOfRangeException("Insertion index out of bounds");
                }
                else if (insertIdx == _count)
                {
                    Add(x, y, count);
                }
                else
                {
                    int growth = _count + count;
                    // Now add the new points, incrementing insertion index if
                    // point was duplicated.
                    double[] tmpx = new double[_count];
                    // Keeps a copy of the old values so the tail can be shifted after the inserted
                    // block, even when the array is reused in place.
                    _xValues.CopyTo(tmpx, 0);
                    if (growth > _xValues.Length)
                    {
                        _xValues = new double[growth];
                        if (insertIdx > 0)
                        {
                            for (int i = 0; i < insertIdx; i++)
                            {
                                _xValues[i] = tmpx[i];
                            }
                        }
                    }
                    for (int i = 0; i < count; i++)
                    {
                        _xValues[insertIdx + i] = x[i];
                    }
                    // Moves the old tail past the inserted block. For example, inserting at index
                    // 1 into (0,10) turns it into (0,new,10).
                    for (int i = 0; i < _count - insertIdx; i++)
                    {
                        _xValues[insertIdx + count + i] = tmpx[insertIdx + i];
                    }
                    _yValues.CopyTo(tmpx, 0);
                    if (growth > _yValues.Length)
                    {
                        _yValues = new double[growth];
                        if (insertIdx > 0)
                        {
                            for (int i = 0; i < insertIdx; i++)
                            {
                                _yValues[i] = tmpx[i];
                            }
                        }
                    }
                    for (int i = 0; i < count; i++)
                    {
                        _yValues[insertIdx + i] = y[i];
                    }
                    for (int i = 0; i < _count - insertIdx; i++)
                    {
                        _yValues[insertIdx + count + i] = tmpx[insertIdx + i];
                    }
                    _count = growth;
                }
            }

            /// <summary>
            /// Removes count points from start by moving the tail down; capacity is kept. A
            /// non-positive count or a range past the end throws.
            /// </summary>
            public virtual void Remove(int start, int count)
            {
                if (count <= 0)
                {
                    throw new IndexOutOfRangeException(
                        "count must be strictly positive");
                }
                int end = start + count;
                int remaining = _count - end;
                if (remaining < 0)
                {
                    throw new IndexOutOfRangeException("Points out of bounds");
                }
                if (remaining > 0)
                {
                    for (int i = 0; i < remaining; i++)
                    {
                        _xValues[start + i] = _xValues[end + i];
                        _yValues[start + i] = _yValues[end + i];
                    }
                }
                _count -= count;
            }

            public void Add(DoublePoints pts)
            {
                Add(pts.XValues, pts.YValues, pts.Count);
            }

            public double GetX(int i)
            {
                return _xValues[i];
            }


            public int GetXFloor(int i)
            {
                return ToInt(_xValues[i]);
            }


            public double GetY(int i)
            {
                return _yValues[i];
            }


            public int GetYFloor(int i)
            {
                return ToInt(_yValues[i]);
            }


            public void SetX(int i, double x)
            {
                _xValues[i] = x;
            }


            public void SetY(int i, double y)
            {
                _yValues[i] = y;
            }

            public void Set(int idx, double x, double y)
            {
                _xValues[idx] = x;
                _yValues[idx] = y;
            }


            public int Size()
            {
                return _count;
            }


            public double[] GetXValues()
            {
                return _xValues;
            }


            public double[] GetYValues()
            {
                return _yValues;
            }


            /// <summary>
            /// Changes only the count, within the current capacity; values beyond it are kept but
            /// ignored.
            /// </summary>
            public virtual void SetSize(int count)
            {
                if (count > _xValues.Length)
                {
                    throw new IndexOutOfRangeException(
                        "Number of points cannot exceed available space");
                }
                _count = count;
            }


            public virtual void Reset()
            {
                SetSize(0);
            }

            /// <summary>
            /// Formats the points as a bracketed list, adding a line break after every sixteenth
            /// point.
            /// </summary>
            public override string ToString()
            {
                System.Text.StringBuilder b =
                    new System.Text.StringBuilder(_count);
                b.Append('[');
                for (int i = 0; i < _count; i++)
                {
                    b.Append('(');
                    b.Append(_xValues[i]);
                    b.Append(',');
                    b.Append(_yValues[i]);
                    b.Append(')');
                    if (i != _count - 1)
                    {
                        b.Append(", ");
                    }
                    if (i % 16 == 0 && i > 0)
                    {
                        b.Append('\n');
                    }
                }
                b.Append(']');
                return b.ToString();
            }

            /// <summary>
            /// Converts to int with a small tolerance. Positive values are truncated after adding
            /// epsilon, so 2.9999999 becomes 3; negative values are floored, so -0.5 becomes -1.
            /// </summary>
            public static int ToInt(double coord)
            {
                return
                    (int)(coord < 0
                    ? Math.Floor(coord - COORD_EPSILON)
                    : (int)(coord + COORD_EPSILON));
            }
        }
    }
}
