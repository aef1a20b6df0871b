// Stand-in for the ASCOM platform's ASCOM.Utilities.Profile and KeyValuePair: device registrations
// kept where ASCOM keeps them, HKEY_LOCAL_MACHINE\SOFTWARE\ASCOM\<DeviceType> Drivers\<ProgID>,
// whose default value is the display name (Mono keeps this registry in files and lower-cases key
// names there, so each entry also keeps its ProgID as written in the value "ProgID").
using System;
using System.Collections;
using Microsoft.Win32;

namespace ASCOM.Utilities
{
    public class KeyValuePair
    {
        public KeyValuePair() { }

        public KeyValuePair(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class Profile : IDisposable
    {
        const string RootKey = @"SOFTWARE\ASCOM";

        public string DeviceType { get; set; } = "Telescope";

        static string DriversKey(string deviceType) => RootKey + @"\" + deviceType + " Drivers";

        public ArrayList RegisteredDevices(string deviceType)
        {
            var list = new ArrayList();
            using (var drivers = Registry.LocalMachine.OpenSubKey(DriversKey(deviceType)))
            {
                if (drivers == null) return list;
                foreach (var progId in drivers.GetSubKeyNames())
                {
                    using (var key = drivers.OpenSubKey(progId))
                        list.Add(new KeyValuePair(key?.GetValue("ProgID") as string ?? progId, key?.GetValue("") as string ?? ""));
                }
            }
            return list;
        }

        public void Register(string driverId, string descriptiveName)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(DriversKey(DeviceType) + @"\" + driverId))
            {
                key.SetValue("", descriptiveName);
                key.SetValue("ProgID", driverId);
            }
        }

        public void Unregister(string driverId)
        {
            Registry.LocalMachine.DeleteSubKeyTree(DriversKey(DeviceType) + @"\" + driverId, false);
        }

        public void Dispose() { }
    }
}
