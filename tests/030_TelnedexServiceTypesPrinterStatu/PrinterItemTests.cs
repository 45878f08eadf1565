using System.Net;
using Telnedex;
using Telnedex.ServiceTypes.PrinterStatus;
using Xunit;

namespace Tests.TelnedexServiceTypesPrinterStatu
{
    // PrinterStatusItem holds a WPF BitmapSource and can't load under Mono; the printer and
    // cassette items it is built from are tested here.
    public class PrinterItemTests
    {
        [Fact]
        public void PrinterItemBecomesPrinterWithPaddedSerialAndUdn()
        {
            var item = new PrinterItem(PrinterTypes.hana, "Lab", "room 2", IPAddress.Parse("127.0.0.1")) { SerialNumber = "P123" };
            Printer p = item.ToPrinter();
            Assert.Equal(("Lab", "room 2", "P00123", PrinterTypes.hana), (p.Name, p.Location, p.SerialNumber, p.Gender.Type));
            Assert.Equal("hanaP00123", item.UDN);
            Assert.Equal("Lab (hana)", item.NameAndTypeLabel);
        }

        [Fact]
        public void SerialNumberDerivedFromUdn()
        {
            var item = new PrinterItem(PrinterTypes.kaia, "A", "", IPAddress.Loopback) { UDN = "kaiaK00042" };
            Assert.Equal("K00042", item.SerialNumber);
            Assert.Null(PrinterItem.ReportDiffs(item, item.DeepCopyWithoutGender()));
        }

        [Fact]
        public void CassetteWithoutNameInLimboIsNotPresent()
        {
            var c = new CassetteItem(3, CassetteStatusExtensions.Parse("isInLimbo"), 4);
            c.ValidateStatus();
            Assert.Equal((CassetteStatus.isNotPresent, MaterialTypes.Ribbon), (c.Status, c.MaterialType));
            Assert.Equal("Status - isNotPresent/Loaded, ", CassetteItem.ReportDiffs(c, new CassetteItem(3, CassetteStatus.Loaded, 4)));
        }
    }
}
