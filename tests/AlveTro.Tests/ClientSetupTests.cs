/*
 * Drives the client's setup UI by calling its handlers directly: the instance setup dialog and the
 * G3, LE and G1 setup controls, whose private fields and methods are reached by reflection through
 * Field and Call. Dialog tests start a ServerTests host on their own port, add instances to it
 * with HTTP GET requests, point the client's settings at it with ClientTests.PointClientAt, and
 * call ForgetClientSettings in a finally block. The G3 test connects to a HubServer whose port it
 * writes into the instance's settings file. The LE test lists devices through the PYXISLE_DEVICES
 * environment variable. The G1 test uses a RealProxy that answers IRotator calls. Tests that write
 * settings or the variable undo it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using EvvoMex.Rotator;
using Jalrobex.DriverAccess;
using Jalrobex.PyxisABS.Setup;
using Newtonsoft.Json;
using PyxisHub;
using Xunit;

namespace AlveTro.Tests
{
    // C2-C5: the instance setup dialog and the setup controls, their handlers called as the form calls them.
    // A handler that fails shows a MessageBox, which would block the test instead of failing it.
    public class ClientSetupTests
    {
        /// <summary>
        /// Public and non-public instance members, so that private designer fields and handlers can
        /// be reached.
        /// </summary>
        const BindingFlags Inst = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// GUID used both to add a G3 instance through the server and as the name of the G3
        /// settings folder.
        /// </summary>
        const string G3 = "6b7f36f6-162a-462c-880a-9f646c63817b";

        /// <summary>
        /// Walks from the object's runtime type up through its base types until one of them
        /// declares a field of that name; Type.GetField does not return private fields declared on
        /// a base class, which is why the loop is needed. If no level has the field, the walk
        /// reaches a null type and throws NullReferenceException.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            for (var t = o.GetType(); ; t = t.BaseType)
                if (t.GetField(name, Inst) is FieldInfo f) return (T)f.GetValue(o);
        }

        /// <summary>
        /// Walks the type chain in the same way for methods, and DeclaredOnly limits each lookup to
        /// the type at hand, so the first match is the most derived declaration. The return value
        /// is dropped, and an exception from the handler arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        static void Call(object o, string name, params object[] args)
        {
            for (var t = o.GetType(); ; t = t.BaseType)
                if (t.GetMethod(name, Inst | BindingFlags.DeclaredOnly) is MethodInfo m) { m.Invoke(o, args); return; }
        }

        // Loads the control as its form shows it, with its status timer stopped so that only the test drives it.
        static T Loaded<T>(T control) where T : PyxisSetupControl
        {
            Field<System.Windows.Forms.Timer>(control, "timerUpdateStatus").Enabled = false;
            // Reading Handle creates the window handle if there is none, so the control has a
            // window before OnLoad is called; without this, OnLoad would run on a control that has
            // no window yet.
            Assert.NotEqual(IntPtr.Zero, control.Handle);
            Call(control, "OnLoad", EventArgs.Empty);
            return control;
        }

        /// <summary>
        /// Name of the type of the object shown in the settings grid, or null when nothing is
        /// selected; the tests take a driver-specific grid type to mean connected and null to mean
        /// disconnected.
        /// </summary>
        static string GridType(PyxisSetupControl control) => Field<PropertyGrid>(control, "propertyGridSettings").SelectedObject?.GetType().Name;

        [Fact]
        public void C2_SetupDialogShowsATabPerInstanceAndMakesTheSelectedOneDefault()
        {
            using (var host = new ServerTests())
            {
                host.StartServer(18223);
                // Each GET on Add/{guid}/ adds an instance of that driver to the server; these two
                // adds give the G3 and LE tabs checked below, each at index 0.
                ServerTests.Http("GET", ServerTests.Url(18223, "Add/" + G3 + "/"));
                ServerTests.Http("GET", ServerTests.Url(18223, "Add/" + ServerTests.LE + "/"));
                // The client is pointed at the LE instance at index 0 on this server, matching the
                // selected index of 1 asserted below.
                ClientTests.PointClientAt(18223, new RotatorInstance(new Guid(ServerTests.LE), 0), localHost: true);
                try
                {
                    using (var setup = new InterfaceSetup())
                    {
                        // Calls the form's Load handler directly with a null sender instead of
                        // showing the form.
                        Call(setup, "InterfaceSetup_Load", null, EventArgs.Empty);
                        var tabs = Field<TabControl>(setup, "tabControlInstances");
                        Assert.Equal(new[] { "AlveTro Gen. 3 (0)", "AlveTro LE (0)" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                        Assert.IsType<PyxisG3SetupControl>(tabs.TabPages[0].Controls[0]);
                        Assert.IsType<PyxisLESetupControl>(tabs.TabPages[1].Controls[0]);
                        Assert.Equal(1, tabs.SelectedIndex);

                        // Making the selected tab the default is checked in two places: on the
                        // server through Instances/Default/ and in the status bar text.
                        Call(setup, "setSelectedAsDefaultToolStripMenuItem_Click", null, EventArgs.Empty);
                        Assert.Contains(ServerTests.LE, ServerTests.Http("GET", ServerTests.Url(18223, "Instances/Default/")));
                        Assert.Equal("    Current Default: AlveTro LE (0)", Field<ToolStripStatusLabel>(setup, "toolStripStatusLabel2").Text);
                    }
                }
                finally { ClientTests.ForgetClientSettings(); }
            }
        }

        [Fact]
        public void C2_CancellingTheFirstAddIsNotAskedAgain()
        {
            using (var host = new ServerTests())
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                host.StartServer(18227);
                // The freshly started server has no instances yet, so loading the dialog opens
                // AddNewInterface.
                ClientTests.PointClientAt(18227, new RotatorInstance(), localHost: true);
                int shown = 0;
                Form seen = null;
                // Cancels each add dialog; asked a second time, it adds an instance first so that the asking ends.
                timer.Tick += (s, e) =>
                {
                    var add = Application.OpenForms.OfType<AddNewInterface>().FirstOrDefault();
                    // The check against seen keeps the same open dialog from being counted again
                    // on later ticks.
                    if (add == null || add == seen) return;
                    seen = add;
                    if (++shown > 1) ServerTests.Http("GET", ServerTests.Url(18227, "Add/" + ServerTests.LE + "/"));
                    add.Close();
                };
                try
                {
                    using (var setup = new InterfaceSetup())
                    {
                        timer.Start();
                        Call(setup, "InterfaceSetup_Load", null, EventArgs.Empty);
                        // Exactly one add dialog appears: after the first is closed the dialog is
                        // not asked for again, so the fallback add in the tick handler never runs.
                        Assert.Equal(1, shown);
                    }
                }
                finally { ClientTests.ForgetClientSettings(); }
            }
        }

        [Fact]
        public void C3_G3ControlChoosesSerialOrEthernetAndConnectsToTheHub()
        {
            // The G3 driver for instance 98 reads this file, so the folder must be the G3 GUID and
            // the number must match the index given to the Rotator below.
            string file = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Jalrobex\PyxisData\" + G3 + @"\Instance-98.xml";
            // The hub's TCP port is kept only in the instance's settings file.
            EvvoMex.Utilities.FileSerializer.SerializeObject(new EvvoMex.AlveTroG3.SettingsData
                { UseSerialEndpoint = false, PortNumber = "18225", HubNetworkEndpoint = "127.0.0.1", HubConnectionString = "127.0.0.1:18226" }, file);
            // The hub listens on 18225, the PortNumber written into the settings file, and the
            // Ethernet connect below reaches it at 127.0.0.1.
            using (var hub = new HubServer(18225, TextWriter.Null))
            using (var rotator = new EvvoMex.AlveTroG3.Rotator(98))
            {
                hub.Start();
                try
                {
                    using (var control = Loaded(new PyxisG3SetupControl(rotator)))
                    {
                        var ethernet = Field<RadioButton>(control, "EthernetRB");
                        var ip = Field<ComboBox>(control, "IPAddrCB");
                        var ports = Field<ComboBox>(control, "ComPortNameCB");
                        // With UseSerialEndpoint false the control opens on Ethernet, with the
                        // address box enabled and the port list disabled.
                        Assert.True(ethernet.Checked && ip.Enabled && !ports.Enabled);
                        Assert.Equal("127.0.0.1", ip.Text);

                        Field<RadioButton>(control, "SerialRB").Checked = true;
                        // Choosing serial fills the port list from the driver's
                        // GetJSONArrayOfCOMPorts action, in the same order, and swaps which box is
                        // enabled.
                        Assert.Equal(JsonConvert.DeserializeObject<string[]>(rotator.Action("GetJSONArrayOfCOMPorts", "")), ports.Items.Cast<string>());
                        Assert.True(ports.Enabled && !ip.Enabled);

                        ethernet.Checked = true;
                        // The connect button toggles. This click connects over Ethernet, which
                        // gives one hub connection and the G3 settings grid; the next click
                        // disconnects and empties the grid.
                        control.ButtonConnect_Click(null, EventArgs.Empty);
                        Assert.True(rotator.Connected);
                        Assert.Equal(1, hub.ConnectionCount);
                        Assert.Equal("PyxisG3PropertyGrid", GridType(control));
                        // The switch back to Ethernet before connecting reaches the driver, which
                        // reports GetUseSerialEndpoint as False.
                        Assert.Equal("False", rotator.Action("GetUseSerialEndpoint", ""));

                        control.ButtonConnect_Click(null, EventArgs.Empty);
                        Assert.False(rotator.Connected);
                        Assert.Null(GridType(control));
                    }
                }
                finally { File.Delete(file); }
            }
        }

        [Fact]
        public void C4_LEControlListsDevicesBySerialConnectsAndReportsStatus()
        {
            // The LE driver takes its device list from PYXISLE_DEVICES here; the old value is put
            // back in finally, and a null old value removes the variable.
            string old = Environment.GetEnvironmentVariable("PYXISLE_DEVICES");
            Environment.SetEnvironmentVariable("PYXISLE_DEVICES", "LE-C4A,LE-C4B");
            var rotator = new EvvoMex.AlveTroLE.Rotator(9620);
            try
            {
                using (var control = Loaded(new PyxisLESetupControl(rotator)))
                {
                    var status = Field<Label>(control, "labelStatus");
                    var devices = Field<ComboBox>(control, "AttachedDevices_CB");
                    // After this first status tick the label still reads no rotator, while the
                    // devices are listed in order, the rotator is already connected to the first
                    // one and its grid is shown; the label catches up on later ticks.
                    control.TimerUpdateStatus_Tick(null, EventArgs.Empty);
                    Assert.Equal("No Rotator Connected", status.Text);
                    Assert.Equal(new[] { "LE-C4A", "LE-C4B" }, devices.Items.Cast<string>());
                    Assert.True(rotator.Connected);
                    Assert.Equal("LE-C4A", rotator.Action("GetSerialNumber", ""));
                    Assert.Equal("PyxisLEPropertyGrid", GridType(control));

                    control.TimerUpdateStatus_Tick(null, EventArgs.Empty);
                    // A connected LE rotator that has not been homed asks for a home. After Home
                    // ends, with the wait capped at 200 × 50 ms = 10 s, the next tick reports the
                    // rotator ready.
                    Assert.Equal("ATTN: HOME REQUIRED", status.Text);
                    rotator.Home();
                    for (int i = 0; i < 200 && rotator.IsMoving; i++) Thread.Sleep(50);
                    control.TimerUpdateStatus_Tick(null, EventArgs.Empty);
                    Assert.Equal("Rotator Ready!", status.Text);

                    // Choosing the other device keeps it for the next connect.
                    devices.SelectedIndex = 1;
                    // The handler is called by hand because setting SelectedIndex in code does not
                    // raise SelectionChangeCommitted.
                    Call(control, "AttachedDevices_CB_SelectionChangeCommitted", devices, EventArgs.Empty);
                    // The first click disconnects and the second reconnects, now to the device
                    // chosen above.
                    control.ButtonConnect_Click(null, EventArgs.Empty);
                    Assert.False(rotator.Connected);
                    control.ButtonConnect_Click(null, EventArgs.Empty);
                    Assert.Equal("LE-C4B", rotator.Action("GetSerialNumber", ""));
                }
            }
            finally
            {
                rotator.Dispose();
                Environment.SetEnvironmentVariable("PYXISLE_DEVICES", old);
                // Removes the settings file the LE driver leaves for instance 9620, so that a
                // later run does not start with the device this test chose.
                File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Jalrobex", "PyxisData", ServerTests.LE, "Instance-9620.xml"));
            }
        }

        // No G1 driver is in the code: a G1 rotator that answers the calls its setup control makes.
        class G1Rotator : RealProxy
        {
            /// <summary>
            /// Each Action call recorded as name:parameter, in call order, for the asserts to
            /// search.
            /// </summary>
            public readonly List<string> Actions = new List<string>();
            public bool Connected;
            public G1Rotator() : base(typeof(IRotator)) { }

            /// <summary>
            /// Answers every IRotator call made through the transparent proxy. Results of value
            /// types start as the type's default, so unlisted value-type members return false or
            /// zero rather than null, and other results start as null. Action returns the JSON port
            /// list for GetJSONArrayOfCOMPorts and COM4 for any other action.
            /// </summary>
            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                switch (call.MethodName)
                {
                    case "get_DriverGUID": result = new Guid("D67CE938-29EB-47FF-A377-4F020B4E46F2"); break;
                    case "get_Connected": result = Connected; break;
                    case "set_Connected": Connected = (bool)call.Args[0]; break;
                    case "get_StepSize": result = 0.5f; break;
                    case "Action":
                        Actions.Add(call.Args[0] + ":" + call.Args[1]);
                        result = call.Args[0].Equals("GetJSONArrayOfCOMPorts") ? "[\"COM3\",\"COM4\"]" : "COM4";
                        break;
                }
                // The ReturnMessage carries no out arguments and hands the result back to the
                // caller of the proxy.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void C5_G1ControlSavesThePortConnectsSleepsAndWakes()
        {
            var g1 = new G1Rotator();
            using (var control = Loaded(new PyxisG1SetupControl((IRotator)g1.GetTransparentProxy())))
            {
                var ports = Field<ComboBox>(control, "ComPortNameCB");
                Assert.Equal(new[] { "COM3", "COM4" }, ports.Items.Cast<string>());
                // COM4 can only come from the proxy's answer to an action other than the port
                // list.
                Assert.Equal("COM4", ports.Text);
                ports.SelectedIndex = 0;
                // Connecting with COM3 selected saves that port through the SetSavedSerialPort
                // action and sets Connected on the proxy.
                control.ButtonConnect_Click(null, EventArgs.Empty);
                Assert.True(g1.Connected);
                Assert.Contains("SetSavedSerialPort:COM3", g1.Actions);
                Assert.Equal("PyxisG1PropertyGrid", GridType(control));

                var connect = Field<Button>(control, "buttonConnect");
                // Sleep sends the Sleep action with an empty parameter, disables Connect and
                // enables Wake; Wake turns Connect back on and leaves the G1 grid in place.
                control.ButtonSleep_Click(null, EventArgs.Empty);
                Assert.Equal("Sleep:", g1.Actions.Last());
                Assert.False(connect.Enabled);
                Assert.True(Field<Button>(control, "buttonWake").Enabled);
                control.ButtonWake_Click(null, EventArgs.Empty);
                Assert.True(connect.Enabled);
                Assert.Equal("PyxisG1PropertyGrid", GridType(control));
            }
        }
    }
}
