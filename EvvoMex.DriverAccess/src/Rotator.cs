/*
 * Maps a rotator driver GUID to a driver assembly in the application's base directory, loads that
 * assembly by reflection and constructs its rotator class with an instance number. It can also
 * read descriptive attribute data from the same five assemblies without creating any driver
 * object. GetInstance picks the file and class name and passes them to TryLoadAssembly, while
 * GetLoadedDriverInfo calls TryGetDriverDetails once per known assembly. No state is kept between
 * calls, so the DLL files are looked up again every time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using EvvoMex.Device;
using EvvoMex.Utilities;
using Jalrobex;

namespace EvvoMex.DriverAccess
{
    public static class Rotator
    {
        /// <summary>
        /// Returns a reference to a EvvoMex.Rotator.IRotator instance for the specified driver and instance number
        /// </summary>
        public static EvvoMex.Rotator.IRotator GetInstance(Guid driverGUID, int instanceNumber)
        {
            // Guid.ToString() gives lowercase hex with hyphens, so it is upper-cased here to match
            // the case labels exactly.
            switch (driverGUID.ToString().ToUpper())
            {
                case "D67CE938-29EB-47FF-A377-4F020B4E46F2":
                    try
                    {
                        return TryLoadAssembly("EvvoMex.AlveTroG1.Rotator.dll", "EvvoMex.AlveTroG1.Rotator", instanceNumber);
                    }
                    catch
                    {
                        throw;
                    }
                case "6B7F36F6-162A-462C-880A-9F646C63817B":
                    try
                    {
                        return TryLoadAssembly("EvvoMex.AlveTroG3.Rotator.dll", "EvvoMex.AlveTroG3.Rotator", instanceNumber);
                    }
                    catch
                    {
                        throw;
                    }
                case "0FFADE69-DFDF-4B74-B8F1-98E33A73AE9D":
                    try
                    {
                        return TryLoadAssembly("EvvoMex.AlveTroLE.Rotator.dll", "EvvoMex.AlveTroLE.Rotator", instanceNumber);
                    }
                    catch
                    {
                        throw;
                    }
                case "000A0338-6507-46BD-BC9A-00BA9544A64C":
                    try
                    {
                        return TryLoadAssembly("EvvoMex.AlveTroSIM.Rotator.dll", "EvvoMex.AlveTroSIM.Rotator", instanceNumber);
                    }
                    catch
                    {
                        throw;
                    }
                case "B392C81E-3F38-48AF-9D3B-063006CD86AB":
                    try
                    {
                        return TryLoadAssembly("EvvoMex.JalrobexDeRotSIM.Rotator.dll", "EvvoMex.JalrobexDeRotSIM.Rotator", instanceNumber);
                    }
                    catch
                    {
                        throw;
                    }
                default:
                    // An unrecognised GUID fails here, before any file is checked or loaded.
                    throw new DllNotFoundException("Unknown Driver GUID received");
            }
        }

        /// <summary>
        /// The path is built from the application's base directory rather than the current working
        /// directory. The loaded class needs a public constructor that takes one int. If the class
        /// name is not found, GetType returns null and CreateInstance throws. If the class does not
        /// implement IRotator, the cast throws InvalidCastException.
        /// </summary>
        private static EvvoMex.Rotator.IRotator TryLoadAssembly(string fileName, string className, int instanceID)
        {
            string DLLPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (File.Exists(DLLPath))
            {
                Assembly asm = Assembly.LoadFrom(DLLPath);
                Type t = asm.GetType(className);
                return (EvvoMex.Rotator.IRotator)Activator.CreateInstance(t, new object[] { instanceID });
            }
            else
                throw new FileNotFoundException("Unable to load needed DLL: " + fileName + Environment.NewLine + "Please run the installer to repair the installation.");
        }

        /// <summary>
        /// Loads the assembly the same way as TryLoadAssembly but only reads attributes from the
        /// type, so no driver constructor runs. A missing file throws FileNotFoundException, which
        /// the caller is expected to catch.
        /// </summary>
        private static DriverDetails TryGetDriverDetails(string fileName, string className)
        {
            string DLLPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (File.Exists(DLLPath))
            {
                Assembly asm = Assembly.LoadFrom(DLLPath);
                Type t = asm.GetType(className);

                return new DriverDetails(AttributeAccess.GetDescription(t), AttributeAccess.GetDriverInfo(t), AttributeAccess.GetDriverVersion(t), AttributeAccess.GetDriverName(t), AttributeAccess.GetFriendlyName(t), AttributeAccess.GetDriverGuid(t));
            }
            else
                throw new FileNotFoundException("Unable to load needed DLL: " + fileName + Environment.NewLine + "Please run the installer to repair the installation if you need this driver.");
        }

        /// <summary>
        /// Each assembly is tried in its own try block, so a missing or broken driver is skipped
        /// and the rest are still listed. The list keeps this fixed order and can come back empty.
        /// </summary>
        public static List<DriverDetails> GetLoadedDriverInfo()
        {
            List<DriverDetails> list = new List<DriverDetails>();
            try
            {
                list.Add(TryGetDriverDetails("EvvoMex.AlveTroG1.Rotator.dll", "EvvoMex.AlveTroG1.Rotator"));
            }
            catch (Exception ex)
            {
                // These failures are written to the event log and the method carries on instead of
                // throwing.
                EventLogger.LogMessage(ex);
            }

            try
            {
                list.Add(TryGetDriverDetails("EvvoMex.AlveTroG3.Rotator.dll", "EvvoMex.AlveTroG3.Rotator"));
            }
            catch (Exception ex)
            {
                EventLogger.LogMessage(ex);
            }

            try
            {
                list.Add(TryGetDriverDetails("EvvoMex.AlveTroLE.Rotator.dll", "EvvoMex.AlveTroLE.Rotator"));
            }
            catch (Exception ex)
            {
                EventLogger.LogMessage(ex);
            }

            try
            {
                // Unlike the three entries above, a failure for this entry and the next one is
                // dropped without being logged.
                list.Add(TryGetDriverDetails("EvvoMex.AlveTroSIM.Rotator.dll", "EvvoMex.AlveTroSIM.Rotator"));
            }
            catch (Exception) { }

            try
            {
                list.Add(TryGetDriverDetails("EvvoMex.JalrobexDeRotSIM.Rotator.dll", "EvvoMex.JalrobexDeRotSIM.Rotator"));
            }
            catch (Exception) { }

            // The list holds one entry for each assembly whose details were read without an
            // exception, for example three entries if two DLLs are missing.
            return list;
        }
    }
}
