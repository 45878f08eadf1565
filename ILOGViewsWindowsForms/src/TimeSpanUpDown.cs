using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using ILOG.Views.Util;

namespace ILOG.Views.Windows.Forms
{
	/// <summary>
	/// Represents a dialog that enables users to
	/// edit a <see cref="TimeSpan"/> value. 
	/// </summary>
	[DefaultEvent("ValueChanged")]
	[Description("Displays an up-down control that enables to edit TimeSpan values.")]
	[DefaultProperty("Value")]
	public class TimeSpanUpDown : GenericValueEditor
	{
		static readonly TimeSpan	_defaultValue = new TimeSpan(1, 0, 0, 0);
		static readonly TimeSpan	_defaultIncrement = new TimeSpan(1, 0, 0, 0);

		private bool _userEdit = false;
		private TimeSpan _increment = _defaultIncrement;
		
		/// <summary>
		/// Constructs a timespan editor.
		/// </summary>
		public TimeSpanUpDown ()
		{
			EditedType = typeof(TimeSpan);
			ShowUpDownButton = true;
			Converter = new PrettyTimeSpanConverter();
			Value = _defaultValue;
			TextChanged += new EventHandler(TextHasChanged);
		}

		private void TextHasChanged(object sender, EventArgs e)
		{
			// Any text change, including one caused by assigning Value, marks the text as needing
			// a commit before the next step.
			_userEdit = true;
		}

		/// <summary>
		/// Gets or sets the current increment value.
		/// </summary>
		[
		Category("Data"),
		Browsable(true),
		Description("Indicates the value to increment or decrement at each button click.")
		]		
		public TimeSpan Increment
		{
			get
			{
				return this._increment;
			}
			set
			{
				this._increment = value;
			}
		}

		private void ResetIncrement() 
		{
			Increment = _defaultIncrement;
		}

		/// <summary>
		/// Designer serialization writes Increment only when it differs from one day;
		/// ResetIncrement restores that default.
		/// </summary>
		private bool ShouldSerializeIncrement() 
		{
			return !_increment.Equals(_defaultIncrement);
		}

		/// <summary>
		/// Handles a click on the up button.
		/// </summary>
		/// <param name="e">An object that contains event data.</param>
		protected override void OnUpButtonClick(EventArgs e)
		{
			base.OnUpButtonClick(e);
			// Typed text is committed first so the step applies to what the user entered, not to
			// the last committed value.
			if (_userEdit)
			{
				CommitText(ValueChangedReason.UpDownButton);
			}
			TimeSpan v = (TimeSpan)Value;
			Value = v.Add(_increment);
			// Clearing the flag after assigning Value means a later click does not commit stale
			// text over the stepped value.
			_userEdit = false;
		}

		/// <summary>
		/// Handles a click on the down button.
		/// </summary>
		/// <param name="e">An object that contains event data.</param>
		protected override void OnDownButtonClick(EventArgs e)
		{
			base.OnDownButtonClick(e);
			if (_userEdit)
			{
				CommitText(ValueChangedReason.UpDownButton);
			}
			TimeSpan v = (TimeSpan)Value;
			v = v.Subtract(_increment);
			// Stepping down is clamped at zero, so with a one-day increment a value of twelve
			// hours becomes zero instead of minus twelve hours.
			if (v.Ticks < 0)
				v = new TimeSpan(0);
			Value = v;
			_userEdit = false;
		}
	}
}
