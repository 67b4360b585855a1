/*
 * Provides the configuration dialog for the switching outputs of an Eds4k device. It builds one
 * page of input fields, fills them from the device object, checks them against limits derived from
 * the device's measuring range, and writes them back into the device object. The page offers a
 * window mode only when the device has two switching points, and a second switching point only
 * when the output variant is 4. ValidateData, UpdateData and RefreshData repeat both tests and
 * reach the controls by the names given in CreatePage. Both data buttons first validate and store
 * the page; one then schedules a job that reads the complete configuration from the device, and
 * the other saves the configuration as an HTML file. A successful read refills the page. A failed
 * transmission disconnects the main form and closes the dialog. The last save path persists in the
 * application settings between openings.
 */
using System;
using System.IO.Ports;
using MelriNo.Forms;
using MelriNo.Dranerel;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Jobs;
using MelriNo.Io;
using MelriNo.ZbeP1Win.LorsaRo;
using MelriNo.ZbeP1Win.Jobs.LorsaRo;

namespace MelriNo.ZbeP1Win
{
    public class Eds4kConfigDialogClass : DeviceDialogClass
    {
        /// <summary>
        /// The single page built by CreatePage; every other method reads or fills its controls by
        /// name.
        /// </summary>
        PageClass page;
        /// <summary>
        /// Device object that holds the switching settings. The page reads from it and writes to
        /// it, and the same object is passed to the transmission job and to the HTML writer.
        /// </summary>
        Eds4kDeviceClass eds4kDevice;
        /// <summary>
        /// Last chosen HTML save location. It is loaded from the settings before the dialog shows,
        /// offered as the start location of the save prompt, and stored again after the dialog
        /// closes.
        /// </summary>
        PathClass savePath;
        public Eds4kConfigDialogClass(DeviceClass device, string name, Eds4kDeviceClass eds4kDevice)
            : base(name, device, false)
        {
            suppressTransmissionErrors = true;
            BaseDialog.Header.Caption = Texts.CdHeaderCaption + " " + eds4kDevice.DeviceCaption;
            BaseDialog.Header.Icon = Icons.Settings_32;
            // The field must be set before CreatePage runs, because CreatePage reads the point
            // count, the unit and the output variant from it; the caption line above uses the
            // parameter instead.
            this.eds4kDevice = eds4kDevice;
            page = CreatePage();
            BaseDialog.PageBox.Add(page);
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.ReadFromDevice);
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.SaveToFile);
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
            // Reading from the device needs an open port, so with no device the read button stays
            // disabled.
            bool connected = false;
            if (device != null)
            {
                connected = device.Connection.Port.IsOpen;

            }
            BaseDialog.Footer.SetEnabled(FooterButtonEnum.ReadFromDevice, connected);
            BaseDialog.Footer.ButtonClick += new FooterEventHandler(FooterButtonClick);

        }
        /// <summary>
        /// Both handled buttons first run ValidateData. They copy the page into the device object
        /// only if no field reports an error; otherwise the collected messages are shown and
        /// nothing else happens. Other buttons are not handled here.
        /// </summary>
        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.ReadFromDevice)
            {
                ValidateData();
                if (!BaseDialog.PageBox.HasError())
                {
                    UpdateData();
                    // Afterwards the device configuration (board type, serial no...) and the device type specific properties (thresholds...) are read to the PC.
                    Schedule(new TransmitCompleteConfigurationJobClass(device, Commands.I2cAddress, eds4kDevice), ProgressSequenceEnum.ShowProgressDialogOnTimeout);
                }
                else
                {
                    BaseDialog.PageBox.ShowErrorMessages();
                }
            }
            else if (e.Button == FooterButtonEnum.SaveToFile)
            {
                ValidateData();
                if (!BaseDialog.PageBox.HasError())
                {
                    UpdateData();
                    // The prompt starts at the last path. An empty result leaves both savePath and
                    // the file untouched.
                    PathClass buf = StandardWindows.PromptForSave(savePath, ".html", Texts.ConfigFileFilter);
                    if (!PathClass.IsNullOrEmpty(buf))
                    {
                        savePath = buf;
                        LorsaRoHtmlConfigFileClass htmlConfigFile = new LorsaRoHtmlConfigFileClass();
                        // ResultClass converts to bool. A false result is shown as a message, and
                        // the dialog stays open.
                        ResultClass result = htmlConfigFile.SaveToFile(savePath, "", eds4kDevice.GetHtmlBody(), eds4kDevice);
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
        }
        /// <summary>
        /// Creates the HTML parameterization page.
        /// </summary>
        /// <returns></returns>
        PageClass CreatePage()
        {
            PageClass page = new PageClass("ModePage", "", 2);
            // The mode choice and the window panel exist only for devices with two switching
            // points. Without them the page holds only the switching-point panel, and the other
            // methods treat the mode as 1.
            if (eds4kDevice.SpCount == 2)
            {
                // the data sheet of the Eds 4000 shows the so-called window and single-operating layer mode. The product detail sheet shows the window and SPS-operating mode.

                page.InsertCaptionLabel("", Texts.HtmlMode);
                page.SetWidthGroup("Captions");
                // Index 0 selects window mode and index 1 selects switching-point mode;
                // ValidateData, UpdateData and RefreshData rely on this order.
                page.InsertComboListBox<string>("ModeComboListBox", -1, 25, new string[] { Texts.HtmlWindowMode, Texts.HtmlSpMode });
                page.AddIndexChangedEvent(ModeComboBoxIndexChanged);

                // windows mode sub-panel
                page.Stretch(); // just to reduce the page height and so have more space for the next page elements
                // Holds the lower and upper window limits. ModeComboBoxIndexChanged shows this
                // panel and the switching-point panel alternately.
                page.BeginCoveredSubpanel("WindowModeSubPanel", 2, 2);
                page.InsertHeadLabel("", Texts.HtmlWmLowerValue);
                page.NextRow();
                // lower value

                page.InsertCaptionLabel("", Texts.SwitchingDirection);
                // The lower direction drives the upper one through
                // LowerValueWindowDirectionIndexChanged. UpdateData casts the selected index of
                // each direction list straight to SwitchingDirectionEnum, so the list order must
                // match that enum.
                page.InsertComboListBox<string>("LowerValueWindowDirection", 0, 25, new string[] { Texts.NormallyClose, Texts.NormallyOpen });
                page.AddIndexChangedEvent(LowerValueWindowDirectionIndexChanged);
                page.Stretch();

                // Captions carry the device unit in brackets, so values are entered in that unit.
                page.InsertCaptionLabel("", Texts.HtmlSwitchingValue + string.Format(" [{0}]", eds4kDevice.Unit));
                page.InsertTextBox("LowerWindowValue", "", 25, false);
                page.Stretch();

                page.InsertCaptionLabel("", Texts.HtmlHysteresis + string.Format(" [{0}]", eds4kDevice.Unit));
                page.InsertTextBox("LowerWindowValueHysterese", "", 25, false);
                page.Stretch();

                page.InsertCaptionLabel("", Texts.OnDelay + "[ms]");
                page.InsertTextBox("LowerWindowOnDelay", "", 25, false);
                page.Stretch();

                page.InsertCaptionLabel("", Texts.OffDelay + " [ms]");
                page.InsertTextBox("LowerWindowOffDelay", "", 25, false);
                page.Stretch();

                // upper value
                page.InsertHeadLabel("", Texts.HtmlWmUpperValue);
                page.NextRow();

                page.InsertCaptionLabel("", Texts.SwitchingDirection);
                page.InsertComboListBox<string>("UpperValueWindowDirection", 0, 25, new string[] { Texts.NormallyClose, Texts.NormallyOpen });
                // Disabled, because its selection is always set to the opposite of the lower
                // direction.
                page.SetEnabled("UpperValueWindowDirection", false);
                page.Stretch();

                page.InsertCaptionLabel("", Texts.HtmlSwitchingValue + string.Format(" [{0}]", eds4kDevice.Unit));
                page.InsertTextBox("UpperWindowValue", "", 25, false);
                page.Stretch();

                page.InsertCaptionLabel("", Texts.HtmlHysteresis + string.Format(" [{0}]", eds4kDevice.Unit));
                page.InsertTextBox("UpperWindowValueHysterese", "", 25, false);
                page.Stretch();

                page.InsertCaptionLabel("", Texts.OnDelay + " [ms]");
                page.InsertTextBox("UpperWindowOnDelay", "", 25, false);
                page.Stretch();

                page.InsertCaptionLabel("", Texts.OffDelay + " [ms]");
                page.SetWidthGroup("Captions");
                page.InsertTextBox("UpperWindowOffDelay", "", 25, false);
                page.Stretch();
                // end mode sub-panel
                page.EndSubPanel();


            }

            // The switching-point panel is always built. It is hidden while window mode is chosen,
            // but RefreshData still fills it.
            page.BeginSubpanel("SwitchingPointSubPanel", 2, 2);
            // only switching points 
            page.InsertHeadLabel("", Texts.Sp1);
            page.NextRow();
            // switching point 1

            page.InsertCaptionLabel("", Texts.SwitchingDirection);
            page.InsertComboListBox<string>("SwitchingPoint1Direction", 0, 25, new string[] { Texts.NormallyClose, Texts.NormallyOpen });
            page.Stretch();

            page.InsertCaptionLabel("", Texts.HtmlSwitchingPoint + string.Format(" [{0}]", eds4kDevice.Unit));
            page.InsertTextBox("SwitchingPoint1Value", "", 25, false);
            page.Stretch();

            page.InsertCaptionLabel("", Texts.HtmlHysteresis + string.Format(" [{0}]", eds4kDevice.Unit));
            page.InsertTextBox("SwitchingPoint1Hysterese", "", 25, false);
            page.Stretch();

            page.InsertCaptionLabel("", Texts.OnDelay + " [ms]");
            page.InsertTextBox("SwitchingPoint1OnDelay", "", 25, false);
            page.Stretch();

            page.InsertCaptionLabel("", Texts.OffDelay + " [ms]");
            page.InsertTextBox("SwitchingPoint1OffDelay", "", 25, false);
            page.Stretch();
            // another switching point?
            if (eds4kDevice.InternalCalibrationData.SwitchOutputVariant == 4)
            { // yes
                // Only output variant 4 has a second switching point; the same test guards its
                // validation, its storage and its refresh.
                page.InsertHeadLabel("", Texts.Sp2);
                page.NextRow();
                // switching point 2

                page.InsertCaptionLabel("", Texts.SwitchingDirection);
                page.InsertComboListBox<string>("SwitchingPoint2Direction", 0, 25, new string[] { Texts.NormallyClose, Texts.NormallyOpen });
                page.Stretch();

                page.InsertCaptionLabel("", Texts.HtmlSwitchingPoint + string.Format(" [{0}]", eds4kDevice.Unit));
                page.InsertTextBox("SwitchingPoint2Value", "", 25, false);
                page.Stretch();

                page.InsertCaptionLabel("", Texts.HtmlHysteresis + string.Format(" [{0}]", eds4kDevice.Unit));
                page.InsertTextBox("SwitchingPoint2Hysterese", "", 25, false);
                page.Stretch();

                page.InsertCaptionLabel("", Texts.OnDelay + " [ms]");
                page.InsertTextBox("SwitchingPoint2OnDelay", "", 25, false);
                page.Stretch();

                page.InsertCaptionLabel("", Texts.OffDelay + " [ms]");
                page.SetWidthGroup("Captions");
                page.InsertTextBox("SwitchingPoint2OffDelay", "", 25, false);
                page.Stretch();
            }
            // end page
            page.EndSubPanel();
            return page;
        }
        /// <summary>
        /// Keeps the disabled upper window direction opposite to the lower one: a lower index of 0
        /// gives an upper index of 1, and any other index gives 0. RefreshData also calls this
        /// method directly after loading values.
        /// </summary>
        private void LowerValueWindowDirectionIndexChanged(PageClass sender, PageEventArgs e)
        {
            int index = sender.GetSelectedIndex(e.Name);
            // the second SP switching value is always the opposite for the first.  
            if (index == 0)
                index = 1;
            else
                index = 0;
            sender.SetSelectedIndex("UpperValueWindowDirection", index);
        }
        /// <summary>
        /// Handles the visibility of the pages panel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ModeComboBoxIndexChanged(PageClass sender, PageEventArgs e)
        {
            // Index 0 shows only the window panel and index 1 shows only the switching-point
            // panel; any other index hides both.
            int index = sender.GetSelectedIndex("ModeComboListBox");
            sender.SetVisibility("SwitchingPointSubPanel", index == 1);
            sender.SetVisibility("WindowModeSubPanel", index == 0);
        }
        /// <summary>
        /// Checks the inputs.
        /// </summary>
        void ValidateData()
        {
            ResultClass result;
            // On and off delays share the range 8 to 2040 ms.
            int minimumOnDelay = 8;
            int maximumOnDelay = 2040;
            // Defaults to switching-point mode, because the mode list exists only when SpCount is
            // 2.
            int mode = 1;
            if (eds4kDevice.SpCount == 2)
            {
                mode = page.GetSelectedIndex("ModeComboListBox");
            }

            // Errors from an earlier run are cleared first, so each call reflects only the current
            // inputs.
            page.ClearAllErrors();
            if (mode == 0)
            {
                // the lower window switching point (see pdf Eds 3/4000 for position of windowpoints)
                double range = eds4kDevice.UpperValue - eds4kDevice.LowerValue;
                double minSwitchingValue = Math.Round((range * 0.0149) + eds4kDevice.LowerValue, eds4kDevice.Decimals);
                double maxSwitchingValue = Math.Round((range * 0.9824) + eds4kDevice.LowerValue, eds4kDevice.Decimals);

                // range of effective shift derivated from user input switching value - system internal calculated constant hysteresis
                double minEffectiveValue = Math.Round((range * 0.0225) + eds4kDevice.LowerValue, eds4kDevice.Decimals);
                double maxEffectiveValue = Math.Round((range * 0.99) + eds4kDevice.LowerValue, eds4kDevice.Decimals);

                // the minimum hysteresis
                double minHysteresisValue = Math.Round((range * 0.0049) + eds4kDevice.LowerValue, eds4kDevice.Decimals);
                double maxHysteresisValue = Math.Round((range + eds4kDevice.LowerValue), eds4kDevice.Decimals);

                // check user inputs
                result = Validator.ValidateFloatInput(page.GetText("LowerWindowValue"), minSwitchingValue, maxSwitchingValue);
                page.SetError("LowerWindowValue", "", result.ErrorMessage);

                result = Validator.ValidateFloatInput(page.GetText("LowerWindowValueHysterese"), minHysteresisValue, maxHysteresisValue);
                page.SetError("LowerWindowValueHysterese", "", result.ErrorMessage);
                // The difference check runs only when no field on the page has an error yet, so it
                // never parses rejected text, but an error in any earlier field also skips it.
                // With the ranges above, a value of 10.0 and a hysteresis of 2.0 give 8.0, which
                // is below 9.0, so the hysteresis field gets RspError.
                if (!page.HasError())
                {
                    float value = (float)(page.GetText("LowerWindowValue").ParseDouble() - page.GetText("LowerWindowValueHysterese").ParseDouble());
                    if ((value < minEffectiveValue) || (value > maxEffectiveValue))
                    {
                        result.ErrorMessage = Texts.RspError;
                        page.SetError("LowerWindowValueHysterese", "", result.ErrorMessage);
                    }
                    else
                    {
                        page.SetError("LowerWindowValueHysterese", "", "");
                    }
                }
                // Delays are validated as integers within the shared delay range.
                result = Validator.ValidateIntegerInput(page.GetText("LowerWindowOnDelay"), minimumOnDelay, maximumOnDelay);
                page.SetError("LowerWindowOnDelay", "", result.ErrorMessage);

                result = Validator.ValidateIntegerInput(page.GetText("LowerWindowOffDelay"), minimumOnDelay, maximumOnDelay);
                page.SetError("LowerWindowOffDelay", "", result.ErrorMessage);

                // the upper window switching point (see pdf Eds 3/4000 for position of windowpoints)

                result = Validator.ValidateFloatInput(page.GetText("UpperWindowValue"), minSwitchingValue, maxSwitchingValue);
                page.SetError("UpperWindowValue", "", result.ErrorMessage);

                result = Validator.ValidateFloatInput(page.GetText("UpperWindowValueHysterese"), minHysteresisValue, maxHysteresisValue);
                page.SetError("UpperWindowValueHysterese", "", result.ErrorMessage);
                // Here HasError also sees errors from the lower limit and its delay fields, and
                // any one of them skips this check.
                if (!page.HasError())
                {
                    float value = (float)(page.GetText("UpperWindowValue").ParseDouble() - page.GetText("UpperWindowValueHysterese").ParseDouble());
                    if ((value < minEffectiveValue) || (value > maxEffectiveValue))
                    {
                        result.ErrorMessage = Texts.RspError;
                        page.SetError("UpperWindowValueHysterese", "", result.ErrorMessage);
                    }
                    else
                    {
                        page.SetError("UpperWindowValueHysterese", "", "");
                    }
                }

                result = Validator.ValidateIntegerInput(page.GetText("UpperWindowOnDelay"), minimumOnDelay, maximumOnDelay);
                page.SetError("UpperWindowOnDelay", "", result.ErrorMessage);

                result = Validator.ValidateIntegerInput(page.GetText("UpperWindowOffDelay"), minimumOnDelay, maximumOnDelay);
                page.SetError("UpperWindowOffDelay", "", result.ErrorMessage);

            }
            else
            {

                // range between upper and lower switching point value
                double range = (double)(eds4kDevice.UpperValue - eds4kDevice.LowerValue);

                // the maximum switching point value
                double maxSwitchingValue = Math.Round(range + eds4kDevice.LowerValue, eds4kDevice.Decimals);

                // the minimum switching point value
                double minSwitchingValue = Math.Round((range * (double)0.05f) + eds4kDevice.LowerValue, eds4kDevice.Decimals);

                // the maximum hysteresis
                double maxHysteresisValue = Math.Round((range * (double)0.96f) + eds4kDevice.LowerValue, eds4kDevice.Decimals);

                // the minimum hysteresis
                double minHysteresisValue = Math.Round((range * (double)0.01f) + eds4kDevice.LowerValue, eds4kDevice.Decimals);

                // range of effective shift derivated from user input switching value - system internal calculated constant hysteresis
                double maxEffectiveValue = Math.Round(range + eds4kDevice.LowerValue, eds4kDevice.Decimals);
                double minEffectiveValue = Math.Round((range * (double)0.04f) + eds4kDevice.LowerValue, eds4kDevice.Decimals);

                // switching point 1
                result = Validator.ValidateFloatInput(page.GetText("SwitchingPoint1Value"), minSwitchingValue, maxSwitchingValue);
                page.SetError("SwitchingPoint1Value", "", result.ErrorMessage);

                result = Validator.ValidateFloatInput(page.GetText("SwitchingPoint1Hysterese"), minHysteresisValue, maxHysteresisValue);
                page.SetError("SwitchingPoint1Hysterese", "", result.ErrorMessage);
                // With the ranges above, a point of 20.0 and a hysteresis of 5.0 give 15.0, which
                // is below 16.0, so Eds4000ValidationError4 is set on the hysteresis field.
                if (!page.HasError())
                {
                    float value = (float)(page.GetText("SwitchingPoint1Value").ParseDouble() - page.GetText("SwitchingPoint1Hysterese").ParseDouble());
                    if ((value < minEffectiveValue) || (value > maxEffectiveValue))
                    {
                        result.ErrorMessage = Texts.Eds4000ValidationError4;
                        page.SetError("SwitchingPoint1Hysterese", "", result.ErrorMessage);
                    }
                    else
                    {
                        page.SetError("SwitchingPoint1Hysterese", "", "");
                    }
                }

                result = Validator.ValidateIntegerInput(page.GetText("SwitchingPoint1OnDelay"), minimumOnDelay, maximumOnDelay);
                page.SetError("SwitchingPoint1OnDelay", "", result.ErrorMessage);
                result = Validator.ValidateIntegerInput(page.GetText("SwitchingPoint1OffDelay"), minimumOnDelay, maximumOnDelay);
                page.SetError("SwitchingPoint1OffDelay", "", result.ErrorMessage);

                // Point 2 shares every range with point 1.
                if (eds4kDevice.InternalCalibrationData.SwitchOutputVariant == 4)
                {
                    // switching point 2
                    result = Validator.ValidateFloatInput(page.GetText("SwitchingPoint2Value"), minSwitchingValue, maxSwitchingValue);
                    page.SetError("SwitchingPoint2Value", "", result.ErrorMessage);
                    // For point 2, only its own two results decide, through the bool conversion of
                    // ResultClass, so errors on point 1 do not skip this check.
                    bool resultOk = result;

                    result = Validator.ValidateFloatInput(page.GetText("SwitchingPoint2Hysterese"), minHysteresisValue, maxHysteresisValue);
                    page.SetError("SwitchingPoint2Hysterese", "", result.ErrorMessage);
                    resultOk = resultOk && result;
                    if (resultOk)
                    {

                        float value = (float)(page.GetText("SwitchingPoint2Value").ParseDouble() - page.GetText("SwitchingPoint2Hysterese").ParseDouble());
                        if ((value < minEffectiveValue) || (value > maxEffectiveValue))
                        {
                            result.ErrorMessage = Texts.Eds4000ValidationError4;
                            page.SetError("SwitchingPoint2Hysterese", "", result.ErrorMessage);
                        }
                        else
                        {
                            page.SetError("SwitchingPoint2Hysterese", "", "");
                        }
                    }
                    result = Validator.ValidateIntegerInput(page.GetText("SwitchingPoint2OnDelay"), minimumOnDelay, maximumOnDelay);
                    page.SetError("SwitchingPoint2OnDelay", "", result.ErrorMessage);

                    result = Validator.ValidateIntegerInput(page.GetText("SwitchingPoint2OffDelay"), minimumOnDelay, maximumOnDelay);
                    page.SetError("SwitchingPoint2OffDelay", "", result.ErrorMessage);
                }
            }
        }
        /// <summary>
        /// Updates the device configuration port control word and the threshold values.
        /// </summary>
        void UpdateData()
        {
            // The mode is derived as in ValidateData. The window-mode flag in the port control
            // word is set from it before the branch reads that flag.
            int mode = 1;
            if (eds4kDevice.SpCount == 2)
            {
                mode = page.GetSelectedIndex("ModeComboListBox");
            }
            eds4kDevice.PortControlWord.WindowMode = (mode == 0);
            if (eds4kDevice.PortControlWord.WindowMode)
            {
                eds4kDevice.PortControlWord.P1SwitchingDirection = (SwitchingDirectionEnum)page.GetSelectedIndex("LowerValueWindowDirection");
                // The entered text is handed over unchanged; ValidateData has already checked it
                // when this runs from the footer handler. The lower limit goes to output P1 and
                // the upper limit to P2.
                eds4kDevice.ThresholdP1 = page.GetText("LowerWindowValue");
                eds4kDevice.HystereseP1 = page.GetText("LowerWindowValueHysterese");
                eds4kDevice.OnDelayP1 = page.GetText("LowerWindowOnDelay");
                eds4kDevice.OffDelayP1 = page.GetText("LowerWindowOffDelay");

                eds4kDevice.PortControlWord.P2SwitchingDirection = SwitchingDirectionEnum.NormallyClose; // normally closed contact always in window mode
                eds4kDevice.ThresholdP2 = page.GetText("UpperWindowValue");
                eds4kDevice.HystereseP2 = page.GetText("UpperWindowValueHysterese");
                eds4kDevice.OnDelayP2 = page.GetText("UpperWindowOnDelay");
                eds4kDevice.OffDelayP2 = page.GetText("UpperWindowOffDelay");
            }
            else
            {

                SwitchingDirectionEnum direction = (SwitchingDirectionEnum)page.GetSelectedIndex("SwitchingPoint1Direction");
                eds4kDevice.PortControlWord.P1SwitchingDirection = direction;
                eds4kDevice.ThresholdP1 = page.GetText("SwitchingPoint1Value");
                eds4kDevice.HystereseP1 = page.GetText("SwitchingPoint1Hysterese");
                eds4kDevice.OnDelayP1 = page.GetText("SwitchingPoint1OnDelay");
                eds4kDevice.OffDelayP1 = page.GetText("SwitchingPoint1OffDelay"); ;

                // second switch output available?
                if (eds4kDevice.InternalCalibrationData.SwitchOutputVariant == 4)
                {
                    eds4kDevice.PortControlWord.P2SwitchingDirection = (SwitchingDirectionEnum)page.GetSelectedIndex("SwitchingPoint2Direction");
                    eds4kDevice.ThresholdP2 = page.GetText("SwitchingPoint2Value");
                    eds4kDevice.HystereseP2 = page.GetText("SwitchingPoint2Hysterese");
                    eds4kDevice.OnDelayP2 = page.GetText("SwitchingPoint2OnDelay");
                    eds4kDevice.OffDelayP2 = page.GetText("SwitchingPoint2OffDelay");
                }
                else
                {
                    // Without a second output, P2 takes the direction of P1 before
                    // UpdateSwitchPointSettings runs; the P2 threshold, hysteresis and delays are
                    // not taken from the page here.
                    eds4kDevice.PortControlWord.P2SwitchingDirection = eds4kDevice.PortControlWord.P1SwitchingDirection;
                    eds4kDevice.UpdateSwitchPointSettings();
                }
            }
        }
        /// <summary>
        /// Updates the page with the values from the device.
        /// </summary>
        private void RefreshData()
        {
            // Index 0 means window mode and 1 means switching-point mode, matching the order of
            // the mode list.
            int indexMode = 0;
            if (!eds4kDevice.PortControlWord.WindowMode)
            {
                indexMode = 1;
            }
            if (eds4kDevice.SpCount == 2)
            {
                page.SetSelectedIndex("ModeComboListBox", indexMode);
                page.SetSelectedIndex("LowerValueWindowDirection", (int)eds4kDevice.PortControlWord.P1SwitchingDirection);
                page.SetText("LowerWindowValue", eds4kDevice.ThresholdP1);
                page.SetText("LowerWindowValueHysterese", eds4kDevice.HystereseP1);
                page.SetText("LowerWindowOnDelay", eds4kDevice.OnDelayP1);
                page.SetText("LowerWindowOffDelay", eds4kDevice.OffDelayP1);
                // The handler call below overwrites this selection with the opposite of the lower
                // direction.
                page.SetSelectedIndex("UpperValueWindowDirection", (int)eds4kDevice.PortControlWord.P2SwitchingDirection);
                page.SetText("UpperWindowValue", eds4kDevice.ThresholdP2);
                page.SetText("UpperWindowValueHysterese", eds4kDevice.HystereseP2);
                page.SetText("UpperWindowOnDelay", eds4kDevice.OnDelayP2);
                page.SetText("UpperWindowOffDelay", eds4kDevice.OffDelayP2);
                LowerValueWindowDirectionIndexChanged(page, new PageEventArgs("LowerValueWindowDirection"));
            }
            // The switching-point fields are filled from P1 and P2 in either mode, so both panels
            // show the same stored values.
            page.SetSelectedIndex("SwitchingPoint1Direction", (int)eds4kDevice.PortControlWord.P1SwitchingDirection);
           
            page.SetText("SwitchingPoint1Value", eds4kDevice.ThresholdP1);
            page.SetText("SwitchingPoint1Hysterese", eds4kDevice.HystereseP1);
            page.SetText("SwitchingPoint1OnDelay", eds4kDevice.OnDelayP1);
            page.SetText("SwitchingPoint1OffDelay", eds4kDevice.OffDelayP1);
            if (eds4kDevice.InternalCalibrationData.SwitchOutputVariant == 4)
            { // switching point 2

                page.SetSelectedIndex("SwitchingPoint2Direction", (int)eds4kDevice.PortControlWord.P2SwitchingDirection);
                page.SetText("SwitchingPoint2Value", eds4kDevice.ThresholdP2);
                page.SetText("SwitchingPoint2Hysterese", eds4kDevice.HystereseP2);
                page.SetText("SwitchingPoint2OnDelay", eds4kDevice.OnDelayP2);
                page.SetText("SwitchingPoint2OffDelay", eds4kDevice.OffDelayP2);
            }
        }

        protected override void OnTransmissionSuccess()
        {
            // Only the complete-configuration job refreshes the page and shows a confirmation;
            // success of any other job is ignored here.
            if (CurrentJob is TransmitCompleteConfigurationJobClass)
            {
                RefreshData();
                StandardWindows.ShowMessage(MessageIconEnum.Information, Texts.MfNote, Texts.CdTransmitDataSuccesful, MessageButtonsEnum.Ok);
            }
        }
        protected override void OnTransmissionError()
        {
            // On a failed job, the error is shown together with the job's message. The owning main
            // form then disconnects, and the dialog closes.
            if (!JobResult)
            {
                ResultClass info = new ResultClass(Texts.ErrorTransmitData + Texts.ErrorMessageCausesConnected, JobResult.ErrorMessage);
                StandardWindows.ShowResultMessage(info);
                (BaseDialog.Form.Owner as MainForm).Disconnect();
                Close();
            }
        }

        #region --- Public methods ------------------------------------------
        /// <summary>
        /// Shows the modal form.
        /// </summary>
        /// <returns></returns>
        public MessageResultEnum ShowModal()
        {
            // The page is filled from the device before it shows. The save path is loaded before
            // the modal loop and stored after it, in a settings section named after the dialog.
            RefreshData();
            ReadFromApplicationSettings(Name);
            MessageResultEnum messageResult = BaseDialog.ShowModal();
            WriteToApplicationSettings(Name);
            return messageResult;
        }

        #endregion



        #region --- Save and Restore settings -------------------------------
        /// <summary>
        /// Speichert die letzte User-Konfiguration mit Hilfe von ApplicationSettings.
        /// </summary>
        private void WriteToApplicationSettings(string sectionName)
        {

            // IniFile-Section selektionieren
            ApplicationSettings.Ini.SelectSection(sectionName);

            // SavePath speichern
            ApplicationSettings.Ini.WriteString("SavePath", savePath);

        }

        /// <summary>
        /// Liest die letzte User-Konfiguration mit Hilfe von ApplicationSettings aus.
        /// </summary>
        private void ReadFromApplicationSettings(string sectionName)
        {

            // IniFile-Section selektionieren
            ApplicationSettings.Ini.SelectSection(sectionName);

            // SavePath auslesen
            string buf = ApplicationSettings.Ini.ReadString("SavePath", "");
            // An empty stored path falls back to the current directory, so the save prompt still
            // gets a start location.
            if (buf != "")
                savePath = buf;
            else
                DirectoryUtilities.GetCurrentDirectory(out savePath);
        }
        #endregion
    }
}
