using System.Runtime.CompilerServices;
using Telnedex.Insight;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Selects which of the three native libraries a call is routed to.
    /// </summary>
    internal enum WhichUnmanagedDLL
    {
        Insight,
        Spdq,
        Admin,
        /// <summary>
        /// Earlier name of the Insight library (the shared engine)
        /// </summary>
        Shared = Insight,
    }

}
