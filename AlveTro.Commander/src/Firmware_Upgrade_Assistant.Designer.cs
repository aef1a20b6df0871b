namespace AlveTro.Commander
{
    partial class Firmware_Upgrade_Assistant
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Firmware_Upgrade_Assistant));
            this.label1 = new System.Windows.Forms.Label();
            this.HexFilePathTB = new System.Windows.Forms.TextBox();
            this.BrowseBtn = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.AutoDownloadBtn = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.UploadNowBtn = new System.Windows.Forms.Button();
            this.CloseBtn = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.FactoryReset = new System.Windows.Forms.Button();
            this.NewFirmLBL = new System.Windows.Forms.Label();
            this.CurrentFirmLBL = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.DownloadProgBar = new System.Windows.Forms.ProgressBar();
            this.DownloadingLBL = new System.Windows.Forms.Label();
            this.txtInfo = new System.Windows.Forms.TextBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.label3 = new System.Windows.Forms.Label();
            this.TimeoutCB = new System.Windows.Forms.ComboBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(20, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(717, 47);
            this.label1.TabIndex = 0;
            this.label1.Text = "This utility is provided to you to assist in the process of upgrading your Pyxis Rotator. The firmware is the program which runs inside the device.";
            // 
            // HexFilePathTB
            // 
            this.HexFilePathTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.HexFilePathTB.Location = new System.Drawing.Point(185, 221);
            this.HexFilePathTB.Multiline = true;
            this.HexFilePathTB.Name = "HexFilePathTB";
            this.HexFilePathTB.ReadOnly = true;
            this.HexFilePathTB.Size = new System.Drawing.Size(459, 34);
            this.HexFilePathTB.TabIndex = 6;
            // 
            // BrowseBtn
            // 
            this.BrowseBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BrowseBtn.Location = new System.Drawing.Point(650, 232);
            this.BrowseBtn.Name = "BrowseBtn";
            this.BrowseBtn.Size = new System.Drawing.Size(66, 23);
            this.BrowseBtn.TabIndex = 7;
            this.BrowseBtn.Text = "Browse";
            this.BrowseBtn.UseVisualStyleBackColor = true;
            this.BrowseBtn.Click += new System.EventHandler(this.BrowseBtn_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(185, 59);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(117, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Download Hex File:";
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.Location = new System.Drawing.Point(185, 79);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(531, 48);
            this.label5.TabIndex = 5;
            this.label5.Text = resources.GetString("label5.Text");
            // 
            // AutoDownloadBtn
            // 
            this.AutoDownloadBtn.Location = new System.Drawing.Point(372, 130);
            this.AutoDownloadBtn.Name = "AutoDownloadBtn";
            this.AutoDownloadBtn.Size = new System.Drawing.Size(121, 23);
            this.AutoDownloadBtn.TabIndex = 8;
            this.AutoDownloadBtn.Text = "Auto Download...";
            this.AutoDownloadBtn.UseVisualStyleBackColor = true;
            this.AutoDownloadBtn.Click += new System.EventHandler(this.AutoDownloadBtn_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(185, 173);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(150, 13);
            this.label8.TabIndex = 9;
            this.label8.Text = "Select Hex File Location:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(185, 275);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(105, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Upload Firmware:";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(185, 297);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(530, 25);
            this.label7.TabIndex = 11;
            this.label7.Text = "Press the \"Upload Now\" button to complete the firmware upgrade process.";
            // 
            // UploadNowBtn
            // 
            this.UploadNowBtn.Enabled = false;
            this.UploadNowBtn.Location = new System.Drawing.Point(492, 321);
            this.UploadNowBtn.Name = "UploadNowBtn";
            this.UploadNowBtn.Size = new System.Drawing.Size(84, 23);
            this.UploadNowBtn.TabIndex = 12;
            this.UploadNowBtn.Text = "Upload Now";
            this.UploadNowBtn.UseVisualStyleBackColor = true;
            this.UploadNowBtn.Click += new System.EventHandler(this.UploadNowBtn_Click);
            // 
            // CloseBtn
            // 
            this.CloseBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseBtn.Location = new System.Drawing.Point(662, 513);
            this.CloseBtn.Name = "CloseBtn";
            this.CloseBtn.Size = new System.Drawing.Size(75, 23);
            this.CloseBtn.TabIndex = 13;
            this.CloseBtn.Text = "Close";
            this.CloseBtn.UseVisualStyleBackColor = true;
            this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panel1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.panel1.Controls.Add(this.FactoryReset);
            this.panel1.Controls.Add(this.NewFirmLBL);
            this.panel1.Controls.Add(this.CurrentFirmLBL);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Location = new System.Drawing.Point(23, 54);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(145, 475);
            this.panel1.TabIndex = 14;
            // 
            // FactoryReset
            // 
            this.FactoryReset.Location = new System.Drawing.Point(3, 419);
            this.FactoryReset.Name = "FactoryReset";
            this.FactoryReset.Size = new System.Drawing.Size(139, 23);
            this.FactoryReset.TabIndex = 3;
            this.FactoryReset.Text = "Factory Reset";
            this.FactoryReset.UseVisualStyleBackColor = true;
            this.FactoryReset.Click += new System.EventHandler(this.FactoryReset_Click);
            // 
            // NewFirmLBL
            // 
            this.NewFirmLBL.AutoSize = true;
            this.NewFirmLBL.Location = new System.Drawing.Point(22, 128);
            this.NewFirmLBL.Name = "NewFirmLBL";
            this.NewFirmLBL.Size = new System.Drawing.Size(34, 13);
            this.NewFirmLBL.TabIndex = 1;
            this.NewFirmLBL.Text = "- - - - -";
            // 
            // CurrentFirmLBL
            // 
            this.CurrentFirmLBL.AutoSize = true;
            this.CurrentFirmLBL.Location = new System.Drawing.Point(22, 55);
            this.CurrentFirmLBL.Name = "CurrentFirmLBL";
            this.CurrentFirmLBL.Size = new System.Drawing.Size(34, 13);
            this.CurrentFirmLBL.TabIndex = 1;
            this.CurrentFirmLBL.Text = "- - - - -";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(12, 90);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(107, 26);
            this.label9.TabIndex = 0;
            this.label9.Text = "Latest Released \r\nFirmware Version:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(12, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(109, 26);
            this.label2.TabIndex = 0;
            this.label2.Text = "Currently Installed\r\nFirmware Version:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(185, 196);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(415, 13);
            this.label11.TabIndex = 15;
            this.label11.Text = "Click the \"Browse\" button to select the Hex File location if you manually downloaded it.";
            // 
            // DownloadProgBar
            // 
            this.DownloadProgBar.Location = new System.Drawing.Point(516, 130);
            this.DownloadProgBar.MarqueeAnimationSpeed = 1;
            this.DownloadProgBar.Name = "DownloadProgBar";
            this.DownloadProgBar.Size = new System.Drawing.Size(100, 23);
            this.DownloadProgBar.TabIndex = 16;
            this.DownloadProgBar.Visible = false;
            // 
            // DownloadingLBL
            // 
            this.DownloadingLBL.AutoSize = true;
            this.DownloadingLBL.Location = new System.Drawing.Point(624, 135);
            this.DownloadingLBL.Name = "DownloadingLBL";
            this.DownloadingLBL.Size = new System.Drawing.Size(78, 13);
            this.DownloadingLBL.TabIndex = 17;
            this.DownloadingLBL.Text = "Downloading...";
            this.DownloadingLBL.Visible = false;
            // 
            // txtInfo
            // 
            this.txtInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtInfo.Location = new System.Drawing.Point(188, 355);
            this.txtInfo.Multiline = true;
            this.txtInfo.Name = "txtInfo";
            this.txtInfo.ReadOnly = true;
            this.txtInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtInfo.Size = new System.Drawing.Size(527, 110);
            this.txtInfo.TabIndex = 18;
            this.txtInfo.TextChanged += new System.EventHandler(this.txtInfo_TextChanged);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(188, 473);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(527, 23);
            this.progressBar.TabIndex = 19;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(307, 326);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(93, 13);
            this.label3.TabIndex = 20;
            this.label3.Text = "Bootload Timeout:";
            this.toolTip1.SetToolTip(this.label3, "The amount of time that the program will wait for a device reset before the process times out.");
            // 
            // TimeoutCB
            // 
            this.TimeoutCB.FormattingEnabled = true;
            this.TimeoutCB.Items.AddRange(new object[] {
            "10 Sec",
            "30 Sec",
            "60 Sec"});
            this.TimeoutCB.Location = new System.Drawing.Point(407, 322);
            this.TimeoutCB.Name = "TimeoutCB";
            this.TimeoutCB.Size = new System.Drawing.Size(65, 21);
            this.TimeoutCB.TabIndex = 21;
            this.TimeoutCB.Text = "10 Sec";
            this.toolTip1.SetToolTip(this.TimeoutCB, "The amount of time that the program will wait for a device reset before the process times out.");
            // 
            // Firmware_Upgrade_Assistant
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(757, 541);
            this.Controls.Add(this.TimeoutCB);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.txtInfo);
            this.Controls.Add(this.DownloadingLBL);
            this.Controls.Add(this.DownloadProgBar);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.CloseBtn);
            this.Controls.Add(this.UploadNowBtn);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.BrowseBtn);
            this.Controls.Add(this.AutoDownloadBtn);
            this.Controls.Add(this.HexFilePathTB);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Firmware_Upgrade_Assistant";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Firmware Upgrade Assistant";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Firmware_Upgrade_Assistant_FormClosing);
            this.Load += new System.EventHandler(this.Firmware_Upgrade_Assistant_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox HexFilePathTB;
        private System.Windows.Forms.Button BrowseBtn;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button AutoDownloadBtn;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button UploadNowBtn;
        private System.Windows.Forms.Button CloseBtn;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label NewFirmLBL;
        private System.Windows.Forms.Label CurrentFirmLBL;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ProgressBar DownloadProgBar;
        private System.Windows.Forms.Label DownloadingLBL;
        private System.Windows.Forms.TextBox txtInfo;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ComboBox TimeoutCB;
        private System.Windows.Forms.Button FactoryReset;
    }
}
