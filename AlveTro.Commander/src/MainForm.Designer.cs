namespace AlveTro.Commander
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.upgradeFirmToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRotators = new System.Windows.Forms.ToolStripMenuItem();
            this.homeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.homeRotatorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.positionAndTemperatureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rotatorGraphicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.relativeRotatorAdjustToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.absoluteRotatorAdjustToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.alwaysOnTopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.documentationToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForUpdatesToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFirmwareBootloaderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.DevicesRotator_ToolStripMenuLabel = new System.Windows.Forms.ToolStripMenuItem();
            this.setupRotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectRotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disconnectRotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.documentationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.statusStripUpdates = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelSoftwareUpdate = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelFirmwareUpdate = new System.Windows.Forms.ToolStripStatusLabel();
            this.PyxisAlerts = new System.Windows.Forms.NotifyIcon(this.components);
            this.panelRotator = new System.Windows.Forms.Panel();
            this.menuStrip1.SuspendLayout();
            this.statusStripUpdates.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.toolStripMenuItemRotators,
            this.homeToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.helpToolStripMenuItem1});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
            this.menuStrip1.Size = new System.Drawing.Size(316, 24);
            this.menuStrip1.TabIndex = 32;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem,
            this.upgradeFirmToolStripMenuItem,
            this.exitToolStripMenuItem1});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.connectToolStripMenuItem.Text = "Connect";
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // upgradeFirmToolStripMenuItem
            // 
            this.upgradeFirmToolStripMenuItem.Name = "upgradeFirmToolStripMenuItem";
            this.upgradeFirmToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.upgradeFirmToolStripMenuItem.Text = "Upgrade Gen 3.0 Firmware...";
            this.upgradeFirmToolStripMenuItem.Click += new System.EventHandler(this.upgradeFirmToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem1
            // 
            this.exitToolStripMenuItem1.Name = "exitToolStripMenuItem1";
            this.exitToolStripMenuItem1.Size = new System.Drawing.Size(222, 22);
            this.exitToolStripMenuItem1.Text = "Exit";
            this.exitToolStripMenuItem1.Click += new System.EventHandler(this.exitToolStripMenuItem1_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(46, 20);
            this.toolsToolStripMenuItem.Text = "Tools";
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.settingsToolStripMenuItem.Text = "Settings";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.setupRotatorToolStripMenuItem_Click);
            // 
            // toolStripMenuItemRotators
            // 
            this.toolStripMenuItemRotators.Name = "toolStripMenuItemRotators";
            this.toolStripMenuItemRotators.Size = new System.Drawing.Size(63, 20);
            this.toolStripMenuItemRotators.Text = "Rotators";
            // 
            // homeToolStripMenuItem
            // 
            this.homeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.homeRotatorToolStripMenuItem});
            this.homeToolStripMenuItem.Name = "homeToolStripMenuItem";
            this.homeToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
            this.homeToolStripMenuItem.Text = "Home";
            // 
            // homeRotatorToolStripMenuItem
            // 
            this.homeRotatorToolStripMenuItem.Name = "homeRotatorToolStripMenuItem";
            this.homeRotatorToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.homeRotatorToolStripMenuItem.Text = "Home Rotator";
            this.homeRotatorToolStripMenuItem.Click += new System.EventHandler(this.homeRotatorToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showAllToolStripMenuItem,
            this.toolStripSeparator5,
            this.positionAndTemperatureToolStripMenuItem,
            this.rotatorGraphicToolStripMenuItem,
            this.relativeRotatorAdjustToolStripMenuItem,
            this.absoluteRotatorAdjustToolStripMenuItem,
            this.toolStripSeparator6,
            this.alwaysOnTopToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // showAllToolStripMenuItem
            // 
            this.showAllToolStripMenuItem.CheckOnClick = true;
            this.showAllToolStripMenuItem.Name = "showAllToolStripMenuItem";
            this.showAllToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.showAllToolStripMenuItem.Text = "Show All";
            this.showAllToolStripMenuItem.Click += new System.EventHandler(this.showAllToolStripMenuItem_Click_1);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(197, 6);
            // 
            // positionAndTemperatureToolStripMenuItem
            // 
            this.positionAndTemperatureToolStripMenuItem.Checked = true;
            this.positionAndTemperatureToolStripMenuItem.CheckOnClick = true;
            this.positionAndTemperatureToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.positionAndTemperatureToolStripMenuItem.Name = "positionAndTemperatureToolStripMenuItem";
            this.positionAndTemperatureToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.positionAndTemperatureToolStripMenuItem.Text = "Position";
            // 
            // rotatorGraphicToolStripMenuItem
            // 
            this.rotatorGraphicToolStripMenuItem.Checked = true;
            this.rotatorGraphicToolStripMenuItem.CheckOnClick = true;
            this.rotatorGraphicToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.rotatorGraphicToolStripMenuItem.Name = "rotatorGraphicToolStripMenuItem";
            this.rotatorGraphicToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.rotatorGraphicToolStripMenuItem.Text = "Rotator Graphic";
            // 
            // relativeRotatorAdjustToolStripMenuItem
            // 
            this.relativeRotatorAdjustToolStripMenuItem.Checked = true;
            this.relativeRotatorAdjustToolStripMenuItem.CheckOnClick = true;
            this.relativeRotatorAdjustToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.relativeRotatorAdjustToolStripMenuItem.Name = "relativeRotatorAdjustToolStripMenuItem";
            this.relativeRotatorAdjustToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.relativeRotatorAdjustToolStripMenuItem.Text = "Relative Rotator Adjust";
            // 
            // absoluteRotatorAdjustToolStripMenuItem
            // 
            this.absoluteRotatorAdjustToolStripMenuItem.Checked = true;
            this.absoluteRotatorAdjustToolStripMenuItem.CheckOnClick = true;
            this.absoluteRotatorAdjustToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.absoluteRotatorAdjustToolStripMenuItem.Name = "absoluteRotatorAdjustToolStripMenuItem";
            this.absoluteRotatorAdjustToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.absoluteRotatorAdjustToolStripMenuItem.Text = "Absolute Rotator Adjust";
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(197, 6);
            // 
            // alwaysOnTopToolStripMenuItem
            // 
            this.alwaysOnTopToolStripMenuItem.CheckOnClick = true;
            this.alwaysOnTopToolStripMenuItem.Name = "alwaysOnTopToolStripMenuItem";
            this.alwaysOnTopToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.alwaysOnTopToolStripMenuItem.Text = "Always On Top";
            this.alwaysOnTopToolStripMenuItem.Click += new System.EventHandler(this.alwaysOnTopToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem1
            // 
            this.helpToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem1,
            this.documentationToolStripMenuItem1,
            this.checkForUpdatesToolStripMenuItem1});
            this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
            this.helpToolStripMenuItem1.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem1.Text = "Help";
            // 
            // aboutToolStripMenuItem1
            // 
            this.aboutToolStripMenuItem1.Name = "aboutToolStripMenuItem1";
            this.aboutToolStripMenuItem1.Size = new System.Drawing.Size(182, 22);
            this.aboutToolStripMenuItem1.Text = "About";
            this.aboutToolStripMenuItem1.Click += new System.EventHandler(this.aboutToolStripMenuItem1_Click);
            // 
            // documentationToolStripMenuItem1
            // 
            this.documentationToolStripMenuItem1.Name = "documentationToolStripMenuItem1";
            this.documentationToolStripMenuItem1.Size = new System.Drawing.Size(182, 22);
            this.documentationToolStripMenuItem1.Text = "Documentation";
            this.documentationToolStripMenuItem1.Click += new System.EventHandler(this.documentationToolStripMenuItem_Click);
            // 
            // checkForUpdatesToolStripMenuItem1
            // 
            this.checkForUpdatesToolStripMenuItem1.Name = "checkForUpdatesToolStripMenuItem1";
            this.checkForUpdatesToolStripMenuItem1.Size = new System.Drawing.Size(182, 22);
            this.checkForUpdatesToolStripMenuItem1.Text = "Check For Updates...";
            this.checkForUpdatesToolStripMenuItem1.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            // 
            // deviceToolStripMenuItem
            // 
            this.deviceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem,
            this.openFirmwareBootloaderToolStripMenuItem});
            this.deviceToolStripMenuItem.Name = "deviceToolStripMenuItem";
            this.deviceToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.deviceToolStripMenuItem.Text = "File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // openFirmwareBootloaderToolStripMenuItem
            // 
            this.openFirmwareBootloaderToolStripMenuItem.Name = "openFirmwareBootloaderToolStripMenuItem";
            this.openFirmwareBootloaderToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(130, 6);
            // 
            // DevicesRotator_ToolStripMenuLabel
            // 
            this.DevicesRotator_ToolStripMenuLabel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.DevicesRotator_ToolStripMenuLabel.Font = new System.Drawing.Font("Segoe UI", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DevicesRotator_ToolStripMenuLabel.Name = "DevicesRotator_ToolStripMenuLabel";
            this.DevicesRotator_ToolStripMenuLabel.Size = new System.Drawing.Size(133, 22);
            this.DevicesRotator_ToolStripMenuLabel.Text = "Rotator:";
            // 
            // setupRotToolStripMenuItem
            // 
            this.setupRotToolStripMenuItem.Name = "setupRotToolStripMenuItem";
            this.setupRotToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
            this.setupRotToolStripMenuItem.Text = "Setup...";
            this.setupRotToolStripMenuItem.Click += new System.EventHandler(this.setupRotatorToolStripMenuItem_Click);
            // 
            // connectRotToolStripMenuItem
            // 
            this.connectRotToolStripMenuItem.Name = "connectRotToolStripMenuItem";
            this.connectRotToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
            this.connectRotToolStripMenuItem.Text = "Connect";
            this.connectRotToolStripMenuItem.Click += new System.EventHandler(this.connectRotToolStripMenuItem_Click);
            // 
            // disconnectRotToolStripMenuItem
            // 
            this.disconnectRotToolStripMenuItem.Name = "disconnectRotToolStripMenuItem";
            this.disconnectRotToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
            this.disconnectRotToolStripMenuItem.Text = "Disconnect";
            this.disconnectRotToolStripMenuItem.Click += new System.EventHandler(this.disconnectRotToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(220, 6);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(220, 6);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(220, 6);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem,
            this.documentationToolStripMenuItem,
            this.checkForUpdatesToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.aboutToolStripMenuItem.Text = "About...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // documentationToolStripMenuItem
            // 
            this.documentationToolStripMenuItem.Name = "documentationToolStripMenuItem";
            this.documentationToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.checkForUpdatesToolStripMenuItem.Text = "Check For Updates...";
            this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            // 
            // StatusLabel
            // 
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(114, 17);
            this.StatusLabel.Text = "Hub Not Connected";
            // 
            // statusStripUpdates
            // 
            this.statusStripUpdates.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelSoftwareUpdate,
            this.toolStripStatusLabelFirmwareUpdate});
            this.statusStripUpdates.Location = new System.Drawing.Point(0, 599);
            this.statusStripUpdates.Name = "statusStripUpdates";
            this.statusStripUpdates.Padding = new System.Windows.Forms.Padding(1, 0, 10, 0);
            this.statusStripUpdates.Size = new System.Drawing.Size(316, 22);
            this.statusStripUpdates.TabIndex = 41;
            this.statusStripUpdates.Text = "statusStrip1";
            // 
            // toolStripStatusLabelSoftwareUpdate
            // 
            this.toolStripStatusLabelSoftwareUpdate.Margin = new System.Windows.Forms.Padding(0, 3, 40, 2);
            this.toolStripStatusLabelSoftwareUpdate.Name = "toolStripStatusLabelSoftwareUpdate";
            this.toolStripStatusLabelSoftwareUpdate.Size = new System.Drawing.Size(129, 17);
            this.toolStripStatusLabelSoftwareUpdate.Text = "Checking for updates...";
            // 
            // toolStripStatusLabelFirmwareUpdate
            // 
            this.toolStripStatusLabelFirmwareUpdate.Name = "toolStripStatusLabelFirmwareUpdate";
            this.toolStripStatusLabelFirmwareUpdate.Size = new System.Drawing.Size(0, 17);
            this.toolStripStatusLabelFirmwareUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PyxisAlerts
            // 
            this.PyxisAlerts.Text = "notifyIcon1";
            this.PyxisAlerts.Visible = true;
            // 
            // panelRotator
            // 
            this.panelRotator.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelRotator.Location = new System.Drawing.Point(12, 27);
            this.panelRotator.Name = "panelRotator";
            this.panelRotator.Size = new System.Drawing.Size(292, 569);
            this.panelRotator.TabIndex = 42;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(316, 621);
            this.Controls.Add(this.panelRotator);
            this.Controls.Add(this.statusStripUpdates);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Pyxis Commander";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.ResizeEnd += new System.EventHandler(this.Form1_ResizeEnd);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStripUpdates.ResumeLayout(false);
            this.statusStripUpdates.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem deviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel StatusLabel;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem documentationToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem setupRotToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectRotToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disconnectRotToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openFirmwareBootloaderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DevicesRotator_ToolStripMenuLabel;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem documentationToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem upgradeFirmToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem positionAndTemperatureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem relativeRotatorAdjustToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem absoluteRotatorAdjustToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem alwaysOnTopToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rotatorGraphicToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem homeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem homeRotatorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStripUpdates;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelSoftwareUpdate;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelFirmwareUpdate;
        private System.Windows.Forms.NotifyIcon PyxisAlerts;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRotators;
        private System.Windows.Forms.Panel panelRotator;
    }
}
