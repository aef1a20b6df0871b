namespace Jalrobex.PyxisABS.Setup
{
    partial class PyxisG1SetupControl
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
            this.myRotator = null;
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelConnectionControls = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.ComPortNameCB = new System.Windows.Forms.ComboBox();
            this.panelConnectionControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelConnectionControls
            // 
            this.panelConnectionControls.Controls.Add(this.label3);
            this.panelConnectionControls.Controls.Add(this.ComPortNameCB);
            this.panelConnectionControls.Location = new System.Drawing.Point(150, 26);
            this.panelConnectionControls.Name = "panelConnectionControls";
            this.panelConnectionControls.Size = new System.Drawing.Size(296, 80);
            this.panelConnectionControls.TabIndex = 4;
            this.panelConnectionControls.Paint += new System.Windows.Forms.PaintEventHandler(this.panelConnectionControls_Paint);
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
            // PyxisG1SetupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelConnectionControls);
            this.Name = "PyxisG1SetupControl";
            this.Load += new System.EventHandler(this.SetupDialog_Shown);
            this.Controls.SetChildIndex(this.panelConnectionControls, 0);
            this.panelConnectionControls.ResumeLayout(false);
            this.panelConnectionControls.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelConnectionControls;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox ComPortNameCB;
    }
}
