namespace MelriNo.Dranerel.Device.TestBench.Forms
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    using MelriNo;
    using MelriNo.Forms;
    using MelriNo.Dranerel.Device.Forms;
    using MelriNo.Dranerel.Jobs;

    /// <summary>
    /// Dialog for the device test bench.
    /// </summary>
    public class TestBenchDialogClass : DeviceDialogClass
    {
        /// <summary>
        /// The statistic.
        /// </summary>
        private ChannelStatisticDataClass statistic;

        /// <summary>
        /// The test bench manager.
        /// </summary>
        private TestBenchManagerClass testBenchManager;

        /// <summary>
        /// The automatic synchronize.
        /// </summary>
        private bool autoSynchronize;

        /// <summary>
        /// The in edit mode.
        /// </summary>
        private string inEditMode;

        /// <summary>
        /// The selected button.
        /// </summary>
        private int selectedButton;

        /// <summary>
        /// The requested function.
        /// </summary>
        private int requestedFunction = -1;

        /// <summary>
        /// Either reset test or leave test mode when dialog is closing.
        /// </summary>
        private bool resetTestStateOnClosing;

        /// <summary>
        /// The main page.
        /// </summary>
        public PageClass page;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestBenchDialogClass"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="device">The device.</param>
        /// <param name="resetTestStateOnClosing">
        ///   Either reset test or leave test mode when dialog is closing.
        /// </param>
        public TestBenchDialogClass(string name, DeviceClass device, bool resetTestStateOnClosing)
            : base(name, device, true)
        {
            this.testBenchManager = device.TestBenchManager;
            this.resetTestStateOnClosing = resetTestStateOnClosing;

            this.BaseDialog.Header.Caption = Texts.DiagnosticDialogWindowCaption;
            this.BaseDialog.Form.Text = Texts.DiagnosticDialogWindowCaption;

            this.page = new PageClass(string.Empty, string.Empty, 3);

            this.page.BeginSubpanel(string.Empty, 1, 2);
            this.InsertInputControlsToDialog(this.page);
            this.page.EndSubPanel();

            // Output rows hold three controls each (label, text box and "..." button), matching
            // Span(3) in InsertOutputControlsToDialog. The other subpanels hold label and control
            // pairs with Span(2).
            this.page.BeginSubpanel(string.Empty, 1, 3);
            this.InsertOutputControlsToDialog(this.page);
            this.page.EndSubPanel();

            this.page.BeginSubpanel(string.Empty, 1, 2);
            this.InsertOptionsControlsToDialog(this.page);
            this.page.EndSubPanel();

            this.page.InsertDivider(string.Empty, 0);
            this.page.Stretch();

            this.page.BeginSubpanel(string.Empty, 1, 2);
            this.InsertInputPanelControlsToDialog(this.page);
            this.page.EndSubPanel();

            this.page.BeginSubpanel(string.Empty, 1, 2);
            this.InsertOutputPanelControlsToDialog(this.page);
            this.page.EndSubPanel();

            this.page.BeginSubpanel(string.Empty, 1, 2);
            this.InsertMiscControlsToDialog(this.page);
            this.page.EndSubPanel();

            this.BaseDialog.PageBox.Add(this.page);

            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Standard1);
            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Start);
            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Stop);
            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
            this.BaseDialog.Footer.ButtonClick += this.FooterButtonClick;

            this.BaseDialog.Closing += this.OnClosing;

            // Initial state: automatic synchronize is off, so Standard1 and Start are enabled and
            // Stop is disabled.
            this.RefreshButtons();
        }

        /// <summary>
        /// Handles the Closing event of the dialog.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DialogCancelEventArgs"/> instance containing the event data.</param>
        private void OnClosing(DialogClass sender, DialogCancelEventArgs e)
        {
            // With the reset flag set, the test state job is queued at the end and the child
            // dialogs are closed only when that job succeeds or fails. Without the flag, they are
            // closed at once.
            if (this.resetTestStateOnClosing)
            {
                this.Schedule(new TransmitTestStateJobClass(this.device, false), ProgressSequenceEnum.ForceQueueEnd);
            }
            else
            {
                this.CloseDialogs();
            }
        }

        /// <summary>
        /// Closes the dialogs.
        /// </summary>
        private void CloseDialogs()
        {
            // The statistic dialog has one fixed name, while up-down dialogs are named per dialog
            // and per button index.
            DialogManager.Close("StatisticDialog");
            // Loop over the same count as the output channels, so every "..." button's up-down
            // dialog is included.
            for (int button = 0; button < this.testBenchManager.GetOutputChannels().Count; button++)
            {
                if (DialogManager.IsOpen(this.Name + ".UpDownDialog" + button))
                {
                    DialogManager.Close(this.Name + ".UpDownDialog" + button);
                }
            }
        }

        /// <summary>
        /// Handles the ButtonClick event of the Footer control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="footerEvents">The <see cref="FooterEventArgs"/> instance containing the event data.</param>
        private void FooterButtonClick(FooterClass sender, FooterEventArgs footerEvents)
        {
            if (footerEvents.Button == FooterButtonEnum.Standard1)
            {
                // No manual synchronize is started while the message header is active. Unlike a
                // function request, this click is not stored for later.
                if (!this.BaseDialog.MessageHeader.Active)
                {
                    this.Synchronize();
                }
            }
            else if (footerEvents.Button == FooterButtonEnum.Start)
            {
                this.autoSynchronize = true;
                this.RefreshButtons();
            }
            else if (footerEvents.Button == FooterButtonEnum.Stop)
            {
                this.autoSynchronize = false;
                this.RefreshButtons();
            }
        }

        /// <summary>
        /// Handles the refresh.
        /// </summary>
        private void RefreshButtons()
        {
            // Manual synchronize and Start are disabled while automatic synchronize runs. Stop is
            // enabled only then.
            this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.Standard1, !this.autoSynchronize);
            this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.Start, !this.autoSynchronize);
            this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.Stop, this.autoSynchronize);
        }

        /// <summary>
        /// Method to Validate data from output channels at dialog.
        /// </summary>
        /// <param name="page">The page.</param>
        private void ValidateOutputDataFromDialog(PageClass page)
        {
            IList<OutputValueClass> channels = this.testBenchManager.GetOutputChannels();

            string text = string.Empty;
            foreach (OutputValueClass outputValue in channels)
            {
                text = page.GetText(outputValue.Id);
                ResultClass validation = this.testBenchManager.GetOutputChannel(outputValue.Name).ValidateData(text);
                page.SetError(outputValue.Id, string.Empty, validation.ErrorMessage);
            }
        }

        /// <summary>
        /// Method to Validate data from output panel channels at dialog.
        /// </summary>
        /// <param name="page">The page.</param>
        private void ValidateOutputPanelDataFromDialog(PageClass page)
        {
            IList<DisplayClass> channels = this.testBenchManager.GetDisplays();

            string text = string.Empty;
            foreach (DisplayClass display in channels)
            {
                text = page.GetText(display.Id);
                ResultClass validation = this.testBenchManager.GetDisplay(display.Name).ValidateData(text);
                page.SetError(display.Id, string.Empty, validation.ErrorMessage);
            }
        }

        /// <summary>
        /// Method to Validate data from options at dialog.
        /// </summary>
        /// <param name="page">The page.</param>
        private void ValidateOptionsDataFromDialog(PageClass page)
        {
            IList<OutputValueClass> paramValues = this.testBenchManager.GetParameters();

            string text = string.Empty;
            foreach (OutputValueClass paramValue in paramValues)
            {
                text = page.GetText(paramValue.Id);
                ResultClass validation = this.testBenchManager.GetParameter(paramValue.Name).ValidateData(text);
                page.SetError(paramValue.Id, string.Empty, validation.ErrorMessage);
            }
        }

        /// <summary>
        /// Method to Validate data from controls at dialog.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>The true if success.</returns>
        private bool ValidateDataFromDialog(PageClass page)
        {
            this.ValidateOutputDataFromDialog(page);
            this.ValidateOutputPanelDataFromDialog(page);
            this.ValidateOptionsDataFromDialog(page);
            // All three validators always run, so every field gets its error state shown. The
            // result is based on the page box's error state afterwards, not on the single
            // validations.
            return !page.Box.HasError();
        }

        /// <summary>
        /// Text changes at output page event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PageEventArgs"/> instance containing the event data.</param>
        private void TextChanged(PageClass sender, PageEventArgs e)
        {
            this.inEditMode = e.Name;
            // The coloured background marks the field as being edited until TextBoxLeave sets it
            // back to white.
            sender.SetBackgroundColor(e.Name, Color.MistyRose);
            this.ValidateOutputDataFromDialog(page);
        }

        /// <summary>
        /// Normal changes at output page event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PageEventArgs"/> instance containing the event data.</param>
        public void TextBoxLeave(PageClass sender, PageEventArgs e)
        {
            this.inEditMode = string.Empty;
            sender.SetBackgroundColor(e.Name, Color.White);
        }

        /// <summary>
        /// Method for Initialize all <see cref="T:InputValueClass"/>, <see cref="T:BinaryInputByteClass"/> input controls with control class to dialog.
        /// </summary>
        /// <param name="page">The page.</param>
        private void InsertInputControlsToDialog(PageClass page)
        {
            IList<InputValueClass> channels = this.testBenchManager.GetInputChannels();
            IList<BinaryInputByteClass> ports = this.testBenchManager.GetInputPortBytes();

            // The section head is added only when there are channels. Port headers and the
            // statistic link are added even when the list is empty.
            if (channels.Count > 0)
            {
                page.InsertHeadLabel("InputHead", Texts.DiagnosticDialogInput);
                page.Span(2);
            }

            foreach (InputValueClass channel in channels)
            {
                page.InsertLabel(channel.Id + "_caption", channel.Caption);
                // Read-only. It is filled by WriteInputDataToDialog after each successful
                // transfer.
                page.InsertReadOnlyTextBox(channel.Id, string.Empty, 15);
                page.SetTooltip(channel.Id, channel.Hint);
            }

            // The statistic link is always present, whatever channels exist.
            page.InsertLinkLabel("Statistic", Texts.ChannelStatistic);
            page.AddClickEvent(this.StatisticClickEvent);
            page.Stretch();

            foreach (BinaryInputByteClass inputPort in ports)
            {
                page.InsertHeadLabel(inputPort.Id + "_caption", inputPort.Caption);
                page.SetTooltip(inputPort.Id + "_caption", inputPort.Hint);
                page.Span(2);

                foreach (BinaryInputBitClass inputBit in inputPort.GetBitList())
                {
                    page.InsertLabel(inputBit.Id + "_caption", inputBit.Caption);
                    // LEDs start off in white. Their state is set after each successful transfer.
                    page.InsertLed(inputBit.Id, false, LedColorEnum.White);
                    page.SetTooltip(inputBit.Id, inputBit.Hint);
                }
            }
        }

        /// <summary>
        /// Method for Initialize all <see cref="T:OutputValueClass"/>, <see cref="T:BinaryOutputByteClass"/> output controls with control class to dialog.
        /// </summary>
        /// <param name="page">The page.</param>
        private void InsertOutputControlsToDialog(PageClass page)
        {
            IList<OutputValueClass> channels = this.testBenchManager.GetOutputChannels();
            IList<BinaryOutputByteClass> ports = this.testBenchManager.GetOutputPortBytes();

            if (channels.Count > 0)
            {
                page.InsertHeadLabel("OutputHead", Texts.DiagnosticDialogOutput);
                page.Span(3);
            }

            int buttonCount = 0;

            foreach (OutputValueClass channel in channels)
            {
                page.InsertLabel(channel.Id + "_caption", channel.Caption);
                // The text box starts with the channel's default value.
                page.InsertTextBox(channel.Id, channel.DefaultValue.ToString(), 15);
                page.SetTooltip(channel.Id, channel.Hint);
                page.AddTextChangedEvent(this.TextChanged);
                page.AddTextBoxLeaveEvent(this.TextBoxLeave);
                page.InsertButton("Button" + buttonCount, "...");
                page.AddClickEvent(this.ButtonClickEvent);
                buttonCount++;
            }

            foreach (BinaryOutputByteClass outputPort in ports)
            {
                page.InsertHeadLabel(outputPort.Id + "_caption", outputPort.Caption);
                page.SetTooltip(outputPort.Id + "_caption", outputPort.Hint);
                page.Span(3);

                foreach (BinaryOutputBitClass outputBit in outputPort.GetBitList())
                {
                    page.InsertLabel(outputBit.Id + "_caption", outputBit.Caption);
                    page.InsertCheckBox(outputBit.Id, null, outputBit.DefaultValue);
                    page.SetTooltip(outputBit.Id, outputBit.Hint);
                    // Each output port bit starts its own row. The LED and flag bit loops do not
                    // call NextRow.
                    page.NextRow();
                }
            }
        }

        /// <summary>
        /// Method for open up down dialog on button click event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PageEventArgs"/> instance containing the event data.</param>
        private void ButtonClickEvent(PageClass sender, PageEventArgs e)
        {
            // Button names are "Button" plus a zero-based counter given in the order of
            // GetOutputChannels, so "Button2" maps to channels[2]. Any change to the button naming
            // or order in InsertOutputControlsToDialog has to be made here too.
            this.selectedButton = e.Name.Replace("Button", string.Empty).ParseInt32();
            // Only one up-down dialog per button is allowed. Clicking again while it is open does
            // nothing.
            if (!DialogManager.IsOpen(this.Name + ".UpDownDialog" + this.selectedButton))
            {
                IList<OutputValueClass> channels = this.testBenchManager.GetOutputChannels();
                int actualValue;
                // Start the up-down dialog from the number typed in the text box. If that text
                // does not parse as an integer, the channel's current value is used.
                if (!this.page.GetText(channels[this.selectedButton].Id).TryParseInt32(out actualValue))
                {
                    actualValue = channels[this.selectedButton].GetValue().ToInt32();
                }
                
                int minValue = channels[this.selectedButton].Range.LowerValue.ToInt32();
                int maxValue = channels[this.selectedButton].Range.UpperValue.ToInt32();
                UpDownDialogClass upDownDialog = new UpDownDialogClass(this.Name + ".UpDownDialog" + this.selectedButton, channels[this.selectedButton].Caption, actualValue, minValue, maxValue);
                // Copy the index into a local because selectedButton is one shared field that
                // later clicks on other "..." buttons overwrite. The handler puts back this
                // dialog's own index before forwarding, so a value chosen in an older up-down
                // dialog goes to its own channel and not to the one clicked last.
                int button = this.selectedButton;
                upDownDialog.upDownValueChange += (s, a) =>
                {
                    this.selectedButton = button;
                    this.UpDownValueChangeEvent(s, a);
                };
                upDownDialog.Show();
            }
        }

        /// <summary>
        /// Method for close up down dialog.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PageEventArgs"/> instance containing the event data.</param>
        private void UpDownValueChangeEvent(PageClass sender, PageEventArgs e)
        {
            // The event args are built only to pass the output channel's Id as the name that
            // TextBoxLeave expects.
            PageEventArgs outputPageEvent = new PageEventArgs(testBenchManager.GetOutputChannels()[this.selectedButton].Id);
            this.page.SetText(outputPageEvent.Name, e.Name);
            // The value set through the up-down dialog is treated as a finished edit. TextBoxLeave
            // clears inEditMode and makes the field white again, so the next synchronize reads
            // this channel.
            this.TextBoxLeave(this.page, outputPageEvent);
        }

        /// <summary>
        /// Method for Initialize all <see cref="T:InputValueClass"/>, <see cref="T:BinaryInputByteClass"/> input panel controls with control class to dialog.
        /// </summary>
        /// <param name="page">The page.</param>
        private void InsertInputPanelControlsToDialog(PageClass page)
        {
            IList<InputValueClass> keyValues = this.testBenchManager.GetKeys();
            IList<BinaryInputByteClass> keyBytes = this.testBenchManager.GetButtons();

            if (keyValues.Count > 0)
            {
                page.InsertHeadLabel("InputPanelHead", Texts.DiagnosticDialogInputPanel);
                page.Span(2);
            }

            foreach (InputValueClass channel in keyValues)
            {
                page.InsertLabel(channel.Id + "_caption", channel.Caption);
                page.InsertReadOnlyTextBox(channel.Id, string.Empty, 15);
                page.SetTooltip(channel.Id, channel.Hint);
            }

            foreach (BinaryInputByteClass keyByte in keyBytes)
            {
                page.InsertHeadLabel(keyByte.Id + "_caption", keyByte.Caption);
                page.SetTooltip(keyByte.Id + "_caption", keyByte.Hint);
                page.Span(2);

                foreach (BinaryInputBitClass inputBit in keyByte.GetBitList())
                {
                    page.InsertLabel(inputBit.Id + "_caption", inputBit.Caption);
                    page.InsertLed(inputBit.Id, false, LedColorEnum.White);
                    page.SetTooltip(inputBit.Id, inputBit.Hint);
                }
            }
        }

        /// <summary>
        /// Method for open channel statistic dialog, when clicking on event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PageEventArgs"/> instance containing the event data.</param>
        private void StatisticClickEvent(PageClass sender, PageEventArgs e)
        {
            // A new statistic dialog is built only when Show returns false for the name
            // "StatisticDialog".
            if (!DialogManager.Show("StatisticDialog"))
            {
                this.statistic = this.testBenchManager.CreatInputStatisticDataIfNotExist();
                ChannelStatisticDialogClass statisticDialog = new ChannelStatisticDialogClass("StatisticDialog", this.Device, this.statistic);
                // The statistic is reset every time a new statistic dialog is created, even when
                // the data object already existed.
                this.statistic.Reset();
                statisticDialog.Show();
            }
        }

        /// <summary>
        /// Method for Initialize all <see cref="T:DisplayClass"/>, <see cref="T:BinaryOutputByteClass"/> output panel controls with control class to dialog.
        /// </summary>
        /// <param name="page">The page.</param>
        private void InsertOutputPanelControlsToDialog(PageClass page)
        {
            IList<DisplayClass> displays = this.testBenchManager.GetDisplays();
            IList<BinaryOutputByteClass> ledBytes = this.testBenchManager.GetLedBytes();

            if (displays.Count > 0)
            {
                page.InsertHeadLabel("OutputPanelHead", Texts.DiagnosticDialogOutputPanel);
                page.Span(2);
            }

            foreach (DisplayClass display in displays)
            {
                page.InsertLabel(display.Id + "_caption", display.Caption);
                page.InsertTextBox(display.Id, display.DefaultValue, 15);
                page.SetTooltip(display.Id, display.Hint);
            }

            foreach (BinaryOutputByteClass outputLed in ledBytes)
            {
                page.InsertHeadLabel(outputLed.Id + "_caption", outputLed.Caption);
                page.SetTooltip(outputLed.Id + "_caption", outputLed.Hint);
                page.Span(2);

                foreach (BinaryOutputBitClass outputBit in outputLed.GetBitList())
                {
                    page.InsertLabel(outputBit.Id + "_caption", outputBit.Caption);
                    page.InsertCheckBox(outputBit.Id, null, outputBit.DefaultValue);
                    page.SetTooltip(outputBit.Id, outputBit.Hint);
                }
            }
        }

        /// <summary>
        /// Method for Initialize all <see cref="T:SelectionClass"/>, <see cref="T:OutputValueClass"/>, <see cref="T:BinaryOutputByteClass"/> flag controls with control class to dialog.
        /// </summary>
        /// <param name="page">The page.</param>
        private void InsertOptionsControlsToDialog(PageClass page)
        {
            IList<BinaryOutputByteClass> flags = this.testBenchManager.GetFlagBytes();
            IList<SelectionClass> selections = this.testBenchManager.GetSelections();
            IList<OutputValueClass> parameters = this.testBenchManager.GetParameters();

            if (selections.Count > 0)
            {
                page.InsertHeadLabel("OptionHead", Texts.DiagnosticDialogOptions);
                page.Span(2);
            }

            foreach (SelectionClass selection in selections)
            {
                page.InsertLabel(selection.Id + "_caption", selection.Caption);
                // Empty entries are dropped. For example, "a;;b" gives two items, so the index
                // read back at 758 counts only non-empty captions.
                string[] itemCaptions = selection.ItemCaptions.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
                page.InsertComboListBox(selection.Id, selection.DefaultValue, 15, itemCaptions);
                page.SetTooltip(selection.Id, selection.Hint);
            }

            foreach (OutputValueClass param in parameters)
            {
                page.InsertLabel(param.Id + "_caption", param.Caption);
                page.InsertTextBox(param.Id, param.DefaultValue.ToString(), 15);
                page.SetTooltip(param.Id, param.Hint);
                page.AddTextChangedEvent(this.TextChanged);
                page.AddTextBoxLeaveEvent(this.TextBoxLeave);
            }

            foreach (BinaryOutputByteClass flag in flags)
            {
                page.InsertHeadLabel(flag.Id + "_caption", flag.Caption);
                page.SetTooltip(flag.Id + "_caption", flag.Hint);
                page.Span(2);

                foreach (BinaryOutputBitClass flagBit in flag.GetBitList())
                {
                    page.InsertLabel(flagBit.Id + "_caption", flagBit.Caption);
                    page.InsertCheckBox(flagBit.Id, null, flagBit.DefaultValue);
                    page.SetTooltip(flagBit.Id, flagBit.Hint);
                }
            }
        }

        /// <summary>
        /// Method for Initialize all <see cref="T:FunctionClass"/> miscellaneous <see cref="ListBox"/> with controls class to dialog.
        /// </summary>
        /// <param name="page">The page.</param>
        private void InsertMiscControlsToDialog(PageClass page)
        {
            IList<FunctionClass> functions = this.testBenchManager.GetFunctions();

            if (functions.Count > 0)
            {
                page.InsertHeadLabel("MiscHead", Texts.DiagnosticDialogMiscellaneous);
                page.Span(2);

                // The list box shows at most 15 rows. For example, 20 functions give 15 rows and 4
                // functions give 4 rows.
                int functionCount = functions.Count > 15 ? 15 : functions.Count;
                page.InsertListBox("FunctionList", 32, functionCount, functions, false);
                page.Span(2);
                page.Fit();
                page.AddDoubleClickEvent(this.FunctionListClick);
            }
        }

        /// <summary>
        /// Method to transmit function on functions list click event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PageEventArgs"/> instance containing the event data.</param>
        private void FunctionListClick(PageClass sender, PageEventArgs e)
        {
            int selectedListIndex = sender.GetSelectedIndex("FunctionList");
            // The list index is turned into the function's Number, which is what gets sent. -1 in
            // requestedFunction means no function is pending.
            this.requestedFunction = this.testBenchManager.GetFunction(selectedListIndex).Number;
            // While the message header is active, the function is only stored in
            // requestedFunction. OnTransmitterReady sends it later, and it stays pending until
            // that happens.
            if (!this.BaseDialog.MessageHeader.Active)
            {
                this.TransmitFunction();
            }
        }

        /// <summary>
        /// Method to Initiate synchronize empty fields and set to actual device.
        /// </summary>
        private void Synchronize()
        {
            // Dialog values are copied into the manager only when all fields are valid. The
            // transfer job is scheduled in either case.
            if (this.ValidateDataFromDialog(this.page))
            {
                this.ReadOutputDataFromDialog(this.page);
                this.ReadOutputPanelDataFromDialog(this.page);
                this.ReadOptionsDataFromDialog(this.page);
            }

            this.Schedule(new TransferTestBenchDataJobClass(this.Device), ProgressSequenceEnum.Standard);
        }

        /// <summary>
        /// Handles a successfully finished transmission.
        /// </summary>
        protected override void OnTransmissionSuccess()
        {
            // CurrentJob's type decides the follow-up, because every job scheduled by this dialog
            // ends here.
            if (this.CurrentJob is TransferTestBenchDataJobClass)
            {
                this.WriteInputDataToDialog(this.page);
                this.WriteInputPanelDataToDialog(this.page);

                // Statistic and log are only updated after the statistic dialog has been opened
                // once, which is what sets this field.
                if (this.statistic != null)
                {
                    this.testBenchManager.UpdateStatistic();
                    if (this.testBenchManager.LogActive)
                    {
                        this.testBenchManager.UpdateLog();
                    }
                }
            }
            else if (this.CurrentJob is ExecuteTestFunctionJobClass)
            {
                // Clear the pending function once it has run so OnTransmitterReady does not send
                // it again.
                this.requestedFunction = -1;
                ExecuteTestFunctionJobClass functionJob = this.CurrentJob as ExecuteTestFunctionJobClass;
                // A message is shown only when the function returned a result text.
                if (!string.IsNullOrEmpty(functionJob.FunctionResult))
                {
                    string title = this.testBenchManager.GetFunctionByNumber(functionJob.FunctionNumber).Name;
                    StandardWindows.ShowMessage(MessageIconEnum.Info, title, functionJob.FunctionResult, MessageButtonsEnum.Standard);
                }
            }
            else if (this.CurrentJob is TransmitTestStateJobClass)
            {
                this.CloseDialogs();
            }
        }

        /// <summary>
        /// Display fault event message function.
        /// </summary>
        protected override void OnTransmissionError()
        {
            // A failed test state job still closes the child dialogs, so closing never depends on
            // the device answering. Any other failure drops a pending function and turns off
            // automatic synchronize.
            if (this.CurrentJob is TransmitTestStateJobClass)
            {
                this.CloseDialogs();
            }
            else
            {
                this.requestedFunction = -1;
                this.autoSynchronize = false;
                this.RefreshButtons();
            }
        }

        /// <summary>
        /// Method to write all input data from various traffic class to dialog.
        /// </summary>
        /// <param name="page">The page.</param>
        private void WriteInputDataToDialog(PageClass page)
        {
            IList<InputValueClass> inputValues = this.testBenchManager.GetInputChannels();
            IList<BinaryInputByteClass> inputBytes = this.testBenchManager.GetInputPortBytes();

            foreach (InputValueClass inputValue in inputValues)
            {
                page.SetText(inputValue.Id, inputValue.Data);
            }

            foreach (BinaryInputByteClass inputByte in inputBytes)
            {
                foreach (BinaryInputBitClass inputBit in inputByte.GetBitList())
                {
                    page.SetLedState(inputBit.Id, inputBit.GetValue());
                }
            }
        }

        /// <summary>
        /// Method to write all input panel data from various traffic class to dialog.
        /// </summary>
        /// <param name="page">The page.</param>
        private void WriteInputPanelDataToDialog(PageClass page)
        {
            IList<InputValueClass> keyValues = this.testBenchManager.GetKeys();
            IList<BinaryInputByteClass> keyBytes = this.testBenchManager.GetButtons();

            foreach (InputValueClass keyValue in keyValues)
            {
                page.SetText(keyValue.Id, keyValue.Data);
            }

            foreach (BinaryInputByteClass keyByte in keyBytes)
            {
                foreach (BinaryInputBitClass inputBit in keyByte.GetBitList())
                {
                    page.SetLedState(inputBit.Id, inputBit.GetValue());
                }
            }
        }

        /// <summary>
        /// Method to read all output data from dialog to traffic class.
        /// </summary>
        /// <param name="page">The page.</param>
        private void ReadOutputDataFromDialog(PageClass page)
        {
            IList<OutputValueClass> outputValues = this.testBenchManager.GetOutputChannels();
            IList<BinaryOutputByteClass> outputBytes = this.testBenchManager.GetOutputPortBytes();

            foreach (OutputValueClass outputValue in outputValues)
            {
                // Skip the field the user is typing in, which TextChanged marks and TextBoxLeave
                // clears. This keeps an automatic synchronize from taking over a value that is
                // only partly typed.
                if (this.inEditMode != outputValue.Id)
                {
                    // The text is parsed as a double. Synchronize calls this only after validation
                    // has passed.
                    outputValue.SetValue(page.GetText(outputValue.Id).ParseDouble());
                }
            }

            foreach (BinaryOutputByteClass outputByte in outputBytes)
            {
                foreach (BinaryOutputBitClass outputBit in outputByte.GetBitList())
                {
                    outputBit.SetValue(page.GetChecked(outputBit.Id));
                }
            }
        }

        /// <summary>
        /// Method to read all output panel data from dialog to traffic class.
        /// </summary>
        /// <param name="page">The page.</param>
        private void ReadOutputPanelDataFromDialog(PageClass page)
        {
            IList<DisplayClass> displayValues = this.testBenchManager.GetDisplays();
            IList<BinaryOutputByteClass> ledBytes = this.testBenchManager.GetLedBytes();

            foreach (DisplayClass displayValue in displayValues)
            {
                displayValue.SetValue(page.GetText(displayValue.Id));
            }

            foreach (BinaryOutputByteClass ledByte in ledBytes)
            {
                foreach (BinaryOutputBitClass outputBit in ledByte.GetBitList())
                {
                    outputBit.SetValue(page.GetChecked(outputBit.Id));
                }
            }
        }

        /// <summary>
        /// Method to read all options data from dialog to traffic class.
        /// </summary>
        /// <param name="page">The page.</param>
        private void ReadOptionsDataFromDialog(PageClass page)
        {
            IList<BinaryOutputByteClass> flagBytes = this.testBenchManager.GetFlagBytes();
            IList<SelectionClass> selections = this.testBenchManager.GetSelections();
            IList<OutputValueClass> paramValues = this.testBenchManager.GetParameters();

            foreach (BinaryOutputByteClass flagByte in flagBytes)
            {
                foreach (BinaryOutputBitClass flagBit in flagByte.GetBitList())
                {
                    flagBit.SetValue(page.GetChecked(flagBit.Id));
                }
            }

            foreach (SelectionClass selection in selections)
            {
                // A selection whose drop-down list is still open is not read, so a choice the user
                // has not finished is not taken over.
                if (!(page.GetControl(selection.Id) as ComboBox).DroppedDown)
                {
                    selection.SetValue(page.GetSelectedIndex(selection.Id));
                }
            }

            foreach (OutputValueClass paramValue in paramValues)
            {
                // Same rule as for output channels: the parameter being edited is not read until
                // its text box is left.
                if (this.inEditMode != paramValue.Id)
                {
                    paramValue.SetValue(page.GetText(paramValue.Id).ParseDouble());
                }
            }
        }

        /// <summary>
        /// Method for transmitting function.
        /// </summary>
        private void TransmitFunction()
        {
            // -1 and other negative values mean there is nothing to send.
            if (this.requestedFunction >= 0)
            {
                this.Schedule(new ExecuteTestFunctionJobClass(this.Device, requestedFunction, null), ProgressSequenceEnum.ForceQueueEnd);
            }
        }

        /// <summary>
        /// Method for need refresh.
        /// </summary>
        protected override void OnRefresh()
        {
            // Refresh ticks trigger a synchronize only in automatic mode.
            if (this.autoSynchronize)
            {
                this.Synchronize();
            }
        }

        /// <summary>
        ///  Would be triggered when transmitter is available.
        /// </summary>
        protected override void OnTransmitterReady()
        {
            if (this.requestedFunction >= 0)
            {
                this.TransmitFunction();
            }
        }
    }
}
