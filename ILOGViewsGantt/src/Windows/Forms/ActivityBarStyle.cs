using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Internal.Expressions;

namespace ILOG.Views.Gantt.Windows.Forms
{
	/// <summary>
	/// Describes how an activity, or a reservation, is drawn on a line of a gantt sheet: a bar
	/// from the time of <see cref="FromProperty"/> to the time of <see cref="ToProperty"/>, a
	/// symbol at each end, and texts above, below, inside, left and right of the bar.
	/// </summary>
	/// <remarks>
	/// A style applies to the objects for which its <see cref="StyleFor"/> expression is true. The
	/// lines of a style are, from the top: <see cref="TopLinesCount"/> text lines, the bar line
	/// (of the sheet's ActivityBarHeight), and <see cref="BottomLinesCount"/> text lines.
	/// </remarks>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ActivityBarStyle : ICloneable
	{
		/// <summary>Which properties an interactive edit of a bar sets.</summary>
		public enum EditAction
		{
			/// <summary>The bar cannot be edited.</summary>
			None,
			/// <summary>The start is moved: <see cref="FromProperty"/> is set.</summary>
			FromProperty,
			/// <summary>The end is moved: <see cref="ToProperty"/> is set.</summary>
			ToProperty,
			/// <summary>The bar is moved: both properties are set.</summary>
			FromAndToProperties,
			/// <summary>The start is moved by its edit handle.</summary>
			FromEditHandle,
			/// <summary>The activity of a reservation is moved.</summary>
			MoveActivity,
			/// <summary>The whole activity is moved.</summary>
			WholeActivity,
			/// <summary>Other name of <see cref="FromAndToProperties"/>.</summary>
			StartMove = FromAndToProperties,
			/// <summary>Other name of <see cref="ToProperty"/>.</summary>
			StartEditDuration = ToProperty,
		}

		/// <summary>The part of a style a point is on.</summary>
		public enum HitTestType
		{
			None,
			/// <summary>The middle of the bar.</summary>
			Bar,
			/// <summary>The start edge of the bar.</summary>
			BarStart,
			/// <summary>The end edge of the bar.</summary>
			BarEnd,
			StartSymbol,
			EndSymbol,
			/// <summary>One of the texts.</summary>
			Text,
		}

		/// <summary>The result of a hit test: the part hit and its style.</summary>
		public struct HitTestInfo
		{
			internal HitTestType type;
			internal ActivityBarStyle style;

			public HitTestInfo(HitTestType type)
				: this(type, null)
			{
			}

			public HitTestInfo(HitTestType type, ActivityBarStyle style)
			{
				this.type = type;
				this.style = style;
			}

			public HitTestType Type
			{
				get { return type; }
			}

			public ActivityBarStyle Style
			{
				get { return style; }
			}

			/// <summary>Sets the result back to nothing hit.</summary>
			public void Reset()
			{
				type = HitTestType.None;
				style = null;
			}
		}

		/// <summary>
		/// What a style needs to paint one object on a row of a sheet. The collection of styles sets
		/// the vertical position and the bar bounds of each style before painting it.
		/// </summary>
		public class ActivityBarStylePaintContext
		{
			internal GanttSheet sheet;
			internal int rowIndex;
			internal object obj;
			internal Font font;
			internal Brush fore;
			internal Brush back;
			internal int verticalPos;
			internal RectangleF barBounds;
			/// <summary>Boxed RectangleF of the text above that must not be overlapped, or null.</summary>
			internal object topTextClip;
			/// <summary>Boxed RectangleF of the text below that must not be overlapped, or null.</summary>
			internal object bottomTextClip;
			internal bool paintTopText = true;

			public ActivityBarStylePaintContext(GanttSheet sheet, int rowIndex, object obj, Font font, Brush fore, Brush back, int verticalPos)
			{
				this.sheet = sheet;
				this.rowIndex = rowIndex;
				this.obj = obj;
				this.font = font;
				this.fore = fore;
				this.back = back;
				this.verticalPos = verticalPos;
			}

			/// <summary>The painted activity or reservation.</summary>
			public object Object
			{
				get { return obj; }
			}

			/// <summary>The painted activity, or the activity of the painted reservation.</summary>
			public IActivity Activity
			{
				get { return obj is IReservation ? ((IReservation)obj).Activity : obj as IActivity; }
			}

			/// <summary>The painted reservation, or null.</summary>
			public IReservation Reservation
			{
				get { return obj as IReservation; }
			}

			public GanttSheet Sheet
			{
				get { return sheet; }
			}

			public int RowIndex
			{
				get { return rowIndex; }
			}

			public Font Font
			{
				get { return font; }
			}

			/// <summary>The bounds of the bar being painted.</summary>
			public RectangleF BarBounds
			{
				get { return barBounds; }
			}
		}

		/// <summary>Pixels on each side of a bar edge where the edge is hit.</summary>
		private const int EdgeTolerance = 3;

		private string _name;
		private string _styleFor;
		private Expression _styleForExpression = new Expression();
		private string _fromProperty = "StartTime";
		private string _toProperty = "EndTime";
		private bool _interactive = true;
		private bool _canEditFromProperty = true;
		private bool _canEditToProperty = true;
		private bool _allowConstraintLinkConnection = true;
		private bool _showToolTip = true;
		private bool _showEditingToolTip = true;
		private string _editToolTip;
		private Expression _editToolTipExpression = new Expression();
		private bool _ownerDraw;
		private Color _textColor = Color.Black;
		private Color _selectionTextColor = Color.White;
		private Cursor _fromPropertyCursor;
		private Cursor _toPropertyCursor;
		private ActivityBar _bar;
		private ActivityBarSymbol _startSymbol;
		private ActivityBarSymbol _endSymbol;
		private ActivityBarText _topText;
		private ActivityBarText _bottomText;
		private ActivityBarText _leftText;
		private ActivityBarText _rightText;
		private ActivityBarText _insideText;
		private GanttEvaluationContext _context;
		private Type _descriptorsType;
		private PropertyDescriptor _fromDescriptor;
		private PropertyDescriptor _toDescriptor;

		/// <summary>Occurs when a property of the style, its bar, symbols or texts changes.</summary>
		public event EventHandler StyleChanged;

		/// <summary>Occurs when an owner drawn style is painted.</summary>
		public event DrawBarStyleEventHandler DrawBarStyle;

		/// <summary>Occurs when an owner drawn style is hit tested.</summary>
		public event HitTestBarStyleEventHandler HitTestBarStyle;

		public ActivityBarStyle()
		{
			_bar = new ActivityBar(this);
			_startSymbol = new ActivityBarSymbol(this);
			_endSymbol = new ActivityBarSymbol(this);
			_topText = new ActivityBarText(this);
			_bottomText = new ActivityBarText(this);
			_leftText = new ActivityBarText(this);
			_rightText = new ActivityBarText(this);
			_insideText = new ActivityBarText(this);
		}

		#region Properties

		[Category("Misc"), DefaultValue(null), Description("The name of the style.")]
		public string Name
		{
			get { return _name; }
			set
			{
				if (value != _name)
				{
					_name = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The expression that tells which objects the style applies to, such as "Milestone" or
		/// "IsSummary". A null or empty expression applies to all objects.
		/// </summary>
		[Category("Behavior"), DefaultValue(null), Description("The expression that tells which objects use the style.")]
		public string StyleFor
		{
			get { return _styleFor; }
			set
			{
				if (value != _styleFor)
				{
					// Parsed first, so a bad expression leaves the style unchanged.
					Expression expression = new Expression(value != null ? value : "");
					expression.Parse();
					_styleFor = value;
					_styleForExpression = expression;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>The property that gives the start of the bar.</summary>
		[Category("Behavior"), DefaultValue("StartTime"), Description("The property that gives the start of the bar.")]
		public string FromProperty
		{
			get { return _fromProperty; }
			set
			{
				if (value != _fromProperty)
				{
					_fromProperty = value;
					ResetPropertyDescriptors();
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The property that gives the end of the bar: a time, a duration from the start, or a
		/// fraction of the activity (such as WorkComplete).
		/// </summary>
		[Category("Behavior"), DefaultValue("EndTime"), Description("The property that gives the end of the bar.")]
		public string ToProperty
		{
			get { return _toProperty; }
			set
			{
				if (value != _toProperty)
				{
					_toProperty = value;
					ResetPropertyDescriptors();
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		[Category("Behavior"), DefaultValue(true), Description("Indicates whether the bars of the style can be edited and hit.")]
		public bool Interactive
		{
			get { return _interactive; }
			set { SetBool(ref _interactive, value); }
		}

		[Category("Behavior"), DefaultValue(true), Description("Indicates whether the start of the bars can be edited.")]
		public bool CanEditFromProperty
		{
			get { return _canEditFromProperty; }
			set { SetBool(ref _canEditFromProperty, value); }
		}

		[Category("Behavior"), DefaultValue(true), Description("Indicates whether the end of the bars can be edited.")]
		public bool CanEditToProperty
		{
			get { return _canEditToProperty; }
			set { SetBool(ref _canEditToProperty, value); }
		}

		[Category("Behavior"), DefaultValue(true), Description("Indicates whether constraint links are attached to the bars of the style.")]
		public bool AllowConstraintLinkConnection
		{
			get { return _allowConstraintLinkConnection; }
			set { SetBool(ref _allowConstraintLinkConnection, value); }
		}

		[Category("Behavior"), DefaultValue(true), Description("Indicates whether a tooltip is shown over the bars.")]
		public bool ShowToolTip
		{
			get { return _showToolTip; }
			set { SetBool(ref _showToolTip, value); }
		}

		[Category("Behavior"), DefaultValue(true), Description("Indicates whether a tooltip is shown while the bars are edited.")]
		public bool ShowEditingToolTip
		{
			get { return _showEditingToolTip; }
			set { SetBool(ref _showEditingToolTip, value); }
		}

		/// <summary>
		/// The expression of the tooltip shown over the bars. When null, the sheet shows its own
		/// tooltip.
		/// </summary>
		[Category("Behavior"), DefaultValue(null), Description("The expression of the tooltip of the bars.")]
		public string ToolTip
		{
			get { return _editToolTip; }
			set
			{
				if (value != _editToolTip)
				{
					Expression expression = new Expression(value != null ? value : "");
					expression.Parse();
					_editToolTip = value;
					_editToolTipExpression = expression;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>When true, the style is painted and hit tested by the DrawBarStyle and HitTestBarStyle handlers.</summary>
		[Category("Behavior"), DefaultValue(false), Description("Indicates whether the style is drawn by the application.")]
		public bool OwnerDraw
		{
			get { return _ownerDraw; }
			set { SetBool(ref _ownerDraw, value); }
		}

		[Category("Appearance"), Description("The color of the texts.")]
		public Color TextColor
		{
			get { return _textColor; }
			set
			{
				if (value != _textColor)
				{
					_textColor = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		[Category("Appearance"), Description("The color of the texts of selected rows.")]
		public Color SelectionTextColor
		{
			get { return _selectionTextColor; }
			set
			{
				if (value != _selectionTextColor)
				{
					_selectionTextColor = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>The cursor shown while the start is edited, or null for the sheet's cursor.</summary>
		[Category("Appearance"), DefaultValue(null)]
		public Cursor FromPropertyCursor
		{
			get { return _fromPropertyCursor; }
			set { _fromPropertyCursor = value; }
		}

		/// <summary>The cursor shown while the end is edited, or null for the sheet's cursor.</summary>
		[Category("Appearance"), DefaultValue(null)]
		public Cursor ToPropertyCursor
		{
			get { return _toPropertyCursor; }
			set { _toPropertyCursor = value; }
		}

		[Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ActivityBar Bar
		{
			get { return _bar; }
		}

		[Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ActivityBarSymbol StartSymbol
		{
			get { return _startSymbol; }
		}

		[Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ActivityBarSymbol EndSymbol
		{
			get { return _endSymbol; }
		}

		[Category("Text"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ActivityBarText TopText
		{
			get { return _topText; }
		}

		[Category("Text"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ActivityBarText BottomText
		{
			get { return _bottomText; }
		}

		[Category("Text"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ActivityBarText LeftText
		{
			get { return _leftText; }
		}

		[Category("Text"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ActivityBarText RightText
		{
			get { return _rightText; }
		}

		[Category("Text"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ActivityBarText InsideText
		{
			get { return _insideText; }
		}

		/// <summary>The text lines above the bar: one when there is a top text.</summary>
		[Browsable(false)]
		public int TopLinesCount
		{
			get { return _topText.Value != null ? 1 : 0; }
		}

		/// <summary>The text lines below the bar: one when there is a bottom text.</summary>
		[Browsable(false)]
		public int BottomLinesCount
		{
			get { return _bottomText.Value != null ? 1 : 0; }
		}

		private void SetBool(ref bool field, bool value)
		{
			if (field != value)
			{
				field = value;
				OnStyleChanged(EventArgs.Empty);
			}
		}

		/// <summary>Raises <see cref="StyleChanged"/>.</summary>
		protected internal virtual void OnStyleChanged(EventArgs e)
		{
			if (StyleChanged != null)
				StyleChanged(this, e);
		}

		#endregion

		#region Objects and their times

		private GanttEvaluationContext GetContext(object obj)
		{
			if (obj is IActivity)
			{
				if (!(_context is ActivityEvaluationContext))
					_context = new ActivityEvaluationContext((IActivity)obj);
				else
					_context.Object = obj;
			}
			else if (obj is IReservation)
			{
				if (!(_context is ReservationEvaluationContext))
					_context = new ReservationEvaluationContext((IReservation)obj);
				else
					_context.Object = obj;
			}
			else
			{
				throw new InvalidCastException("object is not an IActivity neither an IReservation reference");
			}
			return _context;
		}

		/// <summary>
		/// Whether the style applies to an activity or a reservation: its <see cref="StyleFor"/>
		/// expression is empty or true. An expression that cannot be evaluated does not apply.
		/// </summary>
		public virtual bool Accept(object obj)
		{
			if (_styleFor == null || _styleFor.Length == 0)
				return true;
			GanttEvaluationContext context = GetContext(obj);
			try
			{
				return _styleForExpression.EvalBoolean(context);
			}
			catch (FormatException)
			{
				return false;
			}
			catch (ArgumentException)
			{
				return false;
			}
			catch (InvalidCastException)
			{
				return false;
			}
			finally
			{
				context.Object = null;
			}
		}

		/// <summary>The evaluated tooltip expression, or null when the style has none.</summary>
		public virtual string GetToolTip(object obj)
		{
			if (_editToolTip == null)
				return null;
			GanttEvaluationContext context = GetContext(obj);
			try
			{
				return _editToolTipExpression.EvalString(context);
			}
			catch (FormatException)
			{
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
				context.Object = null;
			}
		}

		/// <summary>
		/// Forgets the properties found for the type of the last object, after the properties of
		/// the style or the custom properties of the model changed.
		/// </summary>
		public void ResetPropertyDescriptors()
		{
			_descriptorsType = null;
			_fromDescriptor = null;
			_toDescriptor = null;
		}

		/// <summary>The activity of a reservation, or the object itself.</summary>
		private static IActivity GetActivity(object obj)
		{
			IReservation reservation = obj as IReservation;
			return reservation != null ? reservation.Activity : obj as IActivity;
		}

		/// <summary>
		/// The object that holds a property: a reservation has the property itself or through its
		/// activity.
		/// </summary>
		private object GetOwner(object obj, PropertyDescriptor pd)
		{
			if (pd.ComponentType.IsInstanceOfType(obj) || obj is INamedIndexerProvider && !(obj is IReservation))
				return obj;
			return GetActivity(obj);
		}

		private PropertyDescriptor FindProperty(object obj, string name)
		{
			if (name == null)
				return null;
			PropertyDescriptor pd = TypeDescriptor.GetProperties(obj)[name];
			if (pd == null && obj is IReservation)
			{
				IActivity activity = ((IReservation)obj).Activity;
				if (activity != null)
					pd = TypeDescriptor.GetProperties(activity)[name];
			}
			return pd;
		}

		private void GetDescriptors(object obj)
		{
			if (_descriptorsType != obj.GetType())
			{
				_fromDescriptor = FindProperty(obj, _fromProperty);
				_toDescriptor = FindProperty(obj, _toProperty);
				_descriptorsType = obj.GetType();
			}
		}

		/// <summary>
		/// The interval of the bar of an object: from the time of <see cref="FromProperty"/> to the
		/// time of <see cref="ToProperty"/>. A duration is counted from the start, and a fraction is
		/// the part of the activity from its start.
		/// </summary>
		public virtual DateTimeInterval GetTimeInterval(object obj)
		{
			GetDescriptors(obj);
			IActivity activity = GetActivity(obj);
			DateTime from = _fromDescriptor != null && _fromDescriptor.PropertyType == typeof(DateTime)
				? (DateTime)_fromDescriptor.GetValue(GetOwner(obj, _fromDescriptor))
				: activity.StartTime;
			DateTime to;
			object value = _toDescriptor != null ? _toDescriptor.GetValue(GetOwner(obj, _toDescriptor)) : activity.EndTime;
			if (value is DateTime)
				to = (DateTime)value;
			else if (value is TimeSpan)
				to = from + (TimeSpan)value;
			else if (value is float || value is double)
				to = activity.StartTime.AddTicks((long)(activity.Duration.Ticks * Convert.ToDouble(value)));
			else
				to = activity.EndTime;
			if (to < from)
				to = from;
			return new DateTimeInterval(from, to);
		}

		/// <summary>Sets the start of the bar: the <see cref="FromProperty"/> of the object.</summary>
		public virtual void SetFromPropertyValue(object obj, DateTime time)
		{
			GetDescriptors(obj);
			if (_fromDescriptor != null && _fromDescriptor.PropertyType == typeof(DateTime) && !_fromDescriptor.IsReadOnly)
				_fromDescriptor.SetValue(GetOwner(obj, _fromDescriptor), time);
		}

		/// <summary>
		/// Sets the end of the bar: the <see cref="ToProperty"/> of the object, as a time, a
		/// duration from the start or a fraction of the activity.
		/// </summary>
		public virtual void SetToPropertyValue(object obj, DateTime time)
		{
			GetDescriptors(obj);
			if (_toDescriptor == null || _toDescriptor.IsReadOnly)
				return;
			object owner = GetOwner(obj, _toDescriptor);
			Type type = _toDescriptor.PropertyType;
			if (type == typeof(DateTime))
			{
				_toDescriptor.SetValue(owner, time);
			}
			else if (type == typeof(TimeSpan))
			{
				DateTime from = GetTimeInterval(obj).Start;
				_toDescriptor.SetValue(owner, time > from ? time - from : TimeSpan.Zero);
			}
			else if (type == typeof(float) || type == typeof(double))
			{
				IActivity activity = GetActivity(obj);
				double fraction = activity.Duration.Ticks == 0 ? 0
					: (double)(time - activity.StartTime).Ticks / activity.Duration.Ticks;
				fraction = Math.Max(0, Math.Min(1, fraction));
				_toDescriptor.SetValue(owner, type == typeof(float) ? (object)(float)fraction : fraction);
			}
		}

		/// <summary>Moves the bar: sets both properties, in an order that keeps the interval valid.</summary>
		public virtual void SetFromAndToPropertyValue(object obj, DateTimeInterval interval)
		{
			IActivity activity = GetActivity(obj);
			// A bar on the activity's own interval is moved at once, which keeps its duration.
			if (_fromProperty == "StartTime" && _toProperty == "EndTime" && !(obj is IReservation && FindPropertyOnReservation(obj)))
			{
				activity.TimeInterval = interval;
				return;
			}
			if (interval.Start > GetTimeInterval(obj).Start)
			{
				SetToPropertyValue(obj, interval.End);
				SetFromPropertyValue(obj, interval.Start);
			}
			else
			{
				SetFromPropertyValue(obj, interval.Start);
				SetToPropertyValue(obj, interval.End);
			}
		}

		private bool FindPropertyOnReservation(object obj)
		{
			return TypeDescriptor.GetProperties(obj)[_fromProperty] != null;
		}

		/// <summary>
		/// Keeps the end of a bar whose <see cref="ToProperty"/> is a fraction inside its activity.
		/// Returns false, and leaves the time to the sheet, for the other bars.
		/// </summary>
		public virtual bool SnapTime(object obj, EditAction action, ref DateTime time)
		{
			GetDescriptors(obj);
			if (action != EditAction.ToProperty || _toDescriptor == null)
				return false;
			Type type = _toDescriptor.PropertyType;
			if (type != typeof(float) && type != typeof(double))
				return false;
			IActivity activity = GetActivity(obj);
			if (time < activity.StartTime)
				time = activity.StartTime;
			else if (time > activity.EndTime)
				time = activity.EndTime;
			return true;
		}

		/// <summary>The edit that starts when a part of the bar is dragged.</summary>
		public virtual EditAction GetEditAction(object obj, HitTestType type)
		{
			if (!_interactive)
				return EditAction.None;
			switch (type)
			{
				case HitTestType.Bar:
				case HitTestType.Text:
					return (_canEditFromProperty && _canEditToProperty) ? EditAction.FromAndToProperties
						: _canEditToProperty ? EditAction.ToProperty
						: _canEditFromProperty ? EditAction.FromProperty : EditAction.None;
				case HitTestType.BarStart:
					return _canEditFromProperty ? EditAction.FromProperty : EditAction.None;
				case HitTestType.BarEnd:
				case HitTestType.EndSymbol:
					return _canEditToProperty ? EditAction.ToProperty : EditAction.None;
				case HitTestType.StartSymbol:
					// A symbol alone (a milestone) moves the whole bar.
					return (_canEditFromProperty && _canEditToProperty) ? EditAction.FromAndToProperties
						: _canEditFromProperty ? EditAction.FromProperty : EditAction.None;
				default:
					return EditAction.None;
			}
		}

		/// <summary>The cursor of an edit, or null for the sheet's cursor.</summary>
		public virtual Cursor GetCursor(object obj, EditAction action)
		{
			switch (action)
			{
				case EditAction.FromProperty:
					return _fromPropertyCursor;
				case EditAction.ToProperty:
					return _toPropertyCursor;
				default:
					return null;
			}
		}

		#endregion

		#region Geometry

		/// <summary>The top of the bar line of the style, from the top of its lines.</summary>
		private static float GetBarLineTop(GanttSheet sheet, int verticalPos, ActivityBarStyle style)
		{
			return verticalPos + style.TopLinesCount * sheet.GetFontHeight();
		}

		/// <summary>
		/// The bounds of the bar, inside the bar line, without the symbols. The width may be zero.
		/// </summary>
		public virtual RectangleF GetNormalBarBounds(Graphics g, object obj, GanttSheet sheet, int verticalPos, bool rightToLeft)
		{
			DateTimeInterval interval = GetTimeInterval(obj);
			float x1 = (float)sheet.GetLocation(interval.Start);
			float x2 = (float)sheet.GetLocation(interval.End);
			if (x2 < x1)
			{
				float t = x1;
				x1 = x2;
				x2 = t;
			}
			float h = sheet.ActivityBarHeight;
			float top = GetBarLineTop(sheet, verticalPos, this) + _bar.TopMargin * h;
			float height = Math.Max(0, h * (1 - _bar.TopMargin - _bar.BottomMargin));
			return new RectangleF(x1, top, x2 - x1, height);
		}

		private RectangleF GetSymbolBounds(GanttSheet sheet, DateTime time, int verticalPos)
		{
			float h = sheet.ActivityBarHeight;
			float x = (float)sheet.GetLocation(time);
			return new RectangleF(x - h / 2, GetBarLineTop(sheet, verticalPos, this), h, h);
		}

		private bool HasBar()
		{
			return _bar.TopMargin + _bar.BottomMargin < 1;
		}

		/// <summary>The bounds of the bar and of its symbols.</summary>
		public virtual RectangleF GetBarAndSymbolBounds(Graphics g, object obj, GanttSheet sheet, int yPos)
		{
			DateTimeInterval interval = GetTimeInterval(obj);
			RectangleF bounds = GetNormalBarBounds(g, obj, sheet, yPos, sheet.IsRightToLeft());
			if (_startSymbol.Visible)
				bounds = Union(bounds, GetSymbolBounds(sheet, interval.Start, yPos));
			if (_endSymbol.Visible)
				bounds = Union(bounds, GetSymbolBounds(sheet, interval.End, yPos));
			return bounds;
		}

		/// <summary>The bounds of the bar, its symbols and all its texts.</summary>
		public virtual RectangleF GetBounds(Graphics g, object obj, GanttSheet sheet, Font font, int yPos)
		{
			RectangleF bounds = GetBarAndSymbolBounds(g, obj, sheet, yPos);
			foreach (ActivityBarText text in new ActivityBarText[] { _topText, _bottomText, _leftText, _rightText, _insideText })
			{
				RectangleF r = GetBounds(g, obj, sheet, font, yPos, false, text);
				if (!r.IsEmpty)
					bounds = Union(bounds, r);
			}
			return bounds;
		}

		/// <summary>
		/// The bounds of one of the texts of the style, or an empty rectangle when it shows
		/// nothing; with includeBar, united with the bounds of the bar.
		/// </summary>
		public virtual RectangleF GetBounds(Graphics g, object obj, GanttSheet sheet, Font font, int yPos, bool includeBar, ActivityBarText text)
		{
			RectangleF bar = GetBarAndSymbolBounds(g, obj, sheet, yPos);
			RectangleF r = GetTextBounds(g, obj, sheet, font, yPos, text, bar);
			if (includeBar)
				return r.IsEmpty ? bar : Union(bar, r);
			return r;
		}

		private RectangleF GetTextBounds(Graphics g, object obj, GanttSheet sheet, Font font, int yPos, ActivityBarText text, RectangleF bar)
		{
			string s = text.GetText(obj);
			if (s == null || s.Length == 0)
				return RectangleF.Empty;
			SizeF size = g.MeasureString(s, font);
			float lineTop = GetBarLineTop(sheet, yPos, this);
			float lineHeight = sheet.ActivityBarHeight;
			float fontHeight = sheet.GetFontHeight();
			bool rtl = sheet.IsRightToLeft();
			if (text == _topText)
				return new RectangleF(AlignX(text, bar, size.Width), yPos, size.Width, fontHeight);
			if (text == _bottomText)
				return new RectangleF(AlignX(text, bar, size.Width), lineTop + lineHeight, size.Width, fontHeight);
			float y = lineTop + (lineHeight - size.Height) / 2;
			if (text == _insideText)
				return new RectangleF(AlignX(text, bar, size.Width), y, Math.Min(size.Width, bar.Width), size.Height);
			// Left and right texts are outside the bar, on its side of the line; they swap sides
			// in right-to-left layout.
			bool before = (text == _leftText) != rtl;
			float x = before ? bar.Left - size.Width - 2 : bar.Right + 2;
			return new RectangleF(x, y, size.Width, size.Height);
		}

		private static float AlignX(ActivityBarText text, RectangleF bar, float width)
		{
			switch (text.TextAlign)
			{
				case StringAlignment.Center:
					return bar.Left + (bar.Width - width) / 2;
				case StringAlignment.Far:
					return bar.Right - width;
				default:
					return bar.Left;
			}
		}

		private static RectangleF Union(RectangleF a, RectangleF b)
		{
			return RectangleF.Union(a, b);
		}

		#endregion

		#region Painting and hit testing

		/// <summary>Paints the bar, the symbols and the texts of an object.</summary>
		public virtual void Paint(Graphics g, ActivityBarStylePaintContext context)
		{
			GanttSheet sheet = context.sheet;
			object obj = context.obj;
			PaintBar(g, context);
			DateTimeInterval interval = GetTimeInterval(obj);
			if (_startSymbol.Visible)
				_startSymbol.Paint(g, GetSymbolBounds(sheet, interval.Start, context.verticalPos));
			if (_endSymbol.Visible)
				_endSymbol.Paint(g, GetSymbolBounds(sheet, interval.End, context.verticalPos));

			bool selected = sheet.RowController != null && context.rowIndex >= 0
				&& context.rowIndex < sheet.RowController.RowCount && sheet.RowController.IsSelected(context.rowIndex);
			RectangleF barAndSymbols = GetBarAndSymbolBounds(g, obj, sheet, context.verticalPos);
			foreach (ActivityBarText text in new ActivityBarText[] { _topText, _bottomText, _leftText, _rightText, _insideText })
			{
				if (text == _topText && !context.paintTopText)
					continue;
				RectangleF r = GetTextBounds(g, obj, sheet, context.font, context.verticalPos, text, barAndSymbols);
				if (r.IsEmpty)
					continue;
				// A text is not drawn over the text of the next bar above or below.
				if (text == _topText && context.topTextClip is RectangleF && ((RectangleF)context.topTextClip).IntersectsWith(r))
					continue;
				if (text == _bottomText && context.bottomTextClip is RectangleF && ((RectangleF)context.bottomTextClip).IntersectsWith(r))
					continue;
				using (SolidBrush brush = new SolidBrush(selected ? text.SelectionTextColor : text.TextColor))
				using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
				{
					format.Trimming = StringTrimming.EllipsisCharacter;
					if (sheet.IsRightToLeft())
						format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
					g.DrawString(text.GetText(obj), context.font, brush, r, format);
				}
			}
		}

		/// <summary>Paints the bar alone, in the bar bounds of the context.</summary>
		internal void PaintBar(Graphics g, ActivityBarStylePaintContext context)
		{
			RectangleF bar = context.barBounds;
			if (HasBar() && bar.Width > 0 && bar.Height > 0)
				_bar.Paint(g, bar);
		}

		/// <summary>Lets the DrawBarStyle handlers paint the object.</summary>
		public virtual void OwnerDrawPaint(Graphics g, ActivityBarStylePaintContext context)
		{
			if (DrawBarStyle != null)
				DrawBarStyle(this, new DrawBarStyleEventArgs(g, this, context));
		}

		/// <summary>The part of the style of an object under a point.</summary>
		public virtual HitTestInfo HitTest(Graphics g, object obj, GanttSheet sheet, int row, int yPos, Point point)
		{
			DateTimeInterval interval = GetTimeInterval(obj);
			if (_startSymbol.Visible && GetSymbolBounds(sheet, interval.Start, yPos).Contains(point))
				return new HitTestInfo(HitTestType.StartSymbol, this);
			if (_endSymbol.Visible && GetSymbolBounds(sheet, interval.End, yPos).Contains(point))
				return new HitTestInfo(HitTestType.EndSymbol, this);
			if (HasBar())
			{
				RectangleF bar = GetNormalBarBounds(g, obj, sheet, yPos, sheet.IsRightToLeft());
				RectangleF hit = RectangleF.Inflate(bar, EdgeTolerance, 0);
				if (hit.Contains(point))
				{
					bool rtl = sheet.IsRightToLeft();
					float startX = rtl ? bar.Right : bar.Left;
					float endX = rtl ? bar.Left : bar.Right;
					if (Math.Abs(point.X - endX) <= EdgeTolerance)
						return new HitTestInfo(HitTestType.BarEnd, this);
					if (Math.Abs(point.X - startX) <= EdgeTolerance)
						return new HitTestInfo(HitTestType.BarStart, this);
					return new HitTestInfo(HitTestType.Bar, this);
				}
			}
			RectangleF bounds = GetBarAndSymbolBounds(g, obj, sheet, yPos);
			foreach (ActivityBarText text in new ActivityBarText[] { _insideText, _leftText, _rightText, _topText, _bottomText })
			{
				if (GetTextBounds(g, obj, sheet, sheet.Font, yPos, text, bounds).Contains(point))
					return new HitTestInfo(HitTestType.Text, this);
			}
			return new HitTestInfo(HitTestType.None);
		}

		/// <summary>Lets the HitTestBarStyle handlers hit test the object.</summary>
		public virtual HitTestInfo OwnerDrawHitTest(Graphics g, object obj, GanttSheet sheet, int row, int yPos, Point point)
		{
			HitTestBarStyleEventArgs e = new HitTestBarStyleEventArgs(this, g, obj, sheet, row, yPos, point);
			if (HitTestBarStyle != null)
				HitTestBarStyle(this, e);
			return new HitTestInfo(e.HitTestType, e.HitTestType == HitTestType.None ? null : this);
		}

		#endregion

		/// <summary>A copy of the style with copies of its bar, symbols and texts, without handlers.</summary>
		public virtual object Clone()
		{
			ActivityBarStyle style = (ActivityBarStyle)MemberwiseClone();
			style.StyleChanged = null;
			style.DrawBarStyle = null;
			style.HitTestBarStyle = null;
			style._context = null;
			style.ResetPropertyDescriptors();
			style._bar = _bar.Clone(style);
			style._startSymbol = _startSymbol.Clone(style);
			style._endSymbol = _endSymbol.Clone(style);
			style._topText = CloneText(_topText, style);
			style._bottomText = CloneText(_bottomText, style);
			style._leftText = CloneText(_leftText, style);
			style._rightText = CloneText(_rightText, style);
			style._insideText = CloneText(_insideText, style);
			return style;
		}

		private static ActivityBarText CloneText(ActivityBarText text, ActivityBarStyle style)
		{
			ActivityBarText copy = (ActivityBarText)text.Clone();
			copy.Style = style;
			return copy;
		}

		public override string ToString()
		{
			return _name != null ? _name : base.ToString();
		}
	}

	/// <summary>
	/// The bar of an <see cref="ActivityBarStyle"/>: its colors, its fill and its margins in the
	/// bar line. The margins are fractions of the line: 0.25 and 0.25 give the middle half.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ActivityBar
	{
		private ActivityBarStyle _style;
		private Color _color = Color.RoyalBlue;
		private Color _secondColor = Color.Empty;
		private Color _borderColor = Color.Empty;
		private ActivityBarFillStyle _fillStyle = ActivityBarFillStyle.HorizontalGradient;
		private HatchStyle _hatchStyle = HatchStyle.BackwardDiagonal;
		private Color _hatchBackColor = Color.White;
		private float _topMargin;
		private float _bottomMargin;

		internal ActivityBar(ActivityBarStyle style)
		{
			_style = style;
		}

		internal ActivityBar Clone(ActivityBarStyle style)
		{
			ActivityBar bar = (ActivityBar)MemberwiseClone();
			bar._style = style;
			return bar;
		}

		private void Changed()
		{
			_style.OnStyleChanged(EventArgs.Empty);
		}

		/// <summary>The color of the bar, and the first color of a gradient or the hatch color.</summary>
		public Color Color
		{
			get { return _color; }
			set { if (value != _color) { _color = value; Changed(); } }
		}

		/// <summary>The second color of a gradient; empty for a plain bar.</summary>
		public Color SecondColor
		{
			get { return _secondColor; }
			set { if (value != _secondColor) { _secondColor = value; Changed(); } }
		}

		/// <summary>The color of the border; empty for no border.</summary>
		public Color BorderColor
		{
			get { return _borderColor; }
			set { if (value != _borderColor) { _borderColor = value; Changed(); } }
		}

		[DefaultValue(ActivityBarFillStyle.HorizontalGradient)]
		public ActivityBarFillStyle FillStyle
		{
			get { return _fillStyle; }
			set { if (value != _fillStyle) { _fillStyle = value; Changed(); } }
		}

		[DefaultValue(HatchStyle.BackwardDiagonal)]
		public HatchStyle HatchStyle
		{
			get { return _hatchStyle; }
			set { if (value != _hatchStyle) { _hatchStyle = value; Changed(); } }
		}

		/// <summary>The background color of a hatch.</summary>
		public Color HatchBackColor
		{
			get { return _hatchBackColor; }
			set { if (value != _hatchBackColor) { _hatchBackColor = value; Changed(); } }
		}

		/// <summary>The empty part above the bar, as a fraction of the bar line.</summary>
		[DefaultValue(0f)]
		public float TopMargin
		{
			get { return _topMargin; }
			set
			{
				if (value < 0 || value > 1)
					throw new ArgumentOutOfRangeException("value");
				if (value != _topMargin) { _topMargin = value; Changed(); }
			}
		}

		/// <summary>The empty part below the bar, as a fraction of the bar line.</summary>
		[DefaultValue(0f)]
		public float BottomMargin
		{
			get { return _bottomMargin; }
			set
			{
				if (value < 0 || value > 1)
					throw new ArgumentOutOfRangeException("value");
				if (value != _bottomMargin) { _bottomMargin = value; Changed(); }
			}
		}

		internal void Paint(Graphics g, RectangleF bounds)
		{
			Brush brush;
			if (_fillStyle == ActivityBarFillStyle.Hatch)
				brush = new HatchBrush(_hatchStyle, _color, _hatchBackColor);
			else if (_secondColor.IsEmpty || bounds.Width < 1 || bounds.Height < 1)
				brush = new SolidBrush(_color);
			else if (_fillStyle == ActivityBarFillStyle.HorizontalGradient)
				brush = new LinearGradientBrush(bounds, _color, _secondColor, LinearGradientMode.Horizontal);
			else if (_fillStyle == ActivityBarFillStyle.VerticalGradient)
				brush = new LinearGradientBrush(bounds, _color, _secondColor, LinearGradientMode.Vertical);
			else
			{
				// The relief goes from the second color at the edges to the color in the middle.
				LinearGradientBrush relief = new LinearGradientBrush(bounds, _secondColor, _color, LinearGradientMode.Vertical);
				relief.SetBlendTriangularShape(0.5f);
				brush = relief;
			}
			using (brush)
				g.FillRectangle(brush, bounds);
			if (!_borderColor.IsEmpty)
			{
				using (Pen pen = new Pen(_borderColor))
					g.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
			}
		}
	}

	/// <summary>
	/// A symbol drawn at one end of the bar of an <see cref="ActivityBarStyle"/>. It is drawn only
	/// when its <see cref="Color"/> is set.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ActivityBarSymbol
	{
		private ActivityBarStyle _style;
		private Color _color = Color.Empty;
		private Color _borderColor = Color.Empty;
		private BarSymbolShape _shape = BarSymbolShape.Diamond;

		internal ActivityBarSymbol(ActivityBarStyle style)
		{
			_style = style;
		}

		internal ActivityBarSymbol Clone(ActivityBarStyle style)
		{
			ActivityBarSymbol symbol = (ActivityBarSymbol)MemberwiseClone();
			symbol._style = style;
			return symbol;
		}

		/// <summary>The fill color; empty for no symbol.</summary>
		public Color Color
		{
			get { return _color; }
			set { if (value != _color) { _color = value; _style.OnStyleChanged(EventArgs.Empty); } }
		}

		/// <summary>The border color; empty for no border.</summary>
		public Color BorderColor
		{
			get { return _borderColor; }
			set { if (value != _borderColor) { _borderColor = value; _style.OnStyleChanged(EventArgs.Empty); } }
		}

		[DefaultValue(BarSymbolShape.Diamond)]
		public BarSymbolShape Shape
		{
			get { return _shape; }
			set { if (value != _shape) { _shape = value; _style.OnStyleChanged(EventArgs.Empty); } }
		}

		internal bool Visible
		{
			get { return !_color.IsEmpty; }
		}

		internal PointF[] GetPolygon(RectangleF r)
		{
			float cx = r.Left + r.Width / 2, cy = r.Top + r.Height / 2;
			if (_shape == BarSymbolShape.Diamond)
				return new PointF[] { new PointF(cx, r.Top), new PointF(r.Right, cy), new PointF(cx, r.Bottom), new PointF(r.Left, cy) };
			// A pentagon pointing down: the top half is a square, the bottom half a point.
			return new PointF[] {
				new PointF(r.Left + r.Width / 4, r.Top), new PointF(r.Right - r.Width / 4, r.Top),
				new PointF(r.Right - r.Width / 4, cy), new PointF(cx, r.Bottom), new PointF(r.Left + r.Width / 4, cy) };
		}

		internal void Paint(Graphics g, RectangleF bounds)
		{
			PointF[] points = GetPolygon(bounds);
			using (SolidBrush brush = new SolidBrush(_color))
				g.FillPolygon(brush, points);
			if (!_borderColor.IsEmpty)
			{
				using (Pen pen = new Pen(_borderColor))
					g.DrawPolygon(pen, points);
			}
		}
	}

	/// <summary>Data of the DrawBarStyle event of an owner drawn <see cref="ActivityBarStyle"/>.</summary>
	public class DrawBarStyleEventArgs : EventArgs
	{
		private Graphics _graphics;
		private ActivityBarStyle _style;
		private ActivityBarStyle.ActivityBarStylePaintContext _context;

		public DrawBarStyleEventArgs(Graphics graphics, ActivityBarStyle style, ActivityBarStyle.ActivityBarStylePaintContext context)
		{
			_graphics = graphics;
			_style = style;
			_context = context;
		}

		public Graphics Graphics { get { return _graphics; } }
		/// <summary>The owner drawn style.</summary>
		public ActivityBarStyle ActivityBarStyle { get { return _style; } }
		public ActivityBarStyle.ActivityBarStylePaintContext Context { get { return _context; } }
		/// <summary>The bounds of the bar of the style.</summary>
		public RectangleF BarBounds { get { return _context.barBounds; } }

		/// <summary>Paints the bar as the style would.</summary>
		public void DrawBar()
		{
			_style.PaintBar(_graphics, _context);
		}
	}

	/// <summary>
	/// Data of the HitTestBarStyle event of an owner drawn <see cref="ActivityBarStyle"/>: handlers
	/// set the part under the point.
	/// </summary>
	public class HitTestBarStyleEventArgs : EventArgs
	{
		private Graphics _graphics;
		private object _object;
		private GanttSheet _sheet;
		private int _row;
		private int _verticalPos;
		private Point _point;
		private ActivityBarStyle.HitTestType _hitTestType = ActivityBarStyle.HitTestType.None;
		private ActivityBarStyle _style;

		public HitTestBarStyleEventArgs(ActivityBarStyle style, Graphics graphics, object obj, GanttSheet sheet, int row, int verticalPos, Point point)
		{
			_style = style;
			_graphics = graphics;
			_object = obj;
			_sheet = sheet;
			_row = row;
			_verticalPos = verticalPos;
			_point = point;
		}

		public Graphics Graphics { get { return _graphics; } }
		public object Object { get { return _object; } }
		public GanttSheet Sheet { get { return _sheet; } }
		public int Row { get { return _row; } }
		/// <summary>The top of the lines of the style.</summary>
		public int VerticalPosition { get { return _verticalPos; } }
		public Point Point { get { return _point; } }

		/// <summary>The owner drawn style.</summary>
		public ActivityBarStyle ActivityBarStyle { get { return _style; } }

		/// <summary>Hit tests the object as the style would.</summary>
		public void DefaultHitTesting()
		{
			_hitTestType = _style.HitTest(_graphics, _object, _sheet, _row, _verticalPos, _point).Type;
		}

		/// <summary>The part under the point; None when nothing is hit.</summary>
		public ActivityBarStyle.HitTestType HitTestType
		{
			get { return _hitTestType; }
			set { _hitTestType = value; }
		}
	}

	/// <summary>Handles the DrawBarStyle event.</summary>
	public delegate void DrawBarStyleEventHandler(object sender, DrawBarStyleEventArgs e);

	/// <summary>Handles the HitTestBarStyle event.</summary>
	public delegate void HitTestBarStyleEventHandler(object sender, HitTestBarStyleEventArgs e);
}
