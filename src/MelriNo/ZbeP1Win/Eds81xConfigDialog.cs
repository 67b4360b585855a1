/*
 * Presents a modal dialog with one page per switch point, where the user edits the device's switch
 * point parameters and can transmit them to the device, receive them from it, or save them to an
 * HTML file. The constructor builds the pages and the footer buttons. ShowModal fills the pages
 * from the device parameters through RefreshData and loads the last save path from the application
 * settings. Save and Transmit both run ValidateData and then UpdateData, which copies page text
 * into configurableDevice.Eds810LParameters and its section data list. A completed receive job
 * refreshes the pages through OnTransmissionSuccess. The page array, the device's parameter object
 * and savePath are the state these methods share.
 */
using System;
using System.Collections.Generic;

using MelriNo;
using MelriNo.Forms;
using MelriNo.Io;
using MelriNo.Dranerel;

namespace MelriNo.ZbeP1Win
{
    /// <summary>
    ///     A dialog class with EDS81x specific settings and functions.
    /// </summary>
    public class Eds81xConfigDialogClass : MelriNo.Dranerel.Device.Forms.DeviceDialogClass
    {
        /// <summary>
        /// Source and target of all page data: RefreshData reads its Eds810LParameters, UpdateData
        /// writes them, and Save writes its SectionDataList to the file.
        /// </summary>
        private ConfigurableDeviceClass configurableDevice;
        private bool connected;
        /// <summary>
        /// Last file path used for saving. ReadFromApplicationSettings sets it before the dialog
        /// opens, a successful save prompt replaces it, and WriteToApplicationSettings stores it
        /// after the dialog closes.
        /// </summary>
        private PathClass savePath;
        /// <summary>
        /// Holds eight slots. The constructor and every loop below fill or index it only up to
        /// Eds81xParameterClass.SwitchPointCount, so that count must stay within the array length.
        /// </summary>
        private PageClass[] switchPointSettingsPage = new PageClass[8];
        /// <summary>
        /// Index 0 is the two-point mode and index 1 is the window mode.
        /// ModeComboListBoxChangedIndex, ValidateData, UpdateData and RefreshData all treat index 0
        /// as two-point, so this order must not change.
        /// </summary>
        private IList<string> modeList = new List<string>(new string[] { Texts.CdMode2Point, Texts.CdModeWindow });
        /// <summary>
        /// Index 0 is normally open and index 1 is normally closed. UpdateData combines this index
        /// with the mode index into the output function byte.
        /// </summary>
        private IList<string> directionList = new List<string>(new string[] { Texts.NormallyOpen, Texts.NormallyClose });
        private IList<string> countModeList = new List<string>(new string[] { Texts.EcdCountModeDeactivated, Texts.EcdCountModeOverload, Texts.EcdCountModeUnderload });

        /// <summary>
        ///     Creates a new Eds81x config dialog.
        /// </summary>
        /// <param name="name">INent name of dialog.</param>
        /// <param name="device">Device corresponding to this dialog.</param>
        /// <param name="configurableDevice">IO-Link device.</param>
        /// <param name="connected">True, if device connected.</param>
        public Eds81xConfigDialogClass(string name, Dranerel.Device.DeviceClass device, ConfigurableDeviceClass configurableDevice, bool connected)
            : base(name, device, false)
        {
            suppressTransmissionErrors = true;

            this.configurableDevice = configurableDevice;
            this.connected = connected;

            // Caption text, then the type key, then the material number in parentheses.
            BaseDialog.Header.Caption = Texts.EcdHeaderCaption + " " + configurableDevice.DeviceInformation.TypeKey + " (" +
                                        configurableDevice.DeviceInformation.MaterialNumber + ")";
            BaseDialog.Header.Icon = Icons.Settings_32;

            // Builds one page per switch point. Page i is stored at the same index that
            // ValidateData, UpdateData and RefreshData later use for section i.
            for (int i = 0; i < Eds81xParameterClass.SwitchPointCount; ++i)
            {
                switchPointSettingsPage[i] = CreateSwitchPointSettings(i);
                BaseDialog.PageBox.Add(switchPointSettingsPage[i]);
            }
            BaseDialog.PageBox.ListBoxWidthInChars = 30;

            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Transmit);
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Save);
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Receive);

            // Transmit and Receive need a live device link, so they follow the connection flag.
            // Save stays enabled because it only writes a local file.
            BaseDialog.Footer.SetEnabled(FooterButtonEnum.Transmit, connected);
            BaseDialog.Footer.SetEnabled(FooterButtonEnum.Receive, connected);

            BaseDialog.Footer.ButtonClick += new FooterEventHandler(FooterButtonClick);
        }

        /// <summary>
        ///     Event handler for button click (footer).
        /// </summary>
        /// <param name="sender">Sender object (footer).</param>
        /// <param name="e">Event argument (button).</param>
        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            // Validation runs first so that the pages' error markers are current before HasError
            // is checked. Invalid input shows the collected messages and stops the save.
            if (e.Button == FooterButtonEnum.Save)
            {
                ValidateData();
                if (!BaseDialog.PageBox.HasError())
                {
                    // Copies the page values into the parameters and rebuilds SectionDataList.
                    // Without this step the file would contain the data from before the edits.
                    UpdateData();

                    // The prompt starts at the remembered path. An empty result means the user
                    // cancelled, and then nothing is written.
                    PathClass path = StandardWindows.PromptForSave(savePath, ".html",
                                                                   Texts.ConfigFileFilter);
                    if (!PathClass.IsNullOrEmpty(path))
                    {
                        // Stores the chosen path so the next prompt and the application settings
                        // use it.
                        savePath = path;

                        HtmlConfigurationFileClass file = new HtmlConfigurationFileClass();

                        // ResultClass is tested as a boolean, where false means failure. A message
                        // appears only when the save fails.
                        ResultClass result = file.SaveToFile(savePath, "",
                                                             configurableDevice.GetBodytext(),
                                                             configurableDevice.MaterialNumber,
                                                             configurableDevice.SectionDataList);

                        if (!result)
                        {
                            StandardWindows.ShowResultMessage(result);
                        }
                    }
                }
                else
                {
                    BaseDialog.PageBox.ShowErrorMessages();
                }
            }
            else if (e.Button == FooterButtonEnum.Transmit)
            {
                // Follows the same validate-then-update order as Save, so the job receives
                // Eds810LParameters that already contain the checked page values.
                ValidateData();
                if (!BaseDialog.PageBox.HasError())
                {
                    UpdateData();

                    // Runs the job with a determinate progress display. The outcome is handled in
                    // OnTransmissionSuccess or OnTransmissionError, which tell the jobs apart by
                    // their type.
                    Schedule(new Jobs.TransmitCompleteEds81xSectionDataJobClass(
                             device, configurableDevice.Eds810LParameters), ProgressSequenceEnum.Determinate);
                }
                else
                {
                    BaseDialog.PageBox.ShowErrorMessages();
                }
            }
            else if (e.Button == FooterButtonEnum.Receive)
            {
                // No validation is needed because the received data overwrites the pages. The job
                // gets the whole configurable device, and on success OnTransmissionSuccess calls
                // RefreshData to show what it read.
                Schedule(new Jobs.ReceiveCompleteEds81xSectionDataJobClass(device, configurableDevice), ProgressSequenceEnum.Determinate);
            }
        }

        /// <summary>
        ///     Enables or disables sensor input fields, if value changed in mode combo box.
        /// </summary>
        /// <param name="sender">Sender object (page).</param>
        /// <param name="e">Event argument (element name).</param>
        private void ModeComboListBoxChangedIndex(PageClass sender, PageEventArgs e)
        {
            // Selection index 0 means two-point mode. That mode enables the switch point and
            // switch-back fields and disables the two window fields; any other index does the
            // reverse. Disabled boxes keep their text.
            bool mode2Point = (sender.GetSelectedIndex(e.Name) == 0);

            sender.SetEnabled("SwitchPointTextBox", mode2Point);
            sender.SetEnabled("SwitchBackPointTextBox", mode2Point);
            sender.SetEnabled("WindowUpperValueTextBox", !mode2Point);
            sender.SetEnabled("WindowLowerValueTextBox", !mode2Point);
        }

        /// <summary>
        ///     Creates a page for eds81x switch point settings.
        /// </summary>
        /// <param name="index">Switch point number.</param>
        /// <returns></returns>
        private PageClass CreateSwitchPointSettings(int index)
        {
            // For index 0 the page name is "SwitchPointSettings0Page". The caption is given index
            // + 1, so the first page is numbered 1.
            string name = String.Format("SwitchPointSettings{0}Page", index);
            string caption = String.Format(Texts.EcdSwitchPointCaption, index + 1);
            PageClass page = new PageClass(name, caption, 2);

            page.InsertCaptionLabel("ModeCaptionLabel", Texts.CdMode);
            // The starting selection does not matter for display, because ShowModal calls
            // RefreshData first, which sets both combo boxes from OutputFunction.
            page.InsertComboListBox<string>("ModeComboListBox", -1, 25, modeList);
            page.AddIndexChangedEvent(ModeComboListBoxChangedIndex);
            page.Stretch();
            page.InsertCaptionLabel("DirectionCaptionLabel", Texts.SwitchingDirection);
            page.InsertComboListBox<string>("DirectionListBox", 0, 25, directionList);
            page.Stretch();
            // The unit comes from range 0 of the first measurement info, the same range that
            // ValidateData uses for its limits and decimals.
            page.InsertCaptionLabel("SwitchPointCaptionLabel", String.Format(Texts.EcdSwitchPoint +
                                                                " [{0}]", configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(0).Unit));
            page.InsertTextBox("SwitchPointTextBox", "", 25);
            page.Stretch();
            page.InsertCaptionLabel("SwitchBackPointCaptionLabel", String.Format(Texts.EcdSwitchBackPoint +
                                                                    " [{0}]", configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(0).Unit));
            page.InsertTextBox("SwitchBackPointTextBox", "", 25);
            page.Stretch();
            page.InsertCaptionLabel("WindowUpperValueCaptionLabel", String.Format(Texts.EcdWindowUpper +
                                                                    " [{0}]", configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(0).Unit));
            page.InsertTextBox("WindowUpperValueTextBox", "", 25);
            page.Stretch();
            page.InsertCaptionLabel("WindowLowerValueCaptionLabel", String.Format(Texts.EcdWindowLower +
                                                                    " [{0}]", configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(0).Unit));
            page.InsertTextBox("WindowLowerValueTextBox", "", 25);
            page.Stretch();
            // Both delays are in milliseconds. ValidateData limits them to 0..65535 so that
            // UpdateData can parse them as UInt16.
            page.InsertCaptionLabel("SwitchDelayCaptionLabel", Texts.OnDelay + " [ms]");
            page.InsertTextBox("SwitchDelayTextBox", "", 25);
            page.Stretch();
            page.InsertCaptionLabel("SwitchBackDelayCaptionLabel", Texts.OffDelay + " [ms]");
            page.InsertTextBox("SwitchBackDelayTextBox", "", 25);
            page.Stretch();


            return page;
        }

        /// <summary>
        ///     Validates eds81x settings.
        /// </summary>
        private void ValidateData()
        {
            // All limits and the fixed-point scaling come from range 0 of the first measurement
            // info.
            int decimals = configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(0).Decimals;
            double minValue = configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(0).LowerValue.ToDouble(decimals);
            double maxValue = configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(0).UpperValue.ToDouble(decimals);
            // The step is one percent of the span. For a range of 0..400 the step is 4, so the
            // switch point may be 8..400 and the switch-back point 4..396.
            double step = ((maxValue - minValue) * 0.01);

            ResultClass result;

            for (int i = 0; i < Eds81xParameterClass.SwitchPointCount; ++i)
            {
                if (switchPointSettingsPage[i].GetSelectedIndex("ModeComboListBox") == 0)
                {
                    // The switch point must lie at least two steps above the range minimum. The
                    // field's error is overwritten on every pass with the validator's current
                    // message.
                    result = Validator.ValidateFloatInput(switchPointSettingsPage[i].GetText("SwitchPointTextBox"), minValue + (2.0 * step), maxValue);
                    switchPointSettingsPage[i].SetError("SwitchPointTextBox", "", result.ErrorMessage);
                    // The result is kept as a boolean because the variable is reused for the
                    // switch-back check.
                    bool pointValid = result;

                    result = Validator.ValidateFloatInput(switchPointSettingsPage[i].GetText("SwitchBackPointTextBox"), minValue + (1.0 * step), maxValue - (1.0 * step));
                    switchPointSettingsPage[i].SetError("SwitchBackPointTextBox", "", result.ErrorMessage);

                    // The hysteresis check runs only when both fields parsed inside their ranges,
                    // so the parse calls below receive valid numbers.
                    if (pointValid && result)
                    {
                        double backPoint = switchPointSettingsPage[i].GetText("SwitchBackPointTextBox").ParseDouble();
                        double point = switchPointSettingsPage[i].GetText("SwitchPointTextBox").ParseDouble();

                        // Show hysteresis error message
                        result.ErrorMessage = "";

                        // The comparison uses integers at the device's decimals, so rounding
                        // matches the stored values. With step 4 and switch point 100, a
                        // switch-back of 97 gives 101 > 100, which is an error, while 96 gives
                        // 100, which passes. The switch-back point must therefore be at least one
                        // step below the switch point.
                        int iBackPoint = (backPoint + step).ToInt32(decimals, false);
                        int iPoint = point.ToInt32(decimals, false);

                        if (iBackPoint > iPoint)
                        {
                            result.ErrorMessage = Texts.EcdErrorSpHysterese;
                        }
                        // The message is written to the switch-back field and replaces the range
                        // message, which had passed at this point.
                        switchPointSettingsPage[i].SetError("SwitchBackPointTextBox", "", result.ErrorMessage);
                    }
                }
                else
                {
                    // Window mode uses the same limits: the upper value like the switch point and
                    // the lower value like the switch-back point.
                    result = Validator.ValidateFloatInput(switchPointSettingsPage[i].GetText("WindowUpperValueTextBox"), minValue + (step * 2.0), maxValue);
                    switchPointSettingsPage[i].SetError("WindowUpperValueTextBox", "", result.ErrorMessage);
                    bool upperValid = result;

                    result = Validator.ValidateFloatInput(switchPointSettingsPage[i].GetText("WindowLowerValueTextBox"), minValue + (1.0 * step), maxValue - (1.0 * step));
                    switchPointSettingsPage[i].SetError("WindowLowerValueTextBox", "", result.ErrorMessage);

                    if (upperValid && result)
                    {
                        double lowerValue = Double.Parse(switchPointSettingsPage[i].GetText("WindowLowerValueTextBox"));
                        double upperValue = Double.Parse(switchPointSettingsPage[i].GetText("WindowUpperValueTextBox"));

                        // The window must be at least one step wide. With step 4, upper 50 and
                        // lower 47, the width 3 is less than 4 and gives the window error.
                        double windowWidth = upperValue - lowerValue;

                        // Show hysteresis error message
                        result.ErrorMessage = "";

                        int iWindowWidth = windowWidth.ToInt32(decimals, false);
                        int iStep = step.ToInt32(decimals, false);

                        if (iWindowWidth < iStep)
                        {
                            result.ErrorMessage = Texts.EcdErrorWindowHysterese;
                        }
                        switchPointSettingsPage[i].SetError("WindowLowerValueTextBox", "", result.ErrorMessage);
                    }
                }
                // The delays are checked in both modes, within the range that fits an unsigned
                // 16-bit value.
                result = Validator.ValidateIntegerInput(switchPointSettingsPage[i].GetText("SwitchDelayTextBox"), 0, 65535);
                switchPointSettingsPage[i].SetError("SwitchDelayTextBox", "", result.ErrorMessage);

                result = Validator.ValidateIntegerInput(switchPointSettingsPage[i].GetText("SwitchBackDelayTextBox"), 0, 65535);
                switchPointSettingsPage[i].SetError("SwitchBackDelayTextBox", "", result.ErrorMessage);
            }
        }

        /// <summary>
        ///     Updates eds81x settings to internal section data list.
        /// </summary>
        private void UpdateData()
        {
            // This uses the same decimals as ValidateData, so the stored integers match the ones
            // compared during validation.
            int decimals = configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(0).Decimals;

            for (int i = 0; i < Eds81xParameterClass.SwitchPointCount; ++i)
            {
                // Encodes mode and direction as mode * 2 + direction: two-point normally open is
                // 0, two-point normally closed is 1, window normally open is 2 and window normally
                // closed is 3. RefreshData decodes the same mapping.
                byte outputFunction;

                if (switchPointSettingsPage[i].GetSelectedIndex("ModeComboListBox") == 0)
                {
                    if (switchPointSettingsPage[i].GetSelectedIndex("DirectionListBox") == 0)
                    {
                        outputFunction = 0;
                    }
                    else
                    {
                        outputFunction = 1;
                    }
                }
                else
                {
                    if (switchPointSettingsPage[i].GetSelectedIndex("DirectionListBox") == 0)
                    {
                        outputFunction = 2;
                    }
                    else
                    {
                        outputFunction = 3;
                    }
                }
                configurableDevice.Eds810LParameters.SwitchPointSections[i].OutputFunction = outputFunction;

                // Only the fields of the selected mode are parsed and stored, because ValidateData
                // did not check the disabled fields. The other mode's values in the section keep
                // whatever they held before.
                if (switchPointSettingsPage[i].GetSelectedIndex("ModeComboListBox") == 0)
                {
                    configurableDevice.Eds810LParameters.SwitchPointSections[i].SwitchPoint = (switchPointSettingsPage[i].GetText("SwitchPointTextBox").ParseDouble()).ToInt16(decimals, false);
                    configurableDevice.Eds810LParameters.SwitchPointSections[i].SwitchBackPoint = (switchPointSettingsPage[i].GetText("SwitchBackPointTextBox").ParseDouble()).ToInt16(decimals, false);
                }
                else
                {
                    configurableDevice.Eds810LParameters.SwitchPointSections[i].WindowUpperValue = (switchPointSettingsPage[i].GetText("WindowUpperValueTextBox").ParseDouble()).ToInt16(decimals, false);
                    configurableDevice.Eds810LParameters.SwitchPointSections[i].WindowLowerValue = (switchPointSettingsPage[i].GetText("WindowLowerValueTextBox").ParseDouble()).ToInt16(decimals, false);
                }
                // These parses rely on ValidateData having accepted the text as an integer from 0
                // to 65535.
                configurableDevice.Eds810LParameters.SwitchPointSections[i].SwitchDelay = switchPointSettingsPage[i].GetText("SwitchDelayTextBox").ParseUInt16();
                configurableDevice.Eds810LParameters.SwitchPointSections[i].SwitchBackDelay = switchPointSettingsPage[i].GetText("SwitchBackDelayTextBox").ParseUInt16();
            }
            // Rebuilds the section data list from all the updated sections. It must run after the
            // loop, because Save writes this list to the file.
            configurableDevice.UpdateSectionDataList();            
        }

        /// <summary>
        ///     Updates eds81x settings to config dialog from internal section data list.
        /// </summary>
        private void RefreshData()
        {
            int decimals = configurableDevice.DeviceInformation.MeasurementInfoList[0].GetMeasurementRange(0).Decimals;

            for (int i = 0; i < Eds81xParameterClass.SwitchPointCount; ++i)
            {
                // Reverses the UpdateData encoding. Any value other than 0, 1 or 2 falls through
                // to window mode with normally closed.
                byte outputFunction = configurableDevice.Eds810LParameters.SwitchPointSections[i].OutputFunction;

                if (outputFunction == 0)
                {
                    switchPointSettingsPage[i].SetSelectedIndex("ModeComboListBox", 0);
                    switchPointSettingsPage[i].SetSelectedIndex("DirectionListBox", 0);
                }
                else if (outputFunction == 1)
                {
                    switchPointSettingsPage[i].SetSelectedIndex("ModeComboListBox", 0);
                    switchPointSettingsPage[i].SetSelectedIndex("DirectionListBox", 1);
                }
                else if (outputFunction == 2)
                {
                    switchPointSettingsPage[i].SetSelectedIndex("ModeComboListBox", 1);
                    switchPointSettingsPage[i].SetSelectedIndex("DirectionListBox", 0);
                }
                else
                {
                    switchPointSettingsPage[i].SetSelectedIndex("ModeComboListBox", 1);
                    switchPointSettingsPage[i].SetSelectedIndex("DirectionListBox", 1);
                }

                // All four value fields are filled whatever the mode, so switching the mode in the
                // dialog shows the device's stored values for the other mode as well.
                switchPointSettingsPage[i].SetText("SwitchPointTextBox", configurableDevice.Eds810LParameters.SwitchPointSections[i].SwitchPoint.ToDouble(decimals).Format());
                switchPointSettingsPage[i].SetText("SwitchBackPointTextBox", configurableDevice.Eds810LParameters.SwitchPointSections[i].SwitchBackPoint.ToDouble(decimals).Format());
                switchPointSettingsPage[i].SetText("WindowUpperValueTextBox", configurableDevice.Eds810LParameters.SwitchPointSections[i].WindowUpperValue.ToDouble(decimals).Format());
                switchPointSettingsPage[i].SetText("WindowLowerValueTextBox", configurableDevice.Eds810LParameters.SwitchPointSections[i].WindowLowerValue.ToDouble(decimals).Format());
                switchPointSettingsPage[i].SetText("SwitchDelayTextBox", configurableDevice.Eds810LParameters.SwitchPointSections[i].SwitchDelay.Format());
                switchPointSettingsPage[i].SetText("SwitchBackDelayTextBox", configurableDevice.Eds810LParameters.SwitchPointSections[i].SwitchBackDelay.Format());
            }
        }

        /// <summary>
        ///     Calls after succesful transmission to sensor.
        /// </summary>
        protected override void OnTransmissionSuccess()
        {
            // The job's type decides the reaction. A transmit shows a confirmation, and a receive
            // copies the parameters the job filled into the pages.
            if (CurrentJob is Jobs.TransmitCompleteEds81xSectionDataJobClass)
            {
                StandardWindows.ShowMessage(MessageIconEnum.InformationOk, Texts.MfNote,
                                            Texts.CdTransmitDataSuccesful);
            }
            else if (CurrentJob is Jobs.ReceiveCompleteEds81xSectionDataJobClass)
            {
                RefreshData();
            }
        }

        /// <summary>
        ///     Calls after transmission error.
        /// </summary>
        protected override void OnTransmissionError()
        {
            // Runs only when the job result is false. It shows the transmit error with the job's
            // own message, then disconnects through the owning main form and closes this dialog.
            if (!JobResult)
            {
                ResultClass result = new ResultClass(Texts.ErrorTransmitData + Texts.ErrorMessageCausesConnected, JobResult.ErrorMessage);
                StandardWindows.ShowResultMessage(result);

                // The owner form is cast to MainForm so that its Disconnect can be called.
                MainForm mainForm = BaseDialog.Form.Owner as MainForm;
                mainForm.Disconnect();
                Close();
            }
        }

        /// <summary>
        ///     Displays this dialog modal.
        /// </summary>
        /// <returns>Pressed result button.</returns>
        public MessageResultEnum ShowModal()
        {
            // The pages are filled from the parameters and savePath is loaded before the dialog is
            // shown. The path is written back after the dialog closes, so a path chosen during
            // this session is kept.
            RefreshData();

            ReadFromApplicationSettings("ConfigDialog");

            MessageResultEnum result = BaseDialog.ShowModal();

            WriteToApplicationSettings("ConfigDialog");

            return result;
        }

        /// <summary>
        ///     Writes settings to application settings.
        /// </summary>
        private void WriteToApplicationSettings(string sectionName)
        {
            // Selects the section first, because the following write goes to the selected section.
            ApplicationSettings.Ini.SelectSection(sectionName);
            ApplicationSettings.Ini.WriteString("SavePath", savePath);
        }

        /// <summary>
        ///     Reads settings from application settings.
        /// </summary>
        private void ReadFromApplicationSettings(string sectionName)
        {
            // Selects the section before reading, which matches the section used by
            // WriteToApplicationSettings.
            ApplicationSettings.Ini.SelectSection(sectionName);
            string str = ApplicationSettings.Ini.ReadString("SavePath", "");
            // An empty stored value falls back to the current directory as the starting save path.
            if (str != "")
            {
                savePath = str;
            }
            else
            {
                DirectoryUtilities.GetCurrentDirectory(out savePath);
            }
        }
    }
}
