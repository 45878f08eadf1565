/*
 * Maps dimension types to dimensions and finds a unit, along with the dimension that holds it, by
 * name across every dimension.
 */
namespace Telnedex.Units
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class DimensionCollection : Dictionary<DimensionTypes, Dimension>
    {
        public Unit UnitByName(string unitName, out Dimension dim)
        {
            // No match gives a default pair whose Value is null, which leads to the throw below.
            dim = this.Where(d => d.Value.Contains(unitName)).FirstOrDefault().Value;
            if (dim == null) throw new ApplicationException(string.Format("Unknown unit type: [{0}].", unitName));
            return dim.Units[unitName];
        }

        public Unit UnitByName(string unitName)
        {
            Dimension temp;
            return this.UnitByName(unitName, out temp);
        }

        public Dimension DimensionOfUnit(Unit unit)
        {
            // First throws if no dimension holds the unit's name.
            return this.Where(d => d.Value.Units.ContainsKey(unit.Name)).First().Value;
        }
    }
}
