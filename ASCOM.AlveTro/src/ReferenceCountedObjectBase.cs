using System.Runtime.InteropServices;

namespace ASCOM.AlveTro
{
    /// <summary>
    /// Base of the served driver objects: counts the live ones for the local server.
    /// </summary>
    [ComVisible(false)]
    public class ReferenceCountedObjectBase
    {
        public ReferenceCountedObjectBase()
        {
            Server.IncrementObjectCount();
        }

        ~ReferenceCountedObjectBase()
        {
            Server.DecrementObjectCount();
        }
    }
}
