/*
 * Shows an About dialog filled from the attributes of the running assembly, set after
 * InitializeComponent has created the labels.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace AlveTro.Commander.Forms
{
    /// <summary>
    /// Product name, version, copyright and description, read from the program's assembly.
    /// </summary>
    public class AboutBox1 : Form
    {
        private Label labelProductName;
        private Label labelVersion;
        private Label labelCopyright;
        private Label labelCompanyName;
        private TextBox textBoxDescription;
        private Button okButton;

        public AboutBox1()
        {
            InitializeComponent();
            var assembly = Assembly.GetExecutingAssembly();
            // An attribute the assembly lacks yields null, leaving that text empty, e.g. a missing
            // title gives "About ".
            Text = "About " + assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
            labelProductName.Text = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            labelVersion.Text = "Version " + assembly.GetName().Version;
            labelCopyright.Text = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
            labelCompanyName.Text = assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;
            textBoxDescription.Text = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description;
        }

        /// <summary>
        /// With DialogResult OK and AcceptButton set, both the button and Enter close the dialog
        /// when shown modally.
        /// </summary>
        private void InitializeComponent()
        {
            labelProductName = new Label { Location = new Point(12, 12), Size = new Size(300, 17), Name = "labelProductName" };
            labelVersion = new Label { Location = new Point(12, 35), Size = new Size(300, 17), Name = "labelVersion" };
            labelCopyright = new Label { Location = new Point(12, 58), Size = new Size(300, 17), Name = "labelCopyright" };
            labelCompanyName = new Label { Location = new Point(12, 81), Size = new Size(300, 17), Name = "labelCompanyName" };
            textBoxDescription = new TextBox { Location = new Point(12, 104), Size = new Size(300, 80), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Name = "textBoxDescription" };
            okButton = new Button { Location = new Point(237, 194), Size = new Size(75, 23), Text = "&OK", DialogResult = DialogResult.OK, Name = "okButton" };
            ClientSize = new Size(324, 229);
            Controls.AddRange(new Control[] { labelProductName, labelVersion, labelCopyright, labelCompanyName, textBoxDescription, okButton });
            AcceptButton = okButton;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
