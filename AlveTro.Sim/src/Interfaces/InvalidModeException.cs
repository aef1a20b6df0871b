using System;

namespace Jalrobex.Interfaces
{
    /// <summary>
    /// Thrown when a device is asked for a connection mode it does not have.
    /// </summary>
    public class InvalidModeException : Exception
    {
        public InvalidModeException() : base("The requested connection mode is not supported by this device.") { }
    }
}
