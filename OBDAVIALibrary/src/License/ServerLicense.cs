using System;
using System.Text;

namespace OBDAVIA.Library.License
{
    /// <summary>
    /// The server's licence: whether it is valid and how many modelers (systems) it allows
    /// against how many are set up. There is no licence server here, so every licence fetched
    /// is invalid and allows no systems: status collection does not start and no modelers can
    /// be added past it.
    /// </summary>
    [Serializable]
    public class ServerLicense
    {
        public delegate uint NumModelersDelegate();

        /// <summary>Asked for the number of modelers now set up (NumSystems).</summary>
        public static event NumModelersDelegate GetNumModelers;

        private LicenseStatus status;
        private uint numSystems;
        private uint maxNumSystems;

        private ServerLicense()
        {
        }

        public static ServerLicense FetchServerLicense()
        {
            ServerLicense license = new ServerLicense();
            // no licence server to ask: the licence is refused
            license.status.Invalid = true;
            license.maxNumSystems = 0;
            NumModelersDelegate handler = GetNumModelers;
            license.numSystems = handler != null ? handler() : 0;
            return license;
        }

        public bool IsLicValid
        {
            get
            {
                return !(status.Invalid || status.Expired || status.Tampered || status.MachineInvalid
                         || status.ProductInvalid || status.VersionInvalid || status.NeedsActivation);
            }
        }

        public uint NumSystems
        {
            get { return numSystems; }
        }

        public uint MaxNumSystems
        {
            get { return maxNumSystems; }
        }

        /// <summary>One "name: value" line per item, each starting with indent.</summary>
        public string ToString(string indent)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}Valid: {1}\n", indent, IsLicValid);
            sb.AppendFormat("{0}Invalid: {1}\n", indent, status.Invalid);
            sb.AppendFormat("{0}Systems: {1}\n", indent, numSystems);
            sb.AppendFormat("{0}Maximum systems: {1}\n", indent, maxNumSystems);
            return sb.ToString();
        }

    }
}
