/*
 * Shows a generated HTML configuration report and offers Transmit, Save and Close. Transmit sends
 * the configurable device's settings to the connected device. Devices whose ClassNumber is Hpg3000
 * get a paraset job; all others get an extended section data job built from SectionIds and
 * SectionDataList. A success note follows either job. Save writes the HTML content to a file the
 * user chooses. ShowModal loads the last save path from the ini section named after the dialog
 * before showing it, and stores it afterwards.
 */
using MelriNo.Forms;
using MelriNo.ZbeP1Win.Jobs;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Jobs;
using MelriNo.Io;


namespace MelriNo.ZbeP1Win
{
    public class SimpleHtmlDialogClass : DeviceDialogClass
    {
        private PageClass page;
        private ConfigurableDeviceClass configurableDevice;
        private HtmlConfigurationFileClass htmlConfigurationFile;
        private PathClass savePath;

        public SimpleHtmlDialogClass(DeviceClass device, string name, ConfigurableDeviceClass configurableDevice, HtmlConfigurationFileClass htmlConfigurationFile) : base(name, device, true)
        {
            BaseDialog.Header.Caption = Texts.CdHeaderCaption;
            BaseDialog.Header.Icon = Icons.Info_24;
            this.configurableDevice = configurableDevice;
            this.htmlConfigurationFile = htmlConfigurationFile;
            page = new PageClass("", "", 1);
            page.InsertHtmlPanel("HtmlPanel", htmlConfigurationFile.Content, 60, 35);
            page.Stretch();
            page.AnchorVertical();
            BaseDialog.PageBox.Add(page);
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Transmit);
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Save);
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
            // Transmit is enabled only if a device exists and its port is open when the dialog is
            // built; this class does not re-evaluate that state later.
            bool connected = false;
            if (device != null)
            {
                connected = device.Connection.Port.IsOpen;
            }
            BaseDialog.Footer.SetEnabled(FooterButtonEnum.Transmit, connected);
            BaseDialog.Footer.ButtonClick += new FooterEventHandler(FooterButtonClick);
        }

        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.Transmit)
            {
                if (this.device.ClassNumber == (int)DeviceClassEnum.Hpg3000) // Bei HPG-Geraeten muss erst noch die Paraset-Struktur aufgeschnuert werden.
                {
                    Schedule(new TransmitHpgParasetJobClass(this.device, this.configurableDevice), ProgressSequenceEnum.RunSequential);
                }
                else
                {
                    Schedule(new TransmitExtendedSectionDataJobClass(device, this.configurableDevice.SectionIds, this.configurableDevice.SectionDataList), ProgressSequenceEnum.RunSequential);
                }
            }
            else if (e.Button == FooterButtonEnum.Save)
            {
                // The prompt starts at the remembered path, and its result replaces savePath,
                // which ShowModal later stores.
                savePath = StandardWindows.PromptForSave(savePath, ".html", Texts.ConfigFileFilter);
                if (!PathClass.IsNullOrEmpty(savePath))
                {
                    // ResultClass is tested as a bool: only a failed save produces a message, and
                    // success is silent.
                    ResultClass rv = htmlConfigurationFile.SaveToFile(savePath);
                    if (!rv)
                    {
                        StandardWindows.ShowResultMessage(rv);
                    }
                }
            }
        }

        protected override void OnTransmissionSuccess()
        {
            // Both transmit jobs show the same success note; other job types produce no message
            // here.
            if (this.CurrentJob is TransmitExtendedSectionDataJobClass)
            {
                MelriNo.Forms.StandardWindows.ShowMessage(MessageIconEnum.Hint, Texts.MfNote, Texts.CdTransmitDataSuccesful);
            }
            else if (this.CurrentJob is TransmitHpgParasetJobClass)
            {
                MelriNo.Forms.StandardWindows.ShowMessage(MessageIconEnum.Hint, Texts.MfNote, Texts.CdTransmitDataSuccesful);
            }
        }

        public MessageResultEnum ShowModal()
        {
            // Reading before the dialog opens seeds the save prompt, and writing after it closes
            // keeps the last chosen path for the next dialog with the same name.
            this.ReadFromApplicationSettings(this.Name);
            MessageResultEnum mr = BaseDialog.ShowModal();
            this.WriteToApplicationSettings(this.Name);
            return mr;
        }
        // Liest das letzte Ablageverzeichnis
        private void ReadFromApplicationSettings(string sectionName)
        {
            ApplicationSettings.Ini.SelectSection(sectionName);
            string key = ApplicationSettings.Ini.ReadString("SavePath", "");
            // An empty stored value means no path has been saved yet, so the current working
            // directory is used instead.
            if (key != "")
            {
                this.savePath = key;
            }
            else
            {
                MelriNo.Io.DirectoryUtilities.GetCurrentDirectory(out savePath);
            }
        }
        // Schreibt das letzte Ablageverzeichnis
        private void WriteToApplicationSettings(string sectionName)
        {
            ApplicationSettings.Ini.SelectSection(sectionName);
            // savePath is written even if no file was saved, so an unchanged path is simply stored
            // back.
            ApplicationSettings.Ini.WriteString("SavePath", savePath);
        }

    }
}
