/*
 * Builds and runs a modal settings dialog that edits a FirmwareSettingsClass object through four
 * pages: general, message, hex file and output. ShowModal first copies the settings into the
 * controls with RefreshData. When Ok is pressed, the general page is validated and, if it has no
 * errors, UpdateData writes every page back into the same settings object. The string constants
 * are the control names shared by the page builders, the validator, and the copy-in and copy-out
 * methods, so each control must be created and read under the same name. A separate button opens
 * the platform settings for the entered platform id, which are loaded from and saved to an XML
 * file.
 */
using System.Drawing;

using MelriNo.Forms;
using MelriNo.Dranerel;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Firmware.Forms
{
	public class FirmwareSettingsDialogClass
	{
		/// <summary>
		/// Wrapped generic dialog that owns the pages, header and footer. The page names passed to
		/// PageClass are matched as literal strings in ValidateData, UpdateData and RefreshData.
		/// </summary>
		DialogClass baseDialog;
		/// <summary>
		/// Settings object supplied by the caller and edited in place. It is changed only by
		/// UpdateData, after Ok passes validation.
		/// </summary>
		FirmwareSettingsClass firmwareSettings;

		const string FirmwareNameTextBox = "FirmwareNameTextBox";
		const string PlatformIdTextBox = "PlatformIdTextBox";
		const string HexFileNameTextBox = "HexFileNameTextBox";
		/// <summary>
		/// Name of the link label on the output page; the hex file link labels use
		/// PromptForHexFileButton plus a digit instead.
		/// </summary>
		const string PromptForFwfOutputFolderButton = "PromptForFwfOutputFolderButton";
		const string FwfOutputFolderTextBox = "FwfOutputFolderTextBox";
		const string PromptForHexFileButton = "PromptForHexFileButton";
		const string MessageKindLabelComboBox = "MessageKindLabelComboBox";
		const string MessageTitleTextBox = "MessageTitleTextBox";
		const string MessageTextTextBox = "MessageTextTextBox";
		const string ReleaseTextBox = "ReleaseTextBox";
		const string VersionTextBox = "VersionTextBox";
		const string DeveloperVersionCheckBox = "DeveloperVersionCheckBox";
		const string AddOnTextBox = "AddOnTextBox";
		/// <summary>
		/// Its items are the strings "1" and "2", and UpdateData parses the selected text as an
		/// integer to get the hex file count.
		/// </summary>
		const string HexFileCountComboBox = "HexFileCountComboBox";

		/// <summary>
		/// Folder last picked in the platform settings folder prompt, starting at the current
		/// directory, so the next prompt reopens there.
		/// </summary>
		PathClass lastSelctedDirectory;

		public FirmwareSettingsDialogClass(FirmwareSettingsClass firmwareSettings)
		{
			this.firmwareSettings = firmwareSettings;
			
			// Pages are added in the order general, message, hex file, output, which is the order
			// in which the loops below visit them.
			baseDialog = new DialogClass();
			DirectoryUtilities.GetCurrentDirectory(out lastSelctedDirectory);

			baseDialog.Form.Text = Texts.FsdCaption;
			baseDialog.Header.Caption = Texts.FsdCaption;
			baseDialog.Header.Icon = Icons.Settings_32;

			baseDialog.PageBox.Add(CreateGeneralSettingsPage());
			baseDialog.PageBox.Add(CreateMessagePage());
			baseDialog.PageBox.Add(CreateHexFilePage());
			baseDialog.PageBox.Add(CreateOutputPage());

			baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
			baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Cancel);
			// Only Ok has handling in FooterButtonClick; Cancel closes the dialog without writing
			// anything back.
			baseDialog.Footer.ButtonClick += new FooterEventHandler(FooterButtonClick);
		}

		PageClass CreateGeneralSettingsPage()
		{
			PageClass page = new PageClass("GeneralSettingsPage", Texts.FsdGenerelSettings, 3);

			page.InsertCaptionLabel("PlatformIdCaptionLabel", Texts.FsdPlatformId);
			page.InsertTextBox(PlatformIdTextBox, "", 15);
			page.InsertButton("EditPlatformSettingsButton", Texts.FsdEditPlatformSettings);
			page.SetTooltip("EditPlatformSettingsButton", Texts.FsdEditPlatformTooltip);
			// The handler is attached to the control inserted just before it, here the edit
			// platform settings button.
			page.AddClickEvent(new PageEventHandler(EditPlatformSettingsButtonClick));
			page.Stretch();


			page.InsertCaptionLabel("VersionCaptionLabel", Texts.FsdVersion);
			page.InsertTextBox(VersionTextBox, "", 15);
			page.Stretch();

			page.InsertCaptionLabel("ReleaseLabel", Texts.FsdRelease);
			page.InsertTextBox(ReleaseTextBox, "", 15);
			page.Stretch();

			page.InsertCaptionLabel("FirmwareNameCaptionLabel", Texts.PsdFirmwareName);
			page.InsertTextBox(FirmwareNameTextBox, "", 15);
			page.Stretch();

			page.InsertCheckBox(DeveloperVersionCheckBox, Texts.FsdDeveloperVersion, false);
			page.Stretch();

			page.InsertCaptionLabel("AddOnLabel", Texts.FsdAddOn);
			page.InsertTextBox(AddOnTextBox, "", 15);
			page.SetTooltip(AddOnTextBox, Texts.FsdAddOnToolTip);
			page.Stretch();
			return page;
		}

		PageClass CreateHexFilePage()
		{
			PageClass page = new PageClass("HexFilePage", Texts.FsdHexFile, 3);

			// These strings are also the values: UpdateData parses the selected text, and
			// RefreshData sets it from HexFileCount.
			string[] countItems = new string[] { "1", "2" };
			page.InsertCaptionLabel("HexFileCountCaptionLabel", Texts.FsdHexFileCount);
			page.InsertComboListBox(
				HexFileCountComboBox,
				0, 15, countItems);
			page.Stretch();

			// Both file rows are always built, whatever the count is; control names get suffix 1
			// or 2, for example HexFileNameTextBox2 and PromptForHexFileButton2.
			for (int i = 1; i <= 2; i++)
			{
				page.InsertHeadLabel("HexFileHeadLabel" + i, i + ". " + Texts.FsdHexFile + ":");
				page.Stretch();
				page.InsertCaptionLabel("HexFileNameLabel" + i, Texts.FsdFileName);
				page.InsertTextBox(HexFileNameTextBox + i, "", 40);

				page.InsertLinkLabel(PromptForHexFileButton + i, "...");
				// Both link labels share one handler, which works out the row from the last
				// character of the clicked control's name.
				page.AddClickEvent(new PageEventHandler(PromptForHexFile));
				page.Stretch();
			}
			return page;
		}

		PageClass CreateMessagePage()
		{
			PageClass page = new PageClass("MessagePage", Texts.FsdMessage, 2);

			// RefreshData and UpdateData cast between the combo index and MessageKindEnum, so this
			// item order must match the enum's numeric values.
			string[] messageKinds = new string[] { Texts.FsdNoMessage, Texts.FsdInfo, Texts.FsdWarning };
			page.InsertCaptionLabel("MessageKindCaptionLabel", Texts.FsdMessageKind);
			page.InsertComboListBox(MessageKindLabelComboBox, 0, 10, messageKinds);
			page.Stretch();

			page.InsertCaptionLabel("TitleCaptionLabel", Texts.FsdTitle);
			page.InsertTextBox(MessageTitleTextBox, "", 15);
			page.Stretch();

			page.InsertCaptionLabel("MessageTextCaptionLabel", Texts.FsdText);
			page.InsertTextBox(MessageTextTextBox, "", 15);
			page.Stretch();

			return page;
		}

		PageClass CreateOutputPage()
		{
			PageClass page = new PageClass("OutputPage", Texts.FsdOutput, 3);

			page.InsertCaptionLabel("FwfOutputFolderCaptionLabel", Texts.FsdFolder);
			page.InsertTextBox(FwfOutputFolderTextBox, "", 40);

			page.InsertLinkLabel(PromptForFwfOutputFolderButton, "...");
			page.AddClickEvent(new PageEventHandler(PromptForOutputFolder));
			page.Stretch();

			return page;
		}

		void EditPlatformSettingsButtonClick(PageClass sender, PageEventArgs e)
		{
			//Edit the settings of the platformIds that are defined in the platform settings page

			PlatformSettingsClass platformSettings = PlatformSettingsClass.GetInstance();
			// The shared instance is cleared first so that a platform without a file opens with
			// empty settings instead of the last platform's values.
			platformSettings.Clear();
			// The platform id has to fit in a ushort (0 to 65535) before it is parsed and used in
			// the file name.
			ResultClass result = Validator.ValidateIntegerInput(sender.GetText(PlatformIdTextBox),
				0, ushort.MaxValue);
			if (result)
			{
				ushort id = sender.GetText(PlatformIdTextBox).ParseUInt16();
				PathClass xmlConfigFilePath = @"D:\Projekte\XmlConfigFiles\";	//Mit Backslash " '\' " am Ende da der '\' nicht mehr mitgegeben wird!
				// If the fixed folder is missing, the user picks one; the choice is kept in
				// lastSelctedDirectory for the next prompt.
				if(!DirectoryUtilities.Exists(xmlConfigFilePath)) {
					//Kein \Projekte\XmlConfigFiles\ Ordner gefunden! Öffne neuen OpenFileDialog!
					lastSelctedDirectory = StandardWindows.PromptForFolder(lastSelctedDirectory, Texts.FsdFolderSelection);
					if(PathClass.IsNullOrEmpty(lastSelctedDirectory) == true) {
						//Folder Selection 'canceled' or no valid Path was chosen -> -> Cancel Platform Setting Edit
						return;
					}
					xmlConfigFilePath = lastSelctedDirectory;
				}
				// The name is built by plain string concatenation, so the folder must end in a
				// separator; for id 12 this gives the folder followed by Platform-12.xml.
				platformSettings.FileName = (string)xmlConfigFilePath + $"Platform-{id}.xml";
				// A missing file is not an error: the dialog then edits the cleared settings, and
				// Ok creates the file.
				if (FileUtilities.Exists(platformSettings.FileName))
				{
					result = platformSettings.LoadFromFile(platformSettings.FileName);
					// If loading fails, the message is shown and the editor is not opened, so a
					// partly read file is never saved back.
					if (!result)
					{
						StandardWindows.ShowResultMessage(result);
						return;
					}
				}

				PlatformSettingsDialogClass platformSettingsDialog = new PlatformSettingsDialogClass(
					platformSettings);
				// The file is saved only when the platform dialog returns Ok; any other result
				// leaves the file unchanged.
				if (platformSettingsDialog.ShowModal() == MessageResultEnum.Ok)
				{
					platformSettings.FileName.ReplaceDirectory(xmlConfigFilePath);
					result = platformSettings.SaveToFile(platformSettings.FileName);
					if (!result)
					{
						StandardWindows.ShowResultMessage(result);
						return;
					}
				}
			}
			else
			{
				StandardWindows.ShowResultMessage(result);
			}
		}

		void FooterButtonClick(FooterClass sender, FooterEventArgs e)
		{
			if (e.Button == FooterButtonEnum.Ok)
			{
				ValidateData();
				// ValidateData records errors on the pages; HasError then decides between writing
				// the data and keeping the dialog open.
				if (!baseDialog.PageBox.HasError())
				{
					UpdateData();
				}
				else
				{
					baseDialog.PageBox.ShowErrorMessages();
					// Keeps the dialog open after Ok so the user can fix the marked fields; the
					// settings object is not touched.
					e.CloseDialog = false;
				}
			}
		}

		void ValidateData()
		{
			ResultClass result;
			// Only the general page is checked; message, hex file and output values are accepted
			// as typed.
			foreach (PageClass currentPage in baseDialog.PageBox.Pages())
			{
				if (currentPage.Name == "GeneralSettingsPage")
				{
					result = Validator.ValidateIntegerInput(
						currentPage.GetText(PlatformIdTextBox),
						0, ushort.MaxValue);
					currentPage.SetError(PlatformIdTextBox,
						Texts.FsdInvalidPlatformId, result.ErrorMessage);

					result = Validator.ValidateIntegerInput(
						currentPage.GetText(VersionTextBox),
						0, uint.MaxValue);
					currentPage.SetError(VersionTextBox,
						Texts.FsdInvalidVersion, result.ErrorMessage);

					result = Validator.ValidateIntegerInput(
						currentPage.GetText(ReleaseTextBox),
						0, uint.MaxValue);
					currentPage.SetError(ReleaseTextBox,
						Texts.FsdInvalidRelease, result.ErrorMessage);

					result = Validator.ValidateName(
						currentPage.GetText(FirmwareNameTextBox));
					currentPage.SetError(FirmwareNameTextBox,
						Texts.PsdInvalidFirmwareName, result.ErrorMessage);

					// The add-on error is reset first, so unchecking the developer box removes an
					// error left by an earlier check.
					currentPage.SetError(AddOnTextBox,
						Texts.FsdInvalidAddOn, "");

					if (currentPage.GetChecked(DeveloperVersionCheckBox))
					{
						// The add-on text is checked as a file name only for developer versions;
						// otherwise any text is accepted and stored.
						result = Validator.ValidateFileName(currentPage.GetText(AddOnTextBox));
						currentPage.SetError(AddOnTextBox,
							Texts.FsdInvalidAddOn, result.ErrorMessage);
					}
				}
			}
		}

		void UpdateData()
		{
			foreach (PageClass page in baseDialog.PageBox.Pages())
			{
				if (page.Name == "GeneralSettingsPage")
				{
					// These parses run only after ValidateData passed, so the id, version and
					// release texts are known to be in range.
					firmwareSettings.PlatformId = page.GetText(PlatformIdTextBox).ParseUInt16();
					firmwareSettings.Version = page.GetText(VersionTextBox).ParseUInt32();
					firmwareSettings.Release = page.GetText(ReleaseTextBox).ParseUInt32();
					firmwareSettings.FirmwareName = page.GetText(FirmwareNameTextBox);
					firmwareSettings.IsDeveloper = page.GetChecked(DeveloperVersionCheckBox);
					firmwareSettings.AddOn = page.GetText(AddOnTextBox);
				}
				else if (page.Name == "MessagePage")
				{
					firmwareSettings.MessageKind = (MessageKindEnum)
						page.GetSelectedIndex(MessageKindLabelComboBox);
					firmwareSettings.MessageTitle = page.GetText(MessageTitleTextBox);
					firmwareSettings.MessageText = page.GetText(MessageTextTextBox);
				}
				else if (page.Name == "HexFilePage")
				{
					// Only the first HexFileCount text boxes are written; with count 1, the second
					// box's text is ignored.
					firmwareSettings.HexFileCount = page.GetText(HexFileCountComboBox).ParseInt32();

					for (int i = 1; i <= firmwareSettings.HexFileCount; i++)
					{
						// Box i is stored at zero-based slot i - 1, so HexFileNameTextBox1 goes to
						// slot 0.
						firmwareSettings.SetHexFile(i - 1, page.GetText($"{HexFileNameTextBox}{i:d}"));
					}
				}
				else if (page.Name == "OutputPage")
				{
					firmwareSettings.OutputPath = page.GetText(FwfOutputFolderTextBox);
				}
			}
		}

		void PromptForHexFile(PageClass sender, PageEventArgs e)
		{
			PathClass fileName = StandardWindows.PromptForSingleOpen(Texts.FsdHexFileExtension,
				Texts.FsdHexFileFilter);
			// An empty result is treated as a cancelled prompt and leaves the text box as it was.
			if (fileName != "")
			{
				// Takes the trailing digit of the clicked link label's name, for example
				// PromptForHexFileButton2 gives 2, to address the matching text box. This works
				// only because the rows are numbered 1 and 2.
				string fileId = e.Name.Substring(e.Name.Length - 1);
				sender.SetText($"{HexFileNameTextBox}{fileId}", fileName);
			}
		}

		void PromptForOutputFolder(PageClass sender, PageEventArgs e)
		{
			// The folder prompt always starts from an empty path and does not use
			// lastSelctedDirectory.
			PathClass folder = StandardWindows.PromptForFolder("", Texts.FsdFwfOutputPath);
			if (folder != "")
			{
				sender.SetText(FwfOutputFolderTextBox, folder);
			}
		}

		public MessageResultEnum ShowModal()
		{
			// The controls are reloaded from the settings on every call, so a dialog shown again
			// after Cancel drops the earlier edits.
			RefreshData();
			return baseDialog.ShowModal();
		}

		private void RefreshData()
		{
			foreach (PageClass page in baseDialog.PageBox.Pages())
			{
				if (page.Name == "GeneralSettingsPage")
				{
					page.SetText(PlatformIdTextBox, firmwareSettings.PlatformId.Format());
					page.SetText(VersionTextBox, firmwareSettings.Version.Format());
					page.SetText(ReleaseTextBox, firmwareSettings.Release.Format());
					page.SetText(FirmwareNameTextBox, firmwareSettings.FirmwareName);
					page.SetChecked(DeveloperVersionCheckBox, firmwareSettings.IsDeveloper);
					page.SetText(AddOnTextBox, firmwareSettings.AddOn);
				}
				else if (page.Name == "MessagePage")
				{
					page.SetSelectedIndex(MessageKindLabelComboBox, (int)firmwareSettings.MessageKind);
					page.SetText(MessageTitleTextBox, firmwareSettings.MessageTitle);
					page.SetText(MessageTextTextBox, firmwareSettings.MessageText);
				}
				else if (page.Name == "HexFilePage")
				{
					// Setting the text chooses the matching "1" or "2" item; only that many file
					// boxes are then filled from the settings.
					page.SetText(HexFileCountComboBox, firmwareSettings.HexFileCount.Format());

					for (int i = 1; i <= firmwareSettings.HexFileCount; i++)
					{
						page.SetText($"{HexFileNameTextBox}{i}", firmwareSettings.GetHexFile(i - 1));
					}
				}
				else if (page.Name == "OutputPage")
				{
					page.SetText(FwfOutputFolderTextBox, firmwareSettings.OutputPath);
				}
			}
		}
	}
}
