using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvvoMex.Rotator;

namespace Jalrobex.PyxisABS.Setup
{
    /// <summary>
    /// The Gen 1 rotator's settings, read from or written to the device on every access; the LE grid
    /// adds its own to these.
    /// </summary>
    class PyxisG1PropertyGrid
    {
        protected IRotator myPyxis;

        public PyxisG1PropertyGrid(IRotator somePyxis)
        {
            myPyxis = somePyxis;
            // A grid is never built for a disconnected device: the constructor throws, so the
            // properties below can assume a device that was connected at least once.
            if (!myPyxis.Connected) { throw new ApplicationException("You must connect to the Pyxis before you can access its settings."); }
        }

        [DisplayName("Resolution (steps/Rev)")]
        [Category("Device Properties"), Description("The number of stepper motor steps per one revolution of the rotator")]
        public virtual int Resolution
        {
            get
            {
                CheckIfConnected();
                // Steps per revolution come from the step size and are rounded to the nearest
                // integer: a step size of 0.1° gives 3600. A step size of zero gives infinity, and
                // Convert throws.
                return Convert.ToInt32(360.0f / myPyxis.StepSize);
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
                // When the device is not connected, the edit is dropped with no message and the
                // grid keeps showing the old value.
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
                    // Folds any angle into [0, 360). C# % keeps the sign of the dividend, so -90
                    // becomes 270 and 370 becomes 10.
                    myPyxis.ParkPosition = (value % 360.0f + 360.0f) % 360.0f;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred setting the property. The details follow: " + Environment.NewLine + Environment.NewLine + ex.Message);
                }
            }
        }

        #region private methods
        protected void CheckIfConnected()
        {
            // The setters catch this exception and skip the write; the getters let it reach the
            // grid.
            if (!myPyxis.Connected) { throw new Exception("Not Connected"); }
        }
        #endregion
    }
}
