namespace Telnedex.Insight.Interop
{
    using System;
    using System.Collections.Generic;
    using Telnedex.Units;

    public static class InsightUnits
    {
        /// <summary>
        /// Provides the native storage units for a limited set of "special case" cached values. Idea is to have one place
        /// to reasonably trace back to this set of values independent of InsightUnitTypes enumeration
        /// </summary>
        public static Dictionary<InsightUnitTypes, String> InternalUnits = new Dictionary<InsightUnitTypes, String>()
        {
            {InsightUnitTypes.ProgressLengthUnits, "in"           },
            {InsightUnitTypes.ProgressVolumeUnits, "in^3"         }
        };

        /// <summary>
        /// Must be assigned before any length or volume progress message is decoded, since
        /// InternalToDisplay indexes it.
        /// </summary>
        public static DisplayUnitTable<InsightUnitTypes> InsightDisplayUnits = null;

        /// <summary>
        /// Selects the target unit system; the source is always the Internal column.
        /// </summary>
        public static UnitSystems InsightUnitSystem = UnitSystems.English;

        /// <summary>
        /// Converts a value from the internal units to the current display units
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="unitType">Unit</param>
        /// <param name="convValue">reference to where to put the new value</param>
        /// <param name="convUnits">reference to where to put the new units</param>
        public static void InternalToDisplay(double value, InsightUnitTypes unitType, out double convValue, out String convUnits)
        {
            // convert from (known) internal system to current units
            Unit from = InsightDisplayUnits[unitType][UnitSystems.Internal];
            Unit to = InsightDisplayUnits[unitType][InsightUnitSystem];

            // For example, 2 in shown in millimetres becomes 50.8, and convUnits then carries that
            // unit's Name.
            convValue = converter.Convert(value, from, to);
            convUnits = to.Name;
        }

        private static UnitConverter converter = new UnitConverter();
    }
}
