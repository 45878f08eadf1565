using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Internal.Expressions;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// CalendarViewBarStyle is used to specify the appearance of activity bars in
    /// <see cref="ILOG.Views.Gantt.Windows.Forms.CalendarView"/> controls.
    /// </summary>
    /// <remarks>
    /// A collection of bar styles for a control is stored in the
    /// <see cref="ILOG.Views.Gantt.Windows.Forms.CalendarView.ActivityBarStyles"/>
    /// property.
    /// <p>
    /// This class fires the events
    /// <see cref="event:ILOG.Views.Gantt.Windows.Forms.CalendarViewBarStyle.StyleChanged"/>, 
    /// <see cref="event:ILOG.Views.Gantt.Windows.Forms.CalendarViewBarStyle.StyleForChanged"/>, 
    /// and <see cref="event:ILOG.Views.Gantt.Windows.Forms.CalendarViewBarStyle.BarRoundingChanged"/>
    /// when a property is changed.
    /// </p>
    /// </remarks>
    [TypeConverter("ILOG.Views.Gantt.Windows.Forms.CalendarViewBarStyleConverter")]
    public class CalendarViewBarStyle
    {
        /// <summary>
        /// This event is fired when a style is changed.
        /// </summary>
        public event System.EventHandler StyleChanged;

        /// <summary>
        /// This event is fired when a "StyleFor" property of a style is changed.
        /// </summary>
        public event System.EventHandler StyleForChanged;

        /// <summary>
        /// This event is fired when a "BarRounding" property of a style is changed.
        /// </summary>
        public event System.EventHandler BarRoundingChanged;

        ILOG.Views.Internal.Expressions.Expression _expression =
                new ILOG.Views.Internal.Expressions.Expression(); // who to apply to

        /// <summary>
        /// _expression decides which activities the style applies to (StyleFor), and _dexpression
        /// yields the bar text (DisplayedText). Both are re-parsed whenever their source string
        /// changes.
        /// </summary>
        ILOG.Views.Internal.Expressions.Expression _dexpression =
                new ILOG.Views.Internal.Expressions.Expression(); // how to display text

        /// <summary>
        /// Creates a new activity bar style.
        /// </summary>
        public CalendarViewBarStyle()
        {
            // Setting the property rather than the field also parses the display expression, so
            // GetText works on a new style.
            DisplayedText = "Name";
            _barRounding = true;
        }

        Color _color = Color.LightSkyBlue;
        Color _foreColor = Color.Black;
        Color _secondColor = Color.Empty;
        Color _borderColor = Color.Black;
        CalendarBarFillStyle _fillStyle = CalendarBarFillStyle.Solid;
        HatchStyle _hatchstyle = HatchStyle.Percent50;

        private System.IFormatProvider _formatInfo = null;

        [Browsable(false)]
        [DefaultValue(null)]
        public System.IFormatProvider FormatInfo
        {
            get
            {
                return _formatInfo;
            }
            set
            {
                // When the current value is null, any assignment stores the value and raises
                // StyleChanged, even if the new value is also null.
                if (_formatInfo == null || !_formatInfo.Equals(value))
                {
                    _formatInfo = value;
                    OnStyleChanged(System.EventArgs.Empty);
                }
            }
        }


        /// <summary>
        /// Indicates whether the start time of a bar is set to the beginning of a day
        /// and whether the end time is set to the end of a day.
        /// </summary>
        /// <value>
        /// <c>True</c> if the bar rounding is enabled, <c>False</c> otherwise.
        /// </value>
        [DefaultValue(true)]
        [Localizable(true)]
        [Category("Appearance")]
        [Description("Indicates whether the start and end time of the bars are rounded to the beginning and end of a day.")]
        public bool BarRounding
        {
            get
            {
                return _barRounding;
            }
            set
            {
                bool add = BarRounding != value;

                if (add)
                {
                    _barRounding = value;
                    OnBarRoundingChanged(System.EventArgs.Empty);
                }
            }
        }

        bool _barRounding;

        /// <summary>
        /// Gets or sets the color used to outline 
        /// the activity bar.
        /// </summary>
        /// <value>
        /// Must not be <c>Color.Empty</c>.
        /// </value>
        [DefaultValue(typeof(Color), "Black")]
        [Localizable(true)]
        [Category("Appearance")]
        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                if (_borderColor != value)
                {
                    _borderColor = value;
                    OnStyleChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color used to write the text inside 
        /// the activity bar.
        /// </summary>
        /// <value>
        /// Can be <c>Color.Empty</c>.
        /// </value>
        [Localizable(true)]
        [DefaultValue(typeof(Color), "Black")]
        [Category("Appearance")]
        public Color ForeColor
        {
            get
            {
                return _foreColor;
            }
            set
            {
                if (_foreColor != value)
                {
                    _foreColor = value;
                    OnStyleChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color used to fill the activity bar.
        /// </summary>
        /// <value>
        /// Can be <c>Color.Empty</c>.
        /// </value>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "LightSkyBlue")]
        [RefreshProperties(RefreshProperties.All)]
        [Localizable(true)]
        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                if (value != _color)
                {
                    _color = value;
                    OnStyleChanged(System.EventArgs.Empty);
                }
            }
        }


        /// <summary>
        /// Gets the text displayed in the activity bar corresponding 
        /// to this style.
        /// </summary>
        /// <param name="activity">The activity to display</param>
        /// <returns>The displayed text computed from an activity.</returns>
        public string GetText(ILOG.Views.Gantt.Data.IActivity activity)
        {
            // A null DisplayedText means no text is shown, and no expression is evaluated.
            if (_text == null)
                return null;

            // One evaluation context is reused across calls and shared with Accept. Its object and
            // format are cleared in finally so no activity stays referenced between calls.
            if (_context == null)
                _context = new ActivityEvaluationContext(activity);
            else
                _context.Object = activity;

            _context.FormatInfo = _formatInfo;

            try
            {
                return _dexpression.EvalString(_context);
            }
            catch (FormatException)
            {
                // Evaluation errors caused by the data are shown as "Bad Format" in the bar
                // instead of failing the paint. Other exceptions propagate.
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
            catch
            {
                throw;
            }
            finally
            {
                _context.Object = null;
                _context.FormatInfo = null;
            }
        }

        ActivityEvaluationContext _context;

        /// <summary>
        /// Gets or sets the text displayed in the activity bar corresponding 
        /// to this style.
        /// </summary>
        /// <value>
        /// An expression evaluated on the activity. Can be <c>null</c>.
        /// </value>
        [Localizable(true)]
        [DefaultValue("Name")]
        [Browsable(true)]
        [Category("Appearance")]
        public string DisplayedText
        {
            get
            {
                return _text;
            }
            set
            {
                if (value != _text)
                {
                    _text = value;
                    // A null text is parsed as an empty expression, while _text itself stays null
                    // so GetText returns null.
                    _dexpression.Value = (value != null) ? value : string.Empty;
                    _dexpression.Parse();
                    OnStyleChanged(System.EventArgs.Empty);
                }
            }
        }

        string _text;

        /// <summary>
        /// Gets or sets the second color used to fill the activity bar.
        /// </summary>
        /// <value>
        /// Can be <c>Color.Empty</c>. If <c>Color.Empty</c>, the color
        /// is the value of the <c>Color</c> property.
        /// </value>
        [Localizable(true)]
        [Category("Appearance")]
        public Color SecondColor
        {
            get
            {
                // An empty second color falls back to Color, so a gradient with no second color is
                // drawn in one color.
                if (_secondColor == Color.Empty)
                    return Color;
                return _secondColor;
            }
            set
            {
                if (value != _secondColor)
                {
                    _secondColor = value;
                    OnStyleChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Serialization tests the field rather than the getter, because the getter never returns
        /// Color.Empty.
        /// </summary>
        private bool ShouldSerializeSecondColor()
        {
            return _secondColor != Color.Empty;
        }

        private void ResetSecondColor()
        {
            SecondColor = Color.Empty;
        }

        /// <summary>
        /// The background color for hatched bars.
        /// </summary>
        [Browsable(false)]
        public Color HatchBackColor
        {
            get
            {
                // Hatched bars with no second color use a transparent background, unlike
                // SecondColor, which falls back to Color.
                if (_secondColor == Color.Empty)
                    return Color.Transparent;
                return _secondColor;
            }
        }



        /// <summary>
        /// Gets or sets the hatch style used to fill the activity bar.
        /// </summary>
        /// <value>
        ///  The default value is <c>HatchStyle.Percent50</c>.
        /// <p>
        /// This property is ignored unless the <c>FillStyle</c> property 
        /// is <c>Hatched</c>.
        /// </p>
        /// </value>
        /// <seealso cref="ILOG.Views.Gantt.Windows.Forms.CalendarViewBarStyle.FillStyle"/>
        [DefaultValue(HatchStyle.Percent50)]
        [Localizable(true)]
        [Category("Appearance")]
        public HatchStyle HatchStyle
        {
            get
            {
                return _hatchstyle;
            }
            set
            {
                if (value != _hatchstyle)
                {
                    _hatchstyle = value;
                    OnStyleChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the fill style used to fill the activity bar.
        /// </summary>
        /// <seealso cref="ILOG.Views.Gantt.Windows.Forms.CalendarViewBarStyle.HatchStyle"/>
        /// <value>
        /// A <see cref="ILOG.Views.Gantt.Windows.Forms.CalendarBarFillStyle"/> value.
        /// The default fill style is <c>Solid</c>.
        /// <p>
        /// If the fill style is <c>Hatched</c>, then the <c>HatchStyle</c> property 
        /// specifies the hatch to use.
        /// </p>
        /// </value>
        [Localizable(true)]
        [DefaultValue(CalendarBarFillStyle.Solid)]
        [Category("Appearance")]
        public CalendarBarFillStyle FillStyle
        {
            get
            {
                return _fillStyle;
            }
            set
            {
                if (value != _fillStyle)
                {
                    _fillStyle = value;
                    OnStyleChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Fires the StyleChanged event.
        /// </summary>
        protected virtual void OnStyleChanged(System.EventArgs e)
        {
            if (StyleChanged != null)
                StyleChanged(this, e);
        }

        /// <summary>
        /// Fires the StyleForChanged event.
        /// </summary>
        protected virtual void OnStyleForChanged(System.EventArgs e)
        {
            if (StyleForChanged != null)
                StyleForChanged(this, e);
        }

        /// <summary>
        /// Fires the BarRoundingChanged event.
        /// </summary>
        protected virtual void OnBarRoundingChanged(System.EventArgs e)
        {
            if (BarRoundingChanged != null)
                BarRoundingChanged(this, e);
        }

        /// <summary>
        /// Indicates whether a style applies to an activity.
        /// </summary>
        /// <value>
        /// <c>True</c> whether style is appliable to an activity, <c>False</c> otherwise.
        /// </value>
        /// <param name="activity">The activity to test.</param>
        public virtual bool Accept(ILOG.Views.Gantt.Data.IActivity activity)
        {
            // A null or empty StyleFor matches every activity, and no expression is evaluated.
            if (_styleFor == null || _styleFor.Length == 0)
            {
                return true; // no restriction
            }

            try
            {
                // The context is created on first use and then reused, and the same context object
                // serves GetText.
                if (_context == null) // that will accelerate a lot
                    _context = new ActivityEvaluationContext(activity);
                else
                    _context.Object = activity;

                return _expression.EvalBoolean(_context);
            }
            catch (FormatException)
            {
                // An expression that cannot be evaluated for this activity is treated as not
                // matching, so the next style can be tried.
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
            catch
            {
                throw;
            }
            finally
            {
                _context.Object = null;
            }
        }

        string _styleFor;

        /// <summary>
        /// Gets or sets the property expression that expresses when a style is 
        /// used by an activity.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If no <c>StyleFor</c> expression is specified (or it is an empty string) 
        /// then the style applies
        /// to all activities. If the StyleFor expression returns <c>true</c>, the style 
        /// applies, otherwise the style does not apply.
        /// </para>
        /// </remarks>
        /// <value>
        /// An expression, like: 
        /// <c>Activity.IsMilestone == false &amp;&amp; Activity.IsGroup == false</c>
        /// </value>
        [Localizable(true)]
        [DefaultValue("")]
        [Category("Style For")]
        public string StyleFor
        {
            get
            {
                // The getter never returns null, so callers such as ToString can read Length
                // safely.
                if (_styleFor != null)
                    return _styleFor;
                return string.Empty;
            }
            set
            {
                if (_styleFor != value)
                {
                    _styleFor = value;
                    // A null value is parsed as an empty expression, and Accept treats that as
                    // matching all activities.
                    _expression.Value = (value != null) ? value : "";
                    _expression.Parse();
                    OnStyleForChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Returns a string representation of this object.
        /// </summary>
        /// <returns>A string representation of this object.</returns>
        public override string ToString()
        {
            if (StyleFor.Length == 0)
                return "All";
            return StyleFor;
        }
    }
}
