/*
 * Holds the connection settings that Rotator reads through InstancedSettings.Settings to probe the
 * server and pick its rotator instance.
 */
using EvvoMex.Rotator;

namespace Jalrobex.DriverAccess
{
    public class SettingsData
    {
        public int PortNumber { get; set; } = 4237;
        public string ServerIP { get; set; } = "127.0.0.1";
        public RotatorInstance MyRotatorInstance { get; set; } = new RotatorInstance();
        /// <summary>
        /// When true, the server check probes localhost and ignores ServerIP.
        /// </summary>
        public bool UseLocalHost { get; set; } = true;
    }
}
