namespace ILOG.Views.Web.UI
{
    /// <summary>
    /// The drawing mode of the headers and separators of a Web control. The values are those of
    /// <see cref="System.Windows.Forms.FlatStyle"/>, which the wrapped Windows Forms controls use:
    /// a Web control converts between the two by value.
    /// </summary>
    public enum FlatStyle
    {
        /// <summary>Flat drawing.</summary>
        Flat = 0,
        /// <summary>Flat drawing that raises under the pointer.</summary>
        Popup = 1,
        /// <summary>Three-dimensional drawing.</summary>
        Standard = 2,
        /// <summary>Drawing left to the system.</summary>
        System = 3,
        /// <summary>The smooth (three-dimensional) drawing of time scales: same as Standard.</summary>
        Smooth = Standard,
        /// <summary>The document drawing of calendars: same as Standard.</summary>
        Document = Standard
    }
}
