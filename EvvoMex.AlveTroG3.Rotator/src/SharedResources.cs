/*
 * Holds the persisted per-instance settings and the device objects that one Rotator driver
 * instance uses. InstancedSettings loads and saves a SettingsData object as XML in a file keyed by
 * driver GUID and instance ID, and falls back to defaults when loading fails. SharedResources
 * reads those settings to choose a connection string, builds a HubController on that channel,
 * wraps it in a HubConnectionManager and builds the device rotator on the same hub. It then passes
 * connect, disconnect, endpoint and LED calls through to the manager.
 */
using System;
using Jalrobex;
using Jalrobex.PyxisG3;
using System.Diagnostics;

namespace EvvoMex.AlveTroG3
{    
    public class InstancedSettings
    {
        private readonly int instanceId;
        private readonly Guid driverGuid;

        internal InstancedSettings(int InstanceID, Guid DriverGuid)
        {
            instanceId = InstanceID;
            driverGuid = DriverGuid;
            Load();
        }

        internal void Load()
        {            
            // Load and Save build the same folder and file name, so each driver GUID and instance
            // ID pair reads and writes its own file.
            var filePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + 
                            @"\Jalrobex\PyxisData\" + driverGuid + @"\";

            var fileName = @"Instance-" + instanceId + ".xml";
            SettingsData data = null;
            try
            {
                // Any failure, such as a missing file or unreadable XML, leaves data null, and a
                // fresh SettingsData with its defaults is used instead.
                data = EvvoMex.Utilities.FileSerializer.DeSerializeObjectFromFile<SettingsData>(filePath + fileName);
            }
            catch
            {
                // Ignored, the program will use default settings         
            }

            Settings = data ?? new SettingsData();
        }

        public SettingsData Settings { get; private set; }

        public void Save()
        {
            var filePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + 
                            @"\Jalrobex\PyxisData\" + driverGuid + @"\";

            var fileName = @"Instance-" + instanceId + ".xml";

            // Writes the whole Settings object, so a setter that changes one field rewrites every
            // field.
            EvvoMex.Utilities.FileSerializer.SerializeObject(Settings, filePath + fileName);
        }
    }

    public class SettingsData
    {        
        public bool UseSerialEndpoint { get; set; } = true; //set default value to true
        public string TcpPort { get; set; } = "9760"; //set default value
        public string PortNumber { get; set; } = "9760"; //set default value
        public string HubConnectionString { get; set; } = "COM1"; //set default value
        public string HubComPortName { get; set; } = "COM1"; //set default value
        public string HubNetworkEndpoint { get; set; } = "192.168.1.2"; //set default value
    }

    public class SharedResources
    {
        private Jalrobex.PyxisG3.Rotator RotatorControllerInstance;
        private IConnectionManager pyxis;
        public InstancedSettings SettingsStorage { get; private set; }
        public int InstanceID { get; set; } = -1;

        public SharedResources(int instanceid, Guid driverGuid)
        {
            InstanceID = instanceid;
            SettingsStorage = new InstancedSettings(instanceid, driverGuid);
            Load();
        }

        private void Load()
        {
            EventLogger.LogMessage("Creating Pyxis Shared Resources", TraceLevel.Info);

            EventLogger.LogMessage("Creating hub controller, focus controller and rotator controller", TraceLevel.Info);
            // The channel is built from settings here, but the hub is not opened;
            // HubConnectionManager opens it when the first client connects.
            var channel = CommunicationsChannelFactory.FromConnectionString(GetConnectionString());
            var generator = new CyclicalTransactionIdGenerator(99);
            var hubcontroller = new HubController(channel, generator);
            pyxis = new HubConnectionManager(hubcontroller);            
           
            // The device rotator shares hubcontroller with the connection manager, so when the
            // manager closes the hub, this rotator loses it too.
            RotatorControllerInstance = new Jalrobex.PyxisG3.Rotator(hubcontroller, 1, "R");

            EventLogger.LogMessage("Controllers created successfully!", TraceLevel.Info);            
        }

        internal IConnectionManager Pyxis => pyxis;

        public string FirmwareVersion => Pyxis.HubController.HubConfiguration.FirmwareVersion;
        public string ComPort => SettingsStorage.Settings.HubComPortName;

        public int LEDBrightness 
        { 
            get => Pyxis.HubController.HubConfiguration.LedBrightness;
            // Writes go through the connection manager to HubController.SetLedBrightness, while
            // reads come straight from the hub's configuration.
            set => Pyxis.SetLedBrightness(value);
        }

        public Jalrobex.PyxisG3.Rotator RotatorController => RotatorControllerInstance;

        public bool IsClientConnected(Guid clientId)
        {
            return Pyxis.IsClientConnected(clientId);
        }

        public void ConnectClient(Guid clientId)
        {
            Pyxis.ConnectClient(clientId);            
        }

        public void DisconnectClient(Guid clientId)
        {            
            Pyxis.DisconnectClient(clientId);            
        }

        public Guid GetNewClientId()
        {
            return Pyxis.GetNewClientId();
        }

        private string GetConnectionString()
        {
            try
            {                 
                // Lookup order is the stored setting, then the PyxisIntegrationTestEndpoint
                // environment variable, then a loopback address. Because the setting defaults to
                // "COM1", the variable is consulted only when a null or empty string was stored.
                string connectionString = SettingsStorage.Settings.HubConnectionString;
                
                if (string.IsNullOrEmpty(connectionString))
                {
                    // Check for connection string in environment variable
                    connectionString = Environment.GetEnvironmentVariable("PyxisIntegrationTestEndpoint");
                }
                
                if (string.IsNullOrEmpty(connectionString))
                {
                    connectionString = "127.0.0.1:9670";
                }

                EventLogger.LogMessage("Using connection string " + connectionString, TraceLevel.Info);
                return connectionString;
            }
            catch
            {
                EventLogger.LogMessage("Problem getting connection string, returning empty string", TraceLevel.Error);                                
                return "127.0.0.1:9670";
            }            
        }

        public void SetHubConnection(string connectionString)
        {
            // The live endpoint is switched first, so if that throws, the new string is not saved.
            Pyxis.SetHubConnectionEndpoint(connectionString);
            
            SettingsStorage.Settings.HubConnectionString = connectionString;
            SettingsStorage.Save();
        }
    }
}
