/*
 * Keeps the server's settings as one Settings object stored as XML under the common application
 * data folder. It is loaded once on first use, or set to defaults when the file is missing or
 * unreadable. Save writes it, and Reset replaces it with defaults before writing; both log write
 * errors instead of throwing.
 */
using EvvoMex.Utilities;
using System;

namespace EvvoMex.RotatorServer
{
    internal class ServerSettings
    {
        static string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Jalrobex\PyxisData\";
        internal static string settingsFileName = "ServerSettings.xml";
        internal static Settings Default { get; set; }
        static ServerSettings()
        {
            try
            {
                // A missing or unreadable file is caught below, so Default is still set on first
                // run.
                Default = FileSerializer.DeSerializeObjectFromFile<Settings>(dataPath + settingsFileName);
            }
            catch
            {
                Default = new Settings();
            }
        }

        internal static void Save()
        {
            try
            {
                // The fallback avoids writing null if Default was set to null.
                FileSerializer.SerializeObject(Default ?? new Settings(), dataPath + settingsFileName);
            }
            catch (Exception e)
            {
                Jalrobex.EventLogger.LogMessage(e);
            }
        }

        internal static void Reset()
        {
            Default = new Settings();
            try
            {
                FileSerializer.SerializeObject(Default ?? new Settings(), dataPath + settingsFileName);
            }
            catch (Exception e)
            {
                Jalrobex.EventLogger.LogMessage(e);
            }
        }
    }

    public class Settings
    {
        public bool UpgradeRequired { get; set; } = true;
        public string DefaultGUID { get; set; } = "6B7F36F6-162A-462C-880A-9F646C63817B";
        public int DefaultInstance { get; set; }
        public bool UseLocalHost { get; set; } = true;
        public int Port { get; set; } = 4237;
    }

}
