/*
 * Reads the connected device's firmware version, gets a hex file either by downloading the latest
 * release or by the user picking one, and then bootloads it through the ds30 Loader library over
 * the device's serial port. The form also offers a factory reset that writes a sequence of fixed
 * command strings to the same port. The hex file is chosen by one of two paths:
 * AutoDownloadBtn_Click with webClient_DownloadFileCompleted, or BrowseBtn_Click. Each path
 * enables UploadNowBtn and disables both file sources. The fileIsAutoDownloaded flag tells
 * UploadNowBtn_Click which path to read the file from. Loader, parser and validator events all
 * report progress by appending to txtInfo, and txtInfo_TextChanged keeps its view scrolled to the
 * end.
 */
using System;
using System.Windows.Forms;
using Jalrobex;
using ds30Loader;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.ComponentModel;
using Jalrobex.Windows;
using System.Drawing;
using System.IO.Ports;
using Jalrobex.Interfaces;

namespace AlveTro.Commander
{
	public partial class Firmware_Upgrade_Assistant : Form
	{
		/// <summary>
		/// Starts as an empty Version and is only filled in by the Load handler, so every "is this
		/// newer" check compares against whatever was read there.
		/// </summary>
		private System.Version CurrentFirmwareVersion = new System.Version();
		private string hexFileDestPath = string.Empty;
		private string hexFileSourcePath = string.Empty;
		private string hexFileName = string.Empty;
		/// <summary>
		/// Set for the whole of UploadNowBtn_Click and cleared in its finally block; FormClosing
		/// cancels any close request while it is true.
		/// </summary>
		private bool uploadInProgress;
		/// <summary>
		/// Guards AutoDownloadBtn_Click against starting a second download; set once the async
		/// download starts and cleared by the completion handler on both success and error.
		/// </summary>
		private volatile bool fileIsDownloading;
		/// <summary>
		/// Chooses the hex source in UploadNowBtn_Click: true reads hexFileDestPath, false reads
		/// the path typed into HexFilePathTB.
		/// </summary>
		private bool fileIsAutoDownloaded;

		private NewVersionChecker NVC = new NewVersionChecker();

		private IPyxis myRotator;

		public Firmware_Upgrade_Assistant(IPyxis rotator)
		{
			this.InitializeComponent();
			this.myRotator = rotator;
			// Subscribes to the loader's static Writeing event, so loader messages and progress
			// reach this form's txtInfo and progressBar; the subscription is made once per form
			// instance.
			clsds30Loader.Writeing += new clsds30Loader.WriteingDelegate(this.clsds30Loader_Writeing);
		}

		/// <summary>
		/// Routes each loader event by type: every message-like type appends its text as a new
		/// line, while the three progress types drive progressBar using tabLevel as the bar value.
		/// </summary>
		private void clsds30Loader_Writeing(object sender, clsWriteingEventArgs e)
		{
			switch (e.eventType)
			{
				case clsWriteingEventArgs.EventType.Message:
					{
						this.txtInfo.Text += e.message + Environment.NewLine;
						break;
					}
				case clsWriteingEventArgs.EventType.BlankLinkWord:
					{
						this.txtInfo.Text += e.message + Environment.NewLine;
						break;
					}
				case clsWriteingEventArgs.EventType.BlankProgramWord:
					{
						this.txtInfo.Text += e.message + Environment.NewLine;
						break;
					}
				case clsWriteingEventArgs.EventType.Done:
					{
						this.txtInfo.Text += e.message + Environment.NewLine;
						break;
					}
				case clsWriteingEventArgs.EventType.Error:
					{
						this.txtInfo.Text += e.message + Environment.NewLine;
						break;
					}
				case clsWriteingEventArgs.EventType.ProgressBarStart:
					{
						// tabLevel is written straight into Value, so it must stay within the
						// bar's designer range of 0 to 100, or the assignment throws.
						this.progressBar.Value = e.tabLevel;
						this.progressBar.Visible = true;
						break;
					}
				case clsWriteingEventArgs.EventType.ProgressBarStep:
					{
						this.progressBar.Value = e.tabLevel;
						break;
					}
				case clsWriteingEventArgs.EventType.ProgressBarStop:
					{
						this.progressBar.Value = 0;
						this.progressBar.Visible = false;
						break;
					}
				case clsWriteingEventArgs.EventType.Verify:
					{
						this.txtInfo.Text = this.txtInfo.Text + e.message + Environment.NewLine;
						break;
					}
				default:
					{
						this.txtInfo.Text += "Unknown download event" + Environment.NewLine;
						break;
					}
			}

		}


		/// <summary>
		/// Opens the device connection just long enough to read its version, then closes it again
		/// so the serial port is free for the later bootload steps.
		/// </summary>
		private void Firmware_Upgrade_Assistant_Load(object sender, EventArgs e)
		{
			try
			{
				this.myRotator.Connected = true;
				this.CurrentFirmwareVersion = new System.Version(this.myRotator.Action("GetFirmwareVersion","") + ".0");
				this.CurrentFirmLBL.Text = this.CurrentFirmwareVersion.ToString();
				System.Version latestVersion;
				string urlOrError = string.Empty;
				// A failed lookup only leaves NewFirmLBL at its placeholder dashes; it does not
				// count as an error here.
				if (NVC.GetLatestVersionInfo("PyxisFirmware", out latestVersion, out urlOrError))
				{
					this.NewFirmLBL.Text = latestVersion.ToString();
				}
				Thread.Sleep(100);
				this.myRotator.Connected = false;
			}
			catch
			{
				// Any failure in reading the version ends up here; choosing No closes the form,
				// while Yes lets the user go on with CurrentFirmwareVersion left empty.
				if (MessageBox.Show("The program was unable to read a current firmware version from your device. It is likely that you have not selected the correct serial port or that you have a power/connection problem. It is recommended that you resolve this issue before continuing. Are you sure you want to continue?", "Unable to Connect", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
				{
					this.Close();
				}
			}
		}

		/// <summary>
		/// Runs in two phases. First it asks the version service for the latest version and its
		/// file URL. Then it checks with a HEAD request that the URL exists and starts a download
		/// that completes asynchronously in webClient_DownloadFileCompleted.
		/// </summary>
		private void AutoDownloadBtn_Click(object sender, EventArgs e)
		{
			EventLogger.LogMessage("Attempting to auto-download new firmware hex file...", TraceLevel.Info);
			if (this.fileIsDownloading)
			{
				EventLogger.LogMessage("A file is already downloading...", TraceLevel.Info);
				MessageBox.Show("A file is currently downloading. Please wait for the download to complete.", "Please Wait");
				return;
			}
			try
			{
				Cursor = Cursors.WaitCursor;
				System.Version latestVersion;
				var urlOrError = string.Empty;
				// On failure the out string carries the error text and is shown as the message
				// body; on success the same variable holds the hex file URL.
				if (!this.NVC.GetLatestVersionInfo("PyxisFirmware", out latestVersion, out urlOrError))
				{
					EventLogger.LogMessage("Unable to obtain most recent firmware from web server", TraceLevel.Error);
					MessageBox.Show(urlOrError, "Unable to obtain most recent firmware from web server. Do you have an Internet connection?");
					return;
				}
				else
				{
					EventLogger.LogMessage("Attempting to auto-download new firmware hex file...", TraceLevel.Info);
					this.hexFileSourcePath = urlOrError;
					this.NewFirmLBL.Text = latestVersion.ToString();

					EventLogger.LogMessage("Web server reported latest firmware version is: " + latestVersion.ToString(), TraceLevel.Info);
					EventLogger.LogMessage("Web server reported path to hex file is: " + this.hexFileSourcePath, TraceLevel.Info);
					this.hexFileName = Path.GetFileName(this.hexFileSourcePath);
					if (this.CurrentFirmwareVersion.CompareTo(latestVersion) >= 0 && MessageBox.Show("The firmware you have currently installed is already the latest version. Are you sure you want to continue?", "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
					{
						this.Close();
						return;
					}
				}
			}
			catch (Exception ex)
			{
				EventLogger.LogMessage("Firmware upgrade error: " + ex.ToString() + " " + ex.Message, TraceLevel.Error);
				MessageBox.Show("Firmware Version Check Error: " + ex.Message);
				return;
			}
			finally
			{
				// The finally block also runs on the early returns above, so the wait cursor is
				// always cleared before the download phase sets it again.
				Cursor = Cursors.Default;
			}

			// The download target is the user's application-data folder under the same file name
			// as the URL; UploadNowBtn_Click later deletes it after a successful write.
			this.hexFileDestPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.GetFileName(this.hexFileSourcePath));
			this.fileIsAutoDownloaded = true;

			try
			{
				Cursor = Cursors.WaitCursor;
				EventLogger.LogMessage("Attempting to download hex file.", TraceLevel.Info);
				var webClient = new WebClient();
				try
				{
					// A HEAD request fetches only the status, so a missing file is caught before
					// any download starts; an error response or a non-OK status leads to the
					// catch, which closes the form.
					var request = WebRequest.Create(this.hexFileSourcePath);
					request.Method = "HEAD";
					request.Credentials = CredentialCache.DefaultCredentials;
					using (var response = (HttpWebResponse)request.GetResponse())
					{
						if (response.StatusCode != HttpStatusCode.OK)
						{
							throw new ApplicationException();
						}
					}
				}
				catch (Exception ex2)
				{
					EventLogger.LogMessage(ex2.ToString(), TraceLevel.Error);
					MessageBox.Show("The auto-download file could not be found on the web server. Please contact Jalrobex/Nordwell technical support for the most recent hex file.", "Download Not Found");
					this.Close();
					return;
				}

				// Handlers are attached before DownloadFileAsync so that no progress or completion
				// callback can be missed; the method returns at once and the UI stays responsive
				// while the file downloads.
				webClient.DownloadFileCompleted += this.webClient_DownloadFileCompleted;
				webClient.DownloadProgressChanged += this.webClient_DownloadProgressChanged;
				webClient.DownloadFileAsync(new Uri(this.hexFileSourcePath), this.hexFileDestPath);
				this.fileIsDownloading = true;
				this.DownloadingLBL.Text = "Downloading...";
				this.DownloadingLBL.Visible = true;
				this.DownloadProgBar.Visible = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Firmware Auto-Download Error: " + ex.Message);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// ProgressPercentage runs from 0 to 100, which matches the default range of
		/// DownloadProgBar.
		/// </summary>
		private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			DownloadProgBar.Value = e.ProgressPercentage;
		}

		/// <summary>
		/// Disposes the WebClient that raised the event, since AutoDownloadBtn_Click keeps no
		/// reference to it once the download has started.
		/// </summary>
		void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			((WebClient)sender).Dispose();
			if (e.Error != null)
			{
				this.fileIsDownloading = false;
				this.DownloadingLBL.Text = "Download Failed!";
				MessageBox.Show("Firmware Auto-Download Error: " + e.Error.Message);
				return;
			}
			// Any non-empty text here satisfies the empty-path check in UploadNowBtn_Click; the
			// real path used is hexFileDestPath, because fileIsAutoDownloaded is true.
			this.HexFilePathTB.Text = "(temporary location)/" + this.hexFileName;
			this.HexFilePathTB.Font = new Font(this.Font, FontStyle.Italic);
			this.fileIsDownloading = false;
			this.DownloadingLBL.Text = "Download Complete!";
			// Locks the file choice: once a file is ready, only the upload stays available, so the
			// two file sources cannot be mixed.
			UploadNowBtn.Enabled = true;
			BrowseBtn.Enabled = false;
			AutoDownloadBtn.Enabled = false;
			System.Threading.Thread.Sleep(500);
		}


		/// <summary>
		/// Runs the full bootload on the UI thread in a fixed order. It sets up the loader, looks
		/// up the device, parses the hex file, frees the port from the rotator, triggers the device
		/// reset, waits, and then writes. Any failed step shows a message and returns, and the
		/// finally block still clears uploadInProgress and the cursor.
		/// </summary>
		private void UploadNowBtn_Click(object sender, EventArgs e)
		{
			bool noError = false;
			if (this.HexFilePathTB.Text.Length == 0)
			{
				MessageBox.Show("You must select the path to the desired Hex file in order to perform upload.", "File Path Error");
			}
			else
			{
				this.uploadInProgress = true;
				try
				{
					Cursor = Cursors.WaitCursor;
					var strApplicationDirectory = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

					clsHex objHex;
					bool ok = false;
					// Initialize must succeed before DeviceGet and Write are used; it reports its
					// result through the ref flag instead of throwing.
					clsds30Loader.Initialize(strApplicationDirectory, ref ok);
					if (!ok)
					{
						MessageBox.Show("Failed to initialize ds30 Loader.", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						Cursor = Cursors.Default;
						return;
					}

					var device = clsDeviceDb.DeviceGet("PIC24HJ128GP204");
					if (device == null)
					{
						MessageBox.Show("Unknown device, write aborted.", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						Cursor = Cursors.Default;
						return;
					}

					// The source is chosen by the flag, not by the text box, because after an
					// auto-download the box only shows a placeholder label.
					objHex = fileIsAutoDownloaded ? new clsHex(this.hexFileDestPath) : new clsHex(this.HexFilePathTB.Text);

					var fileIsOK = false;
					var parseSettings = new clsParseSettings();
					// The handlers are attached before ParseHexFile so its validate and parse
					// progress messages appear in txtInfo.
					objHex.HexFileValidate += objHex_HexFileValidate;
					objHex.HexFileParse += objHex_HexFileParse;

					parseSettings.device = device;

					Int32 baseAddress = 0;
					objHex.ParseHexFile(parseSettings, false, baseAddress, ref fileIsOK);
					if (!fileIsOK)
					{
						MessageBox.Show("Parse of hex file failed, write process aborted.", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						Cursor = Cursors.Default;
						return;
					}

					var writeSuccess = false;

					// Asks the rotator to give up its hub connection so that the COM port name
					// read next can be opened directly by this method and by the loader.
					this.myRotator.Action("ForceHubDisconnect","");

					var writeSettings = new clsWriteSettings();

					writeSettings.portName = this.myRotator.Action("GetCOMPortName","");
					writeSettings.writeProgram = true;
					writeSettings.baudRate = 115200;

					// Maps the combo text to milliseconds: "30 Sec" gives 30000. The combo is
					// editable, so any other typed text falls through to the 10000 default.
					var timeoutSetting = this.TimeoutCB.Text;
					switch (timeoutSetting)
					{
						case "10 Sec":
							writeSettings.timeout = 10000;
							break;
						case "30 Sec":
							writeSettings.timeout = 30000;
							break;
						case "60 Sec":
							writeSettings.timeout = 60000;
							break;
						default:
							writeSettings.timeout = 10000;
							break;
					}

					MessageBox.Show("Press 'OK' and then cycle the power to the Pyxis device before the timeout period expires.", "Bootloader", MessageBoxButtons.OK, MessageBoxIcon.Information);
					this.txtInfo.Text += "Waiting for device power cycle..." + Environment.NewLine;

					// Opens the port only to send the reboot command and wait for the device to
					// come back. It is closed again before the loader is handed the same port
					// name.
					using (var port = new SerialPort(writeSettings.portName, writeSettings.baudRate))
					{
						port.Open();
						port.Write("<H123REBOOT>");
						port.ReadExisting();
						
						var startTime = System.DateTime.UtcNow;
						// Busy-waits until any byte arrives or until the timeout minus 2000 ms has
						// passed; with the 10 Sec setting that is 8000 ms. On the first byte it
						// waits another second so the rest of the burst can arrive.
						while (System.DateTime.UtcNow.Subtract(startTime).TotalMilliseconds < writeSettings.timeout - 2000)
						{
							if (port.BytesToRead > 0)
							{
								Thread.Sleep(1000);
								break;
							}
						}
						

						// Whatever the device sent while restarting is read and discarded, so it
						// cannot mix with the loader's own protocol traffic.
						EventLogger.LogMessage("Bootloader discarding " + port.BytesToRead + " bytes of junk before bootload", TraceLevel.Info);
						port.ReadExisting();
						port.DiscardInBuffer();

						port.Close();
					}

					// Loader progress during the write arrives through clsds30Loader_Writeing,
					// which was subscribed in the constructor.
					clsds30Loader.Write(device, objHex, writeSettings, 0, ref writeSuccess);
					if (!writeSuccess)
					{
						MessageBox.Show("Write failed", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						Cursor = Cursors.Default;
						noError = false;
						return;
					}
					else
					{
						noError = true;
					}
					if (this.fileIsAutoDownloaded)
					{
						try
						{
							// Errors from the delete are swallowed on purpose, so a temp file that
							// cannot be removed does not turn a successful write into an error
							// message.
							File.Delete(this.hexFileDestPath);
							this.txtInfo.Text = this.txtInfo.Text + "Temporary hex file removed" + Environment.NewLine;
						}
						catch
						{
						}
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show("An error occurred during firmware upload. " + ex.Message, "Error");
				}
				finally
				{
					this.uploadInProgress = false;
					this.Cursor = Cursors.Default;
				}
				// Checked after the finally block, so the success message appears only when the
				// write succeeded; every early return above skips it.
				if (noError)
				{
					MessageBox.Show("The device firmware has been successfully upgraded!", "Upload Complete");
				}
			}
		}
		

		/// <summary>
		/// Shows parse progress in txtInfo. On Done, sender is the clsHex being parsed, and the
		/// handler reads its word and row counts from that object.
		/// </summary>
		void objHex_HexFileParse(object sender, clsHexFileParseEventArgs e)
		{

			switch (e.eventType)
			{
				case clsHexFileParseEventArgs.EventType.Started:
					{
						txtInfo.Text += "Parsing hex-file..." + Environment.NewLine;
						break;
					}
				case clsHexFileParseEventArgs.EventType.Message:
					{
						txtInfo.Text += e.message + Environment.NewLine;
						break;
					}
				case clsHexFileParseEventArgs.EventType.UnexpectedLineType:
					{
						txtInfo.Text += e.message + Environment.NewLine;
						break;
					}
				case clsHexFileParseEventArgs.EventType.Error:
					{
						txtInfo.Text += "Parsing of hex-file failed" + Environment.NewLine;
						break;
					}
				case clsHexFileParseEventArgs.EventType.Done:
					{
						var parsedHex = (clsHex)sender;
						txtInfo.Text += "Hex-file successfully parsed" + Environment.NewLine;
						txtInfo.Text += Environment.NewLine;
						txtInfo.Text += parsedHex.progWordsUsed.ToString() + " program words found in " + parsedHex.progRowsUsed.ToString() + " rows " + Environment.NewLine;
						txtInfo.Text += parsedHex.eeWordsUsed.ToString() + " EEprom words found " + Environment.NewLine;
						txtInfo.Text += parsedHex.configWordsUsed.ToString() + " Configuration words found " + Environment.NewLine;
						break;
					}
				default:
					{
						txtInfo.Text += "Unknown hex parse event" + Environment.NewLine;
						break;
					}
			}

		}

		/// <summary>
		/// Shows validation progress in txtInfo. Done appends "OK" without a newline, so the next
		/// message starts on that same line.
		/// </summary>
		void objHex_HexFileValidate(object sender, clsHexFileValidateEventArgs e)
		{

			switch (e.eventType)
			{
				case clsHexFileValidateEventArgs.EventType.Start:
					{
						txtInfo.Text += "Validating hex-file..." + Environment.NewLine;
						break;
					}
				case clsHexFileValidateEventArgs.EventType.Error:
					{
						txtInfo.Text += e.message + Environment.NewLine;
						break;
					}
				case clsHexFileValidateEventArgs.EventType.Done:
					{
						txtInfo.Text += "OK";
						break;
					}
				default:
					{
						txtInfo.Text += "Unknown hex validate event" + Environment.NewLine;
						break;
					}
			}

		}
		
		/// <summary>
		/// Blocks every way of closing the form, including the Close calls made by other handlers,
		/// while an upload is marked in progress.
		/// </summary>
		private void Firmware_Upgrade_Assistant_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (uploadInProgress)
			{
				MessageBox.Show("A firmware upload is currently in progress. " +
					"Terminating the upload now could cause damage to the device. Please wait until the upload is complete.", "Upload in Progress");
				e.Cancel = true;
			}
		}

		private void CloseBtn_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Lets the user pick a hex file, starting in the last folder that was used or the desktop
		/// as a fallback. It checks the file name for a three-part version after the last 'V',
		/// warns when that version is not newer, and then locks in the manual path.
		/// </summary>
		private void BrowseBtn_Click(object sender, EventArgs e)
		{
			string dir = AlveTro.Commander.Properties.Settings.Default.DefaultHexDir;
			if (!Directory.Exists(dir))
			{
				dir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			}
			using OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "Select a Hex File for Upload";
			openFileDialog.Filter = "Hex File|*.hex";
			openFileDialog.DefaultExt = ".hex";
			openFileDialog.InitialDirectory = dir;
			openFileDialog.Multiselect = false;
			if (openFileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			
			var fileName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
			// A result of 0 or less means there is no 'V', or it is the first character. With -1,
			// Substring(0) keeps the whole name, so no exception is thrown before the flag is
			// checked.
			var v = fileName.LastIndexOf('V');
			bool badFileName = v <= 0;
			fileName = fileName.Substring(v + 1);
			// For example, "Pyxis V1.2.3" gives "1.2.3", which splits into exactly three parts and
			// is accepted for version parsing.
			if (fileName.Split('.').Length != 3)
			{
				badFileName = true;
			}
			if (badFileName)
			{
				if (MessageBox.Show("The hex file you selected is not recognized as an acceptable Pyxis file because it does not have the expected filename format (Pyxis Vn.n.n.hex). Do you still want to continue with the upload?", "Bad Filename", MessageBoxButtons.YesNo) != DialogResult.Yes)
				{
					return;
				}
			}
			else
			{
				try
				{
					// Adds ".0" to match the four-part form used for the installed version.
					// Non-numeric parts such as "1.x.3" throw and fall into the same bad-filename
					// prompt.
					System.Version newFirmwareVersion = new System.Version(fileName + ".0");
					if (CurrentFirmwareVersion.CompareTo(newFirmwareVersion) >= 0 && MessageBox.Show("The version number of the file you selected is not newer than the version currently running. Do you still want to continue with the upload?", "Older Version Selected", MessageBoxButtons.YesNo) != DialogResult.Yes)
					{
						return;
					}
				}
				catch
				{
					if (MessageBox.Show("The hex file you selected is not recognized as an acceptable Pyxis file because it does not have the expected filename format (Pyxis Vn.n.n.hex). Do you still want to continue with the upload?", "Bad Filename", MessageBoxButtons.YesNo) != DialogResult.Yes)
					{
						return;
					}
				}
			}
			FileInfo file = new FileInfo(openFileDialog.FileName);
			// Stores the chosen folder as the default for the next Browse, and Save writes it to
			// the user settings.
			AlveTro.Commander.Properties.Settings.Default.DefaultHexDir = file.DirectoryName;
			AlveTro.Commander.Properties.Settings.Default.Save();
			HexFilePathTB.Text = openFileDialog.FileName;
			openFileDialog.Dispose();
			UploadNowBtn.Enabled = true;
			BrowseBtn.Enabled = false;
			AutoDownloadBtn.Enabled = false;
			// Clears the flag so that UploadNowBtn_Click reads the browsed path rather than an
			// earlier download target.
			fileIsAutoDownloaded = false;
		}

		/// <summary>
		/// Every append to txtInfo moves the caret to the end and scrolls to it, so the newest line
		/// stays in view.
		/// </summary>
		private void txtInfo_TextChanged(object sender, EventArgs e)
		{
			this.txtInfo.SelectionStart = this.txtInfo.Text.Length;
			this.txtInfo.ScrollToCaret();
		}

		/// <summary>
		/// Asks for confirmation, frees the port from the rotator, then writes three fixed command
		/// strings in order. After each one it waits for a reply and then drains the input, so
		/// leftover bytes cannot be read as part of the next step.
		/// </summary>
		private void FactoryReset_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show("This will reset your device back to the factory defaults. Are you sure you wish to continue?", "Factory Reset", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
			{
				bool noError = false;
				try
				{
					this.UseWaitCursor = true;
					var writeSettings = new clsWriteSettings();

					writeSettings.portName = this.myRotator.Action("GetCOMPortName","");
					writeSettings.writeProgram = true;
					writeSettings.baudRate = 115200;

					this.myRotator.Action("ForceHubDisconnect","");
					this.myRotator.Action("ForceHubDisconnect","");

					using (var port = new SerialPort(writeSettings.portName, writeSettings.baudRate))
					{
						port.Open();
						port.DiscardInBuffer();
						port.DiscardOutBuffer();
						port.ReadExisting();

						// Send Factory Restore Command
						var startTime = System.DateTime.UtcNow;
						port.Write("<F123RESETF>");
						// Same wait pattern as the bootload: it stops on the first received byte
						// after one extra second, or when the timeout minus 2000 ms has passed.
						while (System.DateTime.UtcNow.Subtract(startTime).TotalMilliseconds < writeSettings.timeout - 2000)
						{
							if (port.BytesToRead > 0)
							{
								Thread.Sleep(1000);
								break;
							}
						}
						// Reads, discards and reads again, so any bytes that arrive in between are
						// also drained before the next command.
						if (port.BytesToRead > 0) port.ReadExisting();
						port.DiscardInBuffer();
						if (port.BytesToRead > 0) port.ReadExisting();

						//Send Factory Restore Routines
						startTime = System.DateTime.UtcNow;
						// startTime is set before this 2 s sleep, so the sleep counts against the
						// wait window; for a timeout T the loop waits at most T minus 4000 ms
						// after the write.
						Thread.Sleep(2000);
						port.Write("<R123RESETR>");
						while (System.DateTime.UtcNow.Subtract(startTime).TotalMilliseconds < writeSettings.timeout - 2000)
						{
							if (port.BytesToRead > 0)
							{
								Thread.Sleep(1000);
								break;
							}
						}
						if (port.BytesToRead > 0) port.ReadExisting();
						port.DiscardInBuffer();
						if (port.BytesToRead > 0) port.ReadExisting();

						//Send Restart Command
						startTime = System.DateTime.UtcNow;
						Thread.Sleep(2000);
						port.Write("<H123RESETH>");
						while (System.DateTime.UtcNow.Subtract(startTime).TotalMilliseconds < writeSettings.timeout - 2000)
						{
							if (port.BytesToRead > 0)
							{
								Thread.Sleep(1000);
								break;
							}
						}
						if (port.BytesToRead > 0) port.ReadExisting();
						port.DiscardInBuffer();
						if (port.BytesToRead > 0) port.ReadExisting();

						port.Close();
					}
					
					// The return still runs the finally block, which sees noError and shows the
					// completion message before closing the form.
					noError = true;
					return;
				}
				catch (Exception ex)
				{
					MessageBox.Show("An error occurred during factory reset. " + ex.Message, "Error");
				}
				finally
				{
					this.UseWaitCursor = false;
					// Only the success path closes the form; after an exception the error is shown
					// and the form stays open.
					if (noError)
					{
						MessageBox.Show("Reset complete.");
						this.Close();
					}
				}
			}
		}
	}
}
