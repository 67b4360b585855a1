/*
 * Lets the user choose one supported device description from a combo box. The list is either the
 * manager's full DeviceInformationList or, when onlyHpgCompatibleDevices is set, only entries of
 * kind KnownHpgConfigurableDevice. After ShowModal the caller reads SelectedDeviceInformation,
 * which is set only when OK is pressed and otherwise stays null.
 */
using System.Collections;
using System.Collections.Generic;
using MelriNo.Forms;

namespace MelriNo.ZbeP1Win
{
    public class SelectDeviceDialogClass
    {
        private DialogClass baseDialog;
        private DeviceInformationClass selectedDeviceInformation;
        private PageClass page;

        private SupportedDeviceManagerClass supportedDeviceManager;

        private IList<DeviceInformationClass> GetMaterialNumberList()
        {
            return supportedDeviceManager.DeviceInformationList;
        }

        /// <summary>
        /// Builds a new list on each call, keeping the manager's order but only the
        /// KnownHpgConfigurableDevice entries.
        /// </summary>
        private IList<DeviceInformationClass> GetHpgCompatibleMaterialNumberList()
        {
            IList<DeviceInformationClass> list = new List<DeviceInformationClass>();
            foreach (DeviceInformationClass di in supportedDeviceManager.DeviceInformationList)
            {
                if (di.DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice)
                {
                    list.Add(di);
                }
            }
            return list;
        }

        public DeviceInformationClass SelectedDeviceInformation
        {
            get
            {
                return selectedDeviceInformation;
            }
        }

        public SelectDeviceDialogClass(SupportedDeviceManagerClass supportedDeviceManager, bool onlyHpgCompatibleDevices)
        {
            baseDialog = new DialogClass();
            // The manager must be stored before the list getters below are called, since both of
            // them read it.
            this.supportedDeviceManager = supportedDeviceManager;
            baseDialog.Header.Caption = Texts.SddHeaderCaption;
            baseDialog.Header.Icon = Icons.Settings_32;
            page = new PageClass("", "", 2);
            page.InsertCaptionLabel("MaterialNumberCaptionLabel", Texts.SddMaterialNumber);
            if (onlyHpgCompatibleDevices) // Es werden nur die UpgradeFaehigen Geraete angeboten (HPG-Konfiguration)
            {
                page.InsertComboListBox<DeviceInformationClass>("MaterialNumberComboListBox", 0, 40, GetHpgCompatibleMaterialNumberList());
            }
            else
            {
                page.InsertComboListBox<DeviceInformationClass>("MaterialNumberComboListBox", 0, 40, GetMaterialNumberList());
            }
            page.Stretch();
            baseDialog.PageBox.Add(page);
            baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
            baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Cancel);
            baseDialog.Footer.ButtonClick += new FooterEventHandler(FooterButtonClick);
        }

        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            // Only OK is handled here; any other button leaves the selection unchanged, so a
            // cancelled dialog keeps the previous value, which is null on first use.
            if (e.Button == FooterButtonEnum.Ok)
            {
                selectedDeviceInformation = page.GetSelectedItem<DeviceInformationClass>("MaterialNumberComboListBox");
                // CloseDialog is set only after the selection has been read from the page.
                e.CloseDialog = true;
            }
        }

        public MessageResultEnum ShowModal()
        {
            return baseDialog.ShowModal();
        }
    }
}
