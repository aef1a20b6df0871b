/*
 * Adapts one USB rotator from a device library to the IRotator and IDevice interfaces. It picks
 * the physical unit by the saved serial number or, when only one unit is attached, uses that unit.
 * Setting Connected true finds and holds the device. Most motion and status members then go
 * through Connected or VerifyConnected, which also require no error state and a homed device. Park
 * position and the chosen serial number live in the InstancedSettings store and are saved on each
 * change, while other tuning values are read and written directly on the device through named
 * actions.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.Reflection;
using System.Web.Script.Serialization;
using EvvoMex.Device;
using EvvoMex.Rotator;
using EvvoMex.Utilities;
using Jalrobex;
using Jalrobex.PyxisLE;

namespace EvvoMex.AlveTroLE
{
	[DriverInfo("AlveTro LE Driver")]
	[DriverVersion("3.0.0")]
	[Description("This is the driver for the AlveTro LE rotator with a USB connection.")]
	[DriverName("EvvoMex.AlveTroLE.Rotator")]
	[FriendlyName("AlveTro LE")]
	[DriverGuid("0FFADE69-DFDF-4B74-B8F1-98E33A73AE9D")]
	public class Rotator : IRotator, IDevice, IDisposable
	{
		#region Local Vars
		
		/// <summary>
		/// Action names that Action accepts; SupportedActions returns this same list object, so a
		/// caller changing that list changes what Action accepts.
		/// </summary>
		readonly ArrayList pyxisSupportedActions;
		readonly Jalrobex.PyxisLE.Rotators RotatorManager;
		/// <summary>
		/// Null until Connected is set true; cleared by Dispose, by setting Connected false, or by
		/// a failed connect, so members that use it without a check need a connection first.
		/// </summary>
		private Jalrobex.PyxisLE.Rotator myRotator;

		readonly InstancedSettings SettingsStorage;

		readonly int InstanceID;

		public float SkyPAOffset { 
			get; 
			set; 
		}

		#endregion local variables

		#region Constructor

		public Rotator(int instanceID)
		{
			InstanceID = instanceID;
			// Settings load here, so the saved serial number is known before FindMyRotator runs.
			SettingsStorage = new InstancedSettings(instanceID, AttributeAccess.GetDriverGuid(typeof (Rotator)));
			
			RotatorManager = new Jalrobex.PyxisLE.Rotators();
			myRotator = null;
			description = AttributeAccess.GetDescription(typeof (Rotator));
			driverInfo = AttributeAccess.GetDriverInfo(typeof (Rotator));
			driverVersion = AttributeAccess.GetDriverVersion(typeof (Rotator));
			driverName = AttributeAccess.GetDriverName(typeof (Rotator));
			friendlyName = AttributeAccess.GetFriendlyName(typeof(Rotator));
			driverGuid = AttributeAccess.GetDriverGuid(typeof (Rotator));

			pyxisSupportedActions = new ArrayList
							  {
								  "GetDeviceNickname",	
								  "GetErrorState",
								  "GetCurrentSerialNumber",
								  "SetCurrentSerialNumber",
								  "GetErrorMessage",
								  "Park",
								  "GetZeroOffset",
								  "SetZeroOffset",
								  "GetStepsPerRev",
								  "GetBacklashEnabled",
								  "SetBacklashEnabled",
								  "GetBacklashSteps",
								  "SetBacklashSteps",
								  "GetSerialNumber",
								  "GetFirmwareVersion",
								  "GetParkPosition",
								  "SetParkPosition",
								  "RestoreDefaults",
								  "GetJSONArrayOfRotators"
							  };
		}

		#endregion Constructor

		#region Dispose

		public void Dispose()
		{
			myRotator = null;
		}

		#endregion Dispose Driver

		#region Asynchronous Communication Interface

		public string Action(string actionName, string actionParameters)
		{
			try
			{
				// Names outside the list throw before the switch; a listed name with no case
				// reaches the default branch instead.
				if (!pyxisSupportedActions.Contains(actionName))
				{
					throw new ApplicationException("The requested action (" + 
						actionName + ") is not supported by this driver.");
				}
				// Setter actions return this empty string.
				string returnMessage = string.Empty;
				switch (actionName)
				{
					case "GetDeviceNickname":
						returnMessage = "Pyxis LE";
						break;
					case "GetErrorState":
						// Device-backed actions need Connected set true first, since they use
						// myRotator directly.
						returnMessage = myRotator.ErrorState.ToString();
						break;
					case "GetCurrentSerialNumber":
						returnMessage = SettingsStorage.Settings.SerialNumber;
						break;
					case "SetCurrentSerialNumber":
						SettingsStorage.Settings.SerialNumber = actionParameters;
						SettingsStorage.Save();
						break;
					case "GetErrorMessage":
						returnMessage = myRotator.GetErrorMessage(Convert.ToInt16(actionParameters));
						break;
					case "Park":
						// Writes the stored park position to CurrentDevicePA, like Park, while the
						// move methods use CurrentSkyPA.
						myRotator.CurrentDevicePA = SettingsStorage.Settings.ParkPosition;
						break;
					case "GetZeroOffset":
						returnMessage = myRotator.ZeroOffset.ToString();
						break;
					case "SetZeroOffset":
						myRotator.ZeroOffset = Convert.ToInt16(actionParameters);
						break;
					case "GetStepsPerRev":
						returnMessage = myRotator.StepsPerRev.ToString();
						break;
					case "GetBacklashEnabled":
						returnMessage = myRotator.BacklashEnabled.ToString();
						break;
					case "SetBacklashEnabled":
						myRotator.BacklashEnabled = Convert.ToBoolean(actionParameters);
						break;
					case "GetBacklashSteps":
						returnMessage = myRotator.BacklashSteps.ToString();
						break;
					case "SetBacklashSteps":
						myRotator.BacklashSteps = Convert.ToInt16(actionParameters);
						break;
					case "GetSerialNumber":
						returnMessage = myRotator.SerialNumber;
						break;
					case "GetFirmwareVersion":
						returnMessage = myRotator.FirmwareVersion;
						break;
					case "GetParkPosition":
						returnMessage = SettingsStorage.Settings.ParkPosition.ToString();
						break;
					case "SetParkPosition":
						// Parsed in the current culture and, unlike the ParkPosition setter, not
						// wrapped into 0 to 360.
						SettingsStorage.Settings.ParkPosition = (float)Convert.ToDouble(actionParameters);
						SettingsStorage.Save();
						break;
					case "RestoreDefaults":
						myRotator.RestoreDefaults();
						break;
					case "GetJSONArrayOfRotators":
						// Lists the serial number of every rotator the manager sees, whether or
						// not this instance is connected, as a JSON string array such as
						// ["A1","B2"].
						string[] serialNumbers = new String[RotatorManager.RotatorList.Count];
						int i = 0;
						foreach (Jalrobex.PyxisLE.Rotator r in RotatorManager.RotatorList)
						{
							serialNumbers[i++] = r.SerialNumber;
						}
						JavaScriptSerializer serializer = new JavaScriptSerializer();
						returnMessage = serializer.Serialize(serialNumbers);
						break;
					default:
						throw new ApplicationException("A supported action was requested but the driver cannot implement it. Requested Action = "
							+ actionName + " Please contact technical support.");
				}
				return returnMessage;
			}
			catch
			{
				throw;
			}
		}

		public void CommandBlind(string command, bool raw)
		{
			throw new NotSupportedException("CommandBlind is not supported by this driver.");
		}

		public bool CommandBool(string command, bool raw)
		{
			throw new NotSupportedException("CommandBool is not supported by this driver.");
		}

		public string CommandString(string command, bool raw)
		{
			throw new NotSupportedException("CommandString is not supported by this driver.");
		}

		#endregion Asynchronous Communication Interface

		#region Rotator Specific Methods

		public bool CanReverse
		{
			get { return true; }
		}

		/// <summary>
		/// True only while a device is held and still reports itself attached; an unplugged unit
		/// reads false without clearing myRotator.
		/// </summary>
		public bool Connected
		{
			get
			{
				if (myRotator is null) return false;
				if (!myRotator.IsAttached)
					return false;
				return true;
			}

			set
			{
				// Connecting while already holding an attached device does nothing; holding a
				// detached one clears it and throws, so the next set true searches again.
				if (value)
				{
					if (myRotator is null)
					{
						try
						{
							myRotator = FindMyRotator();
						}
						catch
						{
							// Keeps the instance disconnected when the search throws, so a later
							// attempt starts fresh.
							myRotator = null;
							throw;
						}
					}
					else
					{
						if (!myRotator.IsAttached)
						{
							myRotator = null;
							throw new Exception("Rotator Device is not connected to the PC");
						}
					}
				}
				else
				{
					myRotator = null;
				}
			}
		}

		public void Halt()
		{
			// Halt silently does nothing when disconnected or idle.
			if (Connected)
			{
				if (myRotator.IsMoving)
				{
					myRotator.Halt_Move();
				}
			}
		}

		public void Home()
		{
			try
			{
				if (!Connected)
				{
					throw new Exception("The rotator device is no longer connected");
				}
				myRotator.Home();
			}
			catch
			{
				throw;
			}
		}

		public bool IsHomed
		{
			get
			{
				try
				{
					if (!Connected)
					{
						throw new Exception("The rotator device is no longer connected");
					}
					return myRotator.IsHomed;
				}
				catch
				{
					throw;
				}
			}
		}

		public bool IsHoming
		{
			get
			{
				try
				{
					if (!Connected)
					{
						throw new Exception("The rotator device is no longer connected");
					}
					return myRotator.IsHoming;
				}
				catch
				{
					throw;
				}
			}
		}

		public bool IsMoving
		{
			get
			{
				if (!Connected)
				{
					throw new Exception("The rotator device is no longer connected");
				}
				// Homing counts as moving, so callers polling IsMoving wait through a home as
				// well.
				return myRotator.IsMoving || myRotator.IsHoming;
			}
		}

		public float ParkPosition
		{
			get
			{
				return SettingsStorage.Settings.ParkPosition;
			}
			set
			{
				// C# remainder keeps the sign: 450 becomes 90, 720 becomes 0, and -90 stays -90.
				SettingsStorage.Settings.ParkPosition = value%360;
				SettingsStorage.Save();
			}
		}

		public void Park()
		{
			// Uses myRotator with no connection check, so Connected must be true first.
			myRotator.CurrentDevicePA = SettingsStorage.Settings.ParkPosition;
		}

		public void Move(float Position)
		{
			try
			{
				EventLogger.LogMessage("Relative move to " + Position + " requested.", TraceLevel.Info);
				// Also rejects a device in an error state or not yet homed, before any range
				// check.
				VerifyConnected();
				// Position is an offset and may be from -360 to 360 inclusive.
				if (Position > 360)
				{
					throw new Exception("Cannot move to position greater than 360°");
				}
				if (Position < -360)
				{
					throw new Exception("Cannot move to position less than 0°");
				}

				// Adds the offset to the current sky angle and wraps once: 350 + 20 = 370 becomes
				// 10, and 10 - 30 = -20 becomes 340; exactly 360 is left as 360.
				double destinationPA = myRotator.CurrentSkyPA + Position;
				if (destinationPA > 360)
				{
					destinationPA = destinationPA - 360;
				}
				else if (destinationPA < 0)
				{
					destinationPA = destinationPA + 360;
				}

				// Assigning the sky angle is what commands the move; a 50 ms pause follows before
				// logging and returning.
				myRotator.CurrentSkyPA = destinationPA;
				Thread.Sleep(50);
				EventLogger.LogMessage("Move Started at " + DateTime.Now.ToLongTimeString(), TraceLevel.Verbose);
			}
			catch (Exception err)
			{
				EventLogger.LogMessage(err);
				throw;
			}
		}

		public void MoveAbsolute(float Position)
		{
			try
			{
				EventLogger.LogMessage("Absolute move to " + Position, TraceLevel.Info);
				VerifyConnected();
				// Accepts 0 to 360 inclusive; unlike Move, the value is an absolute sky angle, not
				// an offset.
				if (Position > 360)
				{
					throw new Exception("Cannot move to position greater than 360°");
				}
				if (Position < 0)
				{
					throw new Exception("Cannot move to position less than 0°");
				}
				EventLogger.LogMessage("Starting Move at " + DateTime.Now.ToLongTimeString(), TraceLevel.Info);
				myRotator.CurrentSkyPA = Position;
				Thread.Sleep(50);
			}
			catch (Exception err)
			{
				EventLogger.LogMessage(err);
				throw;
			}
		}

		public float Position
		{
			get 
			{
				if (!Connected)
				{
					throw new Exception("The rotator device is no longer connected");
				}
				// After the explicit Connected check, an error state or unhomed device makes
				// VerifyConnected throw, and that exception reaches the caller.
				try
				{
					VerifyConnected();
					return (float)myRotator.CurrentSkyPA;
				}
				catch
				{
					throw;
				}
			}
		}

		public bool Reverse
		{
			get
			{
				if (!Connected)
				{
					throw new Exception("The rotator device is no longer connected");
				}
				// The device flag is stored inverted: the interface reports true when the device's
				// Reverse is false, and the setter likewise writes the opposite.
				return !myRotator.Reverse;
			}

			set
			{
				try
				{
					// No connection check here, so setting Reverse needs a held device.
					myRotator.Reverse = !value;
				}
				catch (Exception err)
				{
					EventLogger.LogMessage(err);
					throw;
				}
			}
		}

		public void SetupDialog()
		{
		}

		public float StepSize
		{
			get { return (float)0.05; }
		}

		public float TargetPosition
		{
			// Reads the device target directly and needs Connected true first.
			get { return (float)myRotator.TargetSkyPA; }
		}

		#endregion Rotator Specific Methods

		#region IDevice

		private readonly string description;
		private readonly string driverInfo;
		private readonly string driverVersion;
		private readonly string driverName;
		private readonly string friendlyName;
		private readonly Guid driverGuid;

		public int MaxInstances {
			get { return 0; }
		}

		public int MaxClients
		{
			get { return 0; }
		} 

		public Guid DriverGUID { get { return driverGuid; } }

		public string DriverName
		{
			get { return driverName;}
		} 

		public string FriendlyName { get { return friendlyName; } }

		/// <summary>
		/// Plain auto-property; this class neither reads nor changes it.
		/// </summary>
		public int ConnectedCount { get; set; }

		public int DriverInstanceID { get { return InstanceID; } }

		public string Description
		{
			get { return description; }
		}

		public string DriverInfo
		{
			get { return driverInfo; }
		}

		public string DriverVersion
		{
			get
			{
				return driverversion;
			}
		}

		private static string driverversion
		{
			get
			{
				var version = Assembly.GetExecutingAssembly().GetName();
				return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", version.Version.Major, version.Version.Minor);
			}
		}

		public short InterfaceVersion
		{
			get { return 2; }
		}

		public string Name
		{
			get { return "Pyxis LE"; }
		}

		public ArrayList SupportedActions
		{
			get { return pyxisSupportedActions; }
		}
		#endregion IDevice

		#region Local Methods

		private Jalrobex.PyxisLE.Rotator FindMyRotator()
		{
			try
			{				
				// Defaults to "0" in new settings, so an unset serial number matches only a device
				// reporting "0".
				string finderKey = SettingsStorage.Settings.SerialNumber;

				// A single attached rotator is used whatever serial number is saved; the saved
				// value is neither checked nor updated.
				if (RotatorManager.RotatorList.Count == 1)
				{
					Jalrobex.PyxisLE.Rotator rot = RotatorManager.RotatorList[0] as Jalrobex.PyxisLE.Rotator;
					EventLogger.LogMessage("Only one rotator attached. Using this rotator: " + rot.SerialNumber + ".", TraceLevel.Info);
					return rot;
				}
				// With zero or several rotators, only an exact, case-sensitive serial match is
				// used, and the first match wins.
				foreach (Jalrobex.PyxisLE.Rotator r in RotatorManager.RotatorList)
				{
					if (r.SerialNumber == finderKey)
					{
						return r;
					}
				}
				// Reached with no rotators attached or no match; the error is logged and rethrown
				// to the Connected setter.
				throw new ApplicationException("The selected rotator is not connected to the PC");
			}
			catch(Exception err)
			{
				EventLogger.LogMessage(err);
				throw;
			}
		}

		/// <summary>
		/// Checks in order: held and attached, then no device error (its message becomes the
		/// exception text), then homed; Move, MoveAbsolute and Position rely on all three.
		/// </summary>
		private void VerifyConnected()
		{
			if (!Connected)
			{
				throw new Exception("The rotator device is no longer connected");
			}
			if (myRotator.ErrorState != 0)
			{
				throw new Exception(myRotator.GetErrorMessage(myRotator.ErrorState));
			}
			if (!myRotator.IsHomed)
			{
				throw new Exception("The Connected Rotator is not homed. You must home the device before the requested operation can be performed.");
			}
		}
		#endregion Local Methods
	}
}
