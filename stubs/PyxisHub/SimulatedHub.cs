// Stands in for the Pyxis G3 hub (a device): the hub H28 and its rotator R1, whose settings are
// kept as the SET commands write them and which moves over time at its maximum speed.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace PyxisHub
{
    class SimulatedHub
    {
        const int MaxSteps = 36000;          // steps per turn
        const int MaxSpeed = 12000;          // steps per second
        const int ThousandthsPerTurn = 360000;

        static readonly string[] Commands =
        {
            "CURRENT", "CONFIG", "DOMOVE", "DOMOVA", "DOHOME", "DOHALT", "DOPARK",
            "SETHOS", "SETREV", "SETPRK", "SETNCK", "SETBLS", "SETBLE", "SETLED", "RESETH"
        };

        readonly object lockObj = new object();
        readonly Stopwatch clock = Stopwatch.StartNew();
        TimeSpan lastUpdate;

        // Rotator R1
        double position = MaxSteps / 4;
        int target = MaxSteps / 4;
        bool homing;
        bool homed;
        string nickname = "Pyxis G3";
        bool backlashEnabled;
        int backlashSteps;
        bool homeOnStart;
        bool reversed;
        int parkPosition;

        // Hub H28
        const string FirmwareVersion = "3.2.1";
        int ledBrightness = 50;

        /// <summary>
        /// Answers one command (the text between '&lt;' and '&gt;'); null when it carries no
        /// transaction id to answer to.
        /// </summary>
        public string Answer(string frame)
        {
            int i = 0;
            while (i < frame.Length && char.IsLetter(frame[i]))
                i++;
            int digitsStart = i;
            while (i < frame.Length && char.IsDigit(frame[i]))
                i++;
            if (digitsStart == 0 || i - digitsStart < 3)
                return null;

            string deviceClass = frame.Substring(0, digitsStart);
            int index = int.Parse(frame.Substring(digitsStart, i - digitsStart - 2), CultureInfo.InvariantCulture);
            int txid = int.Parse(frame.Substring(i - 2, 2), CultureInfo.InvariantCulture);
            string rest = frame.Substring(i);
            string command = Array.Find(Commands, c => rest.StartsWith(c, StringComparison.Ordinal));
            string parameter = command == null ? "" : rest.Substring(command.Length);

            lock (lockObj)
            {
                Update();
                try
                {
                    if (deviceClass == "R" && index == 1)
                        return RotatorCommand(txid, command, parameter);
                    if (deviceClass == "H" && index == 28)
                        return HubCommand(txid, command, parameter);
                    return Error(txid, "Unknown device " + deviceClass + index);
                }
                catch (ArgumentException e)
                {
                    return Error(txid, e.Message);
                }
            }
        }

        string RotatorCommand(int txid, string command, string parameter)
        {
            switch (command)
            {
                case "CURRENT":
                    int step = (int)Math.Round(position);
                    return Reply(txid, 1,
                        "Current Step", step,
                        "Target Step", target,
                        "Current PA", ToThousandths(step),
                        "Target PA", ToThousandths(target),
                        "Is Moving", Flag(step != target),
                        "Is Homing", Flag(homing),
                        "Is Homed", Flag(homed));
                case "CONFIG":
                    return Reply(txid, 2,
                        "Nickname", nickname,
                        "Max Steps", MaxSteps,
                        "Is Backlash Compensating", Flag(backlashEnabled),
                        "Backlash Steps", backlashSteps,
                        "PA Offset", 0,
                        "Home On Start", Flag(homeOnStart),
                        "Is Reversed", Flag(reversed),
                        "Max Speed", MaxSpeed,
                        "Park Position", parkPosition);
                case "DOMOVE":
                    MoveTo(ParseBool(parameter, "Direction") ? 0 : MaxSteps);
                    return Reply(txid, 3);
                case "DOMOVA":
                    int angle = ParseInt(parameter, "Target", 0, ThousandthsPerTurn);
                    MoveTo((int)Math.Round((double)angle * MaxSteps / ThousandthsPerTurn));
                    return Reply(txid, 3);
                case "DOHOME":
                    MoveTo(0);
                    homing = true;
                    return Reply(txid, 3);
                case "DOHALT":
                    MoveTo((int)Math.Round(position));
                    position = target;
                    return Reply(txid, 3);
                case "DOPARK":
                    int park = (parkPosition % ThousandthsPerTurn + ThousandthsPerTurn) % ThousandthsPerTurn;
                    MoveTo((int)Math.Round((double)park * MaxSteps / ThousandthsPerTurn));
                    return Reply(txid, 3);
                case "SETHOS":
                    homeOnStart = ParseBool(parameter, "Home On Start");
                    return Reply(txid, 99);
                case "SETREV":
                    reversed = ParseBool(parameter, "Is Reversed");
                    return Reply(txid, 99);
                case "SETPRK":
                    parkPosition = ParseInt(parameter, "Park Position", -ThousandthsPerTurn, ThousandthsPerTurn);
                    return Reply(txid, 99);
                case "SETNCK":
                    nickname = parameter;
                    return Reply(txid, 99);
                case "SETBLS":
                    backlashSteps = ParseInt(parameter, "Backlash Steps", 0, MaxSteps);
                    return Reply(txid, 99);
                case "SETBLE":
                    backlashEnabled = ParseBool(parameter, "Is Backlash Compensating");
                    return Reply(txid, 99);
                default:
                    return Error(txid, "Unknown command for R1");
            }
        }

        string HubCommand(int txid, string command, string parameter)
        {
            switch (command)
            {
                case "CONFIG":
                    return Reply(txid, 2, "Firmware Version", FirmwareVersion, "LED Brightness", ledBrightness);
                case "SETLED":
                    ledBrightness = ParseInt(parameter, "LED Brightness", 0, 100);
                    return Reply(txid, 99);
                case "RESETH":
                    // A restart stops the rotator and forgets that it was homed; with Home On Start
                    // set it homes again.
                    MoveTo((int)Math.Round(position));
                    position = target;
                    homed = false;
                    if (homeOnStart)
                    {
                        MoveTo(0);
                        homing = true;
                    }
                    return Reply(txid, 99);
                default:
                    return Error(txid, "Unknown command for H28");
            }
        }

        void MoveTo(int step)
        {
            target = step;
            homing = false;
        }

        /// <summary>
        /// Advances the rotator by the time passed since the last command.
        /// </summary>
        void Update()
        {
            var now = clock.Elapsed;
            double reach = (now - lastUpdate).TotalSeconds * MaxSpeed;
            lastUpdate = now;

            if (Math.Abs(target - position) <= reach)
                position = target;
            else
                position += Math.Sign(target - position) * reach;

            if (homing && position == target)
            {
                homing = false;
                homed = true;
            }
        }

        static int ToThousandths(int step)
        {
            return (int)((long)step * ThousandthsPerTurn / MaxSteps);
        }

        static int Flag(bool value)
        {
            return value ? 1 : 0;
        }

        static bool ParseBool(string text, string name)
        {
            if (text == "0" || text == "1")
                return text == "1";
            throw new ArgumentException(name + " must be 0 or 1");
        }

        static int ParseInt(string text, string name, int min, int max)
        {
            int value;
            if (!int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value) || value < min || value > max)
                throw new ArgumentException(name + " must be a whole number from " + min + " to " + max);
            return value;
        }

        static string Reply(int txid, int type, params object[] keysAndValues)
        {
            var reply = new StringBuilder();
            reply.AppendFormat(CultureInfo.InvariantCulture, "!{0:00} {1}\n", txid, type);
            for (int i = 0; i < keysAndValues.Length; i += 2)
                reply.AppendFormat(CultureInfo.InvariantCulture, "{0} = {1}\n", keysAndValues[i], keysAndValues[i + 1]);
            reply.Append("$\n");
            return reply.ToString();
        }

        static string Error(int txid, string message)
        {
            return Reply(txid, 0, "Error", message);
        }
    }
}
