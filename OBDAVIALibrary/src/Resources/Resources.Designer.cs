namespace OBDAVIA.Library.Resources
{
    /// <summary>
    /// The library's string table (Resources.resx beside this file), read in the UI culture.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("OBDAVIA.Library.Resources.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Building
        {
            get { return ResourceManager.GetString("Building", resourceCulture); }
        }

        internal static string Completed
        {
            get { return ResourceManager.GetString("Completed", resourceCulture); }
        }

        internal static string DownloadFailed
        {
            get { return ResourceManager.GetString("DownloadFailed", resourceCulture); }
        }

        internal static string Queued
        {
            get { return ResourceManager.GetString("Queued", resourceCulture); }
        }

        internal static string Scheduled
        {
            get { return ResourceManager.GetString("Scheduled", resourceCulture); }
        }

        internal static string SaveFailedDueToUpdate
        {
            get { return ResourceManager.GetString("SaveFailedDueToUpdate", resourceCulture); }
        }
    }
}
