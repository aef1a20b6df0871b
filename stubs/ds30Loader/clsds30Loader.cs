// Stand-in for the ds30 Loader host library's writer (clsds30Loader, clsWriteSettings,
// clsWriteingEventArgs): it sends the parsed program row by row to the bootloader on the serial
// port and reports progress through the Writeing event. Each row goes out as
// 'W', word address (3 bytes), word count, the words (3 bytes each), checksum; the bootloader
// answers 'K' when the row is written.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;

namespace ds30Loader
{
    public class clsWriteSettings
    {
        public string portName;
        public bool writeProgram;
        public int baudRate;
        public int timeout;
    }

    public class clsWriteingEventArgs : EventArgs
    {
        public enum EventType { Message, BlankLinkWord, BlankProgramWord, Done, Error, ProgressBarStart, ProgressBarStep, ProgressBarStop, Verify }
        public EventType eventType;
        public string message;
        public int tabLevel;
        public clsWriteingEventArgs(EventType eventType, string message, int tabLevel) { this.eventType = eventType; this.message = message; this.tabLevel = tabLevel; }
    }

    public static class clsds30Loader
    {
        public delegate void WriteingDelegate(object sender, clsWriteingEventArgs e);
        public static event WriteingDelegate Writeing;

        const byte Hello = (byte)'H', WriteRow = (byte)'W', Ok = (byte)'K';

        public static void Initialize(string applicationDirectory, ref bool result)
        {
            result = Directory.Exists(applicationDirectory);
        }

        static void Raise(clsWriteingEventArgs.EventType type, string message, int tabLevel)
        {
            Writeing?.Invoke(null, new clsWriteingEventArgs(type, message, tabLevel));
        }

        public static void Write(clsDevice device, clsHex hex, clsWriteSettings settings, int tabLevel, ref bool result)
        {
            result = false;
            if (!settings.writeProgram)
            {
                Raise(clsWriteingEventArgs.EventType.Done, "Nothing to write", tabLevel);
                result = true;
                return;
            }
            var rows = new SortedDictionary<int, int[]>();
            foreach (var word in hex.programWords)
            {
                int row = word.Key / (device.rowSize * 2);
                int[] data;
                if (!rows.TryGetValue(row, out data))
                {
                    data = new int[device.rowSize];
                    for (int i = 0; i < data.Length; i++) data[i] = 0xFFFFFF;
                    rows[row] = data;
                }
                data[(word.Key / 2) % device.rowSize] = word.Value;
            }
            try
            {
                using (var port = new SerialPort(settings.portName, settings.baudRate))
                {
                    port.ReadTimeout = settings.timeout > 0 ? settings.timeout : 10000;
                    port.Open();
                    Raise(clsWriteingEventArgs.EventType.Message, "Searching for bootloader on " + settings.portName, tabLevel);
                    port.Write(new[] { Hello }, 0, 1);
                    if (port.ReadByte() != Ok) throw new IOException("The bootloader did not answer");
                    Raise(clsWriteingEventArgs.EventType.Message, "Found " + device.name, tabLevel);
                    Raise(clsWriteingEventArgs.EventType.ProgressBarStart, "", 0);
                    int done = 0;
                    foreach (var row in rows)
                    {
                        var packet = new List<byte> { WriteRow };
                        int address = row.Key * device.rowSize * 2;
                        packet.Add((byte)(address >> 16)); packet.Add((byte)(address >> 8)); packet.Add((byte)address);
                        packet.Add((byte)device.rowSize);
                        foreach (var w in row.Value) { packet.Add((byte)(w >> 16)); packet.Add((byte)(w >> 8)); packet.Add((byte)w); }
                        int sum = 0;
                        for (int i = 1; i < packet.Count; i++) sum += packet[i];
                        packet.Add((byte)(-sum));
                        port.Write(packet.ToArray(), 0, packet.Count);
                        if (port.ReadByte() != Ok) throw new IOException("The bootloader refused the row at 0x" + address.ToString("X6"));
                        Raise(clsWriteingEventArgs.EventType.ProgressBarStep, "", ++done * 100 / rows.Count);
                    }
                    Raise(clsWriteingEventArgs.EventType.ProgressBarStop, "", 0);
                    port.Close();
                }
                Raise(clsWriteingEventArgs.EventType.Done, "Write successfully completed", tabLevel);
                result = true;
            }
            catch (Exception ex)
            {
                Raise(clsWriteingEventArgs.EventType.ProgressBarStop, "", 0);
                Raise(clsWriteingEventArgs.EventType.Error, "Write failed: " + ex.Message, tabLevel);
            }
        }
    }
}
