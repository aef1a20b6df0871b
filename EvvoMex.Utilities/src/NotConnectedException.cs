/*
 * Defines NotConnectedException, an Exception subclass that only forwards the standard
 * constructors to the base class. These include the protected constructor that rebuilds the
 * exception from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace EvvoMex.Utilities
{

    public class NotConnectedException : Exception
    {
        public NotConnectedException(string message) : base(message) { }

        public NotConnectedException(string message, Exception inner) : base(message, inner) { }

        public NotConnectedException() : base() { }

        protected NotConnectedException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
