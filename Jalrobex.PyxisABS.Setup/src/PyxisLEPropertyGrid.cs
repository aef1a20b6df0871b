using System;
using System.ComponentModel;
using EvvoMex.Rotator;

namespace Jalrobex.PyxisABS.Setup
{
    /// <summary>
    /// The LE rotator's settings, read from or written to the device on every access through the
    /// driver's actions.
    /// </summary>
    class PyxisLEPropertyGrid : PyxisG1PropertyGrid
    {
        /// <summary>
        /// The base constructor throws unless the device is connected.
        /// </summary>
        public PyxisLEPropertyGrid(IRotator somePyxis) : base(somePyxis)
        {
        }

        [DisplayName("Resolution (steps/Rev)")]
        [Category("Device Properties"), Description("The number of stepper motor steps per one revolution of the rotator")]
        public override int Resolution
        {
            get
            {
                CheckIfConnected();
                // The LE reads steps per revolution from the device rather than deriving them from
                // the step size. A reply that is not an integer makes Convert throw
                // FormatException.
                return Convert.ToInt32(myPyxis.Action("GetStepsPerRev", String.Empty));
            }
        }

        [DisplayName("Firmware Version")]
        [Category("Device Properties"), Description("Displays the current firmware version loaded into the connected device")]
        public string FirmwareVersion
        {
            get
            {
                CheckIfConnected();
                return myPyxis.Action("GetFirmwareVersion", String.Empty);
            }
        }

        [DisplayName("Serial Number")]
        [Category("Device Properties"), Description("The serial number of the connected device")]
        public string SerialNumber
        {
            get
            {
                CheckIfConnected();
                return myPyxis.Action("GetSerialNumber", String.Empty);
            }
        }

        [DisplayName("Zero Offset (steps)")]
        [Category("Device Settings"), Description("The number of steps between the home sensor and the rotator's zero position.")]
        public short ZeroOffset
        {
            get
            {
                CheckIfConnected();
                // A reply outside -32768..32767 makes Convert.ToInt16 throw OverflowException, and
                // a non-numeric reply throws FormatException.
                return Convert.ToInt16(myPyxis.Action("GetZeroOffset", String.Empty));
            }
            set
            {
                try
                {
                    CheckIfConnected();
                }
                catch
                {
                    return;
                }
                // The value is sent as decimal text. When the device is disconnected, the edit is
                // dropped without any message.
                myPyxis.Action("SetZeroOffset", value.ToString());
            }
        }

        [DisplayName("Backlash Comp. Steps:")]
        [Category("Device Settings"), Description("Set the number of steps for the rotator to use for backlash compensation.")]
        public short BacklashSteps
        {
            get
            {
                CheckIfConnected();
                return Convert.ToInt16(myPyxis.Action("GetBacklashSteps", String.Empty));
            }
            set
            {
                try
                {
                    CheckIfConnected();
                }
                catch
                {
                    return;
                }
                myPyxis.Action("SetBacklashSteps", value.ToString());
            }
        }

        [DisplayName("Backlash Comp. Enabled:")]
        [Category("Device Settings"), Description("Select whether the rotator compensates for backlash.")]
        public bool BacklashEnabled
        {
            get
            {
                CheckIfConnected();
                // Convert.ToBoolean accepts only "True" or "False", ignoring case; any other reply
                // throws FormatException.
                return Convert.ToBoolean(myPyxis.Action("GetBacklashEnabled", String.Empty));
            }
            set
            {
                try
                {
                    CheckIfConnected();
                }
                catch
                {
                    return;
                }
                // bool.ToString gives "True" or "False", the same text the getter parses back.
                myPyxis.Action("SetBacklashEnabled", value.ToString());
            }
        }
    }
}
