/*
 * Holds one row of a time scale header. It splits the visible time range into intervals, either by
 * a calendar time unit or by a fixed duration, and paints a tick at each boundary and a formatted
 * date label in each interval. Colors, font and tick visibility left unset fall back to the owning
 * TimeScale, which is attached through SetTimeScale, or to control defaults while detached. Every
 * setting change goes through OnTimeScaleRowChanged, which notifies the scale and raises
 * RowChanged, and labels are cached per time until a format-affecting change clears the cache.
 * Paint builds the brushes and pens, InternalPaintRow walks the sampler, and PaintTick and
 * PaintText draw each piece.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using ILOG.Views.Internal;
using ILOG.Views.Util;

namespace ILOG.Views.Gantt.Windows.Forms
{
  /// <include file='../../CodeComments.xml' path='CodeComments/Class[@name="TimeScaleRow"]/*' />
  [
  ToolboxItem(false),
  DesignTimeVisible(false),
  Designer("ILOG.Views.Gantt.Windows.Forms.Design.TimeScaleRowDesigner"),
  DefaultProperty("TimeUnit")
  ]
  public class TimeScaleRow :
    Component,
    ICloneable
  {
    /// <include file='../../CodeComments.xml' path='CodeComments/Constructor[@name="TimeScaleRow()"]/*' />
    public TimeScaleRow()
      : this(TimeUnit.Day)
    {
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Constructor[@name="TimeScaleRow(TimeUnit)"]/*' />
    public TimeScaleRow(TimeUnit timeUnit)
      : this(timeUnit, 1)
    {
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Constructor[@name="TimeScaleRow(TimeUnit, string)"]/*' />
    public TimeScaleRow(TimeUnit timeUnit, string displayFormat)
      : this(timeUnit, 1, displayFormat)
    {
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Constructor[@name="TimeScaleRow(TimeUnit, int)"]/*' />
    public TimeScaleRow(TimeUnit timeUnit, int steps)
      : this(timeUnit, steps, GetDefaultDisplayFormat(timeUnit))
    {
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Constructor[@name="TimeScaleRow(TimeUnit, int, string)"]/*' />
    public TimeScaleRow(TimeUnit timeUnit,
                        int steps,
                        string displayFormat)
    {
      // Time-unit rows get a one-day duration. The duration is read for sampling and label
      // formatting only when TimeUnit is None.
      _unitDuration = TimeSpan.FromDays(1);
      _timeUnit = timeUnit;
      _steps = steps;
      _displayFormat = displayFormat;
      // These are set through the properties, but the change notification they raise reaches
      // nobody yet: no scale is attached and no handler can be subscribed during construction.
      TruncateLabels = GetDefaultTruncateLabels(_timeUnit);
      TextAlign = GetDefaultTextAlign(_timeUnit);
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Constructor[@name="TimeScaleRow(TimeSpan)"]/*' />
    public TimeScaleRow(TimeSpan duration)
      : this(duration, 1)
    {
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Constructor[@name="TimeScaleRow(TimeSpan, string)"]/*' />
    public TimeScaleRow(TimeSpan duration, string displayFormat)
      : this(duration, 1, displayFormat)
    {
    }


    /// <include file='../../CodeComments.xml' path='CodeComments/Constructor[@name="TimeScaleRow(TimeSpan, int)"]/*' />
    public TimeScaleRow(TimeSpan duration, int steps)
      : this(duration, steps, GetDefaultDisplayFormat(duration))
    {
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Constructor[@name="TimeScaleRow(TimeSpan, int, string)"]/*' />
    public TimeScaleRow(TimeSpan duration,
                        int steps,
                        string displayFormat)
    {
      _unitDuration = duration;
      // None marks the row as duration-based, which makes GetTimeSampler, ComputeDisplayFormat and
      // InternalTimeUnit use _unitDuration.
      _timeUnit = TimeUnit.None;
      _steps = steps;
      _displayFormat = displayFormat;
      // Defaults come from the time unit that TimeUtil.GetTimeUnit maps the duration to.
      TruncateLabels = GetDefaultTruncateLabels(duration);
      TextAlign = GetDefaultTextAlign(duration);
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Constructor[@name="TimeScaleRow(TimeScaleRow)"]/*' />
    public TimeScaleRow(TimeScaleRow source)
    {
      // Copies the settings field by field. The copy starts with no time scale attached and an
      // empty text cache, and it shares the same Font and format provider objects.
      _textColor = source._textColor;
      _font = source._font;
      _alignment = source._alignment;
      _leftopen = source._leftopen;
      _truncateLabels = source._truncateLabels;
      _formatInfo = source._formatInfo;
      _displayFormat = source._displayFormat;
      _timeUnit = source._timeUnit;
      _unitDuration = source._unitDuration;
      _steps = source._steps;
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Method[@name="TimeScaleRow.Clone()"]/*' />
    public object Clone()
    {
      return new TimeScaleRow(this);
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="UnitDuration"]/*' />
    [
    Description("The unit duration of this row."),
    Category("Appearance"),
    RefreshProperties(RefreshProperties.All)
    ]
    public TimeSpan UnitDuration
    {
      get
      {
        return _unitDuration;
      }
      set
      {
        if (_unitDuration != value)
        {
          // In the designer, entering a duration switches the row to duration-based. Outside
          // design mode the unit is kept, and a set unit still governs sampling.
          if (DesignMode)
          {
            TimeUnit = TimeUnit.None;
          }
          // Non-positive durations become one day, which keeps the divisor in ComputeDisplayFormat
          // positive for values set here.
          _unitDuration = value.Ticks <= 0L ? TimeSpan.FromDays(1) : value;
          // While the scale is initializing, defaults are left alone. After that, UpdateParameters
          // overwrites any display format, alignment and truncation chosen earlier.
          if (_timescale != null && !_timescale.IsInitializing)
          {
            UpdateParameters();
          }
          // Labels depend on the unit and the duration, so cached texts are dropped.
          InvalidateDateTextCache();
          OnTimeScaleRowChanged();
        }
      }
    }

    /// <summary>
    /// A duration is written to designer code only for duration-based rows; for unit rows the unit
    /// determines it.
    /// </summary>
    private bool ShouldSerializeUnitDuration()
    {
      return _timeUnit == TimeUnit.None;
    }

    private void ResetUnitDuration()
    {
      UnitDuration = TimeSpan.FromDays(1);
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="TimeUnit"]/*' />
    [
    Description("The time unit of this row."),
    Category("Appearance"),
    RefreshProperties(RefreshProperties.All)
    ]
    public TimeUnit TimeUnit
    {
      get
      {
        return _timeUnit;
      }
      set
      {
        if (_timeUnit != value)
        {
          _timeUnit = value;
          if (_timescale != null && !_timescale.IsInitializing)
          {
            UpdateParameters();
          }
          InvalidateDateTextCache();
          OnTimeScaleRowChanged();
        }
      }
    }

    /// <summary>
    /// The unit is always written to designer code, including None.
    /// </summary>
    private bool ShouldSerializeTimeUnit()
    {
      return true;
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="Steps"]/*' />
    [
    DefaultValue(1),
    Category("Appearance"),
    Description("The unit steps of the row.")
    ]
    public int Steps
    {
      get
      {
        return _steps;
      }
      set
      {
        if (_steps != value)
        {
          // Values below one are clamped, so setting 0 or -3 stores 1.
          _steps = Math.Max(1, value);
          OnTimeScaleRowChanged();
        }
      }
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="TimeScale"]/*' />
    [Browsable(false)]
    public TimeScale TimeScale
    {
      get
      {
        return _timescale;
      }
    }

    /// <summary>
    /// Attaches or detaches the owning scale. Cached labels are dropped because the format provider
    /// and reference date can come from the scale.
    /// </summary>
    internal void SetTimeScale(TimeScale value)
    {
      _timescale = value;
      InvalidateDateTextCache();
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="DisplayFormat"]/*' />
    [
    Description("The display format of the row."),
    Category("Appearance")
    ]
    public string DisplayFormat
    {
      get
      {
        return _displayFormat;
      }
      set
      {
        // Null is rejected. An empty format is allowed and makes ComputeDateText return an empty
        // label.
        if (value == null)
        {
          throw new ArgumentNullException("DisplayFormat");
        }
        if (_displayFormat != value)
        {
          _displayFormat = value;
          InvalidateDateTextCache();
          OnTimeScaleRowChanged();
        }
      }
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="TextColor"]/*' />
    [
    Category("Colors"),
    AmbientValue(typeof(Color), ""),
    Description("The color of the labels.")
    ]
    public Color TextColor
    {
      get
      {
        // An empty color means unset: the row then follows the scale's ForeColor, or the control
        // default while detached. ShouldSerializeTextColor writes only an explicit color.
        if (!_textColor.IsEmpty)
        {
          return _textColor;
        }
        return (this.TimeScale == null) ? Control.DefaultForeColor : this.TimeScale.ForeColor;
      }
      set
      {
        if (_textColor != value)
        {
          _textColor = value;
          OnTimeScaleRowChanged();
        }
      }
    }

    private bool ShouldSerializeTextColor() { return !_textColor.IsEmpty; }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="BackColor"]/*' />
    [
    Category("Colors"),
    Description("The background color of the row."),
    AmbientValue(typeof(Color), ""),
    ]
    public Color BackColor
    {
      get
      {
        // An unset back color follows the scale, or the control default while detached.
        if (!_backColor.IsEmpty)
        {
          return _backColor;
        }
        return (this.TimeScale == null) ? Control.DefaultBackColor : this.TimeScale.BackColor;
      }
      set
      {
        if (_backColor != value)
        {
          _backColor = value;
          OnTimeScaleRowChanged();
        }
      }
    }

    private bool ShouldSerializeBackColor() { return !_backColor.IsEmpty; }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="TickColor"]/*' />
    [
    AmbientValue(typeof(Color), ""),
    Description("The color of the ticks."),
    Category("Colors")
    ]
    public Color TickColor
    {
      get
      {
        // An unset tick color follows the scale's TickColor; detached rows use the default fore
        // color.
        if (!_tickColor.IsEmpty)
        {
          return _tickColor;
        }
        return (this.TimeScale == null) ? Control.DefaultForeColor : this.TimeScale.TickColor;
      }
      set
      {
        if (_tickColor != value)
        {
          _tickColor = value;
          OnTimeScaleRowChanged();
        }
      }
    }

    private bool ShouldSerializeTickColor() { return !_tickColor.IsEmpty; }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="PaintTicks"]/*' />
    [
    Localizable(true),
    Category("Appearance"),
    Description("Indicates whether the ticks should be drawn.")
    ]
    public Boolean PaintTicks
    {
      get
      {
        // _paintTicks has three states: -1 inherits from the scale (true when detached), while 0
        // and 1 are explicit values.
        if (_paintTicks != -1)
        {
          return _paintTicks != 0;
        }
        return (this.TimeScale == null) ? true : this.TimeScale.PaintTicks;
      }
      set
      {
        // The comparison is against the effective value, so assigning what is already inherited
        // keeps the row inheriting. For example, when the scale paints ticks, setting true leaves
        // -1 in place.
        if (PaintTicks != value)
        {
          _paintTicks = value ? 1 : 0;
          OnTimeScaleRowChanged();
        }
      }
    }

    private bool ShouldSerializePaintTicks()
    {
      return !(_paintTicks == -1);
    }

    /// <summary>
    /// Returns the row to inheriting, and notifies a change only if an explicit value had been set.
    /// </summary>
    private void ResetPaintTicks()
    {
      if (_paintTicks != -1)
      {
        _paintTicks = -1;
        OnTimeScaleRowChanged();
      }
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="TextFont"]/*' />
    [
    Category("Appearance"),
    Description("The font of the labels."),
    AmbientValue((string)null),
    ]
    public Font TextFont
    {
      get
      {
        if (_font != null)
        {
          return _font;
        }
        return (this.TimeScale == null) ? Control.DefaultFont : this.TimeScale.Font;
      }
      set
      {
        // Assignment is skipped when the font is the same object or an equal one. Null clears the
        // explicit font, so the scale's font is used again.
        if (_font == value || value != null && _font != null && _font.Equals(value))
        {
          return;
        }
        _font = value;
        OnTimeScaleRowChanged();
      }
    }

    private bool ShouldSerializeTextFont() { return (_font != null); }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="TextAlignment"]/*' />
    [
    Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    Obsolete("Please use TextAlign instead")
    ]
    public StringAlignment TextAlignment
    {
      // Forwards to TextAlign and is hidden from the designer, so only TextAlign is serialized.
      get
      {
        return TextAlign;
      }
      set
      {
        TextAlign = value;
      }
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="TextAlign"]/*' />
    [
    Category("Appearance"),
    Description("The alignment of the labels.")
    ]
    public StringAlignment TextAlign
    {
      get
      {
        return _alignment;
      }
      set
      {
        if (_alignment != value)
        {
          _alignment = value;
          OnTimeScaleRowChanged();
        }
      }
    }

    private bool ShouldSerializeTextAlign()
    {
      // Alignment is written only when it differs from the default for the effective unit. For
      // example, Center on an Hour row is not written, but on a Month row it is.
      StringAlignment alignment = GetDefaultTextAlign();
      return !(TextAlign == alignment);
    }

    private void ResetTextAlign()
    {
      StringAlignment alignment = GetDefaultTextAlign();
      TextAlign = alignment;
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="AdditionalString"]/*' />
    [
    Category("Appearance"),
    DefaultValue(""),
    Description("The string displayed before a truncated label.")
    ]
    public string AdditionalString
    {
      // Gives the prefix (a suffix in right-to-left layout) that InternalPaintRow adds to the
      // label of the partial interval at the row's leading edge.
      get
      {
        return _leftopen;
      }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("AdditionalString");
        }
        if (_leftopen != value)
        {
          _leftopen = value;
          OnTimeScaleRowChanged();
        }
      }
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="TruncateLabels"]/*' />
    [
    Category("Appearance"),
    Description("Indicates whether the labels should be truncated.")
    ]
    public bool TruncateLabels
    {
      get
      {
        return _truncateLabels;
      }
      set
      {
        if (_truncateLabels != value)
        {
          _truncateLabels = value;
          OnTimeScaleRowChanged();
        }
      }
    }

    private bool ShouldSerializeTruncateLabels()
    {
      // Truncation is written only when it differs from the unit default, which is off for Day and
      // finer units and on for the rest.
      return !(TruncateLabels == GetDefaultTruncateLabels());
    }

    private void ResetTruncateLabels()
    {
      TruncateLabels = GetDefaultTruncateLabels();
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Property[@name="FormatInfo"]/*' />
    [
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    AmbientValue((string)null),
    Browsable(false)
    ]
    public IFormatProvider FormatInfo
    {
      get
      {
        // An explicit provider wins. Otherwise the scale's provider is used, or, while detached,
        // whatever ExtendedDateTimeFormatInfo.GetInstance returns for null.
        if (_formatInfo != null)
        {
          return _formatInfo;
        }
        return (_timescale == null)
          ? ExtendedDateTimeFormatInfo.GetInstance(null)
          : _timescale.FormatInfo;
      }
      set
      {
        // While no explicit provider is set, every assignment, even null, stores the value and
        // clears the label cache.
        if (_formatInfo == null || !_formatInfo.Equals(value))
        {
          _formatInfo = value;
          InvalidateDateTextCache();
          OnTimeScaleRowChanged();
        }
      }
    }

    private double GetLocation(DateTime time)
    {
      // Pixel positions need the owning scale, so a detached row throws.
      if (_timescale == null)
      {
        throw new InvalidOperationException("TimeScaleRow not connected to a TimeScale!");
      }
      return _timescale.GetLocation(time);
    }

    bool IsRightToLeft
    {
      get
      {
        if (_timescale == null)
        {
          return false;
        }
        return _timescale.RightToLeft == System.Windows.Forms.RightToLeft.Yes;
      }
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Method[@name="TimeScaleRow.InvalidateDateTextCache()"]/*' />
    protected internal void InvalidateDateTextCache()
    {
      // Replacing the table drops every cached label at once.
      _textCache = new Hashtable();
    }

    string GetDateText(ITimeSampler timeSampler,
                       DateTime time)
    {
      // Labels are cached by sample time. A missing key yields null, which triggers formatting and
      // storing.
      object text = _textCache[time];
      if (text == null)
      {
        DateTime time2 = time;
        text = ComputeDateText(time2);
        _textCache[time] = text;
      }
      return text.ToString();
    }

    private string ComputeDisplayFormat(DateTime time)
    {
      if (_timeUnit != TimeUnit.None)
      {
        return _displayFormat;
      }
      else
      {
        // For duration rows, ## in the format is replaced with the interval index counted from the
        // reference date. For example, a 6-hour duration and a time 30 hours after the reference
        // give 30 / 6 = 5. The division truncates toward zero, so times before the reference give
        // zero or negative indices.
        long step = (time.Ticks - _timescale.ReferenceDate.Ticks) / _unitDuration.Ticks;
        string text = _displayFormat.Replace("##", step.ToString());
        // A one-character result such as "5" would be read by string.Format as a standard format
        // specifier; the backslash makes it a literal character instead.
        if (text.Length == 1)
        {
          text = "\\" + text;
        }
        return text;
      }
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Method[@name="TimeScaleRow.ComputeDateText(DateTime)"]/*' />
    protected virtual string ComputeDateText(DateTime time)
    {
      // An empty display format yields an empty label without calling string.Format.
      if (_displayFormat.Length == 0)
      {
        return string.Empty;
      }
      string displayFormat = ComputeDisplayFormat(time);
      string result;
      try
      {
        // The format is embedded as a composite item, so "dd" becomes "{0:dd}", and it is
        // formatted with FormatInfo.
        string format = "{0:" + displayFormat + "}";
        result = string.Format(FormatInfo, format, time);
      }
      catch (FormatException)
      {
        // A format the provider rejects produces the label X instead of an exception during
        // painting.
        result = "X";
      }
      return result;
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Method[@name="TimeScaleRow.GetTimeSampler()"]/*' />
    public ITimeSampler GetTimeSampler()
    {
      if (_timescale == null)
      {
        throw new InvalidOperationException("TimeScaleRow not connected to a TimeScale!");
      }
      // Samples the scale's currently visible range.
      return GetTimeSampler(_timescale.FirstVisibleTime, _timescale.LastVisibleTime);
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Method[@name="TimeScaleRow.GetTimeSampler(DateTime, DateTime)"]/*' />
    protected virtual ITimeSampler GetTimeSampler(
      DateTime startTime, DateTime endTime)
    {
      // Duration rows sample in fixed TimeSpan steps and unit rows by calendar unit; both receive
      // Steps.
      DefaultTimeSampler sampler =
        _timeUnit == TimeUnit.None
        ? new DefaultTimeSampler(startTime, endTime, _unitDuration, _steps)
        : new DefaultTimeSampler(startTime, endTime, _timeUnit, _steps);
      // The sampler uses the same reference date that ComputeDisplayFormat counts interval indices
      // from. This overload also needs an attached scale.
      sampler.ReferenceDate = _timescale.ReferenceDate;
      sampler.TimeLine = this.TimeScale;
      return sampler;
    }

    private void UpdateParameters()
    {
      // Fields are written directly, without change notifications, because the calling setter
      // raises one afterwards. A unit that GetDefaultDisplayFormat does not list leaves the
      // display format null.
      TimeUnit timeUnit = InternalTimeUnit;
      _displayFormat = GetDefaultDisplayFormat(timeUnit);
      _alignment = GetDefaultTextAlign(timeUnit);
      _truncateLabels = GetDefaultTruncateLabels(timeUnit);
    }

    private TimeUnit InternalTimeUnit
    {
      get
      {
        // An explicit unit wins. A duration row uses the unit that TimeUtil.GetTimeUnit maps its
        // duration to.
        if (_timeUnit != TimeUnit.None)
        {
          return _timeUnit;
        }
        return TimeUtil.GetTimeUnit(_unitDuration);
      }
    }

    private StringAlignment GetDefaultTextAlign()
    {
      return GetDefaultTextAlign(InternalTimeUnit);
    }

    static private StringAlignment GetDefaultTextAlign(TimeSpan duration)
    {
      return GetDefaultTextAlign(TimeUtil.GetTimeUnit(duration));
    }

    static private StringAlignment GetDefaultTextAlign(TimeUnit timeUnit)
    {
      // Units shorter than a day center their labels. Day, Week and coarser units, and any other
      // value, align Near.
      switch (timeUnit)
      {
        case TimeUnit.Hour:
        case TimeUnit.Minute:
        case TimeUnit.Second:
        case TimeUnit.Millisecond:
        case TimeUnit.HalfDay:
          return StringAlignment.Center;
        default:
          break;
      }
      return StringAlignment.Near;
    }

    private bool GetDefaultTruncateLabels()
    {
      return GetDefaultTruncateLabels(InternalTimeUnit);
    }

    static private bool GetDefaultTruncateLabels(TimeSpan duration)
    {
      return GetDefaultTruncateLabels(TimeUtil.GetTimeUnit(duration));
    }

    static private bool GetDefaultTruncateLabels(TimeUnit timeUnit)
    {
      // Day and finer units do not truncate, so PaintText skips labels that do not fit. Coarser
      // units and any other value trim with an ellipsis.
      switch (timeUnit)
      {
        case TimeUnit.Day:
        case TimeUnit.HalfDay:
        case TimeUnit.Hour:
        case TimeUnit.Minute:
        case TimeUnit.Second:
        case TimeUnit.Millisecond:
          return false;
        default:
          break;
      }
      return true;
    }

    string GetDefaultDisplayFormat()
    {
      return GetDefaultDisplayFormat(InternalTimeUnit);
    }

    static string GetDefaultDisplayFormat(TimeSpan duration)
    {
      return GetDefaultDisplayFormat(TimeUtil.GetTimeUnit(duration));
    }

    static string GetDefaultDisplayFormat(TimeUnit timeUnit)
    {
      // Each listed unit has its own format string for ComputeDateText; units that are not listed
      // yield null.
      switch (timeUnit)
      {
        case TimeUnit.Year:
        case TimeUnit.Decade:
        case TimeUnit.Century:
          return "yyyy";
        case TimeUnit.HalfYear:
          return "YY";
        case TimeUnit.Quarter:
          return "QQ";
        case TimeUnit.Week:
          return "WW";
        case TimeUnit.Month:
          return "MMM";
        case TimeUnit.Day:
          return "dd";
        case TimeUnit.HalfDay:
          return "TTT";
        case TimeUnit.Hour:
          return "HHH";
        case TimeUnit.Minute:
          return "mm";
        case TimeUnit.Second:
          return "ss";
        case TimeUnit.Millisecond:
          return "l";
        default:
          break;
      }
      return null;
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Event[@name="RowChanged"]/*' />
    [Category("Property Changed"), Description("Occurs when the row has changed.")]
    public event EventHandler RowChanged;

    /// <include file='../../CodeComments.xml' path='CodeComments/Method[@name="TimeScaleRow.OnTimeScaleRowChanged()"]/*' />
    protected virtual void OnTimeScaleRowChanged()
    {
      // The scale is told first, then RowChanged subscribers.
      if (_timescale != null)
      {
        _timescale.TimeScaleRowChanged(this);
      }
      if (RowChanged != null)
      {
        RowChanged(this, EventArgs.Empty);
      }
    }

    /// <exclude />
    internal void InternalPaintRow(
      Graphics g,
      Brush backBrush,
      Brush textBrush,
      Font font,
      Pen tickPen,
      RectangleF rect)
    {
      // The background is filled even when nothing else gets painted.
      if (backBrush != null)
      {
        g.FillRectangle(backBrush, rect);
      }
      // Text is skipped only when a text brush and a font are given and the row is no taller than
      // one line of that font, for example a 12-pixel row with a 13-pixel font.
      bool paintText = !((textBrush != null) && (font != null) && (rect.Height <= font.GetHeight(g)));
      bool paintTicks = PaintTicks && tickPen != null;
      // Returning here avoids building a sampler when there is nothing left to draw.
      if (!paintTicks && !paintText)
      {
        return;
      }
      // rightString carries the label for the interval that ends at the next sample, and
      // previousRect is the interval handled most recently.
      string rightString = "";
      bool isFirst = true;
      RectangleF previousRect = new RectangleF(0, 0, 0, 0);
      bool isRightToLeft = IsRightToLeft;
      ITimeSampler sampler = GetTimeSampler();
      try
      {
        DateTime firstVisibleTime = _timescale.FirstVisibleTime;
        // The last sample before the sampler's end is found and the end is moved to the sample
        // after it, so the final, partly visible interval is iterated up to its boundary.
        DateTime lastVisibleTime = sampler.GetPreviousTime(sampler.EndTime);
        sampler.EndTime = sampler.GetNextTime(lastVisibleTime);
        // If that final interval spans 4 pixels or less, the row gets no ticks or labels.
        if (TimeScale.TimeLine.GetSizeOf(sampler.EndTime - lastVisibleTime) <= 4)
        {
          return;
        }

        // Text measuring follows the same GDI+ or TextRenderer choice that PaintText uses for
        // drawing.
        bool oldUseCompatibleTextRendering = TimeScale.UseCompatibleTextRendering;
        foreach (DateTime time in sampler)
        {
          if (isFirst)
          {
            // The first sample closes the partial interval between the row's leading edge and that
            // sample. In left-to-right layout it starts at the left edge; in right-to-left layout
            // it runs to the right edge.
            float x1 = (float)GetLocation(time);
            if (isRightToLeft)
            {
              previousRect = new RectangleF(x1, rect.Y,
                                            rect.Width - x1,
                                            rect.Height);
            }
            else
            {
              previousRect = new RectangleF(rect.X, rect.Y,
                                            x1 - rect.X,
                                            rect.Height);
            }
            // When the first sample is not exactly the first visible time, the partial interval
            // gets the label of the sample before that time, marked with AdditionalString. It is
            // drawn only if the text is more than 4 pixels narrower than the interval.
            if (paintText && time != firstVisibleTime)
            {
              string text = GetDateText(
                sampler,
                sampler.GetPreviousTime(firstVisibleTime));
              if (isRightToLeft)
              {
                text += _leftopen;
              }
              else
              {
                text = _leftopen + text;
              }
              SizeF size;
              if (oldUseCompatibleTextRendering)
              {
                size = g.MeasureString(text, font);
              }
              else
              {
                size = TextRenderer.MeasureText(
                  g, text, font);
              }
              if (size.Width + 4 < previousRect.Width)
              {
                RectangleF temp = previousRect;
                // The label is clipped to the row before painting.
                temp.Intersect(rect);
                PaintText(g, textBrush, temp, TextAlign, text);
              }
            }
            isFirst = false;
          }
          else
          {
            // Each later sample puts a tick at the trailing end of the previous interval, which is
            // Right in left-to-right layout and X in right-to-left layout.
            PointF tickPosition = new PointF(
              isRightToLeft ? previousRect.X : previousRect.Right, rect.Y);
            if (paintTicks)
            {
              PaintTick(g, tickPen, tickPosition, rect.Height);
            }
            if (isRightToLeft)
            {
              float right = previousRect.X;
              previousRect.X = (float)GetLocation(time);
              previousRect.Width = right - previousRect.X;
            }
            else
            {
              // The interval advances: it now starts at the old end and ends at this sample's
              // location. For example, an old interval of 100..150 and a sample at 200 give
              // 150..200.
              previousRect.X = previousRect.Right;
              previousRect.Width = (float)GetLocation(time) - previousRect.X;
            }
            // Intervals 1 pixel wide or less get no label. The label drawn here is the one
            // computed on the previous iteration.
            if (paintText && previousRect.Width > 1)
            {
              PaintText(g, textBrush, previousRect, TextAlign, rightString);
            }
          }
          // Computes the next interval's label from the time that follows this sample on the time
          // line.
          rightString = GetDateText(sampler, TimeScale.TimeLine.GetNextTime(time));
        }
      }
      finally
      {
        // The sampler is disposed even if painting throws.
        if (sampler is IDisposable)
        {
          ((IDisposable)sampler).Dispose();
        }
      }
    }

    /// <include file='../../CodeComments.xml' path='CodeComments/Method[@name="TimeScaleRow.Paint(Graphics, RectangleF)"]/*' />
    public virtual void Paint(Graphics g, RectangleF rect)
    {
      Color backColor = BackColor;
      Brush backBrush = null;
      // With the System flat style and visual styles on screen, no background brush is made.
      // Otherwise a brush is made when the color is set or when printing.
      if (!(_timescale.FlatStyle == FlatStyle.System &&
           !_timescale.IsPrinting() &&
           Application.RenderWithVisualStyles))
      {
        if (!backColor.IsEmpty || _timescale.IsPrinting())
          backBrush = backColor.IsSystemColor
            ? SystemBrushes.FromSystemColor(backColor)
            : new SolidBrush(backColor);
      }

      Color textColor = TextColor;
      // System colors use shared brushes and pens from SystemBrushes and SystemPens, which must
      // not be disposed. The finally block below disposes only the ones created here.
      Brush textBrush = textColor.IsSystemColor
        ? SystemBrushes.FromSystemColor(textColor)
        : new SolidBrush(textColor);

      Color tickColor = TickColor;
      Pen tickPen = tickColor.IsSystemColor
        ? SystemPens.FromSystemColor(tickColor)
        : new Pen(tickColor);

      Font font = TextFont;
      try
      {
        InternalPaintRow(g, backBrush, textBrush,
                         font, tickPen,
                         rect);
      }
      finally
      {
        if (backBrush != null && !BackColor.IsSystemColor)
        {
          backBrush.Dispose();
        }
        if (!tickColor.IsSystemColor)
        {
          tickPen.Dispose();
        }
        if (!textColor.IsSystemColor)
        {
          textBrush.Dispose();
        }
      }
    }

    /// <exclude />
    protected void PaintTick(Graphics g, Pen pen, PointF pos, float height)
    {
      FlatStyle style = TimeScale.FlatStyle;
      // Flat and Popup styles draw a single line with the given pen.
      if (style == FlatStyle.Flat || style == FlatStyle.Popup)
      {
        g.DrawLine(pen, pos.X, pos.Y, pos.X, pos.Y + height);
        return;
      }
      else
      {
        VisualStyleElement element =
          VisualStyleElement.ToolBar.SeparatorHorizontal.Normal;
        // On screen with the System style and visual styles, the toolbar separator element is
        // drawn in a 3-pixel-wide strip centered on the tick.
        if (!TimeScale.IsPrinting() &&
          style == FlatStyle.System && Application.RenderWithVisualStyles &&
          VisualStyleRenderer.IsElementDefined(element))
        {
          VisualStyleRenderer renderer =
            new VisualStyleRenderer(element);
          renderer.DrawBackground(g,
            new Rectangle((int)pos.X - 1, (int)pos.Y, 3, (int)height));
          return;
        }
      }
      // In every other case an etched tick is drawn: a dark line and a light line side by side,
      // inset 1 pixel at the top and 2 at the bottom. For example, height 20 gives lines from y+1
      // to y+18. Heights below 3 clamp to zero length.
      pos.Y += 1;
      height -= 3;
      if (height < 0)
      {
        height = 0;
      }
      // The dark pen is created and disposed here; the light pen is a shared system pen.
      using (Pen pen1 = new Pen(ControlPaint.ContrastControlDark))
      {
        g.DrawLine(pen1, pos.X, pos.Y, pos.X, pos.Y + height);
      }
      Pen pen2 = SystemPens.ControlLightLight;
      g.DrawLine(pen2, pos.X + 1, pos.Y, pos.X + 1, pos.Y + height);
    }

    /// <exclude />
    protected void PaintText(Graphics g, Brush brush, RectangleF rect,
                             StringAlignment alignment, string text)
    {
      // Intervals 4 pixels wide or less get no text.
      if (rect.Width <= 4)
        return;
      // The rectangle shrinks 1 pixel on each side, then shifts 2 pixels away from the leading
      // edge. For example, x 100 and width 50 become x 103 and width 48 in left-to-right layout.
      rect.Inflate(-1, 0);
      if (IsRightToLeft)
      {
        rect.X -= 2;
      }
      else
      {
        rect.X += 2;
      }

      if (TimeScale.UseCompatibleTextRendering)
      {
        using (StringFormat format =
          new StringFormat(StringFormatFlags.NoWrap))
        {
          // Truncating rows trim with an ellipsis; other rows skip any label wider than the
          // available space.
          if (_truncateLabels)
          {
            format.Trimming = StringTrimming.EllipsisCharacter;
          }
          else
          {
            SizeF size = g.MeasureString(text, TextFont);
            if (size.Width > rect.Width)
              return;
          }
          if (IsRightToLeft)
          {
            format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
          }
          format.Alignment = alignment;
          format.LineAlignment = StringAlignment.Center;
          g.DrawString(text, TextFont, brush, rect, format);
        }
      }
      else
      {
        TextFormatFlags flags =
          TextFormatFlags.SingleLine |
          TextFormatFlags.TextBoxControl |
          TextFormatFlags.PreserveGraphicsClipping |
          TextFormatFlags.PreserveGraphicsTranslateTransform;
        if (_truncateLabels)
        {
          flags |= TextFormatFlags.EndEllipsis;
        }
        else
        {
          SizeF size = TextRenderer.MeasureText(g, text, TextFont);
          if (size.Width > rect.Width)
            return;
        }
        if (IsRightToLeft)
        {
          flags |= TextFormatFlags.RightToLeft;
        }
        // StringAlignment is mapped to TextRenderer flags: Near goes right in right-to-left
        // layout, Far goes right in left-to-right layout, and the left default covers the other
        // cases.
        switch (alignment)
        {
          case StringAlignment.Center:
            flags |= TextFormatFlags.HorizontalCenter;
            break;
          case StringAlignment.Near:
            if (IsRightToLeft)
              flags |= TextFormatFlags.Right;
            break;
          case StringAlignment.Far:
            if (!IsRightToLeft)
              flags |= TextFormatFlags.Right;
            break;
        }
        flags |= TextFormatFlags.VerticalCenter;
        // TextRenderer takes a color rather than a brush, so text is drawn only when the brush is
        // a SolidBrush.
        SolidBrush solidBrush = brush as SolidBrush;
        if (solidBrush != null)
        {
          TextRenderer.DrawText(g,
            text, TextFont,
            Rectangle.Ceiling(rect),
            solidBrush.Color,
            flags);
        }
      }
    }

    #region Data members
    private Color _textColor = Color.Empty;
    private Font _font = null;
    private StringAlignment _alignment;
    /// <summary>
    /// The text added beside the leading partial label, exposed as AdditionalString.
    /// </summary>
    private string _leftopen = "";
    private bool _truncateLabels;
    /// <summary>
    /// -1 inherits PaintTicks from the scale, 0 means off and 1 means on.
    /// </summary>
    private int _paintTicks = -1;
    private IFormatProvider _formatInfo;
    private Color _backColor = Color.Empty;
    private Color _tickColor = Color.Empty;
    private string _displayFormat = "";
    /// <summary>
    /// The owning scale, set by SetTimeScale; it is null while the row is detached.
    /// </summary>
    private TimeScale _timescale = null;
    /// <summary>
    /// None means the row is duration-based, and then _unitDuration drives sampling and labels.
    /// </summary>
    private TimeUnit _timeUnit;
    private TimeSpan _unitDuration;
    private int _steps = 1;
    /// <summary>
    /// Formatted labels keyed by sample time, replaced whenever a format-affecting setting changes.
    /// </summary>
    private Hashtable _textCache = new Hashtable();
    #endregion
  }
}
