using System;
using System.IO;
using System.Linq;
using System.Net;
using Telnedex;
using Telnedex.ServiceLayer.General;
using Telnedex.ServiceLayer.STLPacking;
using Telnedex.Units;
using Xunit;

namespace Tests.TelnedexServiceLayer
{
    // The services over the engine stand-in (stubs/engine) and a simulated printer at 127.0.0.1.
    // What needs WPF (packing sessions, STL parts, printer status items) can't run under Mono.
    [Collection("engine")]
    public class ServiceLayerTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each test run gets a folder name
        /// of its own.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "telnedex-sl-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read when the instance is created, before the constructor body overwrites it; it may be
        /// null.
        /// </summary>
        readonly string oldPrinters = Environment.GetEnvironmentVariable("ENGINE_PRINTERS");

        public ServiceLayerTests()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Lab"));
            // The printer file holds one key and value per line: type, IP address and serial
            // number.
            File.WriteAllText(Path.Combine(Root, "Lab", "printer"), "type quantum\nip 127.0.0.1\nserialNumber 1234\n");
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", Root);
        }

        public void Dispose() => Environment.SetEnvironmentVariable("ENGINE_PRINTERS", oldPrinters);

        [Fact]
        public void GeneralServiceListsUnitSystemsAndStlUnits()
        {
            var service = new GeneralService("Print Wizard", "1.0");

            Assert.Equal(new[] { ("English", UnitSystems.English), ("Metric", UnitSystems.SI) },
                service.GetDefaultUnitSystemList().Select(u => (u.Name, u.UnitSystem)));
            var stl = service.GetSTLUnitList().ToList();
            Assert.Equal(new[] { "Inches", "Millimeters" }, stl.Select(u => u.Name));
            // Dividing the inch scale by the millimetre scale must give 25.4, checked to six
            // decimal places.
            Assert.Equal(25.4, stl[0].Scale / stl[1].Scale, 6);
        }

        [Fact]
        public void VerifyPrinterFindsOnlyAPrinterAtTheAddress()
        {
            var service = new STLPackingService();

            Assert.True(service.VerifyPrinter(IPAddress.Loopback));
            Assert.False(service.VerifyPrinter(IPAddress.Parse("127.0.0.9")));
        }

        [Fact]
        public void PrintFailingBeforeProcessingIsReportedAsCmbError()
        {
            var service = new STLPackingService();
            ProcessingErrorEventArgs error = null;
            service.ProcessingError += (s, e) => error = e;

            // With all arguments null, printing fails at once. The test expects that failure
            // through ProcessingError rather than as a thrown exception. If the event is never
            // raised, error stays null and the assertion that follows throws.
            service.Print(null, null, null, false);

            Assert.Equal((JobOperations.CreateCMB, false), (error.Operation, error.Recoverable));
        }
    }
}
