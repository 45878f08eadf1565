/*
 * Displays one activity per row as bars drawn by bar styles, draws constraint links between
 * activity bars, and turns mouse drags into activity edits, new constraints or row selections. A
 * press stores the click data and sets a pending flag; once the pointer passes the system drag
 * size, OnMouseMove picks a phase, and release runs StopInteraction, which commits the result and
 * clears the state. The phase is kept as bits in one ushort, and the other fields hold the click
 * snapshot shared by the mouse handlers and the painting code. Model events invalidate small
 * regions or the whole sheet, and keep the ConstraintsCache in step; the cache paints and hit
 * tests the links of visible rows. Painting draws rows first, then links, then the interaction
 * feedback on top.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

using ILOG.Views;
using ILOG.Views.Gantt.Windows.Forms.Printing;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Internal.Drawing;
using ILOG.Views.Internal.Expressions;

#pragma warning disable 618

namespace ILOG.Views.Gantt.Windows.Forms {

	/// <summary>
	/// Control to display Gantt diagrams.
	/// </summary>
	[
		Description("Displays a chart where each line displays an activity bar along the time. The component must be connected to an activity table."), 
		LicenseProvider(typeof(ILOGWinFormsLicenseProvider))
	] 
	public class ActivitySheet : GanttSheet {

		/// <summary>
		/// Arrow head size in pixels: the tip sits on the link end and the base is 6 px back,
		/// spread 3 px each way (6/2 in integer math). It is also the minimum width of the edit
		/// ghost.
		/// </summary>
		private const int linkArrowSize = 6;
		/// <summary>
		/// Horizontal distance, in pixels, that a link runs out from a bar before it turns;
		/// GetConstraintBounds also widens the union of the two bars by this much on each side.
		/// </summary>
		internal const float constraintLinkOffset = 10.0f;
        
		/// <summary>
		/// The Flag constants are distinct bits of _flags; this one is set while a bar is being
		/// dragged to change its dates.
		/// </summary>
		private const ushort FlagMovingActivity = 1;
		/// <summary>
		/// The CanCreateConstraint property is stored as this bit and not as a separate bool.
		/// </summary>
		private const ushort FlagCanCreateConstraint = 2;
		private const ushort FlagCreatingConstraint = 4;
		/// <summary>
		/// Set by a press on an activity, or on an empty row in multi-select mode, until the
		/// pointer passes the drag threshold and a real phase is chosen.
		/// </summary>
		private const ushort FlagInteractionStart = 8;
		/// <summary>
		/// Set while the pointer is more than three bar heights above or below the press point; the
		/// ghost is hidden and release commits nothing.
		/// </summary>
		private const ushort FlagMoveAborted = 16;
		/// <summary>
		/// Value 32, set while a drag extends the row selection from _selectionAnchor.
		/// </summary>
		private const ushort FlagSelectingRows = (1<<5);
        /// <summary>
        /// Distance in pixels within which a point counts as on a link segment.
        /// </summary>
        private const int HitTestLineDelta = 2;
		/// <summary>
		/// Value of TimeLine.Adjusting before the interaction; StopInteraction puts it back.
		/// </summary>
		private bool _oldTimeLineAdjusting;
        /// <summary>
        /// Color.Empty means "no explicit color": ConstraintsColor then returns ForeColor.
        /// </summary>
        private Color _constraintsColor = Color.Empty;
		private ConstraintLinkStyle _constraintLinkStyle = ConstraintLinkStyle.Direct;
		/// <summary>
		/// Tooltip format text as set by the user; the parsed form is kept in the next field.
		/// </summary>
		private string _constraintTooltip;
		private Expression _constraintTooltipExpression;
		/// <summary>
		/// Evaluation context created on first use and reused for every constraint tooltip.
		/// </summary>
		private GanttEvaluationContext _constraintTooltipContext;
		/// <summary>
		/// Bit set holding all Flag values; read and written only through GetFlag and SetFlag.
		/// </summary>
		private ushort _flags;
		/// <summary>
		/// Cache of constraints used for painting and hit testing visible rows; model events add
		/// and remove entries, and row or model changes mark it invalid.
		/// </summary>
		private ConstraintsCache _cache;
		// From this many constraints or reservations changed together, the whole sheet is repainted.
		private const int _invalidationThreshold = 20;

		/// <summary>
		/// Edit action chosen when the bar was pressed; it decides which dates a drag changes.
		/// </summary>
		private ActivityBarStyle.EditAction _activityInteractionMode;
		/// <summary>
		/// Row where a selection drag began, or -1 when no selection drag is pending.
		/// </summary>
		private int _selectionAnchor = -1;
		/// <summary>
		/// Interval of the pressed bar style at press time; drag offsets are applied to it, and
		/// ghost-mode commits report it as the old interval.
		/// </summary>
		private DateTimeInterval _initialTimeInterval;
		/// <summary>
		/// Date and Y of the pointer during constraint creation, the free end of the rubber-band
		/// line.
		/// </summary>
		private DateTime _constraintCreationTime;
		private int _constraintCreationY;
		/// <summary>
		/// Activity pressed by the user; during constraint creation it is the source activity.
		/// </summary>
		private IActivity _interactionActivity;
		private ActivityBarStyle.HitTestInfo _interactionActivityBarStyleInfo;
		private ActivityBarStyle.HitTestInfo _constraintCreationDestinationBarStyleInfo;
		/// <summary>
		/// Date under the pointer at press time; moves are measured as the pixel distance from this
		/// date's location.
		/// </summary>
		private DateTime _clickTime;
		/// <summary>
		/// Bar bounds of the pressed style at press time; the ghost takes its Y and height from
		/// them, and the abort distance is based on the height.
		/// </summary>
		private RectangleF _clickedActivityBarBounds;
		private Point _clickPoint;
		/// <summary>
		/// Vertical scroll offset at press time, so the rubber-band start can follow scrolling.
		/// </summary>
		private int _clickVerticalOffset;
		/// <summary>
		/// Interval drawn as a hatched ghost when edits are not instant; it is committed only on
		/// release.
		/// </summary>
		private DateTimeInterval _ghostTimeInterval;
		/// <summary>
		/// Activity under the pointer while creating a constraint, or null when the pointer is not
		/// over a different activity.
		/// </summary>
		private IActivity _constraintCreationDestination;
		private bool _constraintsOwnerDraw = false;
        private Cursor _createConstraintCursor = LinkCursor;
        /// <summary>
        /// Argument objects reused for every owner-draw and owner-hit-test call; each is
        /// Initialized before the event and Cleaned after it.
        /// </summary>
        private DrawConstraintLinkEventArgs _constraintsOwnerDrawArgs = new DrawConstraintLinkEventArgs();
        private HitTestConstraintLinkEventArgs _constraintsOwnerHitTestArgs = new HitTestConstraintLinkEventArgs();

		/// <summary>
		/// Creates an <c>ActivitySheet</c>. 
		/// </summary>
		public ActivitySheet()
			: this(true) {
		}

		/// <summary>
		/// The sheet-specific row collection marks the constraint cache invalid on every row insert
		/// or removal. Setting CanCreateConstraint to true flips the bit from 0, so
		/// CanCreateConstraintChanged fires during construction.
		/// </summary>
		internal ActivitySheet(bool checkLicense) : base(checkLicense) {
			_rows = new ActivitySheetRowCollection(this);
			_constraintTooltip = _defaultConstraintToolTip;
			_constraintTooltipExpression = new Expression(_constraintTooltip);
            CanCreateConstraint = true;
            _cache = new ConstraintsCache(this);
        }
        
		private void SetFlag(ushort flag, bool value) {
			if (value) {
				_flags |= flag;
            } else {
				// The ~ operator gives an int for a ushort operand, so the mask is cast back
				// before the bit is cleared.
				_flags &= (ushort)~flag;
            }
        }

		private bool GetFlag(ushort flag) {
			return (_flags & flag) != 0;
		}

		/// <summary>
		/// Allows to customize the default bar styles of the control.
		/// </summary>
		protected override void CreateDefaultBarStyles() {
			// Adds four default styles, each bound by StyleFor to an activity property, with
			// display names read from resources: plain bar, progress bar, summary bracket and
			// milestone.
			ActivityBarStyle style = new ActivityBarStyle();
			style.RightText.Value = "Reservations";
			style.Name = GanttResourceManager.GetString("ActivityStyleName");
			style.StyleFor = "Normal";
			ActivityBarStyles.Add(style);
			style = new ActivityBarStyle();
			style.Name = GanttResourceManager.GetString("ProgressStyleName");
			style.StyleFor = "Normal";
            // The progress bar is half the row height, with a quarter of a margin above and below.
            // It ends at WorkComplete, and its start can't be dragged, so only its end is
            // editable.
            style.Bar.TopMargin = 1.0f/4.0f;
            style.Bar.BottomMargin = 1.0f/4.0f;
            style.ToProperty = "WorkComplete";
 			style.Bar.Color = Color.ForestGreen;
            style.ToPropertyCursor = PercentCursor;
            style.CanEditFromProperty = false;
			ActivityBarStyles.Add(style);
			style = new ActivityBarStyle();
			style.Name = GanttResourceManager.GetString("SummaryStyleName");
			// Summary activities get a black bar in the top half with down-pointing pentagons at
			// both ends.
			style.StyleFor = "IsSummary";
			style.Bar.Color = Color.Black;
			style.Bar.BorderColor = Color.Black;
			style.Bar.BottomMargin = 0.5f;
			style.StartSymbol.Color = style.StartSymbol.BorderColor = Color.Black;
			style.EndSymbol.Color = style.EndSymbol.BorderColor = Color.Black;
			style.StartSymbol.Shape = BarSymbolShape.DownPentagon;
			style.EndSymbol.Shape = BarSymbolShape.DownPentagon;
			ActivityBarStyles.Add(style);

			style = new ActivityBarStyle();
			style.Name = GanttResourceManager.GetString("MilestoneStyleName");
            // The bar end is read from StartTime, so the milestone is drawn from its start date
            // and marked by a diamond start symbol, with the start date as right text.
            style.ToProperty = "StartTime";
            style.StyleFor = "Milestone";
            style.Bar.TopMargin = 1.0f;
			style.RightText.Value = "{StartTime:m}";
			style.StartSymbol.Color = Color.Black;
			style.StartSymbol.BorderColor = Color.Black;
			style.StartSymbol.Shape = BarSymbolShape.Diamond;
			ActivityBarStyles.Add(style);
        }
        
        /// <summary>
		/// Gets or sets a value indicating whether constraint links are painted and hit tested by the user.
        /// </summary>
        [
			DefaultValue(false),
			Description("Indicates if the user will handle the painting and hit testing of constraint links."),
			Localizable(true),
			Category("Behavior")
        ]
        public bool ConstraintsOwnerDraw {
            get {
                return _constraintsOwnerDraw;
            }
			set {
                // Only a real change repaints the whole sheet and raises the event, because the
                // links are drawn by a different party.
                if (_constraintsOwnerDraw != value) {
                    _constraintsOwnerDraw = value;
					InternalInvalidate();
					OnConstraintsOwnerDrawChanged(EventArgs.Empty);
                }
			}
        }

        private static readonly object EventConstraintsOwnerDrawChanged = new object();
        
        /// <summary>
        /// Event fired when the <see cref="ConstraintsOwnerDraw"/> property changes.
        /// </summary>
        [
			Description("Occurs when the ConstraintsOwnerDraw property is changed on the control."),
			Category("Property Changed")
        ]
        public event EventHandler ConstraintsOwnerDrawChanged {
			add {
				Events.AddHandler(EventConstraintsOwnerDrawChanged, value);
			}
			remove {
				Events.RemoveHandler(EventConstraintsOwnerDrawChanged, value);
			}
        }

		/// <summary>
		/// Raises the <see cref="ConstraintsOwnerDrawChanged"/> event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnConstraintsOwnerDrawChanged(EventArgs e) {
			FireEvent(EventConstraintsOwnerDrawChanged, e);
		}

		/// <summary>
		/// Raises the <see cref="DrawConstraintLink"/> event.
		/// </summary>
		/// <param name="e">The event arguments</param>
		protected virtual void OnDrawConstraintLink(DrawConstraintLinkEventArgs e) {
            // Raised once per visible link while painting, when ConstraintsOwnerDraw is true.
            if (DrawConstraintLink != null) {
                DrawConstraintLink(this, e);
            }
		}

		/// <summary>
		/// Raises the <see cref="HitTestConstraintLink"/> event.
		/// </summary>
		/// <param name="e">The event arguments</param>
		protected virtual void OnHitTestConstraintLink(HitTestConstraintLinkEventArgs e) {
            if (HitTestConstraintLink != null) {
                HitTestConstraintLink(this, e);
            }
		}

		/// <summary>
		/// Handlers are kept in the control's Events list under a static key object, so a property
		/// without subscribers costs no field.
		/// </summary>
		private void FireEvent(Object key, EventArgs e){
			EventHandler handler = (EventHandler)Events[key];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Link style None hides the links everywhere: painting, hit testing, bounds and
		/// invalidation all check this.
		/// </summary>
		private bool ConstraintsVisible() {
			return ConstraintLinkStyle != ConstraintLinkStyle.None;
		}
        
        /// <summary>
		/// Gets or sets the link style.
        /// </summary>
        [
			Description("The style of constraint links between activities."),
			Category("Appearance"),
			DefaultValue(ConstraintLinkStyle.Direct)
        ]
        public ConstraintLinkStyle ConstraintLinkStyle {
            get {
                return _constraintLinkStyle;
            }
            set {
                if (_constraintLinkStyle != value) {
                    _constraintLinkStyle = value;
					InternalInvalidate();
					OnConstraintLinkStyleChanged(EventArgs.Empty);
                }
            }
        }
        
        private static readonly object EventConstraintLinkStyleChanged = new object();
        
        /// <summary>
        /// Event fired when the <see cref="ConstraintLinkStyle"/> property changes.
        /// </summary>
        [
          Category("Property Changed"),
          Description("Occurs when the ConstraintLinkStyle property is changed on the control.")
        ]
        public event EventHandler ConstraintLinkStyleChanged {
			add {
				Events.AddHandler(EventConstraintLinkStyleChanged, value);
			}
			remove {
				Events.RemoveHandler(EventConstraintLinkStyleChanged, value);
			}
        }

		/// <summary>
		/// Raises the <see cref="ConstraintLinkStyleChanged"/> event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnConstraintLinkStyleChanged(EventArgs e) {
			FireEvent(EventConstraintLinkStyleChanged, e);
		}
        
		/// <summary>
		/// Handles the foreground color changes: this impacts the constraint links color.
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnForeColorChanged(EventArgs e) {
			// With no explicit constraints color, the links use ForeColor, so a fore color change
			// repaints them (when visible) and raises ConstraintsColorChanged.
			base.OnForeColorChanged(e);
			if (_constraintsColor == Color.Empty) {
				if (ConstraintsVisible()) {
					InternalInvalidate();
				}
				OnConstraintsColorChanged(EventArgs.Empty);
			}
		}
        
        /// <summary>
        /// Gets or sets the color used to paint constraint links.
        /// </summary>
        [
			AmbientValue(typeof(Color), ""),
			Category("Colors"),
			Description("The color of constraint links.")
        ]
        public Color ConstraintsColor {
            get {
                // Falls back to ForeColor while no explicit color is set.
                if (_constraintsColor != Color.Empty) {
                    return _constraintsColor;
                } else {
                    return ForeColor;
                }
			}
			// Assigning Color.Empty returns the links to following ForeColor.
			set {
                if (_constraintsColor != value) {
                    _constraintsColor = value;
                    if (ConstraintsVisible()) {
						InternalInvalidate();
					}
					OnConstraintsColorChanged(EventArgs.Empty);
                }
			}
        }

        /// <summary>
        /// Designer hook: the color is saved only when one was set explicitly.
        /// </summary>
        internal bool ShouldSerializeConstraintsColor() {
			return _constraintsColor != Color.Empty;
        }

		private static readonly object EventConstraintsColorChanged = new object();

        /// <summary>
        /// Event fired when the <see cref="ConstraintsColor"/> property changes.
        /// </summary>
        [
          Category("Property Changed"),
          Description("Occurs when the ConstraintsColor property is changed on the control.")
        ]
        public event EventHandler ConstraintsColorChanged {
			add {
				Events.AddHandler(EventConstraintsColorChanged, value);
			}
			remove {
				Events.RemoveHandler(EventConstraintsColorChanged, value);
			}
        }
        
        /// <summary>
        /// Raises the <see cref="ConstraintsColorChanged"/> event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnConstraintsColorChanged(EventArgs e) {
			FireEvent(EventConstraintsColorChanged, e);
        }

		/// <summary>
		/// Gets or sets the row controller.
		/// </summary>
		[
		  Description("The row controller for this activity sheet."),
		  Category("Data"),
		  DefaultValue(null)
		]
		public new IActivityRowController RowController {
			get {
				// The cast relies on OnGanttRowControllerChanging, which refuses controllers that
				// do not implement IActivityRowController.
				return (IActivityRowController)base.RowController;
			}
			set {
				base.RowController = value;
			}
		}

		/// <summary>
		/// Gets the row index for a given activity.
		/// </summary>
		/// <param name="activity">The activity</param>
		/// <returns>The row index</returns>
		public int GetRowIndex(IActivity activity) {
			// Returns -1 when no row controller is attached or the controller does not find the
			// activity; callers treat -1 as "not displayed".
			IActivityRowController rowController = RowController;
			if (rowController == null) {
				return -1;
			}
			return rowController.IndexOfRow(activity);
		}

		/// <summary>
		/// Gets the activity at a row index.
		/// </summary>
		/// <param name="rowIndex">The row index</param>
		/// <returns>The activity at row <paramref name="rowIndex"/></returns>
		public IActivity GetActivityAt(int rowIndex) {
			IActivityRowController rowController = RowController;
			if (rowController == null) {
				return null;
			}
			return rowController.GetActivityAt(rowIndex);
		}

		/// <summary>
		/// Hook before the row controller changes.
		/// </summary>
		/// <param name="rowController">The new row controller.</param>
		protected override void OnGanttRowControllerChanging(IGanttRowController rowController) {
			// Null is allowed so the controller can be detached; any other type is refused before
			// the base class switches.
			if (rowController != null && !(rowController is IActivityRowController)) {
				throw new System.NotSupportedException("The row controller must implement IActivityRowController");
			}
			base.OnGanttRowControllerChanging(rowController);
		}

		/// <summary>
		/// Hook before the gantt model changes.
		/// </summary>
		protected override void OnGanttModelChanging() {
			// Drops every reference into the old model and marks the link cache invalid before the
			// switch, so no pending interaction or tooltip points at objects of the old model.
			_tooltipObject = null;
			_interactionActivity = null;
			_interactionActivityBarStyleInfo.Reset();
			_constraintCreationDestination = null;
			_constraintCreationDestinationBarStyleInfo.Reset();
			InvalidateConstraintsCache();
			base.OnGanttModelChanging();
			// GanttModel still returns the old model here, so the handlers are removed from the
			// model being replaced.
			if (GanttModel != null) {
				GanttModel.ActivitiesChanged -= new ActivitiesChangeEventHandler(ActivitiesChanged);
				GanttModel.ActivitiesChanging -= new ActivitiesChangeEventHandler(ActivitiesChanging);
				GanttModel.ConstraintsChanged -= new ConstraintsChangeEventHandler(ConstraintsChanged);
				GanttModel.ConstraintsChanging -= new ConstraintsChangeEventHandler(ConstraintsChanging);
				GanttModel.ReservationsChanging -= new ReservationsChangeEventHandler(ReservationsChanging);
				GanttModel.ReservationsChanged -= new ReservationsChangeEventHandler(ReservationsChanged);
			}
		}

		/// <summary>
		/// Hook after the gantt model has changed.
		/// </summary>
		protected override void OnGanttModelChanged() {
			// The base call installs the new model first; the handlers are then added to it.
			base.OnGanttModelChanged();
			if (GanttModel != null) {
				GanttModel.ActivitiesChanged += new ActivitiesChangeEventHandler(ActivitiesChanged);
				GanttModel.ActivitiesChanging += new ActivitiesChangeEventHandler(ActivitiesChanging);
				GanttModel.ConstraintsChanged += new ConstraintsChangeEventHandler(ConstraintsChanged);
				GanttModel.ConstraintsChanging += new ConstraintsChangeEventHandler(ConstraintsChanging);
				GanttModel.ReservationsChanging += new ReservationsChangeEventHandler(ReservationsChanging);
				GanttModel.ReservationsChanged += new ReservationsChangeEventHandler(ReservationsChanged);
			}
		}

		/// <summary>
		/// Resets the cached bar styles of each removed activity and, recursively, of all its
		/// children.
		/// </summary>
		private void ActivitiesRemoved(ICollection activities) {
			foreach (IActivity activity in activities) {
				ResetActivityBarStyleCache(activity);
				if (activity.ChildActivities.Count != 0) {
					ActivitiesRemoved(activity.ChildActivities);
				}
			}
		}

		/// <summary>
		/// Hook after activities have changed.
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event arguments</param>
		private void ActivitiesChanged(Object sender, ActivitiesChangeEventArgs e) {
			// An interaction whose activity left the model is stopped without validation, so
			// nothing is committed or created for it.
			_tooltipObject = null;
			// An interaction whose activity has left the model is stopped without validation, so
			// nothing is committed or created for it.
			if (_interactionActivity != null && !_interactionActivity.IsInModel) {
				StopInteraction(false);
			}
			switch (e.Action) {
				// Deleted activities only lose their cached styles here.
				case ActivitiesAction.Delete:
					ActivitiesRemoved(e.Children);
					break;
				// The style chosen for an activity can depend on its properties, so its cache is
				// reset first. While the activity is Adjusting, repainting is skipped; during a
				// ghost-free move, Update paints at once so the bar follows the pointer.
				case ActivitiesAction.PropertyChange:
					ResetActivityBarStyleCache(e.Activity);
					if (!e.Activity.Adjusting) {
						InvalidateActivity(e.Activity);
						if (GetFlag(FlagMovingActivity) && CanInvalidate) {
							Update();
						}
					}
					break;
				// Adding activities needs no work in this handler.
				case ActivitiesAction.Add:
					break;
				// Any other action may affect many activities, so all style caches are reset and
				// the whole sheet is repainted.
				default:
					ResetActivityBarStylesCache();
					InternalInvalidate();
					break;
			}
		}

		/// <summary>
		/// Default handler of the GanttModel::ActivitiesChanging event.
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event arguments</param>
		private void ActivitiesChanging(Object sender, ActivitiesChangeEventArgs e) {
			ActivitiesAction action = e.Action;
			if (action == ActivitiesAction.PropertyChange) {
				// Invalidate the old (or in progress) bounds of this activity bar
				InvalidateActivity(e.Activity);
			}
		}

		private void ConstraintsChanged(object sender, ConstraintsChangeEventArgs e) {
			_tooltipObject = null;
			switch (e.Action) {
				case ConstraintsAction.Add:
					// Example: adding 25 constraints gives one full repaint and 25 cache entries;
					// adding 3 gives 3 cache entries, each invalidated over its own bounds.
					int length = e.Constraints.Length;
					if (length >= _invalidationThreshold) {
						InternalInvalidate();
					}
					for (int i = 0; i < length; i++) {
						_cache.Add(e.Constraints[i]);
						if (length < _invalidationThreshold) {
							InvalidateConstraint(e.Constraints[i]);
						}
					}
					break;
				// A reset can replace every constraint, so the cache is rebuilt and the whole
				// sheet repainted.
				case ConstraintsAction.Reset:
					InvalidateConstraintsCache();
					InternalInvalidate();
					break;
				// Deletion is handled in ConstraintsChanging, while the constraints still exist
				// and their bounds can be computed.
				case ConstraintsAction.Delete:
					break;
				case ConstraintsAction.PropertyChange:
					// A property change is invalidated here and in ConstraintsChanging, covering
					// both the old and the new link shape.
					InvalidateConstraint(e.Constraint);
					break;
			}
		}

		/// <summary>
		/// Hook before constraints have changed.
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event arguments</param>
		private void ConstraintsChanging(Object sender, ConstraintsChangeEventArgs e) {
			switch (e.Action) {
				case ConstraintsAction.Delete:
					// Same threshold as for additions: 20 or more deletions repaint everything,
					// fewer invalidate each link's area before it goes away. Each one is also
					// removed from the cache.
					if (e.Constraints.Length >= _invalidationThreshold) {
						InternalInvalidate();
					}
					for (int i = 0; i < e.Constraints.Length; i++) {
						if (e.Constraints.Length < _invalidationThreshold) {
							InvalidateConstraint(e.Constraints[i]);
						}
						_cache.Remove(e.Constraints[i]);
					}
					break;
				case ConstraintsAction.PropertyChange:
					InvalidateConstraint(e.Constraint);
					break;
			}
		}

		/// <summary>
		/// Hook before reservations have changed.
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event arguments</param>
		private void ReservationsChanging(object sender, ReservationsChangeEventArgs e) {
			// Repaints the old area of each activity while the reservations are still attached.
			// Resets and large batches are left to ReservationsChanged, which repaints the whole
			// sheet.
			if (e.Action != ReservationsAction.Reset && e.Reservations.Length < _invalidationThreshold) {
				foreach (IReservation r in e.Reservations) {
					InvalidateActivity(r.Activity);
				}
			}
		}

		/// <summary>
		/// Hook after reservations have changed.
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event arguments</param>
		private void ReservationsChanged(object sender, ReservationsChangeEventArgs e) {
			// Resets and batches of 20 or more repaint everything; smaller batches repaint only
			// the activities they touch.
			if (e.Action == ReservationsAction.Reset || e.Reservations.Length >= _invalidationThreshold) {
				InternalInvalidate();
			} else {
				foreach (IReservation r in e.Reservations) {
					InvalidateActivity(r.Activity);
				}
			}
		}

		/// <summary>
		/// Bounds of one style's bar and symbols only, not of the whole style collection; used to
		/// place the edit ghost and the abort distance.
		/// </summary>
		private RectangleF GetStrictActivityBounds(IActivity activity, ActivityBarStyle style, int row) {
			RectangleF ret;
			using (Graphics g = CreateGraphics()) {
				ret = style.GetBarAndSymbolBounds(g, activity, this, GetRowPosition(row));
			}
			return ret;
		}

        /// <summary>
        /// Returns the bounds where the activity will be painted.
        /// </summary>
        /// <param name="activity">An activity.</param>
        /// <returns>The bounds of the activity representation.</returns>
        public RectangleF GetActivityBounds(IActivity activity) {
			// Creates a temporary Graphics for measuring; the overload below takes one when a
			// Graphics already exists.
			using (Graphics g = CreateGraphics()) {
				return GetActivityBounds(g, activity);
			}
		}

		/// <summary>
		/// Returns the bounds where the activity will be painted.
		/// </summary>
		/// <param name="g">The graphics that will be used when painting.</param>
		/// <param name="activity">An activity.</param>
		/// <returns>The bounds of the activity representation.</returns>
		public RectangleF GetActivityBounds(Graphics g, IActivity activity) {
			// Uses the whole style collection and the font, so the bounds can include texts as
			// well as bars. Without styles the result is empty.
			ActivityBarStyleCollection bsc = GetActivityBarStyles(activity);
			if (bsc != null) {
				return bsc.GetBounds(g, activity, this, Font, GetRowPosition(GetRowIndex(activity)));
			}
			return RectangleF.Empty;
        }

		/// <summary>
		/// Returns the bounds where the activity bar will be painted.
		/// </summary>
		/// <param name="activity">An activity.</param>
		/// <returns>The bounds of the activity bar representation.</returns>
		public RectangleF GetActivityBarBounds(IActivity activity) {
			using (Graphics g = CreateGraphics()) {
				return GetActivityBarBounds(g, activity);
			}
		}
                                         
		/// <summary>
		/// Returns the bounds where the activity bar will be painted.
		/// </summary>
		/// <param name="g">The graphics that will be used when painting.</param>
		/// <param name="activity">An activity.</param>
		/// <returns>The bounds of the activity bar representation.</returns>
		/// <see cref="GetActivityBarBounds(IActivity)"/>
		public RectangleF GetActivityBarBounds(Graphics g, IActivity activity) {
			int rowIndex = GetRowIndex(activity);
			// An activity that has no row gives empty bounds.
			if (rowIndex == -1) {
				return RectangleF.Empty;
			}
			return GetActivityBarBounds(g, activity, GetRowPosition(rowIndex));
		}

		/// <summary>
		/// Takes the row's Y position directly, so it can be used for positions that differ from
		/// the on-screen ones.
		/// </summary>
		internal RectangleF GetActivityBarBounds(Graphics g, IActivity activity, int rowPosition) {
			ActivityBarStyleCollection bsc = GetActivityBarStyles(activity);
			if (bsc != null) {
				return bsc.GetBarAndSymbolBounds(g, activity, this, rowPosition);
			}
			return RectangleF.Empty;
		}

		/// <summary>
		/// Bounds that constraint links attach to; they come from the style collection and can
		/// differ from the full activity bounds.
		/// </summary>
		internal RectangleF GetBoundsForLinks(Graphics g, IActivity activity) {
			int rowIndex = GetRowIndex(activity);
			if (rowIndex == -1) {
				return RectangleF.Empty;
			}
			return GetBoundsForLinks(g, activity, GetRowPosition(rowIndex));
		}
		
		internal RectangleF GetBoundsForLinks(Graphics g, IActivity activity, int rowPosition) {
			ActivityBarStyleCollection bsc = GetActivityBarStyles(activity);
			if (bsc != null) {
				return bsc.GetBoundsForLinks(g, activity, this, rowPosition);
			}
			return RectangleF.Empty;
		}

        /// <summary>
        /// Returns the bounds where the constraint will be painted.
        /// </summary>
        /// <param name="constraint">A constraint.</param>
        /// <returns>The bounds of the constraint representation.</returns>
        public RectangleF GetConstraintBounds(IConstraint constraint) {
			if (!ConstraintsVisible()) {
				return RectangleF.Empty;
			}
			using (Graphics g = CreateGraphics()) {
				return GetConstraintBounds(g, constraint);
			}
		}

		/// <summary>
		/// Returns the bounds where the constraint will be painted.
		/// </summary>
		/// <param name="g">The graphics that will be used when painting.</param>
		/// <param name="constraint">A constraint.</param>
		/// <returns>The bounds of the constraint representation.</returns>
		public RectangleF GetConstraintBounds(Graphics g, IConstraint constraint) {
			// Example: a source bar at X 100 to 150, Y 40 to 52, and a target at X 160 to 200, Y
			// 60 to 72 give left 90, top 40, right 210, bottom 72, so the rectangle is 121 by 33.
			if (!ConstraintsVisible()) {
				return RectangleF.Empty;
			}
			// The bounds of a constraint is the union of the bounds of the bars of
			// the source and target activities of the constraint.
			int toRowIndex = GetRowIndex(constraint.ToActivity);
			if (toRowIndex != -1) {
				int fromRowIndex = GetRowIndex(constraint.FromActivity);
				if (fromRowIndex != -1) {
					RectangleF fromRowBounds = GetActivityBarBounds(g, constraint.FromActivity);
					RectangleF toRowBounds = GetActivityBarBounds(g, constraint.ToActivity);
					// When either bar has no bounds the link isn't drawn, so no area is reported.
					if (fromRowBounds.IsEmpty || toRowBounds.IsEmpty) {
						return RectangleF.Empty;
					}
					float left = Math.Min(fromRowBounds.X, toRowBounds.X);
					float top = Math.Min(fromRowBounds.Y, toRowBounds.Y);
					float right = Math.Max(fromRowBounds.Right, toRowBounds.Right);
					float bottom = Math.Max(fromRowBounds.Bottom, toRowBounds.Bottom);
					left -= constraintLinkOffset;
					right += constraintLinkOffset;
					return new RectangleF(left, top, right - left + 1, bottom - top + 1);
				}
			}
			return RectangleF.Empty;
        }

		/// <summary>
		/// A link is hidden only when both ends lie above the first visible row or both lie below
		/// the last one; a link that spans the whole view still counts as visible.
		/// </summary>
		private bool IsConstraintVisible(IConstraint constraint) {
			int rowIndex1 = GetRowIndex(constraint.FromActivity);
			if (rowIndex1 == -1) {
				return false;
			}
			int rowIndex2 = GetRowIndex(constraint.ToActivity);
			if (rowIndex2 == -1) {
				return false;
			}
			int firstVisibleRow = FirstVisibleRow;
			if (rowIndex1 < firstVisibleRow && rowIndex2 < firstVisibleRow) {
				return false;
			}
			int lastVisibleRow = LastVisibleRow;
			if (rowIndex1 > lastVisibleRow && rowIndex2 > lastVisibleRow) {
				return false;
			}
			return true;
        }

        /// <summary>
        /// Invalidates the specified constraint.
        /// </summary>
        /// <param name="constraint">The constraint to invalidate.</param>
        public void InvalidateConstraint(IConstraint constraint) {
			// Does nothing when repainting is blocked, the links are hidden, or the link lies
			// wholly outside the visible rows.
			if (!CanInvalidate
				|| !ConstraintsVisible()
				|| !IsConstraintVisible(constraint)) {
				return;
			}
			using (Graphics g = CreateGraphics()) {
				RectangleF r = GetConstraintBounds(g, constraint);
				// The area is limited to the time area; after rounding to whole pixels it grows by
				// 1 pixel on each side, so no edge pixels are missed.
				r.Intersect(TimeRectangle);
				if (r.Width != 0.0f && r.Height != 0.0f) {
					Rectangle ir = DrawUtil.CropRectangle(r);
					ir.Inflate(1, 1);
					Invalidate(ir);
                }
            }
        }

        /// <summary>
        /// Invalidates the region where the bar of an activity is drawn.
        /// </summary>
        /// <param name="activity">The activity to invalidate.</param>
        private void InvalidateActivityBar(IActivity activity) {
			if (!CanInvalidate) {
				return;
			}
			// Invalidates the full activity bounds, with texts, cut to the time area and grown by
			// 1 pixel.
			RectangleF r = GetActivityBounds(activity);
			r.Intersect(TimeRectangle);
			if (r.Width != 0.0f && r.Height != 0.0f) {
				Rectangle ir = DrawUtil.CropRectangle(r);
				ir.Inflate(1, 1);
				Invalidate(ir);
			}
        }

        /// <summary>
        /// Invalidates an activity and its linked constraints.
        /// </summary>
        /// <param name="activity">The activity to invalidate.</param>
        public void InvalidateActivity(IActivity activity) {
			// Repaints the activity's row and, when links are shown, every link that starts or
			// ends at the activity, since those paths move with the bar.
			if (!CanInvalidate) {
				return;
			}
			int rowIndex =  GetRowIndex(activity);
			if (rowIndex != -1) {
				InvalidateRow(rowIndex);
				if (ConstraintsVisible()) {
					foreach (IConstraint constraint in activity.FromConstraints) {
						InvalidateConstraint(constraint);
					}
					foreach (IConstraint constraint in activity.ToConstraints) {
						InvalidateConstraint(constraint);
					}
				}
			}
        }

        /// <summary>
        /// True in any phase, including a press that has not yet passed the drag threshold;
        /// FlagMoveAborted alone does not count.
        /// </summary>
        private bool InInteraction() {
			return GetFlag(FlagInteractionStart) ||
				GetFlag(FlagCreatingConstraint) ||
				GetFlag(FlagMovingActivity) ||
				GetFlag(FlagSelectingRows);
		}

		/// <summary>
		/// Gets or sets a value indicating whether constraints can be created using the mouse.
		/// </summary>
		[
			DefaultValue(true),
			Description("Indicates whether constraints can be created using the mouse."),
			Category("Behavior")
		]
		public bool CanCreateConstraint {
			get {
				return GetFlag(FlagCanCreateConstraint);
			}
			set {
				// Only a real change sets the bit and raises CanCreateConstraintChanged.
				if (value != CanCreateConstraint) {
					SetFlag(FlagCanCreateConstraint, value);
					OnCanCreateConstraintChanged(EventArgs.Empty);
				}
			}
		}

		private static readonly object EventCanCreateConstraintChanged = new object();

		/// <summary>
		/// Event fired when the <see cref="CanCreateConstraint"/> property changes.
		/// </summary>
		[
		  Description("Occurs when the CanCreateConstraint property is changed on the control."),
		  Category("Property Changed")
		]
		public event EventHandler CanCreateConstraintChanged {
			add {
				Events.AddHandler(EventCanCreateConstraintChanged, value);
			}
			remove {
				Events.RemoveHandler(EventCanCreateConstraintChanged, value);
			}
		}

        /// <summary>
        /// Raises the <see cref="CanCreateConstraintChanged"/> event.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnCanCreateConstraintChanged(EventArgs e) {
            FireEvent(EventCanCreateConstraintChanged, e);
        }

        /// <summary>
		/// Gets or sets the constraint link creation cursor.
        /// </summary>
        [
			Category("Appearance"), 
			Browsable(true),
			Description("The Cursor displayed when creating a constraint.")
		]
        public Cursor CreateConstraintCursor {
            get {
                return _createConstraintCursor;
            }
			set {
                // Equals is called on the new value; a new cursor replaces the old one only when
                // it differs.
                if (!value.Equals(_createConstraintCursor)) {
                    _createConstraintCursor = value;
                    OnCreateConstraintCursorChanged(EventArgs.Empty);
                }
			}
        }

        /// <summary>
        /// Designer hooks: the cursor is saved only when it is not the default link cursor.
        /// </summary>
        internal void ResetCreateConstraintCursor() {
			_createConstraintCursor = LinkCursor;
		}

        internal bool ShouldSerializeCreateConstraintCursor() {
            return _createConstraintCursor != LinkCursor;
        }

		private static readonly object EventCreateConstraintCursorChanged = new object();

		/// <summary>
		/// Event fired when the <see cref="CreateConstraintCursor"/> property changes.
		/// </summary>
		[
			Category("Property Changed"),
			Description("Occurs when the CreateConstraintCursor property is changed on the control.")
		]
		public event EventHandler CreateConstraintCursorChanged {
			add {
				Events.AddHandler(EventCreateConstraintCursorChanged, value);
			}
			remove {
				Events.RemoveHandler(EventCreateConstraintCursorChanged, value);
			}
		}

		/// <summary>
		/// Raises the <see cref="CreateConstraintCursorChanged"/> event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnCreateConstraintCursorChanged(EventArgs e) {
			FireEvent(EventCreateConstraintCursorChanged, e);
		}

		/// <summary>
		/// Event fired when the user has finished creating a constraint
		/// and before it is added to the gantt model.
		/// </summary>
		[
			Category("Behavior"),
			Description("Event fired before a constraint is created using the mouse.")
		]
		public event BeforeCreateConstraintEventHandler BeforeCreateConstraint;

		/// <summary>
		/// Raises the <see cref="BeforeCreateConstraint"/> event.
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected virtual void OnBeforeCreateConstraint(BeforeCreateConstraintEventArgs e) {
			// Handlers can cancel the creation or change the constraint type before the constraint
			// is built.
			if (BeforeCreateConstraint != null) {
				BeforeCreateConstraint(this, e);
			}
		}

		/// <summary>
		/// Grown by 1 pixel so the 2-pixel hatched border is fully erased and redrawn.
		/// </summary>
		private void InvalidateActivityGhost() {
			Rectangle r = GetActivityGhostBounds();
			r.Inflate(1, 1);
			Invalidate(r);
        }

        /// <summary>
        /// X extent comes from the ghost interval and Y extent from the bar pressed at press time.
        /// Ghosts narrower than 6 px are widened: width 2 grows by max(1,(6-2)/2)=2 on each side to
        /// 6; width 5 grows by max(1,0)=1 to 7.
        /// </summary>
        private Rectangle GetActivityGhostBounds() {
			RectangleF bounds = GetIntervalBounds(_ghostTimeInterval);
			bounds.Y = _clickedActivityBarBounds.Y;
            bounds.Height = _clickedActivityBarBounds.Height;
            Rectangle r = DrawUtil.CropRectangle(bounds);
			if (r.Width < linkArrowSize) {
				r.Inflate(Math.Max(1, (linkArrowSize - r.Width) / 2), 0);
			}
			return r;
        }

		/// <summary>
		/// Gets the activity that is being edited right now.
		/// </summary>
		[Browsable(false)]
		public IActivity InteractiveActivity {
			get {
				return _interactionActivity;
			}
		}

		/// <summary>
		/// Gets the style info of the style used to paint the activity that is being edited right now.
		/// </summary>
		[Browsable(false)]
		public ActivityBarStyle.HitTestInfo InteractiveBarStyleInfo {
			get {
				return _interactionActivityBarStyleInfo;
			}
		}

        /// <summary>
        /// Updates the cursor and the tooltip when the mouse moves over an activity.
        /// </summary>
        /// <param name="e">Event argument</param>
        /// <param name="hti">Hit testing information</param>
        private void OnActivityMouseMove(MouseEventArgs e, HitTestInfo hti) {
            // Sets the cursor for the edit action under the pointer when the activity is editable,
            // and otherwise restores the normal cursor.
            IActivity activity = hti.Activity;
            ActivityBarStyle style = hti.StyleInfo.Style;
            if (CanEditActivities && IsActivityEditable(activity)) {
                ActivityBarStyle.EditAction action = GetStyleEditAction(activity, style, hti.StyleInfo.Type);
                Cursor styleCursor = GetStyleCursor(activity, style, action);
                if (styleCursor != null) {
                    SetTemporaryCursor(styleCursor);
                } else {
                	RestoreCursor();
            	}
            } else {
            	RestoreCursor();
			}
            // The tooltip is rebuilt only when the pointer enters a different bar style, so moving
            // within one bar keeps the tooltip shown.
            if (ShowTooltips && _tooltipObject != hti.StyleInfo.style) {
                _tooltip.Active = false;
                string tooltip = null;
                // With style tooltips on, only styles whose ShowToolTip is true give text;
                // otherwise the activity tooltip is used.
                if (EnableStyleToolTips) {
                    if (hti.StyleInfo.style.ShowToolTip) {
                    	tooltip = GetStyleToolTip(activity, hti.StyleInfo.Style);
				    }
                } else {
                	tooltip = GetActivityToolTip(activity);
                }
                // An empty or null text removes the tooltip and leaves it inactive.
                if (tooltip != null && tooltip.Length != 0) {
                	_tooltip.SetToolTip(this, tooltip);
				    _tooltip.Active = true;
                } else {
                	_tooltip.SetToolTip(this, null);
                }
                _tooltipObject = hti.StyleInfo.style;
            }
        }

		/// <summary>
		/// This method both stores the initial values and starts an interaction on
		/// the activity.
		/// </summary>
		/// <param name="e">Event argument</param>
		/// <param name="hti">Hit testing information</param>
		private void OnActivityMouseDown(MouseEventArgs e, HitTestInfo hti) {
			// Records the press on an activity and enters the pending phase; OnMouseMove later
			// decides between moving and linking.
			if (!CanEditActivities && !CanCreateConstraint) {
				return;
			}
			bool ctrlKey = (ModifierKeys & Keys.Control) != 0;
            if (CanCreateConstraint) {
                // Ctrl at press time means a link is likely, so the link cursor is shown and the
                // pressed row alone becomes the selection.
                if (ctrlKey) {
				// If a constraint creation is starting, we set a temporary cursor.
					SetTemporaryCursor(CreateConstraintCursor);
					RowController.SetSelectionInterval(hti.Row, hti.Row);
				}
			}
			IActivity activity = hti.Activity;
			_interactionActivityBarStyleInfo = hti.StyleInfo;
			// The edit action depends on which part of the bar was hit, as given by the style hit
			// test.
			_activityInteractionMode = GetStyleEditAction(activity, _interactionActivityBarStyleInfo.Style, _interactionActivityBarStyleInfo.Type);
			// Editing needs edits allowed on the sheet and on this activity, and a hit part that
			// maps to an action; the press is still recorded when only linking is allowed.
			bool mayStartEdit = CanEditActivities
								&& IsActivityEditable(activity)
								&& _activityInteractionMode != ActivityBarStyle.EditAction.None;
			if (!mayStartEdit && !CanCreateConstraint) {
				return;
			}
			_interactionActivity = activity;
            // Snapshot used for every later offset; it does not change during the drag.
            _initialTimeInterval = _interactionActivityBarStyleInfo.Style.GetTimeInterval(_interactionActivity);
			_clickedActivityBarBounds = GetStrictActivityBounds(activity, _interactionActivityBarStyleInfo.Style, hti.Row);
			SetFlag(FlagMoveAborted, false);
            // In ghost mode the ghost starts on the bar itself and is painted right away.
            if (!InstantEditing) {
                _ghostTimeInterval = _initialTimeInterval;
                InvalidateActivityGhost();
            }
			// Enters the pending phase; StopInteraction clears it without firing EndInteraction if
			// the pointer never moves far enough.
			SetFlag(FlagInteractionStart, true);
            _oldTimeLineAdjusting = TimeLine.Adjusting;
            // The time line is marked as adjusting until StopInteraction restores the saved value.
            TimeLine.Adjusting = true;
			// The editing tooltip is placed at the pointer's X and the top of the pressed row, and
			// shows the initial interval.
			if (ShowEditingToolTips && _interactionActivityBarStyleInfo.Style.ShowEditingToolTip) {
				EditingToolTip.ShowToolTip(this, _interactionActivity, new Point(e.X, GetRowPosition(hti.Row)), _interactionActivityBarStyleInfo.Style, _activityInteractionMode, _initialTimeInterval);
			}
        }

        /// <summary>
        /// This method displays tooltips for constraints.
        /// </summary>
        /// <param name="e">Event argument</param>
        /// <param name="hti">Hit testing information</param>
        private void OnConstraintMouseMove(MouseEventArgs e, HitTestInfo hti) {
			// Pointing at a link restores the normal cursor; the tooltip is rebuilt only when the
			// pointer reaches a different constraint.
			RestoreCursor(); // stop cursor work
            if (ShowTooltips && _tooltipObject != hti.Constraint) {
                _tooltip.Active = false;
                _tooltip.SetToolTip(this, GetConstraintToolTip(hti.Constraint));
                _tooltipObject = hti.Constraint;
                _tooltip.Active = true;
            }
        }

		/// <summary>
		/// Overriden to handle special events.
		/// </summary>
		/// <param name="m">The windows message.</param>
		protected override void WndProc(ref Message m) {
            const int WM_CANCELMODE = 0x001F;
            const int WM_CONTEXTMENU = 0x007B;
            switch (m.Msg) {
				// Windows sends WM_CANCELMODE (0x001F) to cancel a mouse operation. Any phase is
				// stopped without committing, and the flag tells OnMouseDown to drop the current
				// press.
				case WM_CANCELMODE:
					if (InInteraction()) {
						StopInteraction(false);
						InternalInvalidate();
					}
					_cancelInteraction = true;
					break;
				case WM_CONTEXTMENU:
					// Right-click context menus are suppressed while a drag is in progress.
					if (InInteraction()) {
						return;
					}
					break;
                default:
                    break;
            }
            base.WndProc(ref m);
        }

		/// <summary>
		/// Overriden to handle activity interactions.
		/// </summary>
		/// <param name="e">Event argument</param>
		protected override void OnMouseDown(MouseEventArgs e) {
			try {
				// Cleared before the base handler runs, so a cancel that arrives during base
				// processing is seen below.
				_cancelInteraction = false;
				// During an interaction the base press handling is skipped.
				if (!InInteraction()) {
					base.OnMouseDown(e);
				}
				if (_cancelInteraction) {
					return;
				}
				// Only single left clicks start interactions; double clicks go only to the base
				// class.
				if (e.Button == MouseButtons.Left && e.Clicks == 1) {
                    _clickPoint = new Point(e.X, e.Y);
                    HitTestInfo hti = HitTest(_clickPoint);
					_clickTime = hti.Date;
					// Stored so the rubber-band start can later be moved by the scroll distance
					// since the press.
					_clickVerticalOffset = VerticalOffset;
					switch (hti.Type) {
						case HitTestType.Activity:
							OnActivityMouseDown(e, hti);
							break;
						default:
							// A press on an empty part of the time area sets the selection anchor.
							// With multi-select and no Shift or Ctrl it enters the pending phase
							// with no activity, which a drag turns into row selection.
							if (TimeRectangle.Contains(_clickPoint)) {
								_selectionAnchor = hti.Row;
								bool shiftKey = (ModifierKeys & Keys.Shift) != 0;
								bool ctrlKey = (ModifierKeys & Keys.Control) != 0;
								if (_selectionAnchor != -1 && MultiSelect && !shiftKey && !ctrlKey) {
									SetFlag(FlagInteractionStart, true);
									EnsureRowVisible(_selectionAnchor);
                                }
							}
							break;
					}
				}
			} catch (Exception ex) {
				// Exceptions raised during interaction go to OnInteractionException instead of
				// leaving the mouse handler.
				UnhandledExceptionEventArgs ue = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(ue);
            }
        }
        
		private bool _cancelInteraction;

		/// <summary>
		/// Release path: the current phase is ended with validation, so edits and links are
		/// committed.
		/// </summary>
		private void StopInteraction() {
			StopInteraction(true);
		}

		/// <summary>
		/// Ends whichever single phase is active. doneSomething is true only for phases that raised
		/// BeginInteraction, so EndInteraction is always paired with it; the pending phase alone
		/// raises neither.
		/// </summary>
		private void StopInteraction(bool validate) {
			bool doneSomething = false;
			try {
				// A press with no drag only clears the ghost and restores the time line.
				if (GetFlag(FlagInteractionStart)) {
					SetFlag(FlagInteractionStart, false);
					TimeLine.Adjusting = _oldTimeLineAdjusting;
					InvalidateActivityGhost();
					_interactionActivity = null;
					_interactionActivityBarStyleInfo.Reset();
				} else if (GetFlag(FlagCreatingConstraint)) {
					// Interaction state is cleared and the sheet repainted before the event and
					// the model change, so handlers see no interaction in progress.
					doneSomething = true;
					SetFlag(FlagCreatingConstraint, false);
					TimeLine.Adjusting = _oldTimeLineAdjusting;
					RestoreCursor(); // stop cursor work

					IActivity src = _interactionActivity;
					IActivity dst = _constraintCreationDestination;
					_constraintCreationDestination = null;
					_constraintCreationDestinationBarStyleInfo.Reset();
					_interactionActivity = null;
					_interactionActivityBarStyleInfo.Reset();
					InternalInvalidate();
					if (validate) {
						IGanttModel model = GanttModel;
						if (src != null && dst != null) {
							// The default type is EndToStart; the event may cancel or change it.
							// NewConstraint may return null, and then nothing is added.
							BeforeCreateConstraintEventArgs e = new
														 BeforeCreateConstraintEventArgs(src,
																						 dst,
																						 ConstraintType.EndToStart);
							OnBeforeCreateConstraint(e);
							if (!e.Cancel) {
								IConstraint cstr = model.NewConstraint(src, dst, e.ConstraintType);
								if (cstr != null) {
									model.Constraints.Add(cstr);
								}
							}
						}
					}
				} else if (GetFlag(FlagMovingActivity)) {
					doneSomething = true;
					SetFlag(FlagMovingActivity, false);
					TimeLine.Adjusting = _oldTimeLineAdjusting;
					// In ghost mode the edit is committed only once, at release, and only when not
					// aborted; the event may cancel it or change which properties are written.
					if (!InstantEditing) {
						InvalidateActivityGhost();
						if (validate && !GetFlag(FlagMoveAborted)) {
							BeforeEditActivityEventArgs e = 
									new BeforeEditActivityEventArgs(_interactionActivity,
																	_initialTimeInterval,
                                            						_ghostTimeInterval,
                                            						_interactionActivityBarStyleInfo.Style,
		                                    						_activityInteractionMode);
							OnBeforeEditActivity(e);
							if (!e.Cancel) {
								switch (e.Action) {
									case ActivityBarStyle.EditAction.FromAndToProperties:
										_interactionActivityBarStyleInfo.Style.SetFromAndToPropertyValue(
                                    		_interactionActivity, e.NewTimeInterval);
        					            break;
									case ActivityBarStyle.EditAction.FromProperty:
										_interactionActivityBarStyleInfo.Style.SetFromPropertyValue(
                                    		_interactionActivity, e.NewTimeInterval.Start);
                                    	break;
									case ActivityBarStyle.EditAction.ToProperty:
										_interactionActivityBarStyleInfo.Style.SetToPropertyValue(
                                    		_interactionActivity, e.NewTimeInterval.End);
	                	                break;
				                }
							}
        				}
        			} else {
						// With instant editing the properties were set during the drag; clearing
						// Adjusting ends the live edit.
						_interactionActivity.Adjusting = false;
					}
					_interactionActivity = null;
					_interactionActivityBarStyleInfo.Reset();
        		} else if (GetFlag(FlagSelectingRows)) {
					doneSomething = true;
					// Ends row selection; the rows chosen during the drag stay selected.
					_selectionAnchor = -1;
					SetFlag(FlagSelectingRows, false);
				}
			} finally {
				// Runs on every path, including a failing commit, so the editing tooltip never
				// stays on screen.
				EditingToolTip.HideToolTip(this);
				if (doneSomething) {
					OnEndInteraction(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Overriden to handle mouse up events.
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnMouseUp(MouseEventArgs e) {
			try {
				base.OnMouseUp(e);
				if (e.Button == MouseButtons.Left) {
					// Only the left button ends an interaction, matching OnMouseDown, which starts
					// them only for left clicks.
					StopInteraction();
				}
			} catch (Exception ex) {
				UnhandledExceptionEventArgs ue = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(ue);
			}
		}

		/// <summary>
		/// Overriden to handle mouse move events.
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnMouseMove(MouseEventArgs e) {
            // Phase machine: the pending phase chooses a real phase, each phase updates its
            // feedback, and with no phase the pointer only updates hover cursor and tooltip.
            try {
			base.OnMouseMove(e);
			if (GetFlag(FlagInteractionStart)) {
				// Scrolls the time line so the date under the pointer stays visible while
				// dragging.
				EnsureVisible(GetTime(e.X));
				int dx = Math.Abs(e.X - _clickPoint.X);
                int dy = Math.Abs(e.Y - _clickPoint.Y);
                Size size = SystemInformation.DragSize;
                // Both distances must stay within SystemInformation.DragSize for the press to
                // remain pending; past it, the pending bit is cleared and a phase is chosen.
                if (dx > size.Width || dy > size.Height) {
                	if (_interactionActivity != null) {
                    	bool mayMove = CanEditActivities && IsActivityEditable(_interactionActivity)
                                      && _activityInteractionMode != ActivityBarStyle.EditAction.None;
                        bool ctrlKey = (ModifierKeys & Keys.Control) != 0;
						SetFlag(FlagInteractionStart, false);
                    	// Linking wins when allowed and the drag is more vertical than horizontal
                    	// in ghost mode, moving is not allowed, or Ctrl is held. Example: dx 3, dy
                    	// 8 without instant editing starts a link.
                    	if (CanCreateConstraint 
							&& ((dy > dx && !InstantEditing) || !mayMove || ctrlKey)) {
							SetFlag(FlagCreatingConstraint, true);
							SetTemporaryCursor(CreateConstraintCursor);
							EditingToolTip.HideToolTip(this);
							OnBeginInteraction(EventArgs.Empty);
						} else if (mayMove) {
							// The move cursor is used only for whole-bar moves; resize cursors
							// stay as the hover set them.
							if (_activityInteractionMode == ActivityBarStyle.EditAction.WholeActivity) {
								SetTemporaryCursor(MoveActivityCursor);
							}
							SetFlag(FlagMovingActivity, true);
							if (InstantEditing) {
								// In instant mode the activity is marked Adjusting while its dates
								// change live.
								_interactionActivity.Adjusting = true;
							}else{
		                		// Old ghost area invalidated, interval reset to the style's
		                		// current one, new area invalidated.
		                		InvalidateActivityGhost();
								// initial ghost bar
								_ghostTimeInterval = _interactionActivityBarStyleInfo.Style.GetTimeInterval(_interactionActivity);
                    			InvalidateActivityGhost();
							}
							OnBeginInteraction(EventArgs.Empty);
						}
					} else {
						SetFlag(FlagInteractionStart, false);
						SetFlag(FlagSelectingRows, true);
						OnBeginInteraction(EventArgs.Empty);
					}
				}
			} else if (GetFlag(FlagCreatingConstraint)) {
				EnsureVisible(GetTime(e.X));
				// Clamps the row under the pointer into 0 to RowCount-1 so dragging outside the
				// rows still scrolls to the first or last row.
				int row = RowIndexFromPosition(e.Y + VerticalOffset - TimeRectangle.Y);
				if (row < 0) {
					row = 0;
				} else if (row >= RowCount) {
					row = RowCount - 1;
				}
				EnsureRowVisible(row);
				HitTestInfo hti = HitTest(new Point(e.X, e.Y));
				_constraintCreationTime = hti.Date;
				_constraintCreationY = e.Y;
                // Only a different activity can be the target; hovering over the source clears the
                // target.
                if (hti.Type == HitTestType.Activity && hti.Activity != _interactionActivity) {
                	_constraintCreationDestination = hti.Activity;
					_constraintCreationDestinationBarStyleInfo = hti.StyleInfo;
				} else {
					_constraintCreationDestination = null;
                	_constraintCreationDestinationBarStyleInfo.Reset();
                }
                // The rubber band can cross the whole sheet, so everything is repainted and, if
                // allowed, painted at once.
                InternalInvalidate();
				if (CanInvalidate) {
					Update();
				}
			} else if (GetFlag(FlagMovingActivity)) {
				EnsureVisible(GetTime(e.X));
                if (!InstantEditing) {
                	// In ghost mode, holding Ctrl or moving over another activity turns the move
                	// into link creation; the ghost is erased and the target recorded.
                	if (CanCreateConstraint) {
                	    bool ctrlKey = (ModifierKeys & Keys.Control) != 0;
                		HitTestInfo hti = HitTest(new Point(e.X, e.Y));
                		if (ctrlKey || 
                    	    (hti.Type == HitTestType.Activity &&
                     	     hti.Activity != _interactionActivity)) {
							SetFlag(FlagMovingActivity, false);
							EditingToolTip.HideToolTip(this);
	                    	InvalidateActivityGhost();
                        
							SetFlag(FlagCreatingConstraint, true);
							SetTemporaryCursor(CreateConstraintCursor);
							_constraintCreationTime = hti.Date;
							_constraintCreationY = e.Y;
							_constraintCreationDestination = hti.Activity;
							_constraintCreationDestinationBarStyleInfo = hti.StyleInfo;
							InternalInvalidate();
							return;
						}
                	}

					// Example: a bar 12 px high aborts the move when the pointer is more than 36
					// px above or below the press; the ghost is hidden and the tooltip shows the
					// unchanged interval. Coming back within range resumes the move.
					if (Math.Abs(e.Y - _clickPoint.Y) > 3.0f * _clickedActivityBarBounds.Height) {
						if (!GetFlag(FlagMoveAborted)) {
							SetFlag(FlagMoveAborted, true);
							InvalidateActivityGhost();
                        	EditingToolTip.Update(this, _activityInteractionMode, _interactionActivityBarStyleInfo.Style.GetTimeInterval(_interactionActivity));
						}
					} else if (GetFlag(FlagMoveAborted)) {
						SetFlag(FlagMoveAborted, false);
						InvalidateActivityGhost();
                	}
				}
				// compute offset
				double importanceDate = GetLocation(_clickTime);
				double offsetX = e.X - importanceDate;
				// compute snapped start.
                DateTimeInterval currentTimeInterval;
			    if (InstantEditing) {
                	currentTimeInterval = _interactionActivityBarStyleInfo.Style.GetTimeInterval(_interactionActivity);
				} else {
					currentTimeInterval = _ghostTimeInterval;
				}
				DateTime start, end;
				switch (_activityInteractionMode) {
					case ActivityBarStyle.EditAction.FromAndToProperties:
					// Example: initial start at x 200, pressed date at x 230, pointer at x 250
					// gives offset 20, so the new start is the snapped time at x 220; the end is
					// that start plus the current duration, so the length is kept.
					case ActivityBarStyle.EditAction.FromProperty: {
						double initialStart = GetLocation(_initialTimeInterval.Start);
						start = SnapTime(GetTime((int)(initialStart + offsetX)), _interactionActivity, _interactionActivityBarStyleInfo.Style,
										 _activityInteractionMode);
						end = start.Add(currentTimeInterval.Duration);
                        } break;
					case ActivityBarStyle.EditAction.ToProperty: {
						// Resizing the end moves only the end by the offset; in ghost mode an end
						// before the start is set to the start, so the interval never turns
						// negative.
						double initialEnd = GetLocation(_initialTimeInterval.End);
						end = SnapTime(GetTime((int)(initialEnd + offsetX)), _interactionActivity, _interactionActivityBarStyleInfo.Style,
									   _activityInteractionMode);
						start = currentTimeInterval.Start;
						if (!InstantEditing) {
							if (end < start) {
								end = start;
							}
						}
                        } break;
                    default:
						// Any other edit action leaves the interval as it is.
						start = currentTimeInterval.Start;
						end = currentTimeInterval.End;
						break;
				}
				DateTimeInterval ti = new DateTimeInterval(start, end);
				if (InstantEditing) {
					// Instant mode asks BeforeEditActivity on every move, with the current
					// interval as the old one; the handler may cancel or change which properties
					// are written.
					BeforeEditActivityEventArgs args = new BeforeEditActivityEventArgs(_interactionActivity, currentTimeInterval, ti, _interactionActivityBarStyleInfo.Style, _activityInteractionMode);
					OnBeforeEditActivity(args);
				    if (!args.Cancel) {
						switch (args.Action) {
							case ActivityBarStyle.EditAction.FromAndToProperties:
								_interactionActivityBarStyleInfo.Style.SetFromAndToPropertyValue(_interactionActivity, args.NewTimeInterval);
								break;
							case ActivityBarStyle.EditAction.FromProperty:
								_interactionActivityBarStyleInfo.Style.SetFromPropertyValue(_interactionActivity, args.NewTimeInterval.Start);
								break;
							case ActivityBarStyle.EditAction.ToProperty:
								_interactionActivityBarStyleInfo.Style.SetToPropertyValue(_interactionActivity, args.NewTimeInterval.End);
								break;
						}
					}
				}else {
					// Ghost mode only moves the ghost: old area erased, interval replaced, new
					// area painted.
					InvalidateActivityGhost();
				    _ghostTimeInterval = ti;
                    InvalidateActivityGhost();
                }
				if (!GetFlag(FlagMoveAborted)) {
					if (InstantEditing) {
                		// After an instant edit, the interval is read again from the activity,
                		// because a handler may have changed or refused the proposed one.
                		ti = _interactionActivityBarStyleInfo.Style.GetTimeInterval(_interactionActivity);
					}
                    EditingToolTip.Update(this, _activityInteractionMode, ti);
				}
				if (CanInvalidate) {
					Update();
				}
			} else if (GetFlag(FlagSelectingRows)) {
				// Selects every row between the anchor and the clamped row under the pointer.
				int r = RowIndexFromPosition(e.Y + VerticalOffset - TimeRectangle.Y);
				if (r < 0) {
					r = 0;
				} else if (r >= RowCount) {
					r = RowCount - 1;
				}
				RowController.SetSelectionInterval(_selectionAnchor, r);
				bool oldFirstVisibleRowAdjusting		 = RowController.FirstVisibleRowAdjusting;
				// FirstVisibleRowAdjusting is on only while scrolling to the row, then set back to
				// its earlier value.
				RowController.FirstVisibleRowAdjusting = true;
				EnsureRowVisible(r);
				RowController.FirstVisibleRowAdjusting = oldFirstVisibleRowAdjusting;
				if (CanInvalidate) {
					Update();
				}
			} else {
    			// No phase: hover feedback for the bar or link under the pointer.
    			HitTestInfo hti = HitTest(new Point(e.X, e.Y));
				switch (hti.Type) {
					case HitTestType.Activity:
						OnActivityMouseMove(e, hti);
						break;
					case HitTestType.Constraint:
						OnConstraintMouseMove(e, hti);
						break;
                	case HitTestType.None:
    	                // Over empty space the tooltip and its remembered object are cleared, so
    	                // entering any bar or link rebuilds it.
    	                _tooltip.SetToolTip(this, null);
						_tooltipObject = null;
			            RestoreCursor(); // stop cursor work
	                    break;
	            }
			}
            } catch (Exception ex) {
				UnhandledExceptionEventArgs ue = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(ue);
            }
		}
        
        /// <summary>
        /// Default tooltip expression; it is parsed once in the constructor and again on each
        /// change of ConstraintToolTip.
        /// </summary>
        private static string _defaultConstraintToolTip =
"$constraint + ' : ' + Type + '\\n' + $from + ' : ' + FromActivity + '\\n' + $to + ' : ' + ToActivity";

        /// <summary>
        /// Gets or sets the constraint tooltip.
        /// </summary>
        [
			Description("The format of tooltip for constraints."),
			Category("Behavior")
		]
        public string ConstraintToolTip {
            get {
                return _constraintTooltip;
            }
            set {
                // A null text is kept as the property value, but the expression gets an empty
                // string before it is parsed again.
                if (value != _constraintTooltip) {
                    _constraintTooltip = value;
                    _constraintTooltipExpression.Value = (value != null ? value : "");
                    _constraintTooltipExpression.Parse();
                    OnConstraintToolTipChanged(EventArgs.Empty);
                }
            }
        }

		/// <summary>
		/// Designer hooks: the text is saved only when it differs from the default, and a reset
		/// goes through the setter so the expression is parsed again.
		/// </summary>
		internal bool ShouldSerializeConstraintToolTip() {
			return ConstraintToolTip != _defaultConstraintToolTip;
		}

		internal void ResetConstraintToolTip() {
			ConstraintToolTip = _defaultConstraintToolTip;
		}

        private static readonly object EventConstraintTooltipChanged = new object();
        
        /// <summary>
        /// Event fired when the <see cref="ConstraintToolTip"/> property changes.
        /// </summary>
        [
        Description("Occurs when the ConstraintToolTip property is changed on the control."),
        Category("Property Changed")
        ]
        public event EventHandler ConstraintToolTipChanged {
			add {
				Events.AddHandler(EventConstraintTooltipChanged, value);
			}
			remove {
				Events.RemoveHandler(EventConstraintTooltipChanged, value);
			}
        }

		/// <summary>
		/// Raises the <see cref="ConstraintToolTipChanged"/> event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnConstraintToolTipChanged(EventArgs e) {
			FireEvent(EventConstraintTooltipChanged, e);
		}

		/// <summary>
		/// Gets the tool tip for a given constraint.
		/// Derivers may override this method to be more precise.
		/// </summary>
		/// <param name="constraint">The constraint.</param>
		/// <returns>The tooltip, null if none.</returns>
		protected virtual String GetConstraintToolTip(IConstraint constraint) {
			// One context is reused; its Object is set for this call and cleared in finally, so it
			// holds no reference to the constraint afterward.
			if (_constraintTooltipContext == null) {
				_constraintTooltipContext = new GanttEvaluationContext(constraint);
			} else {
				_constraintTooltipContext.Object = constraint;
			}
			try {
				return _constraintTooltipExpression.EvalString(_constraintTooltipContext);
			} catch (System.FormatException) {
				return "Bad Format";
			} catch (System.ArgumentException) {
				return "Bad Format";
			} catch (System.InvalidCastException) {
				return "Bad Format";
			} catch {
				throw;
			} finally {
				_constraintTooltipContext.Object = null;
			}
		}

		/// <summary>
		/// Prints the control on the graphics from the Print method of a PrintDocument.
		/// </summary>
		/// <param name="pe">The PrintPageEventArgs passed to the Print handler.</param>
		/// <param name="context">A TimePrintContext specifying what portion of time will be printed.</param>
		/// <param name="bounds">The bounds of the control in the printer context.</param>
        public override void Print(PrintPageEventArgs pe, TimePrintContext context, RectangleF bounds) {
			// Creates a print context only when no print is in progress, so IsPrinting is true
			// during the base print and the link pass; only a context created here is removed.
			bool reset = false;
        	if (!IsPrinting()) {
        		PrintingContext = new GanttSheetPrintContext(context, bounds, RowCount);
        		reset = true;
        	}
			try {
            	base.Print(pe, context, bounds);
				if (ConstraintLinkStyle != ConstraintLinkStyle.None) {
            		PaintConstraints(pe.Graphics);
				}
            } finally {
				if (reset) {
            		PrintingContext = null;
				}
        	}
        }

        /// <summary>
        /// Event fired when the component paints the constraint link in <see cref="ConstraintsOwnerDraw" />  mode.
        /// </summary>
	    [
	    	Category("Behavior"),
			Description("Occurs when the activity sheet draws constraint links in owner draw mode.")
		]
		public event DrawConstraintLinkEventHandler DrawConstraintLink;

        /// <summary>
        /// Event fired when the component hit tests the constraint link in <see cref="ConstraintsOwnerDraw" />  mode.
        /// </summary>
	    [
	    	Category("Behavior"),
			Description("Occurs when the activity sheet does hit testing on constraint links in owner draw mode.")
		]
		public event HitTestConstraintLinkEventHandler HitTestConstraintLink;

		/// <summary>
		/// Marks the visibility cache invalid.
		/// </summary>
		private void InvalidateConstraintsCache() {
			// Marks the cache invalid; called on model switches, constraint resets and every row
			// collection change.
			_cache.Invalidate();
		}

		/// <summary>
		/// Sub-classes should override PaintRow to paint background and customized
		/// content for a given row.
		/// By default, it paints the activity. 
		/// </summary>
		/// <param name="g">The graphics to use</param>
		/// <param name="rowIndex">The index of the row</param>
		/// <param name="rowBounds">The bounds of the row</param>
		/// <param name="font">The default font</param>
		/// <param name="fore">The foreground brush to use by default</param>
		/// <param name="back">The background brush to use</param>
		/// <param name="rightToLeft">Whether right to left layout is in use</param>
		protected internal override
		void PaintRow(Graphics g, int rowIndex, Rectangle rowBounds, Font font, Brush fore, Brush back, bool rightToLeft) {
			// Rows without an activity, or activities without styles, are left to the background
			// painted by the base class.
			IActivity activity = GetActivityAt(rowIndex);
			if (activity != null) {
				ActivityBarStyleCollection bsc = GetActivityBarStyles(activity);
                ActivityBarStyle.ActivityBarStylePaintContext context = 
					new ActivityBarStyle.ActivityBarStylePaintContext(this, rowIndex, activity, font, fore, back, rowBounds.Y);
				if (bsc != null) {
					bsc.Paint(g, context);
				}
			}
		}

		/// <summary>
		/// Overriden to paint constraints and current interaction.
		/// </summary>
		/// <param name="pe">Event arguments.</param>
		[SecurityPermissionAttribute(SecurityAction.Assert, Unrestricted = true)]
		protected override void OnPaint(PaintEventArgs pe) {
            // Rows come first, then links on top of the bars, then the ghost or rubber band on top
            // of everything.
            base.OnPaint(pe);
            if (ConstraintLinkStyle != ConstraintLinkStyle.None) {
                PaintConstraints(pe.Graphics);
            }
            PaintCurrentInteraction(pe.Graphics);
        }
                           
		private void PaintHightLightedRectangle(Graphics g, Rectangle rect) {
			// 2 px hatched pen; the rectangle is shrunk by 1 pixel so the border stays inside the
			// invalidated area.
			using (Pen pen = new Pen(new HatchBrush(HatchStyle.Percent50, SystemColors.WindowText,
													Color.Transparent), 2.0f)) {
			    rect.Inflate(-1, -1);                          
				g.DrawRectangle(pen, rect);
            }
        }

		private void PaintEditInteractionGhost(Graphics g) {
			// The ghost is shown while pending or moving, only in non-instant mode and only when
			// the move is not aborted.
			if (!GetFlag(FlagMoveAborted)) {
				if (GetFlag(FlagInteractionStart) || GetFlag(FlagMovingActivity)) {
					if (!InstantEditing) {
						Rectangle bounds = GetActivityGhostBounds();
						PaintHightLightedRectangle(g, bounds);
					}
				}
			}
        }

		private void PaintHighlightedActivity(Graphics g, IActivity activity, ActivityBarStyle.HitTestInfo info) {
			RectangleF r = info.Style.GetBarAndSymbolBounds(g, activity, this, GetRowPosition(GetRowIndex(activity)));
			PaintHightLightedRectangle(g, DrawUtil.CropRectangle(r));
		}

		private void PaintCreateConstraintInteractionGhost(Graphics g) {
			if (GetFlag(FlagCreatingConstraint)) {
				// The rubber band runs from the pressed date to the current pointer. Its start Y
				// follows scrolling: a press at y 100 with offset 0, seen at offset 40, starts at
				// y 60.
				int x1 = (int)GetLocation(_clickTime);
				int x2 = (int)GetLocation(_constraintCreationTime);
				int y1 = _clickPoint.Y + _clickVerticalOffset - VerticalOffset;
				int y2 = _constraintCreationY;
                g.DrawLine(SystemPens.WindowText, x1, y1, x2, y2);
				PaintHighlightedActivity(g, _interactionActivity, _interactionActivityBarStyleInfo);
                if (_constraintCreationDestination != null) {
					PaintHighlightedActivity(g, _constraintCreationDestination, _constraintCreationDestinationBarStyleInfo);
                }
            }
        }

        private void PaintCurrentInteraction(Graphics g) {
			PaintEditInteractionGhost(g);
			PaintCreateConstraintInteractionGhost(g);
		}
		
		/// <summary>
		/// Without a model or rows there is nothing to link. Pen and brush are created per paint
		/// and disposed in finally, and the clip is limited to the time area and then restored.
		/// </summary>
		private void PaintConstraints(Graphics g) {
			IGanttModel model = GanttModel;
			if (model == null) {
				return;
			}
			int rowCount = RowCount;
			if (rowCount == 0) {
				return;
			}
			Color color = ConstraintsColor;
            Pen pen = new Pen(color);
			Brush brush = new SolidBrush(color);
			Region saveClip = g.Clip;
			g.IntersectClip(TimeRectangle);
			try {
				// Printing walks every constraint in the model, while screen painting asks the
				// cache only for the visible row range.
				if (IsPrinting()) {
					foreach (IConstraint constraint in model.Constraints) {
						PaintConstraint(constraint, g, pen, brush);
                    }
				} else {
					_cache.Paint(FirstVisibleRow, LastVisibleRow, g, pen, brush);
				}
            } finally {
				g.Clip = saveClip;
				pen.Dispose();
				brush.Dispose();
            }
        }

        /// <summary>
        /// The last visible row.
        /// </summary>
        private int LastVisibleRow {
        	// Adds row heights from the first visible row until they exceed the time area height.
        	// Example: height 100 with 30 px rows gives 30, 60, 90, 120, stopping at the fourth
        	// row (first + 3); if all rows fit, RowCount is returned.
        	get {
				int height = TimeRectangle.Height;
				int y = 0;
				int rowCount = RowCount;
				int rowIndex = FirstVisibleRow;
				for (; rowIndex < rowCount; rowIndex++) {
					y += GetRowHeight(rowIndex);
					if (y > height) {
						break;
                    }
                }
                return rowIndex;
        	}
        }

        /// <summary>
        /// Clamps each point into the time area grown by 2 pixels, changing the array in place, and
        /// returns true when every point lay beyond the same edge (all left, all right, all above
        /// or all below). The caller then draws nothing.
        /// </summary>
        private bool ClipLinkPoints(PointF[] points) {
			bool allRight = true;
			bool allLeft = true;
			bool allBottom = true;
            bool allTop = true;
            Rectangle rect = TimeRectangle;
			rect.Inflate(2, 2);
			int nb = points.Length;
			int left = rect.X;
			int top = rect.Y;
			int right = rect.Right;
			int bottom = rect.Bottom;
			for (int i = 0; i < nb; i++) {
				if (points[i].X < left) {
                    points[i].X = left;
					allRight = false;
				} else {
					allLeft = false;
					if (points[i].X > right) {
                        points[i].X = right;
					} else {
						allRight = false;
                    }
				}
				if (points[i].Y < top) {
					points[i].Y = top;
					allTop = false;
				} else {
					allBottom = false;
					if (points[i].Y > bottom) {
						points[i].Y = bottom;
					} else {
						allTop = false;
					}
				}
			}
			if (allLeft || allRight || allBottom) {
				return true;
			} else {
				return allTop;
			}
        }

        /// <summary>
        /// The vertical band comes from the clip bounds limited to the time area, so links wholly
        /// outside the painted strip are skipped.
        /// </summary>
        internal void PaintConstraint(IConstraint constraint,
									   Graphics g,
									   Pen pen,
									   Brush brush) {
			RectangleF r = g.ClipBounds;
			r.Intersect(TimeRectangle);
			Rectangle ir = DrawUtil.CropRectangle(r);
			PaintConstraint(constraint, g, ir.Top, ir.Bottom, pen, brush);
		}
		
		internal void PaintConstraint(IConstraint constraint,
									   Graphics g,
									   int top,
									   int bottom,
									   Pen pen,
									   Brush brush) {
			PointF[] linkPath;
			PointF[] linkArrow;
			if (GetConstraintLinkPath(g, top, bottom, constraint, out linkPath, out linkArrow)) {
				// Owner-draw mode passes the computed path and arrow to the DrawConstraintLink
				// handler, which does the drawing itself.
				if (ConstraintsOwnerDraw) {
                    _constraintsOwnerDrawArgs.Initialize(g, this, constraint, pen, brush, linkPath, linkArrow);
					OnDrawConstraintLink(_constraintsOwnerDrawArgs);
                    _constraintsOwnerDrawArgs.Clean();
                } else {
					PaintConstraint(g, pen, brush, linkPath, linkArrow);
				}
			}
		}

        internal void PaintConstraint(Graphics g, Pen pen, Brush brush, PointF[] points, PointF[] arrow) {
            // A null pen or brush skips that part. Clamping changes the arrays, so the drawn shape
            // is the clamped one.
            if (pen != null && !ClipLinkPoints(points)) {
                g.DrawLines(pen, points);
            }
            if (brush != null && !ClipLinkPoints(arrow)) {
                g.FillPolygon(brush, arrow);
            }
        }

        /// <summary>
        /// Same path computation, using the current clip as the vertical band; used for hit
        /// testing.
        /// </summary>
        private bool GetConstraintLinkPath(Graphics g, IConstraint constraint, out PointF[] points, out PointF[] arrow) {
			RectangleF r = g.ClipBounds;
			r.Intersect(TimeRectangle);
			Rectangle ir = DrawUtil.CropRectangle(r);
            return GetConstraintLinkPath(g, ir.Top, ir.Bottom, constraint, out points, out arrow);
        }

        /// <summary>
        /// Returns false, with both arrays null, when either activity has no row, both rows lie
        /// outside the band from top to bottom, or either set of link bounds is empty.
        /// </summary>
        private bool GetConstraintLinkPath(Graphics g, int top, int bottom, IConstraint constraint,
		                                    out PointF[] points, out PointF[] arrow) {
            points = null;
			arrow = null;
			IActivity from = constraint.FromActivity;
			int fromRowIndex = GetRowIndex(from);
			if (fromRowIndex == -1) {
				return false;
			}
			IActivity to = constraint.ToActivity;
			int toRowIndex = GetRowIndex(to);
			if (toRowIndex == -1) {
				return false;
			}
			bool printing = IsPrinting();
			int fromPos = GetRowPosition(fromRowIndex);
			int toPos = GetRowPosition(toRowIndex);
			// When printing, row positions are made relative to row 0, matching page coordinates.
			if (printing) {
				int pos0 = GetRowPosition(0);
				fromPos -= pos0;
				toPos -= pos0;
			}
			// Skipped when both rows start below the band or both end above it.
			if (fromPos > bottom && toPos > bottom ||
				fromPos + GetRowHeight(fromRowIndex) < top && toPos + GetRowHeight(toRowIndex) < top) {
				return false;
			}
			RectangleF fromRowBounds;
			RectangleF toRowBounds;
			if (printing) {
				fromRowBounds = GetBoundsForLinks(g, from);
				toRowBounds = GetBoundsForLinks(g, to);
			} else {
				fromRowBounds = GetBoundsForLinks(g, from, fromPos);
				toRowBounds = GetBoundsForLinks(g, to, toPos);
			}
			if (fromRowBounds.IsEmpty || toRowBounds.IsEmpty) {
				return false;
			}
			if (printing) {
				int pos0 = GetRowPosition(0);
				fromRowBounds.Offset(0, -pos0);
				toRowBounds.Offset(0, -pos0);
			}
			// Y of the horizontal detour: the top of the lower of the two rows. From row 2 to row
			// 5 it runs along the top of row 5; from row 5 to row 2, along the top of row 5 too.
			int vertFromPos = fromRowIndex < toRowIndex ? toPos : fromPos;
			switch (constraint.Type) {
				// End-to-start link: from the source's end edge to the target's start edge,
				// mirrored right to left when IsRightToLeft is true.
				case ConstraintType.EndToStart:
					if (IsRightToLeft()) {
						PointF p1 = new PointF(fromRowBounds.X,
												fromRowBounds.Y + (float)Math.Floor(fromRowBounds.Height/2));
						PointF p2 = new PointF(toRowBounds.Right,
        										toRowBounds.Y + (float)Math.Floor(toRowBounds.Height/2));
						// Right-to-left mirror of the case below: the source end is the left edge
						// and the target start is the right edge, so all horizontal steps run
						// left.
						float xOffset = Math.Max(-p2.X + p1.X, constraintLinkOffset);
						if (ConstraintLinkStyle == ConstraintLinkStyle.Horizontal ||
							(p1.Y > p2.Y) ||
							(from.EndTime > to.StartTime) ||
							(p1.X - xOffset < toRowBounds.X)) {
							if (p2.X + constraintLinkOffset > p1.X - constraintLinkOffset) {
								points = new PointF[] {
										   new PointF(p1.X, p1.Y),
										   new PointF(p1.X - constraintLinkOffset, p1.Y),
										   new PointF(p1.X - constraintLinkOffset, vertFromPos),
										   new PointF(p2.X + constraintLinkOffset, vertFromPos),
										   new PointF(p2.X + constraintLinkOffset, p2.Y),
										   new PointF(p2.X, p2.Y)
									   };
							} else { 
								points = new PointF[] {
										   new PointF(p1.X, p1.Y),
										   new PointF(p1.X - constraintLinkOffset, p1.Y),
										   new PointF(p1.X - constraintLinkOffset, p2.Y),
										   new PointF(p2.X, p2.Y)
									   };
							}
							arrow = new PointF[] {
											new PointF(p2.X, p2.Y),
											new PointF(p2.X + linkArrowSize, p2.Y - linkArrowSize/2),
											new PointF(p2.X + linkArrowSize, p2.Y + linkArrowSize/2)
										};
						} else { 
							points = new PointF[] {
        	                                   new PointF(p1.X, p1.Y),
            	                               new PointF(p1.X - xOffset, p1.Y),
												new PointF(p1.X - xOffset, toRowBounds.Y)
											}; 
                       	    arrow = new PointF[] {
											points[2],
                                            new PointF(points[2].X - linkArrowSize/2, points[2].Y - linkArrowSize),
                                            new PointF(points[2].X + linkArrowSize/2, points[2].Y - linkArrowSize)
                                        };
						}
					} else {
						PointF p1 = new PointF(fromRowBounds.Right,
												fromRowBounds.Y + (float)Math.Floor(fromRowBounds.Height/2));
						PointF p2 = new PointF(toRowBounds.X,
												toRowBounds.Y + (float)Math.Floor(toRowBounds.Height/2));
						// Example in left-to-right: p1 at (100,46), p2 at (160,70), target right
						// edge 220 gives xOffset 60. Since 160 < 220 and the link goes down and
						// forward in time, the path runs right to x 160, then down to the target's
						// top, with the arrow pointing down.
						float xOffset = Math.Max(p2.X - p1.X, constraintLinkOffset);
						// The elbow is replaced by a routed path when the style is Horizontal, the
						// target is above, the source ends after the target starts, or the elbow
						// would fall at or past the target's right edge.
						if (ConstraintLinkStyle == ConstraintLinkStyle.Horizontal ||
							(p1.Y > p2.Y) ||
							(from.EndTime > to.StartTime) ||
							(p1.X + xOffset >= toRowBounds.Right)) {
							// When the gap is under 20 px (for example source end x 100, target
							// start x 105) the path detours along vertFromPos with six points;
							// otherwise four points step out 10 px and go straight across to the
							// target.
							if (p2.X - constraintLinkOffset < p1.X + constraintLinkOffset) {
								points = new PointF[] {
										   new PointF(p1.X, p1.Y),
										   new PointF(p1.X + constraintLinkOffset, p1.Y),
										   new PointF(p1.X + constraintLinkOffset, vertFromPos),
										   new PointF(p2.X - constraintLinkOffset, vertFromPos),
										   new PointF(p2.X - constraintLinkOffset, p2.Y),
										   new PointF(p2.X, p2.Y)
									   };
							} else { 
								points = new PointF[] {
										   new PointF(p1.X, p1.Y),
										   new PointF(p1.X + constraintLinkOffset, p1.Y),
										   new PointF(p1.X + constraintLinkOffset, p2.Y),
										   new PointF(p2.X, p2.Y)
									   };
							}
							arrow = new PointF[] {
											new PointF(p2.X, p2.Y),
											new PointF(p2.X - linkArrowSize, p2.Y - linkArrowSize/2),
											new PointF(p2.X - linkArrowSize, p2.Y + linkArrowSize/2)
										};
						} else { 
							points = new PointF[] {
        	                                   new PointF(p1.X, p1.Y),
            	                               new PointF(p1.X + xOffset, p1.Y),
												new PointF(p1.X + xOffset, toRowBounds.Y)
											}; 
	 	                    arrow = new PointF[] {
											points[2],
                                            new PointF(points[2].X - linkArrowSize/2, points[2].Y - linkArrowSize),
                                            new PointF(points[2].X + linkArrowSize/2, points[2].Y - linkArrowSize)
                                        };
						}
					}
                    break;
        	    // End-to-end: the vertical run is placed 10 px beyond the further-out end edge,
        	    // and the arrow points back into the target's end edge.
        	    case ConstraintType.EndToEnd:
        	    	if (IsRightToLeft()) {
						PointF p1 = new PointF(fromRowBounds.X,
												fromRowBounds.Y + (float)Math.Floor(fromRowBounds.Height/2));
						PointF p2 = new PointF(toRowBounds.X,
												toRowBounds.Y + (float)Math.Floor(toRowBounds.Height/2));
						float x = Math.Min(p1.X, p2.X);
        	        	points = new PointF[] {
        	                               new PointF(p1.X, p1.Y),
            	                           new PointF(x - constraintLinkOffset, p1.Y),
            	                           new PointF(x - constraintLinkOffset, p2.Y),
												new PointF(p2.X, p2.Y)
											}; 
						arrow = new PointF[] {
										new PointF(p2.X, p2.Y),
										new PointF(p2.X - linkArrowSize, p2.Y - linkArrowSize/2),
										new PointF(p2.X - linkArrowSize, p2.Y + linkArrowSize/2)
									};
            	    } else {
						PointF p1 = new PointF(fromRowBounds.Right,
												fromRowBounds.Y + (float)Math.Floor(fromRowBounds.Height/2));
						PointF p2 = new PointF(toRowBounds.Right,
												toRowBounds.Y + (float)Math.Floor(toRowBounds.Height/2));
						float x = Math.Max(p1.X, p2.X);
        	        	points = new PointF[] {
        	                               new PointF(p1.X, p1.Y),
            	                           new PointF(x + constraintLinkOffset, p1.Y),
            	                           new PointF(x + constraintLinkOffset, p2.Y),
												new PointF(p2.X, p2.Y)
											}; 
						arrow = new PointF[] {
											new PointF(p2.X, p2.Y),
											new PointF(p2.X + linkArrowSize, p2.Y - linkArrowSize/2),
											new PointF(p2.X + linkArrowSize, p2.Y + linkArrowSize/2)
										};
        	    	}
                    break;
                // Start-to-end: from one bar's start edge to the other's end edge, with the same
                // 20 px gap test and detour as the routed end-to-start case.
                case ConstraintType.StartToEnd:
        	    	if (IsRightToLeft()) {
						PointF p1 = new PointF(fromRowBounds.Right,
												fromRowBounds.Y + (float)Math.Floor(fromRowBounds.Height/2));
						PointF p2 = new PointF(toRowBounds.X,
        										toRowBounds.Y + (float)Math.Floor(toRowBounds.Height/2));
						if (p2.X - constraintLinkOffset < p1.X + constraintLinkOffset) {
							points = new PointF[] {
									   new PointF(p1.X, p1.Y),
									   new PointF(p1.X + constraintLinkOffset, p1.Y),
									   new PointF(p1.X + constraintLinkOffset, vertFromPos),
									   new PointF(p2.X - constraintLinkOffset, vertFromPos),
									   new PointF(p2.X - constraintLinkOffset, p2.Y),
									   new PointF(p2.X, p2.Y)
								   };
						} else { 
							points = new PointF[] {
									   new PointF(p1.X, p1.Y),
									   new PointF(p1.X + constraintLinkOffset, p1.Y),
									   new PointF(p1.X + constraintLinkOffset, p2.Y),
									   new PointF(p2.X, p2.Y)
								   };
							}
						arrow = new PointF[] {
										new PointF(p2.X, p2.Y),
										new PointF(p2.X - linkArrowSize, p2.Y - linkArrowSize/2),
										new PointF(p2.X - linkArrowSize, p2.Y + linkArrowSize/2)
									};
        	    	} else {
						PointF p1 = new PointF(fromRowBounds.X,
												fromRowBounds.Y + (float)Math.Floor(fromRowBounds.Height/2));
						PointF p2 = new PointF(toRowBounds.Right,
        										toRowBounds.Y + (float)Math.Floor(toRowBounds.Height/2));
						if (p2.X + constraintLinkOffset > p1.X - constraintLinkOffset) {
							points = new PointF[] {
									   new PointF(p1.X, p1.Y),
									   new PointF(p1.X - constraintLinkOffset, p1.Y),
									   new PointF(p1.X - constraintLinkOffset, vertFromPos),
									   new PointF(p2.X + constraintLinkOffset, vertFromPos),
									   new PointF(p2.X + constraintLinkOffset, p2.Y),
									   new PointF(p2.X, p2.Y)
								   };
						} else { 
							points = new PointF[] {
									   new PointF(p1.X, p1.Y),
									   new PointF(p1.X - constraintLinkOffset, p1.Y),
									   new PointF(p1.X - constraintLinkOffset, p2.Y),
									   new PointF(p2.X, p2.Y)
								   };
						}
						arrow = new PointF[] {
										new PointF(p2.X, p2.Y),
										new PointF(p2.X + linkArrowSize, p2.Y - linkArrowSize/2),
										new PointF(p2.X + linkArrowSize, p2.Y + linkArrowSize/2)
									};
					}
                    break;
                // Start-to-start: the vertical run is placed 10 px before the further-out start
                // edge, and the arrow points into the target's start edge.
                case ConstraintType.StartToStart:
        	    	if (IsRightToLeft()) {
						PointF p1 = new PointF(fromRowBounds.Right,
												fromRowBounds.Y + (float)Math.Floor(fromRowBounds.Height/2));
						PointF p2 = new PointF(toRowBounds.Right,
        										toRowBounds.Y + (float)Math.Floor(toRowBounds.Height/2));
						float x = Math.Max(p1.X, p2.X);
        	        	points = new PointF[] {
        	                               new PointF(p1.X, p1.Y),
            	                           new PointF(x + constraintLinkOffset, p1.Y),
            	                           new PointF(x + constraintLinkOffset, p2.Y),
												new PointF(p2.X, p2.Y)
											}; 
						arrow = new PointF[] {
											new PointF(p2.X, p2.Y),
											new PointF(p2.X + linkArrowSize, p2.Y - linkArrowSize/2),
											new PointF(p2.X + linkArrowSize, p2.Y + linkArrowSize/2)
										};
	                } else {
						PointF p1 = new PointF(fromRowBounds.X,
												fromRowBounds.Y + (float)Math.Floor(fromRowBounds.Height/2));
						PointF p2 = new PointF(toRowBounds.X,
												toRowBounds.Y + (float)Math.Floor(toRowBounds.Height/2));
						float x = Math.Min(p1.X, p2.X);
        	        	points = new PointF[] {
        	                               new PointF(p1.X, p1.Y),
            	                           new PointF(x - constraintLinkOffset, p1.Y),
            	                           new PointF(x - constraintLinkOffset, p2.Y),
                               				new PointF(p2.X, p2.Y)
											}; 
						arrow = new PointF[] {
											new PointF(p2.X, p2.Y),
											new PointF(p2.X - linkArrowSize, p2.Y - linkArrowSize/2),
											new PointF(p2.X - linkArrowSize, p2.Y + linkArrowSize/2)
										};
					}
                    break;
			}
			return true;
        }

		/// <summary>
		/// Tests the specified point against this control.
		/// </summary>
		/// <param name="point">The point to test against.</param>
		/// <returns>A HitTestInfo instance filled with the test result.</returns>
		public override HitTestInfo HitTest(Point point) {
		// The date is always filled in; a row only inside the time area. Bar styles are tested
		// first, so a bar over a link wins, and links are tested only when no bar part was hit on
		// that row.
		HitTestInfo ret = new HitTestInfo();
		ret.type = HitTestType.None;
		ret.date = GetTime(point.X);
		if (TimeRectangle.Contains(point)) {
			ret.rowIndex = RowFromPosition(point.Y);
		} else {
			ret.rowIndex = -1;
		}
		if (ret.rowIndex != -1) {
			IActivity activity = GetActivityAt(ret.rowIndex);
			if (activity != null) {
				ActivityBarStyleCollection bsc = GetActivityBarStyles(activity);
				if (bsc != null) {
					using (Graphics g = CreateGraphics()) {
						ret.styleInfo = bsc.HitTest(g, activity, this, ret.rowIndex, 0, point);
					}
				}
				if (ret.styleInfo.Type != ActivityBarStyle.HitTestType.None) {
					ret.type = HitTestType.Activity;
					ret.activity = activity;
				} else if (ConstraintsVisible()) {
					IConstraint constraint = HitTestConstraints(point);
					if (constraint != null) {
					ret.type = HitTestType.Constraint;
					ret.constraint = constraint;
				}
			}
		    }
		}
		return ret;
		}

		#region Hit test

		/// <summary>
		/// Returns true when the point is within 2 px of the segment. After an exact endpoint test
		/// and a bounding box check widened by 2 px, it measures the squared distance to the start
		/// point, the end point, or the line, depending on where the point projects. Example:
		/// segment (0,0)-(10,0) and point (5,1): both dot products are 50, det = 10, distance² =
		/// 100/100 = 1 ≤ 4, so it is a hit.
		/// </summary>
		private static bool HitTestLine(Point p, PointF from, PointF to) {
			float testX = p.X;
			float testY = p.Y;
			float x1 = from.X;
			float y1 = from.Y;
			float x2 = to.X;
			float y2 = to.Y;
			if ((testX == x1 && testY == y1) || (testX == x2 && testY == y2)) {
				return true;
			}
			double ret;
			float bbx = Math.Min(x1, x2);
			float bby = Math.Min(y1, y2);
			float w = Math.Max(x1, x2) - bbx + 2 * HitTestLineDelta;
			float h = Math.Max(y1, y2) - bby + 2 * HitTestLineDelta;
			bbx -= HitTestLineDelta;
			bby -= HitTestLineDelta;
			if (testX >= bbx && testX <= bbx + w && testY >= bby && testY <= bby + h) {
				double dot = (testX - x1) * (x2 - x1) + (testY - y1) * (y2 - y1);
				if (dot < 0) {
					ret = (testX - x1) * (testX - x1) + (testY - y1) * (testY - y1);
				} else {
					dot = (x2 - testX) * (x2 - x1) + (y2 - testY) * (y2 - y1);
					if (dot < 0) {
						ret = (testX - x2) * (testX - x2) + (testY - y2) * (testY - y2);
					} else {
						double det = (testY - y1) * (x2 - x1) - (testX - x1) * (y2 - y1);
						ret = det * det / ((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
					}
				}
				return ret <= HitTestLineDelta * HitTestLineDelta;
			}
			return false;
		}

		/// <summary>
		/// Null or single-point polylines never hit; otherwise each consecutive pair is tested as a
		/// segment, and the first hit ends the loop.
		/// </summary>
		internal static bool HitTestPolyline(Point p, PointF[] polyline) {
			if (polyline == null) {
				return false;
			}
			int n = polyline.Length;
			if (n < 2) {
				return false;
			}
			for (int i = 0; i < n - 1; i++) {
				PointF from = polyline[i];
				PointF to = polyline[i + 1];
				if (HitTestLine(p, from, to)) {
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Only links of the visible rows are tested through the cache, using a temporary Graphics.
        /// </summary>
        private IConstraint HitTestConstraints(Point p) {
			if (!ConstraintsVisible()) {
				return null;
			}
			int rowCount = RowCount;
			if (rowCount == 0) {
				return null;
			}
			IGanttModel model = GanttModel;
			using (Graphics g = CreateGraphics()) {
				return _cache.HitTestConstraint(FirstVisibleRow, LastVisibleRow, g, p);
            }
        }

        /// <summary>
        /// Uses the same path as painting. In owner-draw mode the HitTestConstraintLink handler
        /// sets the result, and its arguments are cleaned even if the handler throws.
        /// </summary>
        internal bool HitTestConstraint(Graphics g, IConstraint constraint, Point p) {
			PointF[] points;
			PointF[] arrow;
			if (!GetConstraintLinkPath(g, constraint, out points, out arrow)) {
				return false;
			}
			if (ConstraintsOwnerDraw) {
				_constraintsOwnerHitTestArgs.Initialize(this, constraint, points, arrow, p);
				try {
					OnHitTestConstraintLink(_constraintsOwnerHitTestArgs);
				} finally {
					_constraintsOwnerHitTestArgs.Clean();
                }
				return _constraintsOwnerHitTestArgs.HitTest;
			} else {
				return HitTestPolyline(p, points);
			}
        }

        #endregion

        /// <summary>
        /// Creates the default time range.
        /// </summary>
        /// <returns> The new Chart time range.</returns>
	    protected override ITimeRange CreateDefaultTimeRange() {
	    	// The default time range is built from the activities of the current model.
	    	return new ActivitiesTimeRange(GanttModel);
		}

        #region ActivitySheetRowCollection

		/// <summary>
		/// Every insert, removal or clear of rows changes which row each activity sits in, so each
		/// override marks the constraint cache invalid after the base processing.
		/// </summary>
		private class ActivitySheetRowCollection : GanttSheetRowCollection {
			public ActivitySheetRowCollection(ActivitySheet sheet) 
				: base(sheet) {
			}
			protected override void OnInsertRangeComplete(int index, ICollection value) {
		  		base.OnInsertRangeComplete(index, value);
		  		((ActivitySheet)Sheet).InvalidateConstraintsCache();
			}
            
            protected override void OnRemoveRange(int index, ICollection value) {
		  		base.OnRemoveRange(index, value);
		  		((ActivitySheet)Sheet).InvalidateConstraintsCache();
			}
            
            protected override void OnRemove(int index, Object value) {
  		  		base.OnRemove(index, value);
  		  		((ActivitySheet)Sheet).InvalidateConstraintsCache();
            }

            protected override void OnClear() {
		  		base.OnClear();
		  		((ActivitySheet)Sheet).InvalidateConstraintsCache();
			}

            protected override void OnInsertComplete(int index, Object value) {
		  		base.OnInsertComplete(index, value);
		  		((ActivitySheet)Sheet).InvalidateConstraintsCache();
			}
		}
        #endregion
	}
}
