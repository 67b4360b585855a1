/*
 * Shows one device section as a page built by AdapterClass and moves between sections through link
 * elements. When connected, a section is fetched with a receive job and the page is built once
 * that job succeeds. Otherwise the page is built at once from the section already held by the
 * section manager. A send link validates and reads the page data and, when connected, posts it
 * with a job that also names the target section. If the section contains a timer element, the
 * refresh callback keeps re-reading the section data into the page.
 */
namespace MelriNo.Dranerel.Device.Sections.Forms {
    using MelriNo.Forms;
    using MelriNo.Dranerel.Device.Forms;
    using MelriNo.Dranerel.Jobs;

    public sealed class SectionDialogClass : DeviceDialogClass {

        private PageClass   _page;
        /// <summary>
        /// Binds the current section's elements to the page controls; it is replaced on every
        /// CreatePage.
        /// </summary>
        private AdapterClass   _adapter;

        /// <summary>
        /// Target section of a pending post; it becomes current when the post succeeds.
        /// </summary>
        private int   _linkedId;
        /// <summary>
        /// Section requested by LoadSection; while connected, it becomes current only when the
        /// receive job succeeds.
        /// </summary>
        private int   _nextId;

        /// <summary>
        /// True when the current section has a timer element, which lets OnRefresh poll section
        /// data.
        /// </summary>
        private bool   _autoReload;

        private int   _currentSectionId = -1;

        public SectionDialogClass(string name, DeviceClass device)
            : base(name,  device, true) {

            BaseDialog.Header.Caption = Texts.DeviceDialog;
            BaseDialog.Form.Text      = Texts.DeviceDialog;

            BaseDialog.PageBox.ListVisibility = PageBoxClass.ListVisibilityEnum.None;
            BaseDialog.PageBox.StartRowCount  = 12;
            BaseDialog.PageBox.StartWidthInChars = 60;

        }

        /// <summary>
        /// When connected, queues a receive job and leaves the page unchanged until it succeeds.
        /// When offline, switches immediately, and an id with no section in the manager shows an
        /// information message instead of building a page.
        /// </summary>
        public void LoadSection(int id) {

            _nextId = id;

            if (Device.Connection != null) {
                Schedule(new ReceiveSectionJobClass(Device, id), ProgressSequenceEnum.First); 
            }
            else {
                _currentSectionId = id;
                if (GetCurrentSection() == null) {
                    StandardWindows.ShowMessage(
                        MessageIconEnum.Information,
                        Texts.CanNotOpenDialog,
                        Texts.OpenErrorMessage);
                }
                else {
                    CreatePage();
                }
            }
        }

        private SectionClass GetCurrentSection () {
            return (Device.SectionManager.GetSectionById(_currentSectionId));
        }

        protected override void OnTransmissionSuccess() {
            if (CurrentJob is ReceiveSectionJobClass) {
                _currentSectionId = _nextId;
                CreatePage();
            }
            else if (CurrentJob is ReceiveSectionDataJobClass) {
                RefreshPage(); 
            }
            else if (CurrentJob is PostSectionDialogJobClass) {
                _currentSectionId = _linkedId;
                CreatePage();
            }
        }

        /// <summary>
        /// Ignored while the message header is active. A send link first validates the page: errors
        /// are shown and nothing moves; otherwise the data is read into the section and then posted
        /// or loaded. Other links just load their target.
        /// </summary>
        private void LinkClicked(PageClass sender, PageEventArgs e) {

            if (BaseDialog.MessageHeader.Active) return;

            LinkElementClass linkElement = GetCurrentSection().GetElementById(e.Name) as LinkElementClass;

            if (linkElement is SendLinkElementClass) {

                _adapter.ValidateDataFromDialog();

                if (_page.Box.HasError()) {
                    _page.Box.ShowErrorMessages();
                }
                else {
                    _adapter.ReadDataFromDialog();

                    if (Device.Connection != null) { 
                        _linkedId = linkElement.LinkedSectionId;

                        Schedule(
                            new PostSectionDialogJobClass(Device, _currentSectionId, _linkedId), 
                            ProgressSequenceEnum.First);
                    }
                    else {
                        LoadSection(linkElement.LinkedSectionId);
                    }
                }
            }
            else {
                LoadSection(linkElement.LinkedSectionId);
            }
        }

        private void CreatePage() {

            // Drops the previous section's page so that only one "Section" page exists.
            BaseDialog.PageBox.Remove("Section");

            _page = new PageClass("Section", "", 2);

            SectionClass currentSection = GetCurrentSection();

            _adapter = new AdapterClass(currentSection, _page);

            _adapter.InsertControlsIntoDialog(
                new PageEventHandler(LinkClicked));


            int n = currentSection.GetElementCount();

            // Reset on each build so that a section without a timer stops polling.
            _autoReload = false;

            // The first timer element found sets the interval; for example, with timers of 500 and
            // 1000 ms only 500 is used.
            for (int i = 0; i < n; i++) {
                TimerElementClass timerElement = currentSection.GetElement(i) as TimerElementClass;
                if (timerElement != null) {
                    _autoReload = true;
                    SetRefreshInterval(timerElement.Milliseconds);
                    break;
                }
            }

            BaseDialog.PageBox.Add(_page);

            BaseDialog.PageBox.Select("Section");
        }

        private void RefreshPage() {
            _adapter.WriteDataToDialog();
        }

        protected override void OnRefresh() {

            // Only sections with a timer poll; the received data is written to the page by
            // RefreshPage.
            if (_autoReload) {
                Schedule( 
                    new ReceiveSectionDataJobClass(Device, _currentSectionId), 
                    ProgressSequenceEnum.Middle);
            }

        }

    }
}
