namespace OBDAVIA.Controls
{
    /// <summary>
    /// Schedule zoom value
    /// </summary>
    public enum ZoomUnit
    {
        /// <summary>
        /// Numbering starts at 1, so default(ZoomUnit), which is 0, is no named level.
        /// </summary>
        HalfDay = 1,
        Day,
        TwoDays,
        FourDays,
        Week,
        TwoWeeks,
        Month
    }
}
