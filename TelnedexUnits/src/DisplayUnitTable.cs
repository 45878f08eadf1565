/*
 * Keys a per-unit-system display unit collection by any caller-chosen type.
 */
namespace Telnedex.Units
{
    using System.Collections.Generic;

    public class DisplayUnitTable<T> : Dictionary<T, DisplayUnitCollection>
    {
    }
}
