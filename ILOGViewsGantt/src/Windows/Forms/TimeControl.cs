using System;
using ILOG.Views.Gantt.Windows.Forms.Printing;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Collections;
using System.Security.Permissions;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// <b>TimeControl</b> is the base class for visual controls related to a <see cref="ILOG.Views.Gantt.Windows.Forms.ITimeLine"/>.
    /// </summary>
    [System.ComponentModel.DefaultProperty("TimeLine")]
    [System.ComponentModel.DefaultEvent("TimeLineChanged")]
    [SecurityPermission( SecurityAction.Assert, Unrestricted = true )]
    [System.ComponentModel.LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
    public abstract class TimeControl : Control, ISupportInitialize, ITimeScrollable, ITimeLine
    {
        internal System.ComponentModel.License _license;
        private Margins _margins;
        private ITimeLine _timeLine;
        private int _animationSteps;
        private int _updating;
        private Rectangle _timeRectangle;
        private bool _timeRectangleValid;
        private bool _defaultTimeLine;
        private bool _initializing;
        private bool _rightToLeft;
        private DateTime _referenceDate = DefaultReferenceDate;
        private Color _backgroundColor = Color.Empty;
        private BorderStyle _borderStyle = BorderStyle.Fixed3D;

        private TimeLineChangeEventHandler _timeLineChanging;
        private TimeLineChangeEventHandler _timeLineChanged;
        private System.EventHandler _VisibleDurationChanged;
        private System.EventHandler _VisibleWidthChanged;
        private System.EventHandler _TimeRectangleChanged;
        private System.EventHandler _BorderStyleChanged;
        private System.EventHandler _BackgroundColorChanged;
        private System.EventHandler _ReferenceDateChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeControl"/> class.
        /// </summary>
        protected TimeControl()
            : this(null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeControl"/> class
        /// with a specific time controller.
        /// </summary>
        /// <param name="timeLine">
        /// The <see cref="ILOG.Views.Gantt.Windows.Forms.ITimeLine"/> associated with this instance.
        /// </param>
        protected TimeControl(ITimeLine timeLine)
            : this(timeLine, true)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeControl"/> class
        /// with a specific time controller.
        /// </summary>
        /// <param name="timeLine">
        /// The <see cref="ILOG.Views.Gantt.Windows.Forms.ITimeLine"/> associated with this instance.
        /// </param>
        /// <param name="checkLicense"> True to check the license of the control. </param>
        internal TimeControl(ITimeLine timeLine, bool checkLicense)
        {
            if (checkLicense)
            {
                _license = System.ComponentModel.LicenseManager.Validate(typeof(TimeControl), this);
            }
            _margins = new Margins(this);
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            // The right-to-left flag is cached here and refreshed in OnRightToLeftChanged. All
            // coordinate conversions read this cached value.
            _rightToLeft = (RightToLeft == RightToLeft.Yes);
            // A null argument makes the setter install a default LinearTimeLine and mark it as the
            // default, which changes what the designer serializes.
            TimeLine = timeLine; // note: may be null
        }

        /// <summary>
        /// Releases the unmanaged resources used by the TimeControl and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"> True to release both managed and unmanaged resources; false to release only unmanaged resources. </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_timeLine is IComponent)
                {
                    ((IComponent)_timeLine).Disposed -= new EventHandler(DetachTimeLine);
                }
                // These lines dereference _timeLine without a null check. They rely on the setter,
                // which never leaves it null once the constructor has run.
                _timeLine.TimeLineChanging -= new TimeLineChangeEventHandler(TimeLineIsChanging);
                _timeLine.TimeLineChanged -= new TimeLineChangeEventHandler(TimeLineHasChanged);
                // A fresh unattached LinearTimeLine replaces the old one, so later reads through
                // the field still find a time line after disposal.
                _timeLine = new LinearTimeLine();
                if (_license != null)
                {
                    _license.Dispose();
                    _license = null;
                }
            }
            base.Dispose(disposing);
        }

        internal void ValidateLicense(Type type, object instance)
        {
            _license = System.ComponentModel.LicenseManager.Validate(type, instance);
        }

        /// <summary> Gets / sets the background image layout. </summary>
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

        /// <summary> Gets / sets the text associated with the control. </summary>
        [Browsable(false)]
        public override string Text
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
        /// Gets the margins between the time rectangle and the client rectangle.
        /// </summary>
        /// <returns>
        /// An instance of the <see cref="ILOG.Views.Gantt.Windows.Forms.TimeControl.Margins"/> class.
        /// </returns>
        /// <remarks>
        /// The time rectangle represents the area where time related information (such as time grids and tasks) is painted or edited.
        /// </remarks>
        [TypeConverter( typeof( MarginsConverter ) )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        [Localizable( true )]
        [Category("Appearance")]
        [Description("The margins of the time rectangle.")]
        public Margins TimeMargins
        {
            get
            {
                return _margins;
            }
        }

        /// <summary> Gets / sets the foreground color of the control. </summary>
        [Localizable( true )]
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
        /// Gets / sets the background color of the control.
        /// </summary>
        /// <returns>
        /// The background color. The default value is the <b>Control</b> system color.
        /// </returns>
        [Localizable( true )]
        [RefreshProperties( RefreshProperties.All )]
        [Category("Colors")]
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
        /// Raises the BackColorChanged event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnBackColorChanged( EventArgs e )
        {
            base.OnBackColorChanged(e);
            // When no separate BackgroundColor is set, the margin color follows BackColor, so a
            // BackColor change is also a BackgroundColor change.
            if (_backgroundColor == Color.Empty)
            {
                InternalInvalidate();
                OnBackgroundColorChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets / sets the background color of the non-time rectangle part of the control.
        /// If this value is <see cref="System.Drawing.Color.Empty"/>, <see cref="ILOG.Views.Gantt.Windows.Forms.TimeControl.BackColor"/> is used instead.
        /// </summary>
        [Localizable( true )]
        [AmbientValue( typeof( Color ), "" )]
        [Category("Colors")]
        [Description("The color of the non-time rectangle area of the control.")]
        public Color BackgroundColor
        {
            get
            {
                // Color.Empty means "use BackColor", so this getter never returns Empty.
                return _backgroundColor == Color.Empty ? BackColor : _backgroundColor;
            }
            set
            {
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    InternalInvalidate();
                    OnBackgroundColorChanged(EventArgs.Empty);
                }
            }
        }

        internal bool ShouldSerializeBackgroundColor()
        {
            return _backgroundColor != Color.Empty;
        }

        /// <summary>
        /// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.TimeControl.BackgroundColorChanged"/> event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnBackgroundColorChanged(EventArgs e)
        {
            if (_BackgroundColorChanged != null)
            {
                _BackgroundColorChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when the BackgroundColor property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the BackgroundColor property is changed on the control.")]
        public event System.EventHandler BackgroundColorChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _BackgroundColorChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _BackgroundColorChanged -= value;
            }
        }

        /// <summary>
        /// Gets/sets the border style of the control.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Windows.Forms.BorderStyle"/> that represents the style 
        /// of the border.
        /// </returns>
        /// <exception cref="T:System.ComponentModel.InvalidEnumArgumentException">
        /// The value specified is outside the range of 
        /// valid values.
        /// </exception>
        [Localizable( true )]
        [Category("Appearance")]
        [DefaultValue(BorderStyle.Fixed3D)]
        [Description("The border style of the control.")]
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
                    InternalInvalidate();
                    OnBorderStyleChanged(EventArgs.Empty);
                }
            }
        }

        internal static void CheckForTimeLineCycles(IComponent component, ITimeLine timeLine)
        {
            // The walk follows each time line's public "TimeLine" property, found through
            // TypeDescriptor. It stops at null, meaning no further link, or when it reaches the
            // component being assigned, which means a cycle.
            while (timeLine != null && timeLine != component)
            {
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(timeLine.GetType());
                PropertyDescriptor property = properties["TimeLine"];
                timeLine = property == null ? null : property.GetValue(timeLine) as ITimeLine;
            }
            if (timeLine != null)
            {
                throw new ArgumentException("Cycle detected in the time line chain !");
            } // else success
        }

        /// <summary>
        /// Gets/sets the time controller for the control.
        /// </summary>
        /// <value>The time controller for the control.</value>
        /// <exception cref="ArgumentException">
        /// The subordination of time controllers detects a cycle involving the
        /// current instance.
        /// </exception>
        [RefreshProperties( RefreshProperties.All )]
        [Category("Data")]
        [Description("The time controller for the control.")]
        public ITimeLine TimeLine
        {
            get
            {
                // During printing, callers see the print context's time line. The field still
                // holds the live time line, so event wiring is not affected.
                return _printing ? PrintingContext.TimeLine : _timeLine;
            }
            set
            {
                // The cycle check walks the chain of "TimeLine" properties only at design time. At
                // run time, a chain that leads back to this control is accepted without a check.
                if (DesignMode)
                {
                    CheckForTimeLineCycles(this, value);
                }
                // Assigning null again always passes this test, because _timeLine was replaced by
                // a fresh LinearTimeLine and never equals null. Each reset therefore creates a new
                // default time line and re-fires OnTimeLineChanged.
                if (_timeLine == null || _timeLine != value)
                {
                    // The old time line is unhooked first, so a shared time line does not keep
                    // this control alive or call into it after the switch.
                    if (_timeLine is IComponent)
                    {
                        ((IComponent)_timeLine).Disposed -= new EventHandler(DetachTimeLine);
                    }
                    if (_timeLine != null)
                    {
                        _timeLine.TimeLineChanging -= new TimeLineChangeEventHandler(TimeLineIsChanging);
                        _timeLine.TimeLineChanged -= new TimeLineChangeEventHandler(TimeLineHasChanged);
                    }
                    // This records whether the time line is the control's own default.
                    // Serialization depends on it: TimeLine is serialized only when it was
                    // supplied from outside, while FirstVisibleTime and VisibleDuration are
                    // serialized only for the default.
                    _defaultTimeLine = (value == null);
                    _timeLine = (value != null) ? value : new LinearTimeLine();
                    if (_timeLine is IComponent)
                    {
                        ((IComponent)_timeLine).Disposed += new EventHandler(DetachTimeLine);
                    }
                    _timeLine.TimeLineChanging += new TimeLineChangeEventHandler(TimeLineIsChanging);
                    _timeLine.TimeLineChanged += new TimeLineChangeEventHandler(TimeLineHasChanged);
                    _timeLocationCache.Clear();
                    InternalInvalidate();
                    OnTimeLineChanged();
                }
            }
        }

        private bool ShouldSerializeTimeLine()
        {
            return !_defaultTimeLine;
        }

        private void ResetTimeLine()
        {
            TimeLine = null;
        }

        private void DetachTimeLine(object sender, EventArgs e)
        {
            TimeLine = null;
        }

        /// <summary>
        /// Gets the rectangle where the control shows time related information.
        /// </summary>
        /// <returns>
        /// A <see cref="System.Drawing.Rectangle"/> which the control paints time information in.
        /// </returns>
        [Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public virtual Rectangle TimeRectangle
        {
            get
            {
                // While printing, the time rectangle is the print context's client area and the
                // cached screen rectangle is left untouched.
                if (_printing)
                {
                    return _printContext.ClientRect;
                }
                else if (!_timeRectangleValid)
                {
                    Rectangle timeRect = ClientRectangle;
                    // The width and height are clamped at zero, so margins larger than the client
                    // area give an empty time rectangle rather than a negative size.
                    timeRect.Width -= (_margins.Left + _margins.Right);
                    if (timeRect.Width < 0)
                    {
                        timeRect.Width = 0;
                    }
                    timeRect.Height -= (_margins.Top + _margins.Bottom);
                    if (timeRect.Height < 0)
                    {
                        timeRect.Height = 0;
                    }
                    // The left and right margins swap sides in right-to-left layout. The X offset
                    // uses the margin that lies on the left of the screen, which is Right when
                    // _rightToLeft is set.
                    timeRect.X += _rightToLeft ? _margins.Right : _margins.Left;
                    timeRect.Y += _margins.Top;
                    _timeRectangle = timeRect;
                    // The computed rectangle is cached until OnTimeRectangleChanged clears
                    // _timeRectangleValid. Resize, margin, border, right-to-left and init changes
                    // must all go through it, or a stale rectangle is returned.
                    _timeRectangleValid = true;
                }
                return _timeRectangle;
            }
        }

        /// <summary>
        /// Gets/sets the interval of time displayed by the control.
        /// </summary>
        /// <returns>
        /// A <see cref="ILOG.Views.Gantt.Windows.Forms.DateTimeInterval"/> indicating the intervals that is currently displayed in the control.
        /// </returns>
        /// <remarks>
        /// Setting this property will change the zoom factor of the control.
        /// </remarks>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable(false)]
        public DateTimeInterval VisibleTimeInterval
        {
            get
            {
                return new DateTimeInterval(FirstVisibleTime, LastVisibleTime);
            }
            set
            {
                SetTimeInterval(value.Start, value.End);
            }
        }

        /// <summary> Raises the RightToLeftChanged event. </summary>
        protected override void OnRightToLeftChanged(EventArgs e)
        {
            _rightToLeft = (RightToLeft == RightToLeft.Yes);
            base.OnRightToLeftChanged(e);
            OnTimeRectangleChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Tests whether the control is initializing.
        /// </summary>
        /// <returns>
        /// True if the control, whether graphic or time line, is initializing.
        /// </returns>
        protected internal bool IsInitializing
        {
            get
            {
                return _initializing;
            }
        }

        /// <summary>
        /// Starts to initialize the control visually and functionnally.
        /// </summary>
        /// <remarks>
        /// This function, together with <see cref="ILOG.Views.Gantt.Windows.Forms.TimeControl.EndInit"/>, setup the whole control.
        /// This should be used when the control is created programmatically.
        /// </remarks>
        public virtual void BeginInit()
        {
            _initializing = true;
        }
        
        /// <summary>
        /// Ends the control initialization.
        /// </summary>
        /// <remarks>
        /// This should be used when the control is created programmatically.
        /// This provokes a time rectangle and vertical scale changed event.
        /// </remarks>
        public virtual void EndInit()
        {
            _initializing = false;
            OnTimeRectangleChanged(EventArgs.Empty);
            OnTimeLineChanged();
            // A stored duration is applied only once a handle exists, because the time rectangle
            // width is needed to convert it. It is then reset to zero so OnCreateControl does not
            // apply it again.
            if (IsHandleCreated && _duration > TimeSpan.Zero)
            {
                VisibleDuration = _duration;
                _duration = TimeSpan.Zero;
            }
        }
        
        /// <summary>
        /// Gets/sets the first date/time shown by the control.
        /// </summary>
        /// <returns>
        /// The first date/time rendered by the control.
        /// </returns>
        [Localizable( true )]
        [Category("Time")]
        [Description("The first visible time of the control.")]
        public virtual DateTime FirstVisibleTime
        {
            get
            {
                return _printing ? _printContext.StartTime : _timeLine.FirstVisibleTime;
            }
            set
            {
                _timeLine.FirstVisibleTime = value;
            }
        }

        private bool ShouldSerializeFirstVisibleTime()
        {
            return _defaultTimeLine;
        }

        /// <summary>
        /// Converts an interval of time to a number of time units within the visible range.
        /// </summary>
        /// <param name="startTime">
        /// The starting time of the interval.
        /// </param>
        /// <param name="endTime">
        /// The ending time of the interval.
        /// </param>
        /// <returns>
        /// APS time units within the visible range of time.
        /// </returns>
        public double GetUnits( DateTime startTime, DateTime endTime)
        {
            return _printing ? _printContext.GetUnits(startTime, endTime) : _timeLine.GetUnits(startTime, endTime);
        }

        /// <summary>
        /// Converts a duration in time units to a time.
        /// </summary>
        /// <param name="reference">
        /// The start time to use to convert the number of time units
        /// to a time. 
        /// </param>
        /// <param name="units">
        /// The number of time units to convert to a time.
        /// </param>
        /// <returns>
        /// The time corresponding to the time units converted from the
		/// reference time.
        /// </returns>
        public DateTime GetTime( DateTime reference, double units)
        {
            return _printing ? _printContext.GetTime(reference, units) : _timeLine.GetTime(reference, units);
        }

        /// <summary>
        /// Sets the interval of time displayed by the control.
        /// </summary>
        /// <param name="startTime">
        /// The first time to show.
        /// </param>
        /// <param name="endTime">
        /// The last time to show.
        /// </param>
        /// <param name="width">
        /// The width of the visible time range.
        /// </param>
        /// <remarks>
        /// <para>
        /// This sets <see cref="FirstVisibleTime"/> and the duration of the time line control.
        /// </para>
        /// <para>
        /// With this signature you can specify a visible width different from
        /// the width of the control.
        /// </para>
        /// </remarks>
        public void SetTimeInterval(DateTime startTime, DateTime endTime, float width)
        {
            _timeLine.SetTimeInterval(startTime, endTime, width);
        }

        #region implementation of ITimeLine interface


        bool ITimeLine.Adjusting
        {
            get
            {
                return _timeLine.Adjusting;
            }
            set
            {
                _timeLine.Adjusting = value;
            }
        }

        bool ITimeLine.IsLinear
        {
            get
            {
                return _timeLine.IsLinear;
            }
        }

        double ITimeLine.GetSizeOf(TimeSpan duration)
        {
            return _timeLine.GetSizeOf(duration);
        }

        DateTime ITimeLine.GetNextTime(DateTime time)
        {
            return _timeLine.GetNextTime(time);
        }

        DateTime ITimeLine.GetPreviousTime(DateTime time)
        {
            return _timeLine.GetPreviousTime(time);
        }


        #endregion
        #region other time methods

        /// <summary>
        /// Gets/sets the time interval visible in the control.
        /// </summary>
        /// <returns>
        /// A <see cref="System.TimeSpan"/> that defines the interval of time visible in the control.
        /// </returns>
        /// <remarks>
        /// Setting <see cref="VisibleDuration"/> changes the zoom factor of the control.
        /// </remarks>
        [Localizable( true )]
        [Category("Time")]
        [Description("The visible duration of the control.")]
        public TimeSpan VisibleDuration
        {
            get
            {
                // Before the handle exists, or during BeginInit/EndInit, the time rectangle has no
                // real width. The duration is then kept in _duration and applied later by
                // OnCreateControl or EndInit.
                return IsHandleCreated && !IsInitializing ?
                    (LastVisibleTime.Subtract(FirstVisibleTime)) : _duration;
            }
            set
            {
                // Zero or negative durations are accepted only while initializing, where they are
                // merely stored. Otherwise, an ArgumentOutOfRangeException is thrown.
                if (value.Ticks > 0 || IsInitializing)
                {
                    if (IsHandleCreated && !IsInitializing)
                    {
                        DateTime currentFirst = FirstVisibleTime;
                        // The zoom keeps the current first visible time fixed and moves the end.
                        // For example, from 08:00 a duration of 4 h gives 08:00 to 12:00.
                        SetTimeInterval(currentFirst, currentFirst.Add(value));
                    }
                    else
                    {
                        _duration = value;
                    }
                }
                else
                {
                    throw new ArgumentOutOfRangeException("value", "Visible Duration must be positive");
                }
            }
        }

        private bool ShouldSerializeVisibleDuration()
        {
            return _defaultTimeLine;
        }

        private TimeSpan _duration = TimeSpan.Zero;

        int ITimeScrollable.VisibleWidth
        {
            get
            {
                return TimeRectangle.Width;
            }
        }

        internal void InternalInvalidate(Rectangle rect)
        {
            if (CanInvalidate)
            {
                Invalidate(rect);
            }
        }

        internal void InternalInvalidate()
        {
            if (CanInvalidate)
            {
                Invalidate();
            }
        }

        internal bool CanInvalidate
        {
            get
            {
                // While any BeginUpdate is pending, InternalInvalidate does nothing, so batched
                // changes repaint only once at the end.
                return _updating == 0;
            }
        }

        /// <summary>
        /// Suspends the invalidation of the control until <see cref="EndUpdate"/> is called.
        /// </summary>
        public void BeginUpdate() 
        {
            _updating++;
        }

        /// <summary>
        /// Resumes the invalidation of the control and invalidates it when the last update ends.
        /// </summary>
        public void EndUpdate() 
        {
            // Unbalanced EndUpdate calls are ignored. Only the call that brings the count back to
            // zero invalidates, and it includes child controls.
            if (_updating > 0)
            {
                if ( --_updating == 0)
                {
                    Invalidate(true);
                }
            }
        }

        /// <summary>
        /// Returns an image representing the control.
        /// </summary>
        public Image ToImage()
        {
            return ToImage(PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// Returns an image representing the control, with the specified
		/// pixel format.
        /// </summary>
        public virtual Image ToImage(PixelFormat format)
        {
            if (!IsHandleCreated)
            {
                // The handle is created first so that the deferred duration is applied and the
                // time rectangle is laid out before painting.
                CreateControl();
            }
            if (ClientSize.Width > 0 && ClientSize.Height > 0)
            {
                // Rendering calls the paint methods directly into a bitmap. It therefore needs a
                // non-empty client size, and it returns null when the width or height is zero.
                Bitmap bmp = new Bitmap(ClientSize.Width, ClientSize.Height, format);
                Graphics g = Graphics.FromImage(bmp);
                PaintEventArgs ppe = new PaintEventArgs(g, ClientRectangle);
                try
                {
                    g.Clip = new Region(ppe.ClipRectangle);

                    OnPaintBackground(ppe);
                    OnPaint(ppe);
                }
                finally
                {
                    // Disposing the paint arguments also disposes their Graphics, but the bitmap
                    // stays alive and belongs to the caller.
                    ppe.Dispose();
                }
                return bmp;
            }
            return null;
        }

        /// <summary>
        /// Raises the Paint event.
        /// </summary>
        /// <param name="e">A PaintEventArgs that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The license is null if the license is not valid and
            // therefore there is no license file in the appdomain.
            if (_license == null)
            {
                throw new LicenseException(GetType(), this, "Invalid License");
            }
            base.OnPaint(e);
        }

        internal void PaintBackground(
            Graphics g,
            Rectangle rect,
            Color color)
        {
            // System colors use the shared SystemBrushes brush, which must not be disposed. Only a
            // brush created here is disposed in the finally block.
            Brush lb = color.IsSystemColor
                ? SystemBrushes.FromSystemColor(color)
                : new SolidBrush(color);
            try
            {
                g.FillRectangle(lb, rect);
            }
            finally
            {
                if (!color.IsSystemColor)
                {
                    lb.Dispose();
                }
            }
        }

        internal void PaintBackgroundImage(
            Graphics g,
            Rectangle rect,
            Image img)
        {
            TextureBrush tb = new TextureBrush(img, WrapMode.Tile);
            try
            {
                Matrix m = tb.Transform;
                m.Translate(rect.X, rect.Y);
                // The tile origin follows the reference date's screen X, and the vertical offset,
                // so the texture scrolls with the time line. The modulo keeps the shift within one
                // tile: a location of 530 on a 200 px image shifts by 130.
                float x = (float)(GetLocation(ReferenceDate) % img.Width);
                float y = (-VerticalOffset) % img.Height;
                m.Translate(x, y);
                tb.Transform = m;
                g.FillRectangle(tb, rect);
            }
            finally
            {
                tb.Dispose();
            }
        }

        /// <summary>
        /// Paints the background of the control.
        /// </summary>
        /// <param name="pe">A PaintEventArgs that contains information about the control to paint.</param>
        protected override void OnPaintBackground(PaintEventArgs pe)
        {
            Rectangle timeRect = TimeRectangle;
            Rectangle clientRect = ClientRectangle;
            bool hasMargins = timeRect != clientRect;
            // The time area is repainted separately only when it differs from the margin color. If
            // the colors are the same, filling the whole client rectangle once is enough.
            bool uniqueBackColor = BackColor != BackgroundColor;
            Image backgroundImage = BackgroundImage;
            bool useImage = backgroundImage != null
                && !SystemInformation.HighContrast; // dont use image in high contrast
            // With margins, the whole client area is first filled with the margin color, and the
            // time rectangle is painted over it.
            if (hasMargins)
            {
                PaintBackground(pe.Graphics, clientRect, BackgroundColor);
            }
            if (useImage)
            {
                PaintBackgroundImage(pe.Graphics, timeRect, backgroundImage);
            }
            else if (!hasMargins || uniqueBackColor)
            {
                PaintBackground(pe.Graphics, timeRect, BackColor);
            }
        }

        private static DateTime DefaultReferenceDate = new DateTime(2000, 1, 1);

        /// <summary> Gets/sets the reference time. </summary>
        [Category("Time")]
        [Description("A date used as a reference to compute date intervals.")]
        public DateTime ReferenceDate
        {
            get
            {
                return _referenceDate;
            }
            set
            {
                if (_referenceDate != value)
                {
                    _referenceDate = value;
                    OnReferenceDateChanged(EventArgs.Empty);
                    InternalInvalidate();
                }
            }
        }

        private void ResetReferenceDate()
        {
            ReferenceDate = DefaultReferenceDate;
        }

        private bool ShouldSerializeReferenceDate()
        {
            return _referenceDate != DefaultReferenceDate;
        }

        /// <summary>
        /// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.TimeControl.ReferenceDateChanged"/> event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnReferenceDateChanged(EventArgs e)
        {
            if (_ReferenceDateChanged != null)
            {
                _ReferenceDateChanged(this, e);
            }
        }

        /// <summary> Occurs when the ReferenceDate property is changed on the control. </summary>
        [Category("Property Changed")]
        [Description("Occurs when the ReferenceDate property is changed on the control.")]
        public event System.EventHandler ReferenceDateChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _ReferenceDateChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _ReferenceDateChanged -= value;
            }
        }

        /// <summary>
        /// Gets/sets the last date/time displayed by the control.
        /// </summary>
        /// <returns>
        /// The last date/time rendered by the control.
        /// </returns>
        [RefreshProperties( RefreshProperties.All )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Category("Time")]
        [Description("The last visible time for the control.")]
        public DateTime LastVisibleTime
        {
            get
            {
                // In right-to-left layout, the latest visible time sits at the left edge of the
                // time rectangle, so the left X is converted instead of Right.
                return _printing ?
                    PrintingContext.EndTime :
                    GetTime(_rightToLeft ?
                        TimeRectangle.X :
                        TimeRectangle.Right);
            }
            set
            {
                if (value > FirstVisibleTime)
                {
                    SetTimeInterval(FirstVisibleTime, value);
                }
            }
        }

        /// <summary>
        /// Ensures that the specified time is visible.
        /// </summary>
        /// <param name="time">
        /// The time that must be made visible.
        /// </param>
        public void EnsureVisible(DateTime time)
        {
            double loc = GetLocation(time);
            if (!_rightToLeft)
            {
                if (loc < TimeRectangle.X)
                {
                    FirstVisibleTime = time;
                }
                else if (loc > TimeRectangle.Right)
                {
                    FirstVisibleTime = time.Subtract(VisibleDuration);
                }
            }
            else
            {
                if (loc < TimeRectangle.X)
                {
                    FirstVisibleTime = time.Subtract(VisibleDuration);
                }
                else if (loc > TimeRectangle.Right)
                {
                    FirstVisibleTime = time;
                }
            }
        }

        /// <summary>
        /// Sets the interval of time displayed by the control.
        /// </summary>
        /// <param name="startTime">
        /// The start date/time of the zoom.
        /// </param>
        /// <param name="endTime">
        /// The end date/time of the zoom.
        /// </param>
        public void SetTimeInterval(DateTime startTime, DateTime endTime)
        {
            SetTimeInterval(startTime, endTime, false);
        }
        /// <summary>
        /// Sets the interval of time displayed by the control, using or not animation.
        /// </summary>
        /// <param name="startTime">
        /// The start date/time of the zoom.
        /// </param>
        /// <param name="endTime">
        /// The end date/time of the zoom.
        /// </param>
        /// <param name="animate">
        /// True to use zooming animation.
        /// </param>
        public void SetTimeInterval(DateTime startTime, DateTime endTime, bool animate)
        {
            if (!animate)
            {
                // Without animation, the interval is fitted to the current time rectangle width.
                SetTimeInterval(startTime, endTime, TimeRectangle.Width);
            }
            else
            {
                ZoomAnimator animator = new ZoomAnimator(this);
                animator.SetTimeInterval(startTime, endTime);
            }
        }

        /// <summary>
        /// Converts a graphical coordinate to the time at that coordinate.
        /// </summary>
        /// <param name="x">
        /// A horizontal graphical coordinate.
        /// </param>
        /// <returns>
        /// The time associated with <b>x</b>.
        /// </returns>
        public DateTime GetTime(int x)
        {
            if (!_rightToLeft)
            {
                x -= TimeRectangle.X;
            }
            else
            {
                Rectangle timeRect = TimeRectangle;
                // This mirrors GetLocation in right-to-left layout: the distance is measured from
                // the right edge, so x = Right - x gives units from the first visible time.
                x = timeRect.Right - x;
            }
            return GetTime(FirstVisibleTime, x);
        }

        // optimization
        private System.DateTime _firstVisibleTimeCache = System.DateTime.Now;
        private Hashtable _timeLocationCache = new Hashtable();

        private void ClearLocationCache()
        {
            _timeLocationCache.Clear();
            _firstVisibleTimeCache = FirstVisibleTime;
        }

        /// <summary>
        /// Gets the x coordinate corresponding
        /// to the given time.
        /// </summary>
        /// <param name="time">
        /// The time to convert to a graphical coordinate.
        /// </param>
        /// <returns>
        /// The 'x' coordinate of the time in the control, with no zooming/scrolling.
        /// The returned value may be negative, or greater than the actual width of the client rectangle.
        /// </returns>
        public double GetLocation(DateTime time)
        {
            double value;
            if (!_printing)
            {
                DateTime firstTime = _timeLine.FirstVisibleTime;
                // Cached locations are only reused while the time line's first visible time
                // matches the one recorded at the last ClearLocationCache. After a scroll, the
                // lookup is skipped and the entry is recomputed and overwritten. Entries from the
                // old first time can still linger until the next clear.
                if (_firstVisibleTimeCache.Ticks == firstTime.Ticks)
                {
                    // first visible time hasnt changed => use cache
                    object val = _timeLocationCache[time];
                    if (val != null)
                    {
                        return (double)val;
                    }
                }
                value = _timeLine.GetUnits(firstTime, time);
            }
            else
            {
                value = _printContext.GetUnits(_printContext.StartTime, time);
            }
            if (!_rightToLeft)
            {
                value += TimeRectangle.X;
            }
            else
            {
                // In right-to-left layout, time runs leftward from the right edge of the time
                // rectangle. For example, with Right = 500 and 120 units, the location is 380.
                value = TimeRectangle.Right - value;
            }
            // The result is floored so that adjacent intervals share exact pixel edges. For
            // example, 120.7 becomes 120. The floored value is what gets cached.
            double result = Math.Floor(value); // avoid rounding mistakes for the drawings
            if (!_printing)
            {
                // Print-time locations depend on the print context, not on the live time line, so
                // they are never cached.
                _timeLocationCache[time] = result;
            }
            return result;
        }
        /// <summary>
        /// Gets the graphical width of a specific interval of time.
        /// </summary>
        /// <param name="startTime">
        /// The start time for the interval to compute the graphical size of.
        /// </param>
        /// <param name="endTime">
        /// The end time for the interval to compute the graphical size of.
        /// </param>
        /// <returns>
        /// The size of <c>[s, e[</c> in terms of granularity units.
        /// </returns>
        public float GetSizeOf(DateTime startTime, DateTime endTime)
        {
            return GetIntervalBounds(startTime, endTime).Width;
        }
        /// <summary>
        /// Gets the graphical width of a specific interval of time.
        /// </summary>
        /// <param name="interval">
        /// The interval to compute the graphical size of.
        /// </param>
        /// <returns>
        /// The graphical width of <b>interval</b>.
        /// </returns>
        public float GetSizeOf(DateTimeInterval interval)
        {
            return GetIntervalBounds(interval).Width;
        }

        /// <summary>
        /// Gets the bounding rectangle of a specific time interval.
        /// </summary>
        /// <param name="interval">
        /// The interval of time to compute the bounding rectangle for.
        /// </param>
        /// <returns>
        /// The bounding rectangle in raw graphical coordinates.
        /// </returns>
        public RectangleF GetIntervalBounds(DateTimeInterval interval)
        {
            float x = (float)GetLocation(interval.Start);
            float w = (float)GetLocation(interval.End);
            // In right-to-left layout, the end of the interval lies to the left, so it becomes X.
            // The width is the absolute gap either way.
            return new RectangleF(_rightToLeft ? w : x, TimeRectangle.Y, Math.Abs(w - x), TimeRectangle.Height);
        }

        /// <summary>
        /// Gets the bounding rectangle of a specific time interval.
        /// </summary>
        /// <param name="startTime">
        /// The start date/time of the interval to compute the size of.
        /// </param>
        /// <param name="endTime">
        /// The end time of the interval to compute the graphical size of.
        /// </param>
        /// <returns>
        /// The bounding rectangle.
        /// </returns>
        public RectangleF GetIntervalBounds(DateTime startTime, DateTime endTime)
        {
            return GetIntervalBounds(new DateTimeInterval(startTime, endTime));
        }

        internal event EventHandler GridsChanged;
        internal virtual void TimeGridChanged(TimeGrid grid)
        {
            InternalInvalidate();
            if (GridsChanged != null)
            {
                GridsChanged(this, EventArgs.Empty);
            }
        }
        internal virtual int VerticalOffset
        {
            get
            {
                return 0;
            }
        }
        #endregion
        #region other methods

        /// <summary>
        /// This member overrides <see cref="Control.CreateParams"/>.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;

                switch (_borderStyle)
                {
                    case BorderStyle.Fixed3D:
                        // A 3D border uses the sunken client edge extended style, and a single
                        // border uses the plain window border. The UpdateStyles call in
                        // BorderStyle recreates them.
                        createParams.ExStyle |= 0x00000200;/*WS_EX_CLIENTEDGE*/ ;
                        break;
                    case BorderStyle.FixedSingle:
                        createParams.Style |= 0x00800000/*WS_BORDER*/ ;
                        break;
                }

                return createParams;
            }
        }

        internal bool _printing = false;
        private PrintContext _printContext = null;

        internal PrintContext PrintingContext
        {
            get
            {
                return _printContext;
            }
            set
            {
                _printContext = value;
                // The printing flag is tied to the context. Setting null ends print mode, and
                // every getter goes back to the live time line.
                _printing = value != null;
            }
        }

        internal bool IsPrinting()
        {
            return _printing;
        }

        /// <summary>
        /// Raises the Resize event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            InternalInvalidate();
            OnTimeRectangleChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Raises the CreateControl event.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // This mirrors EndInit: a duration set before the handle existed is applied now,
            // unless initialization is still open. In that case EndInit applies it later.
            if (!IsInitializing && _duration > TimeSpan.Zero)
            {
                VisibleDuration = _duration;
                _duration = TimeSpan.Zero;
            }
            OnTimeRectangleChanged(EventArgs.Empty);
        }
        
        /// <summary>
        /// Gets/sets the 'zoom' animation for the control.
        /// </summary>
        /// <returns>
        /// An int which is the number of steps of the zoom animation.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The value of 'value' is less than 0. 
        /// </exception>
        [Browsable( true )]
        [DefaultValue(0)]
        [Category("Behavior")]
        [Description("The number of animation steps when zooming.")]
        public int ZoomAnimationSteps
        {
            get
            {
                return _animationSteps;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", "Animation steps must be a positive integer");
                }
                _animationSteps = value;
            }
        }

        /// <summary>
        /// Zooms in on the control's time line control.
        /// </summary>
        /// <remarks>
        /// Zooms in, 2/3 of the time rectangle width.
        /// </remarks>
        public void ZoomIn()
        {
            // Zooming in shows the middle third of the current view. For example, with a 900 px
            // width, pixels 300 to 600 become the new interval.
            DateTime start = GetTime(FirstVisibleTime, TimeRectangle.Width / 3);
            DateTime end = GetTime(FirstVisibleTime, 2 * TimeRectangle.Width / 3);
            ZoomAnimator animator = new ZoomAnimator(this);
            animator.SetTimeInterval(start, end);
        }

        /// <summary>
        /// Zooms out on the control's time line control.
        /// </summary>
        /// <remarks>
        /// Zooms out, 4/3 of the time rectangle width.
        /// </remarks>
        public void ZoomOut()
        {
            // Zooming out spans one view width before and after the current one, so three times
            // the duration stays centered. With 900 px, the span runs from -900 to 1800.
            DateTime start = GetTime(FirstVisibleTime, -TimeRectangle.Width);
            DateTime end = GetTime(FirstVisibleTime, 2 * TimeRectangle.Width);
            ZoomAnimator animator = new ZoomAnimator(this);
            animator.SetTimeInterval(start, end);
        }

        /// <summary>
        /// Scrolls the control to the left.
        /// </summary>
        public void ScrollLeft()
        {
            try
            {
                // This scrolls by a tenth of the visible duration. For example, a 10 h view moves
                // by 1 h.
                FirstVisibleTime -= new TimeSpan(VisibleDuration.Ticks / 10);
            }
            catch (Exception)
            {
                // If subtracting would go below DateTime.MinValue, the view snaps to the earliest
                // possible time instead.
                FirstVisibleTime = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Scrolls the control to the right.
        /// </summary>
        public void ScrollRight()
        {
            try
            {
                FirstVisibleTime += new TimeSpan(VisibleDuration.Ticks / 10);
            }
            catch (Exception)
            {
                // If adding would overflow, the view snaps so that it ends exactly at
                // DateTime.MaxValue.
                FirstVisibleTime = DateTime.MaxValue - VisibleDuration;
            }
        }

        /// <summary>
        /// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.TimeControl.TimeRectangleChanged"/> event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnTimeRectangleChanged(EventArgs e)
        {
            // Invalidation and the cache reset come before the event, so handlers that read
            // TimeRectangle or GetLocation get fresh values.
            _timeRectangleValid = false;
            ClearLocationCache();
            // A width change implies a duration change, so VisibleWidthChanged and
            // VisibleDurationChanged are raised as part of TimeRectangleChanged.
            OnVisibleWidthChanged(e);
            if (_TimeRectangleChanged != null)
            {
                _TimeRectangleChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the VisibleWidthChanged event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnVisibleWidthChanged(EventArgs e)
        {
            OnVisibleDurationChanged(e);
            if (_VisibleWidthChanged != null)
            {
                _VisibleWidthChanged(this, e);
            }
        }

        /// <summary> Occurs when the time line is changing. </summary>
        /// <remarks> Implements the <see cref="ILOG.Views.Gantt.Windows.Forms.ITimeLine.TimeLineChanging"/> interface. </remarks>
        [Category("Time")]
        [Description("Occurs when the time line is changing.")]
        public event TimeLineChangeEventHandler TimeLineChanging
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _timeLineChanging += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _timeLineChanging -= value;
            }
        }

        private void TimeLineIsChanging(object sender, TimeLineChangeEventArgs e)
        {
            if (e.EventType == TimeLineEventType.FirstVisibleTimeChanged)
            {
                // do not allow scrolling the time line too far in time.
                DateTime destFirstVisibleTime = e.FirstVisibleTime;
                // The end is computed in double ticks so that adding the visible duration to a
                // late first time cannot overflow a DateTime. If the requested scroll would push
                // the last visible time past DateTime.MaxValue, the event's FirstVisibleTime is
                // rewritten to MaxValue minus the visible duration. When the duration itself is
                // longer than the whole DateTime range, it is rewritten to MinValue instead.
                double destLastVisibleTime = destFirstVisibleTime.Ticks + VisibleDuration.Ticks;
                if (destLastVisibleTime > DateTime.MaxValue.Ticks)
                {
                    e.FirstVisibleTime = DateTime.MaxValue.Ticks - VisibleDuration.Ticks < DateTime.MinValue.Ticks ?
                        DateTime.MinValue :
                        DateTime.MaxValue - VisibleDuration;
                }
            }
            OnTimeLineChanging(e);
        }

        /// <summary> Occurs when the time line has changed. </summary>
        /// <remarks> Implements the <see cref="ILOG.Views.Gantt.Windows.Forms.ITimeLine.TimeLineChanged"/> interface. </remarks>
        [Category("Time")]
        [Description("Occurs when the time line has changed.")]
        public event TimeLineChangeEventHandler TimeLineChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _timeLineChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _timeLineChanged -= value;
            }
        }

        private void TimeLineHasChanged(object sender, TimeLineChangeEventArgs e)
        {
            // Any time line change can move every location, so the cache is reset before
            // subscribers are notified.
            ClearLocationCache();
            OnTimeLineChanged(e);
        }

        /// <summary>
        /// Raises the <see cref="VisibleDurationChanged"/> event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnVisibleDurationChanged(EventArgs e)
        {
            if (_VisibleDurationChanged != null)
            {
                _VisibleDurationChanged(this, e);
            }
            // This runs after the duration event has been raised, so it sees the new zoom. If the
            // current first time plus the new duration overruns DateTime.MaxValue, the view is
            // pulled back so that it ends at MaxValue. Only when that start would fall to MinValue
            // does it set LastVisibleTime instead, which re-zooms rather than scrolls.
            double destLastVisibleTime = FirstVisibleTime.Ticks + VisibleDuration.Ticks;
            if (destLastVisibleTime > DateTime.MaxValue.Ticks)
            {
                DateTime newFirstVisibleTime = DateTime.MaxValue.Ticks - VisibleDuration.Ticks < DateTime.MinValue.Ticks ?
                    DateTime.MinValue :
                    DateTime.MaxValue - VisibleDuration;
                // Assigning FirstVisibleTime here raises TimeLineChanged again, which can re-enter
                // OnVisibleDurationChanged. The early return avoids also changing the interval in
                // the same call.
                if (newFirstVisibleTime > DateTime.MinValue)
                {
                    FirstVisibleTime = newFirstVisibleTime;
                    return;
                }
                LastVisibleTime = DateTime.MaxValue;
            }
        }

        /// <summary> Occurs when the visible time duration has changed. </summary>
        [Category("Time")]
        [Description("Occurs when the visible time duration has changed.")]
        public event System.EventHandler VisibleDurationChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _VisibleDurationChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _VisibleDurationChanged -= value;
            }
        }
        /// <summary> Occurs when the visible width has changed. </summary>
        [Category("Time")]
        [Description("Occurs when the visible width has changed.")]
        public event System.EventHandler VisibleWidthChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _VisibleWidthChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _VisibleWidthChanged -= value;
            }
        }
        /// <summary>
        /// Occurs when the rectangle displaying time related information has changed.
        /// </summary>
        [Category("Time")]
        [Description("Occurs when the rectangle displaying time related information has changed.")]
        public event EventHandler TimeRectangleChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _TimeRectangleChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _TimeRectangleChanged -= value;
            }
        }

        /// <summary>
        /// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.TimeControl.BorderStyleChanged"/> event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnBorderStyleChanged(EventArgs e)
        {
            OnTimeRectangleChanged(e);
            if (_BorderStyleChanged != null)
            {
                _BorderStyleChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when the BorderStyle property is changed on the control.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the BorderStyle property is changed on the control.")]
        public event System.EventHandler BorderStyleChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _BorderStyleChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _BorderStyleChanged -= value;
            }
        }

        /// <summary>
        /// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.TimeControl.TimeLineChanging"/> event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        /// <remarks>Implements the <see cref="ILOG.Views.Gantt.Windows.Forms.ITimeLine.TimeLineChanging"/> interface.</remarks>
        protected virtual void OnTimeLineChanging( TimeLineChangeEventArgs e)
        {
            if (_timeLineChanging != null)
            {
                _timeLineChanging(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.TimeControl.TimeLineChanged"/> event.
        /// </summary>
        /// <remarks>
        /// Implements the <see cref="ILOG.Views.Gantt.Windows.Forms.ITimeLine.TimeLineChanged"/> interface.
        /// </remarks>
        protected virtual void OnTimeLineChanged()
        {
            TimeLineChangeEventArgs e = new TimeLineChangeEventArgs();
            OnTimeLineChanged(e);
        }

        internal void RaiseTimeLineChanged(TimeLineChangeEventArgs e)
        {
            if (_timeLineChanged != null)
            {
                _timeLineChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ILOG.Views.Gantt.Windows.Forms.TimeControl.TimeLineChanged"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="ILOG.Views.Gantt.Windows.Forms.TimeLineChangeEventArgs"/> that contains the event data.
        /// </param>
        /// <remarks>Implements the <see cref="ILOG.Views.Gantt.Windows.Forms.ITimeLine.TimeLineChanged"/> interface.</remarks>
        protected virtual void OnTimeLineChanged( TimeLineChangeEventArgs e)
        {
            InternalInvalidate();
            // While the time line is being adjusted, for example during a drag, the control
            // repaints at once instead of waiting for the next paint message.
            if (TimeLine.Adjusting)
            {
                Update();
            }
            // The duration can change without a resize when the scale changes, or when any change
            // happens on a nonlinear time line. Those cases re-run the duration checks.
            if (e.EventType == TimeLineEventType.ConversionChanged || !TimeLine.IsLinear)
            {
                OnVisibleDurationChanged(EventArgs.Empty);
            }
            RaiseTimeLineChanged(e);
        }

        #endregion

        internal class PrintContext
        {
            private TimePrintContext _timeContext;
            private Rectangle _clientRect;
            private int _rowCount;

            internal PrintContext(TimePrintContext timeContext, Rectangle clientRect, int rowCount)
            {
                _timeContext = timeContext;
                _clientRect = clientRect;
                _rowCount = rowCount;
            }

            internal Rectangle ClientRect
            {
                get
                {
                    return _clientRect;
                }
            }

            internal int RowCount
            {
                get
                {
                    return _rowCount;
                }
            }

            internal DateTime StartTime
            {
                get
                {
                    return _timeContext.StartTime;
                }
            }

            internal DateTime EndTime
            {
                get
                {
                    return _timeContext.EndTime;
                }
            }

            internal ITimeLine TimeLine
            {
                get
                {
                    return _timeContext.TimeLine;
                }
            }

            internal float GetUnits(DateTime reference, DateTime time)
            {
                return (float)_timeContext.TimeLine.GetUnits(reference, time);
            }

            internal DateTime GetTime(DateTime reference, double units)
            {
                return _timeContext.TimeLine.GetTime(reference, units);
            }
        }

        /// <summary>
        /// <b>Margins</b> indicates the size of the margins between the grid rectangle in the
        /// timeline area and the actual control client rectangle.
        /// </summary>
        /// <remarks>
        /// Changing this value may change the layout of the
        /// TimeControl when the time rectangle is changed.
        /// </remarks>
        public class Margins : ICloneable
        {
            private bool _all;
            private int _bottom;
            private int _top;
            private int _left;
            private int _right;
            private TimeControl _owner;

            // used internally
            internal Margins(TimeControl control)
            {
                _owner = control;
                _all = true;
                _left = _right = _top = _bottom = 0;
            }

            /// <summary>
            /// Executes equality testing.
            /// </summary>
            public override bool Equals(object o)
            {
                Margins p = o as Margins;
                if (p == null)
                {
                    return false;
                }
                // Equality compares the four sizes only, not the uniform flag or the owner.
                return p._top == _top && p._left == _left && p._bottom == _bottom && p._right == _right;
            }

            /// <summary>
            /// Computes a hashcode for this instance.
            /// </summary>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            object ICloneable.Clone()
            {
                // The clone keeps the same owner, so edits to it still notify and relayout the
                // original control.
                Margins p = new Margins(_owner);
                p._all = _all;
                p._bottom = _bottom;
                p._top = _top;
                p._left = _left;
                p._right = _right;
                return p;
            }

            /// <summary>
            /// Retrieves a string describing this instance.
            /// </summary>
            public override string ToString()
            {
                return string.Empty;
            }

            private void OnTimeMarginsChanged()
            {
                _owner.OnTimeRectangleChanged(EventArgs.Empty);
                _owner.InternalInvalidate();
            }

            /// <summary>
            /// Gets/sets the left, right, top and bottom margins.
            /// </summary>
            /// <returns>Left, right, top and bottom margins.</returns>
            [RefreshProperties( RefreshProperties.All )]
            [NotifyParentProperty( true )]
            [Description("The left, right, top and bottom margins.")]
            public int All
            {
                get
                {
                    // All reports the shared value only in uniform mode. In per-side mode it reads
                    // 0 even if the sides happen to be equal.
                    return _all ? _top : 0;
                }
                set
                {
                    // While initializing, All = 0 is ignored. This lets deserialization of the
                    // default value leave individually set margins intact.
                    if (_owner.IsInitializing && value == 0)
                    {
                        return;
                    }
                    // Setting All while in per-side mode always fires a change, even if the top
                    // value is equal, because it switches back to uniform margins.
                    if (!_all || _top != value)
                    {
                        _all = true;
                        _bottom = _right = _left = _top = value;
                        OnTimeMarginsChanged();
                    }
                }
            }

            private bool ShouldSerializeAll()
            {
                return _all && _top != 0;
            }

            private void ResetAll()
            {
                All = 0;
            }

            /// <summary>
            /// Gets/sets the bottom margin.
            /// </summary>
            /// <returns>The bottom margin</returns>
            [RefreshProperties( RefreshProperties.All )]
            [NotifyParentProperty( true )]
            [Description("The bottom margin.")]
            public int Bottom
            {
                get
                {
                    return _bottom;
                }
                set
                {
                    // While initializing, a side value equal to the uniform margin is ignored, so
                    // deserialized defaults do not switch the margins out of uniform mode.
                    if (_owner.IsInitializing && _all && value == All)
                    {
                        return;
                    }
                    // Any side assignment in uniform mode leaves uniform mode, even with an
                    // unchanged value. All then reports 0.
                    if (_all || _bottom != value)
                    {
                        _all = false;
                        _bottom = value;
                        OnTimeMarginsChanged();
                    }
                }
            }

            private bool ShouldSerializeBottom()
            {
                return !_all && _bottom != 0;
            }

            private void ResetBottom()
            {
                Bottom = 0;
            }

            /// <summary>
            /// Gets/sets the top margin.
            /// </summary>
            /// <returns>The top margin</returns>
            [RefreshProperties( RefreshProperties.All )]
            [NotifyParentProperty( true )]
            [Description("The top margin.")]
            public int Top
            {
                get
                {
                    return _top;
                }
                set
                {
                    if (_owner.IsInitializing && _all && value == All)
                    {
                        return;
                    }
                    if (_all || _top != value)
                    {
                        _all = false;
                        _top = value;
                        OnTimeMarginsChanged();
                    }
                }
            }

            private bool ShouldSerializeTop()
            {
                return !_all && _top != 0;
            }

            private void ResetTop()
            {
                Top = 0;
            }

            /// <summary>
            /// Gets/sets the left margin.
            /// </summary>
            /// <returns>The left margin</returns>
            [RefreshProperties( RefreshProperties.All )]
            [NotifyParentProperty( true )]
            [Description("The left margin.")]
            public int Left
            {
                get
                {
                    return _left;
                }
                set
                {
                    if (_owner.IsInitializing && _all && value == All)
                    {
                        return;
                    }
                    if (_all || _left != value)
                    {
                        _all = false;
                        _left = value;
                        OnTimeMarginsChanged();
                    }
                }
            }

            private bool ShouldSerializeLeft()
            {
                return !_all && _left != 0;
            }

            private void ResetLeft()
            {
                Left = 0;
            }

            /// <summary>
            /// Gets/sets the right margin.
            /// </summary>
            /// <returns>The right margin</returns>
            [RefreshProperties( RefreshProperties.All )]
            [NotifyParentProperty( true )]
            [Description("The right margin.")]
            public int Right
            {
                get
                {
                    return _right;
                }
                set
                {
                    if (_owner.IsInitializing && _all && value == All)
                    {
                        return;
                    }
                    if (_all || _right != value)
                    {
                        _all = false;
                        _right = value;
                        OnTimeMarginsChanged();
                    }
                }
            }

            private bool ShouldSerializeRight()
            {
                return !_all && _right != 0;
            }

            private void ResetRight()
            {
                Right = 0;
            }

            /// <summary>
            /// Sets the left, right, top and bottom margin.
            /// </summary>
            /// <param name="left">The left margin</param>
            /// <param name="right">The right margin</param>
            /// <param name="top">The top margin</param>
            /// <param name="bottom">The bottom margin</param>
            public void SetMargins(int left, int right, int top, int bottom)
            {
                // This always switches to per-side mode and always raises a change, even when the
                // values are unchanged.
                _all = false;
                _left = left;
                _right = right;
                _top = top;
                _bottom = bottom;
                OnTimeMarginsChanged();
            }

        }

        internal class MarginsConverter : TypeConverter
        {
            public override PropertyDescriptorCollection GetProperties(
                ITypeDescriptorContext context,
                object value,
                Attribute[] attributes)
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(Margins), attributes);
                // This fixes the order in which the margin properties appear when Margins is
                // expanded in the property grid.
                return props.Sort(new string[] { "All", "Left", "Top", "Right", "Bottom" });
            }

            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }

    }
}
