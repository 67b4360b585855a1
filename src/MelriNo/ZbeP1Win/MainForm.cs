/*
 * Main window of a desktop tool that connects to a device over a COM port, reads or builds its
 * configuration, and opens the configuration, measurement or menu-action dialog that fits it.
 * Connecting and each receive operation run on one shared BackgroundWorker. A menu click attaches
 * a DoWork/RunWorkerCompleted pair, the worker stores its ResultClass in asyncResult, and the
 * completion handler detaches the pair, re-enables the menu and shows either an error or a dialog.
 * The connection state reported by ConnectionHandlerClass decides which job runs, which device
 * object (eds4kDevice or configurableDevice) is filled, and which controls UpdateControls enables.
 * Language, port settings and update-manager startup are loaded during construction and Load, and
 * written back on close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using MelriNo.Forms;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Hpg;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Connection.Forms;
using Dranerel = MelriNo.Dranerel;
using MelriNo.Io;
using MelriNo.Io.Forms;
using MelriNo.Ports;
using MelriNo.Update;
using MelriNo.Update.Forms;
using MelriNo.ZbeP1Win.Jobs;
using MelriNo.ZbeP1Win.Jobs.LorsaRo;
using MelriNo.ZbeP1Win.Properties;

namespace MelriNo.ZbeP1Win
{
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Title format used when the file description starts with "*"; for product name X, major 1
		/// and minor 5 it yields "X P01*05".
		/// </summary>
		private const string SoftwareIdPreview = "{0} P{1:00}*{2:00}";

		/// <summary>
		/// Title format for the other case; the same inputs give "X V01.05".
		/// </summary>
		private string SoftwareIdRelease = "{0} V{1:00}.{2:00}";

		/// <summary>
		/// Language applied to the UI thread in ReinitLanguage and applied again at the start of
		/// every DoWork handler, because the worker runs on another thread whose CurrentUICulture
		/// is set separately. ReinitLanguage and WriteToApplicationSettings both allow for it being
		/// null.
		/// </summary>
		private LanguageClass CurrentUiLanguage
		{
			get;
			set;
		}

		private SoftwareUpdateManagerClass softwareUpdateManager;
		/// <summary>
		/// One worker serves every background operation. InitBackgroundWorker attaches handlers per
		/// operation, and the matching completion handler must detach them; otherwise the next
		/// RunWorkerAsync would also run the earlier DoWork.
		/// </summary>
		private BackgroundWorker bgWorker = new BackgroundWorker();
		/// <summary>
		/// Written by the DoWork handlers on the worker thread and read by the completion handlers
		/// on the UI thread after the worker finishes; a false value means the job failed.
		/// </summary>
		private ResultClass asyncResult;
		/// <summary>
		/// Guards Application_Idle so that FinishInitialize runs only once, on the first idle
		/// event.
		/// </summary>
		private bool firstIdleDone = false;
		private SupportedDeviceManagerClass supportedDeviceManager = new SupportedDeviceManagerClass();
		/// <summary>
		/// Set when a connection ends in I2cMode, when a new Eds4000 configuration is selected, or
		/// when a LorsaRo file is loaded; Disconnect does not clear it.
		/// </summary>
		private Eds4kDeviceClass eds4kDevice = null;
		/// <summary>
		/// Set by connecting in the non-I2c modes, by the receive handlers, by New and by Open;
		/// Disconnect and New reset it to null.
		/// </summary>
		private ConfigurableDeviceClass configurableDevice = null;

		/// <summary>
		/// Device object taken once from connectionHandler in Form1_Load and passed to every job
		/// and dialog.
		/// </summary>
		private DeviceClass device;
		private PortSettingsClass portSettings;
		/// <summary>
		/// Created in Form1_Load; its IsOpen value drives every enable decision in UpdateControls.
		/// </summary>
		private SerialPortClass port;
		private ConnectionHandlerClass connectionHandler;
		/// <summary>
		/// Shared HTML configuration container; Open clears and reloads it, and it is refilled from
		/// the device before a SimpleHtmlDialogClass is shown.
		/// </summary>
		private HtmlConfigurationFileClass htmlConfigurationFile;

		/// <summary>
		/// Runs before Load, so it only sets the title, the icon, the update manager, the device
		/// description files and the default language. The port and connection objects do not exist
		/// yet, and UpdateControls must not run here because it reads port.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			Assembly assembly = Assembly.GetExecutingAssembly();
			FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);

			// A file description that begins with "*" selects the P-format title.
			if (fileVersionInfo.FileDescription.StartsWith("*"))
			{
				this.Text = string.Format(SoftwareIdPreview, fileVersionInfo.ProductName, fileVersionInfo.ProductMajorPart, fileVersionInfo.ProductMinorPart);
			}
			else
			{
				this.Text = string.Format(SoftwareIdRelease, fileVersionInfo.ProductName, fileVersionInfo.ProductMajorPart, fileVersionInfo.ProductMinorPart);
			}

			// add Index-Icon
			this.Icon = Resources.zbe_p1;

			// init update manager
            softwareUpdateManager = new SoftwareUpdateManagerClass("00000000-0000-0000-0000-000000000000");
            // Handlers are attached before Initialize, so they are in place for any event that
            // Initialize or FinishInitialize raises.
            softwareUpdateManager.UpdateSuccessful += new SoftwareUpdateManagerClass.SuccessEventHandler(UpdateSuccessful);
			softwareUpdateManager.UpdateFailed += new SoftwareUpdateManagerClass.UpdateFailedEventHandler(UpdateFailed);
			softwareUpdateManager.CloseApplicationNow += new EventHandler(CloseApplicationNow);

            softwareUpdateManager.Initialize();
			htmlConfigurationFile = new HtmlConfigurationFileClass();

            // If the device description files fail to load, the list is cleared and the error is
            // shown. The form still opens, and New starts disabled because UpdateControls checks
            // for an empty list.
            ResultClass result = supportedDeviceManager.InitFromFiles();
            if (!result)
            {
                supportedDeviceManager.Clear();
                result = new ResultClass(Texts.ErrorLoadDeviceInfoFiles, result.ErrorMessage);
                StandardWindows.ShowResultMessage(result);
            }

			//system events
			Application.Idle += new EventHandler(Application_Idle);

            // Set the default language to the current UI language
            CurrentUiLanguage = LanguageClass.CreateByLanguageCode(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
		}

		/// <summary>
		/// Attaches one operation's handlers to the shared worker; progressChangedEvent may be null
		/// for operations that report no progress. WorkerSupportsCancellation must be true, because
		/// CancelAsync from cancelButton throws InvalidOperationException otherwise. Calling this
		/// twice without detaching would stack the handlers.
		/// </summary>
		private void InitBackgroundWorker(DoWorkEventHandler doWorkEvent, RunWorkerCompletedEventHandler runWorkerCompletedEvent, ProgressChangedEventHandler progressChangedEvent)
		{
			bgWorker.WorkerReportsProgress = true;
			bgWorker.WorkerSupportsCancellation = true;

			bgWorker.DoWork += doWorkEvent;
			bgWorker.RunWorkerCompleted += runWorkerCompletedEvent;

			if (progressChangedEvent != null)
			{
				bgWorker.ProgressChanged += progressChangedEvent;
			}
		}

		private void DoWork_connect(object sender, DoWorkEventArgs e)
		{
			// Sets this worker thread's UI culture from the selected language, so texts produced
			// during the job follow it; every DoWork handler opens with the same line.
			System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(this.CurrentUiLanguage.GetUiLanguageCode());
			// The worker is passed to Connect so that it can report progress and see cancellation
			// requests.
			asyncResult = connectionHandler.Connect(portSettings, sender as BackgroundWorker);
		}

		private void DoWork_specialConnect(object sender, DoWorkEventArgs e)
		{
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(this.CurrentUiLanguage.GetUiLanguageCode());
			// Same as DoWork_connect, but passes false as the third Connect argument; only the
			// hidden special-connect item starts it.
			asyncResult = connectionHandler.Connect(portSettings, sender as BackgroundWorker, false);
		}

		/// <summary>
		/// Runs on the UI thread. A non-null UserState becomes the status text, and the percentage
		/// drives the progress bar, whose range here is the default 0 to 100.
		/// </summary>
		private void ProgressChanged_connect(object sender, ProgressChangedEventArgs e)
		{
			if (e.UserState != null)
			{
				String state = e.UserState as String;
				stateLabel2.Text = state;
			}
			progressBar1.Value = e.ProgressPercentage;
		}

		/// <summary>
		/// Detaches both possible DoWork handlers, because this completion handler serves the
		/// normal and the special connect alike; removing a delegate that is not attached has no
		/// effect. It then hides the progress panel and stores the device object that the handler
		/// produced for the state it reached.
		/// </summary>
		private void RunWorkerCompleted_connect(object sender, RunWorkerCompletedEventArgs e)
		{
			bgWorker.DoWork -= new DoWorkEventHandler(this.DoWork_connect);
			bgWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_connect);
			bgWorker.ProgressChanged -= new ProgressChangedEventHandler(this.ProgressChanged_connect);
			bgWorker.DoWork -= new DoWorkEventHandler(this.DoWork_specialConnect);

			panel1.Visible = false;
			menuStrip1.Enabled = true;

			if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.I2cMode)
			{
				eds4kDevice = connectionHandler.Eds4kDevice;
			}
			else if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgDirectMode)
			{
				configurableDevice = connectionHandler.ConfigurableDevice;
			}
			else if (connectionHandler.ConnectionState != ConnectionHandlerClass.ConnectionStateEnum.Error &&
			         connectionHandler.ConnectionState != ConnectionHandlerClass.ConnectionStateEnum.NotConnected)
			{
				configurableDevice = connectionHandler.ConfigurableDevice;
				// The device is connected in an HPG state, but its kind is not in the device
				// descriptions; the connection stays up and a limited-functionality warning is
				// shown.
				if (configurableDevice.DeviceKind == DeviceKindEnum.UnknownHpgConfigurableDevice)
				{
					StandardWindows.ShowMessage(MessageIconEnum.Warning, Texts.LimitedFunctionality, Texts.DeviceConnectedEmergencyMsg, MessageButtonsEnum.Ok);
				}
			}
            else if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.Error)
            {
                // On Error the result from Connect is shown and Disconnect resets the handler;
                // NotConnected, for example after a cancel, passes through without a message.
                StandardWindows.ShowResultMessage(this.asyncResult);
                this.Disconnect();
            }

			// Refreshes menus and status after every outcome, including the error path where
			// Disconnect has already done so.
			UpdateControls();
		}

		/// <summary>
		/// Receives the HPG parameter set in the background; the job reaches the completion handler
		/// through e.Result.
		/// </summary>
		private void DoWork_receiveHpgParaset(object sender, DoWorkEventArgs e)
		{
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(this.CurrentUiLanguage.GetUiLanguageCode());
			ReceiveCompleteHpgParasetJobClass job = new ReceiveCompleteHpgParasetJobClass(device, 0, supportedDeviceManager);
			asyncResult = job.Execute();
			e.Result = job;
		}

		/// <summary>
		/// Checks asyncResult before touching the job; on failure the error is shown and the
		/// connection is dropped. If the device has no parameter set, only a note appears and
		/// configurableDevice keeps its old value. Otherwise it is replaced by the job's device,
		/// and the dialog is chosen by that device's kind.
		/// </summary>
		private void RunWorkerCompleted_receiveHpgParaset(object sender, RunWorkerCompletedEventArgs e)
		{
			bgWorker.DoWork -= new DoWorkEventHandler(this.DoWork_receiveHpgParaset);
			bgWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_receiveHpgParaset);

			menuStrip1.Enabled = true;

			ReceiveCompleteHpgParasetJobClass job = e.Result as ReceiveCompleteHpgParasetJobClass;

			if (!asyncResult)
			{
				asyncResult = new ResultClass(Texts.ErrorReceiveData + Texts.ErrorMessageCausesConnected, asyncResult.ErrorMessage);
				StandardWindows.ShowResultMessage(asyncResult);
				Disconnect();
				return;
			}

			if (!job.HpgParaset.ParasetExists)
			{
				StandardWindows.ShowMessage(MessageIconEnum.Information, Texts.MfNote, Texts.MfNoParasetInHpg, MessageButtonsEnum.Ok);
				return;
			}

			configurableDevice = job.ConfigurableDevice;
			if (configurableDevice.DeviceKind == DeviceKindEnum.UnknownHpgConfigurableDevice)
			{
				// An unknown device has no description, so its configuration is copied into
				// htmlConfigurationFile first for the generic HTML dialog.
				htmlConfigurationFile.ReadFromConfigurableDevice("", configurableDevice);
				SimpleHtmlDialogClass dialog = new SimpleHtmlDialogClass(device, "SimpleHtmlDialog", configurableDevice, htmlConfigurationFile);

				dialog.ShowModal();
			}
			else
			{
				HpgDeviceConfigDialogClass dialog = new HpgDeviceConfigDialogClass(device, configurableDevice);

				dialog.ShowModal();
			}
		}

		/// <summary>
		/// Reads the full configuration into the existing configurableDevice, which was set when
		/// the connection was made in HpgConfigurableDeviceMode.
		/// </summary>
		private void DoWork_receiveCompleteConfiguration(object sender, DoWorkEventArgs e)
		{
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(this.CurrentUiLanguage.GetUiLanguageCode());
			ReceiveCompleteConfigurationJobClass job = new ReceiveCompleteConfigurationJobClass(device, configurableDevice);
			asyncResult = job.Execute();
			e.Result = job;
		}

		/// <summary>
		/// Handles failure like the parameter-set receive; on success the dialog is chosen by the
		/// kind of the configurableDevice that the job filled.
		/// </summary>
		private void RunWorkerCompleted_receiveCompleteConfiguration(object sender, RunWorkerCompletedEventArgs e)
		{
			bgWorker.DoWork -= new DoWorkEventHandler(this.DoWork_receiveCompleteConfiguration);
			bgWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_receiveCompleteConfiguration);

			menuStrip1.Enabled = true;

			if (!asyncResult)
			{
				asyncResult = new ResultClass(Texts.ErrorReceiveData + Texts.ErrorMessageCausesConnected, asyncResult.ErrorMessage);
				StandardWindows.ShowResultMessage(asyncResult);
				Disconnect();
				return;
			}

			if (configurableDevice.DeviceKind == DeviceKindEnum.UnknownHpgConfigurableDevice)
			{
				htmlConfigurationFile.ReadFromConfigurableDevice("", configurableDevice);
				SimpleHtmlDialogClass dialog = new SimpleHtmlDialogClass(device, "SimpleHtmlDialog", configurableDevice, htmlConfigurationFile);

				dialog.ShowModal();
			}
			else
			{
				HpgDeviceConfigDialogClass dialog = new HpgDeviceConfigDialogClass(device, configurableDevice);
			
				dialog.ShowModal();

			}
		}

		/// <summary>
		/// Reads the Eds4000 configuration at Commands.I2cAddress into eds4kDevice, which
		/// RunWorkerCompleted_connect set for I2cMode.
		/// </summary>
		private void DoWork_receiveCompleteEds4000Configuration(object sender, DoWorkEventArgs e)
		{
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(this.CurrentUiLanguage.GetUiLanguageCode());
            ReceiveCompleteEds4000ConfigurationJobClass job = new ReceiveCompleteEds4000ConfigurationJobClass(device, 
                                                                                                               Commands.I2cAddress,
                                                                                                               eds4kDevice);

			asyncResult = job.Execute();
			e.Result = job;
		}

		/// <summary>
		/// Shows the Eds4000 dialog on success; on failure it reports and disconnects like the
		/// other receive handlers.
		/// </summary>
		private void RunWorkerCompleted_receiveCompleteEds4000Configuration(object sender, RunWorkerCompletedEventArgs e)
		{
			bgWorker.DoWork -= new DoWorkEventHandler(this.DoWork_receiveCompleteEds4000Configuration);
			bgWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_receiveCompleteEds4000Configuration);

			menuStrip1.Enabled = true;

			if (!asyncResult)
			{
				asyncResult = new ResultClass(Texts.ErrorReceiveData + Texts.ErrorMessageCausesConnected, asyncResult.ErrorMessage);
				StandardWindows.ShowResultMessage(asyncResult);
				Disconnect();
				return;
			}

			Eds4kConfigDialogClass dialog = new Eds4kConfigDialogClass(device, "Eds4000ConfigDialog", eds4kDevice);

			dialog.ShowModal();
		}

		/// <summary>
		/// Fallback receive job, used for IoLinkOnlyMode and for any state that
		/// receiveToolStripMenuItem_Click does not match.
		/// </summary>
		private void DoWork_receiveCompleteEds81xConfiguration(object sender, DoWorkEventArgs e)
		{
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(this.CurrentUiLanguage.GetUiLanguageCode());
			ReceiveCompleteEds81xSectionDataJobClass job = new ReceiveCompleteEds81xSectionDataJobClass(device, configurableDevice);

			asyncResult = job.Execute();
			e.Result = job;
		}

		private void RunWorkerCompleted_receiveCompleteEds81xConfiguration(object sender, RunWorkerCompletedEventArgs e)
		{
			bgWorker.DoWork -= new DoWorkEventHandler(this.DoWork_receiveCompleteEds81xConfiguration);
			bgWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_receiveCompleteEds81xConfiguration);

			menuStrip1.Enabled = true;

			if (!asyncResult)
			{
				asyncResult = new ResultClass(Texts.ErrorReceiveData + Texts.ErrorMessageCausesConnected, asyncResult.ErrorMessage);
				StandardWindows.ShowResultMessage(asyncResult);
				Disconnect();
				return;
			}

			// Passes the port's open state as it is at the moment the dialog is created.
			Eds81xConfigDialogClass dialog = new Eds81xConfigDialogClass("Eds81xConfigDialog", device, configurableDevice, port.IsOpen);

			dialog.ShowModal();
		}

		/// <summary>
		/// Prepares direct configuration in the background. Only directConfigModeToolStripMenuItem
		/// starts it, and UpdateControls enables that item only in HpgConfigurableDeviceMode with
		/// the port open.
		/// </summary>
		private void DoWork_initHpgDialog(object sender, DoWorkEventArgs e)
		{
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(this.CurrentUiLanguage.GetUiLanguageCode());
			InitializeHpgDialogJobClass job = new InitializeHpgDialogJobClass(device);

			asyncResult = job.Execute();
			e.Result = job;
		}

		/// <summary>
		/// Opens the direct configuration dialog on success; otherwise it reports the error and
		/// disconnects.
		/// </summary>
		private void RunWorkerCompleted_initHpgDialog(object sender, RunWorkerCompletedEventArgs e)
		{
			bgWorker.DoWork -= new DoWorkEventHandler(this.DoWork_initHpgDialog);
			bgWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_initHpgDialog);

			menuStrip1.Enabled = true;

			if (!asyncResult)
			{
				asyncResult = new ResultClass(Texts.ErrorReceiveData + Texts.ErrorMessageCausesConnected, asyncResult.ErrorMessage);
				StandardWindows.ShowResultMessage(asyncResult);
				Disconnect();
				return;
			}

			DirectConfigurationDialogClass dialog = new DirectConfigurationDialogClass(device);

			dialog.ShowModal();
		}

		/// <summary>
		/// Closes the main window only when the update manager has reached FinishUpdate; in any
		/// other step the event is ignored.
		/// </summary>
		private void CloseApplicationNow(object sender, EventArgs e)
		{
			if (softwareUpdateManager.CurrentUpdateStep == UpdateStepEnum.FinishUpdate)
			{
				Close();
			}
		}

		/// <summary>
		/// Wraps the update failure's title and message in a ResultClass so the standard error
		/// window can show them.
		/// </summary>
		private void UpdateFailed(object sender, UpdateFailEventArgs e)
		{
			ResultClass result = new ResultClass(e.ErrorTitle, e.ErrorMessage);
			StandardWindows.ShowResultMessage(result);
		}

		private void UpdateSuccessful(object sender, SuccessEventArgs e)
		{
			StandardWindows.ShowMessage(string.Format(Texts.UpdateSuccessful, e.Version));
		}

		/// <summary>
		/// Application.Idle fires each time the message queue becomes empty; the flag lets
		/// FinishInitialize run only once, after the window is up.
		/// </summary>
		private void Application_Idle(object sender, EventArgs e)
		{
			if (!firstIdleDone)
			{
				firstIdleDone = true;
				softwareUpdateManager.FinishInitialize();
			}
		}

		#region Events

		/// <summary>
		/// The order matters. Settings are loaded from file before ReadFromApplicationSettings
		/// reads them, portSettings must exist before that call, and the stored baud rate is then
		/// overwritten with 38400. The port and connectionHandler are created before
		/// UpdateControls, which reads port.IsOpen. ReinitLanguage runs last and applies the saved
		/// or default language to all texts.
		/// </summary>
		private void Form1_Load(object sender, EventArgs e)
		{
			FormsApplicationSettings.LoadFromFile();
            portSettings = new PortSettingsClass();
			ReadFromApplicationSettings();

            portSettings.BaudRate = 38400;
			port = PortManager.CreatePort<ComPortClass>();
			connectionHandler = new ConnectionHandlerClass(supportedDeviceManager, port);
			device = connectionHandler.Device;

			this.UpdateControls();

			ReinitLanguage(CurrentUiLanguage);
		}

		#region Menu Extras

		/// <summary>
		/// Offers British English and German as combined flags; the chosen language is applied only
		/// when the dialog returns Ok.
		/// </summary>
		private void selectLanguageToolStripMenuItem_Click(object sender, EventArgs e)
		{
            SelectLanguageDialogClass dialog = new SelectLanguageDialogClass(LanguageEnum.BritishEnglish|LanguageEnum.German, CurrentUiLanguage);
			MessageResultEnum res = dialog.ShowModal();
			if (res == MessageResultEnum.Ok)
			{
				ReinitLanguage(dialog.SelectedUiLanguage);
			}
		}

		/// <summary>
		/// When DialogManager.Show returns false, a new non-modal About dialog is created and
		/// shown.
		/// </summary>
		private void infoToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!DialogManager.Show("AboutDialog"))
			{
				AboutDialogClass dialog = new AboutDialogClass("AboutDialog");

				dialog.Show();
			}

		}

		/// <summary>
		/// Disables itself so that cancellation is requested only once. The connect job sees the
		/// request through the worker passed to Connect, and RunWorkerCompleted_connect hides the
		/// panel afterwards.
		/// </summary>
		private void cancelButton_Click(object sender, EventArgs e)
		{
			cancelButton.Enabled = false;
			bgWorker.CancelAsync();
		}

		/// <summary>
		/// Hidden item that toggles like connect, but starts DoWork_specialConnect with the shared
		/// connect completion and progress handlers. In any state other than NotConnected,
		/// including Error, it disconnects.
		/// </summary>
		private void specialConnectToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.NotConnected)
			{
				panel1.Visible = true;
				cancelButton.Enabled = true;
				menuStrip1.Enabled = false;
				InitBackgroundWorker(new DoWorkEventHandler(this.DoWork_specialConnect), new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_connect), new ProgressChangedEventHandler(this.ProgressChanged_connect));
				bgWorker.RunWorkerAsync();
			}
			else
			{
				this.Disconnect();
			}
		}

		#endregion

		#region Menu Konfigurationen

		/// <summary>
		/// Builds a new configuration with default parameters; the target depends on the connection
		/// state. When not connected or in HpgDirectMode, the user picks a device type, and the
		/// dialog receives whether the state is HpgDirectMode. In the other device modes, the
		/// connected device object is reset to defaults and its dialog opened.
		/// </summary>
		private void newToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.NotConnected ||
				connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgDirectMode)
			{
				SelectDeviceDialogClass dialog = new SelectDeviceDialogClass(supportedDeviceManager, connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgDirectMode);
				MessageResultEnum res = dialog.ShowModal();

				// Cleared before the dialog result is checked, so cancelling the selection also
				// leaves no configurable device.
				configurableDevice = null;

				if (res == MessageResultEnum.Ok)
				{
					// Eds4000 types get an Eds4kDeviceClass. Any other type gets a
					// ConfigurableDeviceClass, but only Eds81x and known HPG kinds then open a
					// dialog.
					if (dialog.SelectedDeviceInformation.DeviceKind != DeviceKindEnum.Eds4000Device)
					{
						configurableDevice = new ConfigurableDeviceClass(supportedDeviceManager, dialog.SelectedDeviceInformation, false, "");

						configurableDevice.RestoreDefaultParameter();

						if (configurableDevice.DeviceKind == DeviceKindEnum.Eds81xDevice)
						{
							Eds81xConfigDialogClass newdialog = new Eds81xConfigDialogClass("Eds81xConfigDialog", device, configurableDevice, port.IsOpen);

							newdialog.ShowModal();
						}
						else if (configurableDevice.DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice)
						{
							HpgDeviceConfigDialogClass newdialog = new HpgDeviceConfigDialogClass(device, configurableDevice);

							newdialog.ShowModal();
						}
					}
					else
					{
						eds4kDevice = new Eds4kDeviceClass(supportedDeviceManager, false);

                        // The selected material number is assigned before RestoreDefaultParameter
                        // runs on the new object.
                        eds4kDevice.MaterialNumber = dialog.SelectedDeviceInformation.MaterialNumber;
						eds4kDevice.RestoreDefaultParameter();

                        Eds4kConfigDialogClass newdialog = new Eds4kConfigDialogClass(device, "Eds4000ConfigDialog", eds4kDevice);

						newdialog.ShowModal();
					}
				}
			}
			else if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.I2cMode)
			{
                eds4kDevice.RestoreDefaultParameter();
                Eds4kConfigDialogClass newdialog = new Eds4kConfigDialogClass(device, "Eds4000ConfigDialog", eds4kDevice);

				newdialog.ShowModal();
			}
			else if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.IoLinkOnlyMode)
			{
                configurableDevice.RestoreDefaultParameter();
                Eds81xConfigDialogClass newdialog = new Eds81xConfigDialogClass("Eds81xConfigDialog", device, configurableDevice, port.IsOpen);

				newdialog.ShowModal();
			}
			else if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgConfigurableDeviceMode)
			{
                // Defaults are restored for every kind, but only a known HPG device gets a dialog.
                configurableDevice.RestoreDefaultParameter();
                if (configurableDevice.DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice)
				{
						HpgDeviceConfigDialogClass newdialog = new HpgDeviceConfigDialogClass(device, configurableDevice);

						newdialog.ShowModal();
				}
			}
		}

		/// <summary>
		/// Loads a configuration file. The file is parsed as an HTML configuration first and, if
		/// that fails, as a LorsaRo file for an Eds4000 device. The parse result, the connection
		/// state and the device kind then decide between an error message and which dialog opens.
		/// </summary>
		private void openToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PathClass filename = StandardWindows.PromptForSingleOpen(".html", Texts.ConfigFileFilter);

			if (!PathClass.IsNullOrEmpty(filename))
			{
				// True when not connected and true in I2cMode; false in every other connected
				// state, where a LorsaRo file is rejected below.
				bool connectedToHpgDevice = false;

				if (connectionHandler.ConnectionState != ConnectionHandlerClass.ConnectionStateEnum.NotConnected)
				{
					connectedToHpgDevice = connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.I2cMode;
				}
				else
				{
					connectedToHpgDevice = true;
				}

                if (configurableDevice == null)
                {
                    // Makes sure UpdateFromConfigurationFile has a target; this device is created
                    // without device information.
                    configurableDevice = new ConfigurableDeviceClass(supportedDeviceManager, null, false, "");
                }
				htmlConfigurationFile.Clear();
				ResultClass result = htmlConfigurationFile.LoadFromFile(filename);
				bool fileIsLorsaRoHpgFile = false;

				// The HTML parse failed, so the LorsaRo format is tried. If that also fails,
				// result keeps its error and reaches the ErrorLoadConfigFile message at the end.
				if (!result)
				{
					LorsaRoHtmlConfigFileClass asicConfigurationFile = new LorsaRoHtmlConfigFileClass();
					result = asicConfigurationFile.LoadFromFile(filename);

					if (result)
					{
						if (eds4kDevice == null)
						{
							eds4kDevice = new Eds4kDeviceClass(supportedDeviceManager, false);
						}
						result = eds4kDevice.ReadDataFromFile(asicConfigurationFile);

						if (result)
						{
							// Example: when connected in HpgDirectMode, a LorsaRo file gives the
							// MfConfigfileNotForHpg error with the list of HPG-compatible devices.
							// In IoLinkOnlyMode it gives the invalid-device error, naming both
							// devices.
							if (!connectedToHpgDevice)
							{
								if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgDirectMode)
								{
                                    result = new ResultClass(string.Format(Texts.MfConfigfileNotForHpg, eds4kDevice.DeviceCaption, eds4kDevice.MaterialNumber), supportedDeviceManager.GetHpgCompatibleDevices());
								}
								else
								{
                                    result = new ResultClass(string.Format(Texts.FileErrorInvalidDeviceInformation, configurableDevice.DeviceInformation.TypeKey, configurableDevice.DeviceInformation.MaterialNumber,
                                        eds4kDevice.DeviceCaption, eds4kDevice.MaterialNumber));
								}
								StandardWindows.ShowResultMessage(result);
								return;
							}
							else
							{
								// Records that the Eds4000 dialog must open below instead of a
								// configurable-device dialog.
								fileIsLorsaRoHpgFile = true;
							}
						}
					}
				}
				else if (result)
				{
					result = configurableDevice.UpdateFromConfigurationFile(htmlConfigurationFile);
					// In I2cMode the update result's message is replaced by a text naming the
					// file's device and the connected Eds4000 device; that text is shown only if
					// the result is false.
					if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.I2cMode)
					{
                        result.ErrorMessage = string.Format(Texts.FileErrorInvalidDeviceInformation, configurableDevice.DeviceInformation.TypeKey, configurableDevice.DeviceInformation.MaterialNumber,
                            eds4kDevice.DeviceCaption, eds4kDevice.MaterialNumber);
					}
				}

				if (result)
				{
					// In HpgDirectMode an Eds81x configuration ends here with
					// MfConfigfileNotForHpg and the compatible device list, and no dialog opens.
					if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgDirectMode)
					{
						bool isHpgCompatible = false;

						if (configurableDevice != null)
						{
							isHpgCompatible = configurableDevice.DeviceKind == DeviceKindEnum.Eds81xDevice;
						}
						else
						{
							isHpgCompatible = true;
						}

						if (isHpgCompatible)
						{
                            result = new ResultClass(string.Format(Texts.MfConfigfileNotForHpg, configurableDevice.DeviceInformation.TypeKey, configurableDevice.DeviceInformation.MaterialNumber), supportedDeviceManager.GetHpgCompatibleDevices());
							StandardWindows.ShowResultMessage(result);	
							return;
						}
					}

					// A LorsaRo file gets the Eds4000 dialog. Otherwise the dialog matches the
					// configurable device's kind, and the unknown-HPG HTML dialog opens non-modal.
					if (configurableDevice != null && !fileIsLorsaRoHpgFile)
					{
						if (configurableDevice.DeviceKind == DeviceKindEnum.UnknownHpgConfigurableDevice)
						{
							SimpleHtmlDialogClass dialog = new SimpleHtmlDialogClass(device, "HpgConfigurationHtmlDialog", configurableDevice, htmlConfigurationFile);
							dialog.Show();
						}
						else if (configurableDevice.DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice)
						{
							HpgDeviceConfigDialogClass dialog = new HpgDeviceConfigDialogClass(device, configurableDevice);

							dialog.ShowModal();
						}
						else if (configurableDevice.DeviceKind == DeviceKindEnum.Eds81xDevice)
						{
							Eds81xConfigDialogClass dialog = new Eds81xConfigDialogClass("Eds81xConfigDialog", device, configurableDevice, port.IsOpen);

							dialog.ShowModal();
						}
					}
					else
					{
						Eds4kConfigDialogClass dialog = new Eds4kConfigDialogClass(device, "Eds4000ConfigDialog", eds4kDevice);

						dialog.ShowModal();
					}
				}
				else if (!result)
				{
					// Places the parser's or the update's message under the generic load error.
					result = new ResultClass(Texts.ErrorLoadConfigFile, result.ErrorMessage);
					StandardWindows.ShowResultMessage(result);
				}
			}
		}

		#endregion

		#region Menu Einstellungen


        /// <summary>
        /// After the dialog closes, whatever it returned, the baud rate is set to 38400. The
        /// settings are then written to the UsedPorts/P01 entry that ReadFromApplicationSettings
        /// reads.
        /// </summary>
        private void portSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ConnectionSettingsDialog dialog = new ConnectionSettingsDialog(Dranerel.Connection.SettingsOptionsEnum.BaudRate, portSettings);

            dialog.ShowModal();

            portSettings.BaudRate = 38400;
            portSettings.WriteToApplicationSettings("UsedPorts", "P01");
        }

		#endregion

		#region Menu Verbindung

		/// <summary>
		/// Toggle shared by the menu item and the toolbar button. In NotConnected it shows the
		/// progress panel, locks the menu and starts the connect job; in any other state, including
		/// Error, it disconnects.
		/// </summary>
		private void connectToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.NotConnected)
			{
				panel1.Visible = true;
				cancelButton.Enabled = true;
				menuStrip1.Enabled = false;
				this.InitBackgroundWorker(new DoWorkEventHandler(this.DoWork_connect), new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_connect), new ProgressChangedEventHandler(this.ProgressChanged_connect));
				bgWorker.RunWorkerAsync();
			}
			else
			{
				this.Disconnect();
			}
		}

		#endregion

		#region Menu Extras

		private void resetMinMaxToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.ResetMinMaxValues();
		}

		private void restoreFactorySettingsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.RestoreFactorySettings();
		}

		private void zeroAdjustToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.ZeroAdjust();
		}

		#endregion

		#region Toolbar and Menu Konfiguration:Empfangen

		/// <summary>
		/// Chooses the receive job by connection state; the menu stays disabled until the chosen
		/// completion handler enables it again. No progress handler is attached, and the progress
		/// panel stays hidden.
		/// </summary>
		private void receiveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			menuStrip1.Enabled = false;
			if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgDirectMode)
			{
				InitBackgroundWorker(new DoWorkEventHandler(this.DoWork_receiveHpgParaset), new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_receiveHpgParaset), null);
			}
			else if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgConfigurableDeviceMode)
			{
				InitBackgroundWorker(new DoWorkEventHandler(this.DoWork_receiveCompleteConfiguration), new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_receiveCompleteConfiguration), null);
			}
			else if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.I2cMode)
			{
				InitBackgroundWorker(new DoWorkEventHandler(this.DoWork_receiveCompleteEds4000Configuration), new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_receiveCompleteEds4000Configuration), null);
			}
			else
			{
				InitBackgroundWorker(new DoWorkEventHandler(this.DoWork_receiveCompleteEds81xConfiguration), new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_receiveCompleteEds81xConfiguration), null);
			}

			this.bgWorker.RunWorkerAsync();
		}

        #endregion

        #region Toolbar and Menu Extras:Messwerte

        /// <summary>
        /// Unknown HPG devices get the HPG measurement dialog on device; other kinds get the
        /// generic dialog with their device description. UpdateControls keeps this reachable only
        /// with the port open outside HpgDirectMode and I2cMode.
        /// </summary>
        private void measurementValuesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (configurableDevice.DeviceInformation.DeviceKind == DeviceKindEnum.UnknownHpgConfigurableDevice)
            {
                HpgMeasurementDialogClass dialog2 = new HpgMeasurementDialogClass(device);

                dialog2.ShowModal();
            }
            else
            {
                MeasurementValuesDialogClass dialog = new MeasurementValuesDialogClass("MeasurementValuesDialog", device, configurableDevice);

                dialog.ShowModal();
            }
        }

		#endregion

		#region Toolbar and Menu Logfenster

		/// <summary>
		/// A new trace window is created only when no window with this name is open; it is then
		/// given the connection's device.
		/// </summary>
		private void logfensterToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!DialogManager.Show(this.Name + ".Trace"))
			{
				Dranerel.Forms.TraceDialogClass dialog = new Dranerel.Forms.TraceDialogClass(this.Name + ".Trace");

				dialog.Show();
				UpdateTraceDialog();
			}
		}

		#endregion

		#region Random

		/// <summary>
		/// Public, so it can be called from outside the form. Clears configurableDevice, keeps
		/// eds4kDevice and refreshes the controls.
		/// </summary>
		public void Disconnect()
		{
			connectionHandler.Disconnect();
			configurableDevice = null;
			UpdateControls();
		}

		/// <summary>
		/// Derives every menu, toolbar and status-panel state from port.IsOpen and the connection
		/// state; it runs after each connect, disconnect and language change. It needs port and
		/// connectionHandler, so it cannot run before Form1_Load.
		/// </summary>
		private void UpdateControls()
		{
			bool portOpen = port.IsOpen;

			if (portOpen)
			{
				connectToolStripMenuItem.Text = Texts.Disconnect;
				connectToolStripButton.Text = Texts.Disconnect;
				connectToolStripMenuItem.Image = Resources.Disconnect4_16;
				connectToolStripButton.Image = Resources.Disconnect4_16;
			}
			else
			{
				connectToolStripMenuItem.Text = Texts.Connect;
				connectToolStripButton.Text = Texts.Connect;
				connectToolStripMenuItem.Image = Resources.Connect4_16;
				connectToolStripButton.Image = Resources.Connect4_16;
			}

			// Port settings can be changed only while the port is closed.
			portSettingsToolStripMenuItem.Enabled = !portOpen;

			receiveConfigurationToolStripMenuItem.Enabled = portOpen;
			// Extras is enabled only in HpgConfigurableDeviceMode. Measurement values is enabled
			// in any open state except HpgDirectMode and I2cMode, and the toolbar button copies
			// it.
			extrasToolStripMenuItem.Enabled = (portOpen && connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgConfigurableDeviceMode);
			measurementValuesToolStripMenuItem.Enabled = portOpen && connectionHandler.ConnectionState != ConnectionHandlerClass.ConnectionStateEnum.HpgDirectMode && connectionHandler.ConnectionState != ConnectionHandlerClass.ConnectionStateEnum.I2cMode;
			measurementValuesToolStripButton.Enabled = measurementValuesToolStripMenuItem.Enabled;

			// Each Extras action is enabled only when GetMenuEntryId finds its entry in the
			// device's HPG menu, meaning a non-negative index. The toolbar buttons copy the menu
			// item states, and all three buttons are disabled when Extras is off.
			if (extrasToolStripMenuItem.Enabled)
			{
				int index = device.HpgManager.GetMenuEntryId("Rs.HL");
				resetMinMaxToolStripMenuItem.Enabled = (index >= 0);

				index = device.HpgManager.GetMenuEntryId("rES");
				restoreFactorySettingsToolStripMenuItem.Enabled = (index >= 0);

				index = device.HpgManager.GetMenuEntryId("CALi");
				zeroAdjustToolStripMenuItem.Enabled = (index >= 0);

				resetMinMaxToolStripButton.Enabled = resetMinMaxToolStripMenuItem.Enabled;
				restoreFactorySettingsToolStripButton.Enabled = restoreFactorySettingsToolStripMenuItem.Enabled;
				zeroAdjustToolStripButton.Enabled = zeroAdjustToolStripMenuItem.Enabled;
			}
			else
			{
				zeroAdjustToolStripButton.Enabled = false;
				resetMinMaxToolStripButton.Enabled = false;
				restoreFactorySettingsToolStripButton.Enabled = false;
			}

			// Example: with descriptions loaded and the port open in HpgConfigurableDeviceMode
			// with an unknown device kind, New ends disabled while Direct configuration is
			// enabled.
			bool newConfigurationEnabled = supportedDeviceManager.DeviceInformationList.Count > 0;

			if (portOpen && connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgConfigurableDeviceMode)
			{
				newConfigurationEnabled = configurableDevice.DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice;
			}

			newConfigurationToolStripMenuItem.Enabled = newConfigurationEnabled;
			bool directConfigModeEnabled = false;


			if (portOpen && connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgConfigurableDeviceMode)
			{
				directConfigModeEnabled = true;
			}
			directConfigModeToolStripMenuItem.Enabled = directConfigModeEnabled;

			// With the port closed, the LED turns grey, the no-device text appears and the
			// extended label is hidden. With the port open and no Error, the LED turns green and
			// the labels are set for the state. With the port open in Error, the LED and labels
			// are left as they were.
			if (!portOpen)
			{
				ledPanel.BackColor = Color.DarkGray;
				stateLabel2.Text = Texts.NoDeviceConnected;
				extStateLabel.Text = "";
				extStateLabel.Visible = false;
			}
			else
			{
				if (connectionHandler.ConnectionState != ConnectionHandlerClass.ConnectionStateEnum.Error)
				{
					ledPanel.BackColor = Color.LimeGreen;

					if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgDirectMode)
					{
						// HpgDirectMode shows only the device id and leaves the extended label
						// unchanged.
						stateLabel2.Text = this.device.Id.Value;
					}
					else if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.HpgConfigurableDeviceMode)
					{
						if (configurableDevice.DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice)
						{
                            stateLabel2.Text = configurableDevice.DeviceInformation.TypeKey;
                            extStateLabel.Text = string.Format(Texts.DeviceConnectedExtendedInfo, configurableDevice.DeviceInformation.MaterialNumber, device.SerialNumber, device.Id.Value);
						}
						else
						{
							stateLabel2.Text = this.device.Id.Value;
							extStateLabel.Text = string.Format(Texts.DeviceConnectedExtendedInfo2, device.HpgManager.MaterialNumber, device.SerialNumber);
						}

						extStateLabel.Visible = true;
					}
					else if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.I2cMode)
					{
						stateLabel2.Text = eds4kDevice.DeviceCaption;
						extStateLabel.Text = string.Format(Texts.DeviceConnectedExtendedInfoEds4000, eds4kDevice.MaterialNumber, eds4kDevice.Range);
						extStateLabel.Visible = true;
					}
					else if (connectionHandler.ConnectionState == ConnectionHandlerClass.ConnectionStateEnum.IoLinkOnlyMode)
					{
						stateLabel2.Text = configurableDevice.DeviceInformation.TypeKey;
						extStateLabel.Text = string.Format(Texts.DeviceConnectedExtendedInfo, configurableDevice.DeviceInformation.MaterialNumber, device.SerialNumber, device.Id.Value);
						extStateLabel.Visible = true;
					}
				}
			}
		}

		/// <summary>
		/// Sends a text selection with index 1 to the HPG menu entry "Rs.HL", synchronously on the
		/// UI thread. It acts only for known or unknown HPG configurable kinds; for any other kind
		/// nothing happens. Without device or HpgManager, the index stays -1 and is passed to the
		/// job unchanged.
		/// </summary>
		private void ResetMinMaxValues()
		{
			bool menuAvailable = configurableDevice.DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice;
			menuAvailable |= configurableDevice.DeviceKind == DeviceKindEnum.UnknownHpgConfigurableDevice;
			if (menuAvailable)
			{
				int menuIndex = -1;
				if (device != null && device.HpgManager != null)
				{
					menuIndex = device.HpgManager.GetMenuEntryId("Rs.HL");
				}
				TextSelectionItemClass selItem = new TextSelectionItemClass();
				selItem.Index = 1;
				TransmitHpgMenuDataJobClass job = new TransmitHpgMenuDataJobClass(device, menuIndex, selItem);
				ResultClass result = job.Execute();
				if (!result)
				{
					result = new ResultClass(Texts.MinMaxResetError + Texts.ErrorMessageCausesConnected, result.ErrorMessage);
					StandardWindows.ShowResultMessage(result);
				}
				else
				{
					StandardWindows.ShowMessage(MessageIconEnum.Information, Texts.MfNote, Texts.MinMaxResetted, MessageButtonsEnum.Ok);
				}
			}
		}

		/// <summary>
		/// Follows the ResetMinMaxValues pattern, using the "rES" entry and the restore-specific
		/// messages.
		/// </summary>
		private void RestoreFactorySettings()
		{
			bool menuAvailable = configurableDevice.DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice;
			menuAvailable |= configurableDevice.DeviceKind == DeviceKindEnum.UnknownHpgConfigurableDevice;
			if (menuAvailable)
			{
				int menuIndex = -1;
				if (device != null && device.HpgManager != null)
				{
					menuIndex = device.HpgManager.GetMenuEntryId("rES");
				}
				TextSelectionItemClass selItem = new TextSelectionItemClass();
				selItem.Index = 1;
				TransmitHpgMenuDataJobClass job = new TransmitHpgMenuDataJobClass(device, menuIndex, selItem);
				ResultClass result = job.Execute();
				if (!result)
				{
					result = new ResultClass(Texts.RestoreFactorySettingsError + Texts.ErrorMessageCausesConnected, result.ErrorMessage);
					StandardWindows.ShowResultMessage(result);
				}
				else
				{
					StandardWindows.ShowMessage(MessageIconEnum.Information, Texts.MfNote, Texts.FactorySettingsRestored, MessageButtonsEnum.Ok);
				}
			}
		}

		/// <summary>
		/// Follows the same pattern with the "CALi" entry, but on success it also checks the
		/// device's reply text.
		/// </summary>
		private void ZeroAdjust()
		{
			bool menuAvailable = configurableDevice.DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice;
			menuAvailable |= configurableDevice.DeviceKind == DeviceKindEnum.UnknownHpgConfigurableDevice;
			if (menuAvailable)
			{
				int menuIndex = -1;
				if (device != null && device.HpgManager != null)
				{
					menuIndex = device.HpgManager.GetMenuEntryId("CALi");
				}
				TextSelectionItemClass selItem = new TextSelectionItemClass();
				selItem.Index = 1;
				TransmitHpgMenuDataJobClass job = new TransmitHpgMenuDataJobClass(device, menuIndex, selItem);
				ResultClass result = job.Execute();
				if (!result)
				{
					result = new ResultClass(Texts.ZeroAdjustError + Texts.ErrorMessageCausesConnected, result.ErrorMessage);
					StandardWindows.ShowResultMessage(result);
				}
				else
				{
					// A negative ResponseTextId means there is no reply text and counts as
					// success. Otherwise the reply text is compared. "Err" is reported as an error
					// by setting the message on the returned result, and "nEw" is reported as
					// success. Any other reply goes through
					// SevenSegmentTextConverterClass.ConvertText and is shown.
					if (job.ResponseTextId >= 0)
					{
						string msg = device.HpgManager.Texts.GetText(job.ResponseTextId);
						if (msg == "Err")
						{
							result.ErrorMessage = Texts.ErrorZeroAdjust;
							StandardWindows.ShowResultMessage(result);
						}
						else if (msg == "nEw")
						{
							StandardWindows.ShowMessage(MessageIconEnum.Information, Texts.MfNote, Texts.ZeroAdjustSuccesful, MessageButtonsEnum.Ok);
						}
						else
						{
							StandardWindows.ShowMessage(Texts.HpgMsgResponse + SevenSegmentTextConverterClass.ConvertText(device.HpgManager.Texts.GetEncodedText(job.ResponseTextId)));
						}
					}
					else
					{
						StandardWindows.ShowMessage(MessageIconEnum.Information, Texts.MfNote, Texts.ZeroAdjustSuccesful, MessageButtonsEnum.Ok);
					}
				}
			}
		}

		/// <summary>
		/// Points an open trace window at the current device; nothing happens when no trace window
		/// is open.
		/// </summary>
		private void UpdateTraceDialog()
		{
			Dranerel.Forms.TraceDialogClass dialog = DialogManager.Get(this.Name + ".Trace") as Dranerel.Forms.TraceDialogClass;
			if (dialog != null)
			{
				dialog.Device = connectionHandler.Device;
			}
		}

		/// <summary>
		/// Locks the menu and prepares direct configuration in the background; the dialog opens
		/// when the job completes.
		/// </summary>
		private void directConfigModeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			menuStrip1.Enabled = false;
			InitBackgroundWorker(new DoWorkEventHandler(this.DoWork_initHpgDialog), new RunWorkerCompletedEventHandler(this.RunWorkerCompleted_initHpgDialog), null);
			bgWorker.RunWorkerAsync();
		}

		private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			CheckForUpdatesDialogClass updateForm = new CheckForUpdatesDialogClass("CheckForUpdatesDialog", softwareUpdateManager);
			updateForm.ShowModal();
		}

		#endregion
		
		#region "Events"

		/// <summary>
		/// Closes the port and stops its Launcher while the form still exists, before FormClosed
		/// saves the settings.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			port.Close();
			port.Launcher.Stop();
		}

        /// <summary>
        /// Applies a language; a null value keeps the thread's current UI culture but still
        /// relabels. All texts are reset in the new culture. The connect items receive the Connect
        /// text here, and UpdateControls at the end changes them to Disconnect when the port is
        /// open.
        /// </summary>
        private void ReinitLanguage(LanguageClass newUiLanguage)
		{
			CurrentUiLanguage = newUiLanguage;

			if (this.CurrentUiLanguage != null)
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(this.CurrentUiLanguage.GetUiLanguageCode());
			}

			connectionToolStripMenuItem.Text = Texts.Connection;
			portSettingsToolStripMenuItem.Text = Texts.ConnectionSettings;
			connectToolStripMenuItem.Text = Texts.Connect;
            connectToolStripButton.Text = Texts.Connect;
			configurationToolStripMenuItem.Text = Texts.Configuration;
			newConfigurationToolStripMenuItem.Text = Texts.NewConfiguration;
            newConfigurationToolStripButton.Text = Texts.NewConfiguration;
            loadConfigurationToolStripMenuItem.Text = Texts.LoadConfiguration;
            loadConfigurationToolStripButton.Text = Texts.LoadConfiguration;
			receiveConfigurationToolStripMenuItem.Text = Texts.ReceiveConfiguration;
			directConfigModeToolStripMenuItem.Text = Texts.DirectConfiguration;
			measurementValuesToolStripMenuItem.Text = Texts.MeasurementValues;
            measurementValuesToolStripButton.Text = Texts.MeasurementValues;
			extrasToolStripMenuItem.Text = Texts.Extras;
			zeroAdjustToolStripMenuItem.Text = Texts.ZeroAdjust;
            zeroAdjustToolStripButton.Text = Texts.ZeroAdjust;
			resetMinMaxToolStripMenuItem.Text = Texts.ResetMinMax;
            resetMinMaxToolStripButton.Text = Texts.ResetMinMax;
            restoreFactorySettingsToolStripMenuItem.Text = Texts.RestoreFactorySettings;
            restoreFactorySettingsToolStripButton.Text = Texts.RestoreFactorySettings;
			settingsToolStripMenuItem.Text = Texts.Settings;
			selectLanguageToolStripMenuItem.Text = Texts.SelectLanguage;
			helpToolStripMenuItem.Text = Texts.Help;
			Assembly assembly = Assembly.GetExecutingAssembly();
			FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
			// The About item includes the product name read from the file version info.
			infoToolStripMenuItem.Text = string.Format(Texts.InfoAbout, fileVersionInfo.ProductName);
			checkForUpdatesToolStripMenuItem.Text = Texts.CheckForUpdates;
            checkForUpdatesToolStripButton.Text = Texts.CheckForUpdates;

            UpdateControls();
		}

		/// <summary>
		/// The language is stored in the settings before SaveToFile writes them, so the two calls
		/// must stay in this order.
		/// </summary>
		private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			WriteToApplicationSettings();
			FormsApplicationSettings.SaveToFile();
		}

		/// <summary>
		/// Selects the Language section before the language object writes itself; the write is
		/// skipped when no language is set.
		/// </summary>
		private void WriteToApplicationSettings()
		{
			ApplicationSettings.Ini.SelectSection("Language");
			if (CurrentUiLanguage != null)
			{
				CurrentUiLanguage.WriteToApplicationSettings();
			}
		}

		/// <summary>
		/// Reads port settings from the UsedPorts/P01 entry. A null stored language leaves the
		/// language derived from the thread culture in the constructor.
		/// </summary>
		private void ReadFromApplicationSettings()
		{
			portSettings.ReadFromApplicationSettings("UsedPorts", "P01");

			LanguageClass lang = LanguageClass.CreateFromApplicationSettings();
			if (lang != null)
			{
				CurrentUiLanguage = lang;
			}
		}

		#endregion

		private void newConfigToolStripMenuItem_Click(object sender, EventArgs e)
		{
			HpgDeviceConfigDialogClass newdialog = new HpgDeviceConfigDialogClass(device, configurableDevice);

			newdialog.ShowModal();
		}
		#endregion

		#region Designer

		/// <summary>
		/// Container for designer components; Dispose releases it when it is present.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem configurationToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem newConfigurationToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem loadConfigurationToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem receiveConfigurationToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem connectionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem portSettingsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem extrasToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem zeroAdjustToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem restoreFactorySettingsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem resetMinMaxToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem measurementValuesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem logfensterToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem directConfigModeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem infoToolStripMenuItem;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.ToolStripMenuItem specialConnectToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selectLanguageToolStripMenuItem;
		private System.Windows.Forms.Panel ledPanel;
		private System.Windows.Forms.Label stateLabel2;
		private System.Windows.Forms.Label extStateLabel;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton connectToolStripButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton newConfigurationToolStripButton;
		private System.Windows.Forms.ToolStripButton loadConfigurationToolStripButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton measurementValuesToolStripButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripButton zeroAdjustToolStripButton;
		private System.Windows.Forms.ToolStripButton resetMinMaxToolStripButton;
		private System.Windows.Forms.ToolStripButton restoreFactorySettingsToolStripButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton checkForUpdatesToolStripButton;

		/// <summary>
		/// Disposes the designer components only when disposing is true, meaning an explicit
		/// Dispose call rather than finalization, and then lets the base form release its own
		/// resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout: menus, a toolbar whose buttons reuse the menu items' click handlers,
		/// a progress panel hidden until a connect starts, an LED panel and two status labels. The
		/// log-window and special-connect items are invisible and carry Ctrl+Alt shortcuts. The
		/// German texts set here are replaced by ReinitLanguage during Load.
		/// </summary>
		private void InitializeComponent()
		{
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.connectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.portSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.logfensterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.specialConnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.loadConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.receiveConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.directConfigModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.measurementValuesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.extrasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.zeroAdjustToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.resetMinMaxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.restoreFactorySettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.infoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectLanguageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.cancelButton = new System.Windows.Forms.Button();
			this.ledPanel = new System.Windows.Forms.Panel();
			this.stateLabel2 = new System.Windows.Forms.Label();
			this.extStateLabel = new System.Windows.Forms.Label();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.connectToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.newConfigurationToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.loadConfigurationToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.measurementValuesToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.zeroAdjustToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.resetMinMaxToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.restoreFactorySettingsToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.checkForUpdatesToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.menuStrip1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();

			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.connectionToolStripMenuItem,
				this.configurationToolStripMenuItem,
				this.measurementValuesToolStripMenuItem,
				this.extrasToolStripMenuItem,
				this.helpToolStripMenuItem,
				this.settingsToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(456, 24);
			this.menuStrip1.TabIndex = 1;
			this.menuStrip1.Text = "menuStrip1";

			this.connectionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.portSettingsToolStripMenuItem,
				this.connectToolStripMenuItem,
				this.logfensterToolStripMenuItem,
				this.specialConnectToolStripMenuItem});
			this.connectionToolStripMenuItem.Name = "connectionToolStripMenuItem";
			this.connectionToolStripMenuItem.Size = new System.Drawing.Size(81, 20);
			this.connectionToolStripMenuItem.Text = "Verbindung";

			this.portSettingsToolStripMenuItem.Name = "portSettingsToolStripMenuItem";
			this.portSettingsToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
			this.portSettingsToolStripMenuItem.Text = "Einstellungen";
			this.portSettingsToolStripMenuItem.Click += new System.EventHandler(this.portSettingsToolStripMenuItem_Click);

			this.connectToolStripMenuItem.Image = Resources.Connect4_16;
			this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
			this.connectToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
			this.connectToolStripMenuItem.Text = "Verbindung herstellen";
			this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);

			this.logfensterToolStripMenuItem.Name = "logfensterToolStripMenuItem";
			this.logfensterToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.L;
			this.logfensterToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
			this.logfensterToolStripMenuItem.Text = "Logfenster";
			this.logfensterToolStripMenuItem.Visible = false;
			this.logfensterToolStripMenuItem.Click += new System.EventHandler(this.logfensterToolStripMenuItem_Click);

			this.specialConnectToolStripMenuItem.Name = "specialConnectToolStripMenuItem";
			this.specialConnectToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.C;
			this.specialConnectToolStripMenuItem.Size = new System.Drawing.Size(223, 22);
			this.specialConnectToolStripMenuItem.Text = "SpecialConnect";
			this.specialConnectToolStripMenuItem.Visible = false;
			this.specialConnectToolStripMenuItem.Click += new System.EventHandler(this.specialConnectToolStripMenuItem_Click);

			this.configurationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.newConfigurationToolStripMenuItem,
				this.loadConfigurationToolStripMenuItem,
				this.receiveConfigurationToolStripMenuItem,
				this.directConfigModeToolStripMenuItem});
			this.configurationToolStripMenuItem.Name = "configurationToolStripMenuItem";
			this.configurationToolStripMenuItem.Size = new System.Drawing.Size(105, 20);
			this.configurationToolStripMenuItem.Text = "Konfigurationen";

			this.newConfigurationToolStripMenuItem.Image = Resources.DocumentNew_16;
			this.newConfigurationToolStripMenuItem.Name = "newConfigurationToolStripMenuItem";
			this.newConfigurationToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
			this.newConfigurationToolStripMenuItem.Text = "Neu";
			this.newConfigurationToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);

			this.loadConfigurationToolStripMenuItem.Image = Resources.Open_16;
			this.loadConfigurationToolStripMenuItem.Name = "loadConfigurationToolStripMenuItem";
			this.loadConfigurationToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
			this.loadConfigurationToolStripMenuItem.Text = "Öffnen";
			this.loadConfigurationToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);

			this.receiveConfigurationToolStripMenuItem.Name = "receiveConfigurationToolStripMenuItem";
			this.receiveConfigurationToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
			this.receiveConfigurationToolStripMenuItem.Text = "Empfangen";
			this.receiveConfigurationToolStripMenuItem.Click += new System.EventHandler(this.receiveToolStripMenuItem_Click);

			this.directConfigModeToolStripMenuItem.Name = "directConfigModeToolStripMenuItem";
			this.directConfigModeToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
			this.directConfigModeToolStripMenuItem.Text = "Direktkonfiguration";
			this.directConfigModeToolStripMenuItem.Click += new System.EventHandler(this.directConfigModeToolStripMenuItem_Click);

			this.measurementValuesToolStripMenuItem.Image = Resources.MeasurementValues_16;
			this.measurementValuesToolStripMenuItem.Name = "measurementValuesToolStripMenuItem";
			this.measurementValuesToolStripMenuItem.Size = new System.Drawing.Size(91, 20);
			this.measurementValuesToolStripMenuItem.Text = "Messwerte";
			this.measurementValuesToolStripMenuItem.Click += new System.EventHandler(this.measurementValuesToolStripMenuItem_Click);

			this.extrasToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.zeroAdjustToolStripMenuItem,
				this.resetMinMaxToolStripMenuItem,
				this.restoreFactorySettingsToolStripMenuItem});
			this.extrasToolStripMenuItem.Name = "extrasToolStripMenuItem";
			this.extrasToolStripMenuItem.Size = new System.Drawing.Size(49, 20);
			this.extrasToolStripMenuItem.Text = "Extras";

			this.zeroAdjustToolStripMenuItem.Image = Resources.ZeroPoint2_16;
			this.zeroAdjustToolStripMenuItem.Name = "zeroAdjustToolStripMenuItem";
			this.zeroAdjustToolStripMenuItem.Size = new System.Drawing.Size(266, 22);
			this.zeroAdjustToolStripMenuItem.Text = "Nullpunktabgleich";
			this.zeroAdjustToolStripMenuItem.Click += new System.EventHandler(this.zeroAdjustToolStripMenuItem_Click);

			this.resetMinMaxToolStripMenuItem.Image = Resources.ResetMinMax2_16;
			this.resetMinMaxToolStripMenuItem.Name = "resetMinMaxToolStripMenuItem";
			this.resetMinMaxToolStripMenuItem.Size = new System.Drawing.Size(266, 22);
			this.resetMinMaxToolStripMenuItem.Text = "Min- / Max-Werte zurücksetzen";
			this.resetMinMaxToolStripMenuItem.Click += new System.EventHandler(this.resetMinMaxToolStripMenuItem_Click);

			this.restoreFactorySettingsToolStripMenuItem.Image = Resources.RestoreSettings_16;
			this.restoreFactorySettingsToolStripMenuItem.Name = "restoreFactorySettingsToolStripMenuItem";
			this.restoreFactorySettingsToolStripMenuItem.Size = new System.Drawing.Size(266, 22);
			this.restoreFactorySettingsToolStripMenuItem.Text = "Werkseinstellungen wiederherstellen";
			this.restoreFactorySettingsToolStripMenuItem.Click += new System.EventHandler(this.restoreFactorySettingsToolStripMenuItem_Click);

			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.checkForUpdatesToolStripMenuItem,
				this.toolStripMenuItem2,
				this.infoToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.helpToolStripMenuItem.Text = "Hilfe";

			this.checkForUpdatesToolStripMenuItem.Image = Resources.Update_16;
			this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
			this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
			this.checkForUpdatesToolStripMenuItem.Text = "Nach Updates suchen";
			this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);

			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(186, 6);

			this.infoToolStripMenuItem.Name = "infoToolStripMenuItem";
			this.infoToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
			this.infoToolStripMenuItem.Text = "Info über ZbeP1Win";
			this.infoToolStripMenuItem.Click += new System.EventHandler(this.infoToolStripMenuItem_Click);

			this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.selectLanguageToolStripMenuItem});
			this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
			this.settingsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
			this.settingsToolStripMenuItem.Text = "Settings";

			this.selectLanguageToolStripMenuItem.Name = "selectLanguageToolStripMenuItem";
			this.selectLanguageToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
			this.selectLanguageToolStripMenuItem.Text = "SelectLanguage";
			this.selectLanguageToolStripMenuItem.Click += new System.EventHandler(this.selectLanguageToolStripMenuItem_Click);

			this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panel1.Controls.Add(this.progressBar1);
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.panel1.Location = new System.Drawing.Point(7, 85);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(437, 26);
			this.panel1.TabIndex = 4;
			this.panel1.Visible = false;

			this.progressBar1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.progressBar1.Location = new System.Drawing.Point(3, 3);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(351, 20);
			this.progressBar1.TabIndex = 0;

			this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.cancelButton.Location = new System.Drawing.Point(360, 2);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 22);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Abbrechen";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);

			this.ledPanel.BackColor = System.Drawing.SystemColors.ControlDark;
			this.ledPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ledPanel.Location = new System.Drawing.Point(10, 61);
			this.ledPanel.Name = "ledPanel";
			this.ledPanel.Size = new System.Drawing.Size(17, 18);
			this.ledPanel.TabIndex = 5;

			this.stateLabel2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.stateLabel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.stateLabel2.Location = new System.Drawing.Point(37, 61);
			this.stateLabel2.Name = "stateLabel2";
			this.stateLabel2.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
			this.stateLabel2.Size = new System.Drawing.Size(405, 19);
			this.stateLabel2.TabIndex = 6;
			this.stateLabel2.Text = "label1";

			this.extStateLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.extStateLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.extStateLabel.Location = new System.Drawing.Point(37, 89);
			this.extStateLabel.Name = "extStateLabel";
			this.extStateLabel.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
			this.extStateLabel.Size = new System.Drawing.Size(405, 19);
			this.extStateLabel.TabIndex = 7;

			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.connectToolStripButton,
				this.toolStripSeparator1,
				this.newConfigurationToolStripButton,
				this.loadConfigurationToolStripButton,
				this.toolStripSeparator2,
				this.measurementValuesToolStripButton,
				this.toolStripSeparator3,
				this.zeroAdjustToolStripButton,
				this.resetMinMaxToolStripButton,
				this.restoreFactorySettingsToolStripButton,
				this.toolStripSeparator4,
				this.checkForUpdatesToolStripButton});
			this.toolStrip1.Location = new System.Drawing.Point(0, 24);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(456, 25);
			this.toolStrip1.TabIndex = 8;
			this.toolStrip1.Text = "toolStrip1";

			this.connectToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.connectToolStripButton.Image = Resources.Connect4_16;
			this.connectToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.connectToolStripButton.Name = "connectToolStripButton";
			this.connectToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.connectToolStripButton.Text = "connectToolStripButton";
			this.connectToolStripButton.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);

			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);

			this.newConfigurationToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.newConfigurationToolStripButton.Image = Resources.DocumentNew_16;
			this.newConfigurationToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.newConfigurationToolStripButton.Name = "newConfigurationToolStripButton";
			this.newConfigurationToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.newConfigurationToolStripButton.Text = "toolStripButton1";
			this.newConfigurationToolStripButton.Click += new System.EventHandler(this.newToolStripMenuItem_Click);

			this.loadConfigurationToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.loadConfigurationToolStripButton.Image = Resources.Open_16;
			this.loadConfigurationToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.loadConfigurationToolStripButton.Name = "loadConfigurationToolStripButton";
			this.loadConfigurationToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.loadConfigurationToolStripButton.Text = "toolStripButton1";
			this.loadConfigurationToolStripButton.Click += new System.EventHandler(this.openToolStripMenuItem_Click);

			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);

			this.measurementValuesToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.measurementValuesToolStripButton.Image = Resources.MeasurementValues_16;
			this.measurementValuesToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.measurementValuesToolStripButton.Name = "measurementValuesToolStripButton";
			this.measurementValuesToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.measurementValuesToolStripButton.Text = "toolStripButton2";
			this.measurementValuesToolStripButton.Click += new System.EventHandler(this.measurementValuesToolStripMenuItem_Click);

			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);

			this.zeroAdjustToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.zeroAdjustToolStripButton.Image = Resources.ZeroPoint2_16;
			this.zeroAdjustToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.zeroAdjustToolStripButton.Name = "zeroAdjustToolStripButton";
			this.zeroAdjustToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.zeroAdjustToolStripButton.Text = "toolStripButton3";
			this.zeroAdjustToolStripButton.Click += new System.EventHandler(this.zeroAdjustToolStripMenuItem_Click);

			this.resetMinMaxToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.resetMinMaxToolStripButton.Image = Resources.ResetMinMax2_16;
			this.resetMinMaxToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.resetMinMaxToolStripButton.Name = "resetMinMaxToolStripButton";
			this.resetMinMaxToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.resetMinMaxToolStripButton.Text = "toolStripButton4";
			this.resetMinMaxToolStripButton.Click += new System.EventHandler(this.resetMinMaxToolStripMenuItem_Click);

			this.restoreFactorySettingsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.restoreFactorySettingsToolStripButton.Image = Resources.RestoreSettings_16;
			this.restoreFactorySettingsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.restoreFactorySettingsToolStripButton.Name = "restoreFactorySettingsToolStripButton";
			this.restoreFactorySettingsToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.restoreFactorySettingsToolStripButton.Text = "toolStripButton5";
			this.restoreFactorySettingsToolStripButton.Click += new System.EventHandler(this.restoreFactorySettingsToolStripMenuItem_Click);

			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);

			this.checkForUpdatesToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.checkForUpdatesToolStripButton.Image = Resources.Update_16;
			this.checkForUpdatesToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.checkForUpdatesToolStripButton.Name = "checkForUpdatesToolStripButton";
			this.checkForUpdatesToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.checkForUpdatesToolStripButton.Text = "toolStripButton3";
			this.checkForUpdatesToolStripButton.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(456, 120);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.extStateLabel);
			this.Controls.Add(this.stateLabel2);
			this.Controls.Add(this.ledPanel);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainForm";
			this.Text = "ZbeP1Win";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

	}
}
