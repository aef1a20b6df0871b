namespace Jalrobex.DriverAccess
{
    partial class InterfaceSetup
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InterfaceSetup));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.instanceOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addNewDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.useSelectedDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setSelectedAsDefaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeSelectedDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.serverSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.explainThisToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonExit = new System.Windows.Forms.Button();
            this.tabControlInstances = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.buttonUseThisDevice = new System.Windows.Forms.Button();
            this.buttonMakeDefault = new System.Windows.Forms.Button();
            this.menuStrip1.SuspendLayout();
            this.tabControlInstances.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.instanceOptionsToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(494, 24);
            this.menuStrip1.TabIndex = 8;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // instanceOptionsToolStripMenuItem
            // 
            this.instanceOptionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addNewDeviceToolStripMenuItem,
            this.useSelectedDeviceToolStripMenuItem,
            this.setSelectedAsDefaultToolStripMenuItem,
            this.removeSelectedDeviceToolStripMenuItem});
            this.instanceOptionsToolStripMenuItem.Name = "instanceOptionsToolStripMenuItem";
            this.instanceOptionsToolStripMenuItem.Size = new System.Drawing.Size(99, 20);
            this.instanceOptionsToolStripMenuItem.Text = "Device Options";
            // 
            // addNewDeviceToolStripMenuItem
            // 
            this.addNewDeviceToolStripMenuItem.Name = "addNewDeviceToolStripMenuItem";
            this.addNewDeviceToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.addNewDeviceToolStripMenuItem.Text = "Add New Device";
            this.addNewDeviceToolStripMenuItem.Click += new System.EventHandler(this.addNewDeviceToolStripMenuItem_Click);
            // 
            // useSelectedDeviceToolStripMenuItem
            // 
            this.useSelectedDeviceToolStripMenuItem.Name = "useSelectedDeviceToolStripMenuItem";
            this.useSelectedDeviceToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.useSelectedDeviceToolStripMenuItem.Text = "Use Selected Device";
            this.useSelectedDeviceToolStripMenuItem.Click += new System.EventHandler(this.useSelectedDeviceToolStripMenuItem_Click);
            // 
            // setSelectedAsDefaultToolStripMenuItem
            // 
            this.setSelectedAsDefaultToolStripMenuItem.Name = "setSelectedAsDefaultToolStripMenuItem";
            this.setSelectedAsDefaultToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.setSelectedAsDefaultToolStripMenuItem.Text = "Set Selected as Default";
            this.setSelectedAsDefaultToolStripMenuItem.Click += new System.EventHandler(this.setSelectedAsDefaultToolStripMenuItem_Click);
            // 
            // removeSelectedDeviceToolStripMenuItem
            // 
            this.removeSelectedDeviceToolStripMenuItem.Name = "removeSelectedDeviceToolStripMenuItem";
            this.removeSelectedDeviceToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.removeSelectedDeviceToolStripMenuItem.Text = "Remove Selected Device";
            this.removeSelectedDeviceToolStripMenuItem.Click += new System.EventHandler(this.removeSelectedDeviceToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.serverSettingsToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.settingsToolStripMenuItem.Text = "Settings";
            // 
            // serverSettingsToolStripMenuItem
            // 
            this.serverSettingsToolStripMenuItem.Name = "serverSettingsToolStripMenuItem";
            this.serverSettingsToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.serverSettingsToolStripMenuItem.Text = "Server Settings";
            this.serverSettingsToolStripMenuItem.Click += new System.EventHandler(this.serverSettingsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.explainThisToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // explainThisToolStripMenuItem
            // 
            this.explainThisToolStripMenuItem.Name = "explainThisToolStripMenuItem";
            this.explainThisToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.explainThisToolStripMenuItem.Text = "Explain This";
            this.explainThisToolStripMenuItem.Click += new System.EventHandler(this.explainThisToolStripMenuItem_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonExit.Location = new System.Drawing.Point(347, 612);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(141, 37);
            this.buttonExit.TabIndex = 10;
            this.buttonExit.Text = "Exit";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // tabControlInstances
            // 
            this.tabControlInstances.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlInstances.Controls.Add(this.tabPage1);
            this.tabControlInstances.Controls.Add(this.tabPage2);
            this.tabControlInstances.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControlInstances.Location = new System.Drawing.Point(12, 27);
            this.tabControlInstances.Name = "tabControlInstances";
            this.tabControlInstances.SelectedIndex = 0;
            this.tabControlInstances.Size = new System.Drawing.Size(476, 578);
            this.tabControlInstances.TabIndex = 12;
            // 
            // tabPage1
            // 
            this.tabPage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPage1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(468, 552);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(468, 552);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel2});
            this.statusStrip1.Location = new System.Drawing.Point(0, 652);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(494, 22);
            this.statusStrip1.TabIndex = 13;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 17);
            this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(118, 17);
            this.toolStripStatusLabel2.Text = "toolStripStatusLabel2";
            // 
            // buttonUseThisDevice
            // 
            this.buttonUseThisDevice.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUseThisDevice.Location = new System.Drawing.Point(12, 612);
            this.buttonUseThisDevice.Name = "buttonUseThisDevice";
            this.buttonUseThisDevice.Size = new System.Drawing.Size(141, 37);
            this.buttonUseThisDevice.TabIndex = 14;
            this.buttonUseThisDevice.Text = "Use selected device";
            this.buttonUseThisDevice.UseVisualStyleBackColor = true;
            this.buttonUseThisDevice.Click += new System.EventHandler(this.useSelectedDeviceToolStripMenuItem_Click);
            // 
            // buttonMakeDefault
            // 
            this.buttonMakeDefault.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonMakeDefault.Location = new System.Drawing.Point(178, 612);
            this.buttonMakeDefault.Name = "buttonMakeDefault";
            this.buttonMakeDefault.Size = new System.Drawing.Size(141, 37);
            this.buttonMakeDefault.TabIndex = 15;
            this.buttonMakeDefault.Text = "Make selected default";
            this.buttonMakeDefault.UseVisualStyleBackColor = true;
            this.buttonMakeDefault.Click += new System.EventHandler(this.setSelectedAsDefaultToolStripMenuItem_Click);
            // 
            // InterfaceSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(494, 674);
            this.Controls.Add(this.buttonMakeDefault);
            this.Controls.Add(this.buttonUseThisDevice);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tabControlInstances);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "InterfaceSetup";
            this.Text = "Pyxis Universal Driver Setup";
            this.Load += new System.EventHandler(this.InterfaceSetup_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tabControlInstances.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem explainThisToolStripMenuItem;
        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem serverSettingsToolStripMenuItem;
        private System.Windows.Forms.TabControl tabControlInstances;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.ToolStripMenuItem instanceOptionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addNewDeviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem useSelectedDeviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setSelectedAsDefaultToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeSelectedDeviceToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button buttonUseThisDevice;
        private System.Windows.Forms.Button buttonMakeDefault;
    }
}
