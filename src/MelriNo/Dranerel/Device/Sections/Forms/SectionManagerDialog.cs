/*
 * Lists the device's groups as links and lets the user pick the text language. Each link is named
 * by the group's index as a string, which LinkClicked parses back. When connected, opening a group
 * first receives its sections and shows the group dialog when that job succeeds, and a language
 * change fetches texts from the device. The language combo is disabled while a job runs and is
 * re-enabled on success, error or cancel.
 */
namespace MelriNo.Dranerel.Device.Sections.Forms {
    using System;
    using System.Collections.Generic;
    using MelriNo.Forms;
    using MelriNo.Dranerel.Device.Forms;
    using MelriNo.Dranerel.Jobs;
    using MelriNo.Io;

    public class SectionManagerDialogClass : DeviceDialogClass {

        private SectionManagerClass      _sectionManager;
        private Dranerel.Device.TextManagerClass _textManager;

        /// <summary>
        /// Read once in the constructor; positions here match the link names "0", "1" and so on.
        /// </summary>
        private IList<GroupClass>           _groups;

        public SectionManagerDialogClass(string name, DeviceClass device, PathClass loadedFileName)
            : base(name, device, false) {

            _sectionManager = device.SectionManager;
            _textManager    = device.TextManager;

            _groups = _sectionManager.GetGroups();

            BaseDialog.Header.Caption   = Texts.GroupDialogCaption;
            BaseDialog.Form.Text        = Texts.GroupDialogCaption;

            PageClass page = new PageClass("", "", 2);

            page.InsertCaptionLabel   ("", Texts.Language);
            page.InsertComboListBox<object>   ("LanguageComboBox", _textManager.CurrentLanguageIndex, 16,
                _textManager.GetLanguageNames());
            page.AddIndexChangedEvent(new PageEventHandler(LanguageChanged));

            // Link i is labelled "Id - Text"; for example, group 2 gets the link named "2".
            for (int i = 0; i < _groups.Count; i++) {
                string linkName = i.ToString();
                page.InsertLinkLabel(linkName,
                    _groups[i].Id + " - " + _groups[i].Text);
                page.AddClickEvent(new PageEventHandler(LinkClicked));
                page.Span(2);
                page.Fit();
            }

            // The loaded file name is shown below a divider only when one was given.
            if (!PathClass.IsNullOrEmpty(loadedFileName)) {
                page.InsertDivider("", 20);
                page.Span(2);
                page.Fit();
                page.NextRow();
                page.InsertLabel("LoadedFileLabel", (string)loadedFileName);
            }

            BaseDialog.PageBox.Add(page);

        }

        protected override void OnTransmissionCancel() {
            BaseDialog.PageBox[0].SetEnabled("LanguageComboBox", true); 
        }

        protected override void OnTransmissionSuccess() {

            if (CurrentJob is ReceiveTextJobClass) {
                // Relabels every link with the newly received group text only, without the Id
                // prefix.
                for (int i = 0; i < _groups.Count; i++) {
                    string linkName = i.ToString();

                    BaseDialog.PageBox[0].SetText(linkName, 
                        _groups[i].Text);
                }
            }
            else if (CurrentJob is ReceiveSectionJobClass) {
                // The group was attached to the job in LinkClicked so that it is known here.
                GroupClass group = CurrentJob.Tag as GroupClass;

                string name = Name + "." + group.Id;

                // Shows an existing dialog under that name or creates one.
                if (!DialogManager.Show(name)) {
                    new GroupDialogClass(name,Device, group, false).Show();
                }
            }
            
            BaseDialog.PageBox[0].SetEnabled("LanguageComboBox", true); 

        }

        protected override void OnTransmissionError() {
            BaseDialog.PageBox[0].SetEnabled("LanguageComboBox", true); 
        }

        private void LinkClicked(object sender, PageEventArgs e) {

            // The link name is the group's index; for example, "2" selects _groups[2].
            int index = int.Parse(e.Name);

            if (Device.Connection != null) { 
                IList<int> sectionIds = _groups[index].GetSectionIds();

                JobClass job = new ReceiveSectionJobClass(Device, sectionIds);

                job.Tag = _groups[index];

                // Disabled so the language can't change while sections are being received.
                this.BaseDialog.PageBox[0].SetEnabled("LanguageComboBox", false); 

                Schedule(job, ProgressSequenceEnum.First);
            }
            else {
                // Offline, the dialog name uses the ".GroupDialog." segment and the formatted id.
                string name = Name + ".GroupDialog." + _groups[index].Id.Format();

                if (!DialogManager.Show(name)) {
                    new GroupDialogClass(name, Device, _groups[index], false).Show();
                }
            }
        }

        /// <summary>
        /// Stores the chosen language. When connected, texts are fetched from the device and the
        /// links are relabelled on success. When offline, the section manager is given the current
        /// texts and the links are relabelled at once with the group text alone.
        /// </summary>
        private void LanguageChanged(object sender, PageEventArgs e) {

            _textManager.CurrentLanguageIndex = 
                BaseDialog.PageBox[0].GetSelectedIndex("LanguageComboBox");

            if (Device.Connection != null) { 
                BaseDialog.PageBox[0].SetEnabled("LanguageComboBox", false); 
                Schedule(new ReceiveTextJobClass(Device, _sectionManager), ProgressSequenceEnum.First);
            }
            else {
                _sectionManager.NotifyText(_textManager.CurrentTexts);

                for (int i = 0; i < _groups.Count; i++) {
                    string linkName = i.ToString();

                    BaseDialog.PageBox[0].SetText(linkName,
                        _groups[i].Text);
                }
            }
        }

    }
}
