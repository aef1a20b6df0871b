/*
 * Manages rotator instances held by a server reached through APIAccess REST calls, letting the
 * user pick the one this process uses and the server's default. The constructor probes the server
 * first; if it cannot be reached, it shows a connection dialog and closes when no connection
 * results. On Load, the instance list is fetched and each instance gets a tab whose setup control
 * depends on its driver GUID; an empty list opens the add dialog instead. Menu items and buttons
 * read the selected tab's control to save, post or delete an instance, then refresh the labels or
 * rebuild the tabs. The driver list and instance list are filled during loading and read later by
 * the label and add code.
 */
using EvvoMex.Rotator;
using RestSharp;
using Jalrobex.PyxisABS.Setup;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace Jalrobex.DriverAccess
{
    public partial class InterfaceSetup : Form
    {
        /// <summary>
        /// Server default as last read by RefreshLabels; an empty instance stands in when the
        /// server returns none.
        /// </summary>
        private RotatorInstance defaultInstance;
        /// <summary>
        /// Driver metadata from the server, matched by DriverGUID to give tab titles and
        /// status-label names.
        /// </summary>
        private List<EvvoMex.Device.DriverDetails> driverdetails;
        /// <summary>
        /// Instances from the last load; AddNewDevice checks its count to decide whether a new
        /// instance becomes this process's own.
        /// </summary>
        private List<RotatorInstance> rotatorInstances;

        #region Set up

        public InterfaceSetup()
        {
            InitializeComponent();

            // Appends the process name and instance ID to the window title, so windows from
            // several processes can be told apart.
            Text = Text + " - " + InstancedSettings.ProcessName + " (" + InstancedSettings.InstanceID + ")";

            // For a local server, a running server process is required before probing; otherwise
            // the connection dialog opens at once.
            if (InstancedSettings.Settings.UseLocalHost)
            {
                // ProcessName has no ".exe" suffix, so the name must match exactly as written. Under
                // Mono no names are read: Mono reads each lazily and throws for a process that
                // exits during the scan.
                Process serverProcess = NetworkHelpers.IsMono ? null : Process.GetProcesses().FirstOrDefault(p => p.ProcessName == "EvvoMex.RotatorServer");

                // Under Mono a managed program's process is named after the runtime, so there the
                // probe alone decides.
                if (serverProcess != null || NetworkHelpers.IsMono)
                {
                    //Server is possibly working. Let's just try it.

                    string ipToUse = "localhost";
                    if (!InstancedSettings.Settings.UseLocalHost)
                        ipToUse = InstancedSettings.Settings.ServerIP;

                    // Probes the rotator API root over HTTP; a false result sends the user to the
                    // connection dialog.
                    if (!NetworkHelpers.RemoteFileExists("http://" + ipToUse + ":" + InstancedSettings.Settings.PortNumber + "/EvvoMex/Pyxis/V1/api/Rotator/"))
                    {
                        //The server wont connect. Lets have the user reset the connection info
                        using (SetupServerConnectionForm ssc = new SetupServerConnectionForm(false))
                        {
                            ssc.ShowDialog();
                            // When the dialog ends without a connection, the form closes.
                            if (!ssc.Connected)
                                Close();
                        }
                    }
                }
                else
                {
                    using (SetupServerConnectionForm ssc = new SetupServerConnectionForm(false))
                    {
                        ssc.ShowDialog();
                        if (!ssc.Connected)
                            Close();
                    }
                }
            }
            else
            {
                // For a remote server, any exception from the probe leads to the same connection
                // dialog as a failed probe.
                try
                {
                    string ipToUse = "localhost";
                    if (!InstancedSettings.Settings.UseLocalHost)
                        ipToUse = InstancedSettings.Settings.ServerIP;

                    if (!NetworkHelpers.RemoteFileExists("http://" + ipToUse + ":" + InstancedSettings.Settings.PortNumber + "/EvvoMex/Pyxis/V1/api/Rotator/"))
                    {
                        //The server wont connect. Lets have the user reset the connection info
                        using (SetupServerConnectionForm ssc = new SetupServerConnectionForm(false))
                        {
                            ssc.ShowDialog();
                            if (!ssc.Connected)
                                Close();
                        }
                    }
                }
                catch
                {
                    using (SetupServerConnectionForm ssc = new SetupServerConnectionForm(false))
                    {
                        ssc.ShowDialog();
                        if (!ssc.Connected)
                            Close();
                    }
                }
            }
        }

        /// <summary>
        /// Single reload entry point used by Load, add, remove and the server settings dialog.
        /// </summary>
        private void LoadDevices()
        {
            LoadInstancesToTable();
        }

        private void InterfaceSetup_Load(object sender, EventArgs e)
        {
            LoadDevices();
        }

        private void RefreshLabels()
        {
            // The name lookup falls back to "None" when no driver matches the saved instance's
            // GUID.
            toolStripStatusLabel1.Text = "Current Device: " + (driverdetails.FirstOrDefault(dd => dd.DriverGUID == InstancedSettings.Settings.MyRotatorInstance.DriverGUID)?.FriendlyName ?? "None")
                          + " (" + InstancedSettings.Settings.MyRotatorInstance.InstanceID + ")";

            // Reads the default from the server each time, so the label follows changes posted by
            // setSelectedAsDefault.
            defaultInstance = APIAccess.Access.Get<RotatorInstance>(new RestRequest("Instances/Default/")) ?? new RotatorInstance();

            toolStripStatusLabel2.Text = "    Current Default: " + (driverdetails.FirstOrDefault(dd => dd.DriverGUID == defaultInstance.DriverGUID)?.FriendlyName ?? "None")
                          + " (" + defaultInstance.InstanceID + ")";

            // Also reselects the current instance's tab, so the tab and the labels stay in step
            // after each action.
            SelectCurrentInstanceTab();
        }

        private void SelectCurrentInstanceTab()
        {
            // Rebuilds an instance from each tab's control and compares it with the saved one;
            // when none matches, the selection is left unchanged.
            foreach (TabPage tp in tabControlInstances.TabPages)
            {
                RotatorInstance ri = new RotatorInstance(((tp.Controls[0]) as PyxisSetupControl).RotatorGuid, ((tp.Controls[0]) as PyxisSetupControl).RotatorInstanceID);
                if (ri.Equals(InstancedSettings.Settings.MyRotatorInstance))
                {
                    tabControlInstances.SelectedIndex = tabControlInstances.TabPages.IndexOf(tp);
                }
            }
        }
        #endregion

        #region Buttons

        private void explainThisToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Settings instances allow you to control multiple Rotators at the same time.\n" +
                "Adjusting properties and settings of one instance will not affect other instances.\n" +
                "Each client will be connected to its set Pyxis. Each Pyxis can have as many connected clients as you wish.");
        }

        private void buttonExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        private void AddNewDevice()
        {
            // Fetches the driver list fresh, so the dialog offers the drivers the server has
            // loaded right now.
            driverdetails = APIAccess.Access.GetTemp<List<EvvoMex.Device.DriverDetails>>(new RestRequest("/Drivers/LoadedInformation"));
            using (AddNewInterface ani = new AddNewInterface(driverdetails))
            {
                if (ani.ShowDialog() == DialogResult.OK)
                {
                    RotatorInstance ri = ani.NewInstance;
                    try
                    {
                        // The server creates an instance for the chosen driver, and the instance
                        // it returns replaces the dialog's one.
                        ri = APIAccess.Access.Get<RotatorInstance>(new RestRequest("Add/" + ri.DriverGUID + "/"));

                        // The list is still the one from before the add, so a first instance also
                        // becomes this process's instance and is saved.
                        if (rotatorInstances.Count < 1)
                        {
                            InstancedSettings.Settings.MyRotatorInstance = ri;
                            InstancedSettings.Save();
                        }

                        // Reloading replaces rotatorInstances, which the empty-list path in
                        // LoadInstancesToTable checks after this returns.
                        LoadDevices();

                        // Selects the last tab, which overrides the selection RefreshLabels made
                        // during the reload.
                        if (tabControlInstances.TabPages.Count > 1)
                            tabControlInstances.SelectedIndex = tabControlInstances.TabPages.Count - 1;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        private void serverSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passing true opens the dialog for editing; after it closes, the tabs are rebuilt
            // against whatever server is now set.
            using (SetupServerConnectionForm ssc = new SetupServerConnectionForm(true))
            {
                ssc.ShowDialog();
            }

            LoadDevices();
        }

        private void LoadInstancesToTable()
        {
            // Fetches every instance from the API root.
            rotatorInstances = APIAccess.Access.Get<List<RotatorInstance>>(new RestRequest("/"));

            // With no instances, the add dialog is shown; a successful add reloads the list. When
            // none was added, for example because the user cancelled, the form is closed instead of
            // asking again.
            if (rotatorInstances.Count < 1)
            {
                // When the add succeeds, AddNewDevice has already reloaded; the extra reload here
                // rebuilds the tabs from the refreshed list.
                AddNewDevice();
                if (rotatorInstances.Count > 0)
                    LoadDevices();
                else
                    Close();
                // Returning skips the rebuild below, which the nested reload has already done.
                return;
            }

            driverdetails = APIAccess.Access.GetTemp<List<EvvoMex.Device.DriverDetails>>(new RestRequest("/Drivers/LoadedInformation"));
            // Old pages, including the two designer placeholders, are disposed and removed, so
            // each rebuild starts with no tabs.
            foreach (TabPage tabPage in tabControlInstances.TabPages)
            {
                tabPage.Dispose();
            }
            tabControlInstances.TabPages.Clear();

            foreach (RotatorInstance ri in rotatorInstances)
            {
                try
                {
                    // Everything in this loop is caught per instance, so one bad instance is
                    // logged and skipped while the others still get tabs.
                    TabPage tp = new TabPage();
                    // First throws when no driver detail matches the instance's GUID; the catch
                    // below then logs it and no tab is added.
                    tp.Text = driverdetails.First(dd => dd.DriverGUID == ri.DriverGUID).FriendlyName
                         + " (" + ri.InstanceID + ")";

                    // The driver GUID picks the setup control that hosts the instance; any GUID
                    // not listed here gets the generic control.
                    if (ri.DriverGUID == new Guid("6B7F36F6-162A-462C-880A-9F646C63817B")) //G3
                    {
                        tp.Controls.Add(new PyxisG3SetupControl(new InternalRotator(new RotatorInstance(ri.DriverGUID, ri.InstanceID))));
                    }
                    else if (ri.DriverGUID == new Guid("0FFADE69-DFDF-4B74-B8F1-98E33A73AE9D")) //LE
                    {
                        tp.Controls.Add(new PyxisLESetupControl(new InternalRotator(new RotatorInstance(ri.DriverGUID, ri.InstanceID))));
                    }
                    else if (ri.DriverGUID == new Guid("D67CE938-29EB-47FF-A377-4F020B4E46F2")) //G1 XL, CXL, SCT, HdX, Ultra
                    {
                        tp.Controls.Add(new PyxisG1SetupControl(new InternalRotator(new RotatorInstance(ri.DriverGUID, ri.InstanceID))));
                    }
                    else
                    {
                        tp.Controls.Add(new PyxisSetupControl(new InternalRotator(new RotatorInstance(ri.DriverGUID, ri.InstanceID))));
                    }

                    // Docking fills the page; other code reads Controls[0] as the instance's setup
                    // control.
                    tp.Controls[0].Dock = System.Windows.Forms.DockStyle.Fill;

                    tabControlInstances.TabPages.Add(tp);
                }
                catch (Exception ex)
                {
                    EventLogger.LogMessage(ex);
                }
            }

            // Labels refresh only after all tabs exist, because selecting the current tab needs
            // them.
            RefreshLabels();
        }

        private void addNewDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddNewDevice();
        }

        private void useSelectedDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With no tabs there is nothing to read, so the user is asked to create an instance.
            if (tabControlInstances.TabPages.Count > 0)
            {
                try
                {
                    // The instance is rebuilt from the selected tab's control, then stored as this
                    // process's instance and saved; any failure is shown in a message box.
                    RotatorInstance ri = new RotatorInstance(((tabControlInstances.SelectedTab.Controls[0]) as PyxisSetupControl).RotatorGuid, ((tabControlInstances.SelectedTab.Controls[0]) as PyxisSetupControl).RotatorInstanceID);
                    InstancedSettings.Settings.MyRotatorInstance = ri;
                    InstancedSettings.Save();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                MessageBox.Show("Please create an instance.");
            }

            // Runs after success, failure or no tabs alike, so the labels always show the saved
            // state.
            RefreshLabels();
        }

        private void setSelectedAsDefaultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tabControlInstances.TabPages.Count > 0)
            {
                try
                {
                    RotatorInstance ri = new RotatorInstance(((tabControlInstances.SelectedTab.Controls[0]) as PyxisSetupControl).RotatorGuid, ((tabControlInstances.SelectedTab.Controls[0]) as PyxisSetupControl).RotatorInstanceID);
                    // The default is stored on the server, not locally; RefreshLabels reads it
                    // back from there.
                    APIAccess.Access.Post<RotatorInstance>(new RestRequest("Instances/Default/"), ri);
                    InstancedSettings.Save();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                MessageBox.Show("Please create an instance.");
            }

            RefreshLabels();
        }

        private void removeSelectedDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The user must confirm before anything is removed; answering No leaves everything as
            // it was.
            if(MessageBox.Show("Once you remove this instance connected programs will no longer be able to use it. This may cause issues with connected clients."
                + "Are you sure you want to delete this instance?", "Delete Instance", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
            if (tabControlInstances.TabPages.Count > 0)
            {
                try
                {
                    RotatorInstance ri = new RotatorInstance(((tabControlInstances.SelectedTab.Controls[0]) as PyxisSetupControl).RotatorGuid, ((tabControlInstances.SelectedTab.Controls[0]) as PyxisSetupControl).RotatorInstanceID);
                    // The tab's control is disposed before the delete request is sent.
                    tabControlInstances.SelectedTab.Controls[0].Dispose();
                    // The delete path is built from the driver GUID and instance ID of the
                    // selected tab.
                    APIAccess.Access.Delete<RotatorInstance>(new RestRequest("Delete/Instance/" + ri.DriverGUID + "/" + ri.InstanceID));
                    InstancedSettings.Save();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    // The tabs are rebuilt from the server whether the delete succeeded or failed,
                    // so the view reflects what the server still holds.
                    LoadDevices();
                }
            }
            else
            {
                MessageBox.Show("Please create an instance.");
            }
            }
        }
    }
}
