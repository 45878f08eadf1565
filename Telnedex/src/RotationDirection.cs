/*
 * Maps each rotation direction to a signed axis string; for example, XNeg becomes "-X" and ZPos
 * becomes "+Z".
 */
namespace Telnedex
{
   /// <summary>
   /// Directions for rotation of an object
   /// </summary>
   public enum RotationDirections { XNeg, XPos, YNeg, YPos, ZNeg, ZPos}
   
   public static class RotationDirectionsExtensions
   {
      public static string ToCmdString(this RotationDirections dir)
      {
         string dirString = "";
         switch(dir)
         {
            case RotationDirections.XNeg: dirString = "-X"; break;
            case RotationDirections.XPos: dirString = "+X"; break;
            case RotationDirections.YNeg: dirString = "-Y"; break;
            case RotationDirections.YPos: dirString = "+Y"; break;
            case RotationDirections.ZNeg: dirString = "-Z"; break;
            case RotationDirections.ZPos: dirString = "+Z"; break;
         }
         // A value outside the six members, such as one cast from an integer, matches no case and
         // returns the empty string.
         return dirString;
      }
   }
}
