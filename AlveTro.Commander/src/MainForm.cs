/*
 * Hosts one rotator control inside panelRotator and keeps it refreshed on a polling timer. The
 * constructor builds the control from the prog ID in CurrentProgID, starts the timer and fills the
 * Rotators menu from the ASCOM profile. Picking another entry swaps the control. Form1_Load
 * restores the View check states from settings, and Form1_Shown starts a background version check.
 * Each timer tick runs on a thread-pool thread and uses Invoke to reach the UI thread. View
 * toggles save to settings and resize the control through setFormHeight. Most failures end in
 * LogAndDisplayException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalrobex;
using Jalrobex.Interfaces;
using AlveTro.Commander.Forms;
using AlveTro.Commander.Properties;
using Jalrobex.UI;
using Jalrobex.UpdateChecker;
using Jalrobex.Windows;
using Jalrobex.Controls;
using ASCOM.Standard.COM.DriverAccess;
using ASCOM.Standard.Interfaces;
using ASCOM.Utilities;

namespace AlveTro.Commander
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Raised by Callback on the timer's thread-pool thread, so any subscriber that touches
        /// controls must marshal through Invoke, as statusUpdateTimer_Tick does.
        /// </summary>
        public delegate void MyEventHandler(object source, EventArgs e);
        public event MyEventHandler StatusUpdateTick;

        /// <summary>
        /// Set when the user asks for an update check. It makes
        /// newVersionChecker_NewVersionDetected answer with a dialog instead of the status text and
        /// balloon, and is cleared once that dialog is shown.
        /// </summary>
        private bool showNewVersion;
        /// <summary>
        /// Runs as a one-shot timer that Callback re-arms, so ticks never overlap; a slow tick
        /// pushes the next one back.
        /// </summary>
        private System.Threading.Timer statusUpdateTimer;
        private bool ConnectOnStart;
        private NewVersionChecker newVersionChecker = new NewVersionChecker();
        /// <summary>
        /// Null until CreateRotators first succeeds, and replaced on each rotator switch. Most menu
        /// handlers dereference it without a null check.
        /// </summary>
        private RotatorControl rotatorControl;

        #region Initialization
        /// <summary>
        /// InitializeComponent must come first because CreateRotators reads the View menu check
        /// states and fills panelRotator. The tick handler is attached before the timer exists, so
        /// the first tick, due 73 ms later, already has a subscriber.
        /// </summary>
        public MainForm(bool connectOnStart = false)
        {
            InitializeComponent();
            ConnectOnStart = connectOnStart;
            CreateRotators();
            Application.DoEvents();
            Application.DoEvents();
            StatusUpdateTick += statusUpdateTimer_Tick;
            // A period of Timeout.Infinite makes this fire once; Callback schedules each following
            // tick.
            statusUpdateTimer = new System.Threading.Timer(Callback, null, 73, Timeout.Infinite);
            LoadRotators();
        }

        #endregion

        #region Timers
        /// <summary>
        /// Re-arms only after the handler returns. A tick that waits on a modal error box therefore
        /// holds back every later tick until the box closes.
        /// </summary>
        void Callback(object state)
        {
            if (StatusUpdateTick != null) StatusUpdateTick(this, null);

            statusUpdateTimer.Change(73, Timeout.Infinite);
        }
        #endregion

        #region Device Selection

        #region "Rotator"

        /// <summary>
        /// The ASCOM prog ID of the rotator being shown. LoadRotators checks the matching menu
        /// entry, and RotatorMenuItemClickHandler changes it before rebuilding.
        /// </summary>
        string CurrentProgID = "ASCOM.PyxisUniversal.Rotator";

        /// <summary>
        /// Gets the driver, wraps it in a new RotatorControl and lays out its sections from the
        /// current View checks. It then makes that control the only child of panelRotator. On
        /// failure it logs, explains, tries to run the driver registration tool, and closes the
        /// form without touching the panel.
        /// </summary>
        private void CreateRotators()
        {
            try
            {
                // The inner catch handles failures from GetRotator, the RotatorControl constructor
                // and setFormHeight. The outer catch takes whatever escapes from the inner handler
                // itself.
                try
                {
                    var rotator = PyxisAccess.GetRotator(CurrentProgID);


        
                    rotatorControl = new RotatorControl(rotator);
                    rotatorControl.setFormHeight(positionAndTemperatureToolStripMenuItem.Checked, rotatorGraphicToolStripMenuItem.Checked, relativeRotatorAdjustToolStripMenuItem.Checked, absoluteRotatorAdjustToolStripMenuItem.Checked);

                    
                }
                catch(Exception ex)
                {
                    EventLogger.LogMessage(ex);
                    MessageBox.Show("An error occurred creating the ASCOM connection. This could be because the drivers failed to register. This will automatically re-register the drivers then close once the registration is complete. Try reopening this program after agreeing to the UAC prompt.");
                    try
                    {
                        // Launches the registration tool from the working directory, not the
                        // assembly directory. The empty catch lets a failed launch still reach
                        // Close.
                        Process.Start(Path.Combine(Environment.CurrentDirectory, @"ASCOM.AlveTro.exe"), @"/register");
                    }
                    catch
                    {
                    }
                    Close();
                    // Returning here skips docking and adding a control that may not have been
                    // built.
                    return;
                }
        
            }
            catch (Exception ex)
            {
                EventLogger.LogMessage(ex);
                MessageBox.Show("An error occurred creating the ASCOM connection. This could be because the drivers failed to register. This will automatically re-register the drivers then close once the registration is complete. Try reopening this program after agreeing to the UAC prompt.");
                try
                {
                    Process.Start(Path.Combine(Environment.CurrentDirectory, @"ASCOM.AlveTro.exe"), @"/register");
                }
                catch
                {
                }
                Close();
                return;
            }
     
            
            // Fill lets the control follow the panel, which is anchored on all four sides.
            rotatorControl.Dock = DockStyle.Fill;
       
            // Clearing first keeps exactly one rotator control in the panel after a switch.
            panelRotator.Controls.Clear();
            panelRotator.Controls.Add(rotatorControl);
          
            
        }
        #endregion
        /// <summary>
        /// Rebuilds the Rotators menu from the ASCOM profile. It runs at construction and again
        /// after the setup dialog, so registration changes show up. An error is only logged and can
        /// leave the menu empty or partly filled, since it was cleared first.
        /// </summary>
        void LoadRotators()
        {
            try
            {
                toolStripMenuItemRotators.DropDownItems.Clear();
                using (var profile = new Profile())
                {
                    // Key is the prog ID and Value the display name. The substring filter admits
                    // any ID containing the text: "ASCOM.PyxisUniversal.Rotator" and
                    // "ASCOM.PyxisUniversal.Rotator2" both match and are listed in key order.
                    foreach (var pair in profile.RegisteredDevices("Rotator").Cast<KeyValuePair>().Where(pair => pair.Key.Contains("ASCOM.PyxisUniversal")).OrderBy(o => o.Key).ToList())
                    {
                        ToolStripMenuItem item = new ToolStripMenuItem();
                        if (pair.Key == CurrentProgID) item.Checked = true;
                        item.Name = "tshub" + pair.Key;
                        // The click handler splits this tag on ':' and takes part [1].
                        // "tshub:ASCOM.PyxisUniversal.Rotator" gives back
                        // "ASCOM.PyxisUniversal.Rotator"; an ID that contains a colon would be cut
                        // at it.
                        item.Tag = "tshub:" + pair.Key;
                        item.Text = pair.Value;
                        item.Click += RotatorMenuItemClickHandler;
                        toolStripMenuItemRotators.DropDownItems.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogMessage(ex);
            }
        }

        /// <summary>
        /// Unchecks every entry and then checks only the clicked one. Picking the current rotator
        /// just restores its check, with no rebuild.
        /// </summary>
        private void RotatorMenuItemClickHandler(object sender, EventArgs e)
        {
            foreach (var x in toolStripMenuItemRotators.DropDownItems)
            {
                // The cast holds because LoadRotators adds only ToolStripMenuItem entries to this
                // menu.
                var o = (ToolStripMenuItem)x;
                o.Checked = false;

            }

            var item = (ToolStripMenuItem)sender;
            
            var progid = item.Tag.ToString().Split(':')[1];
            if (progid == CurrentProgID)
            {
                item.Checked = true;
                return;
            }
            
            // Has to be set before CreateRotators, which reads CurrentProgID to pick the driver.
            CurrentProgID = progid;
            CreateRotators();
            item.Checked = true;
        }



        #endregion

        #region Menu

        /// <summary>
        /// Opens the About box modally; aboutToolStripMenuItem1_Click does the same for the other
        /// About item.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox1 frm = new AboutBox1();
            frm.ShowDialog();
        }

        private void aboutToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            AboutBox1 frm = new AboutBox1();
            frm.ShowDialog();
        }

        /// <summary>
        /// CheckOnClick toggles Checked before Click is raised, so Checked already holds the new
        /// state here.
        /// </summary>
        private void alwaysOnTopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AlveTro.Commander.Properties.Settings.Default.AlwaysOnTop = alwaysOnTopToolStripMenuItem.Checked;
            if (alwaysOnTopToolStripMenuItem.Checked)
                this.TopMost = true;
            else
                this.TopMost = false;
        }

        /// <summary>
        /// The result comes back through newVersionChecker_NewVersionDetected, which Form1_Shown
        /// subscribes. Setting showNewVersion makes that handler answer with a dialog.
        /// </summary>
        private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {

                newVersionChecker.CheckForNewVersion(Assembly.GetExecutingAssembly(), "PyxisPrograms");
                showNewVersion = true;
            }
            catch (Exception ex)
            {

                LogAndDisplayException("Update Checker Failure", ex);
            }


        }

        /// <summary>
        /// Sets Connected on the driver directly; the menus and control reflect the change on the
        /// next status tick.
        /// </summary>
        private void connectRotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                rotatorControl.myRot.Connected = true;
            }
            catch (Exception ex)
            {
                LogAndDisplayException("Rotator Connection Error", ex);
            }
        }

        /// <summary>
        /// Hands off to the control's power-light handler. The tick handler switches this item's
        /// text between "Connect" and "Disconnect" to match rotConnected.
        /// </summary>
        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            rotatorControl.PowerLight1_Click(sender, e);
        }

        private void disconnectRotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                rotatorControl.myRot.Connected = false;
            }
            catch (Exception ex)
            {
                LogAndDisplayException("Disconnection Error - Rotator", ex);
            }
        }

        /// <summary>
        /// Opens Documentation\PyxisHelpFile.chm next to the executing assembly. A missing file or
        /// failed start is reported through LogAndDisplayException.
        /// </summary>
        private void documentationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                String dpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                dpath = dpath + "\\Documentation\\PyxisHelpFile.chm";
                Process helpFile = new Process();
                helpFile.StartInfo.FileName = dpath;
                helpFile.Start();
            }
            catch (Exception ex)
            {
                LogAndDisplayException("Documentation Load Failure", ex);
            }
        }

        /// <summary>
        /// Both Exit items close the form, which runs Form1_FormClosing.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void exitToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Generic Events
        /// <summary>
        /// Driver shutdown errors are swallowed, including a null rotatorControl, so settings are
        /// still saved and the tray icon is still released.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {

                newVersionChecker.NewVersionDetected -= newVersionChecker_NewVersionDetected;
                rotatorControl.myRot.Connected = false;
                rotatorControl.myRot.Dispose();
            }
            catch
            {
            }
            Properties.Settings.Default.Save();
            // The tray icon is released while the message loop still runs; left to its finalizer,
            // it fails after the loop has ended and ends the process with an error.
            PyxisAlerts.Dispose();
        }

        /// <summary>
        /// Copies saved View states into the menu checks, then lays out the control. If anything
        /// throws, it shows an error and exits the application.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                positionAndTemperatureToolStripMenuItem.Checked = AlveTro.Commander.Properties.Settings.Default.DisplayPositionAndTemperature;
                relativeRotatorAdjustToolStripMenuItem.Checked = AlveTro.Commander.Properties.Settings.Default.RelativeRotatorAdjust;
                absoluteRotatorAdjustToolStripMenuItem.Checked = AlveTro.Commander.Properties.Settings.Default.AbsoluteRotatorAdjust;
                alwaysOnTopToolStripMenuItem.Checked = AlveTro.Commander.Properties.Settings.Default.AlwaysOnTop;
                rotatorGraphicToolStripMenuItem.Checked = AlveTro.Commander.Properties.Settings.Default.DisplayRotator;
                // The panels were laid out from the default states; they now follow the saved ones.
                rotatorControl.setFormHeight(positionAndTemperatureToolStripMenuItem.Checked, rotatorGraphicToolStripMenuItem.Checked, relativeRotatorAdjustToolStripMenuItem.Checked, absoluteRotatorAdjustToolStripMenuItem.Checked);
                // Handlers are attached only after the saved states are applied. Restoring them
                // therefore fires no Save.
                positionAndTemperatureToolStripMenuItem.CheckedChanged += viewItemToolStripMenuItem_CheckStateChanged;
                rotatorGraphicToolStripMenuItem.CheckedChanged += viewItemToolStripMenuItem_CheckStateChanged;
                alwaysOnTopToolStripMenuItem.CheckedChanged += viewItemToolStripMenuItem_CheckStateChanged;
                absoluteRotatorAdjustToolStripMenuItem.CheckedChanged += viewItemToolStripMenuItem_CheckStateChanged;
                relativeRotatorAdjustToolStripMenuItem.CheckedChanged += viewItemToolStripMenuItem_CheckStateChanged;



                // The value equals the one set earlier, so CheckedChanged does not fire and
                // nothing is saved; only TopMost is applied.
                alwaysOnTopToolStripMenuItem.Checked = AlveTro.Commander.Properties.Settings.Default.AlwaysOnTop;
                this.TopMost = alwaysOnTopToolStripMenuItem.Checked;
                EventLogger.LogMessage("Creating Pyxis Rotator Driver", TraceLevel.Info);
            }
            catch (Exception e1)
            {
                EventLogger.LogMessage("An error occurred while creating instances of the Pyxis Drivers. " + e1.Message, TraceLevel.Error);

                CustomErrorBox custom = new CustomErrorBox("An error occurred while creating the initial instances of the Pyxis Drivers. The program cannot continue. Please contact technical support.", e1.Message);
                custom.ShowDialog();

                Application.Exit();
            }
        }

        /// <summary>
        /// Stores the size after each user resize and saves at once.
        /// </summary>
        private void Form1_ResizeEnd(object sender, EventArgs e)
        {
            AlveTro.Commander.Properties.Settings.Default.FormHeight = this.Size.Height;
            AlveTro.Commander.Properties.Settings.Default.FormWidth = this.Size.Width;
            AlveTro.Commander.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Subscribes before starting the check so the result is not missed. showNewVersion is
        /// still false here, so a new version shows up only as status text and a balloon.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            try
            {
                newVersionChecker.NewVersionDetected += newVersionChecker_NewVersionDetected;
                newVersionChecker.CheckForNewVersion(Assembly.GetExecutingAssembly(), "PyxisPrograms");
            }
            catch (Exception ex)
            {

                LogAndDisplayException("New Version Checker Failure", ex);
            }
        }

        #endregion

        #region Rotator Events

        private void homeRotatorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                rotatorControl.myRot.Home();
            }
            catch (Exception ex)
            {
                // Driver errors whose message contains "Device type error" get a short explanation
                // instead of the full error dialog.
                if (ex.Message.Contains("Device type error"))
                {
                    MessageBox.Show("Device type has been set incorrectly.", "Device Type Error");
                }
                else
                {
                    LogAndDisplayException("Rotator homing error", ex);
                }
            }
        }

        /// <summary>
        /// Parameterless delegate type that lets Control.Invoke run the lambdas below on the UI
        /// thread.
        /// </summary>
        delegate void statusUpdater();

        /// <summary>
        /// Treats sender as the CheckResult. A failed check always gets a message box. A new
        /// version gets a dialog if the user asked, otherwise status text and a balloon. No new
        /// version gets the up-to-date dialog only when the user asked.
        /// </summary>
        private void newVersionChecker_NewVersionDetected(object sender, EventArgs e)
        {
            try
            {
                EventLogger.LogMessage("NewVersionChecker event handler called. Displaying results form", TraceLevel.Info);

                var result = sender as CheckResult;
                if (!result.CheckSuccessful)
                {
                    MessageBox.Show("Unable to check for a new version.");
                }
                else if (result.NewVersionAvailable)
                {
                    if (showNewVersion)
                    {
                        showNewVersion = false;
                        using (var frm =
                            new NewVersionFrm(Assembly.GetExecutingAssembly().GetName().Version.ToString(), result.NewVersion.ToString(), result.URL, Icon))
                        {
                            frm.ShowDialog();
                        }
                        return;
                    }

                    statusUpdater su = delegate
                    {
                        toolStripStatusLabelSoftwareUpdate.Text = "New Version Available!";
                    };

                    statusUpdater up = delegate
                    {
                        Displaynotify("New Version Available!", "A new driver is available. Use Help -> Check For Updates or visit the Jalrobex Website for details.");
                    };
                    
                    // Invoke runs each update on the UI thread and waits for it, the status text
                    // first and then the balloon.
                    this.Invoke(su);
                    this.Invoke(up);
                    
                }
                else if (showNewVersion)
                {
                    showNewVersion = false;
                    using (var frm = new UpToDateForm(Icon))
                    {
                        frm.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                LogAndDisplayException("Update Checker Failure", ex);
            }
        }

        #endregion

        #region Setup Devices

        /// <summary>
        /// Also wired to Tools &gt; Settings. The main form is hidden while setup runs and shown
        /// again in finally. The Rotators menu is then rebuilt in case setup changed the registered
        /// devices.
        /// </summary>
        private void setupRotatorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Hide();

            try
            {
                rotatorControl.Setup();
            }
            catch (Exception ex)
            {
                LogAndDisplayException("Setup Dialog Failure", ex);
            }
            finally
            {
                Show();
                LoadRotators();
            }
        }

        #endregion


        #region Size Functions

        /// <summary>
        /// Setting each check fires CheckedChanged, which saves and resizes for every item that was
        /// off. The final call applies the layout even when all four were already on. Always On Top
        /// is left as it is.
        /// </summary>
        private void showAllToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            positionAndTemperatureToolStripMenuItem.Checked = true;
            absoluteRotatorAdjustToolStripMenuItem.Checked = true;
            relativeRotatorAdjustToolStripMenuItem.Checked = true;
            rotatorGraphicToolStripMenuItem.Checked = true;
            rotatorControl.setFormHeight(positionAndTemperatureToolStripMenuItem.Checked, rotatorGraphicToolStripMenuItem.Checked, relativeRotatorAdjustToolStripMenuItem.Checked, absoluteRotatorAdjustToolStripMenuItem.Checked);
        }


        #endregion

        /// <summary>
        /// Runs on the timer's thread. It refreshes the control and the Home and Connect menu items
        /// through Invoke. On an error it forces the control into its disconnected state. A "server
        /// is unavailable" message disposes the form; any other error clears rotConnected and is
        /// reported.
        /// </summary>
        void statusUpdateTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Returns when no rotator control or no window exists, so ticks stay harmless
                // until both are built and after the window is gone.
                if (rotatorControl == null || !IsHandleCreated)
                    return;
                
                statusUpdater su = rotatorControl.updateStatusRot;

                this.Invoke(su);

                statusUpdater up = () =>
                {
                    if (rotatorControl.rotConnected)
                    {
                        homeToolStripMenuItem.Enabled = true;
                        connectToolStripMenuItem.Text = "Disconnect";
                    }
                    else
                    {
                        homeToolStripMenuItem.Enabled = false;
                        connectToolStripMenuItem.Text = "Connect";
                    }
                };
                this.Invoke(up);
            }
            catch (Exception ex)
            {
                // A tick that fails because the window closed meanwhile has nothing to report.
                if (!IsHandleCreated)
                    return;
                statusUpdater su = rotatorControl.ForceDisconnect;
                this.Invoke(su);
                if (ex.Message.Contains("The server is unavailable"))
                {
                    LogAndDisplayException("Local server has encountered a fatal error. Please restart Pyxis Commander.", ex);
                    this.Dispose();
                }
                else
                {

                    try
                    {
                        // Runs the setter on a pool thread and blocks until it finishes. Any
                        // exception, wrapped by the task, is swallowed.
                        Task.Run(() => rotatorControl.rotConnected = false).Wait();
                    }
                    catch
                    {
                    }


                    if (ex is WebException)
                        LogAndDisplayException("Lost the connection to the rotator server", ex);
                    else
                    {
                        LogAndDisplayException("Status Updater Error", ex);
                    }
                }
            }
        }


        /// <summary>
        /// Only a PyxisModels.Gen1_Rotator goes on to the upgrade assistant; any other model gets a
        /// message naming the attached device.
        /// </summary>
        private void upgradeFirmToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (rotatorControl.myRot.Model != PyxisModels.Gen1_Rotator)
                {
                    MessageBox.Show("You can only use this tool to update the firmware of a Pyxis Generation 3.0. The attached device is a " + rotatorControl.myRot.Name + ".");
                }
                else
                {
                    using (Firmware_Upgrade_Assistant frm = new Firmware_Upgrade_Assistant(rotatorControl.myRot))
                    {
                        frm.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                LogAndDisplayException("Boot-loader Failure", ex);
            }
            // Refreshes the control after the upgrade, whether or not it succeeded. This call is
            // outside the try.
            rotatorControl.updateStatusRot();

        }

        /// <summary>
        /// Attached in Form1_Load to five items, Always On Top included. It saves the four section
        /// flags and re-applies the layout on every check change.
        /// </summary>
        private void viewItemToolStripMenuItem_CheckStateChanged(object sender, EventArgs e)
        {
            Properties.Settings.Default.DisplayPositionAndTemperature = positionAndTemperatureToolStripMenuItem.Checked;
            Properties.Settings.Default.RelativeRotatorAdjust = relativeRotatorAdjustToolStripMenuItem.Checked;
            Properties.Settings.Default.AbsoluteRotatorAdjust = absoluteRotatorAdjustToolStripMenuItem.Checked;
            Properties.Settings.Default.DisplayRotator = rotatorGraphicToolStripMenuItem.Checked;
            Properties.Settings.Default.Save();
            rotatorControl.setFormHeight(positionAndTemperatureToolStripMenuItem.Checked, rotatorGraphicToolStripMenuItem.Checked, relativeRotatorAdjustToolStripMenuItem.Checked, absoluteRotatorAdjustToolStripMenuItem.Checked);

        }


        #region Error Display

        /// <summary>
        /// Shows only the innermost message next to the caption but logs and displays the full
        /// exception. For example, "Rotator Connection Error" wrapping an inner "Port busy" is
        /// shown as "Rotator Connection Error: Port busy".
        /// </summary>
        public void LogAndDisplayException(string extraMessage, Exception exc)
        {
            string displayMsg = extraMessage + ": ";
            Exception innermostException = exc;
            while (innermostException.InnerException != null)
            {
                innermostException = innermostException.InnerException;
            }
            displayMsg += innermostException.Message;

            EventLogger.LogMessage(exc + " " + extraMessage, TraceLevel.Error);
            using (var frm = new CustomErrorBox(displayMsg, exc.ToString()))
            {
                frm.ShowDialog();
            }
        }


        #endregion

        private void Displaynotify(string title, string text)
        {
            try
            {
                // Sets the tray icon before showing anything. Any failure is only logged, so a
                // missed alert never interrupts the caller.
                PyxisAlerts.Icon = AlveTro.Commander.Properties.Resources.Rotator;

                PyxisAlerts.Text =  "Pyxis Message System";
                PyxisAlerts.Visible = true;
                PyxisAlerts.BalloonTipTitle = title;
                PyxisAlerts.BalloonTipText = text;
                
                PyxisAlerts.ShowBalloonTip(1000);


            }
            catch (Exception e)
            {
                EventLogger.LogMessage("Error displaying notification"+e, TraceLevel.Error);
                
            }
        }
    }
}
