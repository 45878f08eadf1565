using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using Telnedex.ServiceTypes.PrinterStatus;
using Telnedex.Units;
using ModelServerTypes;


namespace Telnedex.ServiceLayer.PrinterStatus
{
    /// <summary>
    /// Provides information about the printers present on the system, including which printers are in the standard list and which printers are currently available 
    /// according to the model server and the information it provides about printer status.
    /// </summary>
    public interface IPrinterStatusService
    {
        /// <summary>
        /// Adds a printer to the printer list.
        /// </summary>
        /// <param name="newIPAddress">The new IP address.</param>
        /// <param name="errorString">The error string.</param>
        /// <returns>True if successful</returns>
        bool AddPrinter(IPAddress newIPAddress, out string errorString);

        /// <summary>
        /// Gets the current status of the printers in the status pool.
        /// </summary>
        /// <returns>A collection of printer status items.</returns>
        ObservableCollection<PrinterStatusItem> GetPrinterStatus();

        /// <summary>
        /// Gets a list of printers that the service manages.
        /// </summary>
        ModelerSetupCollection PrinterList { get; }

        /// <summary>
        /// Removes a printer from the printer list.
        /// </summary>
        /// <param name="psi">The printer to remove.</param>
        void RemovePrinter(PrinterStatusItem psi);

        /// <summary>
        /// Shuts down the service.
        /// </summary>
        void Shutdown();

        /// <summary>
        /// The unit system to use.
        /// </summary>
        UnitSystems UnitSystem { get; set; }

        /// <summary>
        /// This event is fired whenever a status update is ready.
        /// </summary>
        event NextStatusEventHandler NextStatus;
    }
}
