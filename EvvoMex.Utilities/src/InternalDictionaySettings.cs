/*
 * Holds settings in a Dictionary kept in memory. Nothing is written to disk.
 */
using System.Collections.Generic;

namespace EvvoMex.Utilities
{
    public class InternalDictionaySettings : ISettingsProvider
    {
        readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        public string GetSetting(string key)
        {
            // A missing key yields null through TryGetValue's out value rather than an exception.
            // A null key throws ArgumentNullException.
            settings.TryGetValue(key, out var val);
            return val;
        }

        public void SetSetting(string key, string value)
        {
            // Adds the key or overwrites it, so setting the same key twice keeps the last value.
            if (settings.ContainsKey(key)) { settings[key] = value; }
            else
            {
                settings.Add(key, value);
            }
        }

        public void Clear()
        {
            settings.Clear();
        }
    }
}
