using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using ILOG.Views.Internal;
using ILOG.Views.Web.UI;
using ILOG.Views.Gantt.Windows.Forms;

namespace ILOG.Views.Gantt.Web.UI
{
  #region TimeControl

  /// <summary>
  /// An abstract class for building Web controls based on TimeControl.
  /// </summary>
  [DefaultEvent("TimeLineChanged")]
  [DefaultProperty("TimeLine")]
  [Designer("ILOG.Views.Gantt.Web.UI.Design.TimeControlDesigner")]
  [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
  public abstract class
  TimeControl :
  ILOG.Views.Web.UI.ImageControl, ITimeScrollable, ITimeLine
  {
    private ILOG.Views.Gantt.Windows.Forms.TimeControl _innerControl;

    /// <summary>
    /// Constructor.
    /// </summary>
    protected TimeControl(ILOG.Views.Gantt.Windows.Forms.TimeControl timeControl) :
      base()
    {
      // License validation runs before anything else, so an unlicensed use fails before any
      // handlers are attached to the supplied control.
      timeControl.ValidateLicense(typeof (TimeControl), this);
      _innerControl = timeControl;
      // The web control draws its own border from BorderColor, so the inner control is kept
      // borderless to avoid a second border in the image.
      _innerControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
      _innerControl.TimeLineChanging +=
        new TimeLineChangeEventHandler(TimeLineIsChanging);
      _innerControl.TimeLineChanged +=
        new TimeLineChangeEventHandler(TimeLineHasChanged);
      _innerControl.VisibleWidthChanged +=
        new EventHandler(VisibleWidthHasChanged);
      _innerControl.VisibleDurationChanged +=
        new EventHandler(VisibleDurationHasChanged);
      _innerControl.TimeRectangleChanged +=
        new EventHandler(TimeRectangleHasChanged);
      // Initialization begins here and is ended in OnInit or LoadViewState, depending on whether
      // state will be restored.
      _innerControl.BeginInit();
    }

    /// <summary>
    /// Cleans up any resources being used.
    /// </summary>
    public override void
    Dispose()
    {
      // Removal works with new delegate instances because delegates to the same method on the same
      // target compare equal.
      _innerControl.TimeLineChanging -=
        new TimeLineChangeEventHandler(TimeLineIsChanging);
      _innerControl.TimeLineChanged -=
        new TimeLineChangeEventHandler(TimeLineHasChanged);
      _innerControl.VisibleWidthChanged -=
        new EventHandler(VisibleWidthHasChanged);
      _innerControl.VisibleDurationChanged -=
        new EventHandler(VisibleDurationHasChanged);
      _innerControl.TimeRectangleChanged -=
        new EventHandler(TimeRectangleHasChanged);
      // The inner control is disposed only after its handlers are removed and the base is
      // disposed; this control owns the inner control it was given.
      base.Dispose();
      _innerControl.Dispose();
    }

    internal ILOG.Views.Gantt.Windows.Forms.TimeControl InnerControl
    {
      get
      {
        // Drawing and layout on the Windows Forms control need its handle, so every access through
        // this property creates it on first use. Code that must not force handle creation should
        // read the field directly.
        if (!_innerControl.IsHandleCreated)
        {
          _innerControl.CreateControl();
        }
        return _innerControl;
      }
    }

    void
    TimeLineIsChanging(object sender,
                       ILOG.Views.Gantt.TimeLineChangeEventArgs e)
    {
      // Changes made while the inner control is initializing, such as those applied from the
      // constructor or from restored view state, are swallowed here and never reach page handlers.
      // The same rule holds for each forwarding handler below.
      if (!InnerControl.IsInitializing)
      {
        if (TimeLineChanging != null)
        {
          // Events are re-raised with this web control as the sender, so handlers see the web
          // control rather than the inner Windows Forms control.
          TimeLineChanging(this, e);
        }
      }
    }

    void
    TimeLineHasChanged(object sender,
                       ILOG.Views.Gantt.TimeLineChangeEventArgs e)
    {
      if (!InnerControl.IsInitializing)
      {
        if (TimeLineChanged != null)
        {
          TimeLineChanged(this, e);
        }
      }
    }
    
    void
    VisibleDurationHasChanged(object sender, System.EventArgs e)
    {
      if (!InnerControl.IsInitializing)
      {
        if (VisibleDurationChanged != null)
        {
          VisibleDurationChanged(this, e);
        }
      }
    }
    
    void
    VisibleWidthHasChanged(object sender, System.EventArgs e)
    {
      if (!InnerControl.IsInitializing)
      {
        if (VisibleWidthChanged != null)
        {
          VisibleWidthChanged(this, e);
        }
      }
    }
    
    void
    TimeRectangleHasChanged(object sender, System.EventArgs e)
    {
      if (!InnerControl.IsInitializing)
      {
        if (TimeRectangleChanged != null)
        {
          TimeRectangleChanged(this, e);
        }
      }
    }

    /// <summary>
    /// Occurs when the visible time duration has changed.
    /// </summary>
    [Category("Time")]
    [Description("Occurs when the visible time duration has changed.")]
    public event EventHandler VisibleDurationChanged;

    /// <summary>
    /// Occurs when the time line is changing.
    /// </summary>
    /// 
    [Category("Time")]
    [Description("Occurs when the time line is changing.")]
    public event TimeLineChangeEventHandler TimeLineChanging;
    
    /// <summary>
    /// Occurs when the time line has changed.
    /// </summary>
    [Category("Time")]
    [Description("Occurs when the time line has changed.")]
    public event TimeLineChangeEventHandler TimeLineChanged;

    /// <summary>
    /// Occurs when the visible width has changed.
    /// </summary>
    [Category("Time")]
    [Description("Occurs when the visible width has changed.")]
    public event EventHandler VisibleWidthChanged;

    /// <summary>
    /// Occurs when the rectangle displaying time related information has changed.
    /// </summary>
    /// 
    [Category("Time")]
    [Description("Occurs when the rectangle displaying time related " +
                 "information has changed.")]
    public event EventHandler TimeRectangleChanged;

    // Properties.

    /// <summary>
    /// The width of the control in pixels.
    /// </summary>
    [ViewStateProperty]
    public override Unit
    Width
    {
      get
      {
        return Unit.Pixel(InnerControl.Width);
      }
      set
      {
        // Only the numeric part of the Unit is used and the fraction is truncated, so a percentage
        // or em value is taken as a pixel count; for example 50% becomes 50 pixels.
        InnerControl.Width = (int)value.Value;
        // The base width is set from the inner control's value after assignment, so the two stay
        // equal even if the inner control adjusts the width it was given.
        base.Width = InnerControl.Width;
      }
    }

    /// <summary>
    /// The height of the control in pixels.
    /// </summary>
    [ViewStateProperty]
    public override Unit
    Height
    {
      get
      {
        return Unit.Pixel(InnerControl.Height);
      }
      set
      {
        // Same truncation and sync rule as Width.
        InnerControl.Height = (int)value.Value;
        base.Height = InnerControl.Height;
      }
    }

    /// <summary>
    /// The color of the border around the control.
    /// </summary>
    [Category("Colors")]
    public override Color
    BorderColor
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

    /// <summary>
    /// The font used to draw text.
    /// </summary>
    [Category("Appearance")]
    [Description("The font used to draw text.")]
    [AmbientValue(null)]
    [ViewStateProperty]
    public Font
    TextFont
    {
      get
      {
        return InnerControl.Font;
      }
      set
      {
        InnerControl.Font = value;
      }
    }
    
    private bool
    ShouldSerializeTextFont()
    {
      // Serialization defers to the inner control's own rule for its Font property, so the
      // designer persists the font only when the inner control considers it changed.
      PropertyDescriptor property =
          TypeDescriptor.GetProperties(InnerControl)["Font"];
      return property.ShouldSerializeValue(InnerControl);
    }
    
    /// <summary>
    /// The web FontInfo is hidden from the designer; text drawing uses TextFont, which goes to the
    /// inner control.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override FontInfo
    Font
    {
      get
      {
        return base.Font;
      }
    }

    /// <summary>
    /// The background color of the control.
    /// </summary>
    [Category("Colors")]
    [ViewStateProperty]
    [DefaultValue(typeof(Color), "Control")]
    public override Color
    BackColor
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

    /// <summary>
    /// The foreground color of the control.
    /// </summary>
    [Category("Colors")]
    [ViewStateProperty]
    [DefaultValue(typeof(Color), "ControlText")]
    public override Color
    ForeColor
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

    /// <summary>
    /// The color of the nontime rectangle area of the control.
    /// </summary>
    /// 
    [Category("Colors")]
    [Description("The color of the nontime rectangle area of the control.")]
    [AmbientValue(typeof(Color), "")]
    [ViewStateProperty]
    public virtual Color
    BackgroundColor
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
    private bool
    ShouldSerializeBackgroundColor()
    {
      // Defers to the inner control's serialization rule for BackgroundColor.
      PropertyDescriptor property =
          TypeDescriptor.GetProperties(InnerControl)["BackgroundColor"];
      return property.ShouldSerializeValue(InnerControl);
    }

    /// <summary>
    /// A date used as a reference to compute date intervals.
    /// </summary>
    [Category("Time")]
    [Description("A date used as a reference to compute date intervals.")]
    [ViewStateProperty]
    public DateTime
    ReferenceDate
    {
      get
      {
        return InnerControl.ReferenceDate;
      }
      set
      {
        InnerControl.ReferenceDate = value;
      }
    }

    private void
    ResetReferenceDate()
    {
      // Resetting goes through the inner control's property descriptor, so the default used is the
      // inner control's own.
      PropertyDescriptor property =
          TypeDescriptor.GetProperties(InnerControl)["ReferenceDate"];
      property.ResetValue(InnerControl);
    }

    private bool
    ShouldSerializeReferenceDate()
    {
      PropertyDescriptor property =
          TypeDescriptor.GetProperties(InnerControl)["ReferenceDate"];
      return property.ShouldSerializeValue(InnerControl);
    }

    /// <summary>
    /// The margins of the time rectangle.
    /// </summary>
    [Category("Appearance")]
    [Description("The margins of the time rectangle.")]
    [ViewStateProperty]
    [TypeConverter(typeof(ILOG.Views.Gantt.Windows.Forms.TimeControl.MarginsConverter))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ILOG.Views.Gantt.Windows.Forms.TimeControl.Margins
    TimeMargins
    {
      // Read-only: the margins object is the inner control's own, and changes are made on that
      // object, which is why its content is serialized.
      get
      {
        return InnerControl.TimeMargins;
      }
    }

    /// <summary>
    /// The time controller for the control.
    /// </summary>
    /// 
    [Category("Data")]
    [Description("The time controller for the control.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Bindable(true)]
    [AmbientValue(null)]
    [RefreshProperties(RefreshProperties.All)]
    public ITimeLine
    TimeLine
    {
      get
      {
        return InnerControl.TimeLine;
      }
      set
      {
        // Cycle checking runs only at design time; at run time an assigned time line is passed on
        // without this check.
        if (Site != null && Site.DesignMode)
        {
          ILOG.Views.Gantt.Windows.Forms.TimeControl.CheckForTimeLineCycles(this, value);
        }
        // The time line belongs to the inner control; this control keeps no copy of it.
        InnerControl.TimeLine = value;
      }
    }

    /// <summary>
    /// The rectangle where time related informations are displayed.
    /// </summary>
    /// 
    [Browsable(false)]
    public virtual Rectangle
    TimeRectangle
    {
      get
      {
        return InnerControl.TimeRectangle;
      }
    }

    /// <summary>
    /// The visible time interval for the control.
    /// </summary>
    /// 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DateTimeInterval
    VisibleTimeInterval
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

    /// <summary>
    /// The last visible time for the control.
    /// </summary>
    [Category("Time")]
    [Description("The last visible time for the control.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [RefreshProperties(RefreshProperties.All)]
    public DateTime
    LastVisibleTime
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

    // Methods.

    /// <summary>
    /// Zooms in the currently visible time rectangle.
    /// </summary>
    public void
    ZoomIn()
    {
      InnerControl.ZoomIn();
    }

    /// <summary>
    /// Zooms out the currently visible time rectangle.
    /// </summary>
    public void
    ZoomOut()
    {
      InnerControl.ZoomOut();
    }

    /// <summary>
    /// Scrolls left the visible time rectangle.
    /// </summary>
    public void
    ScrollLeft()
    {
      InnerControl.ScrollLeft();
    }

    /// <summary>
    /// Scrolls right the visible time rectangle.
    /// </summary>
    public void
    ScrollRight()
    {
      InnerControl.ScrollRight();
    }

    /// <summary>
    /// Ensures that the specified Time is visible in the visible time rectangle.
    /// </summary>
    /// 
    public void
    EnsureVisible(DateTime time)
    {
      InnerControl.EnsureVisible(time);
    }

    /// <summary>
    /// Specifies the visible time interval.
    /// </summary>
    public void
    SetTimeInterval(DateTime startTime,
                  DateTime endTime)
    {
      InnerControl.SetTimeInterval(startTime, endTime);
    }

    /// <summary>
    /// Computes the time at the given position from the control's origin.
    /// </summary>
    /// 
    /// <remarks>
    /// This function considers that the control is positionned at a Left value
    /// of 0. It doesn't take into account the position of the control.
    /// </remarks>
    /// 
    public DateTime
    GetTime(int x)
    {
      return InnerControl.GetTime(x);
    }

    /// <summary>
    /// Computes the X position for the given time.
    /// </summary>
    /// 
    public double
    GetLocation(DateTime time)
    {
      return InnerControl.GetLocation(time);
    }

    /// <summary>
    /// Computes the width, in pixels, of the given time.
    /// </summary>
    /// 
    public float
    GetSizeOf(DateTime startTime, DateTime endTime)
    {
      return InnerControl.GetSizeOf(startTime, endTime);
    }

    /// <summary>
    /// Computes the width, in pixels, of the given time interval.
    /// </summary>
    /// 
    public float
    GetSizeOf(DateTimeInterval interval)
    {
      return InnerControl.GetSizeOf(interval);
    }

    /// <summary>
    /// Computes the bounds of a DateTimeInterval in the control's coordinate
    /// system.
    /// </summary>
    /// 
    /// <returns>
    /// A RectangleF structure that contains the bounds of the DateTimeInterval in
    /// the control's coordinate system.
    /// </returns>
    /// 
    /// <param name="interval">The DateTimeInterval to compute the bounds of.
    /// </param>
    /// 
    /// <remarks>
    /// <para>
    /// The top and bottom coordinates of the resulting rectangle may not
    /// correspond to the top and bottom coordinates of the control's
    /// TimeRectangle if the end time or the start time of the given time
    /// interval is not visible.
    /// </para>
    /// <para>
    /// This method computes the coordinates of the TimeRectangle corresponding
    /// to the given period of time. If the resulting rectangle intersects with
    /// the TimeRectangle bounds, the intersection is returned. If the resulting
    /// rectangle does not intersect with the TimeRectangle bounds, an empty
    /// rectangle is returned.
    /// </para>
    /// </remarks>
    ///
    public RectangleF
    GetIntervalBounds(DateTimeInterval interval)
    {
      return InnerControl.GetIntervalBounds(interval);
    }

    /// <summary>
    /// Computes the bounds of a DateTimeInterval in the control's coordinate
    /// system.
    /// </summary>
    /// 
    /// <returns>
    /// A RectangleF structure that contains the bounds of the DateTimeInterval in
    /// the control's coordinate system.
    /// </returns>
    /// 
    /// <param name="startTime">The start time performed by the DateTimeInterval.
    /// </param>
    /// <param name="endTime">The end time performed by the DateTimeInterval.
    /// </param>
    /// 
    /// <remarks>
    /// <para>
    /// The top and bottom coordinates of the resulting rectangle may not
    /// correspond to the top and bottom coordinates of the control's
    /// TimeRectangle if the end time or the start time is not visible.
    /// </para>
    /// <para>
    /// This method computes the coordinates of the TimeRectangle corresponding
    /// to the given period of time. If the resulting rectangle intersects with
    /// the TimeRectangle bounds, the intersection is returned. If the resulting
    /// rectangle does not intersect with the TimeRectangle bounds, an empty
    /// rectangle is returned.
    /// </para>
    /// </remarks>
    ///
    public RectangleF
    GetIntervalBounds(DateTime startTime, DateTime endTime)
    {
      return InnerControl.GetIntervalBounds(startTime, endTime);
    }

    /// <summary>
    /// The first visible time.
    /// </summary>
    /// 
    /// <remarks>
    /// <para>
    /// Setting a value will scroll the visible time rectangle to this given time.
    /// </para>
    /// </remarks>
    ///
    [Category("Time")]
    [Description("The first visible time of the control.")]
    [ViewStateProperty]
    public virtual DateTime
    FirstVisibleTime
    {
      get
      {
        return InnerControl.FirstVisibleTime;
      }
      set
      {
        InnerControl.FirstVisibleTime = value;
      }
    }

    internal bool
    ShouldSerializeFirstVisibleTime()
    {
      // Internal rather than private, unlike the other ShouldSerialize methods, so other code in
      // the assembly can ask whether the first visible time was changed.
      PropertyDescriptor property =
          TypeDescriptor.GetProperties(InnerControl)["FirstVisibleTime"];
      return property.ShouldSerializeValue(InnerControl);
    }

    /// <summary>
    /// Computes the duration between two times in units, given the current time
    /// line formatter.
    /// </summary>
    /// 
    /// <param name="startTime">A DateTime.</param>
    /// <param name="endTime">A DateTime.</param>
    /// 
    /// <returns>The duration between the two times in units.</returns>
    /// 
    /// <remarks>
    /// <para>
    /// For linear time scales, the result is equivalent to:
    /// (endTime - startTime).TotalDays</para> 
    /// </remarks>
    /// 
    public double
    GetUnits(DateTime startTime, DateTime endTime)
    {
      return InnerControl.GetUnits(startTime, endTime);
    }

    /// <summary>
    /// Computes the end time given a start time and a duration in units.
    /// </summary>
    /// 
    /// <param name="reference">The reference DateTime.</param>
    /// <param name="units">The duration from the reference in units
    /// (can be negative).</param>
    /// 
    /// <returns>The end time given the start time and the duration in units.
    /// </returns>
    /// 
    /// <remarks>
    /// <para>
    /// For linear time scales, the result is equivalent to: reference.AddDays(units)
    /// </para>
    /// </remarks>
    /// 
    public DateTime
    GetTime(DateTime reference, double units)
    {
      return InnerControl.GetTime(reference, units);
    }
    
    /// <summary>
    /// Specifies the visible time interval and the number of pixels that should
    /// represent that interval.
    /// </summary>
    /// 
    public void
    SetTimeInterval(DateTime startTime, DateTime endTime, float width)
    {
      InnerControl.SetTimeInterval(startTime, endTime, width);
    }

    //
    // ITimeLine
    //
    bool
    ITimeLine.Adjusting
    {
      // The ITimeLine members pass straight through to the inner control, so this control can act
      // as the time line of another control.
      get
      {
        return ((ITimeLine)InnerControl).Adjusting;
      }
      set
      {
        ((ITimeLine)InnerControl).Adjusting = value;
      }
    }

    bool
    ITimeLine.IsLinear
    {
      get
      {
        return ((ITimeLine)InnerControl).IsLinear;
      }
    }

    double
    ITimeLine.GetSizeOf(System.TimeSpan duration)
    {
      return ((ITimeLine)InnerControl).GetSizeOf(duration);
    }

    DateTime
    ITimeLine.GetNextTime(DateTime time)
    {
      return ((ITimeLine)InnerControl).GetNextTime(time);
    }

    DateTime
    ITimeLine.GetPreviousTime(DateTime time)
    {
      return ((ITimeLine)InnerControl).GetPreviousTime(time);
    }

    /// <summary>
    /// The visible duration.
    /// </summary>
    /// 
    /// <remarks>
    /// <para>
    /// Setting this property changes the value of the VisibleTimeInterval
    /// property. It will affect the location of the last visible time.
    /// </para>
    /// </remarks>
    /// 
    [Category("Time")]
    [Description("The visible duration of the control.")]
    [ViewStateProperty]
    public TimeSpan
    VisibleDuration
    {
      get
      {
        return InnerControl.VisibleDuration;
      }
      set
      {
        InnerControl.VisibleDuration = value;
      }
    }
    
    private bool
    ShouldSerializeVisibleDuration()
    {
      PropertyDescriptor property =
          TypeDescriptor.GetProperties(InnerControl)["VisibleDuration"];
      return property.ShouldSerializeValue(InnerControl);
    }

    /// <summary>
    /// The visible width driving the control.
    /// </summary>
    /// 
    int
    ITimeScrollable.VisibleWidth
    {
      // The visible width comes from the inner control, which raises VisibleWidthChanged that is
      // forwarded above.
      get
      {
        return ((ITimeScrollable)InnerControl).VisibleWidth;
      }
    }
    
    /// <summary>
    /// Ends the initialization of the inner control unless its state is to be
    /// restored from the view state.
    /// </summary>
    /// 
    /// <param name="e">A EventArgs containing the event data</param>
    ///
    protected override void
    OnInit(EventArgs e)
    {
      // The inner control stays in its initializing state from the constructor onward. On a first
      // request, or when view state is off, nothing will be restored, so initialization ends here;
      // on a postback with view state it is left open until LoadViewState has applied the saved
      // properties.
      if (!EnableViewState || Page == null || !Page.IsPostBack)
      {
        InnerControl.EndInit();
      }
      base.OnInit(e);
    }

    protected override void
    LoadViewState(Object savedState)
    {
      base.LoadViewState(savedState);
      // Ends initialization only once, after the saved properties are applied, so change events
      // raised while restoring are not passed on. The check keeps EndInit from running twice when
      // OnInit already ended it.
      if (InnerControl.IsInitializing)
      {
        InnerControl.EndInit();
      }
    }

    protected override void
    OnLoad(EventArgs e)
    {
      // VisibleDuration is applied again after load, once initialization has ended. Setting it
      // changes the visible interval, so restoring it last keeps the saved duration in place even
      // if other restored properties moved the last visible time.
      if (EnableViewState)
      {
        object stateValue = ViewState["VisibleDuration"];
        if (stateValue != null)
        {
          VisibleDuration = (TimeSpan)stateValue;
        }
      }
      base.OnLoad(e);
    }

    protected override void
    GenerateImageURL()
    {
      // A failure while drawing the inner control must not break the page; any exception is turned
      // into an error image, and the image URL is still generated either way.
      try
      {
        // The image is drawn from the inner control's current state, after view state and
        // VisibleDuration have been applied.
        Image = InnerControl.ToImage();
      }
      catch(Exception exception)
      {
        Image = CreateErrorImage(exception);
      }
      base.GenerateImageURL();
    }
  }
  #endregion
}
