using System;
using System.Collections.Generic;
using System.Diagnostics;

using EvvoMex.Utilities;

namespace Jalrobex.DriverAccess
{
    internal static class InstancedSettings
    {
        /// <summary>
        /// Settings files live under the local application data folder, one per process name and
        /// instance.
        /// </summary>
        private static string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Jalrobex\PyxisData\";

        static InstancedSettings()
        { 
            Load(); 
        }

        internal static string ProcessName { get; private set; }
        /// <summary>
        /// A null process name hashes as an empty string, so the file name is always built. The
        /// string hash is not guaranteed stable across runtimes, so a different runtime may not
        /// find earlier files.
        /// </summary>
        internal static string ProcessNameHash { get { return (ProcessName ?? string.Empty).GetHashCode().ToString(); } }
        /// <summary>
        /// Stays -1 until Load runs; the static constructor runs Load before first use.
        /// </summary>
        internal static int InstanceID { get; private set; } = -1;

        internal static void Load()
        {
            LoadCurrentProcessInformation();

            // For example, the third-started copy of a process gives "<hash>-2.xml".
            string dataFile = ProcessNameHash + "-" + InstanceID + ".xml";

            SettingsData loadedSettings = null;
            // A missing or unreadable file falls back to default settings rather than failing
            // startup.
            try { loadedSettings = FileSerializer.DeSerializeObjectFromFile<SettingsData>(dataPath + dataFile); }
            catch { }

            Settings = loadedSettings ?? new SettingsData();
        }

        private static void LoadCurrentProcessInformation()
        {
            try
            {
                Process currentProcess = Process.GetCurrentProcess();

                Process[] allProcesses = Process.GetProcesses();
                List<DateTime> matchingProcessStartTimes = new List<DateTime>();

                foreach (Process process in allProcesses)
                {
                    using (process)
                    {
                        // A copy that cannot be read, such as another user's or one that exits
                        // during the scan, is skipped.
                        try
                        {
                            if (process.ProcessName == currentProcess.ProcessName)
                            {
                                matchingProcessStartTimes.Add(process.StartTime);
                            }
                        }
                        catch { }
                    }
                }

                // Sorting by start time makes the oldest running copy instance 0, the next one 1,
                // and so on.
                matchingProcessStartTimes.Sort();                

                ProcessName = currentProcess.ProcessName;
                // Returns -1 if the start time is not in the list, for example when this copy's own
                // entry could not be read.
                using (Process thisProcess = Process.GetProcessById(currentProcess.Id))
                    InstanceID = matchingProcessStartTimes.IndexOf(thisProcess.StartTime);
                currentProcess.Dispose();
            }
            catch
            {
                // Any failure reading this process's own information makes this instance 0; the
                // copies that cannot be read are skipped above.
                InstanceID = 0;
            }
        }

        internal static SettingsData Settings { get; private set; }

        internal static void Save()
        {
            string dataFile = ProcessNameHash + "-" + InstanceID + ".xml";
            // Writes to the same file name Load reads, so process name and instance must not
            // change in between.
            FileSerializer.SerializeObject<SettingsData>(Settings, dataPath + dataFile);
        }
    }
}
