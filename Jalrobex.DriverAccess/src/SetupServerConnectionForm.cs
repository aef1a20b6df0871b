/*
 * Lets the user pick where the rotator server is reached, either the local host or a remote IPv4
 * address typed as four blocks, plus a port. On Load, the controls are filled from the shared
 * InstancedSettings.Settings object. Test Connection builds the server URL and, for the local
 * host, may start or resume the Windows service first. It then probes the URL with
 * NetworkHelpers.RemoteFileExists and only reports the result. OK runs the same probe, records the
 * outcome in Connected and saves through Save, which writes the settings and closes the form. A
 * failed probe on OK saves only if the user confirms.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Resources;
using System.ServiceProcess;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Jalrobex.DriverAccess
{
    /// <summary>
    /// The form keeps no copy of the settings; the controls are the only working state between Load
    /// and Save.
    /// </summary>
    public class SetupServerConnectionForm : Form
    {
        private IContainer components;
        private CheckBox checkBoxUseLocalHost;
        private Label labelDefaultPort;
        private NumericUpDown numericUpDownPortNumber;
        private Label labelRemoteIPAddress;
        private Button buttonTestConnection;
        private Button buttonCancel;
        private Button buttonOK;
        private NumericUpDown numericUpDownIPBlock1;
        private NumericUpDown numericUpDownIPBlock2;
        private NumericUpDown numericUpDownIPBlock3;
        private NumericUpDown numericUpDownIPBlock4;

        /// <summary>
        /// Set by the constructor and then by OK to the result of its last probe.
        /// </summary>
        public bool Connected { get; internal set; } = true;

        /// <summary>
        /// The constructor only seeds Connected from the caller. The controls are filled later, in
        /// the Load handler, so settings changed before the form is shown are still picked up.
        /// </summary>
        public SetupServerConnectionForm(bool connected)
        {
            InitializeComponent();

            Connected = connected;
        }

        /// <summary>
        /// Changes neither Connected nor the stored settings, so testing several addresses and then
        /// pressing Cancel leaves everything as it was.
        /// </summary>
        private void buttonTestConnection_Click(object sender, EventArgs e)
        {
            string ipString = "localhost";
            if (!checkBoxUseLocalHost.Checked)
                ipString = numericUpDownIPBlock1.Value + "." + numericUpDownIPBlock2.Value + "." + numericUpDownIPBlock3.Value + "." + numericUpDownIPBlock4.Value;

            string ServerIPAddress = "http://" + ipString + ":" + numericUpDownPortNumber.Value + "/EvvoMex/Pyxis/V1/api/Rotator/";

            // Only the local case tries to bring the service up, since a remote machine's service
            // cannot be controlled from here.
            if (checkBoxUseLocalHost.Checked)
            {
                System.Diagnostics.Process.GetProcesses();

                // The service is started only when no process with this name is running. Under
                // Mono no names are read: Mono reads each lazily and throws for a process that
                // exits during the scan.
                var ServerProcess = NetworkHelpers.IsMono ? null : System.Diagnostics.Process.GetProcesses().FirstOrDefault(p => p.ProcessName == "EvvoMex.RotatorServer");

                // Under Mono a managed program's process is named after the runtime, so there the
                // service is not looked for.
                if (ServerProcess == null && !NetworkHelpers.IsMono)
                {
                    try
                    {
                        using (ServiceController Service = new ServiceController("EvvoMex.RotatorServer"))
                        {
                            // Running and stopping states fall through with no action. A stopped,
                            // paused or starting service is waited for until it runs, for at most
                            // ten seconds, so the probe below finds it serving. Any exception, such
                            // as a missing service, no rights to start it or a service that does not
                            // come up in time, shows the guidance and skips the probe.
                            switch (Service.Status)
                            {
                                case ServiceControllerStatus.Stopped:
                                    Service.Start();
                                    Service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                                    break;
                                case ServiceControllerStatus.Paused:
                                    Service.Continue();
                                    Service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                                    break;
                                case ServiceControllerStatus.StartPending:
                                    Service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                                    break;
                            }
                        }
                    }
                    catch
                    {
                        MessageBox.Show(@"Could not start the server. If the server is installed either restart the service ""EvvoMex.RotatorServer"" in Task Manager or restart this program (once) as Administrator." + Environment.NewLine + Environment.NewLine + @"If the server is not installed on this machine either install it or connect to a remote machine.");

                        return;
                    }
                }
            }

            // Reached for remote addresses, and for the local host once the service is found
            // running or has been started or resumed without error.
            if (NetworkHelpers.RemoteFileExists(ServerIPAddress))
                MessageBox.Show(@"Connection Successful!");
            else
                MessageBox.Show(@"Connection Failed!");
        }

        /// <summary>
        /// The URL is built here the same way as in the test handler, so a change to the address
        /// format must be made in both places.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            string ipString = "localhost";
            if (!checkBoxUseLocalHost.Checked)
                ipString = numericUpDownIPBlock1.Value + "." + numericUpDownIPBlock2.Value + "." + numericUpDownIPBlock3.Value + "." + numericUpDownIPBlock4.Value;

            string ServerIPAddress = "http://" + ipString + ":" + numericUpDownPortNumber.Value + "/EvvoMex/Pyxis/V1/api/Rotator/";

            // OK always probes the server before saving. A failed probe leaves Connected false
            // even if the user chooses to save anyway.
            if (!NetworkHelpers.RemoteFileExists(ServerIPAddress))
            {
                Connected = false;

                if (MessageBox.Show(@"The system was unable to connect to the rotator server. Do you still want to save your settings?", @"Connection Failure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Save();
                }

                return;
            }

            Connected = true;

            Save();
        }

        /// <summary>
        /// Reads the controls directly, so Save must run while they still hold the user's choices,
        /// that is, before Close.
        /// </summary>
        private void Save()
        {
            InstancedSettings.Settings.UseLocalHost = checkBoxUseLocalHost.Checked;
            // The spinner's maximum is 65535, so the conversion always fits in an int.
            InstancedSettings.Settings.PortNumber = Convert.ToInt32(numericUpDownPortNumber.Value);

            // The four blocks are saved even when local host is checked, so the remote address
            // survives switching back and forth.
            InstancedSettings.Settings.ServerIP = numericUpDownIPBlock1.Value + "." + numericUpDownIPBlock2.Value + "." + numericUpDownIPBlock3.Value + "." + numericUpDownIPBlock4.Value;

            // Save closes the form. Cancel closes it without writing settings.
            InstancedSettings.Save();

            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The blocks are filled before the check box and the port, and each assignment is
        /// independent. A stored address that fails validation does not stop the other two values
        /// from loading.
        /// </summary>
        private void SetupServerConnectionForm_Load(object sender, EventArgs e)
        {
            // IPAddress.TryParse also accepts short forms such as "10.1", so ValidateIPv4 also
            // requires three dots. If the stored address fails, the blocks keep their designer
            // values.
            if (ValidateIPv4(InstancedSettings.Settings.ServerIP))
            {
                // Splitting yields exactly four parts here because ValidateIPv4 required three
                // dots.
                var ip = InstancedSettings.Settings.ServerIP.Split('.');

                numericUpDownIPBlock1.Value = Convert.ToInt16(ip[0]);
                numericUpDownIPBlock2.Value = Convert.ToInt16(ip[1]);
                numericUpDownIPBlock3.Value = Convert.ToInt16(ip[2]);
                numericUpDownIPBlock4.Value = Convert.ToInt16(ip[3]);
            }

            checkBoxUseLocalHost.Checked = InstancedSettings.Settings.UseLocalHost;
            // A stored port outside 0–65535 makes the spinner throw ArgumentOutOfRangeException.
            numericUpDownPortNumber.Value = InstancedSettings.Settings.PortNumber;
        }

        /// <summary>
        /// ipString must not be null, because Count throws on null.
        /// </summary>
        public static bool ValidateIPv4(string ipString)
        {
            if (ipString.Count(c => c == '.') != 3)
                return false;

            return IPAddress.TryParse(ipString, out var _);
        }

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and limits the port spinner to 65535 and each address block to 255. It
        /// wires the three button handlers and the Load handler. BeginInit and EndInit bracket the
        /// spinners so their settings are applied together, and SuspendLayout defers layout until
        /// all controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SetupServerConnectionForm));
            this.checkBoxUseLocalHost = new CheckBox();
            this.labelDefaultPort = new Label();
            this.numericUpDownPortNumber = new NumericUpDown();
            this.labelRemoteIPAddress = new Label();
            this.buttonTestConnection = new Button();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.numericUpDownIPBlock1 = new NumericUpDown();
            this.numericUpDownIPBlock2 = new NumericUpDown();
            this.numericUpDownIPBlock3 = new NumericUpDown();
            this.numericUpDownIPBlock4 = new NumericUpDown();
            ((ISupportInitialize)(this.numericUpDownPortNumber)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownIPBlock1)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownIPBlock2)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownIPBlock3)).BeginInit();
            ((ISupportInitialize)(this.numericUpDownIPBlock4)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxUseLocalHost
            // 
            this.checkBoxUseLocalHost.AutoSize = true;
            this.checkBoxUseLocalHost.Location = new System.Drawing.Point(60, 27);
            this.checkBoxUseLocalHost.Name = "checkBoxUseLocalHost";
            this.checkBoxUseLocalHost.Size = new System.Drawing.Size(134, 17);
            this.checkBoxUseLocalHost.TabIndex = 0;
            this.checkBoxUseLocalHost.Text = "Driver is running locally";
            this.checkBoxUseLocalHost.UseVisualStyleBackColor = true;
            // 
            // labelDefaultPort
            // 
            this.labelDefaultPort.AutoSize = true;
            this.labelDefaultPort.Location = new System.Drawing.Point(60, 52);
            this.labelDefaultPort.Name = "labelDefaultPort";
            this.labelDefaultPort.Size = new System.Drawing.Size(66, 13);
            this.labelDefaultPort.TabIndex = 1;
            this.labelDefaultPort.Text = "Port Number";
            // 
            // numericUpDownPortNumber
            // 
            this.numericUpDownPortNumber.Location = new System.Drawing.Point(132, 50);
            this.numericUpDownPortNumber.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numericUpDownPortNumber.Name = "numericUpDownPortNumber";
            this.numericUpDownPortNumber.Size = new System.Drawing.Size(62, 20);
            this.numericUpDownPortNumber.TabIndex = 2;
            // 
            // labelRemoteIPAddress
            // 
            this.labelRemoteIPAddress.AutoSize = true;
            this.labelRemoteIPAddress.Location = new System.Drawing.Point(104, 79);
            this.labelRemoteIPAddress.Name = "labelRemoteIPAddress";
            this.labelRemoteIPAddress.Size = new System.Drawing.Size(57, 13);
            this.labelRemoteIPAddress.TabIndex = 3;
            this.labelRemoteIPAddress.Text = "Remote IP";
            // 
            // buttonTestConnection
            // 
            this.buttonTestConnection.Location = new System.Drawing.Point(63, 142);
            this.buttonTestConnection.Name = "buttonTestConnection";
            this.buttonTestConnection.Size = new System.Drawing.Size(131, 23);
            this.buttonTestConnection.TabIndex = 5;
            this.buttonTestConnection.Text = "Test Connection";
            this.buttonTestConnection.UseVisualStyleBackColor = true;
            this.buttonTestConnection.Click += this.buttonTestConnection_Click;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(12, 202);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += this.buttonCancel_Click;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(171, 202);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += this.buttonOK_Click;
            // 
            // numericUpDownIPBlock1
            // 
            this.numericUpDownIPBlock1.Location = new System.Drawing.Point(12, 105);
            this.numericUpDownIPBlock1.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownIPBlock1.Name = "numericUpDownIPBlock1";
            this.numericUpDownIPBlock1.Size = new System.Drawing.Size(54, 20);
            this.numericUpDownIPBlock1.TabIndex = 8;
            // 
            // numericUpDownIPBlock2
            // 
            this.numericUpDownIPBlock2.Location = new System.Drawing.Point(72, 105);
            this.numericUpDownIPBlock2.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownIPBlock2.Name = "numericUpDownIPBlock2";
            this.numericUpDownIPBlock2.Size = new System.Drawing.Size(54, 20);
            this.numericUpDownIPBlock2.TabIndex = 9;
            // 
            // numericUpDownIPBlock3
            // 
            this.numericUpDownIPBlock3.Location = new System.Drawing.Point(132, 105);
            this.numericUpDownIPBlock3.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownIPBlock3.Name = "numericUpDownIPBlock3";
            this.numericUpDownIPBlock3.Size = new System.Drawing.Size(54, 20);
            this.numericUpDownIPBlock3.TabIndex = 10;
            // 
            // numericUpDownIPBlock4
            // 
            this.numericUpDownIPBlock4.Location = new System.Drawing.Point(192, 105);
            this.numericUpDownIPBlock4.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownIPBlock4.Name = "numericUpDownIPBlock4";
            this.numericUpDownIPBlock4.Size = new System.Drawing.Size(54, 20);
            this.numericUpDownIPBlock4.TabIndex = 11;
            // 
            // SetupServerConnectionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(255, 232);
            this.Controls.Add(this.numericUpDownIPBlock4);
            this.Controls.Add(this.numericUpDownIPBlock3);
            this.Controls.Add(this.numericUpDownIPBlock2);
            this.Controls.Add(this.numericUpDownIPBlock1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonTestConnection);
            this.Controls.Add(this.labelRemoteIPAddress);
            this.Controls.Add(this.numericUpDownPortNumber);
            this.Controls.Add(this.labelDefaultPort);
            this.Controls.Add(this.checkBoxUseLocalHost);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SetupServerConnectionForm";
            this.Text = "Setup Server Connection";
            this.Load += this.SetupServerConnectionForm_Load;
            ((ISupportInitialize)(this.numericUpDownPortNumber)).EndInit();
            ((ISupportInitialize)(this.numericUpDownIPBlock1)).EndInit();
            ((ISupportInitialize)(this.numericUpDownIPBlock2)).EndInit();
            ((ISupportInitialize)(this.numericUpDownIPBlock3)).EndInit();
            ((ISupportInitialize)(this.numericUpDownIPBlock4)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
