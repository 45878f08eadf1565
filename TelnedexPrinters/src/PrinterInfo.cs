using System;
using System.Collections.Generic;
using System.Net;
using Telnedex.Insight.Interop;
using static Telnedex.Insight.InsightAPI;

namespace Telnedex.Printers
{
    /// <summary>
    /// Class that defines various static members related to printers
    /// </summary>
    public static class PrinterInfo
    {
        /// <summary>
        /// Returns a dictionary containing the printer types and thier descriptions.
        /// </summary>
        public static IDictionary<PrinterTypes, string> PrinterTypeList
        {
            // The keys of this dictionary are the only types the list getters below accept; any
            // other type throws.
            get { return API.Vars.PrinterTypeList; }
        }

        /// <summary>
        /// Returns the build envelope for the printer type.
        /// </summary>
        /// <param name="printerType">PrinterTypes enumeration</param>
        /// <returns>BuildEnvelope structure</returns>
        public static BuildEnvelope GetBuildEnvelope(PrinterTypes printerType)
        {
            return API.Vars.GetBuildEnvelope(printerType);
        }

        /// <summary>
        /// Gets the part interior style list available for a printer type.
        /// </summary>
        /// <param name="printerType">PrinterTypes enumeration</param>
        /// <param name="defaultPartInterior">Returns the default part interior for the printer type.</param>
        /// <returns>Dictionary containing the part interior styles and their descriptions.</returns>
        public static IDictionary<PartInteriorStyles, string> GetPartInteriorStyleList(PrinterTypes printerType, out PartInteriorStyles defaultPartInterior)
        {
            //if the type requested is not supported, throw an exception.
            if (!PrinterInfo.PrinterTypeList.ContainsKey(printerType))
                throw new Exception(string.Format("Can't get part interior styles list for unsupported printer gender {0}", printerType.ToString()));

            // API.Vars.PrinterType is shared state that the list and default properties below
            // read, so the caller's selection is saved here and put back before returning.
            PrinterTypes origPrinterType = API.Vars.PrinterType;

            // The lists and defaults read next depend on the printer type that is currently
            // selected, which is why this assignment must come before them.
            API.Vars.PrinterType = printerType;
            IDictionary<PartInteriorStyles, string> partInteriorStyleList = API.Vars.PartInteriorStyleList;
            defaultPartInterior = API.Vars.PartInteriorStyleDefault;

            // The caller's printer type is only restored on the normal path; if a read above
            // throws, API.Vars stays set to the requested type.
            API.Vars.PrinterType = origPrinterType;

            return partInteriorStyleList;
        }

        /// <summary>
        /// Gets the list of slice heights available for a printer type.
        /// </summary>
        /// <param name="printerType">PrinterTypes enumeration</param>
        /// <param name="defaultSliceHeight">Returns the default slice height for the printer type.</param>
        /// <returns>ICollection of slice heights possible.</returns>
        public static ICollection<float> GetSliceHeightList(PrinterTypes printerType, out float defaultSliceHeight)
        {
            //if the type requested is not supported, throw an exception.
            if (!PrinterInfo.PrinterTypeList.ContainsKey(printerType))
                throw new Exception(string.Format("Can't get part interior styles list for unsupported printer gender {0}", printerType.ToString()));

            // Saved so the temporary switch below does not change which printer type the rest of
            // the API reads.
            PrinterTypes origPrinterType = API.Vars.PrinterType;

            API.Vars.PrinterType = printerType;
            ICollection<float> sliceHeightList = API.Vars.SliceHeightList;
            
            // For AF2 the default comes from the current SliceHeight value after the switch, not
            // from SliceHeightDefault as for every other type.
            if (printerType == PrinterTypes.AF2)
                defaultSliceHeight = API.Vars.SliceHeight;
            else
                defaultSliceHeight = API.Vars.SliceHeightDefault;

            // The default must be read before this line, because once the original type is
            // restored the properties describe that type instead.
            API.Vars.PrinterType = origPrinterType;

            return sliceHeightList;
        }

        /// <summary>
        /// Gets the list of support types available for a printer type.
        /// </summary>
        /// <param name="printerType">PrinterTypes enumeration</param>
        /// <param name="defaultSupportType">Returns the default support type for the printer type.</param>
        /// <returns>Dictionary containing the support types and their descriptions.</returns>
        public static IDictionary<SupportTypes, string> GetSupportTypeList(PrinterTypes printerType, out SupportTypes defaultSupportType)
        {
            //if the type requested is not supported, throw an exception.
            if (!PrinterInfo.PrinterTypeList.ContainsKey(printerType))
                throw new Exception(string.Format("Can't get support type list for unsupported printer gender {0}", printerType.ToString()));

            // Same save, switch and restore steps as the other list getters, so calls from several
            // threads could see each other's printer type.
            PrinterTypes origPrinterType = API.Vars.PrinterType;

            API.Vars.PrinterType = printerType;
            IDictionary<SupportTypes, string> supportTypeList = API.Vars.SupportTypeList;
            defaultSupportType = API.Vars.SupportTypeDefault;

            API.Vars.PrinterType = origPrinterType;

            return supportTypeList;
        }

        /// <summary>
        /// Initializes the printer API.
        /// </summary>
        /// <param name="product">Product that will be communicating with a printer.</param>
        /// <param name="version">Version of product that will be communicating with a printer</param>
        public static void Initialize(string product, string version)
        {
            // These values are stored in static fields, so they apply to the whole process and a
            // later call overwrites them.
            APIStaticVars.Product = product;
            APIStaticVars.Version = version;
        }

        /// <summary>
        /// Verifies that we can communicate with a printer at an IP address.
        /// </summary>
        /// <param name="newIPAddress">IP address to verify printer at.</param>
        /// <param name="printerType">return param of printertype verified at that IP address</param>
        /// <param name="serialNumber">return param of the serial number of the printer at the verified IP address</param>
        /// <returns>true if printer successfully verified.</returns>
        public static bool VerifyPrinter(IPAddress newIPAddress, out PrinterTypes printerType, out string serialNumber)
        {
            // The printer type and serial number come from the machine at that address, not from
            // the type currently selected in API.Vars.
            return API.Printer.VerifyPrinter(newIPAddress, out printerType, out serialNumber);
        }
    }
}
