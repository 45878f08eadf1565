/*
 * Tests UnitConverter with unit names given as strings and with unit objects taken from
 * UnitTable.Dimensions. It covers the offset used for temperature and the refusal of mismatched or
 * unknown units. It also checks that DisplayUnitCollection finds a unit by its unit system.
 */
using System;
using Telnedex.Units;
using Xunit;

namespace Tests.TelnedexUnits
{
    public class UnitConverterTests
    {
        readonly UnitConverter conv = new UnitConverter();

        [Fact]
        public void ConvertsBetweenUnitsOfOneDimension()
        {
            // 10 ft at 12 in per foot gives 120 in.
            Assert.Equal(120.0, (double)conv.Convert(10.0, "ft", "in"), 6);
        }

        [Fact]
        public void TemperatureUsesOffset()
        {
            // 25 degrees Celsius plus 273.15 gives 298.15 K, which a scale factor alone can't
            // produce. Here "C" and "degC" both name Celsius.
            Assert.Equal(298.15, (double)conv.ConvertToSI(25.0, "C"), 6);
            Assert.Equal(25.0, (double)conv.ConvertFromSI(298.15, UnitTable.Dimensions.UnitByName("degC")), 6);
        }

        [Fact]
        public void ConvertsUnitObjectsThroughTheirDimension()
        {
            var cm3 = UnitTable.Dimensions.UnitByName("cm^3");
            // 1000 cubic centimetres make one litre.
            Assert.Equal(1.0, (double)conv.Convert(1000.0, cm3, UnitTable.Dimensions.UnitByName("l")), 6);
        }

        [Fact]
        public void RejectsOtherDimensionAndUnknownUnit()
        {
            // A unit of another dimension and an unknown name both throw ApplicationException.
            Assert.Throws<ApplicationException>(() => conv.Convert(1.0, "m", "kg"));
            Assert.Throws<ApplicationException>(() => conv.Convert(1.0, "furlong", "m"));
        }

        [Fact]
        public void DisplayUnitsResolveThroughTable()
        {
            var display = new DisplayUnitCollection { { UnitSystems.SI, "mm" }, { UnitSystems.English, "in" } };
            // "in" resolves to a scale of 0.0254, and the comparison is exact.
            Assert.Equal(0.0254, display[UnitSystems.English].Scale);
        }
    }
}
