using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using ILOG.Views.Gantt.Windows.Forms.Printing;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Internal.Drawing;
using ILOG.Views.Internal;
using ILOG.Views.Internal.Expressions;
using ILOG.Views.Windows.Forms;
using System.Drawing.Imaging;

namespace ILOG.Views.Gantt.Windows.Forms
{
	/// <summary>
	/// Gantt sheet abstract class
	/// </summary>
	[	System.Security.Permissions.SecurityPermission(
		System.Security.Permissions.SecurityAction.Assert,
		Unrestricted = true),
	Designer("ILOG.Views.Gantt.Windows.Forms.Design.GanttSheetDesigner"),
	DefaultProperty("RowController"),
	System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.Assert, Unrestricted=true),
	LicenseProvider( typeof(ILOGWinFormsLicenseProvider) )]
	public abstract class GanttSheet : TimeControl {
		#region HitTestInfo implementation
		/// <summary>
		/// Information about a click in the time rectangle.
		/// </summary>
		public struct HitTestInfo {
			internal IActivity activity;
			internal IReservation reservation;
			internal IConstraint constraint;
			internal HitTestType type;
			internal int rowIndex;
			internal DateTime date; 
			internal ActivityBarStyle.HitTestInfo styleInfo;

			/// <summary>
			/// Returns style information for the click position.
			/// </summary>
			public ActivityBarStyle.HitTestInfo StyleInfo {
				get { return styleInfo; }
			}
		
			/// <summary>
			/// Returns the hit test type
			/// </summary>
			public HitTestType Type {
				get {return this.type;}
			}

			/// <summary>
			/// Returns the clicked activity, or null.
			/// </summary>
			public IActivity Activity {
				get { return (type == HitTestType.Activity) ? activity : null; }
			}

			/// <summary>
			/// Returns the clicked reservation, or null.
			/// </summary>
			public IReservation Reservation {
				get { return (type == HitTestType.Reservation) ? reservation : null; }
			}

			/// <summary>
			/// Returns the clicked constraint, or null.
			/// </summary>
			public IConstraint Constraint {
				get { return (type == HitTestType.Constraint) ? constraint : null; }
			}

			/// <summary>
			/// Returns the clicked row index. 
			/// </summary>
			public int Row {
				get { return rowIndex; }
			}

			/// <summary>
			/// Returns the clicked time.
			/// </summary>
			public DateTime Date {
				get {return date;}
			}
		}

		/// <summary>
		/// What was clicked in the sheet.
		/// </summary>
		public enum HitTestType {
			/// <summary>
			/// An activity was hit.
			/// </summary>
			Activity,
			/// <summary>
			/// A constraint was hit.
			/// </summary>
			Constraint,
			/// <summary>
			/// A reservation was hit.
			/// </summary>
			Reservation,
			/// <summary>
			/// Nothing was hit. Clicking in an empty part of a sheet row cannot result in a HitTestType
			/// that is not HitTestType.None .
			/// </summary>
			None
		};

		/// <summary>
		/// Returns information about the state of the sheet at a point.
		/// See <see cref="ILOG.Views.Gantt.Windows.Forms.GanttSheet.HitTestInfo"/> for more details.
		/// </summary>
		/// <param name="point">Point corresponding to clicked position</param>
		/// <returns></returns>
		public abstract HitTestInfo HitTest(Point point);
		#endregion

		#region Fields
		static readonly Object EventBeginInteraction = new Object ();
		static readonly Object EventEndInteraction = new Object ();
		static readonly Object EventOwnerDrawChanged = new Object ();
		static readonly Object EventActivityBarHeightChanged = new Object ();
		static readonly Object EventAlternatingBackColorChanged = new Object ();
		static readonly Object EventSelectionBackColorChanged = new Object ();
		static readonly Object EventSelectionForeColorChanged = new Object ();
		static readonly Object EventGridLineColorChanged = new Object ();
		static readonly Object EventGridLineStyleChanged = new Object ();
		static readonly Object EventMultiSelectChanged = new Object ();
		static readonly Object EventCanEditActivitiesChanged = new Object ();
		static readonly Object EventInstantEditingChanged = new Object ();
		static readonly Object EventActivityToolTipChanged = new Object ();
		static readonly Object EventShowToolTipsChanged = new Object ();
		static readonly Object EventEnableStyleToolTipsChanged = new Object ();
		static readonly Object EventShowEditingToolTipsChanged = new Object ();
		static readonly Object EventShowSelectedRowsChanged = new Object ();
		static readonly Object EventVerticalGridToBottomChanged = new Object ();
		static readonly Object EventMoveCursorChanged = new Object ();
		static readonly Object EventSizeEastCursorChanged = new Object ();
		static readonly Object EventSizeWestCursorChanged = new Object ();

		internal const int activityStartDelta = 3;

		const ushort FlagPaintGridToBottom= 1;
		const ushort FlagVScrollBarVisible = 2;
		const ushort FlagHScrollBarVisible = 4;
		const ushort FlagCursorNeedRestore = 8;
		const ushort FlagRightToLeft = 16;
		const ushort FlagTimeRectangleValid = 32;
		const ushort FlagSettingVerticalScrollbarValues = 64;
		const ushort FlagCanEditActivities = 128;
		const ushort FlagInstantEditing = 256;
		const ushort FlagShowTooltips = 512;
		const ushort FlagShowSelectedRows = 1024;
		const ushort FlagShowEditingTooltips = 2048;
		const ushort FlagMultiSelect = 4096;
		const ushort FlagEnableStyleToolTip = 8192;

		int _fontHeight = -1;
		int _activityBarHeight = -1;

		Hashtable _stylesCache = new Hashtable ();
		DrawGanttSheetRowEventArgs _ownerDrawArgs = new DrawGanttSheetRowEventArgs ();
		
        /// <summary>
        /// Defines the cursor used when a do-percentage drag is in effect. Default cursor is GanttSheet.PercentCursor.
        /// </summary>
        public static readonly System.Windows.Forms.Cursor PercentCursor = new System.Windows.Forms.Cursor (typeof (GanttSheet), "Data.Cursors.PercentCursor.cur");

		/// <summary>
		/// Defines the cursor used when a move do-percentage drag is in effect. Default cursor is GanttSheet.SizeAllCursor
		/// </summary>
        public static readonly System.Windows.Forms.Cursor SizeAllCursor = new System.Windows.Forms.Cursor (typeof (GanttSheet), "Data.Cursors.MoveCursor.cur");

		/// <summary>
		/// Defines the cursor used when a move activity do-margin drag is in effect. Default cursor is GanttSheet.SizeEWCursor
		/// </summary>
        public static readonly System.Windows.Forms.Cursor SizeEWCursor = new System.Windows.Forms.Cursor (typeof (GanttSheet), "Data.Cursors.MoveActivityCursor.cur");

		/// <summary>
		/// Defines the cursor used when a resize east do-margin drag is in effect. Default cursor is GanttSheet.SizeECursor
		/// </summary>
        public static readonly System.Windows.Forms.Cursor SizeECursor = new System.Windows.Forms.Cursor (typeof (GanttSheet), "Data.Cursors.ResizeE.cur");

		/// <summary>
		/// Defines the cursor used when a resize west do-margin drag is in effect. Default cursor is GanttSheet.SizeWCursor
		/// </summary>
        public static readonly System.Windows.Forms.Cursor SizeWCursor = new System.Windows.Forms.Cursor (typeof (GanttSheet), "Data.Cursors.ResizeW.cur");

		/// <summary>
		/// Defines the cursor used when a do-margin drag is in effect that establishes a constraint. Default cursor is GanttSheet.LinkCursor
		/// </summary>
        public static readonly System.Windows.Forms.Cursor LinkCursor = new System.Windows.Forms.Cursor (typeof (GanttSheet), "Data.Cursors.Link.cur");

		/// <summary>
		/// Defines the cursor used when a do-margin drag is in effect that moves a reservation. Default cursor is GanttSheet.SizeNSCursor
		/// </summary>
        public static readonly System.Windows.Forms.Cursor SizeNSCursor = new System.Windows.Forms.Cursor (typeof (GanttSheet), "Data.Cursors.MoveReservationCursor.cur");

		/// <summary>
		/// Defines the cursor used when a do-margin drag is in effect that copies a reservation. Default cursor is GanttSheet.SizeNSPlusCursor
		/// </summary>
        public static readonly System.Windows.Forms.Cursor SizeNSPlusCursor = new System.Windows.Forms.Cursor (typeof (GanttSheet), "Data.Cursors.CopyReservationCursor.cur");

		/// <summary>
		/// Defines the cursor used when a do-margin drag is in effect that creates an activity. Default cursor is GanttSheet.CrossCursor
		/// </summary>
        public static readonly System.Windows.Forms.Cursor CrossCursor = new System.Windows.Forms.Cursor (typeof (GanttSheet), "Data.Cursors.CreateActivityCursor.cur");

		internal static string _defaultActivityToolTipFormat = "$activity + ' : ' + ((Name != '')? Name : ID) + " + "'\\n' + $startTime + ' : ' + StartTime + " + "'\\n' + $endTime + ' : ' + EndTime+ " + "'     ' + $duration + ' : ' + Duration";

		string _activityTooltip;
		Expression _activityTooltipExpression;
		ActivityEvaluationContext _activityTooltipContext;

		IGanttRowController _rowController;
		internal GanttSheetRowCollection _rows;
		bool _ownerDraw;
		int _verticalOffset;
        private VScrollBar _vScrollBar;
        private TimeScrollBar _hScrollBar;
		internal ToolTip _tooltip;
		internal Object _tooltipObject;
		System.Windows.Forms.Cursor _restoreCursor;
		System.Windows.Forms.Cursor _moveCursor;
		System.Windows.Forms.Cursor _moveActivityCursor;
		System.Windows.Forms.Cursor _resizeEastCursor;
		System.Windows.Forms.Cursor _resizeWestCursor;
		Color _gridLineColor;
		Color _alternatingBackColor;
		Color _selectionBackColor;
		Color _selectionForeColor;
		GridLineStyle _gridLineStyle;
		ScrollBarVisibility _vScrollBarVisibility;
		ScrollBarVisibility _hScrollBarVisibility;
		Hashtable _nonEditableActivities = new Hashtable ();
		ushort _flags;
		bool _stylesModified;
		bool _gridsModified;
		readonly ActivityBarStyleCollection _activityBarStyles;
		bool _defaultTimeBounds;
		ITimeIterator _snapController;
		TimeUnit _snapUnit;
		int _useCompatibleTextRendering = -1;
		Rectangle _timeRectangle;
		int _selectionAnchor;
		bool _oldAdjusting;
		readonly DateIndicatorCollection _timeIndicators;
		readonly TimeGridCollection _grids;
		Control _designHost;
		bool _previousVisibleTimeIsValid;
		DateTime _previousVisibleTime;
		bool _forgetGridModif;
		bool _cancelInteraction;

		#endregion
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		protected GanttSheet () : this(true) {}

		internal GanttSheet(bool checkLicense) : base(null, checkLicense) {
			SetStyle(ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer, true);
			// The right-to-left flag is cached and refreshed in OnRightToLeftChanged.
			// IsRightToLeft reads only this flag.
			SetFlag(FlagRightToLeft, RightToLeft == RightToLeft.Yes);
			SetFlag(FlagCanEditActivities, true);
			SetFlag(FlagInstantEditing, true);
			SetFlag(FlagMultiSelect, true);
			SetFlag(FlagEnableStyleToolTip, true);

			_moveCursor = SizeAllCursor;
			_moveActivityCursor = SizeEWCursor;
			_resizeEastCursor = SizeECursor;
			_resizeWestCursor = SizeWCursor;
			_tooltip = new ToolTip ();
			_activityTooltip = _defaultActivityToolTipFormat;
			_activityTooltipExpression = new Expression (_activityTooltip);
			_activityBarStyles = new ActivityBarStyleCollection ();
			// Listening is turned on and the default styles are created before the change handler
			// is attached. _stylesModified is then reset, so the defaults do not count as a user
			// change.
			_activityBarStyles.ListenToStylesModifications = true;
			CreateDefaultBarStyles ();
			_activityBarStyles.CollectionChanged += new EventHandler (this.BarStylesChanged);
			_stylesModified = false;
			CreateScrollBars ();
			_grids = new TimeGridCollection (this);
			CreateDefaultGrids ();
			// The default grids are added before serialization tracking counts, so they are not
			// serialized.
			_gridsModified = false;
			_gridLineStyle = GridLineStyle.Solid;
			InitColors ();
			// Null creates the default time range.
			TimeBounds = null;
            
            // Hour snapping is the default. SnapUnit also builds the snap controller.
            SnapUnit = TimeUnit.Hour;
			ShowTooltips = true;
			ShowEditingToolTips = true;
			ShowSelectedRows = true;
			_timeIndicators = new DateIndicatorCollection (this);
		}

		/// <summary>
		/// Disposes the GanttSheet
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (_rowController != null) {
					if (_rowController is IComponent) {
                        ((IComponent)_rowController).Disposed -= this.DetachRowController;
					}
					// Called with null to unsubscribe from the current controller and model before
					// the reference is dropped.
					OnGanttRowControllerChanging(null);
					_rowController = null;
				}
				foreach (TimeGrid grid in TimeGrids) {
					grid.Dispose();
				}
				if (_vScrollBar != null) {
					_vScrollBar.Dispose();
				}
				if (_hScrollBar != null) {
					_hScrollBar.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Designer

		internal void SetDesignHost(Control host) {
			_designHost = host;
		}
		#endregion

		#region flag management
		/// <summary>
		/// Flags are packed bits in _flags. Each constant must be a distinct power of two that fits
		/// in 16 bits.
		/// </summary>
		void SetFlag(ushort flag, Boolean value) {
			if (value)
				_flags |= flag;
			else
				_flags = (ushort) (_flags & ~flag);
		}

		Boolean GetFlag(ushort flag) {
			return (_flags & flag) != 0;
		}
		#endregion

		#region Events
		void FireEvent(object key, EventArgs e) {
			EventHandler h = (EventHandler) Events [key];
			if (h != null)
				h(this, e);
		}
        #endregion
        #region Colors
		void InitColors() {
			_gridLineColor = SystemColors.Control;
			BackColor = SystemColors.Window;
			BackgroundColor = SystemColors.AppWorkspace;
			ForeColor = SystemColors.WindowText;
			_alternatingBackColor = Color.Empty;
			_selectionBackColor = SystemColors.Highlight;
			_selectionForeColor = SystemColors.HighlightText;
		}
		
		/// <summary>
		/// Gets or sets the value of the ForeColor
		/// </summary>
		[RefreshProperties(RefreshProperties.All), 
		Localizable(true),
		Description("The background color."),
		Category("Colors"), DefaultValue(typeof(Color), "Window")]
		public override Color BackColor {
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}
		/// <summary>
		/// Gets or sets the background color of the part of the Gantt that is not time rectangle.
		/// </summary>
		[DefaultValue(typeof(Color), "AppWorkspace"),
		Localizable(true),
		Description("The color of the non-row area of the sheet."),
		Category("Colors")]
		public Color BackgroundColor {
			get { return base.BackgroundColor; }
			set { base.BackgroundColor = value; }
		}

		/// <summary>
		/// Raised when background color changes
		/// </summary>
		/// <param name="e"></param>
		protected override void OnBackColorChanged(EventArgs e) {
			base.OnBackColorChanged(e);
			// An empty alternating colour follows BackColor, so a BackColor change also changes
			// the effective alternating colour.
			if (_alternatingBackColor == Color.Empty) {
				InternalInvalidate();
				OnAlternatingBackColorChanged(EventArgs.Empty);
			}
		}
		/// <summary>
		/// Returnes or sets the foreground color of the control.
		/// </summary>
		[DefaultValue(typeof(Color), "WindowText"),
		Localizable(true),
		Description("The foreground color."),
		Category("Colors")]
		public override Color ForeColor {
			get { return base.ForeColor; }
			set { base.ForeColor = value; }
		}
		/// <summary>
		/// Returns or sets the <see cref="System.Drawing.Color">Color</see> of the grid lines.
		/// </summary>
		[DefaultValue(typeof(Color), "Control"),
		Localizable(true),
		Description("The color of grid lines."),
		Category("Colors")]
		public Color GridLineColor {
			get {
				return _gridLineColor;
			}
			set {
				if (_gridLineColor != value) {
					_gridLineColor = value;
					InternalInvalidate();
					OnGridLineColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the GridLineColor property is changed on the control.
		/// </summary>
		[Description("Occurs when the GridLineColor property is changed on the control."),
		Category("Property Changed")]
		public event System.EventHandler GridLineColorChanged
		{
			add {	Events.AddHandler (EventGridLineColorChanged, value); }
			remove { Events.RemoveHandler (EventGridLineColorChanged, value); }
		}
		/// <summary>
		/// Raised when the grid line color changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnGridLineColorChanged(EventArgs e) {
			FireEvent(EventGridLineColorChanged, e);
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use the parent control's background color.
		/// </summary>
		/// <see cref="BackColor"/>
		[Description("The alternating background color."),
		Localizable(true),
		Category("Colors"), AmbientValue(typeof(Color), "")]
		public Color AlternatingBackColor {
			get {
				// Color.Empty is the "not set" marker that makes the alternating colour follow
				// BackColor.
				if (_alternatingBackColor == Color.Empty) {
					return BackColor;
				} else {
					return _alternatingBackColor;
				}
			}
			set {
				if (_alternatingBackColor != value) {
					_alternatingBackColor = value;
					InternalInvalidate();
					OnAlternatingBackColorChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Occurs when the AlternatingBackColor property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the AlternatingBackColor property is changed on the control.")]
		public event System.EventHandler AlternatingBackColorChanged
		{
			add {	Events.AddHandler (EventAlternatingBackColorChanged, value); }
			remove { Events.RemoveHandler (EventAlternatingBackColorChanged, value); }
		}
		/// <summary>
		/// Raised when the alternating background color changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnAlternatingBackColorChanged(EventArgs e) {
			FireEvent(EventAlternatingBackColorChanged, e);
		}
		/// <summary>
		/// Returns True if the alternating background color changed.
		/// </summary>
		/// <returns></returns>
		bool ShouldSerializeAlternatingBackColor() {
			return _alternatingBackColor != Color.Empty;
		}
		/// <summary>
		/// Gets or sets the background color of selected rows.
		/// </summary>
		[DefaultValue(typeof(Color), "Highlight"),
		Localizable(true),
		Description("The background color of selected rows."),
		Category("Colors")]
		public Color SelectionBackColor {
			get {
				return _selectionBackColor;
			}
			set {
				if (_selectionBackColor != value) {
					_selectionBackColor = value;
					InternalInvalidate();
					OnSelectionBackColorChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Occurs when the SelectionBackColor property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the SelectionBackColor property is changed on the control.")]
		public event System.EventHandler SelectionBackColorChanged
		{
			add {	Events.AddHandler (EventSelectionBackColorChanged, value); }
			remove { Events.RemoveHandler (EventSelectionBackColorChanged, value); }
		}
		/// <summary>
		/// Raised when the selection background color changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSelectionBackColorChanged(EventArgs e) {
			FireEvent(EventSelectionBackColorChanged, e);
		}
		/// <summary>
		/// Gets or sets the foreground color of the selected rows.
		/// </summary>
		[DefaultValue(typeof(Color), "HighlightText"),
		Localizable(true),
		Description("The foreground color of selected rows."),
		Category("Colors")]
		public Color SelectionForeColor {
			get {

				return _selectionForeColor;
			}
			set {
				if (_selectionForeColor != value) {
					_selectionForeColor = value;
					InternalInvalidate();
					OnSelectionForeColorChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Occurs when the SelectionForeColor property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the SelectionForeColor property is changed on the control.")]
		public event System.EventHandler SelectionForeColorChanged
		{
			add {	Events.AddHandler (EventSelectionForeColorChanged, value); }
			remove { Events.RemoveHandler (EventSelectionForeColorChanged, value); }
		}
		/// <summary>
		/// Raised when the foreground color of the selected rows changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual  void OnSelectionForeColorChanged(EventArgs e) {
			FireEvent(EventSelectionForeColorChanged, e);
		}
        #endregion
        #region Selection

        /// <summary>
        /// Gets or sets the value indicating whether selected rows are painted.
        /// </summary>
        [DefaultValue(true), 
		Category("Appearance"),
		Description("Indicates whether selected rows should be painted.")]
		public bool ShowSelectedRows {
			get {
				return GetFlag(FlagShowSelectedRows);
			}
			set {
				if (value != ShowSelectedRows) {
					SetFlag(FlagShowSelectedRows, value);
					InternalInvalidate();
					OnShowSelectedRowsChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Occurs when the ShowSelectedRows property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the ShowSelectedRows property is changed on the control.")]
		public event System.EventHandler ShowSelectedRowsChanged
		{
			add {	Events.AddHandler (EventShowSelectedRowsChanged, value); }
			remove { Events.RemoveHandler (EventShowSelectedRowsChanged, value); }
		}
		/// <summary>
		/// Raised when the ShowSelectedRows property changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnShowSelectedRowsChanged(EventArgs e) {
			FireEvent(EventShowSelectedRowsChanged, e);
		}
        #endregion
#region OwnerDraw
		/// <summary>
		/// Gets or sets the value indicating whether the Gantt sheet draws rows in owner draw mode.
		/// </summary>
		[DefaultValue(false),
		Localizable(true),
		Category("Behavior"),
		Description("Indicates if the user will handle the painting of rows.")]
		public bool OwnerDraw {
			get {
				return _ownerDraw;
			}
			set {
				if (_ownerDraw != value) {
					_ownerDraw = value;
					InternalInvalidate();
					OnOwnerDrawChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Occurs when the OwnerDraw property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the OwnerDraw property is changed on the control.")]
		public event System.EventHandler OwnerDrawChanged
		{
			add {	Events.AddHandler (EventOwnerDrawChanged, value); }
			remove { Events.RemoveHandler (EventOwnerDrawChanged, value); }
		}
		/// <summary>
		/// Raised when the OwnerDraw changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnOwnerDrawChanged(EventArgs e) {
			FireEvent(EventOwnerDrawChanged, e);
		}
		/// <summary>
		/// Raises the DrawRow event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnDrawRow(DrawGanttSheetRowEventArgs e) {
			if (_drawRowHandler != null)	_drawRowHandler(this, e);
		}

        #endregion
        #region Font & Text

		/// <summary>
		/// Raised when the control font changes
		/// </summary>
		/// <param name="e"></param>
		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			_fontHeight = -1;
			// The cached font height is cleared. Only a bar height that follows the font is
			// affected.
			if (_activityBarHeight < 0) {
				OnActivityBarHeightChanged(EventArgs.Empty);
				InternalInvalidate();
			}
		}

		/// <summary>
		/// Gets or sets the value of the GridLineStyle
		/// </summary>
		[DefaultValue(GridLineStyle.Solid),
		Localizable(true),
		Description("The style of horizontal grid lines."),
		Category("Appearance")]
		public GridLineStyle GridLineStyle {
			get {
				return _gridLineStyle;
			}
			set {
				if (_gridLineStyle != value) {
					_gridLineStyle = value;
					InternalInvalidate();
					OnGridLineStyleChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Occurs when the GridLineStyle property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the GridLineStyle property is changed on the control.")]
		public event System.EventHandler GridLineStyleChanged
		{
			add {	Events.AddHandler (EventGridLineStyleChanged, value); }
			remove { Events.RemoveHandler (EventGridLineStyleChanged, value); }
		}
		/// <summary>
		/// Raised when the grid line style changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnGridLineStyleChanged(EventArgs e) {
			FireEvent(EventGridLineStyleChanged, e);
		}
        #endregion

        #region Cursors

        /// <summary>
        /// Gets or sets the cursor that is displayed to indicate that an activiy can be moved.
        /// </summary>
        [Category("Appearance"), 
		Browsable(true),
		Description("The cursor displayed to indicate that an activity can be moved.")]
		public System.Windows.Forms.Cursor MoveCursor {
			get {
				return _moveCursor;
			}
			set {
				if (!value.Equals(_moveCursor)) {
					_moveCursor = value;
					OnMoveCursorChanged(EventArgs.Empty);
				}
			}
		}
		internal bool ShouldSerializeMoveCursor() {
			return _moveCursor != SizeAllCursor;
		}
		internal void ResetMoveCursor() {
			_moveCursor = SizeAllCursor;
		}
		/// <summary>
		/// Occurs when the MoveCursor property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the MoveCursor property is changed on the control.")]
		public event System.EventHandler MoveCursorChanged
		{
			add {	Events.AddHandler (EventMoveCursorChanged, value); }
			remove { Events.RemoveHandler (EventMoveCursorChanged, value); }
		}
		/// <summary>
		/// Raised when the Move cursor changed.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnMoveCursorChanged(EventArgs e) {
			FireEvent(EventMoveCursorChanged, e);
		}
		/// <summary>
		/// Gets or sets the kind of cursor used to move an activity.
		/// </summary>
        [Browsable(true), 
		Category("Appearance"),
		Description("The cursor used to move an activity.")]
		public System.Windows.Forms.Cursor MoveActivityCursor {
			get { return _moveActivityCursor; }
			set { if (!value.Equals(_moveActivityCursor)) {
					_moveActivityCursor = value;
				}
			}
		}
		internal bool ShouldSerializeMoveActivityCursor() {
			return _moveActivityCursor != SizeEWCursor;
		}
		internal void ResetMoveActivityCursor() {
			_moveActivityCursor = SizeEWCursor;
		}
		/// <summary>
		/// Gets or sets the kind of cursor used to resize an activity to the east.
		/// </summary>
		[Browsable(true), 
		Category("Appearance"),
		Description("The cursor used to resize an activity to the east.")]
		public System.Windows.Forms.Cursor SizeEastCursor {
			get { return _resizeEastCursor; }
			set {
				if (!value.Equals(_resizeEastCursor)) {
					_resizeEastCursor = value;
					OnSizeEastCursorChanged(EventArgs.Empty);
				}
			}
		}
		internal bool ShouldSerializeSizeEastCursor() {
			return _resizeEastCursor != SizeECursor;
		}
		internal void ResetSizeEastCursor() {
			_resizeEastCursor = SizeECursor;
		}
		/// <summary>
		/// Occurs when the SizeEastCursor property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the SizeEastCursor property is changed on the control.")]
		public event System.EventHandler SizeEastCursorChanged
		{
			add {	Events.AddHandler (EventSizeEastCursorChanged, value); }
			remove { Events.RemoveHandler (EventSizeEastCursorChanged, value); }
		}
		/// <summary>
		/// Raised when the east resizing cursor changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSizeEastCursorChanged(EventArgs e) {
			FireEvent(EventSizeEastCursorChanged, e);
		}
		/// <summary>
		/// Gets or sets the kind of cursor used to resize an activity to the west.
		/// </summary>
		[Browsable(true), 
		Category("Appearance"),
		Description("The cursor used to resize an activity to the west.")]
		public System.Windows.Forms.Cursor SizeWestCursor {
			get { return _resizeWestCursor; }
			set {
				if (!value.Equals(_resizeWestCursor)) {
					_resizeWestCursor = value;
					OnSizeWestCursorChanged(EventArgs.Empty);
				}
			}
		}
		internal bool ShouldSerializeSizeWestCursor() {
			return _resizeWestCursor != SizeWCursor;
		}
		internal void ResetSizeWestCursor() {
			_resizeWestCursor = SizeWCursor;
		}
		/// <summary>
		/// Occurs when the SizeWestCursor property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the SizeWestCursor property is changed on the control.")]
		public event System.EventHandler SizeWestCursorChanged
		{
			add {	Events.AddHandler (EventSizeWestCursorChanged, value); }
			remove { Events.RemoveHandler (EventSizeWestCursorChanged, value); }
		}
		/// <summary>
		/// Raised when the SizeWestCursor changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSizeWestCursorChanged(EventArgs e) {
			FireEvent(EventSizeWestCursorChanged, e);
		}
        #endregion

        #region VerticalGrid

        /// <summary>
        /// Returns or sets a flag indicating if the vertical grid should be painted on the non row area of the sheet.
        /// </summary>
        [DefaultValue(false), 
		Browsable(true),
		Category("Appearance"),
		Description("Indicates whether the vertical grid should be painted on the non-row area of the sheet.")]
		public bool VerticalGridToBottom {
			get { return GetFlag(FlagPaintGridToBottom); }
			set {
				if (value != VerticalGridToBottom) {
					SetFlag(FlagPaintGridToBottom, value);
					OnVerticalGridToBottomChanged(EventArgs.Empty);
					InternalInvalidate();
				}
			}
		}
		/// <summary>
		/// Occurs when the VerticalGridToBottom property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the VerticalGridToBottom property is changed on the control.")]
		public event System.EventHandler VerticalGridToBottomChanged
		{
			add {	Events.AddHandler (EventVerticalGridToBottomChanged, value); }
			remove { Events.RemoveHandler (EventVerticalGridToBottomChanged, value); }
		}
		/// <summary>
		/// Raised when the PaintGridToBottom property is changed on the control.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnVerticalGridToBottomChanged(EventArgs e) {
			FireEvent(EventVerticalGridToBottomChanged, e);
		}
        #endregion

        #region Height

		/// <summary>
		/// Gets or sets the height of activity bars.
		/// </summary>
		[AmbientValue(-1),
		Category("Layout"),
		Description("The height of activity bars.")]
		public int ActivityBarHeight {
			// A negative stored height means "follow the font", so the value tracks font changes.
			get {
				if (_activityBarHeight >= 0) {
					return _activityBarHeight;
				} else {
					return GetFontHeight();
				}
			}
			set {
				// The old value is read through the getter, so switching between an explicit
				// height and the font height only raises the event when the effective height
				// changes.
				int old = ActivityBarHeight;
				_activityBarHeight = value;
				if (ActivityBarHeight != old) {
					InternalInvalidate();
					OnActivityBarHeightChanged(EventArgs.Empty);

				}
			}
		}
		internal bool ShouldSerializeActivityBarHeight() {
			return _activityBarHeight >= 0;
		}
		/// <summary>
		/// Occurs when the ActivityBarHeight property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the ActivityBarHeight property is changed on the control.")]
		public event System.EventHandler ActivityBarHeightChanged
		{
			add {	Events.AddHandler (EventActivityBarHeightChanged, value); }
			remove { Events.RemoveHandler (EventActivityBarHeightChanged, value); }
		}
		/// <summary>
		/// Raised when ActivityBarHeight changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnActivityBarHeightChanged(EventArgs e) {
			FireEvent(EventActivityBarHeightChanged, e);
		}
		/// <summary>
		/// Gets or indicates if the text rendering should be compatible with old version 
		/// of Gantt for .NET
		/// </summary>
		[DefaultValue(false),
		Category("Behavior"),
		Description("Specifies if the text rendering should be compatible with old version of Gantt for .NET")]
		public Boolean UseCompatibleTextRendering {
			get {
				// Printing always uses compatible text rendering. -1 means "not set", which falls
				// back to the library default.
				if (IsPrinting())
					return true;
				if (_useCompatibleTextRendering == -1)
					return DrawUtil.UseCompatibleTextRenderingDefault;

				return _useCompatibleTextRendering == 1;			
			}
			set	{
				if (UseCompatibleTextRendering != value) {
					_useCompatibleTextRendering = value ? 1 : 0;
					Invalidate();
				}
			}
		}
        #endregion

        #region DateIndicators

		/// <summary>
		/// Gets the <see cref="DateIndicatorCollection"/> containing the date indicators.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.DateIndicatorCollectionEditor), typeof(UITypeEditor)),
		Category("Appearance"),
		MergableProperty(false),
		Description("The collection of date indicators.")]
		public DateIndicatorCollection DateIndicators {
			get {
				return _timeIndicators;
			}
		}
		/// <summary>
		/// Returns if the type of the indicators changed.
		/// </summary>
		/// <returns></returns>
		internal bool ShouldSerializeDateIndicators() {
			return (DateIndicators.Count != 0);
		}
		/// <summary>
		/// Resets the collection of date indicators.
		/// </summary>
		internal void ResetDateIndicators() {
			DateIndicators.Clear();
		}
		#endregion

		#region DefaultSize
		/// <summary>
		/// Returns the default size
		/// </summary>
		protected override Size DefaultSize {
			// Default size when the control is created without an explicit size.
			get { return new Size (260, 160); }
		}
		#endregion

		#region RTL
		/// <summary>
		/// Raised when the gantt flag changes
		/// </summary>
		/// <param name="e"></param>
		protected override void OnRightToLeftChanged(EventArgs e) {
			SetFlag(FlagRightToLeft, RightToLeft == RightToLeft.Yes);
			LayoutScrollBars();
			base.OnRightToLeftChanged(e);
		}
		internal bool IsRightToLeft() {
			return GetFlag(FlagRightToLeft);
		}
		#endregion

		#region Timeline
		/// <summary>
		/// If the TimeLine is changing and event of type scrolling is fired,
		/// the visible time is stored before firing the event. If the change is adjusting
		/// there is no need to store the value since no scrolling will be shown on screen.
		/// </summary>
		protected override void OnTimeLineChanging(TimeLineChangeEventArgs e) {
		    // Only scrolling records the first visible time, and only that recorded time allows
		    // OnTimeLineChanged to blit instead of invalidating everything.
		    base.OnTimeLineChanging(e);
			if (e.EventType == TimeLineEventType.Scrolling) {
				_previousVisibleTime = FirstVisibleTime;
				_previousVisibleTimeIsValid = true;
			} else {
				_previousVisibleTimeIsValid = false;
			}
		}
		/// <summary>
		/// Tests if 2 dates are comptible (the difference between 2 compatible dates in terms of units used for scrolling steps
		/// is an integral).
		/// </summary>
		/// <param name="d1">First date to compare.</param>
		/// <param name="d2">Second date to compare.</param>
		/// <returns></returns>
		bool DateTimeAreCompatible(DateTime d1, DateTime d2) {
			// Tolerance of 1e-9 units. Differences with a fractional part cannot be produced by
			// moving whole pixels, so they force a full repaint.
			double diff= GetUnits(d2, d1);
			double error = Math.Abs(Math.Round(diff)-diff);
			return error < 1e-9;
		}

		/// <summary>
		/// Calls InterInvalidate if the change makes obsolete the whole sheet. Or
		/// invalidates only part of the area if possible. Calls Update afterwise if
		/// the TimeLine is adjusting.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnTimeLineChanged(TimeLineChangeEventArgs e) {
			if (_tooltip != null) {
				_tooltip.SetToolTip(this, null);
				_tooltipObject = null;
				_tooltip.Active = false;
			}
			// A full repaint is needed when the scale changed, when no start time was recorded
			// before the change, when the old and new first times are not a whole number of units
			// apart, or when there is no window handle to scroll.
			if (e.EventType == TimeLineEventType.ConversionChanged || !_previousVisibleTimeIsValid
				|| !this.DateTimeAreCompatible(_previousVisibleTime, e.FirstVisibleTime)
				|| !this.IsHandleCreated
			) {
				this.InternalInvalidate();
			} else {
				// The shift is measured in the time line's units and compared with the width of
				// the time rectangle in pixels. The existing pixels are blitted only when part of
				// the old view stays visible.
				double diff = GetUnits(e.FirstVisibleTime, _previousVisibleTime);
				long diffRound = (long) Math.Round(diff);

				if (diffRound != 0) {
					Rectangle r = this.TimeRectangle;
					if (Math.Abs(diffRound) < r.Width) {
						// In right-to-left layout later times are to the left, so the blit
						// direction is reversed.
						if (this.IsRightToLeft()) {
							diffRound = -diffRound;
						}
						RECT rr = new RECT (r);
                        UnsafeNativeMethods.ScrollWindow(this.Handle, (int)diffRound, 0, ref rr, ref rr);
					} else {
						this.InternalInvalidate();
					}
				}
			}
			if (TimeLine.Adjusting) {
			    this.Update();
			}
			// The recorded start time is good for one change only. The next change must come
			// through OnTimeLineChanging with a Scrolling event again before a blit is allowed.
			_previousVisibleTimeIsValid = false;
			if (e.EventType == TimeLineEventType.ConversionChanged) {
				OnVisibleDurationChanged(EventArgs.Empty);
			}
			this.RaiseTimeLineChanged(e);
        }
#endregion
#region Scrollbars

		// Code for handling instantiation of scrollbars

		void CreateScrollBars() {
			SetFlag(FlagVScrollBarVisible, false);
			_vScrollBarVisibility = ScrollBarVisibility.Auto;
            _vScrollBar = new InternalVScrollBar();
			_vScrollBar.Cursor = Cursors.Default;
			_vScrollBar.ValueChanged += new EventHandler(this.HandleVerticalScroll);
			_vScrollBar.Scroll += new ScrollEventHandler(HandleVerticalScrollBarScroll);

			SetFlag(FlagHScrollBarVisible, true);
			_hScrollBarVisibility = ScrollBarVisibility.Auto;
			_hScrollBar = new TimeScrollBar(this);
			_hScrollBar.Cursor = Cursors.Default;
			this.Controls.AddRange(new Control[] { _vScrollBar, _hScrollBar });
		}

		protected override void OnTimeRectangleChanged(EventArgs e) {
			// The cached time rectangle is invalidated first so that handlers and UpdateScroll see
			// the new size.
			SetFlag(FlagTimeRectangleValid, false);
			base.OnTimeRectangleChanged(e);
			UpdateScroll();
        }

		// Code needed for handling time rectangle management

		public override Rectangle TimeRectangle {
			get {
				// While printing, the time rectangle is the printing context's client rectangle,
				// independent of the scrollbars.
				if (_printing) {
					return this.PrintingContext.ClientRect;
				}

				// The time rectangle is cached until OnTimeRectangleChanged clears the valid flag.
				// Bar visibility and right-to-left changes must go through that method, or a stale
				// rectangle is returned.
				if ((_flags & (FlagTimeRectangleValid)) == 0) {
					Rectangle time = base.TimeRectangle;
					if (_hScrollBar != null && GetFlag(FlagHScrollBarVisible)) {
						// Heights and widths are clamped at 0 so that a control smaller than its
						// scrollbars yields an empty rectangle, never a negative one.
						time.Height = Math.Max(0, time.Height - _hScrollBar.Height);
					}
					if (_vScrollBar != null && GetFlag(FlagVScrollBarVisible)) {
						if (IsRightToLeft()) {
							// In right-to-left layout the vertical bar sits on the left, so the
							// time area starts after it.
							time.X = _vScrollBar.Width;
						}
						time.Width = Math.Max(0, time.Width - _vScrollBar.Width);
					}
					_timeRectangle = time;
					SetFlag(FlagTimeRectangleValid, true);
				}
				return _timeRectangle;
			}
		}

		internal override int VerticalOffset {
			get { return _verticalOffset; }
		}

		protected override void OnBorderStyleChanged(EventArgs e) {
			base.OnBorderStyleChanged (e);
			LayoutScrollBars();
			InternalInvalidate();
		}

		protected override void OnCreateControl() {
			base.OnCreateControl ();
			// Bar sizes and layout need the window handle. LayoutScrollBars and UpdateScroll do
			// nothing before it exists.
			_vScrollBar.Width = VScrollBarWidth;
			_hScrollBar.Height = HScrollBarHeight;
			LayoutScrollBars ();
		}

		int VScrollBarWidth {
			get {
				if (!GetFlag(FlagVScrollBarVisible))
					return 0;
				return SystemInformation.VerticalScrollBarWidth;
			}
		}
		int HScrollBarHeight {
			get {
				if (!GetFlag(FlagHScrollBarVisible))
					return 0;
			    return SystemInformation.HorizontalScrollBarHeight;
			}
		}
		/// <summary>
		/// Returns the time scrollbar of the sheet.
		/// </summary>
		[Browsable(false)]
		public TimeScrollBar TimeScrollBar {
			get {
				return _hScrollBar;
			}
		}
		/// <summary>
		/// Returns the scrollbar value for one step of a scroll event. A small step moves by the
		/// height of the adjacent row, not a fixed amount. -1 means "leave the value as is", and
		/// the SmallIncrement case returns it when the top row is already the last one.
		/// </summary>
		int GetNewVScrollBarValue(ScrollEventType type) {
			switch(type) {
				case ScrollEventType.SmallIncrement:
					int index = RowIndexFromPosition (_vScrollBar.Value);
					if (index >= RowCount - 1)
						return -1;
					// Capped at Maximum - LargeChange + 1, the largest value a WinForms scrollbar
					// can take through user interaction.
					return Math.Min(_vScrollBar.Value + GetRowHeight (index), _vScrollBar.Maximum - _vScrollBar.LargeChange + 1);

				case ScrollEventType.SmallDecrement:
					int precindex = RowIndexFromPosition (_vScrollBar.Value);
					if (precindex <= 0)
						return 0;
					// Stepping up uses the height of the row above the current top row, so the
					// step lands exactly on that row's top.
					return Math.Max(0, _vScrollBar.Value - GetRowHeight (precindex - 1));
					
				default:
					// Any other event, such as the end of a thumb drag, snaps the current value to
					// the top of the row holding it. The row index is clamped because
					// RowIndexFromPosition can return RowCount.
					int rowIndex = Math.Max(0, Math.Min(RowIndexFromPosition (_vScrollBar.Value), RowCount - 1));
					return PositionFromRowIndex (rowIndex);
			}
		}

		/// <summary>
		/// While the thumb is dragged, the controller is marked FirstVisibleRowAdjusting so that it
		/// can defer expensive work. The flag is put back to its previous value on EndScroll.
		/// </summary>
		private void HandleVerticalScrollBarScroll (object sender, ScrollEventArgs e) {
			switch (e.Type) {
				case ScrollEventType.SmallDecrement:
				case ScrollEventType.SmallIncrement:
				case ScrollEventType.EndScroll:
					int newValue = GetNewVScrollBarValue (e.Type);
					if (newValue >= 0)
						e.NewValue = newValue;
					// Restores the adjusting state only if this sheet turned it on during the
					// drag.
					if (e.Type == ScrollEventType.EndScroll && RowController != null &&
						RowController.FirstVisibleRowAdjusting) {

						RowController.FirstVisibleRowAdjusting = _oldAdjusting;
					}
					break;
				default:
					if (RowController != null && !RowController.FirstVisibleRowAdjusting) {
						// Saves the controller's own adjusting state once, at the start of a drag.
						// The default branch only runs when the flag is not already set.
						_oldAdjusting = RowController.FirstVisibleRowAdjusting;
						RowController.FirstVisibleRowAdjusting = true;
					}
					break;
			}
		}
		
		private void HandleVerticalScroll(object sender, EventArgs e) {
			// Set while the code writes the scrollbar values itself. The change must not be
			// treated as a user scroll.
			if (GetFlag(FlagSettingVerticalScrollbarValues)) {
				return;
			}
			int toScroll= _vScrollBar.Value;
			try {
				VerticalScrollTo(toScroll, true);
			} catch (Exception ex) {
				UnhandledExceptionEventArgs uee = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(uee);
				VerticalScrollTo(_verticalOffset, true);
			}
		}

		private void UpdateControllerScroll() {
			if (RowController != null) {
				if (RowController.FirstVisibleRow != FirstVisibleRow)
					RowController.FirstVisibleRow = FirstVisibleRow;
			}
		}

		/// <summary>
		/// Gets or sets the visibility of the vertical scrollbar.
		/// </summary>
		[DefaultValue(ScrollBarVisibility.Auto),
		Category("Layout"),
		Localizable(true),
		Browsable(true),
		Description("The visibility of the vertical scrollbar.")]
		public ScrollBarVisibility VScrollBar {
			get {
				return _vScrollBarVisibility;
			}
			set {
				_vScrollBarVisibility = value;
				UpdateScroll();
			}
		}
		/// <summary>
		/// Gets or sets the visibility of the horizontal scrollbar.
		/// </summary>
		[DefaultValue(ScrollBarVisibility.Auto),
		Category("Layout"),
		Localizable(true),
		Browsable(true),
		Description("The visibility of the horizontal scrollbar.")]
		public ScrollBarVisibility HScrollBar {
			get {
				return _hScrollBarVisibility;
			}
			set {
				_hScrollBarVisibility = value;
				// None detaches the sheet from the time scrollbar so that the bar no longer drives
				// the time line.
				if (_hScrollBarVisibility == ScrollBarVisibility.None)
					_hScrollBar.TimeScrollable = null;
				else
					_hScrollBar.TimeScrollable = this;
				UpdateScroll();
			}
		}

		void UpdateScrollBarForcedVisibility(ScrollBarVisibility visibility, ushort flag) {
			switch(visibility) {
				case ScrollBarVisibility.Visible: SetFlag(flag, true); break;
				case ScrollBarVisibility.None: SetFlag(flag, false); break;
			}
		}

		// Vertical scrollbar computations

		private int GetVisibleHeight() {
			return Math.Max(0, TimeRectangle.Height);
		}

		/// <summary>
		/// Uses base.TimeRectangle and subtracts the horizontal bar explicitly. The cached
		/// TimeRectangle already depends on the vertical bar's visibility, which is what is being
		/// decided here.
		/// </summary>
		bool IsVerticalScrollBarNeeded() {
			if (RowCount == 0)
				return false;
			int height = base.TimeRectangle.Height - HScrollBarHeight;
			return (height > 0) && (GetRowHeightSum() > height);
		}

		bool IsHorizontalScrollBarNeeded() {
			return true;
		}

		void UpdateScrollBarVisibility() {
			if (_vScrollBar == null || _hScrollBar == null) {
				return;
			}
			bool vScrollBarVisible = GetFlag(FlagVScrollBarVisible);
			bool hScrollBarVisible = GetFlag(FlagHScrollBarVisible);
			// When both bars are automatic, both flags are cleared first so that each need is
			// evaluated without the space the other bar takes.
			if (_hScrollBarVisibility == ScrollBarVisibility.Auto && _vScrollBarVisibility == ScrollBarVisibility.Auto) {
				SetFlag(FlagVScrollBarVisible, false);
				SetFlag(FlagHScrollBarVisible, false);
				bool horiz = IsHorizontalScrollBarNeeded();
				bool vert = IsVerticalScrollBarNeeded();
				if (horiz || vert) {
					if (horiz && vert != false)
					{
						SetFlag(FlagVScrollBarVisible, true);
						SetFlag(FlagHScrollBarVisible, true);
					}
					else if (horiz) {
						SetFlag(FlagHScrollBarVisible, true);
						// Re-evaluated after the horizontal bar was made visible, because that bar
						// reduces the height available to the rows.
						SetFlag(FlagVScrollBarVisible, IsVerticalScrollBarNeeded());
					} else if (vert) {
						SetFlag(FlagVScrollBarVisible, true);
						SetFlag(FlagHScrollBarVisible, IsHorizontalScrollBarNeeded());
					}
				}
			}
			else if (_hScrollBarVisibility == ScrollBarVisibility.Auto) {
				UpdateScrollBarForcedVisibility(_vScrollBarVisibility, FlagVScrollBarVisible);
				SetFlag(FlagHScrollBarVisible, IsHorizontalScrollBarNeeded());
			}
			else if (_vScrollBarVisibility == ScrollBarVisibility.Auto) {
				UpdateScrollBarForcedVisibility(_hScrollBarVisibility, FlagHScrollBarVisible);
				SetFlag(FlagVScrollBarVisible, IsVerticalScrollBarNeeded());
			}
			else {
				UpdateScrollBarForcedVisibility(_vScrollBarVisibility, FlagVScrollBarVisible);
				UpdateScrollBarForcedVisibility(_hScrollBarVisibility, FlagHScrollBarVisible);
			}
			// Layout, time rectangle and repaint are only redone when a bar actually appeared or
			// disappeared. Without this, every scroll update would relayout.
			if (vScrollBarVisible != GetFlag(FlagVScrollBarVisible)
				|| hScrollBarVisible != GetFlag(FlagHScrollBarVisible)) {
				_vScrollBar.Width = VScrollBarWidth;
				_hScrollBar.Height = HScrollBarHeight;
				LayoutScrollBars();
				// Raising this clears FlagTimeRectangleValid, so the cached TimeRectangle is
				// recomputed with the new bar sizes.
				OnTimeRectangleChanged(EventArgs.Empty);
				InternalInvalidate();
			}
		}

		/// <summary>
		/// Total content height is the bottom of the last row. Example: rows of 20 and 30 give 20 +
		/// 30 = 50. It is 0 with no rows.
		/// </summary>
		int GetRowHeightSum() {
			int height = 0;
			int row = RowCount;
			if (row != 0)
				height = PositionFromRowIndex(row - 1) + GetRowHeight(row - 1);
			return height;
		}

		/// <summary>
		/// Returns or sets the index of the first visible row.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int FirstVisibleRow {
			get {
				return RowIndexFromPosition(_verticalOffset);
			}
			set {
				// 0 is allowed when there are no rows. Otherwise the value must be a valid row
				// index.
				if (value < 0 || (RowCount != 0 && value >= RowCount))
					throw new IndexOutOfRangeException("FirstVisibleRow must be  between 0 and the row count-1");
				int position = PositionFromRowIndex(value);
				// The last rows may not be able to reach the top. The position is capped at the
				// highest scrollbar value, and VerticalScrollTo then snaps it to the row holding
				// that value.
				position = Math.Min(position, _vScrollBar.Maximum - _vScrollBar.LargeChange + 1);
				if (position != _verticalOffset)
					VerticalScrollTo(position, true);
			}
		}
		// scroll the time rect
		void ScrollWindow(int x, int y) {
			RECT rr = new RECT(TimeRectangle);
            UnsafeNativeMethods.ScrollWindow(this.Handle, x, y, ref rr, ref rr);
		}

		void VerticalScrollTo(int value) {
			this.VerticalScrollTo(value, false);
		}

		/// <summary>
		/// Clamps the value to the scrollbar's reachable range and then snaps the offset down to
		/// the top of the row holding it. The sheet therefore never shows a partly hidden first
		/// row. Nothing happens while no row controller is attached.
		/// </summary>
		void VerticalScrollTo(int value, Boolean blit) {
			if (_rowController == null)
				return;
			if (_tooltip != null) {
				_tooltip.SetToolTip(this, null);
				_tooltipObject = null;
				_tooltip.Active = false;
			}
			value = Math.Max(_vScrollBar.Minimum, value);
			value = Math.Min(_vScrollBar.Maximum - _vScrollBar.LargeChange + 1, value);
			// Writing Value raises ValueChanged. The flag makes HandleVerticalScroll return early
			// so that it does not call back into this method.
			SetFlag(FlagSettingVerticalScrollbarValues, true);
			try {
				_vScrollBar.Value = value;
			}
			finally {
				SetFlag(FlagSettingVerticalScrollbarValues, false);
			}
			int row = Math.Max(0, Math.Min(RowIndexFromPosition (value), RowCount - 1));
			int position = PositionFromRowIndex (row);
			int oldVerticalOffset = _verticalOffset;
			// The scrollbar value may be off a row boundary, but the offset only changes when the
			// snapped row top differs.
			if (position == oldVerticalOffset)
				return;
			// The row controller may reject the new first row. The offset is restored before
			// rethrowing so that it stays consistent with the controller.
			try {
				_verticalOffset = position;
				_rowController.FirstVisibleRow = FirstVisibleRow;
			}
			catch (Exception) {
				_verticalOffset = oldVerticalOffset;
				throw;
			}
			// Blitting moves the pixels already on screen by the offset difference, so only the
			// exposed strip is repainted. Update then paints that strip at once, which keeps a
			// drag visually in step.
			if (blit || _rowController.FirstVisibleRowAdjusting) {
				ScrollWindow(0, oldVerticalOffset - position);
			} else {
				InternalInvalidate();
			}
			if (blit || _rowController.FirstVisibleRowAdjusting) {
				Update ();
			}
		}

		/// <summary>
		/// Recomputes the scrollbar range so that the largest reachable value, Maximum -
		/// LargeChange + 1, is the top of a row. Scrolling then always ends on a row boundary.
		/// Example: three 20-pixel rows and 50 visible pixels give a sum of 60 and diff = 10. That
		/// offset falls in row 0, so max grows by 20 - 10 + 0 - 1 = 9 to 69. LargeChange is 50, so
		/// the highest value is 69 - 50 + 1 = 20, which is the top of row 1.
		/// </summary>
		void UpdateVerticalScroll() {
			int rowcount = RowCount;
			int minimum = 0;
			int value = _vScrollBar.Value;
			int visibleHeight = GetVisibleHeight();
			int rowHeightSum = GetRowHeightSum();
			int max = rowHeightSum;
			int largeChange = visibleHeight;
			if (rowHeightSum > visibleHeight)
			{
				int diff = rowHeightSum - visibleHeight;
				int index = RowIndexFromPosition(diff);
				if (rowcount != 0 && index < rowcount) {
					// Extends max by the part of the row at 'diff' that lies above diff, minus one
					// because of the inclusive Maximum. When diff is already a row top, this is
					// the row height minus one, not zero.
					max += Math.Max(0, GetRowHeight(index) - diff + PositionFromRowIndex(index) - 1);
				}
			}
			// When everything fits, LargeChange is capped at max + 1. The scrollbar's reachable
			// range is then the single value 0.
			if (largeChange > max + 1)
			{
				largeChange = max + 1;
			}
			if (value > max - largeChange + 1) {
				value = max - largeChange + 1;
			}
			value = Math.Max(minimum , Math.Min(max, value));
			
			SetFlag(FlagSettingVerticalScrollbarValues, true);
			if (_vScrollBar.Minimum != minimum) {
				_vScrollBar.Minimum = minimum;
			}
			if (_vScrollBar.Maximum != max) {
				_vScrollBar.Maximum = max;
			}
			if (_vScrollBar.LargeChange != largeChange) {
				_vScrollBar.LargeChange = largeChange;
			}
			if (_vScrollBar.Value != value) {
				_vScrollBar.Value = value;
			}
			_vScrollBar.SmallChange = 0;
			// LargeChange equals max + 1 exactly when all rows fit, so the bar is disabled in that
			// case.
			_vScrollBar.Enabled = largeChange != max + 1;
			int rowIndex = RowIndexFromPosition(value);
			// Realigns the offset to the row that holds the clamped value. This runs while
			// FlagSettingVerticalScrollbarValues is still set, which keeps HandleVerticalScroll
			// from acting on the value change again.
			VerticalScrollTo(PositionFromRowIndex(rowIndex));

			SetFlag(FlagSettingVerticalScrollbarValues, false);
		}
		/// <summary>
		/// Updates the scrollbar or controller scroll after the vertical lines have been changed.
		/// </summary>
		internal void UpdateScroll() {
			if (_vScrollBar == null || _hScrollBar == null || !IsHandleCreated)
				return;
			UpdateScrollBarVisibility();
			UpdateVerticalScroll();
		}
		/// <summary>
		/// Scrolls the vertical scrollbar so that the row is visible.
		/// </summary>
		/// <param name="rowIndex">Index of the row. 
		/// Row indexes start at 0 everywhere Gantt sheets are shown.</param>
		public void EnsureRowVisible(int rowIndex) {
			// Scrolls the least amount needed. A row above the view becomes the first row. A row
			// below it is brought to the bottom edge, then pushed down to the next row boundary so
			// that the top row is not partly hidden. A row already fully visible leaves the scroll
			// unchanged.
			if (rowIndex < 0 || rowIndex >= RowCount)
				throw new IndexOutOfRangeException("rowIndex is not a valid index");
			int rowPosition = PositionFromRowIndex(rowIndex);
			int delta = rowPosition - _verticalOffset;
			int destPostion = 0;
			if (delta <= 0) {
				destPostion = rowPosition;
			} else {
				int rowHeight = GetRowHeight(rowIndex);
				int rowBottom = delta + rowHeight;
				int visibleHeight = GetVisibleHeight();
				if (visibleHeight > 0 && rowBottom > visibleHeight) {
					int rowCount = this.GetRowHeightSum();
					// The offset at which the row's bottom meets the bottom of the view.
					destPostion = rowPosition - visibleHeight + rowHeight;
					int index = RowIndexFromPosition(destPostion);
					// If that offset falls inside another row, it is moved to the top of the next
					// row so that the view starts on a boundary. The target row may then sit
					// slightly above the bottom edge.
					if (index != rowIndex) {
						destPostion += Math.Max(0,
							GetRowHeight(index) - (destPostion - PositionFromRowIndex(index)));
					}
				} else {
					return;
				}
			}
			this.VerticalScrollTo(destPostion, true);
		}

		void LayoutScrollBars() {
			if (_vScrollBar == null || _hScrollBar == null || !this.IsHandleCreated)
				return;
			Size size = ClientSize;
			_vScrollBar.SuspendLayout();
			_hScrollBar.SuspendLayout();
			if (!this.IsRightToLeft()) {
				_hScrollBar.Location = new Point (0, size.Height - HScrollBarHeight);
				_vScrollBar.Location = new Point (size.Width - VScrollBarWidth, 0);
			} else {
				_hScrollBar.Location = new Point (VScrollBarWidth, size.Height - HScrollBarHeight);
				_vScrollBar.Location = new Point (0, 0);
			}
			// Each bar stops short of the other bar's space, and sizes are clamped at 0.
			_hScrollBar.Width = Math.Max(0, size.Width - VScrollBarWidth);
			_vScrollBar.Height = Math.Max(0, size.Height - HScrollBarHeight);
			_vScrollBar.ResumeLayout();
			_hScrollBar.ResumeLayout();
			
		}

		protected override void OnSystemColorsChanged(EventArgs e) {
			base.OnSystemColorsChanged (e);
			if (_hScrollBar == null || _vScrollBar == null)
				return;
			// A hidden bar reports 0 and keeps its current size. Only visible bars take the new
			// system metric.
			int tmpHorz = this.HScrollBarHeight;
			if (tmpHorz != 0 ) {
				_hScrollBar.Height = tmpHorz;
			}
			int tmpVert = this.VScrollBarWidth; 
			if (tmpVert != 0) {
				_vScrollBar.Width = tmpVert;
			}
			this.UpdateScroll();
			this.LayoutScrollBars();
 			OnTimeRectangleChanged(EventArgs.Empty);
		}
		
		
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
			base.SetBoundsCore (x, y, width, height, specified);
			LayoutScrollBars ();
		}

#endregion
#region TimeGrids

		/// <summary>
		/// Creates and adds to the Grids default grids of the left rectangle.
		/// </summary>
		protected virtual void CreateDefaultGrids() {
			TimeGrid grid = new DefaultTimeGrid();
			TimeGrids.Add(grid);
			grid = new WorkingTimesGrid();
			TimeGrids.Add(grid);
		}

		/// <summary>
		/// Gets the collection of <see cref="TimeGrid"/> that lie on the bottom of the time
		/// rectangle.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.TimeGridCollectionEditor), typeof(UITypeEditor)),
		Category("Appearance"),
		MergableProperty(false),
		Description("The collection of vertical grids.")]
		public TimeGridCollection TimeGrids {
			get	{ return _grids; }
		}

		/// <summary>
		/// Indicates if the grids have changed.
		/// </summary>
		/// <returns></returns>
		internal Boolean ShouldSerializeTimeGrids() {
			return _gridsModified;
		}
		/// <summary>
		/// Returns true if the grids were modified.
		/// </summary>
		/// <returns></returns>
		internal Boolean IsGridsModified() {
			return _gridsModified;
		}

		Boolean InternalDesignMode {
			get	{
				ISite site = this.DesignSite;
				return site != null && site.DesignMode;
			}
		}

		ISite DesignSite {
			get	{
				if (_designHost != null)
					return _designHost.Site;
				return this.Site;
			}
		}

		internal void ForgetGridModification (Boolean forget) {
			_forgetGridModif = forget;
		}
		
		/// <summary>
		/// Grids changed at design time are added to the design container if they have no site yet.
		/// ForgetGridModification suppresses this, and the modified flag, during a reset.
		/// </summary>
		internal override void TimeGridChanged(TimeGrid grid) {
			if (!_forgetGridModif) {
				ISite site = this.DesignSite;
				if (site != null) {
					foreach (TimeGrid tgrid in TimeGrids) {
						if (tgrid.Site == null) {
							site.Container.Add(tgrid);
						}
					}
				}
				_gridsModified = true;
			}
			base.TimeGridChanged(grid);
		}

		/// <summary>
		/// Resets the grids to the empty collection and recreates the default grids.
		/// This method is called by Visual Studio in the form:
		/// <code>
		/// System.ComponentModel.Design.DesignerTransaction t = host.CreateTransaction();
		/// try {
		///  TimeGrid[] grids = new TimeGrid[ganttSheetGrid.TimeGrids.Count];
		///  ganttSheetGrid.TimeGrids.CopyTo(grids, 0);
		///  ganttSheetGrid.ResetTimeGrids();
		///  foreach(TimeGrid timeGrid in grids) {
		///   if (timeGrid.Site != null) timeGrid.Dispose();
		///  }
		///  foreach(TimeGrid timeGrid in ganttSheetGrid.TimeGrids) {
		///   if (timeGrid.Site != null) timeGrid.Site.Container.Remove(timeGrid);
		///  }
		/// } 
		/// finally {
		///  t.Commit();
		/// }
		/// </code>
		/// See DateIndicatorCollectionEditor source code for the same transaction with
		/// date indicators.
		/// </summary>
		/// <seealso cref="ILOG.Views.Gantt.Windows.Forms.TimeGrids"/>
		internal void ResetTimeGrids()	{
			// The flag is set during the reset so that clearing and recreating the grids is not
			// recorded as a user change. The finally block always clears it again.
			ForgetGridModification (true);
			try {
				TimeGrid[] grids = new TimeGrid[TimeGrids.Count];
				TimeGrids.CopyTo(grids, 0);
				TimeGrids.Clear();
				CreateDefaultGrids();
				_gridsModified = false;
				// Only at design time are old sited grids disposed and the new defaults removed
				// from the container, matching the designer transaction.
				if (InternalDesignMode) {
					foreach (TimeGrid timeGrid in grids) {
						if (timeGrid.Site != null) timeGrid.Dispose();
					}
					foreach (TimeGrid timeGrid in TimeGrids) {
						if (timeGrid.Site != null) timeGrid.Site.Container.Remove(timeGrid);
					}
				}
			} finally {
				ForgetGridModification (false);
			}
		}
        #endregion

#region Time snapping
        /// <summary>
        /// Gets or sets the time unit used for snapping date and time values.
        /// </summary>
        [Category("Behavior"),
		Description("The time unit used for snapping date and time values."),
		DefaultValue(TimeUnit.Hour)]
		public TimeUnit SnapUnit {
			get { return _snapUnit; }
			set {
				_snapUnit = value;
				// TimeUnit.None turns snapping off by clearing the controller. Any other unit
				// snaps to whole multiples of one unit. Setting SnapController afterward replaces
				// this.
				_snapController = 
					(_snapUnit == TimeUnit.None) ? (ITimeIterator)null : new DefaultTimeIterator(_snapUnit, 1);
			}
		}

		/// <summary>
		/// Gets  or sets the TimeIterator used to find the closest time when doing
		/// time snapping.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public ITimeIterator SnapController {
			get { return _snapController; }
			set { _snapController = value; }
		}

		/// <summary>
		/// Returns the closest time according to the SnapUnit property of GanttSheet.
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		protected virtual DateTime SnapTime(DateTime time) {
			// Picks the nearer of the surrounding iterator times. A tie goes to the later time.
			// With no snap controller the time is returned as is.
			if (_snapController != null) {
				DateTime prev = _snapController.GetPreviousTime(time);
				DateTime next = _snapController.GetNextTime(time);
				TimeSpan diff1 = (time - prev);
				TimeSpan diff2 = (next - time);
				time = ((diff1 < diff2) ? prev : next);
			}
			return time;
		}

		/// <summary>
		/// Returns the closest time according to the time style passed in argument
		/// or otherwise according to the SnapUnit property of GanttSheet.
		/// </summary>
		/// <param name="style">Style of the activity.</param>
		/// <param name="time">Current time to snap</param>
		/// <param name="obj">Edited activity</param>
		/// <param name="action">Edit action. If due to interactive modification this value is either
		/// ActivityBarStyle.EditAction.FromProperty or ActivityBarStyle.EditAction.ToProperty.</param>
		/// <returns></returns>
		protected virtual DateTime SnapTime(DateTime time, object obj, ActivityBarStyle style, 
			ActivityBarStyle.EditAction action) 
		{
			// A style that handles snapping itself takes precedence. The sheet's SnapUnit only
			// applies when the style returns false or no style is given.
			bool b = (style != null) ? style.SnapTime(obj, action, ref time) : false;
			if (!b) time = SnapTime(time);
			return time;
		}
        #endregion

        #region TimeBounds + TimeMargin

        /// <summary>
        /// Sets the scrolling time bounds of the Gantt sheet
        /// from a range object.
        /// </summary>
        [Category("Data"),
		Description("The scrolling time bounds of the Gantt sheet."),
		RefreshProperties(RefreshProperties.All)]
        public ITimeRange TimeBounds {
            get	{ return _hScrollBar.TimeRange; }
            set {
				// A default range created by the sheet is tied to the model and is detached before
				// it is replaced.
				if (_defaultTimeBounds && TimeBounds is GanttTimeRange) {
					( (GanttTimeRange) TimeBounds).GanttModel = null;
				}
                // Null means "use a default range". Only an explicitly set range is serialized.
                _defaultTimeBounds = (value == null);
                if (_defaultTimeBounds) value = CreateDefaultTimeRange();
                _hScrollBar.TimeRange = value;
            }
        }

        /// <summary>
        /// Creates the default time range object
        /// </summary>
        /// <returns></returns>
        protected virtual ITimeRange CreateDefaultTimeRange() {
            return new TimeRange();
        }

        internal bool ShouldSerializeTimeBounds() {
            return (!_defaultTimeBounds);
        }

        internal void ResetTimeBounds() {
            TimeBounds = null;
        }
		
        /// <summary>
        /// Represents the right and left margin for time scrolling.
        /// The default, and recommended, value is 50 (pixels).
        /// </summary>
		[Category("Behavior"),
		Description("The right and left margin for time scrolling."),
		Localizable(true),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(50)]
        public int TimeMargin {
            get	{ return _hScrollBar.TimeMargin; }
            set { _hScrollBar.TimeMargin = value; }
        }

		#endregion
		#region RowController

		/// <summary>
		/// Gets or sets the controller of this Gantt chart.
		/// </summary>
		[DefaultValue(null),
		Category("Data"),
		Description("The row controller.")]
		public IGanttRowController RowController {
			get { return _rowController; }
			set {
				if (value != _rowController) {
					// The Disposed handler is moved to the new controller so that disposing it
					// detaches it from this sheet.
					if (_rowController is IComponent) {
						((IComponent)_rowController).Disposed -= new EventHandler(this.DetachRowController);
					}
					OnGanttRowControllerChanging(value);
					_rowController = value;
					if (_rowController is IComponent) {
						((IComponent)_rowController).Disposed += new EventHandler(this.DetachRowController);
					}
					OnGanttRowControllerChanged();
				}
			}
		}

		private void DetachRowController(object sender, EventArgs e) {
			this.RowController = null;
		}

		/// <summary>
		/// Gets the model of the <see cref="RowController"/>. 
		/// </summary>
		[Browsable(false)]
		public IGanttModel GanttModel {
			get {
				if (_rowController == null)
					return null;
				return _rowController.GanttModel;
			}
		}
		/// <summary>
		/// Occurs when the values of the rows are changing.
		/// </summary>
		/// <param name="rowController"></param>
		protected virtual void OnGanttRowControllerChanging(IGanttRowController rowController) {
			// Unsubscribes from the old controller before the field changes.
			// OnGanttRowControllerChanged subscribes to the new one afterward.
			if (_rowController != null) {
				_rowController.RowControllerChanged -= new RowControllerChangeEventHandler(this.RowControllerChanged);
				_rowController.GanttModelChanging -= new EventHandler(this.GanttModelChanging);
				_rowController.GanttModelChanged -= new EventHandler(this.GanttModelChanged);
			}
			OnGanttModelChanging();
		}
		/// <summary>
		/// Occurs when the <see cref="RowController"/>'s model is changing.
		/// </summary>
		protected virtual void OnGanttModelChanging() {
			// The default time bounds follow the model. They are detached here and reattached in
			// OnGanttModelChanged.
			if (_defaultTimeBounds && TimeBounds is GanttTimeRange) {
				((GanttTimeRange)TimeBounds).GanttModel = null;
			}
			if (GanttModel != null) {
				GanttModel.ActivitiesChanged -= new ActivitiesChangeEventHandler(ActivitiesChanged);
			}
		}
		/// <summary>
		/// Removed activities and all their descendants are dropped from the non-editable set so
		/// that it holds no activities outside the model.
		/// </summary>
		private void ActivitiesRemoved(System.Collections.ICollection activities) {
			foreach (IActivity activity in activities) {
				ResetNonEditableActivities(activity);
				if (activity.ChildActivities.Count != 0) {
					ActivitiesRemoved(activity.ChildActivities);
				}
			}
		}
		private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e) {
			switch(e.Action) {
				case ActivitiesAction.Delete: 
					ActivitiesRemoved(e.Children);
					break;
				case ActivitiesAction.Add:  
					break;
				default:
					// We must reset the non editable activities when the parent
					// or constraints are edited.
					this.ResetNonEditableActivities(true);
					break;
			}
		}

		/// <summary>
		/// Occurs after the <see cref="RowController"/> property has been changed.
		/// </summary>
		protected virtual void OnGanttRowControllerChanged() {
			RefreshFromRowController();
			if (_rowController != null) {
				_rowController.RowControllerChanged += new RowControllerChangeEventHandler(this.RowControllerChanged);
				_rowController.GanttModelChanging += new EventHandler(this.GanttModelChanging);
				_rowController.GanttModelChanged += new EventHandler(this.GanttModelChanged);
				// Aligns the sheet's scroll with the new controller's first visible row. This
				// throws if that row is outside the new row count.
				FirstVisibleRow = _rowController.FirstVisibleRow;
			}
			OnGanttModelChanged();
		}
		/// <summary>
		/// Occurs after the GanttRowController's model is changed.
		/// </summary>
		protected virtual void OnGanttModelChanged() {
			ResetActivityBarStylesCache ();
			ResetNonEditableActivities (false);
			if (_defaultTimeBounds && TimeBounds is GanttTimeRange) {
				((GanttTimeRange)TimeBounds).GanttModel = GanttModel;
			}
			if (GanttModel != null) {
				GanttModel.ActivitiesChanged += new ActivitiesChangeEventHandler(ActivitiesChanged);
			}
		}
		void GanttModelChanging(object sender, EventArgs e) {
			OnGanttModelChanging();
		}
		void GanttModelChanged(object sender, EventArgs e) {
			OnGanttModelChanged();
		}

		/// <summary>
		/// The sheet mirrors the controller's rows. Every change to the controller's rows must be
		/// reported here, or row positions and the scroll range drift from the controller.
		/// </summary>
		private void RowControllerChanged(object sender, RowControllerChangeEventArgs e) {
			switch (e.Action) {
				case RowControllerAction.Add:
					if (e.RowCount == 0)
						return;
					// Values are read from the controller after it has inserted them, at e.Row
					// onward.
					object[] values2 = new object[e.RowCount];
					for (int i = 0; i < e.RowCount; i++) {
						values2[i] = RowController.GetValueAt(e.Row + i);
					}
					InsertRows(e.Row, values2);
					break;
				case RowControllerAction.Delete:
					if (e.RowCount == 0)
						return;
					this.RemoveRows(e.Row, e.RowCount);
					break;
				case RowControllerAction.Init:
					this.RefreshFromRowController();
					break;
				case RowControllerAction.RowHeight:
					SetRowHeight(e.Row, e.Height);
					break;
				case RowControllerAction.FirstVisibleRow:
					this.FirstVisibleRow = RowController.FirstVisibleRow;
					break;
				case RowControllerAction.Selection:
						//Update the selected rows so that the newly selected rows are painted selected.
					if (ShowSelectedRows) {
						for (int i = 0; i < e.RowCount; i++) {
							InvalidateRow(e.Row + i);
						}
						if (RowController.SelectionAdjusting) {
							this.Update();
						}
					}
					break;
			}
		}
		#endregion
		#region Row management

		#region Row positions

		/// <summary>
		/// Accepts rowIndex == RowCount and returns the bottom of the last row for it. Any other
		/// index must be in range, because the row list indexer is used directly. With no rows the
		/// result is always 0.
		/// </summary>
		int PositionFromRowIndex(int rowIndex) {
			int nRows = RowCount;
			if (nRows == 0)
				return 0;
			if (rowIndex == nRows) {
				GanttSheetRow r = GetRow(nRows - 1);
				return r.position + r.Height;
			} else {
				return GetRow(rowIndex).position;
			}
		}

		/// <summary>
		/// Binary search over the row tops. It returns the row whose span [position, next) holds
		/// 'position'. For a position at or past the bottom of the last row it returns RowCount,
		/// not RowCount - 1, so callers clamp or test against RowCount. Example: rows of 20, 30 and
		/// 10 pixels have tops 0, 20 and 50. Position 25 gives row 1, position 60 gives 3, and a
		/// negative position gives 0. It relies on 'position' being kept ascending by
		/// RecomputeRowPositions.
		/// </summary>
		internal int RowIndexFromPosition(int position) {
			int nRows = RowCount;
			if (nRows == 0)
				return 0;
			int low = 0;
			int high = nRows;
			while (high > low) {
				int mid = (low + high) / 2;
				int next;
				// The last row has no successor, so its bottom edge is computed from its own
				// position and height.
				if (mid + 1 == nRows) {
					GanttSheetRow r = GetRow(mid);
					next = r.position + r.Height;
				}
				else {
					next = GetRow(mid + 1).position;
				}
				if (position < next)
					high = mid;
				else
					low = mid + 1;
			}
			return low;
		}

		internal GanttSheetRow GetRow(int index) {
			return _rows[index];
		}

		/// <summary>
		/// Row tops are cumulative, so every row from 'index' on must be recomputed after any
		/// insert, removal or height change. Row 0 always starts at 0.
		/// </summary>
		private void RecomputeRowPositions(int index) {
			GanttSheetRow previousRow = (index == 0) ? null : _rows[index - 1];
			int count = RowCount;
			for (int i = index; i < count; i++) {
				GanttSheetRow r = _rows[i];
				r.position = previousRow == null ? 0 : previousRow.position + previousRow.Height;
				previousRow = r;
			}
		}
		#endregion
		#region Row heights
		/// <summary>
		/// Gets the total number of rows.
		/// </summary>
		[Browsable(false)]
		public int RowCount {
			get { return _rows.Count; }
		}
		/// <summary>
		/// Gets the height of the specified row (in pixels)
		/// </summary>
		/// <param name="rowIndex">The index of the row.</param>
		/// <returns></returns>
		public int GetRowHeight(int rowIndex) {
			if (rowIndex < 0 || rowIndex >= RowCount) {
				throw new IndexOutOfRangeException("rowIndex must be between 0 and RowCount-1");
			}
			return GetRow(rowIndex).Height;
		}

		/// <summary>
		/// Sets the height of the specified row (in pixels)
		/// </summary>
		/// <param name="rowIndex">The index of the row.</param>
		/// <param name="newHeight">The new height of the row.</param>
		public void SetRowHeight(int rowIndex, int newHeight) {
			if (rowIndex < 0 || rowIndex >= RowCount) {
				throw new IndexOutOfRangeException("rowIndex must be between 0 and RowCount-1");
			}
			if (newHeight < 0) {
				throw new ArgumentOutOfRangeException("newHeight", "row height must be a positive integer");
			}
			// Returns early when the height is unchanged. RowControllerChanged calls this method
			// for RowHeight notifications, so the controller call below does not loop once the
			// heights agree.
			int old = GetRowHeight(rowIndex);
			if (old != newHeight) {
				_rows[rowIndex].Height = newHeight;
				// Only rows after the resized one move.
				RecomputeRowPositions(rowIndex + 1);
				UpdateScroll();
				InternalInvalidate();
				// The controller is told last, after the sheet's own state is consistent. This
				// method requires a row controller.
				_rowController.SetRowHeight(rowIndex, newHeight);
			}
		}
		#endregion

		#region Row adding

		private void RemoveAllRows() {
			_rows.Clear();
			UpdateScroll();
			this.InternalInvalidate();
		}

		/// <summary>
		/// Row heights come from the controller at the insertion indexes. The controller must
		/// already contain the new rows when this runs.
		/// </summary>
		private void InsertRows(int index, object[] nodes) {
			int top = index;
			ArrayList l = new ArrayList (nodes.Length);
			foreach (object o in nodes) {
				int height = _rowController.GetRowHeight (top);
				GanttSheetRow row = _rows.NewInstance (height, o);
				l.Add(row);
				top++;
			}
			_rows.InsertRange(index, l);
			RecomputeRowPositions(index);
			UpdateScroll();
			InternalInvalidate();
		}

		private void RemoveRows(int index, int length) {
			_rows.RemoveRange(index, length);
			RecomputeRowPositions(index);
			UpdateScroll();
			InternalInvalidate();
		}

		private void RefreshFromRowController() {
			RemoveAllRows();
			IGanttRowController rc = this.RowController;
			if (rc != null) {
				int rowCount = rc.RowCount;
				if (rowCount != 0) {
					int top = 0;
					// Capacity is raised up front so that the bulk add does not grow the list
					// repeatedly.
					if (((System.Collections.CollectionBase)_rows).Capacity < rowCount) {
						((System.Collections.CollectionBase)_rows).Capacity = rowCount;
					}
					System.Collections.ArrayList l = new ArrayList (rowCount);
					for (int i = 0; i < rowCount; i++) {
						object v = rc.GetValueAt (i);
						int height = rc.GetRowHeight (i);
						GanttSheetRow row = this._rows.NewInstance(height, v);
										
						l.Add(row);
						// Positions are accumulated here directly instead of calling
						// RecomputeRowPositions, since rows are added in order from 0.
						row.position = top;
						top += height;
					}
					_rows.AddRange (l);
				}
			}
			// Extra capacity is released unless the row count is at least three times the current
			// capacity.
			if (rc == null || rc.RowCount < 3 * _rows.Capacity) {
				_rows.TrimToSize();
			}

			UpdateScroll();
			InternalInvalidate();
		}
		#endregion

		#region Row services

		/// <summary>
		/// Returns the index of the row at a given position.
		/// </summary>
		/// <remarks>
		/// This method returns the index of the row which contains the
		/// specified (client-area based) position. If the position is
		/// outside the Gantt client area, this method returns -1.
		/// </remarks>
		/// <param name="position">
		/// The candidate position in the client area.
		/// </param>
		public int RowFromPosition(int position) {
			// Converts a client y to a content offset by adding the scroll offset and removing the
			// top of the time rectangle. Positions past the last row give -1.
			int index = RowIndexFromPosition(position +
				_verticalOffset - TimeRectangle.Y);
			if (index < 0)
				return -1;
			if (index >= RowCount)
				return -1;
			return index;

		}
		/// <summary>
		/// Gets the position of the row identified by the given
		/// row index.
		/// </summary>
		/// <remarks>
		/// The row position returned is relative to the
		/// <see cref="TimeRectangle"/> of this Gantt sheet.
		/// </remarks>
		/// <param name="rowIndex">
		/// The row index of the row whose position is to
		/// be retrieved.
		/// </param>
		public int GetRowPosition(int rowIndex) {
			// Result is in client coordinates and can be negative or beyond the time rectangle for
			// rows scrolled out of view.
			return TimeRectangle.Y + PositionFromRowIndex(rowIndex) - _verticalOffset;
		}
		/// <summary>
		/// Gets the client area bounds of the row identified by the given
		/// row index.
		/// </summary>
		/// <remarks>
		/// The position of the returned rectangle is relative to the
		/// <see cref="TimeRectangle"/> of this Gantt sheet.
		/// </remarks>
		public Rectangle GetRowBounds(int rowIndex) {
			Rectangle timeRect = TimeRectangle;
			int y = timeRect.Y + PositionFromRowIndex(rowIndex) - _verticalOffset;
			int height = GetRowHeight(rowIndex);
			return new Rectangle(timeRect.X,
				y,
				timeRect.Width,
				height);
		}
		/// <summary>
		/// Invalidates the bounds of the specified row.
		/// </summary>
		/// <param name="rowIndex">Index of the row</param>
		public void InvalidateRow(int rowIndex)	{
            if (this.CanInvalidate) {
                Rectangle invalidateRect = this.GetRowBounds(rowIndex);
                invalidateRect.Intersect(this.TimeRectangle);
                // Rows that lie entirely outside the time rectangle are not invalidated.
                if (invalidateRect.Width != 0 && invalidateRect.Height != 0) {
                    this.Invalidate(invalidateRect);
                }
            }
		}
        #endregion

		#region Row classes
		internal class GanttSheetRow {
			public object node;
			public GanttSheet sheet;
			int height;
			public int position;

			public GanttSheetRow(GanttSheet sheet, int height, object node) {
				this.sheet = sheet;
				this.node = node;
				this.height = height;
			}

			public int Height {
				get { return height; }
				set {
					if (value != height) {
						height = value;
						OnRowHeightChanged();
					}
				}
			}

			protected virtual void OnRowHeightChanged() {
			}
		}

		internal class GanttSheetRowCollection : ILOG.Views.Util.Collections.SimpleCollectionBase {
			GanttSheet _sheet;

			public GanttSheetRowCollection(GanttSheet sheet) {
				_sheet = sheet;
			}

			public GanttSheet Sheet {
				get { return _sheet; }
			}

			public GanttSheetRow this[int index] {
				get { return (GanttSheetRow) List[index]; }
				set { List[index] = value; }
			}

			public virtual GanttSheetRow NewInstance(int height, object node) {
				return new GanttSheetRow(_sheet, height, node);
			}

			public void TrimToSize() {
				InnerList.TrimToSize();
			}
		}
		#endregion
        #endregion		
		#region Activity bar styles

		/// <summary>
		/// Creates the default activity bar styles. The default implementation creates none.
		/// </summary>
		protected virtual void CreateDefaultBarStyles() {
		}

		/// <summary>
		/// Occurs when the style collection is changed.
		/// </summary>
		void BarStylesChanged(object sender, EventArgs e) {
			_stylesModified = true;
			// Any change to the style collection can change which styles accept an object, so the
			// whole cache is dropped.
			ResetActivityBarStylesCache ();
			InternalInvalidate();
		}
		/// <summary>
		/// Gets the collection of <see cref="ActivityBarStyle">styles for the activities</see> of this Gantt Sheet.
		/// </summary>
		[Description("The collection of styles for activities."),
        Category("Appearance"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Editor("ILOG.Views.Gantt.Windows.Forms.Design.ActivityBarStyleCollectionEditor", 
		 typeof(UITypeEditor)),
		MergableProperty(false)]
		public ActivityBarStyleCollection ActivityBarStyles {
			get	{ return _activityBarStyles; }
		}
		/// <summary>
		/// Returns true if the styles have been modified
		/// </summary>
		/// <returns></returns>
		internal bool ShouldSerializeActivityBarStyles() {
			return _stylesModified;
		}
		/// <summary>
		/// Returns the Gantt sheet held by a Windows Forms or web control, or null.
		/// </summary>
		private static GanttSheet GetGanttSheet(Object instance) {
			// Resolves the sheet held by any Windows Forms or web Gantt control. Unknown objects
			// and null give null.
			if (instance == null) return null;
			else if (instance is GanttSheet) return (GanttSheet) instance;
			else if (instance is ScrollGanttSheet) return ((ScrollGanttSheet)instance).GanttSheet;
			else if (instance is HierarchyChart) return ((HierarchyChart)instance).GanttSheet;
			else if (instance is ILOG.Views.Gantt.Web.UI.GanttSheet) return ((Gantt.Web.UI.GanttSheet)instance).InnerControl;	
			else if (instance is ILOG.Views.Gantt.Web.UI.ScrollGanttSheet) return ((Gantt.Web.UI.ScrollGanttSheet)instance).InnerControl.GanttSheet;
			else if (instance is ILOG.Views.Gantt.Web.UI.HierarchyChart) return ((Gantt.Web.UI.HierarchyChart)instance).InnerControl.GanttSheet;
			else return null;
		}
		
		internal static void SetDesignTimeBarStyles(Object instance, ActivityBarStyleCollection styles, ActivityBarStyleCollection collection) {
			styles.NumberOfLines();
			collection.NumberOfLines();
			styles.Set(collection);
		}

		internal void ResetActivityBarStyles(bool design) {
			ActivityBarStyles.NumberOfLines();
			ActivityBarStyles.Clear();
			CreateDefaultBarStyles();
			ActivityBarStyles.NumberOfLines();
			_stylesModified = false;
		}
		/// <summary>
		/// Reset the activity bar styles.
		/// </summary>
		public void ResetActivityBarStyles() {
			ResetActivityBarStyles(this.DesignMode);
		}
		/// <summary>
		/// Clears the cache that holds the list of applicable styles for each date.
		/// </summary>
		internal void ResetActivityBarStylesCache () {
			_stylesCache.Clear ();
			foreach (ActivityBarStyle style in _activityBarStyles) {
				style.ResetPropertyDescriptors();
			}
		}

		internal void ResetActivityBarStyleCache (object obj) {
			_stylesCache.Remove (obj);
		}

		internal void ResetActivityBarStyleCache (ICollection collection) {
			foreach (object obj in collection) {
				_stylesCache.Remove (obj);
			}
		}

		/// <summary>
		/// Styles are cached per object. The cache must be reset whenever the style list or the
		/// model changes, or stale style lists are returned. BarStylesChanged and
		/// OnGanttModelChanged both reset it.
		/// </summary>
		ActivityBarStyleCollection GetCachedActivityBarStyles (object obj) {
			return (ActivityBarStyleCollection) _stylesCache[obj];
		}

		void AddActivityBarStylesToCache (object obj, ActivityBarStyleCollection styles) {
			_stylesCache[obj] = styles;
		}

		internal ActivityBarStyleCollection InternalGetActivityBarStyles (object obj) {
			return GetActivityBarStyles (obj);
		}

		/// <summary>
		/// Returns all the styles that might apply to the specified object according to the
		/// <see cref="ActivityBarStyle.Accept"/> method.
		/// </summary>
		/// <remarks> This method is called with an activity as an argument by the hit test and
		/// repaint manager.</remarks>
		/// <param name="obj">Activity for which we need styles.</param>
		/// <returns></returns>
		protected virtual ActivityBarStyleCollection GetActivityBarStyles (object obj) {
			// A cached list is returned as is, even when it is empty.
			ActivityBarStyleCollection col = GetCachedActivityBarStyles(obj);
			if (col != null) {
				return col;
			}
			col = new ActivityBarStyleCollection ();
			foreach (ActivityBarStyle style in _activityBarStyles) {
				if (style.Accept (obj)) {
					col.Add (style);
				}
			}
			AddActivityBarStylesToCache(obj, col);
			return col;
		}
		#endregion

		#region GanttSheetPrintContext
		internal class GanttSheetPrintContext : TimeControl.PrintContext {

			public GanttSheetPrintContext (TimePrintContext timeContext, RectangleF clientRect, int rowCount)
				: base (timeContext, Rectangle.Round (clientRect), rowCount)
			{
			}

			public int Width {
				get {
					return this.ClientRect.Width;
				}
			}

			public int FirstVisibleRow {
				get {
					return 0;
				}
			}
		}
		#endregion

		#region Printing

		GanttSheetPrintContext GanttSheetPrintingContext {
			get { return (GanttSheetPrintContext) PrintingContext; }
		}

		/// <summary>
		/// Sets the printing context of the Gantt sheet and performs the print action. For printing with other
		/// objects than a PrintDocument, pass the graphics objects of the PrintPageEventArgs.
		/// </summary>
		/// <param name="pe">Event argument object of the print operation.</param>
		/// <param name="context">The context of the gantt sheet used for all the printed objects of
		/// a GanttSheet (hence all printed gantt sheets on a page).</param>
		/// <param name="bounds">Bounding box of the printed this sheet. This bounding box is 
		/// expressed in the coordinate system of the time.</param>
		public virtual void Print (System.Drawing.Printing.PrintPageEventArgs pe, TimePrintContext context, RectangleF bounds)
		{
			Graphics g = pe.Graphics;
			bool mustEndPrinting = false;
			if (! this.IsPrinting ()) {
				// A printing context is created only if none is active. Only the call that created
				// it clears it.
				PrintingContext = new GanttSheetPrintContext (context, bounds, this.RowCount);
				mustEndPrinting = true;
			}
			try {
				// The order is row backgrounds, grids below rows, row contents, grids on top, then
				// date indicators, so that each layer covers the previous one.
				PaintBackgroundRows (g);
				PaintGrids (g, false);
				PaintRows (g);
				PaintGrids (g, true);
				PaintDateIndicators (g);
			}
			finally {
				if (mustEndPrinting) {
					PrintingContext = null;
				}
			}
		}
		#endregion	
		#region DrawGanttSheetRowEventArgs event handling
		/// <summary>
		/// Occurs when the Gantt sheet draws rows in owner draw mode.
		/// </summary>
		[Description("Occurs when the Gantt sheet draws rows in owner draw mode."),
		Category("Behavior")]
		public event DrawGanttSheetRowEventHandler DrawRow {
			[MethodImpl(MethodImplOptions.Synchronized)] add { _drawRowHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { _drawRowHandler -= value; }
		}
		DrawGanttSheetRowEventHandler _drawRowHandler;
		#endregion
		#region Default metrics
		/// <summary>
		/// Gets the number of lines used by the activity bar styles.
		/// </summary>
		internal int ComputeStyleLines() {
			return ActivityBarStyles.NumberOfLines();
		}
		/// <summary>
		/// Gets the height in pixels of all default cell representation of activities.
		/// </summary>	
		internal int GetStyleHeight() {
			return GetStyleHeight(0);
		}

		internal int GetStyleHeight(int margin) {
			int numberOfLines = ComputeStyleLines();
			// Height of all style lines: one bar line plus one font line and margin for each
			// further line. Example: font height 13, margin 2, 3 lines and bar height 13 give (13
			// + 2) * 2 + 13 + 2 = 45.
			int h = (this.FontHeight + margin) * (numberOfLines - 1);
			return h + ActivityBarHeight + margin;
			
		}

		/// <summary>
		/// Returns the height of the font, caching the value.
		/// </summary>
		internal int GetFontHeight() {
			if (_fontHeight == -1) {
				_fontHeight = FontHeight;
			}
			return _fontHeight;
		}
		#endregion

#region ToImage management

		public override Image ToImage(PixelFormat format) {
			Image image = base.ToImage (format);
			if (image != null) {
				// The scrollbar child controls are not part of the base image, so the visible bars
				// are painted on top of it at their positions.
				if (GetFlag(FlagHScrollBarVisible) || GetFlag(FlagVScrollBarVisible)) {
					using (Graphics g = Graphics.FromImage(image)) {
						if (_hScrollBar != null && GetFlag(FlagHScrollBarVisible)) {
							using (ScrollBarWrapper sw = new ScrollBarWrapper(_hScrollBar)) {
								sw.Paint(g, _hScrollBar.Location);
							}
						}
						if (_vScrollBar != null && GetFlag(FlagVScrollBarVisible)) {
							using (ScrollBarWrapper sw = new ScrollBarWrapper(_vScrollBar)) {
								sw.Paint(g, _vScrollBar.Location);
							}
						}
					}
				}
			}
			return image;
		}
#endregion
#region Painting

		/// <summary>
		/// Paints the background of the control.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe) {
			Rectangle tr = TimeRectangle;
			Rectangle cr = ClientRectangle;
			bool backColorNeeded = tr != cr;
			Image backImage = BackgroundImage;
			// If the time rectangle is smaller than the client rectangle we paint the background color first
			// If high contrast is on the use the default color 
			bool backImageNeeded = (backImage != null && !SystemInformation.HighContrast);
			// The background colour is needed when the time rectangle does not fill the client
			// area, or when no image is drawn. High contrast mode ignores the image.
			if( backColorNeeded || !backImageNeeded ){
				PaintBackground(pe.Graphics, cr, BackgroundColor);
			} 
			if( backImageNeeded ){
				PaintBackgroundImage(pe.Graphics, tr, backImage);
			}
		}
		protected override void OnPaint(PaintEventArgs pe){
			Graphics g = pe.Graphics;

			// Fills the corner square between the two bars, which neither bar covers.
			PaintRectangleBetweenScrollBars(g);

			// Painting is clipped to the time rectangle so that it does not cover the scrollbars.
			// The clip is restored before the base class paints.
			Region clip = g.Clip;
			g.IntersectClip(TimeRectangle);
			try {
				PaintBackgroundRows (g);
				PaintGrids (g, false);
				PaintRows (g);
				PaintGrids (g, true);
				PaintDateIndicators (g);
			} finally {
				g.Clip = clip;
			}
			base.OnPaint(pe);
		}
		/// <summary>
		/// Grids and date indicators stop at the bottom of the last row unless VerticalGridToBottom
		/// is set or the sheet is printing. With no rows the area is empty.
		/// </summary>
		Rectangle GetGridTimeRectangle() {
			Rectangle tr;
			if (this.IsPrinting () || GetFlag(FlagPaintGridToBottom)) {
				tr = this.TimeRectangle;
			} else {
				if (this.RowCount == 0)
					return Rectangle.Empty;
				tr = TimeRectangle;
				int y = GetRowPosition (this.RowCount - 1) + GetRowHeight (this.RowCount - 1);
				tr.Height = Math.Min (tr.Height, y);
			}
			return tr;
		}

		/// <summary>
		/// Paints the TimeIndicators on to the control.
		/// </summary>
		/// <param name="g">The graphics object to paint to.</param>
		void PaintDateIndicators (Graphics g) {
			if (DateIndicators.Count != 0)	{
				Region clip = g.Clip;
				RectangleF r = (RectangleF) GetGridTimeRectangle();
				// An empty area is skipped. Intersecting the clip with it would draw nothing.
				if (r.Height == 0 || r.Width == 0) return;
				g.IntersectClip (r);
				try	{
					foreach (DateIndicator indicator in DateIndicators)	{
						indicator.Paint (g, r);
					}
				} finally {
					g.Clip = clip;
				}
			}
		}

		void PaintRectangleBetweenScrollBars(Graphics g) {
			int hVertical= VScrollBarWidth;
			int hHorizontal = HScrollBarHeight;
			if (hVertical != 0 && hHorizontal != 0) {
				Size s = this.ClientSize;
						if (IsRightToLeft()){
					g.FillRectangle (SystemBrushes.Control, 0, s.Height - hHorizontal, hVertical, hHorizontal);
				} else {
					g.FillRectangle (SystemBrushes.Control, s.Width - hVertical, s.Height - hHorizontal, hVertical, hHorizontal);
				}
			}
		}

        #region License

		static Font LicenseTitleFont;
		static Font LicenseMsgFont;
		static Color LicenseColor;

		static int LicenseMsgSize;
		static string LicenseMsg;
		static readonly string LicenseTitle = "ILOG Gantt for .NET";

		static void InitLicenseMessage(Graphics g, string msg) {
			LicenseMsg = msg;
			LicenseTitleFont = new Font("Arial", 22, FontStyle.Bold);
			LicenseMsgFont = new Font("Arial", 16, FontStyle.Bold);
			LicenseColor = Color.FromArgb(200, Color.IndianRed);
			int w1;
			int w2;
			w1 = TextRenderer.MeasureText(g, LicenseTitle, LicenseTitleFont).Width;
			w2 = TextRenderer.MeasureText(g, LicenseMsg, LicenseMsgFont).Width;
			LicenseMsgSize = Math.Max(w1,w2);

		}

		void InitEvalMessage(Graphics g, bool enterprise) {
			// The message is built once per process into static fields. Later calls reuse it.
			if (LicenseMsg != null) return;
			string msg = "Evaluation Version Expires on ";
			msg += ((ILOGLicense)_license).ExpirationDate.ToShortDateString();
			if (enterprise) msg += "\nProject Management option in use";
			InitLicenseMessage(g, msg);
		}
		void InitEnterpriseMessage(Graphics g) {
			if (LicenseMsg != null) return;
			string msg = "Project Management option not licensed";
			InitLicenseMessage(g, msg);
		}

		void PaintLicenseDecoration(Graphics g) {
			
			DateTime t0 = DateTime.Today;
			// The time span covering the message width in pixels sets the horizontal spacing of
			// the repeated notice.
			DateTime t1 = GetTime(t0, LicenseMsgSize);
			TimeSpan ts = t1.Subtract(t0);
			DefaultTimeSampler sampler = 
				new DefaultTimeSampler(FirstVisibleTime, LastVisibleTime, ts, 4);
			sampler.StartTime = sampler.StartTime.Subtract(ts); //recompute start time

			int witdth = 300;
			// Rows of notices are 300 pixels apart. They are shifted by the vertical offset so
			// that they scroll with the rows.
			int offset = VerticalOffset % witdth;
			int y0;
			{
				Rectangle tr = TimeRectangle;
				y0 = tr.Y - offset;
			}
			int yEnd = TimeRectangle.Bottom;
			foreach(DateTime t in sampler) {
				int x = (int) GetLocation(t);
				int y = y0 + 50;
				while(y < yEnd) {
					TextRenderer.DrawText(g, LicenseTitle, LicenseTitleFont, new Point(x,y), LicenseColor);
					TextRenderer.DrawText(g, LicenseMsg, LicenseMsgFont, new Point(x, (int)(y + LicenseTitleFont.GetHeight() + 5)), LicenseColor);
					y += witdth;
				}
			}
		}
#endregion
		void PaintGrids (Graphics g, bool showOnTop) {
			_grids.Paint (g, (RectangleF) GetGridTimeRectangle(), showOnTop);
			// The license notice is painted with the lower grids only, so that it sits under the
			// rows.
			if (! showOnTop) {
				if (((ILOGLicense)_license).IsEval) {
					InitEvalMessage (g, GanttModel is ProjectSchedulingModel);
					PaintLicenseDecoration (g);
				} else if (GanttModel is ProjectSchedulingModel && !((ILOGLicense)_license).IsEnterprise) {
					InitEnterpriseMessage (g);
					PaintLicenseDecoration (g);
				}
			}
		}

		/// <summary>
		/// Implements the default row painting process.
		/// </summary>
		/// <param name="g">The graphics object to paint to.</param>
		/// <param name="rowIndex">The index of the row to be painted.</param>
		/// <param name="rowBounds">The rectangle to be painted in.</param>
		/// <param name="font">The font of the control.</param>
		/// <param name="fore">The foreground brush color.</param>
		/// <param name="back">The background brush color.</param>
		/// <param name="rightToLeft">A flag to enable right-to-left support.</param>
		protected internal virtual void PaintRow(Graphics g, int rowIndex, Rectangle rowBounds,
			System.Drawing.Font font, Brush fore, Brush back, bool rightToLeft) {}
		/// <summary>
		/// Implements the default row painting process.
		/// </summary>
		/// <param name="g">The graphics object to paint to.</param>
		/// <param name="rowIndex">The index of the row to be painted.</param>
		/// <param name="rowBounds">The rectangle to be painted in.</param>
		/// <param name="brush">The brush to paint the background with.</param>
		protected internal virtual void PaintRowBackground(Graphics g, int rowIndex, Rectangle rowBounds, Brush brush) {
			g.FillRectangle(brush, rowBounds);
		}

		void PaintRows (Graphics g)
		{
			int rowCount = this.RowCount;
			if (rowCount == 0) return;

			Rectangle timerect = this.TimeRectangle;

			// When printing, rows start at 0 and the context's width is used instead of the scroll
			// state.
			int firstVisibleRow = IsPrinting () ? this.GanttSheetPrintingContext.FirstVisibleRow : this.FirstVisibleRow;
			int rectWidth = IsPrinting () ? this.GanttSheetPrintingContext.Width - timerect.X : timerect.Width;

			Rectangle clipRectangle = DrawUtil.CropRectangle(g.ClipBounds);
			Rectangle rowRectangle = new Rectangle (timerect.X, timerect.Y, rectWidth, 0);
			bool rightToLeft = this.IsRightToLeft ();
			Region oldClip = g.Clip;
			
			// System colours use the shared system brushes, which must not be disposed. Only
			// brushes created here are disposed in the finally block.
			Brush oddBackBrush = this.BackColor.IsSystemColor ? SystemBrushes.FromSystemColor(this.BackColor) : new SolidBrush (this.BackColor);
			Brush evenLineBrush = this.ForeColor.IsSystemColor ? SystemBrushes.FromSystemColor(this.ForeColor) : new SolidBrush(this.ForeColor);
			Brush evenBackBrush = this.AlternatingBackColor.IsSystemColor ? SystemBrushes.FromSystemColor(this.AlternatingBackColor) : new SolidBrush (this.AlternatingBackColor);
			Brush selBackBrush = this.SelectionBackColor.IsSystemColor ? SystemBrushes.FromSystemColor(this.SelectionBackColor) : new SolidBrush (this.SelectionBackColor);
			Brush selBrush = this.SelectionForeColor.IsSystemColor ? SystemBrushes.FromSystemColor(this.SelectionForeColor) : new SolidBrush (this.SelectionForeColor);
			Pen gridPen = System.Drawing.SystemPens.Control;
			int pos = 0;
			if (this.GridLineStyle != GridLineStyle.None) {
				gridPen = new Pen(this._gridLineColor);
				
				switch(this.GridLineStyle) {
					case GridLineStyle.Solid : break;
					case GridLineStyle.Dash : gridPen.DashStyle = DashStyle.Dash; break;
					case GridLineStyle.Dot : gridPen.DashStyle = DashStyle.Dot; break;
					case GridLineStyle.DashDot : gridPen.DashStyle = DashStyle.DashDot; break;
					case GridLineStyle.DashDotDot : gridPen.DashStyle = DashStyle.DashDotDot; break; 
				}

				//goto pixel level
				int dashpatternsum = 0;
				if (gridPen.DashStyle != DashStyle.Solid) {
					foreach (float f in gridPen.DashPattern) {
						float d = f;
						dashpatternsum += (int)d;
					}
				}
				if (dashpatternsum != 0) {
					double diff = -this.GetLocation(ReferenceDate);
					// Aligns the dash pattern of horizontal grid lines to the reference date so
					// that dashes stay fixed to time while scrolling. The phase is the reference
					// date's offset modulo the pattern length, made non-negative. Example: pattern
					// length 6 and an offset of -8 give -8 % 6 = -2, which becomes 4.
					pos = ((int)Math.Floor(diff)) % dashpatternsum ;
					if (pos < 0)
						pos = dashpatternsum + pos;
				}
			}

			Font f2 = this.Font;

			try {
				int rowPos = rowRectangle.Y;
				for (int i = firstVisibleRow; i < rowCount; i++)
				{
					int rowHeight = this.GetRowHeight(i);
					rowRectangle.Y = rowPos;
					rowRectangle.Height = rowHeight;
					// Only rows that intersect the clip are painted. The loop stops once a row
					// starts below the clip.
					if (rowPos <= clipRectangle.Bottom && (rowPos + rowHeight) >= clipRectangle.Y) 
					{
						// The clip is reset to the original before each row. Intersecting
						// repeatedly would otherwise shrink it to nothing.
						g.Clip = oldClip;
						g.IntersectClip(rowRectangle);
						Brush backBrush, foreBrush;
						// Selected rows are painted only on screen. Printing always uses the
						// normal colours.
						if (!IsPrinting () && ShowSelectedRows && RowController.IsSelected (i)) {
							backBrush = selBackBrush;
							foreBrush = selBrush;
						} else {
							foreBrush = evenLineBrush;
							// Even row indexes use BackColor and odd ones AlternatingBackColor,
							// whatever the brush names suggest.
							if ((i % 2) == 0) {
								backBrush = oddBackBrush;
							} else {
								backBrush = evenBackBrush;
							}
						}
							
						if (OwnerDraw)
						{
							this._ownerDrawArgs.Initialize(g, this, i, rowRectangle, backBrush, foreBrush, this.Font, false, rightToLeft);
							OnDrawRow(this._ownerDrawArgs);
							this._ownerDrawArgs.Clean();
						}
						else {
							PaintRow(g, i, rowRectangle, f2, foreBrush, backBrush, rightToLeft);
						}
						if (this.GridLineStyle != GridLineStyle.None)
						{
							// Lines start 'pos' pixels to the left so that the dash pattern begins
							// at the aligned phase.
							g.DrawLine(gridPen, rowRectangle.X - pos, rowRectangle.Bottom - 1, rowRectangle.Right, rowRectangle.Bottom - 1);
						}
					}    
					rowPos += rowHeight;
					if (rowPos > clipRectangle.Bottom) break;
                        
				}
			} finally {
				if (this.GridLineStyle!= GridLineStyle.None)
					gridPen.Dispose();
				if (!this.BackColor.IsSystemColor)
					oddBackBrush.Dispose();
				if (!this.ForeColor.IsSystemColor) 
					evenLineBrush.Dispose();
				if (!this.AlternatingBackColor.IsSystemColor)
					evenBackBrush.Dispose();
				if (!this.SelectionBackColor.IsSystemColor)
					selBackBrush.Dispose();
				if (!this.SelectionForeColor.IsSystemColor)
					selBrush.Dispose();
				g.Clip = oldClip;
			}
		}

		private void PaintBackgroundRows (Graphics g) {
			int rowCount = this.RowCount;
			if (rowCount == 0)
				return;

			int firstVisibleRow = IsPrinting () ? this.GanttSheetPrintingContext.FirstVisibleRow : this.FirstVisibleRow;

			Brush backgroundBrush = this.BackColor.IsSystemColor ? SystemBrushes.FromSystemColor(this.BackColor) : new SolidBrush(this.BackColor);
			Brush evenBackBrush = this.AlternatingBackColor.IsSystemColor ? SystemBrushes.FromSystemColor(this.AlternatingBackColor) : new SolidBrush(this.AlternatingBackColor);
			Brush selBackBrush = this.SelectionBackColor.IsSystemColor ? SystemBrushes.FromSystemColor(this.SelectionBackColor) : new SolidBrush(this.SelectionBackColor);

			Rectangle clipRectangle = DrawUtil.CropRectangle(g.ClipBounds);
			// Grown by one pixel so that rows touching the clip edge are still painted.
			clipRectangle.Inflate(1,1);

			// With a background image, unselected rows are not filled so that the image shows
			// through. Selected rows are always filled.
			bool forcePaint = this.BackgroundImage == null;
			Rectangle rowRectangle = TimeRectangle;
			try
			{
				for (int i = firstVisibleRow; i < rowCount; i++)
				{
					bool rowForcePaint = forcePaint;
					int rowHeight = this.GetRowHeight(i);

					rowRectangle.Height = rowHeight;
					Brush backBrush;
					//paint row background
					if (!IsPrinting () && ShowSelectedRows && RowController.IsSelected (i)) {
						backBrush = selBackBrush;
						rowForcePaint = true;
					} else {
						if ((i % 2) == 0) {
							backBrush = backgroundBrush;
						} else {
							backBrush = evenBackBrush;
						}
					}
					if(rowForcePaint)
					{
						if(OwnerDraw)
						{
							this._ownerDrawArgs.Initialize(g, this, i, rowRectangle, backBrush, null, null, true, IsRightToLeft());
							OnDrawRow(this._ownerDrawArgs);
							this._ownerDrawArgs.Clean();
						}
						else
							PaintRowBackground(g, i, rowRectangle, backBrush);

					}
					rowRectangle.Y += rowHeight;
					if (rowRectangle.Y > clipRectangle.Bottom)
						break;
				}
			} finally {
				if (!this.BackColor.IsSystemColor)
					backgroundBrush.Dispose();
				if (!this.AlternatingBackColor.IsSystemColor)
					evenBackBrush.Dispose();
				if (!this.SelectionBackColor.IsSystemColor)
					selBackBrush.Dispose();

			}
		}
		#endregion

#region ToolTips
		/// <summary>
		/// Returns the internally managed tooltip.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public ToolTip ToolTip {
			get { return _tooltip; }
		}
        #endregion
		#region BeginInteraction event handling
		/// <summary>
		/// Occurs when an interaction starts on the control.
		/// </summary>
		/// <see cref="InteractionException"/>
		[Description("Occurs when an interaction starts on the control."),
		Category("Behavior")]
		public event System.EventHandler BeginInteraction
		{
			add {	Events.AddHandler (EventBeginInteraction, value); }
			remove { Events.RemoveHandler (EventBeginInteraction, value); }
		}
		/// <summary>
		/// Raises the BeginInteraction event.
		/// </summary>
		/// <param name="args"></param>
		protected virtual void OnBeginInteraction (EventArgs args)
		{
			FireEvent (EventBeginInteraction, args);
		}
		#endregion
		#region EndInteraction event handling

		/// <summary>
		/// Occurs when an interaction ends on the control.
		/// </summary>
		/// <see cref="InteractionException"/>
		[Description("Occurs when an interaction ends on the control."),
		Category("Behavior")]
		public event System.EventHandler EndInteraction
		{
			add { Events.AddHandler (EventEndInteraction, value); }
			remove { Events.RemoveHandler (EventEndInteraction, value); }
		}

		/// <summary>
		/// Raises the EndInteraction event.
		/// </summary>
		/// <param name="args"></param>
		protected virtual void OnEndInteraction (EventArgs args) {
			FireEvent (EventEndInteraction, args);
		}
#endregion
		#region InteractionException event handling
		/// <summary>
		/// Occurs when an exception is being thrown during an interaction in the control.
		/// </summary>
		/// <see cref="EndInteraction"/>
		///<see cref="BeginInteraction"/>
		[Description("Occurs when an exception is being thrown during an interaction in the control."),
		Category("Behavior")]
		public event UnhandledExceptionEventHandler InteractionException
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { _interactionExceptionHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { _interactionExceptionHandler -= value; }
		}
		/// <summary>
		/// Raises the InteractionException event.
		/// </summary>
		/// <param name="args"></param>
		protected virtual void OnInteractionException (UnhandledExceptionEventArgs args) {
			if (_interactionExceptionHandler != null)	_interactionExceptionHandler(this, args);
		}
		UnhandledExceptionEventHandler _interactionExceptionHandler;
		#endregion

		#region Multi select
		/// <summary>
		/// If true, the user can multi select rows with ctrl and shift combinations.
		/// </summary>
		[Category("Behavior"),
		Description("Allows multiple rows to be selected."),
		Localizable(true),
		Browsable(true),
		DefaultValue(true)]
		public bool MultiSelect {
			get { return GetFlag(FlagMultiSelect);}
			set {
				if (MultiSelect != value) {
					SetFlag(FlagMultiSelect, value);
					OnMultiSelectChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Occurs when the MultiSelect property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the MultiSelect property is changed on the control.")]
		public event System.EventHandler MultiSelectChanged
		{
			add {	Events.AddHandler (EventMultiSelectChanged, value); }
			remove { Events.RemoveHandler (EventMultiSelectChanged, value); }
		}
		/// <summary>
		/// Raised when the MultiSelect property is changed on the control.
		/// </summary>
		protected virtual void OnMultiSelectChanged(EventArgs e) {
			FireEvent(EventMultiSelectChanged,e);
		}
		#endregion

		#region Interactivity
		#region BeforeEditActivity
		/// <summary>
		/// Event fired before the time interval of an activity is changed using the mouse pointer.
		/// </summary>
		/// <seealso cref="BeforeEditActivityEventHandler"/>
		[Category("Behavior"),
		Description("Event fired before the time interval of an activity is changed using the mouse pointer.")]
		public event BeforeEditActivityEventHandler BeforeEditActivity
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { _beforeEditActivityHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { _beforeEditActivityHandler -= value; }
		}
		/// <summary>
		/// Raises the <see cref="BeforeEditActivity"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnBeforeEditActivity(BeforeEditActivityEventArgs e) {
			if (_beforeEditActivityHandler != null) _beforeEditActivityHandler(this, e);
		}
		BeforeEditActivityEventHandler _beforeEditActivityHandler;
		#endregion
		#region Activity tooltip management
		/// <summary>
		/// Represents the tooltip format that will be displayed during interactive editing if the
		/// <see cref="EnableStyleToolTips"/> property is true and
		/// <see cref="ActivityBarStyle.GetToolTip"/> returns null for the current coniguration.
		/// Default format is :
		/// "$activity + ' : ' + ((Name != '')? Name : ID) +
		/// '\\n' + $startTime + ' : ' + StartTime +
		/// '\\n' + $endTime + ' : ' + EndTime+'
		/// '     ' + $duration + ' : ' + Duration"
		/// </summary>
		/// <remarks>See <see cref="Expression"/> for a syntax description.</remarks>
		[Category("Behavior"),
		Description("The format of tooltip for activities.")]
		public string ActivityToolTip {
			get { return _activityTooltip; }
			set { 
				// Null is stored as an empty format.
				if (value == null) value = String.Empty;
				if (value != _activityTooltip) {
					// The new format is parsed before anything is stored. An invalid expression
					// throws and leaves the previous format in place.
					Expression expr = new Expression (value); // parse value, may raise exception
					expr.Parse ();
					_activityTooltip = value;
					_activityTooltipExpression = expr;
					OnActivityToolTipChanged (EventArgs.Empty);
				}
			}
		}
		internal bool ShouldSerializeActivityToolTip() {
			return this.ActivityToolTip != _defaultActivityToolTipFormat;
		}
		internal void ResetActivityToolTip() {
			this.ActivityToolTip = _defaultActivityToolTipFormat;
		}
		/// <summary>
		/// Occurs when the ActivityToolTip property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the ActivityToolTip property is changed on the control.")]
		public event System.EventHandler ActivityToolTipChanged
		{
			add {	Events.AddHandler (EventActivityToolTipChanged, value); }
			remove { Events.RemoveHandler (EventActivityToolTipChanged, value); }
		}
		/// <summary>
		/// Raised when the ActivityToolTip changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnActivityToolTipChanged(EventArgs e) {
			FireEvent(EventActivityToolTipChanged,e);
		}
		/// <summary>
		/// Indicates if tooltips should be displayed during interactive editing.
		/// </summary>
		[DefaultValue(true),
		Category("Behavior"),
		Description("Indicates whether tooltips should be displayed on activities.")]
		public bool ShowEditingToolTips {
			get { return GetFlag(FlagShowEditingTooltips); }
			set {
				if (value != ShowEditingToolTips) {
					SetFlag(FlagShowEditingTooltips, value);
					OnShowEditingToolTipsChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Occurs when the ShowEditingToolTips property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the ShowEditingToolTips property is changed on the control.")]
		public event System.EventHandler ShowEditingToolTipsChanged
		{
			add {	Events.AddHandler (EventShowEditingToolTipsChanged, value); }
			remove { Events.RemoveHandler (EventShowEditingToolTipsChanged, value); }
		}
		/// <summary>
		/// Raised when the ShowEditingToolTips property changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnShowEditingToolTipsChanged(EventArgs e) {
			FireEvent(EventShowEditingToolTipsChanged,e);
		}
        #endregion
        #region ShowToolTips

        /// <summary>
        /// Indicates if tooltips should be displayed.
        /// </summary>
        [DefaultValue(true), 
		Category("Behavior"),
		Description("Indicates whether tooltips should be displayed on activities.")]
		public bool ShowTooltips {
			get { return GetFlag(FlagShowTooltips); }
			set {
				if (value != ShowTooltips) {
					SetFlag(FlagShowTooltips, value);
					OnShowToolTipsChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Occurs when the ShowTooltips property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the ShowTooltips property is changed on the control.")]
		public event System.EventHandler ShowToolTipsChanged
		{
			add {	Events.AddHandler (EventShowToolTipsChanged, value); }
			remove { Events.RemoveHandler (EventShowToolTipsChanged, value); }
		}
		/// <summary>
		/// Raises the ShowToolTipsChanged event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnShowToolTipsChanged(EventArgs e) {
			FireEvent(EventShowToolTipsChanged,e);
		}
		/// <summary>
		/// Indicates if tooltips should be displayed using the activity bar styles.
		/// </summary>
		/// <see cref="ActivityToolTip"/>
		/// <see cref="ActivityBarStyle.EditToolTip"/>
		[DefaultValue(true),
		Category("Behavior"),
		Description("Indicates whether tooltips should be displayed using activity bar styles.")]
		public bool EnableStyleToolTips
		{
			get { return GetFlag(FlagEnableStyleToolTip); }
			set {
				if (value != EnableStyleToolTips) {
					SetFlag(FlagEnableStyleToolTip, value);
					OnEnableStyleToolTipsChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the EnableStyleToolTips property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the EnableStyleToolTips property is changed on the control.")]
		public event System.EventHandler EnableStyleToolTipsChanged
		{
			add {	Events.AddHandler (EventEnableStyleToolTipsChanged, value); }
			remove { Events.RemoveHandler (EventEnableStyleToolTipsChanged, value); }
		}
		/// <summary>
		/// Raised when the EnableStyleToolTips property is changed.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnEnableStyleToolTipsChanged(EventArgs e) {
			FireEvent(EventEnableStyleToolTipsChanged, e);
		}

		/// <summary>
		/// Indicates whether scrolling with the time scrollbar
		/// is instantaneous or delayed until the user releases the thumb.
		/// </summary>
		[DefaultValue(true),
		Category("Behavior"),
		Description("Indicates if scrolling with the time scrollbar is instantaneous or delayed until the user releases the thumb."),
		Localizable(true)]
		public bool InstantTimeScrolling {
			get { return _hScrollBar.InstantTimeScrolling; }
			set {	_hScrollBar.InstantTimeScrolling = value; }
		}
        #endregion
        #region Editing options
        /// <summary>
        /// Indicates whether the user can modify the 
        /// start time, end time or duration of the displayed
        /// activities with the mouse pointer.
        /// </summary>
        [DefaultValue(true),
		Category("Behavior"),
		Description("Indicates whether the user can modify the start time, end time or duration of the displayed activities with the mouse pointer.")]
		public bool CanEditActivities
		{
			get { return GetFlag(FlagCanEditActivities); }
			set {
				if (value != CanEditActivities)	{
					SetFlag(FlagCanEditActivities, value);
					OnCanEditActivitiesChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the CanEditActivities property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the CanEditActivities property is changed on the control.")]
		public event System.EventHandler CanEditActivitiesChanged
		{
			add {	Events.AddHandler (EventCanEditActivitiesChanged, value); }
			remove { Events.RemoveHandler (EventCanEditActivitiesChanged, value); }
		}
		/// <summary>
		/// Raised when the CanEditActivities property changes.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnCanEditActivitiesChanged(EventArgs e) {
			FireEvent(EventCanEditActivitiesChanged, e);
		}

		/// <summary>
		/// Indicates whether the modification of activities intervals is instantaneous.
		/// </summary>
		[DefaultValue(true),
		Category("Behavior"),
		Description("Indicates whether the modification of the time interval of an activity with the mouse pointer is instantaneous.")]
		public bool InstantEditing {
			get { return GetFlag(FlagInstantEditing); }
			set	{
				if (value != InstantEditing) {
					SetFlag(FlagInstantEditing, value);
					OnInstantEditingChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the InstantEditing property is changed on the control.
		/// </summary>
		[Category ("Property Changed"),
		Description ("Occurs when the InstantEditing property is changed on the control.")]
		public event System.EventHandler InstantEditingChanged
		{
			add {	Events.AddHandler (EventInstantEditingChanged, value); }
			remove { Events.RemoveHandler (EventInstantEditingChanged, value); }
		}
		/// <summary>
		/// Raised when the InstantEditing property is changed.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnInstantEditingChanged(EventArgs e) {
			FireEvent(EventInstantEditingChanged, e);
		}
		/// <summary>
		/// Only the first temporary cursor saves the original. Nested calls then restore to the
		/// cursor from before the interaction.
		/// </summary>
		internal void SetTemporaryCursor(System.Windows.Forms.Cursor c) {
			if (!GetFlag(FlagCursorNeedRestore)) {
				SetFlag(FlagCursorNeedRestore, true);
				_restoreCursor = Cursor;
			}
			Cursor = c;
		}
		internal void RestoreCursor() {
			if (GetFlag(FlagCursorNeedRestore)) {
				SetFlag(FlagCursorNeedRestore, false);
				Cursor = _restoreCursor;
			}
		}

		/// <summary>
		/// Returns the tooltip to be displayed for an activity or an empty string if tooltips are not enabled.
		/// See <see cref="EnableStyleToolTips"/> and <see cref="EditToolTip"/>.
		/// </summary>
		/// <param name="obj">Activity to draw a tooltip on.</param>
		/// <param name="style">Style of activity to draw a tooltip on.</param>
		/// <returns>Tooltip</returns>
		/// <seealso cref="EditToolTip"/>
		/// <seealso cref="ActivityBarStyle.EditToolTip"/>
		public virtual string GetStyleToolTip(object obj, ActivityBarStyle style) {
			return style.GetToolTip(obj);
		}

		/// <summary>
		/// Returns the default cursor to be displayed during activity edition. Null may be returned to leave the
		/// cursor unchanged.
		/// </summary>
		public virtual System.Windows.Forms.Cursor GetStyleCursor(object obj, ActivityBarStyle style, ActivityBarStyle.EditAction action) {
			System.Windows.Forms.Cursor t = style.GetCursor(obj, action);
			if (t != null) {
				return t;
			}
			switch (action) {
				case ActivityBarStyle.EditAction.FromProperty: 
					// From and To map to the west and east edges in left-to-right layout, and the
					// other way round in right-to-left layout.
					return IsRightToLeft () ? this.SizeEastCursor : this.SizeWestCursor;
				case ActivityBarStyle.EditAction.ToProperty: 
					return IsRightToLeft () ? this.SizeWestCursor : this.SizeEastCursor;
				case ActivityBarStyle.EditAction.FromAndToProperties: 
					return this.MoveCursor;
				default: 
					return null;
			}
		}

		/// <summary>
		/// Returns the default edit action to associate to an hit test type and a style.
		/// </summary>
		public virtual ActivityBarStyle.EditAction GetStyleEditAction(object obj, ActivityBarStyle style, ActivityBarStyle.HitTestType type) {
			return style.GetEditAction(obj, type);
		}
        #endregion
        #region Edit tooltips

		/// <summary>
		/// Gets the currently displayed tooltip for an activity by evaluating the expression
		/// <see cref="ActivityToolTip"/>.
		/// </summary>
		/// <param name="activity">Activity for which to return the tooltip.</param>
		/// <returns>Tooltip to be displayed or null.</returns>
		public virtual String GetActivityToolTip(IActivity activity) {
			// One evaluation context is reused. Its object is cleared in finally so that the
			// activity is not kept referenced between calls.
			if (_activityTooltipContext == null) {
				_activityTooltipContext = new ActivityEvaluationContext (activity);
			} else {
				_activityTooltipContext.Object = activity;
			}
			try {
				return _activityTooltipExpression.EvalString(_activityTooltipContext);
			} catch (FormatException) {
				return "Bad Format" ;
			} catch (ArgumentException) {
				return "Bad Format";
			} catch (InvalidCastException) {
				return "Bad Format";
			} finally {
				_activityTooltipContext.Object = null;
			}
		}
        #endregion
        #region Nonedit management
        /// <summary>
        /// Raises the QueryActivity event.
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnQueryActivityEditable(QueryActivityEditableEventArgs args)
        {
            if (_queryActivityEditableHandler != null) _queryActivityEditableHandler(this, args);
        }
        /// <summary>
        /// Called before the user interatively edits an activity.
        /// </summary>
        /// <seealso cref="QueryActivityEditable"/>
        /// <seealso cref="SetActivityEditable"/>
        public virtual bool IsActivityEditable(IActivity activity)
        {
            // The stored state is only the default. QueryActivityEditable handlers have the final
            // word.
            bool v = !_nonEditableActivities.Contains(activity);
            QueryActivityEditableEventArgs e = new QueryActivityEditableEventArgs(activity, v);
            OnQueryActivityEditable(e);
            return e.CanEditActivity;
        }
        /// <summary>
        /// Event fired before the time interval of an activity is changed using the mouse pointer to check if
        /// the activity can be edited.
        /// </summary>
        [Category("Behavior"),
        Description("Event fired before the time interval of an activity is changed using the mouse pointer to check if the activity can be edited.")]
        public event QueryActivityEditableEventHandler QueryActivityEditable
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add { _queryActivityEditableHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { _queryActivityEditableHandler -= value; }
        }

        QueryActivityEditableEventHandler _queryActivityEditableHandler;

        /// <summary>
        /// keepState false, or no model, empties the whole set. Otherwise only activities no longer
        /// in the current model are removed. They are collected first because a Hashtable cannot be
        /// changed while its keys are enumerated.
        /// </summary>
        private void ResetNonEditableActivities(bool keepState)
        {
            if (!keepState || GanttModel == null)
            {
                _nonEditableActivities.Clear();
            }
            else
            {
                ArrayList uneditableActivities = null;
                foreach (IActivity activity in _nonEditableActivities.Keys)
                {
                    if (activity.GanttModel != GanttModel || !activity.IsInModel)
                    {
                        if (uneditableActivities == null)
                        {
                            uneditableActivities = new ArrayList();
                        }
                        uneditableActivities.Add(activity);
                    }
                }
                if (uneditableActivities != null)
                {
                    foreach (IActivity activity in uneditableActivities)
                    {
                        _nonEditableActivities.Remove(activity);
                    }
                }
            }
        }

        private void ResetNonEditableActivities(IActivity activity)
        {
            if (_nonEditableActivities[activity] != null)
            {
                _nonEditableActivities.Remove(activity);
            }
        }
        /// <summary>
        /// Define the kind of editing that can be performed on an activity.
        /// </summary>
        /// <param name="activity">Edited activity.</param>
        /// <param name="editable">Specify to true to permit editing of activity, specify to false otherwise.</param>
        /// <seealso cref="IsActivityEditable"/>
        /// <seealso cref="QueryActivityEditable"/>
        public void SetActivityEditable(IActivity activity, bool editable)
        {
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }
            // Only activities of the current model can be marked. This keeps the set consistent
            // with the pruning in ResetNonEditableActivities.
            if (activity.GanttModel != GanttModel || !activity.IsInModel)
            {
                throw new ArgumentException("The activity is not in the edited model");
            }
            if (editable)
            {
                _nonEditableActivities.Remove(activity);
            }
            else
            {
                // The set holds only non-editable activities. Marking an activity editable removes
                // it, and removing an absent key does nothing.
                _nonEditableActivities[activity] = activity;
            }
        }
        #endregion
        #endregion
        #region Key and mouse handling
        /// <summary>
        /// Arrow keys are claimed as input keys so that they reach OnKeyDown instead of moving the
        /// focus.
        /// </summary>
        protected override bool IsInputKey (Keys key) {
			switch(key) {
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
					return true;
				default:
					return base.IsInputKey (key);
			}
		}

		int CurrentRow {
			get {
				return _rowController != null ? _rowController.CurrentRow : 0;
			}
			set {
				if (_rowController != null) {
					_rowController.CurrentRow = value;
				}
			}
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			try {
				switch (e.KeyCode) {
					case Keys.Left:
						e.Handled = true;
						break;
					case Keys.Right:
						e.Handled = true;
						break;
					case Keys.Up: {
						if (CurrentRow > 0) {
							CurrentRow--;
							EnsureRowVisible (CurrentRow);
						}
						e.Handled = true;
						break;
					}
					case Keys.Down: {
						if (CurrentRow < RowCount - 1) {
							CurrentRow++;
							EnsureRowVisible (CurrentRow);
						}
						e.Handled = true;
						break;
					}
					case Keys.Home: 
						CurrentRow = 0;
						EnsureRowVisible (0);
						e.Handled = true;
						break;
					case Keys.End:
						if (RowCount != 0) {
							CurrentRow = RowCount - 1;
							EnsureRowVisible (CurrentRow);
						}
						e.Handled = true;
						break;
					case Keys.PageUp: {
						if (RowCount != 0) {
							int visibleHeight = GetVisibleHeight ();
							// Page Up targets the row whose top is one view height above the
							// current row's bottom. If that row would be partly hidden above the
							// view, the next row is used instead.
							int pos = PositionFromRowIndex (CurrentRow) + GetRow (CurrentRow).Height - visibleHeight;
							pos = Math.Max (0, pos);
							int newRow = RowIndexFromPosition (pos);
							if (newRow != RowCount - 1 && newRow != 0) {
								if (PositionFromRowIndex (newRow) - _verticalOffset < 0) {
									newRow++;
								}
							}
							EnsureRowVisible (newRow);
						}
						e.Handled = true;
					}
						break;
					case Keys.PageDown: {
						if (RowCount != 0) {
							int visibleHeight = GetVisibleHeight ();
							// Page Down targets the row one view height below the current row's
							// top. If that row would stick out below the view, the previous row is
							// used instead. Only the view scrolls; CurrentRow stays where it is.
							int pos = PositionFromRowIndex (CurrentRow) + visibleHeight;
							int newRow = Math.Min(RowCount - 1, RowIndexFromPosition (pos));
							if (newRow != RowCount - 1 && newRow != 0) {
								if (PositionFromRowIndex (newRow) + GetRow (newRow).Height - _verticalOffset > visibleHeight) {
									newRow--;
								}
							}
							EnsureRowVisible (newRow);
						}
						e.Handled = true;
					}
						break;
				}
				// The base handler still runs after the arrow keys are marked handled. Exceptions
				// raised while navigating are reported through InteractionException.
				base.OnKeyDown (e);
			}
			catch (Exception ex) {
				UnhandledExceptionEventArgs uee = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(uee);
			}
		}

		bool ValidSelectionAnchor() {
			return this._selectionAnchor >= 0 && this._selectionAnchor < RowCount;
		}
		/// <summary>
		/// Replays a click on an image of the sheet. Clicks on a drawn scrollbar are converted to
		/// scrollbar coordinates and performed on the real bar. Any other point becomes a left
		/// click on the sheet.
		/// </summary>
		internal void OnImageClick (Point pt) {
			if (_hScrollBar != null && GetFlag(FlagHScrollBarVisible)) {
				Rectangle tmp = _hScrollBar.Bounds;
				if (tmp.Contains(pt)) {
					using(ScrollBarWrapper n = new ScrollBarWrapper(_hScrollBar)) {
						// Converts the point to the scrollbar's own coordinates before hit
						// testing.
						pt.Offset(-_hScrollBar.Left, -_hScrollBar.Top);
 
						ScrollEventType t = n.HitTest(pt);
						switch(t) {
							case ScrollEventType.SmallDecrement:
							case ScrollEventType.SmallIncrement:
							case ScrollEventType.LargeDecrement:
							case ScrollEventType.LargeIncrement:
								_hScrollBar.DoScroll(t);
								break;
							default:
							{
								n.OnClick(pt);
							}
								break;
						}
					}
					return;
				}
			}
			if (_vScrollBar != null && GetFlag(FlagVScrollBarVisible)) {
				if (_vScrollBar.Bounds.Contains (pt)) {

					using(ScrollBarWrapper n = new ScrollBarWrapper(_vScrollBar)) {
					
						pt.Offset(-_vScrollBar.Left, -_vScrollBar.Top);
						ScrollEventType t = n.HitTest(pt);
						switch (t) {
							case ScrollEventType.SmallDecrement:
							case ScrollEventType.SmallIncrement:
								int newValue = GetNewVScrollBarValue (t);
								if (newValue >= 0)
									_vScrollBar.Value = newValue;
								break;
							default:
							{
								n.OnClick(pt);
							}
								break;
						}
					}
					
					return;
				}
			}
			MouseEventArgs me = new MouseEventArgs (MouseButtons.Left, 1, pt.X, pt.Y, 0);
			OnMouseDown (me);
			OnMouseUp (me);
		}

		protected override void WndProc (ref Message m) {
			// Message 31 cancels any mouse interaction in progress. OnMouseDown checks the flag
			// after the base call to stop processing a click cancelled during it.
			if (m.Msg == 31) { // WM_CANCELMODE
				this._cancelInteraction = true;				
				RestoreCursor ();
				if (_tooltip != null) {
					_tooltip.SetToolTip (this, null);
					_tooltipObject = null;
					_tooltip.Active = false;
				}
				EditingToolTip.HideToolTip(this);
			}
			base.WndProc (ref m);
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			try {
				this._cancelInteraction = false;
				base.OnMouseDown (e);
				// Set when WM_CANCELMODE arrives while the base handler runs, for example when a
				// handler opens a modal window.
				if (this._cancelInteraction) {
					return;
				}
				Rectangle r = TimeRectangle;
				if (e.Clicks == 1 && r.Contains (e.X, e.Y)) {
					int row = RowFromPosition (e.Y);
					if (row != -1) {
						bool repaintRows = true;
						if (e.Button == MouseButtons.Right) {
							// A right click keeps an existing multi-row selection when it lands on
							// a selected row.
							if (! RowController.IsSelected(row)) {
								RowController.SetSelectionInterval(row, row);
							}
							RowController.CurrentRow = row;
							_selectionAnchor = row;
						} else if (e.Button == MouseButtons.Left) {
							// Shift extends the selection from the anchor to the clicked row, but
							// only with MultiSelect and an anchor still inside the row range. The
							// anchor itself is left unchanged.
							bool shift = MultiSelect && ((Control.ModifierKeys & Keys.Shift) != 0);
							if (shift && this.ValidSelectionAnchor()) {
								int min = (this._selectionAnchor < row) ? this._selectionAnchor : row;
								int max = (this._selectionAnchor > row) ? this._selectionAnchor : row;
								RowController.SetSelectionInterval (min, max);
								RowController.CurrentRow = row;
							} else {
								// Ctrl toggles a row. Without MultiSelect, adding a row replaces
								// the selection instead.
								bool control = (((Control.ModifierKeys) & Keys.Control) != 0);
								if (control) {
									if (RowController.IsSelected(row)) {
										RowController.RemoveSelectionInterval(row, row);
									} else if (MultiSelect) {
										RowController.AddSelectionInterval(row, row);
									} else {
										RowController.SetSelectionInterval(row, row);
									}
								} else {
									RowController.SetSelectionInterval(row, row);
								}
								RowController.CurrentRow = row;
								_selectionAnchor = row; 
							}
						} else {
							repaintRows = false;
						}
						// Repainted at once only when the controller is itself a control.
						if(repaintRows && RowController is Control) {
							EnsureRowVisible(row);
							((Control)RowController).Update();
						}
					}
				}
			}
			catch (Exception ex) {

				UnhandledExceptionEventArgs uee = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(uee);
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e) {
			try {
				base.OnMouseWheel(e);
				// Ctrl with the wheel zooms instead of scrolling. Other modifier combinations do
				// nothing here.
				if ((Control.ModifierKeys & Keys.Control) != 0) {// ctrl was pressed : zooom
					if (e.Delta > 0)
						this.ZoomIn();
					else
						this.ZoomOut();
				} else if  (Control.ModifierKeys == Keys.None && this.RowCount != 0) { // no key was pressed: scroll
					int newPosition = this._verticalOffset;
					// One wheel notch is 120. Positive values scroll up. Example: 3 lines per
					// notch and a delta of -120 move the view down three rows. Rows are stepped
					// one at a time so that the offset stays on row boundaries and stops at the
					// first or last row.
					int delta = SystemInformation.MouseWheelScrollLines * (e.Delta / 120);
					int currentRowIndex = this.RowIndexFromPosition(newPosition);
					for (int i = 0; i < Math.Abs(delta); i++) {
						if (delta < 0) {
							if (currentRowIndex >= RowCount - 1) break;
							newPosition += this.GetRowHeight(currentRowIndex++);
						} else {
							if (currentRowIndex == 0) break;
							newPosition -= this.GetRowHeight(--currentRowIndex);
						}
					}
					VerticalScrollTo(newPosition, true);
				}
			} catch (Exception ex) {

				UnhandledExceptionEventArgs uee = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(uee);
			}
		}
		#endregion

		#region Zoom methods
		/// <summary>
		/// Zooms so that TimeBounds.StartTime is StartTime and TimeBounds.EndTime is EndTime.
		/// </summary>
		/// <param name="animate"></param>
		public void ZoomToFit (Boolean animate) {
			if(TimeLine.IsLinear) {
				double margin = _hScrollBar.TimeMargin;
				double width = this.TimeRectangle.Width;
				double endTicks  = TimeBounds.EndTime.Ticks;
				double startTicks = TimeBounds.StartTime.Ticks;
				// Linear time line: keeps the centre of TimeBounds and widens the interval so that
				// StartTime and EndTime land TimeMargin pixels inside the left and right edges.
				// The two results always add up to startTicks + endTicks. Example: margin 50,
				// width 500 and bounds of 0..400 ticks give dstStart = (50*400 + (50-500)*0) /
				// (100-500) = -50 and dstEnd = 450. That is 500 ticks over 500 pixels, with 50
				// pixels on each side. When width equals 2*margin the divisor is zero.
				double dstStart = (margin*endTicks + (margin-width)*startTicks)/(2*margin - width);
				double dstEnd = endTicks + startTicks - dstStart;
				SetTimeInterval(new DateTime((long)dstStart), new DateTime((long)dstEnd), animate);
			} else {
				// A non-linear time line has no closed form, because the margins in time depend on
				// the current scale. The interval is set repeatedly so that each pass starts from
				// the scale the previous pass produced.
				for (int i = 0; i < 5; i++) {
					SetTimeInterval (_hScrollBar.MinimumTimeWithMargin, _hScrollBar.MaximumTimeWithMargin);
				}
			}
		}
		#endregion
	}
}
