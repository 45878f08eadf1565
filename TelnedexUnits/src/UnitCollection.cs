/*
 * Stores units by name, building each Unit from its parts.
 */
namespace Telnedex.Units
{
    using System.Collections.Generic;

    public class UnitCollection : Dictionary<string, Unit>
    {
        public void Add(string name, double scale, double offset, bool isDefault = false)
        {
            Unit unit = new Unit(name, scale, offset, isDefault);
            // Dictionary Add throws on a duplicate name.
            this.Add(name, unit);
        }
   }
}
