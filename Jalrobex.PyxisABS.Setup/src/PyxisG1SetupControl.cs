/*
 * Setup control for a Pyxis Gen 1 rotator, built on PyxisSetupControl and reaching the device
 * through myRotator. Port handling goes through string Action calls: on load it fills a combo box
 * from a JSON list of COM ports and selects the saved port, and Connect stores the chosen port
 * before the base class connects. The connected and disconnected state methods switch the motion
 * controls on and off. Sleep and wake reuse those state methods, and every failure is shown in a
 * message box rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvvoMex.Device;
using System.Web.Script.Serialization;

namespace Jalrobex.PyxisABS.Setup
{
    public partial class PyxisG1SetupControl : PyxisSetupControl
    {
            public PyxisG1SetupControl(EvvoMex.Rotator.IRotator rotator)
            :base(rotator)
        {
            // This call is required by the Windows Control Designer.
            InitializeComponent();

            // Add any initialization after the InitializeComponent() call
            this.Text = "Pyxis Gen 1.0" + " Setup";
            // InitializeComponent builds the panel as a child of this control; adding it to the
            // base class's group box moves it there, docked to fill it.
            this.panelConnectionControls.Dock = DockStyle.Fill;
            this.groupBoxConnectionSetup.Controls.Add(this.panelConnectionControls);

            this.myRotator = rotator;
        }

        /// <summary>
        /// Despite its name, this is wired to the Load event in the designer.
        /// </summary>
        private void SetupDialog_Shown(object sender, EventArgs e)
        {
            this.LoadCOMPorts(); ;
        }

        private void LoadCOMPorts()
        {
            JavaScriptSerializer deSerializer = new JavaScriptSerializer();
            // The rotator returns the port names as a JSON string array, so ["COM1","COM3"]
            // becomes two combo items.
            string[] portNames = deSerializer.Deserialize<string[]>(this.myRotator.Action("GetJSONArrayOfCOMPorts", string.Empty));

            // The designer creates the combo disabled, so it only becomes usable here.
            this.ComPortNameCB.Enabled = true;
            // Clearing first keeps a repeated load from duplicating entries.
            this.ComPortNameCB.Items.Clear();
            this.ComPortNameCB.Items.AddRange(portNames);

            string savedSerialPort = myRotator.Action("GetSavedSerialPort", string.Empty);
            // Picks the first item whose text exactly matches the saved port; if none matches, the
            // freshly cleared combo keeps no selection.
            for (int i = 0; i < ComPortNameCB.Items.Count; i++)
            {
                if(ComPortNameCB.Items[i].ToString() == savedSerialPort)
                {
                    ComPortNameCB.SelectedIndex = i;
                    break;
                }
            }
        }
        /// <summary>
        /// A rotator that reports itself disconnected after the base update, or any exception,
        /// switches the form to its disconnected state.
        /// </summary>
        public override void PerformDeviceUpdate()
        {
            try
            {
                base.PerformDeviceUpdate();
                if (this.myRotator.Connected == false)
                {
                    this.UpdateStateDisconnected();
                }
            }
            catch (Exception error)
            {
                MessageBox.Show("An error occurred and the connection to the rotator was lost. The details follow: " + Environment.NewLine + Environment.NewLine + error.Message);
                this.UpdateStateDisconnected();
            }
        }

        public override void Connect()
        {
            try
            {
                // The port typed or chosen in the combo is written to the rotator before
                // base.Connect runs.
                myRotator.Action("SetSavedSerialPort", ComPortNameCB.Text);
                base.Connect();
            }
            catch (Exception error)
            {
                MessageBox.Show("Unable to connect to Pyxis, check connection settings and cables.\n\n" + error.Message);
            }
        }
        public override void UpdateStateConnected()
        {
            base.UpdateStateConnected();
            // A new settings object wrapping the rotator is created on each connect.
            this.propertyGridSettings.SelectedObject = new PyxisG1PropertyGrid(this.myRotator);
            foreach (Control control in this.tableLayoutPanelMotion.Controls)
            {
                control.Enabled = true;
            }
        }

        public override void UpdateStateDisconnected()
        {
            base.UpdateStateDisconnected();
            // The panel itself stays enabled while each child is disabled, then buttonWake is
            // enabled last.
            this.tableLayoutPanelMotion.Enabled = true;
            foreach (Control control in this.tableLayoutPanelMotion.Controls)
            {
                control.Enabled = false;
            }
            this.buttonWake.Enabled = true;
        }

        public override void ButtonSleep_Click(object sender,EventArgs e)
        {
            try
            {

                this.Cursor = Cursors.WaitCursor;
                // The cursor is reset in finally, whether or not the Sleep action throws.
                myRotator.Action("Sleep", String.Empty);
                this.UpdateFormDeviceInSleepMode();
            }

            catch (Exception Error)
            {
                MessageBox.Show(Error.Message, "Attention");
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void UpdateFormDeviceInSleepMode()
        {
            try
            {
                // Runs the normal disconnected update first, then overrides parts of it: red
                // light, connect button and connection setup disabled.
                this.UpdateStateDisconnected();
                this.PowerLight.Image = Properties.Resources.RedLight;
                this.buttonConnect.Enabled = false;
                this.groupBoxConnectionSetup.Enabled = false;
                this.propertyGridSettings.Refresh();
            }
            catch 
            {
                MessageBox.Show("Error putting device to sleep");
            }
        }

        public override void ButtonWake_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // Setting Connected directly skips Connect, so the serial port is not written
                // again when waking.
                myRotator.Connected = true;
                this.UpdateStateConnected();
            }
            catch
            {
                MessageBox.Show("Error waking device up");
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

        }

        /// <summary>
        /// Wired to the panel's Paint event in the designer and draws nothing.
        /// </summary>
        private void panelConnectionControls_Paint(object sender, PaintEventArgs e)
        {

        }
    }
}
