/*
 * Runs the ASCOM local server for the rotator instances. Main first narrows the served classes to
 * those whose key exists in PyxisManager, then either writes or removes their registration and
 * exits, or, with no argument, refreshes the registration, hands class factories to COM and runs
 * the setup form. ClassFactory builds a new served object for each activation request. The object
 * and lock counts change through Interlocked, and every reader of comObjectTypes copies it under
 * its lock and works on the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ASCOM.Utilities;
using Jalrobex;
using Microsoft.Win32;
using Pyxis.DeviceManager;

namespace ASCOM.AlveTro
{
    /// <summary>
    /// The ASCOM local server: registers the served rotator classes whose instance exists and
    /// offers them to COM through class factories.
    /// </summary>
    public static class Server
    {
        /// <summary>
        /// The ASCOM Profile device type under which each ProgID is registered and unregistered.
        /// </summary>
        const string deviceType = "Rotator";

        static readonly List<Type> comObjectTypes = new List<Type>();
        static readonly List<ClassFactory> classFactories = new List<ClassFactory>();
        /// <summary>
        /// Live served objects, raised and lowered by ReferenceCountedObjectBase.
        /// </summary>
        static int objectCount;
        /// <summary>
        /// Raised and lowered by ClassFactory.LockServer.
        /// </summary>
        static int serverLockCount;

        internal static int ObjectCount => objectCount;
        internal static void IncrementObjectCount() => Interlocked.Increment(ref objectCount);
        internal static void DecrementObjectCount() => Interlocked.Decrement(ref objectCount);
        internal static void IncrementServerLockCount() => Interlocked.Increment(ref serverLockCount);
        internal static void DecrementServerLockCount() => Interlocked.Decrement(ref serverLockCount);

        [STAThread]
        static void Main(string[] args)
        {
            // Runs before the argument switch, so /register writes only the classes whose instance
            // exists.
            LoadComObjectAssemblies();

            if (args.Length > 0)
            {
                // Either prefix and any letter case select the same action, e.g. /REGISTER and
                // -register both register.
                switch (args[0].ToLowerInvariant())
                {
                    case "/register":
                    case "-register":
                        RegisterObjects();
                        return;
                    case "/unregister":
                    case "-unregister":
                        UnregisterObjects();
                        return;
                    default:
                        // Any other argument changes nothing and ends with exit code 1.
                        Console.Error.WriteLine("Unknown argument: " + args[0] + ". Valid are /register and /unregister.");
                        Environment.ExitCode = 1;
                        return;
                }
            }

            // With no argument the registration is rewritten first, so keys added since the last
            // run get their ProgID and Profile entry.
            RegisterObjects();
            try
            {
                RegisterClassFactories();
            }
            catch (Exception ex)
            {
                // A failure to hand out class factories is logged and the setup form still opens.
                EventLogger.LogMessage(ex);
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until the setup form closes, which ends Main.
            Application.Run(new InterfaceSetup());
        }

        /// <summary>
        /// The served classes: the subclasses of Instance.Rotator that carry a ProgID and a key.
        /// </summary>
        static IEnumerable<Type> ServedTypes()
        {
            // A class counts only if it derives from Instance.Rotator and carries both a ProgId
            // and an InstanceID attribute; KeyOf and ProgIdOf rely on this filter to find both.
            return typeof(Server).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Instance.Rotator))
                && t.GetCustomAttribute<ProgIdAttribute>() != null && t.GetCustomAttribute<Instance.InstanceIDAttribute>() != null);
        }

        static int KeyOf(Type type) => type.GetCustomAttribute<Instance.InstanceIDAttribute>().InstanceID;
        static string ProgIdOf(Type type) => type.GetCustomAttribute<ProgIdAttribute>().Value;
        /// <summary>
        /// Registry form of the CLSID, in braces and upper case, e.g.
        /// {5C2F6E1A-3B7D-4A9E-8C11-0A6D2B7E9F00} for Rotator0.
        /// </summary>
        static string ClsidOf(Type type) => type.GUID.ToString("B").ToUpperInvariant();

        internal static string GetProgId(int key)
        {
            // Searches every served class, loaded or not, and returns null when none has the key,
            // e.g. for key 9.
            var type = ServedTypes().FirstOrDefault(t => KeyOf(t) == key);
            return type == null ? null : ProgIdOf(type);
        }

        /// <summary>
        /// Picks the served classes whose instance key exists.
        /// </summary>
        public static void LoadComObjectAssemblies()
        {
            // GetRotators returns a copy, so the keys are filtered without holding PyxisManager's
            // lock.
            var keys = PyxisManager.GetRotators().GetKeys();
            lock (comObjectTypes)
            {
                comObjectTypes.Clear();
                // Cleared first, so a repeat call after AddRotator or RemoveRotator leaves the
                // current set, in key order.
                comObjectTypes.AddRange(ServedTypes().Where(t => keys.Contains(KeyOf(t))).OrderBy(KeyOf));
            }
        }

        /// <summary>
        /// Writes the COM registration of each loaded class (HKCR\ProgID and HKCR\CLSID\{clsid},
        /// whose LocalServer32 is this program) and its ASCOM Profile entry.
        /// </summary>
        public static void RegisterObjects()
        {
            // The path of this executable, written as LocalServer32 so COM starts this program for
            // each class.
            var serverPath = Assembly.GetExecutingAssembly().Location;
            List<Type> types;
            // Works on a copy so the registry and Profile writes run outside the lock.
            lock (comObjectTypes) { types = comObjectTypes.ToList(); }

            foreach (var type in types)
            {
                var progId = ProgIdOf(type);
                var clsid = ClsidOf(type);
                // The device's name and the key, e.g. name X under key 2 gives "X (2)".
                var name = SharedResources.DisplayName(KeyOf(type));

                // HKCR\ProgID maps the name a client asks for to the CLSID; the CLSID key below
                // maps back to the ProgID and names the server.
                using (var key = Registry.ClassesRoot.CreateSubKey(progId))
                {
                    key.SetValue("", name);
                    using (var clsidKey = key.CreateSubKey("CLSID"))
                        clsidKey.SetValue("", clsid);
                }

                using (var key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid))
                {
                    key.SetValue("", name);
                    using (var progIdKey = key.CreateSubKey("ProgId"))
                        progIdKey.SetValue("", progId);
                    using (var serverKey = key.CreateSubKey("LocalServer32"))
                        serverKey.SetValue("", "\"" + serverPath + "\"");
                }

                // Lists the ProgID as a Rotator driver under its display name for ASCOM clients.
                using (var profile = new Profile { DeviceType = deviceType })
                {
                    profile.Register(progId, name);
                }
            }
        }

        /// <summary>
        /// Removes the COM registration and the Profile entry of every served class.
        /// </summary>
        public static void UnregisterObjects()
        {
            // Goes over every served class, loaded or not, so classes of removed instances lose
            // their registration too; the false argument makes an absent key no error.
            foreach (var type in ServedTypes())
            {
                var progId = ProgIdOf(type);
                Registry.ClassesRoot.DeleteSubKeyTree(progId, false);
                Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + ClsidOf(type), false);

                using (var profile = new Profile { DeviceType = deviceType })
                {
                    profile.Unregister(progId);
                }
            }
        }

        /// <summary>
        /// Offers a class factory per loaded class to COM, which only Windows has.
        /// </summary>
        public static void RegisterClassFactories()
        {
            List<Type> types;
            lock (comObjectTypes) { types = comObjectTypes.ToList(); }

            lock (classFactories)
            {
                // Skips classes that already have a factory, so a repeat call registers only the
                // classes loaded since.
                foreach (var type in types.Where(t => !classFactories.Any(f => f.ClassType == t)))
                {
                    var factory = new ClassFactory(type);
                    // Registered suspended, so COM holds requests for it until ResumeClassObjects
                    // below.
                    factory.Register();
                    classFactories.Add(factory);
                }
            }
            // Lets COM serve all suspended registrations together once the whole set is in place.
            ClassFactory.ResumeClassObjects();
        }
    }

    /// <summary>
    /// COM's class factory of one served class.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    internal class ClassFactory : IClassFactory
    {
        /// <summary>
        /// Flags for CoRegisterClassObject: objects come from this separate process, one
        /// registration serves many clients, and it stays off until resumed.
        /// </summary>
        const int CLSCTX_LOCAL_SERVER = 4;
        const int REGCLS_MULTIPLEUSE = 1;
        const int REGCLS_SUSPENDED = 4;
        /// <summary>
        /// The HRESULTs CreateInstance raises for an aggregation request and for an interface it
        /// does not offer.
        /// </summary>
        const int CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);
        const int E_NOINTERFACE = unchecked((int)0x80004002);
        /// <summary>
        /// The interface ids CreateInstance answers besides IRotatorV3.
        /// </summary>
        static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
        static readonly Guid IID_IDispatch = new Guid("00020400-0000-0000-C000-000000000046");

        [DllImport("ole32.dll")]
        static extern int CoRegisterClassObject([In] ref Guid rclsid, [MarshalAs(UnmanagedType.IUnknown)] object pUnk, uint dwClsContext, uint flags, out uint lpdwRegister);

        [DllImport("ole32.dll")]
        static extern int CoResumeClassObjects();

        /// <summary>
        /// The registration value CoRegisterClassObject returns.
        /// </summary>
        uint cookie;

        public ClassFactory(Type classType)
        {
            ClassType = classType;
        }

        public Type ClassType { get; }

        internal void Register()
        {
            var clsid = ClassType.GUID;
            // A failing HRESULT becomes an exception here.
            Marshal.ThrowExceptionForHR(CoRegisterClassObject(ref clsid, this, CLSCTX_LOCAL_SERVER, REGCLS_MULTIPLEUSE | REGCLS_SUSPENDED, out cookie));
        }

        internal static void ResumeClassObjects()
        {
            Marshal.ThrowExceptionForHR(CoResumeClassObjects());
        }

        public void CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            // Set to zero first so the out value is zero on every throwing path.
            ppvObject = IntPtr.Zero;
            // A non-zero outer unknown asks for aggregation, which these classes refuse.
            if (pUnkOuter != IntPtr.Zero)
                Marshal.ThrowExceptionForHR(CLASS_E_NOAGGREGATION);

            // Each request builds a new object, whose base constructor raises the server's object
            // count.
            var obj = Activator.CreateInstance(ClassType);
            // Only IUnknown, IDispatch and IRotatorV3 are handed out; any other riid ends in
            // E_NOINTERFACE.
            if (riid == IID_IUnknown)
                ppvObject = Marshal.GetIUnknownForObject(obj);
            else if (riid == IID_IDispatch)
                ppvObject = Marshal.GetIDispatchForObject(obj);
            else if (riid == typeof(ASCOM.DeviceInterface.IRotatorV3).GUID)
                ppvObject = Marshal.GetComInterfaceForObject(obj, typeof(ASCOM.DeviceInterface.IRotatorV3));
            else
                Marshal.ThrowExceptionForHR(E_NOINTERFACE);
        }

        public void LockServer(bool fLock)
        {
            // True raises and false lowers the server lock count.
            if (fLock) Server.IncrementServerLockCount();
            else Server.DecrementServerLockCount();
        }
    }
}
