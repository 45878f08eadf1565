using System;
using System.Linq;
using System.Reflection;

namespace Telnedex.Extensions
{
    class VersionHelper
    {
        /// <summary>
        /// Gets the version from the asembly.
        /// </summary>
        /// <param name="assem">The assem.</param>
        /// <returns>The assembly version.</returns>
        public static Version FromAssembly(Assembly assem)
        {
            // Returns the version from the assembly's identity, not a file or informational
            // version.
            return assem.GetName().Version;
        }
    }
}
