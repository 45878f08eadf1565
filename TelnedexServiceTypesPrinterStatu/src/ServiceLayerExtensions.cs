using System;

namespace Telnedex.ServiceTypes
{
    /// <summary>
    /// Comparisons the service types and the service layer make between status values
    /// </summary>
    public static class ServiceLayerExtensions
    {
        /// <summary>
        /// True when the two strings differ; two nulls are equal, a null and a string differ.
        /// </summary>
        public static bool StringsDiff(this string s1, string s2)
        {
            return !string.Equals(s1, s2, StringComparison.Ordinal);
        }

        /// <summary>
        /// The printer reports its tips and materials in its own letter case and may pad them,
        /// so they are compared trimmed and without regard to case.
        /// </summary>
        public static bool MachineSupportTipMatchesJobSupportTip(string machineTip, string jobTip)
        {
            return SameName(machineTip, jobTip);
        }

        public static bool MachineModelMaterialMatchesJobModelMaterial(string machineMaterial, string jobMaterial)
        {
            return SameName(machineMaterial, jobMaterial);
        }

        public static bool MachineSupportMaterialMatchesJobSupportMaterial(string machineMaterial, string jobMaterial)
        {
            return SameName(machineMaterial, jobMaterial);
        }

        private static bool SameName(string machineName, string jobName)
        {
            return string.Equals((machineName ?? "").Trim(), (jobName ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
