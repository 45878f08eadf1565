/*
 * Serves the service layer's localized strings by key through one ResourceManager. The manager is
 * built on first use from the embedded resource Telnedex.ServiceLayer.GlobalResources.Resources in
 * this assembly. Each string property looks its key up in the current UI culture on every read.
 */
namespace Telnedex.ServiceLayer.GlobalResources
{
    /// <summary>
    /// The strings of the service layer, from Resources.resx
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Null until ResourceManager is first read, then reused for every lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The base name must match the embedded resource's full name, or each GetString
                // call throws MissingManifestResourceException.
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Telnedex.ServiceLayer.GlobalResources.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Nothing is cached here, so a change of CurrentUICulture shows at the next read; a key
        /// missing from the table gives null.
        /// </summary>
        internal static string Gen_EnglishUnits { get { return ResourceManager.GetString("Gen_EnglishUnits"); } }
        internal static string Gen_MetricUnits { get { return ResourceManager.GetString("Gen_MetricUnits"); } }
        internal static string Gen_Inches { get { return ResourceManager.GetString("Gen_Inches"); } }
        internal static string Gen_Millimeters { get { return ResourceManager.GetString("Gen_Millimeters"); } }
        internal static string Status_CantConnectToPrinter { get { return ResourceManager.GetString("Status_CantConnectToPrinter"); } }
        internal static string Status_ErrorDuringAdd { get { return ResourceManager.GetString("Status_ErrorDuringAdd"); } }
        internal static string Status_InvalidIP { get { return ResourceManager.GetString("Status_InvalidIP"); } }
        internal static string Status_ModelerSetupCorrupt { get { return ResourceManager.GetString("Status_ModelerSetupCorrupt"); } }
        internal static string Status_PrinterAlreadyInList { get { return ResourceManager.GetString("Status_PrinterAlreadyInList"); } }
    }
}
