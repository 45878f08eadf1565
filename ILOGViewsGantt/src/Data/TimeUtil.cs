/*
 * Static helpers that return the earlier or later of two dates, or the shorter of two time spans.
 */
using System;

namespace ILOG.Views.Gantt.Data {
  
  internal sealed class TimeUtil {
    /// <summary>
    /// The private constructor stops instances from being created, since every member is static.
    /// </summary>
    private TimeUtil() {}

    public static TimeSpan Min(TimeSpan a, TimeSpan b) {
      if (a < b)
        return a;
      return b;
    }

    public static DateTime Min(DateTime a, DateTime b) {
      if (a < b)
        return a;
      return b;
    }

    public static DateTime Max(DateTime a, DateTime b) {
      if (a > b)
        return a;
      return b;
    }
  }
}
