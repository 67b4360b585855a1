/*
 * Edits a device's bus address in a modal dialog with one text box, filled in from the device. On
 * OK, Validator.ValidateBusAddress checks the text and its message is set as the box's error. If
 * the page then reports an error, the dialog stays open and shows the messages. Otherwise the
 * first character of the text is stored as the device's address.
 */
using MelriNo;
using MelriNo.Forms;

namespace MelriNo.Dranerel.Device.Forms
{
	public class SetDeviceAddressDialogClass : DeviceDialogClass
	{
		PageClass page;

		public SetDeviceAddressDialogClass(string name, DeviceClass device)
			: base(name, device,false)
		{
			BaseDialog.Form.Text = Texts.SdaCaption;
			BaseDialog.Header.Caption = Texts.SdaCaption;
			

			page = new PageClass("", "", 2);
			page.InsertCaptionLabel("", Texts.SdaAddress);
			page.InsertTextBox("BusAddressTextBox", device.Address.ToString(), 10);
			page.Stretch();
			page.AnchorVertical();
			BaseDialog.PageBox.Add(page);

			BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.OkButton);
			BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.CancelButton);
			BaseDialog.Footer.ButtonClick += Footer_ButtonClick;
		}

		void Footer_ButtonClick(FooterClass sender, FooterEventArgs e)
		{
			if (e.Button == FooterButtonEnum.OkButton)
			{
				ValidateData();
				if (!BaseDialog.PageBox.HasError())
				{
					UpdateData();
				}
				else
				{
					// Clearing CloseDialog keeps the dialog open so the entry can be corrected.
					e.CloseDialog = false;
					BaseDialog.PageBox.ShowErrorMessages();
				}
			}
		}


		void ValidateData()
		{
			ResultClass result = Validator.ValidateBusAddress(BaseDialog.PageBox.CurrentPage.GetText("BusAddressTextBox"));
			BaseDialog.PageBox.CurrentPage.SetError("BusAddressTextBox", "", result.ErrorMessage);
		}


		void UpdateData()
		{
			string text = BaseDialog.PageBox.CurrentPage.GetText("BusAddressTextBox");
			device.Address = text[0];
		}


		public MessageResultEnum ShowModal()
		{
			return BaseDialog.ShowModal();
		}
	}
}
