using System;
using System.Collections.Generic;
using EvvoMex.Utilities;
using System.Threading;
using EvvoMex.Rotator;
using EvvoMex.DriverAccess;
using Jalrobex;

namespace EvvoMex.RotatorServer
{
    /// <summary>
    /// This class is used to store the list of <see cref="RotatorInstance"/>s. It also serializes any new or removed instances for persistent storage.
    /// </summary>
    static class RotatorStorage
    {
        static string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Jalrobex\PyxisData\";
        internal static string instanceDataFileName = "InstanceData.xml";

        static RotatorStorage()
        {
            // Get the list from file
            try
            {
                // A missing or unreadable file leaves an empty list rather than failing static
                // construction.
                RotatorInstanceIDs = FileSerializer.DeSerializeObjectFromFile<List<RotatorInstance>>(dataPath + instanceDataFileName);
            }
            catch
            {
                RotatorInstanceIDs = new List<RotatorInstance>();
            }

            // Create all of the instances
            RotatorInstances = new KeyedList<RotatorInstance, RotatorTimer>();
            // Iterates over a copy because a failed load removes the entry from
            // RotatorInstanceIDs, which would break enumeration of the original list.
            foreach(var id in new List<RotatorInstance>(RotatorInstanceIDs))
            {
                try
                {
                    RotatorInstances.Add(new KeyValueSerial<RotatorInstance, RotatorTimer>(id, new RotatorTimer(DriverAccess.Rotator.GetInstance(id.DriverGUID, id.InstanceID))));
                }
                catch
                {
                    // An instance whose driver cannot be created is dropped and the list is saved,
                    // so it is not retried on the next start.
                    RotatorInstanceIDs.Remove(id);
                    SaveInstances();
                    EventLogger.LogMessage(String.Format("Failed to load driver: {0}",(id.DriverGUID)), System.Diagnostics.TraceLevel.Error);
                }
            }

            // Checks idle devices every 30 seconds, so a device idle over 60 seconds is
            // disconnected within about 90 seconds of its last command.
            timer = new Timer(TimerCallback, null, 0, 30000); // 30s

        }

        static void TimerCallback(object o)
        {
            try
            {
                // Iterates over a copy, as the constructor does, because a request thread may add
                // or delete an instance meanwhile.
                foreach (var id in new List<RotatorInstance>(RotatorInstanceIDs))
                {
                    try
                    {
                        // Only a connected device is disconnected, and only once its time since
                        // the last command passes 60 seconds.
                        if (RotatorInstances.GetValue(new RotatorInstance(id.DriverGUID, id.InstanceID)).CommandTimer.TimeFromLastCommand > 60 && RotatorInstances.GetValue(new RotatorInstance(id.DriverGUID, id.InstanceID)).Rotator.Connected)
                        {
                            RotatorInstances.GetValue(new RotatorInstance(id.DriverGUID, id.InstanceID)).Rotator.Connected = false;
                        }
                    }
                    catch(Exception e)
                    {
                        EventLogger.LogMessage("Error checking driver access times: " + e.Message, System.Diagnostics.TraceLevel.Error);
                    }
                }
            }
            catch (Exception e)
            {
                EventLogger.LogMessage("Error checking driver access times: " + e.Message, System.Diagnostics.TraceLevel.Error);
            }
        }

        static Timer timer;

        /// <summary>
        /// The default instance. If none has been set it will create a new instance.
        /// </summary>
        internal static RotatorInstance DefaultInstance
        {
            get
            {
                var id = new RotatorInstance();
                try
                {
                    // Falls back to an empty RotatorInstance if the stored GUID cannot be parsed.
                    id = new RotatorInstance(new Guid(EvvoMex.RotatorServer.ServerSettings.Default.DefaultGUID), EvvoMex.RotatorServer.ServerSettings.Default.DefaultInstance);
                }
                catch
                {

                }
                
                // When the saved default is not in the list, the first stored instance becomes the
                // default, or a new one is created when the list is empty; the choice is written
                // back to the settings file.
                if(!RotatorInstanceIDs.Contains(id))
                {
                    //Set the default ID
                    if (RotatorInstanceIDs.Count > 0)
                    {
                        try
                        {
                            id = RotatorInstanceIDs[0];
                        }
                        catch
                        {
                            // With an unparseable GUID this passes an empty GUID to
                            // AddNewInstance.
                            id = AddNewInstance(id.DriverGUID);
                        }
                    }
                    else
                        id = AddNewInstance(id.DriverGUID);
                    EvvoMex.RotatorServer.ServerSettings.Default.DefaultGUID = id.DriverGUID.ToString();
                    EvvoMex.RotatorServer.ServerSettings.Default.DefaultInstance = id.InstanceID;
                    EvvoMex.RotatorServer.ServerSettings.Save();
                }
                return id;
            }
            set
            {
                EvvoMex.RotatorServer.ServerSettings.Default.DefaultGUID = value.DriverGUID.ToString();
                EvvoMex.RotatorServer.ServerSettings.Default.DefaultInstance = value.InstanceID;
                EvvoMex.RotatorServer.ServerSettings.Save();
            }
        }



        /// <summary>
        /// The list of stored rotator instances
        /// </summary>
        internal static List<RotatorInstance> RotatorInstanceIDs { get; private set; }

        static KeyedList<RotatorInstance, RotatorTimer> riStorage;
        /// <summary>
        /// A list that marries the instance ID to an instance of a rotator driver
        /// </summary>
        internal static KeyedList<RotatorInstance, RotatorTimer> RotatorInstances
        {
            get
            {
                return riStorage;
            }

            private set
            {
                riStorage = value;
            }
        }

        /// <summary>
        /// Saves the instance list to file.
        /// </summary>
        internal static void SaveInstances()
        {
            FileSerializer.SerializeObject(RotatorInstanceIDs, dataPath + instanceDataFileName);
        }

        /// <summary>
        /// Adds a new instance to the rotator instances
        /// </summary>
        /// <param name="driverGuid">the GUID of the requested instance</param>
        /// <returns>the new instance</returns>
        internal static RotatorInstance AddNewInstance(Guid driverGuid)
        {
            try
            { 
                List<int> instanceIDs = new List<int>();
                foreach(var x in RotatorInstanceIDs)
                {
                    if (x.DriverGUID == driverGuid)
                        instanceIDs.Add(x.InstanceID);
                }

                //Look for the first instance id that isn't used.
                int i = 0;
                while (instanceIDs.Contains(i))
                    i++;

                var ri = new RotatorInstance(driverGuid, i);
                // Refuses to add a key already present in either collection, keeping the ID list
                // and the driver table in step.
                if (RotatorInstanceIDs.Contains(ri) || RotatorInstances.ContainsKey(ri))
                    throw new Exception("Creating new instance failed. Instance already exists.");
                // Driver creation can throw before the ID is added to RotatorInstanceIDs; the
                // exception propagates before the list is saved.
                RotatorInstances.Add(new KeyValueSerial<RotatorInstance, RotatorTimer>(ri, new RotatorTimer(DriverAccess.Rotator.GetInstance(ri.DriverGUID, ri.InstanceID))));
                RotatorInstanceIDs.Add(ri);
                SaveInstances();
                return ri;
            }
            catch
            {
                throw;
            }
        }
    }
}
