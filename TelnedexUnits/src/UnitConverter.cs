/*
 * Converts numeric values between units using the global dimension table, going through SI on
 * every path: to SI is value times Scale plus Offset, and from SI is the inverse. Each operation
 * has two overloads, one that resolves units by name lookup and one that takes Unit objects. Full
 * conversions first check that both units belong to the same dimension.
 */
using System;
using System.Linq;

namespace Telnedex.Units
{
    public class UnitConverter
    {
        /// <summary>
        /// Parameters are dynamic, so arithmetic binds at runtime and the result type follows the
        /// operand types; for example, an int value times a double Scale yields a double.
        /// </summary>
        public dynamic ConvertToSI(dynamic value, string srcUnits)
        {
            Unit srcUnit = UnitTable.Dimensions.UnitByName(srcUnits);
            if (srcUnit == null) throw new ApplicationException(string.Format("Cannot convert to SI units.  Unknown unit type [{0}]", srcUnits));

            // Example: with Scale 0.3048 and Offset 0, 10 becomes 3.048.
            return (value * srcUnit.Scale) + srcUnit.Offset;
        }

        public dynamic ConvertToSI(dynamic value, Unit srcUnit)
        {
            if (srcUnit == null) throw new ApplicationException("Cannot convert to SI units.  Source units not specified.");

            return (value * srcUnit.Scale) + srcUnit.Offset;
        }

        public dynamic ConvertFromSI(dynamic value, string destUnits)
        {
            Unit destUnit = UnitTable.Dimensions.UnitByName(destUnits);
            if (destUnit == null) throw new ApplicationException(string.Format("Cannot convert from SI units.  Unknown unit type [{0}]", destUnits));

            // Inverts the SI mapping: with Offset 273.15 and Scale 1, 298.15 becomes 25.
            return (value - destUnit.Offset) / destUnit.Scale;
        }

        public dynamic ConvertFromSI(dynamic value, Unit destUnit)
        {
            if (destUnit == null) throw new ApplicationException("Cannot convert from SI units.  Destination units not specified.");

            return (value - destUnit.Offset) / destUnit.Scale;
        }

        public dynamic Convert(dynamic value, string srcUnits, string destUnits)
        {
            Dimension srcDim;
            // The out dimension is kept so the source and destination dimensions can be compared
            // below.
            Unit srcUnit = UnitTable.Dimensions.UnitByName(srcUnits, out srcDim);
            if (srcUnit == null) throw new ApplicationException(string.Format("Cannot do unit conversion.  Unknown source unit type [{0}]", srcUnits));

            Dimension destDim;
            Unit destUnit = UnitTable.Dimensions.UnitByName(destUnits, out destDim);
            if (destUnit == null) throw new ApplicationException(string.Format("Cannot do unit conversion.  Unknown destination unit type [{0}]", destUnits));

            // Units from different dimensions are rejected before any arithmetic is done.
            if (srcDim != destDim) throw new ApplicationException(string.Format("Cannot do unit conversion.  Can't convert from [{0}] ({1}) to [{2}] ({3}).", srcUnit.Name, srcDim.Name, destUnit.Name, destDim.Name));

            // Converts in two steps through SI: with source Scale 1000 and destination Scale 1, 2
            // becomes 2000.
            dynamic siValue = (value * srcUnit.Scale) + srcUnit.Offset;
            return (siValue - destUnit.Offset) / destUnit.Scale;
        }

        public dynamic Convert(dynamic value, Unit srcUnit, Unit destUnit)
        {
            if (srcUnit == null) throw new ApplicationException("Cannot do unit conversion.  Source units not specified.");
            if (destUnit == null) throw new ApplicationException("Cannot do unit conversion.  Destination units not specified.");

            // DimensionOfUnit matches by unit name only and throws if no dimension holds it.
            Dimension srcDim = UnitTable.Dimensions.DimensionOfUnit(srcUnit);
            Dimension destDim = UnitTable.Dimensions.DimensionOfUnit(destUnit);

            if (srcDim == null || destDim == null) throw new ApplicationException("Cannot do unit conversion.  Corresponding unit dimension not found");

            if (srcDim != destDim) throw new ApplicationException(string.Format("Cannot do unit conversion.  Can't convert from [{0}] ({1}) to [{2}] ({3}).", srcUnit.Name, srcDim.Name, destUnit.Name, destDim.Name));

            dynamic siValue = (value * srcUnit.Scale) + srcUnit.Offset;
            return (siValue - destUnit.Offset) / destUnit.Scale;
        }



    }
}
