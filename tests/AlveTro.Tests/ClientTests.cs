using System;
using System.Collections.Generic;
using System.Globalization;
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
    public class ClientTests : IDisposable
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;
        static readonly Type Instanced = typeof(Jalrobex.DriverAccess.Rotator).Assembly.GetType("Jalrobex.DriverAccess.InstancedSettings");
        static readonly RotatorInstance G3 = new RotatorInstance(new Guid("6B7F36F6-162A-462C-880A-9F646C63817B"), 0);
        const string Base = "/EvvoMex/Pyxis/V1/api/Rotator/";

        /// <summary>A rotator server on 127.0.0.1 that answers GETs from Routes and stores PUT bodies there.</summary>
        class FakeServer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            public readonly Dictionary<string, string> Routes = new Dictionary<string, string>();
            public string this[string route] { get { lock (Routes) return Routes[route]; } }

            public FakeServer(int port, RotatorInstance listed, RotatorInstance byDefault)
            {
                string i = listed.DriverGUID + "/" + listed.InstanceID + "/";
                Routes[""] = JsonConvert.SerializeObject(new[] { listed });
                Routes["Instances/Default/"] = JsonConvert.SerializeObject(byDefault);
                Routes[i + "Connected/"] = "false";
                Routes[i + "ConnectedCount/"] = "0";
                Routes[i + "Position/"] = "5";
                Routes[i + "IsMoving/"] = "false";
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Prefixes.Add("http://localhost:" + port + "/");
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            void Serve()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    try { c = listener.GetContext(); } catch { return; }
                    string route = c.Request.Url.AbsolutePath.Substring(Base.Length);
                    string body = null;
                    lock (Routes)
                    {
                        if (c.Request.HttpMethod == "PUT")
                        {
                            string value = new StreamReader(c.Request.InputStream).ReadToEnd();
                            if (route.EndsWith("/Move/"))
                            {
                                string position = route.Replace("Move/", "Position/");
                                Routes[position] = (float.Parse(Routes[position], CultureInfo.InvariantCulture) + float.Parse(value, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
                            }
                            else
                                Routes[route] = value;
                            body = "";
                        }
                        else
                            Routes.TryGetValue(route, out body);
                    }
                    c.Response.StatusCode = body == null ? 404 : 200;
                    byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                    c.Response.ContentType = "application/json";
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    c.Response.Close();
                }
            }

            public void Dispose() { listener.Close(); }
        }

        /// <summary>Points this process's client settings at localhost or 127.0.0.1 and port, as the server settings form saves them.</summary>
        static void PointClientAt(int port, RotatorInstance mine, bool localHost = false)
        {
            var settings = (SettingsData)Instanced.GetProperty("Settings", Hidden).GetValue(null);
            settings.UseLocalHost = localHost;
            settings.ServerIP = "127.0.0.1";
            settings.PortNumber = port;
            settings.MyRotatorInstance = mine;
            Instanced.GetMethod("Save", Hidden).Invoke(null, null);
        }

        public void Dispose()
        {
            string file = (string)Instanced.GetField("dataPath", Hidden).GetValue(null) + Instanced.GetProperty("ProcessNameHash", Hidden).GetValue(null)
                + "-" + Instanced.GetProperty("InstanceID", Hidden).GetValue(null) + ".xml";
            if (File.Exists(file)) File.Delete(file);
        }

        [Fact]
        public void ExampleConnectsThroughTheDefaultInstanceMovesAndDisconnects()
        {
            using (var server = new FakeServer(18210, G3, G3))
            {
                // The saved instance is not on the server, so the client takes the server's default.
                PointClientAt(18210, new RotatorInstance(), localHost: true);
                var rotator = new Jalrobex.DriverAccess.Rotator(false);
                rotator.Connected = true;
                rotator.Move(10f);
                Assert.False(rotator.IsMoving);
                Assert.Equal(15f, rotator.Position);
                Assert.Equal("1", server[G3.DriverGUID + "/0/ConnectedCount/"]);
                rotator.Connected = false;
                Assert.Equal("false", server[G3.DriverGUID + "/0/Connected/"]);
                Assert.Equal("0", server[G3.DriverGUID + "/0/ConnectedCount/"]);
            }
        }

        [Fact]
        public void DeviceStaysConnectedUntilTheLastClientLeaves()
        {
            using (var server = new FakeServer(18211, G3, G3))
            {
                PointClientAt(18211, G3);
                var first = new Jalrobex.DriverAccess.Rotator(false);
                var second = new Jalrobex.DriverAccess.Rotator(false);
                first.Connected = true;
                second.Connected = true;
                first.Connected = true;
                Assert.Equal("2", server[G3.DriverGUID + "/0/ConnectedCount/"]);
                first.Connected = false;
                Assert.Equal("true", server[G3.DriverGUID + "/0/Connected/"]);
                Assert.False(first.Connected);
                Assert.True(second.Connected);
                second.Connected = false;
                Assert.Equal("false", server[G3.DriverGUID + "/0/Connected/"]);
                Assert.Equal("0", server[G3.DriverGUID + "/0/ConnectedCount/"]);
            }
        }

        [Fact]
        public void WithTheServerDownCallsFail()
        {
            PointClientAt(18212, G3);
            var rotator = new Jalrobex.DriverAccess.Rotator(false);
            Assert.ThrowsAny<Exception>(() => rotator.Position);
            Assert.ThrowsAny<Exception>(() => rotator.Connected = true);
        }

        [Fact]
        public void ResponseCheckerRaisesTheServersExceptionAndStatusErrors()
        {
            string body = JsonConvert.SerializeObject(new ExceptionData { ExceptionMessage = JsonConvert.SerializeObject(new ApplicationException("Hub not connected")) });
            var error = Assert.ThrowsAny<Exception>(() => ResponseExceptionChecker.Check(new RestResponse { StatusCode = HttpStatusCode.InternalServerError, Content = body }));
            Assert.Equal("Hub not connected", error.Message);
            Assert.Equal("NotFound", Assert.ThrowsAny<Exception>(() => ResponseExceptionChecker.Check(new RestResponse { StatusCode = HttpStatusCode.NotFound })).Message);
            ResponseExceptionChecker.Check(new RestResponse { StatusCode = HttpStatusCode.OK, Content = "true" });
            var refused = new RestResponse { ErrorException = new WebException("refused") };
            Assert.Same(refused.ErrorException, Assert.ThrowsAny<Exception>(() => ResponseExceptionChecker.Check(refused)));
        }

        [Fact]
        public void ServerAddressMustBeFourPartIPv4()
        {
            Assert.True(SetupServerConnectionForm.ValidateIPv4("192.168.0.10"));
            Assert.False(SetupServerConnectionForm.ValidateIPv4("10.1"));
            Assert.False(SetupServerConnectionForm.ValidateIPv4("1.2.3.256"));
            Assert.False(SetupServerConnectionForm.ValidateIPv4("a.b.c.d"));
        }

        [Fact]
        public void AddNewInterfaceChoosesTheDriverByFriendlyName()
        {
            var zeta = new DriverDetails("Zeta rotator", "", "1", "Z", "Zeta", Guid.NewGuid());
            var alpha = new DriverDetails("Alpha rotator", "", "1", "A", "Alpha", Guid.NewGuid());
            using (var form = new AddNewInterface(new List<DriverDetails> { zeta, alpha }))
            {
                var combo = (ComboBox)typeof(AddNewInterface).GetField("comboBoxDeviceType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Assert.Equal(new object[] { "Alpha", "Zeta" }, combo.Items.Cast<object>());
                combo.SelectedIndex = 1;
                typeof(AddNewInterface).GetMethod("buttonOk_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(zeta.DriverGUID, form.NewInstance.DriverGUID);
            }
        }

        [Fact]
        public void DiscoveryKeepsTheAddressOfRepliesNamingTheHost()
        {
            // Search would broadcast, so the host name is set as Search sets it and replies come over loopback.
            Assert.NotNull(MicrochipUDPDiscovery.DetectedIPs);
            typeof(MicrochipUDPDiscovery).GetField("hostName", Hidden).SetValue(null, "PYXIS");
            using (var device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                foreach (string reply in new[] { "Discovery: Who is out there?", "OTHERHOST\r\n00-04-A3-00-00-01", "PYXIS-G3\r\n00-04-A3-00-00-02" })
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(reply);
                    device.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, 30303));
                }
                for (int wait = 0; wait < 40 && MicrochipUDPDiscovery.DetectedIPs.Count == 0; wait++)
                    Thread.Sleep(50);
                Thread.Sleep(200);
                Assert.Equal(new[] { IPAddress.Loopback }, MicrochipUDPDiscovery.DetectedIPs);
            }
        }
    }
}
