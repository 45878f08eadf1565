using System;

namespace Telnedex
{
   public static class FloatExtensions
   {
      /// <summary>
      /// Determines whether the object's value lies within a specified
      /// range of values.
      /// </summary>
      /// <param name="value">a <see cref="float"/></param>
      /// <param name="range">a <see cref="NumericRange"/></param>
      /// <returns>
      ///   <code>true</code> if <paramref name="range"/> contains <paramref name="value"/>,
      ///   otherwise <code>false</code>.
      /// </returns>
      public static bool InRange(this float value, NumericRange range)
      {
         return range.Contains(value);
      }
   }
}
