/*
 * Holds a named unit and the linear mapping the converter uses: SI value equals value times Scale
 * plus Offset.
 */
namespace Telnedex.Units
{
    public class Unit
    {
        public string Name { get; private set; }
        public double Scale { get; private set; }
        public double Offset { get; private set; }
        public bool IsDefault { get; private set; }

        public Unit(string name, double scale, double offset, bool isDefault)
        {
            this.Name = name;
            this.Scale = scale;
            this.Offset = offset;
            this.IsDefault = isDefault;
        }
    }
}
