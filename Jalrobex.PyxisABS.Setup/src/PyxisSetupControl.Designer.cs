namespace Jalrobex.PyxisABS.Setup
{
    partial class PyxisSetupControl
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBoxConnectionSetup = new System.Windows.Forms.GroupBox();
            this.panelConnect = new System.Windows.Forms.Panel();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.PowerLight = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanelMotion = new System.Windows.Forms.TableLayoutPanel();
            this.buttonSleep = new System.Windows.Forms.Button();
            this.buttonWake = new System.Windows.Forms.Button();
            this.propertyGridSettings = new System.Windows.Forms.PropertyGrid();
            this.timerUpdateStatus = new System.Windows.Forms.Timer(this.components);
            this.panelConnect.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PowerLight)).BeginInit();
            this.tableLayoutPanelMotion.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxConnectionSetup
            // 
            this.groupBoxConnectionSetup.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxConnectionSetup.Location = new System.Drawing.Point(0, 0);
            this.groupBoxConnectionSetup.Name = "groupBoxConnectionSetup";
            this.groupBoxConnectionSetup.Size = new System.Drawing.Size(456, 105);
            this.groupBoxConnectionSetup.TabIndex = 0;
            this.groupBoxConnectionSetup.TabStop = false;
            this.groupBoxConnectionSetup.Text = "Connection Setup";
            // 
            // panelConnect
            // 
            this.panelConnect.Controls.Add(this.labelStatus);
            this.panelConnect.Controls.Add(this.buttonConnect);
            this.panelConnect.Controls.Add(this.PowerLight);
            this.panelConnect.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelConnect.Location = new System.Drawing.Point(0, 105);
            this.panelConnect.Name = "panelConnect";
            this.panelConnect.Size = new System.Drawing.Size(456, 34);
            this.panelConnect.TabIndex = 1;
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Location = new System.Drawing.Point(128, 10);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(0, 13);
            this.labelStatus.TabIndex = 2;
            // 
            // buttonConnect
            // 
            this.buttonConnect.Location = new System.Drawing.Point(36, 5);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new System.Drawing.Size(86, 23);
            this.buttonConnect.TabIndex = 1;
            this.buttonConnect.Text = "Connect";
            this.buttonConnect.UseVisualStyleBackColor = true;
            this.buttonConnect.Click += new System.EventHandler(this.ButtonConnect_Click);
            // 
            // PowerLight
            // 
            this.PowerLight.Location = new System.Drawing.Point(8, 7);
            this.PowerLight.Name = "PowerLight";
            this.PowerLight.Size = new System.Drawing.Size(20, 20);
            this.PowerLight.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PowerLight.TabIndex = 0;
            this.PowerLight.TabStop = false;
            // 
            // tableLayoutPanelMotion
            // 
            this.tableLayoutPanelMotion.ColumnCount = 2;
            this.tableLayoutPanelMotion.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMotion.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelMotion.Controls.Add(this.buttonSleep, 0, 0);
            this.tableLayoutPanelMotion.Controls.Add(this.buttonWake, 1, 0);
            this.tableLayoutPanelMotion.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanelMotion.Location = new System.Drawing.Point(0, 139);
            this.tableLayoutPanelMotion.Name = "tableLayoutPanelMotion";
            this.tableLayoutPanelMotion.RowCount = 1;
            this.tableLayoutPanelMotion.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMotion.Size = new System.Drawing.Size(456, 32);
            this.tableLayoutPanelMotion.TabIndex = 2;
            // 
            // buttonSleep
            // 
            this.buttonSleep.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSleep.Name = "buttonSleep";
            this.buttonSleep.TabIndex = 0;
            this.buttonSleep.Text = "Sleep";
            this.buttonSleep.UseVisualStyleBackColor = true;
            this.buttonSleep.Click += new System.EventHandler(this.ButtonSleep_Click);
            // 
            // buttonWake
            // 
            this.buttonWake.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonWake.Name = "buttonWake";
            this.buttonWake.TabIndex = 1;
            this.buttonWake.Text = "Wake";
            this.buttonWake.UseVisualStyleBackColor = true;
            this.buttonWake.Click += new System.EventHandler(this.ButtonWake_Click);
            // 
            // propertyGridSettings
            // 
            this.propertyGridSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGridSettings.Location = new System.Drawing.Point(0, 171);
            this.propertyGridSettings.Name = "propertyGridSettings";
            this.propertyGridSettings.Size = new System.Drawing.Size(456, 362);
            this.propertyGridSettings.TabIndex = 3;
            this.propertyGridSettings.ToolbarVisible = false;
            // 
            // timerUpdateStatus
            // 
            this.timerUpdateStatus.Interval = 1000;
            this.timerUpdateStatus.Tick += new System.EventHandler(this.TimerUpdateStatus_Tick);
            // 
            // PyxisSetupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.propertyGridSettings);
            this.Controls.Add(this.tableLayoutPanelMotion);
            this.Controls.Add(this.panelConnect);
            this.Controls.Add(this.groupBoxConnectionSetup);
            this.Name = "PyxisSetupControl";
            this.Size = new System.Drawing.Size(456, 533);
            this.Load += new System.EventHandler(this.PyxisSetupControl_Load);
            this.panelConnect.ResumeLayout(false);
            this.panelConnect.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PowerLight)).EndInit();
            this.tableLayoutPanelMotion.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        protected System.Windows.Forms.GroupBox groupBoxConnectionSetup;
        private System.Windows.Forms.Panel panelConnect;
        protected System.Windows.Forms.Label labelStatus;
        protected System.Windows.Forms.Button buttonConnect;
        protected System.Windows.Forms.PictureBox PowerLight;
        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanelMotion;
        protected System.Windows.Forms.Button buttonSleep;
        protected System.Windows.Forms.Button buttonWake;
        protected System.Windows.Forms.PropertyGrid propertyGridSettings;
        private System.Windows.Forms.Timer timerUpdateStatus;
    }
}
