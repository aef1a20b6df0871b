/*
 * Implements the Pyxis LE connection panel on top of the shared rotator setup control. A status
 * timer polls the rotator to set the power light and status text, then reads the list of attached
 * serial numbers as a JSON array. When that list changes, the combo box is rebound, a device is
 * selected, the choice is pushed to the rotator, and it is connected if not already. Text updates
 * are marshalled to the UI thread.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using EvvoMex.Rotator;
using EvvoMex.Device;

namespace Jalrobex.PyxisABS.Setup
{
    public partial class PyxisLESetupControl : PyxisSetupControl
    {
        /// <summary>
        /// Last serial list seen; its 99 null entries mean any polled list of another length counts
        /// as changed and triggers the first rebind.
        /// </summary>
        string[] RotatorList = new string[99];


        /// <summary>
        /// Updated only when a committed serial is neither "0" nor empty.
        /// </summary>
        string selectedSerialNumber = "0";


        public PyxisLESetupControl(IRotator rotator)
            : base(rotator)
        {
            InitializeComponent();
            this.Text = "Pyxis LE Setup";

            // The panel is built by the designer, then moved into the base class's connection
            // group box to fill it.
            panelConnectionControls.Dock = DockStyle.Fill;
            this.groupBoxConnectionSetup.Controls.Add(this.panelConnectionControls);
            myRotator = rotator;
        }

        /// <summary>
        /// Rebinds the combo to RotatorList and commits a selection by calling the handler
        /// directly, since setting SelectedIndex in code does not raise SelectionChangeCommitted.
        /// </summary>
        void UpdateDeviceList()
        {

            // With an empty list, setting SelectedIndex to 0 throws; it is swallowed here and
            // handled by the empty-list check below.
            try
            {
                // Turn off the data binding.
                AttachedDevices_CB.DataSource = null;

                // Remove all items, if the list contains any.
                AttachedDevices_CB.Items.Clear();

                // DataSource is cleared before Items.Clear because a bound combo box does not
                // allow its Items to be edited.
                AttachedDevices_CB.DataSource = RotatorList;
                AttachedDevices_CB.SelectedIndex = 0;


                AttachedDevices_CB_SelectionChangeCommitted(AttachedDevices_CB, EventArgs.Empty);
            }
            catch (Exception)
            {
            }

            if (AttachedDevices_CB.Items.Count == 0)
            {
                UpdateStateDisconnected();
                return;
            }

            // With several devices, the rotator's current serial is reselected if present,
            // overriding the default pick of the first item.
            if (AttachedDevices_CB.Items.Count > 1)
            {
                /* if we already have a device selected and it is in the list make that device the selected highlighted item */
                var serialNumber = myRotator.Action("GetCurrentSerialNumber", string.Empty);
                var ii = 0;
                foreach (string item in AttachedDevices_CB.Items)
                {
                    if (item == serialNumber)
                    {
                        AttachedDevices_CB.SelectedIndex = ii;
                        AttachedDevices_CB_SelectionChangeCommitted(AttachedDevices_CB, EventArgs.Empty);
                        break;
                    }
                    ++ii;
                }
            }
        }

        public override void TimerUpdateStatus_Tick(System.Object sender, EventArgs e)
        {
            base.TimerUpdateStatus_Tick(sender, e);

            try
            {
                if (!myRotator.Connected)
                {
                    this.UpdateStatusLabel("No Rotator Connected");
                    this.PowerLight.Image = Jalrobex.PyxisABS.Setup.Properties.Resources.GreyLight;
                }
                else
                {
                    this.PowerLight.Image = Jalrobex.PyxisABS.Setup.Properties.Resources.RedLight;

                    // Error state 1 gets a fixed message; any other nonzero state asks the rotator
                    // for its text, passing the state back as the argument.
                    if (Convert.ToInt16(myRotator.Action("GetErrorState", "")) == 1)
                        this.UpdateStatusLabel("ATTN: 12VDC Disconnected");
                    else if (Convert.ToInt16(myRotator.Action("GetErrorState", "")) != 0)
                        this.UpdateStatusLabel(myRotator.Action("GetErrorMessage", myRotator.Action("GetErrorState", "")));
                    else if (!myRotator.IsHomed)
                        this.UpdateStatusLabel("ATTN: HOME REQUIRED");
                    else
                        this.UpdateStatusLabel("Rotator Ready!");

                }

                var serializer = new JavaScriptSerializer();
                var _rotator_list = serializer.Deserialize<string[]>(myRotator.Action("GetJSONArrayOfRotators", ""));

                // For example, a poll returning the same two serials in the same order leaves the
                // combo untouched; a new serial or a new order rebinds it.
                if (!RotatorList.SequenceEqual(_rotator_list))
                {
                    RotatorList = _rotator_list;
                    UpdateDeviceList();
                }
            }
            catch
            {
                // Any failure while polling shows the disconnected state and tries to drop the
                // connection, ignoring errors from that too.
                this.UpdateStateDisconnected();
                try
                {
                    myRotator.Connected = false;
                }
                catch
                {
                }
            }

        }

        public override void UpdateStateConnected()
        {
            base.UpdateStateConnected();
            // A fresh settings object is shown on each connect.
            propertyGridSettings.SelectedObject = new PyxisLEPropertyGrid(myRotator);
        }

        private delegate void StatusLabelUpdater(string s);
        private void UpdateStatusLabel(string s)
        {
            try
            {
                // Invoke runs SetStatusLabelText on the UI thread, so this may be called from the timer.
                this.Invoke(new StatusLabelUpdater(SetStatusLabelText), s);
            }
            catch
            {
            }
        }

        void SetStatusLabelText(string s)
        {
            labelStatus.Text = s;
            // Pumps pending messages so the label repaints while the UI is busy.
            Application.DoEvents();
        }

        private void AttachedDevices_CB_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // With a string array as DataSource, the selected value is the serial string itself.
            string _SN = ((ComboBox)sender).SelectedValue.ToString();
            if ((_SN != "0") && (_SN != "")) {

                selectedSerialNumber = _SN;
            }

            try
            {
                // The serial is sent even when it is "0" or empty, though it is then not
                // remembered above.
                if (myRotator.Action("GetCurrentSerialNumber", "") != _SN)
                    myRotator.Action("SetCurrentSerialNumber", _SN);

                if (!myRotator.Connected)
                    Connect();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Drops the rotator reference after child components are disposed.
            myRotator = null;
            base.Dispose(disposing);
        }


    }
}
