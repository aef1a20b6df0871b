using EvvoMex.Device;
using EvvoMex.Rotator;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;

namespace Jalrobex.DriverAccess
{
    /// <summary>
    /// Client proxy for one rotator instance on the rotator server; every member except SkyPAOffset
    /// forwards to the server's REST interface under apiString.
    /// </summary>
    public class Rotator : IRotator, IDevice, IDisposable
    {
        #region Variables and Constants
        private bool isConnected = false;
        /// <summary>
        /// Path prefix for all requests, set by LoadRotatorIDSettings; empty until that succeeds.
        /// </summary>
        internal string apiString = String.Empty;

        #endregion Variables and Constants

        #region Initialization and Dispose

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Rotator()
        {
            // The server check runs before the settings load, so on first construction it uses
            // whatever settings are already in memory; the load afterwards only affects the second
            // check.
            StartServer(false);
            InstancedSettings.Load();
            try
            {
                if (CheckServerState())
                {
                    LoadRotatorIDSettings();
                }
            }
            catch { }
        }

        /// <summary>
        /// Default Constructor with No UI Option
        /// </summary>
        public Rotator(bool ShowUI)
        {
            StartServer(ShowUI);
            InstancedSettings.Load();
            try
            {
                if (CheckServerState())
                {
                    LoadRotatorIDSettings();
                }
            }
            catch { }
        }

        /// <summary>
        /// Static void to Start the server or display the failure form
        /// </summary>
        /// <param name="ShowUI">Display the UI</param>
        public static void StartServer(bool ShowUI = true)
        {
            try
            {
                if (CheckServerState() == false)
                {
                    if (ShowUI)
                    {
                        MessageBox.Show("Unable to connect to the remote server. Starting the server connection form.");
                        using (SetupServerConnectionForm setup = new SetupServerConnectionForm(false))
                        {
                            setup.ShowDialog();
                        }
                    }
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// Internal void to check the state of the remote server. When using the local host the server process must be running
        /// and the HTTP service must respond; otherwise only the HTTP service is checked.
        /// </summary>
        /// <returns>True if able to connect to the remote server.</returns>
        internal static bool CheckServerState()
        {
            if (InstancedSettings.Settings.UseLocalHost)
            {
                try
                {
                    Process.GetProcesses();
                    // Under Mono a managed program's process is named after the runtime, so there
                    // the probe alone decides, and no names are read: Mono reads each lazily and
                    // throws for a process that exits during the scan.
                    Process SearchProcess = NetworkHelpers.IsMono ? null : Process.GetProcesses().FirstOrDefault(p => p.ProcessName == "EvvoMex.RotatorServer");
                    if (SearchProcess != null || NetworkHelpers.IsMono)
                    {
                        try
                        {
                            string ip = "localhost";

                            // Always false inside this branch, so the probe here always targets
                            // localhost.
                            if (InstancedSettings.Settings.UseLocalHost == false)
                            {
                                ip = InstancedSettings.Settings.ServerIP;
                            }

                            if (NetworkHelpers.RemoteFileExists("http://" + ip + ":" + InstancedSettings.Settings.PortNumber + "/EvvoMex/Pyxis/V1/api/Rotator/"))
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        catch { return false; }
                    }

                    // Reached only when no process named EvvoMex.RotatorServer was found; the
                    // service is nudged by its current status but this call still returns false,
                    // so a caller sees success no earlier than its next check.
                    using (ServiceController RotatorServer = new ServiceController("EvvoMex.RotatorServer"))
                    {
                        switch (RotatorServer.Status)
                        {
                            case ServiceControllerStatus.Running:
                                // A running service with no matching process is stopped here, not
                                // restarted, so a later check finds it Stopped and starts it.
                                RotatorServer.Stop();
                                break;

                            case ServiceControllerStatus.Stopped:
                                RotatorServer.Start();
                                break;

                            case ServiceControllerStatus.Paused:
                                RotatorServer.Continue();
                                break;
                            case ServiceControllerStatus.StartPending:
                                RotatorServer.Start();
                                break;

                            default:
                                break;
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
            else
            {
                try
                {
                    string ip = "localhost";

                    if (InstancedSettings.Settings.UseLocalHost == false)
                    {
                        ip = InstancedSettings.Settings.ServerIP;
                    }

                    if (NetworkHelpers.RemoteFileExists("http://" + ip + ":" + InstancedSettings.Settings.PortNumber + "/EvvoMex/Pyxis/V1/api/Rotator/"))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch { return false; }
            }
        }

        /// <summary>
        /// Chooses the rotator instance and rebuilds apiString, the prefix of every server request,
        /// as DriverGUID "/" InstanceID "/".
        /// </summary>
        private void LoadRotatorIDSettings()
        {
            try
            {
                // An empty request path asks the API root for the list of instances; a null list
                // here throws out of this method.
                List<RotatorInstance> instanceList = APIAccess.Access.Get<List<RotatorInstance>>(new RestRequest(""));
                if (instanceList.Count > 0)
                {
                    // A saved instance that the server no longer lists is replaced by the server
                    // default, or by a blank instance when none is returned, and saved at once.
                    if (!instanceList.Contains(InstancedSettings.Settings.MyRotatorInstance))
                    {
                        RotatorInstance assigned = APIAccess.Access.Get<RotatorInstance>(new RestRequest("Instances/Default/"));
                        if (assigned == null) { assigned = new RotatorInstance(); }
                        InstancedSettings.Settings.MyRotatorInstance = assigned;
                        InstancedSettings.Save();
                    }
                }
                else
                {
                    // No instance exists on the server, so the saved instance is kept and
                    // apiString still points at it.
                    isConnected = false;
                }
            }
            catch { throw; }

            // Built even when the instance list was empty, so later calls may target an instance
            // the server does not have.
            apiString = InstancedSettings.Settings.MyRotatorInstance.DriverGUID.ToString() + "/" + InstancedSettings.Settings.MyRotatorInstance.InstanceID + "/";
        }

        #endregion Initialization and Dispose

        #region IERotator Implementation

        /// <summary>
        /// Opens the setup form for this driver
        /// </summary>
        public void SetupDialog()
        {
            using (InterfaceSetup setup = new InterfaceSetup())
            {
                // A setup form that closed itself while being built is not shown, but the instance
                // is still reloaded afterwards.
                if (setup.IsDisposed == false) { setup.ShowDialog(); }
                try
                {
                    LoadRotatorIDSettings();
                }
                catch { }
            }
        }

        /// <summary>
        /// Invokes the specified action
        /// </summary>
        /// <param name="actionName">The name of the action to invoke</param>
        /// <param name="actionParameters">
        /// Parmeters to pass to the driver for the requested action.
        /// If there are no parameters, use an empty string.
        /// </param>
        /// <returns></returns>
        public string Action(string actionName, string actionParameters)
        {
            // An empty or null parameter string is sent as "none" so the path keeps a nonempty
            // segment; the name and parameters are escaped so that each stays one segment.
            try { return APIAccess.Access.GetString(new RestRequest(apiString + "Action/" + Uri.EscapeDataString(actionName) + "/" + Uri.EscapeDataString(string.IsNullOrEmpty(actionParameters) ? "none" : actionParameters) + "/")); }
            catch { throw; }
        }

        /// <summary>
        /// Gets the Printed ASCOM Name
        /// </summary>
        /// <returns>printed Name</returns>
        public string Name
        {
            get
            {
                try { return APIAccess.Access.GetString(new RestRequest(apiString + "Name/")); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets a list of supported actions
        /// </summary>
        public ArrayList SupportedActions
        {
            get
            {
                try { return new ArrayList(APIAccess.Access.Get<List<object>>(new RestRequest(apiString + "SupportedActions/"))); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets the SkyPA Calibrated Offset Degrees
        /// </summary>
        public float SkyPAOffset { get; set; }

        /// <summary>
        /// Transmits an arbitrary string to the device and does not wait for a response
        /// </summary>
        /// <param name="command">The literal command string to transmit</param>
        /// <param name="raw">
        /// if set to <c>true</c> command is transmitted 'as-is';
        /// if set to <c>false</c> driver may add markers such as line termination characters
        /// </param>
        public void CommandBlind(string command, bool raw)
        {
            // Command text is escaped into one path segment, so "?" or "#" in it cannot change
            // the route.
            try { APIAccess.Access.GetString(new RestRequest(apiString + "CommandBlind/" + Uri.EscapeDataString(command) + "/" + raw.ToString() + "/")); }
            catch { throw; }
        }

        /// <summary>
        /// Transmits an arbitrary string to the device and waits for a boolean response
        /// </summary>
        /// <param name="command">The literal command string to transmit</param>
        /// <param name="raw">
        /// if set to <c>true</c> command is transmitted 'as-is';
        /// if set to <c>false</c> driver may add markers such as line termination characters
        /// </param>
        /// <returns></returns>
        public bool CommandBool(string command, bool raw)
        {
            try { return APIAccess.Access.Get<bool>(new RestRequest(apiString + "CommandBool/" + Uri.EscapeDataString(command) + "/" + raw.ToString() + "/")); }
            catch { throw; }
        }

        /// <summary>
        /// Transmits an arbitrary string to the device and waits for a string response
        /// </summary>
        /// <param name="command">The literal command string to transmit</param>
        /// <param name="raw">
        /// if set to <c>true</c> command is transmitted 'as-is';
        /// if set to <c>false</c> driver may add markers such as line termination characters
        /// </param>
        /// <returns></returns>
        public string CommandString(string command, bool raw)
        {
            try { return APIAccess.Access.GetString(new RestRequest(apiString + "CommandString/" + Uri.EscapeDataString(command) + "/" + raw.ToString() + "/")); }
            catch { throw; }
        }

        /// <summary>
        /// Asks the server to dispose this driver instance.
        /// </summary>
        public void Dispose()
        {
            // Only tells the server; nothing local is released, and the connection count is left
            // unchanged.
            try { APIAccess.Access.GetString(new RestRequest(apiString + "Dispose/")); }
            catch { throw; }
        }

        /// <summary>
        /// Immediately stops any motion
        /// </summary>
        public void Halt()
        {
            try { APIAccess.Access.GetString(new RestRequest(apiString + "Halt/")); }
            catch { throw; }
        }

        /// <summary>
        /// Asynchronously Homes the rotator device.
        /// </summary>
        public void Home()
        {
            try { APIAccess.Access.GetString(new RestRequest(apiString + "Home/")); }
            catch { throw; }
        }

        /// <summary>
        /// Moves to the requested delta angle in degrees from the current rotator position
        /// </summary>
        public void Move(float deltaDegrees)
        {
            // The change in degrees is sent as the body of a PUT; the server performs the move.
            try { APIAccess.Access.Put<float>(new RestRequest(apiString + "Move/"), deltaDegrees); }
            catch { throw; }
        }

        /// <summary>
        /// Moves to the requested angle in degrees from the home position
        /// </summary>
        public void MoveAbsolute(float position)
        {
            try { APIAccess.Access.Put<float>(new RestRequest(apiString + "MoveAbsolute/"), position); }
            catch { throw; }
        }

        #endregion IERotator Implementation

        #region IDevice Implementation

        /// <summary>
        /// Gets or sets the connected state of the device hardware on the server.
        /// </summary>
        public bool DeviceConnected
        {
            get
            {    //Get Current State Of The Rotator
                try { return APIAccess.Access.Get<bool>(new RestRequest(apiString + "Connected/")); }
                catch { throw; }
            }
            set
            {    //Set Connected State Of The Rotator
                try { APIAccess.Access.Put<bool>(new RestRequest(apiString + "Connected/"), value); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets the Connection State of the Current Driver Instance.
        /// Setting the Connected State to True will issue the Connect Command.
        /// Setting the Connected State to False will issue the Disconnect Command.
        /// </summary>
        public bool Connected
        {
            get
            {
                try
                {   //Only Report Connected If This Instance Is Connected
                    // Both must hold: the hardware may be connected through another client while
                    // this object never connected.
                    return DeviceConnected && isConnected;
                }
                catch { isConnected = false; throw; }
            }
            set
            {
                try
                {
                    if (value == true)
                    {
                        // When the local flag is set but the device reports disconnected, the
                        // instance is reloaded and the device reconnected without changing the
                        // count.
                        if (DeviceConnected == true && isConnected == true) { return; }  //Already Connected, Just Return
                        else if (isConnected == true) { LoadRotatorIDSettings(); DeviceConnected = value; } //This variable is Connected But Out-Of-Sync With The Driver So Reload The ID And Set The Value.
                        else
                        {
                            LoadRotatorIDSettings();
                            if (DeviceConnected != value) { DeviceConnected = value; }
                            // ConnectedCount is a shared counter on the server, so each first
                            // connect from this object adds one client.
                            ConnectedCount++;
                            isConnected = true;
                        }
                    }
                    else
                    {
                        // When the device is connected but this object never was, nothing happens,
                        // so another client's connection is not dropped.
                        if (isConnected == false && DeviceConnected == false) { return; }    //Already Disconnected, Just Return
                        else if (isConnected == true)
                        {
                            ConnectedCount--;
                            isConnected = false;
                            // The hardware is disconnected only when the last client leaves; the
                            // count is clamped to zero, so a count already below one ends at zero.
                            if (ConnectedCount < 1)
                            {
                                DeviceConnected = value;
                                ConnectedCount = 0;
                            }
                        }
                    }
                }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets the Description
        /// </summary>
        /// /// <returns>Description</returns>
        public string Description
        {
            get
            {
                try { return APIAccess.Access.GetString(new RestRequest(apiString + "Description/")); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets Driver Info
        /// </summary>
        /// <returns>Driver Info</returns>
        public string DriverInfo
        {
            get
            {
                try { return APIAccess.Access.GetString(new RestRequest(apiString + "DriverInfo/")); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets Driver Version
        /// </summary>
        /// <returns>Driver Version</returns>
        public string DriverVersion
        {
            get
            {
                try { return APIAccess.Access.GetString(new RestRequest(apiString + "DriverVersion/")); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets the Rotator Interface Version
        /// </summary>
        /// <returns>Rotator Interface Version</returns>
        public short InterfaceVersion
        {
            get
            {
                try { return APIAccess.Access.Get<short>(new RestRequest(apiString + "InterfaceVersion/")); }
                catch { throw; }
            }
        }

        #endregion IDevice Implementation

        #region IRotator Implementation

        /// <summary>
        /// Gets the Reverse Capability
        /// </summary>
        /// <returns>Reverse Capability</returns>
        public bool CanReverse
        {
            get
            {
                try { return APIAccess.Access.Get<bool>(new RestRequest(apiString + "CanReverse/")); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets the Is Rotator Homed State
        /// </summary>
        /// <returns>Is Homed</returns>
        public bool IsHomed
        {
            get
            {
                try { return APIAccess.Access.Get<bool>(new RestRequest(apiString + "IsHomed/")); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets the Homing State
        /// </summary>
        /// <returns>Is Homing</returns>
        public bool IsHoming
        {
            get
            {
                try { return APIAccess.Access.Get<bool>(new RestRequest(apiString + "IsHoming/")); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets the Rotator Moving State
        /// </summary>
        /// <returns>Is Moving</returns>
        public bool IsMoving
        {
            get
            {
                try { return APIAccess.Access.Get<bool>(new RestRequest(apiString + "IsMoving/")); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets or sets the Park Position in degrees.
        /// </summary>
        public float ParkPosition
        {
            get
            {
                try { return APIAccess.Access.Get<float>(new RestRequest(apiString + "ParkPosition/")); }
                catch { throw; }
            }
            set
            {
                try { APIAccess.Access.Put<float>(new RestRequest(apiString + "ParkPosition/"), value); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Asyncronously moves the rotator to the configured Park Position.
        /// </summary>
        public void Park()
        {
            try { APIAccess.Access.GetString(new RestRequest(apiString + "Park/")); }
            catch { throw; }
        }

        /// <summary>
        /// Gets the Rotator Position
        /// </summary>
        /// <returns>Rotator Position</returns>
        public float Position
        {
            get
            {
                // Parsed from text with the invariant culture so a "." decimal point reads the
                // same on every system locale.
                try { return float.Parse(APIAccess.Access.GetString(new RestRequest(apiString + "Position/")), CultureInfo.InvariantCulture.NumberFormat); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets the Rotator Reverse State
        /// </summary>
        /// <returns>Reverse State</returns>
        public bool Reverse
        {
            get
            {
                try { return APIAccess.Access.Get<bool>(new RestRequest(apiString + "Reverse/")); }
                catch { throw; }
            }
            set
            {
                try { APIAccess.Access.Put<bool>(new RestRequest(apiString + "Reverse/"), value); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets the Step Size
        /// </summary>
        /// <returns>Step Size</returns>
        public float StepSize
        {
            get
            {
                try { return APIAccess.Access.Get<float>(new RestRequest(apiString + "StepSize/")); }
                catch { throw; }
            }
        }

        /// <summary>
        /// Gets the Target Position
        /// </summary>
        /// <returns>Target Position</returns>
        public float TargetPosition
        {
            get
            {
                try { return APIAccess.Access.Get<float>(new RestRequest(apiString + "TargetPosition/")); }
                catch { throw; }
            }
        }

        #endregion IRotator Implementation

        #region IMultiInstance

        public int MaxInstances
        {
            get
            {
                try { return APIAccess.Access.Get<int>(new RestRequest(apiString + "MaxInstances/")); }
                catch { throw; }
            }
        }

        public int MaxClients
        {
            get
            {
                try { return APIAccess.Access.Get<int>(new RestRequest(apiString + "MaxClients/")); }
                catch { throw; }
            }
        }

        public Guid DriverGUID
        {
            get
            {
                try { return APIAccess.Access.Get<Guid>(new RestRequest(apiString + "DriverGUID/")); }
                catch { throw; }
            }
        }

        public string DriverName
        {
            get
            {
                try { return APIAccess.Access.GetString(new RestRequest(apiString + "DriverName/")); }
                catch { throw; }
            }
        }

        public string FriendlyName
        {
            get
            {
                try { return APIAccess.Access.GetString(new RestRequest(apiString + "FriendlyName/")); }
                catch { throw; }
            }
        }

        public int ConnectedCount
        {
            get
            {
                try { return APIAccess.Access.Get<int>(new RestRequest(apiString + "ConnectedCount/")); }
                catch { throw; }
            }
            set
            {
                try { APIAccess.Access.Put<int>(new RestRequest(apiString + "ConnectedCount/"), value); }
                catch { throw; }
            }
        }

        public int DriverInstanceID
        {
            get
            {
                try { return APIAccess.Access.Get<int>(new RestRequest(apiString + "DriverInstanceID/")); }
                catch { throw; }
            }
        }

        #endregion IMultiInstance
    }
}
