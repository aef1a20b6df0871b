/*
 * Exposes one Pyxis Gen 3 rotator through the IRotator and IDevice driver interfaces, forwarding
 * each call to a device-library Rotator taken from a SharedResources object that the constructor
 * builds. Connection state is whether this object's clientId is in the connection manager's client
 * list, and most members call AssertConnected before touching the device. Calls into
 * RotatorController are serialised through lockObj. Positions cross the interface in degrees but
 * go to and from the device in thousandths of a degree. A software SkyPAOffset is added on the way
 * out and subtracted on the way in, so clients see sky position angle while the device works in
 * instrument position angle.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Globalization;

using Jalrobex.PyxisG3;
using Jalrobex;
using EvvoMex.Rotator;
using EvvoMex.Device;
using EvvoMex.Utilities;

namespace EvvoMex.AlveTroG3
{
    [DriverGuid("6B7F36F6-162A-462C-880A-9F646C63817B")]
    [Description("This is the driver for the Jalrobex 2\" Pyxis rotator (Generation 3) with a serial port and Ethernet port.")]
    [DriverInfo("AlveTro Rotator Gen 3 driver")]
    [DriverVersion("3.0.0")]
    [DriverName("EvvoMex.AlveTroG3.Rotator")]
    [FriendlyName("AlveTro Gen. 3")]
    public partial class Rotator : IRotator, IDevice, IDisposable
    {
        /// <summary>
        /// The identity this object registers with the connection manager; Connected is true only
        /// while this ID is in the manager's client list.
        /// </summary>
        readonly Guid clientId;
        /// <summary>
        /// Serialises calls on RotatorController from this object. Actions that only touch
        /// sharedresources or stored settings do not take it.
        /// </summary>
        readonly object lockObj = new object();

        /// <summary>
        /// These are filled once in the constructor from this class's own attributes through
        /// AttributeAccess.
        /// </summary>
        readonly string description;
        readonly string driverInfo;
        readonly string driverVersion;
        readonly string driverName;
        readonly string friendlyName;
        readonly Guid driverGuid;

        /// <summary>
        /// The constructor always replaces the -1 with its argument. SharedResources also uses this
        /// value to choose the settings file.
        /// </summary>
        readonly int instanceID = -1;
        /// <summary>
        /// Whitelist that Action checks before it dispatches; SupportedActions returns the same
        /// list object.
        /// </summary>
        readonly ArrayList pyxisSupportedActions;
        readonly SharedResources sharedresources;

        /// <summary>
        /// Device-side rotator taken from sharedresources at construction. It runs on the same
        /// HubController that the connection manager opens and closes.
        /// </summary>
        Jalrobex.PyxisG3.Rotator RotatorController { get; set; }

        #region IDevice methods (MaxInstances, MaxClients, DriverGUID, DriverName, and FriendlyName)

        public int MaxInstances { get { return 0; } } //Return 0 if unlimited.
        public int MaxClients { get { return 0; } }   //Return 0 if unlimited.
        public Guid DriverGUID { get { return driverGuid; } }
        public string DriverName { get { return driverName; } }
        public string FriendlyName { get { return friendlyName; } }

        #endregion

        public int ConnectedCount { get; set; }
        /// <summary>
        /// Degrees added to the instrument position to give the reported sky angle. It lives only
        /// in memory, starts at 0, and changes through the SkyPA actions or direct assignment.
        /// </summary>
        public float SkyPAOffset { get; set; }

        public int DriverInstanceID
        {
            get { return instanceID; }
        }
        
        /// <summary>
        /// Construction loads this instance's settings, builds the hub and rotator controllers and
        /// takes a client ID, but does not connect; the hub opens only when Connected is set to
        /// true.
        /// </summary>
        public Rotator(int InstanceID)
        {
            EventLogger.LogMessage("Constructing new instance of Pyxis", TraceLevel.Info);

            instanceID = InstanceID;

            description = AttributeAccess.GetDescription(typeof(Rotator));
            driverInfo = AttributeAccess.GetDriverInfo(typeof(Rotator));
            driverVersion = AttributeAccess.GetDriverVersion(typeof(Rotator));
            driverName = AttributeAccess.GetDriverName(typeof(Rotator));
            friendlyName = AttributeAccess.GetFriendlyName(typeof(Rotator));
            driverGuid = AttributeAccess.GetDriverGuid(typeof(Rotator));

            sharedresources = new SharedResources(instanceID, driverGuid);
            clientId = sharedresources.GetNewClientId();

            RotatorController = sharedresources.RotatorController;

            //Population of arrays at construction instead of in ICollection interface.
            pyxisSupportedActions = new ArrayList();
            PopulateSupportedActions();
        }
        
        /// <summary>
        /// Action accepts only the names added here.
        /// </summary>
        void PopulateSupportedActions()
        {
            pyxisSupportedActions.Add("HomeDevice");
            pyxisSupportedActions.Add("GetDeviceNickname");
            pyxisSupportedActions.Add("SetDeviceNickname");
            pyxisSupportedActions.Add("GetLEDBrightness");
            pyxisSupportedActions.Add("SetLEDBrightness");
            pyxisSupportedActions.Add("GetBacklashCompSteps");
            pyxisSupportedActions.Add("SetBacklashCompSteps");
            pyxisSupportedActions.Add("GetBacklashCompEnabled");
            pyxisSupportedActions.Add("SetBacklashCompEnabled");
            pyxisSupportedActions.Add("Reboot");
            pyxisSupportedActions.Add("ForceHubDisconnect");
            pyxisSupportedActions.Add("GetFirmwareVersion");
            pyxisSupportedActions.Add("GetCOMPortName");
            pyxisSupportedActions.Add("SetSkyPAOffset");
            pyxisSupportedActions.Add("ResetSkyPAOffset");
            pyxisSupportedActions.Add("GetSkyPAOffset");
            pyxisSupportedActions.Add("GetIsHomed");
            pyxisSupportedActions.Add("GetIsHoming");
            pyxisSupportedActions.Add("GetHomeOnStart");
            pyxisSupportedActions.Add("SetHomeOnStart");            
            pyxisSupportedActions.Add("SetHubConnectionString");
            pyxisSupportedActions.Add("GetTCPIPPortNumber");
            pyxisSupportedActions.Add("GetCOMPortName");
            pyxisSupportedActions.Add("GetJSONArrayOfCOMPorts");
            pyxisSupportedActions.Add("SetHubComPortName");
            pyxisSupportedActions.Add("GetUseSerialEndpoint");
            pyxisSupportedActions.Add("SetUseSerialEndpoint");
            pyxisSupportedActions.Add("GetHubNetworkEndpoint");
            pyxisSupportedActions.Add("SetHubNetworkEndpoint");
        }

        /// <summary>
        /// Connection is judged by membership in the client list, not by probing the device.
        /// </summary>
        void AssertConnected()
        {
            if (!Connected)
            {
                throw new Exception("Operation cannot be completed. Device is not connected.");
            }
        }

        #region IDevice

        public void SetupDialog()
        {
        }

        /// <summary>
        /// Returns text for the Get actions and an empty string for Set and command actions.
        /// Parameters arrive as text and are parsed per action, so malformed input throws from the
        /// parse call before the device is touched.
        /// </summary>
        public string Action(string actionName, string actionParameters)
        {
            string result = string.Empty;

            // ArrayList.Contains compares strings exactly, so matching is case-sensitive and
            // "homedevice" is rejected here.
            if (!pyxisSupportedActions.Contains(actionName))
            {
                throw new ApplicationException("The requested action (" + actionName + ") is not supported by this driver.");
            }

            bool requestedBacklashCompEnabled;

            switch (actionName)
            {
                #region Device Specific Commands
                case "HomeDevice": 
                    lock (lockObj)
                    {
                        RotatorController.Home(); 
                    }

                    break;

                case "GetDeviceNickname":
                    lock (lockObj)
                    {
                        result = RotatorController.Nickname;
                    }

                    break;

                case "SetDeviceNickname":
                    lock (lockObj)
                    {
                        RotatorController.SetNickname(actionParameters);
                    }

                    break;

                case "GetBacklashCompSteps":
                    lock (lockObj)
                    {
                        // Uses the invariant culture, so the number carries no locale-specific
                        // formatting.
                        result = Convert.ToString(RotatorController.BacklashCompensationSteps, CultureInfo.InvariantCulture);
                    }
                    break;

                case "SetBacklashCompSteps":
                    // Parsed outside the lock. Int32.Parse throws on null, empty or non-numeric
                    // text, so in those cases nothing is sent to the device.
                    int requestedBacklashSteps = Int32.Parse(actionParameters);
                    lock (lockObj) {
                        RotatorController.SetBacklashCompensationSteps(requestedBacklashSteps);
                    }

                    break;

                case "GetBacklashCompEnabled":
                    lock (lockObj)
                    {                        
                        // Convert.ToString on a bool yields "True" or "False", which Boolean.Parse
                        // in the matching Set action accepts.
                        result = Convert.ToString(RotatorController.BacklashCompensationEnabled);
                    }

                    break;

                case "SetBacklashCompEnabled":
                    // Boolean.Parse ignores case and surrounding whitespace, so "true" and " False
                    // " both work; any other text throws.
                    requestedBacklashCompEnabled = Boolean.Parse(actionParameters);
                    lock (lockObj)
                    {
                        RotatorController.SetBacklashCompensationMode(requestedBacklashCompEnabled);
                    }
                    break;

                case "ForceHubDisconnect":
                    // Removes only this object's client ID. If that leaves the manager with no
                    // clients the hub closes, and Connected then reads false.
                    sharedresources.DisconnectClient(clientId);

                    break;
                #endregion

                #region Sky PA offset commands

                case "SetSkyPAOffset": //Sets current position to 0 degrees
                    // Chooses an offset that makes the current instrument position read as 0
                    // degrees; calculateNewOffset does the arithmetic.
                    RedefineSkyPAOffset(0.0);
                    break;

                 case "ResetSkyPAOffset": //Sets sky PA offset to 0
                    // After this, the reported position equals the instrument position again.
                    SkyPAOffset = 0.0f;
                    break;
              case "GetSkyPAOffset": //Gets sky PA offset
                    // Unlike GetBacklashCompSteps, this formats with the current culture, so the
                    // decimal separator follows the machine's locale.
                    result = Convert.ToString(SkyPAOffset);
                    break;
             #endregion

                case "GetCOMPortName":
                    // Returns the stored HubComPortName setting, read from settings rather than
                    // from the hub.
                    result = sharedresources.ComPort;
                    break;

                #region Hub Specific Commands

                case "Reboot":
                {
                    lock (lockObj)
                    {
                        RotatorController.Reboot();
                    }
                }
                break;
                #endregion

                #region Rotator Specific Commands

                case "GetIsHomed":
                    lock (lockObj)
                    {
                        result = Convert.ToString(RotatorController.Homed);
                    }

                    break;

                case "GetIsHoming":
                    lock (lockObj)
                    {
                        result = Convert.ToString(RotatorController.Homing);
                    }
                    break;

                case "GetFirmwareVersion":
                    result = sharedresources.FirmwareVersion;                                                            
                    break;

                case "GetLEDBrightness":
                    result = sharedresources.LEDBrightness.ToString();                    
                    break;

                case "SetLEDBrightness":                                           
                    // Goes through sharedresources to the hub without lockObj. Convert.ToInt32
                    // returns 0 for a null parameter and throws on non-numeric text.
                    sharedresources.LEDBrightness = Convert.ToInt32(actionParameters);                    
                    break;                

                case "GetHomeOnStart":
                    lock (lockObj)
                    {
                        result = Convert.ToString(RotatorController.CurrentConfiguration.HomeAtStartup);
                    }                    
                    break;

                case "SetHomeOnStart": 
                    lock (lockObj) {
                       // Convert.ToBoolean treats a null parameter as false and throws on text
                       // that is neither true nor false.
                       RotatorController.SetHomeAtStartup(Convert.ToBoolean(actionParameters));
                    }                    
                    break;                

                case "SetHubConnectionString":                    
                    // Switches the live hub channel and then saves the string to the settings
                    // file.
                    sharedresources.SetHubConnection(actionParameters);
                    break;
                
                case "GetTCPIPPortNumber":
                    // Returns the stored PortNumber setting as text; the live channel is not
                    // consulted.
                    result = sharedresources.SettingsStorage.Settings.PortNumber;
                    break;

                case "GetJSONArrayOfCOMPorts":
                    var serialiser = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // Lists the port names the operating system reports at call time and
                    // serialises them as a JSON array of strings, for example ["COM1","COM3"].
                    result = serialiser.Serialize( System.IO.Ports.SerialPort.GetPortNames() );
                    break;

                case "SetHubComPortName":
                    // This and the following settings setters save the whole settings file at once
                    // but leave the live hub channel as it is; only SetHubConnectionString
                    // rebuilds the channel.
                    sharedresources.SettingsStorage.Settings.HubComPortName = actionParameters;
                    sharedresources.SettingsStorage.Save();
                    break;

                case "GetUseSerialEndpoint":
                    result = sharedresources.SettingsStorage.Settings.UseSerialEndpoint.ToString();
                    break;
                    
                case "SetUseSerialEndpoint":
                    sharedresources.SettingsStorage.Settings.UseSerialEndpoint = Convert.ToBoolean(actionParameters);
                    sharedresources.SettingsStorage.Save();
                    break;
                    
                case "SetHubNetworkEndpoint":
                    sharedresources.SettingsStorage.Settings.HubNetworkEndpoint = actionParameters;
                    sharedresources.SettingsStorage.Save();
                    break;
                    
                case "GetHubNetworkEndpoint":
                    result = sharedresources.SettingsStorage.Settings.HubNetworkEndpoint;
                    break;                 

                #endregion

                // Reached only when a name is in pyxisSupportedActions but has no case above, so a
                // name added to PopulateSupportedActions without a matching case lands here.
                default:
                    {
                        throw new ApplicationException("A supported action was requested but the driver does not implement " + 
                            "it. Requested Action = " + actionName + " Please contact technical support.");
                    }
            }

            return result;
        }

        #endregion

        #region IRotator

        public void Halt()
        {
            AssertConnected();

            lock (lockObj)
            {
                RotatorController.Halt();
            }
        }

        //Moves relative to current position
        public void Move(float deltaDegrees)
        {
            AssertConnected();
            
            // The move is computed in instrument angle, because adding a delta gives the same
            // result in both frames. For example, instrument at 350 with delta 20 gives 370, which
            // normalises to 10 and is sent as 10000.
            float destination = NormalizeAngle(UnOffsetPosition + deltaDegrees);
            lock (lockObj)
            {
                // Convert.ToInt32 rounds to the nearest integer, with ties going to even, rather
                // than truncating.
                RotatorController.MoveToRotator(Convert.ToInt32(destination * 1000.0f));
            }
        }

        public void MoveAbsolute(float position)
        {
            AssertConnected();

            // The requested sky angle is normalised, then the offset is removed. With SkyPAOffset
            // 45, a request for 30 becomes -15, wraps to 345, and 345000 is sent.
            float destination = NormalizeAngle(position);
            lock (lockObj)
            {
                RotatorController.MoveToRotator(Convert.ToInt32(UndoAdjustedPACalc(destination) * 1000.0));
            }
        }
        
        public bool Connected
        {
            get
            {
                return sharedresources.IsClientConnected(clientId);
            }
            set
            {
                // Only a change of state does any work, so setting true twice registers once.
                // ConnectClient can throw if the hub fails to open, and Connected then stays
                // false.
                if (Connected != value)
                {
                    if (value)
                        sharedresources.ConnectClient(clientId); // could still fail
                    else
                        sharedresources.DisconnectClient(clientId);
                }
            }
        }

        public string Description
        {
            //This is the description general for this driver
            get { return description; }
        }

        public string DriverInfo
        {
            //This should return verbose information about the driver itself
            get { return driverInfo; }
        }

        public string DriverVersion
        {
            //This is the version of this particular driver code
            get { return driverversion; }
        }

        private static string driverversion
        {
            get
            {
                System.Version cur = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", cur.Major, cur.Minor);            
            }
        }
      
        
        public short InterfaceVersion
        {
            get { return 2; }
        }

        public string Name
        {
            get { return "Pyxis Rotator"; }
        }

        public ArrayList SupportedActions
        {
            get { return pyxisSupportedActions; }
        }

        public bool CanReverse
        {
            get { return true; }
        }

        public bool IsHomed
        {
            get 
            { 
                AssertConnected();
                lock (lockObj)
                {
                    return RotatorController.Homed;
                }
            }
        }

        public bool IsHoming
        {            
            get
            { 
                AssertConnected();
                lock (lockObj)
                {
                    return RotatorController.Homing;
                }
            }
        }

        public bool IsMoving
        {
            get 
            { 
                AssertConnected();
                lock (lockObj)
                {
                    // Homing counts as moving, so clients polling IsMoving also wait out a homing
                    // run.
                    return (RotatorController.Moving || RotatorController.Homing);                    
                }
            }
        }

        public float ParkPosition
        {
            get 
            { 
                lock (lockObj)
                {
                    return RotatorController.ParkPosition;
                }
            }
            set 
            {
                // Bounds are inclusive, so 0 and 360 both pass. They are checked before the
                // connection check, so an out-of-range value throws even when disconnected.
                if (value < 0.0f || value > 360.0f)
                {
                    throw new Exception("Value out of bounds");
                }

                AssertConnected();
                lock (lockObj)
                {
                    RotatorController.SetParkPosition(value);
                }               
            }
        }

        public void Park()
        {            
            AssertConnected();
            lock (lockObj)
            {
                RotatorController.Park();
            }            
        }

        public void Home()
        {
            AssertConnected();
            lock (lockObj)
            {
                RotatorController.Home();
            }
        }

        // Returns the position, including the Sky PA offset if there is one
        // Sky PA offset is accounted for in other functions which is why it's only in the calculated position, and not in the private UnOffsetPosition property
        public float Position
        {
            get 
            {
                AssertConnected();                
                // Returns sky angle: the instrument position plus SkyPAOffset, wrapped into the
                // range 0 to 360.
                return (float) (CurrentAdjustedPA);
            }
        }

        private float UnOffsetPosition
        {
            get
            {
                lock (lockObj)
                {
                    // The device reports thousandths of a degree, so 123456 reads as 123.456. This
                    // takes lockObj itself, which is allowed from inside a lock on the same thread
                    // because C# locks are re-entrant.
                    return (float) (RotatorController.CurrentStatus.PositionInInstPA / 1000.0);
                }
            }
        }

        public bool Reverse
        {
            get 
            {
                AssertConnected();
                lock (lockObj)
                {
                    return RotatorController.DirectionReversed;
                }
            }
            set 
            {
                AssertConnected();
                lock (lockObj)
                {
                    RotatorController.SetDirectionReversed(value);
                }
            }
        }

        public float StepSize
        {
            get 
            {
                AssertConnected();
                lock (lockObj)
                {
                    // Degrees per step from the device's full-turn step count, so 3600 steps gives
                    // 0.1. The division is in floating point, so a zero count gives infinity
                    // rather than an exception.
                    return (float)(360.0 / RotatorController.MaxPositionInSteps);
                }
            }
        }

        public float TargetPosition
        {
            get 
            {                
                lock (lockObj)
                {
                    // Reported in sky angle, as Position is: the instrument target plus SkyPAOffset.
                    return (float) AdjustedPACalc(RotatorController.CurrentStatus.TargetPositionInInstPA / 1000.0);
                }
            }
        }

        #endregion

        //NormalizeAngle function will make sure if overflows/underflows, it will restart on the other direction
        private static float NormalizeAngle(float pos)
        {
            // For example, 370 becomes 10 and -20 becomes 340.
            if (pos >= 360.0)
            {
                return (pos % 360.0f);
            }
            
            if (pos < 0.0)
            {
                return (360.0f + pos);
            }
           
            return pos;
        }

        // Should ensure pos is normalized
        private double CurrentAdjustedPA
        {
            get
            {
                return AdjustedPACalc(UnOffsetPosition);
            }
        }
        
        private double AdjustedPACalc(double pos)
        {
            // Adds the offset and wraps once. 350 with offset 20 gives 370, then 10; 5 with offset
            // -20 gives -15, then 345.
            double temp = pos + SkyPAOffset;
		    if (temp < 0.0)
		    {
		    	temp = 360 + temp;
            }
            else if (temp >= 360.0)
		    {
		    	temp = temp - 360.0;
		    }
            return temp;
		}
        
        private double UndoAdjustedPACalc(double pos)
        {
            // Inverse of AdjustedPACalc for the same offset. For example, 10 with offset 20 gives
            // -10, then 350, which AdjustedPACalc maps back to 10.
            double temp = pos - SkyPAOffset;
            if (temp < 0.0)
            {
                temp = 360 + temp;
            }
            else if (temp >= 360.0)
            {
                temp = temp - 360.0;
            }
            return temp;
        }

        private void RedefineSkyPAOffset(double desiredCurrentPosition)
        {
            // The offset is computed from the current unadjusted position, so that AdjustedPACalc
            // of that position equals the desired angle.
            SkyPAOffset = (float)calculateNewOffset(UnOffsetPosition, desiredCurrentPosition);
	    }
        
        private double calculateNewOffset(double currentPos, double desiredPos)
        {
            // Picks the offset of smallest magnitude, at most 180. Current 300 and desired 0 give
            // -300, whose magnitude is over 180, so it becomes +60; AdjustedPACalc then gives 360,
            // wrapped to 0.
            desiredPos %= 360.0;
            double offset = desiredPos - currentPos;
            double abs = Math.Abs(offset);
            if (abs > 180.0) {
                abs = 360.0 - abs;
                offset = offset < 0.0 ? abs : -abs;
            }
            return offset;
	    }
    }
}
