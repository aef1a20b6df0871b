using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AlveTro.Commander;
using ASCOM.AlveTro;
using Jalrobex.Controls;
using Jalrobex.Interfaces;
using Jalrobex.UI;
using Jalrobex.UpdateChecker;
using Jalrobex.Windows;
using Xunit;

namespace AlveTro.Tests
{
    public class CommanderTests
    {
        /// <summary>
        /// Reads a field of any visibility by name; with a wrong name GetField returns null and the
        /// call throws, failing the test.
        /// </summary>
        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        /// <summary>
        /// Invokes a private event handler with the object itself as sender and empty arguments, as
        /// a click or load event would.
        /// </summary>
        static void Handler(object o, string name) =>
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new object[] { o, EventArgs.Empty });

        /// <summary>
        /// Pumps the message loop while polling every 20 ms for up to 10 seconds, so work posted
        /// back to the UI thread can finish; the final assert fails the test on timeout.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < until) { Application.DoEvents(); Thread.Sleep(20); }
            Assert.True(condition());
        }

        /// <summary>
        /// Answers the message boxes and error boxes that open on any thread (Yes where offered, else the
        /// first button) and keeps their messages.
        /// </summary>
        sealed class Dialogs : IDisposable
        {
            /// <summary>
            /// Added to under a lock from timer threads.
            /// </summary>
            public readonly List<string> Texts = new List<string>();
            /// <summary>
            /// Remembers the forms already handled, so a box that stays open across ticks is
            /// recorded and clicked only once.
            /// </summary>
            readonly HashSet<Form> answered = new HashSet<Form>();
            readonly System.Threading.Timer timer;

            /// <summary>
            /// Ticks on a thread-pool thread every 50 ms, starting 50 ms after construction.
            /// </summary>
            public Dialogs() { timer = new System.Threading.Timer(_ => Tick(), null, 50, 50); }

            public static List<Form> Open()
            {
                // Error boxes are matched by type and message boxes by the type name
                // MessageBoxForm; if OpenForms changes during enumeration, the catch returns an
                // empty list and the next tick tries again.
                try { return Application.OpenForms.Cast<Form>().Where(f => f is CustomErrorBox || f.GetType().Name == "MessageBoxForm").ToList(); }
                catch (InvalidOperationException) { return new List<Form>(); }
            }

            void Tick()
            {
                // The lock keeps two overlapping timer callbacks from handling the same form.
                lock (answered)
                    foreach (var form in Open().Where(f => f.IsHandleCreated && answered.Add(f)))
                    {
                        var box = form as CustomErrorBox;
                        // An error box gives its text through its first Label, a message box
                        // through its private msgbox_text field.
                        lock (Texts) Texts.Add(box != null ? box.Controls.OfType<Label>().First().Text : (string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form));
                        var buttons = form.Controls.OfType<Button>().ToList();
                        // Prefers Yes, ignoring the & mnemonic marker; otherwise clicks the first
                        // button.
                        var button = buttons.FirstOrDefault(b => b.Text.Replace("&", "") == "Yes") ?? buttons.First();
                        // The click is posted to the form's own thread with BeginInvoke, because
                        // the timer thread must not touch the control.
                        form.BeginInvoke(new Action(button.PerformClick));
                    }
            }

            /// <summary>
            /// Stopping the timer means boxes opened after disposal stay unanswered.
            /// </summary>
            public void Dispose() => timer.Dispose();
        }

        /// <summary>Serves one version document per product on 127.0.0.1 until disposed.</summary>
        sealed class VersionServer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// A fixed port shared by the M2 and M3 tests, so only one VersionServer can exist at a
            /// time.
            /// </summary>
            public const string Address = "http://127.0.0.1:18341/";

            public VersionServer(Dictionary<string, string> versions)
            {
                listener.Prefixes.Add(Address);
                listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var context = listener.GetContext();
                            // Maps a path such as /PyxisPrograms.xml to the key PyxisPrograms.
                            var product = context.Request.Url.AbsolutePath.Trim('/').Replace(".xml", "");
                            string version;
                            // A HEAD request finds any file; a download (GET) finds only the version documents.
                            context.Response.StatusCode = versions.TryGetValue(product, out version) || context.Request.HttpMethod == "HEAD" ? 200 : 404;
                            // Only a known product gets a body: a VersionInfo document whose URL
                            // points back here at <product>.bin. A GET for /PyxisFirmware.bin
                            // keeps its .bin, misses the dictionary and gets a 404 with an empty
                            // body.
                            var body = Encoding.UTF8.GetBytes(version == null ? "" :
                                "<VersionInfo><Version>" + version + "</Version><URL>" + Address + product + ".bin</URL></VersionInfo>");
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            // Closing the response sends it to the client.
                            context.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose() => listener.Close();
        }

        [Fact]
        public void M1_MainFormConnectsHomesShowsPanelsAndDisconnects()
        {
            // Registers the COM objects so the main form can list and create the driver; the
            // finally block unregisters them even when an assert fails.
            Server.LoadComObjectAssemblies();
            Server.RegisterObjects();
            try
            {
                using (var form = new MainForm())
                {
                    var rotators = Field<ToolStripMenuItem>(form, "toolStripMenuItemRotators").DropDownItems;
                    // The hub rotator entry must be present and already checked as the chosen
                    // rotator.
                    Assert.Contains(rotators.Cast<ToolStripMenuItem>(), i => (string)i.Tag == "tshub:ASCOM.PyxisUniversal.Rotator" && i.Checked);

                    var control = Field<RotatorControl>(form, "rotatorControl");
                    Handler(form, "connectToolStripMenuItem_Click");
                    Assert.True(control.myRot.Connected);
                    Assert.Equal(PyxisModels.V3, control.myRot.Model);

                    // Moving to 40 first makes homing observable: afterwards the mechanical
                    // position must be back at 0 within one decimal.
                    control.myRot.MoveAbsolute(40);
                    WaitFor(() => !control.myRot.IsMoving);
                    Handler(form, "homeRotatorToolStripMenuItem_Click");
                    WaitFor(() => !control.myRot.IsHoming && !control.myRot.IsMoving);
                    Assert.True(control.myRot.IsHomed);
                    Assert.Equal(0f, control.myRot.MechanicalPosition, 1);

                    // A saved View choice is applied to the panels when the window loads.
                    var settings = typeof(MainForm).Assembly.GetType("AlveTro.Commander.Properties.Settings").GetProperty("Default").GetValue(null);
                    // With DisplayRotator off, Form1_Load hides the graphic, so the height
                    // measured next is the compact one.
                    settings.GetType().GetProperty("DisplayRotator").SetValue(settings, false);
                    Handler(form, "Form1_Load");
                    var withoutGraphic = form.Height;
                    // Show all turns the graphic back on and must make the window taller.
                    Handler(form, "showAllToolStripMenuItem_Click_1");
                    Assert.True(Field<ToolStripMenuItem>(form, "rotatorGraphicToolStripMenuItem").Checked);
                    Assert.True(form.Height > withoutGraphic);
                    // Unchecking the menu item alone must shrink the window to exactly the compact
                    // height; the second Show all restores the panels.
                    Field<ToolStripMenuItem>(form, "rotatorGraphicToolStripMenuItem").Checked = false;
                    Assert.Equal(withoutGraphic, form.Height);
                    Handler(form, "showAllToolStripMenuItem_Click_1");

                    Handler(form, "disconnectRotToolStripMenuItem_Click");
                    Assert.False(control.myRot.Connected);
                    // Refreshing status after the disconnect must clear the control's own
                    // connected flag.
                    control.updateStatusRot();
                    Assert.False(control.rotConnected);

                    // A rotator that cannot be reached: a status tick reports the failure before it arms the timer for
                    // the next one, so ticks never overlap. The tick is run here as the timer runs it, with the timer
                    // itself stopped.
                    var statusTimer = typeof(MainForm).GetField("statusUpdateTimer", BindingFlags.Instance | BindingFlags.NonPublic);
                    // The live timer is swapped for one created without a schedule, which never
                    // fires, and then disposed, so only the Callback invoked below runs.
                    var timer = (System.Threading.Timer)statusTimer.GetValue(form);
                    statusTimer.SetValue(form, new System.Threading.Timer(_ => { }));
                    timer.Dispose();
                    // Reading Handle makes sure the window handle exists before the callback runs.
                    Assert.NotEqual(IntPtr.Zero, form.Handle);
                    var driver = control.myRot;
                    // Reading Connected on this device throws the given Failure.
                    var unreachable = new Gen1 { Failure = new InvalidOperationException("The rotator does not answer") };
                    control.myRot = unreachable;
                    using (var dialogs = new Dialogs())
                    {
                        // Runs one status tick by hand on this thread; Dialogs answers the error
                        // box it raises.
                        typeof(MainForm).GetMethod("Callback", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null });
                        Assert.Equal(new[] { "Status Updater Error: The rotator does not answer" }, dialogs.Texts);
                        // With Failure cleared, later status reads succeed while the test waits
                        // for the box to close.
                        unreachable.Failure = null;
                        WaitFor(() => Dialogs.Open().Count == 0);
                    }
                    // The real driver is put back before the form is disposed.
                    control.myRot = driver;
                }
            }
            finally
            {
                Server.UnregisterObjects();
            }
        }

        [Theory]
        [InlineData("9.0.0.0", true)]
        [InlineData(null, false)]
        [InlineData("0.9.0.0", false)]
        public void M2_UpdateCheckComparesTheServedVersionWithTheProgram(string served, bool newer)
        {
            var program = typeof(MainForm).Assembly;
            // A null row uses the program's own version, so an equal version must not count as
            // newer.
            served = served ?? program.GetName().Version.ToString();
            using (new VersionServer(new Dictionary<string, string> { { "PyxisPrograms", served } }))
            {
                var checker = new NewVersionChecker { UpdateServer = VersionServer.Address };
                CheckResult result = null;
                // The result arrives as the event sender, possibly on another thread, so the test
                // polls for it.
                checker.NewVersionDetected += (sender, e) => result = (CheckResult)sender;
                checker.CheckForNewVersion(program, "PyxisPrograms");
                WaitFor(() => result != null);
                Assert.True(result.CheckSuccessful);
                Assert.Equal(newer, result.NewVersionAvailable);
                Assert.Equal(served, result.NewVersion.ToString());
                // The download URL is taken from the document the server built.
                Assert.Equal(VersionServer.Address + "PyxisPrograms.bin", result.URL);
            }
        }

        [Fact]
        public void M2_UnreachableUpdateServerFailsTheCheck()
        {
            // Nothing listens on port 18342, so the check must report failure and not a new
            // version.
            var checker = new NewVersionChecker { UpdateServer = "http://127.0.0.1:18342/" };
            CheckResult result = null;
            checker.NewVersionDetected += (sender, e) => result = (CheckResult)sender;
            checker.CheckForNewVersion(typeof(MainForm).Assembly, "PyxisPrograms");
            WaitFor(() => result != null);
            Assert.False(result.CheckSuccessful);
            Assert.False(result.NewVersionAvailable);
        }

        /// <summary>A Gen1 device that reports its firmware version and its serial port; with Failure set it cannot be reached.</summary>
        class Gen1 : IPyxis
        {
            /// <summary>
            /// When set, reading Connected throws it, so the device behaves as one that cannot be
            /// reached.
            /// </summary>
            public Exception Failure;
            bool connected;
            public bool Connected { get => Failure == null ? connected : throw Failure; set => connected = value; }
            public PyxisModels Model => PyxisModels.Gen1_Rotator;
            /// <summary>
            /// Answers only the three actions it lists; any other name throws
            /// NotSupportedException.
            /// </summary>
            public string Action(string actionName, string actionParameters) =>
                actionName == "GetFirmwareVersion" ? "3.1.0" : actionName == "GetCOMPortName" ? "COM9" : actionName == "ForceHubDisconnect" ? "" : throw new NotSupportedException(actionName);
            public string Description => null; public string DriverInfo => null; public string DriverVersion => null; public string Name => "Gen1";
            public IList<string> SupportedActions => new List<string> { "GetFirmwareVersion", "GetCOMPortName", "ForceHubDisconnect" };
            public void CommandBlind(string command, bool raw) { } public bool CommandBool(string command, bool raw) => false;
            public string CommandString(string command, bool raw) => null; public void SetupDialog() { }
            public bool CanReverse => false; public bool IsHomed => true; public bool IsHoming => false; public bool IsMoving => false;
            public float Position => 0; public float MechanicalPosition => 0; public bool Reverse { get; set; }
            public float StepSize => 1; public float TargetPosition => 0;
            public void Home() { } public void Park() { } public void Halt() { } public void Move(float deltaDegrees) { }
            public void MoveAbsolute(float position) { } public void MoveMechanical(float position) { } public void Sync(float position) { }
            public void Dispose() { }
        }

        [Fact]
        public void M3_FirmwareAssistantShowsInstalledAndLatestFirmware()
        {
            using (new VersionServer(new Dictionary<string, string> { { "PyxisFirmware", "3.2.1.0" } }))
            using (var assistant = new Firmware_Upgrade_Assistant(new Gen1()))
            {
                // NVC is the assistant's private checker; redirecting it makes the load query the
                // local server.
                Field<NewVersionChecker>(assistant, "NVC").UpdateServer = VersionServer.Address;
                Handler(assistant, "Firmware_Upgrade_Assistant_Load");
                // The device's three-part firmware version 3.1.0 is shown with four parts as
                // 3.1.0.0.
                Assert.Equal("3.1.0.0", Field<Label>(assistant, "CurrentFirmLBL").Text);
                Assert.Equal("3.2.1.0", Field<Label>(assistant, "NewFirmLBL").Text);
            }
        }

        [Fact]
        public void M3_FailedDownloadEmptyUploadAndFailedResetAreReported()
        {
            using (new VersionServer(new Dictionary<string, string> { { "PyxisFirmware", "3.2.1.0" } }))
            using (var assistant = new Firmware_Upgrade_Assistant(new Gen1()))
            using (var dialogs = new Dialogs())
            {
                Field<NewVersionChecker>(assistant, "NVC").UpdateServer = VersionServer.Address;
                try
                {
                    // The server finds the hex file but its download fails: no upload of a missing file is offered.
                    Handler(assistant, "AutoDownloadBtn_Click");
                    // The download runs in the background; waiting until the label leaves
                    // Downloading... catches its final state.
                    WaitFor(() => Field<Label>(assistant, "DownloadingLBL").Text != "Downloading...");
                    Assert.Equal("Download Failed!", Field<Label>(assistant, "DownloadingLBL").Text);
                    // Upload stays disabled, and download is enabled again for another try.
                    Assert.False(Field<Button>(assistant, "UploadNowBtn").Enabled);
                    Assert.True(Field<Button>(assistant, "AutoDownloadBtn").Enabled);
                }
                finally
                {
                    // Removes whatever the failed download left at the destination path, even if
                    // an assert above failed.
                    File.Delete(Field<string>(assistant, "hexFileDestPath"));
                }

                // Upload without a file only says so; the assistant may still be closed.
                Handler(assistant, "UploadNowBtn_Click");
                // No upload is started, so no upload in progress holds the assistant open.
                Assert.False(Field<bool>(assistant, "uploadInProgress"));

                // The device's serial port cannot be opened: the reset is reported as failed and the assistant stays open.
                Handler(assistant, "FactoryReset_Click");
                // Waits until Dialogs has answered every box the reset opened.
                WaitFor(() => Dialogs.Open().Count == 0);
                Assert.DoesNotContain("Reset complete.", dialogs.Texts);
                // The last recorded message must be the failure report.
                Assert.StartsWith("An error occurred during factory reset.", dialogs.Texts.Last());
                Assert.False(assistant.IsDisposed);
            }
        }
    }
}
