/*
 * Identifies a device by a non-empty class name and an index of 1 or more, checked on
 * construction, and compares by value on both fields so equal identifiers hash alike and can key
 * dictionaries or sets.
 */
using System;

namespace Jalrobex.PyxisG3
{
    public struct DeviceIdentifier : IEquatable<DeviceIdentifier>
    {
        /// <summary>
        /// The index is checked first, so an argument failing both checks reports the index error;
        /// chaining this() lets the private setters run in the struct constructor.
        /// </summary>
        public DeviceIdentifier(string deviceClass, int deviceIndex) : this()
        {
            if (deviceIndex < 1)
            {
                throw new ArgumentOutOfRangeException("deviceIndex", deviceIndex,
                    "Device Index must be a positive non-zero integer");
            }

            if (String.IsNullOrEmpty(deviceClass))
            {
                throw new ArgumentException("Device Class must be specified", "deviceClass");
            }

            Class = deviceClass;
            Index = deviceIndex;
        }

        public string Class { get; private set; }
        public int Index { get; private set; }

        public override string ToString()
        {
            return String.Format("Class: {0}, Index: {1}", Class, Index);
        }

        public bool Equals(DeviceIdentifier other)
        {
            // Class names compare ordinally and case-sensitively, so "Camera" and "camera" differ.
            return String.Equals(Class, other.Class) && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            return obj is DeviceIdentifier && Equals((DeviceIdentifier) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Scaling the class hash by 397 before XOR with the index spreads identifiers of
                // one class by index.
                return (Class.GetHashCode()*397) ^ Index;
            }
        }

        public static bool operator ==(DeviceIdentifier left, DeviceIdentifier right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DeviceIdentifier left, DeviceIdentifier right)
        {
            return !left.Equals(right);
        }
    }
}
