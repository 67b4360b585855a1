using MelriNo;
using MelriNo.Forms;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Jobs;


namespace MelriNo.Dranerel.Device.Service.Forms
{
  /// <summary>
  /// Container for 0xf0 handling dialog
  /// </summary>
  public class SearchBaudrateDialogClass : DeviceDialogClass
  {
    PageClass page;


    public SearchBaudrateDialogClass(string name, DeviceClass device) :
      base(name, device, false)
    {
      BaseDialog.Header.Caption = Texts.SearchBaudrateCaption;

      BaseDialog.Form.Text = Texts.SearchBaudrateCaption;

      page = new PageClass("", "", 2);

      page.InsertCaptionLabel("", Texts.CharacterCount);
      // Defaults of 30 and 50 lie inside the validated ranges of 1 to 256 and 0 to 1000.
      page.InsertTextBox("ByteCountTextBox", "30", 10);
      page.Stretch();

      page.InsertCaptionLabel("", Texts.DelayInMs);
      page.InsertTextBox("DelayTextBox", "50", 10);
      page.Stretch();

      BaseDialog.PageBox.Add(page);

      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Transmit);
      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Exit);
      // One handler serves both footer buttons. It acts only on Transmit.
      BaseDialog.Footer.ButtonClick += TransmitButtonClick;
    }


    /// <summary>
    /// called while transmit button click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void TransmitButtonClick(FooterClass sender, FooterEventArgs e)
    {
      if (e.Button == FooterButtonEnum.Transmit)
      {
        // ValidateData must run first, because it sets or clears the errors that HasError checks
        // next.
        ValidateData();

        if (!BaseDialog.PageBox.HasError())
        {
          // read character count and delay
          int count = BaseDialog.PageBox.CurrentPage.GetText("ByteCountTextBox").ParseInt32();
          // Validation has passed at this point, so both texts parse as integers inside their
          // ranges.
          int delay = BaseDialog.PageBox.CurrentPage.GetText("DelayTextBox").ParseInt32();

          // start search baudrate job
          Schedule(new Transmit0xF0SequenceJobClass(device, count, delay),
            ProgressSequenceEnum.Asynchronous);
        }
        else
        {
          // Errors stay on the text boxes until the next Transmit click revalidates them.
          BaseDialog.PageBox.ShowErrorMessages();
        }
      }
    }


    /// <summary>
    /// validate character count and delay input
    /// </summary>
    void ValidateData()
    {
      //get result from validation
      ResultClass result = Validator.ValidateIntegerInput(
        BaseDialog.PageBox.CurrentPage.GetText("ByteCountTextBox"), 1, 256);

      // show error in text label otherwise clear label
      BaseDialog.PageBox.CurrentPage.SetError("ByteCountTextBox", "", result.ErrorMessage);

      //get result from validation
      result = Validator.ValidateIntegerInput(
        BaseDialog.PageBox.CurrentPage.GetText("DelayTextBox"), 0, 1000);

      // show error in text label otherwise clear label
      BaseDialog.PageBox.CurrentPage.SetError("DelayTextBox", "", result.ErrorMessage);
    }
  }
}
