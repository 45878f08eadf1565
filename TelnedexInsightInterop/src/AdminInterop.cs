/*
 * Declares the P/Invoke entry points of admindll.dll: start-up and shutdown, a text command, a
 * named-string lookup, and progress and interrupt callback registration, all cdecl with UTF-16
 * strings.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Telnedex.Insight;

namespace Telnedex.Insight.Interop
{
    // Default interface wrapper for native unmanaged AdminDLL.
    internal static class AdminInterop
    {
        [DllImport("admindll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal Int32 adminMain(Int32 argc, string[] argv);

        /// <summary>
        /// length tells the native side how big wcResult is, so create the StringBuilder with at
        /// least that capacity.
        /// </summary>
        [DllImport("admindll.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern internal void doAdminCmd(
            [MarshalAs(UnmanagedType.LPWStr)]string wcCmd,
            [MarshalAs(UnmanagedType.LPWStr)]StringBuilder wcResult,
            int length);

        [DllImport("admindll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling=true)]
        static extern internal void getAdminString(string wcInputName, StringBuilder wcOutputString, Int32 length);

        [DllImport("admindll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal void adminExit();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void AdminInteropProgressHandler(
            int percent,
            [MarshalAs(UnmanagedType.LPWStr)]string wcMsg);

        /// <summary>
        /// The bool result is marshaled as a 4-byte Win32 BOOL by default.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate bool AdminInteropInterruptedHandler();

        /// <summary>
        /// The marshaler keeps no reference to the delegate once this call returns, so the caller
        /// must hold one for as long as native code may invoke it, or the garbage collector can
        /// reclaim it.
        /// </summary>
        [DllImport("admindll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal void SetAdminProgressCallback([MarshalAs(UnmanagedType.FunctionPtr)] AdminInteropProgressHandler fptr);

        [DllImport("admindll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal void SetAdminInterruptedCallback([MarshalAs(UnmanagedType.FunctionPtr)] AdminInteropInterruptedHandler fptr);
    }
}
