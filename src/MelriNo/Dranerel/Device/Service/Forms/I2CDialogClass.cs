/*
 * Collects an I2C address, a list of data bytes, a receive count and a wait time. It checks them
 * against the decimal or hexadecimal format chosen in the combo box and schedules
 * TransferI2cTunnelJobClass with the parsed values. AsHex reads the combo box each time, so it
 * controls validation, parsing and the display of the answer. On success the job's I2cResult is
 * checked first: a failure is shown as an error message, otherwise the received bytes are written
 * space-separated into the read-only box.
 */
using System.Collections.Generic;
using System.Text;
using MelriNo;
using MelriNo.Forms;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Jobs;


namespace MelriNo.Dranerel.Device.Service.Forms
{
  /// <summary>
  /// Sends bytes to an I2C address through the device and shows the bytes it answers
  /// </summary>
  public class I2CDialogClass : DeviceDialogClass
  {
    PageClass page;


    public I2CDialogClass(string name, DeviceClass device)
      : base(name, device, false)
    {
      BaseDialog.Header.Caption = Texts.I2cTunnel;
      BaseDialog.Form.Text = Texts.I2cTunnel;

      page = new PageClass("I2cPage", "", 2);

      page.InsertCaptionLabel("", Texts.DataFormat);
      // The second argument selects index 1, Hexadecimal, at start; AsHex treats index 1 as hex
      // and index 0 as decimal.
      page.InsertComboListBox("DataFormatComboBox", 1, 20,
        new List<string> { Texts.Decimal, Texts.Hexadecimal });
      page.SetTooltip("DataFormatComboBox", Texts.DataFormatReferToAddressAndData);
      page.Stretch();

      page.InsertCaptionLabel("", Texts.Address);
      page.InsertTextBox("AddressTextBox", "", 10);
      page.Stretch();

      page.InsertCaptionLabel("", Texts.Data);
      page.InsertTextBox("DataTextBox", "", 40);
      page.Stretch();

      page.InsertCaptionLabel("", Texts.ReceiveCount);
      page.InsertTextBox("ReceiveCountTextBox", "0", 10);
      page.Stretch();

      page.InsertCaptionLabel("", Texts.WaitingTimeInMs);
      page.InsertTextBox("DelayTextBox", "0", 10);
      page.Stretch();

      page.InsertCaptionLabel("", Texts.ReceivedData);
      page.InsertReadOnlyTextBox("ReceivedDataTextBox", "", 40);
      page.Stretch();

      BaseDialog.PageBox.Add(page);

      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Transmit);
      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
      BaseDialog.Footer.ButtonClick += TransmitButtonClick;
    }


    bool AsHex
    {
      get { return page.GetSelectedIndex("DataFormatComboBox") == 1; }
    }


    void TransmitButtonClick(FooterClass sender, FooterEventArgs e)
    {
      if (e.Button != FooterButtonEnum.Transmit)
      {
        return;
      }

      // The values are parsed only after every field passed validation. So the address and each
      // data item are known to fit 0..255 in the chosen format before ParseByte runs.
      ValidateData();
      if (BaseDialog.PageBox.HasError())
      {
        BaseDialog.PageBox.ShowErrorMessages();
        return;
      }

      List<byte> sendData = new List<byte>();
      foreach (string item in GetDataItems())
      {
        sendData.Add(item.ParseByte(AsHex));
      }

      page.SetText("ReceivedDataTextBox", "");
      Schedule(new TransferI2cTunnelJobClass(Device, page.GetText("AddressTextBox").ParseByte(AsHex), sendData,
        page.GetText("ReceiveCountTextBox").ParseInt32(), page.GetText("DelayTextBox").ParseInt32()),
        ProgressSequenceEnum.Asynchronous);
    }


    string[] GetDataItems()
    {
      // Items may be separated by spaces, commas or semicolons, and empty entries are dropped. For
      // example "1, 2;;3" gives three items, and an empty box gives none, which sends no data
      // bytes.
      return page.GetText("DataTextBox").Split(new char[] { ' ', ',', ';' },
        System.StringSplitOptions.RemoveEmptyEntries);
    }


    /// <summary>
    /// checks that address and data are bytes in the chosen format, and count and delay are in range
    /// </summary>
    void ValidateData()
    {
      page.SetError("AddressTextBox", "", ValidateByte(page.GetText("AddressTextBox")).ErrorMessage);

      // Only the first bad data item is reported. Once result is false, the remaining items are no
      // longer validated.
      ResultClass result = true;
      foreach (string item in GetDataItems())
      {
        if (result)
        {
          result = ValidateByte(item);
        }
      }
      page.SetError("DataTextBox", "", result.ErrorMessage);

      // The receive count must be 0..255 and the wait time 0..65535 (ushort.MaxValue).
      page.SetError("ReceiveCountTextBox", "",
        Validator.ValidateIntegerInput(page.GetText("ReceiveCountTextBox"), 0, 255).ErrorMessage);
      page.SetError("DelayTextBox", "",
        Validator.ValidateIntegerInput(page.GetText("DelayTextBox"), 0, ushort.MaxValue).ErrorMessage);
    }


    ResultClass ValidateByte(string text)
    {
      // The same 0..255 range applies in both formats; only the accepted notation changes with
      // AsHex.
      return AsHex ? Validator.ValidateHexInput(text, 0, 255) : Validator.ValidateIntegerInput(text, 0, 255);
    }


    protected override void OnTransmissionSuccess()
    {
      // Reads the answer from the job that was scheduled last.
      TransferI2cTunnelJobClass job = CurrentJob as TransferI2cTunnelJobClass;

      if (!job.I2cResult)
      {
        StandardWindows.ShowResultMessage(Texts.Error, job.I2cResult);
        return;
      }

      StringBuilder text = new StringBuilder();
      // Each byte is formatted with the current AsHex setting and followed by a space. TrimEnd
      // removes the final space, so bytes 1 and 2 give "1 2".
      foreach (byte b in job.ReceivedData)
      {
        text.Append(b.Format(AsHex)).Append(' ');
      }
      page.SetText("ReceivedDataTextBox", text.ToString().TrimEnd());
    }
  }
}
