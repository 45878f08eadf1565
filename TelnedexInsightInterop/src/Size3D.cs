using System;
using System.Globalization;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// A model's size as the engine reports it: "x y z" in its internal units.
    /// </summary>
    public class Size3D
    {
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public Size3D(string size)
        {
            string[] parts = size.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            this.X = Double.Parse(parts[0], CultureInfo.InvariantCulture);
            this.Y = Double.Parse(parts[1], CultureInfo.InvariantCulture);
            this.Z = Double.Parse(parts[2], CultureInfo.InvariantCulture);
        }
    }
}
