/*
 * Declares the COM classes the local server hands out, each an empty subclass of Rotator that
 * differs only in its CLSID, ProgID and InstanceID key. Server finds them by reflection through
 * these attributes and serves a class only while PyxisManager holds an instance with its key, so a
 * new class needs a key that PyxisManager can create and a CLSID and ProgID unique among these.
 */
using System.Runtime.InteropServices;

namespace ASCOM.AlveTro.Instance
{
    // The classes the local server serves, one per possible instance key: 0, the default, and the
    // 8 additional ones that InterfaceSetup allows.

    [ComVisible(true)]
    [Guid("5C2F6E1A-3B7D-4A9E-8C11-0A6D2B7E9F00")]
    [ProgId("ASCOM.PyxisUniversal.Rotator")]
    [ClassInterface(ClassInterfaceType.None)]
    [InstanceID(0)]
    public class Rotator0 : Rotator { }

    /// <summary>
    /// Key 1 is the first key AddRotator gives out, since it takes the lowest free key above 0;
    /// each class below follows that count, and only Rotator0's ProgID has no number.
    /// </summary>
    [ComVisible(true)]
    [Guid("5C2F6E1A-3B7D-4A9E-8C11-0A6D2B7E9F01")]
    [ProgId("ASCOM.PyxisUniversal.Rotator1")]
    [ClassInterface(ClassInterfaceType.None)]
    [InstanceID(1)]
    public class Rotator1 : Rotator { }

    [ComVisible(true)]
    [Guid("5C2F6E1A-3B7D-4A9E-8C11-0A6D2B7E9F02")]
    [ProgId("ASCOM.PyxisUniversal.Rotator2")]
    [ClassInterface(ClassInterfaceType.None)]
    [InstanceID(2)]
    public class Rotator2 : Rotator { }

    [ComVisible(true)]
    [Guid("5C2F6E1A-3B7D-4A9E-8C11-0A6D2B7E9F03")]
    [ProgId("ASCOM.PyxisUniversal.Rotator3")]
    [ClassInterface(ClassInterfaceType.None)]
    [InstanceID(3)]
    public class Rotator3 : Rotator { }

    [ComVisible(true)]
    [Guid("5C2F6E1A-3B7D-4A9E-8C11-0A6D2B7E9F04")]
    [ProgId("ASCOM.PyxisUniversal.Rotator4")]
    [ClassInterface(ClassInterfaceType.None)]
    [InstanceID(4)]
    public class Rotator4 : Rotator { }

    [ComVisible(true)]
    [Guid("5C2F6E1A-3B7D-4A9E-8C11-0A6D2B7E9F05")]
    [ProgId("ASCOM.PyxisUniversal.Rotator5")]
    [ClassInterface(ClassInterfaceType.None)]
    [InstanceID(5)]
    public class Rotator5 : Rotator { }

    [ComVisible(true)]
    [Guid("5C2F6E1A-3B7D-4A9E-8C11-0A6D2B7E9F06")]
    [ProgId("ASCOM.PyxisUniversal.Rotator6")]
    [ClassInterface(ClassInterfaceType.None)]
    [InstanceID(6)]
    public class Rotator6 : Rotator { }

    [ComVisible(true)]
    [Guid("5C2F6E1A-3B7D-4A9E-8C11-0A6D2B7E9F07")]
    [ProgId("ASCOM.PyxisUniversal.Rotator7")]
    [ClassInterface(ClassInterfaceType.None)]
    [InstanceID(7)]
    public class Rotator7 : Rotator { }

    [ComVisible(true)]
    [Guid("5C2F6E1A-3B7D-4A9E-8C11-0A6D2B7E9F08")]
    [ProgId("ASCOM.PyxisUniversal.Rotator8")]
    [ClassInterface(ClassInterfaceType.None)]
    [InstanceID(8)]
    public class Rotator8 : Rotator { }
}
