/*
 * A month-grid calendar control: it shows one month as 6 rows by 7 columns starting on the
 * culture's first day of week, with a row of day initials above and a vertical scrollbar that
 * moves by month. Painting runs OnPaint, then PaintMonth for the title and PaintDays, which lays
 * out regions and calls DrawCell per date to shade it from WorkCalendar's working-day state. A
 * mouse click either selects a weekday in the header or starts a drag period selection kept as
 * row/col grid cells relative to FirstVisibleDate, so changing the month runs NarrowSelection to
 * clip or clear them. SelectionChanged and BorderStyleChanged handlers live in the Events list and
 * are raised through FireEvent.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using ILOG.Views.Internal.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;

namespace ILOG.Views.Gantt.Windows.Forms
{
	/// <summary>
	/// A calendar viewer.
	/// </summary>
	[ToolboxItem(false)]
	class CalendarViewer : Control
	{
		/// <summary>
		/// Kept subscribed to the calendar's Changed event so edits repaint the grid; the setter
		/// rejects null.
		/// </summary>
		WorkCalendar calendar;

		/// <summary>
		/// Identity key for the BorderStyleChanged handlers in the Events list.
		/// </summary>
		private static readonly object EventBorderStyleChanged = new object();

		private SelectionType _selectionType;
		/// <summary>
		/// Date that scrollbar value 0 maps to, one scroll unit per day; starts on January 1st
		/// fifty years before the current year and is lowered by UpdateVerticalScroll when an
		/// earlier month is shown.
		/// </summary>
		private DateTime _minScrollValue = new DateTime(System.DateTime.Now.Year - 50, 1, 1);

		/// <summary>
		/// True between a mouse-down on an in-month cell and the next mouse-up.
		/// </summary>
		private bool _dragSelection = false;
		/// <summary>
		/// Start and end are grid cells (row 0..5, col 0..6) ordered so that start comes first in
		/// row-major order; the anchor is the cell where the drag began.
		/// </summary>
		private int _startSelectionRow = 0;
		private int _startSelectionCol = 0;
		private int _endSelectionRow = 0;
		private int _endSelectionCol = 0;
		private int _selectionAnchorRow = 0;
		private int _selectionAnchorCol = 0;

		/// <summary>
		/// Bold and underlined copy of Font, built lazily by BoldFont and dropped when the font
		/// changes.
		/// </summary>
		private Font _boldFont = null;
		/// <summary>
		/// Always the first of a month, because the FirstVisibleDate setter normalizes it.
		/// </summary>
		private DateTime _firstVisibleTime;
		private DayOfWeek _selectedDay;

		private VScrollBar _vScrollBar;
		private BorderStyle _borderStyle = BorderStyle.Fixed3D;

		private static readonly object EventSelectionChanged = new object();

		public CalendarViewer()
		{
			// Starts with a calendar so drawing has one; the setter also hooks its Changed event.
			this.Calendar = new WorkCalendar("", null);

			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			_vScrollBar = new InternalVScrollBar();
			_vScrollBar.Cursor = Cursors.Default;
			_vScrollBar.LargeChange = 0;
			// 36500 days covers about a century past _minScrollValue; UpdateVerticalScroll raises
			// it when a later month needs more.
			_vScrollBar.Maximum = 36500;
			_selectionType = SelectionType.None;
			_vScrollBar.Scroll += new ScrollEventHandler(HandleVerticalScrollBarScroll);
			// Must come after the scrollbar is created, since the setter writes its Value; the
			// field starts at DateTime.MinValue, so this assignment always counts as a change.
			FirstVisibleDate = DateTime.Now;
			Controls.Add(_vScrollBar);
		}

		public WorkCalendar Calendar
		{
			get
			{
				return calendar;
			}
			set
			{
				if (value == null)
					throw new ArgumentException("calendar cannot be null");

				// Assigning the same instance does nothing; a new one moves the Changed
				// subscription and clears the selection, whose cells referred to the old
				// calendar's display.
				if (!object.ReferenceEquals(calendar, value))
				{
					if (calendar != null)
						calendar.Changed -= new EventHandler(OnCalendarChanged);
					calendar = value;
					if (calendar != null)
						calendar.Changed += new EventHandler(OnCalendarChanged);

					_selectionType = SelectionType.None;
					Invalidate();
					OnSelectionChanged(EventArgs.Empty);
				}
			}
		}

		void OnCalendarChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void FireEvent(object key, EventArgs e)
		{
			// Null when no handler was added for the key.
			EventHandler eh = (EventHandler)Events[key];
			if (eh != null)
			{
				eh(this, e);
			}
		}

		#region Border

		/// <summary>
		/// Maps BorderStyle to window styles: Fixed3D adds the sunken client edge, FixedSingle a
		/// thin border, None neither; the BorderStyle setter calls UpdateStyles so a change takes
		/// effect.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				switch (_borderStyle)
				{
					case BorderStyle.Fixed3D:
						cp.ExStyle |= 0x00000200 /*WS_EX_CLIENTEDGE*/;
						break;
					case BorderStyle.FixedSingle:
						cp.Style |= 0x00800000 /*WS_BORDER*/;
						break;
					default:
						break;
				}
				return cp;
			}
		}

		/// <summary>
		/// Gets or sets the border style of the control.
		/// </summary>
		/// <returns>
		/// One of the System.Windows.Forms.BorderStyle values. The default is System.Windows.Forms.BorderStyle.Fixed3D.
		/// </returns>
		/// <exception cref="T:System.ComponentModel.InvalidEnumArgumentException">
		/// The assigned value is not one of the System.Windows.Forms.BorderStyle values.
		/// </exception>
		[DefaultValue(System.Windows.Forms.BorderStyle.Fixed3D)]
		[Localizable(true)]
		[Category("Appearance")]
		[Description("The border style of the control.")]
		public System.Windows.Forms.BorderStyle BorderStyle
		{
			get
			{
				return this._borderStyle;
			}
			set
			{
				if (_borderStyle != value)
				{
					_borderStyle = value;
					UpdateStyles();
					// The border changes the client size, so the scrollbar is placed again.
					LayoutScrollBars();
					Invalidate();
					OnBorderStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the BorderStyle property is changed on the control.
		/// </summary>
		[Category("Property Changed"), Description("Occurs when the BorderStyle property is changed on the control.")]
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
		/// Raises the BorderStyleChanged event.
		/// </summary>
		/// <param name="e">
		/// An EventArgs that contains the event data.
		/// </param>
		protected virtual void OnBorderStyleChanged(System.EventArgs e)
		{
			this.FireEvent(EventBorderStyleChanged, e);
		}

		#endregion
		
		#region RightToLeft

		public override RightToLeft RightToLeft
		{
			set
			{
				base.RightToLeft = value;
				// The scrollbar sits on the left edge in right-to-left layout.
				LayoutScrollBars();
			}
		}

		private bool IsRightToLeft()
		{
			return (RightToLeft == RightToLeft.Yes);
        }

        #endregion

		#region Scroll

		/// <summary>
		/// Maps FirstVisibleDate to a day count since _minScrollValue. Example: minimum 1974-01-01
		/// and March 2024 shown gives about 18300, which becomes the scrollbar value.
		/// </summary>
		void UpdateVerticalScroll()
		{
			if (_minScrollValue > FirstVisibleDate)
			{
				_minScrollValue = FirstVisibleDate;
			}

			int delta = (FirstVisibleDate - _minScrollValue).Days;

			// Grows the range instead of letting the Value assignment go past Maximum.
			if (delta > _vScrollBar.Maximum)
			{
				_vScrollBar.Maximum = delta + 1;
			}

			_vScrollBar.Value = delta;
		}

		void HandleVerticalScrollBarScroll(object sender, ScrollEventArgs e)
		{
			// While dragging the thumb, its day offset becomes a date and the setter snaps it to
			// the first of that month.
			if (e.Type == ScrollEventType.ThumbTrack)
			{
				FirstVisibleDate = _minScrollValue.AddDays(e.NewValue);
			}
			else
			{
				DoVerticalScroll(e.Type);
			}
			// Puts the thumb on the value UpdateVerticalScroll set, so it rests on a month start.
			e.NewValue = _vScrollBar.Value;
		}

		/// <summary>
		/// Small and large steps both move one month; any other type, such as EndScroll or
		/// First/Last, changes nothing.
		/// </summary>
		void DoVerticalScroll(ScrollEventType type)
		{
			switch (type)
			{
				case ScrollEventType.SmallIncrement:
				case ScrollEventType.LargeIncrement:
					FirstVisibleDate = FirstVisibleDate.AddMonths(1);
					break;
				case ScrollEventType.SmallDecrement:
				case ScrollEventType.LargeDecrement:
					FirstVisibleDate = FirstVisibleDate.AddMonths(-1);
					break;
				case ScrollEventType.ThumbTrack:
					FirstVisibleDate = _minScrollValue.AddDays(_vScrollBar.Value);
					break;
				default:
					break;
			}
		}

		#endregion

		void LayoutScrollBars()
		{
			// Before the handle exists there is no final client size; OnCreateControl calls this
			// again.
			if (_vScrollBar == null || !IsHandleCreated)
			{
				return;
			}

            Size size = ClientSize;
			_vScrollBar.SuspendLayout();
			if (!IsRightToLeft())
			{
				_vScrollBar.Location = new Point(size.Width - SystemInformation.VerticalScrollBarWidth, 0);
			}
			else
			{
				_vScrollBar.Location = new Point(0, 0);
			}
			_vScrollBar.Height = Math.Max(0, size.Height);
			_vScrollBar.ResumeLayout();
		}

		/// <summary>
		/// Any resize or move re-places the scrollbar along the new client edge.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x, y, width, height, specified);
			LayoutScrollBars();
		}

		private int VScrollBarWidth
		{
			get
			{
				return SystemInformation.VerticalScrollBarWidth;
			}
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			_vScrollBar.Width = VScrollBarWidth;
			LayoutScrollBars();
		}

		#region Mouse

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// Wheel down (negative delta) goes to the next month, up to the previous one; the size
			// of the delta is ignored.
			if (e.Delta < 0)
			{
				FirstVisibleDate = FirstVisibleDate.AddMonths(1);
			}
			else
			{
				FirstVisibleDate = FirstVisibleDate.AddMonths(-1);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (_dragSelection)
			{
				EndSelection();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// If focus is refused, the click selects nothing.
			Focus();
			if (!Focused)
				return;
			if (e.Button == MouseButtons.Left)
			{
				Rectangle r = GetHeaderRegion();
				if (r.Contains(e.X, e.Y))
				{
					// Column index counted from the culture's first day, wrapped with % 7.
					// Example: first day Monday (1), width 20, click 45 px in: 45/20 = 2, (1 + 2)
					// % 7 = 3, Wednesday.
					int width = r.Width / 7;
					DayOfWeek f = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
					DayOfWeek d = (DayOfWeek)(((int)f + (e.X - r.X) / width) % 7);
					SelectDayOfWeek(d);
				}

				r = GetCalendarRegion();
				if (r.Contains(e.X, e.Y))
				{
					// The region width is a multiple of 7 and its height a multiple of 6, so col
					// stays in 0..6 and row in 0..5.
					int w = r.Width / 7;
					int h = r.Height / 6;
					int col = (e.X - r.X) / w;
					int row = (e.Y - r.Y) / h;
					DateTime st = GetDate(row, col);
					// Leading and trailing days of neighbouring months cannot start a selection.
					if (st.Month == FirstVisibleDate.Month)
					{
						StartSelection(row, col);
					}
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// The selection only extends while the pointer is over an in-month cell; elsewhere the
			// last extent stays.
			if (_dragSelection)
			{
				Rectangle r = GetCalendarRegion();
				if (r.Contains(e.X, e.Y))
				{
					int w = r.Width / 7;
					int h = r.Height / 6;
					int col = (e.X - r.X) / w;
					int row = (e.Y - r.Y) / h;
					DateTime st = GetDate(row, col);
					int month = st.Month;
					if (month == FirstVisibleDate.Month)
					{
						ExtendSelection(row, col);
					}
				}
			}
		}

		#endregion

		#region Focus

		protected override void OnLostFocus(EventArgs e)
		{
			// The anchor cell's frame is drawn only while focused, so focus changes need a
			// repaint.
			Invalidate();
			base.OnLostFocus(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			Invalidate();
			base.OnGotFocus(e);
		}

		#endregion

		#region Paint

		protected override void OnPaint(PaintEventArgs e)
		{
			PaintMonth(e.Graphics);
			PaintDays(e.Graphics);
		}

		private void DrawHead(Graphics g, DayOfWeek dow, Rectangle r)
		{
			Font font = Font;
			// First letter of the abbreviated name, uppercased; the array starts at Sunday,
			// matching the DayOfWeek values. Days not working by default get the bold underlined
			// font.
			string s = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames[(int)dow].Substring(0, 1).ToUpper();
			if (calendar != null && !calendar.IsDefaultWorkingDay(dow))
			{
				font = BoldFont;
			}
			TextRenderer.DrawText(g, s, font, r, SystemColors.ControlText, TextFormatFlags.HorizontalCenter);
		}

		/// <summary>
		/// Days outside the shown month are blank unless a weekday selection matches them. Selected
		/// in-month days get a highlight fill, except the focused anchor, drawn like an unselected
		/// day with a double highlight frame. Unselected days get window colour for working days
		/// with standard times, a hatch for other working days and dark fill for non-working days;
		/// days where IsModifiedPeriod is false get the bold font.
		/// </summary>
		private void DrawCell(Graphics g, DateTime time, Rectangle r)
		{
			if (calendar == null)
				return;
			time = time.Date;
			bool sel = IsSelected(time);
			if (time.Month != FirstVisibleDate.Month)
			{
				if (this.SelectionType == SelectionType.DayOfWeek && time.DayOfWeek == SelectedDayOfWeek)
				{
					g.FillRectangle(SystemBrushes.Highlight, r);
				}
				else
				{
					g.FillRectangle(SystemBrushes.Window, r);
				}
			}
			else if (sel)
			{
				bool isFocusedAnchor = IsSelectionAnchor(time) && this.Focused;
				if (isFocusedAnchor)
				{
					if (calendar.IsWorkingDay(time))
					{
						if (calendar.HasStandardWorkingTimes(time))
						{
							g.FillRectangle(SystemBrushes.Window, r);
						}
						else
						{
							Brush brush = new HatchBrush(HatchStyle.DarkDownwardDiagonal, SystemColors.ControlDark, SystemColors.Window);
							g.FillRectangle(brush, r);
							brush.Dispose();
						}
					}
					else
					{
						g.FillRectangle(SystemBrushes.ControlDark, r);
					}
					// DrawRectangle covers width+1 by height+1 pixels, so the frame is shrunk to
					// stay inside the cell; the inset second pass makes it two pixels thick.
					Rectangle rect = r;
					rect.Width = rect.Width - 1;
					rect.Height = rect.Height - 1;
					g.DrawRectangle(SystemPens.Highlight, rect);
					rect.Inflate(-1, -1);
					g.DrawRectangle(SystemPens.Highlight, rect);
					Font font = Font;
					if (!calendar.IsModifiedPeriod(time))
					{
						font = BoldFont;
					}
					TextRenderer.DrawText(g, time.Day.ToString(), font, r, SystemColors.WindowText, TextFormatFlags.HorizontalCenter);
				}
				else
				{
					g.FillRectangle(SystemBrushes.Highlight, r);
					TextRenderer.DrawText(g, time.Day.ToString(), Font, r, SystemColors.HighlightText, TextFormatFlags.HorizontalCenter);
				}
			}
			else
			{
				if (calendar.IsWorkingDay(time))
				{
					if (calendar.HasStandardWorkingTimes(time))
					{
						g.FillRectangle(SystemBrushes.Window, r);
					}
					else
					{
						Brush brush = new HatchBrush(HatchStyle.DarkDownwardDiagonal, SystemColors.ControlDark, SystemColors.Window);
						g.FillRectangle(brush, r);
						brush.Dispose();
					}
				}
				else
				{
					g.FillRectangle(SystemBrushes.ControlDark, r);
				}
				Font font = Font;
				if (!calendar.IsModifiedPeriod(time))
				{
					font = BoldFont;
				}
				TextRenderer.DrawText(g, time.Day.ToString(), font, r, SystemColors.WindowText, TextFormatFlags.HorizontalCenter);
			}
		}

		private void PaintMonth(Graphics g)
		{
			string s = FirstVisibleDate.ToString("MMMM yyyy");
			// Free width after the title, halved below to centre it; clamped at 0 so a title wider
			// than the control starts at the left.
			int xpos = Math.Max(0, this.ClientRectangle.Width - TextRenderer.MeasureText(s, Font).Width);
			TextRenderer.DrawText(g, s, Font, new Point(xpos / 2, 0), SystemColors.ControlText);
		}

		/// <summary>
		/// Subtracts the border pixels and the scrollbar width (moving right past it in
		/// right-to-left layout) and the title line, then trims so columns and rows divide evenly.
		/// Example: 300 wide becomes 294, 42 per column; 200 high with a 16 px header: (200 - 16) %
		/// 6 = 4, so 196, leaving 180 for 30 px rows.
		/// </summary>
		private Rectangle GetDrawingRegion()
		{
			Rectangle r = ClientRectangle;
			r.Width -= 1/*border*/ + 1 + VScrollBarWidth;
			r.X += 1 + (IsRightToLeft() ? VScrollBarWidth : 0);
			r.Height -= 1/*border*/;
			r.Height -= FontHeight;
			r.Y += FontHeight;
			int headerHeight = this.HeaderHeight;
			r.Width = r.Width - r.Width % 7;
			r.Height = r.Height - (r.Height - headerHeight) % 6;
			return r;
		}

		private int HeaderHeight
		{
			get
			{
				// Three pixels of padding under the day initials.
				return FontHeight + 3;
			}
		}

		private Rectangle GetCalendarRegion()
		{
			Rectangle r = GetDrawingRegion();
			int headerHeight = this.HeaderHeight;
			r.Height -= headerHeight;
			r.Y += headerHeight;
			return r;
		}

		private Rectangle GetHeaderRegion()
		{
			Rectangle r = GetDrawingRegion();
			int headerHeight = this.HeaderHeight;
			r.Height = headerHeight;
			return r;
		}

		/// <summary>
		/// Here ypos carries x coordinates and xpos y coordinates. It draws the outer frame and
		/// header separator, seven day heads, 42 date cells, then six vertical lines through header
		/// and grid and five horizontal lines in the grid; cells are inset one pixel to keep off
		/// the lines.
		/// </summary>
		private void PaintDays(Graphics g)
		{
			Rectangle calRegion = this.GetDrawingRegion();
			Rectangle dateRegion = this.GetCalendarRegion();
			int headerHeight = this.HeaderHeight;
			g.DrawRectangle(SystemPens.ControlText, calRegion);
			g.DrawLine(SystemPens.ControlText, calRegion.X, calRegion.Y + headerHeight, calRegion.Right, calRegion.Y + headerHeight);
			int width = dateRegion.Width / 7;
			int height = dateRegion.Height / 6;
			int ypos = dateRegion.X;
			DayOfWeek dow = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
			for (int weekday = 0; weekday < 7; weekday++)
			{
				DrawHead(g, dow, new Rectangle(ypos + 1, calRegion.Y + 1, width - 1, headerHeight - 1));
				dow = (DayOfWeek)(((int)dow + 1) % 7);
				ypos += width;
			}

			int xpos = dateRegion.Y;
			// The grid starts on the week start on or before the 1st, so at most 6 lead days plus
			// 31 fit in 42 cells.
			DateTime day = ToFirstDayOfWeek(this.FirstVisibleDate);
			for (int row = 0; row < 6; row++)
			{
				ypos = dateRegion.X;
				for (int col = 0; col < 7; col++)
				{
					DrawCell(g, day, new Rectangle(ypos + 1, xpos + 1, width - 1, height - 1));
					day = day.AddDays(1);
					ypos += width;
				}
				xpos += height;
			}

			ypos = dateRegion.X + width;
			for (int vline = 0; vline < 6; vline++)
			{
				g.DrawLine(SystemPens.ControlText, ypos, calRegion.Y, ypos, calRegion.Bottom);
				ypos += width;
			}

			xpos = dateRegion.Y + height;
			for (int hline = 0; hline < 5; hline++)
			{
				g.DrawLine(SystemPens.ControlText, dateRegion.X, xpos, dateRegion.Right, xpos);
				xpos += height;
			}
		}

		#endregion

		/// <summary>
		/// Changed only through mouse selection, the Calendar setter and NarrowSelection.
		/// </summary>
		public SelectionType SelectionType
		{
			get
			{
				return _selectionType;
			}
		}

		public DayOfWeek SelectedDayOfWeek
		{
			get
			{
				return _selectedDay;
			}
		}

		#region Events

		[Category("Property Changed")]
		public event EventHandler SelectionChanged
		{
			add
			{
				Events.AddHandler(EventSelectionChanged, value);
			}
			remove
			{
				Events.RemoveHandler(EventSelectionChanged, value);
			}
		}

		protected virtual void OnSelectionChanged(EventArgs e)
		{
			this.FireEvent(EventSelectionChanged, e);
		}

		#endregion

		#region Selection

		private void SelectDayOfWeek(DayOfWeek day)
		{
			_selectedDay = day;
			_selectionType = SelectionType.DayOfWeek;
			Invalidate();
			// A weekday pick is reported at once; a period selection is reported on mouse-up by
			// EndSelection.
			OnSelectionChanged(EventArgs.Empty);
		}

		private void EndSelection()
		{
			_dragSelection = false;
			OnSelectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Collapses the selection to the pressed cell; no SelectionChanged until mouse-up.
		/// </summary>
		private void StartSelection(int row, int col)
		{
			_dragSelection = true;
			_selectionType = SelectionType.Period;
			_selectionAnchorRow = _startSelectionRow = _endSelectionRow = row; 
			_selectionAnchorCol = _startSelectionCol = _endSelectionCol = col;
			Invalidate();
		}

		/// <summary>
		/// Orders the range around the anchor in row-major order. Example: anchor (2,3), pointer
		/// (1,5) is earlier, so start (1,5), end (2,3); pointer (2,3) itself counts as later.
		/// </summary>
		private void ExtendSelection(int row, int col)
		{
			_selectionType = SelectionType.Period;
			bool bigger = false;
			if (row == _selectionAnchorRow)
			{
				bigger = col >= _selectionAnchorCol;
			}
			else if(row > _selectionAnchorRow)
			{
				bigger = true;
			}
			else
			{
				bigger = false;
			}
			if (bigger)
			{
				_startSelectionCol = _selectionAnchorCol; 
				_startSelectionRow = _selectionAnchorRow;
				_endSelectionCol = col;
				_endSelectionRow = row;
			}
			else
			{
				_startSelectionCol = col;
				_startSelectionRow = row;
				_endSelectionCol = _selectionAnchorCol;
				_endSelectionRow = _selectionAnchorRow;
			}
			Invalidate();
		}

		public DateTime GetSelectionAnchor()
		{
			// Only valid for a period selection; throws InvalidOperationException otherwise.
			if (SelectionType != SelectionType.Period)
			{
				throw new InvalidOperationException("no period selected");
			}
			return GetDate(_selectionAnchorRow, _selectionAnchorCol);
		}

		public void GetSelectedPeriod(out DateTime from, out DateTime to)
		{
			if (SelectionType != SelectionType.Period)
			{
				throw new InvalidOperationException("no period selected");
			}
			// Cells become dates relative to the month shown now.
			from = GetDate(_startSelectionRow, _startSelectionCol);
			to = GetDate(_endSelectionRow, _endSelectionCol);
		}

		public bool IsSelectionAnchor(DateTime time)
		{
			if (SelectionType != SelectionType.Period)
			{
				return false;
			}
			// Whole days from the grid start give the cell; earlier dates give negative values
			// that never match.
			DateTime st = ToFirstDayOfWeek(FirstVisibleDate);
			TimeSpan d = time - st;
			int row = d.Days / 7;
			int col = d.Days % 7;
			return row == _selectionAnchorRow && col == _selectionAnchorCol;
		}

		public bool IsSelected(DateTime time)
		{
			bool result;
			if (this.SelectionType == SelectionType.DayOfWeek)
			{
				result = (time.Date.DayOfWeek == this.SelectedDayOfWeek);
			}
			else if (this.SelectionType == SelectionType.Period)
			{
				// Period test in row-major order: a single row needs col between start and end;
				// otherwise the first row from start col, middle rows whole, the last row up to
				// end col. Example: start (1,4), end (3,2): (1,6) and (2,0) are in, (3,3) is out.
				DateTime st = ToFirstDayOfWeek(FirstVisibleDate);
				TimeSpan d = time - st;
				int row = d.Days / 7;
				int col = d.Days % 7;
				if (_startSelectionRow == _endSelectionRow)
				{
					result = row == _startSelectionRow && col >= _startSelectionCol && col <= _endSelectionCol;
				}
				else if ((row == _startSelectionRow && col >= _startSelectionCol) ||
						 (row > _startSelectionRow && row < _endSelectionRow) ||
						 (row == _endSelectionRow && col <= _endSelectionCol))
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		#endregion

		protected override void OnParentFontChanged(EventArgs e)
		{
			base.OnParentFontChanged(e);
			// Makes BoldFont rebuild from the inherited font on next use.
			_boldFont = null;
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			_boldFont = null;
		}

		private Font BoldFont
		{
			get
			{
				if (_boldFont == null)
				{
					_boldFont = new Font(Font, FontStyle.Bold | FontStyle.Underline);
				}
				return _boldFont;
			}
		}

		private DateTime ToFirstDayOfWeek(DateTime d)
		{
			// Steps back to the culture's first day of week. Example: first day Monday (1), date
			// Sunday (0): w = -1 becomes 6, so six days back. The time of day is dropped.
			DayOfWeek dow = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
			if (d.DayOfWeek != dow)
			{
				int w = -(int)dow + (int)d.DayOfWeek;
				if (w < 0)
				{
					w = 7 + w;
				}
				d = d.AddDays(-w);
			}
			return d.Date;
		}

		private DateTime GetDate(int row, int col)
		{
			DateTime st = ToFirstDayOfWeek(this.FirstVisibleDate);
			// Row-major offset from the grid start, e.g. (2,3) is 17 days in.
			int d = row * 7 + col;
			return st.AddDays(d);
		}

		#region Properties

		/// <summary>
		/// Gets or sets the first visible date.
		/// </summary>
		/// <value>
		/// The first visible date.
		/// </value>
		[Localizable(true), Category("Appearance"), Description("The first visible date.")]
		public DateTime FirstVisibleDate
		{
			get
			{
				return _firstVisibleTime;
			}
			set
			{
				// Only a month change syncs the scrollbar, narrows the selection and repaints.
				DateTime st = FirstVisibleDate;
				_firstVisibleTime = new DateTime(value.Year, value.Month, 1);
				if (FirstVisibleDate != st)
				{
					UpdateVerticalScroll();
					NarrowSelection();
					Invalidate();
				}
			}
		}

		#endregion

		/// <summary>
		/// Runs after FirstVisibleDate changed, so GetDate reads the old cells in the new month's
		/// grid. A range wholly outside the month becomes None; otherwise its ends are clamped to
		/// the month's first and last day and the anchor follows whichever end it was on.
		/// SelectionChanged is raised at the end every time, so clearing raises it twice.
		/// </summary>
		private void NarrowSelection()
		{
			if (this.SelectionType != SelectionType.Period)
			{
				return;
			}
			DateTime st = GetDate(_startSelectionRow, _startSelectionCol);
			DateTime end = GetDate(_endSelectionRow, _endSelectionCol);
			DateTime anchor = GetDate(_selectionAnchorRow, _selectionAnchorCol);
			bool anchorMin = (anchor == st);
			if (st >= FirstVisibleDate.AddMonths(1) ||
				end < FirstVisibleDate)
			{
				_selectionType = SelectionType.None;
				OnSelectionChanged(EventArgs.Empty);
			}
			bool wasModified = false;
			if (st < FirstVisibleDate)
			{
				_startSelectionRow = 0;
				// Column of the 1st in row 0, i.e. the count of lead days from the previous month.
				_startSelectionCol = (this.FirstVisibleDate - ToFirstDayOfWeek(this.FirstVisibleDate)).Days;
				wasModified = true;
			}
			if (end >= FirstVisibleDate.AddMonths(1))
			{
				// Cell offset of the last day of the month. Example: 2 lead days and a 30-day
				// month: 32 - 1 = 31, row 4, col 3.
				int d = (this.FirstVisibleDate.AddMonths(1) - ToFirstDayOfWeek(this.FirstVisibleDate)).Days - 1;
				_endSelectionRow = d / 7;
				_endSelectionCol = d % 7;
				wasModified = true;
			}
			if (wasModified)
			{
				if (anchorMin)
				{
					_selectionAnchorRow = _startSelectionRow;
					_selectionAnchorCol = _startSelectionCol;
				}
				else
				{
					_selectionAnchorRow = _endSelectionRow;
					_selectionAnchorCol = _endSelectionCol;
				}
			}
			OnSelectionChanged(EventArgs.Empty);
		}

	}
}
