/*
 * Runs the G3 rotator driver end to end against an in-process HubServer on localhost, each test on
 * its own port. It then checks the hub client pieces directly: transaction id cycling, matching a
 * reply to its transaction, reply parsing, error and timeout handling, and ageing of time-stamped
 * records. WithDriver handles setup and teardown. It starts the hub and points driver instance 96
 * at it through the SetHubConnectionString action. Then it runs the test body, disposes the driver
 * and deletes the instance settings file. WaitUntil polls because homing, moves and disconnects
 * finish after the driver call returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Jalrobex.PyxisG3;
using NodaTime;
using PyxisHub;
using Xunit;

namespace AlveTro.Tests
{
    public class G3Tests
    {
        /// <summary>
        /// Every driver test uses this instance number, so they share one settings file, which
        /// WithDriver deletes after each test.
        /// </summary>
        const int Instance = 96;

        // The G3 driver on the hub stand-in, pointed at it as a user does; its settings file is removed afterwards.
        static void WithDriver(int port, Action<HubServer, EvvoMex.AlveTroG3.Rotator> use)
        {
            // TextWriter.Null discards the hub's log output.
            using (var hub = new HubServer(port, TextWriter.Null))
            {
                hub.Start();
                var rotator = new EvvoMex.AlveTroG3.Rotator(Instance);
                try
                {
                    // The connection string has to be set before any Connected call, so that the
                    // driver reaches this test's port.
                    rotator.Action("SetHubConnectionString", "127.0.0.1:" + port);
                    use(hub, rotator);
                }
                finally
                {
                    // This runs in finally, so a failed assertion still disposes the driver and
                    // removes its settings file.
                    rotator.Dispose();
                    File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                        @"\Jalrobex\PyxisData\" + rotator.DriverGUID + @"\Instance-" + Instance + ".xml");
                }
            }
        }

        static void WaitUntil(Func<bool> condition)
        {
            // The deadline is ten seconds of polling at 50 ms intervals.
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < until)
                Thread.Sleep(50);
            // The condition is checked again after the loop, so a timeout shows up as a failed
            // assertion instead of passing silently.
            Assert.True(condition());
        }

        [Fact]
        public void G3DriverConnectsMovesHomesAndParks()
        {
            WithDriver(19610, (hub, rotator) =>
            {
                rotator.Connected = true;
                Assert.True(rotator.Connected);

                rotator.Home();
                // IsHoming is already true when Home returns, so Home starts the homing without
                // waiting for it to finish.
                Assert.True(rotator.IsHoming);
                WaitUntil(() => !rotator.IsMoving);
                Assert.True(rotator.IsHomed);
                // Homing leaves the position at 0.
                Assert.Equal(0.0, rotator.Position, 2);

                rotator.MoveAbsolute(90);
                Assert.True(rotator.IsMoving);
                Assert.Equal(90.0, rotator.TargetPosition, 2);
                WaitUntil(() => !rotator.IsMoving);
                Assert.Equal(90.0, rotator.Position, 2);

                // A relative move of -100 from 90 gives -10, which wraps to a target of 350.
                rotator.Move(-100);
                Assert.Equal(350.0, rotator.TargetPosition, 2);
                rotator.Halt();
                // Halt clears IsMoving at once, with no wait needed.
                Assert.False(rotator.IsMoving);
                Assert.InRange(rotator.Position, 90f, 350f);

                rotator.ParkPosition = 100;
                Assert.Equal(100.0, rotator.ParkPosition, 2);
                rotator.Park();
                WaitUntil(() => !rotator.IsMoving);
                Assert.Equal(100.0, rotator.Position, 2);

                rotator.Reverse = true;
                Assert.True(rotator.Reverse);
                // A step size of 0.01 degree means 36000 steps make a full turn.
                Assert.Equal(0.01, rotator.StepSize, 4);

                rotator.Connected = false;
                WaitUntil(() => hub.ConnectionCount == 0);
                // Once disconnected, reading the position throws a plain Exception.
                Assert.Throws<Exception>(() => rotator.Position);
            });
        }

        [Fact]
        public void G3DriverAnswersEveryAction()
        {
            WithDriver(19611, (hub, rotator) =>
            {
                rotator.Connected = true;
                // Every setter runs before any getter. Booleans come back as "True"/"False", the
                // form bool.ToString gives.
                var set = new Dictionary<string, string>
                {
                    { "SetDeviceNickname", "Bench" }, { "SetBacklashCompSteps", "25" }, { "SetBacklashCompEnabled", "true" },
                    { "SetLEDBrightness", "80" }, { "SetHomeOnStart", "true" }, { "SetHubComPortName", "/dev/ttyUSB0" },
                    { "SetUseSerialEndpoint", "false" }, { "SetHubNetworkEndpoint", "127.0.0.1" },
                };
                foreach (var action in set)
                    rotator.Action(action.Key, action.Value);

                Assert.Equal("Bench", rotator.Action("GetDeviceNickname", ""));
                Assert.Equal("25", rotator.Action("GetBacklashCompSteps", ""));
                Assert.Equal("True", rotator.Action("GetBacklashCompEnabled", ""));
                Assert.Equal("80", rotator.Action("GetLEDBrightness", ""));
                Assert.Equal("True", rotator.Action("GetHomeOnStart", ""));
                Assert.Equal("/dev/ttyUSB0", rotator.Action("GetCOMPortName", ""));
                Assert.Equal("False", rotator.Action("GetUseSerialEndpoint", ""));
                Assert.Equal("127.0.0.1", rotator.Action("GetHubNetworkEndpoint", ""));
                // The port and firmware values are not set by the test; they come from the hub's
                // own state.
                Assert.Equal("9760", rotator.Action("GetTCPIPPortNumber", ""));
                Assert.Equal("3.2.1", rotator.Action("GetFirmwareVersion", ""));
                Assert.StartsWith("[", rotator.Action("GetJSONArrayOfCOMPorts", ""));

                rotator.Action("HomeDevice", "");
                // As with Home, the action starts homing and returns before it finishes.
                Assert.Equal("True", rotator.Action("GetIsHoming", ""));
                WaitUntil(() => rotator.Action("GetIsHomed", "") == "True");

                // A restart without Home On Start forgets the home.
                rotator.Action("SetHomeOnStart", "false");
                rotator.Action("Reboot", "");
                WaitUntil(() => rotator.Action("GetIsHomed", "") == "False");

                // An error reply from the hub reaches the caller.
                var refused = Assert.Throws<InvalidOperationException>(() => rotator.Action("SetLEDBrightness", "150"));
                Assert.Contains("LED Brightness", refused.Message);
                // An unknown action and CommandString are refused with different exception types.
                Assert.Throws<ApplicationException>(() => rotator.Action("Unknown", ""));
                Assert.Throws<NotSupportedException>(() => rotator.CommandString("X", true));

                // The driver reports itself disconnected at once, while the hub only sees the
                // connection close later.
                rotator.Action("ForceHubDisconnect", "");
                Assert.False(rotator.Connected);
                WaitUntil(() => hub.ConnectionCount == 0);
            });
        }

        [Fact]
        public void SkyPAOffsetShiftsPositionAndMovesBothWaysAcrossZero()
        {
            WithDriver(19612, (hub, rotator) =>
            {
                rotator.Connected = true;
                // The offset is taken at instrument 350: adding 10 makes 360, which wraps to sky
                // 0, the position read below.
                rotator.MoveAbsolute(350);
                WaitUntil(() => !rotator.IsMoving);

                rotator.Action("SetSkyPAOffset", "");
                Assert.Equal(10.0, double.Parse(rotator.Action("GetSkyPAOffset", "")), 2);
                Assert.Equal(0.0, rotator.Position, 2);

                // Sky 20 is instrument 10; the target is reported in sky angle, as the position is.
                rotator.MoveAbsolute(20);
                Assert.Equal(20.0, rotator.TargetPosition, 2);
                WaitUntil(() => !rotator.IsMoving);
                Assert.Equal(20.0, rotator.Position, 2);

                // From sky 20, a move of -30 gives -10, which wraps to a target of 350.
                rotator.Move(-30);
                Assert.Equal(350.0, rotator.TargetPosition, 2);

                rotator.Action("ResetSkyPAOffset", "");
                // After the reset, the offset reads back as the bare string "0".
                Assert.Equal("0", rotator.Action("GetSkyPAOffset", ""));
            });
        }

        [Fact]
        public void HubConnectionIsCountedPerClientAndFailsWithoutHub()
        {
            WithDriver(19613, (hub, rotator) =>
            {
                rotator.Connected = true;
                // A second connect on the same driver must not open another hub connection, so the
                // count stays at 1.
                rotator.Connected = true;
                WaitUntil(() => hub.ConnectionCount == 1);
                rotator.Connected = false;
                WaitUntil(() => hub.ConnectionCount == 0);
                Assert.False(rotator.Connected);

                // No hub on the port: connecting fails and the client is not counted.
                rotator.Action("SetHubConnectionString", "127.0.0.1:19614");
                // Connecting fails, but any exception type is accepted.
                Assert.ThrowsAny<Exception>(() => rotator.Connected = true);
                Assert.False(rotator.Connected);
            });
        }

        // A channel whose hub answers from a script, with the reply handed over in small pieces.
        class ScriptedChannel : ICommunicationChannel
        {
            /// <summary>
            /// The default answer is null, which means the hub stays silent.
            /// </summary>
            public Func<string, string> Answer = command => null;
            /// <summary>
            /// Every command sent is recorded, so tests can check how many went out and what they
            /// were.
            /// </summary>
            public readonly List<string> Sent = new List<string>();
            public event EventHandler<DataReceivedEventArgs> DataReceived;
            public bool IsOpen { get; private set; }
            public void Open() { IsOpen = true; }
            public void Close() { IsOpen = false; }
            public void Dispose() { }

            public void Send(string txData)
            {
                Sent.Add(txData);
                var reply = Answer(txData);
                // Each reply goes out in chunks of five characters, raised synchronously inside
                // Send. The controller must reassemble a reply that arrives across several events
                // before Send returns.
                for (int i = 0; reply != null && i < reply.Length; i += 5)
                    DataReceived(this, new DataReceivedEventArgs(reply.Substring(i, Math.Min(5, reply.Length - i))));
            }
        }

        static Jalrobex.PyxisG3.Rotator ScriptedRotator(ScriptedChannel channel)
        {
            // The generator is capped at 99, and the controller is opened before the rotator uses
            // it.
            var hub = new HubController(channel, new CyclicalTransactionIdGenerator(99));
            hub.Open();
            return new Jalrobex.PyxisG3.Rotator(hub);
        }

        [Fact]
        public void TransactionIdsCycleWithinOneTo99()
        {
            var generator = new CyclicalTransactionIdGenerator(99);
            // A hundred ids run 1..99 and then wrap to 1, never producing 0.
            var ids = Enumerable.Range(0, 100).Select(i => generator.GetNextTransactionId()).ToList();
            Assert.Equal(Enumerable.Range(1, 99), ids.Take(99));
            Assert.Equal(1, ids[99]);
        }

        [Fact]
        public void ReplyIsMatchedToItsTransactionAndBoundAndCached()
        {
            var channel = new ScriptedChannel();
            // The reply begins with a block for transaction 98 reporting step 5. Only the second
            // block carries the request's own id, read from characters 3-4 of the command
            // ("<R101CURRENT>" gives "01"). The expected 7 therefore proves that blocks for other
            // ids are ignored. The two blocks also mix \n and \r\n line endings.
            channel.Answer = command => "!98 1\nCurrent Step = 5\n$\n!" + command.Substring(3, 2) +
                " 1\r\nCurrent Step = 7\r\nCurrent PA = 123456\r\nIs Homed = 1\r\n$\r\n";
            var rotator = ScriptedRotator(channel);

            Assert.Equal(7, rotator.PositionInSteps);
            Assert.Equal(123456, rotator.PositionInInstPA);
            Assert.True(rotator.Homed);
            Assert.False(rotator.Moving);
            // Four properties were read but only one command was sent, because the status reply is
            // cached.
            Assert.Equal(new[] { "<R101CURRENT>" }, channel.Sent);

            // Read again after the status's time to live: fetched anew.
            Thread.Sleep(600);
            Assert.Equal(7, rotator.PositionInSteps);
            Assert.Equal("<R102CURRENT>", channel.Sent.Last());
        }

        [Fact]
        public void ErrorReplyAndSilentHubFailTheCall()
        {
            var channel = new ScriptedChannel();
            // A result flag of 0 marks failure, and the Error line's text becomes the exception
            // message.
            channel.Answer = command => "!" + command.Substring(3, 2) + " 0\nError = Target out of range\n$\n";
            var rotator = ScriptedRotator(channel);
            var refused = Assert.Throws<InvalidOperationException>(() => rotator.MoveToRotator(400000));
            Assert.Contains("Target out of range", refused.Message);

            // If nothing comes back, the call ends in a TimeoutException instead of waiting
            // forever.
            channel.Answer = command => null;
            Assert.Throws<TimeoutException>(() => rotator.Home());
        }

        /// <summary>
        /// A minimal subclass, so a record can be built with a chosen timestamp.
        /// </summary>
        class Record : TimeStampedDataRecord
        {
            public Record(Instant validAt) : base(validAt) { }
        }

        [Fact]
        public void RecordIsOldAfterItsTimeToLiveOrWhenMissing()
        {
            // A null record counts as older than any age.
            Assert.True(((RotatorStatus)null).IsOlderThan(Duration.FromDays(1)));
            // A record stamped 2 s ago is older than 1 s.
            Assert.True(new Record(SystemClock.Instance.GetCurrentInstant() - Duration.FromSeconds(2)).IsOlderThan(Duration.FromSeconds(1)));
            // The binder maps the hub's field labels to properties and reads "1" as true. The
            // bound record is stamped with the current time, so it is not yet a minute old.
            var bound = PropertyBinder.BindProperties<RotatorConfiguration>(new Dictionary<string, string>
                { { "Nickname", "Bench" }, { "Max Steps", "36000" }, { "Is Reversed", "1" } });
            Assert.False(bound.IsOlderThan(Duration.FromMinutes(1)));
            Assert.Equal("Bench", bound.Nickname);
            Assert.Equal(36000, bound.MaximumPosition);
            Assert.True(bound.DirectionReversed);
        }
    }
}
