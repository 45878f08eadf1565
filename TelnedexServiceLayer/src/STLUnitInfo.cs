namespace Telnedex.ServiceTypes.General
{
    /// <summary>
    /// One choice of the STL units list: its label and the scale from those units to the internal
    /// ones (inches), as DisplayUnits.ScaleToInternal gives it.
    /// </summary>
    public class STLUnitInfo
    {
        public STLUnitInfo(string name, double scale)
        {
            Name = name;
            Scale = scale;
        }

        public string Name { get; private set; }
        public double Scale { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
