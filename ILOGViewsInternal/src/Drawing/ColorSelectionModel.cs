using global::System;

namespace ILOG.Views.Internal.Drawing
{
	using global::System.Drawing;

	/// <summary>
	/// A property editing model for colors.
	/// </summary>
	internal class ColorSelectionModel
	{
		GenericColor _color;

		/// <summary>
		/// Creates a new model with a black color.
		/// </summary>
		public ColorSelectionModel()
			: this(GenericColor.FromColor(System.Drawing.Color.Black)) {
		}

		/// <summary>
		/// Creates a new model.
		/// </summary>
		/// <param name="color">the initial color value.</param>
		public ColorSelectionModel(GenericColor color) {
			_color = color;
		}

		/// <summary>
		/// The color.
		/// </summary>
		public GenericColor Color {
			get => _color;
			set {
				// Listeners are notified only when GenericColor.Equals reports a difference.
				// Changing only the colour space with the same RGB still counts as a change.
				if (!_color.Equals(value)) {
					_color = value;
					OnColorChanged();
				}
			}
		}

		/// <summary>
		/// Occurs when the color changes.
		/// </summary>
		public event EventHandler ColorChanged;

		/// <summary>
		/// Called by this model when the color changes.
		/// </summary>
		public void OnColorChanged() => ColorChanged?.Invoke(this, null);
	}
}
