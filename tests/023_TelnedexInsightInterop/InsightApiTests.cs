using System;
using System.IO;
using System.Net;
using Telnedex;
using Telnedex.Insight;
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
            string old = Environment.GetEnvironmentVariable("ENGINE_PRINTERS");
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", dir);
            try
            {
                PrinterTypes type;
                string serial;
                Assert.True(InsightAPI.API.Printer.VerifyPrinter(IPAddress.Parse("127.0.0.7"), out type, out serial));
                Assert.Equal((PrinterTypes.quantum, "P0001234"), (type, serial));
                Assert.False(InsightAPI.API.Printer.VerifyPrinter(IPAddress.Parse("127.0.0.8"), out type, out serial));
                Assert.Equal(PrinterTypes.Unknown, type);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ENGINE_PRINTERS", old);
            }
        }

        [Fact]
        public void OutOfRangeValuesAreRefusedBeforeTheEngine()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => InsightAPI.API.STL.RotateSTL(RotationDirections.XPos, 361f));
            Assert.Throws<ArgumentOutOfRangeException>(() => InsightAPI.API.Vars.SliceHeight = 0.02f);
            Assert.Throws<ArgumentOutOfRangeException>(() => InsightAPI.API.Vars.StlScale = 0f);
        }
    }
}
