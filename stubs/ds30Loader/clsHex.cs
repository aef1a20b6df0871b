// Stand-in for the ds30 Loader host library's Intel HEX reader (clsHex, clsParseSettings and the
// parse/validate event arguments): it reads the file, checks every record and sorts the words it
// holds into program rows, EEPROM and configuration words of the device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace ds30Loader
{
    public class clsParseSettings
    {
        public clsDevice device;
    }

    public class clsHexFileParseEventArgs : EventArgs
    {
        public enum EventType { Started, Message, UnexpectedLineType, Error, Done }
        public EventType eventType;
        public string message;
        public clsHexFileParseEventArgs(EventType eventType, string message) { this.eventType = eventType; this.message = message; }
    }

    public class clsHexFileValidateEventArgs : EventArgs
    {
        public enum EventType { Start, Error, Done }
        public EventType eventType;
        public string message;
        public clsHexFileValidateEventArgs(EventType eventType, string message) { this.eventType = eventType; this.message = message; }
    }

    public class clsHex
    {
        public delegate void HexFileParseDelegate(object sender, clsHexFileParseEventArgs e);
        public delegate void HexFileValidateDelegate(object sender, clsHexFileValidateEventArgs e);
        public event HexFileParseDelegate HexFileParse;
        public event HexFileValidateDelegate HexFileValidate;

        readonly string fileName;

        /// <summary>Program words by word address, 24 bits each.</summary>
        public SortedDictionary<int, int> programWords { get; } = new SortedDictionary<int, int>();
        public SortedDictionary<int, int> eeWords { get; } = new SortedDictionary<int, int>();
        public SortedDictionary<int, int> configWords { get; } = new SortedDictionary<int, int>();
        public int progWordsUsed { get; private set; }
        public int progRowsUsed { get; private set; }
        public int eeWordsUsed { get; private set; }
        public int configWordsUsed { get; private set; }

        public clsHex(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>Parses the file; skipValidate false checks the checksum of every record first.</summary>
        public void ParseHexFile(clsParseSettings settings, bool skipValidate, int baseAddress, ref bool result)
        {
            result = false;
            HexFileParse?.Invoke(this, new clsHexFileParseEventArgs(clsHexFileParseEventArgs.EventType.Started, ""));
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fileName);
            }
            catch (Exception ex)
            {
                HexFileParse?.Invoke(this, new clsHexFileParseEventArgs(clsHexFileParseEventArgs.EventType.Message, ex.Message));
                HexFileParse?.Invoke(this, new clsHexFileParseEventArgs(clsHexFileParseEventArgs.EventType.Error, ex.Message));
                return;
            }
            if (!skipValidate && !Validate(lines))
            {
                HexFileParse?.Invoke(this, new clsHexFileParseEventArgs(clsHexFileParseEventArgs.EventType.Error, "Validation failed"));
                return;
            }

            programWords.Clear(); eeWords.Clear(); configWords.Clear();
            var bytes = new SortedDictionary<int, byte>();
            int upper = 0;
            bool end = false;
            for (int n = 0; n < lines.Length && !end; n++)
            {
                byte[] rec;
                if (lines[n].Trim().Length == 0) continue;
                if (!TryRecord(lines[n], out rec))
                {
                    HexFileParse?.Invoke(this, new clsHexFileParseEventArgs(clsHexFileParseEventArgs.EventType.Error, "Bad record on line " + (n + 1)));
                    return;
                }
                int count = rec[0], address = (rec[1] << 8) | rec[2], type = rec[3];
                switch (type)
                {
                    case 0:
                        for (int i = 0; i < count; i++) bytes[upper + address + i + baseAddress] = rec[4 + i];
                        break;
                    case 1:
                        end = true;
                        break;
                    case 2:
                        upper = ((rec[4] << 8) | rec[5]) << 4;
                        break;
                    case 4:
                        upper = ((rec[4] << 8) | rec[5]) << 16;
                        break;
                    default:
                        HexFileParse?.Invoke(this, new clsHexFileParseEventArgs(clsHexFileParseEventArgs.EventType.UnexpectedLineType, "Unexpected record type " + type + " on line " + (n + 1)));
                        break;
                }
            }

            // Each instruction word takes four bytes of the file (three and a phantom byte) at byte address 2 * word address.
            foreach (var b in bytes)
            {
                int word = (b.Key / 4) * 2, shift = (b.Key % 4) * 8;
                if (shift == 24) continue;
                SortedDictionary<int, int> target;
                if (word >= settings.device.configStart) target = configWords;
                else if (settings.device.eepromStart != 0 && word >= settings.device.eepromStart) target = eeWords;
                else if (word < settings.device.flashSize) target = programWords;
                else
                {
                    HexFileParse?.Invoke(this, new clsHexFileParseEventArgs(clsHexFileParseEventArgs.EventType.Message, "Address 0x" + word.ToString("X") + " is outside the device"));
                    HexFileParse?.Invoke(this, new clsHexFileParseEventArgs(clsHexFileParseEventArgs.EventType.Error, ""));
                    return;
                }
                int value;
                target.TryGetValue(word, out value);
                target[word] = value | (b.Value << shift);
            }

            progWordsUsed = programWords.Count;
            eeWordsUsed = eeWords.Count;
            configWordsUsed = configWords.Count;
            var rows = new HashSet<int>();
            foreach (var word in programWords.Keys) rows.Add(word / (settings.device.rowSize * 2));
            progRowsUsed = rows.Count;
            result = true;
            HexFileParse?.Invoke(this, new clsHexFileParseEventArgs(clsHexFileParseEventArgs.EventType.Done, ""));
        }

        bool Validate(string[] lines)
        {
            HexFileValidate?.Invoke(this, new clsHexFileValidateEventArgs(clsHexFileValidateEventArgs.EventType.Start, ""));
            for (int n = 0; n < lines.Length; n++)
            {
                byte[] rec;
                if (lines[n].Trim().Length == 0) continue;
                if (!TryRecord(lines[n], out rec))
                {
                    HexFileValidate?.Invoke(this, new clsHexFileValidateEventArgs(clsHexFileValidateEventArgs.EventType.Error, "Line " + (n + 1) + " is not a valid hex record"));
                    return false;
                }
            }
            HexFileValidate?.Invoke(this, new clsHexFileValidateEventArgs(clsHexFileValidateEventArgs.EventType.Done, ""));
            return true;
        }

        /// <summary>Decodes one ":LLAAAATT..CC" record and checks its length and checksum.</summary>
        static bool TryRecord(string line, out byte[] rec)
        {
            rec = null;
            line = line.Trim();
            if (line.Length < 11 || line[0] != ':' || line.Length % 2 == 0) return false;
            var data = new byte[(line.Length - 1) / 2];
            for (int i = 0; i < data.Length; i++)
                if (!byte.TryParse(line.Substring(1 + 2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out data[i])) return false;
            if (data.Length != data[0] + 5) return false;
            int sum = 0;
            foreach (var b in data) sum += b;
            if ((sum & 0xFF) != 0) return false;
            rec = data;
            return true;
        }
    }
}
