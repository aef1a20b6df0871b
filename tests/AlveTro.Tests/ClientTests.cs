/*
 * Drives the rotator client against a live server process started through ServerTests, checking
 * that connect, move, action and disconnect calls reach the served device and that the server's
 * connection count follows every client. The client reads its host, port and instance from a
 * settings type internal to the client assembly. PointClientAt therefore writes and saves those
 * settings by reflection before each client is built, and ForgetClientSettings deletes the saved
 * file afterwards. Dispose stops the server and then removes that file, so each test starts
 * without a server or saved settings. The last tests check the response checker, address
 * validation, the add-interface dialog and UDP discovery without any server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EvvoMex.Device;
using EvvoMex.Rotator;
using Jalrobex.DriverAccess;
using Jalrobex.NetworkHelpers;
using Newtonsoft.Json;
using RestSharp;
using Xunit;

namespace AlveTro.Tests
{
    // C1 against the real server process (see ServerTests) with a real LE instance.
    public class ClientTests : IDisposable
    {
        /// <summary>
        /// Every reflective lookup on Instanced uses these flags, because the members it reads are
        /// static and non-public.
        /// </summary>
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;
        /// <summary>
        /// The type is found by name because it is not public; if the name does not match, this is
        /// null and every reflective call below throws.
        /// </summary>
        static readonly Type Instanced = typeof(Jalrobex.DriverAccess.Rotator).Assembly.GetType("Jalrobex.DriverAccess.InstancedSettings");
        /// <summary>
        /// The instance the tests add to the server: the GUID from ServerTests.LE with instance
        /// number 0, which is why Server builds routes as &lt;guid&gt;/0/&lt;route&gt;.
        /// </summary>
        static readonly RotatorInstance LE = new RotatorInstance(new Guid(ServerTests.LE), 0);
        /// <summary>
        /// xUnit creates a new class instance per test, so each test has its own ServerTests and
        /// Dispose stops only the server that test started.
        /// </summary>
        readonly ServerTests host = new ServerTests();

        /// <summary>Points this process's client settings at localhost or 127.0.0.1 and port, as the server settings form saves them.</summary>
        internal static void PointClientAt(int port, RotatorInstance mine, bool localHost = false)
        {
            // The settings are edited through the object this static property returns and then
            // persisted by the static Save.
            var settings = (SettingsData)Instanced.GetProperty("Settings", Hidden).GetValue(null);
            settings.UseLocalHost = localHost;
            // The address is always the loopback one; only UseLocalHost decides whether the client
            // is told to use localhost instead.
            settings.ServerIP = "127.0.0.1";
            settings.PortNumber = port;
            settings.MyRotatorInstance = mine;
            Instanced.GetMethod("Save", Hidden).Invoke(null, null);
        }

        /// <summary>
        /// Rebuilds the saved settings path from the internal data folder, process-name hash and
        /// instance ID, as &lt;dataPath&gt;&lt;hash&gt;-&lt;id&gt;.xml, and deletes that file, so a
        /// later test does not inherit a saved port or instance.
        /// </summary>
        internal static void ForgetClientSettings()
        {
            string file = (string)Instanced.GetField("dataPath", Hidden).GetValue(null) + Instanced.GetProperty("ProcessNameHash", Hidden).GetValue(null)
                + "-" + Instanced.GetProperty("InstanceID", Hidden).GetValue(null) + ".xml";
            if (File.Exists(file)) File.Delete(file);
        }

        /// <summary>
        /// Runs after every test, including failing ones.
        /// </summary>
        public void Dispose()
        {
            host.Dispose();
            ForgetClientSettings();
        }

        /// <summary>
        /// Reads the served device directly and bypasses the client. For example, Server(18220,
        /// "Connected/") requests &lt;guid&gt;/0/Connected/ on port 18220 and returns the body text
        /// that the asserts compare with "true", "false" or a count.
        /// </summary>
        static string Server(int port, string route) => ServerTests.Http("GET", ServerTests.Url(port, LE.DriverGUID + "/0/" + route));

        static void WaitWhileMoving(Jalrobex.DriverAccess.Rotator rotator)
        {
            // Polls every 50 ms for at most 200 rounds, about 10 seconds, then asserts that the
            // move ended, so a stuck rotator fails the test instead of hanging it.
            for (int i = 0; i < 200 && rotator.IsMoving; i++) Thread.Sleep(50);
            Assert.False(rotator.IsMoving);
        }

        [Fact]
        public void ExampleConnectsThroughTheDefaultInstanceMovesAndDisconnects()
        {
            // Port 18220 is used again by ClientFindsItsInstanceWhileOtherProcessesComeAndGo;
            // tests in one class run one after another, and Dispose frees the port between them.
            host.StartServer(18220);
            // Registers the LE driver through the server's Add route before any client connects.
            ServerTests.Http("GET", ServerTests.Url(18220, "Add/" + ServerTests.LE + "/"));
            // The saved instance is not on the server, so the client takes the server's default.
            PointClientAt(18220, new RotatorInstance(), localHost: true);
            var rotator = new Jalrobex.DriverAccess.Rotator(false);
            rotator.Connected = true;
            // The count comes from the server, so it shows that the connect reached the device and
            // did not only set a local flag.
            Assert.Equal("1", Server(18220, "ConnectedCount/"));
            rotator.Home();
            WaitWhileMoving(rotator);
            Assert.True(rotator.IsHomed);
            rotator.MoveAbsolute(90);
            WaitWhileMoving(rotator);
            rotator.Move(-30);
            WaitWhileMoving(rotator);
            // Trace: MoveAbsolute(90) followed by Move(-30) gives 90 - 30 = 60 degrees, compared
            // to 3 decimal places to absorb float rounding.
            Assert.Equal(60f, rotator.Position, 3);
            // The driver's refusal comes back as a 500 and is raised again here.
            Assert.Contains("(Bogus) is not supported", Assert.ThrowsAny<Exception>(() => rotator.Action("Bogus", "")).Message);
            rotator.Connected = false;
            // With its only client gone, the device is disconnected and its count is back at 0.
            Assert.Equal("false", Server(18220, "Connected/"));
            Assert.Equal("0", Server(18220, "ConnectedCount/"));
        }

        [Fact]
        public void DeviceStaysConnectedUntilTheLastClientLeaves()
        {
            // The server answers on 127.0.0.1 too, and the client goes there by address.
            ServerTests.Run("-Config -UseRemoteIP");
            host.StartServer(18221);
            ServerTests.Http("GET", ServerTests.Url(18221, "Add/" + ServerTests.LE + "/"));
            PointClientAt(18221, LE);
            var first = new Jalrobex.DriverAccess.Rotator(false);
            var second = new Jalrobex.DriverAccess.Rotator(false);
            first.Connected = true;
            second.Connected = true;
            // Connecting first a second time must not count it twice: three connect calls from two
            // clients leave the count at 2.
            first.Connected = true;
            Assert.Equal("2", Server(18221, "ConnectedCount/"));
            first.Connected = false;
            // The device stays connected while second is attached, even though first has left and
            // reports itself disconnected.
            Assert.Equal("true", Server(18221, "Connected/"));
            Assert.False(first.Connected);
            Assert.True(second.Connected);
            second.Connected = false;
            // Only when the last client leaves does the device itself disconnect.
            Assert.Equal("false", Server(18221, "Connected/"));
            Assert.Equal("0", Server(18221, "ConnectedCount/"));
        }

        [Fact]
        public void ActionAndCommandTextTravelsEscapedInItsOwnPathSegment()
        {
            // Nothing answers when the client is built, so its route prefix stays empty; a listener then takes the requests as sent.
            PointClientAt(18224, LE);
            var rotator = new Jalrobex.DriverAccess.Rotator(false);
            var sent = new List<string>();
            using (var listener = new HttpListener())
            {
                // The listener uses the port the client was pointed at, so every request the
                // client sends arrives here.
                listener.Prefixes.Add("http://127.0.0.1:18224/");
                listener.Start();
                // The calls cover a name with a space, a parameter holding /, ? and #, a null
                // parameter, and a raw command with reserved characters.
                foreach (Action call in new Action[] { () => rotator.Action("Set Name", "a/b?c#d"), () => rotator.Action("GetName", null), () => rotator.CommandBlind(":GP?#", true) })
                {
                    // The call runs on a worker task because it blocks until it gets an answer,
                    // while GetContext blocks this thread until the request arrives.
                    var calling = System.Threading.Tasks.Task.Run(call);
                    var context = listener.GetContext();
                    sent.Add(context.Request.RawUrl);
                    // Answers with an empty JSON string so the call returns normally; disposing
                    // the writer closes the response and releases the waiting call.
                    using (var body = new StreamWriter(context.Response.OutputStream)) body.Write("\"\"");
                    // Waiting before the next call keeps one request per context and rethrows any
                    // exception from the call.
                    calling.Wait();
                }
            }
            const string api = "/EvvoMex/Pyxis/V1/api/Rotator/";
            // Each text travels percent-encoded in its own segment: "a/b?c#d" becomes
            // a%2Fb%3Fc%23d, so /, ? and # cannot split the path. A null parameter travels as
            // none, and the bool as True.
            Assert.Equal(new[] { api + "Action/Set%20Name/a%2Fb%3Fc%23d/", api + "Action/GetName/none/", api + "CommandBlind/%3AGP%3F%23/True/" }, sent);
        }

        [Fact]
        public void ClientFindsItsInstanceWhileOtherProcessesComeAndGo()
        {
            host.StartServer(18220);
            ServerTests.Http("GET", ServerTests.Url(18220, "Add/" + ServerTests.LE + "/"));
            PointClientAt(18220, LE, localHost: true);
            // The process name and instance ID are kept here because the loop overwrites them; the
            // finally block puts them back.
            object name = Instanced.GetProperty("ProcessName", Hidden).GetValue(null), id = Instanced.GetProperty("InstanceID", Hidden).GetValue(null);
            bool done = false;
            // Starts and reaps short-lived processes in a loop, so other processes appear and
            // vanish during each lookup; Volatile.Read lets the loop see the flag set in finally.
            var churn = new Thread(() => { while (!Volatile.Read(ref done)) using (var p = Process.Start(new ProcessStartInfo("true") { UseShellExecute = false })) p.WaitForExit(); });
            churn.Start();
            try
            {
                for (int i = 0; i < 10; i++)
                {
                    // ProcessName is cleared before each of the 10 calls to
                    // LoadCurrentProcessInformation, so every round checks a new lookup.
                    Instanced.GetProperty("ProcessName", Hidden).SetValue(null, null);
                    Instanced.GetMethod("LoadCurrentProcessInformation", Hidden).Invoke(null, null);
                    Assert.Equal(Process.GetCurrentProcess().ProcessName, Instanced.GetProperty("ProcessName", Hidden).GetValue(null));
                    // A client built in every round must still resolve to instance 0 on the
                    // server.
                    Assert.Equal(0, new Jalrobex.DriverAccess.Rotator(false).DriverInstanceID);
                }
            }
            finally
            {
                done = true;
                // Joining first means no process start is running when the static values are
                // restored.
                churn.Join();
                Instanced.GetProperty("ProcessName", Hidden).SetValue(null, name);
                Instanced.GetProperty("InstanceID", Hidden).SetValue(null, id);
            }
        }

        [Fact]
        public void WithTheServerDownCallsFail()
        {
            // Nothing is started on port 18222, so both a read and a connect attempt must throw
            // instead of returning a default.
            PointClientAt(18222, LE);
            var rotator = new Jalrobex.DriverAccess.Rotator(false);
            Assert.ThrowsAny<Exception>(() => rotator.Position);
            Assert.ThrowsAny<Exception>(() => rotator.Connected = true);
        }

        [Fact]
        public void ResponseCheckerRaisesTheServersExceptionAndStatusErrors()
        {
            // The error body nests JSON twice: a serialized exception inside the ExceptionData
            // message.
            string body = JsonConvert.SerializeObject(new ExceptionData { ExceptionMessage = JsonConvert.SerializeObject(new ApplicationException("Hub not connected")) });
            var error = Assert.ThrowsAny<Exception>(() => ResponseExceptionChecker.Check(new RestResponse { StatusCode = HttpStatusCode.InternalServerError, Content = body }));
            // A 500 response with that body is raised again with the inner exception's message.
            Assert.Equal("Hub not connected", error.Message);
            // A non-success status without a body raises an exception whose message is the status
            // name.
            Assert.Equal("NotFound", Assert.ThrowsAny<Exception>(() => ResponseExceptionChecker.Check(new RestResponse { StatusCode = HttpStatusCode.NotFound })).Message);
            ResponseExceptionChecker.Check(new RestResponse { StatusCode = HttpStatusCode.OK, Content = "true" });
            var refused = new RestResponse { ErrorException = new WebException("refused") };
            // A transport error is raised as the same exception object the response carried, not
            // as a wrapped copy.
            Assert.Same(refused.ErrorException, Assert.ThrowsAny<Exception>(() => ResponseExceptionChecker.Check(refused)));
        }

        [Fact]
        public void ServerAddressMustBeFourPartIPv4()
        {
            // Four dotted parts, each in 0..255, pass; too few parts, a part of 256, or letters
            // fail.
            Assert.True(SetupServerConnectionForm.ValidateIPv4("192.168.0.10"));
            Assert.False(SetupServerConnectionForm.ValidateIPv4("10.1"));
            Assert.False(SetupServerConnectionForm.ValidateIPv4("1.2.3.256"));
            Assert.False(SetupServerConnectionForm.ValidateIPv4("a.b.c.d"));
        }

        [Fact]
        public void AddNewInterfaceChoosesTheDriverByFriendlyName()
        {
            // Zeta is listed first, yet the combo shows Alpha then Zeta, so index 1 below picks
            // Zeta.
            var zeta = new DriverDetails("Zeta rotator", "", "1", "Z", "Zeta", Guid.NewGuid());
            var alpha = new DriverDetails("Alpha rotator", "", "1", "A", "Alpha", Guid.NewGuid());
            using (var form = new AddNewInterface(new List<DriverDetails> { zeta, alpha }))
            {
                // The combo box and the OK handler are private, so they are reached by reflection
                // without showing the dialog.
                var combo = (ComboBox)typeof(AddNewInterface).GetField("comboBoxDeviceType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Assert.Equal(new object[] { "Alpha", "Zeta" }, combo.Items.Cast<object>());
                combo.SelectedIndex = 1;
                typeof(AddNewInterface).GetMethod("buttonOk_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal(DialogResult.OK, form.DialogResult);
                // The new instance carries Zeta's GUID, showing the choice follows the displayed
                // name and not the order of the list.
                Assert.Equal(zeta.DriverGUID, form.NewInstance.DriverGUID);
            }
        }

        [Fact]
        public void DiscoveryKeepsTheAddressOfRepliesNamingTheHost()
        {
            // Search would broadcast, so the host name is set as Search sets it and replies come over loopback.
            Assert.NotNull(MicrochipUDPDiscovery.DetectedIPs);
            // Sets the static host name that incoming replies are matched against.
            typeof(MicrochipUDPDiscovery).GetField("hostName", Hidden).SetValue(null, "PYXIS");
            // A list the caller holds stays as it was when the replies come in.
            var held = MicrochipUDPDiscovery.DetectedIPs;
            using (var device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // Three datagrams: a discovery request, a reply naming another host, and a reply
                // whose name begins with PYXIS.
                foreach (string reply in new[] { "Discovery: Who is out there?", "OTHERHOST\r\n00-04-A3-00-00-01", "PYXIS-G3\r\n00-04-A3-00-00-02" })
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(reply);
                    device.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, 30303));
                }
                // Waits up to 40 × 50 ms = 2 s for a first address, then 200 ms more so that any
                // other kept reply would also have arrived before the check.
                for (int wait = 0; wait < 40 && MicrochipUDPDiscovery.DetectedIPs.Count == 0; wait++)
                    Thread.Sleep(50);
                Thread.Sleep(200);
                // Only one loopback entry is kept; the request and the other host's reply are
                // dropped.
                Assert.Equal(new[] { IPAddress.Loopback }, MicrochipUDPDiscovery.DetectedIPs);
                Assert.Empty(held);
            }
        }
    }
}
