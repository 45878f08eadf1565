/*
 * Checks a printer at an IP address, handing back its type and serial number.
 */
using System.Net;
using Telnedex.Insight;

namespace Telnedex.Insight.Interop
{
    public interface IInsightPrinter
    {
        bool VerifyPrinter(IPAddress ipAddress, out PrinterTypes printerType, out string serialNumber);
    }
}
