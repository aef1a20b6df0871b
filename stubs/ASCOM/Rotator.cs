// Stand-in for ASCOM Standard's COM client class ASCOM.Standard.COM.DriverAccess.Rotator, which on
// Windows creates the driver object through COM. Here COM activation happens in-process: the ProgID's
// CLSID (HKCR\<ProgID>\CLSID) and server path (HKCR\CLSID\{clsid}\LocalServer32), written when the
// local server registered, name the assembly to load and the class (by its [Guid]) to create.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ASCOM.Standard.COM.DriverAccess
{
    public class Rotator : ASCOM.Standard.Interfaces.IRotatorV3
    {
        readonly ASCOM.DeviceInterface.IRotatorV3 device;

        public Rotator(string progId)
        {
            string clsid;
            using (var key = Registry.ClassesRoot.OpenSubKey(progId + @"\CLSID"))
                clsid = key?.GetValue("") as string;
            if (clsid == null)
                throw new COMException("The ProgID " + progId + " is not registered.");

            string server;
            using (var key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid + @"\LocalServer32"))
                server = key?.GetValue("") as string;
            if (server == null)
                throw new COMException("The class " + clsid + " of " + progId + " has no local server.");

            var guid = new Guid(clsid);
            // Real COM starts a LocalServer32 server as a separate process and returns a proxy to
            // it. Here the registered path, with its surrounding quotes stripped, is loaded into
            // this process instead. The driver object therefore shares this process and its state,
            // and each call below goes to it directly, not across a process boundary.
            var type = Assembly.LoadFrom(server.Trim('"')).GetTypes()
                .FirstOrDefault(t => t.GetCustomAttribute<GuidAttribute>(false) is GuidAttribute g && new Guid(g.Value) == guid);
            if (type == null)
                throw new COMException("The local server " + server + " does not hold the class " + clsid + ".");

            device = (ASCOM.DeviceInterface.IRotatorV3)Activator.CreateInstance(type);
        }

        public bool Connected { get => device.Connected; set => device.Connected = value; }
        public string Description => device.Description;
        public string DriverInfo => device.DriverInfo;
        public string DriverVersion => device.DriverVersion;
        public short InterfaceVersion => device.InterfaceVersion;
        public string Name => device.Name;
        public IList<string> SupportedActions => device.SupportedActions.Cast<string>().ToList();
        public string Action(string actionName, string actionParameters) => device.Action(actionName, actionParameters);
        public void CommandBlind(string command, bool raw) => device.CommandBlind(command, raw);
        public bool CommandBool(string command, bool raw) => device.CommandBool(command, raw);
        public string CommandString(string command, bool raw) => device.CommandString(command, raw);
        public void SetupDialog() => device.SetupDialog();
        public void Dispose() => device.Dispose();

        public bool CanReverse => device.CanReverse;
        public bool IsMoving => device.IsMoving;
        public float Position => device.Position;
        public float MechanicalPosition => device.MechanicalPosition;
        public bool Reverse { get => device.Reverse; set => device.Reverse = value; }
        public float StepSize => device.StepSize;
        public float TargetPosition => device.TargetPosition;
        public void Halt() => device.Halt();
        public void Move(float position) => device.Move(position);
        public void MoveAbsolute(float position) => device.MoveAbsolute(position);
        public void MoveMechanical(float position) => device.MoveMechanical(position);
        public void Sync(float position) => device.Sync(position);
    }
}
