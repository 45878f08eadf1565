/*
 * Three serializable exception types for CMB code, identical except for their type, so callers can
 * catch each case separately. Each constructor only forwards a message to Exception.
 */
using System;

namespace Telnedex.IO.CMB
{
    [Serializable()]
    public class CMBNotFoundException : Exception
    {
        public CMBNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// This overload also passes an inner exception, so the underlying cause stays available to
        /// the caller.
        /// </summary>
        public CMBNotFoundException(string message, Exception innerEx) : base(message, innerEx)
        {
        }
    }

    [Serializable()]
    public class CMBReadException : Exception
    {
        public CMBReadException(string message) : base(message)
        {
        }

        public CMBReadException(string message, Exception innerEx) : base(message, innerEx)
        {
        }
    }

    [Serializable()]
    public class CMBInvalidVersionException : Exception
    {
        public CMBInvalidVersionException(string message) : base(message)
        {
        }

        public CMBInvalidVersionException(string message, Exception innerEx) : base(message, innerEx)
        {
        }
    }
}
