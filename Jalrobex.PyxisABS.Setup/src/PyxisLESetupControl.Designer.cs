namespace Jalrobex.PyxisABS.Setup
{
    partial class PyxisLESetupControl
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.panelConnectionControls = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.AttachedDevices_CB = new System.Windows.Forms.ComboBox();
            this.panelConnectionControls.SuspendLayout();
            this.SuspendLayout();
            //
            // panelConnectionControls
            //
            this.panelConnectionControls.Controls.Add(this.label1);
            this.panelConnectionControls.Controls.Add(this.AttachedDevices_CB);
            this.panelConnectionControls.Location = new System.Drawing.Point(140, 20);
            this.panelConnectionControls.Name = "panelConnectionControls";
            this.panelConnectionControls.Size = new System.Drawing.Size(296, 80);
            this.panelConnectionControls.TabIndex = 2;
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(70, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Attached Devices:";
            //
            // AttachedDevices_CB
            //
            this.AttachedDevices_CB.DisplayMember = "SerialNumber";
            this.AttachedDevices_CB.FormattingEnabled = true;
            this.AttachedDevices_CB.Location = new System.Drawing.Point(171, 3);
            this.AttachedDevices_CB.Name = "AttachedDevices_CB";
            this.AttachedDevices_CB.Size = new System.Drawing.Size(122, 21);
            this.AttachedDevices_CB.TabIndex = 8;
            this.AttachedDevices_CB.SelectionChangeCommitted += new System.EventHandler(this.AttachedDevices_CB_SelectionChangeCommitted);
            //
            // PyxisLESetupControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelConnectionControls);
            this.Name = "PyxisLESetupControl";
            this.Size = new System.Drawing.Size(456, 533);
            this.Controls.SetChildIndex(this.panelConnectionControls, 0);
            this.panelConnectionControls.ResumeLayout(false);
            this.panelConnectionControls.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panelConnectionControls;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox AttachedDevices_CB;
    }
}
