using System;
using EvvoMex.Device;

namespace EvvoMex.Rotator
{
    /// <summary>
    /// A class comprised of an instance ID/UUID pair for creating multiple pieces of a discovery device
    /// </summary>
    public class RotatorInstance
    {
        /// <summary>
        /// The driver UUID value
        /// </summary>
        public Guid DriverGUID { get; set; }
        /// <summary>
        /// The instance ID. This value should be incremented whenever an additional driver instance is needed or decremeneted whenever a driver instance should be removed
        /// </summary>
        public int InstanceID { get; set; }
        /// <summary>
        /// Constructs a new rotator instance with the given UUID and starting instance count
        /// </summary>
        /// <param name="driverGUID">The driver UUID to use for this instance</param>
        /// <param name="instanceID">The instance ID to start at</param>
        public RotatorInstance(Guid driverGUID, int instanceID)
        {
            // Both properties stay publicly settable. Changing either one after the instance is
            // stored in a hashed collection changes its hash, and the collection can no longer
            // find it.
            this.DriverGUID = driverGUID;
            this.InstanceID = instanceID;
        }
        /// <summary>
        /// Constructs a new rotator instance with the default driver UUID and an instance count of zero
        /// </summary>
        public RotatorInstance()
        {
            // Every parameterless instance shares this fixed driver GUID, so default-constructed
            // instances differ only by InstanceID.
            this.DriverGUID = new Guid("28B60688-24CE-4384-A0A4-003D1F9A7A47");
            this.InstanceID = 0;
        }
        /// <summary>
        /// Object equality override for checking if two instances are the same
        /// </summary>
        /// <param name="obj">The RotatorInstance to check for equality</param>
        /// <returns>A boolean whether the two instances are equal</returns>
        public override bool Equals(object obj)
        {
            // The "as" cast yields null for null input and for any other type, so both cases
            // return false instead of throwing.
            RotatorInstance s = obj as RotatorInstance;
            if (s == null) return false;

            // Two instances are equal only when both the driver GUID and the instance ID match.
            // GetHashCode uses these same two values, so instances can serve as dictionary or set
            // keys.
            return this.DriverGUID == s.DriverGUID && this.InstanceID == s.InstanceID;
        }
        /// <summary>
        /// Object hasing code generation. Returns an object hash value as an integer for the current object
        /// </summary>
        /// <returns>A hash code as an Int32 data type value</returns>
        public override int GetHashCode()
        {
            // Builds the hash from the GUID's text followed by the instance ID's digits, so
            // instances equal under Equals always produce the same hash. The joined text can
            // coincide for different pairs only if the GUID text ends in digits, and that only
            // costs a hash collision, not a wrong equality.
            return (this.DriverGUID.ToString() + this.InstanceID.ToString()).GetHashCode();
        }
    }

    /// <summary>
    /// Exposes the rotator device on top of the common IDevice interface
    /// </summary>
    public interface IRotator : IDevice, IDisposable
    {
        /// <summary>
        /// Flag if this rotator can revers the rotation direction
        /// </summary>
        bool CanReverse { get; }

        /// <summary>
        /// Flag if rotator is moving
        /// </summary>
        bool IsMoving { get; }

        /// <summary>
        /// Indicates if this rotator is at its home position
        /// </summary>
        bool IsHomed { get; }

        /// <summary>
        /// Indicates if this rotator is finding home position
        /// </summary>
        bool IsHoming { get; }

        /// <summary>
        /// Current rotator position (rotation)
        /// </summary>
        float Position { get; }

        /// <summary>
        /// If the rotation direction can be reversed, this is its current value
        /// </summary>
        bool Reverse { get; set; }

        /// <summary>
        /// Current rotator minimum move step size
        /// </summary>
        float StepSize { get; }

        /// <summary>
        /// Current rotator target position to rotate to
        /// </summary>
        float TargetPosition { get; }

        /// <summary>
        /// The current sky position angle offset
        /// </summary>
        float SkyPAOffset { get; set; }

        /// <summary>
        /// Current rotator park(ing) position
        /// </summary>
        float ParkPosition { get; set; }

        /// <summary>
        /// Move rotator by an angle relative to current angle.
        /// </summary>
        /// <param name="Position">Angle to move relative to the current angle.</param>
        void Move(float Position);

        /// <summary>
        /// Move rotator to an angle relative to mechanical zero position
        /// </summary>
        /// <param name="Position">Angle to rotate to.</param>
        void MoveAbsolute(float Position);

        /// <summary>
        /// Halts the rotation of the rotator
        /// </summary>
        void Halt();

        /// <summary>
        /// Executes the homing procedure on this rotator
        /// </summary>
        void Home();

        /// <summary>
        /// Parks the rotator
        /// </summary>
        void Park();

    }
}
