/*
 * Tests DisplayUnits and StlSize against the engine's three command entry points: insight, spdq
 * and admin. Before each test the field initialiser reads each engine's display units and the
 * insight STL scale, and Dispose writes them back. The SetUnits tests read the three engines back
 * to check that a change reached each of them.
 */
using System.Text;
using commonnet;
using Xunit;

namespace Tests.commonnet
{
    // Needs the engine stand-in (stubs/engine) beside the tests.
    public class DisplayUnitsTests : System.IDisposable
    {
        /// <summary>
        /// Hands the query a fresh buffer with room for 64 characters and returns what the query
        /// wrote into it.
        /// </summary>
        private static string Ask(System.Func<StringBuilder, string> ask)
        {
            return ask(new StringBuilder(64));
        }

        // The engines' units and scale are one per process: put back as they were.
        private readonly string[] _was = {
            Ask(sb => { Module1.doInsightCmd("set displayUnits", sb, sb.Capacity); return sb.ToString(); }),
            Ask(sb => { Module1.doSpdqCmd("set displayUnits", sb, sb.Capacity); return sb.ToString(); }),
            Ask(sb => { Module1.doAdminCmd("set displayUnits", sb, sb.Capacity); return sb.ToString(); }),
            Ask(sb => { Module1.doInsightCmd("set stlScale", sb, sb.Capacity); return sb.ToString(); }) };

        public void Dispose()
        {
            // Each saved value is wrapped in braces so it goes back to its own engine as one
            // value.
            Module1.doInsightCmd("set displayUnits {" + _was[0] + "}", null, 0);
            Module1.doSpdqCmd("set displayUnits {" + _was[1] + "}", null, 0);
            Module1.doAdminCmd("set displayUnits {" + _was[2] + "}", null, 0);
            Module1.doInsightCmd("set stlScale {" + _was[3] + "}", null, 0);
        }

        [Fact]
        public void SetUnitsPushesUnitsToEveryEngineAndTellsListenersOnce()
        {
            DisplayUnits du = new DisplayUnits();
            int events = 0;
            du.UnitChangeEvent += (s, o) => events++;

            // Setting the same units a second time must raise no further event, so the count stays
            // at 1.
            du.SetUnits(this, "mm");
            du.SetUnits(this, "mm");

            Assert.Equal(1, events);
            Assert.Equal("mm", Ask(sb => { Module1.doInsightCmd("set displayUnits", sb, sb.Capacity); return sb.ToString(); }));
            Assert.Equal("mm", Ask(sb => { Module1.doSpdqCmd("set displayUnits", sb, sb.Capacity); return sb.ToString(); }));
            Assert.Equal("mm", Ask(sb => { Module1.doAdminCmd("set displayUnits", sb, sb.Capacity); return sb.ToString(); }));
            // Switching back to inches must reach the engine as well.
            du.SetUnits(this, "inch");
            Assert.Equal("inch", Ask(sb => { Module1.doInsightCmd("set displayUnits", sb, sb.Capacity); return sb.ToString(); }));
        }

        [Fact]
        public void MillimetreModeConvertsLengthsAndVolumesBothWays()
        {
            DisplayUnits du = new DisplayUnits();
            du.SetUnits(this, "mm");

            // 1 in gives 25.4 mm. Volumes go to cubic centimetres, not cubic millimetres: 2 cubic
            // inches times 16.387064 gives 32.774128.
            Assert.Equal(25.4, du.LengthToDisplayUnits(1.0), 9);
            Assert.Equal(32.774128, du.VolumeToDisplayUnits(2.0), 9);
            // The string overload returns text without trailing zeros, so "25.4" mm comes back as
            // "1".
            Assert.Equal("1", du.DisplayLengthToInches("25.4"));
            Assert.Equal(2.0, du.DisplayVolumeToInches(32.774128), 9);
            Assert.Equal("cm³", du.CubicVolumeUnits);
            Assert.Equal("Millimeters", du.LocalizedUnits);
        }

        [Fact]
        public void InchModeLeavesValuesAsTheyAre()
        {
            DisplayUnits du = new DisplayUnits();
            du.SetUnits(this, "inch");

            // In inch mode the double overloads return their input unchanged.
            Assert.Equal(3.5, du.LengthToDisplayUnits(3.5));
            Assert.Equal(3.5, du.DisplayLengthToInches(3.5));
            Assert.Equal("in³", du.CubicVolumeUnits);
            Assert.Equal("Inches", du.LocalizedUnits);
        }

        [Fact]
        public void StlScaleGoesToTheEngineOnlyWhenAsked()
        {
            StlSize size = new StlSize();
            int events = 0;
            size.StlScaleChangeEvent += (s, o) => events++;

            // Passing true sends the scale to the engine, which then reports "1.5".
            size.SetScale(this, 1.5f, true);
            Assert.Equal("1.5", Ask(sb => { Module1.doInsightCmd("set stlScale", sb, sb.Capacity); return sb.ToString(); }));
            // Passing false changes the scale only in StlSize and still raises an event. The
            // following call with true and the same scale of 2 raises no event and sends nothing,
            // so the count is 2 and the engine still holds 1.5.
            size.SetScale(this, 2f, false);
            size.SetScale(this, 2f, true);

            Assert.Equal(2, events);
            Assert.Equal("1.5", Ask(sb => { Module1.doInsightCmd("set stlScale", sb, sb.Capacity); return sb.ToString(); }));
        }
    }
}
