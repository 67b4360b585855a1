/*
 * A device dialog where the user composes a command from an address character, a number from 0 to
 * 255 and data bytes written in hex or decimal. The inputs are validated, then sent as a scheduled
 * TransmitManualEntryJobClass, and the answer bytes are shown once the job succeeds. The dialog
 * also edits a command list owned by manualEntryHandler, with add, remove, save and load. The list
 * view is rebuilt from the handler's ListChanged event, and selecting a row copies that entry back
 * into the input fields. The list is read from application settings at construction and written
 * back on closing. The escape and F0 sequence buttons are enabled only on a BpConnectionClass
 * connection.
 */
using System;
using System.Windows.Forms;
using MelriNo.Forms;
using MelriNo.Io;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Jobs;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Forms;

namespace MelriNo.Dranerel.Forms
{
    /// <summary>
    /// Dialog for sending manual entry commands
    /// </summary>
    public class ManualEntryDialogClass : DeviceDialogClass
    {
        /// <summary>
        /// Holds every control. Controls are found by their string names, so a name changed in the
        /// constructor must also be changed in every GetText, SetText and SetEnabled call that uses
        /// it.
        /// </summary>
        PageClass page;
        private ManualEntryHandlerClass manualEntryHandler;
        /// <summary>
        /// Address choices: '+' and '-' at indices 0 and 1, followed by 'a' through 'z', which
        /// gives 28 entries. It must be filled before the combo box is created from it.
        /// </summary>
        private List<char> addressComboListBoxEntries;
        /// <summary>
        /// Application-specific footer buttons. FooterButtonClick tells them apart by comparing
        /// e.Button with these constants.
        /// </summary>
        private const FooterButtonEnum TransmitButton = FooterButtonEnum.User4; 
        private const FooterButtonEnum EscSeqButton = FooterButtonEnum.User5; 
        private const FooterButtonEnum BaudrateButton = FooterButtonEnum.User6; 

        private ListView commandListView;

        private CommandDescriptionDialogClass descriptionDialog;

        /// <summary>
        /// Passed to each manual entry job as its answer buffer and read by AnswerDataToString
        /// after success. The same list instance is used for every transmission.
        /// </summary>
        public List<byte> AnswerDataList = new List<byte>();
 
        /// <summary>
        /// Relative to the working directory at first. It is replaced by whatever PromptForSave
        /// returns, so the next save proposes the last path used.
        /// </summary>
        private PathClass savePath = new PathClass(@".\CommandListData.xml");

        /// <summary>
        /// Manual entry dialog constructor
        /// </summary>
        public ManualEntryDialogClass(string name, MelriNo.Dranerel.Device.DeviceClass device, bool useTimer, ManualEntryHandlerClass manualEntryHandler)
            : base(name, device, useTimer)
        {
            this.manualEntryHandler = manualEntryHandler;
            this.device = device;
            descriptionDialog = new CommandDescriptionDialogClass();

            addressComboListBoxEntries = new List<char>();
            addressComboListBoxEntries.Add('+');  // 0
            addressComboListBoxEntries.Add('-');  // 1
            for (int code = (int)'a'; code <= (int)'z'; code++)
            {
                char c = (char)code;
                addressComboListBoxEntries.Add(c);
            }

            BaseDialog.Form.Text = Texts.ManualEntryCaption;
            BaseDialog.Header.Caption = Texts.ManualEntryCaption;
            page = new PageClass("ManualEntryPage", "", 8);
            page.InsertHeadLabel("", Texts.CommandList);
            page.Stretch();
            commandListView = page.InsertListView("CommandListBox", 75, 6, false);
            // Selecting a row fills the input fields from that entry, which is also what the
            // double-click send relies on.
            commandListView.ItemSelectionChanged += ListViewSelectionChange;
            commandListView.MultiSelect = false;
            commandListView.FullRowSelect = true;
            // A monospaced font keeps the byte columns aligned.
            commandListView.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            commandListView.View = View.Details;
            commandListView.DoubleClick += DoubleClickEventHandler;
            commandListView.Columns.Add(Texts.Address);
            commandListView.Columns.Add(Texts.Number);
            commandListView.Columns.Add(Texts.Data);
            commandListView.Columns.Add(Texts.Format);
            commandListView.Columns.Add(Texts.Description);
            commandListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            // Autosizing to the header leaves the Data and Description columns (indices 2 and 4)
            // only as wide as their captions, so they get a fixed width. RefreshListView fills all
            // five columns by position from GetPropertiesAsStringArray.
            commandListView.Columns[2].Width = 100;
            commandListView.Columns[4].Width = 100;
            // Rows are never added or removed directly; every change goes through the handler and
            // this event rebuilds the view.
            manualEntryHandler.ListChanged += RefreshListView;

            page.AnchorVertical();
            page.Stretch();
            page.BeginSubpanel("Buttons", 6, 4);
            page.InsertButton("AddListElementButton", Texts.Add, 10);
            page.AddClickEvent(ButtonClick);
            page.InsertButton("DeleteListElementButton", Texts.Remove, 10);
            // Stays disabled until a row is selected.
            page.SetEnabled("DeleteListElementButton", false);
            page.AddClickEvent(ButtonClick);
            page.InsertButton("SaveButton", Texts.Save, 10);
            page.AddClickEvent(ButtonClick);
            page.InsertButton("LoadButton", Texts.Load, 10);
            page.AddClickEvent(ButtonClick);
            page.EndSubPanel();

            page.NextRow();

            page.InsertDivider("", 5);
            page.Stretch();
            page.BeginSubpanel("", 2, 1);
            page.InsertHeadLabel("", Texts.Command);
            page.EndSubPanel();

            page.NextRow();
            page.InsertCaptionLabel("", Texts.Adr);
            // Index 0 makes '+' the initial address.
            page.InsertComboListBox<char>("AdressComboListBox", 0, 5, addressComboListBoxEntries);
            page.InsertCaptionLabel("", Texts.Nr);
            page.InsertTextBox("NumberTextBox", "", 5);
            // Each edit of the number revalidates both fields and toggles Add and Transmit. The
            // data box instead uses ChangeEvent, which only revalidates once an error is already
            // shown.
            page.AddTextChangedEvent(NumberTextBoxTextChangeEvent);
            page.InsertCaptionLabel("", Texts.Data);
            page.InsertTextBox("DataTextBox", "", 35);
            page.AddTextChangedEvent(ChangeEvent); 

            page.InsertRadioButton("FormatDezRadioButton", Texts.Dez, false);
            // Hex is the default data format.
            page.InsertRadioButton("FormatHexRadioButton", Texts.Hex, true);
            page.BeginSubpanel("", 2, 1);
            page.InsertHeadLabel("", Texts.Answer);
            page.EndSubPanel();

            page.NextRow();
            page.InsertReadOnlyTextBox("AnswerTextBox", "", 35);

            page.Stretch();
            BaseDialog.PageBox.Add(page);

            BaseDialog.Footer.InsertApplicationSpecificButton(Texts.Transmit, TransmitButton);
            BaseDialog.Footer.InsertApplicationSpecificButton(Texts.EscSeq, EscSeqButton);
            BaseDialog.Footer.InsertApplicationSpecificButton(Texts.F0Seq, BaudrateButton);
            
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.OkCancel);
            BaseDialog.Footer.ButtonClick += FooterButtonClick;

            // Runs after the ListChanged subscription above, so any change event it raises reaches
            // RefreshListView.
            manualEntryHandler.ReadFromApplicationSettings();
            // A null connection also fails the type test, so both sequence buttons are disabled
            // for it as well.
            if ((device.Connection is BpConnectionClass) == false)
            {
                BaseDialog.Footer.SetEnabled(EscSeqButton, false);
                BaseDialog.Footer.SetEnabled(BaudrateButton, false);
            }
            
            // Saving happens on every close, whether through Ok or Cancel.
            BaseDialog.Closing += OnClosing;
        }

        /// <summary>
        /// This is the gate for adding and transmitting: the number must be an integer from 0 to
        /// 255 and the data must pass ValidData. Callers then test page.GetErrorMessages() for an
        /// empty string.
        /// </summary>
        void ValidateData()
        {
            string text = page.GetText("NumberTextBox");
            ResultClass result = Validator.ValidateIntegerInput(text, 0, 255);
            page.SetError("NumberTextBox", "", result.ErrorMessage);

            text = page.GetText("DataTextBox");
            result = ValidData(text, page.GetChecked("FormatHexRadioButton"));
            page.SetError("DataTextBox", "", result.ErrorMessage);
        }

        /// <summary>
        /// Clearing the items drops the selection, so Delete is disabled. Save is re-enabled only
        /// when the loop runs at least once, meaning the list has an entry.
        /// </summary>
        void RefreshListView(object sender, EventArgs e)
        {
            commandListView.Items.Clear();
            page.SetEnabled("SaveButton", false);
            page.SetEnabled("DeleteListElementButton", false);

            for (int i = 0; i < manualEntryHandler.CommandListEntries.Count; i++)
            {
                commandListView.Items.Add(new ListViewItem(manualEntryHandler.CommandListEntries[i].GetPropertiesAsStringArray()));
                page.SetEnabled("SaveButton", true);
            }
        }
        
        /// <summary>
        /// In hex, all spaces are removed and the rest is read two characters at a time. Each pair
        /// is checked as an 8-bit hex value and any "0x" pair is skipped. For example, "0x1F 2A"
        /// becomes "0x1F2A": "0x" is skipped, then "1F" and "2A" are checked. In decimal, the text
        /// is split at single spaces and each token must be 0 to 255. Empty text returns the
        /// default ResultClass.
        /// </summary>
        ResultClass ValidData(string s, bool asHex)
        {
            ResultClass result = new ResultClass();
            s = s.Trim();
            if (s != null)
            {
                if (asHex == true)// hex
                {
                    if (result == true)
                    {
                        s = s.Replace(" ", "");
                        // Stops at the first failing block, so only one error message is reported.
                        while (s != "" && result == true)
                        {
                            if (s.Length >= 2)
                            {
                                string hexValue = s.Substring(0, 2);
                                s = s.Substring(2, s.Length - 2);
                                // Because spaces were removed, a "0x" pair is skipped wherever it
                                // falls on a two-character boundary.
                                if (hexValue != "0x")
                                    result = Validator.ValidateHexInput(hexValue, 8);
                            }
                            else
                            {
                                // One character is left over, as in "1F2". Emptying s ends the
                                // loop.
                                result.ErrorMessage = Texts.TwoDigitBlocksExpected;
                                s = "";
                            }
                        }
                    }
                }
                else // decimal
                {
                    if (result == true)
                    {
                        while (s != "" && result == true)
                        {
                            string decimalValue;
                            // Each token ends at the next space. For example, "12 300" yields 12,
                            // which passes, and then 300, which fails the 0 to 255 range.
                            int index = s.IndexOf(' ');
                            if (index == -1)
                            {
                                decimalValue = s;
                                s = "";
                            }
                            else
                            {
                                decimalValue = s.Substring(0, index);
                                s = s.Substring(index + 1, s.Length - index - 1);
                            }
                            result = Validator.ValidateIntegerInput(decimalValue, 0, 255);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same load as the Load button, but with no file prompt and no message box; the caller
        /// gets the result.
        /// </summary>
        public ResultClass LoadData(MelriNo.Io.PathClass filePath)
        {
            return XmlReaderClass.LoadFromTextFile(filePath, manualEntryHandler.ReadFromXml);
        }

        void OnClosing(DialogClass sender, EventArgs e)
        {
            manualEntryHandler.WriteToApplicationSettings();
        }

        void NumberTextBoxTextChangeEvent(PageClass sender, PageEventArgs e)
        {
            ValidateData();
            // Both buttons depend only on whether the number box has text, not on whether it is
            // valid. The click handlers revalidate before acting.
            if (page.GetText("NumberTextBox") == "")
            {
                page.SetEnabled("AddListElementButton", false);
                BaseDialog.Footer.SetEnabled(TransmitButton, false);
            }
            else
            {
                page.SetEnabled("AddListElementButton", true);
                BaseDialog.Footer.SetEnabled(TransmitButton, true);
            }
        }

        void ChangeEvent(PageClass sender, PageEventArgs e)
        {
            // GetErrorMessages covers the whole page, so an error on either box triggers
            // revalidation. Errors are not raised while typing, but they clear as soon as the
            // input is fixed.
            if (page.GetErrorMessages() != "")
            {
                ValidateData();
            }
        }

        void ButtonClick(PageClass sender, PageEventArgs e)
        {
            if (e.Name == "AddListElementButton")
            {
                ValidateData();
                // The description prompt appears only when validation passed, and the entry is
                // added only if that dialog returns Ok.
                if (page.GetErrorMessages() == "" &&
                    descriptionDialog.ShowModal() == MessageResultEnum.Ok)
                {
                    
                    ResultClass result = new ResultClass();

                    // The raw text is passed on; the handler parses it and raises ListChanged,
                    // which rebuilds the view before the last row is selected below.
                    result = manualEntryHandler.AddListItem(page.GetSelectedItem<char>("AdressComboListBox"),
                        page.GetText("NumberTextBox"),
                        page.GetText("DataTextBox"),
                        page.GetChecked("FormatHexRadioButton"),
                        descriptionDialog.Description);

                    if (!result)
                        StandardWindows.ShowResultMessage(result);
                    else
                    {
                        page.SetEnabled("DeleteListElementButton", true);
                        page.SetEnabled("SaveButton", true);
                        // scroll to new item
                        commandListView.Items[commandListView.Items.Count - 1].Selected = true;
                        commandListView.Select();
                    }
                }
            }

            else if (e.Name == "DeleteListElementButton")
            {
                ListView.SelectedIndexCollection selectedIndices = commandListView.SelectedIndices;
                if (selectedIndices.Count > 0)
                {
                    // The same index is reselected and now holds the next entry; if the removed
                    // row was last, the new last row is selected instead. For example, deleting
                    // index 2 of 3 rows leaves 2 rows, so index 1 is selected.
                    int selectedIndex = selectedIndices[0];
                    manualEntryHandler.RemoveEntry(selectedIndex);
                    if (selectedIndex < commandListView.Items.Count)
                        commandListView.Items[selectedIndex].Selected = true;
                    else if (commandListView.Items.Count > 0)
                        commandListView.Items[commandListView.Items.Count - 1].Selected = true;
                    else
                        page.SetEnabled("DeleteListElementButton", false);
                    commandListView.Select();
                }
            }

            else if (e.Name == "SaveButton")
            {
                // The returned path is kept for the next save.
                savePath = StandardWindows.PromptForSave(savePath, Texts.Xml, Texts.XmlFilter);
                XmlWriterClass.SaveToTextFile(savePath, manualEntryHandler.WriteToXml);
            }
            else if (e.Name == "LoadButton")
            {
                PathClass filePath = StandardWindows.PromptForSingleOpen(Texts.Xml, Texts.XmlFilter);
                // A cancelled open dialog yields an empty path, and then nothing is loaded.
                if (!PathClass.IsNullOrEmpty(filePath))
                {
                    ResultClass result = XmlReaderClass.LoadFromTextFile(filePath, manualEntryHandler.ReadFromXml);
                    if (!result)
                        StandardWindows.ShowResultMessage(result);
                    // Save is enabled based on the entry count even when the load reported an
                    // error.
                    if (manualEntryHandler.CommandListEntries.Count > 0)
                        page.SetEnabled("SaveButton", true);
                }
            }
        }

        void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == TransmitButton)
            {
                // Invalid input sends nothing; the errors are shown on the boxes instead.
                ValidateData();
                if (page.GetErrorMessages() == "")
                {
                    SendData(page.GetSelectedItem<char>("AdressComboListBox"), page.GetText("NumberTextBox"), 
                        page.GetText("DataTextBox"), page.GetChecked("FormatHexRadioButton"));
                }
            }
            else if (e.Button == EscSeqButton)
            {
                Schedule(new TransmitEscSequenceJobClass( device), ProgressSequenceEnum.ReadWrite);
            }
            else if (e.Button == BaudrateButton)
            { 
                // Uses the ReadReconnect sequence, unlike the ReadWrite sequence used by the other
                // jobs.
                Schedule(new Transmit0xF0SequenceJobClass(device, 30, 50), ProgressSequenceEnum.ReadReconnect);
            }
        }

        /// <summary>
        /// Also fires on deselection; when no row is selected the fields are left as they are. Hex
        /// data is written as two uppercase digits separated by single spaces, so {10, 255} becomes
        /// "0A FF". Decimal data puts a space after every value, so it becomes "10 255 ", and
        /// ValidData trims the trailing space.
        /// </summary>
        void ListViewSelectionChange(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (commandListView.SelectedIndices.Count != 0)
            {
                int selectedIndex = commandListView.SelectedIndices[0];
                if (selectedIndex >= 0)
                {
                    page.SetEnabled("DeleteListElementButton", true);
                    page.SetSelectedItem<char>("AdressComboListBox", manualEntryHandler.CommandListEntries[selectedIndex].Address);
                    page.SetText("NumberTextBox", manualEntryHandler.CommandListEntries[selectedIndex].Number.ToString());
                    string s = "";
                    if (manualEntryHandler.CommandListEntries[selectedIndex].AsHex == true)
                    {
                        page.SetChecked("FormatHexRadioButton", true);
                        for (int i = 0; i < manualEntryHandler.CommandListEntries[selectedIndex].DataList.Count; i++)
                        {
                            s += manualEntryHandler.CommandListEntries[selectedIndex].DataList[i].ToString("X2");
                            if (manualEntryHandler.CommandListEntries[selectedIndex].DataList.Count - i > 1)
                                s += " ";
                        }
                    }
                    else
                    {
                        page.SetChecked("FormatDezRadioButton", true);
                        for (int i = 0; i < manualEntryHandler.CommandListEntries[selectedIndex].DataList.Count; i++)
                            s = s + manualEntryHandler.CommandListEntries[selectedIndex].DataList[i].ToString() + " ";
                    }
                    page.SetText("DataTextBox", s);
                }
                else
                    page.SetEnabled("DeleteListElementButton", false);
            }
        }

        /// <summary>
        /// Sends whatever the input fields hold, which is the clicked row once the selection
        /// handler has copied it in.
        /// </summary>
        void DoubleClickEventHandler(object sender, EventArgs e)
        {
            SendData(page.GetSelectedItem<char>("AdressComboListBox"), page.GetText("NumberTextBox"),
                        page.GetText("DataTextBox"), page.GetChecked("FormatHexRadioButton"));
        }

        /// <summary>
        /// The entry is built with an empty description. The answer box is cleared as soon as the
        /// job is scheduled, and the outcome is written later by OnTransmissionSuccess or
        /// OnTransmissionError.
        /// </summary>
        public void SendData(char address, string number, string dataString, bool asHex)
        {
            if (device.Connection != null)
            {
                ManualEntryDataClass manualEntryData = new ManualEntryDataClass(address, number, dataString, asHex, "");
                TransmitManualEntryJobClass manualEntryJob = new TransmitManualEntryJobClass(device, manualEntryData, AnswerDataList);
                Schedule(manualEntryJob, ProgressSequenceEnum.ReadWrite);
                page.SetText("AnswerTextBox", "");
            }
            else
                StandardWindows.ShowMessage(MessageIconEnum.Error, Texts.ConnectionError, Texts.MeConnectionErrorMessage, MessageButtonsEnum.Ok);
        }

        /// <summary>
        /// Each byte is formatted with width 2 in hex or decimal according to the radio button at
        /// display time, not at send time, and is followed by a space. An empty list shows
        /// NoDataAvailable.
        /// </summary>
        string AnswerDataToString()
        {
            System.Text.StringBuilder answerText = new System.Text.StringBuilder();
            if (AnswerDataList.Count == 0)
                answerText.Append(Texts.NoDataAvailable);
            else
            {
                foreach (byte data in AnswerDataList)
                {
                    answerText.Append(data.Format(2, page.GetChecked("FormatHexRadioButton")));
                    answerText.Append(" ");
                }
            }
            return answerText.ToString();
        }

        protected override void OnTransmissionSuccess()
        {
            // Escape and F0 sequence jobs leave the answer box unchanged.
            if (CurrentJob is TransmitManualEntryJobClass)
            {
                page.SetText("AnswerTextBox", AnswerDataToString());
            }
        }

        protected override void OnTransmissionError()
        {
            // Only a manual entry job's failure is shown in the answer box.
            if (CurrentJob is TransmitManualEntryJobClass)
            {
                page.SetText("AnswerTextBox", Texts.TransmitionError);
            }
        }
    }
}
