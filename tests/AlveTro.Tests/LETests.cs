/*
 * Tests the LE driver through simulated devices. Driver snapshots state before creating each
 * driver: the ancestors of the data folder that do not exist yet, and the original bytes of each
 * instance settings file, or null if the file is absent. xUnit builds a new class instance for
 * each test, and Dispose then restores the environment variable, rewrites or deletes each
 * snapshotted file, and removes the recorded folders that are empty. HomedDriver connects and
 * homes first because moves and position reads need a homed device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace AlveTro.Tests
{
    // S6: the LE driver (004) on the stand-in LE device library. Each test names its own simulated
    // devices (PYXISLE_DEVICES) and driver instances, and puts back the variable and the settings files.
    public class LETests : IDisposable
    {
        /// <summary>
        /// This driver's folder under the machine-wide data directory; instance files live here.
        /// </summary>
        static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Jalrobex", "PyxisData", "0ffade69-dfdf-4b74-b8f1-98e33a73ae9d");
        /// <summary>
        /// Captured when the test class is constructed, so Dispose can restore the value this test
        /// found.
        /// </summary>
        readonly string oldDevices = Environment.GetEnvironmentVariable("PYXISLE_DEVICES");
        readonly List<string> createdFolders = new List<string>();
        readonly Dictionary<string, byte[]> savedFiles = new Dictionary<string, byte[]>();

        EvvoMex.AlveTroLE.Rotator Driver(int instance, string devices)
        {
            Environment.SetEnvironmentVariable("PYXISLE_DEVICES", devices);
            // The loop climbs parents until it reaches one that exists, recording the deepest
            // folder first. With only CommonApplicationData present, it records the GUID folder,
            // then PyxisData, then Jalrobex, which lets Dispose delete children before parents.
            for (var dir = new DirectoryInfo(DataFolder); !dir.Exists; dir = dir.Parent)
                createdFolders.Add(dir.FullName);
            string file = SettingsFile(instance);
            // Only the first snapshot per file is kept, so a later Driver call in the same test
            // does not replace the original contents with what the test wrote.
            if (!savedFiles.ContainsKey(file))
                savedFiles[file] = File.Exists(file) ? File.ReadAllBytes(file) : null;
            return new EvvoMex.AlveTroLE.Rotator(instance);
        }

        static string SettingsFile(int instance) => Path.Combine(DataFolder, "Instance-" + instance + ".xml");

        static void WaitWhileMoving(EvvoMex.AlveTroLE.Rotator rot)
        {
            var sw = Stopwatch.StartNew();
            // The wait gives up after 10 seconds, and the assertion after it fails if the rotator
            // is still moving.
            while (rot.IsMoving && sw.Elapsed.TotalSeconds < 10)
                Thread.Sleep(50);
            Assert.False(rot.IsMoving);
        }

        static EvvoMex.AlveTroLE.Rotator HomedDriver(EvvoMex.AlveTroLE.Rotator rot)
        {
            rot.Connected = true;
            rot.Home();
            WaitWhileMoving(rot);
            Assert.True(rot.IsHomed);
            return rot;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PYXISLE_DEVICES", oldDevices);
            foreach (var f in savedFiles)
            {
                // A null snapshot means the file did not exist before the test, so it is deleted
                // instead of rewritten.
                if (f.Value == null) File.Delete(f.Key);
                else File.WriteAllBytes(f.Key, f.Value);
            }
            foreach (string dir in createdFolders)
                if (Directory.Exists(dir) && Directory.GetFileSystemEntries(dir).Length == 0)
                    Directory.Delete(dir);
        }

        [Fact]
        public void S6_ConnectHomeMoveParkAndActions()
        {
            var rot = Driver(9601, "LE-S6");
            // Moving before connecting and homing is refused.
            Assert.Throws<Exception>(() => rot.MoveAbsolute(10));
            HomedDriver(rot);
            rot.MoveAbsolute(90);
            Assert.Equal(90f, rot.TargetPosition, 3);
            WaitWhileMoving(rot);
            Assert.Equal(90f, rot.Position, 3);
            rot.Move(-30);
            WaitWhileMoving(rot);
            // A move of -30 from 90 lands at 60.
            Assert.Equal(60f, rot.Position, 3);
            rot.Action("SetParkPosition", "200");
            Assert.Equal("200", rot.Action("GetParkPosition", ""));
            rot.Park();
            WaitWhileMoving(rot);
            Assert.Equal(200f, rot.Position, 3);
            Assert.Equal("[\"LE-S6\"]", rot.Action("GetJSONArrayOfRotators", ""));
            Assert.Equal("LE-S6", rot.Action("GetSerialNumber", ""));
            Assert.Equal("0", rot.Action("GetErrorState", ""));
            // 7200 is the simulated device's own steps per revolution.
            Assert.Equal("7200", rot.Action("GetStepsPerRev", ""));
            rot.Action("SetBacklashSteps", "42");
            Assert.Equal("42", rot.Action("GetBacklashSteps", ""));
            rot.Action("RestoreDefaults", "");
            // RestoreDefaults resets the backlash value set above.
            Assert.NotEqual("42", rot.Action("GetBacklashSteps", ""));
            Assert.Throws<ApplicationException>(() => rot.Action("Unknown", ""));
            rot.Connected = false;
            Assert.False(rot.Connected);
        }

        [Fact]
        public void FindMyRotatorTakesTheOnlyDeviceOrTheStoredSerial()
        {
            var rot = Driver(9602, "LE-A,LE-B");
            // With two devices attached and no stored serial, connecting is refused with this
            // exact message.
            var err = Assert.Throws<ApplicationException>(() => rot.Connected = true);
            Assert.Equal("The selected rotator is not connected to the PC", err.Message);
            Assert.False(rot.Connected);
            // The chosen serial is stored, so the next connect picks LE-B.
            rot.Action("SetCurrentSerialNumber", "LE-B");
            rot.Connected = true;
            Assert.Equal("LE-B", rot.Action("GetSerialNumber", ""));
            Assert.Equal("[\"LE-A\",\"LE-B\"]", rot.Action("GetJSONArrayOfRotators", ""));

            // The same instance number reads the stored serial LE-B from the instance file. With
            // only LE-C attached, it connects to that single device.
            var only = Driver(9602, "LE-C");
            Assert.Equal("LE-B", only.Action("GetCurrentSerialNumber", ""));
            only.Connected = true;
            Assert.Equal("LE-C", only.Action("GetSerialNumber", ""));
            // The earlier driver reports itself disconnected now that its device is gone from the
            // list.
            Assert.False(rot.Connected); // LE-B is no longer attached
        }

        [Fact]
        public void MovesNeedAHomedErrorFreeDevice()
        {
            var rot = Driver(9603, "LE-GATE");
            rot.Connected = true;
            // Both moves and position reads are refused before homing, with "not homed" in the
            // message.
            Assert.Contains("not homed", Assert.Throws<Exception>(() => rot.Move(10)).Message);
            Assert.Contains("not homed", Assert.Throws<Exception>(() => rot.Position).Message);
            HomedDriver(rot);
            rot.Action("SetZeroOffset", "9000"); // out of the device's range: the device reports an error
            Assert.NotEqual("0", rot.Action("GetErrorState", ""));
            // The message for the current error code comes from GetErrorMessage. Moves and
            // position reads throw exactly that text.
            string message = rot.Action("GetErrorMessage", rot.Action("GetErrorState", ""));
            Assert.Equal(message, Assert.Throws<Exception>(() => rot.MoveAbsolute(10)).Message);
            Assert.Equal(message, Assert.Throws<Exception>(() => rot.Position).Message);
        }

        [Fact]
        public void MoveWrapsOnceAndRefusesPastOneTurn()
        {
            var rot = HomedDriver(Driver(9604, "LE-WRAP"));
            rot.Action("SetZeroOffset", "200"); // sky PA 10 at the home position
            Assert.Equal(10f, rot.Position, 3);
            // From 10, a move of -30 gives -20, which wraps to a target of 340.
            rot.Move(-30);
            Assert.Equal(340f, rot.TargetPosition, 3);
            rot.Halt();
            Assert.False(rot.IsMoving);
            float halted = rot.Position;
            Thread.Sleep(100);
            // After Halt the position stays where it stopped.
            Assert.Equal(halted, rot.Position);
            rot.MoveAbsolute(350);
            WaitWhileMoving(rot);
            // From 350, a move of 30 gives 380, which wraps to 20.
            rot.Move(30);
            Assert.Equal(20f, rot.TargetPosition, 3);
            // Relative moves beyond one turn and absolute targets outside 0..360 are refused.
            Assert.Throws<Exception>(() => rot.Move(361));
            Assert.Throws<Exception>(() => rot.Move(-361));
            Assert.Throws<Exception>(() => rot.MoveAbsolute(-1));
            Assert.Throws<Exception>(() => rot.MoveAbsolute(361));
        }

        [Fact]
        public void ReverseIsTheInverseOfTheDeviceFlag()
        {
            var rot = Driver(9605, "LE-REV");
            rot.Connected = true;
            // The driver's Reverse is the inverse of the flag stored on the device. The loop
            // checks that flag on every simulated device.
            rot.Reverse = true;
            Assert.True(rot.Reverse);
            foreach (Jalrobex.PyxisLE.Rotator device in new Jalrobex.PyxisLE.Rotators().RotatorList)
                Assert.False(device.Reverse);
        }

        [Fact]
        public void ParkPositionWrapsAndIsKeptInTheInstanceFile()
        {
            var rot = Driver(9606, "LE-PARK");
            // 370 is stored as 10 and written to the instance file at once, without waiting for
            // Save.
            rot.ParkPosition = 370;
            Assert.Equal(10f, rot.ParkPosition);
            Assert.True(File.Exists(SettingsFile(9606)));
            // A new driver on the same instance reads 10 back from that file.
            Assert.Equal(10f, Driver(9606, "LE-PARK").ParkPosition);
            // A negative value is read back as -30 unchanged.
            rot.ParkPosition = -30;
            Assert.Equal(-30f, Driver(9606, "LE-PARK").ParkPosition);
            // An instance with no file starts at 0.
            Assert.Equal(0f, Driver(9607, "LE-PARK").ParkPosition);
        }
    }
}
