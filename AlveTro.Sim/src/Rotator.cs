/*
 * Exposes a simulated rotator through the driver interfaces by forwarding state and commands to a
 * RotatorSIM created in the constructor, which moves on its own background thread. Movement
 * commands first check Connected, which is itself read from and written to the simulator, then
 * validate the target and hand it to MoveAbsolute. Action dispatches a few command names before it
 * consults the supported-actions list. Dispose stops the simulator's loop by clearing its running
 * flag.
 */
using ASCOM.Standard.Interfaces;
using System;
using System.Collections.Generic;
using Jalrobex.Interfaces;

namespace AlveTro.Sim
{
    public class Rotator : RotatorBase, IPyxis, IRotatorV3
    {
        /// <summary>
        /// Filled by PopulateSupportedActions in the constructor and returned as-is by
        /// SupportedActions.
        /// </summary>
        private readonly List<string> rotatorSupportedActions = new List<string>();
        private readonly string description = "Jalrobex Rotator Simulator for the new EvvoMex library";
        private readonly string driverInfo = "Pyxis simulator driver";
        private readonly string driverVersion = "3.0.0";
        private readonly string driverName = "AlveTro.Sim";
        private readonly string friendlyName = "Jalrobex Pyxis Simulator";
        private readonly Guid driverGuid = new Guid("000A0338-6507-46BD-BC9A-00BA9544A64C");

        public int DriverInstanceID { get; private set; } = -1;

        /// <summary>
        /// Created per instance in the constructor; every state read, including Connected, goes
        /// through it.
        /// </summary>
        readonly RotatorSIM simulatedPyxis;

        public Guid InstanceUUID => default;
        public PyxisModels Model => PyxisModels.V3;
        public string ConnectionString => "Not really a Rotator";
        public int MaxInstances => 0;
        public int MaxClients => 0;
        public Guid DriverGUID => driverGuid;
        public string DriverName => driverName;
        public string FriendlyName => friendlyName;
        public int ConnectedCount { get; set; }

        /// <summary>
        /// InstanceID is stored here and also passed to the simulator, whose constructor starts its
        /// motion thread at once.
        /// </summary>
        public Rotator(int InstanceID)
        {
            PopulateSupportedActions();
            DriverInstanceID = InstanceID;

            simulatedPyxis = new RotatorSIM(InstanceID);
        }

        public float SkyPAOffset { get; set; }

        private void PopulateSupportedActions()
        {
            rotatorSupportedActions.Add("GetDeviceNickname");
        }

        /// <summary>
        /// Called by Halt, Move, MoveMechanical, Home and the MechanicalPosition getter; Park does
        /// not call it.
        /// </summary>
        private void AssertConnected()
        {
            if (!this.Connected)
            {
                throw new Exception("Operation cannot be completed. Device is not connected.");
            }
        }

        public void SetupDialog()
        {
            return; //we don't do anything here because the simulator driver doesn't have a setup gui
        }

        /// <summary>
        /// IsHomed, IsHoming, Home and Park are handled by the switch before the SupportedActions
        /// check, so they work even though the list holds only GetDeviceNickname; the Boolean
        /// results come back as "True" or "False". Any other name must be in the list, and a listed
        /// name with no branch below reaches the second exception.
        /// </summary>
        public string Action(string actionName, string actionParameters)
        {
            switch (actionName)
            {
                case "IsHomed": return IsHomed.ToString();
                case "IsHoming": return IsHoming.ToString();
                case "Home": Home();
                    return string.Empty;
                case "Park": Park();
                    return string.Empty;
            }

            if (!SupportedActions.Contains(actionName))
            {
                throw new System.ApplicationException("The requested action (" + actionName + ") is not supported by this driver.");
            }

            string retVal = string.Empty;

            if (actionName == "GetDeviceNickname")
            {
                retVal = "Rotator Simulator";
            }

            //Default - we don't recognize the requested action
            else
            {
                throw new System.ApplicationException("A supported action was requested but the driver does not implement it. Requested Action = " + actionName + " Please contact technical support.");
            }
            return retVal;
        }

        public void CommandBlind(string command, bool raw)
        {
            throw new NotImplementedException();
        }

        public bool CommandBool(string command, bool raw)
        {
            throw new NotImplementedException();
        }

        public string CommandString(string command, bool raw)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            // Clearing running makes the monitor loop exit after its current sleep.
            simulatedPyxis.running = false;
        }

        public void Halt()
        {
            AssertConnected();
            simulatedPyxis.Halt();
        }

        /// <summary>
        /// Accepts 0 through 360, with both ends allowed.
        /// </summary>
        private void CheckIfInRange(float position)
        {
            if(position < 0f || position > 360f)
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Relative move measured from the simulator's current position, not from its target.
        /// </summary>
        public void Move(float deltaDegrees)
        {
            AssertConnected();

            //Simulator part
            var temp = simulatedPyxis.Position + deltaDegrees;
            // Adding 360 before the modulo maps sums from -360 up to 0 into range: 10 + (-30) =
            // -20 gives 340, and 350 + 20 = 370 gives 730 % 360 = 10. C# % keeps the dividend's
            // sign, so a sum below -360 stays negative and CheckIfInRange throws.
            temp = (temp + 360f) % 360f;
            CheckIfInRange(temp);

            simulatedPyxis.MoveAbsolute(temp);
        }

        /// <summary>
        /// The position goes to the simulator unchanged, with no Offset applied.
        /// </summary>
        public override void MoveMechanical(float position)
        {
            AssertConnected();
            CheckIfInRange(position);

            simulatedPyxis.MoveAbsolute(position);
        }

        /// <summary>
        /// Connection state lives in the simulator, and its monitor thread does nothing while it is
        /// false.
        /// </summary>
        public bool Connected { get => simulatedPyxis.Connected; set => simulatedPyxis.Connected = value; }
        public string Description => description;
        public string DriverInfo => driverInfo;

        public string DriverVersion { get => driverversion; }

        private static string driverversion
        {
            get
            {
                return "0.0.1";
            }
        }
        public short InterfaceVersion => 3;
        public string Name => friendlyName;

        public IList<string> SupportedActions => rotatorSupportedActions;

        public bool CanReverse => simulatedPyxis.CanReverse;

        public bool IsHomed => simulatedPyxis.IsHomed;

        public bool IsHoming => simulatedPyxis.IsHoming;

        public bool IsMoving => simulatedPyxis.IsMoving;

        public float ParkPosition { get => simulatedPyxis.ParkPosition; set => simulatedPyxis.ParkPosition = value; }

        /// <summary>
        /// Forwards with no connection check; the simulator throws if the rotator is moving or not
        /// homed.
        /// </summary>
        public void Park()
        {
            simulatedPyxis.Park();
        }

        public void Home()
        {
            AssertConnected();

            simulatedPyxis.Home();
        }

        /// <summary>
        /// Only the Simulator mode is accepted; any other mode throws InvalidModeException, and the
        /// connection string is ignored.
        /// </summary>
        public void SetConnection(ConnectionTypes connectionMode, string connectionString) // Not pure ASCOM
        {
            if (connectionMode != this.ConnectionMode) { throw new InvalidModeException(); }
        }

        public override float Offset { get; set; }

        /// <summary>
        /// Reports 0 for as long as a homing run is in progress, even while the simulated position
        /// is still changing; otherwise it returns the current position, which moves in 0.1-degree
        /// steps.
        /// </summary>
        public override float MechanicalPosition
        {
            get
            {
                AssertConnected();

                if (IsHoming) { return 0; }
                
                    return simulatedPyxis.Position;
                
            }
        }

        public bool Reverse { get => simulatedPyxis.Reverse;
            set => simulatedPyxis.Reverse = value;
        }
        public float StepSize { get => simulatedPyxis.StepSize; }
        /// <summary>
        /// Adds Offset to the simulator's target and passes the sum through Wrap.
        /// </summary>
        public float TargetPosition { get => Wrap(simulatedPyxis.TargetPosition + Offset); }

        public ConnectionTypes ConnectionMode { get => ConnectionTypes.Simulator; }

        /// <summary>
        /// Explicit implementation, so IRotatorV3 callers get the base class's Position.
        /// </summary>
        float IRotatorV3.Position => base.Position;
    }
}
