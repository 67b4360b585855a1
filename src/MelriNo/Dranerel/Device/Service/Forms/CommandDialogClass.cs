/*
 * Lets the user edit a command text and sends it with TransmitCommandJobClass when Transmit is
 * pressed. The answer is read from the shared CommandDataClass's ResultText and copied into the
 * read-only box in the success override. The command data object is kept across clicks, so the
 * boxes start with the command and result it already holds.
 */
using MelriNo;
using MelriNo.Forms;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Jobs;


namespace MelriNo.Dranerel.Device.Service.Forms
{
  /// <summary>
  /// Transmits a DRANEREL command to the device and shows its answer
  /// </summary>
  public class CommandDialogClass : DeviceDialogClass
  {
    CommandDataClass commandData;
    PageClass page;


    /// <summary>
    /// commandData is kept by reference: its Command and ResultText fill the two boxes here, and
    /// the job later writes its answer into the same object.
    /// </summary>
    public CommandDialogClass(string name, DeviceClass device, CommandDataClass commandData)
      : base(name, device, false)
    {
      this.commandData = commandData;

      BaseDialog.Header.Caption = Texts.DranerelCommand;
      BaseDialog.Form.Text = Texts.DranerelCommand;

      page = new PageClass("CommandPage", "", 2);

      page.InsertCaptionLabel("", Texts.DranerelCommand);
      page.InsertTextBox("CommandTextBox", commandData.Command, 40);
      page.Stretch();

      page.InsertCaptionLabel("", Texts.ReceivedData);
      page.InsertReadOnlyTextBox("ResultTextBox", commandData.ResultText, 40);
      page.Stretch();

      BaseDialog.PageBox.Add(page);

      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Transmit);
      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
      BaseDialog.Footer.ButtonClick += TransmitButtonClick;
    }


    void TransmitButtonClick(FooterClass sender, FooterEventArgs e)
    {
      if (e.Button == FooterButtonEnum.Transmit)
      {
        // The old data and the result box are cleared before the new command is taken from the
        // text box, so an earlier answer does not stay visible while the new command runs.
        commandData.Clear();
        commandData.Command = page.GetText("CommandTextBox");
        page.SetText("ResultTextBox", "");

        Schedule(new TransmitCommandJobClass(Device, commandData), ProgressSequenceEnum.Asynchronous);
      }
    }


    /// <summary>
    /// Shows the answer the job stored in the shared command data.
    /// </summary>
    protected override void OnTransmissionSuccess()
    {
      page.SetText("ResultTextBox", commandData.ResultText);
    }
  }
}
