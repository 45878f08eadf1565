/*
 * Checks InsightAPI calls that go through the engine. Printer verification reads the type and
 * serial from a printer folder found through ENGINE_PRINTERS. CMB header reading returns the pack,
 * type, tips, colour, labels and contours. Vars describes a loaded STL before and after scaling,
 * and out-of-range values throw before reaching the engine. State changed by a test is put back in
 * finally blocks, and the "engine" collection keeps these tests from running in parallel with the
 * others in it.
 */
using System;
using System.IO;
using System.Net;
using Telnedex;
using Telnedex.Insight;
using Telnedex.Insight.Interop;
using Xunit;

namespace Tests.TelnedexInsightInterop
{
    // Through the engine stand-in (stubs/engine), with a simulated printer of its own.
    [Collection("engine")]
    public class InsightApiTests
    {
        [Fact]
        public void VerifyPrinterReadsTypeAndSerialFromStatus()
        {
            string dir = Path.Combine(Path.GetTempPath(), "telnedex-verify-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Shop"));
            File.WriteAllText(Path.Combine(dir, "Shop", "printer"), "type quantum\nip 127.0.0.7\nserialNumber P0001234\n");
            // The old value is restored in finally so later tests find their own printer folders.
            string old = Environment.GetEnvironmentVariable("ENGINE_PRINTERS");
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", dir);
            try
            {
                PrinterTypes type;
                string serial;
                Assert.True(InsightAPI.API.Printer.VerifyPrinter(IPAddress.Parse("127.0.0.7"), out type, out serial));
                Assert.Equal((PrinterTypes.quantum, "P0001234"), (type, serial));
                // An address with no printer folder fails and reports the Unknown type.
                Assert.False(InsightAPI.API.Printer.VerifyPrinter(IPAddress.Parse("127.0.0.8"), out type, out serial));
                Assert.Equal(PrinterTypes.Unknown, type);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ENGINE_PRINTERS", old);
            }
        }

        [Fact]
        public void CmbHeaderIsReadWithColorAndTipLabels()
        {
            string cmb = Path.Combine(Path.GetTempPath(), "telnedex-cmb-" + Guid.NewGuid().ToString("N") + ".cmb");
            // The contour line holds six numbers, three pairs, so the first contour array has
            // three rows.
            File.WriteAllText(cmb, "majorVersion 9\nminorVersion 2\npackString {0001}\nmachineType {quantum}\npartTip {T16}\n" +
                "partTipLabel {T16 model}\nsupportTipLabel {T12 support}\ncolor {ivory}\nnumLayers 40\ncontour {1 2 4 2 4 6}\n");
            try
            {
                PrinterTypes type;
                string pack, partTip, color, partLabel, supportLabel;
                int layers, errCode;
                float[][,] contours;
                // The discarded outputs are header fields this test does not check.
                InsightAPI.API.CMB.GetCmbInfo(cmb, out pack, out _, out type, out _, out partTip, out _, out _, out _, out _, out _,
                    out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _, out _,
                    out _, out _, out _, out contours, out layers, out color, out _, out _, out _, out _, out _, out _,
                    out partLabel, out supportLabel, out errCode);
                Assert.Equal((0, "0001", PrinterTypes.quantum, "T16", 40, 3), (errCode, pack, type, partTip, layers, contours[0].GetLength(0)));
                Assert.Equal(("ivory", "T16 model", "T12 support"), (color, partLabel, supportLabel));
            }
            finally
            {
                File.Delete(cmb);
            }
        }

        [Fact]
        public void VarsDescribeTheLoadedModelBeforeAndAfterScaling()
        {
            // A 1.5 × 1 × 0.5 box; its 12 facets are two triangles for each of six faces.
            string stl = Tests.openGLWindow.Form1Tests.StlBox(Path.Combine(Path.GetTempPath(), "vars-" + Guid.NewGuid().ToString("N") + ".stl"), 1.5, 1, 0.5);
            var vars = InsightAPI.API.Vars;
            // The engine's scale and units are saved for restoring, since Vars is shared by every
            // test.
            float scale = vars.StlScale;
            StlUnitStringTypes units = vars.StlUnits;
            try
            {
                vars.StlUnits = StlUnitStringTypes.inches;
                InsightAPI.API.Job.LoadJob(stl);
                // Scale 2 doubles each axis in StlSize, while OriginalStlSize keeps the dimensions
                // as loaded.
                vars.StlScale = 2f;
                Assert.Equal(ModelSizes.ok, vars.ModelSize);
                Assert.Equal((1.5, 1.0, 0.5), (vars.OriginalStlSize.X, vars.OriginalStlSize.Y, vars.OriginalStlSize.Z));
                Assert.Equal((3.0, 2.0, 1.0), (vars.StlSize.X, vars.StlSize.Y, vars.StlSize.Z));
                Assert.Equal(12, vars.StlFacetCount);
            }
            finally
            {
                vars.StlScale = scale;
                vars.StlUnits = units;
                InsightAPI.API.Job.CloseJob();
                File.Delete(stl);
            }
        }

        [Fact]
        public void OutOfRangeValuesAreRefusedBeforeTheEngine()
        {
            // Each value is outside its range: a rotation over 360 degrees, a slice height of 0.02
            // and a zero scale.
            Assert.Throws<ArgumentOutOfRangeException>(() => InsightAPI.API.STL.RotateSTL(RotationDirections.XPos, 361f));
            Assert.Throws<ArgumentOutOfRangeException>(() => InsightAPI.API.Vars.SliceHeight = 0.02f);
            Assert.Throws<ArgumentOutOfRangeException>(() => InsightAPI.API.Vars.StlScale = 0f);
        }
    }
}
