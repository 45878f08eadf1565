/*
 * Draws a chart with one reservation per row and lets the user drag reservation bars along the
 * time axis or drag out a row selection. Rows are resolved through a reservation-specific row
 * controller. Each row is painted with the bar styles matched to its reservation. Handlers on the
 * gantt model's change events either repaint single bars or flush the style cache and repaint
 * everything. Mouse input runs as a small state machine held in a flag word: a press arms an
 * interaction, a move past the system drag size turns it into a bar edit or a row selection, and a
 * release or a cancel-mode message ends it. Without instant editing, pending times live in a ghost
 * interval drawn as a hatched outline and are committed once at the end; with instant editing,
 * every move writes straight to the reservation.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Permissions;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Internal.Drawing;

namespace ILOG.Views.Gantt.Windows.Forms
{
	/// <summary>
	/// Displays a chart where each line represents a reservation bar along the
	/// time. The component must be connected to a data object implementing the
	/// <see cref="IReservationTable"/> interface.
	/// </summary>
	[LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
	[Description("Displays a chart where each line represents a reservation bar along the time. The component must be connected to a reservation table.")]
	public class ReservationSheet : GanttSheet
	{
		/// <summary>
		/// Row collection type the constructor installs in _rows; it adds nothing beyond tying the
		/// base collection to this sheet.
		/// </summary>
		private class ReservationSheetRowCollection : GanttSheetRowCollection
		{

			public ReservationSheetRowCollection(ReservationSheet sheet) : base(sheet)
			{ }
		}

		/// <summary>
		/// Window message handled in WndProc to abort a running drag when the system cancels mouse
		/// capture.
		/// </summary>
		private const int WM_CANCELMODE = 0x001F;
		/// <summary>
		/// While any drag flag is set, WndProc drops this message so no context menu opens in the
		/// middle of a drag.
		/// </summary>
		private const int WM_CONTEXTMENU = 0x007B;

		//
		// Variables for mouse interactions
		//
		// flags for ActivityInteractionMode. Mode is hilighting if none are set.
		private const ushort FlagMovingActivity = 1;
		/// <summary>
		/// Set by a single left press that hit an editable bar, or an empty row when MultiSelect is
		/// on; cleared once the pointer passes the drag threshold or the button is released.
		/// </summary>
		private const ushort FlagInteractionStart = 2;
		/// <summary>
		/// Set when an armed press with no reservation becomes a drag; each later move extends the
		/// selection from _selectionAnchor.
		/// </summary>
		private const ushort FlagSelectingRows = 4;
		/// <summary>
		/// TimeLine.Adjusting value saved at the start of an interaction and restored by
		/// StopInteraction, since it is forced to true during the drag.
		/// </summary>
		private bool _oldTimeLineAdjusting;
		/// <summary>
		/// Bit set of the three Flag constants, read and written only through GetFlag and SetFlag;
		/// zero means no interaction is running.
		/// </summary>
		private ushort _flags = 0;

		/// <summary>
		/// Which time properties the current drag edits, chosen from the part of the bar style that
		/// was hit at mouse down.
		/// </summary>
		private ActivityBarStyle.EditAction _activityInteractionMode;
		/// <summary>
		/// Pixel position of the press; OnMouseMove measures the drag distance against it.
		/// </summary>
		private Point _clickPoint;
		/// <summary>
		/// Time under the press; its screen location is the reference from which every move's pixel
		/// offset is measured.
		/// </summary>
		private DateTime _clickTime;
		/// <summary>
		/// Bar interval at press time; the dragged start or end is recomputed from it plus the
		/// pointer offset, not accumulated move by move.
		/// </summary>
		private DateTimeInterval _initialTimeInterval;
		/// <summary>
		/// Reservation captured at an editable press; it stays null for a selection drag, which is
		/// how OnMouseMove tells the two drags apart.
		/// </summary>
		private IReservation _movedReservation = null;
		private ActivityBarStyle.HitTestInfo _movedReservationBarStyleInfo;
		/// <summary>
		/// Row where a selection drag began, or -1 when there is none.
		/// </summary>
		private int _selectionAnchor = -1;
		/// <summary>
		/// Pending interval drawn as an outline while InstantEditing is off; StopInteraction
		/// commits it.
		/// </summary>
		private DateTimeInterval _ghostTimeInterval;
		/// <summary>
		/// Vertical extent of the clicked bar; the ghost reuses its Y and height so it stays on the
		/// row that was pressed.
		/// </summary>
		private RectangleF _clickedActivityBarBounds;

		// Cancel current interaction.
		private bool _cancelInteraction;

		//
		// Constructor(s)
		//

		public ReservationSheet() : this(true)
		{ }

		internal ReservationSheet(bool checkLicense) : base(checkLicense)
		{
			// Replaces the row collection the base created with the reservation-specific one.
			_rows = new ReservationSheetRowCollection(this);
		}

		//
		// Utilities
		//

		// Set or reset a specific mouse interaction flag.
		private void SetFlag(ushort flag, bool value)
		{
			// Example: with _flags 6, clearing flag 2 gives 6 & ~2 = 4. The cast is needed because
			// ~ on a ushort yields an int.
			if (value)
				_flags |= flag;
			else
				_flags &= (ushort)~flag;
		}

		// Test the value of a specific mouse interaction flag.
		private bool GetFlag(ushort flag)
		{
			return ((_flags & flag) != 0);
		}

		//
		// Create default BarStyle for reservations
		//

		protected override void CreateDefaultBarStyles()
		{
			// create standard reservation activity style
			ActivityBarStyle style = new ActivityBarStyle();
			// The normal style shows the value named "Name" inside the bar. Each of the three
			// styles is registered for the case named in its StyleFor string.
			style.InsideText.Value = "Name";
			style.Name = GanttResourceManager.GetString("ActivityStyleName");
			style.StyleFor = "Normal";
			ActivityBarStyles.Add(style);

			// create standard summary activity style
			style = new ActivityBarStyle();
			style.Name = GanttResourceManager.GetString("SummaryStyleName");
			style.StyleFor = "IsSummary";
			style.Bar.Color = Color.Black;
			style.Bar.BorderColor = Color.Black;
			style.Bar.BottomMargin = 0.5f;
			style.StartSymbol.Color = Color.Black;
			style.StartSymbol.BorderColor = Color.Black;
			style.EndSymbol.Color = Color.Black;
			style.EndSymbol.BorderColor = Color.Black;
			style.StartSymbol.Shape = BarSymbolShape.DownPentagon;
			style.EndSymbol.Shape = BarSymbolShape.DownPentagon;
			ActivityBarStyles.Add(style);

			// Create standard Milestone style
			style = new ActivityBarStyle();
			style.Name = GanttResourceManager.GetString("MilestoneStyleName");
			// The end property reads StartTime, so a milestone's interval starts and ends at the
			// same moment and its diamond start symbol carries the display.
			style.ToProperty = "StartTime";
			style.StyleFor = "Milestone";
			style.Bar.TopMargin = 1.0f;
			style.StartSymbol.Color = Color.Black;
			style.StartSymbol.BorderColor = Color.Black;
			style.StartSymbol.Shape = BarSymbolShape.Diamond;
			ActivityBarStyles.Add(style);
		}

		//
		// Events
		//
		private void FireEvent(Object key, EventArgs e)
		{
			// Handlers are stored in the component's event list under key; a key with no handlers
			// yields null, and then nothing is raised.
			EventHandler handler = (EventHandler)base.Events[key];
			if (handler != null)
			{
				handler(this, e);
			}
		}

		//
		// ReservationTableController
		//
		[DefaultValue(null)]
		[Category("Data")]
		[Description("The row controller for this reservation sheet.")]
		public IReservationRowController RowController
		{
			get
			{
				// For a non-null value the cast holds, because OnGanttRowControllerChanging
				// rejects controllers of any other type.
				return (IReservationRowController) base.RowController;
			}
			set
			{
				base.RowController = value;
			}
		}

		//
		// Index of row corresponding to reservation
		//
		public int GetRowIndex(Data.IReservation reservation)
		{
			// Gives -1 when no controller is attached; otherwise the controller's own index for
			// the reservation.
			IReservationRowController controller = RowController;
			if (controller == null)
				return -1;
			return controller.IndexOfRow(reservation);
		}

		//
		// Reservation corresponding to row
		//
		public IReservation GetReservationAt(int rowIndex)
		{
			// Gives null when no controller is attached, so callers such as PaintRow and HitTest
			// treat the row as empty.
			IReservationRowController controller = RowController;
			if (controller == null)
				return null;
			return controller.GetReservationAt(rowIndex);
		}

		//
		// Row controllers management
		//

		protected override void OnGanttRowControllerChanging(IGanttRowController rowController)
		{
			// Null is allowed so the controller can be detached; any other non-reservation
			// controller throws before the base records the change.
			if (rowController != null && !(rowController is IReservationRowController))
				throw new NotSupportedException("The row controller must implement IReservationRowController");
			base.OnGanttRowControllerChanging(rowController);
		}

		//
		// GanttModel management
		//

		protected override void OnGanttModelChanging()
		{
			base.OnGanttModelChanging();
			if (GanttModel != null)
			{
				// Unsubscribes from the model about to be replaced; together with
				// OnGanttModelChanged this keeps each handler attached to exactly one model at a
				// time.
				GanttModel.ResourcesChanged -= new ResourcesChangeEventHandler(ResourcesChanged);
				GanttModel.ResourcesChanging -= new ResourcesChangeEventHandler(ResourcesChanging);
				GanttModel.ActivitiesChanged -= new ActivitiesChangeEventHandler(ActivitiesChanged);
				GanttModel.ActivitiesChanging -= new ActivitiesChangeEventHandler(ActivitiesChanging);
				GanttModel.ReservationsChanging -= new ReservationsChangeEventHandler(ReservationsChanging);
				GanttModel.ReservationsChanged -= new ReservationsChangeEventHandler(ReservationsChanged);
			}
		}

		protected override void OnGanttModelChanged()
		{
			base.OnGanttModelChanged();
			if (GanttModel != null)
			{
				// Subscribes the six handlers to the new model once the base has switched to it.
				GanttModel.ResourcesChanged += new ResourcesChangeEventHandler(ResourcesChanged);
				GanttModel.ResourcesChanging += new ResourcesChangeEventHandler(ResourcesChanging);
				GanttModel.ActivitiesChanged += new ActivitiesChangeEventHandler(ActivitiesChanged);
				GanttModel.ActivitiesChanging += new ActivitiesChangeEventHandler(ActivitiesChanging);
				GanttModel.ReservationsChanging += new ReservationsChangeEventHandler(ReservationsChanging);
				GanttModel.ReservationsChanged += new ReservationsChangeEventHandler(ReservationsChanged);
			}
		}

		//
		// Chart model event management
		//

		private void ResourcesChanging(Object sender, ResourcesChangeEventArgs e)
		{
			// Before a resource property change, the old bar areas of up to 19 reservations are
			// invalidated one by one; larger sets are left to the full repaint in
			// ResourcesChanged.
			if (e.Action == Data.ResourcesAction.PropertyChange && e.Resource.Reservations.Count < 20)
			{
				foreach (IReservation reservation in e.Resource.Reservations)
				{
					InvalidateReservation(reservation);
				}
			}
		}

		private void ResourcesChanged(Object sender, ResourcesChangeEventArgs e)
		{
			if (e.Action == Data.ResourcesAction.PropertyChange)
			{
				// Threshold: with 19 or fewer reservations, each gets its cached style reset and
				// its bar invalidated, and each of those measurements creates a graphics context;
				// with 20 or more, the whole style cache is cleared and the control repainted
				// once.
				if (e.Resource.Reservations.Count < 20)
				{
					foreach (IReservation reservation in e.Resource.Reservations)
					{
						ResetActivityBarStyleCache(reservation);
						InvalidateReservation(reservation);
					}
				}
				else
				{
					ResetActivityBarStylesCache();
					InternalInvalidate();
				}
			}
		}

		private void ActivitiesChanging(Object sender, ActivitiesChangeEventArgs e)
		{
			// Same split as for resources: small sets have their old bar areas invalidated before
			// the change.
			if (e.Action == Data.ActivitiesAction.PropertyChange && e.Activity.Reservations.Count < 20)
			{
				foreach (IReservation reservation in e.Activity.Reservations)
				{
					InvalidateReservation(reservation);
				}
			}
		}

		private void ActivitiesChanged(Object sender, ActivitiesChangeEventArgs e)
		{
			if (e.Action == Data.ActivitiesAction.PropertyChange)
			{
				// Same threshold as ResourcesChanged, applied to the reservations of the changed
				// activity.
				if (e.Activity.Reservations.Count < 20)
				{
					foreach (IReservation reservation in e.Activity.Reservations)
					{
						ResetActivityBarStyleCache(reservation);
						InvalidateReservation(reservation);
					}
				}
				else
				{
					ResetActivityBarStylesCache();
					InternalInvalidate();
				}
			}
		}

		private void ReservationsChanging(Object sender, ReservationsChangeEventArgs e)
		{
			// Invalidates the bar at its old place before the change; ReservationsChanged
			// invalidates the new place, so a bar that moved is both erased and redrawn.
			if (e.Action == Data.ReservationsAction.PropertyChange)
			{
				InvalidateReservation(e.Reservation);
			}
		}

		private void ReservationsChanged(Object sender, ReservationsChangeEventArgs e)
		{
			// Clears the remembered tooltip target so the next hover rebuilds the tooltip text.
			_tooltipObject = null;
			switch (e.Action)
			{
				// Deleted reservations only drop their cached styles; no repaint is requested
				// here.
				case Data.ReservationsAction.Delete:
					foreach (IReservation reservation in e.Reservations)
					{
						ResetActivityBarStyleCache(reservation);
					}
					break;
				case Data.ReservationsAction.PropertyChange:
					ResetActivityBarStyleCache(e.Reservation);
					InvalidateReservation(e.Reservation);
					break;
				case Data.ReservationsAction.Add:
					break;
				// Any other action falls back to clearing every cached style and repainting the
				// whole control.
				default:
					ResetActivityBarStylesCache();
					InternalInvalidate();
					break;
			}
		}

		//
		// Invalidate reservation
		//

		public void InvalidateReservation(IReservation reservation)
		{
			if (!CanInvalidate)
				return;
			// A reservation with no row (-1) is not shown, so there is nothing to invalidate.
			int rowIndex = GetRowIndex(reservation);
			if (rowIndex != -1)
			{
				RectangleF activityBounds = GetActivityBounds(reservation);
				// Clipping to TimeRectangle keeps the invalidation inside the chart area; a bar
				// wholly outside ends up with zero width or height and is skipped.
				activityBounds.Intersect(TimeRectangle);
				if (activityBounds.Width != 0 && activityBounds.Height != 0)
				{
					// Converted to whole pixels and grown by one pixel per side so edge pixels
					// lost to rounding are repainted too.
					Rectangle bounds = DrawUtil.CropRectangle(activityBounds);
					bounds.Inflate(1, 1);
					Invalidate(bounds);
				}
			}
		}

		//
		// Invalidate activity
		//

		public void InvalidateActivity(IActivity activity)
		{
			if (!CanInvalidate)
				return;
			// An activity can own reservations on several rows; each one is invalidated
			// separately.
			foreach (IReservation reservation in activity.Reservations)
			{
				InvalidateReservation(reservation);
			}
		}

		//
		// Document bounds
		//

		public RectangleF GetActivityBounds(IReservation reservation)
		{
			// Creates and disposes a graphics context on every call; code that already holds one
			// should use the overload that takes it.
			using (Graphics g = CreateGraphics())
			{
				return GetActivityBounds(g, reservation);
			}
		}

		public RectangleF GetActivityBounds(Graphics g, IReservation reservation)
		{
			// Empty rectangle when no style applies. These bounds are computed with the control's
			// Font, while GetActivityBarBounds passes none and covers only the bar and its
			// symbols.
			ActivityBarStyleCollection styles = GetActivityBarStyles(reservation);
			if (styles != null) 
				return styles.GetBounds(g, reservation, this, Font, GetRowPosition(GetRowIndex(reservation)));
			else
				return RectangleF.Empty;
		}

		/// <summary>
		/// Gets the bounds of the bars and symbols of the given reservation
		/// </summary>
		/// <param name="reservation">reservation</param>
		/// <returns>bounds of the reservation bar</returns>
		public RectangleF GetActivityBarBounds(IReservation reservation)
		{
			using (Graphics g = CreateGraphics())
			{
				return GetActivityBarBounds(g, reservation);
			}
		}

		public RectangleF GetActivityBarBounds(Graphics g, IReservation reservation)
		{
			ActivityBarStyleCollection styles = GetActivityBarStyles(reservation);
			if (styles != null) 
				return styles.GetBarAndSymbolBounds(g, reservation, this, GetRowPosition(GetRowIndex(reservation)));
			else
				return RectangleF.Empty;
		}

		private RectangleF GetStrictReservationBounds(IReservation reservation, 
			ActivityBarStyle style, int row)
		{
			using (Graphics g = CreateGraphics()) 
			{
				// Measures only the style hit at mouse down, placed at the given row instead of
				// the row looked up from the controller.
				return style.GetBarAndSymbolBounds(g, reservation, this, GetRowPosition(row));
			}
		}

		/// <summary>
		/// true if we are doing a mouse interaction to
		/// resize or move a reservation
		/// </summary>
		private bool InInteraction()
		{
			// True whenever any of the three flags is set, including the armed state before the
			// drag threshold is passed.
			return GetFlag(FlagInteractionStart) || GetFlag(FlagMovingActivity) || GetFlag(FlagSelectingRows);
		}

		private void InvalidateActivityGhost()
		{
			Rectangle bounds = GetActivityGhostBounds();
			// Grown by one pixel so the two-pixel outline drawn in PaintHightLightedRectangle is
			// fully covered.
			bounds.Inflate(1, 1);
			Invalidate(bounds);
		}

		private Rectangle GetActivityGhostBounds()
		{
			// The horizontal extent comes from the ghost interval, the vertical extent from the
			// clicked bar.
			RectangleF bounds = GetIntervalBounds(_ghostTimeInterval);
			bounds.Y = _clickedActivityBarBounds.Y;
			bounds.Height = _clickedActivityBarBounds.Height;
			Rectangle result = DrawUtil.CropRectangle(bounds);
			// Narrow ghosts are widened so a tiny or zero-length interval stays visible: width 0
			// inflates by 3 per side to 6, and width 5 gives (6-5)/2 = 0, raised to 1, so the
			// result is 7.
			if (result.Width < 6)
				result.Inflate(Math.Max(1, (6-result.Width)/2), 0);
			return result;
		}

		//
		// Accessors for the current mouse interaction data
		//

		// Current activity being mouse interacted.
		[Browsable(false)]
		public IReservation InteractiveReservation
		{
			get
			{
				// Non-null from an editable press until StopInteraction clears it.
				return _movedReservation;
			}
		}

		// Style of the reservation that we are interacting with
		[Browsable(false)]
		public ActivityBarStyle.HitTestInfo InteractiveBarStyleInfo
		{
			get
			{
				return _movedReservationBarStyleInfo;
			}
		}

		/// <summary>
		/// Sets the cursor for the bar part under the pointer and rebuilds the tooltip when the
		/// hovered style changes.
		/// </summary>
		private void OnReservationMouseMove(MouseEventArgs e, HitTestInfo hti)
		{
			IReservation reservation = hti.Reservation;
			IActivity activity = reservation.Activity;
			ActivityBarStyle style = hti.StyleInfo.Style;
			// An edit cursor appears only when activities are editable in general and this
			// activity in particular; otherwise the default cursor is restored.
			if (CanEditActivities && IsActivityEditable(activity))
			{
				ActivityBarStyle.EditAction action = GetStyleEditAction(reservation, style, hti.StyleInfo.Type);
				Cursor styleCursor = GetStyleCursor(reservation, style, action);
				if (styleCursor != null)
					SetTemporaryCursor(styleCursor);
				else
					RestoreCursor();
			}
			else
			{
				RestoreCursor();
			}
			// Tooltips
			if (ShowTooltips && _tooltipObject != hti.StyleInfo.style)
			{
				this._tooltip.Active = false;
				String toolTipText = null;
				// With style tooltips on, the text comes from the style and only if the style asks
				// for one; with them off, it comes from the activity.
				if (EnableStyleToolTips)
				{
					if (hti.StyleInfo.style.ShowToolTip)
					{
						toolTipText = GetStyleToolTip(reservation, hti.StyleInfo.Style);
					}
				}
				else
					toolTipText = GetActivityToolTip(activity);
				// Null or empty text clears the tooltip and leaves it inactive.
				if (toolTipText != null && toolTipText.Length != 0)
				{
					this._tooltip.SetToolTip(this, toolTipText);
					this._tooltip.Active = true;
				}
				else
					this._tooltip.SetToolTip(this, null);
				_tooltipObject = hti.StyleInfo.style;
			}
		}

		/// <summary>
		/// Arms an edit on a press over a bar; the actual drag begins in OnMouseMove after the
		/// pointer passes the drag threshold.
		/// </summary>
		private void OnReservationMouseDown(MouseEventArgs e, HitTestInfo hti)
		{
			if (!this.CanEditActivities)
				return;

			IReservation reservation = hti.Reservation;
			// Once editing is allowed, pressing a bar makes its row current, even when the bar
			// itself cannot be edited.
			RowController.CurrentRow = RowController.IndexOfRow(reservation);

			this._activityInteractionMode = 
				GetStyleEditAction(reservation, hti.StyleInfo.Style, hti.StyleInfo.Type);
			// A press on a non-editable activity, or on a part whose action is None, leaves no
			// interaction armed.
			bool canInteract = this.IsActivityEditable(reservation.Activity) &&
				_activityInteractionMode != ActivityBarStyle.EditAction.None;
			
			if (canInteract)
			{
				this._movedReservation = reservation;
				this._movedReservationBarStyleInfo = hti.StyleInfo;
				this._initialTimeInterval = 
					_movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation);
				this._clickedActivityBarBounds =
					GetStrictReservationBounds(reservation, _movedReservationBarStyleInfo.Style, hti.Row);
				this._ghostTimeInterval = _initialTimeInterval;
				// Without instant editing, the ghost outline is drawn over the bar at its current
				// times right away.
				if (!InstantEditing)
					InvalidateActivityGhost();

				SetFlag(FlagInteractionStart, true);
				// TimeLine.Adjusting is forced on for the drag; the saved value is put back in
				// StopInteraction.
				_oldTimeLineAdjusting = TimeLine.Adjusting;
				TimeLine.Adjusting = true;

				// The editing tooltip is anchored at the pointer's x and at the top of the pressed
				// row.
				if (this.ShowEditingToolTips && _movedReservationBarStyleInfo.Style.ShowEditingToolTip)
					EditingToolTip.ShowToolTip(this, this._movedReservation, new Point(e.X, GetRowPosition(hti.Row)), 
						_movedReservationBarStyleInfo.Style, this._activityInteractionMode, this._initialTimeInterval);
			}
		}

		protected override void WndProc(ref Message m)
		{
			// A cancel-mode message ends any interaction without committing and repaints. It also
			// sets _cancelInteraction, so an OnMouseDown already in progress returns before arming
			// a new drag.
			if (m.Msg == WM_CANCELMODE)
			{
				if (this.InInteraction())
				{
					this.StopInteraction(false);
					InternalInvalidate();
				}
				this._cancelInteraction = true;
			}
			else if (m.Msg == WM_CONTEXTMENU)
			{
				// Returning without calling base drops the message entirely.
				if (InInteraction())
				{
					// no (partial) iterations when context menu
					return;
				}
			}
			base.WndProc(ref m);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				// Reset before base.OnMouseDown, so only a cancel that arrives during this press,
				// for example from a MouseDown handler, aborts it.
				this._cancelInteraction = false;

				// While an interaction is already running, the base handler is skipped and its
				// MouseDown event is not raised again.
				if (!this.InInteraction())
					base.OnMouseDown(e);

				if (_cancelInteraction)
					return;
				// Only single left clicks start interactions; double clicks and other buttons end
				// here.
				if (e.Button != MouseButtons.Left ||
					e.Clicks != 1)
					return;
				_clickPoint = new Point(e.X, e.Y);
				HitTestInfo hti = HitTest(_clickPoint);
				_clickTime = hti.Date;
				switch (hti.Type)
				{
					case HitTestType.Reservation:
						OnReservationMouseDown(e, hti);
						break;
					default:
						// A press that misses every bar arms a selection drag only inside the
						// chart area, on a row, with MultiSelect on and neither Shift nor Ctrl
						// held.
						if (TimeRectangle.Contains(_clickPoint))
						{
							_selectionAnchor = hti.Row;
							bool shift = (ModifierKeys & Keys.Shift) != 0;
							bool ctrl = (ModifierKeys & Keys.Control) != 0;
							if (_selectionAnchor != -1 && MultiSelect && !shift && !ctrl)
							{
								SetFlag(FlagInteractionStart, true);
								EnsureRowVisible(_selectionAnchor);
							}
						}
						break;
				}
			}
			catch (Exception ex)
			{
				// Exceptions raised during the interaction are passed to OnInteractionException
				// with IsTerminating false instead of leaving the event handler.
				UnhandledExceptionEventArgs ea = new UnhandledExceptionEventArgs(ex, false);
				this.OnInteractionException(ea);
			}
		}

		private void StopInteraction()
		{
			StopInteraction(true);
		}

		/// <summary>
		/// Ends whichever interaction is active; validate false discards the ghost instead of
		/// committing it.
		/// </summary>
		private void StopInteraction(bool validate)
		{
			bool endInteraction = false;
			try
			{
				// An armed press that never passed the drag threshold only restores state. No edit
				// is made and EndInteraction is not raised, because BeginInteraction never was.
				if (GetFlag(FlagInteractionStart))
				{
					SetFlag(FlagInteractionStart, false);
					TimeLine.Adjusting = _oldTimeLineAdjusting;
					InvalidateActivityGhost();
					this._movedReservation = null;
					this._movedReservationBarStyleInfo.Reset();
				}
				else if (GetFlag(FlagMovingActivity))
				{
					endInteraction = true;
					SetFlag(FlagMovingActivity, false);
					TimeLine.Adjusting = _oldTimeLineAdjusting;
					// In ghost mode the edit is committed only now, once, through
					// BeforeEditActivity, whose handlers can cancel it or change the action and
					// the new interval.
					if (!InstantEditing)
					{
						InvalidateActivityGhost();
						if (validate)
						{
							BeforeEditActivityEventArgs beforeEditActivityEventArgs =
								new BeforeEditActivityEventArgs(this._movedReservation.Activity,
								_initialTimeInterval, _ghostTimeInterval, this._movedReservationBarStyleInfo.Style,
								_activityInteractionMode);
							OnBeforeEditActivity(beforeEditActivityEventArgs);
							if (!beforeEditActivityEventArgs.Cancel)
							{
								// Only the properties named by the action are written:
								// FromProperty takes just Start, ToProperty just End.
								switch (beforeEditActivityEventArgs.Action)
								{
									case ActivityBarStyle.EditAction.FromAndToProperties:
										this._movedReservationBarStyleInfo.Style.SetFromAndToPropertyValue(
											this._movedReservation,
											beforeEditActivityEventArgs.NewTimeInterval);
										break;
									case ActivityBarStyle.EditAction.FromProperty:
										this._movedReservationBarStyleInfo.Style.SetFromPropertyValue(
											this._movedReservation,
											beforeEditActivityEventArgs.NewTimeInterval.Start);
										break;
									case ActivityBarStyle.EditAction.ToProperty:
										this._movedReservationBarStyleInfo.Style.SetToPropertyValue(
											this._movedReservation,
											beforeEditActivityEventArgs.NewTimeInterval.End);
										break;
								}
							}
						}
					}
					else
					{
						// In instant mode the edits were already written during the moves;
						// clearing Adjusting ends the state set when the drag began.
						_movedReservation.Activity.Adjusting = false;
					}
					this._movedReservation = null;
					this._movedReservationBarStyleInfo.Reset();
				}
				else if (GetFlag(FlagSelectingRows))
				{
					endInteraction = true;
					// The selection was already applied during the moves, so only the anchor and
					// flag are cleared.
					_selectionAnchor = -1;
					SetFlag(FlagSelectingRows, false);
				}
			}
			finally
			{
				// Runs even when a commit step throws, so the tooltip is always hidden and
				// listeners that saw BeginInteraction also see EndInteraction.
				EditingToolTip.HideToolTip(this);
				if (endInteraction)
				{
					OnEndInteraction(EventArgs.Empty);
				}
			}
		}


		protected override void OnMouseUp(MouseEventArgs e)
		{
			try
			{
				base.OnMouseUp(e);
				if (e.Button == MouseButtons.Left)
				{
					// Only a left release ends an interaction; other buttons leave it running.
					StopInteraction();
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionEventArgs ea = new UnhandledExceptionEventArgs(ex, false);
				this.OnInteractionException(ea);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			try
			{
				base.OnMouseMove(e);
				// Armed state: the pointer must move beyond SystemInformation.DragSize from the
				// press before a drag begins. With a 4-pixel drag width, a 5-pixel move to the
				// right starts it and a 4-pixel move does not.
				if (GetFlag(FlagInteractionStart))
				{
					// Scrolls the time view to keep the time under the pointer visible, even
					// before the threshold is passed.
					this.EnsureVisible(GetTime(e.X));
					int distX = Math.Abs(e.X - _clickPoint.X);
					int distY = Math.Abs(e.Y - _clickPoint.Y);
					Size dragSize = SystemInformation.DragSize;
					if (distX > dragSize.Width || distY > dragSize.Height)
					{
						if (_movedReservation != null)
						{
							// Editability is checked again because it may have changed since the
							// press.
							bool canMove = IsActivityEditable(_movedReservation.Activity) &&
								_activityInteractionMode != ActivityBarStyle.EditAction.None;
							// Cleared in both cases, so a bar that is no longer editable simply
							// drops back to no interaction.
							SetFlag(FlagInteractionStart, false);
							if (canMove)
							{
								// The move cursor is set only for whole-bar moves; resizes keep
								// the cursor chosen on hover.
								if (_activityInteractionMode == ActivityBarStyle.EditAction.FromAndToProperties)
									SetTemporaryCursor(MoveActivityCursor);
								SetFlag(FlagMovingActivity, true);
								if (InstantEditing)
								{
									_movedReservation.Activity.Adjusting = true;
								}
								else
								{
									// Erases the outline at its old place, takes the bar's current
									// interval, and draws it again.
									InvalidateActivityGhost();
									_ghostTimeInterval = _movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation);
									InvalidateActivityGhost();
								}
								OnBeginInteraction(EventArgs.Empty);
							}
						}
						else
						{
							SetFlag(FlagInteractionStart, false);
							SetFlag(FlagSelectingRows, true);
							OnBeginInteraction(EventArgs.Empty);
						}
					}
				}
				else if (GetFlag(FlagMovingActivity))
				{
					this.EnsureVisible(GetTime(e.X));
					// The offset is measured from the press location, not from the previous move,
					// so rounding errors do not build up. Example: press time at x 100, pointer at
					// 130, so diff is 30; a bar whose initial start sits at x 80 gets start
					// GetTime(110), then snapped.
					double clickPoint = GetLocation(_clickTime);
					double diff = e.X - clickPoint;
					DateTimeInterval tmpTimeInterval = InstantEditing ?
						_movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation) : _ghostTimeInterval;
					DateTime startTime;
					DateTime endTime;
					switch (_activityInteractionMode)
					{
						case ActivityBarStyle.EditAction.FromAndToProperties:
						case ActivityBarStyle.EditAction.FromProperty:
							double startPoint = GetLocation(_initialTimeInterval.Start);
							startTime = SnapTime(GetTime((int)(startPoint + diff)), _movedReservation, _movedReservationBarStyleInfo.Style, _activityInteractionMode);
							// For whole-bar moves and start edits alike, the end keeps the current
							// duration; with FromProperty only Start is later written.
							endTime = startTime.Add(tmpTimeInterval.Duration);
							break;
						case ActivityBarStyle.EditAction.ToProperty:
							double endPoint = GetLocation(_initialTimeInterval.End);
							endTime = SnapTime(GetTime((int)(endPoint + diff)), _movedReservation, _movedReservationBarStyleInfo.Style, _activityInteractionMode);
							// For end edits the pointer moves only the end; the start stays where
							// it is.
							startTime = tmpTimeInterval.Start;
							// In ghost mode the end is clamped to the start so the outline never
							// gets negative length; instant mode passes the raw end to
							// BeforeEditActivity.
							if (!InstantEditing)
							{
								if (endTime < startTime)
									endTime = startTime;
							}
							break;
						default:
							startTime = tmpTimeInterval.Start;
							endTime = tmpTimeInterval.End;
							break;
					}
					DateTimeInterval timeInterval = new DateTimeInterval(startTime, endTime);
					// Instant mode raises BeforeEditActivity on every move with the current
					// interval as the old value, writes any accepted change at once, then rereads
					// the interval so the tooltip shows what was stored.
					if (InstantEditing)
					{
						BeforeEditActivityEventArgs beforeEditActivityEventArgs =
							new BeforeEditActivityEventArgs(_movedReservation.Activity, tmpTimeInterval, 
							timeInterval, _movedReservationBarStyleInfo.Style, _activityInteractionMode);
						OnBeforeEditActivity(beforeEditActivityEventArgs);
						if (!beforeEditActivityEventArgs.Cancel)
						{
							switch (beforeEditActivityEventArgs.Action)
							{
								case ActivityBarStyle.EditAction.FromAndToProperties:
									_movedReservationBarStyleInfo.Style.SetFromAndToPropertyValue(
										_movedReservation, beforeEditActivityEventArgs.NewTimeInterval);
									break;
								case ActivityBarStyle.EditAction.FromProperty:
									_movedReservationBarStyleInfo.Style.SetFromPropertyValue(
										_movedReservation, beforeEditActivityEventArgs.NewTimeInterval.Start);
									break;
								case ActivityBarStyle.EditAction.ToProperty:
									_movedReservationBarStyleInfo.Style.SetToPropertyValue(
										_movedReservation, beforeEditActivityEventArgs.NewTimeInterval.End);
									break;
							}
						}
						timeInterval = _movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation);
					}
					else
					{
						// Erases the old outline area, stores the new interval, and invalidates
						// the new area.
						InvalidateActivityGhost();
						_ghostTimeInterval = timeInterval;
						InvalidateActivityGhost();
					}
					EditingToolTip.Update(this, _activityInteractionMode,
						timeInterval);
					// Update repaints the invalidated regions at once, so the drag is drawn during
					// the move rather than at the next idle paint.
					if (CanInvalidate)
						Update();
				}
				else if (GetFlag(FlagSelectingRows))
				{
					// The pointer's y is moved into row coordinates by adding the scroll offset
					// and subtracting the chart area's top, then clamped to valid rows; with 10
					// rows, a pointer below the last row gives 9.
					int flagito = RowIndexFromPosition(e.Y + VerticalOffset - TimeRectangle.Y);
					if (flagito < 0)
						flagito = 0;
					else if (flagito >= RowCount)
						flagito = RowCount - 1;
					RowController.SetSelectionInterval(_selectionAnchor, flagito);
					// Row visibility is ensured with FirstVisibleRowAdjusting forced on, then the
					// previous value is restored.
					bool oldFirstVisibleRowAdjusting = RowController.FirstVisibleRowAdjusting;
					RowController.FirstVisibleRowAdjusting = true;
					EnsureRowVisible(flagito);
					RowController.FirstVisibleRowAdjusting = oldFirstVisibleRowAdjusting;
					if (CanInvalidate)
						Update();
				}
				else
				{
					// With no interaction running, the mouse move only updates hover feedback.
					HitTestInfo hti = HitTest(new Point(e.X, e.Y));
					switch (hti.Type)
					{
						case HitTestType.Reservation:
							OnReservationMouseMove(e, hti);
							break;
						// Only a hit of type None clears the tooltip and cursor; other non-bar hit
						// types leave them unchanged.
						case HitTestType.None:
							this._tooltip.SetToolTip(this, null);
							this._tooltipObject = null;
							RestoreCursor();
							break;
					}

				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionEventArgs ea = new UnhandledExceptionEventArgs(ex, false);
				this.OnInteractionException(ea);
			}
		}

		/// <summary>
		/// Paint a reservation row.
		/// </summary>
		internal protected override void PaintRow(Graphics g, int rowIndex, Rectangle rowBounds,
			Font font, Brush fore, Brush back, bool rightToLeft)
		{
			// Rows without a reservation, or whose reservation has no matching style, paint
			// nothing; the context carries the row's top y for the styles.
			IReservation reservation = GetReservationAt(rowIndex);
			if (reservation != null)
			{
				ActivityBarStyleCollection styles = GetActivityBarStyles(reservation);
				ActivityBarStyle.ActivityBarStylePaintContext context = 
					new ActivityBarStyle.ActivityBarStylePaintContext(this, 
					rowIndex, reservation, font, fore, back, rowBounds.Y);
				if (styles != null)
				{
					styles.Paint(g, context);
				}
			}
		}

		[SecurityPermission(SecurityAction.Assert, Unrestricted=true)]
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			// The ghost is painted after the base so the outline sits on top of the bars.
			PaintCurrentInteraction(pe.Graphics);
		}

		private void PaintHightLightedRectangle(Graphics g,	Rectangle rect)
		{
			// Two-pixel pen with a 50% hatch; the rectangle is shrunk by one pixel so the stroke
			// stays inside bounds that InvalidateActivityGhost covers.
			using(Pen pen = new Pen(new HatchBrush(HatchStyle.Percent50, SystemColors.WindowText, Color.Transparent), 2))
			{
				rect.Inflate(-1, -1);
				g.DrawRectangle(pen, rect);
			}
		}

		private void PaintEditInteractionGhost(Graphics g)
		{
			// The ghost shows in both the armed and moving states, and only when InstantEditing is
			// off.
			if (GetFlag(FlagInteractionStart) ||
				GetFlag(FlagMovingActivity))
			{
				if (!this.InstantEditing)
				{
					Rectangle activityGhostBounds = GetActivityGhostBounds();
					PaintHightLightedRectangle(g, activityGhostBounds);
				}
			}
		}

		private void PaintCurrentInteraction(Graphics g)
		{
			PaintEditInteractionGhost(g);
		}

		private int LastVisibleRow
		{
			get
			{
				// Gives the first row whose running height from FirstVisibleRow exceeds the chart
				// height. With 20-pixel rows, a 50-pixel area and FirstVisibleRow 0, the totals
				// 20, 40, 60 stop at row 2; if the rows run out first, RowCount is returned.
				int height = TimeRectangle.Height;
				int i;
				int count = 0;
				int c = RowCount;
				for (i = FirstVisibleRow; i < c; i++)
				{
					count += GetRowHeight(i);
					if (count > height)
						break;
				}
				return i;
			}
		}

		/// <summary>
		/// Hit test info at point
		/// </summary>
		public override HitTestInfo HitTest(Point point)
		{
			// Date is filled in for every point, and the row is -1 outside the chart area; the
			// type becomes Reservation only when a style reports a hit on that row's bar.
			HitTestInfo hti = new HitTestInfo();
			hti.type = HitTestType.None;
			hti.date = GetTime(point.X);
			hti.rowIndex = (TimeRectangle.Contains(point)) ?
				RowFromPosition(point.Y) : -1;
			if (hti.rowIndex != -1)
			{
				IReservation reservation = GetReservationAt(hti.rowIndex);
				if (reservation != null)
				{
					ActivityBarStyleCollection styles = GetActivityBarStyles(reservation);
					if (styles != null)
					{
						using(Graphics g = CreateGraphics())
						{
							hti.styleInfo = styles.HitTest(
								g, reservation, this, hti.rowIndex, 0, point);
						}
					}
					if (hti.styleInfo.Type != ActivityBarStyle.HitTestType.None)
					{
						hti.type = HitTestType.Reservation;
						hti.reservation = reservation;
					}
				}
			}
			return hti;
		}

		protected override ITimeRange CreateDefaultTimeRange()
		{
			// The default time range is built over the current GanttModel.
			return new ReservationsTimeRange(GanttModel);
		}
	}
}
