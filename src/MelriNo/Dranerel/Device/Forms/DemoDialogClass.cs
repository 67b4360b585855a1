/*
 * A device demo dialog that opens a serial connection, runs an initialize job and then offers a
 * service page of device tools. Most service buttons schedule a job through Schedule, and
 * OnTransmissionSuccess checks the type of CurrentJob to open the matching child dialog once the
 * device has answered. Child dialogs are named with this dialog's Name followed by ".Device.", the
 * prefix Disconnect passes to DialogManager.CloseByNamePath to close them before the port is
 * released. An Application.Idle handler re-evaluates button states on every idle pass. Port
 * settings are read from application settings on Load, and the settings file is saved on Closed.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using MelriNo;
using MelriNo.Io;
using MelriNo.Ports;
using MelriNo.Document;
using MelriNo.Document.Forms;
using MelriNo.Forms;
using MelriNo.Recording;
using MelriNo.Io.Forms;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Connection.Forms;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Device.Sections;
using MelriNo.Dranerel.Device.Sections.Forms;
using MelriNo.Dranerel.Device.Firmware;
using MelriNo.Dranerel.Device.Firmware.Forms;
using MelriNo.Dranerel.Device.Service;
using MelriNo.Dranerel.Device.Service.Forms;
using MelriNo.Dranerel.Device.TestBench;
using MelriNo.Dranerel.Device.TestBench.Forms;
using MelriNo.Dranerel.Forms;

namespace MelriNo.Dranerel.Device.Forms
{
	//
	// Class : DemoDialogClass
	//

	public class DemoDialogClass : DeviceDialogClass
	{
		private FormsDocumentManagerClass documentManager;
		private PortSettingsClass portSettings;
		private SerialPortClass port;

		/// <summary>
		/// Shared by all instances; the constructor formats its current value into the dialog name
		/// and then increments it, so each dialog created in the process gets its own name.
		/// </summary>
		private static int DialogCounter;

		/// <summary>
		/// Created fresh in InternalValuesButtonClick and handed to the job, then passed to
		/// InternalValuesDialogClass in OnTransmissionSuccess once that job succeeds, so it carries
		/// the data from the click to the success callback.
		/// </summary>
		private InternalValuesClass internalValueData;
		/// <summary>
		/// The connection page is always in the page box; the service page is added only after
		/// InitializeJobClass succeeds and is removed again by Disconnect, though OnIdle updates
		/// both.
		/// </summary>
		private PageClass connectionPage;
		private PageClass servicePage;

		#region construction/destruction

		/// <summary>
		/// The base call reads DialogCounter before the increment below, so the name uses the
		/// pre-increment value.
		/// </summary>
		public DemoDialogClass() :
			base("Device" + FormatExtensions.Format(DialogCounter, 2), new DeviceClass(), true)
		{
			DialogCounter++;

			SetRefreshInterval(100);

			portSettings = new PortSettingsClass();
			// One port object per dialog, kept for its whole life; each Connect wraps this same
			// port in a new BpConnectionClass.
			port = PortManager.CreatePort<ComPortClass>();

			//
			// Basisdialog
			//

			BaseDialog.Header.Caption = Texts.DemoDialogCaption;

			BaseDialog.PageBox.ListVisibility = PageBoxClass.ListVisibilityEnum.Always;

			// Both pages are built now but only the connection page is added; the service page
			// waits for a successful initialize.
			connectionPage = CreateConnectionPage();
			servicePage = CreateServicePage();

			BaseDialog.PageBox.Add(connectionPage);

			// CreateRecording serves as the document factory, so every recording it creates has
			// the damaged-import prompt attached.
			documentManager = new FormsDocumentManagerClass(CreateRecording, false);

			documentManager.DefaultExtension = Texts.DemoDialogDefaultExtension;
			documentManager.LoadFileFilter = Texts.DemoDialogFilter;

			// Application.Idle is a static event, so this subscription keeps the dialog referenced
			// until DialogClosed removes it.
			BaseDialog.Load += DialogLoad;
			BaseDialog.Closing += DialogClosing;
			BaseDialog.StartSize = new Size(800, 400);

			BaseDialog.Closed += DialogClosed;
			System.Windows.Forms.Application.Idle += OnIdle;
		}

		// Connectionページの作成
		private PageClass CreateConnectionPage()
		{
			// Controls are looked up later by these string keys (SetText, SetEnabled), so renaming
			// one here breaks those lookups.
			PageClass page = new PageClass("Connection", Texts.DemoDialogConnection,
										PageSizeEnum.Width4);

			page.InsertHeadLabel("", Texts.DemoDialogConnection);
			page.Stretch();

			page.InsertCaptionLabel("", Texts.DemoDialogSettings);
			// Shows the settings at build time; OnIdle rewrites this text on every idle pass so
			// edits from the settings dialog appear.
			page.InsertReadOnlyTextBox("ConnectionSettingsText", portSettings.ToString(), 80);
			page.Stretch();

			page.InsertCaptionLabel("", Texts.DemoDailogConnectedWtih);
			page.InsertReadOnlyTextBox("ConnectedDeviceText", "", 20);
			page.Stretch();

			page.InsertCaptionLabel("", Texts.DemoDialogState);
			page.InsertReadOnlyTextBox("State", "", 20);
			page.Stretch();

			// The four connection buttons share the width group "button"; their enabled state is
			// driven by OnIdle.
			page.InsertButton("ConnectButton", Texts.DemoDialogConnect);
			page.SetWidthGroup("button");
			page.AddClickEvent(ConnectButtonClick);

			page.InsertButton("DisconnectButton", Texts.DemoDialogDisconnect);
			page.SetWidthGroup("button");
			page.AddClickEvent(DisconnectButtonClick);

			page.InsertButton("SettingsButton", Texts.DemoDialogSettings);
			page.SetWidthGroup("button");
			page.AddClickEvent(ConnectionSettingsButtonClick);

			page.InsertButton("TraceButton", Texts.DemoDialogTrace);
			page.SetWidthGroup("button");
			page.AddClickEvent(TraceButtonClick);

			return page;
		}

		private PageClass CreateServicePage()
		{
			// The keys "SectionDialogButton" and "CommandButton" are also used by OnIdle to enable
			// them by device feature.
			PageClass page = new PageClass("Service", Texts.DemoDialogService, PageSizeEnum.Width2);

			page.InsertHeadLabel("", Texts.DemoDialogServiceFuncions);
			page.Stretch();

			page.InsertButton("FirmwareUpdateButton", Texts.DemoDialogFirmwareupdate);
			page.AddClickEvent(FirmwareUpdateButtonClick);
			page.SetWidthGroup("ButtonWidthGroup");

			page.InsertButton("SectionDialogButton", Texts.DeviceDialogCapiton);
			page.SetWidthGroup("ButtonWidthGroup");
			page.AddClickEvent(SectionDialogClick);

			page.InsertButton("SectionManagerDialogButton", Texts.DemoDialogGroupDialog);
			page.SetWidthGroup("ButtonWidthGroup");
			page.AddClickEvent(SectionManagerDialogButtonClick);

			page.InsertButton("DeviceConfigurationButton", Texts.DemoDialogDeviceConfig);
			// The device configuration button is sized with Fit rather than joined to
			// "ButtonWidthGroup".
			page.Fit();
			page.AddClickEvent(DeviceConfigurationButtonClick);

			page.InsertButton("TestBenchDialogButton", Texts.TestBenchDialog);
			page.SetWidthGroup("ButtonWidthGroup");
			page.AddClickEvent(TestBenchDialogClick);

			page.InsertButton("TextDumpButton", Texts.DemoDialogShowTestDump);
			page.SetWidthGroup("ButtonWidthGroup");
			page.AddClickEvent(TextDumpClick);

			page.InsertButton("MeasuredValuesButton", Texts.DemoDialogShowMeasuredValues);
			page.SetWidthGroup("ButtonWidthGroup");
			page.AddClickEvent(MeasuredValuesClick);

			page.InsertButton("SensorInformationButton", Texts.DemoDialogShowSensorInformation);
			page.SetWidthGroup("ButtonWidthGroup");
			page.AddClickEvent(SensorInformationButtonClick);

			page.InsertButton("IneternalValuesButton", Texts.DemoDialogInternalValues);
			page.SetWidthGroup("ButtonWidthGroup");
			page.AddClickEvent(InternalValuesButtonClick);

			page.InsertButton("CommandButton", Texts.DemoDialogDranerelCommand);
			page.SetWidthGroup("ButtonWidthGroup");
			page.AddClickEvent(CommandButtonClick);

			page.InsertButton("PasswordHandlingButton", Texts.DemoDialogPassowordHandling);
			page.SetWidthGroup("ButtonWidthGroup");
			page.AddClickEvent(PasswordHandlingButtonClick);

			page.InsertButton("I2CButton", Texts.DemoDialogI2cTunnel);
			page.SetWidthGroup("ButtonWidthGroup");
			page.AddClickEvent(I2CButtonClick);

			page.InsertButton("DranerelTableButton", Texts.DemoDialogReadSendTable);
			page.AddClickEvent(DranerelTableButtonClick);
			page.SetWidthGroup("ButtonWidthGroup");

			page.InsertButton("PassThroughModeButton", Texts.DemoDialogPassThroughMode);
			page.AddClickEvent(PassThroughModeButtonClick);
			page.SetWidthGroup("ButtonWidthGroup");

			page.InsertButton("Crc16Button", Texts.DemoDialogReadCrc16);
			page.AddClickEvent(Crc16ButtonClick);
			page.SetWidthGroup("ButtonWidthGroup");

			return page;
		}

		/// <summary>
		/// Counterpart of DialogLoad: stops the idle updates and saves the settings that DialogLoad
		/// loaded.
		/// </summary>
		private void DialogClosed(DialogClass sender, System.EventArgs e)
		{
			System.Windows.Forms.Application.Idle -= OnIdle;
			FormsApplicationSettings.SaveToFile();
		}

		private void DialogLoad(DialogClass sender, System.EventArgs e)
		{
			FormsApplicationSettings.LoadFromFile();
			// The keys "UsedPorts" and "P01" must match those used by
			// ConnectionSettingsButtonClick when writing the settings back.
			portSettings.ReadFromApplicationSettings("UsedPorts", "P01");
		}

		/// <summary>
		/// Disconnects first, then asks every dialog named under Name + "." (device dialogs and the
		/// trace dialog) to close; if any refuses, closing is cancelled, with the device already
		/// disconnected.
		/// </summary>
		private void DialogClosing(DialogClass sender, DialogCancelEventArgs e)
		{
			if (Device.Connection != null)
			{
				Disconnect();
			}

			if (!DialogManager.CloseByNamePath(Name + "."))
			{
				e.Cancel = true;
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// Runs on every idle pass of the message loop and recomputes button states from the live
		/// connection rather than from stored flags.
		/// </summary>
		private void OnIdle(object sender, System.EventArgs e)
		{
			connectionPage.SetText("ConnectionSettingsText", portSettings.ToString());

			bool connected = Device.Connection != null;
			if (connected)
			{
				// Connect assigns Connection before opening the port, so a non-null Connection
				// alone does not mean connected; the port must also be open.
				connected = Device.Connection.Port.IsOpen;
			}

			connectionPage.SetEnabled("SettingsButton", !connected);
			connectionPage.SetEnabled("ConnectButton", !connected);
			connectionPage.SetEnabled("DisconnectButton", connected);

			// Section and command buttons follow the device's reported features only while
			// connected; otherwise they are always disabled.
			if (connected)
			{
				servicePage.SetEnabled("SectionDialogButton", device.HasFeatures(FeaturesEnum.SectionForms));
				servicePage.SetEnabled("CommandButton", device.HasFeatures(FeaturesEnum.Command));
			}
			else
			{
				servicePage.SetEnabled("SectionDialogButton", false);
				servicePage.SetEnabled("CommandButton", false);
			}
		}

		/// <summary>
		/// Asks the user whether to go on with a damaged imported recording; true is returned to
		/// the recording only on Yes.
		/// </summary>
		private bool OnImportedRecordingDamaged(object sender, string errorMessage)
		{
			MessageResultEnum result = StandardWindows.ShowMemoMessage(
										MessageIconEnum.Question,
										Texts.DemoDialogRecodingError, errorMessage,
										MessageButtonsEnum.YesNo);

			return result == MessageResultEnum.Yes;
		}

		/// <summary>
		/// Factory for the document manager; mode is not used, and every call gives a new
		/// RecordingClass bound to filePath.
		/// </summary>
		private IDocument CreateRecording(PathClass filePath, CreateDocumentModeEnum mode)
		{
			RecordingClass recording = new RecordingClass();
			recording.ImportedRecordingDamaged += OnImportedRecordingDamaged;

			recording.FilePath = filePath;

			return recording;
		}

		#endregion

		#region events by transmission

		/// <summary>
		/// Each scheduled job finishes here; the branch is chosen by CurrentJob's type. Where
		/// DialogManager.Show cannot bring up a dialog of that name, a new one is created and
		/// shown.
		/// </summary>
		protected override void OnTransmissionSuccess()
		{
			// bekomme ich eine Antwort kommt Device Tab zum Besuch mit den Informationstexten
			if (CurrentJob is InitializeJobClass)
			{
				connectionPage.SetText("ConnectedDeviceText",
										device.Id.Value + "    " + device.GetSignature());
				connectionPage.SetText("State", device.State.Format());
				// Only a successful initialize exposes the service page and turns on the timer.
				BaseDialog.PageBox.Add(servicePage);
				BaseDialog.TimerEnabled = true;
			}
			else if (CurrentJob is ReceiveGroupsJobClass)
			{
				if (!DialogManager.Show(Name + ".Device.SectionManager"))
				{
					SectionManagerDialogClass dialog = new SectionManagerDialogClass(
										Name + ".Device.SectionManager", Device, null);
					dialog.Show();
				}
			}
			else if (CurrentJob is PrepareTestBenchDialogJobClass)
			{
				PrepareTestBenchDialogJobClass job = CurrentJob as PrepareTestBenchDialogJobClass;
				// The test bench manager is created on first use and kept on Device, so later runs
				// reuse it and only reload the XML for the job's IoGroupId.
				if (Device.TestBenchManager == null)
					Device.TestBenchManager = new TestBenchManagerClass(Device);

				Device.TestBenchManager.LoadFromXmlFile(job.IoGroupId);
				// dieser name darf sich nicht mit dem Namen des Dialogs ueberschneiden !!!
				if (!DialogManager.Show(Name + ".Device.TestBenchManager"))
				{
					TestBenchDialogClass dialog = new TestBenchDialogClass(
										Name + ".Device.TestBenchManager", Device, true);
					dialog.Show();
				}
			}
			//Hersteller Trace
			else if (CurrentJob is InitializeInternalValuesJobClass)
			{
				if (!DialogManager.Show(Name + ".Device.InternalValuesDialog"))
				{
					InternalValuesDialogClass dialog =
										new InternalValuesDialogClass(Name + ".Device.InternalValuesDialog",
																		Device, internalValueData);
					dialog.Show();
				}
			}
			else if (CurrentJob is TransmitCommandJobClass)
			{
				// Every TransmitCommandJobClass success opens the password dialog;
				// PasswordHandlingButtonClick schedules this job type.
				if (!DialogManager.Show(Name + ".Device.PasswordHandlingDialog"))
				{
					PasswordHandlingDialogClass dialog = new PasswordHandlingDialogClass(
											Name + ".Device.PasswordHandlingDialog",
											device, device.PasswordManager);
					dialog.Show();
				}
			}
			else if (CurrentJob is InitializeTableJobClass)
			{
				if (!DialogManager.Show(Name + ".Device.DranerelTableDialog"))
				{
					DranerelTableDialogClass dialog = new DranerelTableDialogClass(
										Name + ".Device.DranerelTableDialog", Device);
					dialog.Show();
				}
			}
			else if (CurrentJob is ReceivePassThroughModePortCountJobClass)
			{
				if (!DialogManager.Show(Name + ".Device.PassThroughModeDialog"))
				{
					ReceivePassThroughModePortCountJobClass job =
										CurrentJob as ReceivePassThroughModePortCountJobClass;
					PassThroughModeDialogClass dialog = new PassThroughModeDialogClass(
										Name + ".Device.PassThroughModeDialog", Device, job.PortCount);
					// ShowModal blocks here until the pass-through dialog closes, unlike the other
					// child dialogs.
					dialog.ShowModal();
				}
			}
			else if (CurrentJob is ReceiveCrc16JobClass)
			{
				// Shows the received CRC-16 formatted with Format(4, true) after the mask text.
				ReceiveCrc16JobClass job = CurrentJob as ReceiveCrc16JobClass;
					StandardWindows.ShowMessage(MessageIconEnum.Information, "",
						Texts.DemoDialogCrc16Mask + job.Crc16.Format(4, true), MessageButtonsEnum.Ok);
				

			}
			else if (CurrentJob is ReceiveTestBenchGroupIdsJobClass)
			{
				// Only the first group id is used; indexing an empty list throws before any dialog
				// is opened.
				IList<int>  groupIds = (CurrentJob as ReceiveTestBenchGroupIdsJobClass).GetConfigGroupIds();
				// The section manager dialog opens only when reading the XML for that group
				// succeeds.
				if (device.SectionManager.ReadFromXmlFile(groupIds[0]))
                {
					if (!DialogManager.Show(Name + ".Device.SectionManager"))
					{
						SectionManagerDialogClass dialog = new SectionManagerDialogClass(
											Name + ".Device.SectionManager", Device, null);
						dialog.Show();
					}
				}
            }
		}
		
		/// <summary>
		/// A failed initialize tears the connection down; a failure of any other job only stops the
		/// dialog timer.
		/// </summary>
		protected override void OnTransmissionError()
		{
			if (CurrentJob is InitializeJobClass)
			{
				Disconnect();
			}
			else
			{
				BaseDialog.TimerEnabled = false;
			}
		}

		protected override void OnTransmissionCancel()
		{
			InitializeJobClass job = CurrentJob as InitializeJobClass;
		}

		protected override void OnRefresh()
		{

		}

		#endregion

		#region private event handler

		/// <summary>
		/// Sets the connection before opening the port; any exception while opening, starting the
		/// launcher or scheduling is undone by Disconnect and reported to the user.
		/// </summary>
		private void Connect()
		{
			device.Connection = new BpConnectionClass(port);

			try
			{
				port.Open(portSettings);
				port.Launcher.Start();

				// Trace needs device connection
				UpdateTraceDialog();

				// The result arrives later in OnTransmissionSuccess or OnTransmissionError, which
				// add the service page or disconnect.
				Schedule(new InitializeJobClass(Device), ProgressSequenceEnum.Start);
			}
			catch (Exception exception)
			{
				Disconnect();

				StandardWindows.ShowResultMessage(new ResultClass(
							Texts.DemoDialogConnectionError, exception));
			}
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Verwerfen Sie Objekte, bevor Bereich verloren geht")]
		private void Disconnect()
		{
			// All teardown depends on closing the device child dialogs; if one refuses, the port
			// stays open and Connection stays set.
			if (DialogManager.CloseByNamePath(Name + ".Device"))
			{
				connectionPage.SetText("ConnectedDeviceText", "");
				connectionPage.SetText("State", "");

				// The launcher is cleared and stopped before the port is closed.
				port.Launcher.Clear();
				port.Launcher.Stop();
				port.Close();

				Device.Connection = null;
				Device.MeasuredValues = null;
				// FirmwareUpdateButtonClick creates a new manager each time it opens a fresh
				// dialog.
				device.FirmwareUpdateManager = null;

				// Clears the trace dialog's device after Connection has been set to null.
				UpdateTraceDialog();

				// Removes the service page and returns the user to the connection page.
				BaseDialog.PageBox.Remove(servicePage.Name);
				BaseDialog.PageBox.Select("Connection");
			}
		}

		private void SectionDialogClick(PageClass sender, PageEventArgs e)
		{
			// Like most handlers here, this does nothing while BaseDialog.MessageHeader.Active is
			// set; the Crc16, I2C and trace handlers skip this check.
			if (!BaseDialog.MessageHeader.Active)
			{
				if (!DialogManager.Show(Name + ".Device.SectionDialog"))
				{
					SectionDialogClass dialog = 
						new SectionDialogClass(Name + ".Device.SectionDialog", Device);
					dialog.Show();
					// Section 0 is loaded only for a newly created dialog; an existing one is just
					// brought up.
					dialog.LoadSection(0);
				}
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "groups")]
		private void SectionManagerDialogButtonClick(PageClass sender, PageEventArgs e)
		{
			if (BaseDialog.MessageHeader.Active)
			{
				return;
			}

			// Load Groups
			ReceiveGroupsJobClass job = new ReceiveGroupsJobClass(Device);
			// The section manager dialog is opened by the ReceiveGroupsJobClass branch of
			// OnTransmissionSuccess.
			Schedule(job, ProgressSequenceEnum.Start);
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "job")]
		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "progress")]		
		private void DeviceConfigurationButtonClick(PageClass sender, PageEventArgs e)
		{
			if (BaseDialog.MessageHeader.Active)
			{
				return;
			}

			// Load Blocks
			ReceiveTestBenchGroupIdsJobClass job = new ReceiveTestBenchGroupIdsJobClass(Device);
			// The ReceiveTestBenchGroupIdsJobClass success branch reads the first group's XML and
			// opens the section manager.
			Schedule(job, ProgressSequenceEnum.Start);
		}

		private void FirmwareUpdateButtonClick(PageClass sender, PageEventArgs e)
		{
			if (BaseDialog.MessageHeader.Active)
			{
				return;
			}

			if (!DialogManager.Show(Name + ".Device.FirmwareUpdateDialog"))
			{
				// A new manager is assigned only when no firmware dialog of this name could be
				// shown, so an open dialog keeps its manager.
				device.FirmwareUpdateManager = new FirmwareUpdateManagerClass();
				FirmwareUpdateDialogClass dialog = 
					new FirmwareUpdateDialogClass(Name + ".Device.FirmwareUpdateDialog", device);
				dialog.Show();
			}

		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "dialog")]
		private void MeasuredValuesClick(PageClass sender, PageEventArgs e)
		{
			if (BaseDialog.MessageHeader.Active)
			{
				return;
			}

			if (!DialogManager.Show(Name + ".Device.MeasuredValuesDialog"))
			{
				MeasuredValuesDialogClass dialog;

				dialog = new MeasuredValuesDialogClass(Name + ".Device.MeasuredValuesDialog", Device, true);
				dialog.Show();
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "job")]
		private void DranerelTableButtonClick(PageClass sender, PageEventArgs e)
		{
			if (BaseDialog.MessageHeader.Active)
			{
				return;
			}

			// The table job runs only when no table dialog is open; its success opens the dialog.
			if (!DialogManager.Show(Name + ".Device.DranerelTableDialog"))
			{
				InitializeTableJobClass job = new InitializeTableJobClass(Device);
				Schedule(job, ProgressSequenceEnum.All);
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "job")]
		private void PassThroughModeButtonClick(PageClass sender, PageEventArgs e)
		{
			if (BaseDialog.MessageHeader.Active)
			{
				return;
			}

			if (!DialogManager.Show(Name + ".Device.PassThroughModeDialog"))
			{
				// The port count returned by this job is passed to the modal pass-through dialog
				// on success.
				ReceivePassThroughModePortCountJobClass job = new ReceivePassThroughModePortCountJobClass(Device);
				Schedule(job, ProgressSequenceEnum.All);
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "job")]
		private void Crc16ButtonClick(PageClass sender, PageEventArgs e)
		{
			// Scheduled with no MessageHeader check and no open-dialog check; the result appears
			// as a message box.
			ReceiveCrc16JobClass job = new ReceiveCrc16JobClass(Device);
			Schedule(job, ProgressSequenceEnum.All);
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "dialog")]
		private void SensorInformationButtonClick(PageClass sender, PageEventArgs e)
		{
			if (BaseDialog.MessageHeader.Active)
			{
				return;
			}

			if (!DialogManager.Show(Name + ".Device.SensorInformationDialog"))
			{
				SensorInformationDialogClass dialog;

				dialog = new SensorInformationDialogClass(Name + ".Device.SensorInformationDialog", device);
				dialog.Show();
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "job")]
		private void InternalValuesButtonClick(PageClass sender, PageEventArgs e)
		{
			if (BaseDialog.MessageHeader.Active)
			{
				return;
			}

			if (!DialogManager.Show(Name + ".Device.InternalValuesDialog"))
			{
				// A new data object for each run, so a reopened dialog does not get values from an
				// earlier run.
				internalValueData = new InternalValuesClass();
				InitializeInternalValuesJobClass job = 
					new InitializeInternalValuesJobClass(device, internalValueData);
				Schedule(job, ProgressSequenceEnum.All);
			}
		}

		private void CommandButtonClick(PageClass sender, PageEventArgs e)
		{
			if (BaseDialog.MessageHeader.Active)
			{
				return;
			}

			if (!DialogManager.Show(Name + ".Device.CommandDialog"))
			{
				CommandDataClass data = new CommandDataClass();

				CommandDialogClass dialog = 
					new CommandDialogClass(Name + ".Device.CommandDialog", device, data);
				dialog.Show();
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "job")]
		private void PasswordHandlingButtonClick(PageClass sender, PageEventArgs e)
		{
			if (BaseDialog.MessageHeader.Active)
			{
				return;
			}

			// Mode and command data are set on the password manager before the job is built,
			// because the job takes CommandData as it is now.
			device.PasswordManager.Mode = PasswordModeEnum.UserLeftResetRight;
			device.PasswordManager.SetCommand();

			TransmitCommandJobClass job = 
				new TransmitCommandJobClass(device, device.PasswordManager.CommandData);
			Schedule(job, ProgressSequenceEnum.All);
		}

		private void I2CButtonClick(PageClass sender, PageEventArgs e)
		{
			if (!DialogManager.Show(Name + ".Device.I2cDialog"))
			{
				I2CDialogClass dialog = 
					new I2CDialogClass(Name + ".Device.I2cDialog", device);
				dialog.Show();
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "job")]
		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "progress")]
		private void TestBenchDialogClick(PageClass sender, PageEventArgs e)
		{
			if (BaseDialog.MessageHeader.Active)
			{
				return;
			}

			// On success, the PrepareTestBenchDialogJobClass branch loads the test bench XML and
			// opens the dialog.
			if (!DialogManager.Show(Name + ".Device.TestBenchManager"))
			{
				PrepareTestBenchDialogJobClass job = new PrepareTestBenchDialogJobClass(Device);
				Schedule(job, ProgressSequenceEnum.Start);
			}
		}

		private void TextDumpClick(PageClass sender, PageEventArgs e)
		{
			if (BaseDialog.MessageHeader.Active)
			{
				return;
			}

			// Shows the current text cache dump read-only in a memo box.
			string dump = Device.TextManager.CurrentTexts.GetCacheDump();
			StandardWindows.ShowMemoMessage(
					MessageIconEnum.Information, Texts.DemoDialogTexts,
					dump, MessageButtonsEnum.Ok);
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "dialog")]
		private void TraceButtonClick(PageClass sender, PageEventArgs e)
		{
			// The trace dialog is named Name + ".Trace", outside ".Device", so Disconnect leaves
			// it open, while DialogClosing's Name + "." prefix closes it.
			if (!DialogManager.Show(Name + ".Trace"))
			{
				TraceDialogClass dialog = new TraceDialogClass(Name + ".Trace");
				dialog.Show();

				// Gives the new trace dialog the current Device at once instead of waiting for the
				// next connect or disconnect.
				UpdateTraceDialog();
			}
		}

		private void ConnectButtonClick(PageClass sender, PageEventArgs e)
		{
			if (!BaseDialog.MessageHeader.Active)
			{
				Connect();
			}
		}

		private void DisconnectButtonClick(PageClass sender, PageEventArgs e)
		{
			if (!BaseDialog.MessageHeader.Active)
			{
				Disconnect();
			}
		}

		private void ConnectionSettingsButtonClick(PageClass sender, PageEventArgs e)
		{
			if (!BaseDialog.MessageHeader.Active)
			{
				ConnectionSettingsDialog dialog = new ConnectionSettingsDialog(
															SettingsOptionsEnum.Port
															| SettingsOptionsEnum.Baudrate
															| SettingsOptionsEnum.HartModem,
															portSettings);

				// The settings are written to application settings only when the dialog returns
				// Ok; the file itself is saved in DialogClosed.
				if (dialog.ShowModal() == MessageResultEnum.Ok)
				{
					portSettings.WriteToApplicationSettings("UsedPorts", "P01");
				}
			}
		}

		#endregion

		#region private helper

		/// <summary>
		/// Looks up the trace dialog by name and gives it the current Device; it is called after
		/// connect, after disconnect and when the trace dialog opens, so trace follows the current
		/// connection.
		/// </summary>
		private void UpdateTraceDialog()
		{
			TraceDialogClass dialog = DialogManager.Get(Name + ".Trace") as TraceDialogClass;

			if (dialog != null)
			{
				dialog.Device = Device;
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Shows the dialog through the base class and returns the underlying Windows Forms form to
		/// the caller.
		/// </summary>
		public System.Windows.Forms.Form Show()
		{
			base.Show();
			return BaseDialog.Form;
		}

		#endregion
	}
}
