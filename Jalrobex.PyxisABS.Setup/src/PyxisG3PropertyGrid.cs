/*
 * Exposes a connected rotator's settings to a PropertyGrid, which reads and writes these
 * properties and shows them under the attached display names, categories and descriptions. Most
 * values go through the rotator's Action call, which takes a named command and a string argument
 * and returns a string; the getters then convert that string to int or bool. Each getter except
 * ParkPosition first calls CheckIfConnected, so a dropped connection surfaces as an exception.
 * Setters either show failures in a message box or silently skip the write when the device is not
 * connected.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvvoMex.Rotator;

namespace Jalrobex.PyxisABS.Setup
{
    /// <summary>
    /// An instance is assigned to the grid's SelectedObject. It holds no values of its own, so
    /// every read goes back to the device.
    /// </summary>
    class PyxisG3PropertyGrid
    {
        /// <summary>
        /// The rotator every property reads and writes. It is set once, by the constructor.
        /// </summary>
        private IRotator myPyxis;

        /// <summary>
        /// property 'bag' class for the rotator. It allows easy 
        /// categorization and naming in the display, without developing
        /// a full-blown class wrapper
        /// </summary>
        /// <param name="somePyxis"></param>
        public PyxisG3PropertyGrid(IRotator somePyxis)
        {
            myPyxis = somePyxis;
            // An instance can only be built for a rotator connected at that moment. Each property
            // still re-checks, because the connection can drop later.
            if (!myPyxis.Connected) { throw new ApplicationException("You must connect to the Pyxis before you can access its settings."); }
        }

        [DisplayName("Resolution (steps/Rev)")]
        [Category("Device Properties"), Description("The number of stepper motor steps per one revolution of the rotator")]
        public int Resolution
        {
            get
            {
                CheckIfConnected();
                // StepSize is degrees per step, so a step size of 0.1 gives 360 / 0.1 = 3600 steps
                // per revolution. Convert.ToInt32 rounds the float to the nearest integer.
                return Convert.ToInt32(360.0f / myPyxis.StepSize);   // conversion works only for equal decimal or integer values
            }
        }

        [DisplayName("Firmware Version")]
        [Category("Device Properties"), Description("Displays the current firmware version loaded into the connected device")]
        public string FirmwareVersion
        {
            get
            {
                CheckIfConnected();
                // The empty argument fills Action's parameter slot. The device's reply string is
                // shown unchanged.
                return myPyxis.Action("GetFirmwareVersion", String.Empty);
            }
        }

        [DisplayName("Nickname:")]
        [Category("Device Settings"), Description("Set the Device Nickname")]
        public string DeviceNickname
        {
            get
            {
                CheckIfConnected();
                return myPyxis.Action("GetDeviceNickname", String.Empty);
            }
            set
            {
                try
                {
                    // A failed check or device call in this setter is shown to the user and not
                    // rethrown, so the grid gets no exception.
                    CheckIfConnected();
                    myPyxis.Action("SetDeviceNickname", value);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred setting the property. The details follow: " + Environment.NewLine + Environment.NewLine + ex.Message);
                }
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
                    // When not connected, the new value is dropped without a message. An exception
                    // from the assignment below is not caught here.
                    CheckIfConnected();
                }
                catch
                {                    
                    return;
                }               
                myPyxis.Reverse = value;
            }
        }

        [DisplayName("Backlash Comp. Steps:")]
        [Category("Device Settings"), Description("Set the number of steps for the rotator to use for backlash compensation.")]
        public int BacklashCompSteps
        {
            get
            {
                CheckIfConnected();
                // Convert.ToInt32 on the reply string throws FormatException for non-numeric text
                // and returns 0 for null.
                return Convert.ToInt32(myPyxis.Action("GetBacklashCompSteps", String.Empty));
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
                // The count goes to the device as its decimal text, for example 25 is sent as
                // "25".
                myPyxis.Action("SetBacklashCompSteps", value.ToString());
            }
        }

        [DisplayName("Backlash Comp. Enabled:")]
        [Category("Device Settings"), Description("Set the number of steps for the")]
        public bool BacklashCompEnabled
        {
            get
            {
                CheckIfConnected();
                // Convert.ToBoolean accepts "True" or "False" in any letter case and throws
                // FormatException for other text.
                return Convert.ToBoolean(myPyxis.Action("GetBacklashCompEnabled", String.Empty));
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
                // bool.ToString yields "True" or "False", which the matching getter's
                // Convert.ToBoolean reads back.
                myPyxis.Action("SetBacklashCompEnabled", value.ToString());
            }
        }



        [DisplayName("Home On Start")]
        [Category("Device Settings"), Description("Select whether a 3 inch Pyxis will home on start or retain its last position")]
        public bool HomeOnStart
        {
            get
            {
                CheckIfConnected();
                return Convert.ToBoolean(myPyxis.Action("GetHomeOnStart", String.Empty));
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
                myPyxis.Action("SetHomeOnStart", value.ToString());
            }
        }


        [DisplayName("LED Brightness (%):")]
        [Category("Device Settings"), Description("Set the number of steps for the rotator to use for backlash compensation.")]
        public int LEDBrightness
        {
            get
            {
                CheckIfConnected();
                // The brightness percentage comes back as text and is parsed like the other
                // integer settings.
                return Convert.ToInt32(myPyxis.Action("GetLEDBrightness", String.Empty));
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
                myPyxis.Action("SetLEDBrightness", value.ToString());
            }
        }

        [DisplayName("Park Position (°)")]
        [Category("Device Settings"), Description("Enter the position the rotator will travel to when parking")]
        public float ParkPosition
        {
            get
            {
                // Read straight from the rotator's own ParkPosition property rather than through
                // Action, and without calling CheckIfConnected.
                return myPyxis.ParkPosition;
            }
            set
            {
                try
                {
                    // C# % keeps the sign of the left operand, so 360 is added before the second
                    // %: 450 stores 90, 360 stores 0, and -90 stores 270.
                    myPyxis.ParkPosition = (value % 360.0f + 360.0f) % 360.0f;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred setting the property. The details follow: " + Environment.NewLine + Environment.NewLine + ex.Message);
                }
            }
        }
        #region private methods
        /// <summary>
        /// helper function for any value setting that will touch the device
        /// </summary>
        private void CheckIfConnected()
        {
            // Getters let this exception reach the grid. Setters catch it and either return
            // silently or show it.
            if (!myPyxis.Connected) {throw new Exception("Not Connected"); }
        }
        #endregion
    }
}
