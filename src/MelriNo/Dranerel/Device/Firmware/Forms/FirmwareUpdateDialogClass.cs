/*
 * Shows a single-page firmware update dialog for one device: it loads a firmware update file and
 * then drives the update by scheduling jobs through the DeviceDialogClass base. In standard mode,
 * one button runs the whole update with optional verification. The expert-mode check box swaps in
 * a panel whose buttons schedule each step on its own. The update buttons stay disabled until the
 * loaded file yields a non-empty device id. Jobs that transmit or read firmware data lock the
 * dialog, and the overridden transmission callbacks unlock it and report results according to the
 * type of CurrentJob.
 */
using System.Drawing;

using MelriNo.Forms;
using MelriNo.Dranerel;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Jobs;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Firmware.Forms
{
	public class FirmwareUpdateDialogClass : DeviceDialogClass
	{
		/// <summary>
		/// The dialog's only page; the handlers read its controls through this field rather than
		/// through the sender.
		/// </summary>
		PageClass page;

		public FirmwareUpdateDialogClass(string name, DeviceClass device)
			: base(name, device, true)
		{
			BaseDialog.Form.Text = Texts.FudCaption;
			BaseDialog.Header.Caption = Texts.FudCaption;
			BaseDialog.Header.Icon = Icons.Settings_32;

			page = new PageClass("FirmwareUpdatePage", Texts.FudCaption, 1);

			// This first subpanel holds the mode switch, the load button and the device id of the
			// loaded file. The two subpanels after it are shown alternately by
			// ExpertModeCheckBoxCheckedChanged.
			page.BeginSubpanel("first", 1, 1);

			page.InsertCheckBox("ExpertModeCheckBox", Texts.FudExpertMode, false);
			page.AddCheckedChangedEvent(new PageEventHandler(ExpertModeCheckBoxCheckedChanged));
			page.SetWidthGroup("StdButtons");
			page.Stretch();

			page.InsertButton("LoadFromFileButton", Texts.FudLoad, 50);
			page.AddClickEvent(new PageEventHandler(LoadFromFileButtonClick));
			page.SetWidthGroup("StdButtons");
			page.Stretch();

			page.InsertReadOnlyTextBox("FirmwareUpdateInfoTextBox", "", 50);
			page.Stretch();
			page.SetWidthGroup("StdButtons");

			page.EndSubPanel();

			page.BeginCoveredSubpanel("ExpertModeSubPanel", 1, 2);

			page.InsertButton("IdentifyButton", Texts.FudIdentify, 25);
			page.AddClickEvent(new PageEventHandler(IdentifyButtonClick));

			page.InsertButton("EnableButton", Texts.FudEnable, 24);
			page.AddClickEvent(new PageEventHandler(EnableButtonClick));
			page.Stretch();

			page.NextRow();

			page.InsertButton("0x55SequenceButton", Texts.Fud0x55Sequence, 25);
			page.AddClickEvent(new PageEventHandler(Sequence0x55ButtonClick));

			page.NextRow();

			page.InsertButton("SelectForTransmitButton", Texts.FudSelectForTransmit, 25);
			page.AddClickEvent(new PageEventHandler(SelectForTransmitButtonClick));

			page.InsertButton("TransmitButton", Texts.FudTransmit, 24);
			page.AddClickEvent(new PageEventHandler(TransmitButtonClick));
			page.Stretch();
			page.NextRow();

			page.InsertButton("SelectForVerifyButton", Texts.FudSelectForVerify, 25);
			page.AddClickEvent(new PageEventHandler(SelectForVerifyButtonClick));

			page.InsertButton("VerifyButton", Texts.FudVerify, 24);
			page.AddClickEvent(new PageEventHandler(VerifyButtonClick));
			page.Stretch();
			page.NextRow();

			page.InsertButton("ActivateButton", Texts.FudActivate, 25);
			page.AddClickEvent(new PageEventHandler(ActivateButtonClick));
			page.NextRow();

			page.InsertDivider("", 50);
			page.Stretch();

			page.InsertButton("BootloaderInfosButton", Texts.FudReadBootloaderInformation);
			page.AddClickEvent(new PageEventHandler(BootloaderInfosButtonClick));
			page.Stretch();

			page.EndSubPanel();

			page.BeginSubpanel("StandardModeSubPanel", 1, 1);

			page.InsertButton("CompleteFirmwareUpdateButton", Texts.FudUpdate, 50);
			page.AddClickEvent(new PageEventHandler(CompleteFirmwareUpdateButtonClick));
			page.Stretch();
			page.SetWidthGroup("StdButtons");

			page.InsertCheckBox("VerifyCheckBox", Texts.FudRunVerify, true);
			page.Stretch();
			page.SetWidthGroup("StdButtons");

			page.EndSubPanel();

			BaseDialog.PageBox.Add(page);

			// The file object belongs to the device's update manager, so a file loaded earlier can
			// already enable the buttons when the dialog opens.
			UpdateControls();
		}

		/// <summary>
		/// The verify check box is read when the job is created. The dialog stays locked until one
		/// of the transmission callbacks unlocks it.
		/// </summary>
		void CompleteFirmwareUpdateButtonClick(PageClass sender, PageEventArgs e)
		{
			Schedule(new CompleteFirmwareUpdateJobClass(device, 
				page.GetChecked("VerifyCheckBox")),
				ProgressSequenceEnum.ProgressAndReceipt);
			BaseDialog.Lock();
		}

		/// <summary>
		/// Reads back the currently selected segment. On success, OnTransmissionSuccess runs the
		/// manager's verification and reports its result.
		/// </summary>
		private void VerifyButtonClick(PageClass sender, PageEventArgs e)
		{
			Schedule(new ReceiveFwBinaryDataJobClass(device, device.FirmwareUpdateManager.SelectedSegment),
				ProgressSequenceEnum.ProgressAndReceipt);
			BaseDialog.Lock();
		}

		/// <summary>
		/// With more than one data segment, the user picks one in a dialog working on the same
		/// manager, and cancelling schedules nothing. With one segment, the current SelectedSegment
		/// is used without asking. The dialog is not locked for this job.
		/// </summary>
		void SelectForVerifyButtonClick(PageClass sender, PageEventArgs e)
		{
			if (device.FirmwareUpdateManager.FirmwareUpdateFile.GetBinaryDataCount() > 1)
			{
				SelectSegmentDialogClass selectSegmentDialog = new SelectSegmentDialogClass(
					device.FirmwareUpdateManager);
				if (selectSegmentDialog.ShowModal() == MessageResultEnum.Ok)
				{
					Schedule(new TransmitFwSelectJobClass(device, device.FirmwareUpdateManager.SelectedSegment,
						FirmwareUpdateManagerClass.DirectionEnum.ForVerifying), ProgressSequenceEnum.OnlyProgress);
				}
			}
			else
			{
				Schedule(new TransmitFwSelectJobClass(device, device.FirmwareUpdateManager.SelectedSegment,
					FirmwareUpdateManagerClass.DirectionEnum.ForVerifying), ProgressSequenceEnum.OnlyProgress);
			}
		}

		/// <summary>
		/// Sends whatever segment SelectedSegment holds when clicked, as set through the select
		/// buttons.
		/// </summary>
		private void TransmitButtonClick(PageClass sender, PageEventArgs e)
		{
			Schedule(new TransmitFwBinaryDataJobClass(device, device.FirmwareUpdateManager.SelectedSegment),
				ProgressSequenceEnum.ProgressAndReceipt);
			BaseDialog.Lock();
		}

		void SelectForTransmitButtonClick(PageClass sender, PageEventArgs e)
		{
			if (device.FirmwareUpdateManager.FirmwareUpdateFile.GetBinaryDataCount() > 1)
			{
				SelectSegmentDialogClass selectSegmentDialog = new SelectSegmentDialogClass(
					device.FirmwareUpdateManager);
				if (selectSegmentDialog.ShowModal() == MessageResultEnum.Ok)
				{
					Schedule(new TransmitFwSelectJobClass(device, device.FirmwareUpdateManager.SelectedSegment,
						FirmwareUpdateManagerClass.DirectionEnum.ForTransmit), ProgressSequenceEnum.OnlyProgress);
				}
			}
			else
			{
				Schedule(new TransmitFwSelectJobClass(device, device.FirmwareUpdateManager.SelectedSegment,
					FirmwareUpdateManagerClass.DirectionEnum.ForTransmit), ProgressSequenceEnum.OnlyProgress);
			}
		}

		private void BootloaderInfosButtonClick(PageClass sender, PageEventArgs e)
		{
			Schedule(new ReceiveBootloaderInformationJobClass(device),
				ProgressSequenceEnum.OnlyProgress);
		}

		/// <summary>
		/// Exactly one of the expert and standard subpanels is visible at a time, following the
		/// check box.
		/// </summary>
		void ExpertModeCheckBoxCheckedChanged(PageClass sender, PageEventArgs e)
		{
			bool expertMode = page.GetChecked("ExpertModeCheckBox");
			page.SetVisibility("ExpertModeSubPanel", expertMode);
			page.SetVisibility("StandardModeSubPanel", !expertMode);
		}

		void LoadFromFileButtonClick(PageClass sender, PageEventArgs e)
		{
			PathClass fileName = StandardWindows.PromptForSingleOpen(
				"hefwf", "Firmwareupdatedatei (*.hefwf)|*.hefwf");
			if (!PathClass.IsNullOrEmpty(fileName))
			{
				ResultClass result = device.FirmwareUpdateManager.FirmwareUpdateFile.LoadFromFile(fileName);
				if (!result)
				{
					StandardWindows.ShowResultMessage(result);
				}
				else
				{
					page.SetText("FirmwareUpdateInfoTextBox", device.FirmwareUpdateManager.FirmwareUpdateFile.DeviceId);
				}

				// Runs after both success and failure of the load, so the buttons follow whatever
				// DeviceId the file object holds afterwards.
				UpdateControls();
			}
		}

		void UpdateControls()
		{
			// A loaded file is detected only by a non-empty DeviceId. When it is empty, all nine
			// step buttons are disabled, while the bootloader information button stays enabled.
			bool fileLoaded = device.FirmwareUpdateManager.FirmwareUpdateFile.DeviceId != "";
			page.SetEnabled("IdentifyButton", fileLoaded);
			page.SetEnabled("EnableButton", fileLoaded);
			page.SetEnabled("0x55SequenceButton", fileLoaded);
			page.SetEnabled("SelectForTransmitButton", fileLoaded);
			page.SetEnabled("TransmitButton", fileLoaded);
			page.SetEnabled("SelectForVerifyButton", fileLoaded);
			page.SetEnabled("VerifyButton", fileLoaded);
			page.SetEnabled("ActivateButton", fileLoaded);
			page.SetEnabled("CompleteFirmwareUpdateButton", fileLoaded);
		}

		void IdentifyButtonClick(PageClass sender, PageEventArgs e)
		{
			Schedule(new ReceiveFwIdentificationJobClass(device), ProgressSequenceEnum.OnlyProgress);
		}

		/// <summary>
		/// The button labelled for the 0x55 sequence schedules Transmit0xF0SequenceJobClass with
		/// the arguments 30 and 50.
		/// </summary>
		void Sequence0x55ButtonClick(PageClass sender, PageEventArgs e)
		{
			Schedule(new Transmit0xF0SequenceJobClass(device, 30, 50),
				ProgressSequenceEnum.OnlyProgress);
		}

		private void EnableButtonClick(PageClass sender, PageEventArgs e)
		{
			Schedule(new TransmitFwEnableJobClass(device), ProgressSequenceEnum.OnlyProgress);
		}

		void ActivateButtonClick(PageClass sender, PageEventArgs e)
		{
			Schedule(new TransmitFwActivateJobClass(device), ProgressSequenceEnum.OnlyProgress);
		}

		/// <summary>
		/// Unlocks first, for every job type, and then reports by job type. Enable, select and
		/// sequence jobs get no message here.
		/// </summary>
		protected override void OnTransmissionSuccess()
		{
			BaseDialog.Unlock();
			if (CurrentJob is ReceiveFwIdentificationJobClass)
			{
				// After identification, the manager checks whether the loaded file can be applied;
				// a failure is only shown, and the controls are re-evaluated either way.
				ResultClass result = device.FirmwareUpdateManager.UpdateIsPosible();
				if (!result)
				{
					StandardWindows.ShowResultMessage(result);
				}

				UpdateControls();
			}
			else if (CurrentJob is ReceiveFwBinaryDataJobClass)
			{
				// Compares the data read back against the file through VerifyData and shows either
				// its error or a success message.
				ResultClass result = device.FirmwareUpdateManager.VerifyData(0);
				if (!result)
				{
					StandardWindows.ShowResultMessage(result);
				}
				else
				{
					StandardWindows.ShowMessage(MessageIconEnum.Information, Texts.FudVerify,
						Texts.FudVerifySuccessful, MessageButtonsEnum.Ok);
				}
			}
			else if (CurrentJob is TransmitFwActivateJobClass)
			{
				StandardWindows.ShowMemoMessage(MessageIconEnum.Information, Texts.FudActivationSuccessfulCaption,
					Texts.FudActivationSuccessfulText, MessageButtonsEnum.Ok);
			}
			else if (CurrentJob is ReceiveBootloaderInformationJobClass)
			{
				// Fills the bootloader detail mask with the device's bootloader id, the formatted
				// validation tag and the additional bootloader information, in that order.
				string text = string.Format(Texts.FudBootloeaderDetailMask,
					device.BootloaderId.Value,
					device.FirmwareUpdateManager.ValidatonTag.Format(true),
					device.FirmwareUpdateManager.AdditionalBootloaderInformations);
				StandardWindows.ShowMemoMessage(MessageIconEnum.Information,
					Texts.FudBootloaderInformation, text, MessageButtonsEnum.Ok);
			}
			else if (CurrentJob is CompleteFirmwareUpdateJobClass)
			{
				StandardWindows.ShowMessage(MessageIconEnum.Information,
					Texts.FudCompleteFwUpdateSuccessCaption,
					Texts.FudCompleteFwUpdateSuccess, MessageButtonsEnum.Ok);
			}
			else if (CurrentJob is TransmitFwBinaryDataJobClass)
			{
				StandardWindows.ShowMessage(MessageIconEnum.Information,
					Texts.FudCompleteFwUpdateSuccessCaption,
					Texts.FudTransmitFwUpdateSuccess, MessageButtonsEnum.Ok);
			}
		}

		/// <summary>
		/// Only unlocks the dialog; no message is shown here for a failed or cancelled job.
		/// </summary>
		protected override void OnTransmissionError()
		{
			BaseDialog.Unlock();
		}

		protected override void OnTransmissionCancel()
		{
			BaseDialog.Unlock();
		}
	}
}
