using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace AlveTro.Commander
{
    /// <summary>
    /// Tools for managing data that must be kept between controlled driver invocation.
    /// Settings belong to a per-user, per-process instance location.
    /// </summary>
    static class InstancedSettings
    {
        /// <summary>
        /// Name of the process being run (originating from Main)
        /// </summary>
        internal static string ProcessName { get; private set; }
        /// <summary>
        /// Hash of the process name
        /// </summary>
        internal static string ProcessNameHash { get { return ProcessName.GetHashCode().ToString(); } }

        /// <summary>
        /// The instance ID of this process relative to others (0 to n, sorted by process start time)
        /// </summary>
        internal static int InstanceID { get; private set; } = -1;

        //Save the locations we should be using to store and retrieve data
        private static string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Jalrobex\PyxisCommander\";

        /// <summary>
        /// Loads all available settings data needed
        /// </summary>
        static InstancedSettings()
        {
            // Runs once, before the first use of any member, so ProcessName and InstanceID are set
            // before anything reads them.
            Load(); //load the profile data
        }

        /// <summary>
        /// Load all available settings data needed
        /// </summary>
        internal static void Load()
        {
            //Set the process name
            LoadCurrentProcessInformation();
            
            //Build the instanced file name
            string file = ProcessNameHash + "-" + InstanceID.ToString() + ".xml"; //save the file path

            //Start with default settings
            Settings = new SettingsData();
        }

        /// <summary>
        /// Gets the name of the current process and instance
        /// </summary>
        private static void LoadCurrentProcessInformation()
        {
            // A process this user may not inspect, or one that exits during the scan, is skipped.
            // Any failure reading this process's own information leaves InstanceID at 0 and
            // ProcessName unset, so ProcessNameHash would then fail on a null name.
            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                Process[] allProcesses = Process.GetProcesses();
                List<DateTime> processStartTimes = new List<DateTime>();

                foreach (Process proc in allProcesses)
                {
                    // Matches on the process name only, so every running copy of the same
                    // executable counts toward the instance order.
                    using (proc)
                    {
                        try
                        {
                            if (proc.ProcessName == currentProcess.ProcessName)
                                processStartTimes.Add(proc.StartTime);
                        }
                        catch (Exception) { }
                    }
                }
                processStartTimes.Sort();

                ProcessName = currentProcess.ProcessName;
                // Ranks this process by its start time among same-named processes, so the first
                // copy started gets 0, the next 1, and so on. Two copies with identical start
                // times share one index. IndexOf returns -1 if the time is not in the list.
                using (Process thisProcess = Process.GetProcessById(currentProcess.Id))
                    InstanceID = processStartTimes.IndexOf(thisProcess.StartTime);
                currentProcess.Dispose();
            }
            catch (Exception) { InstanceID = 0; }
        }

        /// <summary>
        /// External getter to the Settings.
        /// </summary>
        /// <remarks>Access this with caution as there is no public setter.</remarks>
        internal static SettingsData Settings { get; private set; }

        /// <summary>
        /// Builds the instanced file name; the settings are not written out.
        /// </summary>
        internal static void Save()
        {
            // string.GetHashCode is not guaranteed stable across runtimes or processes, so this
            // name may differ between runs.
            string file = ProcessNameHash + "-" + InstanceID.ToString() + ".xml"; //save the file path
        }

    }
}
