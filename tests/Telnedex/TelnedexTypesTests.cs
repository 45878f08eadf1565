/*
 * Checks the unit conversions and the string mappings of the printer enumerations. It covers
 * internal inch values converted for display, the STL scale to internal units, firmware and type
 * strings parsed to enums with their fallbacks, and cassette states ranked by MoreActive.
 */
using System;
using Telnedex;
using Telnedex.Units;
using Xunit;

namespace Tests.Telnedex
{
    public class DisplayUnitsTests
    {
        [Fact]
        public void InternalInchesShownInEachSystem()
        {
            double v; string u;
            DisplayUnits.ConvertFromInternalToDisplay(UnitSystems.Metric, DisplayUnitTypes.Volume, 1.0, out v, out u);
            // One cubic inch is 2.54³ = 16.387064 cubic centimetres, compared to six decimals.
            Assert.Equal(16.387064, v, 6);
            Assert.Equal("cm³", u);
            DisplayUnits.ConvertFromInternalToDisplay(UnitSystems.English, DisplayUnitTypes.Size, 2.5, out v, out u);
            // English units show the inch value unchanged.
            Assert.Equal((2.5, "in"), (v, u));
        }

        [Fact]
        public void StlScaleToInternal()
        {
            // The SI length scale is 1/25.4, the inches in one millimetre, compared to nine
            // decimals.
            Assert.Equal(1 / 25.4, DisplayUnits.ScaleToInternal(DisplayUnitTypes.Length, UnitSystems.SI), 9);
        }
    }

    public class EngineStringTests
    {
        [Theory]
        [InlineData("Part Done", PrinterStates.PartDone)]
        [InlineData("warming up", PrinterStates.UNKNOWN)]
        public void PrinterStateFromFirmware(string s, PrinterStates expected)
        {
            // Firmware text with no matching state maps to UNKNOWN.
            Assert.Equal(expected, s.ToPrinterState("test"));
        }

        [Fact]
        public void PrinterTypeFromUnmString()
        {
            Assert.Equal(PrinterTypes._200mc, PrinterTypesExtensions.Parse("200mc"));
            Assert.Equal("200mc", PrinterTypes._200mc.ToUnmString());
            // An unknown type name falls back to hana rather than throwing.
            Assert.Equal(PrinterTypes.hana, PrinterTypesExtensions.Parse("nosuchtype"));
        }

        [Fact]
        public void CassetteStatusParsedAndRanked()
        {
            Assert.Equal(CassetteStatus.LoadWarming, CassetteStatusExtensions.Parse("Load Warming"));
            Assert.Equal(CassetteStatus.isInLimbo, CassetteStatusExtensions.Parse("isInLimbo"));
            // An unknown cassette status throws ApplicationException instead of falling back.
            Assert.Throws<ApplicationException>(() => CassetteStatusExtensions.Parse("melted"));
            Assert.True(CassetteStatus.Idle.MoreActive(CassetteStatus.Unknown));
            Assert.False(CassetteStatus.isNotPresent.MoreActive(CassetteStatus.Idle));
        }

        [Fact]
        public void OperationNamesAreLocalized()
        {
            Assert.Equal("Detecting supports bottom", JobOperations.SupportBottom.ToLocalizedString());
            Assert.Equal("Paused", PrinterStates.Pause.IconSuffix());
        }
    }
}
