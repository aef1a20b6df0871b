/*
 * A modal dialog that lets the user choose one driver from a supplied list by friendly name and,
 * on Ok, creates a RotatorInstance from that driver's GUID. The constructor fills a drop-down list
 * sorted by name, and selecting an entry shows the matching driver's description. Ok looks the
 * chosen name up again in the stored list, sets NewInstance and DialogResult.OK, and then closes
 * the dialog.
 */
using EvvoMex.Device;
using EvvoMex.Rotator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Jalrobex.DriverAccess
{
    public class AddNewInterface : Form
    {
        /// <summary>
        /// Stays null until the Ok handler finds a driver, so callers should read it only after the
        /// dialog returns DialogResult.OK.
        /// </summary>
        public RotatorInstance NewInstance { get; internal set; }
        private List<DriverDetails> driverDetails;
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelDeviceType;
        private ComboBox comboBoxDeviceType;
        private Button buttonOk;
        private Button buttonCancel;
        private Label labelDesc;

        public AddNewInterface(List<DriverDetails> driverdetails)
        {
            InitializeComponent();
            // The field keeps the caller's order; only the local copy is sorted, so the lookups
            // below match by name rather than by index.
            driverDetails = driverdetails;
            driverdetails = driverdetails.OrderBy(o => o.FriendlyName).ToList();
            // With no drivers the drop-down stays empty with nothing selected, so Ok shows the
            // selection prompt.
            if (driverdetails.Count == 0)
            { MessageBox.Show("Could not load any drivers. This could mean that the server is down or that you did not install any device types."); return; }
            foreach (DriverDetails driver in driverdetails)
            {
                comboBoxDeviceType.Items.Add(driver.FriendlyName);
            }
            // Setting index 0 fires SelectedIndexChanged, which fills in the description of the
            // alphabetically first driver.
            comboBoxDeviceType.SelectedIndex = 0;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (comboBoxDeviceType.SelectedItem != null)
            {
                // Matching by name means that if two drivers share a friendly name, the first one
                // in the caller's order is used.
                var driver = driverDetails.FirstOrDefault(dd => dd.FriendlyName == comboBoxDeviceType.SelectedItem.ToString());
                if (driver != null)
                {
                    NewInstance = new RotatorInstance(driver.DriverGUID, -1);
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    MessageBox.Show("Please select a device type.");
                }
            }
            else
            {
                MessageBox.Show("Please select a device type.");
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void comboBoxDeviceType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var item = driverDetails.FirstOrDefault(dd => dd.FriendlyName == comboBoxDeviceType.SelectedItem.ToString());
                if (item != null)
                {
                    labelDesc.Text = item.Description;

                }
            }
            catch
            {
                // If the lookup throws, a generic description built from the selected name is
                // shown instead.
                labelDesc.Text = "A rotator driver for the " + comboBoxDeviceType.SelectedItem.ToString();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddNewInterface));
            tableLayoutPanel1 = new TableLayoutPanel();
            labelDeviceType = new Label();
            comboBoxDeviceType = new ComboBox();
            buttonOk = new Button();
            buttonCancel = new Button();
            labelDesc = new Label();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 31.39931F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 68.60069F));
            tableLayoutPanel1.Controls.Add(labelDeviceType, 0, 0);
            tableLayoutPanel1.Controls.Add(comboBoxDeviceType, 1, 0);
            tableLayoutPanel1.Controls.Add(buttonOk, 1, 2);
            tableLayoutPanel1.Controls.Add(buttonCancel, 0, 2);
            tableLayoutPanel1.Controls.Add(labelDesc, 1, 1);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 30F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 45F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
            tableLayoutPanel1.Size = new Size(293, 151);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // labelDeviceType
            // 
            labelDeviceType.Anchor = AnchorStyles.Right;
            labelDeviceType.AutoSize = true;
            labelDeviceType.Location = new Point(17, 16);
            labelDeviceType.Name = "labelDeviceType";
            labelDeviceType.Size = new Size(71, 13);
            labelDeviceType.TabIndex = 4;
            labelDeviceType.Text = "Device Type:";
            // 
            // comboBoxDeviceType
            // 
            comboBoxDeviceType.Anchor = AnchorStyles.Left;
            comboBoxDeviceType.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxDeviceType.FormattingEnabled = true;
            comboBoxDeviceType.Location = new Point(94, 12);
            comboBoxDeviceType.Name = "comboBoxDeviceType";
            comboBoxDeviceType.Size = new Size(196, 21);
            comboBoxDeviceType.TabIndex = 1;
            comboBoxDeviceType.SelectedIndexChanged += new EventHandler(comboBoxDeviceType_SelectedIndexChanged);
            // 
            // buttonOk
            // 
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOk.Location = new Point(215, 125);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(75, 23);
            buttonOk.TabIndex = 2;
            buttonOk.Text = "Ok";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += new EventHandler(buttonOk_Click);
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonCancel.Location = new Point(3, 125);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 3;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            // 
            // labelDesc
            // 
            labelDesc.AutoSize = true;
            labelDesc.Location = new Point(94, 45);
            labelDesc.Name = "labelDesc";
            labelDesc.Size = new Size(91, 13);
            labelDesc.TabIndex = 5;
            labelDesc.Text = "Driver Description";
            // 
            // AddNewInterface
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(293, 151);
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.Fixed3D;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "AddNewInterface";
            Text = "Add New Driver Instance";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
