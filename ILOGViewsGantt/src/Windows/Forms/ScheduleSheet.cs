/*
 * A Windows Forms chart control that draws one row per resource, with a bar for each of that
 * resource's reservations placed along a time axis. Each shown reservation gets a layout record
 * held both in its row's list and in a sheet-wide hashtable keyed by reservation. A row lays out
 * its records lazily, assigning stacking levels and vertical offsets, just before painting,
 * hit-testing or bounds queries need them. Handlers for model change events add, remove or rebuild
 * those records and invalidate the affected rows. Mouse handlers use a set of flag bits to run
 * drag interactions that move or copy a reservation to another resource, edit activity times, or
 * extend a row selection, and commit the result when the interaction stops.
 */
using System;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Permissions;
using ILOG.Views;
using ILOG.Views.Internal;
using ILOG.Views.Internal.Collections;
using ILOG.Views.Internal.Drawing;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms {
	/// <summary>
    /// Displays a chart where each line represents activity bars for the reservations of a resource along the time.
	/// The component must be connected to a resource table.
	/// </summary>
    [
    Description("Displays a chart where each line represents activity bars for the reservations of a resource along the time. The component must be connected to a resource table."),
    LicenseProvider(typeof(ILOGWinFormsLicenseProvider))
    ]
    public class ScheduleSheet : GanttSheet {
		/// <summary>
		/// Layout record for one reservation inside one row: the vertical offset of its bar from
		/// the row top, its stacking level, and the number of levels in its overlap cluster.
		/// Offset, YLevel and Levels are written only by the row's layout pass, so readers must
		/// make sure the row is laid out first.
		/// </summary>
		sealed internal class ReservationGraphicInfo {
			IReservation _reservation;
			ScheduleSheet _sheet;
			ScheduleSheetRow _row;
			/// <summary>
			/// Pixel offset from the row's top edge, computed as the level spacing times _yLevel.
			/// </summary>
			float _offset;
			/// <summary>
			/// Zero-based stacking level within a cluster of time-overlapping reservations; it
			/// stays 0 in Simple layout.
			/// </summary>
			int _yLevel;
			/// <summary>
			/// Number of levels in this reservation's cluster; it sets the spacing used when the
			/// row height changes and only the distribution is recomputed.
			/// </summary>
			int _levels;

			// Cache of the calculated z order
			internal int zOrder;

			/// <summary>
			/// The sheet is taken from the row, so the record must be created by the row that will
			/// hold it.
			/// </summary>
			public ReservationGraphicInfo(ScheduleSheetRow row, IReservation reservation) {
				_sheet = row.Sheet;
				_row = row;
				_reservation = reservation;
			}

			public ScheduleSheetRow Row {
				get {
					return _row;
				}
			}					

			public IReservation Reservation {
				get {
					return _reservation;
				}
			}

			public IActivity Activity {
				get {
					return _reservation.Activity;
				}
			}

			public float Offset {
				get {
					return _offset;
				}
				set {
					_offset = value;
				}
			}

			public int YLevel {
				get {
					return _yLevel;
				}
				set {
					_yLevel = value;
				}
			}

			public int Levels {
				get {
					return _levels;
				}
				set {
					_levels = value;
				}
			}

			public ActivityBarStyleCollection GetActivityBarStyles() {
				return _sheet.GetActivityBarStyles(_reservation);
			}

			/// <summary>
			/// Paints the bar with the styles resolved for this reservation, shifted down by the
			/// layout offset. The two clip boxes are the text bounds of the next reservations on
			/// the same level, so that this bar's top or bottom text can be clipped against them;
			/// either may be null.
			/// </summary>
			public void Paint(Graphics g, int rowIndex, Rectangle rowBounds, Font font, Brush fore, Brush back, object nextAboveTextBBox, object nextBelowTextBBox) {
				ActivityBarStyleCollection styles = _sheet.GetActivityBarStyles(_reservation);
				if (styles != null) {
					ActivityBarStyle.ActivityBarStylePaintContext 
						ctx = new ActivityBarStyle.ActivityBarStylePaintContext(_sheet, rowIndex, _reservation, font, fore, back, (int)(rowBounds.Y + _offset));
					ctx.topTextClip = nextAboveTextBBox;
					ctx.bottomTextClip = nextBelowTextBBox;
					// Top text is drawn in Simple layout, on level 0, or when the offset reached
					// the full per-level stride. The offset is spacing times level, and the
					// spacing is capped at GetStyleHeight(2), so the offset is below level times
					// that cap only when the row was too short and levels were squeezed together;
					// then upper levels drop their top text.
					ctx.paintTopText = _sheet.GetActivityLayoutStyle(_reservation.Resource) == ActivityLayoutStyle.Simple 
						|| _yLevel <= 0 
						|| !(_offset < _yLevel * _sheet.GetStyleHeight(2));
					styles.Paint(g, ctx);
				}
			}

			/// <summary>
			/// Returns the top (top true) or bottom text area at the reservation's laid-out
			/// position, or an empty rectangle when no style applies. The y origin is the position
			/// of the resource's row plus this record's offset.
			/// </summary>
			public RectangleF GetTextBounds(Graphics g, bool top) {
				if (!_row.LayoutValid) {
					_row.Layout();
				}
				ActivityBarStyleCollection styles = _sheet.GetActivityBarStyles(_reservation);
				if (styles == null) {
					return Rectangle.Empty;
				}
				// The row is located through the resource's index in the row controller, not
				// through _row, so both must agree.
				return styles.GetTextBounds(g, _reservation, _sheet, _sheet.Font, (int)(_sheet.GetRowPosition(_sheet.GetRowIndex(_reservation.Resource)) + _offset), top);
			}

			// All info about a reservation is considered up to date only after its row is laid out. 

			public RectangleF GetBarBounds(Graphics g) {
				// Returns the bar and symbol area, excluding text, which is what mouse hit-testing
				// uses.
				if (!_row.LayoutValid) {
					_row.Layout();
				}
				ActivityBarStyleCollection styles = _sheet.GetActivityBarStyles(_reservation);
				if (styles == null) {
					return Rectangle.Empty;
				}
				return styles.GetBarAndSymbolBounds(g, _reservation, _sheet, (int)(_sheet.GetRowPosition(_sheet.GetRowIndex(_reservation.Resource)) + _offset));
			}

			/// <summary>
			/// Returns the full area including text; InvalidateReservation repaints this area.
			/// </summary>
			public RectangleF GetBounds(Graphics g) {
				if (!_row.LayoutValid) {
					_row.Layout();
				}
				ActivityBarStyleCollection styles = _sheet.GetActivityBarStyles(_reservation);
				if (styles == null) {
					return RectangleF.Empty;
				}
				return styles.GetBounds(g, _reservation, _sheet, _sheet.Font, (int)(_sheet.GetRowPosition(_sheet.GetRowIndex(_reservation.Resource)) + _offset));
			}

			/// <summary>
			/// Point containment against the bar area only, so clicking on text does not select the
			/// reservation.
			/// </summary>
			public bool ContainsBar(Graphics g, Point point) {
				return GetBarBounds(g).Contains(point);
			}
		}

		/// <summary>
		/// Paint order for the Pretty layout: by cached z order, then by level, so within equal z
		/// order lower levels paint first. Equal level and z order compare as 0, and the stable
		/// merge sort then keeps start-time order.
		/// </summary>
		class LevelComparer : IComparer {
			public int Compare(object x, object y) {
				ReservationGraphicInfo rx = (ReservationGraphicInfo) x;
				ReservationGraphicInfo ry = (ReservationGraphicInfo) y;
				int zOrdX = rx.zOrder;
				int zOrdY = ry.zOrder;
				if (zOrdX == zOrdY) {
					return rx.YLevel.CompareTo(ry.YLevel);
				}
				// The explicit -1/1 avoids subtracting the two z orders, which could overflow for
				// extreme values.
				return zOrdX < zOrdY ? -1 : 1;
			}
		}

		/// <summary>
		/// Paint order for the other layouts: by cached z order only, with ties left in start-time
		/// order by the stable sort.
		/// </summary>
		class ZOrderComparer : IComparer {
			public int Compare(object x, object y) {
				ReservationGraphicInfo rx = (ReservationGraphicInfo) x;
				ReservationGraphicInfo ry = (ReservationGraphicInfo) y;
				return rx.zOrder.CompareTo(ry.zOrder);
			}
		}

		/// <summary>
		/// Orders records by their activity's start time; DoLayout and the level assignment in
		/// LayoutReservations depend on this order.
		/// </summary>
		class StartTimeComparer : IComparer {
			public int Compare(object x, object y) {
				ReservationGraphicInfo rx = (ReservationGraphicInfo) x;
				ReservationGraphicInfo ry = (ReservationGraphicInfo) y;
				return rx.Activity.StartTime.CompareTo(ry.Activity.StartTime);
			}
		}

		/// <summary>
		/// Row for one resource, owning the list of layout records of its reservations. Two
		/// validity flags let a row height change redo only the offset distribution, while adding
		/// or removing reservations forces a full layout.
		/// </summary>
		internal class ScheduleSheetRow : GanttSheetRow {
			IResource _resource;
			ArrayList _graphics; // kind of ArrayList<ReservationGraphicInfo>
			/// <summary>
			/// False after the set of reservations, the layout style or the font changes; a full
			/// DoLayout is then needed.
			/// </summary>
			bool _layoutValid;
			/// <summary>
			/// False after only the row height changes; recomputing offsets from the stored levels
			/// is then enough.
			/// </summary>
			bool _distributionValid;

			/// <summary>
			/// Builds one record per reservation through AddReservation, which skips any
			/// reservation already mapped in the sheet's hashtable, even if it is mapped to another
			/// row.
			/// </summary>
			public ScheduleSheetRow(ScheduleSheet sheet, int height, IResource resource) : base(sheet, height, resource) {
				_resource = resource;
				ICollection reservations = resource.Reservations;
				int count = reservations.Count;
				_graphics = new ArrayList(count);
				foreach (IReservation reservation in reservations) {
					AddReservation(reservation);
				}
			}

			public IResource Resource {
				get {
					return _resource;
				}
			}

			public ScheduleSheet Sheet {
				get {
					return (ScheduleSheet)this.sheet;
				}
			}

			public IList Graphics {
				get {
					return _graphics;
				}
			}

			/// <summary>
			/// Batch form of AddReservation: only reservations not yet mapped get a new record,
			/// they are appended together, and the layout is invalidated once, only if at least one
			/// was added.
			/// </summary>
			public void AddReservations(ICollection reservations) {
				ArrayList todo = new ArrayList(reservations.Count);
				foreach (IReservation reservation in reservations) {
					ReservationGraphicInfo info = Sheet.GetReservationGraphic(reservation);
					if (info == null) {
						info = new ReservationGraphicInfo(this, reservation);
						todo.Add(info);
						Sheet.SetReservationGraphic(reservation, info);
					}
				}
				if (todo.Count != 0) {
					_graphics.AddRange(todo);
					InvalidateLayout();
				}
			}

			/// <summary>
			/// Adds a record only when the sheet has none for this reservation yet, so a repeated
			/// add is ignored and does not create a second bar.
			/// </summary>
			public void AddReservation(IReservation reservation) {
				ReservationGraphicInfo result = Sheet.GetReservationGraphic(reservation);
				if (result == null) {
					result = new ReservationGraphicInfo(this, reservation);
					_graphics.Add(result);
					Sheet.SetReservationGraphic(reservation, result);
					InvalidateLayout();
				}
			}

			/// <summary>
			/// Linear search that removes only the first record for the reservation and unmaps it
			/// from the sheet; nothing happens if the reservation is not in this row.
			/// </summary>
			public void RemoveReservation(IReservation reservation) {
				for (int i = 0; i < _graphics.Count; i++) {
					ReservationGraphicInfo info = _graphics[i] as ReservationGraphicInfo;
					if (info.Reservation == reservation) {
						_graphics.RemoveAt(i);
						Sheet.RemoveReservationGraphic(reservation);
						InvalidateLayout();
						break;
					}
				}
			}

			/// <summary>
			/// Called when the height changes: levels stay valid and only the offsets must be
			/// recomputed.
			/// </summary>
			public void InvalidateLayoutDistribution() {
				_distributionValid = false;
			}

			public void InvalidateLayout() {
				_layoutValid = false;
			}

			/// <summary>
			/// True only when both the level assignment and the offset distribution are current;
			/// every reader of offsets checks this and calls Layout when false.
			/// </summary>
			public bool LayoutValid {
				get {
					return _layoutValid && _distributionValid;
				}
			}

			/// <summary>
			/// Recalculates the layout offsets of the reservations in the row.
			/// </summary>
			internal void Layout() {
				// A full layout also recomputes the distribution, so the cheaper path runs only
				// when the levels themselves are still valid.
				if (!_layoutValid) {
					DoLayout();
				} else if (!_distributionValid) {
					UpdateReservationsDistribution();
				}
				_layoutValid = true;
				_distributionValid = true;
			}

			/// <summary>
			/// Full layout: resets every record to offset 0 and level 0, caches its z order, sorts
			/// by start time, assigns levels unless the style is Simple, lets LayoutReservations
			/// handlers adjust the records, then re-sorts the list into paint order. An empty row
			/// returns at once with both flags later marked valid.
			/// </summary>
			private void DoLayout() {
				int n = _graphics.Count;
				if (n == 0) {
					return;
				}
				int i;
				ReservationGraphicInfo info;
				for (i = 0; i < n; i++) {
					info = (ReservationGraphicInfo) _graphics[i];					
					info.Offset = 0;
					info.YLevel = 0;
					// The z order is queried once per layout and cached, so comparers do not raise
					// the query event on every comparison.
					info.zOrder = Sheet.GetZOrder(info.Reservation);
				}
				// We need to use a merge sort because it is stable.
				MergeSort.Sort(_graphics, Sheet._startTimeComparer);
				// The layout style may be overridden per resource through the RowLayoutStyle
				// event.
				ActivityLayoutStyle layout = Sheet.GetActivityLayoutStyle(Resource);
				if (layout != ActivityLayoutStyle.Simple) {
					LayoutReservations();
				}
				// Handlers run after the built-in level assignment and before the paint-order
				// sort, so any offsets they set are kept and their records still end up in z
				// order.
				Sheet.DoLayoutReservations(this);
				IComparer comp;
				// Only Pretty breaks z-order ties by level; Simple and any other style keep
				// start-time order within equal z order.
				if (layout != ActivityLayoutStyle.Pretty) {
					comp = Sheet._zOrderComparer;
				}
				else {
					comp = Sheet._levelComparer;
				}
				// The final list order is the paint order: Paint draws front to back of this list
				// and GetReservation hit-tests from the back, so the last painted bar wins.
				MergeSort.Sort(_graphics, comp);
			}

			protected override void OnRowHeightChanged() {
				// if the row height changes, the offsets of the levels
				// need to be recomputed even though the list of
				// reservations has not changed.
				InvalidateLayoutDistribution();
			}

			/// <summary>
			/// Usable height for stacking bars: the row height minus 4, never negative.
			/// </summary>
			private float GetChannelHeight() {
				return Math.Max(0, this.Height - 4);
			}

			/// <summary>
			/// Spacing between levels: the channel height left after one style height, divided over
			/// levels - 1 gaps, clamped to between 0 and GetStyleHeight(2). For example, with a 44
			/// pixel row (channel 40) and style heights of 16 and 20, 3 levels give (40 - 16) / 2 =
			/// 12, while 2 levels give 24, capped to 20. A single level gives 0.
			/// </summary>
			private float ComputeActivityGraphicOffset(int levels) {
				float height = GetChannelHeight();
				float h = levels > 1 ? (height - sheet.GetStyleHeight()) / (levels - 1) : 0;
				return Math.Max(0, Math.Min(h, sheet.GetStyleHeight(2)));
			}

			/// <summary>
			/// Recomputes offsets from each record's stored YLevel and Levels without reassigning
			/// levels; used when only the row height changed.
			/// </summary>
			private void UpdateReservationsDistribution() {
				for (int i = _graphics.Count, j = 0; j < i; j++) {
					ReservationGraphicInfo info = (ReservationGraphicInfo) _graphics[j];
					float h = ComputeActivityGraphicOffset(info.Levels);
					info.Offset = h * info.YLevel;
				}
			}

			/// <summary>
			/// Gives every record from index start to end inclusive the same spacing, computed for
			/// the cluster's level count, and stores that count for later redistribution.
			/// </summary>
			private void DistributeReservations(int start, int end, int levels) {
				float h = ComputeActivityGraphicOffset(levels);
				for (; start <= end; start++) {
					ReservationGraphicInfo info = (ReservationGraphicInfo) _graphics[start];
					info.Offset = h * info.YLevel;							
					info.Levels = levels;
				}
			}

			/// <summary>
			/// Greedy level assignment over records sorted by start time. Records form a cluster
			/// while each starts no later than the latest end seen so far; each cluster is
			/// distributed with as many levels as it used. Example: A 0–10, B 2–5, C 6–12 and D
			/// 13–14 give A level 0, B level 1 (A still runs), C level 1 (B ended at 5), then D
			/// starts after 12, closing the cluster with 2 levels and starting a new one at level
			/// 0.
			/// </summary>
			private void LayoutReservations() {
				// future[l] holds the latest end time of the bars already placed on level l of the
				// current cluster.
				ArrayList future = new ArrayList(5);
				int xstart = -1;
				int curLevel = 0;
				int n = _graphics.Count;
				// max is the latest end time in the current cluster; lasttime is the start time of
				// the previous record.
				DateTime max = DateTime.MinValue;
				DateTime lasttime = DateTime.MinValue;
				
				for (int i = 0; i < n; i++) {
					ReservationGraphicInfo info = (ReservationGraphicInfo) _graphics[i];
					IActivity activity = info.Activity;
					DateTime start = activity.StartTime;
					// A start strictly after every end so far begins a new cluster; a start equal
					// to max stays in the cluster, since the comparison is strict.
					if (start > max) {
						if (xstart >= 0) {
							DistributeReservations(xstart, i - 1, future.Count);
						}
						curLevel = 0;
						xstart = i;
						future.Clear();
					}
					// The level search restarts at 0 for a new start time; records sharing the
					// same start time continue from the previous record's level, so they stack
					// upward.
					if ((xstart == i) || (start > lasttime)) {
						curLevel = 0;
					}
					int l = curLevel;
					int c = future.Count;
					// The first level, from curLevel up, whose last bar ends at or before this
					// start is reused, so bars that only touch share a level; if none is free, a
					// new level is appended.
					for (; l < c; l++) {
						DateTime dt = (DateTime) future[l];
						if (start >= dt) {
							// the current activity can be put at level l
							break;
						}
					}
					info.YLevel = l;
					curLevel = l;
					lasttime = start;
					DateTime end = activity.EndTime;
					// On a reused level the stored end time only grows, keeping the latest end of
					// that level.
					if (l < c) {
						// the end DateTime should replace future[l]
						if (end > (DateTime) future[l]) {
							future[l] = end;
						}
					}
					else {
						// append to list
						future.Add(end);
					}
					if (end > max) {
						max = end;
					}
				}
				// The last cluster is never closed inside the loop, so it is distributed here;
				// xstart stays -1 only for an empty list.
				if (xstart >= 0) {
					DistributeReservations(xstart, n - 1, future.Count);
				}
			}

			/// <summary>
			/// Unmaps every record from the sheet before emptying the list, so the hashtable holds
			/// no records for a row that no longer shows them.
			/// </summary>
			public void Clear() {
				foreach (ReservationGraphicInfo info in _graphics) {
					Sheet.RemoveReservationGraphic(info.Reservation);				
				}
				_graphics.Clear();
				InvalidateLayout();
			}

			/// <summary>
			/// Rebuilds the records from the resource's current reservations; the batch add
			/// invalidates the layout only when something was added, so the layout is invalidated
			/// again explicitly.
			/// </summary>
			public void Reset() {
				Clear();
				ICollection reservations = _resource.Reservations;
				int count = reservations.Count;
				_graphics = new ArrayList(count);
				AddReservations(reservations);
				InvalidateLayout();
			}

			/// <summary>
			/// Widens the visible time interval by its own duration on each side; for example, a
			/// visible span of 10:00–12:00 becomes 08:00–14:00.
			/// </summary>
			private DateTimeInterval GetPaintInterval() {
				DateTimeInterval r = sheet.VisibleTimeInterval;
				TimeSpan dt = r.Duration;
				DateTime start = r.Start;
				// because they overlap we get the reservations visible in
				// the current time interval as well as those that start before and end after
				r.SetInterval(start.Subtract(dt), r.End.Add(dt));
				return r;
			}

			/// <summary>
			/// Returns the topmost reservation whose bar contains the point, or null. Only
			/// reservations overlapping the widened visible interval are tested, and a temporary
			/// Graphics is created for measuring.
			/// </summary>
			public IReservation GetReservation(Point p) {
				if (!LayoutValid) {
					Layout();
				}
				using (Graphics g = Sheet.CreateGraphics()) {
					DateTimeInterval intr = GetPaintInterval();
					// Reservations are hit-tested from the last painted to the first
					for (int k = _graphics.Count - 1; k >= 0; k--) {
						ReservationGraphicInfo rinfo = (ReservationGraphicInfo) _graphics[k];						
						// The time filter skips measuring bars far outside the view.
						if (rinfo.Reservation.Activity.TimeInterval.Overlaps(intr)) {							
							if (rinfo.ContainsBar(g, p)) {
								return rinfo.Reservation;
							}
						}
					}
					return null;
				}
			}

			/// <summary>
			/// Paints every reservation that overlaps the widened interval in list order, so later
			/// records cover earlier ones. The rightToLeft argument is not used here.
			/// </summary>
			public void Paint(Graphics g, int rowIndex, Rectangle rowBounds, Font font, Brush fore, Brush back, bool rightToLeft) {
				if (!LayoutValid) {
					Layout();
				}
				// Numbers of top and bottom text lines across the sheet's bar styles; when both
				// are 0 there is no text to clip, and the forward search is skipped.
				int at = sheet.ActivityBarStyles.TopLinesCount();
				int ab = sheet.ActivityBarStyles.BottomLinesCount();
				DateTimeInterval intr = GetPaintInterval();
				// For each reservation, search forward for the next reservations on the
				// same level that have top or bottom text, to clip the text against them.
				for (int i = _graphics.Count, j = 0; j < i; j++) {
					ReservationGraphicInfo rinfo = (ReservationGraphicInfo) _graphics[j];
					object topTextBBox = null, botTextBBox = null;
					if (at != 0 || ab != 0) {
						// We'll keep looping until we find reservations on both lines
						int k = j + 1;
						bool topTextFound = at == 0;
						bool botTextFound = ab == 0;
						// Scans later records for the first one at the same offset that has top
						// text and the first that has bottom text; it stops as soon as both are
						// found or when a record falls outside the paint interval.
						for (; k < i; k++) {
							ReservationGraphicInfo kinfo = (ReservationGraphicInfo) _graphics[k];
							IActivity kactivity = kinfo.Activity;
							DateTimeInterval ktimeIntr = kactivity.TimeInterval;
							// The scan ends at the first record not overlapping the paint
							// interval, even if records further on would overlap.
							if (!ktimeIntr.Overlaps(intr)) {
								break;
							}
							// Equal offsets stand for the same vertical level, so only these
							// records can collide with this bar's text.
							if (kinfo.Offset == rinfo.Offset) {
								ActivityBarStyleCollection kstyles = kinfo.GetActivityBarStyles();
								if (!topTextFound && kstyles.HasTopOrBottomText(kactivity, true)) {
									topTextBBox = kinfo.GetTextBounds(g, true);
									topTextFound = true;
								}
								if (!botTextFound && kstyles.HasTopOrBottomText(kactivity, false)) {
									botTextBBox = kinfo.GetTextBounds(g, false);
									botTextFound = true;
								}
							}
							if (topTextFound) {
								if (botTextFound) {
									break;
								}
							}
						}
					}
					// Clip boxes are computed before this check but only used when the bar itself
					// is painted.
					if (rinfo.Activity.TimeInterval.Overlaps(intr)) {
						rinfo.Paint(g, rowIndex, rowBounds, font, fore, back, topTextBBox, botTextBBox);
					}
				}
			}
		}

		/// <summary>
		/// Row list that creates ScheduleSheetRow instances for resource nodes and keeps the
		/// sheet's reservation hashtable in step when rows are removed or cleared.
		/// </summary>
		class ScheduleSheetRowCollection : GanttSheetRowCollection {
			public ScheduleSheetRowCollection(ScheduleSheet sheet) : base(sheet) {}

			new public ScheduleSheetRow this[int index] {
				get {
					return List[index] as ScheduleSheetRow;
				}
				set {
					List[index] = value;
				}
			}

			public ScheduleSheet Sheet {
				get {
					return (ScheduleSheet) base.Sheet;
				}
			}

			/// <summary>
			/// Nodes that are not resources get a plain GanttSheetRow, so ScheduleSheetRowAt can
			/// return null and every caller checks for it.
			/// </summary>
			public override GanttSheetRow NewInstance(int height, object node) {
				if (!(node is IResource)) {
					return new GanttSheetRow(Sheet, height, node);
				}
				return new ScheduleSheetRow(Sheet, height, (IResource)node);
			}

			/// <summary>
			/// After the whole list is cleared, all reservation mappings are dropped at once
			/// instead of row by row.
			/// </summary>
			protected override void OnClearComplete() {
				Sheet._reservations.Clear();
			}

			/// <summary>
			/// Unmaps the removed row's reservations; a row that is not a ScheduleSheetRow has
			/// none.
			/// </summary>
			protected override void OnRemove(int index, object value) {
				ScheduleSheetRow row = this[index];
				if (row != null) {
					row.Clear();
				}
			}

			protected override void OnRemoveRange(int index, ICollection value) {
				foreach (GanttSheetRow elem in value) {
					ScheduleSheetRow row = elem as ScheduleSheetRow;
					if (row != null) {
						row.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Bit flags stored in _flags; they hold the interaction state and the two Can... options.
		/// </summary>
		const ushort FlagMovingActivity = 0x1;
		const ushort FlagMovingReservation = 0x2;
		/// <summary>
		/// Copying includes the moving bit, so GetFlag(FlagMovingReservation) is also true during a
		/// copy, and clearing FlagCopyingReservation clears both bits.
		/// </summary>
		const ushort FlagCopyingReservation = FlagMovingReservation | 0x4;
		const ushort FlagCanMoveReservation = 0x8;
		const ushort FlagCanCopyReservation = 0x10;
		const ushort FlagSelectingRows = 0x20;
		const ushort FlagInteractionStart = 0x40;
	
		/// <summary>
		/// Holds the interaction flags; GetFlag tests that all bits of a mask are set.
		/// </summary>
		ushort _flags;
		ActivityBarStyle.EditAction _activityInteractionMode;
		IReservation _movedReservation;
		ActivityBarStyle.HitTestInfo _movedReservationBarStyleInfo;
		IResource _toResource;
		Point _clickPoint;
		/// <summary>
		/// Time under the first click; the horizontal drag distance of an activity edit is measured
		/// from its screen location.
		/// </summary>
		DateTime _clickTime;
		/// <summary>
		/// Time interval of the edited style when the drag began; edits are computed relative to
		/// it, not by accumulating deltas.
		/// </summary>
		DateTimeInterval _initialTimeInterval;
		/// <summary>
		/// Time span and vertical extent of the dashed outline drawn during an interaction;
		/// together they define the area that InvalidateActivityGhost repaints.
		/// </summary>
		DateTimeInterval _ghostTimeInterval;
		float _ghostY;
		float _ghostHeight;
		/// <summary>
		/// TimeLine.Adjusting value saved when an activity edit starts, restored by
		/// StopInteraction.
		/// </summary>
		bool _oldTimeLineAdjusting = false;

		ActivityLayoutStyle _activityLayout = ActivityLayoutStyle.Pretty;

		readonly LevelComparer _levelComparer = new LevelComparer();
		readonly StartTimeComparer _startTimeComparer = new StartTimeComparer();
		readonly ZOrderComparer _zOrderComparer = new ZOrderComparer();

		Cursor _moveReservationCursor;
		Cursor _copyReservationCursor;

		Hashtable _reservations = new Hashtable(10, 0.5f); // links IReservation to ReservationGraphicInfo
		/// <summary>
		/// Row where a drag selection started; -1 when no selection drag is active.
		/// </summary>
		int _selectionAnchor = -1;

		private static readonly Object EVENT_ACTIVITYLAYOUT = new object();
		private static readonly Object EVENT_CANMOVERESERVATION = new object();
		private static readonly Object EVENT_MOVERESERVATION_CURSOR = new object();
		private static readonly Object EVENT_BEFORE_MOVERESERVATION = new object(); 
		private static readonly Object EVENT_CANCOPYRESERVATION = new object();
		private static readonly Object EVENT_COPYRESERVATION_CURSOR = new object();

		public ScheduleSheet() : this(true) {
		}

        /// <summary>
        /// Installs the schedule-specific row collection so new rows for resources are
        /// ScheduleSheetRow instances, and enables moving and copying reservations by default.
        /// </summary>
        internal ScheduleSheet(bool checkLicense) : base(checkLicense) {
			_rows = new ScheduleSheetRowCollection(this);
			_moveReservationCursor = GanttSheet.SizeNSCursor;
			_copyReservationCursor = GanttSheet.SizeNSPlusCursor;
            CanMoveReservation = true;
            CanCopyReservation = true;
        }

		/// <summary>
		/// Sets or clears every bit of the mask; clearing a compound mask such as
		/// FlagCopyingReservation clears all its bits.
		/// </summary>
		private void SetFlag(ushort flag, bool value) {
			if (value) {
				_flags |= flag;
			}
			else {
				_flags = (ushort)(_flags & ~flag);
			}
		}

		/// <summary>
		/// True only when every bit of the mask is set, so the copy flag is not reported by a plain
		/// move.
		/// </summary>
		private bool GetFlag(ushort flag) {
			return (_flags & flag) == flag;
		}

		/// <summary>
		/// The layout style for activities in a schedule sheet row
		/// </summary>
		[
		Category("Appearance"),
		Description("The style of layout for activities in a schedule sheet row."),
		DefaultValue(ActivityLayoutStyle.Pretty),
		Browsable(true),
		Localizable(true)
		]
		public ActivityLayoutStyle ActivityLayoutStyle {
			get {
				return _activityLayout;
			}

			// A new style invalidates every row's full layout, because level assignment depends on
			// the style.
			set {
				if (value != _activityLayout) {
					_activityLayout = value;
					ReLayoutRows();
					OnActivityLayoutStyleChanged(EventArgs.Empty);
				}
			}
		}

		event RowLayoutStyleEventHandler _rowLayoutStyleHandler;
        [
        Category("Appearance"),
        Description("Event fired to query the layout style that will be used to layout the reservation of a specified resource.")
        ]
		public event RowLayoutStyleEventHandler RowLayoutStyle {
			add {
				lock(this) {
					_rowLayoutStyleHandler += value;
				}
			}

			remove {
				lock(this) {
					_rowLayoutStyleHandler -= value;
				}
			}
		}

		RowLayoutStyleEventArgs _rowLayoutStyleEventArgs;
		/// <summary>
		/// Resolves the layout style for one resource. When handlers are attached, one reused event
		/// args object carries the resource and the sheet-wide style as a default; a handler may
		/// replace the style, and the possibly changed value is returned. Without handlers, the
		/// sheet-wide style is returned.
		/// </summary>
		public virtual ActivityLayoutStyle GetActivityLayoutStyle(IResource resource) {
			if (_rowLayoutStyleHandler != null) {
				if (_rowLayoutStyleEventArgs == null) {
					_rowLayoutStyleEventArgs = new RowLayoutStyleEventArgs(resource);
				}
				else {
					_rowLayoutStyleEventArgs.SetResource(resource);
				}
				_rowLayoutStyleEventArgs.ActivityLayoutStyle = ActivityLayoutStyle;
				_rowLayoutStyleHandler(this, _rowLayoutStyleEventArgs);
				// The resource reference is dropped after the call so the reused args object does
				// not keep it alive.
				_rowLayoutStyleEventArgs.SetResource(null);
				return _rowLayoutStyleEventArgs.ActivityLayoutStyle;
			}
			return ActivityLayoutStyle;
		}

		/// <summary>
		/// Reset the layout of the rows of this schedule sheet.
		/// This occurs when the layout of the reservations within a row changes through an option.
		/// </summary>
		public void ReLayoutRows() {
			// Marks each schedule row for a full layout and repaints; the layout itself runs
			// lazily at the next paint or query.
			int n = RowCount;
			for (int i = 0; i < n; i++) {
				ScheduleSheetRow row = ScheduleSheetRowAt(i);
				if (row != null) {
					row.InvalidateLayout();
				}
			}
			InternalInvalidate();
		}

		/// <summary>
		/// Occurs when the <see cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.ActivityLayoutStyle"/> property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the ActivityLayoutStyle property is changed on the control.")
		]
		public event EventHandler ActivityLayoutStyleChanged {
			add {
				this.Events.AddHandler(EVENT_ACTIVITYLAYOUT, value);
			}
			remove {
				this.Events.RemoveHandler(EVENT_ACTIVITYLAYOUT, value);
			}
		}                

		/// <summary>
		/// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.ActivityLayoutStyleChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnActivityLayoutStyleChanged(EventArgs e) {
			FireEvent(EVENT_ACTIVITYLAYOUT, e);
		}

		/// <summary>
		/// Invokes the EventHandler stored under the key in the component's Events list, if any
		/// handler was added.
		/// </summary>
		private void FireEvent(object key, EventArgs e) {
			EventHandler eh = (EventHandler) Events[key];
			if (eh != null) {
				eh(this, e);
			}
		}

		/// <summary>
		/// Text heights can change with the font, and they feed the style heights used for level
		/// spacing, so every row is laid out again.
		/// </summary>
		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			ReLayoutRows();
		}

        /// <include file='SheetDocumentation.xml' path='Gantt/Sheet/CreateDefaultStyles/*' />
		protected override void CreateDefaultBarStyles() {
			// Adds three default styles: a normal bar showing the Name property inside it, a black
			// summary bar with pentagon end symbols, and a milestone with a diamond start symbol.
			ActivityBarStyle style = new ActivityBarStyle();
			style.InsideText.Value = "Name";
			style.Name = GanttResourceManager.GetString("ActivityStyleName");
			style.StyleFor = "Normal";
			ActivityBarStyles.Add(style);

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
			style.StartSymbol.Shape = ILOG.Views.Gantt.Data.BarSymbolShape.DownPentagon;
			style.EndSymbol.Shape = ILOG.Views.Gantt.Data.BarSymbolShape.DownPentagon;							
			ActivityBarStyles.Add(style);

			style = new ActivityBarStyle();
			style.Name = GanttResourceManager.GetString("MilestoneStyleName");
			// The milestone style takes its end from the StartTime property.
			style.ToProperty = "StartTime";
			style.StyleFor = "Milestone";
			style.Bar.TopMargin = 1.0f;			
			style.StartSymbol.Color = Color.Black;
			style.StartSymbol.BorderColor = Color.Black;
			style.StartSymbol.Shape = ILOG.Views.Gantt.Data.BarSymbolShape.Diamond;			
			ActivityBarStyles.Add(style);			
		}		

		QueryReservationZOrderEventArgs _queryZOrderArgs;
		/// <summary>
		/// Asks QueryReservationZOrder handlers for a reservation's z order through one reused args
		/// object; the value is reset to 0 before each query, so 0 is the default. Without
		/// handlers, every reservation has z order 0.
		/// </summary>
		private int GetZOrder(IReservation reservation) {
			if (_queryReservationZOrderHandler != null) {
				if (_queryZOrderArgs == null) {
					_queryZOrderArgs = new QueryReservationZOrderEventArgs(reservation); 
				}
				// Resetting ZOrder keeps a previous reservation's answer from leaking into this
				// one when no handler sets it.
				_queryZOrderArgs.ZOrder = 0;
				_queryZOrderArgs.SetReservation(reservation);
				_queryReservationZOrderHandler(this, _queryZOrderArgs);
				_queryZOrderArgs.SetReservation(null);
				return _queryZOrderArgs.ZOrder;
			}
			return 0;
		}	
		
		QueryReservationZOrderEventHandler _queryReservationZOrderHandler;
        /// <summary>
        /// Event fired to query the z-order of a reservation in a row.
        /// </summary>
        [Category("Appearance")]
        [Description("Event fired to query the z-order of a reservation in a row.")]
		public event QueryReservationZOrderEventHandler QueryReservationZOrder {                        
			add {
				lock(this) {
					_queryReservationZOrderHandler += value;
				}
			}

			remove {
				lock(this) {
					_queryReservationZOrderHandler -= value;
				}
			}
		}

		LayoutReservationsEventHandler _layoutReservationsHandler;
        /// <summary>
        /// Event fired to layout reservations in a row.
        /// </summary>
		[Category("Appearance")]
        [Description("Event fired to layout reservations in a row.")]
		public event LayoutReservationsEventHandler LayoutReservations {
			add {
				lock(this) {
					_layoutReservationsHandler += value;
				}
			}

			remove {
				lock(this) {
					_layoutReservationsHandler -= value;
				}
			}
		}

		/// <summary>
		/// A new args object is created per row layout, and only when a handler is attached.
		/// </summary>
		private void DoLayoutReservations(ScheduleSheetRow row) {
			if (_layoutReservationsHandler != null) {
				LayoutReservationsEventArgs args = new LayoutReservationsEventArgs(row);
				_layoutReservationsHandler(this, args);
			}
		}

		[SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
		protected override void OnPaint(PaintEventArgs pe) {
			// The interaction outline is drawn after the base painting so it appears on top of the
			// rows.
			base.OnPaint(pe);
			PaintCurrentInteraction(pe.Graphics);
		}

		// Paints the ghost of the current interaction
		private void PaintCurrentInteraction(Graphics g) {
			// The outline is drawn while moving or copying a reservation, and, in non-instant
			// editing only, while an activity is being dragged or a press is still waiting for the
			// drag threshold.
			if (GetFlag(FlagMovingReservation) || (!InstantEditing && (GetFlag(FlagMovingActivity) || GetFlag(FlagInteractionStart)))) {
				using (Pen pen = new Pen(new HatchBrush(HatchStyle.Percent50, SystemColors.WindowText, Color.Transparent), 2)) {
					Rectangle r = GetActivityGhostBounds();
					// Shrinking by 1 keeps the 2-pixel outline within the bounds that
					// InvalidateActivityGhost repaints.
					r.Inflate(-1, -1);
					g.DrawRectangle(pen, r);
				}
			}
		}

		/// <summary>
		/// Rows that are not schedule rows paint nothing here.
		/// </summary>
		protected internal override void PaintRow(Graphics g, int rowIndex, Rectangle rowBounds, Font font, Brush fore, Brush back, bool rightToLeft) {
			ScheduleSheetRow row = ScheduleSheetRowAt(rowIndex);
			if (row != null) {
				row.Paint(g, rowIndex, rowBounds, font, fore, back, rightToLeft);
			}
		}

		/// <summary>
		/// Row index of a resource from the row controller, or -1 when there is no controller or
		/// the resource has no row.
		/// </summary>
		public int GetRowIndex(IResource resource) {
			IResourceRowController controller = RowController;
			if (controller == null) {
				return -1;
			}
			return controller.IndexOfRow(resource);
		}

		public IResource GetResourceAt(int rowIndex) {
			IResourceRowController controller = RowController;
			if (controller != null) {
				return controller.GetResourceAt(rowIndex);
			}
			return null;
		}

        /// <include file='SheetDocumentation.xml' path='Gantt/Sheet/RowController/*' />
		[
		Category("Data"),
		Description("The row controller for this schedule sheet."),
        DefaultValue(null)		
		]
		new public IResourceRowController RowController {
			get {
				return (IResourceRowController) base.RowController;
			}
            set {
                base.RowController = value;
            }
		}

		protected override void OnGanttRowControllerChanging(IGanttRowController rowController) {
			// Only resource-aware controllers are accepted, which keeps the cast in the
			// RowController getter valid.
			if (rowController != null && !(rowController is IResourceRowController)) {
				throw new NotSupportedException("The row controller must implement IResourceRowController");
			}
			base.OnGanttRowControllerChanging(rowController);
		}

		protected override void OnGanttModelChanging() {
			base.OnGanttModelChanging();
			// Handlers are removed from the model before it is replaced; OnGanttModelChanged adds
			// them to the new one, keeping one subscription per model.
			if (GanttModel != null) {
				// Remove the model's event handlers
				GanttModel.ResourcesChanged -= new ResourcesChangeEventHandler(ResourcesChanged);
                GanttModel.ResourcesChanging -= new ResourcesChangeEventHandler(ResourcesChanging);
				GanttModel.ActivitiesChanged -= new ActivitiesChangeEventHandler(ActivitiesChanged);
				GanttModel.ActivitiesChanging -= new ActivitiesChangeEventHandler(ActivitiesChanging);
				GanttModel.ReservationsChanging -= new ReservationsChangeEventHandler(ReservationsChanging);
                GanttModel.ReservationsChanged -= new ReservationsChangeEventHandler(ReservationsChanged);
			}
		}

		protected override void OnGanttModelChanged() {
			// Add the model's event handlers to balance OnGanttModelChanging
			base.OnGanttModelChanged();
			if (GanttModel != null) {
				GanttModel.ResourcesChanged += new ResourcesChangeEventHandler(ResourcesChanged);
                GanttModel.ResourcesChanging += new ResourcesChangeEventHandler(ResourcesChanging);
				GanttModel.ActivitiesChanged += new ActivitiesChangeEventHandler(ActivitiesChanged);
				GanttModel.ActivitiesChanging += new ActivitiesChangeEventHandler(ActivitiesChanging);
				GanttModel.ReservationsChanging += new ReservationsChangeEventHandler(ReservationsChanging);
                GanttModel.ReservationsChanged += new ReservationsChangeEventHandler(ReservationsChanged);
			}
		}

		/// <summary>
		/// Event fired when resources are changed in the table model.
		/// </summary>
		/// <param name="sender">Source of the event: the table model.</param>
		/// <param name="e">See <see cref="ILOG.Views.Gantt.Data.ResourcesChangeEventArgs"/>.</param>
		private void ResourcesChanged(object sender, ResourcesChangeEventArgs e) {
            // An interaction whose reservation has left the model is cancelled without applying
            // any change.
            if (_movedReservation != null && !_movedReservation.IsInModel) {
                StopInteraction(false);
            }
			ResourcesAction action = e.Action;
			switch (action) {
				// Only property changes are handled; other resource actions are ignored here.
				case ResourcesAction.PropertyChange: {
                    // the change is not propagated through the reservations,
                    // so the style cache of the reservations is reset here.
					ResetActivityBarStyleCache(e.Resource.Reservations);
					InvalidateResource(e.Resource);
    	            break;
                }
			}
		}

        /// <summary>
        /// Subscribed and unsubscribed with the other model events, but takes no action.
        /// </summary>
        private void ResourcesChanging(object sender, ResourcesChangeEventArgs e) {
        }

		/// <summary>
		/// Resets the style cache of all activities of the given collection and their children.
		/// </summary>
		private void ActivitiesRemoved(ICollection activities) {
			// Recursively resets the style caches of the reservations of each activity and of all
			// its descendants.
			foreach (IActivity activity in activities) {
				// reset style cache
				ResetActivityBarStyleCache(activity.Reservations);
				if (activity.ChildActivities.Count != 0) {
					// go down
					ActivitiesRemoved(activity.ChildActivities);
				}
			}
		}

		/// <summary>
		/// Activities of the table model have changed, adapt our graphics.
		/// </summary>
		/// <param name="sender">Source of the event: the table model.</param>
		/// <param name="e">See <see cref="ILOG.Views.Gantt.Data.ActivitiesChangeEventArgs"/>.</param>
		private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e) {
			// Deletes reset the style caches of the removed activity trees, property changes are
			// routed to OnActivityPropertyChanged, additions do nothing here, and any other action
			// resets all style caches and repaints.
			switch (e.Action) {
				case ActivitiesAction.Delete: {
					ActivitiesRemoved(e.Children);
					break;
				}
				case ActivitiesAction.PropertyChange: {
					OnActivityPropertyChanged(e);
					break;
				}
				case ActivitiesAction.Add: {
					break;
				}
				default: {
					ResetActivityBarStylesCache();
					InternalInvalidate();
					break;
				}
			}
		}

		/// <summary>
		/// Called just before an activity changes in the table model.
		/// </summary>
		private void ActivitiesChanging(object sender, ActivitiesChangeEventArgs e) {
			switch (e.Action) {
				case ActivitiesAction.PropertyChange: {
					// a certain activity is about to change
					OnActivityPropertyChanging(e);
					break;
				}
			}
		}

		/// <summary>
		/// Called just before one or more reservations are about to change in the model.
		/// </summary>
		private void ReservationsChanging(object sender, ReservationsChangeEventArgs e) {
			// Runs before the model changes, while the reservation still has its old bounds.
			switch (e.Action) {
				case ReservationsAction.Delete: {
					OnReservationsDeleting(e.Reservations);
					break;
				}
				case ReservationsAction.PropertyChange: {
					// We need to invalidate the old activity
					if (e.Property != "Resource") {
						InvalidateReservation(e.Reservation);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Called when one or more reservations have changed in the model.
		/// </summary>
		private void ReservationsChanged(object sender, ReservationsChangeEventArgs e) {
			// Clearing the tooltip key forces the tooltip to be recomputed on the next hover.
			_tooltipObject = null;
			switch (e.Action) {
				case ReservationsAction.Add: {
					OnReservationsAdded(e.Reservations);
					break;
				}
				case ReservationsAction.Delete: {
					OnReservationsDeleted(e.Reservations);
					break;
				}
				case ReservationsAction.PropertyChange: {
					OnReservationPropertyChanged(e);
					break;
				}
				case ReservationsAction.Reset: {
					OnReservationsReset();
					break;
				}
			}
		}

		/// <summary>
		/// Change event handler.
		/// </summary>
		private void OnReservationPropertyChanged(ReservationsChangeEventArgs e) {
            ResetActivityBarStyleCache(e.Reservation);
			// A resource change moves the record between rows; any other property only needs a
			// repaint of the bar.
			if (e.Property == "Resource") {
				OnReservationResourceChanged(e.Reservation, e.Value as IResource, e.OldValue as IResource);
			}
			else {
				InvalidateReservation(e.Reservation);
			}
		}

		private void OnReservationResourceChanged(IReservation reservation, IResource newResource, IResource oldResource) {
			// Moves the reservation graphic from the row of the old resource
			// to the row of the new resource and invalidates both rows.
			if (oldResource != null) {
				// Either resource may be null or have no row; each side is handled only when its
				// row exists.
				int oldRowIndex = GetRowIndex(oldResource);
				if (oldRowIndex != -1) {
					ScheduleSheetRow oldRow = ScheduleSheetRowAt(oldRowIndex);
					if (oldRow != null) {
						oldRow.RemoveReservation(reservation);
						InvalidateResource(oldRow.Resource);
					}
				}
			}
			if (newResource != null) {
				int newRowIndex = GetRowIndex(newResource);
				if (newRowIndex != -1) {
					ScheduleSheetRow newRow = ScheduleSheetRowAt(newRowIndex);
					if (newRow != null) {
						newRow.AddReservation(reservation);
						InvalidateResource(newRow.Resource);
					}
				}
			}								
		}
		
		private void OnActivityPropertyChanging(ActivitiesChangeEventArgs e) {
			// For time changes, or styles not on exactly one line, the changed handler invalidates
			// whole rows, so nothing is repainted here; otherwise the old bar area is repainted
			// before it moves.
			if (e.TimeEvent || ComputeStyleLines() != 1) {				
				// no need to invalidate here
				return;
			}
			InvalidateActivity(e.Activity);
		}

		private void OnActivityPropertyChanged(ActivitiesChangeEventArgs e) {
			ResetActivityBarStyleCache(e.Activity.Reservations);
			// After the caches are reset, a change of the Reservations property needs no row work
			// here.
			if (e.Property == "Reservations") {
				return;
			}
			if (e.TimeEvent || ComputeStyleLines() != 1) {			
				// We simply consider that the rows containing the activity's resources as dirty.
				HashSet rowsToRefresh = new HashSet(2, 1f);
				// A set is used so a row holding several reservations of the same activity is laid
				// out and invalidated only once.
				foreach (IReservation reservation in e.Activity.Reservations) {
					int rowIndex = GetRowIndex(reservation.Resource);
					if (rowIndex != -1) {
						ScheduleSheetRow row = ScheduleSheetRowAt(rowIndex);
						if (row != null) {
							rowsToRefresh.Add(row);
						}
					}
				}
                // Refresh the rows
				foreach (ScheduleSheetRow row in rowsToRefresh) {
					row.InvalidateLayout();
					InvalidateResource(row.Resource);
				}
				// While an activity is dragged, the change is painted at once so the drag feedback
				// follows the mouse.
				if (GetFlag(FlagMovingActivity)) {
					if (CanInvalidate) {
						Update();
					}
				}
			}
			else {
				InvalidateActivity(e.Activity);
			}
		}

		private void OnReservationsAdded(IReservation[] reservations) {
			int n = reservations.Length;
			// For batches, the last row found is reused while consecutive reservations share its
			// resource, which avoids a row lookup for each; each affected row is invalidated once
			// afterwards.
			if (n > 1) {
				// Collect affected rows
				HashSet resourcesToRefresh = new HashSet(2, 1f);
				ScheduleSheetRow cached = null;
				for (int i = 0; i < n; i++) {
					IReservation reservation = reservations[i];
					IResource resource = reservation.Resource;
					// A cached row was already added to the set when it was found.
					if (cached != null && cached.Resource == resource) {
						cached.AddReservation(reservation);
					} else {
						int rowIndex = GetRowIndex(reservation.Resource);
						if (rowIndex != -1) {
							ScheduleSheetRow row = ScheduleSheetRowAt(rowIndex);
							if (row != null) {
								cached = row;
								row.AddReservation(reservation);
								resourcesToRefresh.Add(row);
							}
						}
					}
				}
                // Refresh the rows
				foreach (ScheduleSheetRow row in resourcesToRefresh) {					
					InvalidateResource(row.Resource);
				}
			}
			else if (n == 1) {
				// Single-reservation path, without the set.
				IReservation reservation = reservations[0];
				int rowIndex = GetRowIndex(reservation.Resource);						
				if (rowIndex != -1) {
					ScheduleSheetRow row = ScheduleSheetRowAt(rowIndex);
					if (row != null) {
						row.AddReservation(reservation);
						InvalidateResource(row.Resource);
					}
				}
			}
		}

		/// <summary>
		/// Drops every mapping and style cache, then rebuilds each schedule row from its resource's
		/// reservations.
		/// </summary>
		private void OnReservationsReset() {
			ResetActivityBarStylesCache();
			_reservations.Clear();
			int n = RowCount;
			for (int i = 0; i < n; i++) {
				ScheduleSheetRow row = ScheduleSheetRowAt(i);
				if (row != null) {
					row.Reset();
				}
			}
			InternalInvalidate();
		}				

		/// <summary>
		/// Runs before the deletion, while each reservation still reports its resource, so its row
		/// is repainted.
		/// </summary>
		private void OnReservationsDeleting(IReservation[] reservations) {
			int n = reservations.Length;
			for (int i = 0; i < n; i++) {
				IReservation reservation = reservations[i];
				InvalidateResource(reservation.Resource);
			}
		}

		/// <summary>
		/// Removes each deleted reservation's record from its row and invalidates the affected
		/// rows.
		/// </summary>
		private void OnReservationsDeleted(IReservation[] reservations) {
			HashSet affectedRows = new HashSet(2, 1f);
			for (int i = 0; i < reservations.Length; i++) {
				IReservation reservation = reservations[i];
				// reset style cache
				ResetActivityBarStyleCache(reservation);
				int rowIndex = GetRowIndex(reservation.Resource);
				if (rowIndex != -1) { // reservation's resource is not null and in the table
					ScheduleSheetRow row = ScheduleSheetRowAt(rowIndex);
					if (row != null) {
						row.RemoveReservation(reservation);
						affectedRows.Add(row);
					}
				}
				else { // the link might have been lost, but try hard to remove it
					// When the reservation's resource has no row, any leftover mapping is still
					// dropped so the hashtable holds no record for a deleted reservation.
					if (GetReservationGraphic(reservation) != null) {
						RemoveReservationGraphic(reservation);
					}
				}
				foreach (ScheduleSheetRow row in affectedRows) {
					InvalidateResource(row.Resource);
				}
            }
		}
		
		/// <summary>
		/// Null for rows that are not schedule rows.
		/// </summary>
		private ScheduleSheetRow ScheduleSheetRowAt(int index) {
			return GetRow(index) as ScheduleSheetRow;
		}	
		
		// Reservation graphics are linked to their reservations through a Hashtable
		private ReservationGraphicInfo GetReservationGraphic(IReservation reservation) {
			// Null when the reservation has no record, for example when its resource has no row.
			return (ReservationGraphicInfo) _reservations[reservation];
		}

		private void SetReservationGraphic(IReservation reservation, ReservationGraphicInfo info) {
			_reservations[reservation] = info;			
		}

		private void RemoveReservationGraphic(IReservation reservation) {
			_reservations.Remove(reservation);				
		}

		/// <summary>
		/// Does nothing when invalidation is suspended or the resource has no row.
		/// </summary>
		public void InvalidateResource(IResource resource) {
			if (CanInvalidate) {
				int rowIndex = GetRowIndex(resource);
				if (rowIndex != -1) {
					InvalidateRow(rowIndex);
				}
			}
		}

		/// <summary>
		/// Invalidates the visible part of the bounds of the reservation.
		/// </summary>
		public void InvalidateReservation(IReservation reservation) {
			if (CanInvalidate) {
				// Bounds include text; only their part inside the time area is repainted.
				RectangleF ir = GetActivityBounds(reservation);
				if (ir.IntersectsWith(TimeRectangle)) {
					// restrict to the visible time area
					ir.Intersect(TimeRectangle);
					// any zero-height or zero-width
					// rectangle would still generate a WM_PAINT
					if (ir.Width != 0 && ir.Height != 0) {
						Invalidate( DrawUtil.CropRectangle(ir));
					}
				}
			}
		}

		/// <summary>
		/// Invalidate activity
		/// </summary>
		public void InvalidateActivity(IActivity activity) {
			if (CanInvalidate) {
				foreach (IReservation res in activity.Reservations) {
					InvalidateReservation(res);
				}
			}
		}

		/// <summary>
		/// Convenience overload that creates a temporary Graphics; returns an empty rectangle for
		/// reservations without a record.
		/// </summary>
		public RectangleF GetActivityBounds(IReservation reservation) {
			using (Graphics g = CreateGraphics()) {
				return GetActivityBounds(g, reservation);
			}
		}

		/// <summary>
		/// The returned bounds come from GetBounds on the record, which lays out the row first when
		/// needed.
		/// </summary>
		public RectangleF GetActivityBounds(Graphics g, IReservation reservation) {
			ReservationGraphicInfo info = GetReservationGraphic(reservation);
			if (info == null) {
				return RectangleF.Empty;
			}
			return info.GetBounds(g);
		}

		public RectangleF GetActivityBarBounds(IReservation reservation) {
			using (Graphics g = CreateGraphics()) {
				return GetActivityBarBounds(g, reservation);
			}
		}

		public RectangleF GetActivityBarBounds(Graphics g, IReservation reservation) {
			ReservationGraphicInfo info = GetReservationGraphic(reservation);
			if (info == null) {
				return RectangleF.Empty;
			}
			return info.GetBarBounds(g);
		}

		/// <summary>
		/// Bar and symbol bounds for one given style, not the whole collection, at the row position
		/// plus the record's offset; these give the outline's vertical extent when an activity edit
		/// starts.
		/// </summary>
		private RectangleF GetStrictReservationBounds(IReservation reservation, ActivityBarStyle style, int row) {
			ReservationGraphicInfo info = GetReservationGraphic(reservation);
			if (info == null) {
				return RectangleF.Empty;
			}
			RectangleF res;
			using (Graphics g = CreateGraphics()) {
				// Uses the passed row index rather than the reservation's resource to find the
				// vertical origin.
				res = style.GetBarAndSymbolBounds(g, reservation, this, (int)(GetRowPosition(row) + info.Offset));
			}
			return res;
		}

		/// <summary>
		/// Hit-test a point and return the hit-test info.
		/// </summary>
		/// <param name="point">Point checked.</param>
		/// <returns>The hit-test info.</returns>
		public override GanttSheet.HitTestInfo HitTest(Point point) {
			// The result always carries the time under the point; a row and a reservation are
			// filled in only when the point lies inside the time area.
			HitTestInfo res = new HitTestInfo();
			res.type = HitTestType.None;
			res.date = GetTime(point.X);
			res.rowIndex = TimeRectangle.Contains(point) ? RowFromPosition(point.Y) : -1;
			if (res.rowIndex != -1) {
				ScheduleSheetRow row = ScheduleSheetRowAt(res.rowIndex);
				if (row != null) {
					IReservation r = row.GetReservation(point);
					if (r != null) {
						ActivityBarStyleCollection styles = GetActivityBarStyles(r);
						if (styles != null) {
							ReservationGraphicInfo info = GetReservationGraphic(r);
							if (info != null) {
								using (Graphics g = CreateGraphics()) {
									// The style collection refines the hit into a particular style
									// part, which decides the edit action and the cursor.
									res.styleInfo = styles.HitTest(g, r, this, res.rowIndex, (int)info.Offset, point);
								}
							}
						}
						// A point over the bar area but reported as no part by the styles is not
						// counted as a reservation hit.
						if (res.styleInfo.Type != ActivityBarStyle.HitTestType.None) {
							res.type = HitTestType.Reservation;
							res.reservation = r;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// True when any interaction flag is set, including the state waiting for the drag
		/// threshold.
		/// </summary>
		private bool InInteraction() {
			return GetFlag(FlagInteractionStart) || GetFlag(FlagCopyingReservation)
				|| GetFlag(FlagMovingActivity) || GetFlag(FlagMovingReservation)
				|| GetFlag(FlagSelectingRows);
		}

		/// <summary>
		/// Whether reservations can have their resource changed interactively.
		/// The default value is true.
		/// </summary>
		[
		Category("Behavior"),
		Description("Indicates whether reservations can have their resource changed interactively."),
		DefaultValue(true)
		]
		public bool CanMoveReservation {
			get {
				return GetFlag(FlagCanMoveReservation);
			}

			set {
				if (value != CanMoveReservation) {
					SetFlag(FlagCanMoveReservation, value);
					OnCanMoveReservationChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.CanMoveReservation"/> property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the CanMoveReservation property is changed on the control.")
		]
		public event EventHandler CanMoveReservationChanged {
			add {
				this.Events.AddHandler(EVENT_CANMOVERESERVATION, value);
			}
			remove {
				this.Events.RemoveHandler(EVENT_CANMOVERESERVATION, value);
			}
		}

		/// <summary>
		/// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.CanMoveReservationChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnCanMoveReservationChanged(EventArgs e) {
			FireEvent(EVENT_CANMOVERESERVATION, e);
		}

        ///<summary>
        ///The cursor used when changing the resource of a reservation.
        ///</summary>
		[
		Category("Appearance"),
		Description("The cursor used when changing the resource of a reservation."),
		Browsable(true)
		]
		public Cursor MoveReservationCursor {
			get {
				return _moveReservationCursor;
			}

			set {
				// Assigning the same cursor again does not raise the change event.
				if (!value.Equals(_moveReservationCursor)) {
					_moveReservationCursor = value;
					OnMoveReservationCursorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// ResetX and ShouldSerializeX follow the naming pattern the Windows Forms designer uses
		/// for a property's default value.
		/// </summary>
		internal void ResetMoveReservationCursor() {
			_moveReservationCursor = GanttSheet.SizeNSCursor;
		}

		internal bool ShouldSerializeMoveReservationCursor() {
			return _moveReservationCursor != GanttSheet.SizeNSCursor;
		}

		/// <summary>
		/// Occurs when the <see cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.MoveReservationCursor"/> property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the MoveReservationCursor property is changed on the control.")
		]
		public event EventHandler MoveReservationCursorChanged {
			add {
				this.Events.AddHandler(EVENT_MOVERESERVATION_CURSOR, value);
			}
			remove {
				this.Events.RemoveHandler(EVENT_MOVERESERVATION_CURSOR, value);
			}
		}

		/// <summary>
		/// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.MoveReservationCursorChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnMoveReservationCursorChanged(EventArgs e) {
			FireEvent(EVENT_MOVERESERVATION_CURSOR, e);
		}

		/// <summary>
		/// Event fired when a reservation is about to be moved to another resource by the end user using interactive actions.
		/// </summary>
        [
        Category("Behavior"),
        Description("Event fired before a reservation is moved to another resource using the mouse pointer.")        
        ]
		public event BeforeMoveReservationEventHandler BeforeMoveReservation {
			add {
				lock (this) {
					_beforeMoveReservationHandler += value;
				}
			}

			remove {
				lock (this) {
					_beforeMoveReservationHandler -= value;
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.BeforeMoveReservation"/> event.
		/// </summary>
		/// <param name="e">An <see cref="BeforeMoveReservationEventArgs"/> that contains the event data.</param>
		protected virtual void OnBeforeMoveReservation(BeforeMoveReservationEventArgs e) {
			if (_beforeMoveReservationHandler != null) {
				_beforeMoveReservationHandler(this, e);
			}
		}

		BeforeMoveReservationEventHandler _beforeMoveReservationHandler;

		/// <summary>
		/// Whether reservations can be copied to other resources interactively in the chart. The default value is true.
		/// </summary>
		[
		Category("Behavior"),
		DefaultValue(true),
		Description("Indicates whether reservations can be copied to other resources interactively.")
		]
		public bool CanCopyReservation {
			get {
				return GetFlag(FlagCanCopyReservation);
			}

			set {
				if (value != CanCopyReservation) {
					SetFlag(FlagCanCopyReservation, value);
					OnCanCopyReservationChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.CanCopyReservation"/> property is changed on the control.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the CanCopyReservation property is changed on the control.")	
		]
		public event EventHandler CanCopyReservationChanged {
			add {
				this.Events.AddHandler(EVENT_CANCOPYRESERVATION, value);
			}
			remove {
				this.Events.RemoveHandler(EVENT_CANCOPYRESERVATION, value);
			}
		}

		/// <summary>
		/// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.CanCopyReservationChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnCanCopyReservationChanged(EventArgs e) {
			FireEvent(EVENT_CANCOPYRESERVATION, e);
		}

        ///<summary>
        ///Cursor used when copying a reservation.
        ///</summary>
		[
		Category("Appearance"),
		Description("The cursor used when copying a reservation."),
		Browsable(true)
		]
		public Cursor CopyReservationCursor {
			get {
				return _copyReservationCursor;
			}

			set {
				if (!value.Equals(_copyReservationCursor)) {
					_copyReservationCursor = value;
					OnCopyReservationCursorChanged(EventArgs.Empty);
				}
			}
		}

		internal void ResetCopyReservationCursor() {
			_copyReservationCursor = GanttSheet.SizeNSPlusCursor;
		}

		internal bool ShouldSerializeCopyReservationCursor() {
			return _copyReservationCursor != GanttSheet.SizeNSPlusCursor;
		}

        /// <summary>
        /// Occurs when the <see cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.CopyReservationCursor"/> property is changed on the control.
        /// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the CopyReservationCursor property is changed on the control.")
		]
		public event EventHandler CopyReservationCursorChanged {
			add {
				this.Events.AddHandler(EVENT_COPYRESERVATION_CURSOR, value);
			}
			remove {
				this.Events.RemoveHandler(EVENT_COPYRESERVATION_CURSOR, value);
			}
		}

        /// <summary>
        /// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.CopyReservationCursorChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnCopyReservationCursorChanged(EventArgs e) {
			FireEvent(EVENT_COPYRESERVATION_CURSOR, e);
		}

	    private void InvalidateActivityGhost() {
			Invalidate(GetActivityGhostBounds());
		}
		
		/// <summary>
		/// Rectangle of the interaction outline: horizontal extent from the outline's time
		/// interval, vertical extent from the stored Y and height. Narrow rectangles are widened:
		/// width 2 grows by 2 on each side to 6, width 5 by max(1, 0) = 1 on each side to 7.
		/// </summary>
		private Rectangle GetActivityGhostBounds() {
			RectangleF r = GetIntervalBounds(_ghostTimeInterval);
			r.Y = _ghostY;
			r.Height = _ghostHeight;
			Rectangle res = DrawUtil.CropRectangle( r );
			if (res.Width < 6) {
				res.Inflate( Math.Max(1, (6 - res.Width) / 2), 0);
			}
			return res;
		}

		[Browsable(false)]
		public IReservation InteractiveReservation {
			get {
				return _movedReservation;
			}
		}

		[Browsable(false)]
		public ActivityBarStyle.HitTestInfo InteractiveBarStyleInfo {
			get {
				return _movedReservationBarStyleInfo;
			}
		}

		/// <summary>
		/// Handles the mouse motions above a reservation.
		/// </summary>
		private void OnReservationMouseMove(MouseEventArgs e, HitTestInfo hti) {
			// Hovering sets the cursor for the edit action under the pointer, and rebuilds the
			// tooltip only when the hovered style part differs from the last one.
			IReservation r = hti.Reservation;
			IActivity activity = r.Activity;
			ActivityBarStyle style = hti.StyleInfo.Style;

			// Non-editable activities, or a disabled edit mode, restore the normal cursor.
			if (CanEditActivities && IsActivityEditable(activity)) {
				ActivityBarStyle.EditAction action = GetStyleEditAction(r, style, hti.StyleInfo.Type);
				Cursor c = GetStyleCursor(r, style, action);
				if (c != null) {
					SetTemporaryCursor(c);
				}
				else {
					RestoreCursor();
				}
			}
			else {
				RestoreCursor();
			}

			if (ShowTooltips) {
				if (_tooltipObject != hti.StyleInfo.style) {
					_tooltip.Active = false;
					string str = null;
					// With style tooltips enabled, only styles that allow them get text; otherwise
					// the activity's tooltip is used.
					if (EnableStyleToolTips) {
						if (hti.StyleInfo.style.ShowToolTip) {
							str = GetStyleToolTip(r, hti.StyleInfo.Style);
						}
					} else {
						str = GetActivityToolTip(activity);
					}
					if (str != null && str.Length > 0) {
						_tooltip.SetToolTip(this, str);
						_tooltip.Active = true;
					} else {
						_tooltip.SetToolTip(this, null);
					}
					_tooltipObject = hti.StyleInfo.style;
				}
			}
		}

		/// <summary>
		/// Mouse pressed above a reservation.
		/// </summary>
		private void OnReservationMouseDown(MouseEventArgs e, HitTestInfo hti) {
			// Ctrl asks for a copy and Shift for a move; when both are held and copying is
			// allowed, copying wins.
			bool sh = ((Control.ModifierKeys & Keys.Shift) != 0);
			bool ct = ((Control.ModifierKeys & Keys.Control) != 0);
			// Move and copy only start a pending interaction; OnMouseMove chooses the final mode
			// from the modifier keys once the drag threshold is crossed.
			if ((ct && CanCopyReservation)
				|| (sh && CanMoveReservation)) {
				if (ct) {
					SetTemporaryCursor(CopyReservationCursor);
				}
				else {
					SetTemporaryCursor(MoveReservationCursor);
				}
				// select the row of the resource
				RowController.SetSelectionInterval(hti.Row, hti.Row);
				    				
				// The outline starts at the reservation's current bar, with the time interval of
				// the style that was hit.
				SetFlag(FlagInteractionStart, true);
				IReservation r = hti.Reservation;
				RectangleF activityBounds = GetActivityBarBounds(r);
				_movedReservation = r;
				_movedReservationBarStyleInfo = hti.StyleInfo;
				_toResource = r.Resource;
				_ghostTimeInterval = _movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation);
				_ghostY = activityBounds.Y;
				_ghostHeight = activityBounds.Height;
				_initialTimeInterval = _ghostTimeInterval;
				InvalidateActivityGhost();						
			} else if (CanEditActivities) {
				IReservation r = hti.Reservation;
				RowController.CurrentRow = RowController.IndexOfRow(r.Resource);
				_activityInteractionMode = GetStyleEditAction(r, hti.StyleInfo.Style, hti.StyleInfo.Type);
				// No interaction starts when the activity is not editable or the part that was hit
				// has no edit action.
				bool canHandle = IsActivityEditable(r.Activity) 
					&& _activityInteractionMode != ActivityBarStyle.EditAction.None;
				if (!canHandle) {
					return;
				}
				_movedReservation = r;
				_movedReservationBarStyleInfo = hti.StyleInfo;
				_initialTimeInterval = _movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation);
				RectangleF r1 = GetStrictReservationBounds(r, _movedReservationBarStyleInfo.Style, hti.Row);
				_ghostY = r1.Y;
				_ghostHeight = r1.Height;
				_ghostTimeInterval = _initialTimeInterval;
				if (!InstantEditing) {
					InvalidateActivityGhost();
				}
				SetFlag(FlagInteractionStart, true);	
				// The previous value is restored in StopInteraction.
				_oldTimeLineAdjusting = TimeLine.Adjusting;				
				// don't want the view to scroll as well
				TimeLine.Adjusting = true;

				if (ShowEditingToolTips && _movedReservationBarStyleInfo.Style.ShowEditingToolTip) {
					EditingToolTip.ShowToolTip(this, _movedReservation, new Point(e.X, GetRowPosition(hti.Row)), _movedReservationBarStyleInfo.Style, _activityInteractionMode, _initialTimeInterval);
				}
			}
		}

		/// <summary>
		/// Win32 message numbers for cancelling mouse mode and for a context menu request.
		/// </summary>
		const int WM_CANCELMODE = 0x1F;
		const int WM_CONTEXTMENU = 0x7B;

		bool _cancelInteraction;
    
		/// <summary>
		/// Handles the Windows messages to cancel the current interaction when the
		/// mouse mode is cancelled and to suppress the context menu during an interaction.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m) {
			// A cancel-mode message aborts any interaction without applying it and tells a running
			// OnMouseDown to stop.
			if (m.Msg == WM_CANCELMODE) {
				if (InInteraction()) {
					StopInteraction(false);
					InternalInvalidate();
				}
				// Set even when nothing was in progress, because OnMouseDown checks it after its
				// base handler runs.
				_cancelInteraction = true;
			}
			else if (m.Msg == WM_CONTEXTMENU) {
				if (InInteraction()) {
					// don't show the context menu when a mouse interaction is in progress
					return;
				}
			}
			base.WndProc(ref m);
		}

        /// <summary>
        /// Overridden <see cref="ILOG.Views.Gantt.Windows.Forms.GanttSheet.OnMouseDown"/>.
        /// Accepts the position of the mouse down clicks, records state in order to select rows or drag activities
        /// when appropriate during mouse movements.
        /// </summary>
        /// <param name="e">A <see cref="MouseEventArgs"/> for the event.</param>
        protected override void OnMouseDown(MouseEventArgs e) {
			try {
				// Cleared before the base handler, so only a cancel arriving during this press
				// stops the code below.
				_cancelInteraction = false;
				// While an interaction is in progress, the base press handling is skipped.
				if (!InInteraction()) {
					base.OnMouseDown(e);
				}
				if (_cancelInteraction) {
					return;
				}
				// Only single left-button presses start interactions.
				if (e.Button == MouseButtons.Left && e.Clicks == 1) {
					_clickPoint = new Point(e.X, e.Y);
					HitTestInfo hti = HitTest(_clickPoint);
					_clickTime = hti.Date;
					switch (hti.Type) {
						case HitTestType.Reservation: {							
							OnReservationMouseDown(e, hti);
							break;
						}
						default: {
							// Outside reservations, a press in the time area records the anchor
							// row; with multi-select and no modifier keys, a pending row selection
							// begins.
							if (TimeRectangle.Contains(_clickPoint)) {
								// Rows will be selected from this anchor
								_selectionAnchor = hti.Row;
								bool sh = ((Control.ModifierKeys & Keys.Shift) != 0);
								bool ct = ((Control.ModifierKeys & Keys.Control) != 0);
								if (_selectionAnchor != -1 
									&& MultiSelect 
									&& !sh 
									&& !ct) {
									SetFlag(FlagInteractionStart, true);
									EnsureRowVisible(_selectionAnchor);
								}
							}
							break;
						}
					}
				}
			} catch(Exception exception) {
				UnhandledExceptionEventArgs unhandledExceptionEventArgs = new UnhandledExceptionEventArgs(exception, false);
				OnInteractionException(unhandledExceptionEventArgs);
			}
        }

		/// <summary>
		/// True iff the resource has no reservation for the activity yet.
		/// </summary>
		private bool CanDropReservation(IActivity activity, IResource resource) {
			// Returns false when the resource already holds a reservation for the activity, so at
			// most one reservation per activity and resource results from a drop.
			foreach (IReservation r in resource.Reservations) {
				if (r.Activity == activity) {
					return false;
				}
			}
			return true;
		}

		private void StopInteraction() {
			StopInteraction(true);
		}

		// validate indicates whether model mutations should occur
		// will be false when another control steals the mouse capture
		private void StopInteraction(bool validate) {
			// Ends whichever interaction is active and, when validate is true, applies it to the
			// model. A press that never passed the drag threshold is only cleaned up; the other
			// states set validated, so OnEndInteraction pairs with the OnBeginInteraction raised
			// when the drag started.
			bool validated = false;
			try {
				// Pending state: nothing was changed, so the time line setting is restored and the
				// outline is erased.
				if (GetFlag(FlagInteractionStart)) {
					SetFlag(FlagInteractionStart, false);
					TimeLine.Adjusting = _oldTimeLineAdjusting;
					InvalidateActivityGhost();
					_movedReservation = null;
					_movedReservationBarStyleInfo.Reset();
				}
				else if (GetFlag(FlagMovingReservation)) {
					// Move or copy of a reservation to _toResource; it is applied only when the
					// target differs from the current resource and no BeforeMoveReservation
					// handler cancels.
					validated = true;
					bool copy = GetFlag(FlagCopyingReservation);
					if (copy) {
					    // move and copy are exclusive
						SetFlag(FlagCopyingReservation, false);
					} else {
						SetFlag(FlagMovingReservation, false);
					}
					// Erase ghost
					InvalidateActivityGhost();
					if (validate) {					
						if (_toResource != null && _movedReservation.Resource != _toResource) {
							BeforeMoveReservationEventArgs mm = new BeforeMoveReservationEventArgs(_movedReservation, _toResource, copy);
							OnBeforeMoveReservation(mm);
							if (!mm.Cancel) {
								// A copy into a resource that already has a reservation for the
								// activity does nothing; a move there deletes the moved
								// reservation instead of creating a duplicate.
								bool drop = CanDropReservation(_movedReservation.Activity, _toResource);
								if (copy) {								
									if (drop) {
										IReservation r = GanttModel.NewReservation(_movedReservation.Activity, _toResource);
										GanttModel.Reservations.Add(r);
									}
								} else {
									if (drop) { 
										_movedReservation.Resource = _toResource;									
									} else {
										// can't drop during move, remove reservation
										GanttModel.Reservations.Remove(_movedReservation);
									}
								}						
							}
						}
					}
					_movedReservation = null;
					_movedReservationBarStyleInfo.Reset();
					_toResource = null;
				}
				else if (GetFlag(FlagMovingActivity)) {
					validated = true;
					SetFlag(FlagMovingActivity, false);
					TimeLine.Adjusting = _oldTimeLineAdjusting;
					if (!InstantEditing) {
						InvalidateActivityGhost();
						if (validate) {
							BeforeEditActivityEventArgs args = new BeforeEditActivityEventArgs(_movedReservation.Activity, 
								_initialTimeInterval, _ghostTimeInterval, _movedReservationBarStyleInfo.Style,
								_activityInteractionMode);
							OnBeforeEditActivity(args);
							if (!args.Cancel) {
								switch (args.Action) {
									case ActivityBarStyle.EditAction.FromAndToProperties: {
										_movedReservationBarStyleInfo.Style.SetFromAndToPropertyValue(_movedReservation, args.NewTimeInterval);
										break;
									}
									case ActivityBarStyle.EditAction.FromProperty: {
										_movedReservationBarStyleInfo.Style.SetFromPropertyValue(_movedReservation, args.NewTimeInterval.Start);
										break;
									}
									case ActivityBarStyle.EditAction.ToProperty: {
										_movedReservationBarStyleInfo.Style.SetToPropertyValue(_movedReservation, args.NewTimeInterval.End);
										break;
									}
								}
							}
						}
					}
					else {
						_movedReservation.Activity.Adjusting = false;
					}
					_movedReservation = null;
					_movedReservationBarStyleInfo.Reset();
				}
				else if (GetFlag(FlagSelectingRows)) {
					// Row selection already happened while moving, so only the anchor and the flag
					// are reset.
					validated = true;
					_selectionAnchor = -1;
					SetFlag(FlagSelectingRows, false);
				}
			} finally {
				// Runs even if applying the change throws, so the editing tooltip is always
				// hidden.
				EditingToolTip.HideToolTip(this);
				if (validated) {
					OnEndInteraction(EventArgs.Empty);
				}
			}
		}

        /// <summary>
        /// Overridden <see cref="ILOG.Views.Gantt.Windows.Forms.GanttSheet.OnMouseUp"/>.
        /// Ends an interactive resource or activity move.
        /// </summary>
        /// <param name="e">A <see cref="MouseEventArgs"/> for the event.</param>
        protected override void OnMouseUp(MouseEventArgs e) {
			try {
				// Any left-button release ends the current interaction and applies it.
				base.OnMouseUp(e);
				if (e.Button == MouseButtons.Left) {
					StopInteraction();
				}           
			} catch( Exception exception ) {
				UnhandledExceptionEventArgs unhandledExceptionEventArgs = new UnhandledExceptionEventArgs( exception, false );
				OnInteractionException( unhandledExceptionEventArgs );
			}
		}

        /// <summary>
        /// Creates the default time range.
        /// Normally the duration computed for a resource table from the model.
        /// </summary>
		protected override ITimeRange CreateDefaultTimeRange() {
			// The default time range is built from the reservations of the current model.
			return new ReservationsTimeRange(GanttModel);
		}

		/// <summary>
		/// Overridden <see cref="ILOG.Views.Gantt.Windows.Forms.GanttSheet.OnMouseMove"/>.
		/// It updates the graphics.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
		protected override void OnMouseMove(MouseEventArgs e) {
			try {
				base.OnMouseMove(e);
				// Pending state: nothing happens until the pointer moves further than the system
				// drag size from the press point.
				if (GetFlag(FlagInteractionStart)) {
					EnsureVisible(GetTime(e.X));
					int dx = Math.Abs(e.X - _clickPoint.X);
					int dy = Math.Abs(e.Y - _clickPoint.Y);
					Size dragSize = SystemInformation.DragSize;
					if (dx > dragSize.Width || dy > dragSize.Height) {
						// A pending press on a reservation becomes a move, a copy or an activity
						// edit; a press on empty time area becomes a row selection.
						if (_movedReservation != null) {
							bool canHandle = IsActivityEditable(_movedReservation.Activity)
								&& _activityInteractionMode != ActivityBarStyle.EditAction.None;

							// Copy ? Move ?
							bool sh = ((Control.ModifierKeys & Keys.Shift) != 0);
							bool ct = ((Control.ModifierKeys & Keys.Control) != 0);
							// The modifier keys are read again here, so the keys held when the
							// drag starts decide between move, copy and edit.
							SetFlag(FlagInteractionStart, false);
							if ((ct && CanCopyReservation)
								|| (sh && CanMoveReservation)) {
								if (ct) {
									SetTemporaryCursor(CopyReservationCursor);
									SetFlag(FlagCopyingReservation, true);
								}
								else {
									SetFlag(FlagMovingReservation, true);
									SetTemporaryCursor(MoveReservationCursor);
								}
								EditingToolTip.HideToolTip(this);
								OnBeginInteraction(EventArgs.Empty);
							} else if (canHandle) {
								// The move cursor is set only for whole-activity moves; resizing
								// keeps the cursor set on hover.
								if (_activityInteractionMode == ActivityBarStyle.EditAction.MoveActivity) {
									SetTemporaryCursor(MoveActivityCursor);
								}
								SetFlag(FlagMovingActivity, true);
								// Instant editing marks the activity as adjusting and writes each
								// move to the model; otherwise only the outline is redrawn.
								if (InstantEditing) {
									_movedReservation.Activity.Adjusting = true;
								} else {
									InvalidateActivityGhost();
									// calculate new bounds
									_ghostTimeInterval = _movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation);
									InvalidateActivityGhost();
								}
								OnBeginInteraction(EventArgs.Empty);
							}
						} else {
							// Selection drags have no reservation.
							SetFlag(FlagInteractionStart, false);
							SetFlag(FlagSelectingRows, true);
							// we need to notify users that the mouse move is started
							OnBeginInteraction(EventArgs.Empty);
						}
					}
				}
				else if (GetFlag(FlagMovingReservation)) {
					// Moving a reservation to another resource
					int row = RowFromPosition(e.Y);
					// Moving a reservation follows the row under the pointer and changes the
					// target only when that row has a resource.
					if (row != -1) {
						IResource toResource = GetResourceAt(row); 
                        // The outline is repainted only when the target resource changes, not on
                        // every mouse move.
                        bool canInvalidate = (toResource != _toResource);
                        if (toResource != null) {
                            if (canInvalidate) {
                                _toResource = toResource;
                                InvalidateActivityGhost();
                            }
                        }
                        EnsureRowVisible(row);
                        if (toResource != null) {
                            // The outline's top is the row top plus 2 pixels plus the height of
                            // the top text lines, so it lines up with where the bar would sit in
                            // that row.
                            if (canInvalidate) {
                                // position of ghost
                                _ghostY = GetRowPosition(row)
                                    + 2 // top border                            
                                    + ActivityBarStyles.TopLinesCount() * GetFontHeight();                               
                                InvalidateActivityGhost();
                            }
                        }
					}
				}
				else if (GetFlag(FlagMovingActivity)) {
					// Keeps the pointer's time in view while dragging.
					EnsureVisible(GetTime(e.X));
					// The horizontal delta in pixels
					double clickLoc = GetLocation(_clickTime);
					// Horizontal pixel distance from the clicked time's current screen location to
					// the pointer; it is applied to the initial interval, so each step is computed
					// from the start, not accumulated.
					double deltaLocX = e.X - clickLoc;
					// Instant mode reads the interval back from the model, which already holds
					// earlier steps; outline mode uses the outline interval.
					DateTimeInterval currentInterval = InstantEditing
						? _movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation)
						: _ghostTimeInterval;
					DateTime start, end;
					switch (_activityInteractionMode) {
						// Moving the start shifts the whole interval, keeping its duration; for
						// example, dragging 30 pixels right puts the new start at the time 30
						// pixels right of the initial start, after snapping.
						case ActivityBarStyle.EditAction.FromAndToProperties: 
						case ActivityBarStyle.EditAction.FromProperty: {
							double x = GetLocation(_initialTimeInterval.Start);
							start = SnapTime(GetTime((int)(x + deltaLocX)), _movedReservation, _movedReservationBarStyleInfo.Style, _activityInteractionMode);
							end = start.Add(currentInterval.Duration);
							break;
						}
						case ActivityBarStyle.EditAction.ToProperty: {
							double x = GetLocation(_initialTimeInterval.End);
							// Moving the end keeps the start; in outline mode an end before the
							// start is raised to the start.
							end = SnapTime(GetTime((int)(x + deltaLocX)), _movedReservation, _movedReservationBarStyleInfo.Style, _activityInteractionMode);
							start = currentInterval.Start;
							if (!InstantEditing && end < start) {
								end = start;
							}
							break;
						}
						default: {
							start = currentInterval.Start;
							end = currentInterval.End;
							break;
						}						
					}
					DateTimeInterval newInterval = new DateTimeInterval(start, end);
					// Instant mode raises BeforeEditActivity on every step and writes the accepted
					// interval straight to the model.
					if (InstantEditing) {
						BeforeEditActivityEventArgs args = new BeforeEditActivityEventArgs(_movedReservation.Activity,
							currentInterval, newInterval, _movedReservationBarStyleInfo.Style,
							_activityInteractionMode);
						OnBeforeEditActivity(args);
						if (!args.Cancel) {
							switch (args.Action) {
								case ActivityBarStyle.EditAction.FromAndToProperties: {
									_movedReservationBarStyleInfo.Style.SetFromAndToPropertyValue(_movedReservation, args.NewTimeInterval);
									break;
								}
								case ActivityBarStyle.EditAction.FromProperty: {
									_movedReservationBarStyleInfo.Style.SetFromPropertyValue(_movedReservation, args.NewTimeInterval.Start);
									break;
								}
								case ActivityBarStyle.EditAction.ToProperty: {
									_movedReservationBarStyleInfo.Style.SetToPropertyValue(_movedReservation, args.NewTimeInterval.End);
									break;
								}
							}
						}
						// inline editing doesn't need the ghost
						newInterval = _movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation);
					} else {
						InvalidateActivityGhost();
						_ghostTimeInterval = newInterval;
						InvalidateActivityGhost();
					}
					// The editing tooltip shows the interval that results from this step.
					EditingToolTip.Update(this, _activityInteractionMode, newInterval);
					if (CanInvalidate) {
						Update();
					}
				}
				else if (GetFlag(FlagSelectingRows)) {
					// Converts the pointer's y into a row index in content coordinates and clamps
					// it to the first and last row, so dragging above or below the rows selects up
					// to the edge.
					int row = RowIndexFromPosition(e.Y + VerticalOffset - TimeRectangle.Y); 
					if (row < 0) {
						row = 0;
					} else if (row >= RowCount) {
						row = RowCount - 1;
					}
                    // select the range from _selectionAnchor to row					
                    RowController.SetSelectionInterval(_selectionAnchor, row);
					// FirstVisibleRowAdjusting is set while scrolling the row into view and then
					// restored to its previous value.
					bool adjusting = RowController.FirstVisibleRowAdjusting;
					RowController.FirstVisibleRowAdjusting = true;
					EnsureRowVisible(row);
					RowController.FirstVisibleRowAdjusting = adjusting;
					if (CanInvalidate) {
						Update();
					}
				}
				else {
					// Without an interaction, hovering updates the cursor and tooltip; leaving all
					// reservations clears the tooltip and its key.
					HitTestInfo hti = HitTest(new Point(e.X, e.Y));
					switch (hti.Type) {
						case HitTestType.Reservation: {							
							OnReservationMouseMove(e, hti);
							break;
						}
						case HitTestType.None: {
							_tooltip.SetToolTip(this, null);
							_tooltipObject = null;
							RestoreCursor();
							break;
						}
					}
				}
			} catch( Exception exception ) {
				UnhandledExceptionEventArgs unhandledExceptionEventArgs = new UnhandledExceptionEventArgs( exception, false );
				OnInteractionException( unhandledExceptionEventArgs );
			}
		}
    }
}
