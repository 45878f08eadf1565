/*
 * Serves the printer status items' localized labels through one lazily built ResourceManager over
 * the embedded resource Telnedex.ServiceTypes.GlobalResources.Resources. Each property fetches its
 * string anew, in the current UI culture.
 */
namespace Telnedex.ServiceTypes.GlobalResources
{
    /// <summary>
    /// The strings of the printer status items, from Resources.resx
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Stays null until the first read of ResourceManager creates it.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // A base name that matches no embedded resource makes every later GetString throw
                // MissingManifestResourceException.
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Telnedex.ServiceTypes.GlobalResources.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// A key absent from the table, and from its fallback cultures, reads as null.
        /// </summary>
        internal static string PSI_EstCompl { get { return ResourceManager.GetString("PSI_EstCompl"); } }
        internal static string PSI_EstOOM { get { return ResourceManager.GetString("PSI_EstOOM"); } }
        internal static string PSI_Job { get { return ResourceManager.GetString("PSI_Job"); } }
        internal static string PSI_Model { get { return ResourceManager.GetString("PSI_Model"); } }
        internal static string PSI_ModelMaterialRemaining { get { return ResourceManager.GetString("PSI_ModelMaterialRemaining"); } }
        internal static string PSI_PctComplete { get { return ResourceManager.GetString("PSI_PctComplete"); } }
        internal static string PSI_Status { get { return ResourceManager.GetString("PSI_Status"); } }
        internal static string PSI_Support { get { return ResourceManager.GetString("PSI_Support"); } }
        internal static string PSI_SupportMaterialRemaining { get { return ResourceManager.GetString("PSI_SupportMaterialRemaining"); } }
    }
}
