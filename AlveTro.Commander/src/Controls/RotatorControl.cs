/*
 * Shows and drives one IPyxis rotator in a stack of panels. The owner calls updateStatusRot to
 * read the driver's connection, position, target and motion state into fields and labels; both
 * paint handlers draw from those cached values, so the picture changes only after such a read.
 * Clicking the power light toggles the connection, and the buttons pass the entered degrees to
 * Move, Halt or MoveAbsolute, with any exception logged and shown in an error box.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Jalrobex.Interfaces;
using Jalrobex.UI;

namespace Jalrobex.Controls
{
    /// <summary>
    /// One rotator: the power light that connects and disconnects it, the position display, the rotator
    /// graphic and the relative and absolute adjust panels (shown or hidden by setFormHeight).
    /// </summary>
    public class RotatorControl : UserControl
    {
        public IPyxis myRot;
        /// <summary>
        /// The connection state as last read or forced; the power light and dial paint from it
        /// instead of asking the driver.
        /// </summary>
        public bool rotConnected { get; set; }

        /// <summary>
        /// Degrees from the last updateStatusRot, drawn by the dial.
        /// </summary>
        private float position, target;
        private Panel panelHeader, panelPosition, panelRelative, panelAbsolute;
        private PictureBox PowerLight1, pictureBoxRotator;
        private Label labelName, labelPosition, labelTarget, labelState, labelRelative, labelAbsolute;
        private NumericUpDown numericUpDownRelative, numericUpDownAbsolute;
        private Button buttonMoveCCW, buttonMoveCW, buttonHalt, buttonMoveTo;
        private ToolTip toolTip;

        public RotatorControl(IPyxis rotator)
        {
            myRot = rotator;
            InitializeComponent();
            labelName.Text = rotator.Name;
            // Starts in the disconnected view without touching the driver.
            ForceDisconnect();
        }

        private void InitializeComponent()
        {
            toolTip = new ToolTip();
            PowerLight1 = new PictureBox { Location = new Point(4, 5), Size = new Size(20, 20), Cursor = Cursors.Hand, Name = "PowerLight1" };
            PowerLight1.Paint += PowerLight1_Paint;
            PowerLight1.Click += PowerLight1_Click;
            toolTip.SetToolTip(PowerLight1, "Connect / Disconnect");
            labelName = new Label { Location = new Point(30, 8), Size = new Size(250, 17), Font = new Font(Font, FontStyle.Bold), Name = "labelName" };
            panelHeader = new Panel { Dock = DockStyle.Top, Height = 30, Name = "panelHeader" };
            panelHeader.Controls.AddRange(new Control[] { PowerLight1, labelName });

            labelPosition = new Label { Location = new Point(4, 4), Size = new Size(280, 26), Font = new Font(Font.FontFamily, 14F, FontStyle.Bold), Name = "labelPosition" };
            labelTarget = new Label { Location = new Point(4, 34), Size = new Size(280, 17), Name = "labelTarget" };
            labelState = new Label { Location = new Point(4, 52), Size = new Size(280, 17), Name = "labelState" };
            panelPosition = new Panel { Dock = DockStyle.Top, Height = 72, Name = "panelPosition" };
            panelPosition.Controls.AddRange(new Control[] { labelPosition, labelTarget, labelState });

            pictureBoxRotator = new PictureBox { Dock = DockStyle.Top, Height = 220, Name = "pictureBoxRotator" };
            pictureBoxRotator.Paint += pictureBoxRotator_Paint;

            labelRelative = new Label { Location = new Point(4, 4), Size = new Size(280, 17), Text = "Relative Rotator Adjust (degrees)", Name = "labelRelative" };
            numericUpDownRelative = new NumericUpDown { Location = new Point(4, 26), Size = new Size(70, 20), DecimalPlaces = 2, Minimum = 0.01M, Maximum = 180M, Value = 1M, Name = "numericUpDownRelative" };
            buttonMoveCCW = new Button { Location = new Point(80, 24), Size = new Size(60, 23), Text = "< -", Name = "buttonMoveCCW" };
            buttonMoveCCW.Click += buttonMoveCCW_Click;
            buttonMoveCW = new Button { Location = new Point(146, 24), Size = new Size(60, 23), Text = "+ >", Name = "buttonMoveCW" };
            buttonMoveCW.Click += buttonMoveCW_Click;
            buttonHalt = new Button { Location = new Point(212, 24), Size = new Size(70, 23), Text = "Halt", Name = "buttonHalt" };
            buttonHalt.Click += buttonHalt_Click;
            panelRelative = new Panel { Dock = DockStyle.Top, Height = 56, Name = "panelRelative" };
            panelRelative.Controls.AddRange(new Control[] { labelRelative, numericUpDownRelative, buttonMoveCCW, buttonMoveCW, buttonHalt });

            labelAbsolute = new Label { Location = new Point(4, 4), Size = new Size(280, 17), Text = "Absolute Rotator Adjust (degrees)", Name = "labelAbsolute" };
            numericUpDownAbsolute = new NumericUpDown { Location = new Point(4, 26), Size = new Size(70, 20), DecimalPlaces = 2, Minimum = 0M, Maximum = 359.99M, Name = "numericUpDownAbsolute" };
            buttonMoveTo = new Button { Location = new Point(80, 24), Size = new Size(60, 23), Text = "Go To", Name = "buttonMoveTo" };
            buttonMoveTo.Click += buttonMoveTo_Click;
            panelAbsolute = new Panel { Dock = DockStyle.Top, Height = 56, Name = "panelAbsolute" };
            panelAbsolute.Controls.AddRange(new Control[] { labelAbsolute, numericUpDownAbsolute, buttonMoveTo });

            // Docked to the top in reverse order, so they stack header, position, graphic, relative, absolute.
            Controls.AddRange(new Control[] { panelAbsolute, panelRelative, pictureBoxRotator, panelPosition, panelHeader });
            Name = "RotatorControl";
            Size = new Size(292, 454);
        }

        /// <summary>
        /// Shows the chosen panels and makes the form as tall as they need.
        /// </summary>
        public void setFormHeight(bool showPosition, bool showGraphic, bool showRelative, bool showAbsolute)
        {
            panelPosition.Visible = showPosition;
            pictureBoxRotator.Visible = showGraphic;
            panelRelative.Visible = showRelative;
            panelAbsolute.Visible = showAbsolute;
            // Sums the heights of the shown panels, e.g. all shown gives 30+72+220+56+56 = 434,
            // and with the graphic hidden 214.
            int height = panelHeader.Height + (showPosition ? panelPosition.Height : 0) + (showGraphic ? pictureBoxRotator.Height : 0)
                + (showRelative ? panelRelative.Height : 0) + (showAbsolute ? panelAbsolute.Height : 0);
            // Inside a form, the form changes by the gap between the needed and the current
            // control height, e.g. from 454 to 214 it shrinks by 240; without a form only the
            // control is resized.
            var form = FindForm();
            if (form != null)
                form.Height += height - Height;
            else
                Height = height;
        }

        /// <summary>
        /// Reads the rotator's state and shows it.
        /// </summary>
        public void updateStatusRot()
        {
            rotConnected = myRot.Connected;
            // A disconnected rotator is not asked for position or state.
            if (!rotConnected)
            {
                ForceDisconnect();
                return;
            }
            position = myRot.Position;
            target = myRot.TargetPosition;
            labelPosition.Text = "Position: " + position.ToString("0.00") + "°";
            labelTarget.Text = "Target: " + target.ToString("0.00") + "°";
            // Homing takes precedence over moving, and moving over the homed flag.
            labelState.Text = myRot.IsHoming ? "Homing" : myRot.IsMoving ? "Moving" : myRot.IsHomed ? "Ready (homed)" : "Ready (not homed)";
            PowerLight1.Invalidate();
            pictureBoxRotator.Invalidate();
        }

        /// <summary>
        /// Shows the disconnected state without asking the driver.
        /// </summary>
        public void ForceDisconnect()
        {
            rotConnected = false;
            labelPosition.Text = "Position: - - -";
            labelTarget.Text = "Target: - - -";
            labelState.Text = "Not connected";
            PowerLight1.Invalidate();
            pictureBoxRotator.Invalidate();
        }

        /// <summary>
        /// Opens the driver's setup dialog.
        /// </summary>
        public void Setup()
        {
            myRot.SetupDialog();
        }

        public void PowerLight1_Click(object sender, EventArgs e)
        {
            try
            {
                // Toggles from the driver's own state, not the cached flag, then reads everything
                // back.
                myRot.Connected = !myRot.Connected;
                updateStatusRot();
            }
            catch (Exception ex)
            {
                ShowError("Rotator Connection Error", ex);
            }
        }

        private void buttonMoveCCW_Click(object sender, EventArgs e)
        {
            // The relative amount is always positive (0.01 to 180), so the sign sets the
            // direction: counterclockwise is negative.
            try { myRot.Move(-(float)numericUpDownRelative.Value); }
            catch (Exception ex) { ShowError("Rotator Move Error", ex); }
        }

        private void buttonMoveCW_Click(object sender, EventArgs e)
        {
            try { myRot.Move((float)numericUpDownRelative.Value); }
            catch (Exception ex) { ShowError("Rotator Move Error", ex); }
        }

        private void buttonHalt_Click(object sender, EventArgs e)
        {
            try { myRot.Halt(); }
            catch (Exception ex) { ShowError("Rotator Halt Error", ex); }
        }

        private void buttonMoveTo_Click(object sender, EventArgs e)
        {
            // The target lies between 0 and 359.99 degrees, as the up-down limits it.
            try { myRot.MoveAbsolute((float)numericUpDownAbsolute.Value); }
            catch (Exception ex) { ShowError("Rotator Move Error", ex); }
        }

        private void ShowError(string title, Exception ex)
        {
            // The innermost exception's message goes into the short text, while the log and the
            // details keep the whole chain.
            var inner = ex;
            while (inner.InnerException != null) inner = inner.InnerException;
            EventLogger.LogMessage(ex + " " + title, TraceLevel.Error);
            using (var box = new CustomErrorBox(title + ": " + inner.Message, ex.ToString()))
                box.ShowDialog();
        }

        private void PowerLight1_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (var brush = new SolidBrush(rotConnected ? Color.LimeGreen : Color.Red))
                e.Graphics.FillEllipse(brush, 2, 2, 15, 15);
            e.Graphics.DrawEllipse(Pens.Black, 2, 2, 15, 15);
        }

        /// <summary>
        /// A dial with north (0°) up: the rotator's position as a line, the target as a dot.
        /// </summary>
        private void pictureBoxRotator_Paint(object sender, PaintEventArgs e)
        {
            var g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Leaves 12 pixels at the edge for the 0° label, e.g. 292 wide and 220 high gives r =
            // 110 - 12 = 98.
            float r = Math.Min(pictureBoxRotator.Width, pictureBoxRotator.Height) / 2f - 12;
            var c = new PointF(pictureBoxRotator.Width / 2f, pictureBoxRotator.Height / 2f);
            g.DrawEllipse(Pens.Gray, c.X - r, c.Y - r, 2 * r, 2 * r);
            g.DrawString("0°", Font, Brushes.Gray, c.X - 7, c.Y - r - 13);
            // While disconnected only the empty dial and its label are drawn.
            if (!rotConnected)
                return;
            // Angles run clockwise from up because screen y grows downward: 0° gives (c.X, c.Y -
            // radius), 90° gives (c.X + radius, c.Y).
            Func<float, float, PointF> at = (angle, radius) => new PointF(
                c.X + radius * (float)Math.Sin(angle * Math.PI / 180), c.Y - radius * (float)Math.Cos(angle * Math.PI / 180));
            // The position line ends 4 pixels inside the rim, where the target dot sits.
            using (var pen = new Pen(Color.RoyalBlue, 3))
                g.DrawLine(pen, c, at(position, r - 4));
            var t = at(target, r);
            g.FillEllipse(Brushes.Orange, t.X - 4, t.Y - 4, 8, 8);
        }
    }
}
