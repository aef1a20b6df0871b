/*
 * Provides the setup screen for a Gen 3 rotator, where the user picks a serial port or an Ethernet
 * address as the connection endpoint. Two radio buttons decide which inputs are enabled. On load,
 * the control reads the stored endpoint type back from the device and selects the matching button.
 * Connect builds a connection string from the chosen input and passes it to the device before the
 * base class connects. Once connected, the settings grid is filled with a PyxisG3PropertyGrid.
 * Ethernet addresses are gathered from a DNS lookup merged with a UDP discovery broadcast. All
 * device exchanges go through the rotator's Action command strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvvoMex.Rotator;
using System.IO.Ports;
using Jalrobex.NetworkHelpers;
using System.Net;
using System.Threading;
using System.Web.Script.Serialization;

namespace Jalrobex.PyxisABS.Setup
{
    /// <summary>
    /// Overrides the base setup control's connect, update and state hooks to add endpoint selection
    /// and the settings grid.
    /// </summary>
    public class PyxisG3SetupControl : PyxisSetupControl
    {
        
        #region Fields
        /// <summary>
        /// Stays null because InitializeComponent never assigns it, so Dispose skips it.
        /// </summary>
        IContainer components = null;
        
        #endregion
        
        #region Public
        public PyxisG3SetupControl(IRotator rotator) : base (rotator)
        {           
            // This must run first: the panel docked and moved below does not exist until
            // InitializeComponent creates it.
            InitializeComponent();
            this.Text = "Pyxis Gen 3.0 Setup";

            //Control Docking
            panelConnectionControls.Dock = DockStyle.Fill;

            //put in the Panels.PlaceholderScreenControl Control Containers
            groupBoxConnectionSetup.Controls.Add(panelConnectionControls);

            myRotator = rotator;            
        }
        #endregion
        #region Event Handlers       

        private void SerialRB_CheckedChanged(object sender, EventArgs e)
        {
            // load up the new list
            RadioButton sb = sender as RadioButton;

            // CheckedChanged fires on both the button being cleared and the one being set. Only
            // the newly checked one reloads the port list.
            if (sb.Checked)
            {
                LoadCOMPorts();
            }

        }

        public override void ButtonConnect_Click(object sender, EventArgs e)
        {
            base.ButtonConnect_Click(sender, e);

            if (SerialRB.Checked)
            {
                var serializer = new JavaScriptSerializer();

                var comPorts = myRotator.Action("GetJSONArrayOfCOMPorts", String.Empty);
                // The reply is expected to be a JSON array of strings, for example
                // ["COM3","COM4"].
                var arrayOfcomPorts = serializer.Deserialize<string[]>(comPorts);

                List<string> availableCOMPorts = new List<string>(arrayOfcomPorts.Length);

                availableCOMPorts.AddRange(arrayOfcomPorts);

                // The port name in the combo box must exactly match one of the ports the device
                // currently reports. Otherwise the handler returns before storing any setting.
                if (!availableCOMPorts.Contains(ComPortNameCB.Text))
                {
                    MessageBox.Show("The selected COM port is not currently available on the system. Please choose a different port.", "Port Unavailable");
                    return;
                }

                // The port name is stored as both the connection string and the port name. The
                // serial flag is then sent as the text "True".
                myRotator.Action("SetHubConnectionString", ComPortNameCB.Text);

                myRotator.Action("SetHubComPortName", ComPortNameCB.Text);
                myRotator.Action("SetUseSerialEndpoint", true.ToString());
            }
            else if (EthernetRB.Checked)
            {
                IPAddress tempIp = new IPAddress(0);

                // TryParse accepts IPv4 and IPv6 text. The address is stored in IPAddress.ToString
                // form, which can differ from what was typed.
                if (!IPAddress.TryParse(IPAddrCB.Text, out tempIp))
                {
                    MessageBox.Show("The IP Address that has been entered is not valid.", "Invalid IP Address");
                    return;
                }

                myRotator.Action("SetHubNetworkEndpoint", tempIp.ToString());
                myRotator.Action("SetUseSerialEndpoint", false.ToString());

            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Refills the port list from the device and selects the stored port when its name matches
        /// an entry exactly. It then disables the Ethernet inputs.
        /// </summary>
        private void LoadCOMPorts()
        {
            // populate our combo box
            var serializer = new JavaScriptSerializer();

            var comPorts = myRotator.Action("GetJSONArrayOfCOMPorts", String.Empty);
            var arrayOfcomPorts = serializer.Deserialize<string[]>(comPorts);

            ComPortNameCB.Enabled = true;
            ComPortNameCB.Items.Clear();
            ComPortNameCB.Items.AddRange(arrayOfcomPorts);

            string selCOM = myRotator.Action("GetCOMPortName", String.Empty);
            for (int index = 0; index < ComPortNameCB.Items.Count; index++)
            {
                if (ComPortNameCB.Items[index].ToString() == selCOM)
                {
                    ComPortNameCB.SelectedIndex = index;
                    break;
                }
            }

            IPAddrCB.Enabled = false;
            RefreshDeviceListBTN.Enabled = false;
        }

        private void EthernetRB_CheckedChanged(object sender, EventArgs e)
        {
            // load up the new list
            RadioButton ethb = sender as RadioButton;

            if (ethb.Checked)
            {
                LoadEthernetAddress();
            }
        }

        /// <summary>
        /// Only swaps which inputs are enabled. The address list is filled by RefreshIPAddrList or
        /// by the saved endpoint text.
        /// </summary>
        private void LoadEthernetAddress()
        {
            IPAddrCB.Enabled = true;
            RefreshDeviceListBTN.Enabled = true;

            ComPortNameCB.Enabled = false;
        }

        public override void Connect()
        {
            try
            {
                // The connection string is passed to the device before base.Connect runs. A
                // failure anywhere here is shown, not rethrown.
                string connectionString = CreateCandidateConnectionString();

                myRotator.Action("SetHubConnectionString", connectionString);

                base.Connect();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to connect to Pyxis, check connection settings and cables.\n\n" + ex.Message);
            }
        }

        public override void PerformDeviceUpdate()
        {
            try
            {
                // Any exception during the update is treated as a lost connection, and the screen
                // is switched to its disconnected state.
                base.PerformDeviceUpdate();              
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred and the connection to the rotator was lost. The details follow: " + Environment.NewLine + Environment.NewLine + ex.Message);
                UpdateStateDisconnected();
            }
        }

        public override void UpdateStateConnected()
        {
            base.UpdateStateConnected();
            // A new grid object is built on every connect. Its constructor throws if the rotator
            // is not connected.
            propertyGridSettings.SelectedObject = new PyxisG3PropertyGrid(myRotator);
        }

        /// <summary>
        /// builds a potential connection string based upon gui settings
        /// </summary>
        /// <returns></returns>
        private string CreateCandidateConnectionString()
        {
            try
            {
                // Neither button checked yields an empty string; an exception goes to the caller,
                // which shows it.
                if (SerialRB.Checked)     //Serial
                {
                    return ComPortNameCB.Text;
                }
                else if (EthernetRB.Checked)   //Telnet
                {
                    var port = myRotator.Action("GetTCPIPPortNumber", String.Empty);

                    if (port == null || port == "")
                    {
                        port = "9670";
                    }

                    return string.Format("{0}:{1}", IPAddrCB.Text, port);
                }
                return String.Empty;
            }
            catch
            {
                throw;
            }
        }


        private void RefreshDeviceListBTN_Click(object sender, EventArgs e)
        {
            RefreshIPAddrList();
        }
        
        
        private void SetupDialog_Shown(object sender, EventArgs e)
        {

            // Wired to the Load event. The stored endpoint type decides which button starts
            // checked.
            bool useSerialEndpoint = Convert.ToBoolean(myRotator.Action("GetUseSerialEndpoint", String.Empty));

            if (useSerialEndpoint)
            {
                SerialRB.Enabled = false;
                // Setting Checked raises CheckedChanged, which also loads the list. The explicit
                // call covers a button that was already checked, where no event fires.
                SerialRB.Checked = true;
                LoadCOMPorts();
                SerialRB.Enabled = true;
            }
            else
            {
                EthernetRB.Enabled = false;
                EthernetRB.Checked = true;
                LoadEthernetAddress();
                EthernetRB.Enabled = true;
            }

            // The saved address text is filled in whichever mode is active, so it is already
            // present when the user switches to Ethernet.
            IPAddrCB.Text = myRotator.Action("GetHubNetworkEndpoint", String.Empty);
        }
        
        /// <summary>
        /// Blocks the UI thread while it collects addresses from DNS and UDP discovery. It fills
        /// the combo box and selects the stored endpoint if found.
        /// </summary>
        private void RefreshIPAddrList()
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                int selectedItem = 0;
                const string DEVICE_NAME = "PYXIS";

                // get the current setting for this IP to highlight
                string currentDevice = myRotator.Action("GetHubNetworkEndpoint", String.Empty);

                // clear items for the refresh
                IPAddrCB.Items.Clear();

                // enumerate the known devices

                // A name that does not resolve leaves only the devices that answer the discovery
                // broadcast below.
                IPAddress[] hostDiscovery = new IPAddress[0];
                try { hostDiscovery = Dns.GetHostAddresses(DEVICE_NAME); }
                catch (System.Net.Sockets.SocketException) { }
                List<IPAddress> result = new List<IPAddress>();

                try
                {
                    // Discovery failures are swallowed, and result then holds only the DNS
                    // addresses added below. The replies come in while this waits 1.5 s, blocking
                    // the UI thread, so the list is read after the wait.
                    MicrochipUDPDiscovery.Search(DEVICE_NAME);
                    Thread.Sleep(1500);
                    result = MicrochipUDPDiscovery.DetectedIPs;
                }
                catch
                {
                
                }
               
                // add the resolved host addresses if they are not in the list

                foreach (IPAddress ip in hostDiscovery)
                {
                    // IPAddress equality compares the address value, so an address found by both
                    // DNS and discovery is listed once. DNS-only addresses come after the
                    // discovered ones.
                    if (!result.Contains(ip))
                        result.Add(ip);
                }

                int index = 0;

                
                foreach (IPAddress ipaddr in result)
                {
                    string ip = ipaddr.ToString();
                    IPAddrCB.Items.Add(ip); 
                    if (ip == currentDevice)
                    {
                        // selectedItem starts at 0, so the first entry is selected when the stored
                        // endpoint is absent.
                        selectedItem = index;
                    }

                    index++;
                
                }

                IPAddrCB.Tag = true.ToString();
                // With an empty list, index 0 is out of range and throws; the catch below then
                // shows "None Found".
                IPAddrCB.SelectedIndex = selectedItem;
                
            }
            catch
            {   
                IPAddrCB.Items.Clear();
                IPAddrCB.Text = "None Found";
                // Tag records as text whether the last refresh produced a list.
                IPAddrCB.Tag = false.ToString();
            }
            finally
            {
                // Restores the normal cursor after both success and failure.
                Cursor = Cursors.Default;
            }
        }
        #endregion


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Clears this control's reference to the rotator; nothing here disconnects the
            // rotator.
            myRotator = null;

            base.Dispose(disposing);
        }

        #region Designer Generated Code


        /// <summary>
        /// Places both radio buttons inside panel2 so they form one exclusive group, and wires the
        /// Load event to SetupDialog_Shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelConnectionControls = new System.Windows.Forms.Panel();
            this.IPAddrCB = new System.Windows.Forms.ComboBox();
            this.RefreshDeviceListBTN = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.EthernetRB = new System.Windows.Forms.RadioButton();
            this.SerialRB = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.ComPortNameCB = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.panelConnectionControls.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelConnectionControls
            // 
            this.panelConnectionControls.Controls.Add(this.IPAddrCB);
            this.panelConnectionControls.Controls.Add(this.RefreshDeviceListBTN);
            this.panelConnectionControls.Controls.Add(this.panel2);
            this.panelConnectionControls.Controls.Add(this.label3);
            this.panelConnectionControls.Controls.Add(this.ComPortNameCB);
            this.panelConnectionControls.Controls.Add(this.label4);
            this.panelConnectionControls.Location = new System.Drawing.Point(150, 26);
            this.panelConnectionControls.Name = "panelConnectionControls";
            this.panelConnectionControls.Size = new System.Drawing.Size(296, 80);
            this.panelConnectionControls.TabIndex = 1;
            // 
            // IPAddrCB
            // 
            this.IPAddrCB.FormattingEnabled = true;
            this.IPAddrCB.Location = new System.Drawing.Point(179, 28);
            this.IPAddrCB.Name = "IPAddrCB";
            this.IPAddrCB.Size = new System.Drawing.Size(114, 21);
            this.IPAddrCB.TabIndex = 21;
            // 
            // RefreshDeviceListBTN
            // 
            this.RefreshDeviceListBTN.Location = new System.Drawing.Point(179, 54);
            this.RefreshDeviceListBTN.Name = "RefreshDeviceListBTN";
            this.RefreshDeviceListBTN.Size = new System.Drawing.Size(114, 23);
            this.RefreshDeviceListBTN.TabIndex = 20;
            this.RefreshDeviceListBTN.Text = "Refresh IP\'s";
            this.RefreshDeviceListBTN.UseVisualStyleBackColor = true;
            this.RefreshDeviceListBTN.Click += new System.EventHandler(this.RefreshDeviceListBTN_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.EthernetRB);
            this.panel2.Controls.Add(this.SerialRB);
            this.panel2.Location = new System.Drawing.Point(3, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(110, 46);
            this.panel2.TabIndex = 16;
            // 
            // EthernetRB
            // 
            this.EthernetRB.AutoSize = true;
            this.EthernetRB.Location = new System.Drawing.Point(7, 26);
            this.EthernetRB.Name = "EthernetRB";
            this.EthernetRB.Size = new System.Drawing.Size(96, 17);
            this.EthernetRB.TabIndex = 0;
            this.EthernetRB.TabStop = true;
            this.EthernetRB.Text = "Wired Ethernet";
            this.EthernetRB.UseVisualStyleBackColor = true;
            this.EthernetRB.CheckedChanged += new System.EventHandler(this.EthernetRB_CheckedChanged);
            // 
            // SerialRB
            // 
            this.SerialRB.AutoSize = true;
            this.SerialRB.Location = new System.Drawing.Point(7, 4);
            this.SerialRB.Name = "SerialRB";
            this.SerialRB.Size = new System.Drawing.Size(51, 17);
            this.SerialRB.TabIndex = 0;
            this.SerialRB.TabStop = true;
            this.SerialRB.Text = "Serial";
            this.SerialRB.UseVisualStyleBackColor = true;
            this.SerialRB.CheckedChanged += new System.EventHandler(this.SerialRB_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Enabled = false;
            this.label3.Location = new System.Drawing.Point(123, 6);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 13);
            this.label3.TabIndex = 17;
            this.label3.Text = "Com Port:";
            // 
            // ComPortNameCB
            // 
            this.ComPortNameCB.Enabled = false;
            this.ComPortNameCB.FormattingEnabled = true;
            this.ComPortNameCB.Location = new System.Drawing.Point(179, 3);
            this.ComPortNameCB.Name = "ComPortNameCB";
            this.ComPortNameCB.Size = new System.Drawing.Size(114, 21);
            this.ComPortNameCB.TabIndex = 18;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Enabled = false;
            this.label4.Location = new System.Drawing.Point(115, 31);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 19;
            this.label4.Text = "IP Address:";
            // 
            // PyxisG3SetupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelConnectionControls);
            this.Name = "PyxisG3SetupControl";
            this.Load += new System.EventHandler(this.SetupDialog_Shown);
            this.Controls.SetChildIndex(this.panelConnectionControls, 0);
            this.panelConnectionControls.ResumeLayout(false);
            this.panelConnectionControls.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }
        private System.Windows.Forms.Panel panelConnectionControls;
        private System.Windows.Forms.ComboBox IPAddrCB;
        private System.Windows.Forms.Button RefreshDeviceListBTN;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RadioButton EthernetRB;
        private System.Windows.Forms.RadioButton SerialRB;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox ComPortNameCB;
        private System.Windows.Forms.Label label4;
        #endregion

    }
}
