/*
 * Maps each unit system to a unit looked up by name in the global dimension table.
 */
namespace Telnedex.Units
{
    using System.Collections.Generic;

    public class DisplayUnitCollection : Dictionary<UnitSystems, Unit>
    {
        public void Add(UnitSystems system, string unitName)
        {
            base.Add(system, UnitTable.Dimensions.UnitByName(unitName));
        }
    }
}
