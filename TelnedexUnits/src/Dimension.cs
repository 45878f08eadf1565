namespace Telnedex.Units
{
    /// <summary>
    /// A physical dimension: its name, its SI base units, the exponents of the base dimensions
    /// (in the order of DimensionExponents) and the units it can be expressed in.
    /// </summary>
    public class Dimension
    {
        public string Name { get; private set; }
        private readonly string baseUnits;
        private readonly int[] exponents;
        public UnitCollection Units { get; private set; }

        public Dimension(string name, string baseUnits,
            int m, int s, int kg, int A, int K, int cd, int mol, int rad, int sr,
            UnitCollection units)
        {
            this.Name = name;
            this.baseUnits = baseUnits;
            this.exponents = new int[] { m, s, kg, A, K, cd, mol, rad, sr };
            this.Units = units;
        }

        public bool Contains(string unitName)
        {
            return unitName != null && this.Units.ContainsKey(unitName);
        }
    }
}
