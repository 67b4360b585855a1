/*
 * Builds one read-only row for each read value and one editable row for each write value of the
 * given InternalValuesClass. The controls are named ReadValue<i> and WriteValue<i> by list index.
 * On Transmit, each write value validates its own text. Only when no row has an error are the
 * parsed numbers stored back into the shared write values and TransmitInternalWriteValuesJobClass
 * scheduled. The click handler finds the controls by the same indexes, so the write list must keep
 * its order and count while the dialog is open.
 */
using MelriNo;
using MelriNo.Forms;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Jobs;


namespace MelriNo.Dranerel.Device.Service.Forms
{
  /// <summary>
  /// Shows the device's internal read values and transmits the changed write values
  /// </summary>
  public class InternalValuesDialogClass : DeviceDialogClass
  {
    InternalValuesClass internalValues;
    PageClass page;


    public InternalValuesDialogClass(string name, DeviceClass device, InternalValuesClass internalValues)
      : base(name, device, false)
    {
      this.internalValues = internalValues;

      BaseDialog.Header.Caption = Texts.InternalValues;
      BaseDialog.Form.Text = Texts.InternalValues;

      page = new PageClass("InternalValuesPage", "", 2);

      page.InsertHeadLabel("", Texts.ReadableValues);
      page.Stretch();
      for (int i = 0; i < internalValues.ReadValuesList.Count; i++)
      {
        page.InsertCaptionLabel("", internalValues.ReadValuesList[i].Caption);
        // The index i in the control name ties each box to its list entry; the click handler uses
        // the same name to read it back.
        page.InsertReadOnlyTextBox("ReadValue" + i, internalValues.ReadValuesList[i].Value.Format(), 15);
        page.Stretch();
      }

      page.InsertHeadLabel("", Texts.WritealeValues);
      page.Stretch();
      for (int i = 0; i < internalValues.WriteValuesList.Count; i++)
      {
        page.InsertCaptionLabel("", internalValues.WriteValuesList[i].Caption);
        page.InsertTextBox("WriteValue" + i, internalValues.WriteValuesList[i].Value.Format(), 15);
        page.Stretch();
      }

      BaseDialog.PageBox.Add(page);

      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Transmit);
      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
      BaseDialog.Footer.ButtonClick += TransmitButtonClick;
    }


    void TransmitButtonClick(FooterClass sender, FooterEventArgs e)
    {
      if (e.Button != FooterButtonEnum.Transmit)
      {
        return;
      }

      // Every write row is validated, not just the first bad one, and the error is set with the
      // row's caption so each message names its field.
      for (int i = 0; i < internalValues.WriteValuesList.Count; i++)
      {
        page.SetError("WriteValue" + i, internalValues.WriteValuesList[i].Caption,
          internalValues.WriteValuesList[i].ValidateValue(page.GetText("WriteValue" + i)).ErrorMessage);
      }

      if (BaseDialog.PageBox.HasError())
      {
        BaseDialog.PageBox.ShowErrorMessages();
        return;
      }

      // Values are written back only after all rows passed. A failed validation therefore leaves
      // the shared write values unchanged.
      for (int i = 0; i < internalValues.WriteValuesList.Count; i++)
      {
        internalValues.WriteValuesList[i].Value = page.GetText("WriteValue" + i).ParseDouble();
      }

      Schedule(new TransmitInternalWriteValuesJobClass(Device, internalValues), ProgressSequenceEnum.Asynchronous);
    }
  }
}
