using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.Globalization;

using ILOG.Views.Util;
using ILOG.Views.Internal.Drawing;
using ILOG.Views.Gantt.Windows.Forms.Printing;

using Component = System.ComponentModel.Component;
using VisualStyles = System.Windows.Forms.VisualStyles;

namespace ILOG.Views.Gantt.Windows.Forms
{
  /// <summary>
  /// A component that displays a time scale.
  /// </summary>
  /// <remarks>
  /// <para>
  /// A <see cref="TimeScale"/> can set up in different modes thanks
  /// to its <see cref="RowPolicy"/> property, which defines how time scale
  /// rows are updated when something related to the time scale changed.
  /// </para>
  /// <para>
  /// You can set the <see cref="RowPolicy"/> property to
  /// <see cref="TimeScaleRowPolicy.OneRow"/> to get a time scale with only one
  /// row. This mode is typically used to display a time slider, when
  /// navigating a time dimension.
  /// In this mode, the single row automatically occupies the full height of
  /// the control.
  /// <see cref="TimeScaleRowPolicy.TwoRows"/> mode is specially designed to
  /// display a time ruler with two rows (see MSProjectTimeScale.PNG file).
  /// Here, rows are automatically computed, but with a constant height. The first
  /// row is used to display the major time unit with date text, while the second
  /// row is used to display the minor time unit.
  /// </para>
  /// <para>
  /// The last and most interesting mode is the manual mode.
  /// In this mode, the rows are no longer automatically entered by the
  /// <see cref="TimeScale"/>, but they are added manually by the user to
  /// <see cref="Rows"/> - the user takes complete control over rows.
  /// This mode is used to implement a time ruler with more than two rows (see
  /// SchedulerTimeScale.PNG screenshot). But it can also used to create stranger
  /// time scales, like circular time scales (see CircularTimeScale.PNG screenshot), 
  /// or time scales using other calendar systems, like Hebraic (see
  /// MultipleCalendarsTimeScale.PNG screenshot).
  /// </para>
  /// <para>
  /// To customize a step of the time scale, you extend
  /// <see cref="TimeScaleRow"/> to get your own behavior.
  /// The usual way to do this is to override:
  /// <list type="bullet">
  /// <item>
  /// the <see cref="TimeScaleRow.ComputeConstraints"/> method
  /// if you need to customize the atomic tick intervals. This is the case
  /// with the circular example where you need to reverse what has to be
  /// done with intervals,
  /// </item>
  /// <item>
  /// the <see cref="TimeScaleRow.Paint"/>
  /// and (<see cref="TimeScaleRow.PaintTexts"/>
  /// and/or <see cref="TimeScaleRow.PaintSpaces"/>) methods
  /// if you need to customize the drawing of atomic tick intervals. You typically
  /// do either that for having different visual aspect or for using the product.
  /// </item>
  /// </list>
  /// Now adding manually rows in manual mode is an immediate process, since
  /// they are added in the collection ready to be used. It is not the same
  /// with the three other modes since those are automatically computed
  /// depending on the time scale zoom level and other things the rows may
  /// depend. This is a process that takes some time, so this cannot m
  /// occur at any time we want to. That's why there are two additional methods
  /// <see cref="OnAdjustRows"/> (and the <see cref="AdjustRows"/> event) and
  /// <see cref="OnRowPolicyChanged"/> that mark the places where the row adjustment
  /// process can occur.
  /// So typically, the first method can be called when the time
  /// scale <b>ReferenceDate</b> property changed, or each time a #<see cref="TimeControl.Paint"/>
  /// event occurred, because we need those rows to be correctly adjusted
  /// when we paint the time scale.
  /// When overriding those methods, don't forget to call the base method
  /// if the <see cref="RowPolicy"/> is not <see cref="TimeScaleRowPolicy.Manual"/>
  /// or the <see cref="Rows"/> collection is not empty.
  /// Also override <see cref="TimeScaleRow.Overlaps"/> method if you are
  /// using time units that are not inside there major neighbour when stored
  /// as ticks.
  /// 
  /// If automatic synchronization has to be performed between the time
  /// scale rows, override the #<see cref="TimeScale.OnAdjustRows"/>
  /// method, call the base method <see cref="TimeScale.OnAdjustRows"/>
  /// first to adjust each row, then retrieve each row using Rows property
  /// and finally call its  <see cref="TimeScaleRow.AdjustRows"/> method with
  /// each adjusted row in parameter.
  /// 
  /// For an example showing how to perform adjust rows, see
  /// ModifiedTwoRowsTimeScale and ModifiedEraTimeScale example
  /// row policies.
  /// </para>
  /// </remarks>
  [DefaultProperty("RowPolicy")]
  [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
  [Designer("ILOG.Views.Gantt.Windows.Forms.TimeScaleDesigner")]
  [Description("Displays a time scale with several rows.")]
  [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Assert, Unrestricted = true)]
  public class TimeScale:TimeControl
  {
    /// <summary>
    /// Occurs when the rows of the time scale have changed.
    /// </summary>
    /// <remarks>
    /// This event is fired each time a <see cref="TimeScaleRow"/> has changed,
    /// or when the <see cref="TimeScaleRow"/> collection is cleared
    /// or something have been inserted in the collection.
    /// </remarks>
    [Category("Property Changed")]
    [Description("Occurs when the rows of the time scale have changed.")]
    public event EventHandler RowsChanged;

    /// <summary>
    /// Occurs when the rows of the time scale must be recomputed.
    /// </summary>
    /// <remarks>
    /// If you have special <see cref="TimeScale"/> mode, you will eventually
    /// need to recompute its rows. This event is called when a recomputation of
    /// the rows should occur. Additional information about this event is
    /// specified in the <see cref="OnAdjustRows"/> section.
    /// </remarks>
    [Category("Behavior")]
    [Description("Occurs when the rows of the time scale must be recomputed.")]
    public event EventHandler AdjustRows;

    /// <summary>
    /// Occurs when the time scale draws rows in owner draw mode.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The timescale will call this event in order to draw
    /// a row when it is in owner draw mode i.e when the
    /// <see cref="OwnerDraw"/> property is <b>true</b>.
    /// The bounding box given to the event listeners is the
    /// zone of the widget in which the row should be drawn.
    /// The eventually vertical adjustment is then done
    /// by checking the value of the <see cref="Font"/> of the
    /// row to draw.
    /// </para>
    /// <para>
    /// TheX coordinate of the bounding box where each row
    /// should be drawn is almost always 0 and the width
    /// is almost always the width of the <see cref="TimeScale"/>. When
    /// printing the timescale, this is not the same. The area
    /// to fill can be bounded to a very unstandard rectangle.
    /// </para>
    /// </remarks>
    [Category("Behavior")]
    [Description("Occurs when the time scale draws rows in owner draw mode.")]
    public event DrawTimeScaleRowEventHandler DrawRow;

    TimeScaleRowCollection _rows;
    DateTime _firstVisibleTime;
    bool _cancelInteraction;

    /// <summary>
    /// Initializes a new instance of the <b>TimeScale</b> class.
    /// </summary>
    public TimeScale() : this(true)
    {
    }

    internal TimeScale(bool checkLicense) : base((ITimeLine) null, checkLicense)
    {
      // The control never takes focus. FixedHeight stays in force while AutoSize is true.
      SetStyle(ControlStyles.Selectable, false);
      SetStyle(ControlStyles.FixedHeight, true);
      _rows = new TimeScaleRowCollection(this);
      _firstVisibleTime = TimeLine.FirstVisibleTime;
    }
    
    /// <summary>
    /// Disposes the resources used by the <see cref="TimeScale"/>.
    /// </summary>
    /// <param name="disposing">A boolean flag indicating if you call the method from
    /// <see cref="Object.Dispose()"/> or from the <b>Finalizer</b>.</param>
    protected override void Dispose(bool disposing)
    {
      // The rows are owned by the time scale and are disposed with it.
      if (disposing)
      {
        // dispose the timescale rows
        foreach (TimeScaleRow row in Rows)
          row.Dispose();
      }
      base.Dispose(disposing);
    }
    
    /// <summary>
    /// Begins the initialization of a <b>TimeScale</b> used on a form
    /// or by another component.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The initialization occurs at runtime.
    /// </para>
    /// </remarks>
    public override void BeginInit()
    {
      base.BeginInit();
      // Rows are cleared at the start of initialization so serialized rows replace any rows
      // created automatically.
      if (_rows != null)
        Rows.Clear();
    }
    
    /// <summary>
    /// Ends the initialization of a <see cref="TimeScale"/>
    /// that is used on a form or by another component.
    /// </summary>
    /// <remarks>
    /// The initialization occurs at runtime.
    /// </remarks>
    public override void EndInit()
    {
      base.EndInit();
      // Before the handle exists, OnCreateControl performs the first adjustment instead.
      if (IsHandleCreated)
        OnAdjustRows(EventArgs.Empty);
    }
    
    TimeScaleRowPolicy _rowPolicy = TimeScaleRowPolicy.TwoRows;
    bool _canZoom = true;
    bool _canPan = true;
    FlatStyle _flatStyle = FlatStyle.Standard;
    bool _instantTimeScrolling = true;
    bool _autoSize = true;
    DrawTimeScaleRowEventArgs _ownerDrawArgs = new DrawTimeScaleRowEventArgs();
    int _useCompatibleTextRendering = -1;
    
    /// <summary>
    /// Indicates if the user will handle the painting of rows.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If <b>OwnerDraw</b> property is true, the <see cref="DrawRow"/> 
    /// event is called for each rows that is not a separator. The coordinates 
    /// of the rectangle display the text of the row. However, this is not
    /// guaranteed by this property that the user will actually draw the row,
    /// because this is an event. The event may be bound to several listeners
    /// and if one of them is drawing the row in the
    /// area provided by the <b>TimeScale</b> control, all the other listeners
    /// will receive the signal too. The listeners manage the same way
    /// mutliple drawing, each one can be responsible for drawing a portion
    /// of a row, but the row must be drawn by someone ! Otherwise the row will
    /// not be visible.
    /// </para>
    /// <para>
    /// Consult the example located in the C# folder for more
    /// information on how to implement your ewn row painting.
    /// </para>
    /// </remarks>
    [Category("Behavior")]
    [Description("Indicates if the user will handle the painting of rows.")]
    [DefaultValue(false)]
    [Localizable(true)]
    public bool OwnerDraw
    {
      get { return _ownerDraw; }
      set
      {
        if (_ownerDraw != value)
        {
          _ownerDraw = value;
          InternalInvalidate();
        }
      }
    }
    bool _ownerDraw;

    /// <summary>
    /// Fires the <see cref="DrawRow"/> event.
    /// </summary>
    /// <remarks>
    /// Typically called from the <see cref="TimeScale"/> when a
    /// row is drawn in the control (when the <see cref="OwnerDraw"/> is true)
    /// or when it is printed.
    /// In this last case, the PageNumber can provide more information
    /// about which which page this row is drawn.
    /// </remarks>
    protected virtual void OnDrawRow(DrawTimeScaleRowEventArgs e)
    {
      if (DrawRow != null)
        DrawRow(this, e);
    }

    /// <summary>
    /// The object that will be used to format tokens into strings.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If this property is not set, the time scale will format the dates
    /// by using an instance of <see cref="ExtendedDateTimeFormatInfo"/>.
    /// </para>
    /// <para>
    /// Deriving from this class provides a very functional and easy
    /// way to display date tokens.
    /// Most of hte date token that will be formatted by this class
    /// should contain the following data: a hash
    /// character ("#") followed by one of the token characters
    /// listed below, repeated to give the minimum number of digits.
    /// </para>
    /// <para>
    /// Example of token usage in a date format:
    /// "Hours: #h". This format string means that the user wants to
    /// display the number of hours since the reference date in the format
    /// "Hours: xxx".
    /// </para>
    /// <para>
    /// Here is the list of the tokens defined by the time scale:
    /// <list type="table">
    /// <item>
    /// <term>#y, #Y</term> <description>the year number since the reference date.</description>
    /// <term>#H</term> <description>the number of half years since the reference date.</description>
    /// <term>#q, #Q</term> <description>the Quarter number since the reference date.</description>
    /// <term>#M</term> <description>the month number since the reference date.</description>
    /// <term>#W, #w</term> <description>the week number since the reference date.</description>
    /// <term>#d, #D</term> <description>the day number since the reference date.</description>
    /// <term>#T, #t</term> <description>the number of 12-hour days since the reference date.</description>
    /// <term>#h</term> <description>the number of hours since the reference date.</description>
    /// <term>#m</term> <description>the number of minutes since the reference date.</description>
    /// <term>#s</term> <description>the number of seconds since the reference date.</description>
    /// <term>#l</term> <description>the number of milliseconds since the reference date.</description>
    /// </item>
    /// </list>
    /// See <see cref="ExtendedDateTimeFormatInfo"/> for more information.
    /// </para>
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IFormatProvider FormatInfo
    {
      get {
        if (_formatInfo == null)
          _formatInfo = new TimeScaleDateTimeFormatInfo(this);
        return _formatInfo;
      }

      set {
        // The previous provider is detached from this time scale when it is the built-in one.
        // Cached date texts are dropped because they were produced by the old provider.
        if (_formatInfo == null || !_formatInfo.Equals(value))
        {
          // Only the built-in provider holds a back reference to the time scale, so only that one
          // is detached.
          if (_formatInfo is TimeScaleDateTimeFormatInfo)
            ((TimeScaleDateTimeFormatInfo) _formatInfo).SetTimeScale(null);
          _formatInfo = value;
          if (_rows != null)
            _rows.InvalidateDateTextCaches();
          InternalInvalidate();
        }
      }
    }
    IFormatProvider _formatInfo;

    class TimeScaleDateTimeFormatInfo:ExtendedDateTimeFormatInfo
    {
      TimeScale _timeScale;

      const long TICKS_PER_WEEK = TimeSpan.TicksPerDay * 7;
      const long TICKS_PER_DAY = TimeSpan.TicksPerDay;
      const long TICKS_PER_HALF_DAY = TimeSpan.TicksPerHour * 12;
      const long TICKS_PER_HOUR = TimeSpan.TicksPerHour;
      const long TICKS_PER_MINUTE = TimeSpan.TicksPerMinute;
      const long TICKS_PER_SECOND = TimeSpan.TicksPerSecond;
      const long TICKS_PER_MILLISECOND = TimeSpan.TicksPerMillisecond;

      public TimeScaleDateTimeFormatInfo(TimeScale timeScale)
      {
        _timeScale = timeScale;
      }

      public void SetTimeScale(TimeScale timeScale)
      {
        _timeScale = timeScale;
      }

      public override string Format(string format, object arg, IFormatProvider provider)
      {
        return base.Format(format, arg, provider);
      }

      public DateTime ReferenceDate
      {
        get {
          // Only the date part of the reference is used, so every offset is measured from midnight
          // of the reference day.
          return _timeScale.ReferenceDate.Date;
        }
      }

      /// <summary>
      /// A one-character result is prefixed with a backslash so the base date formatter keeps the
      /// digit literally. Without it, a digit such as "5" could be read as a format character.
      /// </summary>
      string EscapeString(string str)
      {
        if (str.Length == 1)
          return "\\" + str;
        return str;
      }

      /// <summary>
      /// A count of 1 gives an empty format string, so the value uses default integer formatting
      /// with no padding. Higher counts pad with zeros, for example count 3 gives "000" and 7
      /// prints as "007".
      /// </summary>
      string GetFormatString(int count)
      {
        switch (count)
        {
        case 1:
          return "";
        case 2:
          return "00";
        case 3:
          return "000";
        case 4:
          return "0000";
        default:
          {
            StringBuilder buf = new StringBuilder(64);
            while (count-- != 0)
              buf.Append('0');
            return buf.ToString();
          }
        }
      }

      string FormatToken(CultureInfo culture, DateTime time, char token, int count)
      {
        Calendar referenceCalendar = culture.DateTimeFormat.Calendar;

        string formatString = GetFormatString(count);
        int value = 0;

        switch (token)
        {
        case 'Y':
        case 'y':
          value = (time.Year - ReferenceDate.Year);
          break;
        case 'H':
          {
            // Half-year offset: two per year of difference plus the month difference divided by
            // six with integer division. For example, a reference in January 2020 and a time in
            // August 2021 give 1*2 + 7/6 = 3.
            int eraShift = ((time.Year - ReferenceDate.Year));
            value = eraShift * 2 + (time.Month - ReferenceDate.Month)/6;
          }
          break;
        case 'Q':
        case 'q':
          {
            int eraShift = ((time.Year - ReferenceDate.Year));
            // Integer division truncates toward zero, so a negative month difference contributes 0
            // until it reaches -3. For example, a reference in March and a time in February of the
            // next year give 4 + (-1)/3 = 4.
            value = eraShift*4 + (time.Month - ReferenceDate.Month)/3;
          }
          break;
        case 'M':
          {
            int eraShift = ((time.Year - ReferenceDate.Year));
            int nbMonthPerEra = 12;
            // Month offset. For example, a reference in November 2020 and a time in February 2021
            // give 1*12 + 2 - 11 = 3.
            value = eraShift*nbMonthPerEra + time.Month - ReferenceDate.Month;
          }
          break;
        case 'W':
          // Tick-based tokens truncate toward zero on the elapsed ticks. For example, 13 days
          // after the reference gives week 1, and 36 hours gives 3 half-days.
          value = (int)((time - ReferenceDate).Ticks/TICKS_PER_WEEK);
          break;
        case 'w':
          value = (int)((time - ReferenceDate).Ticks/TICKS_PER_WEEK);
          break;
        case 'D':
        case 'd':
          value = (int)((time - ReferenceDate).Ticks/TICKS_PER_DAY);
          break;
        case 'T':
          value = (int)((time - ReferenceDate).Ticks/TICKS_PER_HALF_DAY);
          break;
        case 't':
          value = (int)((time - ReferenceDate).Ticks/TICKS_PER_HALF_DAY);
          break;
        case 'h':
          value = (int)((time - ReferenceDate).Ticks/TICKS_PER_HOUR);
          break;
        case 'm':
          value = (int)((time - ReferenceDate).Ticks/TICKS_PER_MINUTE);
          break;
        case 's':
          value = (int)((time - ReferenceDate).Ticks/TICKS_PER_SECOND);
          break;
        case 'l':
          value = (int)((time - ReferenceDate).Ticks/TICKS_PER_MILLISECOND);
          break;
        default:
          // An unknown token character yields null, and the caller then appends nothing for that
          // run.
          return null;
        }

        return EscapeString(value.ToString(formatString));
      }

      protected override string PreFormatDate(string format,
                                              DateTime time,
                                              CultureInfo culture)
      {
        int consumedChars = 0;
        StringBuilder newFormat = new StringBuilder(64);
        int tokenCount = 0;
        char nextToken = '\0';
        bool needEscape = false;

        while (consumedChars < format.Length)
        {
          // A format is scanned as literal characters, with '#' starting a token. A run of the
          // same token character after '#' is counted, and the run length becomes the minimum
          // digit count. For example, with the reference at midnight and the time at 05:00,
          // "Hours: #hhh" becomes "Hours: 005".
          char c = format[consumedChars++];

          // A token run ends at the first different character. The run is formatted, and that
          // character is then processed normally, so it may start a new '#' token.
          if (tokenCount > 0)
          {
            if (nextToken == c)
            {
              tokenCount++;
              continue;
            }
            else
            {
              string tokenResult = FormatToken(culture,
                time, nextToken, tokenCount);
              if (tokenResult != null)
                newFormat.Append(tokenResult);
              tokenCount = 0;
              needEscape = false;
            }
          }

          // The character right after '#' is consumed here. It is never appended literally,
          // whether or not it is a token character.
          if (needEscape)
          {
            if (TOKENS.IndexOf(c) != -1)
            {
              nextToken = c;
              tokenCount = 1;
            }
          }
          else
          {
            // A '#' is never copied into the output. It only arms the next character as a possible
            // token.
            needEscape = (c == '#');
            if (!needEscape)
              newFormat.Append(c);
          }
        }

        // A token run that reaches the end of the format has no following character to flush it,
        // so it is formatted here.
        if (tokenCount != 0)
        {
          String tokenResult = FormatToken(culture, time, nextToken, tokenCount);
          if (tokenResult != null)
            newFormat.Append(tokenResult);
        }

        return newFormat.ToString();
      }

      static readonly string TOKENS = "yYHqQMWwdDTthmsl";
    }

    /// <summary>
    /// Indicates whether scrolling is instantaneous or delayed
    /// until the user stops the interaction.
    /// </summary>
    /// <remarks>
    /// If this property is true, the control displays immediately
    /// the time scale scrolled by the amount of mouse motion. Otherwise,
    /// the time scale is refreshed only when the user ends the interaction. This
    /// option can speed up considerably slow GUIs.
    /// </remarks>
    [Category("Behavior")]
    [Description("Indicates whether scrolling is instantaneous or delayed until the user stops the interaction.")]
    [DefaultValue(true)]
    [Localizable(true)]
    public virtual bool InstantTimeScrolling
    {
      get { return _instantTimeScrolling; }
      set { _instantTimeScrolling = value; }
    }

    public override DateTime FirstVisibleTime
    {
      get {
        // During deferred panning, the position shown on screen lives in _firstVisibleTime. The
        // time line itself is only updated when panning ends.
        return _panning && !InstantTimeScrolling ?
          _firstVisibleTime : base.FirstVisibleTime;
      }
      set {
        if (_panning && !InstantTimeScrolling)
        {
          _firstVisibleTime = value;
          Refresh();
        }
        else
          base.FirstVisibleTime = value;
      }
    }

    /// <summary>
    /// The collection of rows of the time scale.
    /// </summary>
    /// <remarks>
    /// This collection cannot be edited when the <see cref="RowPolicy"/> is not
    /// <see cref="TimeScaleRowPolicy.Manual"/>. Otherwise, you must overridde the
    /// <see cref="OnAdjustRows"/> in order to insert the rows.
    /// </remarks>
    [ReadOnly(true)]
    [Editor(typeof(TimeScaleRowCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Category("Appearance")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [MergableProperty(false)]
    [Description("The collection of rows of the time scale.")]
    public TimeScaleRowCollection Rows
    {
      get { return _rows; }
    }

    internal bool ShouldSerializeRows()
    {
      return _rowPolicy == TimeScaleRowPolicy.Manual;
    }

    /// <summary>
    /// The color of the ticks.
    /// </summary>
    /// <remarks>
    /// The color of the ticks is the color that will be used by the
    /// <see cref="TimeScale"/> to draw horizontal ticks when separators
    /// are shown and FlatStyle is #FlatStyle.Standard
    /// (see <see cref="FlatStyle"/> for more information).
    /// <br>
    /// If the color has not been specified, the <see cref="TimeScale.TickColor"/>
    /// is the color of the <see cref="Control.ForeColor"/>, that is used
    /// too to draw the vertical separator line in all modes. Changing the value of
    /// the <b>ForeColor</b> property will affect the <see cref="TickColor"/>.
    /// </remarks>
    [Category("Colors")]
    [Description("The color of the ticks.")]
    [AmbientValue(typeof(Color), "")]
    public Color TickColor
    {
      get
      {
        // An empty colour means "follow ForeColor", so changes to ForeColor show through until a
        // tick colour is set.
        if (_tickColor.IsEmpty)
          return ForeColor;
        return _tickColor;
      }
      set
      {
        if (_tickColor != value)
        {
          _tickColor = value;
          InternalInvalidate();
        }
      }
    }
    Color _tickColor = Color.Empty;

    bool ShouldSerializeTickColor()
    {
      return !_tickColor.IsEmpty;
    }

    /// <summary>
    /// The drawing mode for separators.
    /// </summary>
    /// <remarks>
    /// This property specifies the style that separators of rows (which are
    /// horizontal lines drawn between two different timescale rows) will have.
    /// Those lines (called separator) are only displayed when <see cref="PaintTicks"/>
    /// is true. This property may have the following values:
    /// <list type="table">
    /// <listheader><term>Property Value</term>
    /// <description>Description</description></listheader>
    /// <item><term><see cref="FlatStyle.Flat"></see></term>
    /// <description>The line is drawn with the color of <see cref="TickColor"/>.
    /// This is the drawing mode that was used in Gantt for .NET 1.</description></item>
    /// <item><term><see cref="FlatStyle.Popup"></see></term>
    /// <description>The line looks like the separator line of the Microsoft ToolBar control.</description></item>
    /// <item><term><see cref="FlatStyle.Standard"></see></term>
    /// <description>The line is a simple double-line border-like separator.</description></item>
    /// </list>
    /// </remarks>
    [Category("Appearance")]
    [Localizable(true)]
    [Description("The drawing mode for separators.")]
    [DefaultValue(FlatStyle.Standard)]
    public FlatStyle FlatStyle
    {
      get { return _flatStyle; }
      set
      {
        if (_flatStyle != value)
        {
          _flatStyle = value;
          AdjustHeight();
          InternalInvalidate();
        }
      }
    }

    bool FlatMode
    {
      get {
        return _flatStyle == FlatStyle.Flat ||
               _flatStyle == FlatStyle.Popup;
      }
    }

    /// <summary>
    /// Indicates whether the user can modify the zoom level with the mouse pointer.
    /// </summary>
    /// <remarks>
    /// This properties indicates if the <see cref="TimeScale"/> can zoom in its time
    /// line when the user presses the control key and drags the mouse pointer
    /// on the control. This operation can be enabled or not by setting this property
    /// to true or false. By default, the zooming operation is enabled. Note that
    /// pressing control key in order to zoom in the time control does not work
    /// in the Designer.
    /// If this property and the panning operation (enabled with the
    /// <see cref="CanPan"/> property) are both enabled, the zoom operation has
    /// priority and will be performed first.
    /// </remarks>
    [Category("Behavior")]
    [Localizable(true)]
    [Description("Indicates whether the user can modify the zoom level with the mouse pointer.")]
    [DefaultValue(true)]
    public bool CanZoom
    {
      get { return _canZoom; }
      set { _canZoom = value; }
    }

    /// <summary>
    /// Indicates whether the user can pan the time scale with the mouse
    /// pointer.
    /// </summary>
    /// <remarks>
    /// This properties indicates if the <see cref="TimeScale"/> can pan its
    /// time line when the user drags the mouse pointer on the control. This
    /// operation can be enabled or not by setting this property
    /// to true or false. By default, the panning operation is enabled.
    /// If this property and the zoom operation (enabled with the
    /// <see cref="CanZoom"/> property) are both enabled, the zoom operation has
    /// priority and will be performed first.
    /// </remarks>
    [Category("Behavior")]
    [Description("Indicates whether the user can pan the time scale with the mouse pointer.")]
    [DefaultValue(true)]
    [Localizable(true)]
    public bool CanPan
    {
      get { return _canPan; }
      set { _canPan = value; }
    }

    /// <summary>
    /// The policy used to handle the time scale rows.
    /// </summary>
    /// <remarks>
    /// The structure of a time scale (how many rows it contains,
    /// what they represent, ...) depends on the row policy of the time
    /// scale.
    /// Three policies are offered: if <b>RowPolicy</b> is set to
    /// <see cref="TimeScaleRowPolicy.OneRow"/>, the time scale
    /// rows are always computed so that the time scale
    /// only contains one row.
    /// If <b>RowPolicy</b> is set to
    /// <see cref="TimeScaleRowPolicy.TwoRows"/>, the time scale
    /// rows are always computed so that the time scale
    /// contains exactly two rows, with the largest row being
    /// on the top of the time scale.
    /// If <b>RowPolicy</b> is set to
    /// <see cref="TimeScaleRowPolicy.Manual"/>, the time scale
    /// rows are defined by the <see cref="Rows"/> collection, and
    /// are not automatically recomputed.
    /// </remarks>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Appearance")]
    [DefaultValue(TimeScaleRowPolicy.TwoRows)]
    [Description("The policy used to handle the time scale rows.")]
    public TimeScaleRowPolicy RowPolicy
    {
      get { return _rowPolicy; }
      set
      {
        if (_rowPolicy != value)
        {
          _rowPolicy = value;
          if (!IsInitializing && _rows != null)
          {
            // The rows are copied before Clear so they can still be visited after the collection
            // has been emptied.
            TimeScaleRow [] rows = new TimeScaleRow[(uint)Rows.Count];
            Rows.CopyTo(rows, 0);
            Rows.Clear();
            foreach (TimeScaleRow row in rows)
            {
              // Only rows that have a site are disposed here. Other rows stay alive for whoever
              // holds them.
              if (row.Site != null)
                  row.Dispose();
            }
          }
          // This runs even during initialization, but OnAdjustRows itself returns early while
          // initializing.
          OnRowPolicyChanged();
        }
      }
    }

    /// <summary>
    /// Called when the <see cref="RowPolicy"/> of the time scale has changed.
    /// </summary>
    /// <remarks>
    /// The default implementation of this method calls <see cref="OnAdjustRows"/> to
    /// update the rows after changing the row policy. If you want to perform some actions before
    /// actually adjusting the rows, you must override this method, call the base
    /// method when you want the rows to be adjusted, and then add what's needed,
    /// like the following code example:
    /// <code>
    ///   protected override void OnRowPolicyChanged()
    ///   {
    ///     Debug.WriteLine("Before adjusting the rows...");
    ///     base.OnRowPolicyChanged();
    ///     Debug.WriteLine("After adjusting the rows...");
    ///   }
    /// </code>
    /// </remarks>
    protected virtual void OnRowPolicyChanged()
    {
      OnAdjustRows(EventArgs.Empty);
    }

    /// <summary>
    /// Called when the rows of the time scale should be adjusted.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If you have special <b>RowPolicy</b>, you will eventually
    /// need to recompute its rows. This method is called when a recomputation should
    /// occur. This method is called when the <see cref="RowPolicy"/>
    /// property is set, when the <see cref="TimeScale"/> size changed in
    /// order to allow the <see cref="TimeScale"/> to adjust the current rows
    /// and (when <see cref="RowPolicy"/> is <see cref="TimeScaleRowPolicy.Manual"/>)
    /// when the rows are empty for quite some time (after the first paint event
    /// for instance).
    /// </para>
    /// <para>
    /// This operation is not triggerred by the
    /// <b>ReferenceDate</b> change, nor when setting the first visible time, so you
    /// should also override #OnReferenceDateChanged or
    /// <see cref="TimeControl.OnFirstVisibleTimeChanged"/> to decide when
    /// this method should be called. When overriding those
    /// methods, don't forget to call the base method if the <see cref="RowPolicy"/>
    /// is not <see cref="TimeScaleRowPolicy.Manual"/> or the <see cref="Rows"/>
    /// collection is not empty.
    /// </para>
    /// <para>
    /// Also override <see cref="TimeControl.OnTimeLineChanged()"/> method
    /// when the <see cref="TimeLine"/> changed or one of its properties to get
    /// informed when the time control is changing it first visible time.
    /// </para>
    /// If automatic synchronization has to be performed between the time
    /// scale rows, override this method, call the base method
    /// <see cref="OnAdjustRows"/> first to adjust each row, with its protected
    /// TimeScale.Rows collection, then retrieve each row using Rows property
    /// and finally call each row's <see cref="TimeScaleRow.AdjustRows"/> method.
    /// <para>
    /// For an example showing how to do this processing, see
    /// ModifiedTwoRowsTimeScale and ModifiedEraTimeScale user row
    /// policies.
    /// </para>
    /// </remarks>
    protected virtual void OnAdjustRows(EventArgs e)
    {
      // Row adjustment is skipped during designer or runtime initialization. EndInit or
      // OnCreateControl triggers it later. _rows is null until the constructor assigns it.
      if (IsInitializing || _rows == null)
        return;

      // Rows are computed first, then listeners get the AdjustRows event, and only then is the
      // height refitted to the final rows.
      TimeScaleManager.AdjustRows(this);
      if (AdjustRows != null)
        AdjustRows(this, e);
      AdjustHeight();
    }

    /// <summary>
    /// Indicates whether the control automatically adjusts its height to
    /// the font height.
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates whether the control automatically adjusts its height to the font height.")]
    public override bool AutoSize
    {
      get { return _autoSize; }
      set
      {
        if (value != _autoSize)
        {
          // The height is adjusted before FixedHeight is restored, so the control can still take
          // the preferred height.
          _autoSize = value;
          AdjustHeight();
          SetStyle(ControlStyles.FixedHeight, value);
          OnAutoSizeChanged(System.EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Indicates whether the control adjusts its size automatically,
    /// taking the total of each element height.
    /// </summary>
    void AdjustHeight()
    {
      if (IsInitializing)
        return;

      // The cached preferred height is marked stale on every call, even when auto sizing is off,
      // because fonts, rows or separators may have changed.
      _validPreferredHeight = false;

      if (_autoSize && (Height != PreferredHeight))
        Height = PreferredHeight;
    }

    int _preferredHeight;
    bool _validPreferredHeight;

    private int SeparatorSize
    {
      get
      {
        if (!_paintTicks)
          return 0;
        // Flat and Popup separators are a single line, while the others draw two lines.
        return FlatMode ? 1 : 2;
      }
    }

    /// <summary>
    /// This is the height that does not come from row text: the time margins, the border, two row
    /// margins per row, and separators between rows. For example, with zero margins, FixedSingle
    /// with a 1-pixel border, two rows and Standard separators: 2 + (2*2 + 2)*2 - 2 = 12.
    /// </summary>
    int GetFixedHeightOffset(int rowCount)
    {
      int size = TimeMargins.Top + TimeMargins.Bottom;
      int borderSize = SystemInformation.BorderSize.Height;
      switch (BorderStyle)
      {
      case BorderStyle.FixedSingle:
        size += borderSize * 2;
        break;
      case BorderStyle.Fixed3D:
        size += borderSize * 4;
        break;
      }

      if (rowCount != 0)
      {
        int separatorSize = SeparatorSize;
        // The last row has no separator below it, so one separator size is subtracted.
        size += (_RowMargin * 2 + separatorSize) * rowCount - separatorSize;
      }
      return size;
    }

    int FixedHeightOffset
    {
      get { return GetFixedHeightOffset(Rows.Count); }
    }

    /// <summary>
    /// Used by the user designer or by the <see cref="AutoSize"/>
    /// property.
    /// </summary>
    internal int PreferredHeight
    {
      get
      {
        if (!_validPreferredHeight)
        {
          int newHeight = FixedHeightOffset;
          Font fnt;
          int height;
          foreach (TimeScaleRow row in _rows)
          {
            fnt = row.TextFont;
            // Rows that use the control font take FontHeight, so they match the measure the
            // control uses for its own font. Other fonts use their own line height.
            height = (fnt == Font) ? FontHeight : (int) fnt.GetHeight();
            newHeight += height;
          }
          _preferredHeight = newHeight;
          _validPreferredHeight = true;
        }
        return _preferredHeight;
      }
    }

    protected override void OnReferenceDateChanged(EventArgs e)
    {
      if (_rows != null)
        _rows.InvalidateDateTextCaches();
      base.OnReferenceDateChanged(e);
    }

    protected override void OnTimeRectangleChanged(EventArgs e)
    {
      base.OnTimeRectangleChanged(e);
      AdjustHeight();
    }

    /// <summary>
    /// Indicates whether the separators should be drawn.
    /// </summary>
    [Category("Appearance")]
    [Localizable(true)]
    [Description("Indicates whether the separators should be drawn.")]
    [DefaultValue(true)]
    public bool PaintTicks
    {
      get { return _paintTicks; }
      set
      {
        if (_paintTicks != value)
        {
          _paintTicks = value;
          AdjustHeight();
          InternalInvalidate();
        }
      }
    }
    bool _paintTicks = true;

    /// <summary>
    /// Specifies if the text rendering should be compatible
    /// with old version of Gantt for .NET
    /// </summary>
    [Description("Specifies if the text rendering should be compatible with old version of Gantt for .NET")]
    [Category("Behavior")]
    [DefaultValue(false)]
    public bool UseCompatibleTextRendering
    {
      // Printing always uses compatible rendering, whatever the stored setting.
      get { 
        if (IsPrinting())
          return true;

        // The stored value is three-state: -1 means the library-wide default is used, 1 means true
        // and 0 means false.
        return _useCompatibleTextRendering == -1?
            ILOG.Views.Internal.Drawing.DrawUtil.UseCompatibleTextRenderingDefault:
            _useCompatibleTextRendering == 1;
      }
      set
      {
        if (UseCompatibleTextRendering != value)
        {
          _useCompatibleTextRendering = (value) ? 1 : 0;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Returns the <see cref="TimeScaleRow"/> whose bounding box
    /// contains the given position.
    /// </summary>
    /// <remarks>
    /// This method is useful when you want to update the knowledge
    /// a user has about the time scale. For instance,
    /// the <i>ExtendedSchedulerControl</i> uses the method to
    /// select the time scale row where the user is double clicking
    /// the mouse. Please look at the source of the example to
    /// use it correctly. This method returns null if no <see cref="TimeScaleRow"/> is
    /// positionned at the given y coordinate.
    /// </remarks>
    public TimeScaleRow PositionToRow(int y)
    {
      Rectangle bounds = TimeRectangle;
      if (y < bounds.Y || y > bounds.Bottom)
        return null;

      // heightRatio stretches or shrinks each row's text height by the ratio of the actual to the
      // preferred text area. This keeps hit testing aligned with PaintRows when auto sizing is
      // off.
      int preferredHeight = PreferredHeight - FixedHeightOffset;
      int actualHeight = Height - FixedHeightOffset;
      float heightRatio = (float) actualHeight/(float) preferredHeight;
      int separatorSize = SeparatorSize;

      RectangleF rowBounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, 0);
      int rowCount = Rows.Count;
      if (rowCount == 0)
        return null;
      TimeScaleRow lastRow = _rows[rowCount - 1];
      Font controlFont = Font;
      int rowIndex = 0;
      // Each row's band includes its top and bottom edges. A y value that lands on a separator gap
      // matches no row and returns null.
      while (rowBounds.Y <= y && rowIndex < rowCount)
      {
        TimeScaleRow row = Rows[rowIndex++];
        Font font = row.TextFont;
        int height = (font == controlFont) ? FontHeight : (int) font.GetHeight();
        rowBounds.Height = (height * heightRatio) + _RowMargin * 2;
        if (y >= rowBounds.Y && y <= rowBounds.Bottom)
          return row;
        rowBounds.Y += rowBounds.Height;
        if (_paintTicks && row != lastRow)
          rowBounds.Y += separatorSize;
      }
      return null;
    }

    private static readonly int _RowMargin = 2;

    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      if (!IsInitializing)
       OnAdjustRows(EventArgs.Empty);
    }
    

    protected override Size DefaultSize
    {
      get { return new Size(400, 30); }
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);
      // Row fonts can depend on the control font, so rows and height are recomputed.
      OnAdjustRows(EventArgs.Empty);
    }

    protected override void SetBoundsCore(int x, int y, int width, int height,
                                          BoundsSpecified specified)
    {
      // While auto sizing, any height change requested by layout or the designer is replaced with
      // the preferred height. Width and position pass through unchanged.
      if (!IsInitializing && _autoSize && height != Height)
      {
        height = PreferredHeight;
      }
      base.SetBoundsCore(x, y, width, height, specified);
    }

    /// <summary>
    /// Specifies the drawing context to print the timescale, the printing
    /// region and draws it into the graphics of the event argument.
    /// </summary>
    /// <param name="pe">Event detailling the printing operation.</param>
    /// <param name="context">The context that contains informations about
    /// the legend page organization. Specifically, this parameter is used
    /// to know if the time scale is the favorite timescale or the
    /// additional timescale that has to be printed. This parameter
    /// must not be null.</param>
    /// <param name="bounds">The region of the page where the timescale
    /// will be drawn in the printing graphics.</param>
    /// <remarks>The given <see cref="TimePrintContext"/> object is garbaged
    /// collected when the printing operation finishes. It is up to
    /// the user to define <b>pe</b>, which is a
    /// <see cref="System.Drawing.Printing.PrintPageEventArgs"/> object
    /// that can contain other informations about the printing operation
    /// (like the page number, the timescale passed in argument of this method
    /// can eventually draw inside 
    /// </remarks>
    public virtual void Print(System.Drawing.Printing.PrintPageEventArgs pe, TimePrintContext context, RectangleF bounds)
    {
      Graphics g = pe.Graphics;
      Rectangle bds = Rectangle.Round(bounds);
      try
      {
        // PrintingContext makes IsPrinting true for the painting helpers. It is cleared in finally
        // so a failed print cannot leave the control in printing mode.
        PrintingContext = new TimeControl.PrintContext(context, bds, _rows.Count);
        if (Rows.Count == 0)
          PaintEmptyTimeScale(g);
        else
          PaintRows(g);
        PaintBorders(g);
      }
      finally
      {
        PrintingContext = null;
      }
    }

    // Sets the background of the widget
    protected override void OnPaintBackground(PaintEventArgs pe)
    {
      base.OnPaintBackground(pe);
      // The System style paints the visual-style header background over the normal background when
      // the theme defines that element.
      if (FlatStyle == FlatStyle.System)
      {
        VisualStyles.VisualStyleElement element =
          VisualStyles.VisualStyleElement.Header.Item.Normal;

        if (Application.RenderWithVisualStyles &&
          VisualStyles.VisualStyleRenderer.IsElementDefined(element))
        {
          VisualStyles.VisualStyleRenderer renderer =
            new System.Windows.Forms.VisualStyles.VisualStyleRenderer(element);
          renderer.DrawBackground(pe.Graphics, TimeRectangle);
        }
      }
    }

    // draw the borders around the rows
    void PaintBorders(Graphics g)
    {
      if (FlatMode)
        return;

      // If we are printing, we only draw a flat gray
      // rectangle.
      if (IsPrinting())
      {
        // While printing, a plain gray rectangle is drawn instead of the 3D border.
        using (Pen greyPen =
          new Pen(ControlPaint.ContrastControlDark))
          g.DrawRectangle(greyPen, TimeRectangle);
      } else
      {
        Rectangle bounds = TimeRectangle;
        ControlPaint.DrawBorder3D(
          g, bounds, Border3DStyle.RaisedInner);
      }
    }

    /// <summary>
    /// Called when the control needs to paint itself.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      if (Rows.Count == 0)
        PaintEmptyTimeScale(e.Graphics);
      else
      {
        PaintRows(e.Graphics);
        // The zoom overlay is painted after the rows and before the borders, so the borders stay
        // visible on top of it.
        if (_zooming && _zoomInInterval.Duration > TimeSpan.Zero)
          PaintZoomInInterval(e.Graphics);
        PaintBorders(e.Graphics);
      }
      base.OnPaint(e);
    }

    private Brush CreateZoomInBrush()
    {
      // The overlay colour is derived from the background lightness. A lightness above 0.5 is
      // scaled by 0.33, otherwise it is tripled and capped at 1. For example, 0.8 becomes 0.264
      // and 0.2 becomes 0.6.
      GenericColor gc = GenericColor.FromColor(BackColor);
      float l = gc.GetColorComponent(ColorComponentType.Luminance);
      // A lightness of zero is treated as 1, so a black background gets a 0.33 lightness overlay
      // instead of staying black.
      if (l == 0)
        l = 1f;
      gc = gc.SetColorComponent(
        ColorComponentType.Luminance, (float) 
        (l > 0.5 ? l * 0.33 : Math.Min(l * 3.0, 1.0)));
      // An alpha of 50 out of 255 keeps the rows readable under the overlay.
      Color c = Color.FromArgb(50, gc.ToColor());
      return new SolidBrush(c);
    }

    /// <summary>
    /// Called when the <see cref="TimeScale"/> needs to show
    /// the zoom-in interval selected by the user, painted
    /// with a light gray color.
    /// </summary>
    /// <remarks>
    /// This method is typically called when the user is selecting
    /// a zoom-in interval by pressing the control key and the left mouse
    /// button while moving the mouse. Because this method is called from
    /// method that pains the timescale, you should not reset the
    /// clip region of the graphics if you change it.
    /// </remarks>
    protected virtual void PaintZoomInInterval(Graphics g)
    {
      RectangleF r = GetIntervalBounds(_zoomInInterval);
      if (!r.IsEmpty)
      {
        // The brush is created lazily and kept for the whole drag. StopInteraction disposes it.
        if (_zoomInBrush == null)
          _zoomInBrush = CreateZoomInBrush();
        g.FillRectangle(_zoomInBrush, r);
      }
    }

    /// <summary>
    /// Called when the timescale paints the separators.
    /// </summary>
    /// <remarks>
    /// This method can be overridden to customize the drawing of the
    /// separators between the rows. By default, a flat line is drawn in flat
    /// mode, and an etched line otherwise; see the
    /// <see cref="FlatStyle"/> property for more details.
    /// </remarks>
    protected virtual void PaintSeparator(Graphics g, Pen pen, PointF pos, float width)
    {
      if (FlatMode)
      {
        g.DrawLine(pen, pos.X, pos.Y, pos.X + width, pos.Y);
        return;
      }

      // The etched line is inset by one pixel on the left and shortened by three pixels in total.
      // The width is clamped so very narrow rows do not get a negative length.
      pos.X += 1;
      width -= 3;
      if (width < 0)
        width = 0;

      VisualStyles.VisualStyleElement element =
        VisualStyles.VisualStyleElement.ToolBar.SeparatorVertical.Normal;

      // Printing context is not supported !
      if (!IsPrinting() && _flatStyle == System.Windows.Forms.FlatStyle.System &&
        Application.RenderWithVisualStyles &&
        VisualStyles.VisualStyleRenderer.IsElementDefined(element))
      {
        VisualStyles.VisualStyleRenderer renderer =
          new VisualStyles.VisualStyleRenderer(element);
        renderer.DrawBackground(
          g, new Rectangle((int) pos.X, (int) pos.Y - 1, (int) width, 3));
        return;
      }


      // The dark line and the light line one pixel below form the etched look. The system pen is
      // not disposed because it is shared.
      using (Pen greyPen = new Pen(ControlPaint.ContrastControlDark))
        g.DrawLine(greyPen, pos.X, pos.Y, pos.X + width, pos.Y);
      Pen lightPen = SystemPens.ControlLightLight;
      g.DrawLine(lightPen, pos.X, pos.Y + 1, pos.X + width, pos.Y + 1);
    }

    // paint the time scale without any rows
    private void PaintEmptyTimeScale(Graphics g)
    {
      // At run time, an empty time scale paints nothing beyond its background.
      if (DesignMode)
      {
        TextRenderer.DrawText(
          g,
          "TimeScale does not contain any visible row !",
          Font,
          TimeRectangle,
          ForeColor,
          TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
      }
    }

    // paint the rows of the time scale

    /// <summary>
    /// Draws the vertical lines that represents each row of the
    /// <see cref="TimeScale"/>.
    /// </summary>
    /// <param name="g">The graphics object used to print the rows.</param>
    /// <remarks>
    /// <para>
    /// The method calls the row's <see cref="TimeScaleRow.Paint"/> method
    /// for each row in the <see cref="Rows"/> collection. You will not really need
    /// need to derive this method, because its behavior is too specific.
    /// </para>
    /// <para>
    /// Note that the method saves the clip region before drawing and restores
    /// it after drawing.
    /// </para>
    /// </remarks>
    protected virtual void PaintRows(Graphics g)
    {
      Rectangle bounds = TimeRectangle;
      int rowCount = Rows.Count;
      // The clip is saved and restored in finally so rows and their owner-draw handlers cannot
      // leak clipping into later painting.
      Region oldClip = g.Clip;
      g.IntersectClip(bounds);
      Pen tickPen = new Pen(TickColor);
      try
      {
        int preferredHeight = PreferredHeight - FixedHeightOffset;
        int actualHeight = Height - FixedHeightOffset;
        float heightRatio = (float) actualHeight/(float) preferredHeight;
        int separatorSize = SeparatorSize;
        RectangleF rowBounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, 0);
        Font controlFont = Font;
        // Callers reach this method only when at least one row exists, so the last-row lookup has
        // an element.
        TimeScaleRow lastRow = _rows[rowCount - 1];
        foreach (TimeScaleRow row in _rows)
        {
          // this has to be done now in order to adjust the bounds with
          // the font height
          Font font = row.TextFont;
          int height = (font == controlFont) ? FontHeight : (int) font.GetHeight();
          rowBounds.Height = (height * heightRatio) + _RowMargin * 2;
          if (OwnerDraw)
          {
            // One event args object is reused for every row. It is filled before and cleaned after
            // each call, so handlers must not keep it.
            _ownerDrawArgs.Initialize(g, row, rowBounds);
            OnDrawRow(_ownerDrawArgs);
            _ownerDrawArgs.Clean();
          }
          else
            row.Paint(g, rowBounds);
          rowBounds.Y += rowBounds.Height;
          // The separator is drawn at the bottom of the row just painted. The next row then starts
          // below it.
          if (_paintTicks && row != lastRow)
          {
            PaintSeparator(g, tickPen, new PointF(rowBounds.X,
                                                  rowBounds.Y), rowBounds.Width);
            rowBounds.Y += separatorSize;
          }
        }
      }
      finally
      {
        tickPen.Dispose();
        g.Clip = oldClip;
      }
    }

    internal void TimeScaleRowChanged(TimeScaleRow row)
    {
      AdjustHeight();
      InternalInvalidate();
      OnRowsChanged();
    }

    internal void TimeScaleRowCollectionChanged()
    {
      AdjustHeight();
      InternalInvalidate();
      OnRowsChanged();
    }

    protected virtual void OnRowsChanged()
    {
      if (RowsChanged != null)
          RowsChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Called when the <see cref="TimeLine"/> has changed or some
    /// of its properties.
    /// </summary>
    /// <param name="e">Event object that specifies what has changed in the
    /// <see cref="TimeLine"/>.</param>
    /// <remarks>
    /// If you derive from a <see cref="TimeScale"/> to use a special <see cref="RowPolicy"/>,
    /// you must override this method to check to see when you must recompute
    /// the rows of the <see cref="TimeScale"/>, typically
    /// when a change of one specific property changed. Note that you cannot compare
    /// old and new time line, because it is the same because the property
    /// is modified, so the
    /// rows recomputation must be performed in <b>OnTimeLineChanged()</b> method.
    /// </remarks>
    protected override void OnTimeLineChanged(TimeLineChangeEventArgs e)
    {
      // Changes are ignored while they are still in progress, and rows are recomputed only once a
      // change has been applied.
      if (e.EventType != TimeLineEventType.Changing)
        OnAdjustRows(EventArgs.Empty);
      base.OnTimeLineChanged(e);
    }

    protected override void OnTimeLineChanged()
    {
      // called when the time line property has changed (user changed the TimeLine
      // property to set a new time line)
      OnAdjustRows(EventArgs.Empty);
      base.OnTimeLineChanged();
    }

    void StartPanning()
    {
      // With deferred scrolling, the panning position starts from the current time line position.
      if (!InstantTimeScrolling)
        _firstVisibleTime = TimeLine.FirstVisibleTime;
      _panning = true;
    }

    void EndPanning()
    {
      _panning = false;
      // With deferred scrolling, the accumulated position is committed to the time line only here.
      if (!InstantTimeScrolling)
        TimeLine.FirstVisibleTime = _firstVisibleTime;
    }

    internal void OnImageClick(Point pt)
    {
      if (TimeRectangle.Contains(pt))
      {
        DateTime time = GetTime(pt.X);
        // The clicked time is centred: the start is moved back by half the visible duration. If
        // that would reach zero ticks or less, the start is clamped to the minimum date.
        long newTime = time.Ticks - VisibleDuration.Ticks / 2;
        if (newTime > 0)
          FirstVisibleTime = new DateTime(newTime);
        else
          FirstVisibleTime = DateTime.MinValue;
      }
    }

    bool _panning;
    bool _zooming;
    bool _oldAdjusting;
    Cursor _oldCursor;
    Brush _zoomInBrush;
    
    int _posDown,
        _posCur;
    DateTime _timeDown;

    DateTimeInterval _zoomInInterval;

    bool InInteraction
    {
      get { return _panning || _zooming; }
    }

    /// <summary>
    /// Stops the current panning or zooming interaction when the window
    /// receives a cancel-mode message, and ignores context menu messages
    /// while an interaction is in progress.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      // On a cancel-mode message, any drag is abandoned without applying it and the overlay is
      // repainted away. The flag lets a mouse-down in progress notice the cancellation.
      if (m.Msg == 0x001F)
      {
        if (InInteraction)
        {
          StopInteraction(false);
          InternalInvalidate();
        }
        _cancelInteraction = true;
      }
      else if (m.Msg == 0x007B && InInteraction)
        return;
      base.WndProc(ref m);
    }

    /// <summary>
    /// Called when the widget receives a mouse down event.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      // The flag is reset before the base handler runs, so a cancellation raised by a MouseDown
      // listener stops the interaction from starting.
      _cancelInteraction = false;
      base.OnMouseDown(e);
      if (_cancelInteraction)
        return;

      Rectangle bounds = TimeRectangle;
      if (e.Button == MouseButtons.Left &&
          bounds.Contains(e.X, e.Y))
      {
        _posDown = e.X;
        _posCur = _posDown;
        // The starting first visible time is kept so every mouse move pans relative to the drag
        // origin, not cumulatively.
        _timeDown = FirstVisibleTime;
        if (ModifierKeys == 0)
        {
          // A plain double-click on a row zooms to the single sampler interval that contains the
          // clicked time. _zooming is set only for the duration of that call.
          if (CanZoom && e.Clicks == 2)
          {
            TimeScaleRow row = PositionToRow(e.Y);
            if (row != null)
            {
              // zoom in with only one timescale row
              _zooming = true;
              DateTime time = GetTime(e.X);
              ITimeSampler ti = row.GetTimeSampler();

              DateTime time1 = ti.GetPreviousTime(time);
              DateTime time2 = ti.GetNextTime(time1);
              // The sampler is disposed only when it implements IDisposable.
              if (ti is IDisposable)
                  ((IDisposable)ti).Dispose();
              SetTimeInterval(time1, time2, true);
              _zooming = false;
              return;
            }
          }
          else if (CanPan)
          {
            StartPanning();
            _oldCursor = Cursor;
            // The previous Adjusting state is saved so StopInteraction can restore it after the
            // pan.
            _oldAdjusting = TimeLine.Adjusting;
            TimeLine.Adjusting = true;
            Cursor = Cursors.Hand;
          }
        }
        // begin of zooming
        else if ((ModifierKeys & Keys.Control) != 0)
        {
          if (CanZoom)
          {
            _zooming = true;
            _oldCursor = Cursor;
            Cursor = Cursors.Hand;
            DateTime down = GetTime(_posDown);
            // The zoom interval starts empty at the press point and grows in OnMouseMove.
            _zoomInInterval = new DateTimeInterval(down, down);
          }
        }
        else if ((ModifierKeys & Keys.Shift) != 0)
        {
          // zoom out
          if (CanZoom && e.Clicks == 2)
          {
            _zooming = true;
            // Shift plus a double-click zooms out in one step. No drag state is left behind
            // because _zooming is cleared right away.
            ZoomOut();
            _zooming = false;
          }
        }
      }

    }

    /// <summary>
    /// Called when the widget receives a mouse move event.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (_panning)
      {
        double delta = (_posDown - e.X);
        // In right-to-left layout, time runs the other way across the screen, so the drag
        // direction is inverted.
        if (RightToLeft == RightToLeft.Yes)
          delta = -delta;
        FirstVisibleTime = GetTime(_timeDown, delta);
      }
      else if (_zooming)
      {
        _posCur = e.X;
        DateTime downTime = GetTime(_posDown);
        // The overlay interval is clamped to the visible range, so it never extends past either
        // edge of the control.
        if (downTime < FirstVisibleTime)
          downTime = FirstVisibleTime;
        DateTime curTime = GetTime(_posCur);
        DateTime last = LastVisibleTime;
        if (curTime > last)
          curTime = last;
        _zoomInInterval = new DateTimeInterval(downTime, curTime);
        InternalInvalidate();
        // Updating right away repaints the overlay while the mouse is still moving, instead of
        // waiting for the message queue.
        if (CanInvalidate)
            Update();
      }
    }
    
    void StopInteraction()
    {
      StopInteraction(true);
    }

    /// <summary>
    /// validate is false when the drag was cancelled. The cursor and state are restored, but the
    /// zoom interval is not applied.
    /// </summary>
    void StopInteraction(bool validate)
    {
      if (_panning || _zooming)
      {
        Cursor = _oldCursor;
        _oldCursor = null;
      }

      if (_panning)
      {
        EndPanning();
        // The Adjusting state saved in OnMouseDown is restored only after the final position has
        // been committed by EndPanning.
        TimeLine.Adjusting = _oldAdjusting;
      }
      else if (_zooming)
      {
        _zooming = false;
        if (_zoomInBrush != null)
        {
          _zoomInBrush.Dispose();
          _zoomInBrush = null;
        }
        if (validate)
        {
          DateTimeInterval visibleInterval = VisibleTimeInterval;
          // A zero-length selection, such as a click without moving, leaves the visible interval
          // unchanged.
          if (_zoomInInterval.Duration > TimeSpan.Zero)
          {
            SetTimeInterval(_zoomInInterval.Start, _zoomInInterval.End, true);
          }
          // If the visible interval did not change, nothing else repaints, so the control is
          // invalidated here to erase the overlay.
          if (VisibleTimeInterval == visibleInterval)
            InternalInvalidate();
        }
        // The interval is reset so a later paint does not draw a stale overlay.
        _zoomInInterval = DateTimeInterval.Empty;
      }
    }

    /// <summary>
    /// Called when the widget receives a mouse up event.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      // Only a left-button release ends an interaction, matching the left-button start in
      // OnMouseDown.
      if (e.Button == MouseButtons.Left)
        StopInteraction();
    }


  }
}
