/*
 * Holds independent license condition flags in one serializable struct; a default value has every
 * flag false.
 */
using System;

namespace OBDAVIA.Library.License
{
    [Serializable]
    public struct LicenseStatus
    {
        public bool Demo;
        public bool Expired;
        public bool Invalid;
        public bool MachineInvalid;
        public bool NeedsActivation;
        public bool Permanent;
        public bool ProductInvalid;
        public bool Tampered;
        public bool VersionInvalid;
    }
}
