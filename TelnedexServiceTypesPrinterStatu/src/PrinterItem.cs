using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.ComponentModel;
//------------------------------------------------------------------
//------------------------------------------------------------------
// Printer Class

namespace Telnedex.ServiceTypes.PrinterStatus
{
    /// <summary>
    /// Serves as an item for the Printer Status Monitoring list. Implements INotifyPropertyChanged
    /// so that each instance can be automatically updated in the UI when one of its properties changes.
    /// </summary>
    public class PrinterItem : INotifyPropertyChanged
    {
        #region Fields

        #region Public static

        public static string LocalIP;

        #endregion

        #region Private

        // Location
        private const string LocationPropertyName = "Location";
        private string location;

        // IPAddress
        private const string IPAddressPropertyName = "IPAddress";
        private IPAddress ipAddress;

        // UDN
        private const string UDNPropertyName = "UDN";
        private string udn;

        // SerialNumber
        private const string SerialNumberPropertyName = "SerialNumber";
        private string serialNumber;

        // UniqueID
        private const string UniqueIDPropertyName = "UniqueID";

        // IsLocalPrinter
        private const string IsLocalPrinterPropertyName = "IsLocalPrinter";
        private bool isLocalPrinter;

        // Materials
        private const string MaterialsPropertyName = "Materials";
        /// <summary>
        /// This starts as "" rather than null, unlike the other string fields.
        /// </summary>
        private string materials = "";

        #endregion
        #endregion

        #region Events
        /// <summary>
        /// PropertyChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        #endregion

        #region Properties

        /// <summary>
        /// Gender of this printer
        /// </summary>
        public PrinterGender Gender { get; protected set; }

        /// <summary>
        /// Printer name
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Return a string containing both Name and Model number.
        /// </summary>
        public string NameAndTypeLabel
        {
            get
            {
                // Gives "Name (TypeLabel)".
                return string.Format("{0} ({1})", this.Name, this.Gender.TypeLabel);
            }
        }

        /// <summary>
        /// Printer location
        /// </summary>
        public string Location
        {
            get
            {
                return this.location;
            }
            set
            {
                if (value != this.location)
                {
                    this.location = value;
                    this.OnPropertyChanged(LocationPropertyName);
                }
            }
        }

        /// <summary>
        /// IPAddress
        /// </summary>
        public IPAddress IPAddress
        {
            get
            {
                return this.ipAddress;
            }
            set
            {
                if (!Object.Equals(value, this.ipAddress))
                {
                    this.ipAddress = value;
                    this.OnPropertyChanged(IPAddressPropertyName);
                    // UniqueID is raised too, because its last-resort form includes the IP
                    // address.
                    this.OnPropertyChanged(UniqueIDPropertyName);
                }
            }
        }

        /// <summary>
        /// UDN
        /// </summary>
        public string UDN
        {
            get
            {
                // When udn is null or empty, this falls back to a value derived from the serial
                // number without storing it. If both are empty, the raw udn (null or "") is
                // returned.
                if (this.udn == null || this.udn.Equals(""))
                {
                    if (this.serialNumber != null && !this.serialNumber.Equals(""))
                    {
                        return this.UDNFromSerialNumber();
                    }
                }

                return this.udn;
            }
            set
            {
                if (value != this.udn)
                {
                    this.udn = value;
                    this.OnPropertyChanged(UDNPropertyName);
                    // SerialNumber and UniqueID are raised too, because both can be derived from
                    // udn.
                    this.OnPropertyChanged(SerialNumberPropertyName);
                    this.OnPropertyChanged(UniqueIDPropertyName);
                }
            }
        }

        /// <summary>
        /// Printer serial number
        /// </summary>
        public string SerialNumber
        {
            get
            {
                // This mirrors UDN: a missing serial number is derived from udn on each read. Each
                // getter reads only the other's field, so the two never call each other.
                if (this.serialNumber == null || this.serialNumber.Equals(""))
                {
                    if (this.udn != null && !this.udn.Equals(""))
                    {
                        return this.SerialNumberFromUDN();
                    }
                }

                return this.serialNumber;
            }
            set
            {
                if (value != this.serialNumber)
                {
                    if (!String.IsNullOrEmpty(value))
                    {
                        // Only non-empty values are padded. null and "" are stored as they are.
                        this.serialNumber = ProperlyFormatSerialNumber(value);
                    }
                    else
                    {
                        this.serialNumber = value;
                    }

                    this.OnPropertyChanged(SerialNumberPropertyName);
                    this.OnPropertyChanged(UniqueIDPropertyName);
                }
            }
        }

        /// <summary>
        /// Unique identifier from the printer
        /// </summary>
        public string UniqueID
        {
            get
            {
                // For the unique identifier, return the UDN
                // First, try to get it from the UDN. If it's not 
                // there, then try to get it from the serial Number.
                // If there is no serial number, then retrieve the 
                // IP Address and Model number and make a string 
                // with those as a last resort.
                string id = this.UDN;

                if (id == null ||
                    id.Equals(""))
                {
                    // This is the last resort when neither udn nor serialNumber is set, in the
                    // form "{Model}_{IP}". A null IPAddress leaves the part after the underscore
                    // empty.
                    id = String.Format("{0}_{1}", this.Gender.Model, this.IPAddress);
                }

                return id;
            }
        }

        /// <summary>
        /// Is printer a local printer? True if IP address is
        /// the local IP address.
        /// </summary>
        public bool IsLocalPrinter
        {
            get
            {
                return this.isLocalPrinter;
            }
            protected set
            {
                if (value != this.isLocalPrinter)
                {
                    this.isLocalPrinter = value;
                    this.OnPropertyChanged(IsLocalPrinterPropertyName);
                }
            }
        }

        /// <summary>
        /// Materials
        /// </summary>
        public string Materials
        {
            get
            {
                return this.materials;
            }
            set
            {
                if (value != this.materials)
                {
                    this.materials = value;
                    this.OnPropertyChanged(MaterialsPropertyName);
                }
            }
        }
        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Type of printer</param>
        /// <param name="name">Name</param>
        /// <param name="location">Location</param>
        /// <param name="ip">IP address</param>
        public PrinterItem(PrinterTypes type, string name, string location, IPAddress ip)
        {
            this.Gender = PrinterGender.FromPrinterType(type);
            this.Name = name;
            // These setters raise PropertyChanged during construction. The event starts as an
            // empty delegate, so no null handler is called.
            this.Location = location;
            this.IPAddress = ip;
            
            // ip must not be null here. Only the first IPv4 address of this machine is compared,
            // as text.
            if( ip.ToString() == LocalIP )
            {
                this.IsLocalPrinter = true;
            }
        }

        static PrinterItem()
        {
            // Read the IP addresses on our machine and keep the first IPv4 one.
            LocalIP = ""; // default

            // A DNS failure here makes every later use of PrinterItem throw
            // TypeInitializationException. If the host has no IPv4 address, LocalIP stays "" and
            // no printer is marked local.
            IPAddress[] curentIPs = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            int numIps = curentIPs.Length;

            for (int iIndex = 0; iIndex < numIps; iIndex++)
            {
                if (curentIPs[iIndex].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    LocalIP = curentIPs[iIndex].ToString();
                    break;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Convert to Printer object
        /// </summary>
        /// <returns>Printer object with this instance of PrinterItem's info</returns>
        public Printer ToPrinter()
        {
            return new Printer(this.Gender, this.Name, this.Location, this.IPAddress)
            {
                SerialNumber = this.SerialNumber
            };
        }

        /// <summary>
        /// Fast copy using MemberwiseClone(); the Gender object is shared.
        /// </summary>
        /// <returns>A copy of this object; the Gender object is shared.</returns>
        public PrinterItem DeepCopyWithoutGender()
        {
            // The PropertyChanged delegate field is copied as well, so handlers that subscribed to
            // the original are also invoked by the copy. The IPAddress and all strings are shared.
            return (PrinterItem)this.MemberwiseClone();
        }

        /// <summary>
        /// Report the diffs (if any) between two PrinterItem objects.
        /// </summary>
        /// <param name="pi1">First PrinterItem object</param>
        /// <param name="pi2">Second PrinterItem object</param>
        /// <returns>Report string or null if no diffs exist</returns>
        public static string ReportDiffs(PrinterItem pi1, PrinterItem pi2)
        {
            StringBuilder report = new StringBuilder();

            // Let the strings take care of null properly.
            if (pi1.Gender.Type != pi2.Gender.Type)
            {
                report.AppendFormat("Printer.Gender - {0}/{1}, ", pi1.Gender.Type, pi2.Gender.Type);
            }
            if (pi1.Name.StringsDiff(pi2.Name))
            {
                report.AppendFormat("Printer.Name - {0}/{1}, ", pi1.Name, pi2.Name);
            }
            if (pi1.location.StringsDiff(pi2.location))
            {
                report.AppendFormat("Printer.Location - {0}/{1}, ", pi1.location, pi2.location);
            }
            // Every check reads the raw fields, so a UDN or serial number that is only derived is
            // not compared. Both items and their Gender must be non-null.
            if (pi1.ipAddress != pi2.ipAddress) // must be object inequality to work
            {
                report.AppendFormat("Printer.IPAddress - {0}/{1}, ", pi1.ipAddress, pi2.ipAddress);
            }
            if (pi1.udn.StringsDiff(pi2.udn))
            {
                report.AppendFormat("Printer.UDN - {0}/{1}, ", pi1.udn, pi2.udn);
            }
            if (pi1.serialNumber.StringsDiff(pi2.serialNumber))
            {
                report.AppendFormat("Printer.SerialNumber - {0}/{1}, ", pi1.serialNumber, pi2.serialNumber);
            }
            if (pi1.isLocalPrinter != pi2.isLocalPrinter)
            {
                report.AppendFormat("Printer.IsLocalPrinter - {0}/{1}, ", pi1.isLocalPrinter, pi2.isLocalPrinter);
            }
            if (pi1.materials.StringsDiff(pi2.materials))
            {
                report.AppendFormat("Printer.Materials - {0}/{1}, ", pi1.materials, pi2.materials);
            }

            // Any diffs? If so, do not return null.
            if (report.Length > 0)
            {
                // Each difference is written as "Printer.Field - a/b, " and keeps its trailing
                // separator.
                return report.ToString();
            }

            return null;
        }

        
        /// <summary>
        /// Raise the PropertyChanged event for the given property.
        /// </summary>
        /// <param name="prop">Property name</param>
        private void OnPropertyChanged(string prop)
        {
            // The field starts as an empty delegate and is null only if every handler is removed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Derive the serial number from a UDN
        /// </summary>
        /// <returns></returns>
        private string SerialNumberFromUDN()
        {
            string SN = "";
            if (this.udn != null &&
                !this.udn.Equals(""))
            {
                SN = "";

                // Takes the text from the last of these letters to the end: "AB12P00123" gives
                // "P00123". If there is no such letter (index -1), or it sits at index 0 or 1, the
                // result is "".
                int snIndex = this.udn.LastIndexOfAny(new char[] { 'P', 'T', 'M', 'J', 'K', 'D' });

                if (snIndex > 1 && snIndex < this.udn.Length)
                {
                    SN = this.udn.Substring(snIndex, this.udn.Length - snIndex);
                }
            }

            return SN;
        }

        /// <summary>
        /// Derive the unique device number (UDN) from the serial number by
        /// combining the model number with the serial number.
        /// </summary>
        /// <returns></returns>
        private string UDNFromSerialNumber()
        {
            string udn = "";
            if (this.serialNumber != null &&
                !this.serialNumber.Equals(""))
            {
                // Simply get the model number from the gender
                // and prepend it to the serial number to construct
                // the UDN.
                udn = String.Format("{0}{1}", this.Gender.Model, this.serialNumber);
            }

            return udn;
        }

        /// <summary>
        /// Pads a short serial so that the letter plus digits makes six characters: "P123" gives
        /// "P" + "00" + "123" = "P00123". Serials that start with a digit or are six or more
        /// characters long are returned unchanged. The first character is read, so the input must
        /// not be null or empty; the SerialNumber setter ensures this.
        /// </summary>
        private string ProperlyFormatSerialNumber(string serNumber)
        {
            string zero = "00000";

            string newNumber = serNumber;

            // Have to have a leading zero?
            if (!Char.IsDigit(serNumber[0]) &&
                serNumber.Length < 6)
            {
                // parse off the first letter
                newNumber = serNumber[0].ToString() + zero.Substring(0, 6 - serNumber.Length) + serNumber.Substring(1, serNumber.Length - 1);
            }

            return newNumber;
        }

        #endregion
    }

    public class NextStatusEventArgs : EventArgs
    {
        public readonly PrinterStatusItem StatusItem;

        public NextStatusEventArgs(PrinterStatusItem statusItem)
        {
            this.StatusItem = statusItem;
        }
    }
}
