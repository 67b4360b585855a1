namespace MelriNo.Dranerel.Device.Service.Forms
{
    using MelriNo;
    using MelriNo.Forms;
    using MelriNo.Dranerel.Device.Forms;
    using MelriNo.Dranerel.Jobs;

    /// <summary>
    /// Dialog for device address.
    /// </summary>
    public class AddressDialogClass : DeviceDialogClass
    {
        /// <summary>
        /// The main page.
        /// </summary>
        private PageClass page;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddressDialogClass"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="device">The device.</param>
        /// <param name="currentAddress">The current address.</param>
        public AddressDialogClass(string name, DeviceClass device, char currentAddress)
            : base(name, device, false)
        {
            this.BaseDialog.Header.Caption = Texts.Address;
            this.BaseDialog.Form.Text = Texts.Address;

            this.page = new PageClass(string.Empty, string.Empty, 2);
            this.page.InsertCaptionLabel(string.Empty, Texts.Address);
            this.page.InsertTextBox("AddressTextBox", currentAddress.ToString(), 10);
            this.page.Stretch();
            this.BaseDialog.PageBox.Add(this.page);

            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Apply);
            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
            // This handler receives every footer button, Close included; it acts only on Apply.
            this.BaseDialog.Footer.ButtonClick += this.ApplyButtonClick;
        }

        /// <summary>
        /// Handles the ButtonClick event of the Footer control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="footerEvents">The <see cref="FooterEventArgs"/> instance containing the event data.</param>
        private void ApplyButtonClick(FooterClass sender, FooterEventArgs footerEvents)
        {
            if (footerEvents.Button == FooterButtonEnum.Apply)
            {
                // Validation must run first: it records the error that HasError reads, so skipping
                // it would test stale state from an earlier click.
                this.ValidateData();
                if (!this.BaseDialog.PageBox.HasError())
                {
                    // Only the first character is sent, as the address is one char. This runs only
                    // when validation left no error; an empty text would throw on [0].
                    char address = this.BaseDialog.PageBox.CurrentPage.GetText("AddressTextBox")[0];
                    this.Schedule(new TransmitBusAddressJobClass(this.device, address), ProgressSequenceEnum.ForceQueueEnd);
                }
                else
                {
                    this.BaseDialog.PageBox.ShowErrorMessages();
                }
            }
        }

        /// <summary>
        /// Validates the entered bus address.
        /// </summary>
        private void ValidateData()
        {
            ResultClass validation = Validator.ValidateBusAddress(this.BaseDialog.PageBox.CurrentPage.GetText("AddressTextBox"), false);
            // Overwrites the box's previous error on every call, so a corrected entry no longer
            // blocks Apply.
            this.BaseDialog.PageBox.CurrentPage.SetError("AddressTextBox", string.Empty, validation.ErrorMessage);
        }
    }
}
