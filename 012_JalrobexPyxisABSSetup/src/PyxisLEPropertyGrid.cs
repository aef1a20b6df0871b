using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvvoMex.Rotator;

namespace Jalrobex.PyxisABS.Setup
{
    /// <summary>
    /// The LE rotator's settings, read from or written to the device on every access through the
    /// driver's actions.
    /// </summary>
    class PyxisLEPropertyGrid
    {
        private IRotator myPyxis;

        public PyxisLEPropertyGrid(IRotator somePyxis)
        {
            myPyxis = somePyxis;
            if (!myPyxis.Connected) { throw new ApplicationException("You must connect to the Pyxis before you can access its settings."); }
        }

        [DisplayName("Resolution (steps/Rev)")]
        [Category("Device Properties"), Description("The number of stepper motor steps per one revolution of the rotator")]
        public int Resolution
        {
            get
            {
                CheckIfConnected();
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

        [DisplayName("Reverse")]
        [Category("Device Settings"), Description("Select if the direction for positive moves is reversed or normal.")]
        public bool Reverse
        {
            get
            {
                CheckIfConnected();
                return myPyxis.Reverse;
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
                myPyxis.Reverse = value;
            }
        }

        [DisplayName("Zero Offset (steps)")]
        [Category("Device Settings"), Description("The number of steps between the home sensor and the rotator's zero position.")]
        public short ZeroOffset
        {
            get
            {
                CheckIfConnected();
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
                myPyxis.Action("SetBacklashEnabled", value.ToString());
            }
        }

        [DisplayName("Park Position (°)")]
        [Category("Device Settings"), Description("Enter the position the rotator will travel to when parking")]
        public float ParkPosition
        {
            get
            {
                return myPyxis.ParkPosition;
            }
            set
            {
                try
                {
                    myPyxis.ParkPosition = value % 360.0f;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred setting the property. The details follow: " + Environment.NewLine + Environment.NewLine + ex.Message);
                }
            }
        }

        #region private methods
        private void CheckIfConnected()
        {
            if (!myPyxis.Connected) { throw new Exception("Not Connected"); }
        }
        #endregion
    }
}
