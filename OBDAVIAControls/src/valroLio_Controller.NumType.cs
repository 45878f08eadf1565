namespace OBDAVIA.Controls
{
    /// <summary>
    /// Type of value passed to SortRowComparer
    /// </summary>
    public enum NumType
    {
        /// <summary>
        /// First member and the default, so SortRowComparer falls back to plain string comparison.
        /// </summary>
        NotNumber,
        Duration,
        Volume
    }
}
