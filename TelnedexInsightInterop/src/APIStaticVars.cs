using Telnedex.Insight.GlobalResources;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Product/version pair for API to perform.
    /// </summary>
    public static class APIStaticVars
    {
        private static string DefaultProduct = "CatalystEX";
        private static string DefaultVersion = "4.6";

        /// <summary>
        /// These are public mutable fields, so any caller can change them. Both start from the
        /// defaults above.
        /// </summary>
        public static string Product = DefaultProduct;
        public static string Version = DefaultVersion;
    }
}
