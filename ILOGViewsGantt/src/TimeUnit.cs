namespace ILOG.Views.Gantt
{
    /// <summary>
    /// Units of time, from the shortest to the longest.
    /// </summary>
    public enum TimeUnit
    {
        /// <summary>No unit: a fixed duration is used instead.</summary>
        None,
        Millisecond,
        Second,
        Minute,
        Hour,
        HalfDay,
        Day,
        Week,
        Month,
        Quarter,
        HalfYear,
        Year,
        Decade,
        Century,
    }
}
