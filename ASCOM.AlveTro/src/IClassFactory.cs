using Pyxis.DeviceManager;
using System;
using System.Runtime.InteropServices;

namespace ASCOM.AlveTro
{
    // IClassFactory is an internal COM interface which is requried to override COM class creation
    [ComImport]
    [ComVisible(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000001-0000-0000-C000-000000000046")]
    public interface IClassFactory
    {
        /// <summary>
        /// COM calls this to create the object; the out pointer receives the interface requested by
        /// riid.
        /// </summary>
        void CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);
        void LockServer(bool fLock);
    }
}
