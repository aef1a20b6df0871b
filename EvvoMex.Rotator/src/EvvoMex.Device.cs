using System;
using System.Collections;

namespace EvvoMex.Device
{
    /// <summary>
    /// The members every driver plug-in offers, whatever kind of device it drives
    /// </summary>
    public interface IDevice
    {
        bool Connected { get; set; }
        int ConnectedCount { get; set; }
        void SetupDialog();
        string Action(string actionName, string actionParameters);
        void CommandBlind(string command, bool raw);
        bool CommandBool(string command, bool raw);
        string CommandString(string command, bool raw);
        string Description { get; }
        string DriverInfo { get; }
        string DriverVersion { get; }
        short InterfaceVersion { get; }
        string Name { get; }
        ArrayList SupportedActions { get; }
        int MaxInstances { get; }
        int MaxClients { get; }
        Guid DriverGUID { get; }
        string DriverName { get; }
        string FriendlyName { get; }
        int DriverInstanceID { get; }
    }

    /// <summary>
    /// What a plug-in's attributes say about its driver; travels as JSON from the server to its clients
    /// </summary>
    public class DriverDetails
    {
        public string Description { get; set; }
        public string DriverInfo { get; set; }
        public string DriverVersion { get; set; }
        public string DriverName { get; set; }
        public string FriendlyName { get; set; }
        public Guid DriverGUID { get; set; }

        public DriverDetails() { }

        public DriverDetails(string description, string driverInfo, string driverVersion, string driverName, string friendlyName, Guid driverGuid)
        {
            Description = description;
            DriverInfo = driverInfo;
            DriverVersion = driverVersion;
            DriverName = driverName;
            FriendlyName = friendlyName;
            DriverGUID = driverGuid;
        }
    }
}
