using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ILOG.Views.Internal;
using ILOG.Views.Internal.Drawing;
using ILOG.Views.Internal.Expressions;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Gantt.Data;


namespace ILOG.Views.Gantt.Windows.Forms
{
   /// <summary>
    /// A control that displays the activities in a calendar.
    /// </summary>
   [Designer("ILOG.Views.Gantt.Windows.Forms.Design.CalendarViewDesigner")]
    [DefaultProperty("GanttModel")]
   [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
   [Description("Displays the activities in a calendar control.")]
   public class CalendarView : Control, ISupportInitialize
   {
    # region Private static fields
      private const long OneDay = TimeSpan.TicksPerDay;
      private const int activityStartDelta = 3;
      
      internal static string _defaultActivityToolTipFormat = "$activity + ' : ' + ((Name != '')? Name : ID) + '\\n' + $startTime + ' : ' + StartTime + '\\n' + $endTime + ' : ' + EndTime+ '     ' + $duration + ' : ' + Duration";

      private static readonly Image OverflowImage =
         new Bitmap(typeof(CalendarView), "more.png");
    # endregion

    # region Private bit flag constants, fields
      private const uint FlagHScrollBarVisible = 1 << 0;
      private const uint FlagInitializing = 1 << 1;
      private const uint FlagEditingActivity = 1 << 2;
      private const uint FlagStyleModified = 1 << 3;
      private const uint FlagCellCacheValid = 1 << 4;
      private const uint FlagRoundActivities = 1 << 5;
      private const uint FlagAutoFit = 1 << 6;
      private const uint FlagLayoutValid = 1 << 7;
      private const uint FlagCompactLayout = 1 << 8;
      private const uint FlagActivitySortValid = 1 << 9;
      private const uint FlagCompactWeekEnd = 1 << 10;
      private const uint FlagListOfActivitiesValid = 1 << 11;
      private const uint FlagAscendingSort = 1 << 12;
      private const uint FlagResizingColumn = 1 << 13;
      private const uint FlagResizingRow = 1 << 14;
      private const uint FlagNonLayoutedRows = 1 << 15;
      private const uint FlagShowTooltips = 1 << 16;
      private const uint FlagCanEditActivities = 1 << 17;
      private const uint FlagShowEditingTooltips = 1 << 18;
      private const uint FlagCanCreateActivity = 1 << 19;
      private const uint FlagCreatingActivity = 1 << 20;
      private const uint FlagCursorNeedRestore = 1 << 21;
      private const uint FlagActivityCreationStarted = 1 << 22;
      private const uint FlagScrollingHorizontally = 1 << 23;
      private const uint FlagChangingEndTime = 1 << 24;

      internal License _license;
      
      private CalendarViewBarStyleCollection _barStyles =
         new CalendarViewBarStyleCollection();
      
      private FlatStyle _flatStyle = FlatStyle.Standard;
      private BorderStyle _borderStyle = BorderStyle.Fixed3D;
      private Color _backgroundColor;
      
      private Color _alternatingBackColor;
      private Color _headerBackColor;
      private Color _headerForeColor;
      private Color _dayGridLineColor;
      private Color _weekGridLineColor;
      private Color _nonWorkingBackColor;
      
      private uint _flags;

      private Font _headerFont;

      private GridLineStyle _dayGridLineStyle;
      private GridLineStyle _weekGridLineStyle;

      private Color _cellHeaderColor;
      
      private VScrollBar _vScrollBar;
      private HScrollBar _hScrollBar;
      private int _horizontalOffset;

      private DateTime _firstVisibleTime;

      private String _cellHeaderDateFormat;

      private IGanttModel _ganttModel;

      private DateTime _firstScrollTime;
      private DateTime _endScrollTime;
      private String _sortBy = String.Empty;

      private ActivityData[] _displayedActivities = new ActivityData[0];

      private Cursor _restoreCursor;
      private Cursor _moveCursor;
      private Cursor _resizeCursor;
      private Cursor _createCursor;

      private int _columnWidth;
      private int _rowHeight;
      private IResource _resource;

      Thread _layoutThread;
      private int _layoutStamp;
      private Hashtable _tasksHash = new Hashtable();
      private String _activityTooltip;
      private Expression _activityTooltipExpression;
      private ActivityEvaluationContext
         _activityTooltipContext;
      internal ToolTip _tooltip;
      internal Object _tooltipObject;
      
      private ActivitiesTimeRange _timeRange;
      
      internal Cell[] _cells;

      private WorkCalendar _workCalendar;
      private ITimeIterator _snapController;
      private TimeUnit _snapUnit;

      private int _resizeColumnPos;
      private int _resizeRowPos;
      private Point _lastMouseDown;

      private Point _mouseDownPos = Point.Empty;
      private BeforeEditActivityEventHandler beforeEditActivity;
      private IActivity _interactionActivity;
      private DateTimeInterval _interactionInterval;
      private bool _interactionActivityRounded;
      private int _interactionRow;
      private int _interactionInitialRow;
      private DateTime _lastMoveDate;
      private ScrollUpDownTimer _autoVScrollTimer;
      private ScrollRightLeftTimer _autoHScrollTimer;
      private DateTime _pivotDate;

      private CreateActivityEventHandler createActivity;
      private bool _cancelInteraction;

      private int _useCompatibleTextRendering = -1;

      private readonly int verticalTaskMargin = 3;
      private readonly int horizontalTaskMargin = 2;
      # endregion

    #region events
      private static readonly object EventBorderStyleChanged = new object();

      private static readonly object EventAlternatingBackColorChanged =
         new object();
      
      private static readonly object EventHeaderBackColorChanged = new object();
      private static readonly object EventHeaderForeColorChanged = new object();

      private static readonly object EventHeaderFontChanged = new object();

      private static readonly object EventFlatStyleChanged = new object();

      private static readonly object EventDayGridLineColorChanged = new object();
      private static readonly object EventWeekGridLineColorChanged = new object();

      private static readonly object EventDayGridLineStyleChanged = new object();

      private static readonly object EventWeekGridLineStyleChanged = new object();

      private static readonly object EventBackgroundColorChanged = new object();

      private static readonly object EventCellHeaderDateFormatChanged =
         new object();

      private static readonly object EventCellHeaderColorChanged = new object();

      private static readonly object EventAutoFitChanged = new object();
      private static readonly object EventSortByChanged = new object();
      private static readonly object EventAscendingSortChanged = new object();

      private static readonly object EventCompactWeekEndChanged = new object();

      private static readonly object EventFirstVisibleDateChanged =
         new object();

      private static readonly object EventColumnWidthChanged = new object();

      private static readonly object EventCompactLayoutChanged = new object();

      private static readonly object EventGanttModelChanged = new object();
      private static readonly object EventResourceChanged = new object();

      private static readonly object EventRowHeightChanged = new object();

      private static readonly object EventActivityToolTipChanged = new object();

      private static readonly object EventShowToolTipsChanged = new object();

      private static readonly object EventMoveCursorChanged = new object();
      private static readonly object EventCanEditActivitiesChanged = new object();

      private static readonly object EventCanCreateActivityChanged = new object();

      private static readonly object EventShowEditingToolTipsChanged = new object();

      private static readonly object EventLayoutStarted = new object();
      private static readonly object EventLayoutDone = new object();

      private static readonly object EventCreateActivityCursorChanged = new object();

      private static readonly object EventResizeCursorChanged = new object();

      private static readonly object EventNonWorkingBackColorChanged = new object();

   # endregion

   #region construction and initialization
      /// <summary>
      /// Creates a new calendar view.
      /// </summary>
      public CalendarView() : this(true, true)
      {
      }

      /// <summary>
      /// Creates a new calendar view.
      /// </summary>
      /// <param name="checkLicense">Whether the license must be validated.</param>
      /// <param name="syncLayout">Whether a background thread performs the layout
      /// of activities.</param>
      internal CalendarView(bool checkLicense, bool syncLayout)
      {
         if (checkLicense)
         {
            ValidateLicense(typeof(CalendarView), this);
         }
         SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                  ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint |
                  ControlStyles.DoubleBuffer, true);
         _moveCursor = GanttSheet.SizeAllCursor;
         _createCursor = GanttSheet.CrossCursor;
         _resizeCursor = GanttSheet.SizeECursor;
         CanEditActivities = true;
         CanCreateActivities = true;
         SnapUnit = TimeUnit.Hour;
         // Until a model sets a time range, the vertical scroll covers 20 weeks from the current
         // week.
         _firstScrollTime = ToFirstDayOfWeek(DateTime.Now);
         _endScrollTime = DateTime.Now.AddDays(20 * 7);
         _timeRange = new ActivitiesTimeRange();
         _timeRange.TimeRangeChanged += new TimeRangeChangeEventHandler(OnTimeRangeChanged);
         _tooltip = new ToolTip();
         _activityTooltip = _defaultActivityToolTipFormat;
         _activityTooltipExpression = new Expression(_activityTooltip);
         SetFlag(FlagRoundActivities, true);
         SetFlag(FlagLayoutValid, true);
         SetFlag(FlagActivitySortValid, true);
         SetFlag(FlagListOfActivitiesValid, true);
         SetFlag(FlagAscendingSort, true);
         _rowHeight = DefaultRowHeight;
         _columnWidth = 100;
         // The thread starts at the end of the constructor, after all fields the layout reads have
         // been set.
         if (syncLayout)
         {
            _layoutThread = new Thread(new ThreadStart(LayoutCallback));
            _layoutThread.IsBackground = true;
            _layoutThread.Name = "Layout Calendar";
         }
         _barStyles.ListenToStylesModifications = true;
         InitDefaultStyles();
         _barStyles.CollectionChanged += new EventHandler(BarStylesCollectionChanged);
         _barStyles.LayoutChanged += new EventHandler(BarStylesCollectionChanged);
         _barStyles.StyleChanged += new EventHandler(BarStylesChanged);
         _firstVisibleTime = DateTime.Now;
         // A freshly built control is never in the initializing state; BeginInit must set it
         // explicitly.
         SetFlag(FlagInitializing, false);
         CreateScrollBars();
         _dayGridLineStyle = GridLineStyle.Solid;
         _weekGridLineStyle = GridLineStyle.Solid;
         _cellHeaderDateFormat = "%d";
         ShowEditingToolTips = true;
         ShowTooltips = true;
         InitColors();
         UpdateScroll();
         if (_layoutThread != null)
         {
            _layoutThread.Start();
         }
      }

      /// <summary>
      /// Validates the license of the control.
      /// </summary>
      internal void ValidateLicense(Type type, Object instance)
      {
         _license = LicenseManager.Validate(type, instance);
      }

      /// <summary>
      /// Gets the rectangle in which the cells are displayed.
      /// </summary>
      [Browsable(false)]
      public Rectangle CellsRectangle
      {
         get
         {
            Rectangle r = ClientRectangle;
            // The vertical bar's width is always subtracted because that bar is always shown; the
            // horizontal bar counts only when visible.
            r.Width = Math.Max(r.Width - _vScrollBar.Width, 0);
            if (IsRightToLeft())
            {
               r.X += _vScrollBar.Width;
            }
            int headerHeight = ColumnHeaderHeight;
            r.Y += headerHeight;
            r.Height = Math.Max(r.Height - headerHeight - HScrollBarHeight, 0);
            return r;
         }
      }

      /// <summary>
      /// Gets the default size of the control.
      /// </summary>
      protected override Size DefaultSize
      {
         get
         {
            return new Size(260, 160);
         }
      }

      /// <summary>
      /// Sets the right-to-left mode of the control and lays out the scroll bars.
      /// </summary>
      public override RightToLeft RightToLeft
      {
         set
         {
            base.RightToLeft = value;
            LayoutScrollBars();
         }
      }

      /// <summary>
      /// Returns whether the control is displayed from right to left.
      /// </summary>
      private bool IsRightToLeft()
      {
         return RightToLeft == RightToLeft.Yes;
      }

      /// <summary>
      /// Places the scroll bars in the client area.
      /// </summary>
      private void LayoutScrollBars()
      {
         if (_vScrollBar == null || _hScrollBar == null || !IsHandleCreated)
         {
            return;
         }
         Size size = ClientSize;
         _vScrollBar.SuspendLayout();
         _hScrollBar.SuspendLayout();
         if (!IsRightToLeft())
         {
            _hScrollBar.Location = new Point(0, size.Height - HScrollBarHeight);
            _vScrollBar.Location = new Point(size.Width - SystemInformation.VerticalScrollBarWidth, 0);
         }
         else
         {
            _hScrollBar.Location = new Point(VScrollBarWidth, size.Height - HScrollBarHeight);
            _vScrollBar.Location = new Point(0, 0);
         }
         _hScrollBar.Width = Math.Max(0, size.Width - VScrollBarWidth);
         _vScrollBar.Height = Math.Max(0, size.Height - HScrollBarHeight);
         _vScrollBar.ResumeLayout();
         _hScrollBar.ResumeLayout();
      }

      /// <summary>
      /// Sets the bounds of the control and updates the scroll bars.
      /// </summary>
      protected override void SetBoundsCore(int x, int y, int width, int height,
         BoundsSpecified specified)
      {
         base.SetBoundsCore(x, y, width, height, specified);
         UpdateScroll();
         UpdateVerticalScroll();
         LayoutScrollBars();
         InvalidateCellCache();
      }

      /// <summary>
      /// Sets or clears a flag.
      /// </summary>
      private void SetFlag(uint flag, bool value)
      {
         if (value)
         {
            _flags |= flag;
         }
         else
         {
            _flags &= ~flag;
         }
      }

      /// <summary>
      /// Returns whether a flag is set.
      /// </summary>
      private bool GetFlag(uint flag)
      {
         return (_flags & flag) != 0;
      }

      /// <summary>
      /// Signals the start of the initialization.
      /// </summary>
      public void BeginInit()
      {
         if (IsInitializing())
         {
            return;
         }
         SetFlag(FlagInitializing, true);
      }

      /// <summary>
      /// Signals the end of the initialization.
      /// </summary>
      public void EndInit()
      {
         if (!IsInitializing())
         {
            return;
         }
         SetFlag(FlagInitializing, false);
      }

      /// <summary>
      /// Returns whether the control is being initialized.
      /// </summary>
      public bool IsInitializing()
      {
         return GetFlag(FlagInitializing);
      }

      /// <summary>
      /// Gets or sets the format of the tooltip displayed for activities.
      /// </summary>
      [Description("The format of tooltip for activities.")]
      [Category("Behavior")]
      public String ActivityToolTip
      {
         get
         {
            return _activityTooltip;
         }
         set
         {
            if (value != _activityTooltip)
            {
               _activityTooltip = value;
               // A null format is parsed as empty text.
               _activityTooltipExpression.Value = value != null ? value : "";
               _activityTooltipExpression.Parse();
               OnActivityToolTipChanged(EventArgs.Empty);
            }
         }
      }

      internal Boolean ShouldSerializeActivityToolTip()
      {
         return ActivityToolTip != _defaultActivityToolTipFormat;
      }

      internal void ResetActivityToolTip()
      {
         ActivityToolTip = _defaultActivityToolTipFormat;
      }

      /// <summary>
      /// Occurs when the <see cref="ActivityToolTip"/> property changes.
      /// </summary>
      [Description("Occurs when the ActivityToolTip property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler ActivityToolTipChanged
      {
         add
         {
            Events.AddHandler(EventActivityToolTipChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventActivityToolTipChanged, value);
         }
      }

      /// <summary>
      /// Fires the <see cref="ActivityToolTipChanged"/> event.
      /// </summary>
      protected virtual void OnActivityToolTipChanged(EventArgs e)
      {
         FireEvent(EventActivityToolTipChanged, e);
      }

      /// <summary>
      /// Gets or sets whether tooltips are displayed on activities.
      /// </summary>
      [Category("Behavior")]
      [DefaultValue(true)]
      [Description("Indicates whether tooltips should be displayed on activities.")]
      public Boolean ShowTooltips
      {
         get
         {
            return GetFlag(FlagShowTooltips);
         }
         set
         {
            if (value != ShowTooltips)
            {
               SetFlag(FlagShowTooltips, value);
               OnShowToolTipsChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="ShowTooltips"/> property changes.
      /// </summary>
      [Category("Property Changed")]
      [Description("Occurs when the ShowTooltips property is changed on the control.")]
      public event EventHandler ShowToolTipsChanged
      {
         add
         {
            Events.AddHandler(EventShowToolTipsChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventShowToolTipsChanged, value);
         }
      }

      /// <summary>
      /// Fires the <see cref="ShowToolTipsChanged"/> event.
      /// </summary>
      protected virtual void OnShowToolTipsChanged(EventArgs e)
      {
         FireEvent(EventShowToolTipsChanged, e);
      }

      /// <summary>
      /// Returns the tooltip text of an activity.
      /// </summary>
      /// <param name="activity">The activity.</param>
      /// <returns>The text evaluated from the <see cref="ActivityToolTip"/> format.</returns>
      public virtual String GetActivityToolTip(IActivity activity)
      {
         // One evaluation context is reused; the object is cleared after each call so it does not
         // keep the activity alive.
         if (_activityTooltipContext == null)
         {
            _activityTooltipContext = new ActivityEvaluationContext(activity);
         }
         else
         {
            _activityTooltipContext.Object = activity;
         }
         try
         {
            return _activityTooltipExpression.EvalString(_activityTooltipContext);
         }
         catch (FormatException)
         {
            // A bad tooltip format gives a fixed text instead of an exception during mouse moves.
            return "Bad Format";
         }
         catch (ArgumentException)
         {
            return "Bad Format";
         }
         catch (InvalidCastException)
         {
            return "Bad Format";
         }
         finally
         {
            _activityTooltipContext.Object = null;
         }
      }

      /// <summary>
      /// Gets or sets whether tooltips are displayed while editing activities.
      /// </summary>
      [DefaultValue(true)]
      [Category("Behavior")]
      [Description("Indicates whether tooltips should be displayed on activities.")]
      public Boolean ShowEditingToolTips
      {
         get
         {
            return GetFlag(FlagShowEditingTooltips);
         }
         set
         {
            if (value != ShowEditingToolTips)
            {
               SetFlag(FlagShowEditingTooltips, value);
               OnShowEditingToolTipsChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="ShowEditingToolTips"/> property changes.
      /// </summary>
      [Description("Occurs when the ShowEditingToolTips property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler ShowEditingToolTipsChanged
      {
         add
         {
            Events.AddHandler(EventShowEditingToolTipsChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventShowEditingToolTipsChanged, value);
         }
      }

      /// <summary>
      /// Fires the <see cref="ShowEditingToolTipsChanged"/> event.
      /// </summary>
      protected virtual void OnShowEditingToolTipsChanged(EventArgs e)
      {
         FireEvent(EventShowEditingToolTipsChanged, e);
      }

      /// <summary>
      /// Hidden: the background image is not used.
      /// </summary>
      [Browsable(false)]
      public override Image BackgroundImage
      {
         get
         {
            return base.BackgroundImage;
         }
         set
         {
            base.BackgroundImage = value;
         }
      }

      /// <summary>
      /// Hidden: the background image layout is not used.
      /// </summary>
      [Browsable(false)]
      public override ImageLayout BackgroundImageLayout
      {
         get
         {
            return base.BackgroundImageLayout;
         }
         set
         {
            base.BackgroundImageLayout = value;
         }
      }

      /// <summary>
      /// Hidden: the text is not used.
      /// </summary>
      [Browsable(false)]
      public override String Text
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
      /// Initializes the colors to their default values.
      /// </summary>
      private void InitColors()
      {
         _backgroundColor = SystemColors.AppWorkspace;
         BackColor = SystemColors.Window;
         _dayGridLineColor = SystemColors.Control;
         _weekGridLineColor = SystemColors.Control;
         _nonWorkingBackColor = SystemColors.ControlLight;
         _alternatingBackColor = Color.Empty;
         ForeColor = SystemColors.WindowText;
         _headerBackColor = SystemColors.Control;
         _headerForeColor = SystemColors.ControlText;
         _cellHeaderColor = SystemColors.Control;
      }
   #endregion

   #region code associated to the color management

      /// <summary>
      /// Gets/Sets the background color of this control.
      /// </summary>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the <seealso cref='Control.BackColorChanged'/> event
      /// is fired.
      /// <br/>
      /// The design-time default value is <c>SystemColors.Window</c>.</para>
      /// </remarks>
      /// <value>The color used for the background.</value>
      [Localizable(true)]
      [Category("Colors")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue(typeof(Color), "Window")]
      [Description("The background color.")]
      public override Color BackColor
      {
         get
         {
            return base.BackColor;
         }
         set
         {
            base.BackColor = value;
         }
      }

      /// <summary>
      /// Restores the value of the <see cref="BackColor"/> property to its default value.
      /// </summary>
      /// <remarks>
      /// The default value of this property is <c>SystemColors.Window</c>.
      /// </remarks>
      public override void ResetBackColor()
      {
         BackColor = SystemColors.Window;
      }

      /// <summary>
      /// Called when the <see cref="BackColor"/> property has changed.
      /// This method fires the <see cref="Control.BackColorChanged"/> event for this view.
      /// </summary>
      /// <param name="e">The event data.</param>
      protected override void OnBackColorChanged(EventArgs e)
      {
         base.OnBackColorChanged(e);
      }
      
      /// <summary>
      /// Fires the event associated with the key.
      /// </summary>
      /// <param name="key">The key of the event.</param>
      /// <param name="e">Arguments for the event.</param>
      private void FireEvent(Object key, EventArgs e)
      {
         EventHandler eventHandler = (EventHandler) Events[key];

         if (eventHandler != null)
         {
            eventHandler(this, e);
         }
      }
    # endregion
      
   #region properties
      /// <summary>
      /// Gets or sets the alternating background color of this view.
      /// </summary>
      /// <value>The color used for the alternating background.</value>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the <seealso cref='AlternatingBackColorChanged'/>
      /// event is fired.</para>
      /// <para>
      /// By default, the value of the <see cref="BackColor"/> property is used.
      /// </para>
      /// </remarks>
      [Category("Colors")]
      [Description("The alternating background color.")]
      [Localizable(true)]
      public Color AlternatingBackColor
      {
         get
         {
            if (_alternatingBackColor == Color.Empty)
               return BackColor;
            return _alternatingBackColor;
         }
         set
         {
            if (_alternatingBackColor != value)
            {
               _alternatingBackColor = value;
               Invalidate();
               OnAlternatingBackColorChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="AlternatingBackColor"/> property changes.
      /// </summary>
      [Description("Occurs when the AlternatingBackColor property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler AlternatingBackColorChanged
      {
         add
         {
            Events.AddHandler(EventAlternatingBackColorChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventAlternatingBackColorChanged, value);
         }
      }
      
      /// <summary>
      /// Called when the <see cref="AlternatingBackColor"/> property has changed.
      /// This method fires the <see cref="AlternatingBackColorChanged"/> event for this
      /// view.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='AlternatingBackColorChanged'/>
      protected virtual void OnAlternatingBackColorChanged(EventArgs e)
      {
         FireEvent(EventAlternatingBackColorChanged, e);
      }

      /// <summary>
      /// Returns whether the <see cref="AlternatingBackColor"/> property
      /// should be persisted.
      /// </summary>
      /// <returns><c>true</c> if the property should be persisted.</returns>
      private Boolean ShouldSerializeAlternatingBackColor()
      {
         return _alternatingBackColor != Color.Empty;
      }

      /// <summary>
      /// Restores the value of the <see cref="AlternatingBackColor"/> property to its default value.
      /// </summary>
      private void ResetAlternatingBackColor()
      {
         AlternatingBackColor = Color.Empty;
      }
      
    #region Background color

      /// <summary>
      /// Gets or sets the color of the non-row area of the calendar view.
      /// </summary>
      /// <value>The color used for the background area.</value>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the <seealso cref='BackgroundColorChanged'/>
      /// event is fired.
      /// <br/>
      /// The design-time default value is <c>SystemColors.AppWorkspace</c>.</para>
      /// </remarks>
      [Category("Colors")]
      [Description("The color of the non-row area of the calendar.")]
      [DefaultValue(typeof(Color), "AppWorkspace")]
      [Localizable(true)]
      public Color BackgroundColor
      {
         get
         {
            return _backgroundColor;
         }
         set
         {
            if (_backgroundColor != value)
            {
               _backgroundColor = value;
               Invalidate();
               OnBackgroundColorChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="BackgroundColor"/> property changes.
      /// </summary>
      [Category("Property Changed")]
      [Description("Occurs when the BackgroundColor property is changed on the control.")]
      public event EventHandler BackgroundColorChanged
      {
         add
         {
            Events.AddHandler(EventBackgroundColorChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventBackgroundColorChanged, value);
         }
      }
      
      /// <summary>
      /// Called when the <see cref="BackgroundColor"/> property has changed.
      /// This method fires the <seealso cref='BackgroundColorChanged'/> event for this view.
      /// </summary>
      /// <param name="e">The event arguments</param>
      /// <seealso cref='BackgroundColorChanged'/>
      protected virtual void OnBackgroundColorChanged(EventArgs e)
      {
         FireEvent(EventBackgroundColorChanged, e);
      }

    #endregion //Background color

   #region Foreground color

      /// <summary>
      /// Gets/Sets the foreground color of this control.
      /// </summary>
      /// <value>The color used for the foreground.</value>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the <seealso cref='Control.ForeColorChanged'/> event
      /// is fired.
      /// <br/>
      /// The design-time default value is <c>SystemColors.WindowText</c>.</para>
      /// </remarks>
      [Localizable(true)]
      [DefaultValue(typeof(Color), "WindowText")]
      [Category("Colors")]
      [Description("The foreground color.")]
      public override Color ForeColor
      {
         get
         {
            return base.ForeColor;
         }
         set
         {
            base.ForeColor = value;
         }
      }

      /// <summary>
      /// Restores the value of the <seealso cref="ForeColor"/> property to its default value.
      /// </summary>
      /// <remarks>
      /// The default value of this property is <c>SystemColors.WindowText</c>.
      /// </remarks>
      public override void ResetForeColor()
      {
         ForeColor = SystemColors.WindowText;
      }
   #endregion //Foreground color
      
    #region HeaderBackColor

      /// <summary>
      /// Gets or sets the background color used to display column headers.
      /// </summary>
      /// <value>The color used to display column headers.</value>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the <c>HeaderBackColorChanged</c> event
      /// is fired.
      /// <br/>
      /// The design-time default value is <c>SystemColors.Control</c>.</para>
      /// </remarks>
      [Category("Colors")]
      [DefaultValue(typeof(Color), "Control")]
      [Localizable(true)]
      [Description("The background color of column headers.")]
      public Color HeaderBackColor
      {
         get
         {
            return _headerBackColor;
         }
         set
         {
            if (_headerBackColor != value)
            {
               _headerBackColor = value;
               Invalidate();
               OnHeaderBackColorChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="HeaderBackColor"/> property changes.
      /// </summary>
      [Category("Property Changed")]
      [Description("Occurs when the HeaderBackColor property is changed on the control.")]
      public event EventHandler HeaderBackColorChanged
      {
         add
         {
            Events.AddHandler(EventHeaderBackColorChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventHeaderBackColorChanged, value);
         }
      }
      
      /// <summary>
      /// Called when the <c>HeaderBackColor</c> property has changed.
      /// This method fires the <c>HeaderBackColorChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='HeaderBackColorChanged'/>
      protected virtual void OnHeaderBackColorChanged(EventArgs e)
      {
         FireEvent(EventHeaderBackColorChanged, e);
      }

    #endregion
      
    #region HeaderForeColor

      /// <summary>
      /// Gets or sets the foreground color used to display column headers
      /// and row headers.
      /// </summary>
      /// <value>
      /// The color used to display column headers and row headers).</value>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the <c>HeaderForeColorChanged</c> event
      /// is fired.
      /// <br/>
      /// The design-time default value is <c>SystemColors.ControlText</c>.</para>
      /// </remarks>
      [Category("Colors")]
      [DefaultValue(typeof(Color), "ControlText")]
      [Localizable(true)]
      [Description("The foreground color of row and column headers.")]
      public Color HeaderForeColor
      {
         get
         {
            return _headerForeColor;
         }
         set
         {
            if (_headerForeColor != value)
            {
               _headerForeColor = value;
               Invalidate();
               OnHeaderForeColorChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="HeaderForeColor"/> property changes.
      /// </summary>
      [Description("Occurs when the HeaderForeColor property is changed on the control.")]
      [Category("Property Changed")]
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
      /// Called when the <c>HeaderForeColor</c> property has changed.
      /// This method fires the <c>HeaderForeColorChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='HeaderForeColorChanged'/>
      protected virtual void OnHeaderForeColorChanged(EventArgs e)
      {
         FireEvent(EventHeaderForeColorChanged, e);
      }
    #endregion

   #region Grid lines colors
      /// <summary>
      /// Gets or sets the color of the vertical grid lines displayed in the
      /// cell region.
      /// </summary>
      /// <value>
      /// The color used to draw the vertical grid lines.
      /// </value>
      /// <remarks>
      /// <para>This style is ignored when <see cref="DayGridLineStyle"/> is
      /// set to "" (None).</para>
      /// <para>You can change the value of this property anytime. When it changes,
      /// the <seealso cref='DayGridLineColorChanged'/> event is fired.
      /// <br/>
      /// The design-time default value is <c>SystemColors.Control</c>.</para>
      /// </remarks>
      [Localizable(true)]
      [DefaultValue(typeof(Color), "Control")]
      [Category("Colors")]
      [Description("The color of grid lines.")]
      public Color DayGridLineColor
      {
         get
         {
            return _dayGridLineColor;
         }
         set
         {
            if (_dayGridLineColor != value)
            {
               _dayGridLineColor = value;
               Invalidate();
               OnDayGridLineColorChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="DayGridLineColor"/> property changes.
      /// </summary>
      [Description("Occurs when the DayGridLineColor property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler DayGridLineColorChanged
      {
         add
         {
            Events.AddHandler(EventDayGridLineColorChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventDayGridLineColorChanged, value);
         }
      }

      /// <summary>
      /// Called when the <c>DayGridLineColor</c> property has changed.
      /// This method fires the <c>DayGridLineColorChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='DayGridLineColorChanged'/>
      protected virtual void OnDayGridLineColorChanged(EventArgs e)
      {
         FireEvent(EventDayGridLineColorChanged, e);
      }

      /// <summary>
      /// Gets or sets the color of the horizontal grid lines displayed in the
      /// cell region.
      /// </summary>
      /// <value>The color used to draw the horizontal grid lines.
      /// </value>
      /// <remarks>
      /// <para>They separate the weeks in the calendar.
      /// This style is ignored when <see cref="WeekGridLineStyle"/> is
      /// set to "" (None).</para>
      /// <para>You can change the value of this property anytime. When it changes,
      /// the <seealso cref='WeekGridLineColorChanged'/> event is fired. 
      /// <br/>
      /// The design-time default value is <c>SystemColors.Control</c>.</para>
      /// </remarks>
      [Localizable(true)]
      [Category("Colors")]
      [DefaultValue(typeof(Color), "Control")]
      [Description("The color of grid lines.")]
      public Color WeekGridLineColor
      {
         get
         {
            return _weekGridLineColor;
         }
         set
         {
            if (_weekGridLineColor != value)
            {
               _weekGridLineColor = value;
               Invalidate();
               OnWeekGridLineColorChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="WeekGridLineColor"/> property changes.
      /// </summary>
      [Category("Property Changed")]
      [Description("Occurs when the WeekGridLineColor property is changed on the control.")]
      public event EventHandler WeekGridLineColorChanged
      {
         add
         {
            Events.AddHandler(EventWeekGridLineColorChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventWeekGridLineColorChanged, value);
         }
      }
      
      /// <summary>
      /// Called when the <c>WeekGridLineColor</c> property has changed.
      /// This method fires the <c>WeekGridLineColorChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='WeekGridLineColorChanged'/>
      protected virtual void OnWeekGridLineColorChanged(EventArgs e)
      {
         FireEvent(EventWeekGridLineColorChanged, e);
      }

    # endregion

      /// <summary>
      /// Gets or sets the color of nonworking days
      /// </summary>
      /// <value>The color used to draw the nonworking days.
      /// </value>
      /// <remarks>
      /// <para>You can change the value of this property anytime. When it changes,
      /// the <seealso cref='NonWorkingBackColorChanged'/> event is fired.
      /// <br/>
      /// The design-time default value is <c>SystemColors.ControlLight</c>.</para>
      /// </remarks>
      [Localizable(true)]
      [DefaultValue(typeof(Color), "ControlLight")]
      [Category("Colors")]
      [Description("The color of nonworking days")]
      public Color NonWorkingBackColor
      {
         get
         {
            return _nonWorkingBackColor;
         }
         set
         {
            if (_nonWorkingBackColor != value)
            {
               _nonWorkingBackColor = value;
               Invalidate();
               OnNonWorkingBackColorChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="NonWorkingBackColor"/> property changes.
      /// </summary>
      [Category("Property Changed")]
      [Description("Occurs when the NonWorkingBackColor property is changed on the control.")]
      public event EventHandler NonWorkingBackColorChanged
      {
         add
         {
            Events.AddHandler(EventNonWorkingBackColorChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventNonWorkingBackColorChanged, value);
         }
      }

      /// <summary>
      /// Called when the <c>NonWorkingBackColor</c> property has changed.
      /// This method fires the <c>NonWorkingBackColorChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='NonWorkingBackColorChanged'/>
      protected virtual void OnNonWorkingBackColorChanged(EventArgs e)
      {
         FireEvent(EventNonWorkingBackColorChanged, e);
      }


      /// <summary>
      /// Gets the collection of bar styles.
      /// </summary>
      /// <value>
      /// The collection of styles for the activities.
      /// </value>
      /// <remarks>
      /// <para>You use this collection to define styles for the
      /// activities. You can also remove and add style to this collection.
      /// </para>
      /// </remarks>
      [Category("Appearance")]
      [Description("The collection of styles for activities.")]
      [DesignerSerializationVisibility
         (DesignerSerializationVisibility.Content)]
      public CalendarViewBarStyleCollection BarStyles
      {
         get
         {
            return _barStyles;
         }
      }

   # region code associated to the barstyle properties

      /// <summary>
      /// Returns whether the <c>BarStyles</c> property of the view should
      /// be persisted.
      /// </summary>
      /// <returns><c>true</c> if the property should be persisted.</returns>
      private Boolean ShouldSerializeBarStyles()
      {
         return GetFlag(FlagStyleModified);
      }

      /// <summary>
      /// Restores the value of the <c>BarStyles</c> property to its
      /// default value.
      /// </summary>
      private void ResetBarStyles()
      {
         InitDefaultStyles();
      }

      /// <summary>
      /// Gets the style instance of the first mapping accepting the
      /// specified activity.
      /// </summary>
      /// <param name="activity">An <c>IActivity</c> instance.</param>
      /// <returns>The corresponding <c>CalendarViewBarStyle</c> instance.</returns>
      private CalendarViewBarStyle GetStyle(IActivity activity)
      {
         foreach (CalendarViewBarStyle barStyle in BarStyles)
         {
            if (barStyle.Accept(activity))
            {
               return barStyle;
            }
         }
         return null;
      }

      /// <summary>
      /// Initializes the default bar style.
      /// </summary>
      private void InitDefaultStyles()
      {
         _barStyles.Clear();

         CalendarViewBarStyle regular1 = new CalendarViewBarStyle();
         regular1.FillStyle = CalendarBarFillStyle.Solid;
         regular1.BorderColor = SystemColors.WindowText;
         regular1.Color = SystemColors.Window;
         regular1.StyleFor = "Normal";
         regular1.ForeColor = SystemColors.WindowText;
         regular1.DisplayedText =
            "(Name==\"\"?ID:Name)+\",\"+Duration";

         _barStyles.Add(regular1);

         CalendarViewBarStyle milestone1 = new CalendarViewBarStyle();
         milestone1.FillStyle = CalendarBarFillStyle.Solid;
         milestone1.BorderColor = SystemColors.WindowText;
         milestone1.Color = SystemColors.WindowText;
         milestone1.StyleFor = "Milestone";
         milestone1.ForeColor = SystemColors.Window;
         milestone1.DisplayedText = "Name==\"\"?ID:Name";

         _barStyles.Add(milestone1);

         SetFlag(FlagStyleModified, false);
      }

      /// <summary>
      /// Callback from the BarStyles collection notifying events.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The event codes.</param>
      private void BarStylesCollectionChanged(Object sender, EventArgs e)
      {
         SetFlag(FlagStyleModified, true);
         // Style notifications may come from another thread; the list is then invalidated on the
         // UI thread.
         if (InvokeRequired) {
            BeginInvoke(new MethodInvoker(InvalidateActivityList));
            return;
         }
         InvalidateActivityList();
      }

      /// <summary>
      /// Callback from the BarStyles rules notifying that properties of this
      /// style changed.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The event codes.</param>
      private void BarStylesChanged(Object sender, EventArgs e)
      {
         SetFlag(FlagStyleModified, true);
         Invalidate();
      }
   #endregion

   #region others properties
      /// <summary>
      /// Gets or sets the format of the dates displayed in the cell headers.
      /// </summary>
      /// <value>
      /// <para>The string used to format the date displayed in the cell headers.</para>
      /// </value>
      [Localizable(true)]
      [DefaultValue("%d")]
      [Category("Appearance")]
      [Description("The format of date in cell headers.")]
      public String CellHeaderDateFormat
      {
         get
         {
            return _cellHeaderDateFormat;
         }
         set
         {
            if (value == null)
            {
               value = String.Empty;
            }
            if (value != _cellHeaderDateFormat)
            {
               _cellHeaderDateFormat = value;
               OnCellHeaderDateFormatChanged(EventArgs.Empty);
               Invalidate();
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="CellHeaderDateFormat"/> property changes.
      /// </summary>
      [Description("Occurs when the CellHeaderDateFormat property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler CellHeaderDateFormatChanged
      {
         add
         {
            Events.AddHandler(EventCellHeaderDateFormatChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventCellHeaderDateFormatChanged, value);
         }
      }
      
      /// <summary>
      /// Called when the <c>CellHeaderDateFormat</c> property has changed.
      /// This method fires the <c>CellHeaderDateFormatChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='CellHeaderDateFormatChanged'/>
      protected virtual void OnCellHeaderDateFormatChanged(EventArgs e)
      {
         FireEvent(EventCellHeaderDateFormatChanged, e);
      }

      /// <summary>
      /// Gets or sets the style used to draw grid lines on this view.
      /// </summary>
      /// <value>The style used to draw the grid lines.</value>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the <see cref='DayGridLineStyleChanged'/>
      /// event is fired.
      /// <br/>
      /// The design-time default value is <c><see cref='GridLineStyle.Solid'/></c>.</para>
      /// </remarks>
      [Category("Appearance")]
      [Description("The style of grid lines.")]
      [DefaultValue(GridLineStyle.Solid)]
      [Localizable(true)]
      public GridLineStyle DayGridLineStyle
      {
         get
         {
            return _dayGridLineStyle;
         }
         set
         {
            if (_dayGridLineStyle != value)
            {
               _dayGridLineStyle = value;
               Invalidate();
               OnDayGridLineStyleChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="DayGridLineStyle"/> property changes.
      /// </summary>
      [Description("Occurs when the DayGridLineStyle property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler DayGridLineStyleChanged
      {
         add
         {
            Events.AddHandler(EventDayGridLineStyleChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventDayGridLineStyleChanged, value);
         }
      }
      
      /// <summary>
      /// Called when the <c>DayGridLineStyle</c> property has changed.
      /// This method fires the <c>DayGridLineStyleChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='DayGridLineStyleChanged'/>
      protected virtual void OnDayGridLineStyleChanged(EventArgs e)
      {
         FireEvent(EventDayGridLineStyleChanged, e);
      }

      /// <summary>
      /// Gets or sets the draw grid lines on this view.
      /// </summary>
      /// <value>The style used to draw the horizontal grid line that
      /// separate the weeks in the calendar.</value>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the <see cref='WeekGridLineStyleChanged'/>
      /// event is fired.
      /// <br/>
      /// The design-time default value is <c><see cref='GridLineStyle.Solid'/></c>.</para>
      /// </remarks>
      [DefaultValue(GridLineStyle.Solid)]
      [Localizable(true)]
      [Category("Appearance")]
      [Description("The style of horizontal grid lines that separates two weeks.")]
      public GridLineStyle WeekGridLineStyle
      {
         get
         {
            return _weekGridLineStyle;
         }
         set
         {
            if (_weekGridLineStyle != value)
            {
               _weekGridLineStyle = value;
               Invalidate();
               OnWeekGridLineStyleChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="WeekGridLineStyle"/> property changes.
      /// </summary>
      [Description("Occurs when the WeekGridLineStyle property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler WeekGridLineStyleChanged
      {
         add
         {
            Events.AddHandler(EventWeekGridLineStyleChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventWeekGridLineStyleChanged, value);
         }
      }

      /// <summary>
      /// Called when the <c>WeekGridLineStyle</c> property has changed.
      /// This method fires the <c>WeekGridLineStyleChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='WeekGridLineStyleChanged'/>
      protected virtual void OnWeekGridLineStyleChanged(EventArgs e)
      {
         FireEvent(EventWeekGridLineStyleChanged, e);
      }

      /// <summary>
      /// Gets or sets the border style for this control.
      /// </summary>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the <see cref="BorderStyleChanged"/> events are fired.
      /// <br/>
      /// The design-time default value is <c><see cref="BorderStyle.Fixed3D"/></c>.</para>
      /// </remarks>
      [DefaultValue(BorderStyle.Fixed3D)]
      [Description("The border style of the control.")]
      [Localizable(true)]
      [Category("Appearance")]
      public BorderStyle BorderStyle
      {
         get
         {
            return _borderStyle;
         }
         set
         {
            if (_borderStyle != value)
            {
               _borderStyle = value;
               UpdateStyles();
               UpdateScroll();
               LayoutScrollBars();
               Invalidate();
               OnBorderStyleChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="BorderStyle"/> property changes.
      /// </summary>
      [Description("Occurs when the BorderStyle property is changed on the control.")]
      [Category("Property Changed")]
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
      
      /// <summary>
      /// Called when the <see cref="BorderStyle"/> property has changed.
      /// This method fires the <see cref="BorderStyleChanged"/> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='BorderStyleChanged'/>
      protected virtual void OnBorderStyleChanged(EventArgs e)
      {
         FireEvent(EventBorderStyleChanged, e);
      }

      /// <summary>
      /// Gets the creation parameters for this control, setting the border style.
      /// </summary>
      protected override CreateParams CreateParams
      {
         get
         {
            CreateParams createParams = base.CreateParams;
            switch (_borderStyle)
            {
               case BorderStyle.Fixed3D:
                  // These values are WS_EX_CLIENTEDGE and WS_BORDER for the 3D and single borders.
                  createParams.ExStyle |= 512;
                  break;
               case BorderStyle.FixedSingle:
                  createParams.Style |= 8388608;
                  break;
            }
            return createParams;
         }
      }
      
      /// <summary>
      /// Redefined to reflect font changes in view layout.
      /// </summary>
      [RefreshProperties(RefreshProperties.All)]
      public override Font Font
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
      /// Gets or sets the font used to display text on headers.
      /// </summary>
      /// <remarks>
      /// When no header font is set, the <see cref="Font"/> property is used.
      /// </remarks>
      [AmbientValue(null)]
      [Description("The font used for column headers.")]
      [Localizable(true)]
      [Category("Appearance")]
      public Font HeaderFont
      {
         get
         {
            if (_headerFont != null)
            {
               return _headerFont;
            }
            return Font;
         }
         set
         {
            if (!ReferenceEquals(_headerFont, value))
            {
               _headerFont = value;
               InvalidateCellCache();
               OnHeaderFontChanged(EventArgs.Empty);
               Invalidate();
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="HeaderFont"/> property changes.
      /// </summary>
      [Description("Occurs when the HeaderFont property is changed on the control.")]
      [Category("Property Changed")]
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
      /// Called when the <see cref="HeaderFont"/> property has changed.
      /// This method fires the <see cref="HeaderFontChanged"/> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='HeaderFontChanged'/>
      protected virtual void OnHeaderFontChanged(EventArgs e)
      {
         FireEvent(EventHeaderFontChanged, e);
      }
      
      /// <summary>
      /// Returns whether the <c>HeaderFont</c> property should
      /// be persisted.
      /// </summary>
      /// <returns><c>true</c> if the property should be persisted.
      /// </returns>
      private Boolean ShouldSerializeHeaderFont()
      {
         return _headerFont != null;
      }
      
      /// <summary>
      /// Called when the <see cref="Font"/> property has changed.
      /// This method fires the <see cref="HeaderFontChanged"/>
      /// event if the header font had not been set.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='HeaderFontChanged'/>
      protected override void OnFontChanged(EventArgs e)
      {
         base.OnFontChanged(e);
         // A font change alters bar height and so the row capacity, so a layout that merged rows
         // or is not yet valid is redone.
         if (!GetFlag(FlagLayoutValid) || GetFlag(FlagNonLayoutedRows))
         {
            InvalidateLayout();
         }
         if (_headerFont == null)
         {
            OnHeaderFontChanged(EventArgs.Empty);
         }
         Invalidate();
      }

      /// <summary>
      /// Gets or sets the drawing mode for headers.
      /// </summary>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the
      /// <see cref='FlatStyleChanged'/> event is fired.
      /// <br/>
      /// The design-time default value is <c><see cref='FlatStyle.Standard'/></c>.</para>
      /// </remarks>
      [Description("The drawing mode for headers.")]
      [Localizable(true)]
      [Category("Appearance")]
      [DefaultValue(FlatStyle.Standard)]
      public FlatStyle FlatStyle
      {
         get
         {
            return _flatStyle;
         }
         set
         {
            if (_flatStyle != value)
            {
               _flatStyle = value;
               Invalidate();
               OnFlatStyleChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="FlatStyle"/> property changes.
      /// </summary>
      [Category("Property Changed")]
      [Description("Occurs when the FlatStyle property is changed on the control.")]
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

      /// <summary>
      /// Called when the <c>FlatStyle</c> property has changed.
      /// This method fires the <c>FlatStyleChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='FlatStyleChanged'/>
      protected virtual void OnFlatStyleChanged(EventArgs e)
      {
         FireEvent(EventFlatStyleChanged, e);
      }

      /// <summary>
      /// Returns whether the <c>FlatStyle</c> is <c>FlatStyle.Flat</c> or
      /// <c>FlatStyle.Popup</c>.
      /// </summary>
      /// <returns><c>true</c> if the headers are drawn flat.</returns>
      private Boolean FlatMode
      {
         get
         {
            return _flatStyle == FlatStyle.Flat || _flatStyle == FlatStyle.Popup;
         }
      }
      
      /// <summary>
      /// Returns the height of a column header.
      /// </summary>
      /// <returns>The height of the column header.</returns>
      private int ColumnHeaderHeight
      {
         get
         {
            return HeaderFont.Height + 4;
         }
      }

      /// <summary>
      /// Gets or sets the background color for the row and column cell headers
      /// on this view.
      /// </summary>
      /// <value>The color used to display the cell headers.</value>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the <seealso cref='CellHeaderColorChanged'/>
      /// event is fired.
      /// <br/>
      /// The design-time default value is <c>SystemColors.Control</c>.</para>
      /// </remarks>
      [Localizable(true)]
      [Category("Colors")]
      [DefaultValue(typeof(Color), "Control")]
      [Description("The back color of cell headers.")]
      public Color CellHeaderColor
      {
         get
         {
            return _cellHeaderColor;
         }
         set
         {
            if (value != _cellHeaderColor)
            {
               _cellHeaderColor = value;
               OnCellHeaderColorChanged(EventArgs.Empty);
               Invalidate();
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="CellHeaderColor"/> property changes.
      /// </summary>
      [Category("Property Changed")]
      [Description("Occurs when the CellHeaderColor property is changed on the control.")]
      public event EventHandler CellHeaderColorChanged
      {
         add
         {
            Events.AddHandler(EventCellHeaderColorChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventCellHeaderColorChanged, value);
         }
      }
      
      /// <summary>
      /// Called when the <c>CellHeaderColor</c> property has changed.
      /// This method fires the <c>CellHeaderColorChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='CellHeaderColorChanged'/>
      protected virtual void OnCellHeaderColorChanged(EventArgs e)
      {
         FireEvent(EventCellHeaderColorChanged, e);
      }
      
      /// <summary>
      /// Gets the tool tip that displays tips for calendar view objects.
      /// </summary>
      /// <value>The <c>ToolTip</c> instance.</value>
      [Browsable(false), DesignerSerializationVisibility(
          DesignerSerializationVisibility.Hidden)]
      public ToolTip ToolTip
      {
         get
         {
            return _tooltip;
         }
      }

      /// <summary>
      /// Gets or sets the cursor displayed to resize activity bars.
      /// </summary>
      /// <remarks>
      /// <para>You can change the value of this property anytime. When it
      /// changes, the <seealso cref='ResizeCursorChanged'/> event is fired.
      /// <br/>
      /// The design-time default value is
      /// <c>GanttSheet.SizeECursor</c>.</para>
      /// </remarks>
      [Browsable(true)]
      [Category("Appearance")]
      [Description("The cursor used to change activity end time.")]
      public Cursor ResizeCursor
      {
         get
         {
            return _resizeCursor;
         }
         set
         {
            if (!value.Equals(_resizeCursor))
            {
               _resizeCursor = value;
               OnResizeCursorChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Returns whether the <c>ResizeCursor</c> property value should
      /// be persisted.
      /// </summary>
      /// <returns><c>true</c> if the property must be persisted.</returns>
      internal Boolean ShouldSerializeResizeCursor()
      {
         return _resizeCursor != GanttSheet.SizeECursor;
      }

      /// <summary>
      /// Restores the value of the <c>ResizeCursor</c> property to its default
      /// value.
      /// </summary>
      internal void ResetResizeCursor()
      {
         _resizeCursor = GanttSheet.SizeECursor;
      }

      /// <summary>
      /// Occurs when the <see cref="ResizeCursor"/> property changes.
      /// </summary>
      [Description("Occurs when the ResizeCursor property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler ResizeCursorChanged
      {
         add
         {
            Events.AddHandler(EventResizeCursorChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventResizeCursorChanged, value);
         }
      }

      /// <summary>
      /// Called when the <c>ResizeCursor</c> property has changed.
      /// This method fires the <see cref="ResizeCursorChanged"/> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='ResizeCursorChanged'/>
      protected virtual void OnResizeCursorChanged(EventArgs e)
      {
         FireEvent(EventResizeCursorChanged, e);
      }

      /// <summary>
      /// Gets or sets the cursor displayed to move activities.
      /// </summary>
      /// <remarks>
      /// <para>You can change the value of this property anytime. When it
      /// changes, the <c>MoveCursorChanged</c> event is fired.
      /// <br/>
      /// The design-time default value is <c>GanttSheet.SizeAllCursor</c></para>
      /// </remarks>
      [Browsable(true)]
      [Category("Appearance")]
      [Description("The cursor displayed to indicate that an activity can be moved.")]
      public Cursor MoveCursor
      {
         get
         {
            return _moveCursor;
         }
         set
         {
            if (!value.Equals(_moveCursor))
            {
               _moveCursor = value;
               OnMoveCursorChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Returns whether the <c>MoveCursor</c> property value should
      /// be persisted.
      /// </summary>
      /// <returns><c>true</c> if the property must be persisted.</returns>
      internal Boolean ShouldSerializeMoveCursor()
      {
         return _moveCursor != GanttSheet.SizeAllCursor;
      }

      /// <summary>
      /// Restores the value of the <c>MoveCursor</c> property to its default
      /// value.
      /// </summary>
      internal void ResetMoveCursor()
      {
         _moveCursor = GanttSheet.SizeAllCursor;
      }

      /// <summary>
      /// Occurs when the <see cref="MoveCursor"/> property changes.
      /// </summary>
      [Description("Occurs when the MoveCursor property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler MoveCursorChanged
      {
         add
         {
            Events.AddHandler(EventMoveCursorChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventMoveCursorChanged, value);
         }
      }

      /// <summary>
      /// Called when the <c>MoveCursor</c> property has changed.
      /// This method fires the <c>MoveCursorChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='MoveCursorChanged'/>
      protected virtual void OnMoveCursorChanged(EventArgs e)
      {
         FireEvent(EventMoveCursorChanged, e);
      }

      /// <summary>
      /// Gets or sets the cursor displayed when creating activities.
      /// </summary>
      /// <remarks>
      /// <para>You can change the value of this property anytime. When it
      /// changes, the <c>CreateActivityCursorChanged</c> event is fired.
      /// <br/>
      /// The design-time default value is <c>GanttSheet.CrossCursor</c>.</para>
      /// </remarks>
      [Browsable(true)]
      [Category("Appearance")]
      [Description("The cursor displayed to indicate that an activity can be moved.")]
      public Cursor CreateActivityCursor
      {
         get
         {
            return _createCursor;
         }
         set
         {
            if (!value.Equals(_createCursor))
            {
               _createCursor = value;
               OnCreateActivityCursorChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Returns whether the <c>CreateActivityCursor</c> property value should
      /// be persisted.
      /// </summary>
      /// <returns><c>true</c> if the property must be persisted.</returns>
      internal Boolean ShouldSerializeCreateActivityCursor()
      {
         return _createCursor != GanttSheet.CrossCursor;
      }

      /// <summary>
      /// Restores the value of the <c>CreateActivityCursor</c> property to
      /// its default value.
      /// </summary>
      internal void ResetCreateActivityCursor()
      {
         _createCursor = GanttSheet.CrossCursor;
      }

      /// <summary>
      /// Occurs when the <see cref="CreateActivityCursor"/> property changes.
      /// </summary>
      [Description("Occurs when the CreateActivityCursor property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler CreateActivityCursorChanged
      {
         add
         {
            Events.AddHandler(EventCreateActivityCursorChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventCreateActivityCursorChanged, value);
         }
      }

      /// <summary>
      /// Called when the <c>CreateActivityCursor</c> property has changed.
      /// This method fires the <c>CreateActivityCursorChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='CreateActivityCursorChanged'/>
      protected virtual void OnCreateActivityCursorChanged(EventArgs e)
      {
         FireEvent(EventCreateActivityCursorChanged, e);
      }

      /// <summary>
      /// Gets or sets the horizontal offset.
      /// </summary>
      /// <value>The current offset of the view in the horizontal direction.</value>
      /// <remarks>Normally, the default value of this property is 0 since
      /// there is no horizontal scrolling. This property is automatically
      /// updated when the user or the app scrolls the view and must not be
      /// used by end users.
      /// </remarks>
      [Browsable(false)]
      [DesignerSerializationVisibility
         (DesignerSerializationVisibility.Hidden)]
      [ReadOnly(true)]
      public int HorizontalOffset
      {
         get
         {
            return _horizontalOffset;
         }

         set
         {
            _horizontalOffset = value;
            UpdateHorizontalScroll();
         }
      }

    # region code assiatedt to OnSystemColorsChaned
      /// <summary>
      /// Called when the system colors change.
      /// Updates the sizes and the layout of the scroll bars.
      /// </summary>
      protected override void OnSystemColorsChanged(EventArgs e)
      {
         base.OnSystemColorsChanged(e);

         if (_hScrollBar == null || _vScrollBar == null)
         {
            return;
         }
         if (HScrollBarHeight != 0)
         {
            _hScrollBar.Height = HScrollBarHeight;
         }
         if (VScrollBarWidth != 0)
         {
            _vScrollBar.Width = VScrollBarWidth;
         }
         UpdateScroll();
         LayoutScrollBars();
      }

      /// <summary>
      /// Returns the width of a vertical scroll bar.
      /// </summary>
      /// <value>The default width of a vertical scroll bar.</value>
      private int VScrollBarWidth
      {
         get
         {
            return SystemInformation.VerticalScrollBarWidth;
         }
      }

      /// <summary>
      /// Returns whether the horizontal scroll bar is visible.
      /// </summary>
      /// <returns><c>true</c> if the horizontal scroll bar is visible.</returns>
      private Boolean IsHScrollBarVisible
      {
         get
         {
            return (_flags & FlagHScrollBarVisible) != 0;
         }
      }

      /// <summary>
      /// Gets or sets whether the column width is automatically
      /// adjusted so that all columns are visible.
      /// </summary>
      /// <value>
      /// A value indicating whether the column width automatically fits
      /// the width of the view.
      /// </value>
      /// <remarks>
      /// <para>Due to rounding errors, the last column is generally not
      /// exactly the same width as the other columns.</para>
      /// <para>You can change the value of this property anytime. When it
      /// changes, the <c>AutoFitChanged</c> event is fired.
      /// <br/>
      /// The design-time default value is <c>false</c>.</para>
      /// </remarks>
      [DefaultValue(false)]
      [Localizable(true)]
      [Category("Layout")]
      [Description("Indicates if the column width is automatically adjusted so that all columns are visible.")]
      public Boolean AutoFit
      {
         get
         {
            return GetFlag(FlagAutoFit);
         }
         set
         {
            if (AutoFit != value)
            {
               // When AutoFit is turned off, the current fitted width is kept as the fixed column
               // width.
               if (!value)
               {
                  _columnWidth = ColumnWidth;
               }
               SetFlag(FlagAutoFit, value);
               UpdateScroll();
               OnAutoFitChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="AutoFit"/> property changes.
      /// </summary>
      [Description("Occurs when the AutoFit property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler AutoFitChanged
      {
         add
         {
            Events.AddHandler(EventAutoFitChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventAutoFitChanged, value);
         }
      }
      
      /// <summary>
      /// Called when the <see cref="AutoFit"/> property has changed.
      /// This method fires the <see cref="AutoFitChanged"/> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='AutoFitChanged'/>
      protected virtual void OnAutoFitChanged(EventArgs e)
      {
         FireEvent(EventAutoFitChanged, e);
      }
      
      /// <summary>
      /// Returns whether the horizontal scroll bar is displayed in this area.
      /// </summary>
      /// <returns><c>true</c> if a horizontal scroll bar should be displayed.
      /// </returns>
      private Boolean IsHorizontalScrollBarNeeded()
      {
         if (AutoFit)
         {
            return false;
         }
         // The horizontal bar is needed once all columns no longer fit beside the vertical bar.
         Int32 wanted = ColumnWidth * ColumnCount;
         Int32 available = ClientSize.Width - VScrollBarWidth;
         return available <= wanted;
      }

      /// <summary>
      /// Updates the visibility of the scroll bars.
      /// </summary>
      private void UpdateScrollBarVisibility()
      {
         Boolean wasHVisible = GetFlag(FlagHScrollBarVisible);
         SetFlag(FlagHScrollBarVisible, IsHorizontalScrollBarNeeded());
         if (wasHVisible != GetFlag(FlagHScrollBarVisible))
         {
            _vScrollBar.Width = VScrollBarWidth;
            _hScrollBar.Height = HScrollBarHeight;
            LayoutScrollBars();
         }
      }

      # region code associated to the scroll

      /// <summary>
      /// Returns the height of a horizontal scroll bar.
      /// </summary>
      /// <returns>The normal height of a horizontal scroll bar.</returns>
      private int HScrollBarHeight
      {
         get
         {
            if (GetFlag(FlagHScrollBarVisible) == false)
            {
               return 0;
            }
            return SystemInformation.HorizontalScrollBarHeight;
         }
      }
      
      internal void UpdateScroll()
      {
         if (_vScrollBar == null || _hScrollBar == null)
            return;

         if (IsHandleCreated == false)
            return;

         // Update the visibility of the scroll bars
         UpdateScrollBarVisibility();
         UpdateHorizontalScroll();
      }

    # region code associated to the _hScrollBar

      /// <summary>
      /// Sets the values for the _hScrollBar bar according to the
      /// size of the content and the size of the viewport.
      /// </summary>
      private void UpdateHorizontalScroll()
      {
         // The scroll range covers all columns; the page size is capped at max + 1 so the bar is
         // disabled exactly when everything fits.
         Int32 min = 0;
         Int32 max = ColumnCount * ColumnWidth;
         Int32 maxClient = Math.Max(0, ClientSize.Width - VScrollBarWidth);
         
         if (maxClient > max + 1)
         {
            maxClient = max + 1;
         }

         // Adjust the horizontal offset
         if (_horizontalOffset < min)
         {
            _horizontalOffset = min;
         }
         // Keeps the offset so the last page ends at the right edge: with 700 pixels of content
         // and a 500-pixel view the offset is at most 201.
         if (_horizontalOffset > max - maxClient+1)
         {
             _horizontalOffset = max - maxClient+1;
         }

         // This flag makes HandleHorizontalScroll ignore the ValueChanged events raised while the
         // bar values are set here.
         SetFlag(FlagScrollingHorizontally, true);
         _hScrollBar.Minimum = min;
         _hScrollBar.Maximum = max;
         _hScrollBar.LargeChange = maxClient;
         _hScrollBar.Value = _horizontalOffset;
         _hScrollBar.SmallChange = 10;
         _hScrollBar.Enabled = (maxClient != max + 1);
         SetFlag(FlagScrollingHorizontally, false);

         Invalidate();
      }
      
      private void HandleHorizontalScroll(Object sender, EventArgs e)
      {
         if (!GetFlag(FlagScrollingHorizontally))
         {
            _horizontalOffset = _hScrollBar.Value;
            Invalidate();
         }
      }
    #endregion
      
    #region code asociated to scrollBar

      /// <summary>
      /// Callback called when the vertical scroll bar is used.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The arguments associated to the event.</param>
      private void HandleVerticalScrollBarScroll (Object sender, ScrollEventArgs e)
      {
         if (e.Type == ScrollEventType.ThumbPosition)
         {
            // A thumb drop jumps straight to the week under the thumb, counted from the first week
            // of the scroll range.
            FirstVisibleDate = _firstScrollTime.Date.AddDays(e.NewValue*7);
         }
         else
         {
            DoVerticalScroll(e.Type);
            // The other scroll types move FirstVisibleDate and write the resulting value back so
            // the bar does not apply its own step.
            e.NewValue = _vScrollBar.Value;
         }
      }

    #endregion
      
    #region creation code
      /// <summary>
      /// Creates the _hScrollBar and VScrollBar scrollbars.
      /// </summary>
      private void CreateScrollBars ()
      {
         _hScrollBar = new InternalHScrollBar();
         _hScrollBar.Cursor = Cursors.Default;
         _hScrollBar.ValueChanged += new EventHandler(HandleHorizontalScroll);

         _vScrollBar = new InternalVScrollBar();
         _vScrollBar.Cursor = Cursors.Default;
         _vScrollBar.LargeChange = 0;
         UpdateVerticalScroll();

         // Ensure no scroll bars are visible at start-up (see UpdateScrollBarVisibility)
         // Useful if a serialized design time different
         SetFlag(FlagHScrollBarVisible, false);

         _vScrollBar.Scroll += new ScrollEventHandler(HandleVerticalScrollBarScroll);

         Controls.AddRange(new Control[] { _vScrollBar, _hScrollBar });
      }

      /// <summary>
      /// Called when the underlying Windows control is created.
      /// This method updates the sizes of the scroll bars,
      /// updates the scrollbar visibility and layout of the scroll bars.
      /// </summary>
      protected override void OnCreateControl()
      {
         base.OnCreateControl();
         _vScrollBar.Width = VScrollBarWidth;
         _hScrollBar.Height = HScrollBarHeight;
         UpdateScroll();
         LayoutScrollBars();
      }
    #endregion

    # endregion //ScrollBar
    # endregion

      /// <summary>
      /// Disposes this view and releases all the resources allocated for it.
      /// </summary>
      /// <param name="disposing">
      /// <c>true</c> if called from dispose, <c>false</c> if called from the finalize
      /// method.
      /// </param>
      protected override void Dispose(Boolean disposing)
      {
         if (_layoutThread != null)
         {
            // Aborting the layout thread ends its loop through ThreadAbortException; Join waits so
            // no layout runs on a disposed control.
            _layoutThread.Abort();
            _layoutThread.Join();
            _layoutThread = null;
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Do a vertical scroll.
      /// </summary>
      private void DoVerticalScroll(ScrollEventType type)
      {
         switch (type)
         {
            case ScrollEventType.SmallIncrement:
               FirstVisibleDate += TimeSpan.FromDays(7);
               break;
            case ScrollEventType.SmallDecrement:
               FirstVisibleDate -= TimeSpan.FromDays(7);
               break;
            case ScrollEventType.LargeIncrement:
               // A page scroll moves by the visible days less one week, so one week stays on
               // screen for context.
               FirstVisibleDate += TimeSpan.FromDays(Math.Max(0, CellCount - 7));
               break;
            case ScrollEventType.LargeDecrement:
               FirstVisibleDate -= TimeSpan.FromDays(Math.Max(0, CellCount - 7));
               break;
            case ScrollEventType.ThumbPosition:
               break;
         }
      }

      /// <summary>
      /// Updates the vertical scroll bar.
      /// </summary>
      private void UpdateVerticalScroll()
      {
         // Managing range of virtual scroll

         _vScrollBar.Minimum = 0;
         // Each scroll step is one week; the range is at least 20 weeks, less the weeks already
         // visible.
         int newMax = Math.Max(20, (_endScrollTime - _firstScrollTime).Days / 7 - (RowCount-1));
         int value = (FirstVisibleDate - _firstScrollTime).Days/7;
         value = Math.Max(0, value);
         value = Math.Min(value, newMax);
         _vScrollBar.Maximum = newMax;
         _vScrollBar.Value = value;
      }

      /// <summary>
      /// Callback from time range operator.
      /// </summary>
      /// <param name="sender">The sender.</param>
      /// <param name="e">The arguments associated to the event.</param>
      private void OnTimeRangeChanged(Object sender, TimeRangeChangeEventArgs e)
      {
         UpdateVerticalScrollBounds();
      }
      
      /// <summary>
      /// Updates the vertical scroll bounds.
      /// </summary>
      private void UpdateVerticalScrollBounds ()
      {
         _firstScrollTime = ToFirstDayOfWeek(_timeRange.StartTime);
         DateTime endTime = _timeRange.EndTime;
         // The scroll range covers the activities but never less than 20 weeks from the first
         // week; an end past that rounds up to the week after the last one.
         if (endTime.Date > _firstScrollTime.AddDays(20 * 7))
         {
            _endScrollTime = ToFirstDayOfWeek(_timeRange.EndTime).AddDays(7);
         }
         else
         {
            _endScrollTime = _firstScrollTime.AddDays(20 * 7);
         }
         UpdateVerticalScroll();
      }

      /// <summary>
      /// Predefined handling of mouse wheel on calendar view.
      /// </summary>
      /// <param name="e">The parameters of the mouse wheel event.</param>
      private void ProcessMouseWheel(MouseEventArgs e)
      {
         // Mouse wheel is disabled if any modifier is pressed
         if (ModifierKeys != 0)
         {
            return;
         }
         
         // Default mouse wheel scroll operation: scroll vertically
         Int32 delta = SystemInformation.MouseWheelScrollLines*
            (e.Delta / 120);

         FirstVisibleDate = FirstVisibleDate - new TimeSpan(delta * 7, 0, 0, 0);
      }

      /// <summary>
      /// Fires the <see cref="Control.MouseWheel"/> event.
      /// </summary>
      /// <param name="e">
      /// The parameters of the mouse wheel event.
      /// </param>
      protected override void OnMouseWheel(MouseEventArgs e)
      {
         base.OnMouseWheel(e);

         // Wheel scrolling is ignored during a drag so the dragged interval stays tied to the
         // dates under the mouse.
         if (Focused && !InInteraction())
         {
            ProcessMouseWheel(e);
         }
      }
      
      /// <summary>
      /// Gets or sets the Gantt model containing the data to display in
      /// this view.
      /// </summary>
      /// <value>
      /// The GanttModel that supplies the data to be displayed in this view.
      /// </value>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the
      /// <see cref="GanttModelChanged"/> event is fired.
      /// </para>
      /// </remarks>
      [DefaultValue(null)]
      [Description("The Gantt data model that contains the data to display in the calendar.")]
      [Category("Data")]
      public IGanttModel GanttModel
      {
         get
         {
            return _ganttModel;
         }
         set
         {
            if (_ganttModel != value)
            {
               if (_ganttModel != null)
               {
                  _ganttModel.ActivitiesChanged -=
                     new ActivitiesChangeEventHandler(ActivitiesChanged);

                  _ganttModel.ReservationsChanged -=
                     new ReservationsChangeEventHandler(ReservationsChanged);
                  if (_ganttModel is IComponent)
                  {
                     ((IComponent)_ganttModel).Disposed -=
                        new EventHandler(DetachGanttModel);
                  }
               }
               _ganttModel = value;
               _timeRange.GanttModel = value;
               if (_ganttModel != null)
               {
                  _ganttModel.ActivitiesChanged +=
                     new ActivitiesChangeEventHandler(ActivitiesChanged);

                  _ganttModel.ReservationsChanged +=
                     new ReservationsChangeEventHandler(ReservationsChanged);
                  if (_ganttModel is IComponent)
                  {
                     ((IComponent)_ganttModel).Disposed +=
                        new EventHandler(DetachGanttModel);
                  }
               }
               _tooltipObject = null;
               UpdateVerticalScrollBounds();
               InvalidateActivityList();
               OnGanttModelChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Callback associated to the Disposed event.
      /// </summary>
      /// <param name="source">The parameter not used by the method.</param>
      /// <param name="e">The parameter not used by the method.</param>
      private void DetachGanttModel(Object source, EventArgs e)
      {
         GanttModel = null;
      }

      /// <summary>
      /// Occurs when the <see cref="GanttModel"/> property changes.
      /// </summary>
      [Description("Occurs when the GanttModel property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler GanttModelChanged
      {
         add
         {
            Events.AddHandler(EventGanttModelChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventGanttModelChanged, value);
         }
      }

      /// <summary>
      /// Called when the <see cref="GanttModel"/> property has changed.
      /// This method fires the <see cref="GanttModelChanged"/> event.
      /// </summary>
      /// <param name="e">Arguments for the event.</param>
      /// <seealso cref="GanttModelChanged"/>
      protected virtual void OnGanttModelChanged(EventArgs e)
      {
         FireEvent(EventGanttModelChanged, e);
      }

      /// <summary>
      /// Callback from the Gantt model
      /// </summary>
      /// <param name="source">the event source</param>
      /// <param name="e">the event parameters</param>
      private void ActivitiesChanged(Object source, ActivitiesChangeEventArgs e)
      {
         // Any model change may remove the hovered activity, so the tooltip is rebuilt on the next
         // hover.
         _tooltipObject = null;
         switch (e.Action)
         {
            case ActivitiesAction.Add:
            case ActivitiesAction.Delete:
            case ActivitiesAction.Reset:
               if (InvokeRequired) {
                  BeginInvoke(new MethodInvoker(InvalidateActivityList));
                  return;
               }
               InvalidateActivityList();
               break;
            case ActivitiesAction.Move:
               if (InvokeRequired) {
                  BeginInvoke(new MethodInvoker(InvalidateActivityList));
                  return;
               }
               InvalidateActivityList();
               break;
            case ActivitiesAction.PropertyChange:
               if (InvokeRequired) {
                  BeginInvoke(new ActivitiesChangeEventHandler(OnActivityPropertyChanged),
                     this, e);
                  return;
               }
               OnActivityPropertyChanged(this, e);
               break;
         }
      }

      /// <summary>
      /// Callback from the GanttModel for he particular
      /// Property change case
      /// </summary>
      /// <param name="source">the event source</param>
      /// <param name="e">the event parameters</param>
      private void OnActivityPropertyChanged(Object source,
         ActivitiesChangeEventArgs e)
      {
         // Changes to the Adjusting flag and time changes made while adjusting are ignored, so one
         // layout follows when adjusting ends.
         if (e.Property == "Adjusting")
         {
            return;
         }
         if (e.TimeEvent && e.Activity.Adjusting)
         {
            return;
         }

         if (!GetFlag(FlagListOfActivitiesValid))
         {
            InvalidateActivityList();
            return;
         }
         IActivity activity = e.Activity;
         ActivityData data = (ActivityData) _tasksHash[activity];
         CalendarViewBarStyle oldStyle = data == null ? null : data.style;
         // A style change can make the activity appear or disappear; then only a full rebuild of
         // the list is correct.
         CalendarViewBarStyle newStyle = !ShouldDisplay(activity) ? null : GetStyle(activity);
         if (oldStyle == null && newStyle == null)
         {
            return;
         }
         else if (oldStyle != null && newStyle != null)
         {
            if (!e.TimeEvent)
            {
               // Changes that do not affect the layout only repaint, and only when the activity
               // overlaps the visible weeks.
               if (oldStyle != newStyle)
               {
                  data.style = newStyle;
                  InvalidateLayout();
               } else if (e.Property == SortBy)
               {
                  InvalidateLayout();
               } else if (activity.EndTime.Date >= FirstVisibleDate &&
                          activity.StartTime.Date <= LastVisibleDate)
               {
                  Invalidate();
               }
            }
            else
            {
               // A time change only reorders the existing list; the set of displayed activities is
               // unchanged.
               InvalidateActivityOrder();
            }
         }
         else
         {
            InvalidateActivityList();
         }
      }

      /// <summary>
      /// Callback from the GanttModel, dealing with modification
      /// of the data model
      /// </summary>
      /// <param name="sender">the event source</param>
      /// <param name="e">the event parameters</param>
      private void ReservationsChanged(Object sender,
         ReservationsChangeEventArgs e)
      {
         // Reservations matter only when a resource filters the view; without one every activity
         // is shown anyway.
         if (Resource != null)
         {
            switch (e.Action)
            {
               case ReservationsAction.Add:
               case ReservationsAction.Delete:
                  foreach (IReservation reservation in e.Reservations)
                  {
                     if (reservation.Resource == Resource)
                     {
                        InvalidateActivityList();
                        return;
                     }
                  }
                  break;
               case ReservationsAction.Reset:
                  InvalidateActivityList();
                  break;
            }
         }
      }

   #region low-level graphics code
      /// <summary>
      /// Takes a screenshot of the view.
      /// </summary>
      /// <returns>
      /// An image that represents a screenshot of the calendar view.
      /// </returns>
      public Image ToImage()
      {
         return ToImage(PixelFormat.Format32bppArgb);
      }

      /// <summary>
      /// Takes a screenshot of the view.
      /// </summary>
      /// <param name="format">Pixel format</param>
      /// <returns>
      /// An image that represents a screenshot of the calendar view.
      /// </returns>
      public virtual Image ToImage(PixelFormat format)
      {
         if (IsHandleCreated == false)
         {
            CreateControl();
         }
         if (ClientSize.Width == 0 || ClientSize.Height == 0)
         {
            return null;
         }
         Bitmap bitmap = new Bitmap(ClientSize.Width,
                                    ClientSize.Height, format);
         Graphics graphics =
            System.Drawing.Graphics.FromImage(bitmap);
         PaintEventArgs e = new PaintEventArgs(graphics, ClientRectangle);
         using (e)
         {
            // Painting into the bitmap uses the same path as the screen, with the scroll bars
            // drawn on top.
            graphics.Clip = new Region(e.ClipRectangle);
            OnPaintBackground(e);
            OnPaint(e);
            if (_hScrollBar != null && GetFlag(FlagHScrollBarVisible))
            {
               using (var sbw = new ScrollBarWrapper(_hScrollBar))
               {
                  sbw.Paint(graphics, _hScrollBar.Location);
               }
            }
            if (_vScrollBar != null)
            {
               using (var sbw = new ScrollBarWrapper(_vScrollBar))
               {
                  sbw.Paint(graphics, _vScrollBar.Location);
               }
            }
         }
         return bitmap;
      }

      /// <summary>
      /// Paints the background of the view.
      /// </summary>
      /// <param name="pe">The <see cref="PaintEventArgs"/> for the view.</param>
      protected override void OnPaintBackground(PaintEventArgs pe)
      {
         var backColor = BackgroundColor;
         // System brushes are shared and must not be disposed; only brushes made here are freed.
         Brush brush = backColor.IsSystemColor
            ? SystemBrushes.FromSystemColor(backColor)
            : new SolidBrush(backColor);
         try
         {
            pe.Graphics.FillRectangle(brush, pe.ClipRectangle);
         }
         finally
         {
            if (!backColor.IsSystemColor)
            {
               brush.Dispose();
            }
         }
      }
      
      /// <summary>
      /// Paints the foreground of the view.
      /// </summary>
      /// <param name="pe">The <see cref="PaintEventArgs"/> for the view.</param>
      protected override void OnPaint(PaintEventArgs pe)
      {
         Graphics g = pe.Graphics;

         PaintColumnHeaders(g);
         PaintContent(g);
         PaintInteraction(g);
         PaintRectangleBetweenScrollBars(g);
         base.OnPaint(pe);
      }
      
      /// <summary>
      /// Paints the outline of the activity being edited or created.
      /// </summary>
      /// <param name="g">The graphics on which to paint.</param>
      private void PaintInteraction(Graphics g)
      {
         // && binds tighter than ||, so the outline is drawn while editing, or while creating once
         // the drag has passed the drag threshold.
         if (GetFlag(FlagEditingActivity) ||
             GetFlag(FlagCreatingActivity) &&
             GetFlag(FlagActivityCreationStarted))
         {
            // Same segment walk as IterateActivities, drawn with a hatched pen at the row the
            // mouse is over.
            int currentRow = _interactionRow;

            int cellHeaderHeight = CellHeaderHeight;
            int activityHeight = ActivityBarHeight;

            DateTimeInterval interval = _interactionInterval;
            DateTime start = interval.Start;
            DateTime end = interval.End;
            if (start.Date > LastVisibleDate ||
                end.Date < FirstVisibleDate)
            {
               return;
            }
            int y = cellHeaderHeight + currentRow*
               (activityHeight + verticalTaskMargin);
            bool startOverflows = start < FirstVisibleDate;
            bool endOverflows = end.Date > LastVisibleDate;
            int dateStart = GetCellIndex(start);
            bool rtl = IsRightToLeft();
            Pen pen = new Pen(new HatchBrush(HatchStyle.Percent50,
               SystemColors.WindowText, Color.Transparent), 2.0F);
            using (pen)
            {
               int col = dateStart;
               int dateEnd = GetCellIndex(end);
               while (true)
               {
                  int lastOfWeek;
                  if (col % 7 == 6)
                  {
                     lastOfWeek = col;
                  }
                  else if (col % 7 == 5 && CompactWeekEnd)
                  {
                     lastOfWeek = col;
                  }
                  else if (CompactWeekEnd)
                  {
                     lastOfWeek = (col / 7) * 7 + 5;
                  }
                  else
                  {
                     lastOfWeek = (col / 7) * 7 + 6;
                  }

                  int e2 = Math.Min(lastOfWeek, dateEnd);
                  Region previousRegion = g.Clip;
                  Rectangle r1 = GetCellRectangle(col);
                  Rectangle r2 = GetCellRectangle(e2);
                  bool delta = true;
                  if (CompactWeekEnd)
                  {
                     if (e2%7 == 5 && y+activityHeight >= r2.Height)
                     {
                        if (e2-1 >= col)
                        {
                           e2--;
                           r2 = GetCellRectangle(e2);
                        }
                        else
                        {
                           delta = false;
                        }
                     }
                     if (col%7 == 5 && y+activityHeight >= r2.Height)
                     {
                        delta = false;
                     }
                  }
                  if (delta)
                  {
                     bool withStart = col == dateStart && !startOverflows;
                     bool withEnd = dateEnd == e2 && !endOverflows;
                     if (rtl)
                     {
                        Rectangle tmp = r1;
                        r1 = r2;
                        r2 = tmp;
                        bool tmpBool = withStart;
                        withStart = withEnd;
                        withEnd = tmpBool;
                     }
                     Rectangle clipRec = new Rectangle(r1.X, r1.Y, r2.Right-
                        r1.Left, r1.Height);
                     g.SetClip(clipRec);
                     Rectangle activityRect = new Rectangle(clipRec.X, clipRec.Y + y,
                                                            clipRec.Width, activityHeight);
                     if (withStart)
                     {
                        DateTime activityStart = (rtl) ? end : start;
                        int delta1 = (int)(r1.Width*
                           activityStart.Subtract(activityStart.Date).Ticks/OneDay);
                        if (rtl)
                        {
                           delta1 = r1.Width - delta1;
                        }
                        activityRect.X += horizontalTaskMargin + delta1;
                        activityRect.Width -= horizontalTaskMargin + delta1;
                     }
                     if (withEnd)
                     {
                        DateTime activityEnd = (rtl) ? start : end;
                        int delta1 = (int)(r2.Width*
                           activityEnd.Date.AddDays(1).Subtract(activityEnd).Ticks/OneDay);
                        if (rtl)
                        {
                           delta1 = r2.Width - delta1;
                        }
                        activityRect.Width -= delta1 + horizontalTaskMargin;
                     }
                     // Inset by one pixel so the 2-pixel hatched outline stays inside the clip.
                     activityRect.Inflate(-1, -1);
                     activityRect.Height += 1;
                     activityRect.Width = Math.Max(1, activityRect.Width);
                     // Implementation note: In fact a rectangle drawn from (x, y) to (x+w, y+h)
                     // has actually width w+1 and height h+1
                     if (withStart && withEnd)
                     {
                        g.DrawRectangle(pen, activityRect);
                     }
                     else
                     {
                        g.DrawLine(pen, activityRect.X, activityRect.Y, activityRect.Right, 
                           activityRect.Y);
                        g.DrawLine(pen, activityRect.X, activityRect.Bottom, activityRect.Right, 
                           activityRect.Bottom);
                        if (withStart)
                        {
                           g.DrawLine(pen, activityRect.X, activityRect.Y, activityRect.X, 
                              activityRect.Bottom);
                        }
                        if (withEnd)
                        {
                           g.DrawLine(pen, activityRect.Right, activityRect.Y, activityRect.Right, 
                              activityRect.Bottom);
                        }
                     }
                     g.Clip = previousRegion;
                  }
                  if (e2 == dateEnd)
                  {
                     break;
                  }
                  col = e2+1;
               }
            }
         }
      }
      
      /// <summary>
      /// Paints the rectangle between the horizontal and vertical scroll
      /// bars.
      /// </summary>
      /// <param name="g">The graphics on which to paint.</param>
      private void PaintRectangleBetweenScrollBars(Graphics g)
      {
         Rectangle r = GetRectangleBetweenScrollBars();
         if (!r.IsEmpty)
         {
            g.FillRectangle(SystemBrushes.Control, r);
         }
      }

      /// <summary>
      /// Returns the rectangle used between the scroll bars.
      /// </summary>
      /// <returns>The rectangle between the scroll bars</returns>
      private Rectangle GetRectangleBetweenScrollBars()
      {
         int vScrollBarWidth = VScrollBarWidth;
         int hScrollBarHeight = HScrollBarHeight;
         if (vScrollBarWidth != 0 && hScrollBarHeight != 0)
         {
            Size size = ClientSize;
            if (! IsRightToLeft())
            {
               return new Rectangle(size.Width - vScrollBarWidth,
                  size.Height - hScrollBarHeight, vScrollBarWidth,
                  hScrollBarHeight);
            }
            return new Rectangle(0, size.Height - hScrollBarHeight,
               vScrollBarWidth, hScrollBarHeight);
         }
         return Rectangle.Empty;
      }

      /// <summary>
      /// Paints a rectangle.
      /// </summary>
      /// <param name="g">The graphics on which to paint.</param>
      /// <param name="r">The rectangle</param>
      /// <param name="back">The background color of the rectangle.</param>
      private void Paint3DRect(Graphics g, Rectangle r, Brush back)
      {
         if (_flatStyle == FlatStyle.System &&
            Application.RenderWithVisualStyles &&
            VisualStyleRenderer.IsElementDefined(
            VisualStyleElement.Header.Item.Normal))
         {
            VisualStyleRenderer renderer = new VisualStyleRenderer(
               VisualStyleElement.Header.Item.Normal);
            renderer.DrawBackground(g, r);
         }
         else
         {
            g.FillRectangle(back, r);
            if (!FlatMode)
            {
               ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedInner, Border3DSide.Bottom);
               ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedInner, Border3DSide.Left);
               ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedInner, Border3DSide.Right);
               ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedInner, Border3DSide.Top);
            }
         }
      }
      
      /// <summary>
      /// Returns the day of the week to display in the first column.
      /// </summary>
      /// <returns>The first displayed day of the week.</returns>
      private DayOfWeek FirstDisplayedDay
      {
         get
         {
            if (CompactWeekEnd)
            {
               return DayOfWeek.Monday;
            }
            else
            {
               return CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            }
         }
      }

      /// <summary>
      /// Returns the number of columns in the week pattern.
      /// </summary>
      /// <returns>The number of columns.</returns>
      private int ColumnCount
      {
         get
         {
            if (!CompactWeekEnd)
            {
               return 7;
            }
            else
            {
               return 6;
            }
         }
      }
      
      /// <summary>
      /// Returns the number rows of displayed on the screen.
      /// </summary>
      /// <returns>The number of rows currently visible.</returns>
      private int RowCount
      {
         get
         {
            // One extra row is counted so a partly visible last week is still painted.
            return Math.Max(0, ClientRectangle.Height - ColumnHeaderHeight)
               / RowHeight + 1;
         }
      }

      /// <summary>
      /// Gets or sets whether to enable 'compatible' text rendering based
      /// on the <see cref="T:System.Drawing.StringFormat"/> class.
      /// </summary>
      /// <value>
      /// <c>true</c> to enable compatible text rendering; <c>false</c> to
      /// enable 'hardware accelerated' text rendering.
      /// </value>
      [DefaultValue(false)]
      [Description("Specifies if the text rendering should be compatible with old version of Gantt for .NET")]
      [Category("Behavior")]
      public Boolean UseCompatibleTextRendering
      {
         get
         {
            if (_useCompatibleTextRendering == -1)
            {
               return DrawUtil.UseCompatibleTextRenderingDefault;
            }
            return _useCompatibleTextRendering == 1;
         }
         set
         {
            if (UseCompatibleTextRendering != value)
            {
               _useCompatibleTextRendering = value ? 1 : 0;
               Invalidate();
            }
         }
      }

      /// <summary>
      /// Paints the column headers of this view.
      /// </summary>
      /// <param name="g">The graphics used to paint the column headers.</param>
      private void PaintColumnHeaders(Graphics g)
      {
         Rectangle r = ClientRectangle;
         r.Width = Math.Max(r.Width - VScrollBarWidth, 0);

         if (IsRightToLeft())
         {
            r.X += _vScrollBar.Width;
         }
         r.Height = ColumnHeaderHeight;

         int colWidth = ColumnWidth;
         DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
         String[] dayNames = format.DayNames;

         // Full day names are used only if all fit in a column; once any one is too wide the whole
         // header switches to abbreviations.
         for (int i = 0; i < (CompactWeekEnd ? 5 : 6); i++)
         {
            if (UseCompatibleTextRendering)
            {
               if (g.MeasureString(dayNames[(i + 1) % 7 ],
                  HeaderFont).Width >= colWidth)
               {
                  dayNames = format.AbbreviatedDayNames;
                  break;
               }
            }
            else if (TextRenderer.MeasureText(dayNames[(i + 1) % 7 ],
                     HeaderFont).Width >= colWidth)
            {
               dayNames = format.AbbreviatedDayNames;
               break;
            }
         }
         Brush back = new SolidBrush(HeaderBackColor);
         Brush fore = new SolidBrush(HeaderForeColor);
         Pen pen = new Pen(HeaderForeColor);

         StringFormat sf = null;
         if (UseCompatibleTextRendering)
         {
            sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Center;
            sf.FormatFlags = StringFormatFlags.NoWrap;
         }
         int day = (int)FirstDisplayedDay;
         int colCount = ColumnCount;
         for (int i = 0; i < colCount; i++)
         {
            // With AutoFit the last column also takes the remainder pixels, so every x position is
            // based on colWidth and only the last width differs.
            int cw2 = (i == colCount - 1) ? LastColumnWidth : colWidth;
            Rectangle r2;
            if (IsRightToLeft())
            {
               r2 = new Rectangle(r.Right + _horizontalOffset -
                  colWidth * i - cw2, r.Y, cw2, r.Height);
            }
            else
            {
               r2 = new Rectangle(r.X - _horizontalOffset + colWidth*i,
                  r.Y, cw2, r.Height);
            }
            Paint3DRect(g , r2, back);
            if (FlatMode)
            {
               g.DrawLine(pen, r2.X, r2.Bottom - 1, r2.Right, r2.Bottom - 1);
               if (i != 0)
               {
                  g.DrawLine(pen, r2.X, r2.Y, r2.X, r2.Bottom - 1);
               }
            }
            String str;
            if (i == colCount - 1 && CompactWeekEnd)
            {
               // In compact mode the last column holds both weekend days, so its label joins the
               // two abbreviated names.
               str = format.AbbreviatedDayNames[6] + "/" + format.AbbreviatedDayNames[0];
            }
            else
            {
               str = dayNames[(i + day) % 7 ];
            }
            if (UseCompatibleTextRendering)
            {
               g.DrawString(str, HeaderFont, fore, r2, sf);
            }
            else
            {
               TextFormatFlags flags = TextFormatFlags.HorizontalCenter |
                                       TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter |
                                       TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.
                                                                                     PreserveGraphicsTranslateTransform;
               TextRenderer.DrawText(g, str, HeaderFont, r2,
                                     HeaderForeColor, flags);
            }
         }
         using (pen)
         {
            back.Dispose();
            fore.Dispose();
            if (sf != null)
            {
               sf.Dispose();
            }
         }
      }

      /// <summary>
      /// Computes the first day to display, according to the current day.
      /// </summary>
      /// <returns>The first day of the week corresponding to a date.</returns>
      private DateTime ToFirstDayOfWeek(DateTime d)
      {
         if (d.DayOfWeek != FirstDisplayedDay)
         {
            // Steps back to the display's first weekday: with Monday first, a Thursday goes back 3
            // days.
            int delta = - (int)FirstDisplayedDay + (int)d.DayOfWeek;
            if (delta < 0)
            {
               delta = 7 + delta;
            }
            d = d.AddDays(-delta);
         }
         return d.Date;
      }

      /// <summary>
      /// Gets or sets the first visible date.
      /// </summary>
      /// <remarks>
      /// <para>You can change the value of this property anytime. When it
      /// changes, the <see cref="FirstVisibleDateChanged"/> event is fired.</para>
      /// </remarks>
      /// <value>
      /// The calendar is layouted from first day of this week to last day of this week.
      /// </value>
      [Description("The first visible date.")]
      [Category("Appearance")]
      [Localizable(true)]
      public DateTime FirstVisibleDate
      {
         get
         {
            return ToFirstDayOfWeek(_firstVisibleTime);
         }
         set
         {
            DateTime oldDate = FirstVisibleDate;

            // The getter normalizes to the week start, so the setter compares snapped weeks;
            // moving within the same week changes the stored time but fires no event and keeps the
            // cell cache.
            _firstVisibleTime = value;
            if (FirstVisibleDate != oldDate)
            {
               UpdateVerticalScroll();
               InvalidateCellCache();
               Invalidate();
               OnFirstVisibleDateChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="FirstVisibleDate"/> property changes.
      /// </summary>
      [Description("Occurs when the FirstVisibleDate property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler FirstVisibleDateChanged
      {
         add
         {
            Events.AddHandler(EventFirstVisibleDateChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventFirstVisibleDateChanged, value);
         }
      }
      
      /// <summary>
      /// Called when the <see cref="FirstVisibleDate"/> property has changed.
      /// This method fires the <see cref="FirstVisibleDateChanged"/> event for this
      /// view.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='FirstVisibleDateChanged'/>
      protected virtual void OnFirstVisibleDateChanged(EventArgs e)
      {
         FireEvent(EventFirstVisibleDateChanged, e);
      }

      /// <summary>
      /// Converts an enumeration to a dash style.
      /// </summary>
      /// <param name="style">The style to be converted.</param>
      /// <returns>The dash style corresponding to the enumeration</returns>
      private DashStyle GridLineStyleToDash(GridLineStyle style)
      {
         switch (style)
         {
            case GridLineStyle.Solid:
               return DashStyle.Solid;
            case GridLineStyle.Dashed:
               return DashStyle.Dash;
            case GridLineStyle.Dotted:
               return DashStyle.Dot;
            case GridLineStyle.DashDot:
               return DashStyle.DashDot;
            case GridLineStyle.DashDotDot:
               return DashStyle.DashDotDot;
         }
         return DashStyle.Custom;
      }

      /// <summary>
      /// Returns whether the layout of the activities are done in the same
      /// thread as the drawing operation.
      /// </summary>
      /// <returns><c>true</c> if the layout is done synchronously.</returns>
      private Boolean IsSynchroneLayout()
      {
         return _layoutThread == null;
      }

      /// <summary>
      /// Paints the cells of this view.
      /// </summary>
      /// <param name="g">The graphics used to paint the cells.</param>
      private void PaintContent(Graphics g)
      {
         // With no layout thread, layout is done here on demand; with one, painting just uses
         // whatever result is valid so far.
         if (IsSynchroneLayout())
         {
            SynchroneLayout();
         }
         if (GetFlag(FlagLayoutValid))
         {
            ValidateCellCache();
         }
         Rectangle r = GetDrawingRect();
         
         Boolean rtl = IsRightToLeft();
         int colCount = ColumnCount;
         int rowCount = RowCount;
         int colWidth = ColumnWidth;
         int lastColWidth = LastColumnWidth;
         int rowHeight = RowHeight;

         if (rowHeight > 2 && colWidth > 2)
         {
            DateTime date = FirstVisibleDate;
            Brush fore = new SolidBrush(ForeColor);

            for (int row = 0; row < rowCount; row++)
            {
               // Cells are always addressed as row * 7 + col, even in compact mode;
               // GetCellRectangle places index 5 and 6 in the two halves of the last column.
               for (int col = 0; col < 7; col++)
               {
                  Rectangle rect = GetCellRectangle(row * 7 + col);
                  if (g.IsVisible(rect))
                  {
                     Region previousClip = g.Clip;
                     try
                     {
                        g.SetClip(rect);
                        DrawCalendarCell(g, rect, date,
                                         col == 0 && row == 0, fore);
                     }
                     finally
                     {
                        g.Clip = previousClip;
                     }
                  }
                  // Every one of the 7 indices advances the date by one day, so dates stay in step
                  // with cell indices.
                  date = date.Add(new TimeSpan(1, 0, 0, 0, 0));
               }
            }
            using (fore)
            {
               if (DayGridLineStyle != GridLineStyle.None)
               {
                  Pen pen = new Pen(_dayGridLineColor);
                  pen.DashStyle = GridLineStyleToDash(DayGridLineStyle);
                  for (int column = 0; column < colCount; column++)
                  {
                     int cw = (column == colCount - 1) ? lastColWidth : colWidth;
                     int x;
                     if (rtl)
                     {
                        x = r.Right - (column + 1) * cw + _horizontalOffset;
                     }
                     else
                     {
                        x = r.X + (column + 1) * cw - _horizontalOffset;
                     }
                     g.DrawLine(pen, x, r.Y, x, r.Bottom);
                  }
                  if (CompactWeekEnd)
                  {
                     for (int row = 0; row < rowCount; row++)
                     {
                        // The horizontal line through the middle of the compact weekend column
                        // splits Saturday and Sunday.
                        int y = r.Y + (row + 1) * rowHeight - rowHeight / 2;
                        int x1, x2;
                        if (rtl)
                        {
                           x2 = r.Right - 5 * colWidth + _horizontalOffset;
                           x1 = x2 - lastColWidth;
                        }
                        else
                        {
                           x2 = r.X + 5 * colWidth - _horizontalOffset;
                           x1 = x2 + lastColWidth;
                        }
                        g.DrawLine(pen, x2, y, x1, y);
                     }
                  }
                  pen.Dispose();
               }
               if (WeekGridLineStyle != GridLineStyle.None)
               {
                  Pen pen = new Pen(_weekGridLineColor);
                  pen.DashStyle = GridLineStyleToDash(WeekGridLineStyle);
                  for (int row = 0; row < rowCount - 1; row++)
                  {
                     int y = r.Y + (row + 1) * rowHeight;
                     if (rtl)
                     {
                        g.DrawLine(pen, r.Right + _horizontalOffset, y,
                           r.Right + _horizontalOffset - colWidth*(colCount - 1) - lastColWidth, y);
                     }
                     else
                     {
                        g.DrawLine(pen, r.X - _horizontalOffset, y,
                           r.X - _horizontalOffset + colWidth*(colCount - 1) + lastColWidth, y);
                     }
                  }
                  pen.Dispose();
               }
            }
         }
         if (GetFlag(FlagLayoutValid))
         {
            ValidateCellCache();
            PaintActivities(g);
         }
      }

      /// <summary>
      /// Gets the date of the last day to display in the calendar.
      /// </summary>
      /// <returns>The last date to display.</returns>
      private DateTime LastVisibleDate
      {
         get
         {
            return FirstVisibleDate.AddDays(CellCount - 1);
         }
      }

      /// <summary>
      /// Invalidate the cell cache for this view
      /// </summary>
      private void InvalidateCellCache()
      {
         SetFlag(FlagCellCacheValid, false);
      }

      /// <summary>
       /// Validate the cell cache for this view
       /// </summary>
      private void ValidateCellCache()
      {
         if (!GetFlag(FlagCellCacheValid))
         {
            RecomputeCellCache();
         }
      }
      
      /// <summary>
      /// Clears the cell cache for this view.
      /// </summary>
      private void ClearCellCache()
      {
         if (_cells != null)
         {
            int cellCount = _cells.Length;
            for (int i = 0; i < cellCount; i++)
            {
               _cells[i].tasks.Clear();
            }
            _cells = null;
         }
      }

      /// <summary>
      /// (Re)initializes the cell cache.
      /// </summary>
      private void InitDayData()
      {
         _cells = new Cell[CellCount];
         for (int i = 0; i < _cells.Length; i++)
         {
            _cells[i] = new Cell();
         }
      }

      /// <summary>
      /// Recomputes the cell cache.
      /// </summary>
      private void RecomputeCellCache ()
      {
         // Rebuilds the map from each visible day to the activities drawn in it, then orders each
         // day by row position for painting and overflow checks.
         ClearCellCache();
         InitDayData();
         DateTime start = FirstVisibleDate;
         DateTime end = LastVisibleDate;
         int count = _displayedActivities.Length;
         for (int i = 0; i < count; i++)
         {
            ActivityData ad = _displayedActivities[i];
            IActivity act = ad.activity;
            DateTimeInterval interval =
               RoundInterval(act.TimeInterval, ad.style.BarRounding);
            DateTime activityEnd = interval.End;
            if (activityEnd.Date >= start)
            {
               DateTime activityStart = interval.Start;
               // _displayedActivities is sorted by start time, so the first activity that starts
               // after the last visible day ends the scan.
               if (activityStart.Date > end)
               {
                  break;
               }
               int dateEnd = GetCellIndex(activityEnd);
               int dateStart = GetCellIndex(activityStart);
               // An activity spanning several days is added to every cell it covers, clamped to
               // the visible range.
               for (int index = dateStart; index <= dateEnd; index++)
               {
                  _cells[index].tasks.Add(ad);
               }
            }
         }
         IComparer comp = new PositionComparer();
         int tmp = _cells.Length;
         for (int i = 0; i < tmp; i++)
         {
            MergeSort.Sort(_cells[i].tasks, comp);
         }
         SetFlag(FlagCellCacheValid, true);
      }

      /// <summary>
      /// Returns the cell for a specific date.
      /// </summary>
      /// <param name="date">The date.</param>
      /// <returns>The cell corresponding to this date.</returns>
      private Cell GetCell(DateTime date)
      {
         // Unlike GetCellIndex this does not clamp; the date must fall within the visible cells or
         // the array index is out of range.
         int value = (date - FirstVisibleDate).Days;
         return _cells[value];
      }

      /// <summary>
      /// Gets the number of cells to display.
      /// </summary>
      private int CellCount
      {
         get
         {
            return 7 * RowCount;
         }
      }

      /// <summary>
      /// Returns the index of the cell containing date specified
      /// </summary>
      /// <param name="date">The date to look for.</param>
      /// <returns>The index of the cell, clamped to the visible cells.</returns>
      private int GetCellIndex(DateTime date)
      {
         // Dates before the first visible day clamp to cell 0 and dates past the last visible day
         // clamp to the last cell, so bars that start or end off screen still map to a visible
         // cell.
         int value  = (date.Date - FirstVisibleDate).Days;
         if (value < 0)
         {
            return 0;
         }
         else if (value > CellCount - 1)
         {
            return CellCount-1;
         }
         return value;
      }
      
      /// <summary>
      /// Returns the rectangle that delimits the activities drawing area.
      /// </summary>
      /// <returns>The bounding rectangle.</returns>
      private Rectangle GetDrawingRect()
      {
         return CellsRectangle;
      }

      /// <summary>
      /// Returns the cell rectangle, given its index in this view.
      /// </summary>
      /// <param name="index">Index of the cell.</param>
      /// <returns>The bounding rectangle of the cell.</returns>
      private Rectangle GetCellRectangle(int index)
      {
         int i = index;
         Boolean rtl = IsRightToLeft();
         Rectangle r = GetDrawingRect();
         Rectangle cellRect = new Rectangle();
         int colWidth = ColumnWidth;
         int rowHeight = RowHeight;
         int lastRowHeight = rowHeight;

         int row = i / 7;
         int col = i % 7; // 0 -> 6

         // Compact Sunday takes the lower half of the last column; the odd extra pixel of the row
         // height goes to it.
         if (CompactWeekEnd && col == 6)
         {
            if (rtl)
            {
               cellRect.X = r.Right - (col - 1) * colWidth - LastColumnWidth;
            }
            else
            {
               cellRect.X = r.X + (col-1) * colWidth;
            }
            cellRect.Y = r.Y + row * rowHeight + rowHeight / 2;
            cellRect.Width = LastColumnWidth;
            cellRect.Height = rowHeight / 2 + (rowHeight % 2);
         }
         else if (CompactWeekEnd && col == 5)
         {
            if (rtl)
            {
               cellRect.X = r.Right - col * colWidth - LastColumnWidth;
            }
            else
            {
               cellRect.X = r.X + col * colWidth;
            }
            cellRect.Y = r.Y + row * rowHeight;
            cellRect.Width = LastColumnWidth;
            cellRect.Height = rowHeight / 2;
         }
         else
         {
            cellRect.Width = (col == ColumnCount - 1) ? LastColumnWidth : colWidth;
            if (rtl)
            {
               cellRect.X = r.Right - col * colWidth - cellRect.Width;
            }
            else
            {
               cellRect.X = r.X + col * colWidth;
            }
            cellRect.Y = r.Y + row * rowHeight;
            cellRect.Height = (row == RowCount - 1) ? lastRowHeight : rowHeight;
         }
         if (rtl)
         {
            cellRect.Offset(_horizontalOffset, 0);
         }
         else
         {
            cellRect.Offset(-_horizontalOffset, 0);
         }
         return cellRect;
      }

      /// <summary>
      /// Paints the activities displayed in the cells.
      /// </summary>
      /// <param name="g">The graphics used to paint the activities.</param>
      private void PaintActivities(Graphics g)
      {
         using (PaintActivitiesHandler handler = new PaintActivitiesHandler(g, this))
         {
            IterateActivities(handler.IterateActivity);
         }
      }

      /// <summary>
      /// Calls a callback for each visible part of the displayed activities.
      /// </summary>
      /// <param name="callback">The callback; iteration stops when it
      /// returns <c>false</c>.</param>
      /// <returns>The activity for which the callback returned <c>false</c>,
      /// or <c>null</c>.</returns>
      internal IActivity IterateActivities(IterateActivityCallback callback)
      {
         // Each activity is drawn once, from the cell where it starts (clamped), in one segment
         // per week row; the other cells that hold it only bound the vertical cut-off.
         int cellCount = _cells.Length;
         int cellHeaderHeight = CellHeaderHeight;
         int activityHeight = ActivityBarHeight;
         bool rtl = IsRightToLeft();
         for (int cellIndex = 0; cellIndex < cellCount; cellIndex++)
         {
            ArrayList tasks = _cells[cellIndex].tasks;
            int taskCount = tasks.Count;
            if (taskCount == 0)
            {
               continue;
            }
            Rectangle cellRect = GetCellRectangle(cellIndex);
            for (int t = 0; t < taskCount; t++)
            {
               ActivityData ad = (ActivityData) tasks[t];
               IActivity activity = ad.activity;
               DateTimeInterval interval =
                  RoundInterval(activity.TimeInterval, ad.style.BarRounding);
               DateTime start = interval.Start;
               DateTime end = interval.End;
               bool startOverflows = start < FirstVisibleDate;
               bool endOverflows = end.Date > LastVisibleDate;
               int y = cellHeaderHeight + ad.position *
                  (activityHeight + verticalTaskMargin);
               // Tasks are sorted by position, so once a bar falls below the cell bottom all the
               // rest in that cell do too.
               if (y > cellRect.Height)
               {
                  break;
               }
               if (GetCellIndex(start) != cellIndex)
               {
                  continue;
               }
               int col = cellIndex;
               int dateEnd = GetCellIndex(end);
               while (true)
               {
                  // The segment ends at the last column of the week: Saturday/Sunday half-cells in
                  // compact mode (indices 5 and 6) are stacked, so Saturday (5) ends a segment by
                  // itself.
                  int lastOfWeek;
                  if (col % 7 == 6)
                  {
                     lastOfWeek = col;
                  }
                  else if (col % 7 == 5 && CompactWeekEnd)
                  {
                     lastOfWeek = col;
                  }
                  else if (CompactWeekEnd)
                  {
                     lastOfWeek = (col / 7) * 7 + 5;
                  }
                  else
                  {
                     lastOfWeek = (col / 7) * 7 + 6;
                  }

                  int e2 = Math.Min(lastOfWeek, dateEnd);
                  Rectangle r1 = GetCellRectangle(col);
                  Rectangle r2 = GetCellRectangle(e2);
                  bool visible = true;
                  if (CompactWeekEnd)
                  {
                     // In compact mode the weekend cells are half height; a bar that would not fit
                     // in the Saturday half is cut back to Friday, or hidden if the segment is
                     // only Saturday.
                     if (e2 % 7 == 5 && y + activityHeight >= r2.Height)
                     {
                        if (e2 - 1 >= col)
                        {
                           e2--;
                           r2 = GetCellRectangle(e2);
                        }
                        else
                        {
                           visible = false;
                        }
                     }
                     if (col % 7 == 5 && y + activityHeight >= r2.Height)
                     {
                        visible = false;
                     }
                  }
                  if (visible)
                  {
                     // Only the first and last segments get end caps; a side that runs off the
                     // visible range stays open.
                     bool withStart = col == cellIndex && !startOverflows;
                     bool withEnd = dateEnd == e2 && !endOverflows;
                     // Right to left swaps the outer cells and the caps, so the rectangle math
                     // below is the same for both directions.
                     if (rtl)
                     {
                        Rectangle tmp = r1;
                        r1 = r2;
                        r2 = tmp;
                        bool tmpBool = withStart;
                        withStart = withEnd;
                        withEnd = tmpBool;
                     }
                     Rectangle clipRec = new Rectangle(r1.X, r1.Y,
                        r2.Right - r1.Left, r1.Height);
                     Rectangle activityRect = new Rectangle(clipRec.X, clipRec.Y + y,
                                                            clipRec.Width, activityHeight);
                     if (withStart)
                     {
                        DateTime activityStart = (rtl) ? end : start;
                        // The start offset is the fraction of the day already elapsed: a start at
                        // 06:00 in a 100-pixel cell moves the bar 25 pixels in.
                        int delta1 = (int)(r1.Width*
                           activityStart.Subtract(activityStart.Date).Ticks/OneDay);
                        if (rtl)
                        {
                           delta1 = r1.Width - delta1;
                        }
                        activityRect.X += horizontalTaskMargin + delta1;
                        activityRect.Width -= horizontalTaskMargin + delta1;
                     }
                     if (withEnd)
                     {
                        DateTime activityEnd = (rtl) ? start : end;
                        int delta1 = (int)(r2.Width*
                           activityEnd.Date.AddDays(1).Subtract(activityEnd).Ticks/OneDay);
                        if (rtl)
                        {
                           delta1 = r2.Width - delta1;
                        }
                        activityRect.Width -= delta1 + horizontalTaskMargin;
                     }
                     activityRect.Width = Math.Max(1, activityRect.Width);
                     // A false return from the callback stops the walk and gives back the
                     // activity; HitTest uses this to find the bar under the point.
                     if (!callback(ad, clipRec, activityRect, withStart, withEnd))
                     {
                        return activity;
                     }
                  }
                  if (e2 == dateEnd)
                  {
                     break;
                  }
                  col = e2 + 1;
               }
            }
         }
         return null;
      }

      /// <summary>
      /// Gets or sets whether the weekend is displayed in one single column.
      /// </summary>
      /// <remarks>
      /// <para>When it changes, the <see cref="CompactWeekEndChanged"/> event
      /// is fired.</para>
      /// </remarks>
      [DefaultValue(false)]
      [Category("Layout")]
      [Localizable(true)]
      [Description("Indicates whether the weekend is displayed in one single column.")]
      public Boolean CompactWeekEnd
      {
         get
         {
            return GetFlag(FlagCompactWeekEnd);
         }
         set
         {
            if (CompactWeekEnd != value)
            {
               SetFlag(FlagCompactWeekEnd, value);
               // Reassigning the same date renormalizes it to the new first weekday (Monday in
               // compact mode).
               FirstVisibleDate = FirstVisibleDate;
               UpdateScroll();
               InvalidateCellCache();
               Invalidate();
               OnCompactWeekEndChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="CompactWeekEnd"/> property changes.
      /// </summary>
      [Category("Property Changed")]
      [Description("Occurs when the CompactWeekEnd property is changed on the control.")]
      public event EventHandler CompactWeekEndChanged
      {
         add
         {
            Events.AddHandler(EventCompactWeekEndChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventCompactWeekEndChanged, value);
         }
      }

      /// <summary>
      /// Fires the <see cref="CompactWeekEndChanged"/> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      protected virtual void OnCompactWeekEndChanged(EventArgs e)
      {
         FireEvent(EventCompactWeekEndChanged, e);
      }

      /// <summary>
      /// A class used to paint an activity.
      /// </summary>
      internal class PaintActivitiesHandler : IDisposable
      {
         private Graphics _graphics;
         private Font _font;
         private StringFormat _format;
         private CalendarViewBarStyle _oldStyle;
         private Brush _barback;
         private Brush _textBrush;
         private Pen _barBorderPen;
         private bool _useCompatibleTextRendering;

         public PaintActivitiesHandler(Graphics graphics, CalendarView calendar)
         {
            _useCompatibleTextRendering = calendar.UseCompatibleTextRendering;
            _graphics = graphics;
            _font = calendar.Font;
            if (_useCompatibleTextRendering)
            {
               _format = new StringFormat();
               _format.Alignment = StringAlignment.Center;
               _format.LineAlignment = StringAlignment.Center;
            }
         }

         public Boolean IterateActivity(ActivityData ad,
            Rectangle cellRect, Rectangle activityRect,
            Boolean drawingStart, Boolean drawingEnd)
         {
            CalendarViewBarStyle style = ad.style;
            // Brushes and the pen are rebuilt only when the style changes between calls, so a run
            // of activities with the same style shares them.
            if (!ReferenceEquals(_oldStyle, style))
            {
               _oldStyle = style;
               _barback = (style.FillStyle != CalendarBarFillStyle.Solid) ?
                          (Brush)new HatchBrush(style.HatchStyle, style.Color, style.HatchBackColor) :
                          new SolidBrush(style.Color);
               // Replaced brushes and pens are not disposed here; only the last set is freed in
               // Dispose.
               _barBorderPen = new Pen(style.BorderColor);
               _textBrush = new SolidBrush(style.ForeColor);
            }
            Region previousClip = null;
            
            previousClip = _graphics.Clip;
            _graphics.SetClip(cellRect);
            try
            {
               // Fill is one pixel wider so it covers the column that DrawRectangle of the same
               // size outlines.
               activityRect.Width += 1; // Implementation note: In fact a rectangle drawn from (x, y) to (x+w, y+h)
                                        // has actually width w+1 and height h+1
               _graphics.FillRectangle(_barback, activityRect);
               activityRect.Width -= 1;
               if (drawingStart && drawingEnd)
               {
                  _graphics.DrawRectangle(_barBorderPen, activityRect);
               }
               else
               {
                  _graphics.DrawLine(_barBorderPen, activityRect.X, activityRect.Y,activityRect.Right, activityRect.Y);
                  _graphics.DrawLine(_barBorderPen, activityRect.X, activityRect.Bottom,activityRect.Right, activityRect.Bottom);
                  if (drawingStart)
                  {
                     _graphics.DrawLine(_barBorderPen, activityRect.X, activityRect.Y, activityRect.X, activityRect.Bottom);
                  }
                  if (drawingEnd)
                  {
                     _graphics.DrawLine(_barBorderPen, activityRect.Right, activityRect.Y, activityRect.Right, activityRect.Bottom);
                  }
               }
            
               if (_useCompatibleTextRendering)
               {
                  _graphics.DrawString(style.GetText(ad.activity),
                     _font, _textBrush, activityRect, _format);
               }
               else
               {
                  TextRenderer.DrawText(_graphics, style.GetText(ad.activity),
                     _font, activityRect, style.ForeColor,
                     TextFormatFlags.HorizontalCenter |
                     TextFormatFlags.VerticalCenter |
                     TextFormatFlags.PreserveGraphicsClipping |
                     TextFormatFlags.PreserveGraphicsTranslateTransform);
               }
            }
            finally
            {
               _graphics.Clip = previousClip;
            }
            return true;
         }

         public void Dispose()
         {
            Dispose(true);
            GC.SuppressFinalize(this);
         }

         /// <summary>
         /// Disposes all the <see cref="T:System.Drawing.Brush"/> and
         /// the <see cref="T:System.Drawing.Pen"/>.
         /// </summary>
         protected virtual void Dispose(Boolean disposing)
         {
            if (disposing)
            {
               if (_format != null)
               {
                  _format.Dispose();
               }
               if (_barback != null)
               {
                  _barback.Dispose();
               }
               if (_textBrush != null)
               {
                  _textBrush.Dispose();
               }
               if (_barBorderPen != null)
               {
                  _barBorderPen.Dispose();
               }
            }
         }
      }

      /// <summary>
      /// Classes used to find activities.
      /// </summary>
      internal class HitTestActivitiesHandler
      {
         private Point _point;
         private bool _clickAtEnd;
         private bool _rightToLeft;

         public HitTestActivitiesHandler(Point point, CalendarView calendar)
         {
            _point = point;
            _rightToLeft = calendar.IsRightToLeft();
         }

         public bool ClickAtEnd
         {
            get
            {
               return _clickAtEnd;
            }
         }

         public Boolean HitTestActivity(ActivityData ad,
                                        Rectangle cellRect, Rectangle activityRect,
                                        Boolean drawingStart, Boolean drawingEnd)
         {
            // The point must be in both the segment clip and the bar; the end grip is within
            // activityStartDelta pixels of the trailing edge, which is the left edge in right to
            // left.
            if (cellRect.Contains(_point) && activityRect.Contains(_point))
            {
               if (_rightToLeft)
               {
                  _clickAtEnd = drawingEnd &&
                                !(Math.Abs(activityRect.X - _point.X) > activityStartDelta);
               }
               else
               {
                  _clickAtEnd = drawingEnd &&
                                !(Math.Abs(activityRect.Right - _point.X) > activityStartDelta);
               }
               // Returning false stops the iteration at the first bar hit.
               return false;
            }
            return true;
         }
      }

    #endregion
      
    #region low-level grid and cells code
      /// <summary>
      /// The activities displayed in one day cell.
      /// </summary>
      internal sealed class Cell
      {
         public ArrayList tasks = new ArrayList();
      }

      /// <summary>
       /// A data created for each activity displayed.
       /// </summary>
      internal class ActivityData
      {
         public int
            position;

         public IActivity
            activity;

         public CalendarViewBarStyle
            style;

         public Int32 id;

         public ActivityData(IActivity a, CalendarViewBarStyle s, Int32 i)
         {
            activity = a;
            style = s;
            id = i;
         }
      }

      /// <summary>
       /// A comparer for position properties
       /// </summary>
      private class PositionComparer : IComparer
      {
         public PositionComparer()
         {}

         public Int32 Compare(Object x, Object y)
         {
            Int32 xv = ((ActivityData) x).position;
            Int32 yv = ((ActivityData) y).position;
            if (xv == yv)
            {
               return 0;
            }
            return xv < yv ? -1 : 1;
         }
      }

      /// <summary>
      /// A comparer for start time properties.
      /// </summary>
      private class StartTimeComparer : IComparer
      {
         public Int32 Compare(Object x, Object y)
         {
            DateTime sx = ((ActivityData) x).activity.StartTime;
            DateTime sy = ((ActivityData) y).activity.StartTime;
            return sx.CompareTo(sy);
         }
      }

      /// <summary>
      /// Represents one row in the content of a calendar view.
      /// </summary>
      private sealed class Row : IComparer
      {
         private CalendarView
            cal;

         public ArrayList
            tasks = new ArrayList();

         public Row(CalendarView cal)
         {
            this.cal = cal;
         }

         /// <summary>
         /// Keeps tasks sorted by start time and free of overlap; with merge set, the new interval
         /// is joined with any neighbours it overlaps so the row stays a set of disjoint spans.
         /// </summary>
         public void Add(DateTimeInterval act, int insertIndex, Boolean merge)
         {
            if (tasks.Count == 0)
            {
               tasks.Add(act);
               return;
            }
            if (!merge)
            {
               tasks.Insert(insertIndex, act);
               return;
            }
            DateTimeInterval newAct;
            int startIndex, endIndex;

            // Check wether the activity must be merged to extends a other activity
            int index = tasks.BinarySearch(act, this);
            // BinarySearch returns the bitwise complement of the insertion point when there is no
            // exact start match.
            if (index < 0) // Activity not found, do the merge by adding the activity
            {
               index = ~index;
               if (index != 0)
               {
                  DateTimeInterval prev = (DateTimeInterval) tasks[index-1];
                  if (prev.Contains(act))
                  {
                     return;
                  }
                  if (prev.Overlaps(act))
                  {
                     newAct = new DateTimeInterval(prev.Start, act.End);
                     startIndex = index - 1;
                  }
                  else
                  {
                     newAct = act;
                     startIndex = index;
                  }
               }
               else
               {
                  newAct = act;
                  startIndex = 0;
               }
            }
            else // Activity found, so we can only extend a previous one
            {
               DateTimeInterval current = (DateTimeInterval) tasks[index];
               if (current.Contains(act))
               {
                  return;
               }
               if (current.Overlaps(act))
               {
                  newAct = new DateTimeInterval(current.Start, act.End);
                  startIndex = index;
               }
               else
               {
                  newAct = act;
                  startIndex = index + 1;
               }
               index++;
            }
            // Now extends the new activity by adding further activities
            int k = index;
            // Absorbs every following interval that overlaps the growing merged span; these are
            // then replaced by the single merged interval.
            for (; k < tasks.Count; k++)
            {
               DateTimeInterval a = (DateTimeInterval) tasks[k];
               if (!a.Overlaps(newAct))
               {
                  break;
               }
               newAct.Union(a);
            }
            endIndex = k;

            // remove old activities
            tasks.RemoveRange(startIndex, endIndex - startIndex);
            // put merged activity at startIndex
            tasks.Insert(startIndex, newAct);
         }

         /// <summary>
         /// Succeeds only if the interval fits between its sorted neighbours without touching
         /// either; an existing interval with the same start always fails.
         /// </summary>
         public Boolean CanInsert(DateTimeInterval interval, out Int32 insertIndex)
         {
            insertIndex = 0;
            if (tasks.Count == 0)
            {
               return true;
            }
            int index = tasks.BinarySearch(interval, this);
            if (index < 0)
            {
               index = ~index;
               // Intervals may touch end to start: an end equal to the next start still fits.
               if (index == tasks.Count ||
                   interval.End <= ((DateTimeInterval)tasks[index]).Start)
               {
                  if (index == 0 ||
                      interval.Start >= ((DateTimeInterval)tasks[index - 1]).End)
                  {
                     insertIndex = index;
                     return true;
                  }
               }
            }
            return false;
         }

         public Int32 Compare(Object x, Object y)
         {
            DateTimeInterval intervalX = (DateTimeInterval) x;
            DateTime startX = intervalX.Start;
            DateTimeInterval intervalY = (DateTimeInterval) y;
            DateTime startY = intervalY.Start;
            return startX.CompareTo(startY);
         }
      }
      # endregion

      /// <summary>
      /// A comparer class used to layout activities
      /// </summary>
      private class LayoutSorter : IComparer
      {
         private PropertyDescriptor sortProp;
         private CalendarView calendar;
         private bool sortPropset;
         private bool ascending;

         public LayoutSorter(CalendarView cal)
         {
            calendar = cal;
            ascending = cal.AscendingSort;
         }

         /// <summary>
         /// Orders by the SortBy property when it is set, with ties broken by id in ascending
         /// order; without SortBy only the id decides, and the direction follows AscendingSort.
         /// </summary>
         public int Compare(object x, object y)
         {
            ActivityData dx = (ActivityData)x;
            ActivityData dy = (ActivityData)y;
            // The property descriptor is looked up once, from the first activity compared, and
            // reused for all later comparisons.
            if (!sortPropset)
            {
               if (calendar.SortBy.Length != 0)
               {
                  sortProp = TypeDescriptor.GetProperties(dx.activity)[calendar.SortBy];
               }
               sortPropset = true;
            }
            if (sortProp != null)
            {
               Object sx = sortProp.GetValue(dx.activity);
               Object sy = sortProp.GetValue(dy.activity);
               // Mixed or non-comparable values throw, so MergeSort in LayoutActivities fails when
               // SortBy names a property with inconsistent types.
               // A null value sorts before any non-null value.
               if (sx == null || sy == null)
               {
                  int nullCompared = (sx == null ? 0 : 1) - (sy == null ? 0 : 1);
                  if (nullCompared != 0)
                  {
                     return ascending ? nullCompared : -nullCompared;
                  }
                  return dx.id.CompareTo(dy.id);
               }
               if (sx is IComparable && sx.GetType() == sy.GetType())
               {
                  int compared = ((IComparable)sx).CompareTo(sy);
                  if (compared != 0)
                  {
                     return ascending ? compared : -compared;
                  }
                  return dx.id.CompareTo(dy.id);
               }
               else
               {
                  throw new InvalidCastException(
                     "Cannot compare objects of different types !");
               }
            }
            int cmp = dx.id.CompareTo(dy.id);
            return ascending ? cmp : -cmp;
         }
      }

    # region low-level calls for cell drawing and cell iterator code
      /// <summary>
      /// Draws a calendar cell.
      /// </summary>
      /// <param name="g">The graphics used to paint the cell.</param>
      /// <param name="rect">The rectangle of the cell.</param>
      /// <param name="date">The date associated to the cell.</param>
      /// <param name="first">Whether first cell displayed.</param>
      /// <param name="fore">The foreground brush.</param>
      private void DrawCalendarCell(Graphics g, Rectangle rect,
         DateTime date, Boolean first, Brush fore)
      {
         Boolean rtl = IsRightToLeft();
         String str;
         // The first visible cell and the first day of each month show the month name, but only
         // with the default "%d" format; it falls back to the short month when it does not fit.
         if ((first || date.Day == 1) && CellHeaderDateFormat == "%d")
         {
            str = date.ToString("MMMM d");
            if (UseCompatibleTextRendering)
            {
               if (g.MeasureString(str, Font).Width > rect.Width)
               {
                  str = date.ToString("MMM d");
               }
            }
            else if (TextRenderer.MeasureText(g, str, Font).Width > rect.Width)
            {
               str = date.ToString("MMM d");
            }
         }
         else
         {
            str = date.ToString(CellHeaderDateFormat);
         }

         Color c;
         if (Calendar != null && ! Calendar.IsWorkingDay(date))
         {
            c = NonWorkingBackColor;
         }
         else
         {
            // Odd and even months alternate background colors, so the month boundary shows without
            // a header.
            c = (date.Month % 2) == 0 ?
                AlternatingBackColor : BackColor;
         }
         Rectangle rec = rect;
         rec.Height += 1;
         rec.Width += 1;
         Brush b = c.IsSystemColor
                   ? SystemBrushes.FromSystemColor(c)
                   : new SolidBrush(c);
         try
         {
            g.FillRectangle(b, rec);
         }
         finally
         {
            if (!c.IsSystemColor)
            {
               b.Dispose();
            }
         }
         Brush header = new SolidBrush(CellHeaderColor);
         using (header)
         {
            g.FillRectangle(header, rect.X, rect.Y, rect.Width, FontHeight);
         }
         if (UseCompatibleTextRendering)
         {
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Far;
            format.FormatFlags = StringFormatFlags.NoWrap;
            if (rtl)
            {
               format.FormatFlags |=
                  StringFormatFlags.DirectionRightToLeft;
            }
            g.DrawString(str, Font, fore,
               new RectangleF(rect.X, rect.Y, rect.Width, rect.Height), format);
         }
         else
         {
            TextFormatFlags flags = TextFormatFlags.SingleLine;
            if (rtl)
            {
               flags |= TextFormatFlags.RightToLeft;
            }
            else
            {
               flags |= TextFormatFlags.Right;
            }
            TextRenderer.DrawText(g, str, Font, rect, ForeColor, flags);
         }
         if (GetFlag(FlagLayoutValid) && GetFlag(FlagCellCacheValid))
         {
            Cell cell = GetCell(date);
            if (cell.tasks.Count != 0)
            {
               // The last task in the cell has the highest position; if its bar reaches the cell
               // bottom, the overflow marker is drawn in the cell header.
               int position = ((ActivityData) cell.tasks[ cell.tasks.Count - 1 ]).position;
               if ((rect.Height - CellHeaderHeight) <=
                   (position + 1) * ActivityBarHeight + position * verticalTaskMargin)
               {
                  int pos = rect.X;
                  if (rtl)
                  {
                     pos = rect.Right - OverflowImage.Width;
                  }
                  ColorMap colorMap = new ColorMap();
                  // The marker's black pixels are recoloured to ForeColor so it matches the text.
                  colorMap.OldColor = Color.Black;
                  colorMap.NewColor = ForeColor;
                  ImageAttributes attr = new ImageAttributes();
                  attr.SetRemapTable(new ColorMap[] { colorMap });
                  g.DrawImage(OverflowImage,
                     new Rectangle(pos, rect.Y + (FontHeight - 
                        OverflowImage.Height) / 2,
                        OverflowImage.Width,
                        OverflowImage.Height),
                     0, 0, OverflowImage.Width, OverflowImage.Height,
                     GraphicsUnit.Pixel,
                     attr);
               }
            }
         }
      }

      /// <summary>
      /// Returns the height of the text needed to display a header.
      /// </summary>
      /// <returns>The height of the cell header.</returns>
      private int CellHeaderHeight
      {
         get
         {
            return FontHeight + 4;
         }
      }

      /// <summary>
      /// Returns the height of a bar.
      /// </summary>
      /// <returns>The height of the bar representing an activity.</returns>
      private int ActivityBarHeight
      {
         get
         {
            return FontHeight + 2;
         }
      }
    #endregion

    #region code associated to the row height properties

    /// <summary>
    /// Gets or sets the height of a row.
    /// </summary>
    /// <value>An integer indicating the height of a row.</value>
    /// <remarks>
    /// <para>The value must be stricly superior to 0.</para>
    /// <para>You can change the value of this property anytime. When it
    /// changes, the <see cref="RowHeightChanged"/> event is fired.</para>
    /// <para>The design-time default value is a value such as the default font
    /// suits five activity bars. The value is saved only if different from
    /// the default value.</para>
    /// </remarks>
    [Category("Layout")]
    [Localizable(true)]
    [Description("The height of the rows.")]
    public int RowHeight
    {
       get
       {
          return _rowHeight;
       }
       set
       {
          if (value <= 0)
             throw new ArgumentException("value must be positive");
          if (_rowHeight != value)
          {
             bool needLayout;
             // A larger row can show rows that were merged for lack of space, so layout is redone
             // only then; a smaller row only needs new cell clipping.
             if (value > _rowHeight)
             {
                needLayout = true;
             }
             else
             {
                needLayout = false;
             }
             _rowHeight = value;
             if (needLayout)
             {
                if (!GetFlag(FlagLayoutValid) || GetFlag(FlagNonLayoutedRows))
                {
                   InvalidateLayout();
                }
             }
             else
             {
                InvalidateCellCache();
             }
             UpdateVerticalScroll();
             Invalidate();
             OnRowHeightChanged(EventArgs.Empty);
          }
       }
    }

    /// <summary>
    /// Occurs when the <see cref="RowHeight"/> property changes.
    /// </summary>
    [Category("Property Changed")]
    [Description("Occurs when the RowHeight property is changed on the control.")]
    public event EventHandler RowHeightChanged
    {
       add
       {
          Events.AddHandler(EventRowHeightChanged, value);
       }
       remove
       {
          Events.RemoveHandler(EventRowHeightChanged, value);
       }
    }
    
    /// <summary>
    /// Called when the <see cref="RowHeight"/> property has changed.
    /// This method fires the <see cref="RowHeightChanged"/> event for this
    /// view.
    /// </summary>
    /// <param name="e">The event data.</param>
    /// <seealso cref='RowHeightChanged'/>
    protected virtual void OnRowHeightChanged(EventArgs e)
    {
       FireEvent(EventRowHeightChanged, e);
    }

    /// <summary>
    /// Returns the default height of a raw.
    /// </summary>
    /// <value>The height of a row by default.</value>
    private int DefaultRowHeight
    {
       get
       {
          int height = Control.DefaultFont.Height;
          // Room for a cell header plus five bars with their margins at the default font.
          return height + 4 + 5 * (height + 2 + verticalTaskMargin);
       }
    }

    /// <summary>
    /// Restores the value of the <see cref="RowHeight"/> property to its
    /// default value.
    /// </summary>
    private void ResetRowHeight()
    {
       RowHeight = DefaultRowHeight;
    }

    /// <summary>
    /// Returns whether the <see cref="RowHeight"/> property should
    /// be persisted.
    /// </summary>
    /// <returns><c>true</c> if the property should be persisted.</returns>
    private Boolean ShouldSerializeRowHeight()
    {
       return ! (RowHeight == DefaultRowHeight);
    }

    /// <summary>
    /// Returns the width of the last column.
    /// </summary>
    /// <value>The width of last column.</value>
    /// <remarks>
    /// Due to rounding errors, the last column is generally not the same width 
    /// as the other columns.
    /// </remarks>
    private int LastColumnWidth
    {
       get
       {
          if (!AutoFit)
          {
             return ColumnWidth;
          }
          // Example: 710 usable pixels across 7 columns gives width 101 and a last column of 101 +
          // 3 = 104.
          return ColumnWidth + (ClientSize.Width - VScrollBarWidth) %
                 ColumnCount;
       }
    }

    /// <summary>
    /// Gets or sets the width of all the columns.
    /// </summary>
    /// <value>
    /// An integer indicating the width of all the columns.
    /// </value>
    /// <remarks>
    /// <para>If the <c>AutoFit</c> property is <c>true</c>, the width is
    /// computed from the width of the view.</para>
    /// <para>You can change the value of this property anytime. When it
    /// changes, the <c>ColumnWidthChanged</c> event is fired.
    /// <br/>
    /// The design-time default value is <c>100</c>.</para>
    /// </remarks>
    [Localizable(true)]
    [Category("Layout")]
    [DefaultValue(100)]
    [Description("The width of columns.")]
    public int ColumnWidth
    {
       get
       {
          if (AutoFit)
          {
             return Math.Max((ClientSize.Width - VScrollBarWidth) /
                             ColumnCount, 0);
          }
          return _columnWidth;
       }

       set
       {
          if (value <= 0)
             throw new ArgumentException("column width must be positive");
          if (value != _columnWidth)
          {
             _columnWidth = value;
             UpdateScroll();
             Invalidate();
             OnColumnWidthChanged(EventArgs.Empty);
          }
       }
    }

    /// <summary>
    /// Occurs when the <see cref="ColumnWidth"/> property changes.
    /// </summary>
    [Description("Occurs when the ColumnWidth property is changed on the control.")]
    [Category("Property Changed")]
    public event EventHandler ColumnWidthChanged
    {
       add
       {
          Events.AddHandler(EventColumnWidthChanged, value);
       }
       remove
       {
          Events.RemoveHandler(EventColumnWidthChanged, value);
       }
    }
    
    /// <summary>
    /// Called when the <see cref="ColumnWidth"/> property has changed.
    /// This method fires the <see cref="ColumnWidthChanged"/> event for this
    /// view.
    /// </summary>
    /// <param name="e">The event data.</param>
    /// <seealso cref='ColumnWidthChanged'/>
    protected virtual void OnColumnWidthChanged(EventArgs e)
    {
       FireEvent(EventColumnWidthChanged, e);
    }
#endregion
      
    #region code associated to the Calendar properties
    /// <summary>
    /// Gets or sets the work calendar used to display business days/hours versus non-working days/hours.
    /// </summary>
    /// <remarks>
    /// <para>You can change the value of this property anytime; the view
    /// is then redrawn.
    /// <br/>
    /// The design-time default value is <c>null</c>.</para>
    /// </remarks>
    [Description("The calendar defining the working and non-working times to display")]
    [Category("Data")]
    [TypeConverter("ILOG.Views.Gantt.Windows.Forms.Design.CalendarReferenceConverter")]
    [DefaultValue(null)]
    public WorkCalendar Calendar
    {
       get
       {
          return _workCalendar;
       }
       set
       {
          if (!ReferenceEquals(value, _workCalendar))
          {
             if (_workCalendar != null && !_workCalendar.IsPredefinedCalendar)
             {
                _workCalendar.Changed -= OnWorkCalendarChanged;
                _workCalendar.Disposed -= OnWorkCalendarDisposed;
             }
             _workCalendar = value;
             if (_workCalendar != null && !_workCalendar.IsPredefinedCalendar)
             {
                _workCalendar.Changed += OnWorkCalendarChanged;
                _workCalendar.Disposed += OnWorkCalendarDisposed;
             }
             Invalidate();
          }
       }
    }

      private void OnWorkCalendarDisposed(object sender, EventArgs e)
      {
         Calendar = null;
      }

      private void OnWorkCalendarChanged(object sender, EventArgs e)
      {
         Invalidate();
      }
    #endregion
      
    #region code associated to the AscendingSort
    /// <summary>
    /// Gets or sets whether the sorting of activities in a day is done
    /// in ascending or descending order.
    /// </summary>
    /// <value>
    /// A value indicating whether the sort order is ascending or descending.
    /// </value>
    /// <remarks>
    /// <para>You can change the value of this property anytime. The
    /// activities are then laid out again. When the property changes, the
    /// <c>AscendingSortChanged</c> event is fired.
    /// <br/>
    /// The design-time default value is <c>true</c>.</para>
    /// </remarks>
    [Category("Appearance")]
    [DefaultValue(true)]
    [Localizable(true)]
    [Description("Indicates whether the sorting of activities in a day is done in ascending or descending order.")]
    public bool AscendingSort
    {
       get
       {
          return GetFlag(FlagAscendingSort);
       }
       set
       {
          if (value != AscendingSort)
          {
             SetFlag(FlagAscendingSort, value);
             InvalidateLayout();
             OnAscendingSortChanged(EventArgs.Empty);
          }
       }
    }

    /// <summary>
    /// Occurs when the <see cref="AscendingSort"/> property changes.
    /// </summary>
    [Description("Occurs when the AscendingSort property is changed on the control.")]
    [Category("Property Changed")]
    public event EventHandler AscendingSortChanged
    {
       add
       {
          Events.AddHandler(EventAscendingSortChanged, value);
       }
       remove
       {
          Events.RemoveHandler(EventAscendingSortChanged, value);
       }
    }
    
    /// <summary>
    /// Called when the <see cref="AscendingSort"/> property has changed.
    /// This method fires the <see cref="AscendingSortChanged"/> event for this
    /// element.
    /// </summary>
    /// <param name="e">The event data.</param>
    /// <seealso cref='AscendingSortChanged'/>
    protected virtual void OnAscendingSortChanged(EventArgs e)
    {
       FireEvent(EventAscendingSortChanged, e);
    }
    #endregion
      
    #region code associated with the SortBy property
    /// <summary>
    /// Gets or sets the property name used to sort the activities displayed
    /// in this view.
    /// </summary>
    /// <remarks>
    /// <para>You can change the value of this property anytime. The
    /// activities are then laid out again. When it changes, the
    /// <c>SortByChanged</c> event is fired.
    /// <br/>
    /// The design-time default value is <c>""</c>.</para>
    /// </remarks>
    [Localizable(true)]
    [DefaultValue("")]
    [Description("The name of an activity property used to sort the activities displayed in a day.")]
    [Category("Appearance")]
    public string SortBy
    {
       get
       {
          return _sortBy;
       }
       set
       {
          if (value == null)
          {
             value = String.Empty;
          }
          if (value != _sortBy)
          {
             _sortBy = value;
             InvalidateLayout();
             OnSortByChanged(EventArgs.Empty);
          }
       }
    }

    /// <summary>
    /// Occurs when the <see cref="SortBy"/> property changes.
    /// </summary>
    [Category("Property Changed")]
    [Description("Occurs when the SortBy property is changed on the control.")]
    public event EventHandler SortByChanged
    {
       add
       {
          Events.AddHandler(EventSortByChanged, value);
       }
       remove
       {
          Events.RemoveHandler(EventSortByChanged, value);
       }
    }
    
    /// <summary>
    /// Called when the <see cref="SortBy"/> property has changed.
    /// This method fires the <see cref="SortByChanged"/> event for this
    /// view.
    /// </summary>
    /// <param name="e">The event data.</param>
    /// <seealso cref='SortByChanged'/>
    protected virtual void OnSortByChanged(EventArgs e)
    {
       FireEvent(EventSortByChanged, e);
    }
    # endregion

    #region code associated to the Layout of activities
    private void InvalidateActivityList()
    {
       SetFlag(FlagListOfActivitiesValid, false);
       InvalidateLayout();
    }

    private void InvalidateActivityOrder()
    {
       SetFlag(FlagActivitySortValid, false);
       InvalidateLayout();
    }

    private void InvalidateLayout()
    {
       Interlocked.Increment(ref _layoutStamp);
       SetFlag(FlagLayoutValid, false);
       InvalidateCellCache();
       if (_layoutThread != null)
       {
          // Wakes the background layout thread out of its infinite sleep; it has no effect when
          // layout runs synchronously in PaintContent.
          _layoutThread.Interrupt();
       }
    }
    
    private void StartLayout()
    {
       OnLayoutStarted(EventArgs.Empty);
    }
    
    private void EndLayout()
    {
       OnLayoutDone(EventArgs.Empty);
    }
    
    /// <summary>
    /// Occurs when this view starts the layout of activities.
    /// </summary>
    /// <remarks>
    /// <para>This event is fired just before the layout of activities. It can
    /// be used to display some user-interface elements that tells the user
    /// that the layout is in progress.</para>
    /// </remarks>
    /// <seealso cref="LayoutDone"/>
    [Category("Appearance")]
    [Description("Occurs when the CalendarView starts the layout of activities.")]
    public event EventHandler LayoutStarted
    {
       add
       {
          Events.AddHandler(EventLayoutStarted, value);
       }
       remove
       {
          Events.RemoveHandler(EventLayoutStarted, value);
          
       }
    }

    /// <summary>
    /// Occurs when the layout of activities is done in this view.
    /// </summary>
    /// <remarks>
    /// <para>This event is fired when the view have finished the layout of
    /// the activities. It can be used to hide some user-interface elements
    /// that tells the user that the layout is done.</para>
    /// </remarks>
    /// <seealso cref="LayoutStarted"/>
    [Description("Occurs when the CalendarView has finished the layout of activities.")]
    [Category("Appearance")]
    public event EventHandler LayoutDone
    {
       add
       {
          Events.AddHandler(EventLayoutDone, value);
       }
       remove
       {
          Events.RemoveHandler(EventLayoutDone, value);
       }
    }

    /// <summary>
    /// Called when the layout of the activities starts. This method fires the
    /// <see cref="LayoutStarted"/> event.
    /// </summary>
    /// <param name="e">The event data.</param>
    /// <seealso cref='LayoutStarted'/>
    protected virtual void OnLayoutStarted(EventArgs e)
    {
       FireEvent(EventLayoutStarted, e);
    }
    
    /// <summary>
    /// Called when the layout of the activities is done. This method
    /// fires the <see cref="LayoutDone"/> event.
    /// </summary>
    /// <param name="e">The event data.</param>
    /// <seealso cref='LayoutDone'/>
    protected virtual void OnLayoutDone(EventArgs e)
    {
       FireEvent(EventLayoutDone, e);
    }
    
    /// <summary>
    /// Used when there is no layout thread; it runs on the UI thread from PaintContent and HitTest,
    /// so painting always sees a finished layout.
    /// </summary>
    private void SynchroneLayout ()
    {
       StartLayout();
       if (!GetFlag(FlagListOfActivitiesValid))
       {
          ComputeActivitiesList();
       }
       else if (!GetFlag(FlagActivitySortValid))
       {
          SortActivities();
       }
       if (!GetFlag(FlagLayoutValid))
       {
          LayoutActivities();
       }
       EndLayout();
    }
    
    /// <summary>
    /// Background layout loop: it computes, then sleeps forever until InvalidateLayout interrupts
    /// it, and it exits only on abort in Dispose.
    /// </summary>
    private void LayoutCallback ()
    {
       while (true)
       {
          try
          {
             if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(StartLayout));
             if (!GetFlag(FlagListOfActivitiesValid))
             {
                ComputeActivitiesList();
             }
             else if (!GetFlag(FlagActivitySortValid))
             {
                SortActivities();
             }
             // When the model enumeration failed (InvalidOperationException), the list stays
             // invalid and the loop retries at once instead of sleeping.
             if (GetFlag(FlagListOfActivitiesValid))
             {
                if (!GetFlag(FlagLayoutValid))
                {
                   LayoutActivities();
                }
                if (IsHandleCreated)
                   BeginInvoke(new MethodInvoker(Invalidate));
                if (IsHandleCreated)
                   BeginInvoke(new MethodInvoker(EndLayout));
                // The wake-up comes from Thread.Interrupt in InvalidateLayout;
                // ThreadInterruptedException is swallowed so the loop runs again.
                Thread.Sleep(Timeout.Infinite);
             }
          }
          catch (ThreadInterruptedException)
          {}
          catch (ThreadAbortException)
          {
             break;
          }
       }
    }
    # endregion

    #region code assiatedto the display activities in calendar view
      
    /// <summary>
    /// Gets or sets the resource to display information about in
    /// this view.
    /// </summary>
    /// <value>
    /// The resource for which to display activities on the calendar view.
    /// </value>
    /// <remarks>
    /// <para>You can set this property for the calendar view to display the
    /// activities for a particular resource. The calendar view will
    /// display the activities that reserve the resource.</para>
    /// <para>You can change the value of this property anytime.
    /// When it changes, the
    /// <see cref="ResourceChanged"/> event is fired.
    /// </para>
     /// <para>The design-time default value is <c>null</c>.
    ///   </para>
    /// </remarks>
    [DefaultValue(null)]
    [Description("A resource for which activities will be displayed.")]
    [Category("Data")]
    public IResource Resource
    {
       get
       {
          return _resource;
       }
       set
       {
          if (!ReferenceEquals(_resource, value))
          {
             _resource = value;
             InvalidateActivityList();
             OnResourceChanged(EventArgs.Empty);
          }
       }
    }

    /// <summary>
    /// Occurs when the <see cref="Resource"/> property changes.
    /// </summary>
    [Description("Occurs when the Resource property is changed on the control.")]
    [Category("Property Changed")]
    public event EventHandler ResourceChanged
    {
       add
       {
          Events.AddHandler(EventResourceChanged, value);
       }
       remove
       {
          Events.RemoveHandler(EventResourceChanged, value);
       }
    }
      
    /// <summary>
    /// Called when the <see cref="Resource"/> property has changed.
    /// This method fires the <see cref="ResourceChanged"/> event for this
    /// view.
    /// </summary>
    /// <param name="e">Arguments for the event.</param>
    /// <seealso cref="ResourceChanged"/>
    protected virtual void OnResourceChanged(EventArgs e)
    {
       FireEvent(EventResourceChanged, e);
    }

      
      /// <summary>
      /// Computes the activities list.
      /// </summary>
      private void ComputeActivitiesList ()
      {
         // The list is cleared first so a failure during enumeration leaves no half-built list
         // behind; the catch clears it again and marks it invalid.
         _displayedActivities = null;
         _tasksHash.Clear();
         try
         {
            ArrayList act = new ArrayList();
            if (GanttModel != null)
            {
               int id = 0;
               foreach (IActivity a in GanttModel.Activities)
               {
                  // Sleep(0) yields the CPU so a long walk of the model on the layout thread does
                  // not starve the UI thread.
                  Thread.Sleep(0);
                  id = ComputeActivitiesList(a, id, act);
               }
            }
            _displayedActivities =
               (ActivityData[])act.ToArray(typeof(ActivityData));
            SortActivities();
            SetFlag(FlagListOfActivitiesValid, true);
         }
         catch (InvalidOperationException)
         {
            _displayedActivities = null;
            _tasksHash.Clear();
            SetFlag(FlagListOfActivitiesValid, false);
         }
      }
      
      /// <summary>
      /// Walks the activity tree depth-first; ids follow that order and later break ties in
      /// LayoutSorter. Activities without a matching bar style are skipped but their children are
      /// still visited.
      /// </summary>
      private int ComputeActivitiesList(IActivity activity, int id, ArrayList tasks)
      {
         if (ShouldDisplay(activity))
         {
            CalendarViewBarStyle style = GetStyle(activity);
            if (style != null) // Ignore un-defined styles
            {
               ActivityData data = new ActivityData(activity, style, id++);
               tasks.Add(data);
               _tasksHash[activity] = data;
            }
         }
         foreach (IActivity act in activity.ChildActivities)
         {
            Thread.Sleep(0);
            id = ComputeActivitiesList(act, id, tasks);
         }
         return id;
      }

      /// <summary>
      /// Sorts the list of activities.
      /// </summary>
      private void SortActivities()
      {
         MergeSort.Sort(_displayedActivities, new StartTimeComparer());
         SetFlag(FlagActivitySortValid, true);
      }
      
      /// <summary>
      /// Checks if an activity should be displayed or not.
      /// </summary>
      /// <param name="activity">The activity used to check in the view.</param>
      /// <returns>Whether the activity should be displayed.</returns>
      private Boolean ShouldDisplay(IActivity activity)
      {
         IResource resource = Resource;
         if (resource == null)
         {
            return true;
         }

         foreach (IReservation reservation in activity.Reservations)
         {
            if ((reservation.Resource == resource))
            {
               return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Computes the maximum lines, accroding to the height of the current font
      /// </summary>
      private int ComputeMaxLines()
      {
         // The row count is capped by how many bars fit in a row plus two, and it is never below
         // 10; activities beyond it are merged into the last row and marked as non-laid-out.
         int max = RowHeight / (ActivityBarHeight + verticalTaskMargin);
         max += 2;
         return Math.Max(max, 10);
      }
#endregion
      
    #region code associated to the CompactLayout properties
    /// <summary>
    /// Gets or sets whether this view attempts to display more activities.
    /// </summary>
    /// <remarks>
    /// <para>When this property is <c>true</c>, each activity is placed in
    /// the first row where it fits, so that more activities are visible.</para>
    /// <para>You can change the value of this property anytime.
    /// When it changes, the
    /// <see cref="CompactLayoutChanged"/> event is fired.
    /// <br/>
    /// The design-time default value is <c>false</c>.</para>
    /// </remarks>
    [DefaultValue(false)]
    [Category("Appearance")]
    [Localizable(true)]
    [Description("Indicates if the layout of activities attempt to compact the activities so that more activities are visible.")]
    public bool CompactLayout
    {
       get
       {
          return GetFlag(FlagCompactLayout);
       }
       set
       {
          if (CompactLayout != value)
          {
             SetFlag(FlagCompactLayout, value);
             InvalidateLayout();
             OnCompactLayoutChanged(EventArgs.Empty);
          }
       }
    }

    /// <summary>
    /// Occurs when the <see cref="CompactLayout"/> property changes.
    /// </summary>
    [Category("Property Changed")]
    [Description("Occurs when the CompactLayout property is changed on the control.")]
    public event EventHandler CompactLayoutChanged
    {
       add
       {
          Events.AddHandler(EventCompactLayoutChanged, value);
       }
       remove
       {
          Events.RemoveHandler(EventCompactLayoutChanged, value);
       }
    }
      
    /// <summary>
    /// Called when the <see cref="CompactLayout"/> property changes.
    /// <see cref="OnCompactLayoutChanged"/> fires the
    /// <see cref="CompactLayoutChanged"/> event.
    /// </summary>
    /// <param name="e">The event data.</param>
    /// <seealso cref='CompactLayoutChanged'/>
    protected virtual void OnCompactLayoutChanged(EventArgs e)
    {
       FireEvent(EventCompactLayoutChanged, e);
    }
    #endregion
      
    #region code associated to the actual layout
    /// <summary>
     /// Rounds an interval, if rounding property is set to true.
     /// </summary>
     /// <param name="i">The interval to round.</param>
     /// <param name="rounding">Whether rounding is needed.</param>
     /// <returns>The rounded interval.</returns>
    private static DateTimeInterval RoundInterval(DateTimeInterval i, bool rounding)
    {
       // A zero-length interval (a milestone) is widened to the whole day, so it always occupies
       // one cell.
       DateTime start = i.Start;
       DateTime end = i.End;
       if (start == end)
       {
          start = start.Date;
          end = start.AddTicks(OneDay - 1);
          return new DateTimeInterval(start, end);
       }
       if (rounding)
       {
          // An end exactly at midnight belongs to the previous day; one tick is taken off so a
          // task ending at 00:00 Tuesday does not spill into Tuesday's cell.
          if (end.Date == end)
          {
             end = new DateTime(end.Ticks - 1);
          }
          // With rounding, the bar covers whole days: 10:00 Mon to 15:00 Wed becomes 00:00 Mon to
          // 23:59:59.9999999 Wed.
          return new DateTimeInterval(start.Date, end.Date.AddTicks(OneDay - 1));
       }
       if (end.Date == end)
       {
          end = new DateTime(end.Ticks - 1);
          return new DateTimeInterval(start, end);
       }
       return i;
   }

      /// <summary>
      /// Computes where to draw each activity inside this view.
      /// </summary>
      private void LayoutActivities()
      {
         int stamp = Thread.VolatileRead(ref _layoutStamp);
         SetFlag(FlagNonLayoutedRows, false);
         if (_displayedActivities != null && _displayedActivities.Length != 0)
         {
             int maxLines = ComputeMaxLines();

             // The layout sorts a copy so _displayedActivities keeps its start-time order, which
             // RecomputeCellCache relies on to stop early.
             ActivityData[] acts = new ActivityData[_displayedActivities.Length];
             _displayedActivities.CopyTo(acts, 0);
             MergeSort.Sort(acts, new LayoutSorter(this));

             int count = acts.Length;
             Row[] rows = new Row[maxLines];
             int rowCount = 0;
             // for all activities to display
             for (int i = 0; i < count; i++)
             {
                Thread.Sleep(0);
                ActivityData d = acts[i];
                IActivity a = d.activity;
                DateTimeInterval act = a.TimeInterval;
                act = RoundInterval(act, d.style.BarRounding);
                int compactIndex = -1;
                int rowIndex;
                Row row;
                // Compact layout puts each activity in the first row with a free gap; otherwise it
                // goes just below the lowest row it collides with, so later activities never rise
                // above earlier ones.
                if (CompactLayout)
                {
                   rowIndex = rowCount; // not found
                   // For all rows where the activity can be put
                   for (int k = 0; k < rowCount; k++)
                   {
                      Thread.Sleep(0);
                      row = rows[k];
                      if (row.CanInsert(act, out compactIndex))
                      {
                         rowIndex = k;
                         break;
                      }
                   }
                }
                else
                {
                   rowIndex = 0;
                   // For all rows where the activity can be put
                   int lastOffset = -1;
                   // Scanning from the bottom up, the first row that cannot take the interval
                   // decides the row (k + 1); lastOffset is the insert index found in that row on
                   // the previous step.
                   for (int k = rowCount - 1; k >= 0; k--)
                   {
                      Thread.Sleep(0);
                      row = rows[k];
                      if (!row.CanInsert(act, out compactIndex))
                      {
                         rowIndex = k + 1;
                         compactIndex = lastOffset;
                         break;
                      }
                      lastOffset = compactIndex;
                   }
                }
                bool merge = false;
                Row owner;
                if (rowIndex == rowCount) // activity cannot be positioned
                {
                   // need to add a new row
                   if (rowCount == maxLines)
                   {
                      // not possible, must abandon
                      merge = true;
                      SetFlag(FlagNonLayoutedRows, true);
                      owner = rows[rowCount - 1];
                   }
                   else
                   {
                      compactIndex = 0;
                      owner = new Row(this);
                      rows[rowCount] = owner;
                      rowCount++;
                   }
                }
                else
                {
                   owner = rows[rowIndex];
                }
                owner.Add(act, compactIndex, merge);
                d.position = rowIndex;
             }
         }
         SetFlag(FlagLayoutValid, true);
         // A layout invalidated while it was running stays invalid so it is redone.
         if (stamp != Thread.VolatileRead(ref _layoutStamp))
         {
            SetFlag(FlagLayoutValid, false);
         }
      }
      #endregion

   #region code associated to the hit tesing and the reaction to mouse and keyboard events
   # region C# event managment and common graphics
      internal void OnImageClick(Point pt)
      {
         if (_hScrollBar != null && GetFlag(FlagHScrollBarVisible) &&
             _hScrollBar.Bounds.Contains(pt))
         {
            using (var sbw = new ScrollBarWrapper(_hScrollBar))
            {
               pt.Offset(-_hScrollBar.Left, -_hScrollBar.Top);
               sbw.OnClick(pt);
            }
         }
         else if (_vScrollBar != null && _vScrollBar.Bounds.Contains(pt))
         {
            using (ScrollBarWrapper sbw = new ScrollBarWrapper(_vScrollBar))
            {
               pt.Offset(-_vScrollBar.Left, -_vScrollBar.Top);
               ScrollEventType type = sbw.HitTest(pt);
               DoVerticalScroll(type);
            }
         }
      }
      
   #region utility functions (to and from activities)
      /// <summary>
      /// Transforms a position on the screen to a date.
      /// </summary>
      /// <param name="p">Position in the control.</param>
      /// <returns>The date corresponding to the click.</returns>
      private DateTime GetDate(Point p)
      {
         Boolean valid;
         int row;
         return GetDate(p, out valid, out row);
      }

      /// <summary>
       /// Transforms a position on the screen to a date.
       /// </summary>
       /// <param name="p">Position in the control.</param>
       /// <param name="valid">Whether the position is in the active area.</param>
       /// <param name="row">The row associated to the position.</param>
       /// <returns>The date corresponding to the click.</returns>
      private DateTime GetDate(Point p, out bool valid, out int row)
      {
         valid = true;
         row = -1;
         DateTime returnValue = FirstVisibleDate;
         int cellCount = RowCount * 7;
         for ( int index = 0; index < cellCount; index++ )
         {
            Rectangle cellRect = GetCellRectangle( index );
            if ( cellRect.Contains( p ) )
            {
               long ticks = 0;
               if (IsRightToLeft())
               {
                  // The time of day follows the horizontal position in the cell: halfway across a
                  // cell gives 12:00.
                  ticks = (long)((double)(-p.X + cellRect.Right) / cellRect.Width * OneDay);
               }
               else
               {
                  ticks = (long)((double)(p.X - cellRect.X) / cellRect.Width * OneDay);
               }
               returnValue = FirstVisibleDate.AddDays(index).AddTicks(ticks);
               // The bar row under the point, counted below the cell header; -1 when the point is
               // in the header.
               int tmp = p.Y - cellRect.Y - CellHeaderHeight;
               if (tmp >= 0)
               {
                  row = tmp / (ActivityBarHeight + verticalTaskMargin);
               }
               return returnValue;
            }
         }
         valid = false;
         return returnValue;
      }

      /// <summary>
      /// Hit tests the calendar view, at the specified point.
      /// </summary>
      /// <param name="point">The point at which to perform the hit test.</param>
      /// <returns>
      /// The <see cref="HitTestInfo"/> instance containing the result of the
      /// hit test.
      /// </returns>
      public HitTestInfo HitTest(Point point)
      {
         if (IsSynchroneLayout())
         {
            SynchroneLayout();
         }
         HitTestInfo hti = new HitTestInfo();
         hti.type = HitTestType.None;
         if (!ClientRectangle.Contains(point))
         {
            return hti;
         }
         // In the header band a point within 2 pixels of any column boundary, including both outer
         // edges, counts as a column resize grip.
         if (point.Y < ColumnHeaderHeight)
         {
            hti.type = HitTestType.ColumnHeader;
            point.X += _horizontalOffset;
            if (point.X < (ColumnCount - 1) * ColumnWidth)
            {
               hti.column = point.X / ColumnWidth;
            }
            else
            {
               hti.column = ColumnCount - 1;
            }
            int x = 0;
            for (int i = 0; i <= ColumnCount; i++)
            {
               if (Math.Abs(point.X - x) <= 2)
               {
                  hti.type = HitTestType.ColumnResize;
                  return hti;
               }
               x += (i == ColumnCount - 1) ? LastColumnWidth : ColumnWidth;
            }
            return hti;
         }
         
         Rectangle r = GetDrawingRect();
         if (!r.Contains(point))
         {
            return hti;
         }

         if (GetFlag(FlagLayoutValid))
         {
            ValidateCellCache();
            HitTestActivitiesHandler htah = new HitTestActivitiesHandler(point, this);
            IActivity activity = IterateActivities(htah.HitTestActivity);
            if (activity != null)
            {
               hti.type = HitTestType.Activity;
               hti.activity = activity;
               hti.date = GetDate(point);
               hti.clickAtEnd = htah.ClickAtEnd;
               return hti;
            }
         }
         int rowCount = RowCount * 7;
         for (int index = 0; index < rowCount; index++)
         {
            Rectangle cellRect = GetCellRectangle(index);
            if (cellRect.Contains(point))
            {
               hti.type = HitTestType.Day;
               hti.date = FirstVisibleDate.AddDays(index);
               hti.column = index % 7;
               hti.column = (CompactWeekEnd &&
                             hti.column == 6) ?
                            5 : hti.column;
               int row = index / 7;
               // A point within 2 pixels of a week boundary is a row resize grip; the inner edges
               // of the stacked compact weekend halves are left out.
               if ((row != 0 &&
                    ((!CompactWeekEnd || index % 7 != 6) && point.Y - cellRect.Y <= 2))
                   || ((!CompactWeekEnd || index % 7 != 5) &&
                    cellRect.Bottom - point.Y <= 2))
               {
                  hti.type = HitTestType.RowResize;
               }
               else if ((hti.column != 0 && point.X - cellRect.X <= 2) ||
                        cellRect.Right - point.X <= 2)
               {
                  hti.type = HitTestType.ColumnResize;
               }
               else if (point.Y < cellRect.Y + CellHeaderHeight)
               {
                  hti.type = HitTestType.DayHeader;
               }
               return hti;
            }
         }
         return hti;
      }

      /// <summary>
      /// Describes the context of a hit test.
      /// </summary>
      public struct HitTestInfo
      {
         /// <summary>
         /// The column.
         /// </summary>
         internal int column;

         /// <summary>
         /// The hit test type
         /// </summary>
         internal HitTestType type;

         /// <summary>
         /// The <See cref="IActivity"/>
         /// </summary>
         internal IActivity activity;

         /// <summary>
         /// The date.
         /// </summary>
         internal DateTime date;

         /// <summary>
         /// Indicates the part of an activity in which we clicked.
         /// </summary>
         internal bool clickAtEnd;
         
         /// <summary>
         /// Gets the date corresponding to the hit test position.
         /// </summary>
         public DateTime Date
         {
            get
            {
               return date;
            }
         }

         /// <summary>
         /// Gets the type of hit test result.
         /// </summary>
         public HitTestType Type
         {
            get
            {
               return type;
            }
         }

         /// <summary>
         /// Gets the <see cref="IActivity"/>.
         /// </summary>
         public IActivity Activity
         {
            get
            {
               return activity;
            }
         }

         public override string ToString()
         {
            if (type == HitTestType.None)
            {
               return type.ToString();
            }
            return "type: " + type + " date:" + date + " column:" + column;
         }
      }

      /// <summary>
      /// Describes the type of a hit test.
      /// </summary>
      public enum HitTestType
      {
         /// <summary>
         /// The target of the hit test is a column header.
         /// </summary>
         ColumnHeader,

         /// <summary>
         /// The target of the hit test is a column resize bar.
         /// </summary>
         ColumnResize,

         /// <summary>
         /// The target of the hit test is a row resize bar.
         /// </summary>
         RowResize,

         /// <summary>
         /// The target of the hit test is a day.
         /// </summary>
         Day,

         /// <summary>
         /// The target of the hit test is an activity.
         /// </summary>
         Activity,

        /// <summary>
        /// The target of the hit test is a day header.
        /// </summary>
        DayHeader,

        /// <summary>
         /// The target of the hit test is nothing.
         /// </summary>
         None
      }
   # endregion

   # region timer based code
      internal delegate bool IterateActivityCallback(ActivityData ad,
         Rectangle cellRect, Rectangle activityRect, bool drawingStart,
         bool drawingEnd);

      private class ScrollUpDownTimer : System.Windows.Forms.Timer
      {
         private CalendarView v;
         internal bool up;

         public ScrollUpDownTimer(CalendarView v)
         {
            this.v = v;
         }
         protected override void OnTick(EventArgs e)
         {
            // One tick scrolls one week while the mouse is above the cells or below the control.
            v.FirstVisibleDate = v.FirstVisibleDate.AddDays(up ? -7 : +7);
         }
      }
      
      private class ScrollRightLeftTimer : System.Windows.Forms.Timer
      {
         private CalendarView v;
         internal bool right;

         public ScrollRightLeftTimer(CalendarView v)
         {
            this.v = v;
         }
         protected override void OnTick(EventArgs e)
         {
            if (right)
            {
               // One tick moves one column; UpdateHorizontalScroll clamps the offset to the range.
               v._horizontalOffset += v.ColumnWidth;
            }
            else
            {
               v._horizontalOffset -= v.ColumnWidth;
            }
            v.UpdateHorizontalScroll();
         }
      }
   # endregion

   # region code associated to the timer code
      private void StartVerticalAutoScroll(bool up)
      {
         if (_autoVScrollTimer == null)
         {
            _autoVScrollTimer = new ScrollUpDownTimer(this);
            _autoVScrollTimer.up = up;
            _autoVScrollTimer.Interval = 250;
            _autoVScrollTimer.Start();
         }
         else
         {
            _autoVScrollTimer.up = up;
         }
      }
      
      private void StopVerticalAutoScroll()
      {
         if (_autoVScrollTimer != null)
         {
            _autoVScrollTimer.Stop();
            _autoVScrollTimer.Dispose();
            _autoVScrollTimer = null;
         }
      }
      
      private void StartHorizontalAutoScroll(bool right)
      {
         if (_autoHScrollTimer == null)
         {
            _autoHScrollTimer = new ScrollRightLeftTimer(this);
            _autoHScrollTimer.right = right;
            _autoHScrollTimer.Interval = 250;
            _autoHScrollTimer.Start();
         }
         else
         {
            _autoHScrollTimer.right = right;
         }
      }

      private void StopHorizontalAutoScroll()
      {
         if (_autoHScrollTimer != null)
         {
            _autoHScrollTimer.Stop();
            _autoHScrollTimer.Dispose();
            _autoHScrollTimer = null;
         }
      }
      # endregion

   #region code associated to the snapping of times
      /// <summary>
      /// Gets or sets the time unit used for snapping date and time values.
      /// </summary>
      [Category("Behavior")]
      [Description("The time unit used for snapping date and time values.")]
      [DefaultValue(TimeUnit.Hour)]
      public TimeUnit SnapUnit
      {
         get
         {
            return _snapUnit;
         }
         set
         {
            _snapUnit = value;
            _snapController = new DefaultTimeIterator(_snapUnit, 1);
         }
      }

      /// <summary>
      /// Gets or sets the time iterator used to snap date and time values.
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [Browsable(false)]
      public ITimeIterator SnapController
      {
         get
         {
            return _snapController;
         }
         set
         {
            _snapController = value;
         }
      }

      /// <summary>
      /// Snaps a time to the nearest time given by the snap controller.
      /// </summary>
      /// <param name="time">The time to snap.</param>
      /// <returns>The snapped time.</returns>
      protected virtual DateTime SnapTime(DateTime time)
      {
         if (_snapController != null)
         {
            DateTime previous = _snapController.GetPreviousTime(time);
            DateTime next = _snapController.GetNextTime(time);
            TimeSpan toPrevious = time - previous;
            TimeSpan toNext = next - time;
            // Snaps to the nearer boundary; a tie goes to the next one.
            time = toPrevious < toNext ? previous : next;
         }
         return time;
      }
   #endregion

   #region code associated to the CanEditActivities properties
      /// <summary>
      /// Gets or sets whether the user can edit the activity using
      /// graphical user interface.
      /// </summary>
      /// <value>
      /// A value indicating whether the user can edit the activities.
      /// </value>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the <see cref="CanEditActivitiesChanged"/> event is fired.
      /// The default value is <c>true</c>.</para>
      /// </remarks>
      [DefaultValue(true)]
      [Category("Behavior")]
      [Description("Indicates whether the user can modify the start time, end time of the displayed activities with the mouse pointer.")]
      public Boolean CanEditActivities
      {
         get
         {
            return GetFlag(FlagCanEditActivities);
         }
         set
         {
            if (value != CanEditActivities)
            {
               SetFlag(FlagCanEditActivities, value);
               OnCanEditActivitiesChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="CanEditActivities"/> property changes.
      /// </summary>
      [Category("Property Changed")]
      [Description("Occurs when the CanEditActivities property is changed on the control.")]
      public event EventHandler CanEditActivitiesChanged
      {
         add
         {
            Events.AddHandler(EventCanEditActivitiesChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventCanEditActivitiesChanged, value);
         }
      }
      
      /// <summary>
      /// Called when the <see cref="CanEditActivities"/> property has changed.
      /// This method fires the <see cref="CanEditActivitiesChanged"/> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      protected virtual void OnCanEditActivitiesChanged(EventArgs e)
      {
         FireEvent(EventCanEditActivitiesChanged, e);
      }

      /// <summary>
      /// Occurs before an activity is moved/resized with the mouse pointer.
      /// </summary>
      /// <remarks>
      /// <para>You can use this event to cancel the operation, or change
      /// the new start time and end time of the activities.</para>
      /// </remarks>
      [Category("Behavior")]
      [Description("Event fired before the time interval of an activity is changed using the mouse pointer.")]
      public event BeforeEditActivityEventHandler BeforeEditActivity
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add
         {
            beforeEditActivity += value;
         }
         [MethodImpl(MethodImplOptions.Synchronized)]
         remove
         {
            beforeEditActivity -= value;
         }
      }
      
      /// <summary>
      /// Called when the <c>BeforeEditActivity</c> event fires.
      /// </summary>
      /// <param name="e">Arguments for the event.</param>
      /// <seealso cref='BeforeEditActivity'/>
      protected virtual void OnBeforeEditActivity(BeforeEditActivityEventArgs e)
      {
         if (beforeEditActivity != null)
         {
            beforeEditActivity(this, e);
         }
      }

      /// <summary>
      /// Computes the interaction time interval, according to a the kind of
      /// interaction and parameters.
      /// </summary>
      /// <param name="action">The interactive editing operation.</param>
      /// <returns>The new interval calculated.</returns>
      private DateTimeInterval
         GetEditionInterval(ActivityBarStyle.EditAction action)
      {
         // When resizing the end, dragging before the pivot (the original start) gives a
         // zero-length interval at the pivot instead of a negative one.
         if (action != ActivityBarStyle.EditAction.FromEditHandle)
         {
            if (_interactionInterval.Start < _pivotDate)
            {
               return new DateTimeInterval(_pivotDate, TimeSpan.Zero);
            }
            DateTime end = _interactionInterval.End;
            // With rounded bars the drag moves in whole days; the activity's own time of day is
            // put back before snapping.
            if (_interactionActivityRounded)
            {
               DateTime astEnd = _interactionActivity.EndTime;
               end = end.Date.AddTicks(astEnd.Ticks - astEnd.Date.Ticks);
            }
            end = SnapTime(end);
            return new DateTimeInterval(_interactionActivity.StartTime, end);
         }
         DateTime start = _interactionInterval.Start;
         if (_interactionActivityRounded)
         {
            DateTime astStart = _interactionActivity.StartTime;
            start = start.Date.AddTicks(astStart.Ticks - astStart.Date.Ticks);
         }
         start = SnapTime(start);
         // Moving keeps the duration; only the start follows the mouse.
         return new DateTimeInterval(start, _interactionActivity.Duration);
      }
      
      private void OnActivityMouseDown(MouseEventArgs e, HitTestInfo hti)
      {
         if (e.Button != MouseButtons.Left || e.Clicks != 1)
         {
            return;
         }
         if (!CanEditActivities)
         {
            return;
         }
         _mouseDownPos = new Point(e.X, e.Y);
         if (hti.clickAtEnd)
         {
            SetFlag(FlagChangingEndTime, true);
            SetTemporaryCursor(ResizeCursor);
         }
         else
         {
            SetTemporaryCursor(MoveCursor);
         }
         _interactionActivity = hti.Activity;
         // The hit activity came from the cell cache built from _tasksHash, so it has an entry
         // here.
         CalendarViewBarStyle style = ((ActivityData) _tasksHash[_interactionActivity]).style;
         _interactionRow = _interactionInitialRow =
            ((ActivityData) _tasksHash[_interactionActivity]).position;
         _interactionInterval = RoundInterval(_interactionActivity.TimeInterval, style.BarRounding);
         _interactionActivityRounded = style.BarRounding;
         _pivotDate = _interactionInterval.Start;
         _lastMoveDate = hti.Date;
         
         SetFlag(FlagEditingActivity, true);
         Invalidate();

         if (ShowEditingToolTips)
         {
            Point toolTipPoint = _mouseDownPos;
            Rectangle cellRect = GetCellRectangle(GetCellIndex(hti.Date));
            toolTipPoint.Y = cellRect.Y + CellHeaderHeight + _interactionRow *
                             (ActivityBarHeight + verticalTaskMargin) - verticalTaskMargin;
            toolTipPoint.X -= 5;
            EditingToolTip.ShowToolTip(this, _interactionActivity,
                                       toolTipPoint,
                                       GetFlag(FlagChangingEndTime) ?
                                       ActivityBarStyle.EditAction.ToProperty :
                                       ActivityBarStyle.EditAction.FromEditHandle,
                                       _interactionActivity.TimeInterval);
         }
      }

      private void MovingActivityMouseMove(MouseEventArgs e)
      {
         Point mouse = new Point(e.X, e.Y);
         if (mouse.Y < ColumnHeaderHeight || mouse.Y > ClientRectangle.Height)
         {
            StartVerticalAutoScroll(mouse.Y < ColumnHeaderHeight);
         }
         else
         {
            StopVerticalAutoScroll();
         }
         if (mouse.X < 0 || mouse.X > ClientRectangle.Width - VScrollBarWidth)
         {
            StartHorizontalAutoScroll(IsRightToLeft() ? mouse.X < 0 : mouse.X > ClientRectangle.Width -
               VScrollBarWidth);
         }
         else
         {
            StopHorizontalAutoScroll();
         }

         bool valid;
         int activityRow;
         DateTime date = GetDate(mouse, out valid, out activityRow);
         ActivityBarStyle.EditAction action = GetFlag(FlagChangingEndTime) ?
                                              ActivityBarStyle.EditAction.ToProperty :
                                              ActivityBarStyle.EditAction.FromEditHandle;
         if (valid)
         {
            SetTemporaryCursor(action == ActivityBarStyle.EditAction.ToProperty
                               ? ResizeCursor : MoveCursor);
            if (activityRow != -1 && !GetFlag(FlagChangingEndTime))
            {
               _interactionRow = activityRow;
            }
            else
            {
               _interactionRow = _interactionInitialRow;
            }
            if (action == ActivityBarStyle.EditAction.ToProperty)
            {
               // The end moves by the mouse distance since the last event; once it crosses the
               // pivot, the interval is flipped so start stays before end.
               DateTime tmp = _interactionInterval.End.AddTicks(date.Ticks - _lastMoveDate.Ticks);
               if (tmp <= _pivotDate)
               {
                  _interactionInterval.SetInterval(tmp, _pivotDate);
                  _lastMoveDate = _pivotDate;
               }
               else
               {
                  _interactionInterval.SetInterval(_pivotDate, tmp);
                  _lastMoveDate = date;
               }
            }
            else
            {
               // The start moves by the mouse travel since the last move, so the grab offset
               // within the bar is kept.
               _interactionInterval.Start =
                  _interactionInterval.Start.
                     AddTicks(date.Ticks - _lastMoveDate.Ticks);
               _lastMoveDate = date;
            }
            EditingToolTip.Update(this, action, GetEditionInterval(action));
            Invalidate();
         }
         else
         {
            SetTemporaryCursor(Cursors.No);
         }
      }

      private void MovingActivityMouseUp(MouseEventArgs e)
      {
         if (GetFlag(FlagEditingActivity))
         {
            StopVerticalAutoScroll();
            StopHorizontalAutoScroll();
            EditingToolTip.HideToolTip(this);
            RestoreCursor();
            SetFlag(FlagEditingActivity, false);
            Invalidate();
            Update();

            // The activity may have been removed from the model during the drag; then the edit is
            // dropped.
            if (_interactionActivity.IsInModel)
            {
               ActivityBarStyle.EditAction action = GetFlag(FlagChangingEndTime) ?
                                                    ActivityBarStyle.EditAction.ToProperty :
                                                    ActivityBarStyle.EditAction.FromEditHandle;

               BeforeEditActivityEventArgs args = new BeforeEditActivityEventArgs
                                                     (_interactionActivity,
                                                      GetEditionInterval(action), GetEditionInterval(action),
                                                      null, action);
               OnBeforeEditActivity(args);
               if (!args.Cancel &&
                  (args.NewTimeInterval != _interactionActivity.TimeInterval))
               {
                  if (_interactionActivity is SchedulingActivity)
                  {
                     SchedulingActivity sa =
                        _interactionActivity as SchedulingActivity;
                     if (args.Action == ActivityBarStyle.EditAction.FromEditHandle)
                     {
                        sa.StartTime = args.NewTimeInterval.Start;
                     }
                     else if (args.Action ==
                          ActivityBarStyle.EditAction.ToProperty)
                     {
                        // Resizing a scheduling activity sets its duration as working time under
                        // its calendar, or the model's calendar, rather than elapsed time.
                        WorkCalendar cal = sa.Calendar;
                        if (cal == null)
                        {
                           cal = sa.GanttModel.Calendar;
                        }
                        TimeSpan workPeriod = cal.WorkBetween(args.NewTimeInterval.Start,
                              args.NewTimeInterval.End);
                        sa.Duration = workPeriod;
                     }
                  }
                  else
                  {
                     _interactionActivity.TimeInterval = args.NewTimeInterval;
                  }
               }
            }
            SetFlag(FlagChangingEndTime, false);
            _interactionActivity = null;
         }
      }
      #endregion

   #region code associated to the creation
   #region the CanCreateActivities properties
      /// <summary>
      /// Indicates whether the user can create activities with the mouse pointer.
      /// </summary>
      /// <remarks>
      /// <para>You can change the value of this property anytime.
      /// When it changes, the <see cref="CanCreateActivitiesChanged"/>
      /// event is fired.
      /// <br/>
      /// The design-time default value is <c>true</c>.</para>
      /// </remarks>
      [Category("Behavior")]
      [DefaultValue(true)]
      [Description("Indicates whether the user can create activities with the mouse pointer.")]
      public Boolean CanCreateActivities
      {
         get
         {
            return GetFlag(FlagCanCreateActivity);
         }
         set
         {
            if (value != CanCreateActivities)
            {
               SetFlag(FlagCanCreateActivity, value);
               OnCanCreateActivitiesChanged(EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Occurs when the <see cref="CanCreateActivities"/> property changes.
      /// </summary>
      [Description("Occurs when the CanCreateActivities property is changed on the control.")]
      [Category("Property Changed")]
      public event EventHandler CanCreateActivitiesChanged
      {
         add
         {
            Events.AddHandler(EventCanCreateActivityChanged, value);
         }
         remove
         {
            Events.RemoveHandler(EventCanCreateActivityChanged, value);
         }
      }
      
      /// <summary>
      /// Called when the <c>CanCreateActivities</c> property has changed.
      /// This method fires the <c>CanCreateActivitiesChanged</c> event.
      /// </summary>
      /// <param name="e">The event data.</param>
      /// <seealso cref='CanCreateActivitiesChanged'/>
      protected virtual void OnCanCreateActivitiesChanged(EventArgs e)
      {
         FireEvent(EventCanCreateActivityChanged, e);
      }
      #endregion    
      private void CreatingActivityMouseDown(MouseEventArgs e, HitTestInfo hti)
      {
         if (e.Button != MouseButtons.Left || e.Clicks != 1)
         {
            return;
         }
         if (!CanCreateActivities || GanttModel == null)
         {
            return;
         }
         _mouseDownPos = new Point(e.X, e.Y);
         _pivotDate = hti.Date;
         SetTemporaryCursor(CreateActivityCursor);
         _interactionActivity = null;
         bool valid;
         // The creation starts at the snapped date under the mouse; _interactionRow receives the
         // bar row under the point.
         _lastMoveDate = GetDate(_mouseDownPos, out valid, out _interactionRow);
         _lastMoveDate = SnapTime(_lastMoveDate);
         _interactionInterval = new DateTimeInterval(_lastMoveDate, _lastMoveDate);
         SetFlag(FlagCreatingActivity, true);
         SetFlag(FlagActivityCreationStarted, false);
      }

      private void CreatingActivityMouseMove(MouseEventArgs e)
      {
         bool startDrawEditHandle = false;
         Point mouse = new Point(e.X, e.Y);
         Size drag = SystemInformation.DragSize;
         if (!GetFlag(FlagActivityCreationStarted))
         {
            // Creation starts only after the mouse moves half the system drag size, so a plain
            // click creates nothing.
            if (Math.Abs(mouse.X - _mouseDownPos.X) >= drag.Width/2 ||
                Math.Abs(mouse.Y - _mouseDownPos.Y) >= drag.Height/2)
            {
               SetFlag(FlagActivityCreationStarted, true);
               startDrawEditHandle = true;
            }
         }
         if (mouse.Y < ColumnHeaderHeight || mouse.Y > ClientRectangle.Height)
         {
            StartVerticalAutoScroll(mouse.Y < ColumnHeaderHeight);
         }
         else
         {
            StopVerticalAutoScroll();
         }
         if (mouse.X < 0 ||
             mouse.X > ClientRectangle.Width - VScrollBarWidth)
         {
            StartHorizontalAutoScroll(IsRightToLeft() ? mouse.X < 0 : mouse.X > ClientRectangle.Width -
               VScrollBarWidth);
         }
         else
         {
            StopHorizontalAutoScroll();
         }

         if (GetFlag(FlagActivityCreationStarted))
         {
            bool valid;
            int row;
            DateTime end = GetDate(mouse, out valid, out row);
            SetTemporaryCursor(valid ? CreateActivityCursor : Cursors.No);
            if (valid)
            {
               end = SnapTime(end);
               if (end > _lastMoveDate)
               {
                  _interactionInterval = new DateTimeInterval(_lastMoveDate, end);
               }
               else
               {
                  _interactionInterval = new DateTimeInterval(end, _lastMoveDate);
               }
            }
            if (startDrawEditHandle && ShowEditingToolTips)
            {
               Point toolTipPoint = _mouseDownPos;
               Rectangle cellRect = GetCellRectangle(GetCellIndex(_pivotDate));
               toolTipPoint.Y = cellRect.Y + CellHeaderHeight +
                                _interactionRow * (ActivityBarHeight + verticalTaskMargin) - verticalTaskMargin;
               toolTipPoint.X -= 5;
               EditingToolTip.ShowToolTip(this, _interactionActivity,
                  toolTipPoint,
                  ActivityBarStyle.EditAction.FromAndToProperties,
                  _interactionInterval,
                  CanCreateActivity(_interactionInterval));
            }
            else if (valid)
            {
               EditingToolTip.Update(this, ActivityBarStyle.EditAction.FromAndToProperties,
                  _interactionInterval,
                  CanCreateActivity(_interactionInterval));
            }
            Invalidate();
         }
      }

      /// <summary>
      /// Tells whether an activity can be created or not.
      /// </summary>
      /// <returns><c>true</c> if the activity can be created.</returns>
      private bool CanCreateActivity(DateTimeInterval interval)
      {
         // Intervals shorter than three hours are refused; the tooltip shows this during the drag
         // and mouse-up then creates nothing.
         return interval.Duration >= TimeSpan.FromHours(3);
      }
      
      private void CreatingActivityMouseUp(MouseEventArgs e)
      {
         if (GetFlag(FlagCreatingActivity))
         {
            StopVerticalAutoScroll();
            StopHorizontalAutoScroll();
            RestoreCursor();
            EditingToolTip.HideToolTip(this);
            SetFlag(FlagCreatingActivity, false);
            if (GetFlag(FlagActivityCreationStarted))
            {
               Invalidate();
               Update();
               if (CanCreateActivity(_interactionInterval))
               {
                  OnCreateActivity(new CreateActivityEventArgs(GanttModel,
                     _interactionInterval, Resource));
               }
            }
         }
      }
      
      /// <summary>
      /// Occurs when an activity is created using the mouse pointer.
      /// </summary>
      /// <remarks>
      /// <para>When no handler is attached, the default creation of the
      /// activity is performed.</para>
      /// </remarks>
      [Category("Behavior")]
      [Description("Occurs when an activity is created using the mouse pointer.")]
      public event CreateActivityEventHandler CreateActivity
      {
         [MethodImpl(MethodImplOptions.Synchronized)]
         add
         {
            createActivity += value;
         }
         [MethodImpl(MethodImplOptions.Synchronized)]
         remove
         {
            createActivity -= value;
         }
      }
      
      /// <summary>
      /// Called when the <c>CreateActivity</c> event fires.
      /// </summary>
      /// <param name="e">Arguments for the event.</param>
      /// <seealso cref='ILOG.Views.Gantt.Windows.Forms.CalendarView.CreateActivity'/>
      protected virtual void OnCreateActivity(CreateActivityEventArgs e)
      {
         // With no handler attached the event args perform the default creation.
         if (createActivity == null)
         {
            e.DefaultCreateActivity();
         }
         else
         {
            createActivity(this, e);
         }
      }
      #endregion

   # region code associated to the cursor and interaction events
      private Boolean InInteraction()
      {
         return GetFlag(FlagEditingActivity) || GetFlag(FlagCreatingActivity) ||
                GetFlag(FlagResizingColumn) || GetFlag(FlagResizingRow);
      }

      /// <summary>
      /// The cursor before the first temporary cursor is kept, so a run of temporary cursors
      /// restores to the original one.
      /// </summary>
      internal void SetTemporaryCursor(Cursor c)
      {
         if (!GetFlag(FlagCursorNeedRestore))
         {
            SetFlag(FlagCursorNeedRestore, true);
            _restoreCursor = Cursor;
         }
         Cursor = c;
      }

      internal void RestoreCursor()
      {
         if (GetFlag(FlagCursorNeedRestore))
         {
            SetFlag(FlagCursorNeedRestore, false);
            Cursor = _restoreCursor;
         }
      }

      protected override void WndProc(ref Message m)
      {
         const int WM_CANCELMODE = 0x001F;
         const int WM_CONTEXTMENU = 0x007B;
         // WM_CANCELMODE (focus loss or capture taken) ends every drag at once without applying
         // it.
         if (m.Msg == WM_CANCELMODE)
         {
            if (InInteraction())
            {
               StopVerticalAutoScroll();
               StopHorizontalAutoScroll();
               RestoreCursor();
               EditingToolTip.HideToolTip(this);
               SetFlag(FlagEditingActivity, false);
               SetFlag(FlagCreatingActivity, false);
               SetFlag(FlagResizingColumn, false);
               SetFlag(FlagResizingRow, false);
               Invalidate();
            }
            _cancelInteraction = true;
         }
         else if (m.Msg == WM_CONTEXTMENU)
         {
            // No context menu is shown while a drag is in progress.
            if (InInteraction())
            {
               return;
            }
         }
         base.WndProc(ref m);
      }
      
      protected override void OnMouseDown(MouseEventArgs e)
      {
         if (TopLevelControl != null)
         {
            _cancelInteraction = false;
            // Focus may fail or be cancelled by a handler raising WM_CANCELMODE; then the press
            // starts no interaction.
            Focus();
            if (!Focused || _cancelInteraction)
            {
               return;
            }
         }
         _lastMouseDown = new Point(e.X, e.Y);
         HitTestInfo hti = HitTest(_lastMouseDown);
         switch (hti.Type)
         {
            case HitTestType.Activity:
               OnActivityMouseDown(e, hti);
               break;
            case HitTestType.ColumnResize:
               ResizingColumnMouseDown(e);
               break;
            case HitTestType.RowResize:
               ResizingRowMouseDown(e);
               break;
            case HitTestType.Day:
               CreatingActivityMouseDown(e, hti);
               break;
         }
         base.OnMouseDown(e);
      }

      protected override void OnMouseMove(MouseEventArgs e)
      {
         if (GetFlag(FlagCreatingActivity))
         {
            CreatingActivityMouseMove(e);
         }
         else if (GetFlag(FlagEditingActivity))
         {
            MovingActivityMouseMove(e);
         }
         else if (GetFlag(FlagResizingColumn))
         {
            ResizingColumnMouseMove(e);
         }
         else if (GetFlag(FlagResizingRow))
         {
            ResizingRowMouseMove(e);
         }
         else
         {
            HitTestInfo hti = HitTest(new Point(e.X, e.Y));
            if (!AutoFit && hti.Type == HitTestType.ColumnResize)
            {
               SetTemporaryCursor(Cursors.SizeWE);
            }
            else if (hti.Type == HitTestType.RowResize)
            {
               SetTemporaryCursor(Cursors.SizeNS);
            }
            else if (hti.Type == HitTestType.Activity)
            {
               if (CanEditActivities)
               {
                  if (hti.clickAtEnd)
                  {
                     SetTemporaryCursor(ResizeCursor);
                  }
                  else
                  {
                     SetTemporaryCursor(MoveCursor);
                  }
               }
               else
               {
                  RestoreCursor();
               }
               // Manage tooltip
               IActivity act = hti.Activity;
               // The tooltip text is rebuilt only when the mouse moves onto a different activity.
               if (ShowTooltips && !ReferenceEquals(_tooltipObject, act))
               {
                  _tooltip.Active = false;
                  _tooltip.SetToolTip(this, GetActivityToolTip(act));
                  _tooltip.Active = true;
                  _tooltipObject = act;
               }
            }
            else
            {
               RestoreCursor();
               _tooltip.SetToolTip(this, null);
               _tooltipObject = null;
            }
         }
         base.OnMouseMove(e);
      }

      protected override void OnMouseUp(MouseEventArgs e)
      {
         if (GetFlag(FlagCreatingActivity))
         {
            CreatingActivityMouseUp(e);
         }
         else if (GetFlag(FlagEditingActivity))
         {
            MovingActivityMouseUp(e);
         }
         else if (GetFlag(FlagResizingColumn))
         {
            ResizingColumnMouseUp(e);
         }
         else if (GetFlag(FlagResizingRow))
         {
            ResizingRowMouseUp(e);
         }
         base.OnMouseUp(e);
      }
   # endregion
      #endregion

   #endregion
      
   #region code associated to the mouse resizing code
      /// <summary>
      /// The reversible line is drawn with XOR: drawing it twice at the same place erases it, so
      /// each move erases the old line before drawing the new one.
      /// </summary>
      private void ColumnResizeDrawLine()
      {
         Update();
         ControlPaint.DrawReversibleLine(PointToScreen(
            new Point(_resizeColumnPos, 0)), PointToScreen(new 
            Point(_resizeColumnPos, ClientSize.Height - HScrollBarHeight)), 
            Color.Black);
      }

      private void RowResizeDrawLine()
      {
         Update();
         ControlPaint.DrawReversibleLine(PointToScreen(
            new Point(0, _resizeRowPos)), PointToScreen(
            new Point(ClientSize.Width - VScrollBarWidth, _resizeRowPos)),
            Color.Black);
      }

      private void ResizingColumnMouseDown(MouseEventArgs e)
      {
         if (!AutoFit && e.Button == MouseButtons.Left)
         {
            SetFlag(FlagResizingColumn, true);
            _resizeColumnPos = e.X;
            ColumnResizeDrawLine();
         }
      }

      private void ResizingColumnMouseMove(MouseEventArgs e)
      {
         ColumnResizeDrawLine();
         _resizeColumnPos = e.X;
         int cw = ColumnWidth;
         if (IsRightToLeft())
         {
            _resizeColumnPos = Math.Min(_resizeColumnPos, ClientSize.Width + 2);
            // A column is kept at least 10 pixels wide during the drag; in right to left a drag to
            // the left widens it.
            if (cw - _resizeColumnPos + _lastMouseDown.X < 10)
            {
               _resizeColumnPos = _lastMouseDown.X + cw - 10;
            }
         }
         else
         {
            _resizeColumnPos = Math.Max(_resizeColumnPos, 2);
            if (cw - _lastMouseDown.X + _resizeColumnPos < 10)
            {
               _resizeColumnPos = 10 + _lastMouseDown.X - cw;
            }
         }
         ColumnResizeDrawLine();
      }

      private void ResizingColumnMouseUp(MouseEventArgs e)
      {
         if (GetFlag(FlagResizingColumn))
         {
            ColumnResizeDrawLine();
            SetFlag(FlagResizingColumn, false);

            int width;
            if (IsRightToLeft())
            {
               width =
                  Math.Max(4, ColumnWidth - _resizeColumnPos + _lastMouseDown.X);
            }
            else
            {
               width =
                  Math.Max(4, ColumnWidth + _resizeColumnPos - _lastMouseDown.X);
            }
            ColumnWidth = width;
         }
      }

      private void ResizingRowMouseDown(MouseEventArgs e)
      {
         if (e.Button == MouseButtons.Left)
         {
            SetFlag(FlagResizingRow, true);
            _resizeRowPos = e.Y;
            RowResizeDrawLine();
         }
      }

      private void ResizingRowMouseMove(MouseEventArgs e)
      {
         RowResizeDrawLine();
         _resizeRowPos = Math.Min(e.Y, ClientSize.Height - HScrollBarHeight - 3);
         // The row must stay tall enough for the header plus 10 pixels, and no taller than the
         // cell area.
         if (RowHeight + _resizeRowPos - _lastMouseDown.Y < FontHeight + 10)
         {
            _resizeRowPos = FontHeight + 10 + _lastMouseDown.Y - RowHeight;
         }
         if (RowHeight + _resizeRowPos - _lastMouseDown.Y > ClientSize.Height - ColumnHeaderHeight - HScrollBarHeight - 3)
         {
            _resizeRowPos = ClientSize.Height - ColumnHeaderHeight - HScrollBarHeight - 3 + _lastMouseDown.Y - RowHeight;
         }
         RowResizeDrawLine();
      }

      private void ResizingRowMouseUp(MouseEventArgs e)
      {
         if (GetFlag(FlagResizingRow))
         {
            RowResizeDrawLine();
            SetFlag(FlagResizingRow, false);
            // The result is at least 4 and never more than the cell area height.
            int newRowHeight = Math.Max(4,
                                        RowHeight + _resizeRowPos - _lastMouseDown.Y);
            newRowHeight = Math.Min(newRowHeight, ClientSize.Height - HScrollBarHeight - ColumnHeaderHeight);
            RowHeight = newRowHeight;
         }
      }
   #endregion
   #endregion
   #endregion
   }
}
