/*
 * Base type for the interop layer's own errors; constructors are internal, so only this assembly
 * creates them.
 */
using System;

namespace Telnedex.Insight.Interop
{
    public class InteropException : Exception
    {
        internal InteropException() : base() { }
        internal InteropException(string message) : base(message) { }
        internal InteropException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
