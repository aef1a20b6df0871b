/*
 * Exposes one rotator instance to COM clients as IRotatorV3 by forwarding each call to the Pyxis
 * object held by that instance's connection manager. Each Rotator gets its own client id from the
 * manager when it is built. Connected and Dispose act only on that client, while motion and
 * property members go to whatever Pyxis the manager currently holds. Some members first check the
 * device's connection and throw NotConnectedException, and move targets are folded into range
 * before they are forwarded.
 */
using ASCOM.DeviceInterface;
using ASCOM.Utilities;
using EvvoMex.Utilities;
using Jalrobex.Interfaces;
using Pyxis.DeviceManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ASCOM.AlveTro.Instance
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class Rotator : ReferenceCountedObjectBase, IRotatorV3
    {
        /// <summary>
        /// Selects the connection manager, and so the Pyxis device, that this object uses. It is
        /// fixed at construction, and manager and myRotator are looked up again from it on every
        /// access.
        /// </summary>
        internal int InstanceID { get; }
        /// <summary>
        /// Identifies this object to the shared manager, which tracks connections per client so
        /// several driver objects can use one device.
        /// </summary>
        private readonly Guid clientId;
        /// <summary>
        /// Gets the connection manager for this instance
        /// </summary>
        private IConnectionManager manager => PyxisManager.GetConnectionManager(InstanceID);

        /// <summary>
        /// Private variable to hold the Pyxis intereface
        /// </summary>
        private IPyxis myRotator => manager.Pyxis;

        /// <summary>
        /// Initializes a new instance of the <see cref="Rotator"/> class.
        /// </summary>
        public Rotator()
        {
            // use the InstanceIdAttribute to set the InstanceID.
            InstanceID = this.GetType().GetCustomAttribute<InstanceIDAttribute>(false)?.InstanceID ?? 1;
            // InstanceID must already be set here, because manager looks up the connection manager
            // by it. The attribute is read with inherit false, so only the concrete type's own
            // InstanceIDAttribute counts, and 1 is used when there is none.
            clientId = manager.GetNewClientId();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Rotator"/> class.
        /// </summary>
        /// <param name="instanceID">The instance identifier.</param>
        public Rotator(int instanceID)
        {
            InstanceID = instanceID;
            // As in the parameterless constructor, the id is stored before manager is used to
            // obtain a client id.
            clientId = manager.GetNewClientId();
        }

        /// <summary>
        /// Checks the Pyxis device's own Connected flag, not this client's registration. Halt,
        /// Move, MoveAbsolute, IsMoving, Reverse and StepSize call it, and the other members
        /// forward without this check.
        /// </summary>
        private void AssertConnected()
        {
            if (!myRotator.Connected) throw new NotConnectedException("Operation cannot be completed. Device is not connected.");
        }

        /// <summary>
        /// Launches a configuration dialog box for the driver.  The call will not return until the user clicks OK or cancel
        /// manually.
        /// </summary>
        public void SetupDialog()
        {
            // The dialog is modal and is built for this InstanceID, and the using block disposes
            // it once ShowDialog returns.
            using (var setup = new InterfaceSetup(InstanceID))
                setup.ShowDialog();
        }

        public string Action(string actionName, string actionParameters)
        {
            try
            {
                // Action names are matched case-sensitively. The listed names are answered
                // straight from Pyxis members, with booleans returned as "True" or "False" by
                // bool.ToString and Home and Park returning an empty string. Any other name is
                // passed to the device's own Action.
                switch (actionName)
                {
                    case "IsHomed":
                        return myRotator.IsHomed.ToString();
                    case "IsHoming":
                        return myRotator.IsHoming.ToString();
                    case "Home":
                        myRotator.Home();
                        return string.Empty;
                    case "Park":
                        myRotator.Park();
                        return string.Empty;
                    case "GetModel":
                        return myRotator.Model.ToString();
                    default:
                        return myRotator.Action(actionName, actionParameters);
                }
            }
            catch
            {
                // This catch and the ones below rethrow the original exception unchanged, keeping
                // its stack trace.
                throw;
            }
        }

        public void CommandBlind(string command, bool raw)
        {
            try
            {
                myRotator.CommandBlind(command, raw);
            }
            catch
            {
                throw;
            }
        }

        public bool CommandBool(string command, bool raw)
        {
            try
            {
                return myRotator.CommandBool(command, raw);
            }
            catch
            {
                throw;
            }
        }

        public string CommandString(string command, bool raw)
        {
            try
            {
                return myRotator.CommandString(command, raw);
            }
            catch
            {
                throw;
            }
        }

        public void Dispose()
        {
            try
            {
                // Only this client is released; the shared Pyxis object stays with the manager for
                // the instance's other and later clients.
                manager.DisconnectClient(clientId);
            }
            catch
            {
                throw;
            }
        }

        public void Halt()
        {
            try
            {
                AssertConnected();
                myRotator.Halt();
            }
            catch
            {
                throw;
            }
        }

        public void Move(float deltaDegrees)
        {
            try
            {
                AssertConnected();
                // The C# remainder keeps the sign, so 370 becomes 10 and -370 becomes -10.
                // Relative moves therefore stay within (-360, 360) and keep their direction.
                deltaDegrees %= 360.0f;
                myRotator.Move(deltaDegrees);
            }
            catch
            {
                throw;
            }
        }

        public void MoveAbsolute(float position)
        {
            try
            {
                AssertConnected();
                // Adding 36000, which is 100 turns, before the remainder maps moderate negative
                // targets into [0, 360). For example, -30 gives 35970 % 360 = 330 and 725 gives
                // 36725 % 360 = 5. A target below -36000 would still come out negative.
                position = (position + 36000f) % 360f;
                myRotator.MoveAbsolute(position);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike Move and MoveAbsolute, Sync and MoveMechanical do not call AssertConnected, and
        /// Sync passes the position through without folding it.
        /// </summary>
        public void Sync(float Position)
        {
            myRotator.Sync(Position);
        }

        public void MoveMechanical(float Position)
        {
            // Uses the same folding as MoveAbsolute, so 370 gives 36370 % 360 = 10.
            Position = (Position + 36000f) % 360.0f;
            myRotator.MoveMechanical(Position);
        }


        #region Properties

        public bool Connected
        {
            get
            {
                // Reports whether the manager has this client registered, which can differ from
                // the device flag that AssertConnected checks.
                return manager.IsClientConnected(clientId);
            }
            set
            {
                if (value)
                {
                    // SharedResources.UpdateNames is called only after this client has been
                    // registered with the manager.
                    manager.ConnectClient(clientId);
                    SharedResources.UpdateNames(InstanceID);
                }
                else
                {
                    // Releases only this client, the same step Dispose takes.
                    manager.DisconnectClient(clientId);
                }
            }
        }
        public string Description
        {
            get
            {
                try
                {
                    return myRotator.Description;
                }
                catch
                {
                    throw;
                }
            }
        }

        public string DriverInfo
        {
            get
            {
                try
                {
                    return myRotator.DriverInfo;
                }
                catch
                {
                    throw;
                }
            }
        }

        public string DriverVersion
        {
            get
            {
                try
                {
                    return myRotator.DriverVersion;
                }
                catch
                {
                    throw;
                }
            }
        }

        public short InterfaceVersion
        {
            get
            {
                // This value is constant and matches the IRotatorV3 interface that the class
                // implements.
                return 3;
            }
        }

        public string Name
        {
            get
            {
                return myRotator.Name;
            }
        }

        public ArrayList SupportedActions
        {
            get
            {
                // A new ArrayList copy is built on every read. The as-cast yields null if the
                // device list is not an ICollection, and the ArrayList constructor throws
                // ArgumentNullException for null.
                return new ArrayList(myRotator.SupportedActions as System.Collections.ICollection);
            }
        }

        /// <summary>
        /// Forwarded without a connection check, as are Position, TargetPosition and
        /// MechanicalPosition.
        /// </summary>
        public bool CanReverse => myRotator.CanReverse;

        public bool IsMoving
        {
            get
            {
                try
                {
                    AssertConnected();
                    return myRotator.IsMoving;
                }
                catch
                {
                    throw;
                }
            }
        }

        public float Position
        {
            get
            {
                try
                {
                    return myRotator.Position;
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
                // The connection check sits outside the try block, so NotConnectedException
                // reaches the caller the same way as device errors do.
                AssertConnected();
                try
                {
                    return myRotator.Reverse;
                }
                catch
                {
                    throw;
                }
            }
            set
            {
                AssertConnected();
                try
                {
                    this.myRotator.Reverse = value;
                    // After the change, the setter polls every 100 ms until the device reports
                    // neither homing nor moving. Callers therefore return only after any motion
                    // started by the change has finished, and the wait has no time limit.
                    while (this.myRotator.IsHoming || this.myRotator.IsMoving)
                        System.Threading.Thread.Sleep(100);
                }
                catch
                {
                    throw;
                }
            }
        }

        public float StepSize
        {
            get
            {
                // Needs a connected device, unlike Position and TargetPosition, which forward
                // directly.
                AssertConnected();
                try
                {
                    return myRotator.StepSize;
                }
                catch
                {
                    throw;
                }
            }
        }

        public float TargetPosition
        {
            get
            {
                try
                {
                    return myRotator.TargetPosition;
                }
                catch
                {
                    throw;
                }
            }
        }

        public float MechanicalPosition => myRotator.MechanicalPosition;

        #endregion

    }

}
