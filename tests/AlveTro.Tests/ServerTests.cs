/*
 * Runs the server executable as a child process, through mono when the tests run on Mono, and
 * talks to it over HTTP. The constructor moves the two shared data files aside, and Dispose kills
 * any server still running, then restores the files. StartServer writes the port with a -Config
 * run, then starts the server and polls the root route until it answers. ServerError unwraps a 500
 * reply into the exception it carries. ServerTests also checks config switches, the refusal of a
 * second copy, binding to other addresses, persistence of instances and defaults, and error
 * reporting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Xunit;

namespace AlveTro.Tests
{
    // Runs EvvoMex.RotatorServer.exe as a user would. It keeps its files in the machine-wide data folder,
    // so each test saves them first and puts them back after. The client tests use an instance of it the same way.
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// GUID of the LE driver; internal so other test classes can use it too.
        /// </summary>
        internal const string LE = "0ffade69-dfdf-4b74-b8f1-98e33a73ae9d";
        static readonly string DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Jalrobex", "PyxisData");
        static readonly string[] Files = { "ServerSettings.xml", "InstanceData.xml" };
        /// <summary>
        /// A null entry means the file did not exist before the test.
        /// </summary>
        readonly byte[][] saved = new byte[Files.Length][];
        Process server;

        public ServerTests()
        {
            for (int i = 0; i < Files.Length; i++)
            {
                string f = Path.Combine(DataDir, Files[i]);
                saved[i] = File.Exists(f) ? File.ReadAllBytes(f) : null;
                // Deleting both files means every test starts from the server's built-in defaults.
                File.Delete(f);
            }
        }

        public void Dispose()
        {
            // This kills the server if a test failed before StopServer ran.
            if (server != null && !server.HasExited) { server.Kill(); server.WaitForExit(); }
            for (int i = 0; i < Files.Length; i++)
            {
                string f = Path.Combine(DataDir, Files[i]);
                if (saved[i] == null) File.Delete(f); else File.WriteAllBytes(f, saved[i]);
            }
        }

        static Process Start(string args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvvoMex.RotatorServer.exe");
            // Mono is detected by the presence of the Mono.Runtime type. Under Mono, the quoted
            // executable path is passed to mono as its first argument.
            bool mono = Type.GetType("Mono.Runtime") != null;
            var psi = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true, RedirectStandardError = true };
            // MONO_IOMAP=all asks Mono to map Windows-style paths.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            var p = Process.Start(psi);
            // Standard input is closed at once, so the child gets end-of-file if it reads input.
            p.StandardInput.Close();
            return p;
        }

        internal static string Run(string args)
        {
            var p = Start(args);
            // Standard output is read to the end before standard error. The process gets up to 60
            // seconds to exit.
            string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            Assert.True(p.WaitForExit(60000));
            return output;
        }

        internal static string Url(int port, string route) => "http://localhost:" + port + "/EvvoMex/Pyxis/V1/api/Rotator/" + route;

        internal void StartServer(int port)
        {
            // The -Config run saves the port into ServerSettings.xml before the real server
            // starts.
            Run("-Config -Port:" + port);
            server = Start("");
            // Up to 100 retries, 200 ms apart, are made only while the server is still running.
            // After that, the WebException propagates and fails the test.
            for (int i = 0; ; i++)
            {
                try { Http("GET", Url(port, "")); return; }
                catch (WebException) when (i < 100 && !server.HasExited) { Thread.Sleep(200); }
            }
        }

        internal static string Http(string method, string url, string body = null)
        {
            using (var client = new WebClient())
            {
                // GET uses DownloadString. Other verbs without a body send an empty upload.
                if (body == null) return method == "GET" ? client.DownloadString(url) : client.UploadString(url, method, "");
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return client.UploadString(url, method, body);
            }
        }

        // A failure comes back as 500 whose ExceptionMessage is the serialized exception, as 010 reads it.
        static Exception ServerError(string method, string url, string body = null)
        {
            var ex = Assert.Throws<WebException>(() => Http(method, url, body));
            var response = (HttpWebResponse)ex.Response;
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            string content = new StreamReader(response.GetResponseStream()).ReadToEnd();
            // ExceptionMessage itself holds JSON, so it is deserialized a second time into an
            // Exception.
            string inner = JsonConvert.DeserializeAnonymousType(content, new { ExceptionMessage = "" }).ExceptionMessage;
            return JsonConvert.DeserializeObject<Exception>(inner);
        }

        void StopServer()
        {
            // SIGTERM via kill lets the server shut down on its own; the test requires exit code 0
            // within 20 seconds.
            Process.Start("kill", "-TERM " + server.Id).WaitForExit();
            Assert.True(server.WaitForExit(20000));
            Assert.Equal(0, server.ExitCode);
        }

        [Fact]
        public void ConfigSavesSettingsAndReportsBadSwitches()
        {
            // -UseRemoteIP is saved as UseLocalHost false.
            Assert.Contains("Changed Port To: 18101", Run("-Config -Port:18101 -UseRemoteIP"));
            string settings = File.ReadAllText(Path.Combine(DataDir, "ServerSettings.xml"));
            Assert.Contains("<Port>18101</Port>", settings);
            Assert.Contains("<UseLocalHost>false</UseLocalHost>", settings);

            // An out-of-range port, -Port without a value, and an unknown switch are each reported
            // separately in the same run.
            string output = Run("-Config -Port:99999 -Port -Bogus");
            Assert.Contains("Unable to change Port to: 99999", output);
            Assert.Contains("Please enter the target port", output);
            Assert.Contains("Unrecognized command: -Bogus", output);

            // -Reset puts the port back to the default 4237.
            Run("-Config -Reset");
            Assert.Contains("<Port>4237</Port>", File.ReadAllText(Path.Combine(DataDir, "ServerSettings.xml")));
        }

        [Fact]
        public void ServerServesTheApiRefusesASecondCopyAndStopsCleanly()
        {
            StartServer(18102);
            Assert.Equal("[]", Http("GET", Url(18102, "")));

            var second = Start("");
            // A second copy started on the same settings exits with a non-zero code, and the first
            // keeps serving.
            Assert.True(second.WaitForExit(60000));
            Assert.NotEqual(0, second.ExitCode);
            Assert.Equal("[]", Http("GET", Url(18102, "")));

            StopServer();
        }

        [Fact]
        public void RemoteIPServesOnTheMachinesOtherAddressesToo()
        {
            Run("-Config -UseRemoteIP");
            StartServer(18105);
            // The first non-loopback IPv4 address of an interface that is up.
            var address = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                .First(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
            Assert.Equal("[]", Http("GET", Url(18105, "").Replace("localhost", address.ToString())));
            Assert.Equal("[]", Http("GET", Url(18105, "")));
            StopServer();
        }

        [Fact]
        public void InstancesAreAddedMadeDefaultDeletedAndKept()
        {
            StartServer(18103);
            Assert.Contains(LE, Http("GET", Url(18103, "Drivers/LoadedInformation/")));
            // Added instances of one driver are numbered 0 and then 1.
            Assert.Contains("\"InstanceID\":0", Http("GET", Url(18103, "Add/" + LE + "/")));
            Assert.Contains("\"InstanceID\":1", Http("GET", Url(18103, "Add/" + LE + "/")));
            Http("POST", Url(18103, "Instances/Default/"), "{\"DriverGUID\":\"" + LE + "\",\"InstanceID\":1}");

            // After a restart, the default set before it is still in place.
            StopServer();
            StartServer(18103);
            Assert.Contains("\"InstanceID\":1", Http("GET", Url(18103, "Instances/Default/")));
            // Deleting the default instance 1 leaves instance 0 as the default.
            Http("DELETE", Url(18103, "Delete/Instance/" + LE + "/1"));
            Assert.Equal("[{\"DriverGUID\":\"" + LE + "\",\"InstanceID\":0}]", Http("GET", Url(18103, "")));
            Assert.Contains("\"InstanceID\":0", Http("GET", Url(18103, "Instances/Default/")));
        }

        [Fact]
        public void InstanceRoutesReachTheDriverAndFailuresComeBackAs500()
        {
            StartServer(18104);
            Http("GET", Url(18104, "Add/" + LE + "/"));
            // The response is a JSON string, hence the quotes. The PUT body "true" is a JSON
            // boolean.
            Assert.Equal("\"AlveTro LE\"", Http("GET", Url(18104, LE + "/0/FriendlyName/")));
            Http("PUT", Url(18104, LE + "/0/Connected/"), "true");
            Assert.Equal("true", Http("GET", Url(18104, LE + "/0/Connected/")));
            // A failing setup dialog request is answered like the others, and the server stays up.
            Assert.Contains("Key not found", ServerError("GET", Url(18104, LE + "/5/SetupDialog/")).Message);

            // A malformed GUID fails in parsing, and an unknown GUID fails in the driver lookup.
            // The instance list is unchanged by either.
            Assert.Contains("32 digits", ServerError("GET", Url(18104, "Add/not-a-guid/")).Message);
            Assert.Equal("Unknown Driver GUID received", ServerError("GET", Url(18104, "Add/" + Guid.Empty + "/")).Message);
            Assert.Equal("[{\"DriverGUID\":\"" + LE + "\",\"InstanceID\":0}]", Http("GET", Url(18104, "")));
            Assert.Contains("Key not found", ServerError("GET", Url(18104, LE + "/5/Position/")).Message);
            // A default can only name an instance that already exists.
            Assert.Contains("must already exist", ServerError("POST", Url(18104, "Instances/Default/"), "{\"DriverGUID\":\"" + LE + "\",\"InstanceID\":5}").Message);
        }
    }
}
