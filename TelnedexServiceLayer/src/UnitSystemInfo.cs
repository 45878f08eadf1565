using Telnedex.Units;

namespace Telnedex.ServiceTypes.General
{
    /// <summary>
    /// One choice of a unit system list: its label and the unit system it stands for.
    /// </summary>
    public class UnitSystemInfo
    {
        public UnitSystemInfo(string name, UnitSystems unitSystem)
        {
            Name = name;
            UnitSystem = unitSystem;
        }

        public string Name { get; private set; }
        public UnitSystems UnitSystem { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
