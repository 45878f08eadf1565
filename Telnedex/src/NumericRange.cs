namespace Telnedex
{
   /// <summary>
   /// A range of numbers between a minimum and a maximum, each end inclusive or not.
   /// </summary>
   public class NumericRange
   {
      private readonly double min;
      private readonly bool minInclusive;
      private readonly double max;
      private readonly bool maxInclusive;

      public NumericRange(double min, bool minInclusive, double max, bool maxInclusive)
      {
         this.min = min;
         this.minInclusive = minInclusive;
         this.max = max;
         this.maxInclusive = maxInclusive;
      }

      public bool Contains(double value)
      {
         bool aboveMin = minInclusive ? value >= min : value > min;
         bool belowMax = maxInclusive ? value <= max : value < max;
         return aboveMin && belowMax;
      }
   }
}
