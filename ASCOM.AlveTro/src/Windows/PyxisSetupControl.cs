/*
 * The settings page of one driver instance, a property grid bound to that instance's device.
 */
using System.Windows.Forms;
using Pyxis.DeviceManager;

namespace Jalrobex.Windows
{
    /// <summary>
    /// The settings page of one driver instance: a property grid on that instance's device.
    /// </summary>
    public class PyxisSetupControl : UserControl
    {
        private PropertyGrid propertyGridSettings;

        public int InstanceKey { get; }

        public PyxisSetupControl(int instanceKey)
        {
            InstanceKey = instanceKey;
            InitializeComponent();
            // The grid sets properties on the very IPyxis object the key's connection manager
            // gives its clients.
            propertyGridSettings.SelectedObject = PyxisManager.GetConnectionManager(instanceKey).Pyxis;
        }

        private void InitializeComponent()
        {
            this.propertyGridSettings = new PropertyGrid();
            this.SuspendLayout();
            // 
            // propertyGridSettings
            // 
            this.propertyGridSettings.Dock = DockStyle.Fill;
            this.propertyGridSettings.Name = "propertyGridSettings";
            this.propertyGridSettings.TabIndex = 0;
            // 
            // PyxisSetupControl
            // 
            this.Controls.Add(this.propertyGridSettings);
            this.Name = "PyxisSetupControl";
            this.Size = new System.Drawing.Size(478, 466);
            this.ResumeLayout(false);
        }
    }
}
