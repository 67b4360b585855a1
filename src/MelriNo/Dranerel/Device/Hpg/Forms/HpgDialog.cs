/*
 * Runs a dialog for a device reached over a serial port: the user connects, reads a measurement,
 * browses a standard or extended menu of device items, edits one item and sends it back. Every
 * device exchange is queued with Schedule as a job, and the inherited OnTransmissionSuccess,
 * OnTransmissionError and OnTransmissionCancel callbacks check the type of CurrentJob to decide
 * which controls to update. Connecting opens the port, starts its launcher and queues an
 * initialize job; when that succeeds, the refresh timer is enabled, the measurement is shown and
 * the menu list is filled. Editing runs from ItemSelect, which receives the item, to OkClick,
 * which transmits it. A flag set in OkClick makes OnTransmitterReady queue a menu reload
 * afterwards.
 */
namespace MelriNo.Dranerel.Device.Hpg.Forms { 
    using System;
    using MelriNo.Forms;
    using MelriNo.Dranerel.Connection;
    using MelriNo.Dranerel.Connection.Forms;
    using MelriNo.Dranerel.Device.Forms;
    using MelriNo.Dranerel.Device.Sections;
    using MelriNo.Dranerel.Forms;
    using MelriNo.Dranerel.Jobs;
    using MelriNo.Ports;

    public class HpgDialogClass : DeviceDialogClass {

        /// <summary>
        /// The one page holding every control. Controls are addressed by the string names given in
        /// CreatePage, so renaming one there means renaming it in every SetText, SetEnabled and
        /// GetSelectedIndex call.
        /// </summary>
        private PageClass              _page;
        /// <summary>
        /// Loaded from and written back to application settings under "UsedPorts"/"P01", and shown
        /// as text in ConnectionSettingsText.
        /// </summary>
        private PortSettingsClass      _portSettings;
        /// <summary>
        /// Created once in the constructor and reused by every connect: Connect opens it,
        /// Disconnect closes it.
        /// </summary>
        private SerialPortClass        _port;

        /// <summary>
        /// Set in OkClick from the sent item's ReloadMenuIfChanged. OnTransmitterReady clears it
        /// and then queues a menu reload.
        /// </summary>
        private bool                   _toReloadMenu;

        public HpgDialogClass() 
            : base("Hpg-Device", new DeviceClass(), true) {

            // OnRefresh is empty in this class. The timer is switched on only after an initialize
            // job succeeds, and switched off when any other job fails.
            SetRefreshInterval(100);

            // The settings must be read before CreatePage, which writes their text into
            // ConnectionSettingsText.
            _portSettings = new PortSettingsClass();
            _portSettings.ReadFromApplicationSettings("UsedPorts", "P01");
            _port = PortManager.CreatePort<ComPortClass>();

            BaseDialog.Form.Text      = Texts.HpgCaption;
            BaseDialog.Header.Caption = Texts.HpgCaption;

            CreatePage     ();
            // Runs after CreatePage because it enables the buttons by name according to
            // Device.Connection.
            UpdateConnectionButtons();

            BaseDialog.PageBox.Add(_page); 

            BaseDialog.Closing += new DialogCancelEventHandler(DialogClosing);

            // The menus, measurement and message texts used in the job callbacks are all read from
            // this manager.
            Device.HpgManager = new HpgManagerClass();

        }

        /// <summary>
        /// Drops an open connection, then asks DialogManager to close the dialogs under the name
        /// path Name + "."; if that fails, the close is cancelled and this dialog stays open.
        /// </summary>
        private void DialogClosing(DialogClass sender, DialogCancelEventArgs e) {

            if (Device.Connection != null) {
                Disconnect();
            }

            if (!DialogManager.CloseByNamePath(Name + ".")) {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds three areas: a connection subpanel with status boxes and buttons, a measurement
        /// button with its text box, and a menu editor made of a menu selector, an edit box, a
        /// selection combo, OK and Cancel, and the entry list. The editor controls start disabled
        /// and are enabled only after an item has been received.
        /// </summary>
        private void CreatePage() {

            _page = new PageClass("Connection",Texts.HpgConnection,1);

            // Connect-Panel

            _page.BeginSubpanel ("",1,4);

            _page.InsertHeadLabel("",Texts.HpgConnection);
            _page.Stretch();

            _page.InsertCaptionLabel("",Texts.HPgSettings);
            _page.InsertReadOnlyTextBox("ConnectionSettingsText","" + _portSettings, 80);
            _page.Stretch();

            _page.InsertCaptionLabel      ("",Texts.HpgConnectedWith);
            _page.InsertReadOnlyTextBox ("ConnectedDeviceText","",20);
            _page.Stretch();

            _page.InsertCaptionLabel      ("",Texts.HpgState);
            _page.InsertReadOnlyTextBox ("State","",20);
            _page.Stretch();

            _page.InsertButton    ("ConnectButton",Texts.HpgConnect);
            _page.SetWidthGroup("button");
            _page.AddClickEvent (new PageEventHandler(ConnectButtonClick));

            _page.InsertButton    ("DisconnectButton",Texts.HpgDisconnect);
            _page.SetWidthGroup("button");
            _page.AddClickEvent (new PageEventHandler(DisconnectButtonClick));

            _page.InsertButton    ("SettingsButton",Texts.HPgSettings);
            _page.SetWidthGroup("button");
            _page.AddClickEvent (new PageEventHandler(ConnectionSettingsButtonClick));

            _page.InsertButton    ("TraceButton",Texts.HpgTrace);
            _page.SetWidthGroup("button");
            _page.AddClickEvent (new PageEventHandler(TraceButtonClick));

            _page.EndSubPanel ();

            _page.InsertStretchedDivider();                    

            _page.InsertButton ("StateButton",Texts.HpgTrace);
            _page.AddClickEvent (new PageEventHandler(StateClick));

            _page.InsertReadOnlyTextBox("HpgState","",80);
            _page.Stretch();

            _page.InsertStretchedDivider();                    

            _page.BeginSubpanel ("", 1, 5);

            // Starts at index -1, so no menu is selected until CreateMenus forces index 0.
            _page.InsertComboListBox<string>("MenuSelect",-1,10,
                new string[] { Texts.HpgStandardMenu, Texts.HpgExtendedMenu } );
            _page.Fit ();
            _page.AddIndexChangedEvent (new PageEventHandler(MenuSelect));

            _page.InsertTextBox        ("Edit", "", 10);
            _page.SetEnabled   ("Edit", false);

            _page.InsertComboListBox<string>("Select", -1, 10, new string[] { });
            _page.SetEnabled   ("Select", false);

            _page.InsertButton ("OkButton",Texts.HpgOk);
            _page.SetEnabled   ("OkButton", false);
            _page.AddClickEvent (new PageEventHandler(OkClick));

            _page.InsertButton ("CancelButton",Texts.HpgCancel);
            _page.SetVisibility("CancelButton", false);
            _page.AddClickEvent (new PageEventHandler(CancelClick));

            _page.NextRow ();

            // Placed on its own row; picking an entry here fires ItemSelect, which fetches that
            // entry's value.
            _page.InsertListBox<MenuEntryClass>("Menu",  15, 8, new MenuEntryClass [] { });
            _page.Fit ();
            _page.AddIndexChangedEvent (new PageEventHandler(ItemSelect));
        }

        /// <summary>
        /// Selects the standard menu (index 0) if none is selected yet, then calls MenuSelect
        /// directly so the list is refilled from the manager even when the index was already set.
        /// </summary>
        private void CreateMenus() {

            int n = _page.GetSelectedIndex("MenuSelect");

            if (n < 0) {
                n = 0;
                _page.SetSelectedIndex("MenuSelect", n);
            }

            MenuSelect(_page,null);
        }
        
        /// <summary>
        /// Index 0 shows StandardEntries and 1 shows ExtendedEntries; any other index, including
        /// -1, shows an empty list.
        /// </summary>
        private void MenuSelect(PageClass sender, PageEventArgs e) {

            int menu = sender.GetSelectedIndex("MenuSelect");

            if (menu == 0) {
                sender.SetListItems("Menu", device.HpgManager.Menu.StandardEntries);
            }
            else if (menu == 1) {
                sender.SetListItems("Menu", device.HpgManager.Menu.ExtendedEntries);
            }
            else {
                sender.SetListItems("Menu", new MenuEntryClass [] { });
            }
        }

        /// <summary>
        /// Maps the selected list row back to an entry in the array MenuSelect loaded: menu 0 reads
        /// StandardEntries and any other menu reads ExtendedEntries. For example, menu 1 with row 3
        /// selected returns ExtendedEntries[3].
        /// </summary>
        private MenuEntryClass GetCurrentEntry(PageClass page) {

            int menu = page.GetSelectedIndex("MenuSelect");
            int index = page.GetSelectedIndex("Menu");

            MenuEntryClass entry;

            if (menu == 0) {
                entry = device.HpgManager.Menu.StandardEntries[index];
            }
            else {
                entry = device.HpgManager.Menu.ExtendedEntries[index];
            }

            return entry;
        }

        private void ItemSelect(PageClass sender, PageEventArgs e) {

            MenuEntryClass entry = GetCurrentEntry(sender);

            // On success, OnTransmissionSuccess shows the received value in Edit or Select and
            // enables OK and Cancel.
            Schedule(new ReceiveHpgMenuItemJobClass(device,entry),ProgressSequenceEnum.Middle);
        }

        private void StateClick(PageClass sender, PageEventArgs e) {

            if (Device.Connection != null) {
                // On success, the measurement text is written into HpgState.
                Schedule(new ReceiveHpgMeasurementJobClass(Device), ProgressSequenceEnum.Middle);
            }
        }

        /// <summary>
        /// Writes the user's value into the entry's item and sends it. Text items go through
        /// SetText, and a rejected text shows a message and sends nothing; selection items take the
        /// index chosen in the Select combo.
        /// </summary>
        private void OkClick(PageClass sender, PageEventArgs e) {

            MenuEntryClass entry = GetCurrentEntry(sender);
            SelectionItemClass selectionItem = entry.Item as SelectionItemClass;

            if (selectionItem == null) {

                string text = sender.GetText("Edit");

                ResultClass result = entry.Item.SetText(text);

                // The result is tested as a boolean; false means the text was rejected.
                if (!result) {
                    StandardWindows.ShowResultMessage(result);
                    return;
                }
            }
            else {
                selectionItem.Index = sender.GetSelectedIndex("Select");
            }

            TransmitHpgMenuDataJobClass job 
                = new TransmitHpgMenuDataJobClass(device, entry.EntryId, entry.Item);

            Schedule(job, ProgressSequenceEnum.First);

            // Read later in OnTransmitterReady, which queues a menu reload when the flag is set.
            _toReloadMenu = entry.Item.ReloadMenuIfChanged;

            // Reuses the Cancel handler to clear and disable the editor once the job is queued.
            CancelClick(sender,e);

        }

        /// <summary>
        /// Empties the edit box and the selection choices and disables the editor controls. It
        /// serves both the Cancel button and the end of OkClick.
        /// </summary>
        private void CancelClick(PageClass sender, PageEventArgs e) {
            sender.SetText("Edit", "");
            sender.SetEnabled("Edit", false);
            sender.SetListItems<string>("Select", new string [] { });
            sender.SetEnabled("Select", false);
            sender.SetEnabled("OkButton", false);
            sender.SetEnabled("CancelButton", false);
        }

        protected override void OnTransmissionSuccess() {
            // After initialization, starts the timer, shows the measurement and builds the menu
            // list.
            if (CurrentJob is InitializeHpgDialogJobClass) {
                BaseDialog.TimerEnabled = true;
                _page.SetText("HpgState", Device.HpgManager.Measurement.ToString());
                CreateMenus();
            }
            else if (CurrentJob is ReceiveHpgMeasurementJobClass) {
                _page.SetText("HpgState", Device.HpgManager.Measurement.ToString());
            }
            else if (CurrentJob is ReceiveHpgMenuJobClass) {
                CreateMenus();
            }
            else if (CurrentJob is ReceiveHpgMenuItemJobClass) {

                // The entry carried by the job now holds the value just received from the device.
                MenuItemClass item = (CurrentJob as ReceiveHpgMenuItemJobClass).Entry.Item;

                SelectionItemClass selectionItem = item as SelectionItemClass;

                // Text items are edited in the Edit box, while selection items are chosen from the
                // Select combo, preset to the item's current Index. Only one of the two is enabled
                // at a time.
                if (selectionItem == null) {
                    _page.SetText          ("Edit", item.GetText());
                    _page.SetEnabled       ("Edit", true);
                    _page.SetListItems     ("Select", new string [] { });
                    _page.SetEnabled       ("Select", false);
                }
                else {
                    _page.SetText          ("Edit", "");
                    _page.SetEnabled       ("Edit", false);
                    _page.SetListItems     ("Select", selectionItem.GetItems());
                    _page.SetSelectedIndex ("Select", selectionItem.Index);
                    _page.SetEnabled       ("Select", true);
                }
                
                // OK stays disabled for read-only items; Cancel is enabled either way.
                _page.SetEnabled ("OkButton", !item.ReadOnly);
                _page.SetEnabled ("CancelButton", true);
            }
            else if (CurrentJob is TransmitHpgMenuDataJobClass) {

                TransmitHpgMenuDataJobClass transmitJob = CurrentJob as TransmitHpgMenuDataJobClass;

                // A negative ResponseTextId means no reply text. Otherwise the id is looked up in
                // the manager's text table; for example, id 5 shows GetText(5) in a message box.
                if (transmitJob.ResponseTextId >= 0) { 
                    StandardWindows.ShowMessage(
                        device.HpgManager.Texts.GetText(transmitJob.ResponseTextId));
                }
            }
        }
        
        /// <summary>
        /// Any failed job disconnects. Only jobs other than initialization also stop the timer,
        /// because a failed initialization never started it.
        /// </summary>
        protected override void OnTransmissionError() {
            if (CurrentJob is InitializeHpgDialogJobClass) {
                Disconnect();
            }
            else {
                BaseDialog.TimerEnabled = false;
                Disconnect();
            }
        }

        /// <summary>
        /// Only a cancelled initialization disconnects; other cancelled jobs keep the connection.
        /// </summary>
        protected override void OnTransmissionCancel() {
            if (CurrentJob is InitializeHpgDialogJobClass) {
                Disconnect();
            }
        }

        protected override void OnRefresh() {
        }

        /// <summary>
        /// Runs the menu reload once per transmitted item that asked for it. The flag is cleared
        /// before scheduling so that the reload is queued only once, and the reload's success
        /// rebuilds the list through CreateMenus.
        /// </summary>
        protected override void OnTransmitterReady() {
            if (_toReloadMenu) {

                _toReloadMenu = false;

                Schedule(new ReceiveHpgMenuJobClass(device), ProgressSequenceEnum.First);
            }
        }

        private void AddInitializeJob() {

            // Clears the previous measurement so that stale text isn't shown while initialization
            // runs.
            _page.SetText("HpgState", string.Empty);

            Schedule(new InitializeHpgDialogJobClass(Device), ProgressSequenceEnum.First);
        }


        // connection

        private void Connect() {

            // Set before the port opens; if Open or Start throws, the catch calls Disconnect to
            // close the port, clear the connection and reset the buttons.
            Device.Connection = new BpConnectionClass(_port);

            try {
                _port.Open (_portSettings);
                _port.Launcher.Start ();

                UpdateConnectionButtons();
                UpdateTraceDialog();

                AddInitializeJob();
            }
            catch (Exception e) {
                Disconnect();

                StandardWindows.ShowResultMessage(
                    new ResultClass(Texts.HpgConnectionErrorMessage, e));
            }

        }

        /// <summary>
        /// Asks DialogManager to close the dialogs under Name + ".Device" first. Only if that
        /// succeeds does it clear the state text, clear and stop the launcher, close the port, drop
        /// the connection and refresh the buttons and the trace dialog; otherwise the connection
        /// stays.
        /// </summary>
        private void Disconnect() {

            if (DialogManager.CloseByNamePath(Name + ".Device")) {

                _page.SetText("HpgState", string.Empty);

                _port.Launcher.Clear();
                _port.Launcher.Stop ();
                _port.Close ();
                Device.Connection = null;

                UpdateConnectionButtons();
                UpdateTraceDialog();
            }
        }

        /// <summary>
        /// Hands the current Device to the trace dialog if one is open under Name + ".Trace".
        /// </summary>
        private void UpdateTraceDialog() {
            TraceDialogClass dialog = DialogManager.Get(Name + ".Trace") as TraceDialogClass;

            if (dialog != null) {
                dialog.Device = Device;
            }
        }

        private void UpdateConnectionButtons() {

            bool isConnected = Device.Connection != null;

            // Port settings can be changed only while disconnected.
            _page.SetEnabled("SettingsButton",   !isConnected);
            _page.SetEnabled("ConnectButton",    !isConnected);
            _page.SetEnabled("DisconnectButton", isConnected);
        }

        /// <summary>
        /// Brings an existing trace dialog to the front; if none exists, creates one and passes it
        /// the device.
        /// </summary>
        private void TraceButtonClick(PageClass sender,PageEventArgs e) {

            if (!DialogManager.Show (Name + ".Trace")) {
                new TraceDialogClass (Name + ".Trace").Show ();

                UpdateTraceDialog();
            }
        }
        
        private void ConnectButtonClick(PageClass sender, PageEventArgs e) {
            // Ignored while the message header is active; Disconnect and the settings button use
            // the same guard.
            if (!BaseDialog.MessageHeader.Active) {
                Connect();
            }
        }

        private void DisconnectButtonClick(PageClass sender, PageEventArgs e) {
            if (!BaseDialog.MessageHeader.Active) {
                Disconnect();
            }
        }

        private void ConnectionSettingsButtonClick(PageClass sender,PageEventArgs ev) {

            if (!BaseDialog.MessageHeader.Active) {
                ConnectionSettingsDialog dialog
                    = new ConnectionSettingsDialog(SettingsOptionsEnum.Serial, _portSettings);
                dialog.ShowModal();

                // Saved and redisplayed after ShowModal returns, whatever the user did in the
                // dialog.
                _portSettings.WriteToApplicationSettings("UsedPorts", "P01");

                _page.SetText("ConnectionSettingsText", "" + _portSettings);
            }
        }

    }

}
