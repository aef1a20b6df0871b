/*
 * Windows Forms dialog that shows one tab per rotator held by PyxisManager, each hosting a
 * PyxisSetupControl built for that rotator's key. On load it builds the tabs and selects the one
 * for InstanceID. Adding or removing a rotator goes through PyxisManager, then reruns the Server
 * COM registration and class factory steps, then rebuilds the tabs. Removal finds the rotator by
 * the selected tab index, so tab order must keep matching rotator list order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ASCOM;
using ASCOM.Utilities;
using System.Linq;
using Jalrobex;
using Jalrobex.Windows;
using Pyxis.DeviceManager;
using EvvoMex.Utilities;

namespace ASCOM.AlveTro
{
	public class InterfaceSetup : Form
	{
		private IContainer components;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem helpToolStripMenuItem;
		private ToolStripMenuItem explainThisToolStripMenuItem;
		private TabControl tabControlInstances;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private ToolStripMenuItem instanceOptionsToolStripMenuItem;
		private ToolStripMenuItem addNewDeviceToolStripMenuItem;
		private ToolStripMenuItem removeSelectedDeviceToolStripMenuItem;
		private ToolTip toolTip1;
		private Button buttonExit;

		#region Construction
		/// <summary>
		/// Key of the rotator whose tab is selected on load; the parameterless constructor leaves
		/// it at 0.
		/// </summary>
		int InstanceID { get; }

		public InterfaceSetup()
		{
			InitializeComponent();
		}

		public InterfaceSetup(int instanceID)
		{
			InitializeComponent();
			this.InstanceID = instanceID;
		}
		#endregion

		#region Form Events
		private void InterfaceSetup_Load(object sender, EventArgs e)
		{
			LoadDevices();
			// Selects the tab at the list position of the rotator keyed InstanceID, e.g. keys [0,
			// 3, 5] with InstanceID 5 selects tab 2; if no key matches, First throws and the catch
			// keeps the current selection.
			try { tabControlInstances.SelectedIndex = PyxisManager.GetRotators().IndexOf(PyxisManager.GetRotators().First(o => o.Key == InstanceID)); } catch (Exception) { }

			// The form is shown minimized and then set back to Normal, so it ends up visible at
			// its normal size.
			WindowState = FormWindowState.Minimized;
			Show();
			WindowState = FormWindowState.Normal;
		}

		private void LoadDevices()
		{
			LoadInstancesToTable();
		}

		private void explainThisToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MessageBox.Show("Settings instances allow you to control multiple Rotators at the same time.\n" +
				"Adjusting properties and settings of one instance will not affect other instances.\n" +
				"Each client will be connected to its set Pyxis. Each Pyxis can have as many connected clients as you wish.");
		}

		private void buttonExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		#endregion

		#region Form Management
		private void AddNewDevice()
		{
			try
			{
				// Adding is refused once 8 rotators exist: with 8 present, 8 + 1 > 8 shows the
				// limit message and returns.
				if ((PyxisManager.Count + 1) > 8)
				{
					MessageBox.Show(string.Format("Currently the ASCOM Server supports a maximum of {0} additional rotators.", 8));
					return;
				}

				if (MessageBox.Show("This will add an additional Rotator to the Pyxis driver. All Pyxis models are supported. " +
					"To connect to a new Pyxis select the connection method and device from the main settings screen.", "Add new Pyxis?", MessageBoxButtons.OKCancel) == DialogResult.OK)
				{
					try
					{
						// Each new rotator gets a fresh Guid; if adding fails, the method returns
						// before any registration or table reload.
						PyxisManager.AddRotator(Guid.NewGuid());
					}
					catch
					{
						MessageBox.Show("Failed to add new Hub Instance");
						return;
					}

					try
					{
						// A failure here is logged and reported, but the class factory step and
						// the table reload still run.
						Server.LoadComObjectAssemblies();
						Server.RegisterObjects();
					}
					catch (Exception ex)
					{
						EventLogger.LogMessage(ex);
						MessageBox.Show("Failed to register the new instance to the ASCOM service, it will not be available in the chooser.");
					}

					try
					{
						Server.LoadComObjectAssemblies();
						Server.RegisterClassFactories();
					}
					catch (Exception ex)
					{
						EventLogger.LogMessage(ex);
						MessageBox.Show("Failed to hot load the new Hub Instance to the ASCOM Server, you may need to restart your computer before this driver is available.");
					}

					// Rebuilds every tab so the new rotator's page appears.
					LoadInstancesToTable();
				}
			}
			catch (Exception ex) { EventLogger.LogMessage(ex); }
		}

		private void LoadInstancesToTable()
		{
			KeyedList<int, IConnectionManager> instances = PyxisManager.GetRotators();

			// Check if there are any instances left to display (maybe we got rid of the only existing one)
			// and launch a new one if there are not.
			if (instances.Count < 1)
			{
				// With no rotators left, this asks to add one and then reloads; if the user
				// cancels, the list is still empty and the form is left as it is.
				AddNewDevice();
				if (PyxisManager.GetRotators().Count > 0)
					LoadDevices();
				return;
			}

			// remove any leftover things if there are any...
			foreach (var o in tabControlInstances.TabPages)
			{
				((TabPage)o).Dispose();
			}
			tabControlInstances.TabPages.Clear();

			// load the instances
			foreach (var instance in instances)
			{
				// A rotator that fails to build its page gets a page with its key alone, so that
				// tab positions keep matching list positions.
				try
				{
					var tabpage = new TabPage();
					// Tab title is the Pyxis name followed by the key, e.g. "Name (3)".
					tabpage.Text = instance.Value.Pyxis.Name + " (" + instance.Key.ToString() + ")";
					var mdc = new PyxisSetupControl(instance.Key);
					mdc.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
						| AnchorStyles.Left)
						| AnchorStyles.Right)));
					mdc.Dock = DockStyle.Fill;

					tabpage.Controls.Add(mdc);

					tabpage.Controls[0].Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
						| AnchorStyles.Left)
						| AnchorStyles.Right)));
					tabpage.Controls[0].Dock = DockStyle.Fill;

					tabControlInstances.TabPages.Add(tabpage);
				}
				catch (Exception ex)
				{
					EventLogger.LogMessage(ex);
					tabControlInstances.TabPages.Add(new TabPage("(" + instance.Key.ToString() + ")"));
				}
			}
		}

		private void addNewDeviceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			AddNewDevice();
		}

		private void removeSelectedDeviceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// This guard only fires with zero rotators; with one or more it goes on to the
			// selected tab.
			if (PyxisManager.GetRotators().Count < 1)
			{
				MessageBox.Show("You cannot remove the last rotator, add one first.");
				return;
			}

			// Treats the selected tab index as a position in the rotator list, which holds because
			// LoadInstancesToTable adds exactly one tab per rotator in list order.
			var rot = PyxisManager.GetRotators()[tabControlInstances.SelectedIndex];

			// The rotator with key 0 can never be removed from here.
			if (rot.Key == 0)
			{
				MessageBox.Show("You cannot remove the default rotator.");
				return;
			}

			if (MessageBox.Show("Once you remove this instance connected programs will no longer" +
				" be able to use it. This may cause issues with connected clients." +
				"Are you sure you want to delete this instance?", "Delete Instance", MessageBoxButtons.YesNo,
				MessageBoxIcon.Exclamation) == DialogResult.Yes)
			{
				if (tabControlInstances.TabPages.Count > 0)
				{
					try
					{
						try
						{
							Cursor.Current = Cursors.WaitCursor;
							// All COM objects are unregistered before the rotator is removed, and
							// the inner finally registers them again even if removal throws, so
							// the remaining rotators stay registered.
							UnregisterASCOM();
							// Looks the rotator up again by the selected index instead of reusing
							// rot.
							PyxisManager.RemoveRotator(PyxisManager.GetRotators()[tabControlInstances.SelectedIndex].Key);
						}
						catch (Exception ex)
						{
							MessageBox.Show(ex.Message);
						}
						finally
						{
							RegisterASCOM();
						}
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message);
					}
					finally
					{
						// Tabs are rebuilt whatever happened, so the view reflects the rotator
						// list after the attempt.
						LoadDevices();
					}
				}
				else
				{
					MessageBox.Show("Please create an instance.");
				}
			}
		}

		/// <summary>
		/// Each of the two steps has its own catch, so a registration failure does not skip loading
		/// the class factories.
		/// </summary>
		private void RegisterASCOM()
		{
			// Add this config
			try
			{
				ASCOM.AlveTro.Server.LoadComObjectAssemblies();
				ASCOM.AlveTro.Server.RegisterObjects();
			}
			catch
			{
				MessageBox.Show("Failed to register an instance to the ASCOM data.");
			}

			try
			{
				// Load the device to the object interface
				ASCOM.AlveTro.Server.LoadComObjectAssemblies();
				ASCOM.AlveTro.Server.RegisterClassFactories();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Failed to hot load to the ASCOM Server, try rebooting your computer.");
				EventLogger.LogMessage(ex);
			}
		}

		private void UnregisterASCOM()
		{
			// remove this config
			Server.UnregisterObjects();
		}
		#endregion

		#region Designer
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The two placeholder pages created here are disposed and replaced by LoadInstancesToTable
		/// when the form loads.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.menuStrip1 = new MenuStrip();
			this.instanceOptionsToolStripMenuItem = new ToolStripMenuItem();
			this.addNewDeviceToolStripMenuItem = new ToolStripMenuItem();
			this.removeSelectedDeviceToolStripMenuItem = new ToolStripMenuItem();
			this.helpToolStripMenuItem = new ToolStripMenuItem();
			this.explainThisToolStripMenuItem = new ToolStripMenuItem();
			this.tabControlInstances = new TabControl();
			this.tabPage1 = new TabPage();
			this.tabPage2 = new TabPage();
			this.toolTip1 = new ToolTip(this.components);
			this.buttonExit = new Button();
			this.menuStrip1.SuspendLayout();
			this.tabControlInstances.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new ToolStripItem[] {
				this.instanceOptionsToolStripMenuItem,
				this.helpToolStripMenuItem});
			this.menuStrip1.Location = new Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new Size(510, 24);
			this.menuStrip1.TabIndex = 8;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// instanceOptionsToolStripMenuItem
			// 
			this.instanceOptionsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.addNewDeviceToolStripMenuItem,
				this.removeSelectedDeviceToolStripMenuItem});
			this.instanceOptionsToolStripMenuItem.Name = "instanceOptionsToolStripMenuItem";
			this.instanceOptionsToolStripMenuItem.Size = new Size(99, 20);
			this.instanceOptionsToolStripMenuItem.Text = "Device Options";
			// 
			// addNewDeviceToolStripMenuItem
			// 
			this.addNewDeviceToolStripMenuItem.Name = "addNewDeviceToolStripMenuItem";
			this.addNewDeviceToolStripMenuItem.Size = new Size(202, 22);
			this.addNewDeviceToolStripMenuItem.Text = "Add New Device";
			this.addNewDeviceToolStripMenuItem.Click += new EventHandler(this.addNewDeviceToolStripMenuItem_Click);
			// 
			// removeSelectedDeviceToolStripMenuItem
			// 
			this.removeSelectedDeviceToolStripMenuItem.Name = "removeSelectedDeviceToolStripMenuItem";
			this.removeSelectedDeviceToolStripMenuItem.Size = new Size(202, 22);
			this.removeSelectedDeviceToolStripMenuItem.Text = "Remove Selected Device";
			this.removeSelectedDeviceToolStripMenuItem.Click += new EventHandler(this.removeSelectedDeviceToolStripMenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.explainThisToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new Size(44, 20);
			this.helpToolStripMenuItem.Text = "Help";
			// 
			// explainThisToolStripMenuItem
			// 
			this.explainThisToolStripMenuItem.Name = "explainThisToolStripMenuItem";
			this.explainThisToolStripMenuItem.Size = new Size(180, 22);
			this.explainThisToolStripMenuItem.Text = "Explain This";
			this.explainThisToolStripMenuItem.Click += new EventHandler(this.explainThisToolStripMenuItem_Click);
			// 
			// tabControlInstances
			// 
			this.tabControlInstances.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
				| AnchorStyles.Left)
				| AnchorStyles.Right)));
			this.tabControlInstances.Controls.Add(this.tabPage1);
			this.tabControlInstances.Controls.Add(this.tabPage2);
			this.tabControlInstances.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.tabControlInstances.Location = new Point(12, 27);
			this.tabControlInstances.Name = "tabControlInstances";
			this.tabControlInstances.SelectedIndex = 0;
			this.tabControlInstances.Size = new Size(486, 492);
			this.tabControlInstances.TabIndex = 12;
			// 
			// tabPage1
			// 
			this.tabPage1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.tabPage1.ForeColor = SystemColors.ControlText;
			this.tabPage1.Location = new Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new Padding(3);
			this.tabPage1.Size = new Size(478, 466);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// tabPage2
			// 
			this.tabPage2.Location = new Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new Padding(3);
			this.tabPage2.Size = new Size(478, 466);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// buttonExit
			// 
			this.buttonExit.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.buttonExit.Location = new Point(357, 525);
			this.buttonExit.Name = "buttonExit";
			this.buttonExit.Size = new Size(141, 37);
			this.buttonExit.TabIndex = 10;
			this.buttonExit.Text = "Exit";
			this.buttonExit.UseVisualStyleBackColor = true;
			this.buttonExit.Click += new EventHandler(this.buttonExit_Click);
			// 
			// InterfaceSetup
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(510, 574);
			this.Controls.Add(this.tabControlInstances);
			this.Controls.Add(this.buttonExit);
			this.Controls.Add(this.menuStrip1);
			this.Icon = Properties.Resources.Rotator;
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "InterfaceSetup";
			this.Text = "Pyxis Universal Driver Setup";
			this.Load += new EventHandler(this.InterfaceSetup_Load);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.tabControlInstances.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
