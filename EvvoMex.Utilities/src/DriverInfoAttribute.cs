/*
 * Defines class-level attributes that each hold one value: a string, or for DriverGuidAttribute a
 * Guid parsed from a string. Each attribute has a getter for its value. AttributeAccess reads
 * these values back from a Type: each of its methods scans the type's custom attributes and
 * returns the first matching value. When no matching attribute is found, the lookup throws
 * FormatException instead of returning null. Callers that treat an attribute as optional must
 * catch that exception.
 */
using System;

namespace EvvoMex.Utilities
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptionAttribute : Attribute
    {
        private readonly string description;

        public DescriptionAttribute(string desc)
        {
            description = desc;
        }

        public string GetDescription()
        {
            return description;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DriverInfoAttribute : Attribute
    {
        private readonly string driverInfo;

        public DriverInfoAttribute(string info)
        {
            driverInfo = info;
        }

        public string GetDriverInfo()
        {
            return driverInfo;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DriverVersionAttribute : Attribute
    {
        private readonly string driverVersion;

        public DriverVersionAttribute(string version)
        {
            driverVersion = version;
        }

        public string GetDriverVersion()
        {
            return driverVersion;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DriverNameAttribute : Attribute
    {
        private readonly string driverName;

        public DriverNameAttribute(string name)
        {
            driverName = name;
        }

        public string GetDriverName()
        {
            return driverName;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class FriendlyNameAttribute : Attribute
    {
        private readonly string friendlyName;

        public FriendlyNameAttribute(string name)
        {
            friendlyName = name;
        }

        public string GetFriendlyName()
        {
            return friendlyName;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DriverGuidAttribute : Attribute
    {
        private readonly Guid driverGuid;

        /// <summary>
        /// new Guid(string) throws FormatException for text it cannot parse. Attribute objects are
        /// only built when reflection reads them, so a bad GUID surfaces from AttributeAccess
        /// calls, not when the class is compiled.
        /// </summary>
        public DriverGuidAttribute(string guid)
        {
            driverGuid = new Guid(guid);
        }

        public Guid GetDriverGuid()
        {
            return driverGuid;
        }
    }


    /// <summary>
    /// Each lookup is independent and reflects over the type again on every call. Results are not
    /// cached between calls.
    /// </summary>
    public static class AttributeAccess
    {
        public static string GetDescription(Type type)
        {
            // Attribute.GetCustomAttributes(Type) includes attributes inherited from base classes.
            // A subclass without its own DescriptionAttribute therefore reports its base class's
            // value. The loop stops at the first match.
            foreach (Attribute attr in Attribute.GetCustomAttributes(type))
                if (attr is DescriptionAttribute)
                    return (attr as DescriptionAttribute).GetDescription();

            // Reached only when no DescriptionAttribute is found after scanning every attribute.
            // The other lookups below end the same way.
            throw new FormatException("No Description Attribute attached to this class.");
        }

        public static string GetDriverInfo(Type type)
        {
            foreach (Attribute attr in Attribute.GetCustomAttributes(type))
                if (attr is DriverInfoAttribute)
                    return (attr as DriverInfoAttribute).GetDriverInfo();

            throw new FormatException("No DriverInfo attached to this class.");
        }

        public static string GetDriverVersion(Type type)
        {
            foreach (Attribute attr in Attribute.GetCustomAttributes(type))
                if (attr is DriverVersionAttribute)
                    return (attr as DriverVersionAttribute).GetDriverVersion();

            throw new FormatException("No DriverVersion attached to this class.");
        }
        public static string GetDriverName(Type type)
        {
            foreach (Attribute attr in Attribute.GetCustomAttributes(type))
                if (attr is DriverNameAttribute)
                    return (attr as DriverNameAttribute).GetDriverName();

            throw new FormatException("No DriverName attached to this class.");
        }
        public static string GetFriendlyName(Type type)
        {
            foreach (Attribute attr in Attribute.GetCustomAttributes(type))
                if (attr is FriendlyNameAttribute)
                    return (attr as FriendlyNameAttribute).GetFriendlyName();

            throw new FormatException("No DriverName attached to this class.");
        }

        public static Guid GetDriverGuid(Type type)
        {
            // GetDriverGuid returns the Guid already parsed in the attribute's constructor, so no
            // string parsing happens here.
            foreach (Attribute attr in Attribute.GetCustomAttributes(type))
                if (attr is DriverGuidAttribute)
                    return (attr as DriverGuidAttribute).GetDriverGuid();

            throw new FormatException("No DriverGuid attached to this class.");
        }

    }
}
