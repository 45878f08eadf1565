/*
 * Exposes predicates exported by insight.dll, each taking a modeler type string and returning a
 * bool; they are called statically and keep no shared state.
 */
using System.Net.Sockets;
using System.Runtime.InteropServices; // for DllImport
using System.Security.Cryptography;

namespace ModelServerTypes
{
    #region InsightDll class

    /// <summary>
    /// Holds only static extern declarations, so callers never need an instance.
    /// </summary>
    public class InsightDll
    {
        /// <summary>
        /// Cdecl and Unicode must match the native exports; a mismatch corrupts the stack or the
        /// string passed in.
        /// </summary>
        [DllImport("insight.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern bool isModelerTClassChar(string modelerType);

        /// <summary>
        /// With no MarshalAs, the bool return is marshalled as a 4-byte Win32 BOOL, so each native
        /// export must return an int-sized value.
        /// </summary>
        [DllImport("insight.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern bool isModelerPClassChar(string modelerType);

        [DllImport("insight.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern bool isModelerVT2ClassChar(string modelerType);

        [DllImport("insight.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern bool isModelerDClassChar(string modelerType);

        [DllImport("insight.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.Cdecl)]
        public static extern bool isModelerTNotVT2ClassChar(string modelerType);
    }

    #endregion
}
