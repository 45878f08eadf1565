/*
 * Declares the P/Invoke entry points of spdqdll.dll, laid out like the Insight and admin ones.
 * They cover start-up, shutdown, a text command, a named-string lookup, and progress and interrupt
 * callback registration, all cdecl with UTF-16 strings and exact export names.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Telnedex.Insight.Interop
{
    // Default interface wrapper for native unmanaged SpdqDLL.
    internal static class SpdqInterop
    {

        /// <summary>
        /// nResultLength must not exceed the StringBuilder's capacity, since the engine writes the
        /// result into it.
        /// </summary>
        [DllImport("spdqdll.dll", EntryPoint = "doSpdqCmd", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode ,ExactSpelling = true)]
        static extern internal void doSpdqCmd(string wcCmd, StringBuilder wcResult, Int32 nResultLength);

        [DllImport("spdqdll.dll", EntryPoint = "getSpdqString", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal void getSpdqString(string wcInputName, StringBuilder wcOutputString, Int32 length);

        [DllImport("spdqdll.dll", EntryPoint = "spdqExit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        static extern internal Int32 spdqExit();

        [DllImport("spdqdll.dll", EntryPoint = "spdqMain", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        static extern internal Int32 spdqMain(Int32 argc, string[] argv);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        // UTF-16 text, as for the Insight progress callback.
        internal delegate void SpdqInteropProgressHandler(int percent, [MarshalAs(UnmanagedType.LPWStr)]string message);

        /// <summary>
        /// The bool result is marshaled as a 4-byte BOOL, so the native side reads it as an int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate bool SpdqInteropInterruptHandler();

        /// <summary>
        /// Hold a reference to the delegate for as long as the engine may call it, because the
        /// marshaler does not keep it alive.
        /// </summary>
        [DllImport("spdqdll.dll", EntryPoint = "SetSpdqProgressCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal void SetSpdqProgressCallback([MarshalAs(UnmanagedType.FunctionPtr)] SpdqInteropProgressHandler fptr);

        /// <summary>
        /// Unlike its admin counterpart, this registration returns an Int32.
        /// </summary>
        [DllImport("spdqdll.dll", EntryPoint = "SetSpdqInterruptedCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern internal Int32 SetSpdqInterruptedCallback([MarshalAs(UnmanagedType.FunctionPtr)] SpdqInteropInterruptHandler fptr);
    }
}
