namespace Telnedex
{
   /// <summary>
   /// The space a printer builds in (X width, Y depth, Z height) and the gutters kept free at the
   /// edges when parts are packed, in the engine's internal units.
   /// </summary>
   public class BuildEnvelope
   {
      public double Width { get; private set; }
      public double Depth { get; private set; }
      public double Height { get; private set; }
      public double GutterX { get; private set; }
      public double GutterY { get; private set; }

      public BuildEnvelope(double width, double depth, double height, double gutterX, double gutterY)
      {
         this.Width = width;
         this.Depth = depth;
         this.Height = height;
         this.GutterX = gutterX;
         this.GutterY = gutterY;
      }
   }
}
