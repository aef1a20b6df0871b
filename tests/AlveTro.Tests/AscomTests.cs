/*
 * Exercises the ASCOM rotator driver from several sides: the offset and wrap-around arithmetic of
 * RotatorBase through a subclass that never moves, the simulator's moves, halts, homing and
 * parking, COM registration through Server and through the server executable run under mono,
 * client counting on the device that PyxisManager holds for index 0, the setup dialog's instance
 * tabs, and the installer class found by reflection. Tests that register COM objects or add a
 * rotator undo it in a finally block, so the next test finds the state it expects. Moves finish in
 * the background, so tests that move poll with WaitWhileMoving before reading positions.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ASCOM.AlveTro;
using ASCOM.Utilities;
using Jalrobex.Interfaces;
using Pyxis.DeviceManager;
using Xunit;

namespace AlveTro.Tests
{
    public class AscomTests
    {
        /// <summary>
        /// ProgID under which the server registers its first rotator; an added instance registers
        /// as this string followed by its key, as the setup-tab test checks.
        /// </summary>
        const string DefaultProgId = "ASCOM.PyxisUniversal.Rotator";

        /// <summary>
        /// Polls the flag until it clears or ten seconds pass and then asserts that it is clear, so
        /// a move that never ends fails the test instead of hanging it. The 50 ms sleep before the
        /// first poll gives a move that was just asked for time to set its flag; after that the
        /// flag is polled every 20 ms.
        /// </summary>
        static void WaitWhileMoving(Func<bool> moving)
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            Thread.Sleep(50);
            while (moving() && DateTime.UtcNow < until) Thread.Sleep(20);
            Assert.False(moving());
        }

        /// <summary>
        /// Reads the ASCOM profile's list of registered rotators, whose entries are key-value pairs
        /// keyed by ProgID, so that a test can check whether a ProgID is present or gone.
        /// </summary>
        static string[] RegisteredProgIds()
        {
            using (var profile = new Profile())
                return profile.RegisteredDevices("Rotator").Cast<KeyValuePair>().Select(o => o.Key).ToArray();
        }

        /// <summary>
        /// Runs the server executable from the test output folder under mono with one switch, waits
        /// up to 60 s for it to exit (the assert fails the test otherwise) and returns its exit
        /// code, which the callers require to be 0.
        /// </summary>
        static int RunServer(string argument)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ASCOM.AlveTro.exe");
            using (var p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + argument) { UseShellExecute = false }))
            {
                Assert.True(p.WaitForExit(60000));
                return p.ExitCode;
            }
        }

        /// <summary>
        /// A RotatorBase whose mechanical position is a settable field and whose MoveMechanical
        /// only records its target, so the base class's conversion between sky and mechanical
        /// angles can be checked without any motion.
        /// </summary>
        class Mechanics : RotatorBase
        {
            public float Mechanical, Moved;
            public override float Offset { get; set; }
            public override float MechanicalPosition => Mechanical;
            public override void MoveMechanical(float position) => Moved = position;
        }

        [Fact]
        public void RotatorBaseWrapsPositionOffsetAndSync()
        {
            // Mechanical 350 plus offset 20 is 370, which wraps to 10; MoveAbsolute(5) asks for 5
            // - 20 = -15, which wraps to mechanical 345; with offset -20, MoveAbsolute(350) gives
            // 350 + 20 = 370, which wraps to 10.
            var r = new Mechanics { Mechanical = 350, Offset = 20 };
            Assert.Equal(10f, r.Position, 3);
            r.MoveAbsolute(5);
            Assert.Equal(345f, r.Moved, 3);
            r.Offset = -20;
            r.MoveAbsolute(350);
            Assert.Equal(10f, r.Moved, 3);
            // Sync while the mechanics still read 350 makes the offset 5 - 350 = -345, the same
            // angle as +15, so moving the mechanics to 0 then reads as 15.
            r.Sync(5);
            Assert.Equal(5f, r.Position, 3);
            r.Mechanical = 0;
            Assert.Equal(15f, r.Position, 3);
        }

        [Fact]
        public void A1_SimulatorMovesSyncsHomesAndParks()
        {
            using (var rot = new AlveTro.Sim.Rotator(7))
            {
                // Assert.Throws matches the exact type, so Halt while disconnected must throw a
                // plain Exception, not a subclass of it.
                Assert.Throws<Exception>(() => rot.Halt());
                rot.Connected = true;
                rot.MoveAbsolute(10);
                // IsMoving is already true when MoveAbsolute returns; the move runs in the
                // background and WaitWhileMoving waits it out.
                Assert.True(rot.IsMoving);
                WaitWhileMoving(() => rot.IsMoving);
                Assert.Equal(10f, rot.Position, 2);
                rot.Move(-4);
                WaitWhileMoving(() => rot.IsMoving);
                rot.MoveMechanical(8);
                // A halt right after a move starts stops it short, so the mechanics end somewhere
                // other than 8.
                rot.Halt();
                WaitWhileMoving(() => rot.IsMoving);
                Assert.NotEqual(8f, rot.MechanicalPosition);
                // A halt not yet carried out gives way to the next move.
                rot.MoveMechanical(9);
                rot.Halt();
                rot.MoveMechanical(7);
                WaitWhileMoving(() => rot.IsMoving);
                Assert.Equal(7f, rot.MechanicalPosition, 2);

                rot.Sync(100);
                Assert.Equal(100f, rot.Position, 2);
                rot.MoveAbsolute(102);
                // TargetPosition reports the requested angle while the move is still under way.
                Assert.Equal(102f, rot.TargetPosition, 2);
                WaitWhileMoving(() => rot.IsMoving);
                Assert.Equal(102f, rot.Position, 2);

                // A pending halt gives way to a Home too.
                rot.MoveAbsolute(110);
                rot.Halt();
                rot.Home();
                // Home starts at once: the rotator reads as not homed and homing until it ends at
                // mechanical 0.
                Assert.False(rot.IsHomed);
                Assert.True(rot.IsHoming);
                WaitWhileMoving(() => rot.IsHoming);
                Assert.True(rot.IsHomed);
                Assert.Equal(0f, rot.MechanicalPosition, 2);

                // ParkPosition is a mechanical angle: the offset set by the earlier Sync is
                // nonzero, yet the park ends at mechanical 3.
                rot.ParkPosition = 3;
                rot.Park();
                WaitWhileMoving(() => rot.IsMoving);
                Assert.Equal(3f, rot.MechanicalPosition, 2);
                rot.Reverse = true;
                Assert.True(rot.Reverse);
                rot.Connected = false;
            }
        }

        [Fact]
        public void SimulatorRejectsOutOfRangeMoves()
        {
            using (var rot = new AlveTro.Sim.Rotator(7))
            {
                rot.Connected = true;
                // The simulator checks ranges itself: a mechanical target of 370 and a relative
                // move of -400 must throw ArgumentOutOfRangeException, and an action name it does
                // not know must throw ApplicationException.
                Assert.Throws<ArgumentOutOfRangeException>(() => rot.MoveMechanical(370));
                Assert.Throws<ArgumentOutOfRangeException>(() => rot.Move(-400));
                Assert.Throws<ApplicationException>(() => rot.Action("Unknown", ""));
                rot.Connected = false;
            }
        }

        [Fact]
        public void A2_DriverObjectByProgIdForwardsToItsSimulator()
        {
            // Registers the COM classes in-process so that the DriverAccess wrapper can create the
            // driver by ProgID; the finally block unregisters them even when an assert fails.
            Server.LoadComObjectAssemblies();
            Server.RegisterObjects();
            try
            {
                var rot = new ASCOM.Standard.COM.DriverAccess.Rotator(DefaultProgId);
                rot.Connected = true;
                // Connecting through COM connects the device that PyxisManager holds for index 0,
                // the same device the client-counting test uses.
                Assert.True(PyxisManager.GetConnectionManager(0).Pyxis.Connected);
                Assert.Equal("V3", rot.Action("GetModel", ""));
                Assert.Equal("True", rot.Action("IsHomed", ""));
                Assert.Equal("Rotator Simulator", rot.Action("GetDeviceNickname", ""));

                // Sync(265) then MoveAbsolute(-90), and -90 wraps to 270; Move(725) is relative,
                // so 270 + 725 = 995 and 995 - 720 = 275.
                rot.Sync(265);
                rot.MoveAbsolute(-90);
                WaitWhileMoving(() => rot.IsMoving);
                Assert.Equal(270f, rot.Position, 2);
                rot.Move(725);
                WaitWhileMoving(() => rot.IsMoving);
                Assert.Equal(275f, rot.Position, 2);

                rot.Connected = false;
                Assert.False(PyxisManager.GetConnectionManager(0).Pyxis.Connected);
                rot.Dispose();
            }
            finally
            {
                Server.UnregisterObjects();
            }
            // Once the classes are unregistered the ProgID no longer resolves, and creating the
            // wrapper throws a COMException.
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => new ASCOM.Standard.COM.DriverAccess.Rotator(DefaultProgId));
        }

        [Fact]
        public void ClientCountingConnectsForFirstAndDisconnectsAfterLast()
        {
            var device = PyxisManager.GetConnectionManager(0).Pyxis;
            // Both clients use index 0 and so share one device, which stays connected while any
            // client is connected and disconnects when the last one lets go.
            var first = new ASCOM.AlveTro.Instance.Rotator(0);
            var second = new ASCOM.AlveTro.Instance.Rotator(0);
            // Reading a member before Connected is set throws NotConnectedException.
            Assert.Throws<EvvoMex.Utilities.NotConnectedException>(() => first.IsMoving);

            first.Connected = true;
            second.Connected = true;
            Assert.True(device.Connected);
            first.Connected = false;
            Assert.False(first.Connected);
            Assert.True(device.Connected);
            // Dispose counts as this client disconnecting, and it was the last one connected, so
            // the device disconnects.
            second.Dispose();
            Assert.False(device.Connected);

            // A disposed client leaves the shared device working for the next one.
            first.Connected = true;
            first.Sync(0);
            first.MoveAbsolute(1);
            WaitWhileMoving(() => first.IsMoving);
            Assert.Equal(1f, first.Position, 2);
            first.Connected = false;
        }

        [Fact]
        public void A3_SetupShowsATabPerInstanceAndRegistersAddedOnes()
        {
            // The test relies on index 0 being impossible to remove.
            Assert.Throws<InvalidOperationException>(() => PyxisManager.RemoveRotator(0));
            var count = PyxisManager.Count;
            var keys = PyxisManager.GetRotators().GetKeys();
            PyxisManager.AddRotator(Guid.NewGuid());
            // The new rotator's key is the one key that was not there before; Single fails the
            // test if the add produced none or more than one.
            var key = PyxisManager.GetRotators().GetKeys().Except(keys).Single();
            try
            {
                Assert.Equal(count + 1, PyxisManager.Count);
                Server.LoadComObjectAssemblies();
                Server.RegisterObjects();
                // An added instance is registered under the default ProgID with its key appended.
                Assert.Contains(DefaultProgId + key, RegisteredProgIds());

                using (var setup = new InterfaceSetup(key))
                {
                    // Show creates the form, and DoEvents processes its pending messages before
                    // the tab control is looked up among all nested controls.
                    setup.Show();
                    Application.DoEvents();
                    var tabs = (TabControl)setup.Controls.Find("tabControlInstances", true)[0];
                    Assert.Equal(PyxisManager.GetRotators().Count, tabs.TabPages.Count);
                    // The dialog opens on the tab of the key it was given.
                    Assert.Equal("Jalrobex Pyxis Simulator (" + key + ")", tabs.SelectedTab.Text);
                    setup.Close();
                }
            }
            finally
            {
                // Unregisters the COM classes and removes the added rotator even when an assert
                // fails; the asserts after the block confirm that both are gone.
                Server.UnregisterObjects();
                PyxisManager.RemoveRotator(key);
            }
            Assert.DoesNotContain(DefaultProgId + key, RegisteredProgIds());
            Assert.Equal(count, PyxisManager.Count);
        }

        [Fact]
        public void A4_ServerRegisterAndUnregister()
        {
            try
            {
                // Registration goes through the real executable, and its result is checked twice:
                // by a zero exit code and by reading the ASCOM profile afterwards.
                Assert.Equal(0, RunServer("/register"));
                Assert.Contains(DefaultProgId, RegisteredProgIds());
                using (var rot = new ASCOM.Standard.COM.DriverAccess.Rotator(DefaultProgId))
                    Assert.Equal("Jalrobex Pyxis Simulator", rot.Name);
            }
            finally
            {
                Assert.Equal(0, RunServer("/unregister"));
            }
            Assert.DoesNotContain(DefaultProgId, RegisteredProgIds());
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => new ASCOM.Standard.COM.DriverAccess.Rotator(DefaultProgId));
        }

        [Fact]
        public void A5_InstallerActionsStartRegasmWhichIsMissingHere()
        {
            // The installer is found in the exe as an install tool finds it; regasm exists on Windows only.
            var type = typeof(Server).Assembly.GetTypes().Single(t => t.GetCustomAttributes(typeof(RunInstallerAttribute), false).Any(a => ((RunInstallerAttribute)a).RunInstaller));
            var installer = Activator.CreateInstance(type);
            foreach (string action in new[] { "Install", "Uninstall" })
            {
                // MethodInfo.Invoke wraps whatever the installer action throws in
                // TargetInvocationException, so the test unwraps it and requires the inner
                // exception to be a Win32Exception; an empty Hashtable is passed as the
                // saved-state argument.
                var error = Assert.Throws<TargetInvocationException>(() => type.GetMethod(action).Invoke(installer, new object[] { new Hashtable() }));
                Assert.IsType<Win32Exception>(error.InnerException);
            }
        }
    }
}
