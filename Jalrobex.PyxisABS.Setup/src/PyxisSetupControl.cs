/*
 * Shows and drives the connection of one rotator on a setup page. The constructor stores the
 * rotator, shows the motion panel only when a subclass overrides the wake handler, paints the
 * disconnected look and starts the status timer. UpdateStateConnected and UpdateStateDisconnected
 * set the light, the button text and which panels are enabled, and record the shown state in
 * shownConnected. The Load handler repaints from the rotator's Connected, and each timer tick
 * repaints only when that value differs from the shown state. A failing rotator call falls back to
 * the disconnected look, except from the Connect button, which shows the error in a message box.
 */
using System;
using System.Windows.Forms;
using EvvoMex.Rotator;

namespace Jalrobex.PyxisABS.Setup
{
    /// <summary>
    /// The setup page of one server instance: connection group, Connect button and power light,
    /// motion panel, settings grid and a status timer. The driver-specific controls derive from it.
    /// </summary>
    public partial class PyxisSetupControl : UserControl
    {
        protected IRotator myRotator;

        /// <summary>
        /// What the page currently shows; each timer tick compares it with the device, and the
        /// Connect button uses it to choose between connecting and disconnecting.
        /// </summary>
        private bool shownConnected;

        public PyxisSetupControl(IRotator rotator)
        {
            InitializeComponent();

            myRotator = rotator;
            RotatorGuid = rotator.DriverGUID;
            RotatorInstanceID = rotator.DriverInstanceID;

            // Sleep and Wake are shown only by a control whose driver handles them.
            tableLayoutPanelMotion.Visible = GetType().GetMethod(nameof(ButtonWake_Click)).DeclaringType != typeof(PyxisSetupControl);
            // Starts from the disconnected look; if the device is already connected, the Load
            // handler or the first tick sees the mismatch and repaints.
            UpdateStateDisconnected();
            timerUpdateStatus.Enabled = true;
        }

        public Guid RotatorGuid { get; }

        public int RotatorInstanceID { get; }

        private void PyxisSetupControl_Load(object sender, EventArgs e)
        {
            // A failure reading the device, for example a server that cannot be reached, leaves
            // the page disconnected instead of failing the load.
            try
            {
                PerformDeviceUpdate();
            }
            catch
            {
                UpdateStateDisconnected();
            }
        }

        public virtual void PerformDeviceUpdate()
        {
            if (myRotator.Connected)
                UpdateStateConnected();
            else
                UpdateStateDisconnected();
        }

        public virtual void Connect()
        {
            // The page is repainted only after the set succeeds; if it throws, the button handler
            // shows the message and the page stays disconnected.
            myRotator.Connected = true;
            UpdateStateConnected();
        }

        public virtual void UpdateStateConnected()
        {
            shownConnected = true;
            PowerLight.Image = Properties.Resources.RedLight;
            buttonConnect.Text = "Disconnect";
            buttonConnect.Enabled = true;
            groupBoxConnectionSetup.Enabled = false;
            tableLayoutPanelMotion.Enabled = true;
            propertyGridSettings.Enabled = true;
        }

        public virtual void UpdateStateDisconnected()
        {
            shownConnected = false;
            PowerLight.Image = Properties.Resources.GreyLight;
            buttonConnect.Text = "Connect";
            buttonConnect.Enabled = true;
            groupBoxConnectionSetup.Enabled = true;
            tableLayoutPanelMotion.Enabled = false;
            // The grid is emptied on disconnect, and UpdateStateConnected here enables it again
            // but sets no object.
            propertyGridSettings.SelectedObject = null;
            propertyGridSettings.Enabled = false;
        }

        /// <summary>
        /// Empty here. The constructor shows the Sleep and Wake panel only for a type that
        /// overrides ButtonWake_Click, so overriding ButtonSleep_Click alone does not show it.
        /// </summary>
        public virtual void ButtonSleep_Click(object sender, EventArgs e)
        {
        }

        public virtual void ButtonWake_Click(object sender, EventArgs e)
        {
        }

        public virtual void ButtonConnect_Click(object sender, EventArgs e)
        {
            try
            {
                // Chooses by the shown state, not the device: if another client disconnected the
                // device since the last tick, a click still sets Connected to false and repaints
                // disconnected.
                if (shownConnected)
                {
                    myRotator.Connected = false;
                    UpdateStateDisconnected();
                }
                else
                {
                    Connect();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Follows the device's connected state, which other clients of the server can change.
        /// </summary>
        public virtual void TimerUpdateStatus_Tick(object sender, EventArgs e)
        {
            try
            {
                // When nothing has changed, reading Connected is the only call a tick makes; on a
                // difference PerformDeviceUpdate reads it again and repaints.
                if (myRotator.Connected != shownConnected)
                    PerformDeviceUpdate();
            }
            catch
            {
                // When the device cannot be read, a connected page drops to the disconnected look
                // once; a page already showing disconnected is not repainted on every tick.
                if (shownConnected)
                    UpdateStateDisconnected();
            }
        }
    }
}
