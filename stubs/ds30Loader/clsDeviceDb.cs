// Stand-in for the ds30 Loader host library's device database (clsDeviceDb, clsDevice): it knows
// the one bootloaded device the firmware assistant names.
using System;
using System.Collections.Generic;

namespace ds30Loader
{
    public class clsDevice
    {
        public string name;
        public int flashSize;       // program memory in words (addresses)
        public int rowSize;         // instructions per write row
        public int configStart;     // word address of the configuration words
        public int eepromStart;     // word address of the data EEPROM, 0 when the device has none
    }

    public static class clsDeviceDb
    {
        static readonly Dictionary<string, clsDevice> devices = new Dictionary<string, clsDevice>(StringComparer.OrdinalIgnoreCase)
        {
            { "PIC24HJ128GP204", new clsDevice { name = "PIC24HJ128GP204", flashSize = 0x15800, rowSize = 64, configStart = 0xF80000, eepromStart = 0 } },
        };

        public static clsDevice DeviceGet(string name)
        {
            clsDevice device;
            return devices.TryGetValue(name, out device) ? device : null;
        }
    }
}
