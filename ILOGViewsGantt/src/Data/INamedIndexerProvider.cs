namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// An object whose custom properties are read and written by name.
    /// </summary>
    public interface INamedIndexerProvider
    {
        /// <summary>Gets or sets the value of a custom property.</summary>
        object this[string name] { get; set; }
    }
}
