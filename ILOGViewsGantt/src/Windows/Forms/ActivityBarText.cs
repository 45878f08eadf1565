using System;
using System.Drawing;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Internal;
using ILOG.Views.Internal.Expressions;

namespace ILOG.Views.Gantt.Windows.Forms
{
	/// <summary>
	/// The <b>ActivityBarText</b> class represents an activity
	/// bar additional field (bar top or bar bottom).
	/// </summary>
	/// <seealso cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle.TopLeft"/>
	/// <seealso cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle.TopRight"/>
	/// <seealso cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle.BottomLeft"/>
	/// <seealso cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle.BottomRight"/>
	public class ActivityBarText
		: System.ICloneable
	{
		/// <summary>
		/// Initializes a new instance of ActivityBarText.
		/// </summary>
		///
		internal ActivityBarText(ActivityBarStyle style)
		{
			_style = style;
			_value = null;
			_formatInfo = null;
		}

		/// <summary>
		/// Lets the owner re-attach this text, for example after cloning, so change events reach
		/// the right style.
		/// </summary>
		internal ActivityBarStyle Style
		{
			set
			{
				_style = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of this ActivityBarText.
		/// </summary>
		/// <value> An expression describing the text value.</value>
		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Localizable(false)]
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				if (value != _value)
				{
					Expression expression =
						new Expression(value != null ? value
							       : "");
					// Parsing happens before any field is assigned, so if it throws, the old value
					// and expression stay in place and no change event is raised. A null value is
					// parsed as an empty expression but stored as null.
					expression.Parse();

					_value = value;
					_expression = expression;
					_style.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the text color.
		/// </summary>
		/// <value>
		/// The text color when using the <see cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle.TopLeft"/>, 
		/// <see cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle.TopRight"/>, 
		/// <see cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle.BottomLeft"/> or 
		/// <see cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle.BottomRight"/> 
		/// properties of an <see cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle"/>.
		/// </value>
		[System.ComponentModel.Description("The color used to draw the text.")]
		[System.ComponentModel.Localizable(false)]
		[System.ComponentModel.AmbientValue(typeof(Color), "")]
		public Color TextColor
		{
			get
			{
				// An empty colour means the colour is not set here, and the owning style's
				// TextColor is returned. Setting Color.Empty goes back to inheriting it.
				if (!_textColor.IsEmpty) return _textColor;
				return _style.TextColor;
			}
			set
			{
				if (value != _textColor)
				{
					_textColor = value;
					_style.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Only a colour set on this instance is serialized. An inherited colour is left out.
		/// </summary>
		private bool ShouldSerializeTextColor()
		{
			return _textColor != Color.Empty;
		}

		/// <summary>
		/// Gets or sets the text color when the activity is selected.
		/// </summary>
		/// <value>
		/// The text color when using the <see cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle.TopLeft"/>, 
		/// <see cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle.TopRight"/>, 
		/// <see cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle.BottomLeft"/> or 
		/// <see cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle.BottomRight"/> 
		/// properties of an <see cref="ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle"/>.
		/// </value>
		[System.ComponentModel.Description("The color used to draw the selected text.")]
		[System.ComponentModel.Localizable(false)]
		[System.ComponentModel.AmbientValue(typeof(Color), "")]
		public Color SelectionTextColor
		{
			get
			{
				// As with TextColor, an empty colour falls back to the owning style's
				// SelectionTextColor.
				if (!_selectedTextColor.IsEmpty) return _selectedTextColor;
				return _style.SelectionTextColor;
			}
			set
			{
				if (value != _selectedTextColor)
				{
					_selectedTextColor = value;
					_style.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		private bool ShouldSerializeSelectionTextColor()
		{
			return _selectedTextColor != Color.Empty;
		}

		/// <summary>
		/// Gets or sets the horizontal text alignment.
		/// </summary>
		/// <value>The horizontal text alignment.
		/// </value>
		[System.ComponentModel.Description("The horizontal alignment used to draw the text.")]
		[System.ComponentModel.DefaultValue(System.Drawing.StringAlignment.Near)]
		[System.ComponentModel.Localizable(false)]
		public System.Drawing.StringAlignment TextAlign
		{
			get
			{
				return _textAlignment;
			}
			set
			{
				if (_textAlignment != value)
				{
					_textAlignment = value;
					_style.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the vertical text position. 
		/// </summary>
		/// <value>The vertical text position.
		/// </value>
		[System.ComponentModel.DefaultValue(System.Drawing.StringAlignment.Near)]
		[System.ComponentModel.Localizable(false)]
		[System.ComponentModel.Description("The vertical alignment used to draw the text.")]
		public System.Drawing.StringAlignment TextPosition
		{
			get
			{
				return _textPosition;
			}
			set
			{
				if (_textPosition != value)
				{
					_textPosition = value;
					_style.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Browsable(false)]
		public IFormatProvider FormatInfo
		{
			get
			{
				return _formatInfo;
			}
			set
			{
				// When the current provider is null, every assignment raises a change event, even
				// one that sets null again.
				if (_formatInfo == null
				    || !_formatInfo.Equals(value))
				{
					_formatInfo = value;
					_style.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets the text to be rendered relative to the specified object.
		/// </summary>
		/// 
		/// <param name="obj">The scheduling object from which to evaluate the text.</param>
		///
		/// <returns>the text.</returns>
		public string GetText(Object obj)
		{
			// A null Value means there is no label, and evaluation is skipped. This check runs
			// before the type test, so any object, even one that is neither kind, returns null
			// here.
			if (_value == null)
			{
				return null;
			}
			else if (obj is IActivity)
			{
				IActivity act = (IActivity)obj;
				// One cached context is kept per instance. It is rebuilt only when the kind of
				// item changes between activity and reservation; otherwise only its Object is
				// retargeted.
				if (_context == null || !(_context is ActivityEvaluationContext))
				{
					_context = new ActivityEvaluationContext(act);
				}
				else
				{
					_context.Object = act;
				}
			}
			else if (obj is IReservation)
			{
				IReservation res = (IReservation)obj;
				if (_context == null || !(_context is ReservationEvaluationContext))
				{
					_context = new ReservationEvaluationContext(res);
				}
				else
				{
					_context.Object = res;
				}
			}
			else
			{
				// Only activities and reservations can be evaluated; any other non-null object
				// fails here.
				throw new InvalidCastException("object is not an IActivity neither an IReservation reference");
			}
			((DefaultEvaluationContext)_context).FormatInfo = FormatInfo;
			try
			{
				// Format, argument and cast errors raised by the expression become the fixed text
				// "Bad Format" so that one bad item still draws. Any other exception propagates
				// unchanged.
				return _expression.EvalString(_context);
			}
			catch(System.FormatException)
			{
				return "Bad Format";
			}
			catch(System.ArgumentException)
			{
				return "Bad Format";
			}
			catch(System.InvalidCastException)
			{
				return "Bad Format";
			}
			catch
			{
				throw;
			}
			finally
			{
				// The context is reused across calls, so the item and format provider are cleared
				// after every evaluation, whether it succeeded or failed, so that it holds no
				// reference to the last item.
				_context.Object = null;
				((DefaultEvaluationContext)_context).FormatInfo = null;
			}
		}

		private ActivityBarStyle _style;
		private string _value;
		private Color _textColor = Color.Empty;
		private Color _selectedTextColor = Color.Empty;
		private StringAlignment _textAlignment;
		private StringAlignment _textPosition;
		private GanttEvaluationContext _context;
		private IFormatProvider _formatInfo;
		private Expression _expression = new Expression();

		#region ICloneable Members

		/// <summary>
		/// MemberwiseClone would share the cached context and parsed expression with the source, so
		/// the clone gets a fresh expression parsed from its own Value and builds its own context
		/// the first time it is used. The style reference is still shared.
		/// </summary>
		public object Clone()
		{
			ActivityBarText abt = (ActivityBarText) MemberwiseClone();
			abt._context = null;
			abt._expression = new Expression();
			if (abt.Value != null)
			{
				abt._expression.Value = abt.Value;
			}
			abt._expression.Parse();
			return abt;
		}

		#endregion
	}
}
