namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// Why the value of a <see cref="GenericValueEditor"/> has changed.
    /// </summary>
    public enum ValueChangedReason
    {
        /// <summary>The value was set by code.</summary>
        Programmatic,
        /// <summary>The typed text was committed (Enter key or focus leaving the text box).</summary>
        Text,
        /// <summary>The value was chosen in the drop-down or modal editor.</summary>
        Editor,
        /// <summary>An up or down button was clicked.</summary>
        UpDownButton
    }

    /// <summary>
    /// Handles the ValueChanged event of a <see cref="GenericValueEditor"/>.
    /// </summary>
    public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
}
