using System;

namespace Telnedex.Extensions
{
    /// <summary>
    /// Extension methods for version
    /// </summary>
    public static class VersionExtensions
    {
        /// <summary>
        /// Converts the version to a string showing just the major and minor version
        /// </summary>
        /// <param name="ver">The ver.</param>
        /// <returns>The string with the version number</returns>
        public static string ToStringMajorMinor(this Version ver)
        {
            return ver.ToString(2);
        }
    }
}
